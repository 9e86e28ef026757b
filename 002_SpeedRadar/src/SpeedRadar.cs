/*
 * A game script that lets the player place speed radars and adjust each one through a settings
 * menu that appears when they stand beside it. The constructor hooks the per-frame and key
 * handlers and builds both menus. Each frame, OnTick draws the menus and ticks every radar. When
 * the player is within 2 units of a radar, it hides the main menu, shows the settings menu and
 * records that radar as current. OnKeyDown sends numpad keys to the visible menu and writes each
 * edit back to the current radar.
 */
using GTA;
using GTA.Math;
using GTA.Native;
using System;
using System.Collections.Generic;
using System.Windows.Forms;
 
namespace SpeedRadar
{
    public class SpeedRadar : Script
    {
        /// <summary>
        /// Radars placed by this script; each is Deleted before it leaves the list.
        /// </summary>
        private List<Radar> radars = new List<Radar>();
        private UIMenu mainMenu;
        private UIMenu radarMenu;
        private UiMenuListItem _lengthSystem;
        /// <summary>
        /// Set each frame to the radar the player is standing at, or null when none is in range;
        /// the key handlers check it before writing settings.
        /// </summary>
        private Radar _currentRadar;



        public SpeedRadar()
        {
            Tick += OnTick;
            KeyDown += OnKeyDown;
            mainMenu = new UIMenu("Radar Placement");
            mainMenu.AddItem(new UIMenuItem("Place Radar"));
            mainMenu.AddItem(new UIMenuItem("Remove All Radars"));

            radarMenu = new UIMenu("Radar Settings");
            radarMenu.AddItem(new UiMenuCheckboxItem("Working", 0, true));
            _lengthSystem = new UiMenuListItem("System", 0, new List<object>() { "Metric", "Imperial" });
            radarMenu.AddItem(_lengthSystem);

            List<object> speeds = new List<object>();
            for (int i = 0; i <= 400; i++)
            {
                speeds.Add(i.ToString());
            }
            // Item i holds the text of i, so a list index equals a speed from 0 to 400; the start
            // index of 60 selects "60".
            radarMenu.AddItem(new UiMenuListItem("Speed Warning", 0, speeds, 60));
            radarMenu.AddItem(new UIMenuItem("Remove This Radar"));
        }


        // Called repeatedly, every game frame
        void OnTick(object sender, EventArgs e)
        {
            mainMenu.Draw();
            radarMenu.Draw();

            var player = Game.Player.Character;
            bool playerIsNext = false;

            // Settings-menu visibility changes only after this loop, so if several radars are in
            // range, each one refreshes the menu and the last in the list wins.
            foreach (var r in radars)
            {
                r.Tick(); //radars refresh

                if (player.IsInRangeOf(r.Position, 2f))
                {
                    Function.Call(Hash.DRAW_MARKER, 0, r.Position.X, r.Position.Y, r.Position.Z, 0f, 0f, 0f, 0f, 0f, 0.5f, 0.5f, 0.5f, 200, 150, 10, 200, true, false, 2, false, false, false);

                    mainMenu.Visible = false;

                    // The menu is rebuilt only when it was hidden, so edits made while it stays
                    // open are not reset every frame.
                    if (!radarMenu.Visible)
                    {
                        RefreshRadarMenu(r);
                    }

                    playerIsNext = true;
                    _currentRadar = r;
                }
            }

            // The settings menu is shown exactly while some radar is in range, so this replaces
            // any visibility set by a key on the previous frame.
            radarMenu.Visible = playerIsNext;

            if (!playerIsNext)
            {
                _currentRadar = null;
            }
        }

        void OnKeyDown(object sender, KeyEventArgs e)
        {
            var player = Game.Player.Character;

            if (e.KeyCode == Keys.Decimal)
            {
                mainMenu.Visible = !mainMenu.Visible;
            }

            if (mainMenu.Visible)
            {
                if (e.KeyCode == Keys.NumPad0 || e.KeyCode == Keys.Back)
                {
                    mainMenu.Visible = false;
                }

                mainMenu.ProcessKey(e.KeyCode);
            }


            if (radarMenu.Visible)
            {
                if (e.KeyCode == Keys.NumPad0 || e.KeyCode == Keys.Back)
                {
                    radarMenu.Visible = false;
                }

                radarMenu.ProcessKey(e.KeyCode);
            }

            // NumPad5 acts on the selection: item 0 places a radar at the player's position and
            // heading, and item 1 deletes every radar and empties the list.
            if (mainMenu.Visible && e.KeyCode == Keys.NumPad5)
            {
                switch (mainMenu.CurrentSelection)
                {
                case 0:
                  radars.Add(new Radar(player.Position, player.ForwardVector, player.Heading));
                  break;
                case 1:
                   foreach (var radar in radars)
                   {
                       radar.Delete();
                   }

                   radars.Clear();
                   break;
                }
            }

            if (radarMenu.Visible && e.KeyCode == Keys.NumPad5 && _currentRadar != null) 
            {
                if (radarMenu.CurrentSelection == 0)
                {
                    // The checkbox is flipped here and its new value is copied to the radar's
                    // State.
                    radarMenu.MenuItems[0].Checked = !radarMenu.MenuItems[0].Checked;
                    _currentRadar.State = radarMenu.MenuItems[0].Checked;
                }

                // Item 3 is "Remove This Radar"; the radar is deleted before it leaves the list,
                // and clearing the current radar stops later checks in this handler from writing
                // to it.
                if (radarMenu.CurrentSelection == 3)
                {
                    radars.Find(x => x == _currentRadar).Delete();
                    radars.Remove(_currentRadar);
                    _currentRadar = null;
                }
            }

            if (radarMenu.Visible && e.KeyCode == Keys.NumPad4 && _currentRadar != null)
            {
                if (radarMenu.CurrentSelection == 1)
                {
                    radarMenu.MenuItems[1].Index--;
                    // The list position is cast straight to the enum, so the list order Metric,
                    // Imperial must match the enum's values.
                    _currentRadar.System = (Radar.MeasurementSystem) radarMenu.MenuItems[1].Index;
                }

                //change speed by one
                if (radarMenu.CurrentSelection == 2)
                {
                    radarMenu.MenuItems[2].Index--;
                    // Because the index equals the speed, stepping from index 60 stores a warning
                    // speed of 59.
                    _currentRadar.speedWarn = radarMenu.MenuItems[2].Index;

                }
            }

            if (radarMenu.Visible && e.KeyCode == Keys.NumPad6 && _currentRadar != null)
            {
                if (radarMenu.CurrentSelection == 1)
                {
                    radarMenu.MenuItems[1].Index++;
                    _currentRadar.System = (Radar.MeasurementSystem)radarMenu.MenuItems[1].Index;
                }

                //change speed by one
                if (radarMenu.CurrentSelection == 2)
                {
                    radarMenu.MenuItems[2].Index++;
                    _currentRadar.speedWarn = radarMenu.MenuItems[2].Index;

                }
            }
        }

        /// <summary>
        /// Rebuilds all four items in the constructor's order, because the key handlers address
        /// them by positions 0 to 3.
        /// </summary>
        void RefreshRadarMenu(Radar radarInfo)
        {
            radarMenu.Clear();
            radarMenu.AddItem(new UiMenuCheckboxItem("Working", 0, radarInfo.State));
            _lengthSystem = new UiMenuListItem("System", 0, new List<object>() { "Metric", "Imperial" }, (int) radarInfo.System);
            radarMenu.AddItem(_lengthSystem);

            List<object> speeds = new List<object>();
            for (int i = 0; i <= 400; i++)
            {
                speeds.Add(i.ToString());
            }
            radarMenu.AddItem(new UiMenuListItem("Speed Warning", 0, speeds, radarInfo.speedWarn));

            radarMenu.AddItem(new UIMenuItem("Remove This Radar"));
        }
    }
}
