/*
 * Shows a cross-promo notification for a launch package. LaunchNotification uses the package type
 * to choose the video or interstitial path, and its orientation to choose which inspector target
 * to draw into. The chosen target gets the app icon, name and developer, and open and close
 * handlers that fade the panel out; open also sends the user to the store page through an Android
 * intent. The video path mutes other scene audio first, streams the clip and may rescale its
 * renderer. Volumes saved while muting stay recorded until UnmuteSounds or CloseNotification puts
 * them back.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using UnityEngine.Video;

namespace BraneNor.CrossPromo
{
    public class CrossPromoCanvas : MonoBehaviour
    {
        public CrossPromoManager manager;

        /// <summary>
        /// The package last passed to LaunchNotification. The button handlers read it when clicked,
        /// not when they are registered.
        /// </summary>
        public CrossPromoLaunchPackage package;

        [Header("Video targets")]
        public CrossPromoVideoTarget horizontalVideoTarget;
        public CrossPromoVideoTarget verticalVideoTarget;

        [Header("Interstitial targets")]
        public CrossPromoInterstitialTarget horizontalInterstitialTarget;
        public CrossPromoInterstitialTarget verticalInterstitialTarget;

        [Header("Audio")]
        public AudioSource[] muteExceptions;

        // ~~~~~~~~~~~~~~~~~~~~~~~~~~~~ //
        private Dictionary<AudioSource, float> mutedAudioSources = new Dictionary<AudioSource, float>();
        /// <summary>
        /// LaunchNotification sets these from the package orientation. If the orientation matches
        /// neither case, the previously chosen target stays in place, or null on the first launch.
        /// </summary>
        private CrossPromoVideoTarget currentVideoTarget;
        private CrossPromoInterstitialTarget currentInterstitialTarget;

        // ~~~~~~~~~~~~~~~~~~~~~~~~~~~~ //
        #region Main
        public void CloseNotification()
        {
            // Puts back the volumes saved by the last MuteSounds call. Nothing here hides the
            // panel itself.
            UnmuteSounds();
        }

        public void OpenNotification()
        {

        }

        /// <summary>
        /// A type other than video or interstitial does nothing beyond storing the package.
        /// </summary>
        public void LaunchNotification(CrossPromoLaunchPackage _package)
        {
            package = _package;

            if (package.app.crossPromoType == CrossPromoType.video)
            {
                if (package.app.crossPromoOrientation == CrossPromoOrientation.horizontal)
                {
                    currentVideoTarget = horizontalVideoTarget;
                }
                else if (package.app.crossPromoOrientation == CrossPromoOrientation.vertical)
                {
                    currentVideoTarget = verticalVideoTarget;
                }

                // Must run after the target is picked, because LaunchVideoNotification reads
                // currentVideoTarget directly.
                LaunchVideoNotification();
            }
            else if (package.app.crossPromoType == CrossPromoType.interstitial)
            {
                if (package.app.crossPromoOrientation == CrossPromoOrientation.horizontal)
                {
                    currentInterstitialTarget = horizontalInterstitialTarget;
                }
                else if (package.app.crossPromoOrientation == CrossPromoOrientation.vertical)
                {
                    currentInterstitialTarget = verticalInterstitialTarget;
                }

                LaunchInterstitialNotification();
            }
        }

        public void LaunchVideoNotification()
        {
            // Only the video path mutes audio.
            MuteSounds(muteExceptions);

            // Set notification active
            FadeNotification(true, currentVideoTarget.notificationRootGameObject);

            // Update icon, app name
            currentVideoTarget.appIconImage.sprite = package.appIcon;
            currentVideoTarget.appNameText.text = package.app.name;
            currentVideoTarget.developerNameText.text = package.app.developer;

            // Update button click effect
            currentVideoTarget.openButton.onClick.RemoveAllListeners();
            currentVideoTarget.openButton.onClick.AddListener(() =>
            {
                FadeNotification(false, currentVideoTarget.notificationRootGameObject);
                currentVideoTarget.videoPlayer.Stop();
                OpenURI(CrossPromoManager.marketURLBase + package.app.targetAppBundleID);
            });
            currentVideoTarget.closeButton.onClick.RemoveAllListeners();
            currentVideoTarget.closeButton.onClick.AddListener(() =>
            {
                FadeNotification(false, currentVideoTarget.notificationRootGameObject);
                currentVideoTarget.videoPlayer.Stop();
            });

            // Play video
            currentVideoTarget.videoPlayer.url = CrossPromoManager.ftpStorageURL + package.app.GetAttribute("video").value;
            // The URL is the storage base plus the "video" attribute path. GetAttribute returns
            // null when no attribute has that name, so the line above throws for a package without
            // one.
            currentVideoTarget.videoPlayer.Play();

            // Rescale video renderer
            if (package.app.GetAttribute("videoOrientation") != null && package.app.GetAttribute("videoSize") != null)
            {
                // videoSize must read WIDTHxHEIGHT, or int.Parse throws; "1280x720" gives width
                // 1280 and height 720.
                string v_videoLocalizedOrientation = package.app.GetAttribute("videoOrientation").value;
                string v_videoSourceScreenSize = package.app.GetAttribute("videoSize").value;
                int v_videoWidth = int.Parse(v_videoSourceScreenSize.Split('x')[0]);
                int v_videoHeight = int.Parse(v_videoSourceScreenSize.Split('x')[1]);

                RectTransform v_rt = currentVideoTarget.videoRenderer.GetComponent<RectTransform>();

                if (package.app.crossPromoOrientation == CrossPromoOrientation.horizontal)
                {
                    if (v_videoLocalizedOrientation == "vertical")
                    {
                        Vector3 v_targetScale = v_rt.localScale;

                        // A vertical clip in a horizontal frame widens x by (height/width)
                        // squared: "720x1280" gives (1280/720)^2 ≈ 3.16. The factor multiplies
                        // whatever scale the renderer already has rather than setting it.
                        v_targetScale.x *= Mathf.Pow((float)v_videoHeight / v_videoWidth, 2);

                        v_rt.localScale = v_targetScale;
                    }
                }
                else if (package.app.crossPromoOrientation == CrossPromoOrientation.vertical)
                {
                    if (v_videoLocalizedOrientation == "horizontal")
                    {
                        Vector3 v_targetScale = v_rt.localScale;

                        // A horizontal clip in a vertical frame scales y by the same squared
                        // ratio: "1280x720" gives (720/1280)^2 ≈ 0.32.
                        v_targetScale.y *= Mathf.Pow((float)v_videoHeight / v_videoWidth, 2);

                        v_rt.localScale = v_targetScale;
                    }
                }
            }
        }

        /// <summary>
        /// Writes each saved volume back and empties the record, so a second call changes nothing.
        /// </summary>
        public void UnmuteSounds()
        {
            foreach (KeyValuePair<AudioSource, float> v_kvp in mutedAudioSources)
            {
                v_kvp.Key.volume = v_kvp.Value;
            }

            mutedAudioSources.Clear();
        }

        public void MuteSounds(AudioSource[] exceptions)
        {
            // Restoring first means the saved volumes are the real ones, not the zeros from an
            // earlier mute. It also keeps Dictionary.Add from throwing on a source that is already
            // recorded.
            UnmuteSounds();

            // FindObjectsOfType returns only active sources, so a source created or enabled later
            // is not muted.
            AudioSource[] v_as = FindObjectsOfType<AudioSource>();
            List<AudioSource> v_finalSources = new List<AudioSource>();

            for (int i = 0; i < v_as.Length; i++)
            {
                bool v_findFlag = false;

                for (int j = 0; j < exceptions.Length; j++)
                {
                    // This is Unity object equality, so only the very same component counts as an
                    // exception.
                    if (v_as[i] == exceptions[j])
                    {
                        v_findFlag = true;
                        break;
                    }
                }

                if (!v_findFlag)
                {
                    mutedAudioSources.Add(v_as[i], v_as[i].volume);
                    v_as[i].volume = 0;
                }
            }
        }
        #endregion

        #region Interstitial

        /// <summary>
        /// Expects currentInterstitialTarget to be set by LaunchNotification and
        /// package.interstitialSprite to be already loaded. Unlike the video path, it leaves scene
        /// audio as it is and plays nothing.
        /// </summary>
        public void LaunchInterstitialNotification()
        {
            // Set notification active
            FadeNotification(true, currentInterstitialTarget.notificationRootGameObject);

            // Update icon, app name
            currentInterstitialTarget.appIconImage.sprite = this.package.appIcon;
            currentInterstitialTarget.appNameText.text = this.package.app.name;
            currentInterstitialTarget.developerNameText.text = this.package.app.developer;

            // Update button click effect
            currentInterstitialTarget.openButton.onClick.RemoveAllListeners();
            // Open hides the panel and opens the store link; close only hides it. Old listeners
            // are dropped first so each click runs one handler.
            currentInterstitialTarget.openButton.onClick.AddListener(() =>
            {
                FadeNotification(false, currentInterstitialTarget.notificationRootGameObject);
                OpenURI(CrossPromoManager.marketURLBase + package.app.targetAppBundleID);
            });
            currentInterstitialTarget.closeButton.onClick.RemoveAllListeners();
            currentInterstitialTarget.closeButton.onClick.AddListener(() =>
            {
                FadeNotification(false, currentInterstitialTarget.notificationRootGameObject);
            });

            // Update interstitial image
            currentInterstitialTarget.interstitialImage.sprite = package.interstitialSprite;
        }

        /// <summary>
        /// Showing fades the root from alpha 0 to 1 with activateRoot true. Hiding fades it from 1
        /// to 0 with activateRoot false, and both take 0.6 seconds.
        /// </summary>
        public void FadeNotification(bool active, GameObject target)
        {
            UIFader.instance.Fade(new FadeSettings()
            {
                fadeGroupRoot = target,
                startAlpha = active ? 0 : 1,
                endAlpha = active ? 1 : 0,
                fadeTime = active ? 0.6f : 0.6f,
                fadeExceptions = null,
                activateRoot = active,
            });
        }
        #endregion

        #region Web
        public void OpenURI(string url)
        {
            AndroidJavaClass uriClass = new AndroidJavaClass("android.net.Uri");
            AndroidJavaObject uriObject = uriClass.CallStatic<AndroidJavaObject>("parse", url);
            AndroidJavaClass intentClass = new AndroidJavaClass("android.content.Intent");
            AndroidJavaObject intentObject =
                new AndroidJavaObject("android.content.Intent",
                    intentClass.GetStatic<string>("ACTION_VIEW"),
                    uriObject);
            AndroidJavaClass unity = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
            AndroidJavaObject currentActivity = unity.GetStatic<AndroidJavaObject>("currentActivity");
            currentActivity.Call("startActivity", intentObject);
        }
        #endregion
    }

    /// <summary>
    /// Inspector-assigned UI references for one orientation of the interstitial panel.
    /// </summary>
    [Serializable]
    public class CrossPromoInterstitialTarget
    {
        public Image interstitialImage;
        public Image appIconImage;
        public Text appNameText;
        public Text developerNameText;
        public Button closeButton;
        public Button openButton;

        public GameObject notificationRootGameObject;
    }

    /// <summary>
    /// The same set for the video panel, plus the player and the RectTransform that
    /// LaunchVideoNotification rescales.
    /// </summary>
    [Serializable]
    public class CrossPromoVideoTarget
    {
        public VideoPlayer videoPlayer;
        public Image appIconImage;
        public Text appNameText;
        public Text developerNameText;
        public Button closeButton;
        public Button openButton;

        public GameObject notificationRootGameObject;

        public RectTransform videoRenderer;
    }

    /// <summary>
    /// Carries the app descriptor and its downloaded sprites from the manager to the canvas in one
    /// call.
    /// </summary>
    public class CrossPromoLaunchPackage
    {
        public CrossPromoApp app;
        public Sprite appIcon, interstitialSprite;
    }
}
