using GTA;
using GTA.Math;
using GTA.Native;

namespace WorkingMOC
{
    /// <summary>
    /// Keeps the player's vehicle stored in the cargo bay in Storage/Vehicle.ini, and sets up each vehicle
    /// brought into the bay from the file it came from: that file or a special vehicle's own file.
    /// </summary>
    public class VehicleStorage
    {
        public const string StoredVehicleFile = "scripts//WorkingMOC//Storage//Vehicle.ini";
        ScriptSettings Config;
        public Vector3 VehicleLoc;
        public Vehicle SavedVehicle;
        public Vehicle VehicleToSave;
        public int RoofId;

        /// <summary>
        /// Loads a vehicle file; VehicleLoc becomes the cargo bay position it holds.
        /// </summary>
        public void LoadIniFile(string iniName)
        {
            Config = ScriptSettings.Load(iniName);
            VehicleLoc = Config.GetValue<Vector3>("Vehicle", "Location", VehicleLoc);
        }
        /// <summary>
        /// Stores VehicleToSave with RoofId as its roof mod and removes it from the world, since it has driven
        /// into the truck.
        /// </summary>
        public void Save()
        {
            LoadIniFile(StoredVehicleFile);
            Config.SetValue<VehicleHash>("Vehicle", "Model", (VehicleHash)VehicleToSave.Model.Hash);
            Write(VehicleToSave, RoofId);
            VehicleToSave.Delete();
        }
        /// <summary>
        /// Writes the cargo bay vehicle's current setup back to the file it came from.
        /// </summary>
        public void SaveWithoutDelete()
        {
            Write(SavedVehicle, SavedVehicle.GetMod(VehicleMod.Roof));
        }
        void Write(Vehicle vehicle, int roof)
        {
            Config.SetValue<VehicleColor>("Vehicle", "Primary", vehicle.PrimaryColor);
            Config.SetValue<VehicleColor>("Vehicle", "Secondary", vehicle.SecondaryColor);
            Config.SetValue<int>("Vehicle", "Roof", roof);
            Config.Save();
        }
        /// <summary>
        /// Creates the stored vehicle in the cargo bay; with nothing stored it creates nothing and the bay
        /// holds no vehicle.
        /// </summary>
        public void LoadAV()
        {
            LoadIniFile(StoredVehicleFile);
            SavedVehicle = null;
            VehicleHash model = Config.GetValue<VehicleHash>("Vehicle", "Model", 0);
            if (model != 0)
            {
                LoadSetup(World.CreateVehicle(model, VehicleLoc));
            }
        }
        /// <summary>
        /// Applies the loaded file's setup to a vehicle just created in the cargo bay, which becomes the
        /// cargo bay vehicle.
        /// </summary>
        public void LoadSetup(Vehicle vehicle)
        {
            SavedVehicle = vehicle;
            vehicle.PrimaryColor = Config.GetValue<VehicleColor>("Vehicle", "Primary", vehicle.PrimaryColor);
            vehicle.SecondaryColor = Config.GetValue<VehicleColor>("Vehicle", "Secondary", vehicle.SecondaryColor);
            Function.Call(Hash.SET_VEHICLE_MOD_KIT, vehicle.Handle, 0);
            vehicle.SetMod(VehicleMod.Roof, Config.GetValue<int>("Vehicle", "Roof", -1), true);
        }
        /// <summary>
        /// Removes the cargo bay vehicle when the player leaves the interior.
        /// </summary>
        public void Delete()
        {
            if (SavedVehicle != null)
            {
                SavedVehicle.Delete();
            }
        }
    }
}
