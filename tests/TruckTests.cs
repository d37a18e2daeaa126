/*
 * Tests for the truck outside the bay: spawning at the saved spot, the blip, the Command Center
 * menu entries for colours, customization, cargo door, auto-pilot and re-attach, and F saving the
 * spot. Most tests start with DriveCab and move through the menu by counting Down presses, so they
 * depend on the order of the entries. Tests of saved settings call Restart and move back to the
 * spot to see the vehicles spawned again.
 */
using GTA;
using GTA.Math;
using Xunit;

namespace Tests
{
    /// <summary>The truck's jobs outside: spawning, the Command Center menu and the keys H and F.</summary>
    public class TruckTests : Play
    {
        [Fact]
        public void TruckSpawnsNearItsSpotAndIsRemovedFarAway()
        {
            // At about 51 units from the spot both vehicles exist; at about 410 units they are
            // gone, and coming back spawns them again.
            Do("move 2300 3200 47");
            Vehicle cab = Find(VehicleHash.Hauler2);
            Vehicle trailer = Find(VehicleHash.TrailerLarge);
            Assert.Equal(new Vector3(2347, 3219, 47), cab.Position);
            // The trailer stands 10 units along Y from the cab and is hitched to it.
            Assert.Equal(new Vector3(2347, 3229, 47), trailer.Position);
            Assert.Same(cab, trailer.TowedBy);
            Assert.Equal(2, World.Vehicles.Count);
            Do("move 2000 3000 47");
            Assert.Empty(World.Vehicles);
            Do("move 2300 3200 47");
            Assert.Equal(2, World.Vehicles.Count);
        }

        [Fact]
        public void BlipFollowsTheTrailerAndSnapsBackToTheSpot()
        {
            Assert.Equal(new Vector3(2347, 3219, 47), MOCBlip.Position);
            // At 49 units from the spot the blip stays on the spot; at 59 units it moves onto the
            // trailer.
            Do("move 2347 3219 47", "move 2347 3170 47");
            Assert.Equal(new Vector3(2347, 3219, 47), MOCBlip.Position);
            Do("move 2347 3160 47");
            Assert.Equal(new Vector3(2347, 3229, 47), MOCBlip.Position);
            // At 299.5 units the blip returns to the spot while both vehicles still exist.
            Do("move 2347 2919.5 47");
            Assert.Equal(new Vector3(2347, 3219, 47), MOCBlip.Position);
            Assert.Equal(2, World.Vehicles.Count);
            // Driving the cab to Y 3300 takes the trailer along, and the blip follows the trailer
            // 10 units further.
            Do("move 2347 3219 47", "enter", "move 2347 3300 47");
            Assert.Equal(new Vector3(2347, 3310, 47), MOCBlip.Position);
        }

        [Fact]
        public void HTogglesTheCommandCenterMenuFromTheCabOrTheTrailer()
        {
            Assert.Contains("menu Command Center / Select an Option: [Options]", Do(DriveCab, "press H"));
            // Lists the four Options entries that other tests reach by counting Down presses.
            Assert.Contains("menu Command Center / Options: [Options], Customization, Cab Colours, TrailerColours", Do("press Enter"));
            Do("press Back");
            // H again closes the menu, and on foot H opens nothing; from the trailer seat it opens
            // again.
            Assert.DoesNotContain("menu", Do("press H"));
            Assert.DoesNotContain("menu", Do("leave", "press H"));
            Assert.Contains("menu Command Center", Do("move 2347 3229 47", "enter", "press H"));
        }

        [Theory]
        [InlineData(2, "CAB", VehicleHash.Hauler2)]
        [InlineData(3, "Trailer", VehicleHash.TrailerLarge)]
        public void ColourMenusPaintAndSave(int downs, string section, VehicleHash model)
        {
            Do(DriveCab, "press H", "press Enter");
            for (int i = 0; i < downs; i++)
            {
                Do("press Down");
            }
            // This key sequence sets primary and secondary colours, asserted as MetallicRed and
            // MetallicSilver.
            Do("press Enter", "press Right", "press Right", "press Down", "press Enter", "press Up", "press Left", "press Down", "press Down", "press Enter");
            Assert.Equal(VehicleColor.MetallicRed, Saved<VehicleColor>(MOCFile, section, "Primary"));
            Assert.Equal(VehicleColor.MetallicSilver, Saved<VehicleColor>(MOCFile, section, "Secondary"));
            Restart();
            Do("move 2347 3219 47");
            Assert.Equal(VehicleColor.MetallicRed, Find(model).PrimaryColor);
            Assert.Equal(VehicleColor.MetallicSilver, Find(model).SecondaryColor);
        }

        [Theory]
        [InlineData(1, VehicleMod.Livery, "Livery", -1)]
        [InlineData(2, VehicleMod.Livery, "Livery", 3)]
        [InlineData(3, VehicleMod.Roof, "Weapons", -1)]
        [InlineData(4, VehicleMod.Roof, "Weapons", 0)]
        [InlineData(5, VehicleMod.Roof, "Weapons", 1)]
        public void CustomizationSetsLiveryAndTurrets(int downs, VehicleMod mod, string key, int index)
        {
            // Starts from Livery 5 and Weapons 2, so every row's chosen value differs from the
            // saved one.
            Edit(MOCFile, "Livery=-1\nWeapons=-1", "Livery=5\nWeapons=2");
            Restart();
            Do(DriveCab, "press H", "press Enter", "press Down", "press Enter", "press Right", "press Right", "press Right");
            for (int i = 0; i < downs; i++)
            {
                Do("press Down");
            }
            Do("press Enter");
            // The mod is applied to the trailer at once, saved to MOC.ini, and applied again after
            // a restart.
            Assert.Equal(index, Find(VehicleHash.TrailerLarge).GetMod(mod));
            Assert.Equal(index, Saved<int>(MOCFile, "Setup", key));
            Restart();
            Do("move 2347 3219 47");
            Assert.Equal(index, Find(VehicleHash.TrailerLarge).GetMod(mod));
        }

        [Fact]
        public void OptionsOpenAndCloseTheCargoBay()
        {
            // Running this Options entry opens the trailer's trunk; the entry below it closes the
            // trunk.
            Do(DriveCab, "press H", "press Enter", "press Enter", "press Enter");
            Assert.True(Find(VehicleHash.TrailerLarge).IsDoorOpen(VehicleDoor.Trunk));
            Do("press Down", "press Enter");
            Assert.False(Find(VehicleHash.TrailerLarge).IsDoorOpen(VehicleDoor.Trunk));
        }

        [Fact]
        public void AutoPilotDrivesToTheWaypointAndHandsTheCabBack()
        {
            // With a waypoint set, this entry gives the cab to a pilot and seats the player in the
            // trailer.
            Do(DriveCab, "waypoint 100 200 30", "press H", "press Enter", "press Enter", "press Down", "press Down", "press Down", "press Enter");
            Vehicle cab = Find(VehicleHash.Hauler2);
            Ped pilot = cab.GetPedOnSeat(VehicleSeat.Driver);
            Assert.Same(Find(VehicleHash.TrailerLarge), Player.CurrentVehicle);
            Assert.Equal("Pilot02SMM_01", pilot.Model.ToString());
            Assert.Equal("drive Hauler2 to (100, 200, 30), radius 20, speed 80, style 6", pilot.Task.Current);
            // Enter again puts the player back in the cab's driver seat, and the pilot leaves the
            // cab.
            Do("press Enter");
            Assert.Same(cab, Player.CurrentVehicle);
            Assert.True(cab.GetPedOnSeat(VehicleSeat.Driver).IsPlayer);
            Assert.Null(pilot.CurrentVehicle);
        }

        [Fact]
        public void ReAttachHitchesTheTrailerAgain()
        {
            // Getting into the trailer and moving it 11 units leaves it unhitched.
            Do("move 2347 3229 47", "enter", "move 2347 3240 47");
            Vehicle trailer = Find(VehicleHash.TrailerLarge);
            Assert.Null(trailer.TowedBy);
            // This sequence reaches the re-attach entry, which hitches the trailer to the cab
            // again.
            Do("press H", "press Enter", "press Enter", "press Up", "press Enter");
            Assert.Same(Find(VehicleHash.Hauler2), trailer.TowedBy);
        }

        [Fact]
        public void FSavesTheParkingSpot()
        {
            // F saves the cab's position as X, Y and MOCPosition.
            Do(DriveCab, "move 2400 3300 47", "press F");
            Assert.Equal(2400f, Saved<float>(MOCFile, "Setup", "X"));
            Assert.Equal(3300f, Saved<float>(MOCFile, "Setup", "Y"));
            Assert.Equal(new Vector3(2400, 3300, 47), Saved<Vector3>(MOCFile, "Setup", "MOCPosition"));
            // Walking away removes the vehicles, but the blip stays at the saved spot, also after
            // a restart, and the cab spawns there again.
            Do("leave", "move 0 0 0", "frames 2");
            Assert.Empty(World.Vehicles);
            Assert.Equal(new Vector3(2400, 3300, 47), MOCBlip.Position);
            Restart();
            Assert.Equal(new Vector3(2400, 3300, 47), MOCBlip.Position);
            Do("move 2400 3300 47");
            Assert.Equal(new Vector3(2400, 3300, 47), Find(VehicleHash.Hauler2).Position);
        }
    }
}
