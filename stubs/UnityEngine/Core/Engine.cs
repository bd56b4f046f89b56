// Stand-in-only driver of the engine: the player loop with a fixed simulated time step, messages, coroutines, destroys.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public static class Engine
    {
        public const float FrameTime = 1f / 60f;
        public static bool QuitRequested { get; internal set; }   // Application.Quit was called

        internal static readonly SortedDictionary<int, Object> s_objects = new SortedDictionary<int, Object>();
        internal static readonly List<GameObject> s_gameObjects = new List<GameObject>();
        internal static readonly List<Behaviour> s_behaviours = new List<Behaviour>();
        internal static readonly List<Coroutine> s_coroutines = new List<Coroutine>();
        internal static readonly List<(Object obj, float at)> s_pendingDestroy = new List<(Object, float)>();
        internal static readonly List<Action> s_endOfFrame = new List<Action>();   // scene loads queued for the end of the frame

        // ---- the frame ----
        public static void Step()
        {
            Time.Advance();
            foreach (Behaviour b in Live())
                if (b.m_onEnabled && !b.m_started)
                {
                    b.m_started = true;
                    if (Call(b, "Start", null) is IEnumerator r && b is MonoBehaviour m) StartCoroutine(m, r, null);
                }
            while (Time.s_fixedTime + Time.fixedDeltaTime <= Time.s_time && Time.fixedDeltaTime > 0f)
            {
                Time.s_fixedTime += Time.fixedDeltaTime;
                Time.s_inFixed = true;
                try { Send("FixedUpdate"); Resume(c => c.m_wait is WaitForFixedUpdate); }
                finally { Time.s_inFixed = false; }
            }
            Send("Update");
            Resume(Ready);
            Send("LateUpdate");
            Resume(c => c.m_wait is WaitForEndOfFrame);
            foreach (var p in s_pendingDestroy.Where(p => p.at <= Time.s_time).ToList()) { s_pendingDestroy.Remove(p); DestroyNow(p.obj); }
            List<Action> loads = s_endOfFrame.ToList();
            s_endOfFrame.Clear();
            foreach (Action a in loads) a();
        }

        public static void Run(float seconds)
        {
            int frames = (int)Math.Ceiling(seconds / FrameTime - 1e-3);
            for (int i = 0; i < frames && !QuitRequested; i++) Step();
        }

        public static void Reset()
        {
            foreach (GameObject g in s_gameObjects.ToList()) if (g.transform.m_parent == null) DestroyNow(g);
            foreach (Object o in s_objects.Values.ToList()) Erase(o);
            s_gameObjects.Clear(); s_behaviours.Clear(); s_coroutines.Clear(); s_pendingDestroy.Clear(); s_endOfFrame.Clear();
            QuitRequested = false;
            Time.Reset();
            SceneManagement.SceneManager.Reset();
            PlayerPrefs.DeleteAll();
            Resources.s_cache.Clear();
            LayerMask.Reset();
            Input.Reset();
            Application.targetFrameRate = -1;
            Random.InitState(0);
        }

        static List<Behaviour> Live() => s_behaviours.Where(b => !b.m_destroyed && !b.m_gameObject.m_asset).ToList();

        static void Send(string message)
        {
            foreach (Behaviour b in Live())
                if (b.m_onEnabled && b.m_started && !b.m_destroyed) Call(b, message, null);
        }

        // ---- messages, found by reflection on any access level ----
        static readonly Dictionary<(Type, string), MethodInfo> s_methods = new Dictionary<(Type, string), MethodInfo>();

        // engine messages take no argument; SendMessage, OnApplicationPause and coroutines by name may take one
        internal static MethodInfo FindMethod(Type type, string name, bool withArg = true)
        {
            if (s_methods.TryGetValue((type, name + withArg), out MethodInfo found)) return found;
            for (Type t = type; t != null && t != typeof(MonoBehaviour) && t != typeof(Behaviour) && found == null; t = t.BaseType)
                found = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                    .Where(m => m.Name == name && m.GetParameters().Length <= (withArg ? 1 : 0)).OrderBy(m => m.GetParameters().Length).FirstOrDefault();
            return s_methods[(type, name + withArg)] = found;
        }

        internal static object Call(Component target, string name, object arg, bool withArg = false)
        {
            MethodInfo m = FindMethod(target.GetType(), name, withArg);
            if (m == null) return null;
            try { return m.Invoke(target, m.GetParameters().Length == 0 ? null : new[] { arg }); }
            catch (TargetInvocationException e) { Debug.LogException(e.InnerException); }
            catch (ArgumentException e) { Debug.LogException(e); }
            return null;
        }

        internal static void Broadcast(string name) { foreach (Behaviour b in Live()) if (b.isActiveAndEnabled) Call(b, name, null); }

        // ---- active state: Awake once active, OnEnable/OnDisable as the state changes ----
        internal static void Refresh(GameObject g)
        {
            if (g.m_asset || g.m_destroyed) return;
            bool active = g.activeInHierarchy;
            foreach (Component c in g.m_components.ToList())
                if (c is Behaviour b) UpdateState(b, active);
            foreach (Transform t in g.transform.m_children.ToList()) Refresh(t.m_gameObject);
        }

        internal static void UpdateState(Behaviour b, bool active)
        {
            if (b.m_destroyed || s_suspended > 0) return;
            if (active && !b.m_awoken) { b.m_awoken = true; Call(b, "Awake", null); if (b.m_destroyed) return; }
            bool want = active && b.m_enabled && b.m_gameObject.activeInHierarchy;
            if (want && !b.m_onEnabled) { b.m_onEnabled = true; Call(b, "OnEnable", null); }
            else if (!want && b.m_onEnabled) { b.m_onEnabled = false; Call(b, "OnDisable", null); }
            if (!active && b is MonoBehaviour m) StopAll(m);
        }

        internal static int s_suspended;   // while Instantiate builds a copy

        // ---- destroy ----
        internal static void DestroyNow(Object o)
        {
            if (Object.IsNull(o)) return;
            if (o is Transform t) { Debug.LogError("Destroying the transform component is not permitted."); return; }
            if (o is GameObject g)
            {
                foreach (Transform c in g.transform.m_children.ToList()) DestroyNow(c.m_gameObject);
                foreach (Component c in g.m_components.ToList()) if (!(c is Transform)) DestroyNow(c);
                if (g.m_destroyed) return;
                g.transform.m_parent?.m_children.Remove(g.transform);
                s_gameObjects.Remove(g);
                Erase(g.transform);
                Erase(g);
                return;
            }
            if (o is Behaviour b)
            {
                if (b.m_onEnabled) { b.m_onEnabled = false; Call(b, "OnDisable", null); }
                if (b is MonoBehaviour m) StopAll(m);
                if (b.m_awoken) Call(b, "OnDestroy", null);
                s_behaviours.Remove(b);
            }
            if (o is Component c2) c2.m_gameObject.m_components.Remove(c2);
            Erase(o);
        }

        static void Erase(Object o) { o.m_destroyed = true; s_objects.Remove(o.m_id); }

        // ---- coroutines ----
        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine, string name)
        {
            if (routine == null) return null;
            if (!owner.m_gameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the game object '" + owner.name + "' is inactive!");
                return null;
            }
            var c = new Coroutine { m_routine = routine, m_owner = owner, m_name = name };
            s_coroutines.Add(c);
            Advance(c);
            return c;
        }

        static void Advance(Coroutine c)
        {
            bool more;
            try { more = c.m_routine.MoveNext(); }
            catch (Exception e) { Debug.LogException(e); more = false; }
            if (c.m_done) return;
            if (!more) { Finish(c); return; }
            object y = c.m_routine.Current;
            c.m_frame = Time.frameCount;
            if (y is IEnumerator nested) y = StartCoroutine(c.m_owner, nested, null);
            c.m_wait = y is Coroutine child && child.m_done ? null : y;
            if (y is WaitForSeconds w) c.m_until = Time.time + w.m_seconds;
        }

        static void Finish(Coroutine c)
        {
            c.m_done = true;
            s_coroutines.Remove(c);
            foreach (Coroutine parent in s_coroutines.Where(p => p.m_wait == c).ToList()) { parent.m_wait = null; Advance(parent); }
        }

        internal static void Stop(Coroutine c) { if (!c.m_done) Finish(c); }
        static void StopAll(MonoBehaviour m) { foreach (Coroutine c in s_coroutines.Where(c => ReferenceEquals(c.m_owner, m)).ToList()) Stop(c); }

        static bool Ready(Coroutine c)
        {
            switch (c.m_wait)
            {
                case null: return Time.frameCount > c.m_frame;
                case WaitForSeconds _: return Time.frameCount > c.m_frame && Time.time >= c.m_until;
                case AsyncOperation op: return op.isDone;
                // Unlike Unity, which polls a request without holding up the frame, this waits for
                // up to 30 seconds until the request ends, so the simulated clock does not move
                // while the answer is pending.
                case WWW www: www.Wait(); return www.isDone;
                case Coroutine _: case WaitForEndOfFrame _: case WaitForFixedUpdate _: return false;
                default: return Time.frameCount > c.m_frame;
            }
        }

        static void Resume(Func<Coroutine, bool> ready)
        {
            foreach (Coroutine c in s_coroutines.ToList())
                if (!c.m_done && ready(c)) { c.m_wait = null; Advance(c); }
        }
    }
}
