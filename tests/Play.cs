/*
 * Base class for every test class. The constructor copies the shipped scripts folder into a fresh
 * temporary folder, makes that folder the current directory and loads the mod's assembly into a
 * Host. Dispose deletes the folder. Tests pass text actions through Do and inspect results with
 * static helpers that read settings files relative to that folder and query the World. Parallel
 * runs are turned off, since each test changes the process-wide current directory.
 */
using System;
using System.IO;
using System.Linq;
using Example;
using GTA;
using GTA.Math;
using WorkingMOC;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
    /// <summary>
    /// Plays the mod through the example's host, in a new game folder that holds a copy of
    /// scripts/WorkingMOC/.
    /// </summary>
    public abstract class Play : IDisposable
    {
        protected const string MOCFile = "scripts/WorkingMOC/MOC.ini";
        protected const string StoredFile = "scripts/WorkingMOC/Storage/Vehicle.ini";
        /// <summary>
        /// Where the bay vehicle is expected to stand inside the interior.
        /// </summary>
        protected static readonly Vector3 Bay = new Vector3(1103.5f, -3007.5f, -40f);
        /// <summary>
        /// Walks to the truck's default spot and gets into the cab.
        /// </summary>
        protected static readonly string[] DriveCab = { "move 2347 3219 47", "enter" };
        /// <summary>
        /// From the cab, opens the Command Center, picks the entries that take the player inside,
        /// then backs out of three menu levels.
        /// </summary>
        protected static readonly string[] EnterCargoBay = { "press H", "press Enter", "press Enter", "press Down", "press Down", "press Enter", "press Back", "press Back", "press Back" };
        readonly string folder = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
        Host host;

        protected Play()
        {
            string shipped = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "scripts");
            foreach (string file in Directory.GetFiles(shipped, "*", SearchOption.AllDirectories))
            {
                // Keeps each path below scripts, so scripts/WorkingMOC/MOC.ini lands at the same
                // relative path under folder.
                string copy = Path.Combine(folder, "scripts", file.Substring(shipped.Length + 1));
                Directory.CreateDirectory(Path.GetDirectoryName(copy));
                File.Copy(file, copy);
            }
            // Must come before the Host is created so the relative file constants resolve inside
            // the copy.
            Environment.CurrentDirectory = folder;
            host = new Host(typeof(MobileOperationsCenter).Assembly);
        }
        public void Dispose()
        {
            // Moves out of the folder so it can be deleted.
            Environment.CurrentDirectory = Path.GetTempPath();
            Directory.Delete(folder, true);
        }

        /// <summary>Runs the player's actions in turn and returns what was seen after the last.</summary>
        protected string Do(params string[] actions)
        {
            // Stays null when no actions are given.
            string seen = null;
            foreach (string action in actions)
            {
                seen = host.Run(action);
            }
            return seen;
        }
        protected string Do(string[] first, params string[] actions)
        {
            // Lets a shared action array such as DriveCab be followed by more actions.
            return Do(first.Concat(actions).ToArray());
        }
        /// <summary>Unloads the mod and starts it again, as a new run of the game.</summary>
        protected void Restart()
        {
            Do("quit");
            host = new Host(typeof(MobileOperationsCenter).Assembly);
        }
        protected static void Edit(string file, string from, string to)
        {
            // Plain text replace; if from is absent the file is written back unchanged.
            File.WriteAllText(file, File.ReadAllText(file).Replace(from, to));
        }
        protected static T Saved<T>(string file, string section, string name)
        {
            // Loads the file fresh on each call, so it shows what the mod has written so far.
            return ScriptSettings.Load(file).GetValue(section, name, default(T));
        }
        protected static Vehicle Find(VehicleHash model)
        {
            // Gives null when no vehicle has the model and throws when more than one does.
            return World.Vehicles.SingleOrDefault(vehicle => vehicle.Model.Hash == (int)model);
        }
        protected static Ped Player
        {
            get { return Game.Player.Character; }
        }
        protected static Blip MOCBlip
        {
            // Throws if no blip has this name.
            get { return World.Blips.First(blip => blip.Name == "Mobile Operations Center"); }
        }
    }
}
