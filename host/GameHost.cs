// The Unity player's part: registers the scenes, runs the loop at a fixed step and turns typed commands into input.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using ValdatixUtils.Monetization;

/// <summary>
/// Drives the game without a device. Start sets up the scenes, and Run takes one typed command and
/// returns a report of the logs, sounds and ad requests it caused, followed by its result.
/// </summary>
public static class GameHost
{
    /// <summary>
    /// The fixed frame length. Step rounds every wait to a whole number of frames of this size.
    /// </summary>
    public const float Dt = 1f / 60f;

    /// <summary>
    /// Unity log lines gathered during one Run. Run and Start clear it.
    /// </summary>
    static readonly List<string> log = new List<string>();
    /// <summary>
    /// Names of clips that started playing during one Run.
    /// </summary>
    static readonly List<string> sounds = new List<string>();
    /// <summary>
    /// The clip each effects source was last seen playing, or null if it was stopped. A sound is
    /// reported once when it starts, not on every frame it plays.
    /// </summary>
    static readonly Dictionary<AudioSource, AudioClip> playing = new Dictionary<AudioSource, AudioClip>();
    /// <summary>
    /// Looked up lazily. If the object is destroyed, Unity's overloaded null comparison makes this
    /// reference compare equal to null, so Listen searches again.
    /// </summary>
    static EffectsManager effects;

    /// <summary>
    /// Returned by "help" and added to the error for an unknown verb.
    /// </summary>
    public const string Help = "commands: click|down|up|enter|exit PATH, key|hold|release KEYCODE, set SLIDERPATH VALUE, axis \"NAME\" VALUE, swipe left|right, wait SECONDS, show, load SCENE, quit";

    public static void Start()
    {
        log.Clear();
        playing.Clear();
        // Plain Log messages are added as they are. Warnings, errors and exceptions are prefixed
        // with their type and followed by the first line of their stack, for example "Error: msg
        // (Foo.Bar ...)".
        Application.logMessageReceived += (message, stack, type) => log.Add(type == LogType.Log ? message : type + ": " + message + Where(stack));
        Content.Load();
        // The project's physics settings: a stickman's limbs do not collide with each other.
        Physics.IgnoreLayerCollision(LayerMask.NameToLayer("stickman"), LayerMask.NameToLayer("stickman"));
        // The menu is scene 0. Each level gets the next index in AllLevels order, so "load 1"
        // means the first level in the file.
        SceneManager.Register("Menu", 0, MenuScene.Build);
        int index = 1;
        foreach (Content.LevelData level in Content.AllLevels())
        {
            // The ID is copied into a local so each lambda captures its own level. The level's
            // info is looked up each time the scene is built, not when it is registered.
            int id = level.levelID;
            SceneManager.Register(level.sceneName, index++, () => LevelScene.Build(GameData.instance.GetLevelInfo(id)));
        }
        SceneManager.LoadScene(0);
        // A few seconds of start-up before the first input, as on a device: the menu's buttons debounce
        // against unscaled time from 0 (levels menu 1 s, mini mode 3 s).
        Step(3.05f);
    }

    static string Where(string stack)
    {
        // Empty when Unity gives no stack. Otherwise only the first non-blank line is kept, in
        // parentheses.
        if (string.IsNullOrEmpty(stack)) return "";
        string first = stack.Trim().Split('\n')[0].Trim();
        return " (" + first + ")";
    }

    public static void Step(float seconds)
    {
        // For example, 3.05 s / (1/60) is 183 frames. A wait of 0.001 s rounds to 0 frames and is
        // raised to 1.
        int frames = Math.Max(1, (int)Math.Round(seconds / Dt));
        for (int i = 0; i < frames; i++)
        {
            Frame();
        }
    }

    // One frame, noting each sound the effects manager starts (a source newly playing, or playing another
    // clip), before it (a command's handler) and in it.
    static void Frame()
    {
        Listen();
        // The pending pointer events are taken and cleared before the engine steps, so they are
        // delivered once, in this frame only.
        Action input = events;
        events = null;
        Engine.Step(Dt, input);
        Listen();
    }

    static void Listen()
    {
        // While no EffectsManager exists, this search runs again on every call, and no sounds are
        // noted.
        if (effects == null) effects = UnityEngine.Object.FindObjectOfType<EffectsManager>();
        if (effects == null) return;
        foreach (AudioSource s in effects.GetComponentsInChildren<AudioSource>())
        {
            AudioClip last;
            // A source counts as already known only if it was seen before with the same clip. A
            // stopped source (recorded as null) that starts again, or a playing source whose clip
            // changed, is reported.
            bool known = playing.TryGetValue(s, out last) && last == s.clip;
            if (s.isPlaying && !known) sounds.Add(s.clip.name);
            playing[s] = s.isPlaying ? s.clip : null;
        }
    }

    /// <summary>
    /// The interstitial counter is saved first, so the ad line means this command made a request.
    /// An exception becomes an "error:" result, and the logs and sounds gathered so far are still
    /// reported.
    /// </summary>
    public static string Run(string command)
    {
        log.Clear();
        sounds.Clear();
        int ads = AdManager.interstitialRequests;
        string result;
        try
        {
            result = Execute(command.Trim());
        }
        catch (Exception e)
        {
            result = "error: " + e.Message;
        }
        // The report order is fixed: logs, then sounds, then the ad line, then the result. The
        // final newline is trimmed.
        StringBuilder sb = new StringBuilder();
        foreach (string l in log)
        {
            sb.AppendLine("log: " + l);
        }
        foreach (string l in sounds)
        {
            sb.AppendLine("sound: " + l);
        }
        if (AdManager.interstitialRequests > ads) sb.AppendLine("ad: interstitial requested");
        if (!string.IsNullOrEmpty(result)) sb.AppendLine(result);
        return sb.ToString().TrimEnd();
    }

    static string Execute(string command)
    {
        // A blank command steps no frame.
        if (command.Length == 0) return "";
        // Splits only at the first space, so the argument keeps its own spaces, as in paths or
        // quoted axis names.
        string[] parts = command.Split(new[] { ' ' }, 2, StringSplitOptions.RemoveEmptyEntries);
        // Verbs ignore case. Arguments are compared exactly.
        string verb = parts[0].ToLowerInvariant();
        string arg = parts.Length > 1 ? parts[1].Trim() : "";
        string result = "";
        switch (verb)
        {
            case "show":
                return Show();
            case "help":
                return Help;
            case "wait":
                // Returns before the shared Frame at the end, so "wait 1" steps exactly 60 frames.
                // A bad number throws and Run reports it.
                Step(float.Parse(arg, CultureInfo.InvariantCulture));
                return "waited " + arg + " s";
            case "click":
            case "down":
            case "up":
            case "enter":
            case "exit":
                result = Pointer(verb, arg);
                break;
            case "key":
                Input.SetKeyDown(Key(arg));
                // The key stays down for this one frame. The release is then seen in the shared
                // Frame below.
                Frame();
                Input.SetKeyUp(Key(arg));
                result = "pressed " + arg;
                break;
            case "hold":
                // The key stays down across commands and frames until a "release".
                Input.SetKeyDown(Key(arg));
                result = "holding " + arg;
                break;
            case "release":
                Input.SetKeyUp(Key(arg));
                result = "released " + arg;
                break;
            case "set":
                // A slider dragged to a value: "set PATH VALUE".
                int cut = arg.LastIndexOf(' ');
                // The path is everything before the last space, and the value is everything after
                // it. cut > 0 requires at least one character of path before that space.
                Slider slider = cut > 0 && Find(arg.Substring(0, cut)) != null ? Find(arg.Substring(0, cut)).GetComponent<Slider>() : null;
                if (slider == null) return "error: no slider at '" + (cut > 0 ? arg.Substring(0, cut) : arg) + "'";
                if (!slider.gameObject.activeInHierarchy) return "error: '" + arg.Substring(0, cut) + "' is not active";
                slider.value = float.Parse(arg.Substring(cut + 1), CultureInfo.InvariantCulture);
                result = "set " + arg;
                break;
            case "axis":
                // An input axis held at a value: axis "Mouse X" 1.
                int sp = arg.LastIndexOf(' ');
                if (sp < 0) return "error: axis NAME VALUE";
                // Quotes are trimmed only from the ends of the name, so "Mouse X" reaches Input as
                // Mouse X.
                Input.SetAxis(arg.Substring(0, sp).Trim('"'), float.Parse(arg.Substring(sp + 1), CultureInfo.InvariantCulture));
                result = "axis " + arg;
                break;
            case "swipe":
                if (arg != "left" && arg != "right") return "error: swipe left|right";
                // Presses at the centre of the screen and holds for one frame. It then moves 300
                // px sideways and releases, and the shared Frame below sees the release.
                Input.mousePosition = new Vector3(Screen.width / 2f, Screen.height / 2f, 0f);
                Input.SetMouseButtonDown(0);
                Frame();
                Input.mousePosition += new Vector3(arg == "left" ? -300f : 300f, 0f, 0f);
                Input.SetMouseButtonUp(0);
                result = "swiped " + arg;
                break;
            case "load":
                // A level is played only once the saved values hold it unlocked (free, bought or won), as in the level select.
                int index;
                // With a numeric argument, n counts levels from 1 the same way Start registers
                // them, so the locked check applies to the same level that LoadScene(index) opens.
                bool numbered = int.TryParse(arg, out index);
                int n = 0;
                foreach (Content.LevelData level in Content.AllLevels())
                {
                    n++;
                    // A level with no saved value reads as 0 here.
                    if ((arg == level.sceneName || numbered && index == n) && PlayerPrefs.GetInt(MenuLevelsCanvas.LEVEL_SAVE_STR + level.levelID, 0) == (int)LevelState.locked)
                    {
                        return "error: " + level.sceneName + " is locked";
                    }
                }
                // "load 0" skips the lock loop, because n starts at 1, and opens the menu.
                if (numbered) SceneManager.LoadScene(index);
                else SceneManager.LoadScene(arg);
                // Reports the scene that is actually active, not the argument.
                result = "loaded " + SceneManager.GetActiveScene().name;
                break;
            default:
                // Unknown verbs return before any frame is stepped.
                return "error: unknown command '" + verb + "'. " + Help;
        }
        // Every input verb ends with one frame. Its effects, and any pointer event queued by
        // Pointer, are therefore visible in the report.
        Frame();
        return result;
    }

    static KeyCode Key(string name)
    {
        // Matches names ignoring case, for example "space". An unknown name throws, and Run turns
        // it into an error.
        return (KeyCode)Enum.Parse(typeof(KeyCode), name, true);
    }

    /// <summary>
    /// The object from the last "down". "up" compares against it to decide whether there was a
    /// click, and every "up" clears it.
    /// </summary>
    static GameObject pressed;
    // The pointer events of a command, delivered in the next frame's Update phase.
    static Action events;

    /// <summary>
    /// Checks the target now but delivers the events in the next frame, which Execute steps
    /// straight after.
    /// </summary>
    static string Pointer(string verb, string path)
    {
        GameObject go = Find(path);
        if (go == null) return "error: no object at '" + path + "'";
        if (!go.activeInHierarchy) return "error: '" + path + "' is not active";
        // Only presses are refused while a transition covers the screen. "up", "enter" and "exit"
        // still go through, so a held press can still be released.
        if (verb == "click" || verb == "down")
        {
            string blocker = Blocker();
            if (blocker != null) return "refused: " + blocker;
        }
        // The event uses the current mouse position and names the target as both the pressed and
        // the entered object.
        PointerEventData data = new PointerEventData(EventSystem.current) { position = Input.mousePosition, pointerPress = go, pointerEnter = go };
        events = () => Deliver(verb, go, data);
        return verb + " " + path;
    }

    static void Deliver(string verb, GameObject go, PointerEventData data)
    {
        // ExecuteHierarchy sends each event to the first object, starting at go and going up
        // through its parents, that handles it. A child without a handler therefore still reaches
        // its button.
        switch (verb)
        {
            case "click":
                // A click sends down, up and click within the same frame.
                ExecuteEvents.ExecuteHierarchy(go, data, ExecuteEvents.pointerDownHandler);
                ExecuteEvents.ExecuteHierarchy(go, data, ExecuteEvents.pointerUpHandler);
                ExecuteEvents.ExecuteHierarchy(go, data, ExecuteEvents.pointerClickHandler);
                break;
            case "down":
                ExecuteEvents.ExecuteHierarchy(go, data, ExecuteEvents.pointerDownHandler);
                pressed = go;
                break;
            case "up":
                // As in Unity, a release over the object that was pressed is also a click.
                ExecuteEvents.ExecuteHierarchy(go, data, ExecuteEvents.pointerUpHandler);
                if (pressed == go) ExecuteEvents.ExecuteHierarchy(go, data, ExecuteEvents.pointerClickHandler);
                pressed = null;
                break;
            case "enter":
                ExecuteEvents.ExecuteHierarchy(go, data, ExecuteEvents.pointerEnterHandler);
                break;
            case "exit":
                ExecuteEvents.ExecuteHierarchy(go, data, ExecuteEvents.pointerExitHandler);
                break;
        }
    }

    // The scene transition's cover takes the clicks while its raycast target is on.
    static string Blocker()
    {
        SceneTransition st = SceneTransition.instance;
        // Every part of the chain must hold: an instance exists, it has a raycast target, that
        // target accepts raycasts, and its object is active.
        if (st != null && st.raycastTarget != null && st.raycastTarget.raycastTarget && st.raycastTarget.gameObject.activeInHierarchy)
        {
            return "a scene transition is running";
        }
        return null;
    }

    // "Root/Child/Grandchild": active objects first, an inactive one only if no active one matches.
    public static GameObject Find(string path)
    {
        // The path is split on '/', so an object whose own name contains '/' cannot be reached.
        string[] names = path.Split('/');
        GameObject inactive = null;
        foreach (GameObject root in Engine.AllObjects())
        {
            if (root.transform.parent != null || root.name != names[0]) continue;
            // inactive is shared by reference across all the roots. The first full match that is
            // inactive is remembered while the search goes on for an active one.
            GameObject found = Walk(root.transform, names, 1, ref inactive);
            if (found != null) return found;
        }
        return inactive;
    }

    static GameObject Walk(Transform t, string[] names, int i, ref GameObject inactive)
    {
        // All names are used up. For "Canvas/inGameCanvas/grabButton", this happens at i == 3, on
        // the grabButton transform.
        if (i == names.Length)
        {
            if (t.gameObject.activeInHierarchy) return t.gameObject;
            if (inactive == null) inactive = t.gameObject;
            return null;
        }
        // Every child with the matching name is tried in order, so duplicate names are searched
        // depth-first.
        for (int c = 0; c < t.childCount; c++)
        {
            Transform ch = t.GetChild(c);
            if (ch.name != names[i]) continue;
            GameObject found = Walk(ch, names, i + 1, ref inactive);
            if (found != null) return found;
        }
        return null;
    }

    // The "screen": every active button, text, slider and health bar under a canvas, by hierarchy path, then the world.
    public static string Show()
    {
        StringBuilder sb = new StringBuilder();
        sb.Append("scene: ").Append(SceneManager.GetActiveScene().name);
        foreach (GameObject root in Engine.AllObjects())
        {
            // Only top-level canvases that are themselves active and have no hide flags are
            // listed.
            if (root.transform.parent == null && root.activeSelf && root.GetComponent<Canvas>() != null && root.hideFlags == HideFlags.None)
            {
                ShowTree(root.transform, root.name, sb);
            }
        }
        World(sb);
        return sb.ToString();
    }

    // The level's world as the camera shows it: the player's body (the animated one while it plays and holds the
    // ragdoll still, else the ragdoll: a rider's moves with its vehicle), each enemy, the scenery that moves, and
    // each playing particle.
    static void World(StringBuilder sb)
    {
        SPlayer player = SPlayer.instance;
        if (player != null && player.gameObject.activeInHierarchy)
        {
            SController c = player.controller;
            ISLimbsHolder body = Body(c);
            // Positions come from the spine0 limb of the chosen body, not from the player's root
            // transform, which may stay behind when the ragdoll moves.
            Transform spine = SUtils.GetLimb(body, "spine0").GetTransform();
            sb.Append('\n').Append(Path(player.transform)).Append(": at ").Append(At(spine.position)).Append(", angle ").Append(Angle(spine.eulerAngles.z));
            if (player.condition == SCondition.dead) sb.Append(", dead");
            else sb.Append(", health ").Append(Num(player.health)).Append('/').Append(Num(player.maxHealth));
            Animator anim = c.animationController.anim;
            // The state is shown only while the animator is enabled and has a non-empty state
            // name.
            if (anim.enabled && anim.stateName.Length > 0) sb.Append(", playing ").Append(anim.stateName);
            List<OutfitItem> items = body.GetCurrentEquipedItems();
            // The "(Clone)" suffix is stripped, so item names read as in the content.
            if (items != null && items.Count > 0) sb.Append(", wears ").Append(string.Join(", ", items.ConvertAll(i => i.name.Replace("(Clone)", ""))));
        }
        foreach (SEnemy e in UnityEngine.Object.FindObjectsOfType<SEnemy>())
        {
            // Enemies are reported with position and health only, with no angle or animation.
            sb.Append('\n').Append(Path(e.transform)).Append(": at ").Append(At(SUtils.GetLimb(Body(e.controller), "spine0").GetTransform().position));
            if (e.condition == SCondition.dead) sb.Append(", dead");
            else sb.Append(", health ").Append(Num(e.health)).Append('/').Append(Num(e.maxHealth));
            // The world bar's strip is built at width 1: its width is the fill.
            if (e.healthbar.aboveSpriteRenderer.enabled) sb.Append(", health bar ").Append(Fill(e.healthbar.t.localScale.x));
        }
        // The scenery sections always come in this order. Within each type, the order is whatever
        // FindObjectsOfType returns.
        foreach (MovingPlatform m in UnityEngine.Object.FindObjectsOfType<MovingPlatform>()) sb.Append('\n').Append(Path(m.transform)).Append(": at ").Append(At(m.transform.position));
        foreach (BasicRotation r in UnityEngine.Object.FindObjectsOfType<BasicRotation>()) sb.Append('\n').Append(Path(r.transform)).Append(": angle y ").Append(Angle(r.transform.eulerAngles.y));
        foreach (MoveTexture m in UnityEngine.Object.FindObjectsOfType<MoveTexture>()) sb.Append('\n').Append(Path(m.transform)).Append(": offset ").Append(Fill(m.GetComponent<Renderer>().material.GetTextureOffset("_MainTex").x));
        foreach (Cannon k in UnityEngine.Object.FindObjectsOfType<Cannon>()) sb.Append('\n').Append(Path(k.transform)).Append(": angle ").Append(Angle(k.cannonRotationAnchor.eulerAngles.z));
        foreach (LaserSight l in UnityEngine.Object.FindObjectsOfType<LaserSight>()) sb.Append('\n').Append(Path(l.transform)).Append(": from ").Append(At(l.line.GetPosition(0))).Append(" to ").Append(At(l.line.GetPosition(1)));
        foreach (PooledParticle p in UnityEngine.Object.FindObjectsOfType<PooledParticle>()) sb.Append('\n').Append(Path(p.transform)).Append(": at ").Append(At(p.transform.position));
    }

    static ISLimbsHolder Body(SController c)
    {
        // The animated body is used only in the animation state while the first physics limb is
        // kinematic. Any other case uses the physics body.
        return c.controllerState == SCState.animation && c.physicsController.physicsLimbs[0].rb.isKinematic ? (ISLimbsHolder)c.animationController : c.physicsController;
    }

    static string Path(Transform t)
    {
        // Joins names from the root down, in the same form that Find accepts.
        return t.parent == null ? t.name : Path(t.parent) + "/" + t.name;
    }

    static string At(Vector3 p)
    {
        // Shows only x and y, to two decimals. z is dropped.
        return string.Format(CultureInfo.InvariantCulture, "{0:0.00} {1:0.00}", p.x, p.y);
    }

    // Degrees from -180 to 180.
    static string Angle(float degrees)
    {
        // Rounds to whole degrees first. For example, 270 gives DeltaAngle(0, 270) = -90.
        return Num(Mathf.DeltaAngle(0, Mathf.Round(degrees)));
    }

    static string Num(float v)
    {
        // Up to two decimals, with trailing zeros dropped: 100 gives "100" and 0.5 gives "0.5".
        return v.ToString("0.##", CultureInfo.InvariantCulture);
    }

    static string Fill(float v)
    {
        // Always two decimals, for example "0.50".
        return v.ToString("0.00", CultureInfo.InvariantCulture);
    }

    static void ShowTree(Transform t, string path, StringBuilder sb)
    {
        Button b = t.GetComponent<Button>();
        Image image = t.GetComponent<Image>();
        // Tint and sprite appear only for an enabled Image, and the scale is always added. The
        // result is empty for an untinted, unscaled object without a named sprite.
        string look = (image != null && image.enabled ? Tint(image.color) + (image.sprite != null && !string.IsNullOrEmpty(image.sprite.name) ? ", sprite " + image.sprite.name : "") : "") + Scale(t);
        // An enabled Button takes precedence. Otherwise a hold button is named, and otherwise an
        // image is listed only if it has something to show.
        if (b != null && b.enabled) sb.Append('\n').Append(path).Append(b.interactable ? " [button" : " [button, off").Append(look).Append(']');
        else if (t.GetComponent<UIButton>() != null) sb.Append('\n').Append(path).Append(" [hold button]");
        else if (image != null && look.Length > 0) sb.Append('\n').Append(path).Append(" [image").Append(look).Append(']');
        Slider slider = t.GetComponent<Slider>();
        if (slider != null && slider.enabled) sb.Append('\n').Append(path).Append(" [slider, value ").Append(Num(slider.value)).Append(']');
        UIHealthbar bar = t.GetComponent<UIHealthbar>();
        if (bar != null) sb.Append('\n').Append(path).Append(" [health bar, fill ").Append(Fill(HudFill(bar))).Append(']');
        Text text = t.GetComponent<Text>();
        // The scale is added in brackets only when there is no Button, because a button already
        // shows it. Substring(2) drops the leading ", ".
        if (text != null && text.enabled && text.text.Length > 0) sb.Append('\n').Append(path).Append(": ").Append(text.text).Append(b == null && Scale(t).Length > 0 ? " [" + Scale(t).Substring(2) + "]" : "");
        for (int i = 0; i < t.childCount; i++)
        {
            Transform ch = t.GetChild(i);
            // activeSelf is enough here because every parent on the way down was already active.
            // An inactive child hides its whole subtree.
            if (ch.gameObject.activeSelf) ShowTree(ch, path + "/" + ch.name, sb);
        }
    }

    // The strip's height over the bar's own, as drawn: none once the bar hides its strip.
    static float HudFill(UIHealthbar bar)
    {
        RectTransform strip = bar.healthbarStrip;
        if (!strip.gameObject.activeInHierarchy || !strip.GetComponent<Image>().enabled) return 0;
        // For example, a strip 100 high in a 200-high bar gives 0.50.
        return strip.sizeDelta.y / ((RectTransform)bar.transform).sizeDelta.y;
    }

    // The colour of a tinted image (white, the default, says nothing), by name where it has one.
    static string Tint(Color c)
    {
        string[] names = { "black", "red", "green", "yellow", "gray" };
        Color[] colors = { Color.black, Color.red, Color.green, Color.yellow, Color.gray };
        // White returns nothing, so untinted images add no text.
        if (Near(c, Color.white)) return "";
        for (int i = 0; i < names.Length; i++)
        {
            // Colours are checked in the listed order. The first match within tolerance names the
            // colour.
            if (Near(c, colors[i])) return ", " + names[i];
        }
        // Alpha is ignored. Other colours are shown as three channel values.
        return string.Format(CultureInfo.InvariantCulture, ", rgb {0:0.##} {1:0.##} {2:0.##}", c.r, c.g, c.b);
    }

    static bool Near(Color a, Color b)
    {
        // Adds the absolute channel differences and ignores alpha. For example, (0.99, 0, 0) is
        // 0.01 from red, so it counts as red.
        return Mathf.Abs(a.r - b.r) + Mathf.Abs(a.g - b.g) + Mathf.Abs(a.b - b.b) < 0.02f;
    }

    // A bounce or appear animation shows as a scale away from 1.
    static string Scale(Transform t)
    {
        float s = t.localScale.x;
        // Uses the x scale only. 1.004 shows nothing, and 0.9 shows ", scale 0.90".
        return Mathf.Abs(s - 1f) > 0.005f ? string.Format(CultureInfo.InvariantCulture, ", scale {0:0.00}", s) : "";
    }
}
