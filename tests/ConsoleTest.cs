/*
 * Drives the console code game. The player picks up the battery 5 ahead of spawn, then touches the
 * console 10 ahead. That touch spends the battery, hides the player and enemy masters, and shows a
 * five-letter code of A to E for a while before masking it. OpenConsole covers that part for each
 * test. Enter and Stick move the selection with the stick, and Click presses a code button
 * directly. A right code counts a success and grows the tower; a wrong one shows the fail text.
 */
using System.Linq;
using UnityEngine;
using Xunit;
using static Tests.Game;

namespace Tests
{
    /// <summary>The console's code game and the tower.</summary>
    public class ConsoleTest
    {
        static Vector3 Battery => Spawn + new Vector3(0, 0, 5);
        static Vector3 Console => Spawn + new Vector3(0, 0, 10);

        /// <summary>Takes the battery, touches the console and reads the code while it is shown.</summary>
        static string OpenConsole()
        {
            Teleport(Battery);
            // The player stays 1.1 s on the battery to pick it up.
            Wait(1.1f);
            Teleport(Console);
            Wait(0.1f);
            Assert.Equal("0", Text("BatteryNumber"));
            Assert.Contains("camera: UI only", Screen());
            // While the code game runs, the player and all three enemy masters are hidden.
            Assert.False(Player.activeSelf || Shown("EnemyMaster") || Shown("BigMaster") || Shown("BossMaster"));
            Assert.True(Shown("ConsoleWindow"));
            // The code can be read on the Display 2 s after the window opens.
            Wait(2f);
            string code = Text("Display");
            Assert.Matches("^[A-E]{5}$", code);
            return code;
        }

        /// <summary>Moves the selection with the stick (to the left end first), then enters it with button 0.</summary>
        static void Enter(char symbol)
        {
            // Five pushes left reach the left end from any of the five letters. Then, for example,
            // 'D' - 'A' = 3 pushes right select D.
            for (int i = 0; i < 5; i++) Stick(-1);
            for (int i = 0; i < symbol - 'A'; i++) Stick(1);
            Press(0);
        }

        static void Stick(float x)
        {
            Axis("Horizontal", x);
            Engine.Frame();
            Axis("Horizontal", 0);
            // The axis is set for one frame only, then released, with a 0.22 s gap before the next
            // push.
            Wait(0.22f);
        }

        [Fact]
        public void RightCodeGrantsAccessCountsASuccessGrowsTheTowerAndTheCameraRisesThenTheWorldReturns()
        {
            Play();
            string code = OpenConsole();
            // 1.8 s later the code is masked again.
            Wait(1.8f);
            Assert.Equal("?????", Text("Display"));
            Enter(code[0]);
            Enter(code[1]);
            // Buttons are named Code0 to Code4 by letter index, so 'C' clicks Code2. Entries by
            // click and by stick feed the same sequence.
            Click("Code" + (code[2] - 'A'));
            Click("Code" + (code[3] - 'A'));
            Enter(code[4]);
            Assert.Equal("ACCESS GRANTED", Text("Feedback"));
            // A press after the fifth is no second success.
            Click("Code0");
            Wait(2.1f);
            Assert.False(Shown("ConsoleWindow"));
            Assert.Null(Find("Console"));
            // Exactly one success is counted despite the extra press.
            Assert.Equal("x1", Text("SystemSuccessNumber"));
            Assert.True(Player.activeSelf);
            Assert.Contains("camera: the world", Screen());
            Wait(3f);
            // 3 s after the window closes, the tower stands at a height scale of 25 and the tower
            // camera shows it with the player hidden.
            Assert.Equal(25f, Find("Tower").transform.localScale.y);
            Assert.True(Shown("TowerCamera"));
            Assert.False(Player.activeSelf);
            // The tower camera ends between 2.4 and 2.6 s later. The log line then shows, and the
            // player and masters are back.
            Wait(2.4f);
            Assert.True(Shown("TowerCamera"));
            Wait(0.2f);
            Assert.False(Shown("TowerCamera"));
            Assert.Contains("タワーの頂上に到達しました！", Screen());
            Assert.True(Player.activeSelf && Shown("EnemyMaster") && Shown("SupplyMaster"));
        }

        [Fact]
        public void WrongCodeDeniesAccessWithOneFailAndShowsTheFailTextThreeSeconds()
        {
            Play();
            string code = OpenConsole();
            // Every entry is a letter other than the code's first, so the first entry is wrong
            // whatever the code is.
            for (int i = 0; i < 5; i++) Enter(code[0] == 'A' ? 'B' : 'A');
            Assert.Equal("ACCESS DENIED", Text("Feedback"));
            Screen();
            Wait(2.1f);
            // Takes the first sounds line of the screen text and requires exactly one failSound in
            // it: one per wrong code, not one per entry.
            Assert.Single(Screen().Split("sounds: ")[1].Split('\n')[0].Split(", "), s => s == "failSound");
            Assert.True(Shown("UploadFail"));
            Assert.Equal("x0", Text("SystemSuccessNumber"));
            // The fail sound is over 4.2 s after the denial, and UploadFail is gone by 5.2 s.
            Wait(2.1f);
            Assert.DoesNotContain("failSound", Screen());
            Wait(1f);
            Assert.False(Shown("UploadFail"));
        }

        [Fact]
        public void WithoutABatteryTheConsoleDoesNothing()
        {
            Play();
            Teleport(Console);
            Wait(2.5f);
            Assert.True(Player.activeSelf);
            Assert.False(Shown("ConsoleWindow") || Shown("MemoryCode"));
            Assert.NotNull(Find("Console"));
        }

        [Fact]
        public void CodeGameWithItsUIUnsetWarnsAndIsSkipped()
        {
            Play();
            // An empty buttons array makes the code game treat its UI as unset.
            Engine.Objects.First(g => g.name == "MemoryCode").GetComponent<MemoryCode>().buttons = new UnityEngine.UI.Button[0];
            Teleport(Battery);
            Wait(1.1f);
            Teleport(Console);
            // Clears the screen text so the checks below see only what follows the console touch.
            Screen();
            Wait(2.1f);
            string screen = Screen();
            Assert.Contains("MemoryCodeGame: UIが未設定。スクリプトをスキップします。", screen);
            Assert.DoesNotContain("codeSound", screen);
        }
    }
}
