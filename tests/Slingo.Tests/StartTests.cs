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
                string output = run.Play("wait 3", "screen", "key Escape", "screen");
                Assert.Contains("--- TitleScreenMode ---", output);
                Assert.Contains("ActionButton [tap]", output);
                Assert.Contains("\"Play\"", output);
                Assert.EndsWith("quit\n", output.Replace("\r", ""));
                Assert.Equal(1, output.Split("--- TitleScreenMode ---").Length - 1);
            }
        }
    }
}
