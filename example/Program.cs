// The example that does Unity's part: it registers the game's scenes with the engine stand-in,
// loads the main menu and plays it frame by frame from commands read one a line from standard
// input, until the input ends or the game quits.
using System;
using System.Globalization;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public static class Example
{
    public static void Main()
    {
        // Setting the default culture before anything is parsed or printed makes the numbers that
        // Run parses and Show prints use the invariant format, such as a dot as the decimal
        // separator, on every machine.
        CultureInfo.DefaultThreadCurrentCulture = CultureInfo.InvariantCulture;
        Start();
        string line;
        // Host.quit is checked before each read, so once a script calls Application.Quit during a
        // frame, no further input line is consumed.
        while (!Host.quit && (line = Console.ReadLine()) != null)
            Run(line);
        if (Host.quit)
            Console.WriteLine("quit");
    }

    public static void Start()
    {
        // Scenes must be registered before Host.Start, because loading looks the scene name up in
        // Host.scenes.
        Scenes.Register();
        Host.Start("MainMenu");
    }

    public static void Run(string _line)
    {
        // Empty entries are dropped, so repeated spaces add no empty words. A blank line gives no
        // words, and FirstOrDefault then yields null.
        string[] words = _line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        // The text after the command, rejoined with single spaces, is used by "type" and "gui" for
        // text that contains spaces. For example, "gui  Save   game" gives "Save game".
        string rest = string.Join(' ', words.Skip(1));
        try
        {
            switch (words.FirstOrDefault())
            {
                // A blank line does nothing and runs no frame.
                case null:
                    return;
                case "key":
                    // The keys are held N frames, then released for one.
                    bool counted = words.Length > 2 && int.TryParse(words[^1], out _);
                    // The last word is a frame count only when a key comes before it and it parses
                    // as an int. "key D Space 10" holds D and Space for 10 frames, and the
                    // Frames(1) after the switch then runs with nothing held. Key names parse
                    // case-insensitively. UnionWith adds keys as it enumerates, so a bad name can
                    // throw after earlier keys are in held.
                    Host.held.UnionWith(words.Skip(1).SkipLast(counted ? 1 : 0).Select(k => Enum.Parse<KeyCode>(k, true)));
                    Frames(counted ? int.Parse(words[^1]) : 1);
                    // With held cleared, the frame after the switch sees no keys, so Input reports
                    // those keys as released in that frame.
                    Host.held.Clear();
                    break;
                case "wait":
                    // "wait N" runs N frames in all, N - 1 here plus the one after the switch.
                    // "wait 1" and "wait 0" both run one frame, and a missing count throws into
                    // the catch.
                    Frames(int.Parse(words[1]) - 1);
                    break;
                case "click":
                    // The optional index is 1-based among same-named active controls: "click Back
                    // 2" picks the second Back that is active.
                    Component clicked = Control(words[1], (words.Length > 2) ? int.Parse(words[2]) : 1);
                    // The toggle is flipped before its event is invoked, so listeners read the new
                    // isOn. Any other control that is not a Button fails the Toggle cast, and the
                    // catch reports it.
                    if (clicked is Toggle toggle)
                        toggle.isOn = !toggle.isOn;
                    ((clicked as Button)?.onClick ?? ((Toggle)clicked).onValueChanged).Invoke();
                    break;
                case "set":
                    Component changed = Control(words[1], 1);
                    // A slider takes a float, and a dropdown takes an option index. Any other
                    // control type fails the Dropdown cast and is reported as an error.
                    if (changed is Slider slider)
                        slider.value = float.Parse(words[2], CultureInfo.InvariantCulture);
                    else
                        ((Dropdown)changed).value = int.Parse(words[2]);
                    ((changed as Slider)?.onValueChanged ?? ((Dropdown)changed).onValueChanged).Invoke();
                    break;
                case "type":
                    // GUI.TextField reads this text during the next frame's OnGUI, and Frame
                    // clears it afterwards, so it lasts only for the Frames(1) below.
                    Host.typed = rest;
                    break;
                case "gui":
                    // GUI.Button returns true for the button whose label equals this text, for one
                    // frame only, like typed.
                    Host.guiClick = rest;
                    break;
                case "show":
                    Show();
                    // Returns before the closing frame, so "show" can be repeated without
                    // advancing play.
                    return;
                default:
                    // The exception is caught below and printed, like any failing command.
                    throw new ArgumentException("unknown command " + words[0]);
            }
            // Every command except "show" and a blank line ends with one frame, so its effect is
            // processed before the next line is read.
            Frames(1);
        }
        catch (Exception e)
        {
            // Keys added before a failure are released here, so they don't stay held into later
            // commands.
            Host.held.Clear();
            Console.WriteLine("error: " + e.Message);
        }
    }

    // A scene loaded is shown after its first frame.
    private static void Frames(int _count)
    {
        // When Frame reports a scene load, an extra frame runs the new scene's Awake, Start and
        // first updates, so counts don't include the load. For example, "key D 3" with a load on
        // the second frame makes four Frame calls. The loop also stops once a script quits.
        for (int i = 0; i < _count && !Host.quit; i++)
            if (Host.Frame() && !Host.quit)
                Host.Frame();
    }

    // The I-th active UI control of that name.
    private static Component Control(string _name, int _index)
    {
        // Active objects are taken in Host.objects order, then their components, and only Button,
        // Toggle, Slider and Dropdown count. An index of 0 or past the end makes
        // ElementAtOrDefault give null, which throws.
        return Host.objects.Where(g => g.name == _name && g.activeInHierarchy).SelectMany(g => g.GetComponents<Component>())
            .Where(c => c is Button || c is Toggle || c is Slider || c is Dropdown).ElementAtOrDefault(_index - 1) ?? throw new ArgumentException("no active control " + _name);
    }

    private static void Show()
    {
        // Time scale and cursor state show whether a script has paused play or captured the mouse.
        Console.WriteLine("scene " + SceneManager.GetActiveScene().name + ", time scale " + Time.timeScale + ", cursor " + (Cursor.visible ? "shown " : "hidden ") + Cursor.lockState);
        // Prints one line for each active object: its path, its world position, and each
        // component's description joined after it.
        foreach (var go in Host.objects.Where(g => g.activeInHierarchy))
            Console.WriteLine(Path(go.transform) + " " + go.transform.position + string.Concat(go.GetComponents<Component>().Select(Describe)));
        // Lets the scripts' OnDrawGizmos print their boxes through Gizmos.DrawWireCube as "gizmo"
        // lines.
        Host.SendAll("OnDrawGizmos");
        // Host.gui still holds what the last frame's OnGUI recorded, because it is only cleared at
        // the next frame's OnGUI.
        Console.WriteLine("GUI " + string.Join(" ", Host.gui));
        // The implicit bool conversion is false both for null and for a destroyed GameManager.
        if (GameManager.instance)
            Console.WriteLine("save " + GameManager.instance.saveID + ", level " + GameManager.instance.currentLevel + ", deaths " + GameManager.instance.numberOfDeaths);
    }

    /// <summary>
    /// Builds the path from the root down, for example "Canvas/Settings/Volume".
    /// </summary>
    private static string Path(Transform _transform) => (_transform.parent ? Path(_transform.parent) + "/" : "") + _transform.gameObject.name;

    /// <summary>
    /// The first matching arm wins, so RectTransform must come before Transform, which it derives
    /// from. Each fragment starts with a space so the fragments join after the position. A
    /// Transform shows its scale only when x is not 1, and its rotation only when the z angle is
    /// not 0.
    /// </summary>
    private static string Describe(Component _component) => _component switch
    {
        RectTransform rect => " offsets " + rect.offsetMin + " " + rect.offsetMax + " scale " + rect.localScale,
        Transform t => ((t.localScale.x == 1f) ? "" : " scale " + t.localScale) + ((t.rotation.eulerAngles.z == 0f) ? "" : " rotation " + t.rotation.eulerAngles.z.ToString("F1")),
        Text text => " \"" + text.text + "\"",
        Toggle toggle => toggle.isOn ? " on" : " off",
        Slider slider => " " + slider.value,
        Dropdown dropdown => " " + string.Join(" | ", dropdown.options.Select((o, i) => ((i == dropdown.value) ? "*" : "") + o.text)),
        Rigidbody2D rb => " velocity " + rb.velocity + ((rb.constraints == RigidbodyConstraints2D.FreezeAll) ? " frozen" : "") + (rb.sharedMaterial ? " " + rb.sharedMaterial.name : ""),
        ConstantForce2D constant => " force " + constant.force,
        Animator animator => " walking " + animator.GetBool("isWalking"),
        AudioSource audio => audio.isPlaying ? " plays " + audio.clip.name + " at " + audio.volume : " silent",
        Button or MonoBehaviour => " " + _component.GetType().Name,
        _ => ""
    };
}
