// Stand-in for the studio's ad manager (ValdatixUtils.Monetization); the ad service is not rebuilt: no ad is ever shown,
// and a rewarded request answers that no video was watched unless a test's own call says otherwise.
using System;
using UnityEngine;

namespace ValdatixUtils.Monetization
{
    public enum RewardedResult
    {
        complete, skipped, failed
    }

    public class InterstitialParams
    {
    }

    public class RewardedParams
    {
        public string placement;
        public Action<RewardedResult> callback;
    }

    public class AdManager : MonoBehaviour
    {
        public static int interstitialRequests;

        // What a rewarded request answers: that no video was watched, unless a test's own call sets it.
        public static RewardedResult rewardedResultForTests = RewardedResult.failed;

        private static AdManager _instance;

        static AdManager()
        {
            Engine.OnReset += () =>
            {
                interstitialRequests = 0;
                rewardedResultForTests = RewardedResult.failed;
                _instance = null;
            };
        }

        // The one placed in a scene, else a kept hidden one made on first use.
        public static AdManager instance
        {
            get
            {
                if (_instance == null)
                {
                    GameObject go = new GameObject("AdManager");
                    go.hideFlags = HideFlags.HideInHierarchy;
                    DontDestroyOnLoad(go);
                    _instance = go.AddComponent<AdManager>();
                }
                return _instance;
            }
        }

        private void Awake()
        {
            if (_instance == null)
            {
                _instance = this;
            }
        }

        public void ShowInterstitial(InterstitialParams p)
        {
            interstitialRequests++;
        }

        public void ShowRewarded(RewardedParams p)
        {
            if (p.callback != null)
            {
                p.callback(rewardedResultForTests);
            }
        }
    }
}
