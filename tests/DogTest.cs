/*
 * Tests the dog's roaming, chase, claw attacks and its reactions to stun and bat time. The player
 * is placed with Face, and the distance between the two is measured.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;
using static Tests.Game;

namespace Tests
{
    /// <summary>The dog.</summary>
    public class DogTest
    {
        static float Distance() => Vector3.Distance(Dog.transform.position, Player.transform.position);
        /// <summary>
        /// True while any clip on the base layer has a name starting with Attack.
        /// </summary>
        static bool Attacking() => Dog.GetComponent<Animator>().GetCurrentAnimatorClipInfo(0).Any(c => c.clip.name.StartsWith("Attack"));

        [Fact]
        public void RoamsBeyondSeventeenChasesWithinAndClawsOnlyDuringAnAttackWithItsEffects()
        {
            Play();
            Face(Dog, 25f);
            Vector3 at = Dog.transform.position;
            // Allows up to 3.5 s for the dog to start moving.
            Until(() => Dog.transform.position != at, 3.5f);
            // It keeps a goal for a while, instead of taking a new one each frame.
            Vector3 goal = Dog.GetComponent<UnityEngine.AI.NavMeshAgent>().destination;
            Wait(1f);
            Assert.Equal(goal, Dog.GetComponent<UnityEngine.AI.NavMeshAgent>().destination);
            // Still roaming a second later, it has not closed in past 17.
            Assert.True(Distance() > 17f);

            Face(Dog, 12f);
            Wait(1f);
            // At 12 away it chases and gets within 10 in a second.
            Assert.True(Distance() < 10f);

            Screen();
            var claws = new[] { "ClawR", "ClawL" }.Select(n => Dog.transform.Find(n).GetComponent<BoxCollider>()).ToArray();
            var clawFrames = new List<bool>();
            // Runs 600 frames, 10 s at 60 per second. A frame is recorded only if a claw collider
            // is on, together with whether an Attack clip plays then.
            for (int i = 0; i < 600; i++)
            {
                Engine.Frame();
                if (claws.Any(c => c.enabled)) clawFrames.Add(Attacking());
            }
            Assert.NotEmpty(clawFrames);
            Assert.All(clawFrames, Assert.True);
            string screen = Screen();
            Assert.Contains("homingSound", screen);
            Assert.Contains("mineSound", screen);
            Assert.Contains("groundSound", screen);
        }

        [Fact]
        public void ItsClawsReachThePlayerFromWhereItStartsAnAttack()
        {
            Play();
            Face(Dog, 6f);
            Until(Attacking, 5f);
            // Attacks start from more than 4 away, and the player is still hurt within 0.8 s.
            Assert.True(Distance() > 4f);
            Until(() => Health(Player) < 100f, 0.8f);
        }

        [Fact]
        public void AJustDodgeHitWithStunPowerStunsItAndBatTimeSlowsItThreeSeconds()
        {
            Play();
            StunByJustDodgeHit(Dog, 1.5f);

            // Bat time sets the animator to a tenth of normal speed and swaps to the bat body
            // until about 3 s later.
            Dog.GetComponent<DogController>().InBatTime();
            Assert.Equal(0.1f, Dog.GetComponent<Animator>().speed);
            Assert.True(Shown("BatBody") && !Shown("NormalBody"));
            Wait(3.1f);
            Assert.Equal(1f, Dog.GetComponent<Animator>().speed);
            Assert.True(Shown("NormalBody") && !Shown("BatBody"));
        }
    }
}
