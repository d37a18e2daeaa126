/*
 * Runs a game script that spawns a configurable truck with an attached large trailer at a saved
 * point. It also offers a drivable command menu, a cargo interior and storage for one player
 * vehicle. The constructor loads the ini into the static Config and the fields. Setup then builds
 * two menu pools and the map blip from those values, so the load must come first. OnTick processes
 * both menus, draws prompts and markers, spawns the truck near Spawn and removes it far away.
 * OnKeyDown acts on E, Q, H and F. Every parking save writes Spawn, MOCPosSave and X/Y/Z together,
 * and SpawnMOC always builds the truck at Spawn.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Drawing;
using GTA;
using NativeUI;
using GTA.Math;
using GTA.Native;

namespace WorkingMOC
{
    public class MobileOperationsCenter : Script
    {
        /// <summary>
        /// Setup overwrites this with (X, Y, Z) during construction, so the point actually used
        /// comes from the ini's X/Y/Z keys. If those keys are absent, the float defaults put it at
        /// the origin.
        /// </summary>
        public Vector3 Spawn = new Vector3(2347f, 3219f, 47f);
        /// <summary>
        /// Pool for the "Command Center" menu, which H toggles while the player drives the cab or
        /// the trailer seat.
        /// </summary>
        MenuPool modMenuPool; 
        UIMenu mainMenu;
        UIMenu Options;
        // One config for every instance, so that the reset script's own instance and the truck
        // save into the same settings.
        static ScriptSettings Config;
        /// <summary>
        /// Cab and Trailer are created together by SpawnMOC and deleted together. This class never
        /// sets either back to null; each SpawnMOC call replaces both.
        /// </summary>
        public Vehicle Cab;
        public Vehicle Trailer;
        /// <summary>
        /// Gates automatic spawning in OnTick. SpawnMOC sets it true and the far-distance despawn
        /// sets it false, so the truck is built at most once per approach.
        /// </summary>
        public bool Created;
        /// <summary>
        /// Roof mod index put on the trailer: -1 from "No weapons", 0 from "Front Turret", 1 from
        /// "Front, Rear, Side Turrets".
        /// </summary>
        public int Weapons;
        /// <summary>
        /// Livery mod index put on the trailer: -1 from "No Livery", otherwise the Tint list index
        /// 0 to 29 chosen with "Buy".
        /// </summary>
        public int Livery;
        /// <summary>
        /// Last parking position. Each save path assigns it the cab position and copies it into
        /// Spawn, and the despawn path sets it to the trailer position.
        /// </summary>
        public Vector3 MOCPosSave;
        public Blip MOCBlip;
        /// <summary>
        /// Stored as separate floats under the X/Y/Z keys; these, not the MOCPosition vector,
        /// rebuild Spawn at startup.
        /// </summary>
        public float X;
        public float Y;
        public float Z;
        /// <summary>
        /// Set true when the player is moved to ExitMoc; enables the interior markers, prompts and
        /// the interior E keys.
        /// </summary>
        public bool IsInInterior;
        /// <summary>
        /// Length of the Tint list, giving selectable indices 0 to 29.
        /// </summary>
        public int Tintscount = 30;
        /// <summary>
        /// Fixed interior spot; within 2 units, E respawns the truck and seats the player in the
        /// cab.
        /// </summary>
        public Vector3 ExitMoc = new Vector3(1103.59f, -3012.95f, -40f);
        public Vector3 Gunlockerpos = new Vector3(1101.3f, -3002.38f, -40f);
        /// <summary>
        /// Fixed interior spot; within 2 units, E toggles the "Cab Options" menu.
        /// </summary>
        public Vector3 CabOptions = new Vector3(1105.3f, -3002.38f, -40f);
        /// <summary>
        /// One of "HAULER2", "PHANTOM3" or "PHANTOM2" as written by the cab menu; SpawnMOC compares
        /// against the Config value, with this field only as fallback.
        /// </summary>
        public string VehicleToUse;
        MenuPool modMenuPool2;
        UIMenu mainMenu2;
        UIMenu Options2;
        public VehicleStorage SaveLoad;
        /// <summary>
        /// Vehicle currently shown in the cargo bay. The menus delete any previous one before
        /// creating a new one, so at most one exists through this field.
        /// </summary>
        public Vehicle VehicleinCargoBay;
        public VehicleColor CabPrimary;
        public VehicleColor CabSecondary;
        public VehicleColor TrailerPrimary;
        public VehicleColor TrailerSecondary;

        /// <summary>
        /// The load runs before Setup because Setup builds Spawn and the blip from X, Y and Z. An
        /// Interval of 1 keeps OnTick running every frame, which the one-frame help text and
        /// markers need to stay visible.
        /// </summary>
        public MobileOperationsCenter() 
        {
            SaveLoad = new VehicleStorage();
            Tick += OnTick;
            KeyDown += OnKeyDown;
            Interval = 1;
            LoadIniFile("scripts//WorkingMOC//MOC.ini");
            Setup();
        }
        /// <summary>
        /// Each GetValue passes the field's current value as fallback, so a missing key leaves the
        /// field unchanged. An exception stops the remaining reads and only shows a notification;
        /// values read before it are kept.
        /// </summary>
        void LoadIniFile(string iniName)
        {
            try
            {
                Config = ScriptSettings.Load(iniName);
                // Setup replaces MOCPosSave with (X, Y, Z) right after this, so this key is
                // written on saves but does not set the startup position.
                MOCPosSave = Config.GetValue<Vector3>("Setup", "MOCPosition", MOCPosSave);
                VehicleToUse = Config.GetValue<string>("Setup", "VehicleToUse", VehicleToUse);
                Livery = Config.GetValue<int>("Setup", "Livery", Livery);
                Weapons = Config.GetValue<int>("Setup", "Weapons", Weapons);
                CabPrimary = Config.GetValue<VehicleColor>("CAB", "Primary", CabPrimary);
                CabSecondary = Config.GetValue<VehicleColor>("CAB", "Secondary", CabPrimary);
                TrailerPrimary = Config.GetValue<VehicleColor>("Trailer", "Primary", TrailerPrimary);
                TrailerSecondary = Config.GetValue<VehicleColor>("Trailer", "Secondary", TrailerPrimary);
                X = Config.GetValue<float>("Setup", "X", X);
                Y = Config.GetValue<float>("Setup", "Y", Y);
                Z = Config.GetValue<float>("Setup", "Z", Z);
            }
            catch (Exception)
            {
                UI.Notify("~r~Error~w~: Config.ini Failed To Load.");
            }
        }
       
        /// <summary>
        /// Builds two separate pools: one for driving (mainMenu) and one for the interior cab
        /// options (mainMenu2). OnTick processes both each frame. Spawn and the blip are also set
        /// here from the loaded coordinates.
        /// </summary>
        void Setup()
        {
            modMenuPool = new MenuPool();
            mainMenu = new UIMenu("Command Center", "Select an Option");
            
            modMenuPool.Add(mainMenu);
            Options = modMenuPool.AddSubMenu(mainMenu, "Options");

            modMenuPool2 = new MenuPool();
            mainMenu2 = new UIMenu("Cab Options", "Select an Option");
            modMenuPool2.Add(mainMenu2);
            Options2 = modMenuPool2.AddSubMenu(mainMenu2, "Cab Vehicle / Stored Vehicle");

            // Example: ini values X=2347, Y=3219, Z=47 give Spawn (2347, 3219, 47), where the blip
            // is placed and where OnTick spawns the truck once the player is within 100 units.
            Spawn = new Vector3(X, Y, Z);
            MOCPosSave = new Vector3(X, Y, Z);
            SetupMarker();
            setupoptions();
            VehicleOptions();
        }
        /// <summary>
        /// The int parameters hide the float fields, and the values are widened to float for the
        /// X/Y/Z keys, so fractions are lost there. The MOCPosition key gets the full vector from
        /// MOCPosSave.
        /// </summary>
        public void SavePos(int X, int Y, int Z)
        {
            Spawn = MOCPosSave;
            Config.SetValue<float>("Setup", "X", X);
            Config.SetValue<float>("Setup", "Y", Y);
            Config.SetValue<float>("Setup", "Z", Z);
            Config.SetValue<Vector3>("Setup", "MOCPosition", MOCPosSave);
            Config.Save();
        }
        /// <summary>
        /// Places the blip at Spawn; OnTick later moves it to follow the trailer or back to Spawn.
        /// </summary>
        public void SetupMarker()
        {
            MOCBlip = World.CreateBlip(Spawn);
            MOCBlip.Name = "Mobile Operations Center";
            MOCBlip.Sprite = (BlipSprite)564;
            MOCBlip.Color = BlipColor.Red;
        }
        /// <summary>
        /// Shows a literal string as help text through the text-component natives. The text lasts
        /// only for the current frame, so callers repeat it every tick while their condition holds.
        /// </summary>
        void DisplayHelpTextThisFrame(string text)
        {
            Function.Call(Hash._SET_TEXT_COMPONENT_FORMAT, "STRING");
            Function.Call(Hash.ADD_TEXT_COMPONENT_SUBSTRING_PLAYER_NAME, text);
            Function.Call(Hash._DISPLAY_HELP_TEXT_FROM_STRING_LABEL, 0, 0, 1, -1);
        }
        /// <summary>
        /// Fills the interior menu with three submenus: a stored player vehicle, special vehicles
        /// loaded into the cargo bay, and cab models, which only change the saved choice.
        /// </summary>
        public void VehicleOptions()
        {
            UIMenu comm = modMenuPool2.AddSubMenu(Options2, "Cab Vehicles");
            UIMenu armor = modMenuPool2.AddSubMenu(Options2, "Special Vehicles");
            UIMenu storage = modMenuPool2.AddSubMenu(Options2, "Stored Vehicle");

            UIMenuItem PlayersVehicle = new UIMenuItem("Player's Stored Vehicle");
            storage.AddItem(PlayersVehicle);

            UIMenuItem DuneFav = new UIMenuItem("DuneFav");
            armor.AddItem(DuneFav);
            UIMenuItem WT = new UIMenuItem("Weaponized Tampa");
            armor.AddItem(WT);
            UIMenuItem TC = new UIMenuItem("Technical Custom");
            armor.AddItem(TC);
            UIMenuItem IC = new UIMenuItem("Insurgent Custom");
            armor.AddItem(IC);
            UIMenuItem HT = new UIMenuItem("Half Track");
            armor.AddItem(HT);
            UIMenuItem NS = new UIMenuItem("NightShark");
            armor.AddItem(NS);
            UIMenuItem OP = new UIMenuItem("Oppressor");
            armor.AddItem(OP);
            UIMenuItem APC = new UIMenuItem("APC");
            armor.AddItem(APC);

            UIMenuItem Hauler2 = new UIMenuItem("Hauler Custom");
            comm.AddItem(Hauler2);
            UIMenuItem Phantom3 = new UIMenuItem("Phantom Custom");
            comm.AddItem(Phantom3);
            UIMenuItem Phantom2 = new UIMenuItem("Phantom Wedge");
            comm.AddItem(Phantom2);

            // Replaces the cargo-bay vehicle with the one SaveLoad loads from the storage ini, and
            // keeps it non-drivable until E releases it.
            storage.OnItemSelect += (sender, item, index) =>
            {
                if (item == PlayersVehicle)
                {
                    GTA.UI.Notify("Agent 14: Player's Saved Vehicle");
                    if (VehicleinCargoBay != null)
                    {
                        VehicleinCargoBay.Delete();
                    }
                    // The storage ini is loaded before LoadAV, and SavedVehicle is read only after
                    // both calls; it can still be null, hence the check.
                    SaveLoad.LoadIniFile("scripts//WorkingMOC//Storage//Vehicle.ini");
                    SaveLoad.LoadAV();
                    VehicleinCargoBay = SaveLoad.SavedVehicle;
                    if (VehicleinCargoBay != null)
                    {
                        VehicleinCargoBay.IsDriveable = false;
                    }
                }
            };
            // Every branch follows the same steps in the same order. It deletes the current cargo
            // vehicle, loads that model's ini and creates the model at SaveLoad.VehicleLoc. It
            // then applies LoadSetup to the new vehicle and marks it non-drivable. Because the ini
            // loads before VehicleLoc is read, each model uses its own file's values.
            armor.OnItemSelect += (sender, item, index) =>
            {
                //special vehicles
                if (item == DuneFav)
                {
                    GTA.UI.Notify("Agent 14: Loading Dune FAV");
                    if (VehicleinCargoBay != null)
                    {
                        VehicleinCargoBay.Delete();
                    }
                    SaveLoad.LoadIniFile("scripts//WorkingMOC//Special Vehicles//dunefav.ini");
                    VehicleinCargoBay = World.CreateVehicle(VehicleHash.DuneFAV, SaveLoad.VehicleLoc);
                    SaveLoad.LoadSetup(VehicleinCargoBay);
                    // Non-drivable keeps the shown vehicle as a display; OnKeyDown turns driving
                    // back on when the player presses E in it.
                    VehicleinCargoBay.IsDriveable = false;
                }
                if (item == WT)
                {
                    GTA.UI.Notify("Agent 14: Loading Weaponized Tampa");
                    if (VehicleinCargoBay != null)
                    {
                        VehicleinCargoBay.Delete();
                    }
                    SaveLoad.LoadIniFile("scripts//WorkingMOC//Special Vehicles//weaponizedtampa.ini");
                    VehicleinCargoBay = World.CreateVehicle(VehicleHash.WeaponizedTampa, SaveLoad.VehicleLoc);
                    SaveLoad.LoadSetup(VehicleinCargoBay);
                    VehicleinCargoBay.IsDriveable = false;
                }
                if (item == TC)
                {
                    GTA.UI.Notify("Agent 14: Loading Technical Custom");
                    if (VehicleinCargoBay != null)
                    {
                        VehicleinCargoBay.Delete();
                    }
                    SaveLoad.LoadIniFile("scripts//WorkingMOC//Special Vehicles//technicalcustom.ini");
                    VehicleinCargoBay = World.CreateVehicle(VehicleHash.TechnicalCustom, SaveLoad.VehicleLoc);
                    SaveLoad.LoadSetup(VehicleinCargoBay);
                    VehicleinCargoBay.IsDriveable = false;
                }
                if (item == IC)
                {
                    GTA.UI.Notify("Agent 14: Loading Insurgent Custom");
                    if (VehicleinCargoBay != null)
                    {
                        VehicleinCargoBay.Delete();
                    }
                    SaveLoad.LoadIniFile("scripts//WorkingMOC//Special Vehicles//Insurgentcustom.ini");
                    VehicleinCargoBay = World.CreateVehicle(VehicleHash.Insurgent3, SaveLoad.VehicleLoc);
                    SaveLoad.LoadSetup(VehicleinCargoBay);
                    VehicleinCargoBay.IsDriveable = false;
                }
                if (item == HT)
                {
                    GTA.UI.Notify("Agent 14: Loading Halftrack ");
                    if (VehicleinCargoBay != null)
                    {
                        VehicleinCargoBay.Delete();
                    }
                    SaveLoad.LoadIniFile("scripts//WorkingMOC//Special Vehicles//halftrack.ini");
                    VehicleinCargoBay = World.CreateVehicle(VehicleHash.Halftrack, SaveLoad.VehicleLoc);
                    SaveLoad.LoadSetup(VehicleinCargoBay);
                    VehicleinCargoBay.IsDriveable = false;
                }
                if (item == NS)
                {
                    GTA.UI.Notify("Agent 14: Loading Nightshark ");
                    if (VehicleinCargoBay != null)
                    {
                        VehicleinCargoBay.Delete();
                    }
                    SaveLoad.LoadIniFile("scripts//WorkingMOC//Special Vehicles//nightshark.ini");
                    VehicleinCargoBay = World.CreateVehicle(VehicleHash.Nightshark, SaveLoad.VehicleLoc);
                    SaveLoad.LoadSetup(VehicleinCargoBay);
                    VehicleinCargoBay.IsDriveable = false;
                }
                if (item == OP)
                {
                    GTA.UI.Notify("Agent 14: Loading Oppressor ");
                    if (VehicleinCargoBay != null)
                    {
                        VehicleinCargoBay.Delete();
                    }
                    SaveLoad.LoadIniFile("scripts//WorkingMOC//Special Vehicles//oppressor.ini");
                    VehicleinCargoBay = World.CreateVehicle(VehicleHash.Oppressor, SaveLoad.VehicleLoc);
                    SaveLoad.LoadSetup(VehicleinCargoBay);
                    VehicleinCargoBay.IsDriveable = false;
                }
                if (item == APC)
                {
                    GTA.UI.Notify("Agent 14: Loading APC ");
                    if (VehicleinCargoBay != null)
                    {
                        VehicleinCargoBay.Delete();
                    }
                    SaveLoad.LoadIniFile("scripts//WorkingMOC//Special Vehicles//apc.ini");
                    VehicleinCargoBay = World.CreateVehicle(VehicleHash.Apc, SaveLoad.VehicleLoc);
                    SaveLoad.LoadSetup(VehicleinCargoBay);
                    VehicleinCargoBay.IsDriveable = false;
                }
            };
            //CAB VEHICLES
            comm.OnItemSelect += (sender, item, index) =>
            {
                // Only saves the chosen model name. SpawnMOC reads this key from Config, so the
                // new cab appears at the next spawn, not on the truck that exists now.
                if (item == Hauler2)
                {
                    VehicleToUse = "HAULER2";
                    Config.SetValue<string>("Setup", "VehicleToUse", VehicleToUse);
                    Config.Save();
                }
                if (item == Phantom3)
                {
                    VehicleToUse = "PHANTOM3";
                    Config.SetValue<string>("Setup", "VehicleToUse", VehicleToUse);
                    Config.Save();
                }
                if (item == Phantom2)
                {
                    VehicleToUse = "PHANTOM2";
                    Config.SetValue<string>("Setup", "VehicleToUse", VehicleToUse);
                    Config.Save();
                }
            };
        }
        /// <summary>
        /// Builds the driving-menu submenus. The color lists hold every VehicleColor value in enum
        /// declaration order, so a list index is a position in that array, not the color's numeric
        /// value.
        /// </summary>
        public void setupoptions()
        {
            List<dynamic> Tints = new List<dynamic>();
            for (int i = 0; i < Tintscount; i++)
            {
                Tints.Add(i);
            }
            List<dynamic> listofColors = new List<dynamic>();
            // Example: if the list sits on index 3, the handlers apply enumArray[3], whatever
            // numeric color that entry holds.
            VehicleColor[] enumArray = (VehicleColor[])Enum.GetValues(typeof(VehicleColor));
            for (int i = 0; i < enumArray.Length; i++)
            {
                listofColors.Add(enumArray[i]);
            }
            UIMenu Opt = modMenuPool.AddSubMenu(Options, "Options");
            UIMenu Customization = modMenuPool.AddSubMenu(Options, "Customization");
            UIMenu CabColors = modMenuPool.AddSubMenu(Options, "Cab Colours");
            
            UIMenuListItem CabColor1 = new UIMenuListItem("Primary Color ", listofColors, 0);
            CabColors.AddItem(CabColor1);
            UIMenuItem GetCabColor1 = new UIMenuItem("Get Cab Primary Color");
            CabColors.AddItem(GetCabColor1);
            UIMenuItem GetCabColor2 = new UIMenuItem("Get Cab Secondary Color");
            CabColors.AddItem(GetCabColor2);

            UIMenu TrailerColors = modMenuPool.AddSubMenu(Options, "TrailerColours");
            // Although created beside the trailer colours, this list is added to Customization
            // below; its index is what "Buy" applies as the livery.
            UIMenuListItem TintList = new UIMenuListItem("Tint ", Tints, 0);
            UIMenuListItem TrailerColor1 = new UIMenuListItem("Primary Color ", listofColors, 0);

            TrailerColors.AddItem(TrailerColor1);
            UIMenuItem GetTrailerColor1 = new UIMenuItem("Get Trailer Primary Color");
            TrailerColors.AddItem(GetTrailerColor1);
            UIMenuItem GetTrailerColor2 = new UIMenuItem("Get Trailer Secondary Color");
            TrailerColors.AddItem(GetTrailerColor2);


            Customization.AddItem(TintList);
            UIMenuItem noLivery = new UIMenuItem("No Livery");
            Customization.AddItem(noLivery);
            UIMenuItem Buy = new UIMenuItem("Buy Livery: $10,000");
            Customization.AddItem(Buy);
            UIMenuItem noweapons = new UIMenuItem("No weapons ");
            Customization.AddItem(noweapons);
            UIMenuItem Weapons1 = new UIMenuItem("Front Turret");
            Customization.AddItem(Weapons1);
            UIMenuItem Weapons2 = new UIMenuItem("Front, Rear, Side Turrets");
            Customization.AddItem(Weapons2);
            UIMenuItem OpenCargoBay = new UIMenuItem("Open Cargo Bay");
            Opt.AddItem(OpenCargoBay);
            UIMenuItem CloseCargoBay = new UIMenuItem("Close Cargo Bay");
            Opt.AddItem(CloseCargoBay);
            UIMenuItem EnterCargoBay = new UIMenuItem("Enter Cargo Bay");
            Opt.AddItem(EnterCargoBay);
            UIMenuItem AutoPilot = new UIMenuItem("AutoPilot");
            Opt.AddItem(AutoPilot);
            UIMenuItem ReAttachTrailer = new UIMenuItem("Re-Attach Trailer");
            Opt.AddItem(ReAttachTrailer);

            // Both buttons read the single TrailerColor1 list, so the primary and the secondary
            // take whichever entry that list shows. The value saved is read back from the trailer
            // after assignment, and Config is written at once.
            TrailerColors.OnItemSelect += (sender, item, index) =>
            {
                if (item == GetTrailerColor1)
                {
                    if (Trailer != null)
                    {
                        Trailer.PrimaryColor = listofColors[TrailerColor1.Index];
                        TrailerPrimary = Trailer.PrimaryColor;
                        Config.SetValue<VehicleColor>("Trailer", "Primary", TrailerPrimary);
                        Config.Save();
                    }
                }
                if (item == GetTrailerColor2)
                {
                    if (Trailer != null)
                    {
                        Trailer.SecondaryColor = listofColors[TrailerColor1.Index];
                        TrailerSecondary = Trailer.SecondaryColor;
                        Config.SetValue<VehicleColor>("Trailer", "Secondary", TrailerSecondary);
                        Config.Save();
                    }
                }
            };
            // Mirrors the trailer handler: both cab buttons use the CabColor1 list, and nothing
            // happens until a cab exists.
            CabColors.OnItemSelect += (sender, item, index) =>
            {
                if (item == GetCabColor1)
                {
                    if (Cab != null)
                    {
                        Cab.PrimaryColor = listofColors[CabColor1.Index];
                        CabPrimary = Cab.PrimaryColor;
                        Config.SetValue<VehicleColor>("CAB", "Primary", CabPrimary);
                        Config.Save();
                    }
                }

                if (item == GetCabColor2)
                {
                    if (Cab != null)
                    {
                        Cab.SecondaryColor = listofColors[CabColor1.Index];
                        CabSecondary = Cab.SecondaryColor;
                        Config.SetValue<VehicleColor>("CAB", "Secondary", CabSecondary);
                        Config.Save();
                    }
                }
            };
            // Each branch sets mod kit 0 on the trailer before SetMod, which the game requires
            // before vehicle mods take effect. It then stores the index in its field and saves it
            // to Config, so SpawnMOC applies it next time.
            Customization.OnItemSelect += (sender, item, index) =>
            {
                if (item == noLivery)
                {
                    if (Trailer != null)
                    {
                        Function.Call(Hash.SET_VEHICLE_MOD_KIT, Trailer.Handle, 0);
                        Trailer.SetMod(VehicleMod.Livery, -1, true);
                        Livery = -1;
                        Config.SetValue<int>("Setup", "Livery", Livery);
                        Config.Save();
                    }
                }
                if (item == noweapons)
                {
                    Function.Call(Hash.SET_VEHICLE_MOD_KIT, Trailer.Handle, 0);
                    Trailer.SetMod(VehicleMod.Roof, -1, true);
                    Weapons = -1;
                    Config.SetValue<int>("Setup", "Weapons", Weapons);
                    Config.Save();
                }
                if (item == Weapons2)
                {
                    Function.Call(Hash.SET_VEHICLE_MOD_KIT, Trailer.Handle, 0);
                    Trailer.SetMod(VehicleMod.Roof, 1, true);
                    Weapons = 1;
                    Config.SetValue<int>("Setup", "Weapons", Weapons);
                    Config.Save();
                }
                if (item == Weapons1)
                {
                    Function.Call(Hash.SET_VEHICLE_MOD_KIT, Trailer.Handle, 0);
                    Trailer.SetMod(VehicleMod.Roof, 0, true);
                    Weapons = 0;
                    Config.SetValue<int>("Setup", "Weapons", Weapons);
                    Config.Save();
                }
                
                // Example: with the Tint list on 7, the trailer gets livery 7, Livery becomes 7
                // and "Livery=7" is saved under Setup.
                if (item == Buy)
                {
                    Function.Call(Hash.SET_VEHICLE_MOD_KIT, Trailer.Handle, 0);
                    Trailer.SetMod(VehicleMod.Livery, TintList.Index, true);
                    Livery = TintList.Index;
                    Config.SetValue<int>("Setup", "Livery", Livery);
                    Config.Save();
                }
            };
            // Handles the trunk doors, trailer re-attachment, the autopilot toggle and entry into
            // the cargo interior.
            Opt.OnItemSelect += (sender, item, index) =>
            {
                if (item == OpenCargoBay)
                {
                    if (Trailer != null)
                    {
                        Trailer.OpenDoor(VehicleDoor.Trunk, false, false);
                    }
                }
                if (item == CloseCargoBay)
                {
                    if (Trailer != null)
                    {
                        Trailer.CloseDoor(VehicleDoor.Trunk, false);
                    }
                }

                if (item == ReAttachTrailer)
                {
                    // Re-attaches with the same native and arguments SpawnMOC uses when it first
                    // hitches the trailer.
                    Function.Call(Hash.ATTACH_VEHICLE_TO_TRAILER, Cab, Trailer, 10);
                }

                // Acts as a toggle based on where the player sits. If the player drives the cab,
                // they move to the trailer's driver seat and a spawned pilot drives the cab toward
                // the map waypoint. If the player is in the trailer seat, the cab driver is told
                // to leave and the player retakes the cab.
                if (item == AutoPilot)
                {

                    if (Cab != null)
                    {
                        if (Trailer != null)
                        {
                            if (Cab.GetPedOnSeat(VehicleSeat.Driver).IsPlayer)
                            {
                                Game.Player.Character.SetIntoVehicle(Trailer, VehicleSeat.Driver);
                                
                                Cab.CreatePedOnSeat(VehicleSeat.Driver, PedHash.Pilot02SMM_01);
                                Ped CarBot = Cab.GetPedOnSeat(VehicleSeat.Driver);
                                Function.Call(Hash.TASK_SET_BLOCKING_OF_NON_TEMPORARY_EVENTS, CarBot, true);
                                Function.Call(Hash.SET_PED_FLEE_ATTRIBUTES, CarBot, 0, 0);
                                Function.Call(Hash.SET_PED_COMBAT_ATTRIBUTES, CarBot, 17, 1);
                                Function.Call(Hash.SET_BLOCKING_OF_NON_TEMPORARY_EVENTS, CarBot, 1);
                                Function.Call(Hash.SET_PED_FLEE_ATTRIBUTES, CarBot, 0, 0);
                                Function.Call(Hash.SET_PED_COMBAT_ATTRIBUTES, CarBot, 17, 1);
                                Vector3 Waypoint = GTA.World.GetWaypointPosition();
                                // DriveTo arguments are the vehicle, the target, a radius of 20, a
                                // speed of 80 and driving style 6.
                                Cab.GetPedOnSeat(VehicleSeat.Driver).Task.DriveTo(Cab, Waypoint, 20.0f, 80.0f, 6);
                            }
                            else if (Trailer.GetPedOnSeat(VehicleSeat.Driver).IsPlayer)
                            {
                                Cab.GetPedOnSeat(VehicleSeat.Driver).Task.LeaveVehicle(Cab, LeaveVehicleFlags.LeaveDoorOpen);
                                Game.Player.Character.SetIntoVehicle(Cab, VehicleSeat.Driver);
                            }
                        }
                    }
                }
                // Saves the cab position as the new parking spot in every position field and in
                // Config, deletes the truck, teleports the player to ExitMoc and calls LoadAV.
                // Created stays true, so OnTick does not respawn the truck while inside; leaving
                // through ExitMoc calls SpawnMOC directly.
                if (item == EnterCargoBay)
                {
                    if (Cab != null)
                    {
                        MOCPosSave = Cab.Position;
                        Spawn = MOCPosSave;
                        X = Spawn.X;
                        Config.SetValue<float>("Setup", "X", X);
                        Y = Spawn.Y;
                        Config.SetValue<float>("Setup", "Y", Y);
                        Z = Spawn.Z;
                        Config.SetValue<float>("Setup", "Z", Z);
                        Config.SetValue<Vector3>("Setup", "MOCPosition", MOCPosSave);
                        Config.Save();
                        Cab.FreezePosition = true;
                        IsInInterior = true;
                        if (Cab != null)
                        {
                            Cab.Delete();
                        }
                        if (Trailer != null)
                        {
                            Trailer.Delete();
                        }
                        Game.Player.Character.Position = ExitMoc;
                        SaveLoad.LoadAV();
                    }
                }
            };


        }
        /// <summary>
        /// Builds the truck at Spawn. The cab model comes from the saved VehicleToUse string, read
        /// from Config for each comparison. The trailer is created 10 units along the cab's local Y
        /// axis and hitched. The saved colors and the roof and livery mods are applied, and Created
        /// is set so OnTick stops spawning.
        /// </summary>
        public void SpawnMOC()
        {
            if (Config.GetValue<string>("Setup", "VehicleToUse", VehicleToUse) == "HAULER2")
                Cab = World.CreateVehicle(VehicleHash.Hauler2, Spawn);
            if (Config.GetValue<string>("Setup", "VehicleToUse", VehicleToUse) == "PHANTOM3")
                Cab = World.CreateVehicle(VehicleHash.Phantom3, Spawn);
            if (Config.GetValue<string>("Setup", "VehicleToUse", VehicleToUse) == "PHANTOM2")
                Cab = World.CreateVehicle(VehicleHash.Phantom2, Spawn);
            Trailer = World.CreateVehicle(VehicleHash.TrailerLarge, Cab.GetOffsetInWorldCoords(new Vector3(0, 10f, 0)));
            Cab.PrimaryColor = CabPrimary;
            Cab.SecondaryColor = CabSecondary;
            Function.Call(Hash.ATTACH_VEHICLE_TO_TRAILER, Cab, Trailer, 10);
            // Mod kit 0 must be set before the Roof and Livery mods below take effect.
            Function.Call(Hash.SET_VEHICLE_MOD_KIT, Trailer.Handle, 0);
            Trailer.SetMod(VehicleMod.Roof, Weapons, true);
            Trailer.SetMod(VehicleMod.Livery, Livery, true);
            Trailer.PrimaryColor = TrailerPrimary;
            Trailer.SecondaryColor = TrailerSecondary;
            Created = true;
        }

        /// <summary>
        /// Runs every frame in a fixed order. It processes both menus, then shows prompts, then
        /// syncs the cargo vehicle and draws interior markers. After that it spawns near Spawn,
        /// moves the blip and finally despawns when far away.
        /// </summary>
        void OnTick(object sender, EventArgs e)
        {
            if (modMenuPool != null)
                modMenuPool.ProcessMenus();
            if (modMenuPool2 != null)
                modMenuPool2.ProcessMenus();

            //Intereactions notifications
            if (Trailer != null)
            {
                // The save prompt appears only within 5 units of the trailer, with its trunk open
                // and the player in a vehicle but not driving the cab; the E handler below checks
                // the same conditions.
                if (World.GetDistance(Game.Player.Character.Position, Trailer.Position) < 5f && !Cab.GetPedOnSeat(VehicleSeat.Driver).IsPlayer && Trailer.IsDoorOpen(VehicleDoor.Trunk) && Game.Player.Character.CurrentVehicle != null)
                {
                    if (Trailer.IsAlive)
                    {
                        DisplayHelpTextThisFrame("Press E save current vehicle into MOC");
                    }
                }
            }

            // Copies SaveLoad's vehicle into the cargo-bay field each frame, so a vehicle produced
            // by LoadAV becomes the displayed one without going through the menu.
            if (SaveLoad.SavedVehicle != null)
            {
                VehicleinCargoBay = SaveLoad.SavedVehicle;
            }
            if (VehicleinCargoBay != null)
            {
                if (VehicleinCargoBay.GetPedOnSeat(VehicleSeat.Driver).IsPlayer)
                {
                    DisplayHelpTextThisFrame("Press E to Use Vehicle, Press Q to Save Vehicle");
                }
            }
            //MOC INTERIOR
            if (IsInInterior)
            {
                // Markers are drawn within 100 units, but the prompts appear only within 2 units,
                // matching the 2-unit distance OnKeyDown checks for E.
                if (World.GetDistance(Game.Player.Character.Position, ExitMoc) < 100f)
                {
                    World.DrawMarker(MarkerType.VerticalCylinder, ExitMoc, Vector3.Zero, Vector3.Zero, new Vector3(1f, 1f, 0.8f), Color.Red);
                }
                if (World.GetDistance(Game.Player.Character.Position, CabOptions) < 100f)
                {
                    World.DrawMarker(MarkerType.VerticalCylinder, CabOptions, Vector3.Zero, Vector3.Zero, new Vector3(0.8f, 0.8f, 1f), Color.Red);
                }

                if (World.GetDistance(Game.Player.Character.Position, ExitMoc) < 2f)
                {
                    DisplayHelpTextThisFrame("Press E Exit the MOC");
                }
                if (World.GetDistance(Game.Player.Character.Position, CabOptions) < 2f)
                {
                    DisplayHelpTextThisFrame("Press E To Change Cab Vehicle / Stored Vehicle");
                }
            }

            // Spawning at under 100 units and despawning at over 300 leave a band between them
            // where nothing changes. Example: after a spawn, a player at 150 units keeps the
            // truck. A player at 301 units who is also over 50 from the cab and not driving it
            // loses the truck.
            if (World.GetDistance(Game.Player.Character.Position, Spawn) < 100f)
            {
                if (!Created)
                {
                    SpawnMOC();
                }
            }
            if (Trailer != null)
            {
                if (Cab != null)
                {
                    // The blip follows the trailer while the player drives the cab or is over 50
                    // units from it.
                    if (Cab.GetPedOnSeat(VehicleSeat.Driver).IsPlayer || World.GetDistance(Game.Player.Character.Position, Cab.Position) > 50f)
                    {
                        MOCBlip.Position = Trailer.Position;
                    }
                }
            }
            // Beyond 299 units from Spawn the blip returns to Spawn.
            if (World.GetDistance(Game.Player.Character.Position, Spawn) > 299f)
            {
                MOCBlip.Position = Spawn;
            }
            if (Cab != null)
            {
                if (Trailer != null)
                {
                    // Removal needs all four conditions. The player must be over 300 from Spawn
                    // and over 50 from the cab, must not be driving it, and the truck must have
                    // been created.
                    if (World.GetDistance(Game.Player.Character.Position, Spawn) > 300f && !Cab.GetPedOnSeat(VehicleSeat.Driver).IsPlayer && Created && World.GetDistance(Game.Player.Character.Position, Cab.Position) > 50f)
                    {
                        if (Trailer != null)
                        {

                            // The trailer's last position is kept in MOCPosSave and shown on the
                            // blip before both vehicles are deleted.
                            MOCPosSave = Trailer.Position;
                            MOCBlip.Position = MOCPosSave;
                        }
                        if (Cab != null)
                        {
                            Cab.Delete();
                        }
                        if (Trailer != null)
                        {

                            Trailer.Delete();
                        }
                        // Clearing Created lets the spawn check rebuild the truck at Spawn once
                        // the player is back within 100 units.
                        Created = false;
                    }
                }
            }
        }
        /// <summary>
        /// Blocks run in sequence with no early return, so later blocks in the same key press see
        /// state changed by earlier ones, such as a new Cab from SpawnMOC.
        /// </summary>
        void OnKeyDown(object sender, KeyEventArgs e)
        {
            if (VehicleinCargoBay != null)
            {
                // The keys here apply only while the player sits in the driver seat of the
                // displayed cargo vehicle.
                if (VehicleinCargoBay.GetPedOnSeat(VehicleSeat.Driver).IsPlayer)
                {
                    if (e.KeyCode == Keys.Q)
                    {
                        SaveLoad.SaveWithoutDelete();
                    }

                    // Respawns the truck at Spawn, makes the player's current vehicle (the cargo
                    // vehicle, by the seat check above) drivable and moves it 25 units along the
                    // cab's local Y axis.
                    if (e.KeyCode == Keys.E)
                    {
                        SpawnMOC();
                        Game.Player.Character.CurrentVehicle.IsDriveable = true;
                        Game.Player.Character.CurrentVehicle.Position = Cab.GetOffsetInWorldCoords(new Vector3(0f, 25f, 0f));
                        VehicleinCargoBay = null;
                        // SavedVehicle must also be cleared, or OnTick would copy it back into
                        // VehicleinCargoBay on the next frame.
                        SaveLoad.SavedVehicle = null;
                        if (Trailer != null)
                        {
                            MOCBlip.Position = Trailer.Position;
                        }
                    }
                }
            }
            //MOC INTERIOR
            if (IsInInterior)
            {

                // Leaving the interior rebuilds the truck at Spawn, which holds the position saved
                // on entry, seats the player as the cab driver and then calls SaveLoad.Delete.
                if (World.GetDistance(Game.Player.Character.Position, ExitMoc) < 2f)
                {
                    if (e.KeyCode == Keys.E)
                    {
                        SpawnMOC();

                        Game.Player.Character.SetIntoVehicle(Cab, VehicleSeat.Driver);
                        SaveLoad.Delete();
                        if (Trailer == null)
                        {
                            MOCBlip.Position = MOCPosSave;
                        }
                    }
                    
                }
                if (World.GetDistance(Game.Player.Character.Position, CabOptions) < 2f)
                {
                    if (e.KeyCode == Keys.E)
                    {
                        // E toggles the cab menu each press, so it opens and closes at the same
                        // spot.
                        mainMenu2.Visible = !mainMenu2.Visible;
                    }
                }
            }
            if (Trailer != null)
            {
                if (World.GetDistance(Game.Player.Character.Position, Trailer.Position) < 5f && !Cab.GetPedOnSeat(VehicleSeat.Driver).IsPlayer && Trailer.IsDoorOpen(VehicleDoor.Trunk) && Game.Player.Character.CurrentVehicle != null)
                {
                    if (Trailer.IsAlive)
                    {

                        if (e.KeyCode == Keys.E)
                        {
                            // The current cab position is saved as the parking spot first, because
                            // the truck is deleted and the exit key later respawns it at Spawn.
                            MOCPosSave = Cab.Position;
                            Spawn = MOCPosSave;
                            X = Spawn.X;
                            Config.SetValue<float>("Setup", "X", X);
                            Y = Spawn.Y;
                            Config.SetValue<float>("Setup", "Y", Y);
                            Z = Spawn.Z;
                            Config.SetValue<float>("Setup", "Z", Z);
                            Config.SetValue<Vector3>("Setup", "MOCPosition", MOCPosSave);
                            Config.Save();
                            IsInInterior = true;
                            // The vehicle and its roof mod index are handed to SaveLoad before
                            // Save, while the vehicle still exists under the player. The truck is
                            // then deleted, and the script waits 50 ms before moving the player to
                            // ExitMoc and calling LoadAV.
                            SaveLoad.VehicleToSave = Game.Player.Character.CurrentVehicle;
                            SaveLoad.RoofId = Game.Player.Character.CurrentVehicle.GetMod(VehicleMod.Roof);
                            SaveLoad.Save();
                            Cab.Delete();
                            Trailer.Delete();
                            Wait(50);
                            Game.Player.Character.Position = ExitMoc;
                            SaveLoad.LoadAV();
                        }
                    }
                }
            }
            if (Cab != null)
            {
                // The menu key and the parking key work only when the player is the driver of the
                // cab or of the trailer seat.
                if (Cab.GetPedOnSeat(VehicleSeat.Driver).IsPlayer || Trailer.GetPedOnSeat(VehicleSeat.Driver).IsPlayer)
                {
                    if (e.KeyCode == Keys.H)
                    {
                        mainMenu.Visible = !mainMenu.Visible;
                    }
                    if (e.KeyCode == Keys.F)
                    {
                        // F writes the same position keys as entering the cargo bay, so the next
                        // spawn happens at the current cab position without going inside.
                        MOCPosSave = Cab.Position;
                        Spawn = MOCPosSave;
                        X = Spawn.X;
                        Config.SetValue<float>("Setup", "X", X);
                        Y = Spawn.Y;
                        Config.SetValue<float>("Setup", "Y", Y);
                        Z = Spawn.Z;
                        Config.SetValue<float>("Setup", "Z", Z);
                        Config.SetValue<Vector3>("Setup", "MOCPosition", MOCPosSave);
                        Config.Save();
                        if (Trailer == null)
                        {
                            MOCBlip.Position = MOCPosSave;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// On disposal, removes the blip and deletes the cab and trailer, if they were ever
        /// created, so none of them stay in the world after the script stops.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (MOCBlip != null)
                {
                    MOCBlip.Remove();
                }
                if (Cab != null)
                {
                    Cab.Delete();
                }
                if (Trailer != null)
                {
                    Trailer.Delete();
                }
            }
        }
    }
}
