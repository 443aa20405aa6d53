using Example;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
    public class MenuTests
    {
        [Fact]
        public void DownMovesTheHighlightFromTheFirstRowToTheSecond()
        {
            Driver.Start(false);
            Assert.Contains("  > Singleplayer", Driver.Screen());
            Assert.Contains("  > Multiplayer", Driver.Type("down"));
        }
    }
}
