// A small working replacement for NativeUI, which no package registry here serves. ProcessMenus does the
// menus' work for the visible menu with the player's menu keys of the frame (Up, Down, Left, Right,
// Enter, Back) and draws it as a line of text: its title, then its items, the highlighted one in [ ].
using System.Collections.Generic;
using System.Windows.Forms;
using GTA;

namespace NativeUI
{
    public delegate void ItemSelectEvent(UIMenu sender, UIMenuItem selectedItem, int index);

    public class UIMenuItem
    {
        public UIMenuItem(string text)
        {
            Text = text;
        }
        public string Text { get; }

        public override string ToString()
        {
            return Text;
        }
    }

    public class UIMenuListItem : UIMenuItem
    {
        readonly List<object> items;

        public UIMenuListItem(string text, List<object> items, int index) : base(text)
        {
            this.items = items;
            Index = index;
        }
        public int Index { get; set; }

        internal void Step(int by)
        {
            Index = (Index + by + items.Count) % items.Count;
        }
        public override string ToString()
        {
            return Text + " < " + items[Index] + " >";
        }
    }

    public class UIMenu
    {
        internal readonly string Title;
        readonly string subtitle;
        readonly List<UIMenuItem> items = new List<UIMenuItem>();
        internal readonly Dictionary<UIMenuItem, UIMenu> Children = new Dictionary<UIMenuItem, UIMenu>();
        internal UIMenu Parent;
        int selection;

        public UIMenu(string title, string subtitle)
        {
            Title = title;
            this.subtitle = subtitle;
        }
        public bool Visible { get; set; }
        public event ItemSelectEvent OnItemSelect;

        public void AddItem(UIMenuItem item)
        {
            items.Add(item);
        }
        internal void ProcessControl()
        {
            UIMenuItem item = items[selection];
            UIMenu submenu;
            if (Game.IsKeyPressed(Keys.Up) || Game.IsKeyPressed(Keys.Down))
            {
                selection = (selection + (Game.IsKeyPressed(Keys.Up) ? items.Count - 1 : 1)) % items.Count;
            }
            else if ((Game.IsKeyPressed(Keys.Left) || Game.IsKeyPressed(Keys.Right)) && item is UIMenuListItem)
            {
                ((UIMenuListItem)item).Step(Game.IsKeyPressed(Keys.Left) ? -1 : 1);
            }
            else if (Game.IsKeyPressed(Keys.Enter) && Children.TryGetValue(item, out submenu))
            {
                Visible = false;
                submenu.Visible = true;
            }
            else if (Game.IsKeyPressed(Keys.Enter) && OnItemSelect != null)
            {
                OnItemSelect(this, item, selection);
            }
            else if (Game.IsKeyPressed(Keys.Back))
            {
                Visible = false;
                if (Parent != null)
                {
                    Parent.Visible = true;
                }
            }
        }
        public override string ToString()
        {
            List<string> shown = new List<string>();
            for (int i = 0; i < items.Count; i++)
            {
                shown.Add(i == selection ? "[" + items[i] + "]" : items[i].ToString());
            }
            return "menu " + Title + " / " + subtitle + ": " + string.Join(", ", shown);
        }
    }

    public class MenuPool
    {
        readonly List<UIMenu> menus = new List<UIMenu>();

        public void Add(UIMenu menu)
        {
            menus.Add(menu);
        }
        public UIMenu AddSubMenu(UIMenu menu, string text)
        {
            UIMenuItem item = new UIMenuItem(text);
            menu.AddItem(item);
            UIMenu submenu = new UIMenu(menu.Title, text);
            submenu.Parent = menu;
            menu.Children.Add(item, submenu);
            Add(submenu);
            return submenu;
        }
        /// <summary>
        /// Only the first visible menu, in the order added, takes the key, and menus are drawn as
        /// text lines, whereas NativeUI processes each visible menu and draws sprites.
        /// </summary>
        public void ProcessMenus()
        {
            UIMenu visible = menus.Find(menu => menu.Visible);
            if (visible != null)
            {
                visible.ProcessControl();
            }
            foreach (UIMenu menu in menus.FindAll(m => m.Visible))
            {
                UI.Drawn.Add(menu.ToString());
            }
        }
    }
}
