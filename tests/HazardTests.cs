// Hazards, sounds and the cross-promotion (issue 9), through the host's level and menu scenes.
using System;
using System.IO;
using System.Linq;
using System.Threading;
using BraneNor.CrossPromo;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class HazardTests : GameTest
{
    // The menu with the promo storage host pointed at a server of folder (null: at a closed port); steps until
    // the notification shows or 3 s of real time pass (the download runs in real time).
    static string PromoMenu(string folder, string root)
    {
        PromoServer server = folder != null ? new PromoServer(folder) : null;
        int port = server != null ? server.Port : FreePort();
        Environment.SetEnvironmentVariable("WWW_HOST_MAP", "promo-storage.example=127.0.0.1:" + port);
        try
        {
            CrossPromoManager.showRateLeft = 0;
            string r = Run("load Menu");
            for (int i = 0; i < 150 && !Find("CrossPromo/" + root).activeSelf; i++)
            {
                Thread.Sleep(20);
                r += "\n" + Run("wait 0.05");
            }
            return r;
        }
        finally
        {
            Environment.SetEnvironmentVariable("WWW_HOST_MAP", null);
            if (server != null) server.Dispose();
        }
    }

    static int FreePort()
    {
        var l = new System.Net.Sockets.TcpListener(System.Net.IPAddress.Loopback, 0);
        l.Start();
        int port = ((System.Net.IPEndPoint)l.LocalEndpoint).Port;
        l.Stop();
        return port;
    }

    [Fact]
    public void X4_VideoMutesAndCloseUnmutes_ServerAbsentFailsQuietly()
    {
        string dir = Path.Combine(dataDir, "promo");
        foreach (string f in Directory.GetFiles(Path.Combine(AppContext.BaseDirectory, "data", "promo"), "*", SearchOption.AllDirectories))
        {
            string to = Path.Combine(dir, Path.GetRelativePath(Path.Combine(AppContext.BaseDirectory, "data", "promo"), f));
            Directory.CreateDirectory(Path.GetDirectoryName(to));
            File.WriteAllText(to, File.ReadAllText(f).Replace(">interstitial</crossPromoType>", ">video</crossPromoType>"));
        }
        EffectsManager.instance.PlayClickSound();
        AudioSource click = EffectsManager.instance.GetComponentInChildren<AudioSource>();
        PromoMenu(dir, "VerticalVideo");
        UnityEngine.Video.VideoPlayer player = Find<UnityEngine.Video.VideoPlayer>("CrossPromo/VerticalVideo/Video");
        Assert.True(player.isPlaying);
        Assert.Equal(CrossPromoManager.ftpStorageURL + "AppVideos/stickman-racer.mp4", player.url);
        Assert.Equal(0.5625f * 0.5625f, player.transform.localScale.y, 3);
        Assert.Equal(0f, click.volume);
        Run("click CrossPromo/VerticalVideo/CloseButton");
        Wait(1);
        Assert.False(player.isPlaying);
        Assert.Equal(0.2f, click.volume);
        Assert.DoesNotContain("CrossPromo/VerticalVideo", Run("show"));

        string log = PromoMenu(null, "VerticalVideo");
        Assert.False(Find("CrossPromo/VerticalVideo").activeSelf);
        Assert.Contains("XmlException", log);
        Assert.DoesNotContain("error", Run("click MainMenu/CampaignButton"));
    }

    [Fact]
    public void X4_CrossPromoDownloadsShowsInterstitialAndOpensStore()
    {
        string log = PromoMenu(Path.Combine(AppContext.BaseDirectory, "data", "promo"), "VerticalInterstitial");
        Assert.Contains("Cross-promo app replication completed!", log);
        string show = Run("show");
        Assert.Contains("CrossPromo/VerticalInterstitial/Name: Stickman Racer", show);
        Assert.Contains("CrossPromo/VerticalInterstitial/OpenButton [button]", show);
        Image picture = Find<Image>("CrossPromo/VerticalInterstitial/Interstitial");
        Assert.Equal(128, picture.sprite.texture.height);
        Assert.Equal(64, Find<Image>("CrossPromo/VerticalInterstitial/Icon").sprite.texture.width);
        Assert.True(File.Exists(Path.Combine(dataDir, "cross-promo-app.xml")));

        Assert.Contains("Opening URL: market://details?id=com.example.stickman.racer", Run("click CrossPromo/VerticalInterstitial/OpenButton"));
        Wait(1);
        Assert.DoesNotContain("CrossPromo/VerticalInterstitial", Run("show"));
    }

    // The sounds a command's output lists whose name starts with prefix.
    static int Sounds(string output, string prefix)
    {
        return output.Split('\n').Count(l => l.StartsWith("sound: " + prefix));
    }

    static SPhysicsLimb Limb(string name)
    {
        SController pc = SPlayer.instance.controller;
        pc.EnableSPhysicsObject(true);
        return pc.physicsController.physicsLimbs[SUtils.GetLimb(name)];
    }

    [Fact]
    public void H1_CannonTurnsTowardPhysicsPlayerAndFires()
    {
        Run("load Level4");
        Wait(0.5f);
        Cannon cannon = Find<Cannon>("cannon");
        GameController.instance.StartGameplay();
        SController pc = SPlayer.instance.controller;
        pc.controllerState = SCState.physics;
        Wait(1.5f);
        Assert.Equal(Cannon.CannonState.attack, cannon.cannonState);
        Assert.Equal(Color.red, cannon.indicatorSprite.color);
        Assert.InRange(cannon.currentAmmoCount, 3, 4);
        Rigidbody ball = Find<Rigidbody>("CannonBall(Clone)");
        Assert.True(ball.velocity.x < 0f && cannon.target == SPlayer.instance.controller.physicsController.physicsLimbs[SUtils.GetLimb("spine0")].GetTransform());

        // Auto-selected, the player is tracked only while physics-driven (the slip: it never was).
        pc.controllerState = SCState.animation;
        int ammo = cannon.currentAmmoCount;
        Wait(2);
        Assert.Equal(ammo, cannon.currentAmmoCount);
    }

    // H2, L8: riding on past the end line carries the rider into the saw, which cuts it until it dies.
    [Fact]
    public void H2_SawCutsTheRiderWhoRidesIntoIt()
    {
        Run("load Level2");
        CircularSaw saw = Find<CircularSaw>("saw");
        Wait(1f);
        Assert.True(saw.audioSource.mute);
        Run("down Canvas/vehicleStageCanvas/gasGroup/gasButton");
        Wait(0.3f);
        Run("up Canvas/vehicleStageCanvas/gasGroup/gasButton");
        Assert.Equal(0, Sounds(Run("wait 5"), "saw_cut"));
        Assert.Equal(StageState.passed, VehicleStageController.instance.stageState);
        Assert.True(Sounds(Run("wait 1.5"), "saw_cut") > 0);
        Assert.False(saw.audioSource.mute);
        Assert.Equal(GameResult.lose, GameController.instance.gameResult);
        Assert.Contains(", dead", Run("show"));
    }

    [Fact]
    public void H3_BulletDetonatesBarrelWhichChainsPushesAndDamages()
    {
        Run("load Level1");
        Wait(0.5f);
        GameObject first = Find("barrel");
        SPhysicsLimb limb = Limb("spine0");
        limb.rb.position = first.transform.position + new Vector3(-1, 0.6f, 0);
        limb.rb.velocity = Vector3.zero;
        float health = SPlayer.instance.health;
        IDamagable barrel = first.GetComponent<IDamagable>();
        barrel.GetDamage(new ExplosionDamageArgs { damage = 10 });
        Wait(0.1f);
        Assert.NotNull(Find("barrel"));

        barrel.GetDamage(new BulletDamageArgs { damage = 1 });
        string output = Run("wait 0.1");
        Assert.Equal(1, Sounds(output, "explosion"));
        Assert.True(Sounds(output, "glass_break") >= 1);
        Assert.All(Find<Glass>("glass").glassPieces, p => Assert.True(p.isBroken));
        Assert.Null(Find("barrel"));
        Assert.True(limb.rb.velocity.x < 0f);
        Assert.True(SPlayer.instance.health < health);
        Assert.Contains(EffectsManager.instance.GetComponentsInChildren<ExplosionParticle>(true), p => p.transform.position == new Vector3(14, 0, 0));
    }

    [Fact]
    public void H4_GlassBreaksPieceByPieceOneSoundEach()
    {
        Run("load Level1");
        Glass glass = Find<Glass>("glass");
        Wait(0.1f);
        foreach (int i in new[] { 0, 2 })
        {
            GameObject ball = new GameObject("ball");
            ball.AddComponent<SphereCollider>().radius = 0.2f;
            Rigidbody rb = ball.AddComponent<Rigidbody>();
            rb.mass = 5;
            rb.useGravity = false;
            rb.position = glass.piecesT[i].position - new Vector3(0.4f, 0, 0);
            rb.velocity = new Vector3(20, 0, 0);
            Assert.Equal(1, Sounds(Run("wait 0.5"), "glass_break"));
            Assert.Equal(i / 2 + 1, glass.glassPieces.Count(p => p.isBroken));
            Assert.True(glass.glassPieces[i].isBroken);
            UnityEngine.Object.Destroy(ball);
        }
    }

    [Fact]
    public void H5_PlatformLaserTextureRotationAndImpactSound()
    {
        Run("load Level2");
        Wait(1);
        Assert.True(Number(Run("show"), "\nplatform: at 25.00 ") > 0.5f);
        Wait(1.3f);
        Assert.True(Number(Run("show"), "\nplatform: at 25.00 ") > 2.9f);
        Wait(2.4f);
        Assert.True(Number(Run("show"), "\nplatform: at 25.00 ") < 0.1f);

        // A wall in the laser's way, where a level would place one.
        Run("load Level4");
        GameObject wall = new GameObject("wall");
        wall.layer = LayerMask.NameToLayer("ground");
        wall.AddComponent<BoxCollider>();
        wall.transform.position = new Vector3(25, 8, 0);
        Wait(0.5f);
        Assert.Contains("\nlaser: from 18.00 8.00 to 24.50 8.00", Run("show"));

        Run("load Level3");
        Wait(1);
        Assert.True(Number(Run("show"), "\ntexture: offset ") > 0.09f);
        Run("axis \"Mouse X\" 2");
        Run("hold Mouse0");
        Assert.NotEqual(0f, Number(Run("show"), "\nrotation: angle y "));
        Run("release Mouse0");

        SPhysicsLimb limb = Limb("spine0");
        limb.rb.position = Find("impact").transform.position + new Vector3(-0.9f, 0, 0);
        limb.rb.velocity = new Vector3(10, 0, 0);
        Assert.True(Sounds(Run("wait 0.2"), "impact_") >= 1);
    }

    // Sounds and effects: a user's input plays named sounds through the effects manager's sources, each
    // with its settings: the click opening the level list, then the purchase of a level.
    [Fact]
    public void X5_InputPlaysNamedSoundsWithTheirSettings()
    {
        Assert.Contains("sound: click", Run("click MainMenu/CampaignButton"));
        Assert.Equal(0.2f, Source("click").volume);
        Wait(1f);
        Run("click MainMenu/LevelsMenu/Root/Groups/Campaign/Level2");
        Wait(0.4f);
        Assert.Contains("sound: purchase", Run("click Dialog/Window/Double/Button0"));
        Assert.Equal(0.1f, Source("purchase").volume);
        Assert.Equal(0.92f, Source("purchase").pitch);

        AudioSource Source(string clip) => EffectsManager.instance.GetComponentsInChildren<AudioSource>().First(a => a.isPlaying && a.clip.name == clip);
    }
}
