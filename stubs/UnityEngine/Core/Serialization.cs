// Stand-in for what a scene or prefab gives a component's serialized fields: with no scenes, blank values and placeholders.
#pragma warning disable SYSLIB0050 // IsNotSerialized/IsSerializable: Unity's [NonSerialized]/[Serializable] rules
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    internal static class Serialization
    {
        const int PlaceholderDepth = 2;   // placeholders made for placeholders' fields stop here, so the tree stays finite

        internal static bool IsSerialized(FieldInfo f) =>
            !f.IsStatic && !f.IsInitOnly && !f.IsLiteral && !f.IsNotSerialized && (f.IsPublic || f.IsDefined(typeof(SerializeField), false));

        // the fields declared below the engine's own base classes
        internal static IEnumerable<FieldInfo> Fields(Type type)
        {
            for (Type t = type; t != null && t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component) && t != typeof(Object) && t != typeof(object); t = t.BaseType)
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    yield return f;
        }

        internal static void Fill(object target, GameObject holder, int depth)
        {
            foreach (FieldInfo f in Fields(target.GetType()))
            {
                if (!IsSerialized(f) || f.GetValue(target) != null) continue;
                object v = Blank(f.FieldType, f.Name, holder, depth);
                if (v != null) f.SetValue(target, v);
            }
        }

        static bool IsSerializableClass(Type t) =>
            t.IsClass && !t.IsAbstract && t.IsSerializable && !typeof(Delegate).IsAssignableFrom(t) && t.GetConstructor(Type.EmptyTypes) != null
            && !(t.Assembly == typeof(object).Assembly || t.Assembly.GetName().Name.StartsWith("System") || t.Assembly.GetName().Name.StartsWith("Newtonsoft"));

        static object Blank(Type t, string name, GameObject holder, int depth)
        {
            if (t == typeof(string)) return "";
            if (t.IsArray) return Array.CreateInstance(t.GetElementType(), 0);
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return Activator.CreateInstance(t);
            // Unlike Unity, where an unassigned object reference stays null, a null GameObject or
            // component field here gets a new child object named after the field. Any other object
            // type gets a blank asset. This goes on until depth reaches PlaceholderDepth.
            if (typeof(Object).IsAssignableFrom(t))
            {
                if (depth >= PlaceholderDepth || t.IsAbstract) return null;
                if (t == typeof(GameObject)) return Child(holder, name);
                if (typeof(Component).IsAssignableFrom(t)) return Child(holder, name).AddComponent(t, depth + 1);
                return Asset(t, name);
            }
            // Unity nests serializable classes up to ten levels deep. Here nesting stops once
            // depth passes PlaceholderDepth.
            if (IsSerializableClass(t) && depth <= PlaceholderDepth)
            {
                object o = Activator.CreateInstance(t);
                Fill(o, holder, depth + 1);
                return o;
            }
            return null;
        }

        static GameObject Child(GameObject holder, string name)
        {
            var g = new GameObject(name, holder.m_asset);
            g.m_scene = holder.m_scene;
            g.transform.SetParent(holder.transform, false);
            return g;
        }

        // a blank asset (Sprite, Texture, AudioClip, Material, TextAsset, ...): its parameterless constructor, else the
        // shortest one that takes blank arguments (null, 0)
        internal static Object Asset(Type t, string name)
        {
            Object o = null;
            foreach (ConstructorInfo c in t.GetConstructors(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).OrderBy(c => c.GetParameters().Length))
            {
                try { o = (Object)c.Invoke(c.GetParameters().Select(p => p.ParameterType.IsValueType ? Activator.CreateInstance(p.ParameterType) : null).ToArray()); break; }
                catch (TargetInvocationException) { }
            }
            o ??= (Object)System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(t);
            if (o.m_id == 0) o.Register();
            o.name = name;
            return o;
        }
    }
}
