// Stand-in for Unity's smaller components and assets: Animator (parameters, triggers used up at the end of
// the frame, and the animation events the host attaches), ParticleSystem, LineRenderer, Camera,
// SpriteRenderer, SpriteMask, Material, Sprite and the inspector attributes.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Animator : Behaviour
    {
        readonly Dictionary<string, object> parameters = new Dictionary<string, object>();
        internal readonly List<(string parameter, float delay, string method, GameObject clipOwner)> events = new List<(string, float, string, GameObject)>();
        static readonly List<(Animator animator, string trigger)> setTriggers = new List<(Animator, string)>();
        public float speed = 1f;

        public void SetBool(string name, bool value)
        {
            bool old = GetBool(name);
            parameters[name] = value;
            if (old == value) return;
            Engine.Log("animator " + this.name + ": " + name + " = " + value.ToString().ToLower());
            if (value) Fire(name);
        }
        public bool GetBool(string name) => parameters.TryGetValue(name, out var v) && v is bool b && b;

        public void SetTrigger(string name)
        {
            parameters[name] = true;
            setTriggers.Add((this, name));
            Engine.Log("animator " + this.name + ": trigger " + name);
            Fire(name);
        }

        public void SetFloat(string name, float value) => parameters[name] = value;
        public float GetFloat(string name) => parameters.TryGetValue(name, out var v) && v is float f ? f : 0f;

        // The clip that a parameter starts calls its events on this GameObject after their time; a form's
        // own clip only while that form's object is active.
        void Fire(string parameter)
        {
            if (!gameObject.activeInHierarchy) return;
            foreach (var e in events)
                if (e.parameter == parameter && (e.clipOwner == null || e.clipOwner.activeInHierarchy))
                    Engine.animationEvents.Add(new Engine.PendingCall
                    {
                        target = this, method = e.method, time = Time.time + e.delay / Math.Max(speed, 0.0001f),
                        messageTarget = gameObject
                    });
        }

        // The transition that a trigger starts uses it up: at the end of the frame in which it was set.
        internal static void ConsumeTriggers()
        {
            // Every trigger set this frame is cleared here at the end of the frame, whether or not
            // anything used it; Unity leaves a trigger set until a transition consumes it.
            foreach (var t in setTriggers) t.animator.parameters[t.trigger] = false;
            setTriggers.Clear();
        }

        internal static void RunEvents()
        {
            foreach (var call in Engine.animationEvents.ToArray())
            {
                if (call.time > Time.time + 1e-5f) continue;
                Engine.animationEvents.Remove(call);
                var a = (Animator)call.target;
                if (!a.destroyed && a.gameObject.activeInHierarchy) call.messageTarget.SendMessage(call.method);
            }
        }
    }

    public class ParticleSystem : Component
    {
        public bool isPlaying { get; private set; }
        /// <summary>
        /// Play only raises the flag and logs, so no particles are made and isPlaying stays true.
        /// In Unity, isPlaying turns false once a non-looping system finishes.
        /// </summary>
        public void Play()
        {
            isPlaying = true;
            Engine.Log("particles " + name + ": play");
        }
    }

    public class LineRenderer : Renderer
    {
        Vector3[] points = new Vector3[0];
        public int positionCount
        {
            get => points.Length;
            set => Array.Resize(ref points, value);
        }
        public void SetPosition(int index, Vector3 position) => points[index] = position;
    }

    public class Renderer : Component
    {
        bool isEnabled = true;
        public bool enabled { get => isEnabled; set => isEnabled = value; }
    }

    public class SpriteRenderer : Renderer
    {
        public Sprite sprite;
    }

    public class SpriteMask : Renderer
    {
        public Sprite sprite;
    }

    public class Camera : Behaviour
    {
        /// <summary>
        /// Returns the first active Camera, whatever its tag; Unity returns the first enabled
        /// camera tagged MainCamera.
        /// </summary>
        public static Camera main => Object.FindObjectOfType<Camera>();
    }

    public class Material : Object
    {
        public Material(string name) { this.name = name; }
    }

    public class Sprite : Object
    {
        public Sprite(string name) { this.name = name; }
    }

    [AttributeUsage(AttributeTargets.Field, AllowMultiple = true)]
    public class HeaderAttribute : Attribute { public HeaderAttribute(string header) { } }
    [AttributeUsage(AttributeTargets.Field, AllowMultiple = true)]
    public class SpaceAttribute : Attribute { public SpaceAttribute() { } public SpaceAttribute(float height) { } }
    [AttributeUsage(AttributeTargets.Field)]
    public class SerializeField : Attribute { }
    [AttributeUsage(AttributeTargets.Field)]
    public class HideInInspector : Attribute { }
    [AttributeUsage(AttributeTargets.Field)]
    public class RangeAttribute : Attribute { public RangeAttribute(float min, float max) { } }
    [AttributeUsage(AttributeTargets.Field)]
    public class TextAreaAttribute : Attribute { public TextAreaAttribute() { } public TextAreaAttribute(int minLines, int maxLines) { } }
    [AttributeUsage(AttributeTargets.Field)]
    public class TooltipAttribute : Attribute { public TooltipAttribute(string tooltip) { } }
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public class RequireComponent : Attribute { public RequireComponent(Type type) { } }
}
