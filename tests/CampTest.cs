/*
 * Drives the running game through the Game helpers to check camps. Build presses button 6 at a
 * spot, expects the Hammer to show and then hide within 2.1 seconds, and returns the last Camp
 * clone. AtCamp stands beside a camp to remove or select it. The tests follow the CampNumber text,
 * which reads x1 after one build, x0 after two and x1 again after a removal, and the active state
 * of each camp's Canvas/Image.
 */
using System.Linq;
using UnityEngine;
using Xunit;
using static Tests.Game;

namespace Tests
{
    /// <summary>Camps.</summary>
    public class CampTest
    {
        static GameObject[] Camps() => Engine.Objects.Where(g => g.name == "Camp(Clone)").ToArray();

        static GameObject Build(Vector3 at)
        {
            Teleport(at);
            Wait(0.7f);
            Press(6);
            Assert.True(Shown("Hammer"));
            Wait(2.1f);
            Assert.False(Shown("Hammer"));
            return Camps().Last();
        }

        /// <summary>Stands beside the camp and presses button 7 (remove) or taps D-pad left (select).</summary>
        static void AtCamp(GameObject camp, bool remove)
        {
            // The first camp lands at Spawn + (0, 0.9, 4), so subtracting (0, 0.9, 2) puts the
            // player on the ground at Spawn + (0, 0, 2), two units in front of it.
            Teleport(camp.transform.position - new Vector3(0, 0.9f, 2));
            Wait(0.9f);
            if (remove) Press(7);
            else Tap("D_PAD", -1);
            Wait(0.1f);
        }

        static bool Selected(GameObject camp) => camp.transform.Find("Canvas/Image").gameObject.activeSelf;

        [Fact]
        public void BuildTwoRemoveTheFirstBuildAgainThenTheRightCampAnswers()
        {
            Play();
            GameObject first = Build(Spawn);
            Assert.Equal(Spawn + new Vector3(0, 0.9f, 4), first.transform.position);
            Assert.Equal("x1", Text("CampNumber"));
            GameObject second = Build(Spawn + new Vector3(10, 0, 0));
            Assert.Equal("x0", Text("CampNumber"));
            Assert.Equal(2, Engine.Objects.Count(g => g.name == "Marker(Clone)"));

            AtCamp(first, remove: true);
            Assert.False(first);
            Assert.Equal("x1", Text("CampNumber"));
            GameObject third = Build(Spawn + new Vector3(20, 0, 0));

            AtCamp(third, remove: false);
            Assert.True(Selected(third));
            Assert.False(Selected(second));
            AtCamp(third, remove: false);
            Assert.False(Selected(third));

            AtCamp(second, remove: true);
            Wait(0.1f);
            Assert.Equal(new[] { third }, Camps());
            AtCamp(third, remove: false);
            Assert.True(Selected(third));

            Build(Spawn + new Vector3(30, 0, 0));
            Assert.Equal("x0", Text("CampNumber"));
            // With the counter at x0, one more press must show no hammer and build nothing, so two
            // camps remain.
            Wait(0.7f);
            Press(6);
            Assert.False(Shown("Hammer"));
            Wait(2.1f);
            Assert.Equal(2, Camps().Length);
        }

        [Fact]
        public void APressWithNoCampsLeftStillLetsARemovedCampBeBuiltAgain()
        {
            Play();
            Build(Spawn);
            Build(Spawn + new Vector3(10, 0, 0));
            // This press is refused because no camps are left; removing a camp afterwards must
            // still raise the counter and allow a new build.
            Wait(0.7f);
            Press(6);
            Assert.False(Shown("Hammer"));
            AtCamp(Camps().First(), remove: true);
            Assert.Equal("x1", Text("CampNumber"));
            Build(Spawn + new Vector3(20, 0, 0));
            Assert.Equal("x0", Text("CampNumber"));
        }

        [Fact]
        public void DPadLeftRightAfterARemovalThrowsNothingAndSelectsNothing()
        {
            Play();
            AtCamp(Build(Spawn), remove: true);
            Wait(0.8f);
            Screen();
            Tap("D_PAD", -1);
            Wait(0.1f);
            string screen = Screen();
            // With the only camp removed, the D-pad tap must raise no exception and play no
            // selection sound.
            Assert.DoesNotContain("Exception", screen);
            Assert.DoesNotContain("selectedCampSound", screen);
        }
    }
}
