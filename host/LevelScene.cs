// Level scene: builds a level scene from data/scenes/<sceneName>.json with the game's own classes.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

/// <summary>
/// Builds a level scene in a fixed order: scene data, camera, stages and the links between them,
/// the level controller, enemies, flags, hazards, walls, events, canvases, and finally the game
/// controller that ties them together.
/// </summary>
public static class LevelScene
{
    /// <summary>
    /// A kind of "run", "jump" or "ladder" picks that stage. Any other kind builds a vehicle stage,
    /// the only stage that uses composition and vehicle. ledge holds x and y.
    /// </summary>
    public class StageData
    {
        public string kind;
        public float x, y;
        public float length = 8;
        public string composition = "bikes";
        public string vehicle = "bike";
        public float[] ledge; // where a hand grabs to climb onto a run or jump stage, instead of its gate
    }

    /// <summary>
    /// Shared by flags, enemies, hazards and walls. kind is read for hazards, gun for enemies, and
    /// w and h for walls.
    /// </summary>
    public class ThingData
    {
        public string kind;
        public float x, y;
        public string gun;
        public float w = 1, h = 1;
    }

    /// <summary>
    /// The initial empty lists stay when the JSON omits a key, so every loop in Build can run
    /// without null checks. player holds name-value pairs.
    /// </summary>
    public class SceneData
    {
        public List<StageData> stages = new List<StageData>();
        public List<ThingData> flags = new List<ThingData>();
        public List<ThingData> enemies = new List<ThingData>();
        public List<ThingData> hazards = new List<ThingData>();
        public List<ThingData> walls = new List<ThingData>();
        public List<EventData> events = new List<EventData>();
        public Dictionary<string, string> player = new Dictionary<string, string>();
    }

    // A map event: a trigger box that plays a sound on enter, stay or exit, after a delay, once or repeatedly.
    public class EventData
    {
        /// <summary>
        /// delay becomes the event's invokeDelay, and useDelay is copied to the trigger as it is.
        /// </summary>
        public float x, y, w = 1, h = 1, delay, useDelay;
        /// <summary>
        /// on takes "stay" or "exit", and anything else means enter. repeat takes "multiple", and
        /// anything else means once.
        /// </summary>
        public string on = "enter", repeat = "once", sound = "ui_smash";
    }

    public static SceneData Read(string sceneName)
    {
        string path = Path.Combine(AppContext.BaseDirectory, "data", "scenes", sceneName + ".json");
        // Unlike Content's options, names match regardless of case and there is no enum converter.
        // That is enough here because every field is a number, string, list or dictionary.
        var options = new JsonSerializerOptions { IncludeFields = true, PropertyNameCaseInsensitive = true };
        // A missing file gives empty scene data instead of an error.
        return File.Exists(path) ? JsonSerializer.Deserialize<SceneData>(File.ReadAllText(path), options) : new SceneData();
    }

    public static void Build(LevelInfo info)
    {
        SceneData data = Read(info.sceneName);
        MenuScene.EnsureKept();
        new GameObject("AdManager").AddComponent<ValdatixUtils.Monetization.AdManager>();
        Transform prefabs = Wiring.Obj("Prefabs", null).transform;
        // The templates built under this root stay inactive, so they are never live in the scene
        // themselves.
        prefabs.gameObject.SetActive(false);

        GameObject cam = Wiring.Obj("Main Camera", null);
        // At z -10 the camera sits in front of the z = 0 plane that every object is placed on.
        cam.transform.position = new Vector3(0, 0, -10);
        CameraFollow follow = cam.AddComponent<CameraFollow>();
        follow.cam = cam.AddComponent<Camera>();

        // Stages.
        GameObject stagesRoot = Wiring.Obj("Stages", null);
        var stages = new List<StageController>();
        foreach (StageData s in data.stages)
        {
            // Passing the current count numbers the stages from 0 in data order, giving names such
            // as "0_run" and "1_jump".
            stages.Add(Stage(s, stagesRoot.transform, prefabs, stages.Count));
        }
        // This second pass runs after every stage exists, so a ladder can be linked to the stage
        // after it.
        for (int i = 0; i < stages.Count; i++)
        {
            LadderStageController ladder = stages[i] as LadderStageController;
            if (ladder != null && i + 1 < stages.Count)
            {
                // A final ladder keeps no next stage.
                ladder.nextStageController = stages[i + 1];
            }
            // A stage after a ladder is reached from the ladder's top, not through a gate.
            if (i > 0 && data.stages[i].ledge != null)
            {
                // A ledge takes priority over a gate, even straight after a ladder.
                Ledge(stages[i], stagesRoot.transform, data.stages[i].ledge);
            }
            else if (i > 0 && !(stages[i - 1] is LadderStageController))
            {
                // Stage 0 gets neither a ledge nor a gate, because the player starts in it through
                // initializationStage.
                EnterTrigger(stages[i], stagesRoot.transform);
            }
        }

        // Player, enemies, flags, hazards.
        GameObject levelObj = Wiring.Obj("LevelController", null);
        LevelController level = levelObj.AddComponent<LevelController>();
        level.stickmanPlayerPrefab = PlayerPrefab.Build(prefabs, "Player", prefabs);
        // Added to the animation controller's object, so the run state moves the animated body
        // forward.
        level.stickmanPlayerPrefab.GetComponent<SController>().animationController.gameObject.AddComponent<RunRootMotion>();
        level.initializationStage = new LevelStage { stageController = stages[0] };

        var config = new PlayerCustomConfiguration { properties = new List<PlayerCustomProperty>() };
        foreach (var kv in data.player)
        {
            // Each player entry becomes one custom property, in dictionary order.
            config.properties.Add(new PlayerCustomProperty { propertyName = kv.Key, propertyValue = kv.Value });
        }
        var map = new MapConfigurationData { stageControllers = stages.ToArray(), playerConfiguration = config };

        var enemies = new List<SEnemy>();
        foreach (ThingData e in data.enemies)
        {
            // Enemies are top-level and named Enemy0, Enemy1 and so on, in data order.
            Transform t = PlayerPrefab.Build(null, "Enemy" + enemies.Count, prefabs);
            t.position = new Vector3(e.x, e.y, 0);
            SEnemy enemy = t.GetComponent<SEnemy>();
            if (!string.IsNullOrEmpty(e.gun))
            {
                // Only the gun named in the data is kept as the enemy's weapon choice and current
                // spawn prefab.
                WeaponSpawnPrefab gun = t.GetComponent<SWeaponController>().prefabs.Find(w => w.weaponName == e.gun);
                gun.weaponPrefab.GetComponent<SWeapon>().aimingRotationOffset = 180; // the enemy's gun model faces its way, left
                enemy.enemyWeaponController.weaponSpawnPrefabs = new[] { gun };
                enemy.enemyWeaponController.currentSpawnPrefab = gun;
            }
            enemies.Add(enemy);
        }
        var flags = new List<GameFlag>();
        foreach (ThingData f in data.flags)
        {
            GameObject go = Wiring.Obj("Flag" + flags.Count, null);
            go.layer = LayerMask.NameToLayer("Ignore Raycast"); // triggers the weapons' rays pass
            go.transform.position = new Vector3(f.x, f.y, 0);
            go.AddComponent<BoxCollider>().isTrigger = true;
            GameFlag flag = go.AddComponent<GameFlag>();
            flag.activateMask = LayerMask.GetMask("stickman");
            flag.activatedColor = Color.green;
            Wiring.Fill(flag);
            flags.Add(flag);
        }
        foreach (ThingData h in data.hazards)
        {
            // Hazards are built top-level. Nothing here keeps a reference to them.
            Hazards.Build(h);
        }

        // Walls and ceilings: "ground" boxes the hook's rope holds to.
        foreach (ThingData w in data.walls)
        {
            GameObject go = Wiring.Obj("Wall", null);
            // The ground layer is also what ExplosiveBarrel treats as blocking.
            go.layer = LayerMask.NameToLayer("ground");
            go.transform.position = new Vector3(w.x, w.y, 0);
            go.AddComponent<BoxCollider>().size = new Vector3(w.w, w.h, 1);
        }

        foreach (EventData e in data.events)
        {
            MapEventAt(e);
        }

        // Canvases and the game controller.
        CanvasController canvas = Canvases();
        GameObject gcObj = Wiring.Obj("GameController", null);
        GameController gc;
        // A gameType of "parkour" gets the parkour controller. Every other value gets
        // MGameController, which counts the flags and enemies built above.
        if (Content.Level(info.sceneName).gameType == "parkour")
        {
            gc = gcObj.AddComponent<PGameController>();
        }
        else
        {
            MGameController m = gcObj.AddComponent<MGameController>();
            m.mapIsConfigured = true;
            m.gameFlags = flags;
            m.totalFlags = flags.Count;
            m.enemies = enemies;
            m.totalEnemies = enemies.Count;
            gc = m;
        }
        gc.canvasController = canvas;
        gc.levelController = level;
        gc.mapData = map;
        gcObj.AddComponent<TutorialHelper>().canvasController = canvas;
    }

    /// <summary>
    /// Each stage object is named "index_kind" and placed at the stage's x and y. Run, jump and
    /// vehicle stages then set their lengths from s.length.
    /// </summary>
    static StageController Stage(StageData s, Transform parent, Transform prefabs, int index)
    {
        GameObject go = Wiring.Obj(index + "_" + s.kind, parent);
        go.transform.position = new Vector3(s.x, s.y, 0);
        StageController stage;
        switch (s.kind)
        {
            case "run":
                RunStageController run = go.AddComponent<RunStageController>();
                run.inputType = StageInputType.run;
                run.flagPrefab = StageFlagPrefab(prefabs);
                run.minJumpAngle = 0;
                run.maxJumpAngle = 80;
                run.jumpAngle = 30;
                run.jumpAngleChangeSensitivity = 90;
                Wiring.Fill(run);
                run.playerInitializationPoint.localPosition = Vector3.zero;
                // With the default length of 8, the start flag sits at 5.6, and the end flag and
                // flag anchor at 8.
                run.startFlag.localPosition = new Vector3(s.length * 0.7f, 0, 0);
                run.endFlag.localPosition = new Vector3(s.length, 0, 0);
                run.flagAnchor.localPosition = new Vector3(s.length, 0, 0);
                stage = run;
                break;
            case "jump":
                JumpStageController jump = go.AddComponent<JumpStageController>();
                jump.inputType = StageInputType.jump;
                jump.flagPrefab = StageFlagPrefab(prefabs);
                jump.jumpForceModifier = 1;
                Wiring.Fill(jump);
                stage = jump;
                break;
            case "ladder":
                LadderStageController ladder = go.AddComponent<LadderStageController>();
                ladder.inputType = StageInputType.ladder;
                // The cast truncates, so a length of 8.7 gives a ladder of 8 units.
                ladder.ladderLength = (int)s.length;
                ladder.minJumpAngle = 0;
                ladder.maxJumpAngle = 90;
                ladder.jumpAngle = 45;
                ladder.jumpForce = 15;
                ladder.grabColliderRadius = 0.2f;
                // The hang's hold, spawned at the hands: a grabbable trigger for the hands' grab test.
                GameObject unit = Wiring.Obj("LadderGrabUnit", prefabs);
                unit.layer = LayerMask.NameToLayer("grabable");
                unit.AddComponent<Rigidbody>().isKinematic = true;
                SphereCollider hold = unit.AddComponent<SphereCollider>();
                hold.radius = ladder.grabColliderRadius;
                hold.isTrigger = true;
                unit.AddComponent<LadderGrabUnit>();
                ladder.ladderGrabUnit = unit.transform;
                HangClimbLadder climb = Wiring.Obj("stageClimbTransition", go.transform).AddComponent<HangClimbLadder>();
                climb.targetStage = ladder;
                Wiring.Fill(climb);
                // The climb starts when a hand grabs the ladder: a grabbable trigger along it.
                climb.grabTrigger.gameObject.layer = LayerMask.NameToLayer("grabable");
                BoxCollider grab = climb.grabTrigger.gameObject.AddComponent<BoxCollider>();
                grab.isTrigger = true;
                // The trigger is as tall as length times unit length. Centring it at half that
                // height makes it span from the stage origin upward.
                grab.size = new Vector3(0.5f, s.length * ladder.ladderUnitLength, 1);
                grab.center = new Vector3(0, s.length * ladder.ladderUnitLength / 2, 0);
                ladder.stageClimbTransition = climb;
                // The field stays non-null while Wiring.Fill runs and is cleared afterwards. It
                // therefore leaves this method empty, and Build's second pass sets the real next
                // stage.
                ladder.nextStageController = ladder;
                Wiring.Fill(ladder);
                ladder.nextStageController = null;
                ladder.grabCollidersHolder.layer = LayerMask.NameToLayer("grabable");
                // The trigger is one of the ladder's grab colliders, which are off while it is climbed: the hang's hands grab their unit.
                climb.grabTrigger.transform.SetParent(ladder.grabCollidersHolder.transform, false);
                ladder.grabCollidersAreTriggers = true;
                ladder.ConfigureLadder(ladder.ladderLength); // the editor's ladder set-up
                stage = ladder;
                break;
            default:
                VehicleStageController vehicle = go.AddComponent<VehicleStageController>();
                vehicle.inputType = StageInputType.vehicle;
                vehicle.compositionName = s.composition;
                vehicle.vehicleName = s.vehicle;
                vehicle.minDismountAngle = 0;
                VehicleManager vm = Wiring.Obj("VehicleManager", go.transform).AddComponent<VehicleManager>();
                GameObject bike = Wiring.Obj(s.vehicle, prefabs);
                PVehicle pv = bike.AddComponent<PVehicle>();
                pv.mainBodyRB = bike.AddComponent<Rigidbody>();
                pv.mainBodyRB.constraints = RigidbodyConstraints.FreezePositionY | RigidbodyConstraints.FreezePositionZ; // the road holds it at its height
                bike.AddComponent<BoxCollider>();
                Wiring.Fill(pv);
                // One composition holding just this vehicle, named as the stage asks, so the
                // stage's composition and vehicle names find it.
                vm.compositions = new List<VehicleComposition> { new VehicleComposition { compositionName = s.composition, vehicles = new List<PVehicle> { pv } } };
                vehicle.vehicleManager = vm;
                Wiring.Fill(vehicle);
                // The finish line sits at the stage's length along local x.
                vehicle.vehicleEndLine.localPosition = new Vector3(s.length, 0, 0);
                stage = vehicle;
                break;
        }
        stage.stageName = go.name;
        // Every stage, of any kind, allows repeat play.
        stage.stageReplayMode = StageReplayMode.multiple;
        return stage;
    }

    static Transform StageFlagPrefab(Transform prefabs)
    {
        // Each call builds a new flag template, so each run or jump stage has its own.
        GameObject go = Wiring.Obj("StageFlag", prefabs);
        Wiring.Fill(go.AddComponent<StageFlag>());
        return go.transform;
    }

    // The trigger a falling or running player enters to start a later run or jump stage.
    static void EnterTrigger(StageController stage, Transform parent)
    {
        GameObject go = Wiring.Obj("EnterTrigger_" + stage.name, parent);
        go.layer = LayerMask.NameToLayer("Ignore Raycast");
        // The gate is centred on the stage origin and is 2 wide and 12 tall.
        go.transform.position = stage.transform.position;
        BoxCollider box = go.AddComponent<BoxCollider>();
        box.isTrigger = true;
        box.size = new Vector3(2, 12, 1); // a gate the flying player crosses
        ColliderTrigger trigger = go.AddComponent<ColliderTrigger>();
        trigger.layerMask = LayerMask.GetMask("stickman");
        // For any other stage kind, the gate keeps only its collider and ColliderTrigger.
        if (stage is RunStageController)
        {
            RunStageEnterTrigger t = go.AddComponent<RunStageEnterTrigger>();
            t.targetStage = (RunStageController)stage;
            t.trigger = trigger;
            t.animationAnchorPoint = stage.transform;
        }
        else if (stage is JumpStageController)
        {
            JumpStageEnterTrigger t = go.AddComponent<JumpStageEnterTrigger>();
            t.targetStage = (JumpStageController)stage;
            t.trigger = trigger;
            t.animationAnchorPoint = stage.transform;
        }
    }

    // A ledge the player's hand grabs: held, it climbs onto the run (HangClimbStand) or jump (HangClimbJump) stage.
    static void Ledge(StageController stage, Transform parent, float[] at)
    {
        GameObject go = Wiring.Obj("Ledge_" + stage.name, parent);
        go.layer = LayerMask.NameToLayer("grabable");
        // Only the first two values, x and y, are used. The ledge is a trigger box of default size
        // at that point.
        go.transform.position = new Vector3(at[0], at[1], 0);
        go.AddComponent<BoxCollider>().isTrigger = true;
        GrabListener grab = go.AddComponent<GrabListener>();
        if (stage is RunStageController)
        {
            HangClimbStand h = go.AddComponent<HangClimbStand>();
            h.grabTrigger = grab;
            h.targetStage = (RunStageController)stage;
            h.animationAnchorPoint = stage.transform;
        }
        else
        {
            HangClimbJump h = go.AddComponent<HangClimbJump>();
            h.grabTrigger = grab;
            h.targetStage = (JumpStageController)stage;
            h.animationAnchorPoint = stage.transform;
        }
    }

    static void MapEventAt(EventData e)
    {
        GameObject go = Wiring.Obj("MapEvent", null);
        go.layer = LayerMask.NameToLayer("Ignore Raycast");
        go.transform.position = new Vector3(e.x, e.y, 0);
        BoxCollider box = go.AddComponent<BoxCollider>();
        box.isTrigger = true;
        box.size = new Vector3(e.w, e.h, 1);
        MapEvent me = go.AddComponent<MapEvent>();
        me.triggerMask = LayerMask.GetMask("stickman");
        me.triggerCollider = box;
        Wiring.Fill(me);
        // Only the chosen trigger is set up. The other two are left as Wiring.Fill made them.
        MapEvent.MapEventTrigger t = e.on == "stay" ? me.triggerStayEvent : e.on == "exit" ? me.triggerExitEvent : me.triggerEnterEvent;
        t.currentEventState = MapEvent.EventState.ready_to_use;
        t.repeatType = e.repeat == "multiple" ? MapEvent.EventRepeatType.multiple : MapEvent.EventRepeatType.once;
        t.useDelay = e.useDelay;
        t.triggerEvent.invokeDelay = e.delay;
        // A new UnityEvent replaces whatever the trigger had, so the sound is its only action.
        t.triggerEvent.actionEvent = new UnityEvent();
        // Each firing plays the event's sound at pitch 1 and volume 0.2. e is captured, so each
        // event keeps its own sound name.
        t.triggerEvent.actionEvent.AddListener(() => EffectsManager.instance.PlaySoundOnce(e.sound, new SoundPlaySettings { pitch = 1, volume = 0.2f }));
    }

    // The thirteen canvases under "Canvas", with their buttons joined to the handlers the scene calls.
    static CanvasController Canvases()
    {
        GameObject root = new GameObject("Canvas", typeof(RectTransform));
        root.AddComponent<Canvas>();
        CanvasController cc = root.AddComponent<CanvasController>();
        // The canvases are singletons, which the auto-wiring leaves alone.
        foreach (var f in typeof(CanvasController).GetFields())
        {
            if (!f.IsStatic && typeof(Component).IsAssignableFrom(f.FieldType))
            {
                Component c = Wiring.Ui(f.Name, root.transform).AddComponent(f.FieldType);
                Wiring.Fill(c);
                f.SetValue(cc, c);
            }
        }

        // Shop cells, paired by index with the in-game stunt buttons. The dragged button and the
        // hovered cell are set in play; in a scene they start empty.
        StuntShopManager shop = cc.stuntShopCanvas;
        // Destroyed immediately rather than at the end of the frame, so they are gone before the
        // next lines null the fields.
        UnityEngine.Object.DestroyImmediate(shop.dragedStuntButton.gameObject);
        UnityEngine.Object.DestroyImmediate(shop.hoveredStuntCell.gameObject);
        shop.dragedStuntButton = null;
        shop.hoveredStuntCell = null;
        // Four shop cells, the minimum that the in-game stunt buttons are sized to.
        for (int i = 0; i < 4; i++)
        {
            ShopStuntInventoryCell cell = Wiring.Ui("cell" + i, shop.transform).AddComponent<ShopStuntInventoryCell>();
            Wiring.Fill(cell);
            shop.stuntCells.Add(cell);
        }

        foreach (StuntInfo stunt in Content.Stunts())
        {
            // One button per stunt in the content, named "stunt_" followed by its technical name.
            ShopStuntButton button = Wiring.Ui("stunt_" + stunt.technicalStuntName, shop.transform).AddComponent<ShopStuntButton>();
            button.stuntName = stunt.technicalStuntName;
            Wiring.Fill(button);
            shop.stuntButtons.Add(button);
        }

        // Outfit: the content's item types, one group, list and tab each.
        OutfitCanvasManager outfit = cc.outfitCanvasManager;
        // All five arrays are sized to the number of outfit types, and index i in each belongs to
        // type i.
        outfit.items = Content.OutfitTypes();
        int types = outfit.items.Count;
        outfit.itemTypeGroups = new GameObject[types];
        outfit.scrollRects = new ScrollRect[types];
        outfit.itemTypeSwitches = new RectTransform[types];
        outfit.contentHolders = new RectTransform[types];
        outfit.selectionFrames = new RectTransform[types];
        for (int i = 0; i < types; i++)
        {
            outfit.itemTypeGroups[i] = Wiring.Ui("group" + i, outfit.transform);
            outfit.scrollRects[i] = outfit.itemTypeGroups[i].AddComponent<ScrollRect>();
            outfit.contentHolders[i] = (RectTransform)Wiring.Ui("content", outfit.itemTypeGroups[i].transform).transform;
            outfit.selectionFrames[i] = (RectTransform)Wiring.Ui("selection", outfit.itemTypeGroups[i].transform).transform;
            // The index is copied so each tab's lambda switches to its own type, not to the final
            // value of the loop counter.
            int type = i;
            outfit.itemTypeSwitches[i] = (RectTransform)Wiring.Button(Wiring.Ui("tab" + i, outfit.transform), () => outfit.SwitchToItemType(type)).transform;
        }

        // Before-game screen.
        BeforeGameCanvas b = cc.beforeGameCanvas;
        b.buttons = new List<SpecialEquipmentInGameButton>();
        Wiring.Button(b.chooseSpecialClickButton, b.ChooseSpecialClick);
        foreach (string e in new[] { "none", "jetpack", "parachute", "hook" })
        {
            GameObject chooser = e == "none" ? b.chooseNoneButton : e == "jetpack" ? b.chooseJetpackButton : e == "parachute" ? b.chooseParachuteButton : b.chooseHookButton;
            // The name is copied so each chooser passes its own equipment name.
            string name = e;
            Wiring.Button(chooser, () => b.ChooseClick(name));
            b.buttons.Add(new SpecialEquipmentInGameButton
            {
                equipmentName = e,
                buttonRoot = chooser,
                selectedButtonGroup = Wiring.Ui("selected", chooser.transform),
                lockGroup = Wiring.Ui("lock", chooser.transform),
                usesCount = Wiring.Ui("usesCount", chooser.transform).AddComponent<Text>()
            });
        }
        Wiring.Button(b.weaponMenuButton, () => cc.ActivateWeaponMenu(true));
        Wiring.Button(b.outfitMenuButton, () => cc.ActivateOutfitMenu(true));
        Wiring.Button(b.stuntMenuButton, () => cc.ActivateStuntsMenu(true));
        Wiring.Button(b.specialEquipmentButton, () => cc.ActivateSpecialEquipmentMenu(true));
        Wiring.Button(b.autoGrabButton, b.AutoGrabButtonClick);
        Wiring.Button(b.inGameAutoGrabButton, b.InGameAutoGrabButtonClick);

        // In-game controls, with the in-game auto-grab toggle.
        InGameCanvas ig = cc.inGameCanvas;
        // The in-game auto-grab toggle is moved under the in-game canvas, so it shows with the
        // in-game controls.
        b.inGameAutoGrabButton.transform.SetParent(ig.transform, false);
        Wiring.Button(ig.activateHookButton, () => ig.ActivateHook(true));
        Wiring.Button(ig.activateShootModeButton, () => ig.EnterShootMode(true));
        Wiring.Button(ig.activateParachuteButton, () => ig.ActivateParachute(true));
        Wiring.Button(ig.activateJetpackButton, () => ig.ActivateJetpack(true));
        Wiring.Button(ig.grabButton, ig.Ungrab);
        // The grab button shows only while something is held; ShowUngrabButton fades it in.
        ig.grabButton.SetActive(false);
        Wiring.Button(Wiring.Ui("restartButton", ig.transform), ig.Restart);
        // A whole-number range from 0 to 6, starting at 6. Setting the slider's value, as "set"
        // does, fires onValueChanged and calls JointParamsStateSlider.
        ig.jointParamsStateSlider.minValue = 0;
        ig.jointParamsStateSlider.maxValue = 6;
        ig.jointParamsStateSlider.wholeNumbers = true;
        ig.jointParamsStateSlider.value = 6;
        ig.jointParamsStateSlider.onValueChanged.AddListener(ig.JointParamsStateSlider);
        // At least four stunt buttons, and one for each shop cell if there are more.
        int cells = Math.Max(cc.stuntShopCanvas.stuntCells.Count, 4);
        ig.inGameStuntButtons = new InGameStuntButton[cells];
        // Blank icons, each named after its stunt.
        ig.stuntIcons = Content.Stunts().ConvertAll(s => new StuntIcon { stuntName = s.technicalStuntName, stuntSprite = Icon(s.technicalStuntName) }).ToArray();
        for (int i = 0; i < cells; i++)
        {
            ig.inGameStuntButtons[i] = Wiring.Ui("stuntButton" + i, ig.transform).AddComponent<InGameStuntButton>();
            Wiring.Fill(ig.inGameStuntButtons[i]);
        }

        // HUD, end screens and pause.
        GameControllerCanvas g = cc.gameControllerCanvas;
        Wiring.Button(Wiring.Ui("pauseButton", g.transform), () => g.ActivatePauseMenu(true));
        Wiring.Button(g.pauseGroup, g.PauseBackgroundClick);
        Wiring.Button(g.continueButton.gameObject, g.ContinueButtonClick);
        Wiring.Button(g.menuButton.gameObject, g.MenuButtonClick);
        Wiring.Button(Wiring.Ui("restartButton", g.transform), g.RestartButtonClick);
        Wiring.Button(g.winGroupNextButton.gameObject, g.WinMenuNext);
        Wiring.Button(g.winGroupRestartButton, g.WinMenuRestart);
        Wiring.Button(g.winGroupMenuButton, g.WinMenuMenu);
        Wiring.Button(g.winGroupRewardedButton, g.WinMenuRewarded);
        Wiring.Button(g.loseGroupRestartButton, g.LoseMenuRestart);
        Wiring.Button(g.loseGroupMenuButton, g.LoseMenuMenu);
        // The end screens' and the pause menu's parts sit inside their groups.
        foreach (GameObject part in new[] { g.winGroupWindow, g.winGroupMenuNotificatinoHolder, g.winGroupRewardText.gameObject, g.winGroupRestartButton,
            g.winGroupMenuButton, g.winGroupRewardedButton, g.winGroupNextButton.gameObject })
        {
            part.transform.SetParent(g.winGroup.transform, false);
        }
        g.winGroupMenuNotificationText.transform.SetParent(g.winGroupMenuNotificatinoHolder.transform, false);
        foreach (GameObject part in new[] { g.loseGroupWindow, g.loseGroupMenuNotificatinoHolder, g.loseGroupRewardText.gameObject, g.loseGroupRestartButton, g.loseGroupMenuButton })
        {
            part.transform.SetParent(g.loseGroup.transform, false);
        }
        g.loseGroupMenuNotificationText.transform.SetParent(g.loseGroupMenuNotificatinoHolder.transform, false);
        foreach (Transform part in new[] { g.continueButton, g.menuButton, g.pauseMenuBaseFrame })
        {
            part.SetParent(g.pauseGroup.transform, false);
        }
        // The strip fills its bar, which keeps the full size; the bar scales the strip's height.
        ((RectTransform)g.healthbar.transform).sizeDelta = new Vector2(20, 200);
        g.healthbar.healthbarStrip.sizeDelta = new Vector2(20, 200);
        g.healthbar.healthbarStrip.gameObject.AddComponent<Image>();
        // The end screens and pause menu start hidden.
        g.winGroup.SetActive(false);
        g.loseGroup.SetActive(false);
        g.pauseGroup.SetActive(false);

        // Stage controls.
        // The run button sits in the before-run group, the angle and forced-jump buttons in the direction group.
        RunStageCanvas rs = cc.runStageCanvas;
        rs.runStartButton.transform.SetParent(rs.beforeRunGroup.transform, false);
        rs.leftAngleButton.transform.SetParent(rs.runDirectionGroup.transform, false);
        rs.rightAngleButton.transform.SetParent(rs.runDirectionGroup.transform, false);
        Wiring.Button(Wiring.Ui("forcedJumpButton", rs.runDirectionGroup.transform), rs.ForcedJump);
        Wiring.Button(Wiring.Ui("dropButton", cc.ladderStageCanvas.transform), cc.ladderStageCanvas.ForcedDrop);
        Wiring.Button(Wiring.Ui("hangButton", cc.ladderStageCanvas.transform), cc.ladderStageCanvas.Hang);
        Wiring.Button(Wiring.Ui("stopShootingButton", cc.shootModeCanvas.transform), cc.shootModeCanvas.StopShooting);
        // The vehicle canvas reaches its buttons only through the scene: gas in the gas group, dismount in the dismount group.
        Wiring.Fill(Wiring.Ui("gasButton", cc.vehicleStageCanvas.gasGroup.transform).AddComponent<VehicleGasButton>());
        Wiring.Fill(Wiring.Ui("dismountButton", cc.vehicleStageCanvas.dismountGroup.transform).AddComponent<VehicleDismountButton>());
        // The dismount group starts hidden.
        cc.vehicleStageCanvas.dismountGroup.SetActive(false);

        // Stage canvases, shoot mode and the menus start hidden; the game shows them.
        foreach (Component c in new Component[] { cc.runStageCanvas, cc.jumpStageCanvas, cc.ladderStageCanvas, cc.vehicleStageCanvas,
            cc.shootModeCanvas, cc.stuntShopCanvas, cc.outfitCanvasManager, cc.weaponMenu, cc.specialEquipmentMenu, cc.dialogWindow })
        {
            c.gameObject.SetActive(false);
        }
        Shops.Build(cc);
        return cc;
    }

    static Sprite Icon(string name)
    {
        // A blank 8 by 8 texture with a centred pivot. Only the sprite's name identifies the
        // stunt.
        Sprite sprite = Sprite.Create(new Texture2D(8, 8), new Rect(0, 0, 8, 8), new Vector2(0.5f, 0.5f));
        sprite.name = name;
        return sprite;
    }
}

// The run clip's root motion: the animated stickman moves along its right at the animator's RunSpeed.
public class RunRootMotion : MonoBehaviour
{
    void Update()
    {
        // The animator is fetched on every frame.
        Animator anim = GetComponent<Animator>();
        if (anim.enabled && anim.stateName == "run")
        {
            // For example, a RunSpeed of 3 over one 1/60 s frame moves 0.05 units along the
            // transform's right.
            transform.position += transform.right * (anim.GetFloat("RunSpeed") * Time.deltaTime);
        }
    }
}
