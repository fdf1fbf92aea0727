// Stand-in for Unity's UnityEngine object model: Object, GameObject, Component, Behaviour,
// MonoBehaviour with Unity's life cycle, coroutines and messages, run by the frame loop in Engine.cs.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        string objectName;
        internal bool destroyed;

        public virtual string name { get => objectName; set => objectName = value; }

        static bool Alive(Object o) => !ReferenceEquals(o, null) && !o.destroyed;
        public static bool operator ==(Object a, Object b)
        {
            bool la = Alive(a), lb = Alive(b);
            if (!la || !lb) return la == lb;
            return ReferenceEquals(a, b);
        }
        public static bool operator !=(Object a, Object b) => !(a == b);
        public static implicit operator bool(Object o) => Alive(o);
        public override bool Equals(object o) => o is Object other ? this == other : (o == null && !Alive(this));
        public override int GetHashCode() => base.GetHashCode();
        public override string ToString() => name;

        public static T Instantiate<T>(T original) where T : Object => Engine.Clone(original, null, null, null);
        public static T Instantiate<T>(T original, Transform parent) where T : Object => Engine.Clone(original, parent, null, null);
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object =>
            Engine.Clone(original, null, position, rotation);
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation, Transform parent) where T : Object =>
            Engine.Clone(original, parent, position, rotation);

        public static void Destroy(Object obj) => Engine.Destroy(obj, 0f);
        public static void Destroy(Object obj, float t) => Engine.Destroy(obj, t);

        // Over the components of active objects, interfaces too; the first in creation order.
        public static T FindObjectOfType<T>()
        {
            foreach (var c in Engine.components)
                if (c is T t && !c.destroyed && c.gameObject.activeInHierarchy) return t;
            return default;
        }
        public static T[] FindObjectsOfType<T>()
        {
            var list = new List<T>();
            foreach (var c in Engine.components)
                if (c is T t && !c.destroyed && c.gameObject.activeInHierarchy) list.Add(t);
            return list.ToArray();
        }
    }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        bool active = true;
        /// <summary>
        /// Any string can be set as the tag here, while Unity throws when the tag is not defined in
        /// its tag list.
        /// </summary>
        public string tag = "Untagged";
        public int layer;
        internal SceneManagement.Scene sceneRef;

        public GameObject() : this("New Game Object") { }
        public GameObject(string name)
        {
            this.name = name;
            sceneRef = Engine.SceneForNewObject();
            Engine.objects.Add(this);
            var t = new Transform();
            t.gameObject = this;
            components.Add(t);
            Engine.components.Add(t);
        }
        public GameObject(string name, params Type[] types) : this(name)
        {
            foreach (var type in types) AddComponent(type);
        }

        public Transform transform => (Transform)components[0];
        public GameObject gameObject => this;
        public SceneManagement.Scene scene => transform.root.gameObject.sceneRef;
        public bool activeSelf => active;
        public bool activeInHierarchy =>
            active && !destroyed && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

        public void SetActive(bool value)
        {
            if (active == value) return;
            active = value;
            Engine.RefreshTree(this);
        }

        public bool CompareTag(string t) => tag == t;

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));
        /// <summary>
        /// RequireComponent attributes on the type are ignored here, whereas Unity's AddComponent
        /// also adds each component that the type requires.
        /// </summary>
        public Component AddComponent(Type type)
        {
            var c = (Component)Activator.CreateInstance(type, true);
            c.gameObject = this;
            components.Add(c);
            Engine.components.Add(c);
            Engine.Refresh(c);
            return c;
        }

        public T GetComponent<T>()
        {
            foreach (var c in components)
                if (c is T t && !c.destroyed) return t;
            return default;
        }
        public Component GetComponent(Type type)
        {
            foreach (var c in components)
                if (type.IsInstanceOfType(c) && !c.destroyed) return c;
            return null;
        }
        public T[] GetComponents<T>()
        {
            var list = new List<T>();
            foreach (var c in components)
                if (c is T t && !c.destroyed) list.Add(t);
            return list.ToArray();
        }
        public T GetComponentInChildren<T>() => GetComponentInChildren<T>(false);
        public T GetComponentInChildren<T>(bool includeInactive)
        {
            if (!includeInactive && !activeInHierarchy) return default;
            var own = GetComponent<T>();
            if (own != null) return own;
            foreach (var child in transform.children)
            {
                var found = child.gameObject.GetComponentInChildren<T>(includeInactive);
                if (found != null) return found;
            }
            return default;
        }
        public T[] GetComponentsInChildren<T>(bool includeInactive = false)
        {
            var list = new List<T>();
            CollectInChildren(list, includeInactive);
            return list.ToArray();
        }
        void CollectInChildren<T>(List<T> list, bool includeInactive)
        {
            if (!includeInactive && !activeInHierarchy) return;
            list.AddRange(GetComponents<T>());
            foreach (var child in transform.children) child.gameObject.CollectInChildren(list, includeInactive);
        }
        public T GetComponentInParent<T>()
        {
            for (var t = transform; t != null; t = t.parent)
            {
                var found = t.gameObject.GetComponent<T>();
                if (found != null) return found;
            }
            return default;
        }

        public void SendMessage(string methodName) => Engine.SendMessage(this, methodName, null, false);
        public void SendMessage(string methodName, object value) => Engine.SendMessage(this, methodName, value, true);
    }

    public class Component : Object
    {
        internal GameObject go;
        internal bool awoken, enabledState, started;

        public GameObject gameObject { get => go; internal set => go = value; }
        public Transform transform => go.transform;
        public string tag { get => go.tag; set => go.tag = value; }
        public override string name { get => go.name; set => go.name = value; }

        public bool CompareTag(string t) => go.tag == t;
        public T GetComponent<T>() => go.GetComponent<T>();
        public Component GetComponent(Type type) => go.GetComponent(type);
        public T[] GetComponents<T>() => go.GetComponents<T>();
        public T GetComponentInChildren<T>() => go.GetComponentInChildren<T>();
        public T GetComponentInChildren<T>(bool includeInactive) => go.GetComponentInChildren<T>(includeInactive);
        public T[] GetComponentsInChildren<T>(bool includeInactive = false) => go.GetComponentsInChildren<T>(includeInactive);
        public T GetComponentInParent<T>() => go.GetComponentInParent<T>();
    }

    public class Behaviour : Component
    {
        bool isEnabled = true;
        public bool enabled
        {
            get => isEnabled;
            set
            {
                if (isEnabled == value) return;
                isEnabled = value;
                Engine.Refresh(this);
            }
        }
    }

    public class YieldInstruction { }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public sealed class WaitForEndOfFrame : YieldInstruction { }

    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour owner;
        internal readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        internal IEnumerator routine;
        internal int resumeFrame;
        internal float resumeTime;
        internal bool endOfFrame, done;
        internal Coroutine waitingFor;
    }

    public class MonoBehaviour : Behaviour
    {
        public Coroutine StartCoroutine(IEnumerator routine) => Engine.StartCoroutine(this, routine);
        public void StopAllCoroutines() => Engine.coroutines.ForEach(r => { if (r.owner == this) r.done = true; });

        public void Invoke(string methodName, float time) => Engine.invokes.Add(new Engine.PendingCall
        {
            target = this, method = methodName, time = Time.time + time
        });

        public static void print(object message) => Debug.Log(message);
    }

    public sealed class Transform : Component
    {
        internal Transform parentTransform;
        internal readonly List<Transform> children = new List<Transform>();
        Vector3 localPos;
        Quaternion localRot = Quaternion.identity;
        Vector3 localScl = Vector3.one;

        internal Transform() { }

        public Transform parent
        {
            get => parentTransform;
            set => SetParent(value, true);
        }
        public Transform root => parentTransform == null ? this : parentTransform.root;
        /// <summary>
        /// An index out of range throws the list's ArgumentOutOfRangeException here; Unity throws a
        /// UnityException saying the child is out of bounds.
        /// </summary>
        public Transform GetChild(int index) => children[index];

        public void SetParent(Transform p) => SetParent(p, true);
        public void SetParent(Transform p, bool worldPositionStays)
        {
            Vector3 pos = position;
            Quaternion rot = rotation;
            Vector3 scl = lossyScale;
            parentTransform?.children.Remove(this);
            parentTransform = p;
            p?.children.Add(this);
            if (worldPositionStays)
            {
                position = pos;
                rotation = rot;
                Vector3 ps = p == null ? Vector3.one : p.lossyScale;
                localScl = new Vector3(Div(scl.x, ps.x), Div(scl.y, ps.y), Div(scl.z, ps.z));
            }
            Engine.RefreshTree(gameObject);
        }

        static float Div(float a, float b) => b == 0f ? 0f : a / b;

        public Vector3 localPosition { get => localPos; set => localPos = value; }
        public Quaternion localRotation { get => localRot; set => localRot = value; }
        public Vector3 localScale { get => localScl; set => localScl = value; }
        public Vector3 localEulerAngles { get => localRot.eulerAngles; set => localRot = Quaternion.Euler(value); }

        public Vector3 lossyScale => parentTransform == null ? localScl : Vector3.Scale(parentTransform.lossyScale, localScl);

        public Quaternion rotation
        {
            get => parentTransform == null ? localRot : parentTransform.rotation * localRot;
            set => localRot = parentTransform == null ? value : Quaternion.Inverse(parentTransform.rotation) * value;
        }
        public Vector3 eulerAngles { get => rotation.eulerAngles; set => rotation = Quaternion.Euler(value); }

        public Vector3 position
        {
            get => parentTransform == null ? localPos : parentTransform.TransformPoint(localPos);
            set => localPos = parentTransform == null ? value : parentTransform.InverseTransformPoint(value);
        }

        public Vector3 TransformPoint(Vector3 p) => position + rotation * Vector3.Scale(lossyScale, p);
        public Vector3 InverseTransformPoint(Vector3 p)
        {
            Vector3 local = Quaternion.Inverse(rotation) * (p - position);
            Vector3 s = lossyScale;
            return new Vector3(Div(local.x, s.x), Div(local.y, s.y), Div(local.z, s.z));
        }
        public Vector3 TransformDirection(Vector3 d) => rotation * d;

        /// <summary>
        /// Setting up or right turns only about z, using the x and y of the vectors, so any z
        /// component is ignored; Unity uses a full 3D from-to rotation. For example, setting up to
        /// (0, 0, 1) gives atan2(0, 0) - atan2(1, 0) = 0 - 90 degrees, a -90 degree turn about z,
        /// where Unity would tilt up toward z.
        /// </summary>
        public Vector3 up { get => rotation * Vector3.up; set => rotation = FromTo(Vector3.up, value); }
        public Vector3 right { get => rotation * Vector3.right; set => rotation = FromTo(Vector3.right, value); }
        public Vector3 forward { get => rotation * Vector3.forward; set => rotation = Quaternion.LookRotation(value); }

        // For 2D directions: the rotation about z that turns from into to.
        static Quaternion FromTo(Vector3 from, Vector3 to)
        {
            float angle = Mathf.Atan2(to.y, to.x) - Mathf.Atan2(from.y, from.x);
            return Quaternion.AngleAxis(angle * Mathf.Rad2Deg, Vector3.forward);
        }

        public void Translate(Vector3 translation) => Translate(translation, Space.Self);
        public void Translate(Vector3 translation, Space relativeTo) =>
            position += relativeTo == Space.World ? translation : TransformDirection(translation);
        public void Translate(float x, float y, float z) => Translate(new Vector3(x, y, z));
    }

    public enum Space { World, Self }
}
