/*
 * Downloads and shows the cross-promo for the running app. A coroutine chain first fetches a
 * manager XML that maps bundle IDs to app descriptor URLs, then fetches the descriptor for this
 * app's identifier. Each document is saved under persistentDataPath and read back with
 * XmlSerializer into static fields. A static countdown decides whether this run shows. If it does,
 * LoadAppIcon downloads the images, builds sprites and passes a launch package to the canvas. Any
 * failed step logs and ends the chain.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Xml;
using System.IO;
using System.Xml.Serialization;
using UnityEngine;

namespace BraneNor.CrossPromo
{
    public class CrossPromoManager : MonoBehaviour
    {
        /// <summary>
        /// The base for the manager XML, icons, interstitial images and, in the canvas, videos. The
        /// app descriptor comes from its link's fullDirectory instead.
        /// </summary>
        public const string ftpStorageURL = "http://promo-storage.example/";
        public const string ftpCrossPromoBase = "cross-promo-manager.xml";
        /// <summary>
        /// Used both as the remote path under the storage URL and as the local file name under
        /// dataPath.
        /// </summary>
        public const string localCrossPromoManagerURL = "cross-promo-manager.xml";
        public const string localCrossPromoAppURL = "cross-promo-app.xml";
        public const string marketURLBase = "market://details?id=";

        // ~~~~~~~~~~~~~~~~~~~~~~~~~~~~ //
        public static CrossPromoApp currentCrossPromoApp;
        /// <summary>
        /// These are static, so every CrossPromoManager shares them and they outlast scene loads
        /// within the process.
        /// </summary>
        public static CrossPromoFtpManager currentCrossPromoFtpManager;
        public static FtpAppLink currentAppFtpLink;

        public CrossPromoCanvas crossPromoCanvas;

        public Coroutine xmlReplicationCoroutine;
        public Coroutine appIconLoadCoroutine;

        /// <summary>
        /// LoadAppIcon fills these before LaunchNotification packs them. The interstitial sprite is
        /// never set for video promos.
        /// </summary>
        public Sprite targetAppIconSprite, targetAppInterstitialSprite;

        public bool automaticStart = true;
        /// <summary>
        /// Counts the runs still to skip before the next show. It starts at 0 so the first run that
        /// reaches the countdown shows, and as a static field it lives only in memory.
        /// </summary>
        public static int showRateLeft = 0;

        // ~~~~~~~~~~~~~~~~~~~~~~~~~~~~ //
        public static string dataPath
        {
            get
            {
                // The trailing slash lets callers append a bare file name.
                return Application.persistentDataPath + "/";
            }
        }

        private void Start()
        {
            // Turn automaticStart off to start the chain yourself with RunCrossPromo.
            if (automaticStart)
                RunCrossPromo();
        }

        public void RunCrossPromo()
        {
            // Each call starts a new chain and overwrites the stored handle.
            xmlReplicationCoroutine = StartCoroutine(ReplicateCrossPromoPackage());
        }

        /// <summary>
        /// Writes a hand-built sample CrossPromoApp to sample.xml under Application.dataPath,
        /// showing the XML layout the loader reads. It is not part of the download chain.
        /// </summary>
        public void SaveXML()
        {
            // OpenOrCreate does not truncate, so the old file is deleted first; otherwise a
            // shorter document would leave trailing bytes from the old one.
            if (File.Exists(Application.dataPath + "/sample.xml"))
                File.Delete(Application.dataPath + "/sample.xml");

            FileStream file = new FileStream(Application.dataPath + "/sample.xml", FileMode.OpenOrCreate);
            XmlWriter xmlWriter = XmlWriter.Create(file,
                new XmlWriterSettings()
                {
                    Indent = true,
                    IndentChars = "  ",
                    NewLineChars = "\r\n",
                    NewLineHandling = NewLineHandling.Replace,
                    Encoding = System.Text.Encoding.UTF8
                });

            XmlSerializer i_xmlSerializer = new XmlSerializer(typeof(CrossPromoApp));

            CrossPromoApp v_cpp = new CrossPromoApp()
            {
                bundleID = "a.b.c",
                targetAppBundleID = "d.e.f",
                iconLocalPath = "AppIcons/stickman-backflip-killer-3-noviolance.png",
                name = "Stickman Backflip Killer 3",
                developer = "by BraneNorStudio",
                description = string.Empty,
                showRate = 3,

                crossPromoType = CrossPromoType.video,
                crossPromoOrientation = CrossPromoOrientation.vertical,
                crossPromoAttributes = new List<CrossPromoAttribute>()
                                { new CrossPromoAttribute()
                                {
                                    name = "video",
                                    value = "AppVideos/StickmanBackflipKiller3.mp4"
                                },
                                  new CrossPromoAttribute()
                                {
                                    name = "screenSize",
                                    value = "1280x720"
                                }
                                },
                closeDelay = 5.5f
            };

            i_xmlSerializer.Serialize(xmlWriter, v_cpp);

            // The writer closes before the stream so its buffered output reaches the file.
            xmlWriter.Close();
            file.Close();
        }

        /// <summary>
        /// Needs currentCrossPromoApp loaded and crossPromoCanvas assigned. The sprite fields are
        /// passed as they stand.
        /// </summary>
        public void LaunchNotification()
        {
            foreach (CrossPromoAttribute v_attr in currentCrossPromoApp.crossPromoAttributes)
            {
                Debug.Log(v_attr);
            }

            CrossPromoLaunchPackage v_package = new CrossPromoLaunchPackage()
            {
                app = currentCrossPromoApp,
                appIcon = targetAppIconSprite,
                interstitialSprite = targetAppInterstitialSprite,
            };

            crossPromoCanvas.LaunchNotification(v_package);
        }

        IEnumerator ReplicateCrossPromoPackage()
        {
            WWW www = new WWW(ftpStorageURL + localCrossPromoManagerURL);
            // Yields until the request finishes.
            yield return www;

            if (www.isDone && string.IsNullOrEmpty(www.error))
            {
                XmlDocument xmlDoc = new XmlDocument();
                // With no resolver, external resources referenced by the document are not fetched
                // while parsing.
                xmlDoc.XmlResolver = null;
                // Malformed XML throws here and ends the coroutine.
                xmlDoc.LoadXml(www.text);

                string localFileURL = dataPath + localCrossPromoManagerURL;
                if (File.Exists(localFileURL))
                    File.Delete(localFileURL);

                FileStream file = new FileStream(localFileURL, FileMode.OpenOrCreate);
                XmlWriter xmlWriter = XmlWriter.Create(file,
                    new XmlWriterSettings()
                    {
                        Indent = true,
                        IndentChars = "  ",
                        NewLineChars = "\r\n",
                        NewLineHandling = NewLineHandling.Replace,
                        Encoding = System.Text.Encoding.UTF8
                    });

                xmlDoc.Save(xmlWriter);
                xmlWriter.Close();

                file.Close();

                Debug.Log("Cross-promo manager replication completed!");

                // LoadCrossPromoPackage returns false when no link matches this app's identifier,
                // and the chain then stops without logging anything.
                if (LoadCrossPromoPackage())
                {
                    WWW appWWW = new WWW(currentAppFtpLink.fullDirectory);
                    yield return appWWW;

                    if (appWWW.isDone && string.IsNullOrEmpty(appWWW.error))
                    {
                        XmlDocument appXmlDoc = new XmlDocument();
                        appXmlDoc.XmlResolver = null;
                        appXmlDoc.LoadXml(appWWW.text);

                        string localAppFileURL = dataPath + localCrossPromoAppURL;
                        if (File.Exists(localAppFileURL))
                            File.Delete(localAppFileURL);

                        FileStream appFile = new FileStream(localAppFileURL, FileMode.OpenOrCreate);
                        XmlWriter appXmlWriter = XmlWriter.Create(appFile,
                            new XmlWriterSettings()
                            {
                                Indent = true,
                                IndentChars = "  ",
                                NewLineChars = "\r\n",
                                NewLineHandling = NewLineHandling.Replace,
                                Encoding = System.Text.Encoding.UTF8
                            });

                        appXmlDoc.Save(appXmlWriter);
                        appXmlWriter.Close();

                        appFile.Close();

                        Debug.Log("Cross-promo app replication completed!");

                        // Replaces the static app with the descriptor just saved.
                        LoadCrossPromoAppPackage();

                        if (currentCrossPromoApp != null)
                        {
                            // With showRate 3, the first run shows and sets the count to 3. The
                            // next three runs count down 3→2→1→0, and the fifth run shows again,
                            // so a show happens once every showRate + 1 runs.
                            if (showRateLeft == 0)
                            {
                                showRateLeft = currentCrossPromoApp.showRate;
                                // LoadAppIcon launches the notification once its images arrive.
                                appIconLoadCoroutine = StartCoroutine(LoadAppIcon());
                            }
                            else
                            {
                                showRateLeft--;
                            }
                        }
                    }
                    else
                    {
                        Debug.Log("App cross promo loading error!");
                    }
                }
            }
            else
            {
                Debug.Log("Error!");
            }
        }

        /// <summary>
        /// Reads the file written by ReplicateCrossPromoPackage. XmlSerializer throws if the root
        /// element does not match CrossPromoApp.
        /// </summary>
        public void LoadCrossPromoAppPackage()
        {
            XmlSerializer i_xmlSerializer = new XmlSerializer(typeof(CrossPromoApp));
            XmlReader i_xmlReader = XmlReader.Create(dataPath + localCrossPromoAppURL,
                new XmlReaderSettings() { IgnoreWhitespace = true });

            currentCrossPromoApp = (CrossPromoApp)i_xmlSerializer.Deserialize(i_xmlReader);

            i_xmlReader.Close();
        }

        public bool LoadCrossPromoPackage()
        {
            XmlSerializer i_xmlSerializer = new XmlSerializer(typeof(CrossPromoFtpManager));
            XmlReader i_xmlReader = XmlReader.Create(dataPath + localCrossPromoManagerURL,
                new XmlReaderSettings() { IgnoreWhitespace = true });

            currentCrossPromoFtpManager = (CrossPromoFtpManager)i_xmlSerializer.Deserialize(i_xmlReader);

            i_xmlReader.Close();

            // The first link whose appBundleID equals the running app's identifier wins, and later
            // duplicates are ignored.
            for (int i = 0; i < currentCrossPromoFtpManager.appsLinks.Count; i++)
            {
                if (currentCrossPromoFtpManager.appsLinks[i].appBundleID == Application.identifier)
                {
                    currentAppFtpLink = currentCrossPromoFtpManager.appsLinks[i];
                    return true;
                }
            }

            return false;
        }

        IEnumerator LoadAppIcon()
        {
            WWW www = new WWW(ftpStorageURL + currentCrossPromoApp.iconLocalPath);
            yield return www;

            if (www.isDone && string.IsNullOrEmpty(www.error))
            {
                Texture2D v_targetAppIconTexture = www.texture;
                // Pivot (1,0) is the sprite's bottom-right corner.
                targetAppIconSprite = Sprite.Create(
                    v_targetAppIconTexture,
                    new Rect(0,
                            0,
                            v_targetAppIconTexture.width,
                            v_targetAppIconTexture.height),
                    new Vector2(1, 0)
                    );

                // Interstitial promos also wait for the image named by their "interstitial"
                // attribute and launch only if it loads. A missing attribute makes GetAttribute
                // return null, which throws on .value.
                if (currentCrossPromoApp.crossPromoType == CrossPromoType.interstitial)
                {
                    WWW interstitialWWW = new WWW(ftpStorageURL + currentCrossPromoApp.GetAttribute("interstitial").value);
                    yield return interstitialWWW;

                    if (interstitialWWW.isDone && string.IsNullOrEmpty(interstitialWWW.error))
                    {
                        Texture2D v_targetAppInterstitialTexture = interstitialWWW.texture;
                        targetAppInterstitialSprite = Sprite.Create(
                            v_targetAppInterstitialTexture,
                            new Rect(0,
                                0,
                                v_targetAppInterstitialTexture.width,
                                v_targetAppInterstitialTexture.height),
                            Vector2.one / 2
                        );

                        LaunchNotification();
                    }
                    else
                    {
                        Debug.Log("Failed load interstitial!");
                    }
                }
                else if(currentCrossPromoApp.crossPromoType == CrossPromoType.video)
                {
                    // Video promos launch at once, since the canvas streams the clip itself. A
                    // type that is neither video nor interstitial never launches.
                    LaunchNotification();
                }
            }
            else
            {
                Debug.Log("Failed load image!");
            }
        }
    }
}
