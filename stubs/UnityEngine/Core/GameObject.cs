// Stand-in for UnityEngine.GameObject: components, active state with OnEnable/OnDisable, Find by name and path, tags and layers.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        internal readonly List<Component> m_components = new List<Component>();
        internal bool m_activeSelf = true;
        internal bool m_asset;   // part of a prefab asset (Resources.Load): no messages, not in the scene
        internal int m_scene;
        internal Transform m_transform;

        public GameObject() : this("New Game Object") { }
        public GameObject(string name) : this(name, false) { }

        internal GameObject(string name, bool asset)
        {
            this.name = name;
            m_asset = asset;
            m_scene = SceneManagement.SceneManager.CurrentHandle;
            // Every object gets a RectTransform in this stub, where Unity gives an ordinary
            // GameObject a plain Transform.
            m_transform = (Transform)Attach(typeof(RectTransform));
            if (!asset) Engine.s_gameObjects.Add(this);
        }

        public Transform transform => m_transform;
        public GameObject gameObject => this;
        public string tag { get; set; } = "Untagged";
        public int layer { get; set; }

        public bool activeSelf => m_activeSelf;
        public bool activeInHierarchy => m_activeSelf && (m_transform.m_parent == null || m_transform.m_parent.m_gameObject.activeInHierarchy);

        public void SetActive(bool value)
        {
            if (m_activeSelf == value || m_destroyed) return;
            m_activeSelf = value;
            Engine.Refresh(this);
        }

        internal Component Attach(Type type)
        {
            var c = (Component)Activator.CreateInstance(type, true);
            c.m_gameObject = this;
            m_components.Add(c);
            if (c is Behaviour b) Engine.s_behaviours.Add(b);
            return c;
        }

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));
        internal Component AddComponent(Type type, int depth = 0)
        {
            if (typeof(Transform).IsAssignableFrom(type)) return m_transform;
            Component c = Attach(type);
            Serialization.Fill(c, this, depth);
            if (c is Behaviour b && !m_asset) Engine.UpdateState(b, activeInHierarchy);
            return c;
        }

        public T GetComponent<T>() => (T)(object)GetComponent(typeof(T));
        public Component GetComponent(Type type) => m_components.FirstOrDefault(c => !c.m_destroyed && type.IsInstanceOfType(c));
        public T[] GetComponents<T>() => m_components.Where(c => !c.m_destroyed).OfType<T>().ToArray();

        internal IEnumerable<GameObject> Tree(bool includeInactive)
        {
            if (!includeInactive && !activeInHierarchy) yield break;
            yield return this;
            foreach (Transform t in m_transform.m_children.ToList())
                foreach (GameObject g in t.m_gameObject.Tree(includeInactive)) yield return g;
        }

        public T GetComponentInChildren<T>() => GetComponentInChildren<T>(false);
        public T GetComponentInChildren<T>(bool includeInactive) => GetComponentsInChildren<T>(includeInactive).FirstOrDefault();
        public T[] GetComponentsInChildren<T>() => GetComponentsInChildren<T>(false);
        public T[] GetComponentsInChildren<T>(bool includeInactive) => Tree(includeInactive).SelectMany(g => g.GetComponents<T>()).ToArray();
        /// <summary>
        /// Inactive parents are searched too, unlike Unity's parameterless GetComponentInParent,
        /// which only finds components on active objects.
        /// </summary>
        public T GetComponentInParent<T>()
        {
            for (Transform t = m_transform; t != null; t = t.m_parent)
                foreach (T c in t.m_gameObject.GetComponents<T>()) return c;
            return default;
        }

        public static GameObject Find(string name)
        {
            string[] parts = name.Split('/');
            bool rooted = name.StartsWith("/");
            if (rooted) parts = parts.Skip(1).ToArray();
            foreach (GameObject g in Engine.s_gameObjects.ToList())
            {
                if (g.m_destroyed || g.name != parts[0] || (rooted && g.m_transform.m_parent != null)) continue;
                Transform t = parts.Length == 1 ? g.m_transform : g.m_transform.Find(string.Join("/", parts.Skip(1)));
                if (t != null && t.m_gameObject.activeInHierarchy) return t.m_gameObject;
            }
            return null;
        }

        // calls the method of that name on every script of the object, with the value when it takes one
        public void SendMessage(string methodName, object value)
        {
            foreach (Component c in m_components.ToList())
                if (c is MonoBehaviour m) Engine.Call(m, methodName, value, true);
        }

        /// <summary>
        /// A tag that is not defined gives null in this stub, unlike Unity, which throws.
        /// </summary>
        public static GameObject FindGameObjectWithTag(string tag) => Engine.s_gameObjects.FirstOrDefault(g => !g.m_destroyed && g.tag == tag && g.activeInHierarchy);
    }
}
