// Stand-in for Unity's Instantiate: a deep copy of the object tree, references inside the tree re-pointed at the copies.
#pragma warning disable SYSLIB0050 // IsNotSerialized/IsSerializable: Unity's [NonSerialized]/[Serializable] rules
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    internal static class Cloner
    {
        internal static Object Instantiate(Object original, Vector3? position, Quaternion? rotation)
        {
            if (Object.IsNull(original)) throw new ArgumentException("The Object you want to instantiate is null.");
            var map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
            GameObject src = original as GameObject ?? (original as Component)?.gameObject;
            if (src == null)
            {
                Object copy = Serialization.Asset(original.GetType(), original.name + "(Clone)");
                map[original] = copy;
                // Because all is set here, the private and unserialized fields of a game type are
                // copied too, while Unity carries over only the serialized fields when it clones a
                // ScriptableObject.
                CopyFields(original, copy, map, true);
                return copy;
            }
            GameObject root;
            Engine.s_suspended++;
            try
            {
                root = CopyTree(src, map);
                foreach (var pair in new List<KeyValuePair<object, object>>(map))
                    if (pair.Key is Component c && !(c is Transform)) CopyComponent(c, (Component)pair.Value, map);
                root.name = src.name + "(Clone)";
                root.m_scene = SceneManagement.SceneManager.CurrentHandle;
                if (position.HasValue) root.transform.position = position.Value;
                if (rotation.HasValue) root.transform.rotation = rotation.Value;
            }
            finally { Engine.s_suspended--; }
            Engine.Refresh(root);
            return (Object)map[original];
        }

        static GameObject CopyTree(GameObject src, Dictionary<object, object> map)
        {
            var g = new GameObject(src.name, false) { tag = src.tag, layer = src.layer, hideFlags = src.hideFlags };
            g.m_activeSelf = src.m_activeSelf;
            map[src] = g;
            map[src.transform] = g.transform;
            CopyFields(src.transform, g.transform, map, true);
            foreach (Component c in src.m_components)
                if (!(c is Transform) && !c.m_destroyed) map[c] = g.Attach(c.GetType());
            foreach (Transform child in src.transform.m_children)
                CopyTree(child.m_gameObject, map).transform.SetParent(g.transform, false);
            return g;
        }

        static void CopyComponent(Component src, Component dst, Dictionary<object, object> map)
        {
            if (src is Behaviour sb) ((Behaviour)dst).m_enabled = sb.m_enabled;
            CopyFields(src, dst, map, false);
        }

        // the engine's own types copy all their state; the game's types their serialized fields, as Unity does
        static void CopyFields(object src, object dst, Dictionary<object, object> map, bool all)
        {
            foreach (FieldInfo f in Serialization.Fields(src.GetType()))
            {
                if (f.IsLiteral || f.IsStatic || f.IsNotSerialized && f.DeclaringType.Assembly == typeof(Object).Assembly) continue;
                if (f.DeclaringType == typeof(Transform) && (f.Name == "m_parent" || f.Name == "m_children")) continue;
                if (!all && f.DeclaringType.Assembly != typeof(Object).Assembly && !Serialization.IsSerialized(f)) continue;
                f.SetValue(dst, Clone(f.GetValue(src), map));
            }
        }

        static bool IsSystem(Type t) => t.Assembly == typeof(object).Assembly || t.Assembly.GetName().Name.StartsWith("System") || t.Assembly.GetName().Name.StartsWith("Newtonsoft");

        static object Clone(object v, Dictionary<object, object> map)
        {
            if (v == null || v is string || v.GetType().IsValueType) return v;
            if (map.TryGetValue(v, out object done)) return done;
            if (v is Delegate call)   // a persistent call on an object inside the tree calls the copy, as Unity's serialized target does
                return call.Target != null && map.TryGetValue(call.Target, out object target) ? Delegate.CreateDelegate(call.GetType(), target, call.Method) : v;
            if (v is Object) return v;   // outside the copied tree: the same asset or scene object
            Type t = v.GetType();
            if (v is Array a)
            {
                var copy = Array.CreateInstance(t.GetElementType(), a.Length);
                map[v] = copy;
                for (int i = 0; i < a.Length; i++) copy.SetValue(Clone(a.GetValue(i), map), i);
                return copy;
            }
            if (IsSystem(t))
            {
                if (!t.IsGenericType || t.Namespace != "System.Collections.Generic" || t.GetConstructor(Type.EmptyTypes) == null) return v;
                object copy = Activator.CreateInstance(t);
                map[v] = copy;
                if (v is IDictionary d) foreach (DictionaryEntry e in d) ((IDictionary)copy)[Clone(e.Key, map)] = Clone(e.Value, map);
                else if (v is IList l) foreach (object e in l) ((IList)copy).Add(Clone(e, map));
                else return v;
                return copy;
            }
            object obj = System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(t);
            map[v] = obj;
            for (Type b = t; b != null && b != typeof(object); b = b.BaseType)
                foreach (FieldInfo f in b.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    f.SetValue(obj, f.IsNotSerialized ? null : Clone(f.GetValue(v), map));
            return obj;
        }
    }
}
