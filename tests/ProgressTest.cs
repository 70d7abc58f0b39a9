/*
 * Checks the level curve and enemy levelling, the status panel's exp spending and caps, saving and
 * continuing, the quit prompt and the control panel toggle. Levels, stats and exp are read
 * straight from GameManager statics. Camp, level, battery and stock counts are read from their UI
 * texts. The save test writes through the game, then overwrites statics, so Play(continueGame:
 * true) must restore them from PlayerPrefs.
 */
using System.Linq;
using UnityEngine;
using Xunit;
using static Tests.Game;

namespace Tests
{
    /// <summary>Experience, the status panel, save and continue, the quit prompt, controls, icons.</summary>
    public class ProgressTest
    {
        [Fact]
        public void LevelUpNeedsThirtyPlusTenTimesLevelSquaredAndRaisesStatsAndCamps()
        {
            Play();
            // Trace: level 1 needs 30, so 29.9 stays at level 1 and 0.1 more reaches level 2,
            // which then needs 40. Level 3 needs 70, matching 30 + 10 * (level - 1)^2 at each
            // step.
            Manager.AddExp(29.9f);
            Assert.Equal(1, GameManager.m_level);
            Screen();
            Manager.AddExp(0.1f);
            Wait(0.1f);
            Assert.Equal("2", Text("Level"));
            Assert.Contains("levelUpSound", Screen());
            Assert.Equal("x3", Text("CampNumber"));
            Assert.Equal(3.8f, GameManager.attackPoint, 3);
            Assert.Equal(0.59f, GameManager.defensePoint, 3);
            Assert.Equal(40, GameManager.m_needExp);
            Manager.AddExp(9.9f);
            Assert.Equal(2, GameManager.m_level);
            Manager.AddExp(0.1f);
            Assert.Equal(70, GameManager.m_needExp);
            // At level 3, 30 and then 50 exp make 80 against a need of 70, so the level reaches 4.
            // The camp count reads x5, as it read x3 at level 2.
            Manager.AddExp(30f);
            Manager.AddExp(50f);
            Wait(0.1f);
            Assert.Equal("x5", Text("CampNumber"));
        }

        [Fact]
        public void HitsOnThePlayerLevelEnemiesUp()
        {
            Play();
            // The enemy level needs 60 from hits: 59 stays at level 1 and 1 more reaches level 2.
            Manager.AddExpEnemy(59f);
            Assert.Equal(1, GameManager.m_levelE);
            Manager.AddExpEnemy(1f);
            Assert.Equal(2, GameManager.m_levelE);
            Assert.Equal(3.8f, GameManager.enemyAttackPoint, 3);
            Assert.Equal(0.59f, GameManager.enemyDefensePoint, 3);
            Assert.Equal(56f, GameManager.enemyHPMax);
            Assert.Contains("enemylevelUpSound", Screen());
        }

        [Fact]
        public void StatusPanelPausesTheWorldSpendsTwentyExpWithinCapsAndDecideSaves()
        {
            Play();
            // Opening the panel hides the player, the enemy and supply masters and the main UI.
            Press(2);
            Assert.True(Shown("StatusPanel"));
            Assert.False(Player.activeSelf || Shown("EnemyMaster") || Shown("SupplyMaster") || Shown("MainUI"));
            Wait(2.1f);
            // HP+ spends 20 of the starting 30 exp and raises HP max from 100 to 101. With only 10
            // left, Attack+ leaves attack at 2.
            Click("HP+");
            Assert.Equal(101f, GameManager.friendHPMax);
            Assert.Equal(10f, GameManager.exp);
            Wait(0.7f);
            Click("Attack+");
            Assert.Equal(2f, GameManager.attackPoint);
            GameManager.exp = 100f;
            // Defense is capped at 5: from 4.95 the click stops at 5 and still spends 20, taking
            // exp from 100 to 80. Stamina already at its 150 cap spends nothing.
            GameManager.defensePoint = 4.95f;
            Click("Defense+");
            Assert.Equal(5f, GameManager.defensePoint);
            Wait(0.7f);
            GameManager.staminaMax = 150f;
            Click("Stamina+");
            Assert.Equal(150f, GameManager.staminaMax);
            Assert.Equal(80f, GameManager.exp);
            // With HP at 200, attack at 50 and defense at 5, all three clicks change nothing and
            // exp stays 80.
            GameManager.friendHPMax = 200f;
            GameManager.attackPoint = 50f;
            Wait(0.7f);
            Click("HP+");
            Click("Attack+");
            Click("Defense+");
            Assert.Equal(200f, GameManager.friendHPMax);
            Assert.Equal(50f, GameManager.attackPoint);
            Assert.Equal(80f, GameManager.exp);
            // Decide writes HPMax to PlayerPrefs and gives control back.
            Click("Decide");
            Assert.Equal(200f, PlayerPrefs.GetFloat("HPMax"));
            Assert.True(Player.GetComponent<PlayerController>().enabled);
            Wait(1.4f);
            Press(2);
            Assert.False(Shown("StatusPanel"));
            Assert.True(Player.activeSelf && Shown("MainUI"));
        }

        [Fact]
        public void SaveThenContinueRestoresTheGameAndContinueWithoutSaveStartsFresh()
        {
            Play();
            // Standing on the battery spot gives the saved battery count of 1.
            Teleport(Spawn + new Vector3(0, 0, 5));
            // 30 exp reaches level 2, and 5 more leave m_exp at 5.
            Manager.AddExp(30f);
            Manager.AddExp(5f);
            GameManager.attackPoint = 7.5f;
            Manager.BigEnemyKilled();
            Wait(0.6f);
            // D_PAD right saves and shows SaveText for about 3 s.
            Tap("D_PAD", 1);
            Assert.True(Shown("SaveText"));
            Wait(3.1f);
            Assert.False(Shown("SaveText"));

            // These statics are overwritten so that only a restore from the save can make the
            // asserts below pass.
            GameManager.m_level = 1;
            GameManager.attackPoint = 0;
            Play(continueGame: true);
            Assert.Equal("2", Text("Level"));
            Assert.Equal(5f, GameManager.m_exp);
            Assert.Equal(7.5f, GameManager.attackPoint);
            Assert.Equal("x3", Text("CampNumber"));
            Assert.Equal("1", Text("BatteryNumber"));
            Assert.Equal("1", Text("KilledBossNumber"));
            Assert.Equal("x1", Text("StockNumber"));

            // Fresh clears the save, so continuing starts at level 1 with attack 2 whatever the
            // statics held.
            Fresh();
            GameManager.m_level = 4;
            Play(continueGame: true);
            Assert.Equal(1, GameManager.m_level);
            Assert.Equal(2f, GameManager.attackPoint);
        }

        [Theory]
        [InlineData(2, true)]
        [InlineData(3, false)]
        public void QuitPromptSavesAndQuitsOrReturnsFiveSecondsLater(int button, bool quits)
        {
            Play();
            Tap("D_PADV", 1);
            Assert.True(Shown("QuitTheGame"));
            Assert.False(Player.activeSelf || Shown("BigMaster"));
            // The HPMax key is already present as soon as the prompt opens.
            Assert.True(PlayerPrefs.HasKey("HPMax"));
            Wait(0.7f);
            Press(button);
            // Both choices act between 4.9 and 5.1 s after the press. Button 2 quits, and button 3
            // brings back the player and hides the prompt.
            Wait(4.9f);
            Assert.False(Application.hasQuit);
            Assert.True(Shown("QuitTheGame"));
            Wait(0.2f);
            Assert.Equal(quits, Application.hasQuit);
            Assert.Equal(!quits, Player.activeSelf && !Shown("QuitTheGame"));
        }

        [Fact]
        public void ButtonEightSwitchesTheControlPanels()
        {
            Play();
            Assert.True(Shown("Controls1") && !Shown("Controls2"));
            Press(8);
            Wait(0.1f);
            Assert.True(Shown("Controls2") && !Shown("Controls1"));
            // The 1.3 s pause lets the second press count.
            Wait(1.3f);
            Press(8);
            Wait(0.1f);
            Assert.True(Shown("Controls1") && !Shown("Controls2"));
        }
    }
}
