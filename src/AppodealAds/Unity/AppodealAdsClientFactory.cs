/*
 * Hands out the ads client implementation; the factory method builds the Android client whatever
 * the platform.
 */
using AppodealAds.Unity.Android;
using AppodealAds.Unity.Common;
using AppodealAds.Unity.IOS;
using UnityEngine;

namespace AppodealAds.Unity
{
    internal class AppodealAdsClientFactory
    {
        internal static IAppodealAdsClient GetAppodealAdsClient()
        {
            return new AndroidAppodealClient();
        }
    }
}
