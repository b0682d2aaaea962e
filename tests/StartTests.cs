using Xunit;

namespace Game.Tests
{
    /// <summary>
    /// The start: the loading scene leads to the battle scene, the tables are read and the
    /// countdown starts level 1.
    /// </summary>
    public class StartTests
    {
        [Fact]
        public void CountdownStartsLevelOne()
        {
            string output = HostRun.Run("wait 8\nscreen");
            Assert.DoesNotContain("Exception", output);
            Assert.Contains("开始第 1 关", output);
            Assert.Contains("第1关", output);
        }
    }
}
