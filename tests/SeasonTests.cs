/*
 * Exercises the Season scene: a player's rank and rewards, the info texts, matching two devices
 * into one table, cancelled and timed-out matching, refusals without the fee or without a running
 * season, the store panel and the Return button. InSeason starts a device at Home, loads Season
 * and waits for its season list. Pref polls playerprefs.json because the device may still be
 * writing it when the test reads it. One test edits the saved prefs and restarts the device on the
 * same data folder.
 */
using System.IO;
using System.Text.RegularExpressions;
using System.Threading;
using Xunit;

[Collection("server")]
public class SeasonTests
{
    readonly StandInServer server;
    public SeasonTests(StandInServer server) { this.server = server; }

    /// <summary>A fresh device that logs in (as a guest when no name is given) and opens Season from Home.</summary>
    Host InSeason(string name = null, string password = null)
    {
        // A null name logs the device in as a guest.
        var host = Host.AtHome(server, name, password);
        host.Send("load Season");
        host.Expect("gotSeasonList received");
        return host;
    }

    /// <summary>A pref as the host last wrote it (read again while the host is rewriting the file).</summary>
    static string Pref(Host host, string key)
    {
        string text = "";
        // Reads the file up to 20 times, 50 ms apart, until the key appears, so a read taken while
        // the file is being rewritten is retried.
        for (int i = 0; i < 20 && !text.Contains("\"" + key + "\""); i++, Thread.Sleep(50))
            text = File.ReadAllText(Path.Combine(host.Data, "playerprefs.json"));
        // Takes the value after the one-character type tag; for example, "season":["s","1"] gives
        // "1", and a key not found gives an empty string.
        return Regex.Match(text, "\"" + key + "\":\\[\"\\w\",\"([^\"]*)\"").Groups[1].Value;
    }

    [Fact]
    public void SeasonPageShowsThePlayerRankingRewardsAndTexts()
    {
        using var host = InSeason("maya", "secret3");
        host.Send("wait 0.3");
        Assert.Contains("text=\"maya\"", host.Show("pnlSeasonLobby/selfProfile/playerProfile/lblName"));
        Assert.Contains("text=\"Season Lvl. 5\"", host.Show("pnlSeasonLobby/selfProfile/lblLevel"));
        // Maya's season progress is shown as 0.8 on the progress bar.
        Assert.Contains("value=0.8", host.Show("pnlSeasonLobby/selfProfile/prgBar"));

        host.Send("click rewardBtn");
        host.Expect("gotSeasonInfo received");
        host.Send("wait 0.3");
        Assert.Contains("text=\"Winter Season (S3)\"", host.Show("pnlSeasonLobby/rewardsInfo/Title"));
        Assert.Contains("Entry Fee: 5000 chips", host.Show("pnlSeasonLobby/rewardsInfo/Label"));
        // The rewards reply logs one line for each rank range.
        host.Expect(@"^Rank 4-10 Rewards: 20000 chips \+ 0 gold\.");
        // The rank panel stays hidden until rankBtn is clicked, and that click fetches the season
        // list again.
        Assert.Contains("active=False", host.Show("rankPnl"));
        host.Send("click rankBtn");
        host.Expect("gotSeasonList received");
        host.Send("wait 0.3");
        Assert.Contains("active=True", host.Show("rankPnl"));
        Assert.Contains("sprite=\"league_gold\"", host.Show("topTable/seasonRow(Clone)"));
        // The first row shows maya with the gold league sprite and the rank 1 icon.
        Assert.Contains("sprite=\"rank1\" alpha=1", host.Show("topTable/seasonRow(Clone)/imgRank"));
        Assert.Contains("text=\"maya\"", host.Show("topTable/seasonRow(Clone)/playerProfile/lblName"));

        host.Send("click leagueRuleBtn");
        host.Send("wait 0.5");
        Assert.Contains("text=\"Seasons run for a period of time.", host.Show("viewMSG/lblInfo"));
        host.Send("click viewMSG/btnMSGOK");
        Assert.Contains("active=False", host.Show("viewMSG"));
        host.Send("click selfProfile/btnInfo");
        host.Send("wait 0.5");
        Assert.Contains("Heads-Up format", host.Show("viewMSG/lblInfo"));
    }

    [Fact]
    public void TwoPlayersMatchingGoToTheSameNewSeasonTable()
    {
        // The first device queues from Home's btnSeasonPlay, and result "0" means it is waiting
        // for an opponent.
        using var first = new Host(server);
        first.Expect(@"^\[scene\] Login");
        first.Send("click btnPlayAsGuest");
        first.Expect(@"^\[scene\] Home");
        first.Send("click btnSeasonPlay");
        first.Expect("\"result\":\"0\"");
        using var second = InSeason();
        second.Send("click playBtn");
        // The second device's match makes result "1" with a game id, and the first device must
        // receive the same id.
        string gameID = Regex.Match(second.Expect("\"result\":\"1\""), "\"gameID\":\"(\\d+)\"").Groups[1].Value;
        Assert.Contains("\"gameID\":\"" + gameID + "\"", first.Expect("\"result\":\"1\""));
        foreach (var host in new[] { first, second })
        {
            host.Expect(@"^\[scene\] Poker");
            host.Send("wait 0.3");
            // Each device stores the shared game id and sets the season pref to "1" before Poker
            // runs.
            Assert.Equal(gameID, Pref(host, "gameID"));
            Assert.Equal("1", Pref(host, "season"));
        }
    }

    [Fact]
    public void MatchingCancelledByTheButtonAndAfterTwentySecondsAlone()
    {
        using var host = InSeason();
        host.Send("click playBtn");
        // Result "0" with an empty game id means the device is still waiting.
        host.Expect("\"result\":\"0\",\"gameID\":\"\",\"msg\":\"\"");
        host.Send("click vMatch/closeBtn");
        host.Expect("gotSeasonMatchCancel received");
        host.Send("wait 0.5");
        Assert.Contains("text=\"Cancel matching\"", host.Show("viewMSG/lblInfo"));
        // Cancelling hides the matching view and shows "Cancel matching".
        Assert.Contains("active=False", host.Show("vMatch"));

        host.Send("click playBtn");
        host.Expect("gotSeasonMatch received");
        host.Expect("gotSeasonMatch received");
        // A longer wait value is passed here, since the cancel comes only after about twenty
        // seconds with no opponent.
        host.Expect("gotSeasonMatchCancel received", 25);
        host.Send("wait 0.5");
        Assert.Contains("text=\"Sorry, match failure\"", host.Show("viewMSG/lblInfo"));
    }

    [Fact]
    public void MatchRefusedWithoutTheEntryFeeOrWithoutASeason()
    {
        string data;
        using (var host = InSeason("ken", "secret4"))
        {
            data = host.Data;
            host.Send("click playBtn");
            host.Expect("gotSeasonMatch received");
            host.Send("wait 0.5");
            // Ken's 1200 chips are below the 5000-chip entry fee, so matching is refused.
            Assert.Contains("text=\"The season entry fee is 5000 chips; you have 1200.\"", host.Show("viewMSG/lblInfo"));
            Assert.Contains("active=False", host.Show("vMatch"));
        }
        string prefs = Path.Combine(data, "playerprefs.json");
        // Changing the dealer id from 1 to 9 in the saved prefs makes the server send an empty
        // season list.
        File.WriteAllText(prefs, File.ReadAllText(prefs).Replace("\"playerDealerId\":[\"s\",\"1\"]", "\"playerDealerId\":[\"s\",\"9\"]"));
        using (var host = new Host(server, "Home", data))
        {
            // The restarted device begins on Home and waits for its connection to open before
            // loading Season.
            host.Expect("Open received");
            host.Send("load Season");
            Assert.Contains("\"response\":[]", host.Expect("gotSeasonList received"));
            host.Send("click rewardBtn");
            host.Expect("gotSeasonInfo received");
            host.Send("wait 0.5");
            Assert.Contains("text=\"There is no season running now.\"", host.Show("pnlSeasonLobby/rewardsInfo/Label"));
            host.Send("click playBtn");
            host.Expect("gotSeasonMatch received");
            host.Send("wait 0.5");
            Assert.Contains("text=\"There is no season running now.\"", host.Show("viewMSG/lblInfo"));
        }
    }

    [Fact]
    public void StorePanelOnlyContactsTheStore()
    {
        using var host = InSeason();
        host.Send("click btnStore");
        // The store button opens the buy-chips view, and a purchase button only shows a notice.
        Assert.Contains("active=True", host.Show("viewBuyChips"));
        host.Send("click btnBuyChips1");
        host.Send("wait 0.5");
        Assert.Contains("text=\"Contacting store..\"", host.Show("pnlNotify/StaticText"));
        host.Send("click btnCloseBuyChips");
        Assert.Contains("active=False", host.Show("viewBuyChips"));
    }

    [Fact]
    public void ReturnGoesHomeAndClearsTheSeasonFlag()
    {
        using var host = InSeason();
        // Opening Season sets the season pref to "1", and Return resets it to "0".
        Assert.Equal("1", Pref(host, "season"));
        host.Send("click returnBtn");
        host.Expect(@"^\[scene\] Home");
        Assert.Equal("0", Pref(host, "season"));
    }
}
