using Xunit;

namespace Tests
{
    public class StartTests
    {
        [Fact]
        public void CleanerLoadsItsDataAndPutsTheDepotBlip()
        {
            var play = new Play();
            Assert.NotNull(play.Script<cleaner.main>());
            Assert.Contains("blip GarbageTruck \"Dirty Work\" at (-621.44, -1640.8, 24.5)", play.Run("look"));
        }

        [Fact]
        public void DecimalDrawsThePlacementMenu()
        {
            Assert.Contains("text \"Radar Placement\"", new Play().Run("key Decimal"));
        }
    }
}
