// Hazards, sounds and the cross-promotion, through the host's level and menu scenes.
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
        Run("click MainMenu/YoutubeButton"); // a click sound's source, to hear the video mute it
        AudioSource click = EffectsManager.instance.GetComponentsInChildren<AudioSource>().First(a => a.clip.name == "click");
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

        // The failed download is seen as an error, and the saved manager file is kept.
        string log = PromoMenu(null, "VerticalVideo");
        Assert.False(Find("CrossPromo/VerticalVideo").activeSelf);
        Assert.Contains("log: Error!", log);
        Assert.Contains("<CrossPromoFtpManager", File.ReadAllText(Path.Combine(dataDir, "cross-promo-manager.xml")));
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

    [Fact]
    public void H1_CannonTurnsTowardPhysicsPlayerAndFires()
    {
        BuyWeapon("rifle", 300); // High Tower needs a weapon
        BuyLevel("Parkour", 10);
        Run("load Level4");
        Wait(1.2f);
        Cannon cannon = Find<Cannon>("cannon");
        Assert.Contains("\ncannon: angle 180", Run("show"));
        RunAndJump();
        Wait(4.5f); // a hand grabs the ledge, and the jump stage is climbed onto
        Run("down Canvas/jumpStageCanvas/jumpStartButton");
        Wait(0.3f);
        Run("up Canvas/jumpStageCanvas/jumpStartButton");
        Wait(1.3f);
        Assert.Equal(Cannon.CannonState.attack, cannon.cannonState);
        Assert.Equal(Color.red, cannon.indicatorSprite.color);
        Assert.True(cannon.currentAmmoCount < cannon.maxAmmoCount);
        Assert.InRange(Number(Run("show"), "\ncannon: angle "), 100, 179); // turned up toward the player
        Rigidbody ball = Find<Rigidbody>("CannonBall(Clone)");
        Assert.True(ball.velocity.x < 0f && cannon.target == SPlayer.instance.controller.physicsController.physicsLimbs[SUtils.GetLimb("spine0")].GetTransform());

        // Auto-selected, the player is tracked only while physics-driven: not after an in-game restart.
        Run("click Canvas/gameControllerCanvas/restartButton");
        Wait(0.5f);
        int ammo = cannon.currentAmmoCount;
        Wait(2);
        Assert.Equal(ammo, cannon.currentAmmoCount);
    }

    // H3, H4: in Level 1's jump, shoot mode's first shot up the starting aim hits a barrel: it explodes,
    // sets off the barrel beside it, and the blast breaks the glass beyond (the wall behind the glass shields
    // nothing before it).
    [Fact]
    public void H3_H4_ShotBarrelExplodesChainsAndBreaksTheGlass()
    {
        BuyWeapon("rifle", 300);
        BuyLevel("Campaign", 1);
        Run("load Level1");
        Wait(1.2f);
        RunAndJump();
        Wait(4.2f);
        Run("down Canvas/ladderStageCanvas/forwardClimbButton");
        Wait(3);
        Run("up Canvas/ladderStageCanvas/forwardClimbButton");
        Wait(1);
        Run("down Canvas/jumpStageCanvas/jumpStartButton");
        Wait(0.3f);
        Run("up Canvas/jumpStageCanvas/jumpStartButton");
        Wait(0.5f);
        Run("click Canvas/inGameCanvas/activateShootModeButton");
        Wait(0.5f);
        Glass glass = Find<Glass>("glass");
        Assert.Equal(2, UnityEngine.Object.FindObjectsOfType<ExplosiveBarrel>().Length);
        string output = Run("down Canvas/shootModeCanvas/shootInputButton") + Run("up Canvas/shootModeCanvas/shootInputButton") + Run("wait 3");
        Assert.True(Sounds(output, "explosion") >= 1);
        Assert.Contains("\nEffectsManager/ExplosionParticle: at 25.00 10.60", Run("show")); // the first barrel's blast, still playing
        Assert.Empty(UnityEngine.Object.FindObjectsOfType<ExplosiveBarrel>());
        Assert.All(glass.glassPieces, p => Assert.True(p.isBroken));
        Assert.True(Sounds(output, "glass_break") >= 1);
    }

    [Fact]
    public void H5_PlatformLaserTextureRotationAndImpactSound()
    {
        BuyWeapon("rifle", 300); // High Tower needs a weapon
        BuyLevel("Parkour", 10);
        BuyLevel("Parkour", 3);
        Run("load Level2");
        Wait(1);
        Assert.True(Number(Run("show"), "\nplatform: at 22.00 ") > -5.5f);
        Wait(1.3f);
        Assert.True(Number(Run("show"), "\nplatform: at 22.00 ") > -3.1f);
        Wait(2.4f);
        Assert.True(Number(Run("show"), "\nplatform: at 22.00 ") < -5.9f);

        // The laser stops at the wall in its way.
        Run("load Level4");
        Wait(0.5f);
        Assert.Contains("\nlaser: from 18.00 8.00 to 24.50 8.00", Run("show"));

        Run("load Level3");
        Wait(1);
        Assert.True(Number(Run("show"), "\ntexture: offset ") > 0.09f);
        Run("axis \"Mouse X\" 2");
        Run("hold Mouse0");
        Assert.NotEqual(0f, Number(Run("show"), "\nrotation: angle y "));
        Run("release Mouse0");

        // The jump's fall ends on the impact box, which sounds.
        RunAndJump();
        Wait(3f);
        Run("down Canvas/jumpStageCanvas/jumpStartButton");
        Wait(0.3f);
        Run("up Canvas/jumpStageCanvas/jumpStartButton");
        Assert.Equal(0, Sounds(Run("wait 1.5"), "impact_"));
        Assert.True(Sounds(Run("wait 1"), "impact_") >= 1);
    }

    // Sounds and effects: a user's input plays named sounds through the effects manager's sources, each
    // with its settings: the click opening the level list, then the purchase of a level.
    [Fact]
    public void X5_InputPlaysNamedSoundsWithTheirSettings()
    {
        Assert.Contains("sound: click", Run("click MainMenu/CampaignButton"));
        Assert.Equal(0.2f, Source("click").volume);
        Wait(1f);
        Run("click " + L + "Groups/Campaign/Level2");
        Wait(0.4f);
        Assert.Contains("sound: purchase", Run("click Dialog/Window/Double/Button0"));
        Assert.Equal(0.1f, Source("purchase").volume);
        Assert.Equal(0.92f, Source("purchase").pitch);


        // Another visit to the menu warms the kept pools only up to what they miss.
        EffectsManager fx = EffectsManager.instance;
        int blood = fx.GetComponentsInChildren<BloodParticle>(true).Length, dust = fx.GetComponentsInChildren<DustParticle>(true).Length;
        Run("load Menu");
        Wait(2);
        Assert.Equal(blood, fx.GetComponentsInChildren<BloodParticle>(true).Length);
        Assert.Equal(dust, fx.GetComponentsInChildren<DustParticle>(true).Length);

        AudioSource Source(string clip) => EffectsManager.instance.GetComponentsInChildren<AudioSource>().First(a => a.isPlaying && a.clip.name == clip);
    }
}
