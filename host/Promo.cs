// Menu scene: the cross-promotion objects, and the local server that answers for the promo storage host.
using System;
using BraneNor.CrossPromo;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Video;

/// <summary>
/// Builds the cross-promotion canvas and manager and, when PROMO_DIR is set, starts a local server
/// for the promo files, mapping the storage host to it through WWW_HOST_MAP.
/// </summary>
public static class Promo
{
    /// <summary>
    /// One server per process: StartServer returns at once when this is already set.
    /// </summary>
    static PromoServer server;

    /// <summary>
    /// Read from CrossPromoManager.ftpStorageURL on each use; new Uri throws if that string is not
    /// an absolute URI.
    /// </summary>
    static string StorageHost { get { return new Uri(CrossPromoManager.ftpStorageURL).Host; } }

    // Host runs: PROMO_DIR names a folder served once, on a free loopback port, as the promo storage host.
    public static void StartServer()
    {
        string dir = Environment.GetEnvironmentVariable("PROMO_DIR");
        // With no PROMO_DIR there is no server and no map entry, and a second call changes
        // nothing.
        if (server != null || string.IsNullOrEmpty(dir)) return;
        server = new PromoServer(dir);
        string map = Environment.GetEnvironmentVariable("WWW_HOST_MAP");
        Environment.SetEnvironmentVariable("WWW_HOST_MAP", (string.IsNullOrEmpty(map) ? "" : map + ",") + StorageHost + "=127.0.0.1:" + server.Port);
    }

    // Without the storage host pointed at this machine the manager makes no request.
    static bool Mapped
    {
        get
        {
            string map = Environment.GetEnvironmentVariable("WWW_HOST_MAP") ?? "";
            // Checks only that some entry names the storage host; an unset variable counts as
            // empty.
            return map.Contains(StorageHost + "=");
        }
    }

    public static void Build()
    {
        // The server starts first so that Mapped sees any entry StartServer adds.
        StartServer();
        GameObject root = Wiring.Ui("CrossPromo", null);
        root.AddComponent<Canvas>();
        CrossPromoCanvas canvas = root.AddComponent<CrossPromoCanvas>();
        CrossPromoManager manager = new GameObject("CrossPromoManager").AddComponent<CrossPromoManager>();
        manager.crossPromoCanvas = canvas;
        // The manager starts on its own only when the storage host is mapped.
        manager.automaticStart = Mapped;
        canvas.manager = manager;
        canvas.muteExceptions = new AudioSource[0];
        canvas.horizontalVideoTarget = Video("HorizontalVideo", canvas);
        canvas.verticalVideoTarget = Video("VerticalVideo", canvas);
        canvas.horizontalInterstitialTarget = Interstitial("HorizontalInterstitial", canvas);
        canvas.verticalInterstitialTarget = Interstitial("VerticalInterstitial", canvas);
    }

    static CrossPromoVideoTarget Video(string name, CrossPromoCanvas canvas)
    {
        GameObject r = Wiring.Ui(name, canvas.transform);
        // The video plays on the "Video" child, whose RectTransform is the render area; the icon,
        // names and buttons are its siblings.
        GameObject video = Wiring.Ui("Video", r.transform);
        CrossPromoVideoTarget t = new CrossPromoVideoTarget
        {
            notificationRootGameObject = r,
            videoPlayer = video.AddComponent<VideoPlayer>(),
            videoRenderer = (RectTransform)video.transform,
            appIconImage = Wiring.Ui<Image>("Icon", r.transform),
            appNameText = Wiring.Label("Name", r.transform, ""),
            developerNameText = Wiring.Label("Developer", r.transform, ""),
            closeButton = Button("CloseButton", "Close", r, canvas, "CloseNotification"),
            openButton = Button("OpenButton", "Open", r, canvas, "OpenNotification")
        };
        // The target's root starts hidden, as the interstitial targets' roots do.
        r.SetActive(false);
        return t;
    }

    static CrossPromoInterstitialTarget Interstitial(string name, CrossPromoCanvas canvas)
    {
        GameObject r = Wiring.Ui(name, canvas.transform);
        CrossPromoInterstitialTarget t = new CrossPromoInterstitialTarget
        {
            notificationRootGameObject = r,
            interstitialImage = Wiring.Ui<Image>("Interstitial", r.transform),
            appIconImage = Wiring.Ui<Image>("Icon", r.transform),
            appNameText = Wiring.Label("Name", r.transform, ""),
            developerNameText = Wiring.Label("Developer", r.transform, ""),
            closeButton = Button("CloseButton", "Close", r, canvas, "CloseNotification"),
            openButton = Button("OpenButton", "Open", r, canvas, "OpenNotification")
        };
        r.SetActive(false);
        return t;
    }

    // The scene's own listener on each button (the code adds and clears only its runtime ones).
    static Button Button(string name, string text, GameObject parent, CrossPromoCanvas canvas, string method)
    {
        // The button is built with no runtime listener, so clicks go only to the persistent one
        // added below.
        Button b = Wiring.Button(Wiring.Ui(name, parent.transform), null);
        Wiring.Label("Text", b.transform, text);
        b.onClick.AddPersistentListener(canvas, method);
        return b;
    }
}
