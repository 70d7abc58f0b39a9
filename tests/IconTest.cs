/*
 * Checks the icon inventory and the paired-icon effects through the IconSelector object that Get
 * returns. Own feeds library icons into AddNewIcon in order. Pick and OpenStatus wrap the button
 * presses, and the pauses the selector's input cooldown needs between them. The tests cover the
 * five-slot cap that drops the oldest icon, the result number added to the attack point with its
 * heal or burn text and arm, and the reset of the pair when an icon in it is pushed out.
 */
using System.Linq;
using UnityEngine;
using Xunit;
using static Tests.Game;

namespace Tests
{
    /// <summary>Icons and their derived effects.</summary>
    public class IconTest
    {
        /// <summary>
        /// Not cached: Get runs on every access, so no selector reference is kept in the class
        /// between tests.
        /// </summary>
        static IconSelector Icons => Get<IconSelector>("IconSelector");

        /// <summary>Fills the inventory with these library icons, oldest first, as pickups do.</summary>
        static void Own(params int[] library)
        {
            foreach (int i in library) Icons.AddNewIcon(Icons.GetIconA(i));
        }

        /// <summary>
        /// Button 2 opens the status panel, as ProgressTest asserts, and the 0.3 s pause lets the
        /// panel take input.
        /// </summary>
        static void OpenStatus()
        {
            Press(2);
            Wait(0.3f);
        }

        [Fact]
        public void TwoRandomIconsAtStartAndTheOldestDropsPastFive()
        {
            Play();
            // Play starts with two owned icons, so adding four more goes past the cap. Of the six,
            // the oldest start icon is dropped, which leaves the other start icon at index 0 and
            // library icon 1 at index 1.
            Assert.Equal(2, Icons.ownedIcons.Count);
            Own(1, 2, 3, 4);
            Assert.Equal(5, Icons.ownedIcons.Count);
            Assert.Equal(Icons.GetIconA(1), Icons.ownedIcons[1]);
            // A sixth add drops the second start icon, leaving exactly icons 1 to 5 in pickup
            // order.
            Own(5);
            Assert.Equal(new[] { 1, 2, 3, 4, 5 }.Select(Icons.GetIconA), Icons.ownedIcons);
        }

        /// <summary>Moves the selector one slot after the input cooldown, then picks that slot.</summary>
        static void Pick(int dx)
        {
            Wait(0.25f);
            if (dx != 0) Tap("D_PAD", dx);
            Press(0);
        }

        [Fact]
        public void PickingLeftThenRightAddsTheResultToAttackAndShowsTheEffectWithItsArm()
        {
            Play();
            // Five adds on top of the two start icons push both start icons out, so slots 0 to 4
            // hold library icons 1, 3, 2, 0 and 58.
            Own(1, 3, 2, 0, 58);
            OpenStatus();
            Pick(0);
            Pick(1);
            Pick(0);
            Wait(0.1f);
            // Worked value: 63 * 9.9 / 3599 is about 0.1733, so the result is about 0.2733. Attack
            // is then about 2.2733 on the base of 2, and both are compared to four decimals.
            float result = 0.1f + (60 * 1 + 3) * 9.9f / 3599f;
            Assert.Equal(result, Icons.ResultNumber(), 4);
            Assert.Equal(2f + result, GameManager.currentAttackPoint, 4);
            Assert.Equal("Heal +14", Text("HealEffectText"));
            Assert.True(Manager.healArm.activeSelf);

            // Two more moves right reach slots 2 and 3. The burn effect replaces heal, and only
            // one arm is active at a time.
            Pick(1);
            Pick(1);
            Wait(0.1f);
            Assert.Equal("Burn 14", Text("BurnEffectText"));
            Assert.False(Shown("HealEffectText"));
            Assert.True(Manager.fireArm.activeSelf && !Manager.healArm.activeSelf);

            // Picking slot 4 and then slot 3 gives a pair with no effect, which clears both flags,
            // the burn text and the fire arm.
            Pick(1);
            Pick(-1);
            Wait(0.1f);
            Assert.False(Icons.IsBurnActive || Icons.IsHealActive || Shown("BurnEffectText"));
            Assert.False(Manager.fireArm.activeSelf);
            for (int i = 0; i < 2; i++)
            {
                // Each move waits out the cooldown, otherwise the second tap would be dropped.
                // Starting from slot 3, two moves right still end on overlay 4, so the selector
                // stops at the last slot and does not wrap.
                Wait(0.25f);
                Tap("D_PAD", 1);
            }
            Assert.True(Icons.selectorOverlays[4].enabled);
        }

        [Fact]
        public void DroppingAnIconUsedInThePairClearsThePair()
        {
            Play();
            Own(1, 3, 4, 5, 6);
            OpenStatus();
            // Slot 0 (icon 1) and slot 1 (icon 3) are picked as the pair.
            Press(0);
            Tap("D_PAD", 1);
            Press(0);
            Assert.True(Icons.ResultNumber() > 0 && Icons.IsHealActive);
            // A sixth icon pushes out icon 1, the left of the pair. The result and the left sprite
            // clear at once. The heal flag and arm are only checked after another 0.1 s.
            Own(7);
            Assert.Equal(0f, Icons.ResultNumber());
            Assert.Null(Icons.leftIconDisplay.sprite);
            Assert.False(Shown("HealEffectText"));
            Wait(0.1f);
            Assert.False(Icons.IsHealActive || Manager.healArm.activeSelf);
        }
    }
}
