// A plain stand-in for the game and for ScriptHookVDotNet (v2 API: GTA, GTA.Math, GTA.Native), which
// cannot run here. It holds only what the mod and the example call. Nothing is rendered: what a script
// draws in a frame is written as lines to UI.Drawn. Vehicles keep what is set on them and never turn,
// so an offset from a vehicle is an offset in the world.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.Windows.Forms;
using GTA.Math;

namespace GTA.Math
{
    public struct Vector3
    {
        public float X;
        public float Y;
        public float Z;
        public static readonly Vector3 Zero = new Vector3();

        public Vector3(float x, float y, float z)
        {
            X = x;
            Y = y;
            Z = z;
        }
        public static Vector3 operator +(Vector3 left, Vector3 right)
        {
            return new Vector3(left.X + right.X, left.Y + right.Y, left.Z + right.Z);
        }
        public static Vector3 operator -(Vector3 left, Vector3 right)
        {
            return new Vector3(left.X - right.X, left.Y - right.Y, left.Z - right.Z);
        }
        public override string ToString()
        {
            return string.Format(CultureInfo.InvariantCulture, "({0:0.##}, {1:0.##}, {2:0.##})", X, Y, Z);
        }
    }
}

namespace GTA.Native
{
    public enum Hash
    {
        BEGIN_TEXT_COMMAND_DISPLAY_HELP,
        _SET_TEXT_COMPONENT_FORMAT = BEGIN_TEXT_COMMAND_DISPLAY_HELP,
        ADD_TEXT_COMPONENT_SUBSTRING_PLAYER_NAME,
        END_TEXT_COMMAND_DISPLAY_HELP,
        _DISPLAY_HELP_TEXT_FROM_STRING_LABEL = END_TEXT_COMMAND_DISPLAY_HELP,
        SET_VEHICLE_MOD_KIT,
        ATTACH_VEHICLE_TO_TRAILER,
        TASK_SET_BLOCKING_OF_NON_TEMPORARY_EVENTS,
        SET_BLOCKING_OF_NON_TEMPORARY_EVENTS,
        SET_PED_FLEE_ATTRIBUTES,
        SET_PED_COMBAT_ATTRIBUTES
    }

    public static class Function
    {
        static string text;

        /// <summary>
        /// Hitches a trailer and shows help text; the other natives change nothing that this
        /// stand-in keeps.
        /// </summary>
        public static void Call(Hash hash, params object[] arguments)
        {
            switch (hash)
            {
                case Hash.ATTACH_VEHICLE_TO_TRAILER:
                    ((Vehicle)arguments[1]).TowedBy = (Vehicle)arguments[0];
                    break;
                case Hash.ADD_TEXT_COMPONENT_SUBSTRING_PLAYER_NAME:
                    text = (string)arguments[0];
                    break;
                case Hash.END_TEXT_COMMAND_DISPLAY_HELP:
                    UI.Drawn.Add("help: " + text);
                    break;
            }
        }
    }
}

namespace GTA
{
    public enum VehicleHash
    {
        Hauler2 = 1,
        Phantom2,
        Phantom3,
        TrailerLarge,
        DuneFAV,
        WeaponizedTampa,
        TechnicalCustom,
        Insurgent3,
        Halftrack,
        Nightshark,
        Oppressor,
        Apc,
        Sultan
    }
    public enum PedHash { Pilot02SMM_01 }
    public enum VehicleColor { MetallicBlack, MetallicSilver, MetallicRed, MetallicOrange, MetallicYellow, MetallicGreen, MetallicBlue, MetallicWhite }
    public enum VehicleMod { Roof, Livery }
    public enum VehicleDoor { Trunk }
    public enum VehicleSeat { Driver = -1 }
    public enum LeaveVehicleFlags { LeaveDoorOpen = 256 }
    public enum MarkerType { VerticalCylinder = 1 }
    public enum BlipSprite { }
    public enum BlipColor { Red = 1 }

    public abstract class Script : IDisposable
    {
        public event EventHandler Tick;
        public event KeyEventHandler KeyDown;
        /// <summary>
        /// The stub ignores Interval and ticks once per RunFrame, while ScriptHookVDotNet waits
        /// Interval milliseconds between ticks.
        /// </summary>
        public int Interval { get; set; }

        /// <summary>
        /// This returns at once, whereas ScriptHookVDotNet's Wait yields the script for the given
        /// milliseconds.
        /// </summary>
        public static void Wait(int ms)
        {
        }
        public void Dispose()
        {
            Dispose(true);
        }
        protected virtual void Dispose(bool disposing)
        {
        }
        /// <summary>The host's part: one frame of this script, with the key pressed in it.</summary>
        public void RunFrame(Keys key)
        {
            if (key != Keys.None && KeyDown != null)
            {
                KeyDown(this, new KeyEventArgs(key));
            }
            if (Tick != null)
            {
                Tick(this, EventArgs.Empty);
            }
        }
    }

    public static class UI
    {
        /// <summary>What was drawn on the screen since the host last cleared it, a line each.</summary>
        public static readonly List<string> Drawn = new List<string>();

        public static void Notify(string message)
        {
            Drawn.Add("notification: " + message);
        }
    }

    public static class Game
    {
        public static Player Player = new Player();
        /// <summary>The key that the host passes in this frame.</summary>
        public static Keys PressedKey;

        /// <summary>
        /// Only the one key that the host passed for the frame counts as pressed, unlike the game,
        /// which reads the keyboard's live state and can report several keys at once.
        /// </summary>
        public static bool IsKeyPressed(Keys key)
        {
            return key == PressedKey;
        }
    }

    public sealed class Player
    {
        public Ped Character { get; } = new Ped(default(Model), true, true);
    }

    public static class World
    {
        public static readonly List<Vehicle> Vehicles = new List<Vehicle>();
        public static readonly List<Blip> Blips = new List<Blip>();
        /// <summary>Set on the map by the player.</summary>
        public static Vector3 Waypoint;

        /// <summary>
        /// Any model is created at once, with no model request or load step as in the game.
        /// </summary>
        public static Vehicle CreateVehicle(Model model, Vector3 position)
        {
            Vehicle vehicle = new Vehicle(model, position);
            Vehicles.Add(vehicle);
            return vehicle;
        }
        public static Blip CreateBlip(Vector3 position)
        {
            Blip blip = new Blip { Position = position };
            Blips.Add(blip);
            return blip;
        }
        public static float GetDistance(Vector3 origin, Vector3 destination)
        {
            Vector3 d = destination - origin;
            return (float)System.Math.Sqrt(d.X * d.X + d.Y * d.Y + d.Z * d.Z);
        }
        public static Vector3 GetWaypointPosition()
        {
            return Waypoint;
        }
        public static void DrawMarker(MarkerType type, Vector3 pos, Vector3 dir, Vector3 rot, Vector3 scale, Color color)
        {
            UI.Drawn.Add("marker " + type + " at " + pos + ", " + color.Name);
        }
    }

    public sealed class Blip
    {
        public Vector3 Position { get; set; }
        public string Name { get; set; }
        public BlipSprite Sprite { get; set; }
        public BlipColor Color { get; set; }

        public void Remove()
        {
            World.Blips.Remove(this);
        }
    }

    public struct Model
    {
        readonly string name;

        Model(int hash, string name)
        {
            Hash = hash;
            this.name = name;
        }
        public int Hash { get; }

        public static implicit operator Model(VehicleHash hash)
        {
            return new Model((int)hash, hash.ToString());
        }
        public static implicit operator Model(PedHash hash)
        {
            return new Model((int)hash, hash.ToString());
        }
        public override string ToString()
        {
            return name;
        }
    }

    public abstract class Entity
    {
        static int handles;

        protected Entity(Model model, bool exists)
        {
            Model = model;
            Handle = exists ? ++handles : 0;
        }
        public int Handle { get; private set; }
        public Model Model { get; }
        public virtual Vector3 Position { get; set; }
        public bool FreezePosition { get; set; }
        public bool IsAlive
        {
            get { return Exists(); }
        }

        public bool Exists()
        {
            return Handle != 0;
        }
        public Vector3 GetOffsetInWorldCoords(Vector3 offset)
        {
            return Position + offset;
        }
        public virtual void Delete()
        {
            Handle = 0;
        }
    }

    public sealed class Ped : Entity
    {
        /// <summary>An empty seat gives a ped that does not exist.</summary>
        internal Ped(Model model, bool isPlayer, bool exists) : base(model, exists)
        {
            IsPlayer = isPlayer;
            Task = new Tasks(this);
        }
        public bool IsPlayer { get; }
        public Vehicle CurrentVehicle { get; private set; }
        public Tasks Task { get; }
        /// <summary>A ped in a vehicle is where the vehicle is; setting the position leaves it.</summary>
        public override Vector3 Position
        {
            get { return CurrentVehicle != null ? CurrentVehicle.Position : base.Position; }
            set
            {
                LeaveVehicle();
                base.Position = value;
            }
        }

        public void SetIntoVehicle(Vehicle vehicle, VehicleSeat seat)
        {
            LeaveVehicle();
            vehicle.GetPedOnSeat(seat).LeaveVehicle();
            vehicle.Seats[seat] = this;
            CurrentVehicle = vehicle;
        }
        internal void LeaveVehicle()
        {
            if (CurrentVehicle != null)
            {
                base.Position = CurrentVehicle.Position;
                foreach (VehicleSeat seat in new List<VehicleSeat>(CurrentVehicle.Seats.Keys))
                {
                    if (CurrentVehicle.Seats[seat] == this)
                    {
                        CurrentVehicle.Seats.Remove(seat);
                    }
                }
                CurrentVehicle = null;
            }
        }
    }

    public sealed class Tasks
    {
        readonly Ped ped;

        internal Tasks(Ped ped)
        {
            this.ped = ped;
        }
        /// <summary>What the ped has been told to do, if anything.</summary>
        public string Current { get; private set; }

        /// <summary>
        /// The order is only recorded as text and the vehicle never moves, whereas in the game the
        /// ped actually drives.
        /// </summary>
        public void DriveTo(Vehicle vehicle, Vector3 position, float radius, float speed, int drivingstyle)
        {
            Current = string.Format(CultureInfo.InvariantCulture, "drive {0} to {1}, radius {2}, speed {3}, style {4}", vehicle.Model, position, radius, speed, drivingstyle);
        }
        public void LeaveVehicle(Vehicle vehicle, LeaveVehicleFlags flags)
        {
            Current = null;
            ped.LeaveVehicle();
        }
    }

    public sealed class Vehicle : Entity
    {
        readonly Dictionary<VehicleMod, int> mods = new Dictionary<VehicleMod, int>();
        readonly HashSet<VehicleDoor> openDoors = new HashSet<VehicleDoor>();
        internal readonly Dictionary<VehicleSeat, Ped> Seats = new Dictionary<VehicleSeat, Ped>();

        internal Vehicle(Model model, Vector3 position) : base(model, true)
        {
            base.Position = position;
            IsDriveable = true;
        }
        public VehicleColor PrimaryColor { get; set; }
        public VehicleColor SecondaryColor { get; set; }
        public bool IsDriveable { get; set; }
        /// <summary>The cab that this trailer is hitched to, if any.</summary>
        public Vehicle TowedBy { get; internal set; }
        /// <summary>A cab pulls its trailer along; a trailer moved on its own comes off the hitch.</summary>
        public override Vector3 Position
        {
            get { return base.Position; }
            set
            {
                TowedBy = null;
                Move(value - base.Position);
            }
        }

        void Move(Vector3 by)
        {
            base.Position += by;
            foreach (Vehicle trailer in World.Vehicles)
            {
                if (trailer.TowedBy == this)
                {
                    trailer.Move(by);
                }
            }
        }
        public int GetMod(VehicleMod modType)
        {
            int index;
            return mods.TryGetValue(modType, out index) ? index : -1;
        }
        /// <summary>
        /// Any index is stored and variations is ignored; the game needs the mod kit set first and
        /// applies only mods that exist for the model.
        /// </summary>
        public void SetMod(VehicleMod modType, int modIndex, bool variations)
        {
            mods[modType] = modIndex;
        }
        public void OpenDoor(VehicleDoor door, bool loose, bool instantly)
        {
            openDoors.Add(door);
        }
        public void CloseDoor(VehicleDoor door, bool instantly)
        {
            openDoors.Remove(door);
        }
        public bool IsDoorOpen(VehicleDoor door)
        {
            return openDoors.Contains(door);
        }
        public Ped GetPedOnSeat(VehicleSeat seat)
        {
            Ped ped;
            return Seats.TryGetValue(seat, out ped) ? ped : new Ped(default(Model), false, false);
        }
        public Ped CreatePedOnSeat(VehicleSeat seat, Model model)
        {
            Ped ped = new Ped(model, false, true);
            ped.SetIntoVehicle(this, seat);
            return ped;
        }
        /// <summary>Whoever sat in the vehicle is left on foot, and a trailer it pulled is let go.</summary>
        public override void Delete()
        {
            foreach (Ped ped in new List<Ped>(Seats.Values))
            {
                ped.LeaveVehicle();
            }
            World.Vehicles.Remove(this);
            foreach (Vehicle trailer in World.Vehicles)
            {
                if (trailer.TowedBy == this)
                {
                    trailer.TowedBy = null;
                }
            }
            base.Delete();
        }
    }
}
