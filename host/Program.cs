// The host: Unity's part. Opens the Menu scene, runs frames at 30 a second and takes typed commands.
using System;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Text;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using UnityStandardAssets.CrossPlatformInput;

public static class Program
{
    /// <summary>
    /// Switches to the invariant culture first, so command floats and printed numbers use a dot on
    /// any machine's locale.
    /// </summary>
    public static void Main()
    {
        CultureInfo.DefaultThreadCurrentCulture = CultureInfo.InvariantCulture;
        CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
        Host.Start();
        string line;
        // Runs one command per line until a quit is requested (Application.Quit sets the flag),
        // input ends or a line reads quit; the flag is tested before each read.
        while (!Engine.QuitRequested && (line = Console.ReadLine()) != null && line.Trim() != "quit")
            Host.Run(line);
        Host.Stop();
    }
}

public static class Host
{
    public const float Frame = 1f / 30;

    public static void Start()
    {
        Application.bundleIdentifier = "com.animalsimul.orca";
        // Both builders are registered before the first load, since LoadScene looks the scene up
        // by name.
        Engine.RegisterScene("Menu", MenuScene.Build);
        Engine.RegisterScene("Game", GameScene.Build);
        Engine.LoadScene("Menu");
    }

    public static void Stop() { Engine.SendToAll("OnApplicationQuit"); }

    public static void Wait(float seconds)
    {
        // Rounds seconds to whole frames: wait 1 runs 30 frames, and wait 0.01 rounds to 0 and
        // runs none; a quit request stops the loop early.
        for (int i = (int)Math.Round(seconds / Frame); i > 0 && !Engine.QuitRequested; i--) Engine.Frame(Frame);
    }

    public static GameObject Find(string name)
    {
        var all = Engine.Objects.Where(g => g.name == name).ToArray();
        // Prefers the first active match in creation order, then any inactive match, else null.
        return all.FirstOrDefault(g => g.activeInHierarchy) ?? all.FirstOrDefault();
    }

    public static void Run(string line)
    {
        // Empty words from repeated spaces are dropped; the second word is looked up as an object
        // for every command, even when it is a number, and arg, the rest of the line, only feeds
        // messages.
        var w = line.Trim().Split(' ', StringSplitOptions.RemoveEmptyEntries);
        if (w.Length == 0) return;
        string arg = w.Length > 1 ? string.Join(" ", w.Skip(1)) : null;
        GameObject g = w.Length > 1 ? Find(w[1]) : null;
        switch (w[0])
        {
            case "tap":
                // tap calls the onClick listeners at once without running a frame, and only for an
                // active, interactable Button; otherwise it prints why.
                var b = g != null && g.activeInHierarchy ? g.GetComponent<Button>() : null;
                if (b == null) Console.WriteLine("no active button " + arg);
                else if (!b.interactable) Console.WriteLine(arg + " is not interactable");
                else b.onClick.Invoke();
                break;
            case "stick":
                // stick 0.5 -1 sets Horizontal to 0.5 and Vertical to -1; they stay until the next
                // stick command.
                CrossPlatformInputManager.SetAxis("Horizontal", float.Parse(w[1], CultureInfo.InvariantCulture));
                CrossPlatformInputManager.SetAxis("Vertical", float.Parse(w[2], CultureInfo.InvariantCulture));
                break;
            case "drag":
                // drag sends pointer-down to each handler first, then sets the Slider value;
                // pointer-up comes only with a later lift.
                foreach (var h in g.GetComponents<IPointerDownHandler>()) h.OnPointerDown(new PointerEventData());
                g.GetComponent<Slider>().value = float.Parse(w[2], CultureInfo.InvariantCulture);
                break;
            case "lift":
                foreach (var h in g.GetComponents<IPointerUpHandler>()) h.OnPointerUp(new PointerEventData());
                break;
            case "key":
                // key Escape parses the name as a KeyCode; GetKeyDown sees it only during the one
                // frame run here, since each frame clears the keys at its end.
                Engine.PressKey((KeyCode)Enum.Parse(typeof(KeyCode), w[1]));
                Engine.Frame(Frame);
                break;
            case "click":
                Engine.Click();
                Engine.Frame(Frame);
                break;
            case "wait": Wait(float.Parse(w[1], CultureInfo.InvariantCulture)); break;
            case "screen": Console.Write(Screen()); break;
            // send Obj Item x: Item is matched against [ContextMenu] item names first and
            // otherwise used as the method name; x becomes an int if it parses, else the transform
            // of the object so named, and with no fourth word no argument is passed.
            case "send":
                if (g == null) Console.WriteLine("no object " + w[1]);
                else g.SendMessage(MenuMethod(g, w[2]) ?? w[2], w.Length < 4 ? null : int.TryParse(w[3], out int n) ? n : Find(w[3])?.transform);
                break;
            default: Console.WriteLine("unknown command " + w[0]); break;
        }
    }

    // The method that the editor's context menu lists under this item, if any.
    static string MenuMethod(GameObject g, string item)
    {
        // Components are searched in their order on the object, so the first match wins;
        // SendMessage then calls that name on every component that has it.
        return g.GetComponents<MonoBehaviour>().SelectMany(c => c.GetType().GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
            .FirstOrDefault(m => m.GetCustomAttribute<ContextMenu>()?.menuItem == item)?.Name;
    }

    static string V(Vector3 v) { return string.Format(CultureInfo.InvariantCulture, "({0:0.0}, {1:0.0}, {2:0.0})", v.x, v.y, v.z); }

    /// <summary>
    /// Writes one line per item over active objects, in a fixed order: scene and time state, texts,
    /// buttons, indicators, sliders, other images, labels and stick, then the player block and the
    /// exception count.
    /// </summary>
    public static string Screen()
    {
        var s = new StringBuilder();
        var live = Engine.Objects.Where(g => g.activeInHierarchy).ToArray();
        s.AppendLine("scene " + Engine.SceneName + (Time.timeScale == 0 ? ", time stopped" : ", time running"));
        foreach (var t in live.SelectMany(g => g.GetComponents<Text>()).Where(t => t.enabled))
            s.AppendLine("text " + t.name + ": " + t.text.Replace("\n", "\\n"));
        foreach (var b in live.SelectMany(g => g.GetComponents<Button>()))
        {
            var img = b.GetComponent<Image>();
            s.AppendLine("button " + b.name + (b.interactable ? " on" : " off") + (img != null && img.sprite != null ? " sprite " + img.sprite.name : ""));
        }
        foreach (var i in live.SelectMany(g => g.GetComponents<Indicator>()))
            s.AppendLine(string.Format(CultureInfo.InvariantCulture, "indicator {0}: {1:0.00}{2}", i.name, i.Value, i.Panic ? " panic" : ""));
        foreach (var sl in live.SelectMany(g => g.GetComponents<Slider>()))
            s.AppendLine(string.Format(CultureInfo.InvariantCulture, "slider {0}: {1:0.00}", sl.name, sl.value));
        // Lists only enabled images with alpha above 0 and no Button on their object; button
        // sprites already appear on the button lines.
        foreach (var i in live.SelectMany(g => g.GetComponents<Image>()).Where(i => i.enabled && i.color.a > 0 && i.GetComponent<Button>() == null))
            s.AppendLine(string.Format(CultureInfo.InvariantCulture, "image {0} sprite {1} colour ({2:0.##}, {3:0.##}, {4:0.##}, {5:0.##}) at ({6:0.#}, {7:0.#}) turned {8:0}",
                i.name, i.sprite?.name ?? "none", i.color.r, i.color.g, i.color.b, i.color.a, i.transform.localPosition.x, i.transform.localPosition.y, i.transform.localRotation.eulerAngles.z));
        foreach (var m in live.SelectMany(g => g.GetComponents<TextMesh>()))
            s.AppendLine("label " + m.name + ": " + m.text);
        var rig = UnityEngine.Object.FindObjectOfType<MobileControlRig>();
        if (rig != null) s.AppendLine("stick " + (rig.StickShown ? "shown" : "hidden"));
        var p = PlayerController.Instance;
        // The player, creature (within 150 units, 150 included), ally and follower lines appear
        // only while PlayerController.Instance exists with Stats.
        if (p != null && p.Stats != null)
        {
            s.Append("player " + V(p.transform.position) + " heading " + Mathf.RoundToInt(p.transform.eulerAngles.y));
            foreach (StatType st in new[] { StatType.health, StatType.energy, StatType.hunger, StatType.water })
                s.Append(" " + st + " " + p.Stats[st] + "/" + p.Stats.GetMaxValue(st));
            s.AppendLine();
            foreach (var n in live.SelectMany(g => g.GetComponents<NPCBehaviour>()))
            {
                float d = Vector3.Distance(n.transform.position, p.transform.position);
                if (d <= 150)
                    s.AppendLine(string.Format(CultureInfo.InvariantCulture, "creature {0} {1} dist {2:0.0} {3} hp {4:0.#}/{5}",
                        n.name, V(n.transform.position), d, n.state, Build.FieldOf(n, "hp").GetValue(n), n.max_hp));
            }
            var allies = live.SelectMany(g => g.GetComponents<Ally>()).Where(a => a.ally).Select(a => a.name).ToArray();
            var followers = live.SelectMany(g => g.GetComponents<FollwingAnimals>()).Select(f => f.name).ToArray();
            s.AppendLine("allies " + allies.Length + (allies.Length > 0 ? ": " + string.Join(", ", allies) : ""));
            s.AppendLine("followers " + followers.Length + (followers.Length > 0 ? ": " + string.Join(", ", followers) : ""));
        }
        s.AppendLine("exceptions " + Engine.Exceptions);
        return s.ToString();
    }
}
