/*
 * Drives the speed radar mod through text commands on a fresh Play host and checks the printed
 * output. Each fact gets its own Play instance, and so its own world, through the field
 * initializer. Helpers place radars through the placement menu, then tests move the player and
 * spawn cars. They assert on the drawn text, the native calls and the "look" listing.
 */
using System.Text.RegularExpressions;
using Xunit;

namespace Tests
{
    public class SpeedRadarTests
    {
        const string Pole = "Prop prop_cctv_pole_01a at ";

        // The player starts on foot at (-700, -1600, 25) facing north, so a radar goes to (-700, -1599, 25).
        readonly Play play = new Play();

        /// <summary>
        /// Regex.Escape makes the part match literally, and Matches counts occurrences that do not
        /// overlap.
        /// </summary>
        static int Count(string text, string part) => Regex.Matches(text, Regex.Escape(part)).Count;
        /// <summary>
        /// Throws if the output has no "frame at", so callers must have run something that draws a
        /// frame.
        /// </summary>
        static string LastFrame(string output) => output.Substring(output.LastIndexOf("frame at"));

        /// <summary>Opens the placement menu, picks the item and closes the menu again.</summary>
        void Pick(bool removeAll) => play.Run("key Decimal", removeAll ? "key NumPad2" : "key NumPad8", "key NumPad5", "key Decimal", "tick");

        /// <summary>Places a radar at the start and one 200 m east; the player stays at the second.</summary>
        void PlaceTwo()
        {
            Pick(false);
            play.Run("goto -500 -1600 25");
            Pick(false);
        }

        [Fact]
        public void PlacementMenuShowsMovesAndCloses()
        {
            // Decimal opens the placement menu, and NumPad2 and NumPad8 move the cursor down and
            // up.
            string shown = play.Run("key Decimal");
            Assert.Contains("text \"Radar Placement\"", shown);
            Assert.Contains("text \"> Place Radar\"", shown);
            Assert.Contains("text \"> Remove All Radars\"", play.Run("key NumPad2"));
            Assert.Contains("text \"> Place Radar\"", play.Run("key NumPad8"));
            // Decimal, NumPad0 and Back each close the menu, and each close is checked after
            // reopening it.
            Assert.Contains("nothing drawn", play.Run("key Decimal"));
            Assert.Contains("nothing drawn", play.Run("key Decimal", "key NumPad0"));
            Assert.Contains("nothing drawn", play.Run("key Decimal", "key Back"));
        }

        [Fact]
        public void EachPlacedRadarMeasuresOnItsOwn()
        {
            PlaceTwo();
            string world = play.Run("look");
            Assert.Contains(Pole + "(-700, -1599, 18)", world);
            Assert.Contains(Pole + "(-500, -1599, 18)", world);
            // Both cars move at 20, which shows as 72 Km/h (20 × 3.6) at each radar in the same
            // last frame.
            string frame = play.Run("goto -600 -1600 25", "car -700 -1550 25 20", "car -500 -1550 25 20");
            Assert.Equal(2, Count(LastFrame(frame), "text \"72Km/h\""));
            Assert.Contains("START_PARTICLE_FX_NON_LOOPED_AT_COORD(\"scr_rcpap1_camera\", -700, -1599, 25,", frame);
            Assert.Contains("START_PARTICLE_FX_NON_LOOPED_AT_COORD(\"scr_rcpap1_camera\", -500, -1599, 25,", frame);
        }

        [Fact]
        public void RemoveAllRadarsDeletesEveryPole()
        {
            PlaceTwo();
            play.Run("goto -600 -1600 25");
            // Removal is picked at -600, away from both poles, yet both go.
            Pick(true);
            Assert.DoesNotContain(Pole, play.Run("look"));
            Assert.DoesNotContain("Km/h", play.Run("car -500 -1550 25 20"));
        }

        [Fact]
        public void RadarShowsSpeedsAndFlashesSpeedersOnce()
        {
            Pick(false);
            // Speeds 30 and 10 show as 108 and 36 Km/h, and against the default warning of 60 they
            // show red and white.
            string frame = play.Run("goto -700 -1610 25", "car -700 -1580 25 30", "car -700 -1560 25 10", "car -700 -1538 25 30");
            Assert.Matches("color Red\n  text \"108Km/h\" at .* color Red", frame);
            Assert.Matches("heading 0 color Green\n  text \"36Km/h\" at .* color White", frame);
            Assert.Equal(1, Count(frame, "START_PARTICLE_FX_NON_LOOPED_AT_COORD"));
            Assert.Equal(2, Count(LastFrame(frame), "Km/h"));
            // After entering the vehicle near the first car, the last frame no longer shows
            // 108Km/h.
            Assert.DoesNotContain("108Km/h", LastFrame(play.Run("goto -700 -1581 25", "enter")));
        }

        [Fact]
        public void SettingsMenuChangesTheRadarNearby()
        {
            Pick(false);
            // Standing next to the new radar brings up its settings menu.
            string menu = play.Run("car -700 -1580 25 10");
            Assert.Contains("text \"Radar Settings\"", menu);
            Assert.Contains("text \"> Working [x]\"", menu);
            Assert.Contains("text \"  System: < Metric >\"", menu);
            Assert.Contains("text \"  Speed Warning: < 60 >\"", menu);
            Assert.Contains("text \"  Remove This Radar\"", menu);
            Assert.Contains("native DRAW_MARKER(0, -700, -1599, 25, ", menu);
            // The first NumPad5 unticks Working, so no speed is drawn, and the second ticks it
            // again.
            Assert.DoesNotContain("Km/h", play.Run("key NumPad5"));
            Assert.Contains("text \"36Km/h\"", play.Run("key NumPad5"));
            // Switching System to MPH turns 10 m/s into 22 (about 22.37 truncated).
            Assert.Contains("text \"22MPH\"", play.Run("key NumPad2", "key NumPad6", "key NumPad6"));
            Assert.Contains("text \"36Km/h\"", play.Run("key NumPad4", "key NumPad4", "key NumPad2"));
            // Sixty-one presses still leave the warning at 0, so it does not go below zero.
            for (int i = 0; i <= 60; i++)
                play.Run("key NumPad4");
            // Walking away and back reopens the menu, so the shown values come from the stored
            // radar.
            play.Run("goto -700 -1700 25", "goto -700 -1600 25");
            string back = play.Run("tick");
            Assert.Contains("text \"  Speed Warning: < 0 >\"", back);
            Assert.Contains("color Red\n  text \"36Km/h\" at ", back);
        }

        [Fact]
        public void RemoveThisRadarDeletesOnlyThatOne()
        {
            PlaceTwo();
            // Three NumPad2 steps reach Remove This Radar, and NumPad5 applies it to the radar at
            // the start only.
            play.Run("goto -700 -1600 25", "tick", "key NumPad2", "key NumPad2", "key NumPad2", "key NumPad5");
            string world = play.Run("look");
            Assert.DoesNotContain(Pole + "(-700, -1599, 18)", world);
            Assert.Contains(Pole + "(-500, -1599, 18)", world);
            Assert.DoesNotContain("Km/h", play.Run("car -700 -1580 25 10"));
        }
    }
}
