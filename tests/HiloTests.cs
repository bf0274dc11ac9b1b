using System;
using System.Runtime.CompilerServices;
using Xunit;

/// <summary>
/// The module initializer runs as the test assembly loads, before the collection fixture starts the
/// server, and the node process inherits the test process's environment, so the server sees
/// HILO_SEED.
/// </summary>
static class HiloSeed
{
    /// <summary>Set before the stand-in server starts: every new player then gets the same cards,
    /// a then b: A-D 5-H, 5-S Q-D, 5-H 9-D, 6-C 9-S, 4-S A-H.</summary>
    [ModuleInitializer]
    internal static void Set() => Environment.SetEnvironmentVariable("HILO_SEED", "2");
}

[Collection("server")]
public class HiloTests
{
    readonly StandInServer server;
    public HiloTests(StandInServer server) { this.server = server; }

    /// <summary>A new guest (bank 10000) opens Hi-Lo from Home and gets the first card.</summary>
    Host OpenAsGuest()
    {
        var host = Host.AtHome(server);
        host.Send("click btnHilo");
        host.Expect("gotHilo received: .*\"draw\"");
        return host;
    }

    /// <summary>Hi-Lo started on its own (no login), once its Start has run.</summary>
    Host OpenAlone()
    {
        var host = new Host(server, "Hilo");
        host.Expect("Playing Sound shuffle");
        return host;
    }

    /// <summary>
    /// Sends one guess, waits for the reply whose w field starts with result (one test splices more
    /// fields into it), then waits for the next draw, so the following guess is made on a fresh
    /// card.
    /// </summary>
    static void GuessAndRedraw(Host host, string button, string result)
    {
        host.Send("click " + button);
        host.Expect("gotHilo received: .*\"w\":\"" + result + "\"");
        host.Expect("gotHilo received: .*\"draw\"");
    }

    [Fact]
    public void OpensFromHomeWithACardAndBackGoesToLastLevel()
    {
        using var host = OpenAsGuest();
        Assert.Contains("sprite=\"A-D\"", host.Show("myCard1"));
        host.Send("click btnBack");
        host.Expect(@"^\[scene\] Home");
    }

    [Fact]
    public void AWinGrowsTheStakeALossTakesItFromTheBankAndResetsIt()
    {
        using var host = OpenAsGuest();
        host.Send("click btnLo");
        // Lo on A-D wins (d), and the stake grows to 1062; lblWin shows it once card a arrives.
        host.Expect("\"w\":\"d\",\"b\":\"5-H\",\"ba\":\"1062\"");
        host.Expect(@"^\[sound\] play Sounds/collectchips");
        host.Expect(@"^\[effect\] play WinnerEffectChips");
        Assert.Contains("sprite=\"5-H\"", host.Show("myCard2"));
        Assert.Contains("sprite=\"wincard\"", host.Show("myCard2/win"));
        Assert.Contains("YOU WIN!", host.Show("lblWin"));
        host.Expect("\"a\":\"5-S\"");
        Assert.Contains("$1,062", host.Show("lblWin"));
        // The next guess loses (a), and lblWin drops to $0.
        GuessAndRedraw(host, "btnLo", "a");
        Assert.Contains("$0", host.Show("lblWin"));
        // The stake is back to 1000: the win on 5-H pays 1000 at the odds 51/36.
        GuessAndRedraw(host, "btnHi", "d\",\"b\":\"9-D\",\"ba\":\"1416");
        host.Send("click btnBack");
        // Only the lost stake left the bank: 10000 − 1062 = 8938. The 1416 won later stays a stake
        // and is not added.
        host.Expect("\"playerBank\":\"8938\"");
    }

    [Fact]
    public void StakeStepsByAThousandWithin1000And10000()
    {
        using var host = OpenAlone();
        // At the floor of 1000, Lo leaves the stake at 1000. Ten Hi taps stop at 10000.
        host.Send("click btnStakeLo");
        Assert.Contains("\"$1,000\"", host.Show("lblStake"));
        for (int i = 0; i < 10; i++) host.Send("click btnStakeHi");
        Assert.Contains("\"$10,000\"", host.Show("lblStake"));
        host.Send("click btnStakeLo");
        Assert.Contains("\"$9,000\"", host.Show("lblStake"));
    }

    [Fact]
    public void FiveWinsInARowUnlockCashoutIntoTheBank()
    {
        using var host = OpenAsGuest();
        foreach (var button in new[] { "btnLo", "btnHi", "btnHi", "btnHi", "btnHi" })
        {
            Assert.Contains("alpha=0", host.Show("btnCashout"));
            GuessAndRedraw(host, button, "d");
        }
        Assert.Contains("alpha=1", host.Show("btnCashout"));
        host.Send("click btnCashout");
        host.Expect("\"action\":\"cashout\",\"w\":\"\",\"ba\":\"4327\"");
        host.Send("click btnBack");
        // Cashing out moves the stake into the bank: 10000 + 4327 = 14327.
        host.Expect("\"playerBank\":\"14327\"");
    }

    [Fact]
    public void ABankBelowTheStakeShowsBuyChips()
    {
        using var host = OpenAsGuest();
        // Nine Hi taps take the stake from 1000 to 10000. The loss then takes the guest's whole
        // 10000, so the next guess gets w n.
        for (int i = 0; i < 9; i++) host.Send("click btnStakeHi");
        GuessAndRedraw(host, "btnHi", "a");
        host.Send("click btnHi");
        host.Expect("\"w\":\"n\"");
        Assert.Contains("BUY CHIPS", host.Show("lblWin"));
    }

    [Fact]
    public void StorePanelOpensOnlyContactsTheStoreAndCloses()
    {
        using var host = OpenAlone();
        Assert.Contains("active=False", host.Show("vBuyChips"));
        host.Send("click btnStore");
        Assert.Contains("active=True", host.Show("vBuyChips"));
        host.Send("click btnBuyChips1");
        host.Send("wait 0.3");
        Assert.Contains("Contacting store..", host.Show("pnlNotify/StaticText"));
        host.Send("click btnCloseBuyChips");
        Assert.Contains("active=False", host.Show("vBuyChips"));
    }
}
