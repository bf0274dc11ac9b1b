/*
 * Drives the Profile scene and the scenes it opens (Language, TransferChips, Avatar, hand history,
 * cash-out) through text commands sent to a device host talking to the shared server. Helpers
 * start a device as a guest or as alice, open Profile and wait for its gotProfile reply, and the
 * tests check labels against fields of that reply. Host.Expect waits for a log line and returns
 * it, and Host.Show returns a UI object's state as text. Two tests pass a device's data folder on
 * to a new host, after editing playerprefs.json where needed, so a later start keeps its prefs and
 * login.
 */
using System.IO;
using System.Text.Json.Nodes;
using System.Text.RegularExpressions;
using Xunit;

/// <summary>
/// Test classes in the same named xUnit collection run one after another rather than in parallel,
/// so the server's accounts and balances change in a known order.
/// </summary>
[Collection("server")]
public class ProfileTests
{
    readonly StandInServer server;
    public ProfileTests(StandInServer server) { this.server = server; }

    /// <summary>
    /// Path prefix of the history grid; rows created at run time sit under it with the "(Clone)"
    /// suffix.
    /// </summary>
    const string Grid = "pnlHistory/pnlHistoryGrid/historyList/gridHistory/";

    /// <summary>A fresh device at Home: as a guest, or logged in as alice.</summary>
    Host AtHome(bool alice = false)
    {
        // Without a name the device plays as a guest; the tests rely on a guest holding 10000
        // chips.
        return alice ? Host.AtHome(server, "alice", "secret1") : Host.AtHome(server);
    }

    /// <summary>Opens Profile from Home's btnProfile; gives the gotProfile line.</summary>
    static string OpenProfile(Host host)
    {
        // The scene line comes before the profile reply, so both are expected in this order.
        host.Send("click btnProfile");
        host.Expect(@"^\[scene\] Profile");
        // The returned line holds the profile JSON that Field reads.
        return host.Expect("gotProfile received");
    }

    /// <summary>
    /// Returns the first quoted string value of the key, or an empty string when no match is found;
    /// for example, name "playerBank" on ..."playerBank":"9600"... gives "9600".
    /// </summary>
    static string Field(string json, string name) => Regex.Match(json, "\"" + name + "\":\"([^\"]*)\"").Groups[1].Value;

    /// <summary>Shows NAME until it shows the text (what comes over HTTP takes a moment).</summary>
    static string ShowUntil(Host host, string name, string text)
    {
        string shown = host.Show(name);
        // Tries at most 30 times, 0.2 s apart, for about 6 s in all, and then returns the last
        // text anyway, so the caller's Assert.Contains fails showing what was there.
        for (int i = 0; i < 30 && !shown.Contains(text); i++) { host.Send("wait 0.2"); shown = host.Show(name); }
        return shown;
    }

    /// <summary>Starts this device again on Language with the playerProfile pref set, and goes back to Profile.</summary>
    Host ProfileOf(string data, string player)
    {
        // Prefs are stored as two-element arrays of a type tag and a value, so the player is
        // written as ["s", player].
        string path = Path.Combine(data, "playerprefs.json");
        var prefs = JsonNode.Parse(File.ReadAllText(path));
        prefs["playerProfile"] = new JsonArray("s", player);
        // The file has to be rewritten before the new host starts, because that start reads the
        // prefs.
        File.WriteAllText(path, prefs.ToJsonString());
        var host = new Host(server, "Language", data);
        host.Expect("Applying Language");
        // Gives Language time to apply before Back is clicked.
        host.Send("wait 1");
        host.Send("click btnBack");
        host.Expect(@"^\[scene\] Profile");
        // Matching playerName in the reply shows that Profile loaded the chosen player and not the
        // device's own account.
        host.Expect("gotProfile received: .*\"playerName\":\"" + player + "\"");
        return host;
    }

    [Fact]
    public void OwnProfileShowsTheStatsThenLanguageAndBack()
    {
        using var host = AtHome(alice: true);
        string profile = OpenProfile(host);
        Assert.Contains("text=\"alice\"", host.Show("StaticPlayerName"));
        // Each label must show the matching string field of the gotProfile reply.
        foreach (var (label, field) in new[] { ("lblPlayerBank", "playerBank"), ("lblPlayerHandsPlayed", "handsplayed"), ("lblPlayerRank", "playerRank"), ("lblLevel", "playerLevel") })
            Assert.Contains("text=\"" + Field(profile, field) + "\"", host.Show(label));
        Assert.Contains("value=" + Field(profile, "playerLevelPrg"), host.Show("prgLevel"));
        Assert.Contains("sprite=\"en\"", host.Show("imgFlag"));
        // The avatar arrives over HTTP, so the test polls until a 64x64 texture is set.
        Assert.Contains("texture=64x64", ShowUntil(host, "imgPlayerAvatar", "texture=64x64"));
        host.Send("click btnLanguage");
        host.Expect(@"^\[scene\] Language");
        host.Send("click btnBack");
        host.Expect(@"^\[scene\] Profile");
        host.Send("click btnBack");
        host.Expect(@"^\[scene\] Home");
    }

    [Fact]
    public void AnotherPlayersProfileAndSendingThemChips()
    {
        string data;
        using (var guest = AtHome())
        {
            // Home's Start stores "lastlevel" (Home), where TransferChips returns; the device stops after it.
            guest.Expect("^Home End");
            data = guest.Data;
        }
        int bobBank;
        using (var host = ProfileOf(data, "bob"))
        {
            // Logout is disabled while another player's profile is shown.
            Assert.Contains("enabled=False", host.Show("btnLogout"));
            // Bob's balance is read before the transfer so it can be compared afterwards.
            bobBank = int.Parse(Regex.Match(host.Show("lblPlayerBank"), "text=\"(\\d+)\"").Groups[1].Value);
            host.Send("click btnSend");
            host.Expect(@"^\[scene\] TransferChips");
            // TransferChips opens with the viewed player's name already filled in.
            Assert.Contains("value=\"bob\"", ShowUntil(host, "txtUsername", "bob"));
            host.Send("type txtAmount 400");
            host.Send("click btnSend");
            host.Expect("transferChipsRsp received");
            Assert.Contains("Sent 400 chips to bob.", host.Show("lblNotify"));
            host.Expect(@"^\[scene\] Home");
            host.Expect("gotProfile received");
            // The guest started with 10000 chips, so after sending 400 it has 9600, shown as
            // "$9,600".
            Assert.Contains("$9,600", host.Show("StaticCashGame"));
        }
        // A new host reopens bob's profile to read his balance from the server, which should now
        // be bobBank + 400.
        using (var again = ProfileOf(data, "bob"))
            Assert.Contains("text=\"" + (bobBank + 400) + "\"", again.Show("lblPlayerBank"));
    }

    [Fact]
    public void SendChipsRefusesAnUnknownNameAndTooManyChipsAndCancels()
    {
        using var host = AtHome();
        // Each case pairs a name and an amount with the refusal text: an unknown player, and one
        // chip more than the guest's 10000.
        foreach (var (name, amount, message) in new[] { ("nobody", "100", "There is no player named nobody."), ("bob", "10001", "You have only 10000 chips.") })
        {
            OpenProfile(host);
            host.Send("click btnSend");
            host.Expect(@"^\[scene\] TransferChips");
            host.Send("type txtUsername " + name);
            host.Send("type txtAmount " + amount);
            host.Send("click btnSend");
            host.Expect("transferChipsRsp received");
            Assert.Contains(message, host.Show("lblNotify"));
            host.Expect(@"^\[scene\] Home");
            host.Expect("gotProfile received");
            // A refused transfer leaves the guest's balance unchanged.
            Assert.Contains("$10,000", host.Show("StaticCashGame"));
        }
        // Each visit's handler went with its scene: each reply was handled once.
        Assert.Equal(2, host.Lines.FindAll(l => l.Contains("transferChipsRsp received")).Count);
        // Cancel leaves TransferChips without sending anything and returns Home.
        OpenProfile(host);
        host.Send("click btnSend");
        host.Expect(@"^\[scene\] TransferChips");
        host.Send("click btnCancel");
        host.Expect(@"^\[scene\] Home");
    }

    [Fact]
    public void HandHistoryListsDaysThenHandsThenOneHand()
    {
        using var host = AtHome(alice: true);
        OpenProfile(host);
        host.Send("click btnPlayMoney");
        // Play Money history comes back first, holding a hand with a total bet of 200.
        string play = host.Expect("gotHistory received");
        Assert.Contains("\"totalBet\":\"200\"", play);
        host.Send("click btnRealMoney");
        // Real Money history lists days, each row carrying its hand count and total bet.
        string days = host.Expect("gotHistory received");
        Assert.Contains("\"daykey\":\"2026-12-01\",\"day\":\"2026-12-01\",\"hands\":\"2\",\"totalBet\":\"700\"", days);
        Assert.Contains("active=True", host.Show("pnlHistory"));
        Assert.Contains("text=\"" + Field(days, "day") + "\"", host.Show(Grid + "btnHistoryGroupRow(Clone)/Day"));
        // Clicking a day row asks the server for that day's hands.
        host.Send("click " + Grid + "btnHistoryGroupRow(Clone)");
        string hands = host.Expect("gotHistory received");
        Assert.Contains("text=\"" + Field(days, "day") + "\"", host.Show("dayBarTitile/Day"));
        Assert.Contains("text=\"" + Field(hands, "dayTime") + "\"", host.Show(Grid + "btnHistoryDayRow(Clone)/Day"));
        host.Send("click " + Grid + "btnHistoryDayRow(Clone)");
        Assert.Contains("active=True", host.Show("viewHand"));
        // The game number is shown as gameId and gameNo joined by a hyphen.
        Assert.Contains("text=\"" + Field(hands, "gameId") + "-" + Field(hands, "gameNo") + "\"", host.Show("lblGameNo"));
        Assert.Contains("text=\"" + Field(hands, "cards") + "\"", host.Show("lblMyCards"));
        Assert.Contains("text=\"Real Money\"", host.Show("lblIsPlayMoney"));
        host.Send("click viewHand/btnClose");
        Assert.Contains("active=False", host.Show("viewHand"));
        // Clicking the panel's background closes the history panel.
        host.Send("click pnlHistory/BG");
        Assert.Contains("active=False", host.Show("pnlHistory"));
    }

    [Fact]
    public void LogoutGoesToLoginForAPlayerAndToRegisterForAGuest()
    {
        string data;
        using (var host = AtHome(alice: true))
        {
            OpenProfile(host);
            host.Send("click btnLogout");
            host.Expect(@"^\[scene\] Login");
            data = host.Data;
        }
        // A new device started on the same data folder gets NOUSER from auto-login and stays at
        // Login.
        using (var again = new Host(server, data: data))
        {
            again.Expect("autologinRsp received: .*NOUSER");
            again.Expect(@"^\[scene\] Login");
        }
        // A guest has no account to log out of, so Logout takes it to Register.
        using var guest = AtHome();
        OpenProfile(guest);
        guest.Send("click btnLogout");
        guest.Expect(@"^\[scene\] Register");
    }

    [Fact]
    public void CashOutSendsOnlyATenDigitAccount()
    {
        using var host = AtHome(alice: true);
        OpenProfile(host);
        host.Send("click btnCashOut");
        host.Send("set cashout_scroll 0.3");
        // A scroll value of 0.3 is shown as 30,000, and that is the amount the request later
        // records.
        Assert.Contains("text=\"30,000\"", host.Show("pnlCashOut/cashout_scroll/Thumb/Percent"));
        // A five-digit account number is refused: nothing is logged and the panel stays open.
        host.Send("type pnlCashOut/cashout_number 12345");
        host.Send("click cashout_button");
        Assert.False(host.Saw("Cash-out request"));
        Assert.Contains("active=True", host.Show("pnlCashOut"));
        host.Send("type pnlCashOut/cashout_number 1234567890");
        host.Send("click cashout_button");
        // With ten digits the request is recorded with the chosen amount, the account and the
        // player.
        host.Expect(@"Cash-out request \d+ recorded: 30000 to account 1234567890 of alice\.");
        host.Expect(@"^\[scene\] Home");
    }

    [Fact]
    public void PickAnAvatar()
    {
        using var host = AtHome();
        OpenProfile(host);
        host.Send("load Avatar");
        host.Expect(@"^\[scene\] Avatar");
        // Each of the ten avatar buttons, 0 to 9, must load its 64x64 picture.
        for (int i = 0; i < 10; i++)
            Assert.Contains("texture=64x64", ShowUntil(host, "btnAvatar" + i + "/imgAvatar", "texture=64x64"));
        host.Send("click btnAvatar0");
        host.Expect(@"^\[scene\] Profile");
        // Picking an avatar returns to Profile, and the new profile reply names the chosen file.
        host.Expect("gotProfile received: .*\"playerAvatar\":\"avatar0.jpg\"");
        Assert.Contains("texture=64x64", ShowUntil(host, "imgPlayerAvatar", "texture=64x64"));
        host.Send("load Avatar");
        host.Expect(@"^\[scene\] Avatar");
        // On the second visit the test waits for Language to apply and lets 0.5 s pass before
        // clicking Back.
        host.Expect("Applying Language");
        host.Send("wait 0.5");
        host.Send("click btnBack");
        host.Expect(@"^\[scene\] Profile");
    }
}
