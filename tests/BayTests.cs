/*
 * Tests for the cargo bay interior. Each one plays key presses and moves through the base class
 * Play, then checks the settings files, the vehicles in the world and the player's position. Most
 * tests first run DriveCab and then EnterCargoBay to get inside. The asserts read MOC.ini and
 * Storage/Vehicle.ini through Saved and look up vehicles by model with Find. Tests that need a
 * stored vehicle append a Model line to StoredFile before entering, so the bay holds that vehicle
 * on arrival.
 */
using System.IO;
using GTA;
using GTA.Math;
using Xunit;

namespace Tests
{
    /// <summary>The cargo bay and the interior.</summary>
    public class BayTests : Play
    {
        /// <summary>
        /// Walks to the second red cylinder inside the bay, opens its vehicle menu with E and
        /// confirms with Enter; callers add the Down and Enter presses that pick an entry.
        /// </summary>
        static readonly string[] CabOptions = { "move 1105.3 -3002.38 -40", "press E", "press Enter" };

        [Fact]
        public void EStoresThePlayersOwnVehicle()
        {
            // Drives the cab to X 1110 and runs three menu entries from H; the X saved in MOC.ini
            // after the final E is expected to be 1110.
            Do(DriveCab, "move 1110 -3012.95 5", "press H", "press Enter", "press Enter", "press Enter");
            // After leaving the cab and walking off on foot, no help prompt shows, and pressing E
            // there is not reported as aborted.
            Assert.DoesNotContain("help", Do("leave", "move 1110 -2999 5"));
            Assert.DoesNotContain("aborted", Do("press E"));
            // Sitting in a Sultan brings up the prompt to save the current vehicle into the MOC.
            Assert.Contains("help: Press E save current vehicle into MOC", Do("car Sultan"));
            Do("press E");
            // Pressing E stores the Sultan's model in Vehicle.ini, moves the player to the
            // interior arrival point and places the Sultan at Bay. No cab is left, so the Sultan
            // is the only vehicle in the world.
            Assert.Equal(1110f, Saved<float>(MOCFile, "Setup", "X"));
            Assert.Equal(VehicleHash.Sultan, Saved<VehicleHash>(StoredFile, "Vehicle", "Model"));
            Assert.Equal(new Vector3(1103.59f, -3012.95f, -40f), Player.Position);
            Assert.Equal(Bay, Find(VehicleHash.Sultan).Position);
            Assert.Null(Find(VehicleHash.Hauler2));
            Assert.Single(World.Vehicles);
        }

        [Fact]
        public void EnterCargoBayTakesThePlayerInsideWithTheStoredVehicle()
        {
            // Seeds storage with a Sultan and a colour; the colour must be read back onto the
            // vehicle in the bay.
            File.AppendAllText(StoredFile, "Model=Sultan\nPrimary=MetallicBlue\n");
            Do(DriveCab, "move 2360 3219 47");
            Do(EnterCargoBay);
            // Entering saves where the truck stood as MOCPosition, the same point
            // EAtTheExitBringsTheTruckBack expects the truck to return to.
            Assert.Equal(new Vector3(2360, 3219, 47), Saved<Vector3>(MOCFile, "Setup", "MOCPosition"));
            Assert.Equal(new Vector3(1103.59f, -3012.95f, -40f), Player.Position);
            // The player arrives on foot and the truck is gone, leaving the stored Sultan as the
            // only vehicle.
            Assert.Null(Player.CurrentVehicle);
            Assert.Single(World.Vehicles);
            Assert.Equal(Bay, Find(VehicleHash.Sultan).Position);
            Assert.Equal(VehicleColor.MetallicBlue, Find(VehicleHash.Sultan).PrimaryColor);
        }

        [Fact]
        public void InteriorShowsMarkersAndPrompts()
        {
            string seen = Do(DriveCab, EnterCargoBay);
            // Two red cylinders mark the interior: one at the arrival point, one at the spot
            // CabOptions walks to.
            Assert.Contains("marker VerticalCylinder at (1103.59, -3012.95, -40), Red", seen);
            Assert.Contains("marker VerticalCylinder at (1105.3, -3002.38, -40), Red", seen);
            Assert.Contains("help: Press E Exit the MOC", seen);
            // Standing by the second marker swaps the exit prompt for the vehicle-change prompt.
            seen = Do("move 1105 -3001 -40");
            Assert.Contains("help: Press E To Change Cab Vehicle / Stored Vehicle", seen);
            Assert.DoesNotContain("Exit", seen);
            // About 118 units off along Y, no marker is drawn.
            Assert.DoesNotContain("marker", Do("move 1105 -3120 -40"));
        }

        [Fact]
        public void CabVehiclesChooseTheCabOfTheNextSpawn()
        {
            Do(DriveCab, EnterCargoBay);
            // Each Down then Enter in the cab list saves the next model as VehicleToUse: PHANTOM3,
            // PHANTOM2 and then HAULER2.
            Do(CabOptions, "press Enter", "press Down", "press Enter");
            Assert.Equal("PHANTOM3", Saved<string>(MOCFile, "Setup", "VehicleToUse"));
            Do("press Down", "press Enter");
            Assert.Equal("PHANTOM2", Saved<string>(MOCFile, "Setup", "VehicleToUse"));
            Do("press Down", "press Enter");
            Assert.Equal("HAULER2", Saved<string>(MOCFile, "Setup", "VehicleToUse"));
            // After one more pick, E at the arrival marker leaves the bay, and the cab spawned
            // outside is a Phantom3.
            Do("press Down", "press Enter", "move 1103.59 -3012.95 -40", "press E");
            Assert.NotNull(Find(VehicleHash.Phantom3));
        }

        /// <summary>
        /// Each row gives the Down presses from the first special vehicle, the model expected, and
        /// the name of its ini file under Special Vehicles.
        /// </summary>
        [Theory]
        [InlineData(0, VehicleHash.DuneFAV, "dunefav")]
        [InlineData(1, VehicleHash.WeaponizedTampa, "weaponizedtampa")]
        [InlineData(2, VehicleHash.TechnicalCustom, "technicalcustom")]
        [InlineData(3, VehicleHash.Insurgent3, "Insurgentcustom")]
        [InlineData(4, VehicleHash.Halftrack, "halftrack")]
        [InlineData(5, VehicleHash.Nightshark, "nightshark")]
        [InlineData(6, VehicleHash.Oppressor, "oppressor")]
        [InlineData(7, VehicleHash.Apc, "apc")]
        public void SpecialVehiclesReplaceTheBayVehicle(int downs, VehicleHash model, string file)
        {
            File.AppendAllText(StoredFile, "Model=Sultan\n");
            // Gives the special vehicle a location, red paint and roof mod 1, and the asserts
            // check that each is applied.
            File.WriteAllText("scripts/WorkingMOC/Special Vehicles/" + file + ".ini", "[Vehicle]\nLocation=1100, -3006, -40\nPrimary=MetallicRed\nRoof=1\n");
            Do(DriveCab, EnterCargoBay);
            Do(CabOptions, "press Down", "press Enter");
            for (int i = 0; i < downs; i++)
            {
                Do("press Down");
            }
            // Enter on the chosen entry shows the Loading notification and removes the stored
            // Sultan.
            Assert.Contains("notification: Agent 14: Loading", Do("press Enter"));
            Vehicle special = Find(model);
            Assert.Null(Find(VehicleHash.Sultan));
            Assert.Equal(new Vector3(1100, -3006, -40), special.Position);
            Assert.Equal(VehicleColor.MetallicRed, special.PrimaryColor);
            Assert.Equal(1, special.GetMod(VehicleMod.Roof));
            // The vehicle stays undriveable until the player gets in and the E/Q prompt appears.
            Assert.False(special.IsDriveable);
            Assert.Contains("help: Press E to Use Vehicle, Press Q to Save Vehicle", Do("enter"));
        }

        [Fact]
        public void PlayersStoredVehicleReplacesTheBayVehicle()
        {
            Do(DriveCab, EnterCargoBay);
            // With storage empty, choosing the player's saved vehicle is not aborted but leaves
            // the bay with no vehicle.
            Assert.DoesNotContain("aborted", Do(CabOptions, "press Down", "press Down", "press Enter", "press Enter"));
            Assert.Empty(World.Vehicles);
            // Going back and up to the special list, its first entry spawns a DuneFAV.
            Do("press Back", "press Up", "press Enter", "press Enter");
            Assert.NotNull(Find(VehicleHash.DuneFAV));
            File.AppendAllText(StoredFile, "Model=Sultan\n");
            // Once storage holds a Sultan, the saved-vehicle choice notifies, swaps out the
            // DuneFAV and places an undriveable Sultan at Bay.
            Assert.Contains("notification: Agent 14: Player's Saved Vehicle", Do("press Back", "press Down", "press Enter", "press Enter"));
            Assert.Null(Find(VehicleHash.DuneFAV));
            Assert.Equal(Bay, Find(VehicleHash.Sultan).Position);
            Assert.False(Find(VehicleHash.Sultan).IsDriveable);
        }

        [Fact]
        public void QSavesTheBayVehicleAndEDrivesItOut()
        {
            File.AppendAllText(StoredFile, "Model=Sultan\n");
            Do(DriveCab, EnterCargoBay);
            // Five Downs reach the Nightshark, row 5 in the special list, and enter seats the
            // player in it.
            Do(CabOptions, "press Down", "press Enter", "press Down", "press Down", "press Down", "press Down", "press Down", "press Enter", "enter");
            Vehicle nightshark = Find(VehicleHash.Nightshark);
            nightshark.SecondaryColor = VehicleColor.MetallicWhite;
            // Q writes the changed secondary colour to nightshark.ini, while the storage file
            // still reads MetallicBlack.
            Do("press Q");
            Assert.Equal(VehicleColor.MetallicWhite, Saved<VehicleColor>("scripts/WorkingMOC/Special Vehicles/nightshark.ini", "Vehicle", "Secondary"));
            Assert.Equal(VehicleColor.MetallicBlack, Saved<VehicleColor>(StoredFile, "Vehicle", "Secondary"));
            // E drives out: the cab returns to 2347 3219 47, and the player drives the Nightshark,
            // placed 25 units further along Y.
            Do("press E");
            Assert.Equal(new Vector3(2347, 3219, 47), Find(VehicleHash.Hauler2).Position);
            Assert.Equal(new Vector3(2347, 3244, 47), nightshark.Position);
            Assert.Same(nightshark, Player.CurrentVehicle);
            Assert.True(nightshark.IsDriveable);
            // One more frame shows no help prompt.
            Assert.DoesNotContain("help", Do("frames 1"));
        }

        [Theory]
        [InlineData("Model=Sultan\n")]
        [InlineData("")]
        public void EAtTheExitBringsTheTruckBack(string stored)
        {
            File.AppendAllText(StoredFile, stored);
            Do(DriveCab, "move 2360 3219 47");
            Do(EnterCargoBay);
            // The Sultan is in the bay only when storage names it.
            Assert.Equal(stored.Length > 0, Find(VehicleHash.Sultan) != null);
            // E at the exit puts the truck back at the MOCPosition saved on entry, with the player
            // driving, and removes the bay vehicle.
            Do("press E");
            Assert.Equal(new Vector3(2360, 3219, 47), Find(VehicleHash.Hauler2).Position);
            Assert.True(Find(VehicleHash.Hauler2).GetPedOnSeat(VehicleSeat.Driver).IsPlayer);
            Assert.Null(Find(VehicleHash.Sultan));
        }
    }
}
