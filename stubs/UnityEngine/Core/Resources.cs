// Stand-in for UnityEngine.Resources and TextAsset: data files from <app>/Resources/, else blank placeholders and prefabs.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;

namespace UnityEngine
{
    public class TextAsset : Object
    {
        byte[] m_bytes = new byte[0];
        public TextAsset() { }
        public TextAsset(string text) { m_bytes = Encoding.UTF8.GetBytes(text); }
        public TextAsset(byte[] bytes) { m_bytes = bytes; }
        public string text => Encoding.UTF8.GetString(m_bytes);
        public byte[] bytes => m_bytes;
    }

    public static class Resources
    {
        internal static readonly Dictionary<(string, Type), Object> s_cache = new Dictionary<(string, Type), Object>();
        static string Root => Path.Combine(AppContext.BaseDirectory, "Resources");

        public static T Load<T>(string path) where T : Object => (T)Load(path, typeof(T));
        public static Object Load(string path) => Load(path, null);

        public static Object Load(string path, Type type)
        {
            string file = Directory.Exists(Path.GetDirectoryName(Path.Combine(Root, path)))
                ? Directory.GetFiles(Path.GetDirectoryName(Path.Combine(Root, path)), Path.GetFileName(path) + ".*").OrderBy(f => f).FirstOrDefault() : null;
            type ??= file != null ? TypeOfFile(file) : TypeOfPath(path);
            if (s_cache.TryGetValue((path, type), out Object cached) && cached) return cached;
            Object asset;
            if (typeof(Component).IsAssignableFrom(type)) asset = Load<GameObject>(path).GetComponent(type);
            else if (type == typeof(GameObject)) asset = Prefab(path);
            else if (file != null && type.IsAssignableFrom(typeof(TextAsset))) asset = new TextAsset(File.ReadAllBytes(file)) { name = Path.GetFileName(path) };
            else if (file != null && type == typeof(AudioClip)) { var w = new WWW("file://" + file); w.Wait(); (asset = w.GetAudioClip()).name = Path.GetFileName(path); }
            else asset = Serialization.Asset(type == typeof(Object) ? typeof(TextAsset) : type, Path.GetFileName(path));
            return s_cache[(path, type)] = asset;
        }

        static Type TypeOfFile(string file) => Path.GetExtension(file).ToLowerInvariant() switch
        {
            ".png" or ".jpg" or ".jpeg" or ".tga" => typeof(Texture2D),
            ".mp3" or ".wav" or ".ogg" => typeof(AudioClip),
            ".mat" => typeof(Material),
            ".prefab" => typeof(GameObject),
            _ => typeof(TextAsset)
        };

        // with no file the untyped load goes by the folder names the game's asset paths use
        static Type TypeOfPath(string path)
        {
            string p = path.ToLowerInvariant();
            if (Script(Path.GetFileName(path)) != null) return typeof(GameObject);
            if (p.Contains("material") || p.Contains("shader")) return typeof(Material);
            if (p.Contains("mp3") || p.Contains("sound")) return typeof(AudioClip);
            if (p.Contains("image") || p.Contains("texture")) return typeof(Texture2D);
            return typeof(GameObject);
        }

        // the game's prefabs are named after their script: a blank object holding the component named like the path's last part
        static GameObject Prefab(string path)
        {
            string name = Path.GetFileName(path);
            var g = new GameObject(name, true);
            Type script = Script(name);
            if (script != null) g.AddComponent(script);
            return g;
        }

        static Type Script(string name) => AppDomain.CurrentDomain.GetAssemblies().Where(a => !a.IsDynamic)
            .SelectMany(a => { try { return a.GetTypes(); } catch (System.Reflection.ReflectionTypeLoadException e) { return e.Types.Where(t => t != null); } })
            .FirstOrDefault(t => t.Name == name && typeof(Component).IsAssignableFrom(t) && !t.IsAbstract);

        public static T[] LoadAll<T>(string path) where T : Object
        {
            string dir = Path.Combine(Root, path);
            if (!Directory.Exists(dir)) return new T[0];
            return Directory.GetFiles(dir).Select(f => Path.Combine(path, Path.GetFileNameWithoutExtension(f)))
                .Distinct().Select(p => Load(p, typeof(T)) as T).Where(a => a != null).ToArray();
        }

        public static T[] FindObjectsOfTypeAll<T>() where T : Object => Engine.s_objects.Values.OfType<T>().Where(o => !o.m_destroyed).ToArray();

        /// <summary>
        /// Nothing is freed in this stub, and the operation is already done when returned, while
        /// Unity unloads the unused assets before completing.
        /// </summary>
        public static AsyncOperation UnloadUnusedAssets() => new AsyncOperation { m_done = true };
    }
}
