// Small working replacement of the NativeUI menu library (not available here): only what the
// cleaner calls. Menus draw through the stand-in's UI text and read the game's keys through it.
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using GTA;

namespace NativeUI
{
    public delegate void ItemSelectEvent(UIMenu sender, UIMenuItem selectedItem, int index);

    public class UIMenuItem
    {
        public UIMenuItem(string text, string description)
        {
            Text = text;
            Description = description;
        }

        public string Text { get; }
        public string Description { get; }
    }

    public class UIMenu
    {
        readonly string title, subtitle;
        readonly List<UIMenuItem> items = new List<UIMenuItem>();
        int selected;

        public UIMenu(string title, string subtitle)
        {
            this.title = title;
            this.subtitle = subtitle;
        }

        public bool Visible { get; set; }
        public event ItemSelectEvent OnItemSelect;

        public void AddItem(UIMenuItem item) => items.Add(item);

        /// <summary>Up and Down move the selection, Return selects, Back closes; then the menu draws if it is still open.</summary>
        internal void Process()
        {
            if (Game.IsKeyPressed(Keys.Up))
                selected = (selected + items.Count - 1) % items.Count;
            else if (Game.IsKeyPressed(Keys.Down))
                selected = (selected + 1) % items.Count;
            else if (Game.IsKeyPressed(Keys.Return))
                OnItemSelect?.Invoke(this, items[selected], selected);
            else if (Game.IsKeyPressed(Keys.Back))
                Visible = false;
            if (!Visible)
                return;
            new UIText(title, new Point(20, 20), 0.8f).Draw();
            new UIText(subtitle, new Point(20, 60), 0.4f).Draw();
            for (int i = 0; i < items.Count; i++)
                new UIText((i == selected ? "> " : "  ") + items[i].Text, new Point(20, 90 + 30 * i), 0.4f).Draw();
            new UIText(items[selected].Description, new Point(20, 90 + 30 * items.Count), 0.35f).Draw();
        }
    }

    public class MenuPool
    {
        readonly List<UIMenu> menus = new List<UIMenu>();

        public void Add(UIMenu menu) => menus.Add(menu);
        public bool IsAnyMenuOpen() => menus.Any(m => m.Visible);

        public void ProcessMenus()
        {
            foreach (UIMenu menu in menus.Where(m => m.Visible).ToList())
                menu.Process();
        }
    }
}
