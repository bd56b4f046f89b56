// Stand-in for UnityEngine.SceneManagement: a registry of scenes, each built by the start's code instead of a scene file.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode { Single = 0, Additive = 1 }

    public struct Scene
    {
        internal readonly int m_handle;
        internal Scene(int handle) { m_handle = handle; }
        SceneManager.Loaded Data { get { int h = m_handle; return SceneManager.s_loaded.FirstOrDefault(s => s.handle == h); } }
        public string name => Data?.name;
        internal GameObject[] Roots() { int h = m_handle; return Engine.s_gameObjects.Where(g => g.transform.m_parent == null && g.m_scene == h).ToArray(); }
        public static bool operator ==(Scene a, Scene b) => a.m_handle == b.m_handle;
        public static bool operator !=(Scene a, Scene b) => a.m_handle != b.m_handle;
        public override bool Equals(object o) => o is Scene s && s == this;
        public override int GetHashCode() => m_handle;
    }

    public static class SceneManager
    {
        internal class Loaded { public int handle, index; public string name; }

        static readonly List<(string name, Action build)> s_registry = new List<(string, Action)>();
        internal static readonly List<Loaded> s_loaded = new List<Loaded>();
        internal const int DontDestroyHandle = -1;
        static int s_nextHandle, s_active, s_building;

        // the scene new root objects go to: the one being built, else the active one
        internal static int CurrentHandle => s_building != 0 ? s_building : s_active;

        static SceneManager() => Reset();

        internal static void Reset()
        {
            s_registry.Clear();
            s_loaded.Clear();
            s_loaded.Add(new Loaded { handle = s_active = ++s_nextHandle, index = -1, name = "" });
            s_building = 0;
        }

        // stand-in only: the start registers each scene; the build index is the order of registration
        public static void Register(string name, Action build) => s_registry.Add((name, build));

        public static Scene GetActiveScene() => new Scene(s_active);
        public static bool SetActiveScene(Scene scene) { if (scene.name == null) return false; s_active = scene.m_handle; return true; }
        public static Scene GetSceneByName(string name) => new Scene(s_loaded.FirstOrDefault(s => s.name == name)?.handle ?? 0);

        public static void LoadScene(int sceneBuildIndex, LoadSceneMode mode = LoadSceneMode.Single) => Queue(sceneBuildIndex, mode, new AsyncOperation());
        /// <summary>
        /// A name that is not registered gives index -1, so the logged error names build index -1,
        /// whereas Unity's error for an unknown scene names the scene itself.
        /// </summary>
        public static void LoadScene(string sceneName, LoadSceneMode mode = LoadSceneMode.Single) => Queue(IndexOf(sceneName), mode, new AsyncOperation());
        public static AsyncOperation LoadSceneAsync(int sceneBuildIndex, LoadSceneMode mode = LoadSceneMode.Single) => Queue(sceneBuildIndex, mode, new AsyncOperation());
        public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode = LoadSceneMode.Single) => Queue(IndexOf(sceneName), mode, new AsyncOperation());

        static int IndexOf(string name) => s_registry.FindIndex(s => s.name == name);

        // as in Unity, the scene is loaded at the end of the frame; an async load is done from the next frame on
        static AsyncOperation Queue(int index, LoadSceneMode mode, AsyncOperation op)
        {
            if (index < 0 || index >= s_registry.Count) { Debug.LogError("Scene with build index " + index + " couldn't be loaded because it has not been added to the build settings"); return null; }
            Engine.s_endOfFrame.Add(() => { Load(index, mode); op.m_done = true; });
            return op;
        }

        static void Load(int index, LoadSceneMode mode)
        {
            if (mode == LoadSceneMode.Single)
            {
                foreach (GameObject g in Engine.s_gameObjects.Where(g => g.transform.m_parent == null && g.m_scene != DontDestroyHandle).ToList()) Engine.DestroyNow(g);
                s_loaded.Clear();
            }
            var scene = new Loaded { handle = ++s_nextHandle, index = index, name = s_registry[index].name };
            s_loaded.Add(scene);
            if (mode == LoadSceneMode.Single) s_active = scene.handle;
            s_building = scene.handle;
            try { s_registry[index].build(); }
            catch (Exception e) { Debug.LogException(e); }
            finally { s_building = 0; }
        }

        public static bool UnloadScene(string sceneName) => Unload(s_loaded.FirstOrDefault(s => s.name == sceneName));
        public static bool UnloadScene(int sceneBuildIndex) => Unload(s_loaded.FirstOrDefault(s => s.index == sceneBuildIndex));

        static bool Unload(Loaded scene)
        {
            if (scene == null) return false;
            foreach (GameObject g in new Scene(scene.handle).Roots()) Engine.DestroyNow(g);
            s_loaded.Remove(scene);
            // Unity refuses to unload the last loaded scene; here it is removed all the same, and
            // the active handle then falls to 0.
            if (s_active == scene.handle) s_active = s_loaded.FirstOrDefault()?.handle ?? 0;
            return true;
        }
    }
}
