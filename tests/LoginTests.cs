/*
 * Drives the game's login screens end to end: each Host runs one device against the shared server
 * fixture, takes UI commands through Send and waits for log lines matching a regex through Expect.
 * NewDevice gives a device already on the Login scene, and each test goes on from there with
 * clicks and typing. Tests check scene changes, label text and the playerprefs.json file in the
 * device's data folder. Several tests keep that data folder and start a second Host on it, so that
 * what survives a restart can be checked.
 */
using System;
using System.IO;
using Xunit;

/// <summary>
/// Every test class in the "server" collection gets the same server instance through its
/// constructor, and xUnit runs the classes in one collection one after another rather than in
/// parallel.
/// </summary>
[Collection("server")]
public class LoginTests
{
    readonly StandInServer server;
    public LoginTests(StandInServer server) { this.server = server; }

    /// <summary>Starts a fresh device; Welcome finds no account for its uid and opens Login.</summary>
    Host NewDevice()
    {
        var host = new Host(server);
        host.Expect(@"^\[scene\] Login");
        return host;
    }

    [Fact]
    public void FirstStartGoesToLoginThenHomeOnceTheUidHasAnAccount()
    {
        string data;
        using (var host = NewDevice())
        {
            // The gifts folder is already in the data folder on the first start, before any login
            // or table.
            Assert.True(Directory.Exists(Path.Combine(host.Data, "gifts")));
            // The path is kept so that the second Host below can restart on the same device
            // storage once this one is disposed.
            data = host.Data;
            host.Send("click btnPlayAsGuest");
            host.Expect(@"^\[scene\] Home");
        }
        // A Host started on the same data acts as a restart: its stored uid now has the guest
        // account, so autologin answers with a Guest name and Home opens without Login.
        using (var again = new Host(server, data: data))
        {
            again.Expect(@"autologinRsp received: .*Guest\d+");
            again.Expect(@"^\[scene\] Home");
        }
    }

    [Fact]
    public void LoginWithNameAndPassword()
    {
        using var host = NewDevice();
        host.Send("click btnLoginA");
        host.Send("type txtLoginUsername bob");
        host.Send("type txtLoginPassword nope");
        host.Send("click btnLogin");
        // A wrong password comes back with the player name NOUSER before the label shows the
        // error.
        host.Expect("playerName NOUSER");
        Assert.Contains("Wrong username or password.", host.Show("lblLogin"));
        // Only the password is typed again; the username field still holds the name from before.
        host.Send("type txtLoginPassword secret2");
        host.Send("click btnLogin");
        host.Expect(@"^\[scene\] Home");
        // playerprefs.json stores each value as a pair of a type tag and the value text, with "s"
        // for string, so this shows the name was saved after login.
        Assert.Contains("\"playerName\":[\"s\",\"bob\"]", File.ReadAllText(Path.Combine(host.Data, "playerprefs.json")));
    }

    [Fact]
    public void CreateAccountAndTakenName()
    {
        using var host = NewDevice();
        // A six-character random suffix makes the name new on each run against the shared server,
        // while the first try uses a name that is already taken.
        string name = "carol" + Guid.NewGuid().ToString("N").Substring(0, 6);
        host.Send("click btnRegister");
        host.Send("type txtCreateUsername alice");
        host.Send("type txtCreatePassword pw");
        host.Send("type txtCreateEmail x@mail.example");
        host.Send("click btnCreateAccount");
        // A taken name is answered with the player name NA, and the label then explains why.
        host.Expect("playerName NA");
        Assert.Contains("already taken", host.Show("lblCreateAccount"));
        host.Send("type txtCreateUsername " + name);
        host.Send("click btnCreateAccount");
        host.Expect("Response: " + name);
        host.Expect(@"^\[scene\] Home");
    }

    [Fact]
    public void PlayAsGuestSetsTheGuestFlag()
    {
        using var host = NewDevice();
        host.Send("click btnPlayAsGuest");
        host.Expect(@"^\[scene\] Home");
        string prefs = File.ReadAllText(Path.Combine(host.Data, "playerprefs.json"));
        // "i" is the integer tag, so the guest flag is stored as the integer 1.
        Assert.Contains("\"guest\":[\"i\",\"1\"]", prefs);
        // The createRsp line shows that the guest account was made with a generated guest email.
        Assert.Contains("@guest.com", host.Lines.Find(l => l.Contains("createRsp received")));
    }

    [Fact]
    public void ForgotPasswordShowsTheReply()
    {
        using var host = NewDevice();
        host.Send("click btnForgot");
        host.Send("type txtForgotEmail nobody@mail.example");
        host.Send("click btnRecover");
        host.Expect("forgoten received");
        // The wait gives the label time to show the reply after the reply line is logged.
        host.Send("wait 0.3");
        Assert.Contains("No account uses the email nobody@mail.example", host.Show("lblForgot"));
        host.Send("type txtForgotEmail alice@mail.example");
        host.Send("click btnRecover");
        host.Expect("forgoten received");
        host.Send("wait 0.3");
        Assert.Contains("A new password was sent", host.Show("lblForgot"));
    }

    [Fact]
    public void TranslationAsksOnceThenUsesTheCache()
    {
        string data;
        // This first device only creates the data folder and prefs file; it is disposed before the
        // file is edited.
        using (var host = NewDevice()) data = host.Data;
        string prefs = Path.Combine(data, "playerprefs.json");
        // The text replace only works if the stored entry is exactly in this serialized form; if
        // it is not, the language stays English and the French assertions fail.
        File.WriteAllText(prefs, File.ReadAllText(prefs).Replace("\"playerLanguage\":[\"s\",\"en\"]", "\"playerLanguage\":[\"s\",\"fr\"]"));
        for (int run = 0; run < 2; run++)
        {
            // Each run starts straight at the Login scene on the same data, so the second run sees
            // whatever the first one stored.
            using var host = new Host(server, "Login", data);
            host.Expect("Applying Language");
            host.Send("click btnLogin");
            host.Expect("Login-in");
            // Only the first run should ask the server to translate the key; the second must take
            // it from the device's cache.
            bool asked = host.Saw("^Key fr-CHECKING_CREDENTIALS...", 3);
            Assert.Equal(run == 0, asked);
            host.Send("wait 0.5");
            // Both runs must show the same French text, whether it came from the server or from
            // the cache.
            Assert.Contains("text=\"Vérification...\"", host.Show("pnlNotify/StaticText"));
        }
    }

    [Fact]
    public void TheChosenLanguageLastsOverARestart()
    {
        string data;
        // NewPlayer gives a new account already at Home; its name is not needed here.
        using (var host = Host.NewPlayer(server, out _))
        {
            data = host.Data;
            host.Send("click btnProfile");
            host.Expect(@"^\[scene\] Profile");
            host.Send("click btnLanguage");
            host.Expect(@"^\[scene\] Language");
            host.Expect("^Applying Language");
            host.Send("click btnFR");
            host.Expect(@"^\[scene\] Profile");
            // After logout, the restart's autologin answers NOUSER, yet the language chosen before
            // logout is still stored as fr.
            host.Send("click btnLogout");
            host.Expect(@"^\[scene\] Login");
        }
        using var again = new Host(server, data: data);
        again.Expect("autologinRsp received: .*NOUSER");
        again.Expect(@"^\[scene\] Login");
        Assert.Contains("\"playerLanguage\":[\"s\",\"fr\"]", File.ReadAllText(Path.Combine(data, "playerprefs.json")));
    }

    [Fact]
    public void CancelGoesToWelcome()
    {
        using var host = NewDevice();
        // Cancelling on Login goes back to the Welcome scene.
        host.Send("click btnNotifyBack");
        host.Expect(@"^\[scene\] Welcome");
    }
}
