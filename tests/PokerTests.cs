/*
 * Plays cash-table poker with two devices logged into seeded accounts and checks the table from
 * both sides. Player logs in, or registers when an email is given, and Open picks five seats and
 * opens Home's table. Sit buys in with a slider fraction of 10000, so 0.5 is 5000 and 0.3 is 3000.
 * Turn waits for the state where a named player is to act at a given hand stage, with the dealer
 * text beginning with "after"; the tests read hand 5 as the first betting round, 6 with the first
 * three cards, 8 after "Turn: ", 10 after "River: " and 14 as the end. Table puts two players
 * together this way, and Until polls a widget until tweens have finished.
 */
using System;
using System.IO;
using System.Text.RegularExpressions;
using Xunit;

[Collection("server")]
public class PokerTests
{
    readonly StandInServer server;
    public PokerTests(StandInServer server) { this.server = server; }

    /// <summary>A device logged in as name (a new account first when email is given), at Home.</summary>
    Host Player(string name, string password, string email = null)
    {
        var host = new Host(server);
        host.Expect(@"^\[scene\] Login");
        // Giving an email selects registering; the login and create fields differ only in their
        // prefix.
        host.Send(email == null ? "click btnLoginA" : "click btnRegister");
        host.Send("type " + (email == null ? "txtLoginUsername " : "txtCreateUsername ") + name);
        host.Send("type " + (email == null ? "txtLoginPassword " : "txtCreatePassword ") + password);
        if (email != null) host.Send("type txtCreateEmail " + email);
        host.Send(email == null ? "click btnLogin" : "click btnCreateAccount");
        host.Expect(@"^\[scene\] Home");
        return host;
    }

    /// <summary>Home's play at five seats: the table opens and shows its first state.</summary>
    static void Open(Host host)
    {
        host.Send("wait 1");
        // btnCashGamePlayers picks the five-seat table before the play button is clicked.
        host.Send("click btnCashGamePlayers");
        host.Send("click btnCashGamePlay");
        host.Expect(@"^\[scene\] Poker");
        host.Expect(@"^\{""gameID"":""\d+""");
    }

    /// <summary>btnSitN, the slider, btnBuyInOK; gives the gotJoinGame line.</summary>
    static string Sit(Host host, int seat, string slider)
    {
        host.Send("click btnSit" + seat);
        host.Send("set sldBuyInAmount " + slider);
        host.Send("click viewBuyIn/btnBuyInOK");
        return host.Expect("gotJoinGame received");
    }

    /// <summary>Waits for the state in which name is to act at this stage (after the dealer's text).</summary>
    static string Turn(Host host, string name, int hand, string after = "")
        => host.Expect(@"""shifttomove"":""" + name + @""",""dealer"":-?\d+,""hand"":" + hand + @",.*""dealertxt"":""" + after);

    /// <summary>Shows name until it shows text (tweens take some frames); gives the last line.</summary>
    static string Until(Host host, string name, string text)
    {
        // Polls up to 20 more times, 0.25 s apart, and gives back the last line even without a
        // match, so the caller's assertion shows what was there.
        string line = host.Show(name);
        for (int i = 0; i < 20 && !line.Contains(text); i++) { host.Send("wait 0.25"); line = host.Show(name); }
        return line;
    }

    /// <summary>alice (or the named player on the device given) at seat 2 and bob at seat 4 of one table: the first hand starts with her (dealer, small blind) to act.</summary>
    (Host, Host) Table(Host alice = null, string name = "alice")
    {
        // A prepared device can be passed in, and then name must be its account, since Turn waits
        // for that name to act.
        alice = alice ?? Player("alice", "secret1");
        var bob = Player("bob", "secret2");
        Open(alice);
        // Half the slider buys in 5000 for the first player and 0.3 buys in 3000 for the second.
        Assert.Contains("\"error\":\"\"", Sit(alice, 2, "0.5"));
        Open(bob);
        Assert.Contains("\"error\":\"\"", Sit(bob, 4, "0.3"));
        // Both devices wait until the first player, at seat 2, is to act in hand 5.
        Turn(alice, name, 5);
        Turn(bob, name, 5);
        return (alice, bob);
    }

    /// <summary>A device logged in as name, restarted at Home with the level display on (Welcome turns it off).</summary>
    Host WithLevels(string name, string password)
    {
        string data;
        using (var first = Player(name, password))
        {
            first.Expect("gotProfile received");
            first.Send("wait 1");
            first.Show("btnCashGamePlay");
            data = first.Data;
        }
        string prefs = Path.Combine(data, "playerprefs.json");
        // The level flag is stored as the string "false"; rewriting it before the restart turns
        // levels on, and "Home End" marks that Home has finished setting up.
        File.WriteAllText(prefs, File.ReadAllText(prefs).Replace("\"playerLevelEnabled\":[\"s\",\"false\"]", "\"playerLevelEnabled\":[\"s\",\"true\"]"));
        var restarted = new Host(server, "Home", data);
        restarted.Expect("^Home End");
        return restarted;
    }

    [Fact]
    public void OpenATableAndSitDown()
    {
        using var alice = Player("alice", "secret1");
        using var bob = Player("bob", "secret2");
        Open(alice);
        // Opening the table shows the buy-in view, and seat 1's button is disabled.
        Assert.Contains("active=True", alice.Show("viewBuyIn"));
        Assert.Contains("enabled=False", alice.Show("btnSit1"));
        alice.Send("click btnSit2");
        Assert.Contains("BUY IN", alice.Show("viewBuyIn/lblTitle"));
        alice.Send("set sldBuyInAmount 0.5");
        // Half the slider shows 5,000, written with a thousands separator.
        Assert.Contains("text=\"5,000\"", alice.Show("viewBuyIn/sldBuyInAmount/Static"));
        alice.Send("click viewBuyIn/btnBuyInOK");
        alice.Expect("gotJoinGame received.*\"error\":\"\"");
        alice.Expect(@"""names2"":""alice""");
        Assert.Contains("text=\"5000\"", alice.Show("pnlPlayer2/lblBank"));

        Open(bob);
        Assert.Contains("text=\"alice\"", bob.Show("pnlPlayer2/pnlFrame/lblName"));
        Assert.Contains("\"error\":\"\"", Sit(bob, 4, "0.3"));
        Turn(bob, "alice", 5);
        alice.Send("click btnSit4");
        Assert.Contains("enabled=True", alice.Show("pnlPlayer4/btnProfile"));
        // The 3000 buy-in less the 100 big blind leaves 2900; the 50 small blind and 100 big blind
        // make the pot of 150.
        Assert.Contains("text=\"2900\"", alice.Show("pnlPlayer4/lblBank"));
        Assert.Contains("text=\"50\"", bob.Show("pnlAction2/widget/lblAmount"));
        Assert.Contains("text=\"100\"", bob.Show("pnlAction4/widget/lblAmount"));
        Assert.Contains("text=\"150\"", bob.Show("pnlWinPot/lblPot"));
        Assert.Contains("sprite=\"facedown\"", bob.Show("pnlPlayer2/pnlCards/cardA"));
        // The player's own cards show face up on his device, while the other seat's cards stay
        // face down.
        Assert.DoesNotContain("facedown", bob.Show("pnlPlayer4/pnlCards/cardA"));
    }

    [Fact]
    public void BackFromAProfileTheTableGoesOnUpdating()
    {
        using var alice = Player("alice", "secret1");
        Open(alice);
        Assert.Contains("\"error\":\"\"", Sit(alice, 2, "0.5"));
        // Clicking one's own seat enables its profile button.
        alice.Send("click btnSit2");
        Assert.Contains("enabled=True", alice.Show("pnlPlayer2/btnProfile"));
        alice.Send("click pnlPlayer2/btnProfile");
        alice.Expect(@"^\[scene\] Profile");
        alice.Send("click btnBack");
        alice.Expect(@"^\[scene\] Poker");
        // Back from Profile, Poker asks for the table gifts again, and then still shows a player
        // who sits down afterwards.
        alice.Expect("gotTableGifts received");
        using var bob = Player("bob", "secret2");
        Open(bob);
        Assert.Contains("\"error\":\"\"", Sit(bob, 4, "0.3"));
        alice.Expect(@"""names4"":""bob""");
        alice.Send("wait 0.5");
        Assert.Contains("text=\"bob\"", alice.Show("pnlPlayer4/pnlFrame/lblName"));
    }

    [Fact]
    public void PlayAHandToTheShowdown()
    {
        var (alice, bob) = Table();
        using (alice) using (bob)
        {
            // The turn timer is counting down, so its fill is a fraction below 1.
            Assert.Matches("fill=0\\.[0-9]", Until(alice, "pnlPlayer2/timer", "fill=0.9"));
            // The small blind needs 50 more to match the 100 big blind.
            Assert.Contains("text=\"50\"", alice.Show("pnlCallAction/btnCall/Label"));
            alice.Send("click btnCall");
            Turn(bob, "bob", 5);
            Assert.Contains("sprite=\"actcall\"", bob.Show("pnlAction2/imgAction"));
            bob.Send("click btnRaise");
            Assert.Contains("alpha=1", bob.Show("pnlBetAction"));
            bob.Send("click btnBetCancel");
            Assert.Contains("alpha=0", bob.Show("pnlBetAction"));
            bob.Send("click btnRaise");
            bob.Send("set sldBetAmount 0.5");
            // Half the slider adds 800, which with the 100 already in the pot gives "bob raises to
            // 900".
            Assert.Contains("text=\"800\"", bob.Show("sldBetAmount/Label"));
            bob.Send("click btnBetConfirm");
            Turn(alice, "alice", 5, "bob raises to 900");
            Assert.Contains("text=\"800\"", alice.Show("pnlAction4/widget/lblAmount"));
            alice.Send("click btnCall");

            Turn(alice, "bob", 6);
            Assert.Contains("alpha=1", Until(alice, "pnlTable/imgCard3", "alpha=1"));
            // With no bet to call, the auto-call button turns into auto-check.
            alice.Send("click pnlControls/pnlWaiting/btnAutoCall");
            Assert.Contains("sprite=\"btnAutoCheck\"", alice.Show("pnlControls/pnlWaiting/btnAutoCall"));
            bob.Send("click btnCheck");
            // The auto-check acts for the first player as soon as the other one checks.
            bob.Expect("\"dealertxt\":\"alice checks.\"");
            Turn(bob, "bob", 8, "Turn: ");
            Assert.Matches("text=\"[A-Z][a-z]", alice.Show("pnlPlayer2/HandRank/Rank"));
            Assert.Matches("fill=0\\.[0-9]", alice.Show("pnlPlayer2/HandRank/HandMeter"));

            bob.Send("click btnCheck");
            Turn(alice, "alice", 8, "bob checks");
            alice.Send("click btnBet");
            // A slider of 0 bets the smallest amount, 100.
            alice.Send("set sldBetAmount 0");
            alice.Send("click btnBetConfirm");
            Turn(bob, "bob", 8, "alice bets 100.");
            bob.Send("click btnCall");
            Turn(bob, "bob", 10, "River: ");
            Assert.Contains("alpha=1", Until(bob, "pnlTable/imgCard5", "alpha=1"));
            bob.Send("click btnCheck");
            Turn(alice, "alice", 10, "bob checks");
            alice.Send("click btnCheck");

            string end = bob.Expect(@"""hand"":14,");
            // The end state names the winner and gives seat 2's stack, which its bank label must
            // show.
            string winner = Regex.Match(end, @"""winner1"":""(\w+)").Groups[1].Value, stack = Regex.Match(end, @"""pots2"":""(\d+)").Groups[1].Value;
            Assert.Contains("sprite=\"winner-", Until(bob, winner == "alice" ? "pnlPlayer2/imgWinner" : "pnlPlayer4/imgWinner", "winner-"));
            // At the showdown the first player's cards are shown face up at the other table.
            Assert.DoesNotContain("facedown", bob.Show("pnlPlayer2/pnlCards/cardA"));
            Assert.Contains("text=\"" + stack + "\"", bob.Show("pnlPlayer2/lblBank"));
        }
    }

    [Fact]
    public void FoldPreselectedFoldAndAllIn()
    {
        var (alice, bob) = Table();
        using (alice) using (bob)
        {
            // Folding before the flop leaves one player: 2900 plus the 150 pot gives his bank of
            // 3050.
            alice.Send("click btnCallFold");
            bob.Expect("\"languageKey\":\"GAME_MSG_ALLFOLD\"");
            Assert.Contains("text=\"3050\"", bob.Show("pnlPlayer4/lblBank"));
            Assert.Contains("alpha=1", bob.Show("pnlPlayer2/pnlFrame/imgFold"));
            bob.Send("wait 1.2");  // the folded cards slide to the deck and fade out
            Assert.Contains("alpha=0", bob.Show("playerDealCard12"));

            // In the next hand the blinds move, so the second player is to act first.
            Turn(alice, "bob", 5, "Blinds");
            // The preselected fold acts for the first player when the second goes all-in, and he
            // wins the 200 in blinds.
            alice.Send("click pnlControls/pnlWaiting/btnAutoFold");
            bob.Send("click btnRaise");
            bob.Send("set sldBetAmount 1");
            bob.Send("click btnBetConfirm");
            // A full slider puts in his whole stack of 3050.
            bob.Expect("bob is all-in with 3050");
            bob.Expect("bob wins 200.");

            Turn(alice, "alice", 5, "Blinds");
            Assert.Contains("alpha=1", Until(alice, "pnlCallAction", "alpha=1"));
            alice.Send("click btnRaise");
            alice.Send("set sldBetAmount 1");
            alice.Send("click btnBetConfirm");
            Turn(bob, "bob", 5, "alice is all-in");
            Assert.Contains("alpha=1", Until(bob, "pnlAllinAction", "alpha=1"));
            // With both players all-in, the hand runs to the end with all five table cards dealt.
            bob.Send("click btnAllin");
            string end = alice.Expect(@"""hand"":14,");
            Assert.Contains("\"tablecards4\":\"", end);
            // tablecards4 is the fifth card, and it must be shown face up.
            Assert.DoesNotContain("\"tablecards4\":\"facedown\"", end);
            Assert.Matches(@"""winner1"":""(alice|bob)""", end);
        }
    }

    [Fact]
    public void ABuyInTheBankNoLongerHoldsShowsTheServersMessage()
    {
        // A fresh name each run lets one account be registered on one device and logged in on
        // another.
        string name = "dan" + Guid.NewGuid().ToString("N").Substring(0, 6);
        using var tablet = Player(name, "pw", name + "@mail.example");
        using var phone = Player(name, "pw");
        // btnCashGameSpeed picks another table kind before Open.
        phone.Send("click btnCashGameSpeed");
        Open(phone);
        Open(tablet);
        Assert.Contains("\"error\":\"\"", Sit(tablet, 0, "0.5"));
        // The first device's half buy-in leaves 5000 in the shared bank, so the second device's
        // 0.8, which is 8000, is refused with the server's message.
        Assert.Contains("You need 8000 chips in the bank; you have 5000.", Sit(phone, 2, "0.8"));
        phone.Send("wait 1");
        Assert.Contains("You need 8000 chips", phone.Show("viewMSG/lblInfo"));
        Assert.Contains("text=\"Loading\"", phone.Show("pnlPlayer2/pnlFrame/lblName"));
    }

    [Fact]
    public void PointsShowAfterAHandOnlyWhereLevelsAreEnabled()
    {
        // Only the first player's device has levels turned on.
        var (alice, bob) = Table(WithLevels("alice", "secret1"));
        using (alice) using (bob)
        {
            alice.Send("click btnCallFold");
            alice.Expect(@"""hand"":14,");
            bob.Expect(@"""hand"":14,");
            // The winner's points show only on the device with levels on; the other device shows
            // no "+" text.
            Assert.Contains("text=\"+10 points\"", Until(alice, "pnlPoints/lblPoints", "points"));
            Assert.DoesNotContain("text=\"+", bob.Show("pnlPoints/lblPoints"));
        }
    }

    [Fact]
    public void ALevelUpShowsItsPanelUntilItIsClosed()
    {
        // carol is seeded 10 points short of level 2: the hand that she folds takes her there.
        var (carol, bob) = Table(WithLevels("carol", "secret3"), "carol");
        using (carol) using (bob)
        {
            // The fold ends the hand, and the panel's details name the new level.
            carol.Send("click btnCallFold");
            Assert.Contains("text=\"Level 2\"", Until(carol, "pnlLevelUp/lblDetails", "Level 2"));
            Assert.Contains("alpha=1", Until(carol, "pnlLevelUp", "alpha=1"));
            carol.Send("click btnLevelUp");
            carol.Send("wait 0.5");
            Assert.Contains("alpha=0", carol.Show("pnlLevelUp"));
        }
    }
}
