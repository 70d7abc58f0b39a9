/*
 * Tests the shield and dodge buttons against the enemy and the dog. A just dodge comes from the
 * Game helpers UntilDogWindow and JustDodge. They wait until the dog's attack is 0.15 to 0.45 of
 * the way through, then dodge sideways from 1.5 away. The power tests set IconSelector fields
 * first, and UntilEffect retries until a chance-based effect shows.
 */
using UnityEngine;
using Xunit;
using static Tests.Game;

namespace Tests
{
    /// <summary>Blocking, dodges and just dodges, and the powers that rest on them.</summary>
    public class DodgeTest
    {
        static GameObject Enemy => Find("Enemy4(Clone)");
        static PlayerAction Action => Player.GetComponent<PlayerAction>();
        static IconSelector Icons => Get<IconSelector>("IconSelector");

        [Fact]
        public void ShieldButtonBlocksSwordHitsAndDodgesIgnoreThem()
        {
            Play();
            Face(Enemy, 3f);
            Input.Hold(KeyCode.Joystick1Button4);
            bool blocked = false;
            // Screen() returns only the text since its last call, so the result is OR-ed in to
            // keep a sound seen on any frame.
            Until(() => blocked |= Screen().Contains("blockSound"), 5f);
            Input.Release(KeyCode.Joystick1Button4);
            Assert.Equal(100f, Health(Player));

            // A back dodge out of just-dodge reach as the blade comes out, 0.3 s into a Fire.
            Play();
            Face(Enemy, 3.3f);
            // Waits until the enemy's Fire state is past 0.27 of its length, just before the blade
            // comes out.
            Until(() => Enemy.GetComponent<Animator>().GetCurrentAnimatorStateInfo(0) is var s && s.IsTag("Fire") && s.normalizedTime > 0.27f, 5f);
            float health = Health(Player);
            Dodge("Vertical", -1);
            // At 3.3 away, the back dodge is outside just-dodge reach.
            Assert.False(Action.JustDodgeOn());
            Wait(0.5f);
            Assert.Equal(health, Health(Player));
        }

        [Fact]
        public void JustDodgeSlowsTimeForThreeTenthsDoublesAttackAndLightsTheFlameSwordForThreeSeconds()
        {
            Play();
            JustDodge();
            // Time runs at 0.3 during the slow and is back to 1 after 0.3 s. The flame sword and
            // the doubled Multipier last between 2.9 and 3.1 s.
            Assert.Equal(0.3f, Time.timeScale);
            Assert.Equal(2f, Action.Multipier());
            Assert.True(Shown("FlameSword"));
            Wait(0.3f);
            Assert.Equal(1f, Time.timeScale);
            Wait(2.6f);
            Assert.True(Shown("FlameSword"));
            Wait(0.2f);
            Assert.False(Shown("FlameSword"));
            Assert.Equal(1f, Action.Multipier());
        }

        [Fact]
        public void ForwardDodgeOrADodgeOutOfReachIsNoJustDodge()
        {
            Play();
            UntilDogWindow();
            // A forward dodge inside the window is no just dodge.
            Dodge("Vertical", 1);
            Assert.False(Action.JustDodgeOn());
            Wait(1.5f);
            UntilDogWindow();
            // From 5 farther out, a sideways dodge falls in the window but is out of reach.
            Teleport(Dog.transform.position + new Vector3(0, 0, 5));
            Dodge("Horizontal", 1);
            Assert.False(Action.JustDodgeOn());
        }

        [Fact]
        public void HealPowerHealsByItsAmountOnAJustDodge()
        {
            Play();
            Icons.hasHeal = true;
            Icons.healValue = 10f;
            // Taking 30 damage first leaves 70, so the heal of 10 has room below 100.
            Player.GetComponent<SimplePlayerHealth>().TakeDamage2(Vector3.zero, Vector3.zero, 30f);
            float before = Health(Player);
            JustDodge();
            Wait(1f);
            Assert.Equal(before + 10f, Health(Player), 3);
            Assert.True(Manager.healEffect.activeSelf);
        }

        [Fact]
        public void BurnPowerAddsTwentyToAHitWhileTheFlameSwordIsOut()
        {
            Play();
            Icons.hasBurn = true;
            // Health for more hits than the chance of a burn may take.
            Dog.GetComponent<EnemyAI.EnemyHealth>().HealthUP();
            float lost = 0f;
            UntilEffect(Dog, () =>
            {
                float before = Health(Dog);
                Strike();
                lost = before - Health(Dog);
                return lost > 20f;
            });
            // The burn hit is told apart by a loss above 20. It adds exactly 20 to the dog's usual
            // currentAttackPoint minus enemyDefensePoint.
            Assert.Equal(20f + GameManager.currentAttackPoint - GameManager.enemyDefensePoint, lost, 3);
        }

        [Fact]
        public void StunPowerStunsTheEnemyHitDuringAJustDodgeForItsDuration()
        {
            Play();
            StunByJustDodgeHit(Enemy, 2f);
        }
    }
}
