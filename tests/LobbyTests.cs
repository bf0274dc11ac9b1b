/*
 * Tests the Lobby opened from Home: Hold'em and Sit-n-Go tables, joining a table, and the
 * tournament tab. The tournament checks cover details, entries, blinds, register, unregister,
 * rebuy, results and play. Besides the host's printed lines, two helpers read outside state. Pref
 * reads the device's saved preferences file. ServerLogged counts requests in the harness's copy of
 * the server log, which is used to show that a tap sent nothing. Grid rows are addressed by index
 * as grid/#n.
 */
using System;
using System.IO;
using System.Linq;
using System.Text.Json;
using Xunit;

[Collection("server")]
public class LobbyTests
{
    readonly StandInServer server;
    public LobbyTests(StandInServer server) { this.server = server; }

    /// <summary>Logs a device in (a guest when no name is given) and opens the Lobby from Home.</summary>
    Host Lobby(string name = null, string password = null)
    {
        var host = Host.AtHome(server, name, password);
        // The Lobby is opened only after the profile reply, and the helper returns once the tables
        // have arrived.
        host.Expect("gotProfile received");
        host.Send("click btnCashGameSettings");
        host.Expect("gotLobby received");
        return host;
    }

    /// <summary>
    /// Each saved entry is a two-element array with the value second, as in ["s","5"], so [1] gives
    /// that value as a string.
    /// </summary>
    static string Pref(Host host, string key)
        => JsonDocument.Parse(File.ReadAllText(Path.Combine(host.Data, "playerprefs.json"))).RootElement.GetProperty(key)[1].ToString();

    /// <summary>How many lines of the stand-in server's log (the harness's copy) hold this text.</summary>
    int ServerLogged(string text)
    {
        // The file name is built from the server's port, taken back from its URL, as the harness
        // built it.
        string log = Path.Combine(Path.GetTempPath(), "stand-in-server-" + new Uri(server.Url).Port + ".log");
        // FileShare.ReadWrite is needed because the harness's writer keeps the file open for
        // writing.
        using var reader = new StreamReader(new FileStream(log, FileMode.Open, FileAccess.Read, FileShare.ReadWrite));
        // Counts lines, not occurrences: two matches on one line count once.
        return reader.ReadToEnd().Split('\n').Count(line => line.Contains(text));
    }

    /// <summary>Opens the tournament tab and the row at this index.</summary>
    static void OpenTournament(Host host, int row)
    {
        host.Send("click btnTournament");
        host.Expect("gotAllTnmInfo received");
        host.Send("click tnmGrid/#" + row);
        // SHOW UP TOURNAMENT marks the detail view as open for the chosen row.
        host.Expect("SHOW UP TOURNAMENT");
    }

    [Fact]
    public void BrowseHoldemAndSitNGoTables()
    {
        using var host = Lobby("bob", "secret2");
        Assert.Contains("text=\"Hold'em Table 1\"", host.Show("holdemGrid/#0/Table"));
        Assert.Contains("text=\"0/9\"", host.Show("holdemGrid/#0/Seats"));
        Assert.Contains("text=\"50\"", host.Show("holdemGrid/#0/SB"));
        Assert.Contains("text=\"100\"", host.Show("holdemGrid/#0/BB"));
        Assert.Contains("text=\"1000/10000\"", host.Show("holdemGrid/#0/Stakes"));
        host.Send("click btnSitNGo");
        host.Expect("gotLobby received");
        Assert.Contains("text=\"Sit-n-Go 1\"", host.Show("sitNGoGrid/#0/Table"));
        Assert.Contains("text=\"0/5\"", host.Show("sitNGoGrid/#0/Seats"));
        // Switching tab empties the other grid, so its first row shows none.
        Assert.Contains("none", host.Show("holdemGrid/#0"));
        host.Send("click btnHoldem");
        host.Expect("gotLobby received");
        Assert.Contains("none", host.Show("sitNGoGrid/#0"));
    }

    [Fact]
    public void JoinATableAfterARefusal()
    {
        using var host = Lobby("bob", "secret2");
        // Row 2 is a High Rollers table bob cannot afford; after the refusal, row 1 still joins.
        host.Send("click holdemGrid/#2");
        host.Expect("gotPlay received");
        host.Send("wait 0.3");
        Assert.Contains("You need 100000 chips to play at High Rollers", host.Show("pnlNotify/StaticText"));
        host.Send("click holdemGrid/#1");
        host.Expect(@"^\[scene\] Poker");
        // Joining row 1 saves game 102, the table type and five seats for the Poker scene.
        Assert.Equal("102", Pref(host, "gameID"));
        Assert.Equal("tables", Pref(host, "tabletype"));
        Assert.Equal("5", Pref(host, "seats"));
    }

    [Fact]
    public void TournamentDetailsEntriesBlindsRegisterAndUnregister()
    {
        using var host = Lobby();
        OpenTournament(host, 0);
        Assert.Contains("text=\"Evening Deepstack\"", host.Show("tnmGrid/#0/Table"));
        Assert.Contains("text=\"OPEN\"", host.Show("tnmGrid/#0/Status"));
        // Before registering there are 2 of 50 entries, and the buy-in reads $1,000 + $100.
        Assert.Contains("text=\"2 of 50\"", host.Show("vTournament/gameDetail/entries"));
        Assert.Contains("text=\"($1,000 + $100)\"", host.Show("vTournament/gameDetail/buyin"));
        host.Send("click btnEntries");
        host.Expect("gotTnmEntries received");
        Assert.Contains("text=\"Omar\"", host.Show("entriesGrid/#1/playerName"));
        Assert.Contains("text=\"Registered\"", host.Show("entriesGrid/#1/playerStatus"));
        host.Send("click btnBlinds");
        host.Expect("gotTnmBlinds received");
        Assert.Contains("text=\"10 mins\"", host.Show("blindsGrid/#2/mins"));
        Assert.Contains("text=\"200\"", host.Show("blindsGrid/#2/bb"));
        // A second opening binds the replies once: one reminder.
        host.Send("click btnReturn");
        Assert.Contains("active=False", host.Show("vTournament"));
        host.Send("click tnmGrid/#0");
        host.Send("click btnActions");
        host.Expect("gotTnmRegister received");
        // The notification line gives its delay in seconds; the pattern accepts any delay.
        host.Expect(@"^\[notification\] in \d+ s .*: Evening Deepstack is starting now!");
        Assert.False(host.Saw("gotTnmRegister received"));
        Assert.Contains("text=\"You are registered for Evening Deepstack.\"", host.Show("viewMSG/lblInfo"));
        Assert.Contains("text=\"Unregister\"", host.Show("btnActions/Label"));
        // The list refreshes by itself within 12 s. After that the row reads Registered, and
        // entries rise from 2 of 50 to 3 of 50.
        host.Expect("gotAllTnmInfo received", 12);
        Assert.Contains("text=\"Registered\"", host.Show("tnmGrid/#0/registered"));
        Assert.Contains("text=\"3 of 50\"", host.Show("vTournament/gameDetail/entries"));
        host.Send("click btnActions");
        host.Expect("gotTnmUnRegister received.*Unregister Successful");
        Assert.Contains("text=\"Register\"", host.Show("btnActions/Label"));
    }

    [Fact]
    public void RegisteringWithTooFewChipsIsRefused()
    {
        using var host = Lobby();
        OpenTournament(host, 3);
        host.Send("click btnActions");
        host.Expect("gotTnmRegister received.*Registration Failed");
        // The guest's 10000 chips fall short of 27500, so the label stays Register and no
        // notification is scheduled.
        Assert.Contains("You need 27500 chips to register for High Roller; you have 10000.", host.Show("viewMSG/lblInfo"));
        Assert.Contains("text=\"Register\"", host.Show("btnActions/Label"));
        Assert.False(host.Saw(@"^\[notification\] in"));
    }

    [Fact]
    public void PlayARunningTournamentRebuyWhenOutAndFinishedResults()
    {
        using (var bob = Lobby("bob", "secret2"))
        {
            OpenTournament(bob, 1);
            // Tournament 1 is running, and bob is Out in its entries, so the button offers Rebuy;
            // after a rebuy it reads Waiting.
            Assert.Contains("text=\"Rebuy\"", bob.Show("btnActions/Label"));
            bob.Send("click btnEntries");
            bob.Expect("gotTnmEntries received");
            Assert.Contains("text=\"Out\"", bob.Show("entriesGrid/#1/playerStatus"));
            bob.Send("click btnDetail");
            bob.Send("click btnActions");
            bob.Expect("gotTnmRebuy received.*Rebuy Successful");
            Assert.Contains("text=\"Waiting\"", bob.Show("btnActions/Label"));
            // A tap on Waiting sends nothing, and the next tournament's button still answers.
            bob.Send("click btnEntries");
            bob.Expect("gotTnmEntries received");
            bob.Send("click btnDetail");
            bob.Send("click btnActions");
            Assert.False(bob.Saw("gotTnm"));
            bob.Send("click btnReturn");
            bob.Send("click tnmGrid/#0");
            bob.Send("click btnActions");
            // Tournament 0 still registers and unregisters after the tap on Waiting.
            bob.Expect("gotTnmRegister received.*Registration Successful");
            bob.Send("click btnActions");
            bob.Expect("gotTnmUnRegister received.*Unregister Successful");
            // A finished tournament lists results: the prize and the place.
            bob.Send("click btnReturn");
            bob.Send("click tnmGrid/#2");
            // Row 2 is finished: the entries button reads Results, and the second entry shows the
            // prize $3,000 and 2nd place.
            Assert.Contains("text=\"Results\"", bob.Show("btnEntries/Label"));
            bob.Send("click btnEntries");
            bob.Expect("gotTnmEntries received");
            Assert.Contains("text=\"$3,000\"", bob.Show("entriesGrid/#1/playerStatus"));
            Assert.Contains("text=\"2nd\"", bob.Show("entriesGrid/#1/playerPosition"));
        }
        using var alice = Lobby("alice", "secret1");
        OpenTournament(alice, 0);
        alice.Send("click btnActions");
        alice.Expect("gotTnmRegister received.*Registration Successful");
        alice.Send("click btnActions");
        alice.Expect("gotTnmUnRegister received.*Unregister Successful");
        alice.Send("click btnReturn");
        alice.Send("click tnmGrid/#1");
        // For alice, the running tournament 1 offers Play instead of Rebuy.
        Assert.Contains("text=\"Play\"", alice.Show("btnActions/Label"));
        // Counted before the tap, so an unregister sent by Play would raise the second count.
        int unregisters = ServerLogged("&action=unregister&tnmId=1&");
        alice.Send("click btnActions");
        alice.Expect(@"^\[scene\] Poker");
        // Play sent no request: the unregister before it went once.
        System.Threading.Thread.Sleep(1000);
        // The one-second sleep gives any request time to reach the log before the count is taken
        // again.
        Assert.Equal(unregisters, ServerLogged("&action=unregister&tnmId=1&"));
        // Play saves nine seats, 8000 add-on chips and a gameID that is not empty.
        Assert.Equal("9", Pref(alice, "seats"));
        Assert.Equal("8000", Pref(alice, "addOnChips"));
        Assert.NotEqual("", Pref(alice, "gameID"));
    }

    [Fact]
    public void BackGoesHomeAndProfileToProfile()
    {
        using var host = Lobby();
        OpenTournament(host, 3);
        host.Send("click btnProfile");
        host.Expect(@"^\[scene\] Profile");
        host.Send("click btnBack");
        // Back from Profile returns to the Lobby, which fetches its tables again.
        host.Expect("gotLobby received");
        // The tournament view's handlers and Home's went with their scenes: each reply is handled once.
        OpenTournament(host, 3);
        host.Send("click btnActions");
        host.Expect("gotTnmRegister received");
        Assert.False(host.Saw("gotTnmRegister received"));
        host.Send("click btnBack");
        host.Expect(@"^\[scene\] Home");
        // Home prints its profile reply once after the Lobby is left, and Saw checks that no
        // second one follows.
        host.Expect("gotProfile received");
        Assert.False(host.Saw("gotProfile received"));
    }
}
