// Level scene: the stickman prefab built in code; the player and the enemies share this rig.
using System.Collections.Generic;
using UnityEngine;

public static class PlayerPrefab
{
    /// <summary>
    /// Build makes one weapon prefab per name here and lists it in the weapon controller's prefabs
    /// under that name. Weapon gives "shotgun" and "sniper" their own types and makes a rifle of
    /// any other name.
    /// </summary>
    public static readonly string[] WeaponNames = { "rifle", "shotgun", "sniper" };

    /// <summary>
    /// Maps each child limb's name to the limb whose rigidbody its hinge connects to. The limb at
    /// index 0 needs no entry, and any other limb in SUtils.limbsNames missing here makes the
    /// lookup in Build throw KeyNotFoundException. A parent must come before its children in
    /// SUtils.limbsNames, because the hinge reads the parent's slot of physicsLimbs, which is
    /// filled only once the loop has passed that parent.
    /// </summary>
    static readonly Dictionary<string, string> Parents = new Dictionary<string, string>
    {
        { "spine1", "spine0" }, { "spine2", "spine1" }, { "head", "spine2" }, { "rarm1", "spine2" }, { "rarm2", "rarm1" }, { "larm1", "spine2" },
        { "larm2", "larm1" }, { "rleg1", "spine0" }, { "rleg2", "rleg1" }, { "rleg3", "rleg2" }, { "lleg1", "spine0" }, { "lleg2", "lleg1" }, { "lleg3", "lleg2" }
    };

    // A stickman under `parent`: SPlayer and SEnemy parts both (each side's set-up removes the other's),
    // a ragdoll of 14 limbs and an animated skeleton of 14 limbs in SUtils order.
    public static Transform Build(Transform parent, string name, Transform prefabs)
    {
        GameObject root = Wiring.Obj(name, parent);
        SController c = root.AddComponent<SController>();
        SPlayer player = root.AddComponent<SPlayer>();
        player.controller = c;
        // Damage returns a new settings object on each call, and the enemy part gets its own, so
        // the multiplier set next changes only the player's.
        player.dbs = Damage();
        player.dbs.shotMultiplier = 0.2f; // the player takes a fifth of a shot's damage
        c.stuntName = "none";
        c.hitColor = Color.red;
        c.controllerSettings = new SPControllerSettings();
        // The player part starts facing right, kinematic and with the default joint preset; the
        // enemy part further down starts facing left.
        c.startInitSettings = new PInitSettings { orientation = SOrientation.right, kinematic = true, jointParamsState = JointsParamsState.default_joint };

        GameObject animObj = Wiring.Obj("Animation", root.transform);
        SAController a = animObj.AddComponent<SAController>();
        a.anim = animObj.AddComponent<Animator>();
        a.animationObjectTransform = animObj.transform;
        a.animationCallbacks = animObj.AddComponent<SAnimationCallbacks>();
        a.animationCallbacks.controller = c;
        // There is one state, "vehicle_ride", holding a limb state for each name in
        // SUtils.limbsNames, in that order.
        a.animationStates = new List<SAState>
        {
            new SAState { stateName = "vehicle_ride", orientation = SOrientation.right, limbs = new List<SALimbState>(System.Array.ConvertAll(SUtils.limbsNames, l => new SALimbState { limbName = l })) }
        };
        // The clips' events, at the ends of their clips.
        a.anim.AddEvent("jump_from_position_blend", 0.4f, "JumpFinalAnimationEvent");
        a.anim.AddEvent("hang_to_run", 0.5f, "OnHangToRunAnimationCallback");

        GameObject physObj = Wiring.Obj("Physics", root.transform);
        SPController p = physObj.AddComponent<SPController>();
        // The grab mask takes only the "grabable" layer, which Grabbable and the jetpack's grip
        // are put on; the radius, auto-grab rate and break limits go in as given.
        p.grabSettings = new GrabSettings { grabMask = LayerMask.GetMask("grabable"), grabRadius = 0.3f, autoGrabUpdateRate = 0.1f, grabBreakForce = 20000, grabBreakTorque = 20000 };
        p.groundedLayerMask = LayerMask.GetMask("ground");
        p.stabilizationTorque = 10;

        // The physics limbs, animation limbs and conversions are parallel arrays of n entries:
        // index i is the same limb in all three, in SUtils.limbsNames order.
        int n = SUtils.limbsNames.Length;
        p.physicsLimbs = new SPhysicsLimb[n];
        a.animationLimbs = new SAnimationLimb[n];
        var conv = new SPtoAConvert[n];
        int stickman = LayerMask.NameToLayer("stickman");
        for (int i = 0; i < n; i++)
        {
            string limb = SUtils.limbsNames[i];
            // Limbs start in a vertical column 0.15 apart: index 0 at y 2.5, index 1 at 2.35 and
            // index 13 at 0.55. The physics limb and the animation limb share the position, so the
            // two skeletons start aligned.
            Vector3 pos = new Vector3(0, 2.5f - i * 0.15f, 0);

            GameObject pl = Wiring.Obj(limb, physObj.transform);
            pl.layer = stickman;
            pl.transform.localPosition = pos;
            SPhysicsLimb l = pl.AddComponent<SPhysicsLimb>();
            l.limbName = limb;
            l.type = i == 0 ? SPLimbType.root : SPLimbType.child;
            l.t = pl.transform;
            l.rb = pl.AddComponent<Rigidbody>();
            // Every limb's rigidbody starts kinematic, matching the kinematic = true in both the
            // player's and the enemy's start settings.
            l.rb.isKinematic = true;
            l.col = pl.AddComponent<BoxCollider>();
            ((BoxCollider)l.col).size = new Vector3(0.3f, 0.3f, 0.3f); // a limb's size
            if (i > 0)
            {
                // Each child limb hangs on its parent limb's hinge (the root limb owns none).
                l.hj = pl.AddComponent<HingeJoint>();
                l.hj.axis = Vector3.forward;
                // The parent's slot in physicsLimbs is filled only when the loop has passed that
                // parent, so this links to a rigidbody made on an earlier pass.
                l.hj.connectedBody = p.physicsLimbs[SUtils.GetLimb(Parents[limb])].rb;
            }
            pl.AddComponent<DontGoThroughThings>();
            pl.AddComponent<ImpactSounder>();
            l.skeletonSpriteRenderer = Wiring.Obj("skeleton", pl.transform).AddComponent<SpriteRenderer>();
            l.targetSkeletonColor = Color.white;
            l.physicsController = p;
            p.physicsLimbs[i] = l;

            GameObject al = Wiring.Obj(limb, animObj.transform);
            al.transform.localPosition = pos;
            SAnimationLimb s = al.AddComponent<SAnimationLimb>();
            s.limbName = limb;
            s.t = al.transform;
            s.properties = new SPLProperties();
            s.limbSpriteRenderer = Wiring.Obj("sprite", al.transform).AddComponent<SpriteRenderer>();
            s.physicsLimb = l;
            // Each physics limb and its animation limb point at each other, pairing the two
            // skeletons limb by limb.
            l.animationLimb = s;
            a.animationLimbs[i] = s;
            conv[i] = new SPtoAConvert { limbName = limb };
        }
        // Only the root limb at index 0 gets torque control and stabilization; the enemy weapon
        // controller is later handed this same stabilization array.
        p.torqueControllLimbs = new[] { p.physicsLimbs[0] };
        p.stabilizationLimbs = new[] { p.physicsLimbs[0].rb };
        // The two grab limbs are the limbs named rarm2 and larm2, looked up by name now that the
        // loop has filled physicsLimbs.
        p.grabLimbs = new[] { Grab(p, "rarm2"), Grab(p, "larm2") };
        p.paramsPresets = new List<JointParamsPreset>();
        // Builds one preset per JointsParamsState value, named by its ToString, each with n
        // identical joint params. The spring is 100 plus 50 times the value's number, so 0 gives
        // 100 and 2 gives 200; the damp is always 5.
        foreach (JointsParamsState preset in System.Enum.GetValues(typeof(JointsParamsState)))
        {
            var jp = new List<JointParams>();
            for (int i = 0; i < n; i++)
            {
                jp.Add(new JointParams { spring = 100 + 50 * (int)preset, damp = 5 });
            }
            p.paramsPresets.Add(new JointParamsPreset { presetName = preset.ToString(), jointParams = jp });
        }

        SAIKController ik = animObj.AddComponent<SAIKController>();
        ik.animationController = a;
        ik.armsIKRoot = Wiring.Obj("armsIK", animObj.transform).transform;
        ik.ikUnits = new List<SAIKUnit>();
        // These names are paired by index with SUtils.limbsIK, so that array can have at most four
        // entries; its i-th IK unit is tied to the animation limb named here at index i. The
        // weapon placements address units as "rarmIK" and "larmIK".
        string[] ikLimbs = { "rarm2", "larm2", "rleg3", "lleg3" };
        for (int i = 0; i < SUtils.limbsIK.Length; i++)
        {
            GameObject u = Wiring.Obj(SUtils.limbsIK[i], ik.armsIKRoot);
            ik.ikUnits.Add(new SAIKUnit
            {
                ikUnitName = SUtils.limbsIK[i],
                connectedLimbName = ikLimbs[i],
                ikLimb2D = u.AddComponent<Anima2D.IkLimb2D>(),
                connectedAnimationLimb = a.animationLimbs[SUtils.GetLimb(ikLimbs[i])]
            });
        }
        a.ikController = ik;

        c.animationController = a;
        c.physicsController = p;
        c.ikController = ik;
        c.activeAnimation = root.AddComponent<SActiveAnimation>();
        c.activeAnimation.anim = a;
        c.activeAnimation.phys = p;
        c.activeAnimation.pToAConvertions = conv;
        c.lerpController = root.AddComponent<SALerp>();
        c.lerpController.target = c;
        // Blends default to a lerp time of 0.3, with a straight-line curve whose output equals its
        // input.
        c.lerpController.defaultLerpSettings = new SLerpSettings { lerpTime = 0.3f, lerpCurve = AnimationCurve.Linear(0, 0, 1, 1) };
        c.equipmentHolder = root.AddComponent<EquipmentPlayerHolder>();

        SWeaponController w = root.AddComponent<SWeaponController>();
        w.controller = c;
        // The weapon IK reuses the arms IK root made for the SAIKController, so the weapon
        // placements are positions under that same root.
        w.weaponIK = Wiring.Obj("weaponIK", root.transform).AddComponent<SWeaponIK>();
        w.weaponIK.controller = c;
        w.weaponIK.armsIKRoot = ik.armsIKRoot;
        w.prefabs = new List<WeaponSpawnPrefab>();
        // Each name gets a new prefab under `prefabs`, so every Build call adds another set there.
        foreach (string weapon in WeaponNames)
        {
            w.prefabs.Add(new WeaponSpawnPrefab { weaponName = weapon, weaponPrefab = Weapon(weapon, prefabs) });
        }
        c.weaponController = w;

        SpecialEquipmentHolder se = root.AddComponent<SpecialEquipmentHolder>();
        se.controller = c;
        se.animationController = a;
        se.physicsController = p;
        se.hookController = root.AddComponent<HookController>();
        se.hookController.player = player;
        se.hookController.p = p;
        se.hookController.a = a;
        se.hookController.line = root.AddComponent<LineRenderer>();
        se.jetpackPrefab = Jetpack(prefabs);
        // The parachute opens into the hands; its canopy's air drag holds the fall back.
        se.parachutePrefab = Grabbable("parachute", prefabs);
        Rigidbody canopy = se.parachutePrefab.GetComponent<Rigidbody>();
        canopy.mass = 3;
        canopy.drag = 20;
        // The hook's rope hangs from "ground" things; the handle is what the hands grab, its child 0 where the rope ends.
        HookController hook = se.hookController;
        hook.ropeBendMask = LayerMask.GetMask("ground");
        // Infinite break force and torque, so these hinge settings never break under load.
        hook.hjs = new HingeJointSettings { axis = Vector3.forward, autoConfigureConnectedAnchor = true, breakForce = float.PositiveInfinity, breakTorque = float.PositiveInfinity };
        hook.hookHandlePrefab = Grabbable("hookHandle", prefabs);
        hook.hookHandlePrefab.gameObject.AddComponent<GrabListener>();
        // Grabbable adds only components and no children, so this is the handle's first child, at
        // index 0.
        Wiring.Obj("ropeEnd", hook.hookHandlePrefab);
        hook.baseRopeAnchorPrefab = Wiring.Obj("baseRopeAnchor", prefabs).transform;
        hook.ropeAnchorPrefab = Wiring.Obj("ropeAnchor", prefabs).transform;
        // Both rope anchor prefabs are kinematic bodies, so gravity and collisions do not move
        // them.
        hook.baseRopeAnchorPrefab.gameObject.AddComponent<Rigidbody>().isKinematic = true;
        hook.ropeAnchorPrefab.gameObject.AddComponent<Rigidbody>().isKinematic = true;
        c.specialEquipmentHolder = se;

        SStageHandler sh = root.AddComponent<SStageHandler>();
        sh.player = player;
        sh.controller = c;
        sh.physicsController = p;
        sh.animationController = a;
        player.stageHandler = sh;
        root.AddComponent<VehicleRider>();

        // The enemy parts go on the same root and reuse the same controller, physics, animation
        // and equipment holder; Shops' Preview strips both sides for the menu previews.
        SEnemy e = root.AddComponent<SEnemy>();
        e.controller = c;
        e.p = p;
        e.a = a;
        e.player = player;
        e.equipmentHolder = c.equipmentHolder;
        e.dbs = Damage();
        e.orientation = SOrientation.left;
        // The enemy stands where the level places it: no ground holds a ragdoll up, so it is kinematic.
        e.startSettings = new PInitSettings { kinematic = true, jointParamsState = JointsParamsState.default_joint };
        e.currentPreset = new OutfitItemsPreset { items = new List<Transform>() };
        e.outfitPresets = new List<OutfitItemsPreset>();
        e.itemsCache = new List<OutfitItemCache>();
        e.grabMask = LayerMask.GetMask("grabable");
        e.dontGoThroughThingsMask = LayerMask.GetMask("ground");
        e.healthbar = Wiring.Obj("healthbar", root.transform).AddComponent<WorldHealthbar>();
        // The health bar follows the root limb's transform, the same limb the stabilization uses.
        e.healthbar.followTarget = p.physicsLimbs[0].t;
        EnemyWeaponController ew = root.AddComponent<EnemyWeaponController>();
        ew.enemy = e;
        ew.controller = c;
        ew.p = p;
        ew.a = a;
        // The array is empty, so this controller gets no weapon prefabs from the build.
        ew.weaponSpawnPrefabs = new WeaponSpawnPrefab[0];
        // The enemy's masks take the "stickman" layer that every limb here is on, while the
        // weapons made in Weapon shoot at "stickman-enemy", "ground" and "Default" only.
        ew.weaponTargetShotMask = LayerMask.GetMask("stickman", "ground");
        ew.weaponMask = LayerMask.GetMask("stickman", "ground");
        ew.animationArmsIKRoot = ik.armsIKRoot;
        ew.stabilizationLimbs = p.stabilizationLimbs;
        ew.attackRadius = 15;
        // Aiming starts once the weapon's body exists (made 1 s after equipping); per-frame aim steps.
        ew.trackTargetStartDelay = 1.1f;
        ew.aimingSpeed = 300;
        e.enemyWeaponController = ew;

        a.currentModelEquipedItems = new List<OutfitItem>();
        a.allGraphics = new List<SpriteRenderer>();
        p.currentModelEquipedItems = new List<OutfitItem>();
        Wiring.Fill(c);
        Wiring.Fill(e.healthbar);
        // This is set after Fill, so it is the value left in place.
        e.healthbar.t = e.healthbar.transform;
        Wiring.Fill(e);
        // The copy is made last, so it takes the Animation object with all the limbs, sprite
        // children, IK units and components added above.
        c.lerpController.stickmanAnimationSkeletonPrefab = Skeleton(a, prefabs);
        return root.transform;
    }

    // The helper skeleton SALerp blends through: a copy of the animated skeleton alone.
    static Transform Skeleton(SAController a, Transform prefabs)
    {
        // Instantiate copies the whole Animation object, children included, under `prefabs`; the
        // original stays in the rig and only the copy is renamed.
        Transform t = Object.Instantiate(a.transform, prefabs);
        t.name = "AnimationSkeleton";
        return t;
    }

    // A body the hands grab (a trigger, so it does not knock the limbs that hold it).
    static Transform Grabbable(string name, Transform prefabs)
    {
        // The "grabable" layer is the one the rig's grab mask takes. The rigidbody keeps its
        // defaults unless a caller changes them, as the parachute does.
        GameObject go = Wiring.Obj(name, prefabs);
        go.layer = LayerMask.NameToLayer("grabable");
        go.AddComponent<Rigidbody>();
        SphereCollider c = go.AddComponent<SphereCollider>();
        c.radius = 0.5f;
        c.isTrigger = true;
        return go.transform;
    }

    /// <summary>
    /// Returns a new object on each call, so the player's and the enemy's settings never share one.
    /// </summary>
    static DamageBehaviourSettings Damage()
    {
        return new DamageBehaviourSettings { minCollisionDamageThreshold = 10, maxCollisionDamage = 60, skeletonMinDamage = 20, skeletonMaxDamage = 60 };
    }

    /// <summary>
    /// This needs physicsLimbs already filled. The grab point is the limb's own transform, and the
    /// body is its rigidbody.
    /// </summary>
    static GrabLimb Grab(SPController p, string limb)
    {
        SPhysicsLimb l = p.physicsLimbs[SUtils.GetLimb(limb)];
        return new GrabLimb { limb = l.rb, grabPoint = l.t, limbName = limb };
    }

    /// <summary>
    /// Any name other than "shotgun" or "sniper" builds a rifle; the fields set after the branches
    /// apply to all three kinds.
    /// </summary>
    static Transform Weapon(string weapon, Transform prefabs)
    {
        GameObject go = Wiring.Obj(weapon, prefabs);
        // The mask leaves out the "stickman" layer that Build puts every limb on.
        int shootable = LayerMask.GetMask("stickman-enemy", "ground", "Default");
        SWeapon s;
        if (weapon == "shotgun")
        {
            ShotgunWeapon g = go.AddComponent<ShotgunWeapon>();
            g.shootMask = shootable;
            g.shotSoundName = "shotgun_shot";
            // bulletsSplitCount is read from the new component, so its default value sets how many
            // lines are made, named bulletLine0, bulletLine1 and so on.
            g.bulletLines = new LineRenderer[g.bulletsSplitCount];
            for (int i = 0; i < g.bulletLines.Length; i++)
            {
                g.bulletLines[i] = Wiring.Obj("bulletLine" + i, go.transform).AddComponent<LineRenderer>();
            }
            s = g;
        }
        else if (weapon == "sniper")
        {
            SniperRifleWeapon g = go.AddComponent<SniperRifleWeapon>();
            g.shootMask = shootable;
            g.shotSoundName = "sniper_shot";
            // Sets a penetration of 2 with an empty penetration layer list.
            g.penetration = 2;
            g.penetrationLayers = new List<LayerPenetration>();
            g.bulletLine = Wiring.Obj("bulletLine", go.transform).AddComponent<LineRenderer>();
            s = g;
        }
        else
        {
            RifleWeapon g = go.AddComponent<RifleWeapon>();
            g.shootMask = shootable;
            // Only the rifle's damage is set here; the shotgun and the sniper keep their
            // components' own values.
            g.damage = 40;
            g.shotSoundName = "rifle_shot";
            g.bulletLine = Wiring.Obj("bulletLine", go.transform).AddComponent<LineRenderer>();
            s = g;
        }
        s.weaponName = weapon;
        s.timingType = WeaponTimingType.realTime; // as the enemy's: in slow motion a scaled reload outlasts shoot mode
        s.weaponT = go.transform;
        s.shootPoint = Wiring.Obj("shootPoint", go.transform).transform;
        // The shot point sits 0.6 along the weapon's local x.
        s.shootPoint.localPosition = new Vector3(0.6f, 0, 0);
        s.rArmAnchor = Wiring.Obj("rArmAnchor", go.transform).transform;
        s.lArmAnchor = Wiring.Obj("lArmAnchor", go.transform).transform;
        // The kickback placement sits 0.1 nearer the IK root than the default, and the current
        // placement starts at the default. With 0.3 the right hand is at 0.5, the left hand at 0.3
        // and the weapon offset at 0.3; kickback gives 0.4, 0.2 and 0.2.
        s.defaultPlacement = Placement(0.3f);
        s.kickbackPlacement = Placement(0.2f);
        s.currentPlacement = Placement(0.3f);
        return go.transform;
    }

    // Both hands on the gun, at `x` along the aim from the arms' IK root.
    static WeaponPlacement Placement(float x)
    {
        // The right-hand anchor sits 0.2 further along x than the left one, the weapon offset sits
        // with the left hand, and no rotation is applied.
        return new WeaponPlacement
        {
            ikAnchors = new[]
            {
                new WeaponLimbIKAnchor { ikUnitName = "rarmIK", armsIKLocalPosition = new Vector3(x + 0.2f, 0, 0), armsIKLocalRotation = Quaternion.identity },
                new WeaponLimbIKAnchor { ikUnitName = "larmIK", armsIKLocalPosition = new Vector3(x, 0, 0), armsIKLocalRotation = Quaternion.identity }
            },
            weaponLocalPositionOffset = new Vector3(x, 0, 0),
            weaponLocalRotationOffset = Quaternion.identity
        };
    }

    // The jetpack as its prefab holds it: the body on the root, strapped to spine1 when equipped; its grip a
    // grabbable trigger where the hands are when it is put at spine0; thrust while a rotate button is held.
    static Transform Jetpack(Transform prefabs)
    {
        GameObject go = Wiring.Obj("jetpack", prefabs);
        JetpackController j = go.AddComponent<JetpackController>();
        j.rb = go.AddComponent<Rigidbody>();
        j.rb.mass = 3;
        j.maxFuel = 2;
        j.force = 300;
        j.maxRbVelocityMagnitude = 12;
        j.graphicsHolder = Wiring.Obj("graphics", go.transform).transform;
        j.indicatorSprite = Wiring.Obj("indicator", j.graphicsHolder).AddComponent<SpriteRenderer>();
        j.indicatorTransform = j.indicatorSprite.transform;
        j.indicatorColor = new Gradient();
        // The start and end scales differ only in y, going from 1 to 0.
        j.startScale = Vector3.one;
        j.endScale = new Vector3(1, 0, 1);
        j.effects = new[] { Wiring.Obj("flame", j.graphicsHolder).AddComponent<ParticleSystem>() };
        j.audioSource = go.AddComponent<AudioSource>();
        j.audioSourceVolume = 0.3f;
        // The grip is a trigger sphere of radius 0.5 on the "grabable" layer, 0.9 below the
        // jetpack's root; no collider is added to the jetpack body itself.
        j.grabObject = Wiring.Obj("grip", go.transform);
        j.grabObject.layer = LayerMask.NameToLayer("grabable");
        j.grabObject.transform.localPosition = new Vector3(0, -0.9f, 0);
        SphereCollider c = j.grabObject.AddComponent<SphereCollider>();
        c.radius = 0.5f;
        c.isTrigger = true;
        return go.transform;
    }
}
