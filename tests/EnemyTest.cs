/*
 * Tests the sword enemy, the big enemy and the boss through their components. EnemyA4 and
 * StateController handle fighting, NavMeshAgent handles walking, EnemyHealth handles health and
 * death, and EnemyParent holds the animator sets swapped by distance. Tests read the animator's
 * current clip or state tag to tell what an enemy is doing, then assert on health, exp, sounds and
 * positions. Expected damage comes from the GameManager statics, and the kill tests raise
 * attackPoint to 130 so one strike is enough.
 */
using System.Linq;
using EnemyAI;
using UnityEngine;
using UnityEngine.AI;
using Xunit;
using static Tests.Game;

namespace Tests
{
    /// <summary>Enemy AI, enemy health, the distance switch, the boss's wander.</summary>
    public class EnemyTest
    {
        static GameObject Enemy => Find("Enemy4(Clone)");
        static GameObject Boss => Find("BigEnemy(Clone)");
        /// <summary>
        /// Name of the first clip on the base layer, or null when none plays.
        /// </summary>
        static string Clip(GameObject e) => e.GetComponent<Animator>().GetCurrentAnimatorClipInfo(0).FirstOrDefault().clip?.name;
        static float Distance(GameObject e) => Vector3.Distance(e.transform.position, Player.transform.position);
        static bool InState(GameObject e, string state) => e.GetComponent<Animator>().GetCurrentAnimatorStateInfo(0).IsTag(state);
        /// <summary>
        /// Fire, Combo and Combo2 are the attack clips.
        /// </summary>
        static bool Attacking(GameObject e) => new[] { "Fire", "Combo", "Combo2" }.Contains(Clip(e));

        [Fact]
        public void EnemyChasesStrafesAttacksInReachAndGuardsOrDodgesASwingNear()
        {
            Play();
            Face(Enemy, 10f);
            float start = Distance(Enemy);
            // From 10 away it first strafes, setting Right or Left, then closes to within 4 and
            // attacks.
            Until(() => Enemy.GetComponent<Animator>().GetBool("Right") || Enemy.GetComponent<Animator>().GetBool("Left"), 4f);
            Until(() => Distance(Enemy) < 4f, 6f);
            Assert.True(start > 9f);
            Until(() => Attacking(Enemy), 4f);
            Face(Enemy, 2.5f);
            var seen = new System.Collections.Generic.HashSet<string>();
            // Ten swings at 2.5 away, each followed by 48 frames, the 0.8 s that Strike waits.
            // Both a Block and some dodge clip must show among them.
            for (int i = 0; i < 10; i++)
            {
                Press(0);
                for (int f = 0; f < 48; f++)
                {
                    Engine.Frame();
                    seen.Add(Clip(Enemy));
                }
            }
            Assert.Contains("Block", seen);
            Assert.True(seen.Overlaps(new[] { "Dodge", "DodgeR", "DodgeL" }));
        }

        [Fact]
        public void AGuardRaisedByItsShieldStateBlocksASwing()
        {
            Play();
            // Up to six swings. A swing counts only if the guard shows within its first 11 frames,
            // about 0.18 s.
            for (int swing = 0; swing < 6; swing++)
            {
                Face(Enemy, 3f);
                Screen();
                float hp = Health(Enemy);
                Press(0);
                // Raised before the blade comes out, 0.2 s into the swing.
                bool guarded = false;
                for (int f = 0; f < 48; f++)
                {
                    Engine.Frame();
                    guarded |= f < 11 && InState(Enemy, "Shield");
                }
                if (!guarded) continue;
                Assert.Contains("blockSound", Screen());
                // A raised guard gives the block sound and costs no health.
                Assert.Equal(hp, Health(Enemy));
                return;
            }
            Assert.Fail("the enemy never guarded");
        }

        [Fact]
        public void HitMidAttackItAttacksAgain()
        {
            Play();
            // Beyond the range where it reacts to a swing, within its own reach and the blade's.
            Face(Enemy, 3.7f);
            // Swings only once the enemy is attacking and FireOK reports true.
            Until(() => Attacking(Enemy) && Enemy.GetComponent<EnemyA4>().FireOK(), 10f);
            Press(0);
            // The hit puts it into damage_A within 0.8 s, and it attacks again within 3 s.
            Until(() => InState(Enemy, "damage_A"), 0.8f);
            Until(() => Attacking(Enemy), 3f);
        }

        [Fact]
        public void TSwordFreezesFiveSecondsMinesFlameAndBSwordHurt()
        {
            Play();
            Face(Enemy, 6f);
            Wait(0.2f);
            GameObject tsword = TaggedTrigger("TSword", Enemy.transform.position + Vector3.up);
            Wait(0.1f);
            // A destroyed Unity object tests false, so this shows the enemy consumed the trigger.
            Assert.False(tsword);
            Assert.False(Enemy.GetComponent<Animator>().enabled);
            Assert.True(Enemy.transform.Find("StopEffect").gameObject.activeSelf);
            Vector3 at = Enemy.transform.position;
            // It is still frozen 4.9 s in, with animator and agent off and position unchanged. By
            // 5.2 s the animator runs and the stop effect is off.
            Wait(4.8f);
            Assert.False(Enemy.GetComponent<Animator>().enabled);
            Assert.False(Enemy.GetComponent<NavMeshAgent>().enabled);
            Assert.Equal(at, Enemy.transform.position);
            Wait(0.3f);
            Assert.True(Enemy.GetComponent<Animator>().enabled);
            Assert.False(Enemy.transform.Find("StopEffect").gameObject.activeSelf);

            Screen();
            float beforeMine = Health(Enemy);
            // The dog's mine prefab is placed on the enemy. It is destroyed on contact and deals
            // half a sword hit: (2 - 0.1) × 0.5 = 0.95.
            GameObject mine = Object.Instantiate(Dog.GetComponent<DogController>().mines, Enemy.transform.position + Vector3.up, Quaternion.identity);
            Wait(0.1f);
            Assert.False(mine);
            Assert.Contains("damageSound2", Screen());
            Assert.Equal(beforeMine - (GameManager.attackPoint - GameManager.enemyDefensePoint) * 0.5f, Health(Enemy), 3);

            Wait(0.5f);
            float hp = Health(Enemy);
            var flame = new GameObject("Flame") { tag = "PFlame" };
            // A particle hit from a PFlame-tagged object deals a fifth of attackPoint less
            // defence: 2 × 0.2 - 0.1 = 0.3.
            Enemy.SendMessage("OnParticleCollision", flame);
            Assert.Equal(hp - (GameManager.attackPoint * 0.2f - GameManager.enemyDefensePoint), Health(Enemy), 3);

            Wait(0.2f);
            hp = Health(Enemy);
            TaggedTrigger("BSword", Enemy.transform.position + Vector3.up);
            Wait(0.05f);
            // A BSword trigger deals a full hit, 1.9, within 0.05 s.
            Assert.Equal(hp - (GameManager.attackPoint - GameManager.enemyDefensePoint), Health(Enemy), 3);
        }

        [Fact]
        public void BigEnemyRoamsToJunkPointsBeyondTenAndAttacksWithin()
        {
            Play();
            Vector3[] junk = Engine.Objects.Where(g => g.CompareTag("JunkPoint")).Select(g => g.transform.position).ToArray();
            Face(Boss, 14f);
            // At 14 away it heads for one of the JunkPoint-tagged positions within 2 s. At 5 away
            // it attacks within 4 s.
            Until(() => junk.Contains(Boss.GetComponent<NavMeshAgent>().destination), 2f);
            Face(Boss, 5f);
            Until(() => Attacking(Boss), 4f);
        }

        [Fact]
        public void HealthIsByTypeAndLevelAndTheHudBarShrinksWithEachHitGivingExp()
        {
            Play();
            // 31 for the sword enemy and four times that, 124, for the big enemy.
            Assert.Equal(40f + (1 - 10), Health(Enemy));
            Assert.Equal((40f + (1 - 10)) * 4, Health(Boss));
            Face(Enemy, 2f);
            Strike();
            RectTransform bar = (RectTransform)Enemy.transform.Find("HealthHUD(Clone)/Bar");
            Assert.True(bar.gameObject.activeInHierarchy);
            // The bar is 100 wide at full health and scales with what is left: 100 × (31 - 1.9) /
            // 31 ≈ 93.87.
            Assert.Equal(100f * (31f - 1.9f) / 31f, bar.sizeDelta.x, 3);
            Assert.InRange(GameManager.m_exp, 0.5f, 1.5f);
        }

        [Fact]
        public void AtZeroItDiesGivesExpThreeSecondsLaterDissolvesDropsABatteryAndIsRemoved()
        {
            Play();
            GameObject boss = Boss;
            // 130 - 0.1 = 129.9 exceeds the boss's 124, so one strike kills.
            GameManager.attackPoint = 130f;
            Face(boss, 5.5f);
            Strike();
            Assert.True(boss.GetComponent<Animator>().GetBool("Death"));
            Assert.False(boss.transform.Find("Canvas").gameObject.activeSelf);
            float exp = GameManager.m_exp;
            // Between 5 and 14 exp arrives between 2.3 and 2.5 s after the strike ends, and the
            // boss kill counter reads 1.
            Wait(2.3f);
            Assert.Equal(exp, GameManager.m_exp);
            Wait(0.2f);
            Assert.InRange(GameManager.m_exp - exp, 5f, 14f);
            Assert.Equal("1", Text("KilledBossNumber"));
            // 4 s after the strike the Body2 child is on and the body material's burn is between
            // 0.3 and 0.6. The object is removed between 5.6 and 5.9 s, leaving a battery near the
            // player.
            Wait(1.5f);
            Material body = boss.transform.Find("Body").GetComponent<SkinnedMeshRenderer>().materials[0];
            Assert.True(boss.transform.Find("Body2").gameObject.activeSelf);
            Assert.InRange(body.GetFloat("_BurnAmount"), 0.3f, 0.6f);
            Wait(1.6f);
            Assert.True(boss);
            Wait(0.3f);
            Assert.False(boss);
            Assert.Contains(Engine.Objects, g => g.name == "Battery(Clone)" && Vector3.Distance(g.transform.position, Player.transform.position) < 6f);
        }

        [Fact]
        public void ADeadEnemyNeitherTurnsNorAttacks()
        {
            Play();
            GameManager.attackPoint = 130f;
            Face(Enemy, 2f);
            Strike();
            Assert.True(Enemy.GetComponent<EnemyHealth>().KillOnce());
            // Moves the player 2 to the enemy's right, where a living enemy would turn to face the
            // player.
            Teleport(Enemy.transform.position + Enemy.transform.right * 2f);
            Quaternion facing = Enemy.transform.rotation;
            // Runs 3 s of frames without an attack clip, and the facing is unchanged at the end.
            for (int i = 0; i < 180; i++)
            {
                Engine.Frame();
                Assert.False(Attacking(Enemy));
            }
            Assert.Equal(facing, Enemy.transform.rotation);
        }

        [Fact]
        public void BeyondTwentyTheEnemyGoesFarAndItsAgentReturnsTwoSecondsLaterWithinTwentyItFights()
        {
            Play();
            var parent = Enemy.GetComponent<EnemyParent>();
            Face(Enemy, 10f);
            Wait(0.1f);
            // Within 20 it uses animator2, with EnemyA4 and StateController on.
            Assert.Same(parent.animator2, Enemy.GetComponent<Animator>().runtimeAnimatorController);
            Assert.True(Enemy.GetComponent<EnemyA4>().enabled && Enemy.GetComponent<StateController>().enabled);
            Face(Enemy, 25f);
            Wait(0.1f);
            // At 25 it swaps to animator1 and turns off EnemyA4, StateController and the agent at
            // once.
            Assert.Same(parent.animator1, Enemy.GetComponent<Animator>().runtimeAnimatorController);
            Assert.False(Enemy.GetComponent<EnemyA4>().enabled || Enemy.GetComponent<StateController>().enabled || Enemy.GetComponent<NavMeshAgent>().enabled);
            Wait(2f);
            // 2 s later the agent and StateController are back but EnemyA4 is not, and it stays in
            // place for the next 3 s.
            Assert.True(Enemy.GetComponent<NavMeshAgent>().enabled && Enemy.GetComponent<StateController>().enabled);
            Assert.False(Enemy.GetComponent<EnemyA4>().enabled);
            Vector3 at = Enemy.transform.position;
            Wait(3f);
            Assert.Equal(at, Enemy.transform.position);
        }

        [Fact]
        public void BossWaitsTwoToFiveSecondsThenWalksToAPointWithinFiftyOfItsStart()
        {
            // Uses Load rather than Play, so the boss is watched from the scene's start without
            // the game-start wait.
            Load("Main");
            Vector3 origin = Boss.transform.position;
            Wait(1.9f);
            // Still at its start after 1.9 s, it has moved by 5.4 s.
            Assert.Equal(origin, Boss.transform.position);
            Wait(3.5f);
            Assert.NotEqual(origin, Boss.transform.position);
            Vector3 goal = Boss.GetComponent<NavMeshAgent>().destination;
            // The goal, with its height dropped, lies within 50 of the start and not on it.
            Assert.InRange(Vector3.Distance(new Vector3(goal.x, 0, goal.z), origin), 0.1f, 50f);
            Until(() => Boss.GetComponent<NavMeshAgent>().remainingDistance < 0.001f, 40f);
            Vector3 arrived = Boss.transform.position;
            // After arriving it stays put for at least 1.4 s, inside the shortest wait.
            Wait(1.4f);
            Assert.Equal(arrived, Boss.transform.position);
        }

        [Fact]
        public void FarFromThePlayerTheBossStopsItsWalkWhileItWaits()
        {
            Play();
            // Puts the player 200 from the boss.
            Teleport(Boss.transform.position + new Vector3(0, 0, 200));
            var agent = Boss.GetComponent<NavMeshAgent>();
            Until(() => agent.remainingDistance > 1f && Boss.GetComponent<Animator>().GetBool("Walk"), 10f);
            Until(() => agent.remainingDistance < 0.001f, 40f);
            Wait(0.2f);
            // 0.2 s after arriving, the Walk flag is off again while it waits.
            Assert.False(Boss.GetComponent<Animator>().GetBool("Walk"));
        }
    }
}
