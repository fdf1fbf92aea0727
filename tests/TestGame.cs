/*
 * Wraps one run of the game for a test. The constructor starts the host on a fresh temporary data
 * folder and, unless play is false, clicks the first menu slot and steps three frames into the
 * world. Input methods only set key, button and axis state, and nothing happens until Step or
 * Seconds advances frames. Mark and Logged slice the shared log by position. Dispose removes the
 * folder and fails the test if the engine recorded any errors.
 */
using System;
using System.IO;
using System.Linq;
using Example;
using Example.Scenes;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

// The engine stand-in is one static world: tests take turns.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Game.Tests
{
    // Starts the game as the example does, with its save files in a temporary folder.
    public sealed class TestGame : IDisposable
    {
        /// <summary>
        /// A new GUID per instance keeps each test's save files apart.
        /// </summary>
        public readonly string DataPath = Path.Combine(Path.GetTempPath(), "game-tests-" + Guid.NewGuid().ToString("N"));
        int logMark;

        public TestGame(bool play = true)
        {
            Directory.CreateDirectory(DataPath);
            Host.Start(DataPath);
            if (!play) return;
            Host.Click("MainMenuManager.OnPlayWorld", 1);
            Step(3);
        }

        public PlayerManager Player => Host.Player;
        public Vector3 Position => Player.transform.position;

        public void Step(int frames = 1) => EngineHost.Step(frames);
        /// <summary>
        /// Rounded up at 60 frames per second, so 1.5 s is 90 frames and any fraction of a frame
        /// costs a whole one.
        /// </summary>
        public void Seconds(float seconds) => EngineHost.Step((int)Math.Ceiling(seconds * 60f));

        public void Hold(KeyCode key) => EngineHost.SetKey(key, true);
        public void Release(KeyCode key) => EngineHost.SetKey(key, false);
        /// <summary>
        /// Tap and Button each take two frames: one with the input down and one with it up.
        /// </summary>
        public void Tap(KeyCode key) { Hold(key); Step(); Release(key); Step(); }
        public void Axis(string name, float value) => EngineHost.SetAxis(name, value);
        public void Button(string name) { EngineHost.SetButton(name, true); Step(); EngineHost.SetButton(name, false); Step(); }
        public void HoldButton(string name, bool down) => EngineHost.SetButton(name, down);

        public void Teleport(float x, float y) => Host.Teleport(x, y);
        public static T Find<T>() => Kit.Find<T>();
        public static GameObject Named(string name) => Kit.Named(name);
        public static bool Loaded(int scene) => SceneManager.GetSceneByBuildIndex(scene).isLoaded;

        // Log lines since the last call to Mark().
        public void Mark() => logMark = EngineHost.Log.Count;
        /// <summary>
        /// Only the lines added after the mark are returned. Before any Mark, logMark is 0, so the
        /// whole log is included.
        /// </summary>
        public string[] Logged => EngineHost.Log.Skip(logMark).Select(l => l.text).ToArray();
        public bool Saw(string text) => Logged.Any(l => l.Contains(text));

        // No game script may have thrown during the test.
        public void Dispose()
        {
            // Only IOException from the delete is ignored. The error check still runs.
            try { Directory.Delete(DataPath, true); } catch (IOException) { }
            Assert.Empty(EngineHost.Errors);
        }
    }
}
