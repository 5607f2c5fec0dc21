/*
 * Opens a URL on Android by parsing it into an android.net.Uri, wrapping it in an ACTION_VIEW
 * Intent and starting that intent from Unity's current activity. This relies on the Android Java
 * bridge, so it only works on Android.
 */
using UnityEngine;

public static class URIOpener
{
    public static void OpenURI(string url)
    {
        var uriClass = new AndroidJavaClass("android.net.Uri");
        AndroidJavaObject uriObject = uriClass.CallStatic<AndroidJavaObject>("parse", url);
        var intentClass = new AndroidJavaClass("android.content.Intent");
        var intent = new AndroidJavaObject("android.content.Intent", new object[] { intentClass.GetStatic<string>("ACTION_VIEW"), uriObject });
        var unityPlayerClass = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
        var currentActivity = unityPlayerClass.GetStatic<AndroidJavaObject>("currentActivity");
        currentActivity.Call("startActivity", intent);
    }
}
