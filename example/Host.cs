/*
 * Drives the mod's scripts from typed commands against an in-memory world kept in static fields.
 * The constructor resets the shared statics in World, UI and Game and creates the scripts. Run
 * then applies one command to that world, runs one or more frames through Frame, and builds its
 * reply in Describe from what the frames wrote to UI.Drawn and from the world's vehicles and
 * blips. A command's change is made before the first frame, so the scripts react to it within the
 * same call. Because all of this state is static, creating a second Host wipes the world of the
 * first.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;
using System.Text;
using System.Windows.Forms;
using GTA;
using GTA.Math;

namespace Example
{
    /// <summary>
    /// Does the host's part for a mod: creates each Script class in its assembly, runs their ticks frame by
    /// frame with the key the player pressed, and disposes of them when the mod unloads. A script that
    /// throws is aborted. Run takes one of the player's actions and tells what the player then sees.
    /// </summary>
    public sealed class Host
    {
        public const string Usage = "commands: move X Y Z | press KEY | enter | leave | car MODEL | waypoint X Y Z | frames N | quit";
        /// <summary>
        /// Holds the scripts still running; Frame drops a script that throws, and quit empties the
        /// list.
        /// </summary>
        readonly List<Script> scripts = new List<Script>();

        public Host(Assembly mod)
        {
            // World, UI and Game are static, so these resets keep state from an earlier Host out
            // of this one; the new Player starts on foot.
            World.Vehicles.Clear();
            World.Blips.Clear();
            World.Waypoint = Vector3.Zero;
            UI.Drawn.Clear();
            Game.Player = new Player();
            foreach (Type type in mod.GetTypes())
            {
                // Only concrete Script subclasses are created, and their constructors run here, so
                // their Tick and KeyDown handlers are attached before the first frame.
                if (type.IsSubclassOf(typeof(Script)) && !type.IsAbstract)
                {
                    scripts.Add((Script)Activator.CreateInstance(type));
                }
            }
        }

        /// <summary>
        /// A blank line fails on words[0], and a bad number or name makes a Parse call throw;
        /// Program catches these and prints Usage.
        /// </summary>
        public string Run(string line)
        {
            string[] words = line.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
            Ped player = Game.Player.Character;
            Keys key = Keys.None;
            int frames = 1;
            switch (words[0])
            {
                case "move":
                    // The player's position follows the vehicle, so the vehicle is moved instead;
                    // setting player.Position would put the player on foot.
                    if (player.CurrentVehicle != null)
                    {
                        player.CurrentVehicle.Position = Point(words);
                    }
                    else
                    {
                        player.Position = Point(words);
                    }
                    break;
                case "press":
                    // Case is ignored, so "press e" gives Keys.E; only the first frame receives
                    // the key.
                    key = (Keys)Enum.Parse(typeof(Keys), words[1], true);
                    break;
                case "enter":
                    Vehicle nearest = null;
                    foreach (Vehicle vehicle in World.Vehicles)
                    {
                        // Because the comparison is strict, the first vehicle in World.Vehicles
                        // wins a tie in distance; the one the player sits in is skipped.
                        if (vehicle != player.CurrentVehicle && (nearest == null || World.GetDistance(player.Position, vehicle.Position) < World.GetDistance(player.Position, nearest.Position)))
                        {
                            nearest = vehicle;
                        }
                    }
                    // With no other vehicle, nearest stays null and the player is not seated.
                    player.SetIntoVehicle(nearest, VehicleSeat.Driver);
                    break;
                case "leave":
                    player.Task.LeaveVehicle(player.CurrentVehicle, LeaveVehicleFlags.LeaveDoorOpen);
                    break;
                case "car":
                    // The new vehicle is created at the player's position, and any earlier vehicle
                    // stays in the world.
                    player.SetIntoVehicle(World.CreateVehicle((VehicleHash)Enum.Parse(typeof(VehicleHash), words[1], true), player.Position), VehicleSeat.Driver);
                    break;
                case "waypoint":
                    World.Waypoint = Point(words);
                    break;
                case "frames":
                    // A value of 0 or below runs no frame, so the reply only describes the world.
                    frames = int.Parse(words[1]);
                    break;
                case "quit":
                    foreach (Script script in scripts)
                    {
                        script.Dispose();
                    }
                    // One frame still runs after this with no scripts, so the reply shows the
                    // final state.
                    scripts.Clear();
                    break;
                default:
                    throw new ArgumentException(line);
            }
            for (int i = 0; i < frames; i++)
            {
                if (i > 0)
                {
                    // Clearing before each later frame leaves only the last frame's drawing in the
                    // reply, abort messages from earlier frames included.
                    UI.Drawn.Clear();
                }
                Frame(i == 0 ? key : Keys.None);
            }
            string seen = Describe();
            // The next Run then starts with nothing drawn.
            UI.Drawn.Clear();
            return seen;
        }

        static Vector3 Point(string[] words)
        {
            // Invariant culture makes "1.5" parse the same on every locale; fewer than three
            // numbers throws.
            return new Vector3(float.Parse(words[1], CultureInfo.InvariantCulture), float.Parse(words[2], CultureInfo.InvariantCulture), float.Parse(words[3], CultureInfo.InvariantCulture));
        }

        void Frame(Keys key)
        {
            // Game.IsKeyPressed reads this during the ticks, and it is reset afterwards so the key
            // is not seen outside the frame.
            Game.PressedKey = key;
            // The loop runs over a copy because an aborted script is removed from the list inside
            // it.
            foreach (Script script in scripts.ToArray())
            {
                try
                {
                    script.RunFrame(key);
                }
                catch (Exception e)
                {
                    scripts.Remove(script);
                    // GetBaseException reports the innermost cause, such as an exception wrapped
                    // in an inner one.
                    UI.Drawn.Add("script " + script.GetType().Name + " aborted: " + e.GetBaseException().Message);
                }
            }
            Game.PressedKey = Keys.None;
        }

        static string Describe()
        {
            StringBuilder text = new StringBuilder();
            foreach (string drawn in UI.Drawn)
            {
                text.AppendLine(drawn);
            }
            Ped player = Game.Player.Character;
            text.AppendLine("player at " + player.Position + (player.CurrentVehicle != null ? " in #" + player.CurrentVehicle.Handle : ""));
            foreach (Vehicle vehicle in World.Vehicles)
            {
                Ped driver = vehicle.GetPedOnSeat(VehicleSeat.Driver);
                // A fresh Sultan gives "#3 Sultan at (1, 2, 3), MetallicBlack/MetallicBlack, roof
                // -1, livery -1", since unset mods read -1.
                text.Append("#" + vehicle.Handle + " " + vehicle.Model + " at " + vehicle.Position + ", " + vehicle.PrimaryColor + "/" + vehicle.SecondaryColor);
                text.Append(", roof " + vehicle.GetMod(VehicleMod.Roof) + ", livery " + vehicle.GetMod(VehicleMod.Livery));
                text.Append(vehicle.IsDoorOpen(VehicleDoor.Trunk) ? ", trunk open" : "");
                // An empty seat yields a ped that does not exist rather than null, so this adds
                // nothing for a driverless vehicle.
                text.Append(driver.IsPlayer ? ", driver: player" : driver.Exists() ? ", driver: " + driver.Model + (driver.Task.Current != null ? " (" + driver.Task.Current + ")" : "") : "");
                text.Append(vehicle.IsDriveable ? "" : ", not drivable");
                text.Append(vehicle.FreezePosition ? ", frozen" : "");
                text.AppendLine(vehicle.TowedBy != null ? ", hitched to #" + vehicle.TowedBy.Handle : "");
            }
            foreach (Blip blip in World.Blips)
            {
                text.AppendLine("blip " + blip.Name + " at " + blip.Position + ", " + blip.Color);
            }
            return text.ToString();
        }
    }
}
