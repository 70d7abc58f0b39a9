// Test helpers: a fresh start of the program (prefs in a temporary file, no input held, time at normal speed) and
// the host's own commands for input and time.
using System.IO;
using System.Linq;
using Example;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
    public static class Game
    {
        static readonly string prefs = Path.Combine(Path.GetTempPath(), "game-tests-" + System.Environment.ProcessId + ".prefs");

        /// <summary>Loads a scene as a fresh program start would find it.</summary>
        public static void Load(string scene, int seed = 1)
        {
            PlayerPrefs.FilePath = prefs;
            PlayerPrefs.DeleteAll();
            Input.ResetAll();
            Application.hasQuit = false;
            Time.timeScale = 1f;
            Time.fixedDeltaTime = 0.02f;
            Random.InitState(seed);
            Title3.modeSelect = false;
            GameManager.friendHPMax = 100f;
            GameManager.staminaMax = 100f;
            GameManager.exp = 30f;
            PlayerAction.healSwordOn = false;
            Host.Start(scene);
            Host.Screen();
        }

        public static void Press(int button) => Host.Run("press " + button);
        public static void Wait(float seconds) => Host.Run("wait " + seconds.ToString(System.Globalization.CultureInfo.InvariantCulture));
        public static void Axis(string name, float value) => Input.SetAxis(name, value);

        /// <summary>The screen's text since the last call: scene, camera, UI, sounds and log.</summary>
        public static string Screen() => Host.Screen();

        public static GameObject Find(string name) => Engine.Objects.FirstOrDefault(g => g.name == name);
        public static T Get<T>(string name) => Find(name).GetComponent<T>();
        public static bool Shown(string name) => Find(name)?.activeInHierarchy == true;
    }
}
