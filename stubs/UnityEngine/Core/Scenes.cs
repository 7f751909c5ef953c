// Stands in for Unity's SceneManagement (Scene, SceneManager, LoadSceneMode); scenes have no files, the host builds them.
using System.Collections.Generic;
using UnityEngine.Events;
using UnityEngine.StandIn;

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode { Single = 0, Additive = 1 }

    public struct Scene
    {
        readonly int m_Handle;
        internal Scene(int handle) { m_Handle = handle; }
        public int handle => m_Handle;
        public string name => SceneManager.Info(m_Handle).name;
        /// <summary>
        /// buildIndex is the order in which a scene name was first loaded here, not its Build
        /// Settings position as in Unity: the unnamed startup scene is 0, then loading "A" and "B"
        /// gives 1 and 2, and reloading "A" gives 1 again.
        /// </summary>
        public int buildIndex => SceneManager.Info(m_Handle).index;
        public bool isLoaded => m_Handle != 0 && SceneManager.IsLoaded(m_Handle);
        public bool IsValid() => m_Handle != 0;
        public int rootCount => GetRootGameObjects().Length;
        public GameObject[] GetRootGameObjects()
        {
            var l = new List<GameObject>();
            foreach (var go in Engine.SceneObjects()) if (go.transform.parent == null && go.m_SceneHandle == m_Handle) l.Add(go);
            return l.ToArray();
        }
        public static bool operator ==(Scene a, Scene b) => a.m_Handle == b.m_Handle;
        public static bool operator !=(Scene a, Scene b) => a.m_Handle != b.m_Handle;
        public override bool Equals(object o) => o is Scene s && s.m_Handle == m_Handle;
        public override int GetHashCode() => m_Handle;
    }

    public static class SceneManager
    {
        internal const int DontDestroyHandle = 1;
        static readonly Dictionary<int, (string name, int index)> s_Scenes = new Dictionary<int, (string, int)>();
        static readonly List<string> s_Names = new List<string>();
        static readonly HashSet<int> s_Loaded = new HashSet<int>();
        static int s_NextHandle;
        static string s_Pending;
        static LoadSceneMode s_PendingMode;
        internal static int ActiveHandle { get; private set; }

        public static event UnityAction<Scene, LoadSceneMode> sceneLoaded;

        static SceneManager() { Reset(); }

        internal static (string name, int index) Info(int handle) => s_Scenes.TryGetValue(handle, out var i) ? i : (null, -1);
        internal static bool IsLoaded(int handle) => s_Loaded.Contains(handle);

        internal static void Reset()
        {
            s_Scenes.Clear(); s_Names.Clear(); s_Loaded.Clear();
            s_Pending = null; sceneLoaded = null;
            s_Scenes[DontDestroyHandle] = ("DontDestroyOnLoad", -1);
            s_Loaded.Add(DontDestroyHandle);
            s_NextHandle = 2;
            ActiveHandle = NewScene("");
        }

        static int NewScene(string name)
        {
            int index = s_Names.IndexOf(name);
            if (index < 0) { index = s_Names.Count; s_Names.Add(name); }
            int h = s_NextHandle++;
            s_Scenes[h] = (name, index);
            s_Loaded.Add(h);
            return h;
        }

        public static int sceneCount => s_Loaded.Count - 1;
        public static Scene GetActiveScene() => new Scene(ActiveHandle);
        public static void LoadScene(string sceneName) => LoadScene(sceneName, LoadSceneMode.Single);
        // Applied at the end of the frame, as in Unity.
        public static void LoadScene(string sceneName, LoadSceneMode mode) { s_Pending = sceneName; s_PendingMode = mode; }

        internal static void ApplyPendingLoad()
        {
            // Any scene name is accepted here, whereas Unity logs an error for a scene that is not
            // in Build Settings.
            if (s_Pending == null) return;
            string name = s_Pending;
            LoadSceneMode mode = s_PendingMode;
            s_Pending = null;
            if (mode == LoadSceneMode.Single)
            {
                foreach (var go in Engine.SceneObjects())
                    if (go.transform.parent == null && go.m_SceneHandle != DontDestroyHandle) Engine.DestroyNow(go);
                foreach (var h in new List<int>(s_Loaded)) if (h != DontDestroyHandle) s_Loaded.Remove(h);
            }
            int handle = NewScene(name);
            if (mode == LoadSceneMode.Single)
            {
                ActiveHandle = handle;
                Time.s_LevelLoadTime = Time.s_Time;
            }
            int prev = ActiveHandle;
            ActiveHandle = handle;
            try { Engine.Loading(() => Engine.BuildScene?.Invoke(name)); }
            finally { ActiveHandle = mode == LoadSceneMode.Single ? handle : prev; }
            sceneLoaded?.Invoke(new Scene(handle), mode);
        }
    }
}
