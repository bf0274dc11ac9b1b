// The start: does Unity's part. Runs the frame loop on scene Welcome (or the scene named on the
// command line) and reads one command a line from standard input, as a touch screen gives them.
using System;
using System.Globalization;
using System.Linq;
using System.Threading;
using UnityEngine;

static class Program
{
    static void Main(string[] args)
    {
        // Flushes what the old writer holds, then swaps in an auto-flushing writer on raw standard
        // output, so each line, from either thread, leaves the process as soon as it is written.
        Console.Out.Flush();
        var stdout = new System.IO.StreamWriter(Console.OpenStandardOutput()) { AutoFlush = true };
        Console.SetOut(stdout);
        // This is set before the command thread starts, so that thread and the loop both parse
        // "0.5" and print floats with a dot, whatever the machine's locale.
        CultureInfo.DefaultThreadCurrentCulture = CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
        // Runs Poker's static constructor here, on the thread that becomes the loop thread, before
        // any command can arrive.
        System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(typeof(Poker).TypeHandle);
        new Thread(ReadCommands) { IsBackground = true }.Start();
        Engine.Run(args.Length > 0 ? args[0] : "Welcome");
    }

    static void ReadCommands()
    {
        string line;
        while ((line = Console.ReadLine()) != null)
        {
            // The split gives at most three parts: "type txtName John Smith" gives type, txtName
            // and "John Smith", so only the last part keeps its spaces.
            string[] words = line.Trim().Split(' ', 3);
            string arg = words.Length > 1 ? words[1] : "", rest = words.Length > 2 ? words[2] : "";
            switch (words[0])
            {
                case "": break;
                case "quit": Environment.Exit(0); break;
                // Only this reader sleeps, for the given seconds: "wait 0.5" holds the next
                // command back 500 ms while frames keep running.
                case "wait": Thread.Sleep((int)(double.Parse(arg, CultureInfo.InvariantCulture) * 1000)); break;
                // Engine.Call runs the command on the frame loop, and the next line is read only
                // after it has run. An exception is printed by the loop's guard, and the wait
                // still ends.
                case "load": Engine.Call(() => Application.LoadLevel(arg)); break;
                case "click": Engine.Call(() => Click(rest == "" ? arg : arg + " " + rest)); break; // a name may hold spaces: "btnText (3)"
                case "type": Engine.Call(() => GameObject.Find(arg).GetComponent<UIInput>().value = rest); break;
                case "set": Engine.Call(() => Set(arg, rest)); break;
                case "show": Engine.Call(() => Show(rest == "" ? arg : arg + " " + rest)); break;
                default: Console.WriteLine("[host] unknown command " + words[0]); break;
            }
        }
        // End of input ends the process, even though the frame loop is still running.
        Environment.Exit(0);
    }

    static void Click(string name)
    {
        var go = Engine.Lookup(name);
        // Only the first UIEventListener counts, and its onClick gets the clicked object itself.
        var listener = go == null ? null : Engine.ComponentsOf(go).OfType<UIEventListener>().FirstOrDefault();
        if (listener?.onClick == null) Console.WriteLine("[host] nothing to click at " + name);
        else listener.onClick(go);
    }

    static void Set(string name, string value)
    {
        var go = Engine.Lookup(name);
        // A missing object gives no components, so it falls through to the "nothing to set" line.
        var parts = go == null ? new Component[0] : Engine.ComponentsOf(go).ToArray();
        // Only the first kind found is set, in this order, and a UISlider counts as a
        // UIProgressBar. A value that does not parse throws, and the loop prints the exception.
        if (parts.OfType<UIPopupList>().FirstOrDefault() is UIPopupList popup) popup.value = value;
        else if (parts.OfType<UIProgressBar>().FirstOrDefault() is UIProgressBar bar) bar.value = float.Parse(value, CultureInfo.InvariantCulture);
        else if (parts.OfType<UIToggle>().FirstOrDefault() is UIToggle toggle) toggle.value = bool.Parse(value);
        else Console.WriteLine("[host] nothing to set at " + name);
    }

    static void Show(string name)
    {
        var go = Engine.Lookup(name);
        if (go == null) { Console.WriteLine("[show] " + name + ": none"); return; }
        string shown = "";
        foreach (var c in Engine.ComponentsOf(go))
        {
            if (c is UILabel label) shown += " text=\"" + label.text + "\"";
            if (c is UIInput input) shown += " value=\"" + input.value + "\"";
            if (c is UISprite sprite) shown += " sprite=\"" + sprite.spriteName + "\"";
            // A sprite also matches the UIRect clause below, so it reads sprite="x" alpha=1, with
            // fill=0.40 before alpha only when not full. Booleans print as True or False.
            if (c is UISprite filled && filled.fillAmount != 1) shown += " fill=" + filled.fillAmount.ToString("0.00");
            if (c is UIProgressBar bar) shown += " value=" + bar.value;
            if (c is UIToggle toggle) shown += " value=" + toggle.value;
            if (c is UIPopupList popup) shown += " value=\"" + popup.value + "\"";
            if (c is UIButton button) shown += " enabled=" + button.isEnabled;
            if (c is UITexture texture) shown += " texture=" + (texture.mainTexture == null ? "none" : texture.mainTexture.width + "x" + texture.mainTexture.height);
            if (c is UIRect rect) shown += " alpha=" + rect.alpha;
            if (c is UITextList list && list.lines.Count > 0) shown += " last=\"" + list.lines[list.lines.Count - 1] + "\"";
        }
        Console.WriteLine("[show] " + name + ":" + shown + " active=" + go.activeInHierarchy);
    }
}
