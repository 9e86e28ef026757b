using Xunit;

namespace Tests
{
    public class SpeedRadarTests
    {
        readonly Play play = new Play();

        [Fact]
        public void DecimalShowsAndHidesThePlacementMenu()
        {
            Assert.Contains("text \"Radar Placement\"", play.Run("key Decimal"));
        }
    }
}
