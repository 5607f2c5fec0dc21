/*
 * Holds the data shapes XmlSerializer fills from the downloaded XML: a link list that maps bundle
 * IDs to descriptor URLs, and the app descriptor with its free-form name/value attributes.
 */
using System;
using System.Collections.Generic;

namespace BraneNor.CrossPromo
{
    [Serializable]
    public class CrossPromoApp
    {
        public string bundleID;
        public string targetAppBundleID;
        public string iconLocalPath;
        public string name;
        public string developer;
        public string description;
        /// <summary>
        /// The number of runs skipped between shows, used by the manager's countdown.
        /// </summary>
        public int showRate;

        public CrossPromoType crossPromoType;
        public CrossPromoOrientation crossPromoOrientation;
        public float closeDelay;

        public List<CrossPromoAttribute> crossPromoAttributes;

        /// <summary>
        /// Scans the list in order with case-sensitive string equality. The first match wins, and
        /// null means no attribute has that name.
        /// </summary>
        public CrossPromoAttribute GetAttribute(string name)
        {
            for (int i = 0; i < crossPromoAttributes.Count; i++)
            {
                if (crossPromoAttributes[i].name == name)
                    return crossPromoAttributes[i];
            }

            return null;
        }
    }

    [Serializable]
    public class CrossPromoAppPackage
    {
        public List<CrossPromoApp> apps;
    }

    [Serializable]
    public class CrossPromoAttribute
    {
        public string name;
        public string value;
    }

    [Serializable]
    public class CrossPromoFtpManager
    {
        /// <summary>
        /// Searched in order for the entry whose appBundleID matches the running app.
        /// </summary>
        public List<FtpAppLink> appsLinks;
    }

    [Serializable]
    public class FtpAppLink
    {
        public string appBundleID;
        public string fullDirectory;
    }
}
