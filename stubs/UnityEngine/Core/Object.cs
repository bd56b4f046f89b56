// Stand-in for UnityEngine.Object: destroyed objects equal null, Destroy at the end of the frame, Instantiate, Find.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Object
    {
        static int s_nextId;
        internal int m_id;
        internal bool m_destroyed;
        string m_name = "";

        public Object() { Register(); }

        internal void Register() { m_id = ++s_nextId; Engine.s_objects[m_id] = this; }

        public virtual string name { get => m_name; set => m_name = value; }
        public HideFlags hideFlags { get; set; }
        public override string ToString() => name + " (" + GetType().FullName + ")";

        internal static bool IsNull(Object o) => (object)o == null || o.m_destroyed;
        public static bool operator ==(Object a, Object b) { bool an = IsNull(a), bn = IsNull(b); return an || bn ? an && bn : ReferenceEquals(a, b); }
        public static bool operator !=(Object a, Object b) => !(a == b);
        public static implicit operator bool(Object o) => !IsNull(o);
        public override bool Equals(object o) => o is Object u ? this == u : o == null && IsNull(this);
        public override int GetHashCode() => m_id;

        public static void Destroy(Object obj) => Destroy(obj, 0f);
        public static void Destroy(Object obj, float t) { if (!IsNull(obj)) Engine.s_pendingDestroy.Add((obj, Time.time + t)); }
        public static void DestroyImmediate(Object obj) => Engine.DestroyNow(obj);
        /// <summary>
        /// The flag is ignored and assets are destroyed either way, whereas Unity refuses to
        /// destroy an asset unless the flag is true.
        /// </summary>
        public static void DestroyImmediate(Object obj, bool allowDestroyingAssets) => Engine.DestroyNow(obj);

        public static void DontDestroyOnLoad(Object target)
        {
            GameObject go = target as GameObject ?? (target as Component)?.gameObject;
            // The object's root is kept here even when the target is not a root, where Unity only
            // does this for root objects and warns otherwise.
            if (!IsNull(go)) go.transform.root.gameObject.m_scene = SceneManagement.SceneManager.DontDestroyHandle;
        }

        public static Object Instantiate(Object original) => Cloner.Instantiate(original, null, null);
        public static T Instantiate<T>(T original) where T : Object => (T)Cloner.Instantiate(original, null, null);
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object => (T)Cloner.Instantiate(original, position, rotation);

        // objects of the running scenes: components on active objects, other objects not hidden as assets
        internal static IEnumerable<Object> Live(Type type) => Engine.s_objects.Values.Where(o => !o.m_destroyed && type.IsInstanceOfType(o) && o switch
        {
            GameObject g => !g.m_asset && g.activeInHierarchy,
            Component c => !c.gameObject.m_asset && c.gameObject.activeInHierarchy,
            _ => true
        }).ToList();

        public static T FindObjectOfType<T>() where T : Object => (T)FindObjectOfType(typeof(T));
        public static Object FindObjectOfType(Type type) => Live(type).FirstOrDefault();
        public static T[] FindObjectsOfType<T>() where T : Object => Live(typeof(T)).Cast<T>().ToArray();
        public static Object[] FindObjectsOfType(Type type)
        {
            Object[] live = Live(type).ToArray(), typed = (Object[])Array.CreateInstance(type, live.Length);
            live.CopyTo(typed, 0);
            return typed;
        }
    }

    public class ScriptableObject : Object { }
}
