/*
 * Checks the scene flow before Main: Logo moves on to Title after six seconds with the cursor
 * hidden. On Title, button 0 or 1 sets Title3.modeSelect, plays the button sound and loads Info at
 * once. On Info, button 1 flips the language and button 0 loads Main.
 */
using UnityEngine;
using Xunit;
using static Tests.Game;

namespace Tests
{
    public class ScenesTest
    {
        [Fact]
        public void LogoLoadsTitleAfterSixSecondsWithTheCursorHidden()
        {
            Load("Logo");
            Wait(5.9f);
            Assert.Equal("Logo", Engine.SceneName);
            Assert.False(Cursor.visible);
            Wait(0.2f);
            Assert.Equal("Title", Engine.SceneName);
        }

        [Theory]
        [InlineData(0, false)]
        [InlineData(1, true)]
        public void TitleButtonChoosesNewGameOrContinueThenInfoLoads(int button, bool continues)
        {
            Load("Title");
            // The flag is preset to the opposite of the expected value, so the assert proves that
            // the press set it.
            Title3.modeSelect = !continues;
            Wait(0.1f);
            Press(button);
            Assert.Equal(continues, Title3.modeSelect);
            Assert.Contains("buttonSound", Screen());
            Assert.Equal("Info", Engine.SceneName);
        }

        [Fact]
        public void InfoSwitchesLanguageOncePerPressAndButtonZeroLoadsMain()
        {
            Load("Info");
            Wait(0.1f);
            Assert.True(Shown("English1") && !Shown("Japanese1"));
            Press(1);
            Wait(0.1f);
            Assert.True(Shown("Japanese3") && !Shown("English3"));
            // Presses are 0.7 s apart, so each press flips the language once.
            Wait(0.7f);
            Press(1);
            Wait(0.1f);
            Assert.True(Shown("English2") && !Shown("Japanese2"));
            Wait(0.7f);
            Press(0);
            Assert.Equal("Main", Engine.SceneName);
        }
    }
}
