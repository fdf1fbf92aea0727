// Stand-in for Unity's player loop: keeps every object and component, runs the life cycle callbacks,
// coroutines, invokes, animation events, destruction and scene loads, one fixed step per frame.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    internal static class Engine
    {
        internal class PendingCall
        {
            public object target;
            public string method;
            public float time;
            public GameObject messageTarget;
        }

        internal static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly List<Component> components = new List<Component>();
        internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
        internal static readonly List<PendingCall> invokes = new List<PendingCall>();
        internal static readonly List<PendingCall> animationEvents = new List<PendingCall>();
        static readonly List<(Object obj, float time)> toDestroy = new List<(Object, float)>();
        static readonly Dictionary<(Type, string, int), MethodInfo> methods = new Dictionary<(Type, string, int), MethodInfo>();

        internal static int frame;
        internal static float time;
        internal static bool quitRequested;
        internal static int deferDepth;
        static readonly List<Component> deferred = new List<Component>();
        internal static Scene buildingScene;

        internal static readonly List<(int frame, string text)> log = new List<(int, string)>();
        internal static event Action<int, string> Logged;
        internal static readonly List<string> errors = new List<string>();

        internal static void Log(string text)
        {
            log.Add((frame, text));
            Logged?.Invoke(frame, text);
        }

        internal static void Reset()
        {
            foreach (var c in components) c.destroyed = true;
            foreach (var o in objects) o.destroyed = true;
            objects.Clear(); components.Clear(); coroutines.Clear(); invokes.Clear(); animationEvents.Clear();
            toDestroy.Clear(); deferred.Clear(); log.Clear(); errors.Clear();
            frame = 0; time = 0f; quitRequested = false; deferDepth = 0; buildingScene = null;
            Time.timeScale = 1f;
            Animator.ConsumeTriggers();
            Input.Reset();
            Physics2D.Reset();
            SceneManager.Reset();
        }

        internal static Scene SceneForNewObject() => buildingScene ?? SceneManager.GetActiveScene();

        // ---- life cycle ----

        static bool Live(Component c) =>
            !c.destroyed && c.gameObject.activeInHierarchy && (!(c is Behaviour b) || b.enabled);

        internal static void Refresh(Component c)
        {
            if (deferDepth > 0) { if (!deferred.Contains(c)) deferred.Add(c); return; }
            if (c.destroyed) return;
            if (!c.awoken && c.gameObject.activeInHierarchy)
            {
                c.awoken = true;
                Call(c, "Awake");
            }
            if (!c.awoken) return;
            bool live = Live(c);
            if (live && !c.enabledState) { c.enabledState = true; Call(c, "OnEnable"); }
            else if (!live && c.enabledState) { c.enabledState = false; Call(c, "OnDisable"); }
        }

        internal static void RefreshTree(GameObject go)
        {
            if (!go.activeInHierarchy) coroutines.ForEach(r => { if (r.owner.gameObject == go) r.done = true; });
            foreach (var c in go.components.ToArray()) Refresh(c);
            foreach (var child in go.transform.children.ToArray()) RefreshTree(child.gameObject);
        }

        // Objects made while a scene is built or an object is copied get their fields first, then Awake.
        internal static void BeginDefer() => deferDepth++;
        internal static void EndDefer()
        {
            if (--deferDepth > 0) return;
            var list = deferred.ToArray();
            deferred.Clear();
            foreach (var c in list) Refresh(c);
        }

        static MethodInfo Find(Type type, string name, int parameters)
        {
            var key = (type, name, parameters);
            if (methods.TryGetValue(key, out var m)) return m;
            for (var t = type; t != null && t != typeof(MonoBehaviour) && t != typeof(object); t = t.BaseType)
            {
                m = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                    .FirstOrDefault(x => x.Name == name && x.GetParameters().Length == parameters);
                if (m != null) break;
            }
            methods[key] = m;
            return m;
        }

        internal static void Call(Component c, string name, params object[] args)
        {
            var m = Find(c.GetType(), name, args.Length);
            if (m == null) return;
            Invoke(c, m, args);
        }

        static object Invoke(Component c, MethodInfo m, object[] args)
        {
            try
            {
                var result = m.Invoke(c, args);
                if (result is IEnumerator routine && c is MonoBehaviour mb) StartCoroutine(mb, routine);
                return result;
            }
            catch (TargetInvocationException e)
            {
                var inner = e.InnerException ?? e;
                string text = "error: " + inner.GetType().Name + ": " + inner.Message + " in " + c.GetType().Name + "." + m.Name +
                              " (" + c.name + ")\n" + inner.StackTrace;
                errors.Add(text);
                Log(text);
                return null;
            }
        }

        internal static void SendMessage(GameObject go, string method, object value, bool withValue)
        {
            if (!go || !go.activeInHierarchy) return;
            bool found = false;
            foreach (var c in go.components.ToArray())
            {
                if (!(c is MonoBehaviour)) continue;
                var m = withValue ? Find(c.GetType(), method, 1) : null;
                if (m == null) m = Find(c.GetType(), method, 0);
                if (m == null) continue;
                found = true;
                Invoke(c, m, m.GetParameters().Length == 1 ? new[] { value } : new object[0]);
            }
            if (!found) Log("SendMessage " + method + " has no receiver on " + go.name);
        }

        // ---- the frame ----

        internal static void Step()
        {
            frame++;
            Time.deltaTime = Time.fixedDeltaTime = Time.step * Time.timeScale;
            time += Time.deltaTime;
            Input.BeginFrame();

            // Exactly one FixedUpdate phase and one physics step run each frame, with
            // fixedDeltaTime equal to deltaTime, and they still run at timeScale 0. Unity runs
            // FixedUpdate zero or more times per frame at a fixed interval and calls none while
            // timeScale is zero.
            Phase("FixedUpdate");
            Physics2D.Simulate();
            Phase("Update");
            RunInvokes();
            RunCoroutines(false);
            Animator.RunEvents();
            Phase("LateUpdate");
            RunCoroutines(true);
            Animator.ConsumeTriggers();
            RunDestroys();
            SceneManager.ProcessOperations();
        }

        static void Phase(string name)
        {
            foreach (var c in components.ToArray())
            {
                if (!(c is MonoBehaviour) || !Live(c)) continue;
                if (!c.started)
                {
                    c.started = true;
                    Call(c, "Start");
                    if (!Live(c)) continue;
                }
                var m = Find(c.GetType(), name, 0);
                if (m != null) Invoke(c, m, new object[0]);
            }
        }

        static void RunInvokes()
        {
            foreach (var call in invokes.ToArray())
            {
                if (call.time > time + 1e-5f) continue;
                invokes.Remove(call);
                var c = (Component)call.target;
                // A method name that no class below MonoBehaviour declares is skipped silently
                // here, where Unity logs an error that the invoked method couldn't be called.
                if (!c.destroyed) Call(c, call.method);
            }
        }

        // ---- coroutines ----

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            if (routine == null) return null;
            if (!owner.gameObject.activeInHierarchy)
            {
                Log("Coroutine couldn't be started because the game object '" + owner.name + "' is inactive!");
                return null;
            }
            var co = new Coroutine { owner = owner, routine = routine };
            co.stack.Push(routine);
            coroutines.Add(co);
            Advance(co);
            return co;
        }

        static void Advance(Coroutine co)
        {
            while (!co.done)
            {
                if (co.owner.destroyed || !co.owner.gameObject.activeInHierarchy) { co.done = true; break; }
                var top = co.stack.Peek();
                bool more;
                try { more = top.MoveNext(); }
                catch (Exception e)
                {
                    string text = "error: " + e.GetType().Name + ": " + e.Message + " in coroutine of " + co.owner.GetType().Name + "\n" + e.StackTrace;
                    errors.Add(text);
                    Log(text);
                    co.done = true;
                    break;
                }
                if (!more)
                {
                    co.stack.Pop();
                    if (co.stack.Count == 0) { co.done = true; break; }
                    continue;
                }
                co.endOfFrame = false;
                co.resumeTime = 0f;
                co.waitingFor = null;
                switch (top.Current)
                {
                    case IEnumerator nested:
                        co.stack.Push(nested);
                        continue;
                    case WaitForSeconds w:
                        co.resumeFrame = frame + 1;
                        co.resumeTime = time + w.seconds;
                        return;
                    case WaitForEndOfFrame _:
                        co.endOfFrame = true;
                        co.resumeFrame = frame;
                        return;
                    case Coroutine other:
                        co.waitingFor = other;
                        co.resumeFrame = frame + 1;
                        return;
                    default:
                        co.resumeFrame = frame + 1;
                        return;
                }
            }
        }

        static void RunCoroutines(bool endOfFrame)
        {
            foreach (var co in coroutines.ToArray())
            {
                if (co.done || co.endOfFrame != endOfFrame || co.resumeFrame > frame) continue;
                if (co.resumeTime > time + 1e-5f) continue;
                if (co.waitingFor != null && !co.waitingFor.done) continue;
                Advance(co);
            }
            coroutines.RemoveAll(c => c.done);
        }

        // ---- copies ----

        internal static T Clone<T>(T original, Transform parent, Vector3? position, Quaternion? rotation) where T : Object
        {
            GameObject source = original is GameObject g ? g : ((Component)(Object)original).gameObject;
            BeginDefer();
            var map = new Dictionary<Object, Object>();
            GameObject copy = CopyTree(source, map);
            if (parent != null) copy.transform.SetParent(parent, false);
            if (position.HasValue) copy.transform.position = position.Value;
            if (rotation.HasValue) copy.transform.rotation = rotation.Value;
            foreach (var pair in map)
                if (pair.Value is Component c && !(c is Transform)) Remap(c, map);
            foreach (var c in copy.GetComponentsInChildren<Component>(true)) Refresh(c);
            EndDefer();
            return (T)map[original];
        }

        static GameObject CopyTree(GameObject source, Dictionary<Object, Object> map)
        {
            var copy = new GameObject(map.Count == 0 ? source.name + "(Clone)" : source.name)
            {
                tag = source.tag, layer = source.layer
            };
            copy.SetActive(source.activeSelf);
            map[source] = copy;
            var st = source.transform;
            copy.transform.localPosition = st.localPosition;
            copy.transform.localRotation = st.localRotation;
            copy.transform.localScale = st.localScale;
            map[st] = copy.transform;
            var clone = typeof(object).GetMethod("MemberwiseClone", BindingFlags.Instance | BindingFlags.NonPublic);
            foreach (var c in source.components)
            {
                if (c is Transform || c.destroyed) continue;
                // MemberwiseClone copies every field, private and non-serialized ones too, and
                // shares any object a field holds unless Remap replaces it. Unity's Instantiate
                // copies only serialized fields and leaves the rest as a new instance would have
                // them.
                var cc = (Component)clone.Invoke(c, null);
                cc.gameObject = copy;
                cc.awoken = cc.enabledState = cc.started = false;
                (cc as Collider2D)?.Register();
                (cc as Rigidbody2D)?.Register();
                copy.components.Add(cc);
                components.Add(cc);
                map[c] = cc;
            }
            foreach (var child in st.children)
            {
                var cc = CopyTree(child.gameObject, map);
                cc.transform.SetParent(copy.transform, false);
            }
            return copy;
        }

        static void Remap(Component c, Dictionary<Object, Object> map)
        {
            for (var t = c.GetType(); t != null && t != typeof(Component); t = t.BaseType)
            {
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    // Only direct fields, arrays and generic lists are remapped to the copies
                    // here; references inside nested serializable objects keep pointing at the
                    // originals, whereas Unity remaps them as well.
                    var v = f.GetValue(c);
                    if (v is Object o && map.TryGetValue(o, out var mapped)) f.SetValue(c, mapped);
                    else if (v is Array a && !(v is string))
                    {
                        var copy = (Array)a.Clone();
                        for (int i = 0; i < copy.Length; i++)
                            if (copy.GetValue(i) is Object e && map.TryGetValue(e, out var me)) copy.SetValue(me, i);
                        f.SetValue(c, copy);
                    }
                    else if (v is IList list && v.GetType().IsGenericType)
                    {
                        var copy = (IList)Activator.CreateInstance(v.GetType());
                        foreach (var e in list) copy.Add(e is Object eo && map.TryGetValue(eo, out var me) ? me : e);
                        f.SetValue(c, copy);
                    }
                }
            }
        }

        // ---- destruction ----

        internal static void Destroy(Object obj, float delay)
        {
            if (!obj) return;
            toDestroy.Add((obj, time + delay));
        }

        static void RunDestroys()
        {
            foreach (var entry in toDestroy.ToArray())
            {
                if (entry.time > time + 1e-5f) continue;
                toDestroy.Remove(entry);
                DestroyNow(entry.obj);
            }
        }

        internal static void DestroyNow(Object obj)
        {
            if (!obj) return;
            // A Transform passed here is neither a GameObject nor taken by the component branch,
            // so it is ignored without a message; Unity logs an error that destroying the
            // transform component is not permitted.
            if (obj is GameObject go)
            {
                foreach (var child in go.transform.children.ToArray()) DestroyNow(child.gameObject);
                foreach (var c in go.components.ToArray()) DestroyComponent(c);
                go.destroyed = true;
                go.transform.parentTransform?.children.Remove(go.transform);
                objects.Remove(go);
            }
            else if (obj is Component c && !(c is Transform))
            {
                DestroyComponent(c);
                c.gameObject.components.Remove(c);
            }
        }

        static void DestroyComponent(Component c)
        {
            if (c.enabledState) { c.enabledState = false; Call(c, "OnDisable"); }
            if (c.awoken) Call(c, "OnDestroy");
            c.destroyed = true;
            components.Remove(c);
            coroutines.ForEach(r => { if (r.owner == (object)c) r.done = true; });
            (c as Collider2D)?.Unregister();
            (c as Rigidbody2D)?.Unregister();
        }
    }
}
