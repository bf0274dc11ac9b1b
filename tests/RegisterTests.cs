/*
 * Covers registering a guest, the taken-name error, choosing a language, password recovery and the
 * Error and Help buttons, each time on a new device. Helpers start a device at Login or as a guest
 * at Home, load a scene and wait until it has applied its language, and read one pref from the
 * device's playerprefs.json. One test restarts a device on the same data folder to check what the
 * server kept for the account.
 */
using System;
using System.IO;
using System.Text.Json;
using Xunit;

[Collection("server")]
public class RegisterTests
{
    readonly StandInServer server;
    public RegisterTests(StandInServer server) { this.server = server; }

    /// <summary>A fresh device at Login (Welcome finds no account for its uid).</summary>
    Host NewDevice()
    {
        var host = new Host(server);
        host.Expect(@"^\[scene\] Login");
        return host;
    }

    /// <summary>A fresh device that plays as guest and is at Home.</summary>
    Host NewGuest()
    {
        var host = NewDevice();
        host.Send("click btnPlayAsGuest");
        host.Expect(@"^\[scene\] Home");
        return host;
    }

    /// <summary>Loads a scene and waits until its Start has set its buttons.</summary>
    static void Load(Host host, string scene)
    {
        host.Send("load " + scene);
        host.Expect(@"^\[scene\] " + scene);
        // Until "Applying Language" is logged the scene's Start has not set its buttons, and
        // clicks sent earlier could be lost.
        host.Expect("^Applying Language");
    }

    static string Pref(Host host, string key)
        => JsonDocument.Parse(File.ReadAllText(Path.Combine(host.Data, "playerprefs.json"))).RootElement.GetProperty(key)[1].GetString();

    [Fact]
    public void RegisterAGuestThenWelcomeLogsInAsTheNamedPlayer()
    {
        using var host = NewGuest();
        // A device playing as a guest stores the guest pref as "1".
        Assert.Equal("1", Pref(host, "guest"));
        // Six hex characters from a new Guid give a name that no earlier run on the server has
        // taken.
        string name = "erin" + Guid.NewGuid().ToString("N").Substring(0, 6);
        Load(host, "Register");
        host.Send("type txtCreateUsername " + name);
        host.Send("type txtCreatePassword pw5");
        host.Send("type txtCreateEmail " + name + "@mail.example");
        host.Send("click btnRegister");
        // The steps come in order: the registration reply, Welcome, an auto-login reply naming the
        // new player and email, then Home.
        host.Expect("guest_registered received: .*" + name);
        host.Expect(@"^\[scene\] Welcome");
        host.Expect("autologinRsp received: .*\"playerName\":\"" + name + "\".*\"playerEmail\":\"" + name + "@mail.example\"");
        host.Expect(@"^\[scene\] Home");
        // After registering, the guest flag drops to "0" and the stored player name is the new
        // one.
        Assert.Equal("0", Pref(host, "guest"));
        Assert.Equal(name, Pref(host, "playerName"));
    }

    [Fact]
    public void RegisterATakenNameShowsTheErrorThenCancelGoesHome()
    {
        using var host = NewGuest();
        Load(host, "Register");
        host.Send("type txtCreateUsername alice");
        host.Send("type txtCreatePassword pw");
        host.Send("click btnRegister");
        // The server's reply for a taken name is logged with "playerName NA".
        host.Expect("playerName NA");
        Assert.Contains("The name alice is already taken.", host.Show("pnlNotify/StaticText"));
        host.Send("wait 0.5");
        // Half a second after the error the notice is fully shown.
        Assert.Contains("alpha=1", host.Show("pnlNotify"));
        // The notice fades out five seconds later.
        host.Send("wait 5");
        Assert.Contains("alpha=0", host.Show("pnlNotify"));
        // The failed attempt leaves the device a guest.
        Assert.Equal("1", Pref(host, "guest"));
        host.Send("click btnCancel");
        host.Expect(@"^\[scene\] Home");
    }

    [Fact]
    public void PickALanguageStoresItSendsItAndOpensProfile()
    {
        string data;
        using (var host = NewGuest())
        {
            data = host.Data;
            Load(host, "Language");
            host.Send("click btnFR");
            host.Expect(@"^\[scene\] Profile");
            // Choosing French stores the code, the flag icon and the title as three separate
            // prefs.
            Assert.Equal("fr", Pref(host, "playerLanguage"));
            Assert.Equal("fr", Pref(host, "playerLanguageIcon"));
            Assert.Equal("Français", Pref(host, "playerLanguageTitle"));
            // Lets the get_profile go out before the device stops.
            host.Send("wait 0.5");
            host.Show("pnlNotify");
        }
        // The server keeps the language of the account: the next start's auto-login tells it.
        using (var again = new Host(server, data: data))
        {
            again.Expect("autologinRsp received: .*\"language\":\"fr\"");
            again.Expect(@"^\[scene\] Home");
            Load(again, "Language");
            // Back stays visible once a language has been stored.
            Assert.DoesNotContain("alpha=0", again.Show("btnBack"));
            again.Send("click btnBack");
            again.Expect(@"^\[scene\] Profile");
        }
    }

    [Fact]
    public void LanguageHidesBackUntilALanguageIsStored()
    {
        // A device started straight on Language has no language stored yet, so Back is hidden with
        // alpha 0.
        using var host = new Host(server, "Language");
        host.Expect("^Applying Language");
        Assert.Contains("alpha=0", host.Show("btnBack"));
        host.Send("click btnEN");
        host.Expect(@"^\[scene\] Profile");
        Assert.Equal("en", Pref(host, "playerLanguage"));
        // English is stored with the "gb" flag icon rather than "en".
        Assert.Equal("gb", Pref(host, "playerLanguageIcon"));
    }

    [Fact]
    public void ForgotShowsTheReplyThenCancelGoesToLogin()
    {
        using var host = NewDevice();
        Load(host, "Forgot");
        host.Send("type txtCreateEmail nobody+3@mail.example");
        host.Send("click btnRecover");
        host.Expect("forgoten received");
        // The reply text is read from the label 0.3 s after it arrives.
        host.Send("wait 0.3");
        Assert.Contains("No account uses the email nobody+3@mail.example.", host.Show("lblForgot"));
        host.Send("click btnCancel");
        host.Expect(@"^\[scene\] Login");
    }

    [Fact]
    public void ErrorAndHelpButtons()
    {
        using var host = NewDevice();
        // Cancel on Error goes through Welcome, which finds no account, to Login.
        Load(host, "Error");
        host.Send("click btnCancel");
        host.Expect(@"^\[scene\] Welcome");
        host.Expect(@"^\[scene\] Login");
        Load(host, "Help");
        host.Send("click btnCancel");
        host.Expect(@"^\[scene\] Home");
        Load(host, "Error");
        // Retry on Error opens Poker.
        host.Send("click btnRetry");
        host.Expect(@"^\[scene\] Poker");
    }
}
