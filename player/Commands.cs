// The player's commands (click, tap, wait, toggle, slide, screen), one a line, each running its frames of 1/60 s.
using System;
using System.Globalization;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public static class Commands
{
    public static void Run(string line)
    {
        // Echoes the line first, so a transcript shows each command above whatever it printed.
        Console.WriteLine("> " + line);
        var command = line.Split(' ')[0];
        var rest = line.Substring(command.Length).Trim();
        // The command is the text before the first space and rest is everything after it; last
        // splits rest at its final space for the two-argument forms. For "tap 120 300", rest is
        // "120 300", last is 3, and the numbers are "120" and " 300". When rest has no space, last
        // is -1, so tap and slide fall through to the usage message.
        var last = rest.LastIndexOf(' ');
        // Each branch also checks its arguments, so anything unmatched, such as a toggle path that
        // finds nothing, ends at the usage message. wait runs round(seconds × 60) frames: 0.5
        // gives 30, 0.01 gives 1. toggle and slide change the value without stepping a frame,
        // unlike click and tap.
        if (command == "click")
        {
            // onClick is invoked directly and one frame is stepped after it; a missing or disabled
            // button only prints a notice.
            var button = Find<Button>(rest);
            if (button == null) Console.WriteLine("no clickable button " + rest);
            else { button.onClick.Invoke(); Frames(1); }
        }
        else if (command == "tap" && last > 0) { EngineHost.Tap(Number(rest.Substring(0, last)), Number(rest.Substring(last))); Frames(1); }
        else if (command == "wait") Frames((int)Math.Round(Number(rest) * 60));
        else if (command == "toggle" && Find<Toggle>(rest) is Toggle toggle) toggle.isOn = !toggle.isOn;
        else if (command == "slide" && last > 0 && Find<Slider>(rest.Substring(0, last)) is Slider slider) slider.value = Number(rest.Substring(last));
        else if (command == "screen") Show();
        else Console.WriteLine("unknown or unmatched: " + line + " (commands: click PATH, tap X Y, wait SECONDS, toggle PATH, slide PATH VALUE, screen, quit)");
    }

    /// <summary>
    /// Each step advances 1/60 s; a count of zero or less steps nothing.
    /// </summary>
    public static void Frames(int count) { for (int i = 0; i < count; i++) EngineHost.Step(1f / 60); }

    /// <summary>The first active, enabled component of type T on an object whose hierarchy path ends with PATH.</summary>
    public static T Find<T>(string path) where T : Behaviour
    {
        // Both sides get a leading slash so matches fall on whole names: "Button" matches
        // "Canvas/Content/Button" but not ".../PlayButton", and "Background/CloseButton" must
        // match the last two segments. Candidates follow SceneObjects order, giving null when
        // nothing fits.
        return EngineHost.SceneObjects.Where(g => g.activeInHierarchy && ("/" + PathOf(g.transform)).EndsWith("/" + path))
            .Select(g => g.GetComponent<T>()).FirstOrDefault(c => c != null && c.isActiveAndEnabled);
    }

    /// <summary>
    /// Invariant culture reads "0.5" the same on any locale; float.Parse also accepts the leading
    /// space the split leaves, and throws on anything that is not a number.
    /// </summary>
    private static float Number(string text) { return float.Parse(text, CultureInfo.InvariantCulture); }
    /// <summary>
    /// Walks up to the root and joins names downward, e.g. "Canvas/Content/Top".
    /// </summary>
    private static string PathOf(Transform t) { return t.parent == null ? t.name : PathOf(t.parent) + "/" + t.name; }

    private static void Show()
    {
        Console.WriteLine("time scale " + Time.timeScale);
        // Objects whose world x scale is zero are left out along with inactive ones.
        foreach (var g in EngineHost.SceneObjects.Where(g => g.activeInHierarchy && g.transform.lossyScale.x != 0))
        {
            var text = g.GetComponent<Text>();
            // Multi-line text is flattened with " | " so each entry stays on one output line.
            if (text != null && text.enabled && text.text != "") Console.WriteLine("text " + PathOf(g.transform) + ": " + text.text.Replace("\n", " | "));
            var button = g.GetComponent<Button>();
            if (button != null && button.enabled) Console.WriteLine("button " + PathOf(g.transform));
            var character = g.GetComponent<GameCharacter>();
            // Text and button lines are printed for every listed object; only living characters go
            // on to the character line.
            if (character == null || character.IsDead) continue;
            // Position in screen pixels from Camera.main, truncated to int below.
            var point = Camera.main.WorldToScreenPoint(g.transform.position);
            // Only the flags that are true add their word, e.g. " human red-button".
            var flags = new[] { (character.isHuman, " human"), (character.redButtonReward, " red-button"), (character.reactorReward, " reactor"), (character.discoReward, " disco") };
            Console.WriteLine("character " + g.name + " " + character.GetType().Name + string.Concat(flags.Where(f => f.Item1).Select(f => f.Item2)) + " at " + (int)point.x + " " + (int)point.y);
        }
    }
}
