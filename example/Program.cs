/*
 * Drives the game from standard input. After the scene builders are registered and scene 0 is
 * loaded, Do parses each line into one of several things: frame steps, a key press, a mouse button
 * state, or a reflective call to the scene script a control is wired to. Show then prints the
 * active objects as text. Do and Click pass input to the engine through Input.pressed, Input.held
 * and the event system's pointer flag; the next Engine.Step reads them, and Input.EndFrame clears
 * pressed keys when that frame ends. Show also empties AudioSource.started, so each printout lists
 * only the sounds begun since the previous one.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Text;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Rendering;
using UnityEngine.UI;

/// <summary>
/// Plays the engine's part: loads the menu, runs frames of 1/60 s, turns each typed line into the
/// player's keys and clicks, and prints the screen as text after it.
/// </summary>
public static class Program
{
    /// <summary>
    /// One frame in seconds, about 0.0167; every command advances time in whole frames of this
    /// length, which Engine.Step scales by Time.timeScale.
    /// </summary>
    public const float Frame = 1 / 60f;

    /// <summary>The controls of each scene by the name typed: the object clicked, and the method of the object the scene wires it to.</summary>
    static readonly Dictionary<int, (string name, string control, string target, Type type, string method)[]> controls = new Dictionary<int, (string, string, string, Type, string)[]>
    {
        [0] = Settings("Menu", typeof(Mainmenu)).Concat(new[]
        {
            ("play", "PlayButton", "Menu", typeof(Mainmenu), "Play"),
            ("options", "OptionsButton", "Menu", typeof(Mainmenu), "Option")
        }).ToArray(),
        [1] = Settings("PauseButton", typeof(PauseMenu)).Concat(new[]
        {
            ("pause", "PauseButton", "PauseButton", typeof(PauseMenu), "Pause"),
            ("resume", "ResumeButton", "PauseButton", typeof(PauseMenu), "Unpause"),
            ("settings", "SettingsButton", "PauseButton", typeof(PauseMenu), "Setting"),
            ("jump", "JumpButton", "Player", typeof(PlayerMovment), "Jumping"),
            ("dash", "DashButton", "Player", typeof(PlayerMovment), "DashButton"),
            ("restart", "RestartButton", "Main Camera", typeof(CameraMovement), "Restart"),
            ("door0", "Door0", "Door0", typeof(Door), "DoorChose"),
            ("door1", "Door1", "Door1", typeof(Door), "DoorChose"),
            ("door2", "Door2", "Door2", typeof(Door), "DoorChose")
        }).ToArray()
    };

    /// <summary>
    /// The six settings controls both scenes share; only the receiver differs, Menu with Mainmenu
    /// in scene 0 and PauseButton with PauseMenu in scene 1.
    /// </summary>
    static IEnumerable<(string, string, string, Type, string)> Settings(string target, Type type)
    {
        return new[]
        {
            ("close", "CloseButton", target, type, "Close"),
            ("quit", "QuitButton", target, type, "Quit"),
            ("volume", "VolumeSlider", target, type, "SetVolume"),
            ("graphics", "GraphicsDropdown", target, type, "SetGraphic"),
            ("fullscreen", "FullscreenToggle", target, type, "SetFullscreen"),
            ("resolution", "ResolutionDropdown", target, type, "SetResolution")
        };
    }

    public static void Main()
    {
        // Must come before Load, because Load only builds a scene whose index has a builder in
        // Engine.scenes.
        Scenes.Register();
        Engine.Load(0);
        // One frame first so Start and the first Update run before the opening printout.
        Engine.Step(Frame);
        Console.Write(Show());
        string line;
        // The quit flag is tested before each read, so a quit action ends the loop right after its
        // screen is printed; end of input also ends it.
        while (!Application.quitRequested && (line = Console.ReadLine()) != null)
        {
            string said = Do(line);
            Console.Write((said == "" ? "" : "! " + said + "\n") + Show());
        }
    }

    /// <summary>Does one typed action and says what was wrong with it, or "".</summary>
    public static string Do(string line)
    {
        // Lowercased and split on runs of spaces, so "WAIT  2" and "wait 2" are the same command;
        // only the first two words are used.
        string[] words = line.Trim().ToLowerInvariant().Split(' ', StringSplitOptions.RemoveEmptyEntries);
        if (words.Length == 0)
            return "";
        string arg = words.Length > 1 ? words[1] : "";
        switch (words[0])
        {
            case "wait":
                // Invariant culture keeps "1.5" parsing the same under every machine locale.
                if (!float.TryParse(arg, NumberStyles.Float, CultureInfo.InvariantCulture, out float seconds))
                    return "wait takes seconds, e.g. wait 1.5";
                // Whole frames, rounded: wait 1.5 gives 1.5 / (1/60) = 90 frames, wait 0.001 gives
                // 0, and a negative time runs none.
                for (int i = 0; i < Math.Round(seconds / Frame); i++)
                    Engine.Step(Frame);
                return "";
            case "press":
                if (!Enum.TryParse(arg, true, out KeyCode key))
                    return "press takes space, e or escape";
                // Seen by GetKeyDown during the next frame only, since Input.EndFrame clears the
                // set when that frame ends.
                Input.pressed.Add(key);
                Engine.Step(Frame);
                return "";
            case "click":
                // A bare click with the pointer flag off, for game code that reads the left button
                // directly.
                return Click(false, null);
            case "hold":
            case "release":
                // Button 1 keeps this state across frames until the opposite command.
                // GetMouseButtonDown sees a hold only on its first frame, because EndFrame copies
                // held into the previous-frame state.
                Input.held[1] = words[0] == "hold";
                Engine.Step(Frame);
                return "";
        }
        // A default tuple with a null name means no control of that name exists in this scene.
        var c = controls[Engine.scene].FirstOrDefault(c => c.name == words[0]);
        if (c.name == null)
            return "unknown action " + words[0] + "; the controls here: " + string.Join(", ", controls[Engine.scene].Select(x => x.name));
        // Find skips inactive objects, so buttons on hidden panels report as not shown.
        GameObject control = GameObject.Find(c.control);
        if (control == null)
            return c.control + " is not shown";
        if (control.GetComponent<Button>() is Button button && !button.interactable)
            return c.control + " is not interactable";
        MethodInfo method = c.type.GetMethod(c.method);
        // The first parameter's type picks the parsing: on or off for bool, a number truncated
        // toward zero for int (graphics 1.9 selects 1), a float as typed for float.
        Type wants = method.GetParameters().FirstOrDefault()?.ParameterType;
        object value = wants == typeof(bool) ? (arg == "on" ? true : arg == "off" ? false : null)
            : float.TryParse(arg, NumberStyles.Float, CultureInfo.InvariantCulture, out float number) ? (wants == typeof(int) ? (object)(int)number : number) : null;
        if (wants != null && value == null)
            return c.name + (wants == typeof(bool) ? " takes on or off" : " takes a number");
        TMP_Dropdown dropdown = control.GetComponent<TMP_Dropdown>();
        // Range check against the dropdown's current options: graphics, with Low, Medium and High,
        // accepts 0 to 2 and answers "graphics takes 0 to 2" for 3.
        if (dropdown != null && ((int)value < 0 || (int)value >= dropdown.options.Count))
            return c.name + " takes 0 to " + (dropdown.options.Count - 1);
        // Set before the call so the dropdown's value, and its caption in the next printout, match
        // the index passed to the method.
        if (dropdown != null)
            dropdown.value = (int)value;
        // The target object and its component are looked up at click time, between the button-down
        // and button-up frames, with the pointer flag on.
        return Click(true, () => method.Invoke(GameObject.Find(c.target).GetComponent(c.type), value == null ? null : new[] { value }));
    }

    /// <summary>A left click: one frame with the button down, the control's call, one frame with it up.</summary>
    static string Click(bool overUI, Action onClick)
    {
        EventSystem.current.pointerOverUI = overUI;
        // Each click takes two frames, 2/60 s at time scale 1: the first frame sees
        // GetMouseButtonDown and the second GetMouseButtonUp.
        Input.held[0] = true;
        Engine.Step(Frame);
        onClick?.Invoke();
        Input.held[0] = false;
        Engine.Step(Frame);
        return "";
    }

    /// <summary>The screen as text; the sounds are those that started since the last call.</summary>
    public static string Show()
    {
        // Only objects active in their hierarchy are described; every section below filters this
        // list.
        List<GameObject> shown = Engine.objects.Where(o => o.activeInHierarchy).ToList();
        var s = new StringBuilder();
        Resolution r = Screen.currentResolution;
        s.AppendLine($"== scene {Engine.scene}, {GameStateManager.Instance.CurrentGameState}, time scale {Time.timeScale}, {Time.time:0.00} s");
        s.AppendLine($"settings: volume {Scenes.mixer.values.GetValueOrDefault("Volume")}, quality {QualitySettings.GetQualityLevel()}, {r.width} x {r.height} at {r.refreshRate} Hz, {(Screen.fullScreen ? "fullscreen" : "windowed")}");
        s.AppendLine("shown: " + string.Join(", ", shown.Where(o => o.name.EndsWith("Panel") || o.name.EndsWith("Particles")).Select(o => o.name)
            .Concat(Parts<Volume>(shown).Where(v => v.profile.components.Any(c => c.active)).Select(v => "vignette"))
            .Concat(Parts<SpriteRenderer>(shown).Select(p => p.gameObject.name + " at " + p.transform.position))));
        s.AppendLine("texts: " + string.Join(", ", Parts<TextMeshProUGUI>(shown).Select(t => $"{t.gameObject.name} \"{t.text}\" {Colour(t.color)}")));
        s.AppendLine("buttons: " + string.Join(", ", Parts<Button>(shown).Select(b => b.gameObject.name + (b.interactable ? "" : " (off)")
            + (b.GetComponent<Image>() is Image i ? " " + Colour(i.color) : ""))));
        s.AppendLine("dropdowns: " + string.Join(", ", Parts<TMP_Dropdown>(shown).Select(d => $"{d.gameObject.name} [{d.caption}] of {d.options.Count}")));
        // Each animator is followed by the names of its flags that are currently true.
        s.AppendLine("animations: " + string.Join(", ", Parts<Animator>(shown).Select(a => a.gameObject.name + string.Concat(a.flags.Where(f => f.Value).Select(f => " " + f.Key)))));
        GameObject player = shown.FirstOrDefault(o => o.tag == "Player");
        if (player != null)
            s.AppendLine($"player at {player.transform.position}, scale {player.transform.localScale}; ground: " + string.Join(", ", Parts<BoxCollider2D>(shown)
                .Where(b => !b.isTrigger && b.gameObject != player).Select(b => FormattableString.Invariant($"{b.transform.position.x - b.size.x / 2:0.#} to {b.transform.position.x + b.size.x / 2:0.#} top {b.transform.position.y + b.size.y / 2:0.#}"))));
        // Only scene 1 has a Main Camera with music, so the menu printout has no music line.
        AudioSource music = GameObject.Find("Main Camera")?.GetComponent<AudioSource>();
        if (music != null)
            s.AppendLine("music " + (music.isPlaying ? "playing" : music.paused ? "paused" : "stopped"));
        s.AppendLine("sounds: " + string.Join(", ", AudioSource.started.Select(a => a.name)));
        // Cleared after listing so the next Show reports only newly started sounds.
        AudioSource.started.Clear();
        return s.ToString();
    }

    static IEnumerable<T> Parts<T>(List<GameObject> shown) where T : Behaviour
    {
        // Disabled components are left out even on active objects.
        return shown.SelectMany(o => o.GetComponents<T>()).Where(p => p.enabled);
    }

    static string Colour(Color c)
    {
        // Only exact matches get a name; any other colour prints through Color.ToString.
        return c.Equals(Color.white) ? "white" : c.Equals(Color.cyan) ? "cyan" : c.Equals(Color.magenta) ? "magenta" : c.ToString();
    }
}
