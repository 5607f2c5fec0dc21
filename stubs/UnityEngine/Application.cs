// Stand-in for UnityEngine (engine not available here): Application, Screen and Debug logging.
using System;
using System.IO;

namespace UnityEngine
{
    public enum LogType
    {
        Error,
        Assert,
        Warning,
        Log,
        Exception
    }

    public static class Application
    {
        public delegate void LogCallback(string condition, string stackTrace, LogType type);

        public static event LogCallback logMessageReceived;

        /// <summary>
        /// These are fixed values: Unity's isPlaying is false in the editor outside play mode, but
        /// here it is always true, and isEditor is always false.
        /// </summary>
        public static bool isPlaying { get { return true; } }
        public static bool isEditor { get { return false; } }
        public static string identifier { get; set; } = "com.stickman.stunts";

        // Folder from the GAME_DATA_DIR setting, else "Program" in the user's local application data.
        public static string persistentDataPath
        {
            get
            {
                string dir = Environment.GetEnvironmentVariable("GAME_DATA_DIR");
                if (string.IsNullOrEmpty(dir))
                {
                    dir = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "Program");
                }
                Directory.CreateDirectory(dir);
                return dir;
            }
        }

        /// <summary>
        /// Here this is the same folder as persistentDataPath, whereas in Unity dataPath points at
        /// the game's own data folder, apart from it.
        /// </summary>
        public static string dataPath { get { return persistentDataPath; } }

        internal static void Report(string message, string stackTrace, LogType type)
        {
            LogCallback handler = logMessageReceived;
            if (handler != null) handler(message, stackTrace, type);
        }

        internal static void ClearLogHandlers() { logMessageReceived = null; }
    }

    public static class Screen
    {
        public static int width { get; set; } = 1920;
        public static int height { get; set; } = 1080;
    }

    public static class Debug
    {
        public static void Log(object message) { Write(Console.Out, message, LogType.Log, ""); }
        public static void Log(object message, Object context) { Log(message); }
        public static void LogWarning(object message) { Write(Console.Error, message, LogType.Warning, "Warning: "); }
        public static void LogWarning(object message, Object context) { LogWarning(message); }
        public static void LogError(object message) { Write(Console.Error, message, LogType.Error, "Error: "); }
        public static void LogError(object message, Object context) { LogError(message); }

        public static void LogException(Exception exception)
        {
            Console.Error.WriteLine("Exception: " + exception);
            Application.Report(exception.GetType().Name + ": " + exception.Message, exception.StackTrace ?? "", LogType.Exception);
        }

        public static void Break() { }

        static void Write(System.IO.TextWriter to, object message, LogType type, string prefix)
        {
            string text = message == null ? "Null" : message.ToString();
            to.WriteLine(prefix + text);
            // Every Debug.Log, LogWarning and LogError reports an empty stack trace here, where
            // Unity's log callback normally receives one.
            Application.Report(text, "", type);
        }
    }
}
