// Stand-in for the Unity player's own side: the one entry that the host program (example/) and the
// tests call to register scenes, feed input, step frames and read the log. Nothing in src/ calls it.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public static class EngineHost
    {
        public static bool QuitRequested => Engine.quitRequested;
        public static IReadOnlyList<(int frame, string text)> Log => Engine.log;
        public static IReadOnlyList<string> Errors => Engine.errors;
        public static event Action<int, string> Logged
        {
            add => Engine.Logged += value;
            remove => Engine.Logged -= value;
        }

        public static string DataPath { set => Application.persistentDataPath = value; }

        // Forgets every object, scene, input and log line; registered scene builders stay.
        public static void Reset() => Engine.Reset();

        public static void RegisterScene(int buildIndex, string name, Action build) =>
            SceneManager.builders[buildIndex] = (name, build);

        public static void Step(int frames = 1)
        {
            for (int i = 0; i < frames && !Engine.quitRequested; i++) Engine.Step();
        }

        // Scene loads asked for outside a frame (by the host) take effect here.
        public static void ApplySceneChanges() => SceneManager.ProcessOperations();

        public static void SetAxis(string name, float value) => Input.SetAxis(name, value);
        public static void SetKey(KeyCode key, bool down) => Input.SetKey(key, down);
        public static void SetButton(string name, bool down)
        {
            if (down) Input.buttons.Add(name); else Input.buttons.Remove(name);
        }

        // An animation clip's event: when the parameter is set (trigger, or bool to true), after delay
        // seconds the method is called on the animator's GameObject. A clip that belongs to one form
        // (clipOwner, the form's graphic or root) is the one played only while that object is active.
        public static void AddAnimationEvent(Animator animator, string parameter, float delay, string method, GameObject clipOwner = null) =>
            animator.events.Add((parameter, delay, method, clipOwner));

        public static IEnumerable<(int index, string name)> LoadedScenes =>
            SceneManager.Loaded.Select(s => (s.buildIndex, s.name));

        public static IEnumerable<GameObject> Objects => Engine.objects.Where(o => !o.destroyed);
    }
}
