/*
 * Checks the title screen of a fresh run: its Play button, Escape quitting the program, and the
 * settings menu with its input blocker and terms link.
 */
using System.Linq;
using Xunit;

namespace Slingo.Tests
{
    public class StartTests
    {
        [Fact]
        public void TheTitleShowsPlayAndEscapeOnTheTitleQuits()
        {
            using (var run = new ProgramRun())
            {
                string output = run.Play("wait 3", "wait x", "screen", "key Escape", "screen");   // a wait without a number leaves the program running
                Assert.Contains("--- TitleScreenMode ---", output);
                Assert.Contains("ActionButton [tap]", output);
                Assert.Contains("\"Play\"", output);
                // \r is stripped so the check holds with either line ending; the output must end
                // with the quit line.
                Assert.EndsWith("quit\n", output.Replace("\r", ""));
                // Two "screen" steps but only one title header: the screen after Escape prints
                // nothing because the program has already quit.
                Assert.Equal(1, output.Split("--- TitleScreenMode ---").Length - 1);
            }
        }

        [Fact]
        public void TheTitlesSettingsMenuOpensWorksAndItsMainMenuClosesIt()
        {
            using (var run = new ProgramRun())
            {
                string output = run.Play("wait 3", "tap MenuButton", "wait 1", "screen", "tap TermsButton", "tap MainMenuButton", "wait 1", "screen");
                string[] screens = output.Split("--- TitleScreenMode ---").Skip(1).ToArray();
                Assert.DoesNotContain("[Exception]", output);
                // While the menu is open an InputBlocker is the next line under MenuButton; after
                // MainMenuButton it is gone.
                Assert.Matches("MenuButton \\[tap\\]\n\\s+InputBlocker", screens[0]);
                Assert.Contains("OpenURL: https://", output);
                Assert.DoesNotContain("InputBlocker", screens[1]);
            }
        }
    }
}
