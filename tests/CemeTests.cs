/*
 * End-to-end tests of the Ceme and Scratchy scenes. Each test starts a Host against a
 * StandInServer, drives it with text commands through Send, waits on its log through Expect (whose
 * returned line is then parsed), and checks UI objects through the strings Show returns. Most
 * tests use the collection's shared server, while the socket test makes two servers of its own so
 * that it can stop them. NewGuest logs a fresh guest in, and SeatOf with Panel turns the table's
 * sync log into the panel number that the seat is drawn on.
 */
using System.IO;
using System.Text.RegularExpressions;
using Xunit;

/// <summary>
/// xUnit does not run tests of one collection in parallel with each other, and these tests take the
/// collection's server through the constructor.
/// </summary>
[Collection("server")]
public class CemeTests
{
    readonly StandInServer server;
    public CemeTests(StandInServer server) { this.server = server; }

    /// <summary>A new guest on a new device, at Home; gives the guest's name.</summary>
    Host NewGuest(out string name)
    {
        var host = new Host(server);
        host.Expect(@"^\[scene\] Login");
        host.Send("click btnPlayAsGuest");
        // The name is read from the playerName field of the create reply, so it is always "Guest"
        // followed by digits.
        name = Regex.Match(host.Expect("createRsp received"), "\"playerName\":\"(Guest\\d+)\"").Groups[1].Value;
        host.Expect(@"^\[scene\] Home");
        return host;
    }

    /// <summary>The seat that the table gave this player, from the sync's log.</summary>
    static int SeatOf(Host host, string name) => int.Parse(Regex.Match(host.Expect(@"^Player \d => " + name + "$"), @"\d").Value);

    /// <summary>The seeded dealer sits at seat 3: seat 3 draws on panel 1, and seat 1 on panel 3.</summary>
    static int Panel(int seat) => seat == 1 ? 3 : seat == 3 ? 1 : seat;

    [Fact]
    public void OpenTheTableSeatsShowHideAndShowAgain()
    {
        using var host = NewGuest(out string me);
        // The avatar in the same create reply is used below to wait for the log line that names
        // its download path.
        string avatar = Regex.Match(host.Lines.Find(l => l.Contains("createRsp received")), "\"playerAvatar\":\"([^\"]+)\"").Groups[1].Value;
        host.Send("load Ceme");
        // SeatOf takes the first digit of a line such as "Player 2 => Guest17", which gives seat 2
        // here; Panel keeps 2, and swaps only 1 and 3.
        int mine = Panel(SeatOf(host, me));
        host.Expect("avatars/" + Regex.Escape(avatar) + "$");
        host.Send("wait 1");
        // After the wait, panel 1 shows the seeded dealer, alice.
        Assert.Contains("text=\"alice\"", host.Show("pnlPlayer1/pnlFrame/lblName"));
        Assert.Contains("alpha=1", host.Show("pnlPlayer1"));
        Assert.Contains("text=\"" + me + "\"", host.Show("pnlPlayer" + mine + "/pnlFrame/lblName"));
        Assert.Contains("text=\"10,000\"", host.Show("pnlPlayer" + mine + "/lblBank"));
        Assert.Contains("alpha=1", host.Show("pnlPlayer" + mine));

        string data, name;
        int seat;
        // The second guest's data folder is kept, so that a later Host can come back as the same
        // player.
        using (var second = NewGuest(out name))
        {
            data = second.Data;
            second.Send("load Ceme");
            seat = SeatOf(host, name);
            Assert.Contains("alpha=1", host.Show("pnlPlayer" + Panel(seat)));
            host.Send("wait 1");
            Assert.Contains("texture=64x64", host.Show("pnlPlayer1/pnlFrame/imgAvatar"));  // the dealer's picture stays
        }
        // Disposing the second host frees its seat, which the sync logs with an empty name.
        host.Expect("^Player " + seat + " => $");
        host.Send("wait 1");
        Assert.Contains("alpha=0", host.Show("pnlPlayer" + Panel(seat)));

        // The same player sitting down again at the same seat shows again.
        using var again = new Host(server, "Ceme", data);
        host.Expect("^Player " + seat + " => " + name + "$");
        host.Send("wait 1");
        Assert.Contains("alpha=1", host.Show("pnlPlayer" + Panel(seat)));
    }

    [Fact]
    public void TapAnOccupiedSeatShowsThatPlayersControlsOneSeatAtATime()
    {
        using var host = NewGuest(out string me);
        host.Send("load Ceme");
        int mine = Panel(SeatOf(host, me));
        // These checks read the file that the stub PlayerPrefs rewrites on each Set.
        string prefs = Path.Combine(host.Data, "playerprefs.json");

        // Tapping the dealer's panel enables its profile button, hides its avatar and gift, and
        // stores alice as playerProfile.
        host.Send("click btnSit1");
        Assert.Contains("enabled=True", host.Show("pnlPlayer1/btnProfile"));
        Assert.Contains("alpha=0", host.Show("pnlPlayer1/pnlFrame/imgAvatar"));
        Assert.Contains("alpha=0", host.Show("pnlPlayer1/btnGift"));
        Assert.Contains("\"playerProfile\":[\"s\",\"alice\"]", File.ReadAllText(prefs));

        // Your own seat sets an empty playerProfile, and the seat opened before closes.
        host.Send("click btnSit" + mine);
        Assert.Contains("enabled=True", host.Show("pnlPlayer" + mine + "/btnProfile"));
        Assert.Contains("enabled=False", host.Show("pnlPlayer1/btnProfile"));
        Assert.Contains("alpha=1", host.Show("pnlPlayer1/pnlFrame/imgAvatar"));
        Assert.Contains("\"playerProfile\":[\"s\",\"\"]", File.ReadAllText(prefs));

        // A second tap closes the seat's controls.
        host.Send("click btnSit" + mine);
        Assert.Contains("enabled=False", host.Show("pnlPlayer" + mine + "/btnProfile"));
        Assert.Contains("alpha=1", host.Show("pnlPlayer" + mine + "/pnlFrame/imgAvatar"));
    }

    [Fact]
    public void SocketOpenCloseAndErrorAreHandled()
    {
        // One server is disposed at once, so its host can never connect; the other is disposed
        // mid-session, so its host gets a Close.
        var own = new StandInServer();
        var gone = new StandInServer();
        gone.Dispose();
        using var unreachable = new Host(gone, "Ceme");
        using var host = new Host(own, "Ceme");
        host.Expect(@"\[SocketIO\] Open received");
        own.Dispose();
        host.Expect(@"\[SocketIO\] Close received");
        // The unreachable host's error is checked last, after the other host has opened and
        // closed.
        unreachable.Expect(@"\[SocketIO\] Error received: error ""Cannot connect", 60);
    }

    [Fact]
    public void ScratchyStartsWithoutAnError()
    {
        using var host = new Host(server);
        host.Expect(@"^\[scene\] Login");
        host.Send("load Scratchy");
        host.Expect(@"^\[scene\] Scratchy");
        // The Texture object must be active, and no line logged anywhere in the run may start with
        // [exception].
        Assert.Contains("active=True", host.Show("Texture"));
        Assert.DoesNotContain(host.Lines, l => l.StartsWith("[exception]"));
    }
}
