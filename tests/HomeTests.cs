/*
 * Exercises the Home scene with the server's seeded players and with guests. It covers the profile
 * labels, the play buttons and their saved settings, the links to other scenes, the store notice,
 * mail, start-up notices and cash-out. Two tests start a second host on the first one's GAME_DATA
 * directory to check what a device keeps between runs. Several tests check that a reply is handled
 * once: they expect it, then let Saw find no second copy within a second.
 */
using System;
using System.IO;
using Xunit;

[Collection("server")]
public class HomeTests
{
    readonly StandInServer server;
    public HomeTests(StandInServer server) { this.server = server; }

    /// <summary>A fresh device logged in as a seeded player, at Home.</summary>
    Host LoggedIn(string name, string password)
    {
        // Waiting for Home End and then the mail count lets Home's start-up replies land before a
        // test reads its objects.
        var host = Host.AtHome(server, name, password);
        host.Expect("^Home End");
        host.Expect("gotMailNum received");
        return host;
    }

    static void BackHome(Host host)
    {
        // Loads Home directly rather than pressing a back button; Home End marks that its start
        // has run again.
        host.Send("load Home");
        host.Expect("^Home End");
    }

    [Fact]
    public void HomeShowsThePlayerAndLogoutForgetsTheDevice()
    {
        string data;
        using (var host = LoggedIn("alice", "secret1"))
        {
            // Kept so that a second host can be started on this device's data after this one is
            // killed.
            data = host.Data;
            host.Send("wait 0.5");
            Assert.Contains("text=\"alice\"", host.Show("StaticPlayerName"));
            Assert.Contains("text=\"3\"", host.Show("lblPlayerRank"));
            // The bank comes from the gotProfile line already taken into Lines. The n0 format uses
            // the current culture, so 10000 gives $10,000 where the group separator is a comma.
            int bank = int.Parse(System.Text.RegularExpressions.Regex.Match(string.Join("\n", host.Lines), "gotProfile.*\"playerBank\":\"(\\d+)\"").Groups[1].Value);
            Assert.Contains("text=\"" + bank + " chips\"", host.Show("lblBuyChips"));
            Assert.Contains("text=\"$" + bank.ToString("n0") + "\"", host.Show("StaticCashGame"));
            Assert.Contains("Deposit chips", host.Show("pnlMenu/lblDepositInfo"));
            Assert.Contains("texture=64x64", host.Show("imgPlayerAvatar"));
            Assert.Matches("text=\"\\d+\" alpha=1", host.Show("pnlControls/btnNotices/Label"));
            host.Send("click btnLogout");
            host.Expect(@"^\[scene\] Login");
        }
        // A host on the same GAME_DATA tries its automatic login and gets NOUSER, so the logout
        // left no login on the device that still works.
        using var again = new Host(server, data: data);
        again.Expect("autologinRsp received: .*NOUSER");
        again.Expect(@"^\[scene\] Login");
    }

    [Fact]
    public void PlayNowFollowsTheSettingsAndAShortBankOpensProfile()
    {
        using var host = LoggedIn("bob", "secret2");
        host.Send("click btnCashGame");
        Assert.Contains("active=True", host.Show("viewCashGame"));
        Assert.Contains("btn9Players", host.Show("btnCashGamePlayers"));
        host.Send("click btnCashGameSpeed");
        Assert.Contains("speedFast", host.Show("btnCashGameSpeed"));
        host.Send("click btnCashGamePlay");
        // The first request asks for nine seats at fast speed. The server answers with an empty
        // gameID, and the host shows the 100000-chip need and then moves to Profile.
        host.Expect("&budget=0&players=9&speed=15");
        host.Expect("gotPlay received: .*\"gameID\":\"\"");
        host.Send("wait 0.5");
        Assert.Matches("You need 100000 chips to play at High Rollers; you have \\d+\\.", host.Show("pnlNotify/StaticText"));
        host.Expect(@"^\[scene\] Profile");

        BackHome(host);
        // The fast speed survives the return to Home. One tap then turns nine seats into five, and
        // five seats gets a gameID and the Poker scene.
        Assert.Contains("speedFast", host.Show("btnCashGameSpeed"));
        host.Send("click btnCashGamePlayers");
        Assert.Contains("btn5Players", host.Show("btnCashGamePlayers"));
        host.Send("click btnCashGamePlay");
        host.Expect("&players=5&speed=15");
        host.Expect("gotPlay received: .*\"gameID\":\"\\d+\"");
        host.Expect(@"^\[scene\] Poker");
        // The seat count is saved in playerprefs.json as a two-element entry.
        Assert.Contains("\"seats\":[\"s\",\"5\"]", File.ReadAllText(Path.Combine(host.Data, "playerprefs.json")));

        BackHome(host);
        host.Send("click btnCashGameSettings");
        host.Expect(@"^\[scene\] Lobby");
    }

    [Fact]
    public void SeasonViewAndLinks()
    {
        using var host = LoggedIn("alice", "secret1");
        host.Send("click btnSeason");
        Assert.Contains("alpha=1 active=True", host.Show("viewSeason"));
        host.Send("click btnSeasonPlay");
        host.Expect(@"^\[scene\] Season");
        // Home's handlers went with it: back at Home, each reply is handled once.
        BackHome(host);
        host.Expect("gotProfile received");
        // Saw lets one more second pass and must find no second gotProfile line.
        Assert.False(host.Saw("gotProfile received"));
        foreach (var (button, scene) in new[] { ("btnProfile", "Profile"), ("btnHelp", "Help"), ("btnHilo", "Hilo") })
        {
            BackHome(host);
            host.Send("click " + button);
            host.Expect(@"^\[scene\] " + scene);
        }
    }

    [Fact]
    public void BuyChipsOnlySaysContactingStoreAndSpecialOpensThePartner()
    {
        using var host = LoggedIn("alice", "secret1");
        host.Send("click btnBuyChips4");
        host.Send("wait 0.5");
        Assert.Contains("text=\"Contacting store..\" alpha=1", host.Show("pnlNotify/StaticText"));
        host.Send("click btnSpecial");
        // The partner link carries the player name in pl; the pattern checks the URL only up to
        // ref.
        host.Expect(@"^\[device\] open URL https://partner-offers.example/\?&pl=alice&ref=");
    }

    [Fact]
    public void MailIsReadMarkedAndDeletedAndTheBadgeFollows()
    {
        using var host = LoggedIn("bob", "secret2");
        Assert.Contains("text=\"2\"", host.Show("pnlControls/btnNotices/Label"));
        host.Send("click pnlControls/btnNotices");
        host.Expect("gotMail received");
        host.Send("wait 0.3");
        const string row = "pnlMsgBoard/mailPnl/mailGrid/mailRow(Clone)";
        Assert.Contains("text=\"NEW\"", host.Show(row + "/tag"));
        host.Send("click " + row);
        Assert.Contains("Play Season tables", host.Show("vMailRead/mailcontent"));
        host.Send("click vMailRead/btnCloseMSG");
        // Closing a read mail sends a request with mark 1, and the row's NEW tag then clears.
        host.Expect("gotMail received: .*\"mark\":\"1\"");
        host.Send("wait 0.3");
        Assert.Contains("text=\"\"", host.Show(row + "/tag"));
        Assert.Contains("active=False", host.Show("vMailRead"));
        host.Send("click " + row);
        host.Send("click vMailRead/btnDelete");
        // The list that comes back after the delete keeps the welcome mail and drops the Season
        // mail.
        string left = host.Expect("gotMail received");
        Assert.Contains("Welcome, bob", left);
        Assert.DoesNotContain("Season starts", left);
        host.Send("click pnlMsgBoard/returnBtn");
        // Leaving the board fetches the count again, and the badge follows it from 2 to 1.
        host.Expect("gotMailNum received: .*\"Num\":\"1\"");
        host.Send("wait 0.3");
        Assert.Contains("text=\"1\"", host.Show("pnlControls/btnNotices/Label"));
    }

    [Fact]
    public void StartUpNoticesOpenInTurnAndABoardNoticeClosesWithoutThem()
    {
        string data;
        using (var host = new Host(server))
        {
            data = host.Data;
            host.Expect(@"^\[scene\] Login");
            host.Send("click btnPlayAsGuest");
            host.Expect("^\\[webview\\] show .*notification_download.php: .*Welcome to the card room");
            // The second start-up notice must not open while the first is still shown; it opens
            // only after btnClose.
            Assert.False(host.Saw("Weekend freeroll"));
            host.Send("click pnlEvent1(Clone)/btnClose");
            host.Expect("^\\[webview\\] show .*notification_download.php: .*Weekend freeroll");
            host.Send("click pnlEvent2(Clone)/btnClose");
            host.Expect("^\\[webview\\] show .*dealerInfo.php: .*Terms of Service: play fair");
        }
        using var again = new Host(server, data: data);
        // On the same data, the notification reply is an empty list, so no start-up notice opens
        // this time.
        again.Expect("gotNotification received: .*\\{\"response\":\\[\\]\\}");
        again.Send("click pnlControls/btnNotices");
        again.Send("wait 0.3");
        again.Send("click pnlMsgBoard/btnEvent");
        again.Expect("gotNoticeList received");
        again.Send("wait 0.5");
        // The wait lets the event row's image load after the list arrives.
        Assert.Contains("texture=120x60", again.Show("pnlMsgBoard/eventPnl/eventGrid/eventRow(Clone)/imgEvent"));
        again.Send("click pnlMsgBoard/eventPnl/eventGrid/eventRow(Clone)");
        again.Expect("^\\[webview\\] show .*notification_download.php: .*Welcome to the card room");
        again.Send("click pnlMsgBoard/pnlEvent(Clone)/btnClose");
        again.Send("click btnLogout");
        // A guest's logout goes to Register, not Login.
        again.Expect(@"^\[scene\] Register");
        // Covers every line taken in this run, including those skipped by Expect while waiting.
        Assert.DoesNotContain(again.Lines, l => l.StartsWith("[exception]"));
    }

    [Fact]
    public void CashOutSendsOnlyATenDigitAccountWithinTheBank()
    {
        using var host = LoggedIn("alice", "secret1");
        host.Send("click btnSeasonSettings");
        Assert.Contains("active=True", host.Show("pnlCashOut"));
        host.Send("type pnlCashOut/cashout_name Alice A");
        host.Send("set cashout_combo 60K");
        host.Send("type pnlCashOut/cashout_number 1234567890");
        host.Send("click cashout_button");
        host.Send("set cashout_combo 20K");
        host.Send("type pnlCashOut/cashout_number 123456789");
        host.Send("click cashout_button");
        // Neither 60K with a ten-digit account nor 20K with nine digits sends anything, so no
        // pName line comes within two seconds.
        Assert.False(host.Saw("^pName", 2));
        host.Send("type pnlCashOut/cashout_number 1234567890");
        host.Send("click cashout_button");
        // Only 20K with exactly ten digits goes through, printed as 20000 chips.
        host.Expect(@"^Cash-out request \d+: 20000 chips of alice to account 1234567890\.");
        host.Expect(@"^\[scene\] Home");
    }
}
