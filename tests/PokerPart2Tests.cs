/*
 * Tests the poker table beyond plain betting: chat, gifts, standing up and sitting out, add-ons,
 * tournament table moves, season results, the vibrate and voice settings, and voice messages. Sit
 * makes a new account, opens Home's play-now table and buys in through TakeSeat, and Table waits
 * until both of its players see the first betting round (hand 5). AtTable instead writes a gameID
 * and season into a new player's playerprefs.json and starts the Poker scene straight on that
 * table. Table states arrive as JSON log lines matched by regex, and Stack reads one seat's chips
 * from such a line. The voice test runs the engine inside the test process and reads scene objects
 * through Engine.Call.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text.Json;
using System.Text.RegularExpressions;
using System.Threading;
using UnityEngine;
using Xunit;

[Collection("server")]
public class PokerPart2Tests
{
    readonly StandInServer server;
    public PokerPart2Tests(StandInServer server) { this.server = server; }

    /// <summary>A device and its seat.</summary>
    sealed class Player : IDisposable
    {
        /// <summary>
        /// Seat is the zero-based seat the server reported, which can differ from the seat asked
        /// for.
        /// </summary>
        public Host Host; public string Name; public int Seat;
        /// <summary>
        /// Panel names use the zero-based seat, so seat 2 is pnlPlayer2, matching btnSit2.
        /// </summary>
        public string Panel => "pnlPlayer" + Seat;
        public void Send(string command) => Host.Send(command);
        public string Show(string name) => Host.Show(name);
        public string Expect(string pattern) => Host.Expect(pattern);
        public void Dispose() => Host.Dispose();
    }

    /// <summary>A new player at Home's play-now table, seated (seat N if free) with half the bank.</summary>
    Player Sit(int seat)
    {
        var host = Host.NewPlayer(server, out string name);
        // The wait lets Home finish setting up before the play button is clicked.
        host.Send("wait 1");
        host.Send("click btnCashGamePlay");
        // The first state line, a JSON object that begins with gameID, shows that the table is
        // open.
        host.Expect(@"^\{""gameID"":""\d+""");
        // A slider of 0.5 buys in half, so the bank keeps 5000, as the leave and add-on tests
        // below rely on.
        return new Player { Host = host, Name = name, Seat = TakeSeat(host, seat, "0.5") };
    }

    /// <summary>
    /// Clicks the seat, sets the buy-in slider to a fraction, confirms, waits for a gotJoinGame
    /// with an empty error, then takes the seat from the server's "iam" field rather than from the
    /// seat number that was asked for.
    /// </summary>
    static int TakeSeat(Host host, int seat, string slider = "1")
    {
        host.Send("click btnSit" + seat);
        host.Send("set sldBuyInAmount " + slider);
        host.Send("click viewBuyIn/btnBuyInOK");
        host.Expect("gotJoinGame received.*\"error\":\"\"");
        // The pattern matches only an iam of 1 to 9, which is one-based, so "iam":5 gives seat 4.
        return int.Parse(Regex.Match(host.Expect(@"""iam"":[1-9],"), @"""iam"":(\d)").Groups[1].Value) - 1;
    }

    /// <summary>Two new players at one cash table, in the first betting round.</summary>
    (Player, Player) Table()
    {
        // The first player sits before the second exists; hand 5 is the first betting round, and
        // both devices must reach it before the test goes on.
        Player a = Sit(2), b = Sit(4);
        b.Expect(@"""hand"":5,");
        a.Expect(@"""hand"":5,");
        return (a, b);
    }

    /// <summary>A new player's device opened on table gameID, as the Season and Lobby scenes store it.</summary>
    Host AtTable(int gameID, string season, out string name)
    {
        string data;
        // This device only creates the account and its data folder; it is disposed before its
        // prefs file is changed.
        using (var home = Host.NewPlayer(server, out name)) data = home.Data;
        string file = Path.Combine(data, "playerprefs.json");
        // The prefs file maps each key to a pair of type tag and value, so gameID and season are
        // both written with the string tag "s".
        var prefs = JsonSerializer.Deserialize<Dictionary<string, string[]>>(File.ReadAllText(file));
        prefs["gameID"] = new[] { "s", gameID.ToString() };
        prefs["season"] = new[] { "s", season };
        File.WriteAllText(file, JsonSerializer.Serialize(prefs));
        var host = new Host(server, "Poker", data);
        // The Poker scene takes the table from prefs; its first state line must carry that gameID.
        host.Expect(@"^\{""gameID"":""" + gameID);
        return host;
    }

    /// <summary>
    /// Reads the seat's "potsN" value from a state line, for example "pots2":"4800" with seat 2
    /// gives 4800.
    /// </summary>
    static int Stack(string state, int seat) => int.Parse(Regex.Match(state, @"""pots" + seat + @""":""(\d+)""").Groups[1].Value);

    [Fact]
    public void ChatTypedAndPhrasesShowOnTheSendersSeatAtBothTables()
    {
        var (a, b) = Table();
        using (a) using (b)
        {
            // The ampersand checks that typed text reaches both tables unchanged.
            a.Send("type wdgTxtLogs/pnltxtLogs/txtInput Hi & bye");
            a.Send("click wdgTxtLogs/pnltxtLogs/txtConfirm");
            foreach (var h in new[] { a, b })
            {
                h.Send("wait 1");
                Assert.Contains("text=\"Hi & bye\"", h.Show(a.Panel + "/pnlBlerb/lblStatic"));
                // The log line shows the sender's name inside a colour tag that [-] closes.
                Assert.Contains("last=\"[8bddfc]" + a.Name + ":[-] Hi & bye\"", h.Show("wdgTxtLogs/pnltxtLogs/txtLogs"));
            }
            a.Send("click btnChat");
            a.Send("wait 0.6");
            Assert.Contains("alpha=1", a.Show("wdgChat/pnlChat"));
            // A preset phrase closes the panel and sends a chat request whose txt parameter is
            // empty, since nothing was typed.
            a.Send("click btnText (3)");
            a.Send("wait 0.6");
            Assert.Contains("alpha=0", a.Show("wdgChat/pnlChat"));
            a.Expect(@"API => .*chat\.php\?txt=&");
            a.Send("click btnChat");
            // Closing the panel by its button sends nothing, as the next check of alpha shows.
            a.Send("click btnCloseChat");
            a.Send("wait 0.6");
            Assert.Contains("alpha=0", a.Show("wdgChat/pnlChat"));
        }
    }

    [Fact]
    public void AGiftFromTheBankFliesToTheSeatAtBothTablesAndATooDearOneSaysWhy()
    {
        var (a, b) = Table();
        using (a) using (b)
        {
            // {0} takes the gift category, giving the path of the first gift in that category's
            // grid.
            string grid = "wdgGift/pnlGift/{0}List/{0}Grid/giftImage(Clone)";
            // Clicking an occupied seat's button opens that seat's panel buttons, among them
            // btnGift.
            a.Send("click btnSit" + b.Seat);
            a.Send("click " + b.Panel + "/btnGift");
            a.Send("wait 0.6");
            Assert.Contains("alpha=1", a.Show("wdgGift/pnlGift"));
            a.Send("click wdgGift/pnlGift/btnFoods");
            // The first food costs 500 and the first emoji 100000, which the failed purchase below
            // uses.
            Assert.Contains("text=\"500\"", a.Show(string.Format(grid, "foods") + "/Label"));
            a.Send("click wdgGift/pnlGift/btnEmojis");
            Assert.Contains("text=\"100000\"", a.Show(string.Format(grid, "emojis") + "/Label"));
            a.Send("click wdgGift/pnlGift/btnDrinks");
            a.Send("click " + string.Format(grid, "drinks"));
            Assert.Contains("Confirm to buy Beer(200 Chips) to " + b.Name, a.Show("viewGift/lblGiftInfo"));
            a.Send("click viewGift/btnConfirmGift");
            // The purchase is paid from the bank, and the server then sends both tables a notice
            // that starts the gift animation.
            a.Expect("gotGiftPurchase received.*The gift purchase successful!");
            foreach (var h in new[] { a, b })
            {
                h.Expect("tableNotice received.*tableGiftAnimation");
                // "recieved" is spelled as the game writes it, so the match must keep that
                // spelling.
                Assert.Contains(b.Name + "[-] recieved a Beer from [fc8bfc]" + a.Name, h.Show("wdgTxtLogs/pnltxtLogs/txtLogs"));
                // The gift takes time to fly to the seat before lastGift shows its 48x48 picture.
                h.Send("wait 2.5");
                Assert.Contains("texture=48x48", h.Show(b.Panel + "/lastGift"));
            }
            a.Send("click " + b.Panel + "/btnGift");
            a.Send("click wdgGift/pnlGift/btnEmojis");
            a.Send("click " + string.Format(grid, "emojis"));
            a.Send("click viewGift/btnConfirmGift");
            a.Send("wait 1");
            // The bank held 5000 after the half buy-in; the 200-chip Beer leaves 4800, far short
            // of the Crown's 100000.
            Assert.Contains("You need 100000 chips for the Crown; you have 4800.", a.Show("viewMSG/lblInfo"));
        }
        // The pictures are fetched once: the next start on this device keeps the files.
        string beer = Path.Combine(a.Host.Data, "gifts", "1.png");
        // A restart on the same data receives the table gifts again, but the picture's unchanged
        // write time shows it was not downloaded again.
        var written = File.GetLastWriteTimeUtc(beer);
        using var again = new Host(server, "Poker", a.Host.Data);
        again.Expect("gotTableGifts received");
        again.Send("wait 1");
        Assert.Equal(written, File.GetLastWriteTimeUtc(beer));
        Assert.Contains("text=\"200\"", again.Show("wdgGift/pnlGift/drinksList/drinksGrid/giftImage(Clone)" + "/Label"));
    }

    [Fact]
    public void StandUpKeepsWatchingAndLeavingPutsTheStackInTheBankAndOpensLobby()
    {
        var (a, b) = Table();
        using (a) using (b)
        {
            b.Send("click btnBackNow");
            b.Send("click btnStandUp");
            b.Expect("sitoutRsp received");
            // Waits at the first device for a state in which the second player's name entry is
            // empty, meaning the seat is free, and reads the first player's own stack from that
            // line.
            int stack = Stack(a.Expect(@"""iam"":" + (a.Seat + 1) + @",.*""names" + b.Seat + @""":"""","), a.Seat);
            b.Send("wait 0.5");
            // The freed seat shows "Loading", and chat is disabled for a player who no longer sits
            // but still watches the table.
            Assert.Contains("text=\"Loading\"", b.Show(b.Panel + "/pnlFrame/lblName"));
            Assert.Contains("enabled=False", b.Show("btnChat"));

            a.Send("click btnBackNow");
            a.Send("click btnBack");
            a.Expect(@"^\[scene\] Lobby");
            // Going to Home loads the profile, where the bank is the 5000 left after buying in
            // plus the stack brought back, for example 5050 gives "10050 chips".
            a.Send("load Home");
            a.Expect("gotProfile received");
            a.Send("wait 0.5");
            Assert.Contains("text=\"" + (5000 + stack) + " chips\"", a.Show("lblBuyChips"));
        }
    }

    [Fact]
    public void SitOutMarksTheSeatAtBothTablesUntilImBack()
    {
        var (a, b) = Table();
        using (a) using (b)
        {
            string status = a.Panel + "/pnlFrame/imgFold/Status";
            a.Send("click pnlTable/btnSitout");
            a.Send("wait 1");
            Assert.Contains("text=\"I'm Back\"", a.Show("pnlTable/btnSitout/Label"));
            // The same status field reads "Sit Out" on the player's own device and "Sitting Out"
            // at the other table.
            Assert.Contains("text=\"Sit Out\"", a.Show(status));
            Assert.Contains("text=\"Sitting Out\"", b.Show(status));
            // The hand ends, and no new one deals him in until he is back.
            b.Send("click btnCheckFold");
            // After the fold the state shows hand 0, and no hand 1 may follow while one of the two
            // players sits out.
            b.Expect(@"""hand"":0,");
            Assert.False(b.Host.Saw(@"""hand"":1,"));
            a.Send("click pnlTable/btnSitout");
            // Once he is back, the next hand deals him a face-down card at the other table.
            Assert.Contains("\"cards" + a.Seat + "a\":\"facedown\"", b.Expect(@"""hand"":1,"));
            a.Send("wait 1");
            Assert.Contains("text=\"Sit Out\"", a.Show("pnlTable/btnSitout/Label"));
            // Both tables clear the status field after the player is back.
            Assert.Contains("text=\"\"", a.Show(status));
            Assert.Contains("text=\"\"", b.Show(status));
        }
    }

    [Fact]
    public void CashAddOnOutOfTheHandFromTheBankWithinTheLimit()
    {
        var (a, b) = Table();
        using (a) using (b)
        {
            // Opening the add-on dialog during a hand shows its title and a slider text of 1, and
            // must log no exception.
            a.Send("click pnlTable/btnAddon");
            Assert.Contains("text=\"ADD ON\"", a.Show("viewBuyIn/lblTitle"));
            Assert.Contains("text=\"1\"", a.Show("viewBuyIn/sldBuyInAmount/Static"));
            Assert.DoesNotContain(a.Host.Lines, l => l.StartsWith("[exception]"));
            a.Send("set sldBuyInAmount 0.2");
            a.Send("click viewBuyIn/btnBuyInOK");
            // During the hand the server refuses the add-on and tells the player to wait until he
            // is out of the hand.
            a.Expect("gotTnmAddon received.*Add chips once you are out of the hand.");
            a.Send("click btnCheckFold");
            // After the fold, hand 14 is the end of the hand, and its state gives the player's
            // stack.
            int stack = Stack(a.Expect(@"""hand"":14,"), a.Seat);
            a.Send("click pnlTable/btnAddon");
            a.Send("set sldBuyInAmount 1");
            a.Send("click viewBuyIn/btnBuyInOK");
            // The full slider asks for 10000 minus the stack; with 5000 in the bank that is too
            // much, for example a stack of 4950 needs 5050.
            a.Expect("gotTnmAddon received.*You need " + (10000 - stack) + " chips in the bank; you have 5000.");
            a.Send("click pnlTable/btnAddon");
            a.Send("set sldBuyInAmount 0.5");
            a.Send("click viewBuyIn/btnBuyInOK");
            // Half the slider adds half the room up to 10000, for example a stack of 4950 becomes
            // 4950 + 2525 = 7475.
            a.Expect(@"""pots" + a.Seat + @""":""" + (stack + (int)Math.Round(0.5 * (10000 - stack))) + @"""");
        }
    }

    [Fact]
    public void ATournamentMovesALonePlayerToAFullerTableAndItsAddOnIsOnce()
    {
        // One player sits alone at tournament table 8803 while another waits at 8802, so the lone
        // player is moved to 8802.
        using var b = AtTable(8802, "0", out string bn);
        TakeSeat(b, 2);
        using var a = AtTable(8803, "0", out string an);
        TakeSeat(a, 0);
        a.Expect("gotNewGameID received.*\"gameID\":\"8802\"");
        // After the move, the state at 8802 lists both names, in seats 0 and 2.
        a.Expect(@"""gameID"":""8802"".*""names0"":""" + an + @""".*""names2"":""" + bn);
        a.Send("click pnlTable/btnAddon");
        a.Send("click pnlAddon/btnConfirmAddon");
        // The tournament add-on goes through its own confirm panel and gives 2000 chips for 500; a
        // second try is refused.
        a.Expect("gotTnmAddon received.*Add-on done: 2000 chips for 500.");
        a.Send("click viewMSG/btnMSGOK");
        a.Send("click pnlTable/btnAddon");
        a.Send("click pnlAddon/btnConfirmAddon");
        a.Send("wait 1");
        Assert.Contains("You have had your add-on in this tournament.", a.Show("viewMSG/lblInfo"));
    }

    [Fact]
    public void ASeasonTableEndsWithTheResultAndGoesToSeason()
    {
        // Season "1" makes this a season table; the first player folds in hand 5, so the other one
        // wins.
        using var a = AtTable(8801, "1", out _);
        TakeSeat(a, 0);
        using var b = AtTable(8801, "1", out _);
        TakeSeat(b, 2);
        a.Expect(@"""hand"":5,");
        a.Send("click btnCheckFold");
        // winFlag 0 marks the loser and 1 the winner in the seasonTableResult notice.
        a.Expect("tableNotice received.*seasonTableResult.*\"winFlag\":\"0\"");
        b.Expect("tableNotice received.*seasonTableResult.*\"winFlag\":\"1\"");
        a.Send("wait 0.5");
        Assert.Contains("sprite=\"word_failed\"", a.Show("pnlGameResult/title"));
        // The loss may read -20 or -40, so the pattern accepts both.
        Assert.Matches("text=\"-[24]0\"", a.Show("pnlGameResult/Label"));
        Assert.Contains("sprite=\"word_win\"", b.Show("pnlGameResult/title"));
        Assert.Contains("value=0.1", b.Show("pnlGameResult/prgBar"));  // 10 season points, as the level line reads
        // Confirming the result opens Season, and the winner's back button also leads to Season.
        a.Send("click pnlGameResult/btnConfirm");
        a.Expect(@"^\[scene\] Season");
        b.Send("click btnBackNow");
        b.Send("click btnBack");
        b.Expect(@"^\[scene\] Season");
    }

    [Fact]
    public void VibrateIsKeptAndBuzzesOnYourTurnAndTheDealerSpeaksWithVoiceOn()
    {
        using var a = Sit(2);
        // Both settings are on before the second player sits, so his sit-down is spoken at the
        // first device.
        a.Send("set chkVibrate true");
        a.Send("set chkVoice true");
        using var b = Sit(4);
        a.Expect(@"^\[speech\] say " + b.Name + " sits down with 5000");
        // If the second player acts first in hand 5, he calls so that the turn moves on; either
        // way the first device vibrates when its turn comes.
        if (b.Expect(@"""hand"":5,").Contains(@"""shifttomove"":""" + b.Name)) b.Send("click btnCall");
        a.Expect(@"^\[device\] vibrate");
        // The stored entry reads integer 0 after the box was checked, and reloading Poker still
        // shows the box checked.
        Assert.Contains("\"Vibrate\":[\"i\",\"0\"]", File.ReadAllText(Path.Combine(a.Host.Data, "playerprefs.json")));
        a.Send("load Poker");
        a.Send("wait 1");
        Assert.Contains("value=True", a.Show("chkVibrate"));
    }

    [Fact]
    public void VoiceMessagesPlayOnTheirSeatUnlessMutedOrYourOwn()
    {
        // Nothing in src calls voiceQueue.addVoices and the host has no command for it, so this
        // device runs in the test process: a's data, opened on the table where b sits.
        using var b = Sit(4);
        string bn = b.Name;
        string data;
        // This device only makes the account and enters the table once, so that its data folder
        // opens on that table; it is closed before the engine runs in this process.
        using (var a = Host.NewPlayer(server, out _))
        {
            data = a.Data;
            a.Send("wait 1");
            a.Send("click btnCashGamePlay");
            a.Expect(@"^\{""gameID"":""\d+""");
        }
        // The engine in this process reads the server address and the data folder from these
        // environment variables.
        Environment.SetEnvironmentVariable("GAME_SERVER", server.Url);
        Environment.SetEnvironmentVariable("GAME_DATA", data);
        // The invariant culture makes number formatting on the engine thread independent of the
        // machine's locale, and a background thread does not keep the test process alive.
        new Thread(() => { CultureInfo.CurrentCulture = CultureInfo.InvariantCulture; Engine.Run("Poker"); }) { IsBackground = true }.Start();
        scenePoker poker = null;
        voiceQueue queue = null;
        // Reads the alpha of the seat's talking sprite on the engine thread and hands it back to
        // the test thread.
        Func<float> talking = () => { float v = 0; Engine.Call(() => v = poker.playerPanel[b.Seat].transform.Find("talking").GetComponent<UISprite>().alpha); return v; };
        // Polls until the scene is found and shows the second player's name on his seat; the ?.
        // covers the time before playerPanel is set.
        Until(() => { string seat = ""; Engine.Call(() => { poker = GameObject.Find("UI Root").GetComponent<scenePoker>(); seat = poker.playerPanel?[b.Seat].transform.Find("pnlFrame/lblName").GetComponent<UILabel>().text; }); return seat == bn; });
        // Queues message 7 from the second player, with the seat given one-based.
        Engine.Call(() => { queue = GameObject.Find("UI Root").GetComponent<voiceQueue>(); queue.addVoices(bn, 7, b.Seat + 1); });
        string wav = Path.Combine(data, "play0.wav");
        // While the message plays, its WAV file is in the data folder and the talking sprite is
        // shown.
        Until(() => File.Exists(wav) && talking() == 1);
        // After playing, the file is gone, the sprite is hidden and the queue is no longer busy.
        Until(() => !File.Exists(wav) && talking() == 0 && !queue.processFlag);
        Assert.Equal(bn.Length / 2f, queue.aud.clip.length);  // the WAV's own length

        // Skipped at once, with no request: a muted player's message, and your own.
        string sprite = "";
        bool mutedWaits = true, ownWaits = true;
        Engine.Call(() =>
        {
            var mute = poker.playerPanel[b.Seat].transform.Find("btnMute").gameObject;
            // Starting from notice_on makes the click below switch the button to notice_off, the
            // muted state.
            mute.GetComponent<UISprite>().spriteName = "notice_on"; // the scene's sprite
            UIEventListener.Get(mute).onClick(mute);
            sprite = mute.GetComponent<UISprite>().spriteName;
            // A muted sender's message is not taken up, so processFlag stays false.
            queue.addVoices(bn, 8, b.Seat + 1);
            mutedWaits = queue.processFlag;
            // The own name with another seat, for example seat 4 gives (5 % 9) + 1 = 6, is skipped
            // as well.
            queue.addVoices(PlayerPrefs.GetString("playerName"), 9, (b.Seat + 1) % 9 + 1);
            ownWaits = queue.processFlag;
        });
        Assert.Equal("notice_off", sprite);
        Assert.False(mutedWaits);
        Assert.False(ownWaits);
        // The two skipped messages leave curNo at 1, as it was after the one played message.
        Assert.Equal(1, queue.curNo);
        Engine.Call(() => poker.btnBack());  // off the table, so that it no longer watches it
        Until(() => Engine.CurrentScene == "Lobby");
    }

    /// <summary>
    /// Polls the condition every 30 ms and fails the test with "timed out" once the given seconds,
    /// 15 by default, have passed.
    /// </summary>
    static void Until(Func<bool> test, int seconds = 15)
    {
        var until = DateTime.Now.AddSeconds(seconds);
        while (!test()) { Assert.True(DateTime.Now < until, "timed out"); Thread.Sleep(30); }
    }
}
