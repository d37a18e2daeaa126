/*
 * Tests for the reset point, for unloading the mod with quit, and for a settings file that cannot
 * be parsed. Restart builds a new Host over the same folder, so checks after it show what the mod
 * reads back from MOC.ini.
 */
using GTA;
using GTA.Math;
using Xunit;

namespace Tests
{
    /// <summary>The reset point, unloading the mod and a settings file that fails to load.</summary>
    public class ResetTests : Play
    {
        [Fact]
        public void ResetPointMovesTheParkingSpot()
        {
            Assert.Contains(World.Blips, blip => blip.Name == "Reset MOC Position" && blip.Position.Equals(new Vector3(2035.38f, 3888f, 31f)));
            // Three units from the reset blip, its marker and prompt appear.
            string seen = Do("move 2038.38 3888 31");
            Assert.Contains("marker VerticalCylinder at (2035.38, 3888, 31), Red", seen);
            Assert.Contains("help: Press E open Mobile Opertions Center Reset Options", seen);
            Assert.Contains("menu Command Center", Do("press E"));
            // After the reset options run, the cab's colour menu is also used; the spot saved as
            // X, Y and Z becomes 2046, 3881, 32.
            Do("press Enter", "press Enter", "press Enter", "press Back", "press Back", "press Back");
            Do(DriveCab, "press H", "press Enter", "press Down", "press Down", "press Enter", "press Right", "press Right", "press Down", "press Enter");
            Assert.Equal(VehicleColor.MetallicRed, Saved<VehicleColor>(MOCFile, "CAB", "Primary"));
            Assert.Equal(2046f, Saved<float>(MOCFile, "Setup", "X"));
            Assert.Equal(3881f, Saved<float>(MOCFile, "Setup", "Y"));
            Assert.Equal(32f, Saved<float>(MOCFile, "Setup", "Z"));
            Restart();
            // After a restart, both the blip and the spawned cab use the new spot.
            Assert.Equal(new Vector3(2046, 3881, 32), MOCBlip.Position);
            Do("move 2046 3881 32");
            Assert.Equal(new Vector3(2046, 3881, 32), Find(VehicleHash.Hauler2).Position);
        }

        [Fact]
        public void UnloadingRemovesTheTruckAndItsBlip()
        {
            Do("move 2347 3219 47");
            Blip blip = MOCBlip;
            // quit removes the blip and both vehicles.
            Do("quit");
            Assert.DoesNotContain(blip, World.Blips);
            Assert.Empty(World.Vehicles);
        }

        [Fact]
        public void UnreadableSettingsAreReportedAndTheModRuns()
        {
            // A non-numeric Livery makes loading fail; the error shows on the next frame and the
            // menu still opens.
            Edit(MOCFile, "Livery=-1", "Livery=abc");
            Restart();
            Assert.Contains("notification: ~r~Error~w~: Config.ini Failed To Load.", Do("frames 1"));
            Assert.Contains("menu Command Center", Do("enter", "press H"));
        }
    }
}
