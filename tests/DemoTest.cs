/*
 * Checks the dissolve demo scene. Each dissolve button raises the _BurnAmount of every material
 * under its model, with a scrollbar following it, and ReShowBox sets the box back.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static Tests.Game;

namespace Tests
{
    /// <summary>The dissolve demo.</summary>
    public class DemoTest
    {
        /// <summary>
        /// Reads _BurnAmount from every material of every renderer under the named root.
        /// </summary>
        static float[] Burn(string root) =>
            Find(root).GetComponentsInChildren<Renderer>().SelectMany(r => r.materials).Select(m => m.GetFloat("_BurnAmount")).ToArray();

        [Fact]
        public void DissolveRisesToOneThenReShowResetsAndASecondClickDuringADissolveDoesNothing()
        {
            Load("DissolveDemo");
            Assert.True(Shown("DissolveBox") && !Shown("BoxScrollbar") && !Shown("ReShowBox"));
            Click("DissolveBox");
            Wait(2.5f);
            Assert.True(Shown("BoxScrollbar") && !Shown("DissolveBox"));
            // Burn rises about 0.2 per second, so 2.5 s gives 0.5 and 5 s reaches 1.
            Assert.Equal(0.5f, Get<Scrollbar>("BoxScrollbar").size, 1);
            Assert.All(Burn("Box"), b => Assert.Equal(0.5f, b, 1));
            Assert.All(Burn("Ethan"), b => Assert.Equal(0f, b));

            Click("DissolveEthan");
            Wait(1f);
            // Invoked directly because the button is hidden while the box dissolves. This second
            // click must not restart the burn.
            Get<Button>("DissolveBox").onClick.Invoke();
            Wait(1.6f);
            Assert.True(Shown("ReShowBox") && !Shown("BoxScrollbar"));
            // 5.1 s after the first click the box is at 1, so the second click restarted nothing.
            // Ethan, at 2.6 s, is at 0.52.
            Assert.All(Burn("Box"), b => Assert.InRange(b, 1f, 1.01f));
            Assert.Equal(0.52f, Get<Scrollbar>("EthanScrollbar").size, 2);

            Click("ReShowBox");
            Assert.True(Shown("DissolveBox") && !Shown("ReShowBox"));
            Assert.Equal(0f, Get<Scrollbar>("BoxScrollbar").size);
            Assert.All(Burn("Box"), b => Assert.Equal(0f, b));
        }
    }
}
