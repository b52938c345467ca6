// A plain stand-in for the Unity engine, not the engine: Application (scene loading by registration), Time, Screen, Debug.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;

namespace UnityEngine
{
    public enum SystemLanguage { English, French, German, Italian, Spanish, Unknown }
    public static class SleepTimeout { public const int NeverSleep = -1; public const int SystemSetting = -2; }

    public class AsyncOperation : YieldInstruction
    {
        internal bool m_Done;
        public bool isDone => m_Done;
        public float progress => m_Done ? 1f : 0f;
    }

    public static class Application
    {
        static string s_PersistentDataPath;
        static readonly Dictionary<string, Action> s_Scenes = new Dictionary<string, Action>();
        sealed class PendingLoad { public string Name; public bool Additive, Sync; public AsyncOperation Op; }
        static readonly List<PendingLoad> s_Pending = new List<PendingLoad>();

        /// <summary>Set by Quit().</summary>
        public static bool isQuitRequested { get; private set; }
        public static void Quit() { isQuitRequested = true; }

        /// <summary>Settable; default: environment variable PERSISTENT_DATA_PATH, else a folder under the system temp dir (created).</summary>
        public static string persistentDataPath
        {
            get
            {
                if (s_PersistentDataPath == null)
                {
                    string env = Environment.GetEnvironmentVariable("PERSISTENT_DATA_PATH");
                    s_PersistentDataPath = !string.IsNullOrEmpty(env) ? env : Path.Combine(Path.GetTempPath(), "UnityStandIn", "persistent");
                }
                try { Directory.CreateDirectory(s_PersistentDataPath); } catch { }
                return s_PersistentDataPath;
            }
            set => s_PersistentDataPath = value;
        }
        /// <summary>From CultureInfo.CurrentCulture: fr, en, it, es, de; anything else gives English.</summary>
        public static SystemLanguage systemLanguage
        {
            get
            {
                switch (CultureInfo.CurrentCulture.TwoLetterISOLanguageName)
                {
                    case "fr": return SystemLanguage.French;
                    case "it": return SystemLanguage.Italian;
                    case "es": return SystemLanguage.Spanish;
                    case "de": return SystemLanguage.German;
                    default: return SystemLanguage.English;
                }
            }
        }
        // ---- scenes ----
        /// <summary>Registers the code that builds a scene (it creates the scene's objects, the root one named after the scene).</summary>
        public static void RegisterScene(string name, Action build)
        {
            s_Scenes[name] = build;
        }
        /// <summary>Built at the end of the frame (at once outside a frame).</summary>
        public static void LoadLevelAdditive(string name) => Request(name, true, true);
        /// <summary>Built at the start of the next frame, when the operation is done; null for a scene not registered.</summary>
        public static AsyncOperation LoadLevelAsync(string name) => Request(name, false, false);
        public static AsyncOperation LoadLevelAdditiveAsync(string name) => Request(name, true, false);

        static AsyncOperation Request(string name, bool additive, bool sync)
        {
            if (name == null || !s_Scenes.ContainsKey(name))
            {
                Debug.LogError("Level '" + name + "' (-1) couldn't be loaded because it has not been added to the build settings.\n" +
                               "To add a level to the build settings use the menu File->Build Settings...");
                return null;
            }
            var p = new PendingLoad { Name = name, Additive = additive, Sync = sync, Op = sync ? null : new AsyncOperation() };
            if (sync && !Engine.InFrame) { Build(p); return null; }
            s_Pending.Add(p);
            return p.Op;
        }

        /// <summary>Called by the frame loop: at the start of a frame for async loads, at its end for the plain ones.</summary>
        internal static void ProcessPendingLoads(bool endOfFrame)
        {
            var todo = s_Pending.Where(p => endOfFrame ? p.Sync : !p.Sync).ToList();
            foreach (PendingLoad p in todo) { s_Pending.Remove(p); Build(p); }
        }

        static void Build(PendingLoad p)
        {
            if (!p.Additive)
            {
                foreach (GameObject go in GameObject.s_All.ToArray())
                    if (!go.m_Destroyed && go.transform.parent == null ) Engine.DestroyNow(go);
            }
            try { s_Scenes[p.Name](); }
            catch (Exception ex) { Engine.ReportException(ex); }
            if (p.Op != null) p.Op.m_Done = true;
        }

        internal static void Reset()
        {
            s_Scenes.Clear(); s_Pending.Clear();
            isQuitRequested = false;
        }
    }

    public static class Time
    {
        internal static double s_Time;
        static float s_TimeScale = 1f;
        /// <summary>The simulated duration of one frame, in seconds (settable; default 1/30).</summary>
        public static float fixedFrameStep { get; set; } = 1f / 30f;
        public static float time => (float)s_Time;
        public static float deltaTime { get; private set; }
        public static float timeScale { get => s_TimeScale; set => s_TimeScale = Math.Max(0f, value); }
        public static int frameCount { get; private set; }

        internal static void BeginFrame()
        {
            frameCount++;
            deltaTime = fixedFrameStep * s_TimeScale;
            s_Time += deltaTime;
        }
        internal static void Reset() { s_Time = 0; s_TimeScale = 1f; deltaTime = 0; frameCount = 0; }
    }

    public static class Screen
    {
        /// <summary>Settable (default 1280).</summary>
        public static int width { get; set; } = 1280;
        /// <summary>Settable (default 800).</summary>
        public static int height { get; set; } = 800;
        public static bool autorotateToLandscapeLeft { get; set; } = true;
        public static bool autorotateToLandscapeRight { get; set; } = true;
        public static int sleepTimeout { get; set; } = SleepTimeout.SystemSetting;
        internal static void Reset() { width = 1280; height = 800; }
    }

    public static class Debug
    {
        public static void Log(object message) => Console.WriteLine(message);
        public static void LogWarning(object message) => Console.WriteLine("Warning: " + message);
        public static void LogError(object message) => Console.WriteLine("Error: " + message);
        public static void LogException(Exception exception) => Console.WriteLine("Exception: " + exception);
    }
}
