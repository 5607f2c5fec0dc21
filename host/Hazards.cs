// Level scene: the hazards a level's scene data lists, built with the game's own hazard classes.
using UnityEngine;

/// <summary>
/// Turns one hazard entry into a top-level object at its x and y. The hazard's kind chooses which
/// game components are attached.
/// </summary>
public static class Hazards
{
    public static GameObject Build(LevelScene.ThingData h)
    {
        // The object is named after its kind and has no parent.
        GameObject go = Wiring.Obj(h.kind, null);
        go.transform.position = new Vector3(h.x, h.y, 0);
        switch (h.kind)
        {
            case "cannon": Cannon(go); break;
            case "saw": Saw(go); break;
            case "barrel": Barrel(go); break;
            case "glass": Glass(go); break;
            case "platform": Platform(go); break;
            case "rotation": go.AddComponent<BasicRotation>(); break;
            case "texture": go.AddComponent<SpriteRenderer>(); go.AddComponent<MoveTexture>(); break;
            case "impact": Impact(go); break;
            case "rod": Rod(go); break;
            // Any kind not listed above, including a misspelled one, builds a laser.
            default: Laser(go); break;
        }
        return go;
    }

    /// <summary>
    /// Player and enemy layers together. The mask is rebuilt on each access.
    /// </summary>
    static int Stickmen { get { return LayerMask.GetMask("stickman", "stickman-enemy"); } }

    // A cannon facing left that may turn from 100 to 260 degrees, with a cannonball prefab held inactive.
    static void Cannon(GameObject go)
    {
        Cannon c = go.AddComponent<Cannon>();
        c.trunkCollider = go.AddComponent<BoxCollider>();
        c.cannonRotationAnchor = Wiring.Obj("barrel", go.transform).transform;
        // Turning the barrel 180 degrees about z points its local x axis left. The muzzle sits 1.2
        // along that axis.
        c.cannonRotationAnchor.rotation = Quaternion.Euler(0, 0, 180);
        c.cannoballSpawnAnchor = Wiring.Obj("muzzle", c.cannonRotationAnchor).transform;
        c.cannoballSpawnAnchor.localPosition = new Vector3(1.2f, 0, 0);
        c.indicatorSprite = Wiring.Obj("indicator", go.transform).AddComponent<SpriteRenderer>();
        GameObject prefabs = Wiring.Obj("Prefabs", go.transform);
        // The holder is deactivated before the ball is added under it, so the template ball is
        // never simulated. Cannonballs are made from it through cannonBallPrefab.
        prefabs.SetActive(false);
        GameObject ball = Wiring.Obj("CannonBall", prefabs.transform);
        ball.AddComponent<SphereCollider>().radius = 0.3f;
        ball.AddComponent<Rigidbody>();
        c.cannonBallPrefab = ball.transform;
        c.rotateSpeed = 12;
        // The turn range spans 80 degrees either side of the 180 start.
        c.minMaxLocalAngles = new Vector2(100, 260);
        c.maxAmmoCount = 5;
        c.shootRate = 1;
        c.shotVelocity = 20;
        c.cannonballMass = 3;
        c.minShootAngleThreshold = 5;
        c.cannonballDisapearTime = 4;
        c.idleColor = Color.gray;
        c.attackColor = Color.red;
        c.outOffAmmoColor = Color.black;
    }

    static void Saw(GameObject go)
    {
        go.AddComponent<SphereCollider>().radius = 1;
        go.AddComponent<Rigidbody>().isKinematic = true;
        AudioSource a = go.AddComponent<AudioSource>();
        // A one-second mono clip at 44100 Hz with no samples written. It gives the looping source
        // a clip named "saw".
        a.clip = AudioClip.Create("saw", 44100, 1, 44100, false);
        a.loop = true;
        a.volume = 0.5f;
        a.Play();
        CircularSaw saw = go.AddComponent<CircularSaw>();
        saw.audioSource = a;
        saw.audioPlayMask = Stickmen;
        saw.damage = 100;
    }

    static void Barrel(GameObject go)
    {
        go.AddComponent<BoxCollider>();
        go.AddComponent<Rigidbody>().isKinematic = true;
        ExplosiveBarrel b = go.AddComponent<ExplosiveBarrel>();
        b.explosionForce = 20;
        b.explosionRadius = 4;
        b.explosionUpwardsModifier = 0.5f;
        // All layers can be pushed. Only ground layers are listed as blocking.
        b.explosionMask = ~0;
        b.explosionBlockMask = LayerMask.GetMask("ground");
    }

    // A 2x2 pane of pieces, each held to the frame by a FixedJoint.
    static void Glass(GameObject go)
    {
        go.AddComponent<Rigidbody>().isKinematic = true;
        Glass g = go.AddComponent<Glass>();
        g.piecesT = new Transform[4];
        for (int i = 0; i < 4; i++)
        {
            GameObject p = Wiring.Obj("piece" + i, go.transform);
            // The four pieces stack in one column at local y -0.75, -0.25, 0.25 and 0.75, each 0.5
            // high.
            p.transform.localPosition = new Vector3(0, 0.5f * i - 0.75f, 0);
            p.AddComponent<BoxCollider>().size = new Vector3(0.2f, 0.5f, 1);
            Rigidbody rb = p.AddComponent<Rigidbody>();
            rb.mass = 0.2f;
            // Without gravity, a piece held by its joint does not sag.
            rb.useGravity = false;
            p.AddComponent<FixedJoint>().connectedBody = go.GetComponent<Rigidbody>();
            g.piecesT[i] = p.transform;
        }
    }

    static void Platform(GameObject go)
    {
        go.AddComponent<BoxCollider>().size = new Vector3(3, 0.3f, 1);
        MovingPlatform m = go.AddComponent<MovingPlatform>();
        m.rb = go.AddComponent<Rigidbody>();
        m.rb.isKinematic = true;
        // The waypoints are local: the platform runs from its start to 3 units above it.
        m.localWaypoints = new[] { Vector3.zero, new Vector3(0, 3, 0) };
        m.speed = 1.5f;
        m.waitTime = 0.5f;
        m.easeAmount = 1;
    }

    // A hanging rod, hinged at its top: still until a hand grabs it or a limb touches it, then it swings.
    static void Rod(GameObject go)
    {
        // The grabable layer is what lets a hand take hold of it.
        go.layer = LayerMask.NameToLayer("grabable");
        BoxCollider c = go.AddComponent<BoxCollider>();
        c.size = new Vector3(0.2f, 3, 1);
        Grab g = go.AddComponent<Grab>();
        g.rodRb = go.AddComponent<Rigidbody>();
        g.rodCollider = c;
        // 1.5 is half the box's height of 3, so the hinge sits at the rod's top end.
        go.AddComponent<HingeJoint>().anchor = new Vector3(0, 1.5f, 0);
        GrabRod r = go.AddComponent<GrabRod>();
        r.grab = g;
        r.touchMask = LayerMask.GetMask("stickman");
    }

    static void Impact(GameObject go)
    {
        go.AddComponent<BoxCollider>();
        ImpactSounder s = go.AddComponent<ImpactSounder>();
        s.collisionMask = Stickmen;
        s.minImpactDamage = 1;
        // Impacts pick from these sound names.
        s.soundsPull = new[] { "impact_0", "impact_1" };
    }

    static void Laser(GameObject go)
    {
        LaserSight l = go.AddComponent<LaserSight>();
        l.line = go.AddComponent<LineRenderer>();
        l.t = go.transform;
        // The beam can stop on the player, an enemy or the ground.
        l.layerMask = LayerMask.GetMask("stickman", "stickman-enemy", "ground");
    }
}
