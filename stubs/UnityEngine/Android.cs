// Stand-in for UnityEngine (engine not available here): Android JNI classes; this is not Android, so starting an activity only logs the address it would open.
using System.Linq;

namespace UnityEngine
{
    public class AndroidJavaObject
    {
        internal readonly string className;
        internal readonly object[] args;

        public AndroidJavaObject(string className, params object[] args)
        {
            this.className = className;
            this.args = args ?? new object[0];
        }

        /// <summary>
        /// Unlike Unity, which invokes the named Java method through JNI, this stub runs nothing,
        /// and startActivity only logs the first Uri string found in its arguments.
        /// </summary>
        public void Call(string methodName, params object[] args)
        {
            if (methodName == "startActivity")
            {
                Debug.Log("Opening URL: " + FindUri(args));
            }
        }

        static string FindUri(object[] args)
        {
            foreach (AndroidJavaObject o in args.OfType<AndroidJavaObject>())
            {
                string s = o.className == "android.net.Uri" ? o.args.OfType<string>().FirstOrDefault() : FindUri(o.args);
                if (s != null)
                {
                    return s;
                }
            }
            return null;
        }
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className) : base(className)
        {
        }

        // Uri.parse(url) gives a Uri object holding the url.
        public T CallStatic<T>(string methodName, params object[] args)
        {
            return typeof(T) == typeof(AndroidJavaObject) ? (T)(object)new AndroidJavaObject(className, args) : default(T);
        }

        public T GetStatic<T>(string fieldName)
        {
            if (typeof(T) == typeof(string))
            {
                return (T)(object)(fieldName == "ACTION_VIEW" ? "android.intent.action.VIEW" : fieldName);
            }
            return typeof(T) == typeof(AndroidJavaObject) ? (T)(object)new AndroidJavaObject(className + "." + fieldName) : default(T);
        }
    }
}
