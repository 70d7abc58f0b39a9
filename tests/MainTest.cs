/*
 * Covers the Main scene start. On a first run the camera is black and the stage text shows, then a
 * tutorial that switches language and sets the Tuto pref. After that the player is dropped 16
 * units above Spawn and control is handed over once GameStart turns true. Setting Tuto beforehand
 * skips the tutorial. Further tests cover a spawn point too far from the terrain centre, the 90 s
 * trial return to Title, and running, walking, gravity and the world bounds.
 */
using System.Linq;
using Example;
using UnityEngine;
using Xunit;
using static Tests.Game;

namespace Tests
{
    /// <summary>Main's start and tutorial, the trial limit, moving.</summary>
    public class MainTest
    {
        [Fact]
        public void FirstStartShowsTheTutorialThenDropsThePlayerAndGivesControl()
        {
            Load("Main");
            Wait(0.1f);
            string screen = Screen();
            Assert.Contains("camera: black", screen);
            Assert.Contains("StageText \"STAGE 1\"", screen);
            Wait(3f);
            Assert.True(Shown("TutorialEnglish") && !Shown("TutorialJapanese"));
            Press(1);
            Wait(0.1f);
            Assert.True(Shown("TutorialJapanese") && !Shown("TutorialEnglish"));
            Wait(0.6f);
            // Closing the tutorial writes Tuto = 1, so later starts skip it.
            Press(0);
            Assert.False(Shown("TutorialPanel"));
            Assert.Equal(1, PlayerPrefs.GetInt("Tuto"));
            // The player is active and placed 2.05 s after closing, but GameStart stays false for
            // another 1.5 s. Only then is the camera on the world and are both player components
            // enabled.
            Wait(2.05f);
            Assert.True(Player.activeSelf);
            Assert.Equal(Spawn + new Vector3(0, 16, 0), Player.transform.position);
            Assert.False(Shown("StageText"));
            Assert.False(Manager.GameStart());
            Wait(1.5f);
            Assert.True(Manager.GameStart());
            Assert.Contains("camera: the world", Screen());
            Assert.True(Player.GetComponent<PlayerController>().enabled && Player.GetComponent<PlayerAction>().enabled);
            Assert.NotNull(Find("Base(Clone)"));
        }

        [Fact]
        public void TutorialSeenStartsTheStageThreeSecondsAfterTheTitleClip()
        {
            // With Tuto already 1 the tutorial never appears, and the player comes in between 5.9
            // and 6.1 s.
            Fresh();
            PlayerPrefs.SetInt("Tuto", 1);
            Host.Start("Main");
            Wait(5.9f);
            Assert.False(Player.activeSelf);
            Assert.False(Shown("TutorialPanel"));
            Wait(0.2f);
            Assert.True(Player.activeSelf);
        }

        [Fact]
        public void NoSpawnPointNearTheTerrainCentreWarnsAndLeavesThePlayerOut()
        {
            Fresh();
            PlayerPrefs.SetInt("Tuto", 1);
            Host.Start("Main");
            // The spawn point is moved to (1200, 0, 1200) before it is read. The warning is logged
            // and the player stays inactive.
            Find("PSpawnPoint").transform.position = new Vector3(1200, 0, 1200);
            Wait(6.5f);
            Assert.Contains("有効なPSpawnPointが見つかりませんでした", Screen());
            Assert.False(Player.activeSelf);
        }

        [Fact]
        public void TrialLimitReturnsToTitleNinetySecondsAfterMainStarts()
        {
            Load("Main");
            // The limit falls between 89.9 and 90.1 s after Main loads.
            Wait(89.9f);
            Assert.Equal("Main", Engine.SceneName);
            Wait(0.2f);
            Assert.Equal("Title", Engine.SceneName);
        }

        [Fact]
        public void RunningGoesFivePerSecondAlongTheCameraWalkingCreepsAndGravityAndBoundsHold()
        {
            Play();
            // Turning the camera for 0.75 s points forward along +x, so one second of running
            // moves about 5 in x and nearly nothing in z.
            Axis("Horizontal2", 1);
            Wait(0.75f);
            Axis("Horizontal2", 0);
            Vector3 start = Player.transform.position;
            Run(1f);
            Vector3 moved = Player.transform.position - start;
            Assert.InRange(moved.x, 4.9f, 5.1f);
            Assert.InRange(moved.z, -0.01f, 0.01f);

            start = Player.transform.position;
            // Walking forward for one second moves only 0.04 to 0.06.
            Axis("Vertical", 1);
            Wait(1f);
            Axis("Vertical", 0);
            Assert.InRange(Player.transform.position.x - start.x, 0.04f, 0.06f);

            // A point outside the world and above the ground ends up clamped to (1000, 0, -1000)
            // after a second of falling.
            Teleport(new Vector3(1500, 10, -1500));
            Wait(1f);
            Assert.Equal(new Vector3(1000, 0, -1000), Player.transform.position);
        }
    }
}
