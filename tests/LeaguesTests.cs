/*
 * Tests the HomeLeague scene, reached by loading it after login, and the Leagues scene it links
 * to. Checks cover the profile labels, the league list, and one league's view with join and leave.
 * Also covered are the sliders and toggles that make up a play request, the short-bank message,
 * and the store panel. Joining or leaving makes the scene fetch the leagues again, so those steps
 * wait for another venue response. Prefs reads the saved preferences file to check what the
 * toggles stored.
 */
using System;
using System.IO;
using Xunit;

[Collection("server")]
public class LeaguesTests
{
    readonly StandInServer server;
    public LeaguesTests(StandInServer server) { this.server = server; }

    /// <summary>
    /// The start of the league list as the host prints it; a matching line means the leagues
    /// arrived.
    /// </summary>
    const string Venues = "^Response: \\{\"response\":\\[";

    /// <summary>A fresh device logged in (as guest without a name), at HomeLeague once the leagues and the profile came.</summary>
    Host AtHomeLeague(string name = null, string password = null)
    {
        var host = Host.AtHome(server, name, password);
        host.Send("load HomeLeague");
        host.Expect(@"^\[scene\] HomeLeague");
        // The league list and the language line can come in either order, so each of the two waits
        // takes whichever comes first.
        host.Expect(Venues + "|^Applying Language");
        host.Expect(Venues + "|^Applying Language");
        return host;
    }

    static string Prefs(Host host) => File.ReadAllText(Path.Combine(host.Data, "playerprefs.json"));

    [Fact]
    public void HomeLeagueOpensWithTheProfileAndTheLeaguesThenLogsOut()
    {
        using var host = AtHomeLeague("bob", "secret2");
        Assert.Contains("text=\"bob\"", host.Show("StaticPlayerName"));
        Assert.Contains("text=\"7\"", host.Show("lblPlayerRank"));
        Assert.Matches("text=\"\\d+ chips\"", host.Show("lblBuyChips"));
        // After login the avatar has a loaded texture.
        Assert.DoesNotContain("texture=none", host.Show("imgPlayerAvatar"));
        Assert.Contains("active=True", host.Show("viewLeagues"));
        Assert.Contains("text=\"Harbour League\"", host.Show("viewLeagues/uiGrid/uiRow(Clone)/lblText"));
        host.Send("click btnLogout");
        host.Expect("login.php\\?&usr=bob&action=logout");
        host.Expect(@"^\[scene\] Login");
    }

    [Fact]
    public void ALeagueOpensJoinsLeavesAndCloses()
    {
        using var host = AtHomeLeague();
        host.Send("click btnCashGame");
        Assert.Contains("active=False", host.Show("viewLeagues"));
        host.Send("click btnLeagues");
        Assert.Contains("active=True", host.Show("viewLeagues"));
        // The row reads Open before joining, Member after, and Open again after leaving; Leave is
        // hidden until joined, and Join is hidden for a member.
        Assert.Contains("text=\"Open\"", host.Show("viewLeagues/uiGrid/uiRow(Clone)/Status"));
        host.Send("click viewLeagues/uiGrid/uiRow(Clone)");
        Assert.Contains("text=\"Harbour League\"", host.Show("viewLeague/lblTitle"));
        Assert.Contains("text=\"A trophy and 100,000 chips\"", host.Show("viewLeague/lblAward"));
        Assert.Contains("every hand won", host.Show("viewLeague/lblInfo"));
        Assert.Contains("text=\"500 chips to join\"", host.Show("viewLeague/lblFee"));
        host.Send("wait 0.5");
        Assert.Contains("texture=1x1", host.Show("viewLeague/Panel/imgLeague"));
        Assert.Contains("active=False", host.Show("viewLeague/btnLeave"));
        host.Send("click viewLeague/btnJoin");
        host.Expect(Venues);
        Assert.Contains("active=False", host.Show("viewLeague"));
        Assert.Contains("text=\"Member\"", host.Show("viewLeagues/uiGrid/uiRow(Clone)/Status"));
        host.Send("click viewLeagues/uiGrid/uiRow(Clone)");
        Assert.Contains("active=False", host.Show("viewLeague/btnJoin"));
        host.Send("click viewLeague/btnLeave");
        host.Expect(Venues);
        Assert.Contains("text=\"Open\"", host.Show("viewLeagues/uiGrid/uiRow(Clone)/Status"));
        host.Send("click viewLeagues/uiGrid/uiRow(Clone)");
        host.Send("click Panel/btnCloseLeague");
        Assert.Contains("active=False", host.Show("viewLeague"));
    }

    [Fact]
    public void SlidersAndTogglesSetThePlayThatGoesToPoker()
    {
        using var host = AtHomeLeague();
        host.Send("set sldCashGameAmount 0.5");
        // Slider value 0.5 shows $2,500 for the cash game, and 0.1 shows $100 for Sit-n-Go.
        Assert.Contains("text=\"$2,500\"", host.Show("sldCashGameAmount/Static"));
        host.Send("set sldSitNGoAmount 0.1");
        Assert.Contains("text=\"$100\"", host.Show("StaticSitNGo"));
        host.Send("click btnCashGameSpeed");
        // A new device shows nine seats, and the first tap goes to five.
        Assert.Contains("sprite=\"btn9Players\"", host.Show("btnCashGamePlayers"));
        host.Send("click btnSitNGoPlayers");
        Assert.Contains("sprite=\"speedFast\"", host.Show("btnCashGameSpeed"));
        string prefs = Prefs(host);
        // Each tap is saved at once as an integer entry: speed 1 and Sit-n-Go seats 1.
        Assert.Contains("\"CashGameSpeed\":[\"i\",\"1\"]", prefs);
        Assert.Contains("\"SitNGoSeats\":[\"i\",\"1\"]", prefs);
        host.Send("click btnCashGamePlay");
        // Budget 2500 comes from the slider, and players stays 9 because only the Sit-n-Go seat
        // button was tapped.
        host.Expect("play.php\\?action=process&type=s&budget=2500&players=9&speed=5&");
        host.Expect(@"^\[scene\] Poker");
    }

    [Fact]
    public void AShortBankShowsTheMessageThenTheStore()
    {
        using var host = AtHomeLeague("dora", "secret4");
        host.Send("click btnSitNGoPlay");
        host.Expect("\"gameID\":\"\"");
        Assert.Contains("You need 1000 chips", host.Show("pnlNotify/StaticText"));
        // The store panel opens only after a delay: it is closed right after the message and open
        // after 3.2 s.
        Assert.Contains("active=False", host.Show("viewBuyChips"));
        host.Send("wait 3.2");
        Assert.Contains("active=True", host.Show("viewBuyChips"));
        host.Send("click Chips/btnBuyChips1");
        Assert.Contains("text=\"Contacting store..\"", host.Show("pnlNotify/StaticText"));
        host.Send("click Chips/btnCloseBuyChips");
        Assert.Contains("active=False", host.Show("viewBuyChips"));
        host.Send("click pnlControls/btnStore");
        Assert.Contains("active=True", host.Show("viewBuyChips"));
    }

    [Fact]
    public void LinksGoToTheirScenesAndAGuestLogsOutToRegister()
    {
        using var host = AtHomeLeague();
        foreach (var (button, scene) in new[] { ("btnProfile", "Profile"), ("btnHelp", "Help"), ("btnHilo", "Hilo"),
            ("btnCashGameSettings", "Lobby"), ("btnSitNGoSettings", "Lobby"), ("btnLogout", "Register") })
        {
            // Each link is tried from a freshly loaded HomeLeague; the last, a guest's logout,
            // ends at Register.
            host.Send("load HomeLeague");
            host.Expect(@"^\[scene\] HomeLeague");
            host.Send("click " + button);
            host.Expect(@"^\[scene\] " + scene);
        }
    }

    [Fact]
    public void LeaguesListsTheVenuesWithAStoreAndGoesBack()
    {
        using var host = AtHomeLeague();
        host.Send("click btnLeagueSettings");
        host.Expect(@"^\[scene\] Leagues");
        host.Expect(Venues);
        Assert.Contains("text=\"Harbour League\"", host.Show("uiTable/uiRow(Clone)/League"));
        Assert.Matches("text=\"\\d+\"", host.Show("uiTable/uiRow(Clone)/Points"));
        Assert.Matches("text=\"\\d+\"", host.Show("uiTable/uiRow(Clone)/Members"));
        Assert.Contains("text=\"1\"", host.Show("uiTable/uiRow(Clone)/MinLevel"));
        Assert.Contains("text=\"500\"", host.Show("uiTable/uiRow(Clone)/JoiningFees"));
        // The wait notice is hidden once the venues are listed.
        Assert.Contains("alpha=0", host.Show("pnlNotify"));
        host.Send("click btnStore");
        Assert.Contains("active=True", host.Show("viewBuyChips"));
        host.Send("click btnBuyChips6");
        Assert.Contains("text=\"Contacting store..\"", host.Show("pnlNotify/StaticText"));
        host.Send("click btnCloseBuyChips");
        Assert.Contains("active=False", host.Show("viewBuyChips"));
        host.Send("click btnBack");
        host.Expect(@"^\[scene\] Home");
    }

    [Fact]
    public void LeaguesWithAFailedRequestHidesTheWaitNotice()
    {
        // Started alone with no login, the Leagues request fails and prints Response: False; the
        // wait notice must still be hidden.
        using var host = new Host(server, "Leagues");
        host.Expect("^Response: False");
        Assert.Contains("alpha=0", host.Show("pnlNotify"));
    }
}
