/*
 * Drives the game from text lines. Start first clears static state that an earlier run could leave
 * behind (the message broker, tweens and Host), then sets the save folder and a 1080×1920 screen,
 * installs the settings and loads scene 0. Execute then takes one line at a time, and Deliver maps
 * its first word to a Host call, running one frame after most of them. Call reaches a component's
 * method by reflection, and Show prints an object's tree.
 */
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Zenject;

// The engine's part: loads the project context and scene 0, then turns input lines into the events the engine delivers.
public class GameHost
{
    readonly TextWriter output;
    /// <summary>
    /// Program stops reading input lines once this becomes true.
    /// </summary>
    public bool Quit => Host.QuitRequested;

    public GameHost(TextWriter output)
    {
        this.output = output;
    }

    public void Start(string dataPath, Action<string> log = null)
    {
        UniRx.MessageBroker.Default.Clear();
        DG.Tweening.DOTween.Clear();
        Host.Reset();
        // When log is given, it receives Host's log lines from here on.
        if (log != null) Host.Logged += log;
        Host.PersistentDataPath = dataPath;
        Host.SetScreen(1080, 1920);
        Scenes.Register();
        ProjectContext.Install(Resources.Load<GameSettingsInstaller>("GameSettingsInstaller"));
        Host.LoadScene(0);
        // Works like a "wait 1.5" line: the loaded scene runs for that long before any input line
        // is handled.
        Host.Run(1.5f);
    }

    public void Execute(string line)
    {
        // Splitting on spaces means a path cannot contain a space. Repeated spaces give no empty
        // words, so "  wait   2 " becomes ["wait", "2"].
        var words = line.Trim().Split(' ', StringSplitOptions.RemoveEmptyEntries);
        // Blank lines and lines whose first word starts with # are skipped as comments.
        if (words.Length == 0 || words[0].StartsWith("#")) return;
        // A failing line is only logged, and the next line still runs. This covers, for example, a
        // missing word or a number that does not parse. When there is an inner exception its
        // message is used, because reflection's Invoke wraps the called method's own exception.
        try { Deliver(words, line); }
        catch (Exception e) { Debug.LogError((e.InnerException ?? e).Message); }
    }

    void Deliver(string[] words, string line)
    {
        switch (words[0])
        {
            // Every word after the third is joined back into one argument with single spaces, so
            // "call A B.M x y" passes "x y". One frame then runs, so the click's effects are
            // processed before the next line.
            case "call": Host.Invoke(() => Call(Find(words[1]), words[2], words.Length > 3 ? string.Join(" ", words.Skip(3)) : null)); Host.Frame(); break;
            // Unlike call, mouse, enter and exit, down and up run no extra frame.
            case "down": Host.PointerDown(Find(words[1])); break;
            case "up": Host.PointerUp(Find(words[1])); break;
            case "mouse": Host.SetMousePosition(Num(words[1]), Num(words[2])); Host.Frame(); break;
            case "enter": Host.TriggerEnter(Find(words[1]), Find(words[2])); Host.Frame(); break;
            case "exit": Host.TriggerExit(Find(words[1]), Find(words[2])); Host.Frame(); break;
            case "wait": Host.Run(Num(words[1])); break;
            case "show": Show(Find(words[1]).transform, ""); break;
            case "quit": Host.Invoke(Application.Quit); break;
            default: output.WriteLine("unknown line: " + line); break;
        }
    }

    /// <summary>
    /// Invariant culture, so "0.5" parses the same under any locale.
    /// </summary>
    static float Num(string s) => float.Parse(s, CultureInfo.InvariantCulture);

    /// <summary>
    /// A path with no object throws, and the line is logged instead of run.
    /// </summary>
    static GameObject Find(string path) => Host.Find(path) ?? throw new ArgumentException("no object at " + path);

    // A UI button's persistent call: Method of the component Type (or the GameObject itself) on the object at PATH.
    // A target that is not active takes no click, and a node is clicked through its own Image (raycastTarget).
    void Call(GameObject go, string typeAndMethod, string arg)
    {
        // parts[0] is a component's class name or GameObject, and parts[1] is the method. Any
        // further part is ignored.
        var parts = typeAndMethod.Split('.');
        var image = go.GetComponent<UnityEngine.UI.Image>();
        // && binds tighter than ||, so a GameObject target runs even when inactive. For example,
        // "call X GameObject.SetActive true" works on an inactive X.
        if (parts[0] != "GameObject" && !go.activeInHierarchy || parts[0] == "NodeController" && image && !image.raycastTarget)
        {
            output.WriteLine("(not clickable: " + go.name + ")");
            return;
        }
        // A component is matched by its class's short name, without namespace. The first match in
        // GetComponents order is used.
        object target = parts[0] == "GameObject" ? go : (object)go.GetComponents<Component>().FirstOrDefault(c => c.GetType().Name == parts[0])
            ?? throw new ArgumentException("no " + parts[0] + " on " + go.name);
        // The line can pass either zero arguments or one.
        int count = arg == null ? 0 : 1;
        // Picks the first public instance method with that name that can take count arguments
        // while every later parameter has a default. With an argument, its first parameter must
        // also be one of the Arguments types. For example, "ImageMessagePanel.Click" with no
        // argument matches Click(). When nothing matches, First throws.
        var method = target.GetType().GetMethods(BindingFlags.Instance | BindingFlags.Public).First(m => m.Name == parts[1]
            && m.GetParameters().Length >= count && m.GetParameters().Skip(count).All(p => p.HasDefaultValue)
            && (count == 0 || Arguments.Contains(m.GetParameters()[0].ParameterType)));
        // For M(int a, float b = 2) called with "3", args becomes [3, 2f].
        var args = method.GetParameters().Select((p, i) => i < count ? Convert(arg, p.ParameterType) : p.DefaultValue).ToArray();
        method.Invoke(target, args);
    }

    /// <summary>
    /// A string parameter falls through to Convert's last return and receives the text unchanged.
    /// </summary>
    static readonly Type[] Arguments = { typeof(int), typeof(float), typeof(bool), typeof(string), typeof(Transform), typeof(GameObject) };

    static object Convert(string arg, Type type)
    {
        if (type == typeof(int)) return int.Parse(arg);
        if (type == typeof(float)) return Num(arg);
        // The match is case-sensitive, so "True" or "yes" gives false.
        if (type == typeof(bool)) return arg == "true" || arg == "1";
        // A Transform or GameObject argument is given as a path, which must name an existing
        // object.
        if (type == typeof(Transform)) return Find(arg).transform;
        if (type == typeof(GameObject)) return Find(arg);
        return arg;
    }

    void Show(Transform t, string indent)
    {
        // Uses activeSelf, so a child under an inactive parent is not marked unless it is inactive
        // itself.
        var line = indent + t.name + (t.gameObject.activeSelf ? "" : " (inactive)");
        var text = t.GetComponent<UnityEngine.UI.Text>();
        // Newlines are escaped so that each object stays on one output line.
        if (text) line += " text=\"" + text.text?.Replace("\n", "\\n") + "\"";
        var image = t.GetComponent<UnityEngine.UI.Image>();
        if (image)
        {
            if (image.sprite) line += " sprite=" + image.sprite.name;
            var c = image.color;
            // "0.##" rounds to two decimals and drops trailing zeros, so (1,0.5,0,1) prints as
            // color=(1,0.5,0,1).
            line += string.Format(CultureInfo.InvariantCulture, " color=({0:0.##},{1:0.##},{2:0.##},{3:0.##})", c.r, c.g, c.b, c.a);
            if (!image.raycastTarget) line += " raycast=off";
        }
        // Only sources with a clip are listed, and each one adds its own sound= part.
        foreach (var audio in t.GetComponents<AudioSource>().Where(a => a.clip))
            line += string.Format(CultureInfo.InvariantCulture, " sound={0}{1} volume={2:0.##}", audio.clip.name, audio.isPlaying ? " playing" : "", audio.volume);
        output.WriteLine(line);
        // Goes depth first, indenting two more spaces per level.
        for (int i = 0; i < t.childCount; i++) Show(t.GetChild(i), indent + "  ");
    }
}
