/*
 * Places a red map blip and ground marker at a fixed reset point and, when the player stands
 * within 4 units and presses E, opens a NativeUI menu whose nested item hands fixed coordinates to
 * a MobileOperationsCenter's SavePos. Setup builds the blip, the menu chain and the
 * MobileOperationsCenter instance once in the constructor. OnTick then redraws and processes the
 * menus each frame, while OnKeyDown only toggles visibility. The same ResetPos and 4-unit radius
 * gate the help text and the key, so the prompt appears exactly where E works.
 */
using System;
using System.Windows.Forms;
using GTA;
using GTA.Math;
using GTA.Native;
using System.Drawing;
using NativeUI;


namespace WorkingMOC
{
    public class ResetMOCPos : Script
    {
        public MobileOperationsCenter AvengerMain;
        public Vector3 AvengerOriginalpos = new Vector3(2048.00f, 3881.96f, 32.00f);
        public Vector3 ResetPos = new Vector3(2035.38f, 3888.00f, 31.00f);
        public Blip ResetBlip;

        public ResetMOCPos()
        {
            // Setup runs before the handlers are attached, so modMenuPool and mainMenu exist
            // before OnTick or OnKeyDown can use them.
            Setup();
            this.Tick += OnTick;
            this.KeyDown += OnKeyDown;

            // An interval of 1 makes OnTick run about every frame, which the per-frame marker and
            // help text need to stay on screen.
            Interval = 1;
        }
        private MenuPool modMenuPool;
        private UIMenu mainMenu;
        private UIMenu Options;
        private void Setup()
        {
            AvengerMain = new MobileOperationsCenter();
            modMenuPool = new MenuPool();
            mainMenu = new UIMenu("Command Center", "Select an Option");
            modMenuPool.Add(mainMenu);
            Options = modMenuPool.AddSubMenu(mainMenu, "Options");
            OptionsFun();

            setupMarker();
        }
        public void setupMarker()
        {
            ResetBlip = World.CreateBlip(ResetPos);
            ResetBlip.Sprite = (BlipSprite)569;
            ResetBlip.Name = "Reset MOC Position";
            ResetBlip.Color = BlipColor.Red;
        }
        public void OptionsFun()
        {
            // The item sits two levels deep: mainMenu, then Options, then this second Options
            // submenu.
            UIMenu Opt = modMenuPool.AddSubMenu(Options, "Options");
            UIMenuItem ResetMOCPosition = new UIMenuItem("Reset MOC Position");
            Opt.AddItem(ResetMOCPosition);

            Opt.OnItemSelect += (sender, item, index) =>
            {
                if (item == ResetMOCPosition)
                {
                    AvengerMain.SavePos(2046, 3881, 32);
                }
            };
        }
        private void DisplayHelpTextThisFrame(string text)
        {
            Function.Call(Hash.BEGIN_TEXT_COMMAND_DISPLAY_HELP, "STRING");
            Function.Call(Hash.ADD_TEXT_COMPONENT_SUBSTRING_PLAYER_NAME, text);
            Function.Call(Hash.END_TEXT_COMMAND_DISPLAY_HELP, 0, 0, 1, -1);
        }
        public void OnTick(object sender, EventArgs e)
        {
            if (modMenuPool != null) modMenuPool.ProcessMenus();

            // Beyond 100 units the marker is not drawn; the distance is computed again below for
            // the 4-unit check.
            if (World.GetDistance(Game.Player.Character.Position, ResetPos) < 100)
            {
                World.DrawMarker(MarkerType.VerticalCylinder, ResetPos, Vector3.Zero, Vector3.Zero, new Vector3(4f, 4f, 1f), Color.Red);
            }
            if (World.GetDistance(Game.Player.Character.Position, ResetPos) < 4f)
            {
                DisplayHelpTextThisFrame("Press E open Mobile Opertions Center Reset Options");

            }


        }
        private void OnKeyDown(object sender, KeyEventArgs e)
        {
            if (e.KeyCode == Keys.E)
            {
                if (World.GetDistance(Game.Player.Character.Position, ResetPos) < 4f)
                {
                    // Pressing E toggles the menu within the same 4 units of ResetPos that show
                    // the help text.
                    mainMenu.Visible = !mainMenu.Visible;
                }
            }



        }

        /// <summary>
        /// When disposing, the reset blip and the blip of this script's own MobileOperationsCenter are
        /// removed so they do not stay on the map after the script unloads.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                ResetBlip.Remove();
                AvengerMain.Dispose();
            }
        }
    }
}
