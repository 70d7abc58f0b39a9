/*
 * Exercises the pickups laid out along z ahead of Spawn, the mushroom Get, Send and eat actions
 * with their hand and stock caps, the credit box that moves stock into the hand, and the hunger
 * return to a camp. Item turns a z offset into a spot that Teleport puts the player on. The waits
 * bracket each text's display time and each delayed removal. WriteSave seeds saved counts, so
 * Play(continueGame: true) can start at a cap.
 */
using Example;
using UnityEngine;
using Xunit;
using static Tests.Game;

namespace Tests
{
    /// <summary>Pickups, mushrooms, hunger.</summary>
    public class ItemsTest
    {
        /// <summary>
        /// Offsets used in these tests: 5 battery, 15 mushroom, 20 credit box, 25 icon, 30 exp, 35
        /// heal, 40 gem, 45 man.
        /// </summary>
        static Vector3 Item(float z) => Spawn + new Vector3(0, 0, z);

        [Fact]
        public void PickupsGiveBatteryIconExpHealAndRemoveGemAndMan()
        {
            Play();
            Teleport(Item(5));
            Wait(0.1f);
            Assert.Equal("1", Text("BatteryNumber"));
            Assert.Contains("BatteryText \"BATTERY +1\"", Screen());
            Wait(3f);
            Assert.False(Shown("BatteryText"));

            var icons = Get<IconSelector>("IconSelector");
            Teleport(Item(25));
            Wait(3.1f);
            // Two start icons plus the picked one make three.
            Assert.Equal(3, icons.ownedIcons.Count);
            Assert.True(Shown("GetIconText"));

            Teleport(Item(30));
            Wait(3.1f);
            Assert.Matches("^GET EXP \\+[1-9]$", Text("GetExpText"));

            var health = Player.GetComponent<SimplePlayerHealth>();
            // The player takes 50 damage before the heal pickup, and the result must land in 52 to
            // 57 rather than on an exact value.
            health.TakeDamage2(Vector3.zero, Vector3.zero, 50f);
            Teleport(Item(35));
            Wait(3.1f);
            Assert.InRange(health.PHealth(), 52f, 57f);

            // The gem goes within 0.1 s. The man stays past 7.9 s after the smoke has cleared and
            // is gone by 8.1 s.
            Teleport(Item(40));
            Wait(0.1f);
            Assert.Null(Find("GemStone"));
            Wait(0.6f);
            Teleport(Item(45));
            Wait(7.9f);
            Assert.False(Shown("SmokeEffect"));
            Assert.NotNull(Find("Man"));
            Wait(0.2f);
            Assert.Null(Find("Man"));
        }

        [Fact]
        public void BatteriesStopAtTen()
        {
            Play();
            GameObject battery = Find("Battery(Clone)");
            // Eleven copies are placed on the player, 1.1 s apart so each one is collected before
            // the next. The counter still reads 10.
            for (int i = 0; i < 11; i++)
            {
                Object.Instantiate(battery, Player.transform.position, Quaternion.identity);
                Wait(1.1f);
            }
            Assert.Equal("10", Text("BatteryNumber"));
        }

        [Fact]
        public void MushroomMenuGetsSendsAndEatingLowersFoodWhileRunningWaits()
        {
            Play();
            // While the mushroom menu is open the PlayerController is disabled.
            Teleport(Item(15));
            Wait(0.1f);
            Assert.True(Shown("MushroomCanvas"));
            Assert.False(Player.GetComponent<PlayerController>().enabled);
            Click("Get");
            Wait(1.6f);
            Assert.Equal("x1", Text("MushroomNumber"));
            Assert.False(Shown("MushroomCanvas"));
            Assert.Null(Find("Mushroom"));

            // Button 3 eats. For the first 0.5 s the player cannot move even while running. Half a
            // second later the hand is empty and Food has fallen by 25, with up to 1.5 of slack.
            float food = Food;
            Vector3 at = Player.transform.position;
            Press(3);
            Run(0.5f);
            Assert.Equal(at, Player.transform.position);
            Wait(0.5f);
            Assert.Equal("x0", Text("MushroomNumber"));
            Assert.InRange(Food, food - 25f, food - 25f + 1.5f);

            // A copy of a clone is used if one exists, otherwise a bare tagged trigger. The stock
            // started at 1, as the credit box test shows, so Send makes it 2.
            Object.Instantiate(Find("Mushroom(Clone)") ?? NewMushroom(), Player.transform.position, Quaternion.identity);
            Wait(1.1f);
            Click("Send");
            Wait(1.6f);
            Assert.False(Shown("MushroomCanvas"));
            Assert.Equal("x2", Text("StockNumber"));
        }

        [Fact]
        public void HandHoldsTwentyAndStockFifty()
        {
            // The seeded hand of 20 and stock of 50 are the caps: Get and Send leave both counts
            // unchanged.
            WriteSave(("HandM", 20), ("StockM", 50));
            Play(continueGame: true);
            Teleport(Item(15));
            Wait(0.1f);
            Click("Get");
            Wait(1.6f);
            Assert.Equal("x20", Text("MushroomNumber"));
            Object.Instantiate(NewMushroom(), Player.transform.position, Quaternion.identity);
            Wait(1.1f);
            Click("Send");
            Wait(1.6f);
            Assert.Equal("x50", Text("StockNumber"));
        }

        /// <summary>
        /// A bare trigger tagged Mushroom, enough for the pickup to react to, used where no
        /// Mushroom(Clone) exists to copy.
        /// </summary>
        static GameObject NewMushroom() => TaggedTrigger("Mushroom", Vector3.zero);

        [Fact]
        public void CreditBoxTakesFromStockAndOpensAgainFiveSecondsAfterExit()
        {
            Play();
            Teleport(Item(20));
            Wait(0.1f);
            Assert.True(Shown("StockCanvas"));
            Click("Take");
            Wait(1.6f);
            Assert.Equal("x0", Text("StockNumber"));
            Assert.Equal("x1", Text("MushroomNumber"));
            // The stock is already empty, so a second Take leaves the hand at x1.
            Click("Take");
            Wait(1.6f);
            Assert.Equal("x1", Text("MushroomNumber"));
            Click("Exit");
            Wait(0.1f);
            Assert.False(Shown("StockCanvas"));
            // The player stays on the box. The canvas is still closed 4.9 s after Exit and open
            // again by 5.2 s.
            Wait(4.8f);
            Assert.False(Shown("StockCanvas"));
            Wait(0.3f);
            Assert.True(Shown("StockCanvas"));
        }

        [Fact]
        public void HungerReturnsThePlayerToTheSelectedCampWithFoodAndHandEmptied()
        {
            Play();
            // Button 6, then D_PAD left, leaves the Camp(Clone) whose position is the return
            // target.
            Press(6);
            Wait(2.1f);
            Run(0.4f);
            Tap("D_PAD", -1);
            Wait(0.1f);
            Vector3 camp = Find("Camp(Clone)").transform.position;
            Teleport(Item(15));
            Wait(0.1f);
            Click("Get");
            Wait(1.6f);
            Axis("Horizontal2", 1);
            Wait(1.5f);
            Axis("Horizontal2", 0);
            Run(10f);
            Assert.InRange(Food, 40f, 60f);
            Axis("Run", 1);
            Axis("Vertical", 1);
            // The 3000-frame cap ends the loop even if Food never reaches 107, so a stalled hunger
            // fails the asserts below instead of hanging.
            for (int i = 0; i < 3000 && Food < 107f; i++) Engine.Frame();
            Axis("Run", 0);
            Axis("Vertical", 0);
            Wait(3.8f);
            Assert.Contains("hungerSound", Screen());
            Wait(0.2f);
            // Food is back near 0 once the hunger sound has played.
            Assert.InRange(Food, 0f, 0.3f);
            // Put down at the camp, it falls to the ground.
            Until(() => Player.transform.position == new Vector3(camp.x, 0, camp.z), 0.5f);
            Assert.Equal("x0", Text("MushroomNumber"));
        }
    }
}
