using GTA;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace SpeedRadar
{
    /// <summary>
    /// A keypad menu drawn with UI text while it is visible. NumPad8 and NumPad2 move the
    /// selection; SpeedRadar handles the other keys itself.
    /// </summary>
    class UIMenu
    {
        private readonly string title;

        public UIMenu(string title)
        {
            this.title = title;
        }

        public List<UIMenuItem> MenuItems { get; } = new List<UIMenuItem>();
        public int CurrentSelection { get; private set; }
        public bool Visible { get; set; }

        public void AddItem(UIMenuItem item)
        {
            MenuItems.Add(item);
        }

        /// <summary>Removes every item; the selection starts again at the top.</summary>
        public void Clear()
        {
            MenuItems.Clear();
            CurrentSelection = 0;
        }

        public void Draw()
        {
            if (!Visible)
                return;
            new UIText(title, new Point(20, 20), 0.6f).Draw();
            for (int i = 0; i < MenuItems.Count; i++)
            {
                new UIText((i == CurrentSelection ? "> " : "  ") + MenuItems[i].Caption, new Point(20, 60 + 30 * i), 0.4f).Draw();
            }
        }

        public void ProcessKey(Keys key)
        {
            if (key == Keys.NumPad8 && CurrentSelection > 0)
                CurrentSelection--;
            else if (key == Keys.NumPad2 && CurrentSelection < MenuItems.Count - 1)
                CurrentSelection++;
        }
    }

    class UIMenuItem
    {
        public UIMenuItem(string text)
        {
            Text = text;
        }

        public string Text { get; }
        public bool Checked { get; set; }
        public virtual int Index { get; set; }

        /// <summary>The line that the menu draws for the item.</summary>
        public virtual string Caption => Text;
    }

    class UiMenuCheckboxItem : UIMenuItem
    {
        // id is kept for the callers; the menu does not need it.
        public UiMenuCheckboxItem(string text, int id, bool check) : base(text)
        {
            Checked = check;
        }

        public override string Caption => Text + (Checked ? " [x]" : " [ ]");
    }

    class UiMenuListItem : UIMenuItem
    {
        private readonly List<object> items;
        private int index;

        // id is kept for the callers; the menu does not need it.
        public UiMenuListItem(string text, int id, List<object> items, int index = 0) : base(text)
        {
            this.items = items;
            Index = index;
        }

        /// <summary>Stays within the items, so it can be read as the chosen value.</summary>
        public override int Index
        {
            get { return index; }
            set { index = System.Math.Max(0, System.Math.Min(items.Count - 1, value)); }
        }

        public override string Caption => Text + ": < " + items[Index] + " >";
    }
}
