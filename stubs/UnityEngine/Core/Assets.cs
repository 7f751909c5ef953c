// Stands in for Unity's Resources, TextAsset and ScriptableObject; assets are files under Engine.ResourcesPath.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using UnityEngine.StandIn;

namespace UnityEngine
{
    public class TextAsset : Object
    {
        byte[] m_Bytes = new byte[0];
        public TextAsset() { }
        public TextAsset(string text) { m_Bytes = Encoding.UTF8.GetBytes(text ?? ""); }
        internal TextAsset(byte[] bytes) { m_Bytes = bytes; }
        public string text => Encoding.UTF8.GetString(m_Bytes);
        public byte[] bytes => m_Bytes;
        public override string ToString() => text;
    }

    public class ScriptableObject : Object
    {
        public static T CreateInstance<T>() where T : ScriptableObject => (T)CreateInstance(typeof(T));
        public static ScriptableObject CreateInstance(Type type)
        {
            var so = Create(type);
            so.SendLifecycle();
            return so;
        }
        internal static ScriptableObject Create(Type type)
        {
            var so = (ScriptableObject)Activator.CreateInstance(type, true);
            Engine.s_Assets.Add(so);
            return so;
        }
        internal void SendLifecycle()
        {
            Messages.Call(this, Messages.Find(GetType(), "Awake", 0));
            Messages.Call(this, Messages.Find(GetType(), "OnEnable", 0));
        }
    }

    public static class Resources
    {
        static readonly Dictionary<(string, Type), Object> cache = new Dictionary<(string, Type), Object>();
        static readonly Dictionary<string, GameObject> prefabs = new Dictionary<string, GameObject>();
        static readonly HashSet<string> TextExtensions = new HashSet<string> { ".json", ".txt", ".bytes", ".csv", ".xml", ".html", ".htm", ".yaml" };

        internal static void ClearCache() { cache.Clear(); prefabs.Clear(); }

        public static Object Load(string path) => Load(path, typeof(Object));
        public static T Load<T>(string path) where T : Object => Load(path, typeof(T)) as T;
        public static Object Load(string path, Type systemTypeInstance)
        {
            Type type = systemTypeInstance;
            if (cache.TryGetValue((path, type), out var hit) && hit) return hit;
            string dir = Path.Combine(Engine.ResourcesPath, Path.GetDirectoryName(path) ?? "");
            string baseName = Path.GetFileName(path);
            if (!Directory.Exists(dir)) return null;
            var files = new List<string>();
            foreach (var f in Directory.GetFiles(dir, baseName + ".*"))
                if (Path.GetFileNameWithoutExtension(f) == baseName && !f.EndsWith(".meta")) files.Add(f);
            if (files.Count == 0) return null;
            string text = files.Find(f => TextExtensions.Contains(Path.GetExtension(f).ToLowerInvariant()));
            string prefab = files.Find(f => Path.GetExtension(f) == ".prefab");

            Object result;
            // A ScriptableObject is filled from a JSON text file here, unlike Unity, which loads
            // serialized .asset files.
            if (type == typeof(TextAsset) || (type == typeof(Object) && text != null && prefab == null))
                result = text == null ? null : new TextAsset(File.ReadAllBytes(text)) { name = baseName };
            else if (typeof(ScriptableObject).IsAssignableFrom(type))
            {
                if (text == null || type.IsAbstract) return null;
                var so = ScriptableObject.Create(type);
                so.name = baseName;
                JsonUtility.FromJsonOverwrite(File.ReadAllText(text), so);
                so.SendLifecycle();
                result = so;
            }
            else if (type == typeof(Object) || type == typeof(GameObject) || typeof(Component).IsAssignableFrom(type))
            {
                GameObject go = Prefab(path, baseName, prefab);
                // A component missing from the prefab is added here, unlike Unity, where
                // Resources.Load returns null for it.
                result = type == typeof(Object) || type == typeof(GameObject) ? go : (go.GetComponent(type) ?? (type.IsAbstract ? null : go.AddComponent(type)));
            }
            else if (type.IsAbstract) return null;
            else
            {
                // Art (meshes, materials, sprites, clips...) is a blank placeholder of the asked type.
                result = (Object)Activator.CreateInstance(type, true);
                result.name = baseName;
                Engine.s_Assets.Add(result);
            }
            if (result != null) cache[(path, type)] = result;
            return result;
        }

        // A prefab placeholder: an asset object outside any scene; each line of a .prefab file names a component it carries (// comments).
        static GameObject Prefab(string path, string baseName, string prefabFile)
        {
            if (prefabs.TryGetValue(path, out var go) && go) return go;
            Engine.s_AssetCreation = true;
            try { go = new GameObject(baseName); }
            finally { Engine.s_AssetCreation = false; }
            if (prefabFile != null)
                foreach (var line in File.ReadAllLines(prefabFile))
                {
                    string n = line.Trim();
                    if (n.Length == 0 || n.StartsWith("//")) continue;
                    Type t = FindType(n);
                    if (t == null) Debug.LogError($"Prefab {path}: no component type {n}");
                    else if (go.GetComponent(t) == null) go.AddComponent(t);
                }
            return prefabs[path] = go;
        }

        static Type FindType(string name)
        {
            foreach (var a in AppDomain.CurrentDomain.GetAssemblies())
            {
                Type[] types;
                try { types = a.GetTypes(); } catch (System.Reflection.ReflectionTypeLoadException e) { types = e.Types; }
                foreach (var t in types)
                    if (t != null && (t.FullName == name || t.Name == name) && typeof(Component).IsAssignableFrom(t)) return t;
            }
            return null;
        }
    }
}
