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
            Fresh(seed);
            Host.Start(scene);
            Host.Screen();
        }

        /// <summary>A fresh program start: no saved values, no input, normal time, the game's statics at their start values.</summary>
        public static void Fresh(int seed = 1)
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
        }

        /// <summary>Loads Main with the tutorial already seen and waits until the player has control.</summary>
        public static void Play(bool continueGame = false)
        {
            if (!continueGame) Fresh();
            PlayerPrefs.SetInt("Tuto", 1);
            Title3.modeSelect = continueGame;
            Host.Start("Main");
            for (int i = 0; i < 600 && !Manager.GameStart(); i++) Engine.Frame();
            Assert.True(Manager.GameStart());
            Wait(1f);
            Host.Screen();
        }

        public static GameManager Manager => Get<GameManager>("GameManager");
        public static GameObject Player => Find("Player");
        public static Vector3 Spawn => Scenes.Spawn;

        /// <summary>Puts the player at a place at once, as arranging a test needs.</summary>
        public static void Teleport(Vector3 position) => Player.transform.position = position;

        /// <summary>Holds the stick forward with Run for the given seconds, then lets go.</summary>
        public static void Run(float seconds)
        {
            Axis("Run", 1);
            Axis("Vertical", 1);
            Wait(seconds);
            Axis("Run", 0);
            Axis("Vertical", 0);
        }

        /// <summary>An axis held for one frame, as a tap of the D-pad.</summary>
        public static void Tap(string axis, float value)
        {
            Axis(axis, value);
            Engine.Frame();
            Axis(axis, 0);
        }

        public static string Text(string name) => Get<TMPro.TextMeshProUGUI>(name).text;
        public static float Food => -Manager.foodLevel.transform.localPosition.y;

        public static void Press(int button) => Host.Run("press " + button);
        public static void Wait(float seconds) => Host.Run("wait " + seconds.ToString(System.Globalization.CultureInfo.InvariantCulture));
        public static void Axis(string name, float value) => Input.SetAxis(name, value);
        public static void Click(string button) => Host.Click(button);

        /// <summary>The screen's text since the last call: scene, camera, UI, sounds and log.</summary>
        public static string Screen() => Host.Screen();

        public static GameObject Find(string name) => Engine.Objects.FirstOrDefault(g => g.name == name);
        public static T Get<T>(string name) => Find(name).GetComponent<T>();
        public static bool Shown(string name) => Find(name)?.activeInHierarchy == true;
    }
}
