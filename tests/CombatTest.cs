/*
 * Checks the sword fight end to end through the Game helpers. Each test starts a fresh Main with
 * Play, places the player with Face, swings with Strike and lets time pass with Wait or Until.
 * Expected damage is computed from the GameManager statics when the assert runs, so a change to
 * attackPoint, currentAttackPoint or enemyDefensePoint moves the game and the expectation
 * together. Stamina is read from the StaminaBar fill, and deaths and menus from Shown and the
 * Screen text.
 */
using System.Linq;
using UnityEngine;
using Xunit;
using static Tests.Game;

namespace Tests
{
    /// <summary>Attacking, stamina, damage and game over.</summary>
    public class CombatTest
    {
        /// <summary>
        /// Looked up by name on each use, so after every Play it finds the new scene's instance and
        /// not one from an earlier scene.
        /// </summary>
        static GameObject Enemy => Find("Enemy4(Clone)");

        [Fact]
        public void AttackCostsStaminaAndTheSweptBladeHitsForAttackMinusDefenceAndGivesExp()
        {
            Play();
            Face(Enemy, 2f);
            Wait(0.1f);
            float before = Health(Enemy);
            Strike();
            Assert.Contains("swordSwingSound", Screen());
            // A full bar loses a tenth per attack, which is why ten strikes empty it in the
            // stamina test.
            Assert.Equal(0.9f, Get<SimpleHealthBar>("StaminaBar").fill, 3);
            // With attackPoint 2 and enemyDefensePoint 0.1, the values EnemyTest also assumes, one
            // hit takes 1.9.
            Assert.Equal(before - (GameManager.attackPoint - GameManager.enemyDefensePoint), Health(Enemy), 3);
            // A hit that lands grants the player exp.
            Assert.True(GameManager.m_exp > 0);
        }

        [Fact]
        public void HeadHitReachesTheBossAndTheDogIsHitTooForCurrentAttackMinusDefence()
        {
            Play();
            GameObject boss = Find("BigEnemy(Clone)");
            float bossBefore = Health(boss);
            // Where the blade reaches its head and not its body.
            Face(boss, 6.5f);
            Strike();
            Assert.Equal(bossBefore - (GameManager.attackPoint - GameManager.enemyDefensePoint), Health(boss), 3);

            GameObject dog = Find("Dog(Clone)");
            float dogBefore = Health(dog);
            Face(dog, 2f);
            Strike();
            // The dog's loss is computed from currentAttackPoint, not from attackPoint as for the
            // other enemies.
            Assert.Equal(dogBefore - (GameManager.currentAttackPoint - GameManager.enemyDefensePoint), Health(dog), 3);
        }

        [Fact]
        public void StaminaNineOrLessStopsAttacksAndRefillsTwoSecondsAfterTheLastOne()
        {
            Play();
            // Strike waits 0.8 s each time, so the 2 s refill delay never runs out between swings,
            // and ten tenths leave the bar at zero.
            for (int i = 0; i < 10; i++) Strike();
            Assert.Equal(0f, Get<SimpleHealthBar>("StaminaBar").fill);
            // Clears the screen text so the check below sees only what follows the refused press.
            Screen();
            Press(0);
            // The refused press does not restart the delay. Counting Strike's 0.8 s wait, the bar
            // is still empty 1.9 s after the last real swing's press, and after the next 0.5 s,
            // 2.4 s in, it holds about a tenth.
            Wait(1.1f);
            Assert.DoesNotContain("swordSwingSound", Screen());
            Assert.Equal(0f, Get<SimpleHealthBar>("StaminaBar").fill);
            Wait(0.5f);
            Assert.InRange(Get<SimpleHealthBar>("StaminaBar").fill, 0.05f, 0.15f);
            Wait(5f);
            // Five more seconds are enough to refill the whole bar.
            Assert.Equal(1f, Get<SimpleHealthBar>("StaminaBar").fill);
        }

        [Fact]
        public void EnemySwingsTakeAttackMinusDefenceOrOneAndAHalfTimesForTheBigEnemysESword()
        {
            Play();
            // A punch first, which hurts nothing and leaves later blows to land.
            GameObject punch = TaggedTrigger("Punch", Player.transform.position + Vector3.up);
            Wait(0.1f);
            Object.Destroy(punch);
            Face(Enemy, 3f);
            // The enemy's blow lands within 10 s.
            Until(() => Health(Player) < 100f, 10f);
            // Enemy attack 2 minus player defence 0.1, matching the EAP and DP of WriteSave's
            // level-1 save, gives 1.9.
            Assert.Equal(100f - (2f - 0.1f), Health(Player), 3);
            // A blow that lands grants the enemy side exp in m_expE.
            Assert.True(GameManager.m_expE > 0);

            // The big enemy starts its attacks as far as 10 away.
            GameObject boss = Find("BigEnemy(Clone)");
            Face(boss, 6f);
            float before = Health(Player);
            Until(() => Health(Player) < before, 10f);
            // 1.5 × 2 = 3, minus 0.1 defence, gives 2.9.
            Assert.Equal(before - (3f - 0.1f), Health(Player), 3);
        }

        [Fact]
        public void ShieldPowerCutsOneHitInThreeByItsPercentage()
        {
            Play();
            var icons = Get<IconSelector>("IconSelector");
            icons.hasDamageReduction = true;
            icons.damageReductionPercent = 50f;
            Face(Enemy, 3f);
            var taken = new System.Collections.Generic.List<float>();
            float health = Health(Player);
            // Runs at most 30 s of frames at 60 per second and ends early once twelve blows are
            // recorded. Each change in health is logged as one blow's damage.
            for (int i = 0; i < 60 * 30 && taken.Count < 12; i++)
            {
                Engine.Frame();
                if (Health(Player) == health) continue;
                taken.Add(health - Health(Player));
                health = Health(Player);
            }
            // A cut blow shows as exactly 1 and an uncut one as 1.9 after rounding to three
            // places. No other amount may appear.
            Assert.Contains(1f, taken);
            Assert.Contains(1.9f, taken.Select(t => (float)System.Math.Round(t, 3)));
            Assert.All(taken, t => Assert.True(System.Math.Abs(t - 1f) < 1e-3 || System.Math.Abs(t - 1.9f) < 1e-3));
        }

        [Theory]
        [InlineData(2)]
        [InlineData(3)]
        public void DeathShowsGameOverSixSecondsLaterThenRetryReloadsOrQuitEnds(int button)
        {
            Play();
            // Gains exp so that the checks after a retry show level, attackPoint and friendHPMax
            // back at their start values.
            Manager.AddExp(30f);
            // Leaves the player at 1 of 100, so the enemy's next blow kills.
            Player.GetComponent<SimplePlayerHealth>().TakeDamage2(Vector3.zero, Vector3.zero, 99f);
            Face(Enemy, 3f);
            Until(() => Player.GetComponent<PlayerAction>().DeathTrue(), 10f);
            Assert.Contains("deathVoice", Screen());
            // Game Over appears between 5.9 and 6.1 s after the death is noticed.
            Wait(5.9f);
            Assert.False(Shown("GameOver"));
            Wait(0.2f);
            Assert.True(Shown("GameOver"));
            Assert.Contains("camera: black", Screen());
            Press(button);
            // Either button acts 5 s after the press. Before that the scene is still Main and the
            // program has not quit.
            Wait(4.9f);
            Assert.Equal("Main", Engine.SceneName);
            Assert.False(Application.hasQuit);
            Wait(0.2f);
            // Button 3 quits. Button 2 reloads Main with the start values, and StageText shows 0.1
            // s later.
            if (button == 3)
            {
                Assert.True(Application.hasQuit);
                return;
            }
            Assert.Equal(1, GameManager.m_level);
            Assert.Equal(2f, GameManager.attackPoint);
            Assert.Equal(100f, GameManager.friendHPMax);
            Wait(0.1f);
            Assert.True(Shown("StageText"));
        }
    }
}
