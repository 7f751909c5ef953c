// Host-side API of the stand-in engine (not Unity's): runs frames, message order, Destroy, Invoke, scene loading.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine.SceneManagement;

namespace UnityEngine.StandIn
{
    public static class Engine
    {
        // Folder that Resources.Load reads: src/Resources found upward from the current or the app base directory.
        public static string ResourcesPath { get; set; } = FindResources();
        // Builds the named scene's objects (called by scene loads inside Loading).
        public static Action<string> BuildScene { get; set; }
        // The device's language as the host sets it; null reads the process's UI culture.
        public static SystemLanguage? SystemLanguage { get; set; }

        internal static readonly List<GameObject> s_Objects = new List<GameObject>();
        internal static readonly List<MonoBehaviour> s_Behaviours = new List<MonoBehaviour>();
        internal static readonly List<Coroutine> s_Coroutines = new List<Coroutine>();
        internal static readonly List<Object> s_Assets = new List<Object>();
        internal static int s_FixedSteps;
        internal static bool s_AssetCreation;
        static readonly List<MonoBehaviour> s_PendingStart = new List<MonoBehaviour>();
        static readonly List<(Object obj, float due)> s_PendingDestroy = new List<(Object, float)>();
        static readonly List<Invocation> s_Invokes = new List<Invocation>();
        static readonly List<Component> s_Deferred = new List<Component>();
        static readonly HashSet<Component> s_DeferredSet = new HashSet<Component>();
        static int s_LoadingDepth;

        sealed class Invocation { public MonoBehaviour mb; public string name; public System.Reflection.MethodInfo method; public float due, repeat; public bool cancelled; }

        static string FindResources()
        {
            foreach (var start in new[] { Directory.GetCurrentDirectory(), AppContext.BaseDirectory })
                for (var d = new DirectoryInfo(start); d != null; d = d.Parent)
                {
                    string p = Path.Combine(d.FullName, "src", "Resources");
                    if (Directory.Exists(p)) return p;
                }
            return Path.Combine(Directory.GetCurrentDirectory(), "src", "Resources");
        }

        // ---- host API ----

        // Runs build with Awake/OnEnable deferred, then wakes each component created, in creation order.
        public static void Loading(Action build)
        {
            s_LoadingDepth++;
            try { build(); }
            finally
            {
                if (--s_LoadingDepth == 0)
                {
                    var l = s_Deferred.ToArray();
                    s_Deferred.Clear(); s_DeferredSet.Clear();
                    foreach (var c in l) Wake(c);
                }
            }
        }

        // Runs one frame.
        public static void Step(float deltaTime)
        {
            Time.Advance(deltaTime);
            RunStarts();
            while (Time.s_FixedTime + Time.fixedDeltaTime <= Time.s_Time + 1E-6)
            {
                Time.s_FixedTime += Time.fixedDeltaTime;
                Time.s_InFixed = true;
                s_FixedSteps++;
                try
                {
                    foreach (var mb in s_Behaviours.ToArray()) if (Ready(mb)) Messages.Call(mb, Messages.Of(mb).FixedUpdate);
                    Physics.StandInFixedStep();
                    Coroutine.Resume(Coroutine.Wait.FixedUpdate);
                }
                finally { Time.s_InFixed = false; }
            }
            RunStarts();
            foreach (var mb in s_Behaviours.ToArray()) if (Ready(mb)) Messages.Call(mb, Messages.Of(mb).Update);
            Coroutine.Resume(Coroutine.Wait.Frame);
            RunInvokes();
            // The animation update's IK pass: OnAnimatorIK(layer 0) on the scripts beside each running Animator.
            foreach (var mb in s_Behaviours.ToArray())
                if (Ready(mb) && Messages.Of(mb).OnAnimatorIK is { } ik && mb.TryGetComponent(out Animator a) && a.isActiveAndEnabled)
                    Messages.Call(mb, ik, ik.GetParameters().Length == 1 ? new object[] { 0 } : null);
            foreach (var mb in s_Behaviours.ToArray()) if (Ready(mb)) Messages.Call(mb, Messages.Of(mb).LateUpdate);
            Coroutine.Resume(Coroutine.Wait.EndOfFrame);
            RunDestroys();
            SceneManager.ApplyPendingLoad();
            s_Objects.RemoveAll(o => o.m_Destroyed);
            s_Behaviours.RemoveAll(b => b.m_Destroyed);
            s_Coroutines.RemoveAll(c => c.m_Done);
            DeviceInput.Snapshot();
        }

        // Destroys every object (DontDestroyOnLoad ones too) and resets time, scenes, PlayerPrefs, input, contacts and the random sequence.
        public static void Reset()
        {
            // As when the player quits: every object gets OnDisable and OnDestroy, so static events let go of it.
            foreach (var go in s_Objects.ToArray()) if (!go.m_Destroyed && go.transform.parent == null) DestroyNow(go);
            foreach (var go in s_Objects)
            {
                go.m_Destroyed = true;
                foreach (var c in go.m_Components) c.m_Destroyed = true;
            }
            foreach (var a in s_Assets) a.m_Destroyed = true;
            s_Objects.Clear(); s_Behaviours.Clear(); s_Coroutines.Clear(); s_Assets.Clear();
            s_PendingStart.Clear(); s_PendingDestroy.Clear(); s_Invokes.Clear(); s_Deferred.Clear(); s_DeferredSet.Clear();
            s_LoadingDepth = 0; s_FixedSteps = 0;
            Time.Reset();
            SceneManager.Reset();
            PlayerPrefs.Clear();
            DeviceInput.Reset();
            Input.simulateMouseWithTouches = true;
            Physics.StandInReset();
            SystemLanguage = null;
            Random.InitState(0);
            Resources.ClearCache();
        }

        // ---- object model (internal) ----

        internal static int CreationScene => s_AssetCreation ? 0 : SceneManager.ActiveHandle;
        internal static void Register(GameObject go) => s_Objects.Add(go);

        internal static IEnumerable<GameObject> SceneObjects()
        {
            foreach (var go in s_Objects.ToArray())
                if (!go.m_Destroyed && go.transform.root.gameObject.m_SceneHandle != 0) yield return go;
        }

        internal static List<Object> FindAll(Type t)
        {
            var l = new List<Object>();
            foreach (var go in s_Objects)
            {
                if (!go.activeInHierarchy) continue;
                if (t.IsInstanceOfType(go)) l.Add(go);
                foreach (var c in go.m_Components) if (!c.m_Destroyed && t.IsInstanceOfType(c)) l.Add(c);
            }
            return l;
        }

        static bool Ready(MonoBehaviour mb) => !mb.m_Destroyed && mb.m_Started && mb.m_EnabledCalled;

        internal static void ComponentCreated(Component c)
        {
            if (c is MonoBehaviour mb) s_Behaviours.Add(mb);
            Wake(c);
        }

        // Awake (once) and OnEnable as Unity calls them when the component is active and enabled.
        internal static void Wake(Component c)
        {
            if (s_LoadingDepth > 0) { if (s_DeferredSet.Add(c)) s_Deferred.Add(c); return; }
            if (!(c is MonoBehaviour mb) || c.m_Destroyed || !c.gameObject.activeInHierarchy) return;
            if (!mb.m_Awoken)
            {
                mb.m_Awoken = true;
                Messages.Call(mb, Messages.Of(mb).Awake);
                if (mb.m_Destroyed || !mb.gameObject.activeInHierarchy) return;
            }
            if (mb.m_Enabled && !mb.m_EnabledCalled)
            {
                mb.m_EnabledCalled = true;
                Messages.Call(mb, Messages.Of(mb).OnEnable);
                if (!mb.m_Started) s_PendingStart.Add(mb);
            }
        }

        static void Disable(MonoBehaviour mb)
        {
            if (!mb.m_EnabledCalled) return;
            mb.m_EnabledCalled = false;
            Messages.Call(mb, Messages.Of(mb).OnDisable);
        }

        internal static void HierarchyActiveChanged(GameObject go, bool nowActive)
        {
            void Visit(GameObject g)
            {
                if (g != go && !g.m_ActiveSelf) return;
                foreach (var c in g.m_Components.ToArray())
                {
                    if (nowActive) Wake(c);
                    else if (c is MonoBehaviour mb) { Disable(mb); mb.StopAllCoroutines(); }
                }
                foreach (Transform ch in g.transform) Visit(ch.gameObject);
            }
            Visit(go);
        }

        internal static void EnabledChanged(Behaviour b)
        {
            if (!(b is MonoBehaviour mb)) return;
            if (mb.m_Enabled) Wake(mb);
            else Disable(mb);
        }

        static void RunStarts()
        {
            while (s_PendingStart.Count > 0)
            {
                var l = s_PendingStart.ToArray();
                s_PendingStart.Clear();
                foreach (var mb in l)
                {
                    if (mb.m_Destroyed || mb.m_Started || !mb.m_EnabledCalled) continue;
                    mb.m_Started = true;
                    if (Messages.Call(mb, Messages.Of(mb).Start) is IEnumerator e && mb.gameObject.activeInHierarchy) mb.StartCoroutine(e);
                }
            }
        }

        // ---- Destroy ----
        internal static void ScheduleDestroy(Object o, float due) => s_PendingDestroy.Add((o, due));

        static void RunDestroys()
        {
            var now = s_PendingDestroy.FindAll(p => p.due <= Time.time);
            s_PendingDestroy.RemoveAll(p => p.due <= Time.time);
            foreach (var p in now) DestroyNow(p.obj);
        }

        internal static void DestroyNow(Object o)
        {
            if (o.m_Destroyed) return;
            switch (o)
            {
                case GameObject go:
                    var all = new List<GameObject>();
                    void Collect(GameObject g) { all.Add(g); foreach (Transform ch in g.transform) Collect(ch.gameObject); }
                    Collect(go);
                    foreach (var g in all)
                        foreach (var c in g.m_Components.ToArray()) if (c is MonoBehaviour mb) { Disable(mb); mb.StopAllCoroutines(); }
                    foreach (var g in all)
                        foreach (var c in g.m_Components.ToArray())
                        {
                            if (c is MonoBehaviour mb && !mb.m_Destroyed && mb.m_Awoken) Messages.Call(mb, Messages.Of(mb).OnDestroy);
                            CancelInvoke(c as MonoBehaviour, null);
                            c.m_Destroyed = true;
                        }
                    go.transform.Detach();
                    foreach (var g in all) g.m_Destroyed = true;
                    break;
                case Transform t:
                    Debug.LogError($"Can't destroy Transform component of '{t.name}'. If you want to destroy the game object, please call 'Destroy' on the game object instead.");
                    break;
                case Component c:
                    if (c is MonoBehaviour m)
                    {
                        Disable(m);
                        m.StopAllCoroutines();
                        if (m.m_Awoken) Messages.Call(m, Messages.Of(m).OnDestroy);
                        CancelInvoke(m, null);
                    }
                    c.m_Destroyed = true;
                    c.gameObject.m_Components.Remove(c);
                    break;
                default:
                    o.m_Destroyed = true;
                    break;
            }
        }

        // ---- Invoke ----
        internal static void AddInvoke(MonoBehaviour mb, string name, float time, float repeat)
        {
            var m = Messages.Find(mb.GetType(), name, 0);
            if (m == null) { Debug.LogError($"Trying to Invoke method: {mb.GetType().Name}.{name} couldn't be called."); return; }
            s_Invokes.Add(new Invocation { mb = mb, name = name, method = m, due = Time.time + time, repeat = repeat });
        }

        internal static void CancelInvoke(MonoBehaviour mb, string name)
        {
            if (mb is null) return;
            foreach (var i in s_Invokes) if (i.mb == (object)mb && (name == null || i.name == name)) i.cancelled = true;
        }

        internal static bool IsInvoking(MonoBehaviour mb, string name) =>
            s_Invokes.Exists(i => !i.cancelled && i.mb == (object)mb && (name == null || i.name == name));

        static void RunInvokes()
        {
            foreach (var i in s_Invokes.ToArray())
            {
                if (i.cancelled || Time.time < i.due) continue;
                if (i.mb.m_Destroyed) { i.cancelled = true; continue; }
                if (i.repeat < 0f) i.cancelled = true;
                else i.due = i.repeat > 0f ? i.due + i.repeat : Time.time + 1E-6f;
                Messages.Call(i.mb, i.method);
            }
            s_Invokes.RemoveAll(i => i.cancelled);
        }
    }
}
