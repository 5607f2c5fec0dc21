// The menu scene (build index 0) as its scene file held it, made in code from the game's own classes.
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using ValdatixUtils.Monetization;

public static class MenuScene
{
    /// <summary>
    /// Each name becomes one clip in EffectsManager, in this order, made by AudioClip.Create as a
    /// mono clip of 441 samples at 44100 Hz, which is one hundredth of a second long.
    /// </summary>
    public static readonly string[] SoundNames =
    {
        "click", "purchase", "swoosh", "error", "flag_collect", "win_music", "lose_music", "explosion",
        "impact_0", "impact_1", "scream_0", "scream_1", "bone_crack", "saw_cut", "slowmotion", "ui_smash",
        "ui_swoosh", "glass_break_0", "glass_break_1", "rifle_shot", "shotgun_shot", "sniper_shot",
        "rifle_reload", "dry_fire"
    };

    /// <summary>
    /// Every level button gets one icon per tag here, so adding a name adds an icon and a slot 40
    /// units further along on each button.
    /// </summary>
    static readonly string[] TagNames = { "weapon-required", "jetpack-required", "hook-required", "parachute-required" };

    // The objects kept across scenes (GameData with the content, EffectsManager with its clips), made once.
    public static void EnsureKept()
    {
        // The GameData and EffectsManager checks are separate, so each kept object is created only
        // when none exists yet, and calling this again adds nothing.
        if (Object.FindObjectOfType<GameData>() == null)
        {
            GameData data = new GameObject("GameData").AddComponent<GameData>();
            // LevelsMenu later reads GameData.instance.levels, so Build must call EnsureKept
            // before it builds the levels menu.
            data.levels = Content.LevelGroups();
            data.stuntsInfo = Content.Stunts();
            data.weaponNames = Content.WeaponNames();
        }
        if (Object.FindObjectOfType<EffectsManager>() == null)
        {
            EffectsManager effects = new GameObject("EffectsManager").AddComponent<EffectsManager>();
            foreach (string s in SoundNames)
            {
                // Add relies on the component's sounds list already existing when AddComponent
                // returns.
                effects.sounds.Add(AudioClip.Create(s, 441, 1, 44100, false));
            }
        }
    }

    /// <summary>
    /// Builds the whole menu scene in dependency order: kept objects, helper components, the hidden
    /// prefab holder, the dialogs and promo, then the menu canvas that holds references to them.
    /// Unlike EnsureKept, the helper objects are not checked first, so a second call duplicates
    /// them.
    /// </summary>
    public static void Build()
    {
        EnsureKept();
        new GameObject("CoroutineManager").AddComponent<CoroutineManager>();
        new GameObject("UIUtils").AddComponent<UIUtils>();
        AdManager ads = new GameObject("AdManager").AddComponent<AdManager>();
        SwipeInput swipe = new GameObject("SwipeInput").AddComponent<SwipeInput>();

        GameObject prefabs = new GameObject("Prefabs");
        // Deactivating the holder before the transition is built under it keeps that template
        // inactive in the hierarchy, even though its own root stays active.
        prefabs.SetActive(false);
        Transform transition = TransitionPrefab(prefabs.transform);

        DialogWindow dialog = Dialog();
        RateDialog rate = Rate();
        Promo.Build();

        GameObject root = Wiring.Ui("MainMenu", null);
        root.AddComponent<Canvas>();
        MainMenuCanvas menu = root.AddComponent<MainMenuCanvas>();
        menu.swipeInput = swipe;
        menu.dialogWindow = dialog;
        menu.sceneTransitionPrefab = transition;
        menu.adManager = ads;
        Transform t = root.transform;
        // Each button's label is a child of the button's transform, so it moves and hides with the
        // button; the three link buttons get no label at all.
        Wiring.Label("Title", t, "Stickman Stunts");
        menu.campaignModeButton = Wiring.Button(Wiring.Ui("CampaignButton", t), menu.CampaignButtonClick).gameObject;
        Wiring.Label("Text", menu.campaignModeButton.transform, "Campaign");
        menu.miniModeButton = Wiring.Button(Wiring.Ui("MiniModeButton", t), menu.MiniModeButtonClick).gameObject;
        Wiring.Label("Text", menu.miniModeButton.transform, "Mini mode");
        menu.youtubeButton = Wiring.Button(Wiring.Ui("YoutubeButton", t), menu.YoutubeButton).gameObject;
        menu.facebookButton = Wiring.Button(Wiring.Ui("FacebookButton", t), menu.FacebookButton).gameObject;
        menu.vkButton = Wiring.Button(Wiring.Ui("VkButton", t), menu.VkButton).gameObject;
        menu.moreGamesButton = Wiring.Button(Wiring.Ui("MoreGamesButton", t), menu.MoreGamesButtonClick).gameObject;
        Wiring.Label("Text", menu.moreGamesButton.transform, "More games");
        // The rate button is not stored on the menu; its click handler captures the RateDialog
        // built above and calls Activate(true) on it.
        Wiring.Label("Text", Wiring.Button(Wiring.Ui("RateButton", t), () => rate.Activate(true)).transform, "Rate us");
        menu.miniModeComingSoon = Wiring.Label("MiniModeComingSoon", t, "Mini mode: coming soon!").gameObject;
        // The coming-soon label starts hidden.
        menu.miniModeComingSoon.SetActive(false);
        // The levels menu is built last because its back button calls back into this menu, and it
        // reads the level data that EnsureKept filled.
        menu.levelsMenu = LevelsMenu(t, menu);
    }

    /// <summary>
    /// The transition's cover is a black image that ignores raycasts. SceneTransition holds it both
    /// as lerpGroup and as raycastTarget, and the cover starts inactive.
    /// </summary>
    static Transform TransitionPrefab(Transform holder)
    {
        GameObject go = Wiring.Ui("SceneTransition", holder);
        go.AddComponent<Canvas>();
        SceneTransition st = go.AddComponent<SceneTransition>();
        st.lerpGroup = Wiring.Ui("Cover", go.transform);
        Image cover = st.lerpGroup.AddComponent<Image>();
        cover.color = Color.black;
        cover.raycastTarget = false;
        st.raycastTarget = cover;
        st.lerpGroup.SetActive(false);
        return go.transform;
    }

    /// <summary>
    /// Builds the menu's own dialog canvas with an empty text label and hands the rest of its setup
    /// to the shared overload. The window starts hidden.
    /// </summary>
    static DialogWindow Dialog()
    {
        GameObject go = Wiring.Ui("Dialog", null);
        go.AddComponent<Canvas>();
        DialogWindow d = go.AddComponent<DialogWindow>();
        GameObject window = Wiring.Ui("Window", go.transform);
        d.dialogText = Wiring.Label("Text", window.transform, "");
        Dialog(d, window, Wiring.Ui("Single", window.transform), Wiring.Ui("Double", window.transform));
        window.SetActive(false);
        return d;
    }

    // The dialog's window, colours and button groups, as the menu and the level scenes hold them.
    public static void Dialog(DialogWindow d, GameObject window, GameObject single, GameObject pair)
    {
        // canvasRoot and rectRoot are both the window object itself.
        d.canvasRoot = window;
        d.rectRoot = window;
        d.defaultYesColor = Color.green;
        d.defaultNoColor = Color.red;
        d.defaultNeutralColor = Color.white;
        // The single group gets one button and the double group gets two.
        d.singleButtonGroup = ButtonGroup(single, 1);
        d.doubleButtonGroup = ButtonGroup(pair, 2);
    }

    /// <summary>
    /// Makes count buttons named Button0 up to Button(count-1) under root, each with no click
    /// handler. Each DialogButton records the button, whatever Image sits on that object, and an
    /// empty child label. For example, count 2 yields Button0 and Button1.
    /// </summary>
    static DialogWindow.DialogButtonGroup ButtonGroup(GameObject root, int count)
    {
        DialogWindow.DialogButtonGroup g = new DialogWindow.DialogButtonGroup { groupRoot = root, buttons = new List<DialogButton>() };
        for (int i = 0; i < count; i++)
        {
            Button b = Wiring.Button(Wiring.Ui("Button" + i, root.transform), null);
            g.buttons.Add(new DialogButton { buttonComponent = b, buttonImage = b.GetComponent<Image>(), buttonText = Wiring.Label("Text", b.transform, "") });
        }
        return g;
    }

    // Held by the scene and opened by the menu's rate button.
    static RateDialog Rate()
    {
        GameObject go = Wiring.Ui("RateDialog", null);
        go.AddComponent<Canvas>();
        RateDialog r = go.AddComponent<RateDialog>();
        r.root = Wiring.Ui("Root", go.transform);
        r.appearAnimationRoot = r.root.transform;
        r.disabledColor = Color.gray;
        r.enabledColor = Color.yellow;
        r.starsGroup = Wiring.Ui("Stars", r.root.transform);
        r.stars = new Image[5];
        for (int i = 0; i < 5; i++)
        {
            // A C# for loop shares one i across iterations, so without this copy every star would
            // call HandleStarClick(5). With it the stars pass 0 to 4.
            int id = i;
            Button b = Wiring.Button(Wiring.Ui("Star" + i, r.starsGroup.transform), () => r.HandleStarClick(id));
            r.stars[i] = b.GetComponent<Image>();
        }
        r.thanksGroup = Wiring.Ui("Thanks", r.root.transform);
        Wiring.Label("Text", r.thanksGroup.transform, "Thanks!");
        Wiring.Button(Wiring.Ui("OkButton", r.thanksGroup.transform), r.ThanksOKButtonClick);
        // The thanks group is hidden inside the root, and the root itself is hidden as well, so
        // the dialog opens showing only the stars.
        r.thanksGroup.SetActive(false);
        r.root.SetActive(false);
        return r;
    }

    static MenuLevelsCanvas LevelsMenu(Transform parent, MainMenuCanvas menu)
    {
        GameObject go = Wiring.Ui("LevelsMenu", parent);
        MenuLevelsCanvas lm = go.AddComponent<MenuLevelsCanvas>();
        lm.menuRoot = Wiring.Ui("Root", go.transform);
        lm.appearAnimationRoot = lm.menuRoot.transform;
        lm.groupEnabledColor = Color.white;
        lm.groupDisabledColor = Color.gray;
        Transform r = lm.menuRoot.transform;
        lm.moneyText = Wiring.Label("Money", r, "");
        Wiring.Label("Text", Wiring.Button(Wiring.Ui("BackButton", r), () => menu.ActivateLevelsMenu(false)).transform, "Back");

        // lm.levels is the same array as GameData's, and scrollRects gets one slot per group,
        // indexed the same way as the tabs.
        LevelsGroup[] groups = GameData.instance.levels;
        lm.levels = groups;
        Transform tabs = Wiring.Ui("Tabs", r).transform;
        Transform content = Wiring.Ui("Groups", r).transform;
        lm.scrollRects = new ScrollRect[groups.Length];
        for (int i = 0; i < groups.Length; i++)
        {
            LevelsGroup g = groups[i];
            // The copy gives each tab its own group index for the same closure reason as the rate
            // stars.
            int id = i;
            // The tab and its content object get the same cleaned name, but they sit under
            // different parents, Tabs and Groups.
            Button tab = Wiring.Button(Wiring.Ui(Name(g.levelGroupName), tabs), () => lm.HandleGroupChangeButton(id));
            Wiring.Label("Text", tab.transform, g.levelGroupName);
            g.groupRoot = tab.transform;
            g.graphics = new Graphic[] { tab.GetComponent<Image>() };
            g.buttonsRoot = Wiring.Ui(Name(g.levelGroupName), content);
            lm.scrollRects[i] = g.buttonsRoot.AddComponent<ScrollRect>();
            foreach (LevelInfo info in g.levels)
            {
                // Each LevelInfo in the shared level data gets its new button written back onto
                // it.
                info.button = LevelButton(info, g.buttonsRoot.transform);
            }
            // Every group's buttons start hidden, and the whole menu root is hidden below.
            g.buttonsRoot.SetActive(false);
        }
        lm.menuRoot.SetActive(false);
        return lm;
    }

    /// <summary>
    /// Removes spaces and slashes. For example, "City / Roofs" becomes "City/Roofs" and then
    /// "CityRoofs". A null name would throw.
    /// </summary>
    static string Name(string s)
    {
        return s.Replace(" ", "").Replace("/", "");
    }

    static LevelButton LevelButton(LevelInfo info, Transform parent)
    {
        // The button is created without a handler and then wired to the LevelButton's HandleClick,
        // because that component exists only after the button does. For example, levelID 3 gives
        // the object name "Level3".
        Button b = Wiring.Button(Wiring.Ui("Level" + info.levelID, parent), null);
        LevelButton lb = b.gameObject.AddComponent<LevelButton>();
        b.onClick.AddListener(lb.HandleClick);
        Transform t = b.transform;
        lb.levelIcon = b.GetComponent<Image>();
        lb.levelName = Wiring.Label("Name", t, info.levelDisplayName);
        lb.lockGroup = Wiring.Ui("Lock", t);
        lb.levelPrice = Wiring.Label("Price", lb.lockGroup.transform, "");
        lb.completedGroup = Wiring.Label("Completed", t, "Completed").gameObject;
        lb.unlockedColor = Color.white;
        lb.lockedColor = Color.gray;
        Transform diff = Wiring.Ui("Difficulty", t).transform;
        lb.difficultyImages = new Image[3];
        for (int i = 0; i < 3; i++)
        {
            lb.difficultyImages[i] = Wiring.Ui<Image>("Star" + i, diff);
        }
        lb.difficultyColors = new Color[] { Color.gray, Color.green, Color.yellow, Color.red };
        Transform tags = Wiring.Ui("Tags", t).transform;
        lb.levelTagIcons = new LevelTagIcon[TagNames.Length];
        lb.tagsAnchoredPositions = new Vector2[TagNames.Length];
        for (int i = 0; i < TagNames.Length; i++)
        {
            Text icon = Wiring.Label(TagNames[i], tags, TagNames[i]);
            // Each tag icon carries a child "Tick" label holding the text "met", stored as the
            // tag's tick object.
            GameObject tick = Wiring.Label("Tick", icon.transform, "met").gameObject;
            lb.levelTagIcons[i] = new LevelTagIcon { tagName = TagNames[i], iconRect = (RectTransform)icon.transform, tick = tick };
            // Slots are spaced along x: the four tags sit at 0, 40, 80 and 120.
            lb.tagsAnchoredPositions[i] = new Vector2(40f * i, 0f);
        }
        // The button shares the level's own tag collection rather than a copy made here.
        lb.tags = info.levelTags;
        return lb;
    }
}
