/*
 * Covers the supply drop's fall, landing and opening, the ending reached with 20 system successes
 * and 20 big enemy kills, and small scene parts: spawn placement, trigger removal, the fan, the
 * slider percent and the wall collider. Drop and DropClip read the crate and its animation state
 * by name. The ending test seeds a save one short of both counts, then supplies the last success
 * and the last kill.
 */
using System.Linq;
using UnityEngine;
using Xunit;
using static Tests.Game;

namespace Tests
{
    /// <summary>The supply drop, the ending, the small parts.</summary>
    public class WorldTest
    {
        static GameObject Drop => Find("SupplyDrop");
        /// <summary>
        /// Name of the clip currently playing on layer 0 of the mesh's Animator.
        /// </summary>
        static string DropClip => Find("SupplyDropMesh").GetComponent<Animator>().GetCurrentAnimatorClipInfo(0)[0].clip.name;

        [Fact]
        public void SupplyDropOpensItsParachuteAtThirtyFallsAtFiveLandsAndOpensOnlyWhenTouchedAfterLanding()
        {
            Fresh();
            PlayerPrefs.SetInt("Tuto", 1);
            Example.Host.Start("Main");
            Wait(2.3f);
            Assert.Equal("Initial", DropClip);
            Wait(0.3f);
            // The parachute clip changes from Initial to Deploy between 2.3 and 2.6 s after start.
            Assert.Equal("Deploy", DropClip);
            Wait(1f);
            float y = Drop.transform.position.y;
            Wait(1f);
            // Over one second the drop falls 5 units, compared to one decimal.
            Assert.Equal(y - 5f, Drop.transform.position.y, 1);

            Wait(2f);
            // Touching the crate before it lands does not open it.
            Teleport(Drop.transform.position);
            Wait(0.1f);
            Assert.False(Shown("OpenCrate"));
            Teleport(Spawn);
            Screen();
            Wait(2.5f);
            Assert.Equal(0f, Drop.transform.position.y);
            string screen = Screen();
            Assert.Contains("impactSound", screen);
            Assert.Contains("Crate landed successfully.", screen);
            // The parachute bone is still at full scale on landing and is scaled to zero within
            // 3.6 s.
            Assert.Equal(Vector3.one, Find("ParachuteBone1").transform.localScale);
            Wait(3.6f);
            Assert.Equal(Vector3.zero, Find("ParachuteBone1").transform.localScale);

            Teleport(Drop.transform.position);
            Wait(0.1f);
            Assert.True(Shown("OpenCrate"));
            Assert.False(Shown("SupplyDropCollider"));
            Assert.Equal(Vector3.zero, Find("ClosedCrateBone").transform.localScale);
            Assert.Contains("openSound", Screen());
            Assert.Null(Find("Crate"));
            // The opened crate gives either an icon or a heal.
            Assert.True(Shown("GetIconText") || Manager.healEffect.activeSelf);
        }

        [Fact]
        public void TwentySuccessesAndTwentyBigEnemiesLeadToTheEndingAndAnyKeyToTitle()
        {
            // System and Big are each one short of 20.
            WriteSave(("AP", 200), ("System", 19), ("Big", 19), ("Bat", 1));
            Play(continueGame: true);

            Teleport(Spawn + new Vector3(0, 0, 10));
            Wait(2.1f);
            // Each letter of the Display code is clicked as Code plus its offset from 'A', so 'C'
            // clicks Code2.
            foreach (char symbol in Text("Display")) Click("Code" + (symbol - 'A'));
            Wait(2.1f);
            Assert.Equal("x20", Text("SystemSuccessNumber"));
            Wait(5.6f);
            Assert.False(Shown("EndingCamera"));
            Face(Find("BigEnemy(Clone)"), 5.5f);
            Strike();
            Wait(2.5f);
            Assert.Equal("20", Text("KilledBossNumber"));
            // The ending camera comes on between 5.4 and 5.6 s after the kill.
            Wait(2.9f);
            Assert.False(Shown("EndingCamera"));
            Wait(0.2f);
            Assert.True(Shown("EndingCamera"));
            Assert.Same(Manager.skyBoxMat[1], RenderSettings.skybox);
            Assert.Equal(new Vector3(50, 200, 50), Find("Tower").transform.localScale);
            Assert.False(Shown("MainUI") || Player.activeSelf);
            Wait(12.6f);
            Assert.False(Shown("EndingText"));
            // EndingText appears between 12.6 and 13.2 s after the ending starts, and EndingText2
            // within 8 s more. Main stays loaded until a button press returns to Title.
            Wait(0.6f);
            Assert.True(Shown("EndingText"));
            Assert.False(Shown("EndingText2"));
            Wait(8f);
            Assert.True(Shown("EndingText2"));
            Assert.Equal("Main", Engine.SceneName);
            Press(5);
            Assert.Equal("Title", Engine.SceneName);
        }

        [Fact]
        public void SmallPartsTurnSwitchRemoveSpawnAndShowPercent()
        {
            Fresh();
            PlayerPrefs.SetInt("Tuto", 1);
            Example.Host.Start("Main");
            Engine.Frame();
            Engine.Frame();
            // After two frames the player sits 5 above Spawn and the base at (2, 5.4, 2) from
            // Spawn.
            Assert.Equal(Spawn + new Vector3(0, 5, 0), Player.transform.position);
            Assert.Equal(Spawn + new Vector3(2, 5.4f, 2), Find("Base(Clone)").transform.position);

            Wait(6.1f);
            Assert.True(Player.activeSelf && !Manager.GameStart());
            GameObject mushroom = Find("Mushroom");
            Teleport(mushroom.transform.position);
            GameObject other = TaggedTrigger("Mushroom", mushroom.transform.position);
            var console = Object.Instantiate(Find("Console"), mushroom.transform.position, Quaternion.identity);
            Wait(0.1f);
            // Unity's bool conversion is false for destroyed objects, so all three (the mushroom,
            // a second trigger and a console copy) were removed when the player touched them.
            Assert.False(mushroom || other || console);

            float turned = Find("Fan").transform.localEulerAngles.z;
            Wait(2f);
            // Two seconds add 30 degrees to the fan, and the modulo handles the wrap past 360.
            Assert.Equal((turned + 30f) % 360f, Find("Fan").transform.localEulerAngles.z, 1);
            Example.Host.Run("slide Slider 0.456");
            // A slider value of 0.456 shows as 46%.
            Assert.Equal("46%", Get<UnityEngine.UI.Text>("Progress").text);

            var wall = Find("Wall").GetComponent<BoxCollider>();
            Assert.False(wall.enabled);
            // The wall collider switches on when the player is 19 along z from the wall and off
            // again at 21.
            Teleport(Find("Wall").transform.position + new Vector3(0, 0, 19f));
            Wait(0.1f);
            Assert.True(wall.enabled);
            Teleport(Find("Wall").transform.position + new Vector3(0, 0, 21f));
            Wait(0.1f);
            Assert.False(wall.enabled);
        }
    }
}
