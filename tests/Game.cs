// Test helpers: a fresh start of the program (prefs in a temporary file, no input held, time at normal speed) and
// the host's own commands for input and time.
using System;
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
            Engine.ResetClock();
            UnityEngine.Random.InitState(seed);
            Title3.modeSelect = false;
            GameManager.friendHPMax = 100f;
            GameManager.staminaMax = 100f;
            GameManager.exp = 30f;
            PlayerAction.healSwordOn = false;
        }

        static readonly string[] floatKeys = { "HPMax", "HP", "Exp", "Stamina", "EHPMax", "ExpE", "AP", "EAP", "DP", "EDP" };

        /// <summary>A fresh start with a saved game of level 1 (the keys GameManager.Save writes), some values changed.</summary>
        public static void WriteSave(params (string key, float value)[] changes)
        {
            Fresh();
            var save = new System.Collections.Generic.Dictionary<string, float>
            {
                ["HPMax"] = 100, ["Level"] = 1, ["NeedExp"] = 30, ["EHPMax"] = 40, ["LevelE"] = 1, ["NeedExpE"] = 60,
                ["AP"] = 2, ["EAP"] = 2, ["DP"] = 0.1f, ["EDP"] = 0.1f, ["Stamina"] = 100, ["Camp"] = 2, ["StockM"] = 1,
            };
            foreach (var (key, value) in changes) save[key] = value;
            foreach (var (key, value) in save)
            {
                if (floatKeys.Contains(key)) PlayerPrefs.SetFloat(key, value);
                else PlayerPrefs.SetInt(key, (int)value);
            }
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

        /// <summary>Puts the player the given distance in front of an enemy, facing it, with a touch of the stick
        /// toward it, as the player keeps turning to where the stick last pointed.</summary>
        public static void Face(GameObject enemy, float distance)
        {
            Vector3 front = enemy.transform.forward;
            front.y = 0;
            front.Normalize();
            Teleport(enemy.transform.position + front * distance);
            Player.transform.rotation = Quaternion.LookRotation(-front);
            Transform cam = Camera.main.transform;
            Vector3 camForward = cam.forward;
            camForward.y = 0;
            Axis("Horizontal", Vector3.Dot(-front, cam.right));
            Axis("Vertical", Vector3.Dot(-front, camForward.normalized));
            Engine.Frame();
            Axis("Horizontal", 0);
            Axis("Vertical", 0);
        }

        /// <summary>One sword attack (button 0), waited out to the end of its clip.</summary>
        public static void Strike()
        {
            Press(0);
            Wait(0.8f);
        }

        public static GameObject Dog => Find("Dog(Clone)");

        /// <summary>Runs frames, close to the dog, until its attack is inside the just-dodge window (EDodge … DDodge).</summary>
        public static void UntilDogWindow()
        {
            Face(Dog, 1.5f);
            for (int i = 0; i < 1200; i++)
            {
                AnimatorStateInfo state = Dog.GetComponent<Animator>().GetCurrentAnimatorStateInfo(0);
                if ((state.IsTag("Attack1") || state.IsTag("Attack2")) && state.normalizedTime > 0.15f && state.normalizedTime < 0.45f) return;
                Engine.Frame();
            }
            Assert.Fail("the dog never attacked");
        }

        public static void Dodge(string axis, float value)
        {
            Axis(axis, value);
            Press(1);
            Axis(axis, 0);
            Engine.Frame();
        }

        public static void JustDodge()
        {
            UntilDogWindow();
            Dodge("Horizontal", 1);
            Assert.True(Player.GetComponent<PlayerAction>().JustDodgeOn());
        }

        /// <summary>Tries again (a just dodge, then hits at the enemy) until a hit shows the chance-based effect.</summary>
        public static void UntilEffect(GameObject enemy, Func<bool> hitShowsEffect)
        {
            for (int i = 0; i < 6; i++)
            {
                JustDodge();
                Wait(0.6f);
                for (int j = 0; j < 3; j++)
                {
                    Face(enemy, 1.5f);
                    if (hitShowsEffect()) return;
                }
                Wait(1f);
            }
            Assert.Fail("the effect never showed");
        }

        /// <summary>With stun power of these seconds, just dodges and strikes the enemy until a hit stuns it,
        /// shown by its stop effect; the stun ends after its duration.</summary>
        public static void StunByJustDodgeHit(GameObject enemy, float seconds)
        {
            var icons = Get<IconSelector>("IconSelector");
            icons.hasStun = true;
            icons.stunDuration = seconds;
            UntilEffect(enemy, () =>
            {
                Strike();
                return enemy.GetComponent<Animator>().GetBool("Stun");
            });
            Assert.True(enemy.transform.Find("StopEffect").gameObject.activeSelf);
            Wait(seconds + 0.1f);
            Assert.False(enemy.GetComponent<Animator>().GetBool("Stun"));
            // Once the stun is over, hits land again (or meet a guard).
            float health = Health(enemy);
            bool met = false;
            for (int i = 0; i < 4 && !met; i++)
            {
                Face(enemy, 1.5f);
                Screen();
                Strike();
                met = Health(enemy) < health || Screen().Contains("blockSound");
            }
            Assert.True(met);
        }

        /// <summary>A trigger of that tag put at a place, as a blow, blade or item the game meets there.</summary>
        public static GameObject TaggedTrigger(string tag, Vector3 at)
        {
            var thing = new GameObject(tag) { tag = tag };
            thing.AddComponent<SphereCollider>().isTrigger = true;
            thing.transform.position = at;
            return thing;
        }

        /// <summary>Runs frames until the condition holds, or fails after the given seconds.</summary>
        public static void Until(Func<bool> condition, float seconds)
        {
            for (int i = 0; i < seconds * 60 && !condition(); i++) Engine.Frame();
            Assert.True(condition());
        }

        public static float Health(GameObject who) => who.GetComponent<EnemyAI.EnemyHealth>()?.ReturnHealth() ?? who.GetComponent<SimplePlayerHealth>().PHealth();

        public static string Text(string name) => Get<TMPro.TextMeshProUGUI>(name).text;
        public static float Food => -Manager.foodLevel.transform.localPosition.y;

        public static void Press(int button) => Host.Run("press " + button);
        public static void Wait(float seconds) => Host.Run("wait " + seconds.ToString(System.Globalization.CultureInfo.InvariantCulture));
        public static void Axis(string name, float value) => Input.SetAxis(name, value);
        public static void Click(string button) => Host.Click(button);

        /// <summary>The screen's text since the last call: scene, camera, UI, sounds and log.</summary>
        public static string Screen() => Host.Screen();

        /// <summary>The scene's object of that name, leaving out the prefabs kept under the inactive holder.</summary>
        public static GameObject Find(string name) => Engine.Objects.FirstOrDefault(g => g.name == name && g.transform.root.name != "Prefabs");
        public static T Get<T>(string name) => Find(name).GetComponent<T>();
        public static bool Shown(string name) => Find(name)?.activeInHierarchy == true;
    }
}
