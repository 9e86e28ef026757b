// Stand-in of the game's script host: a console program that loads the mods from its scripts
// folder, creates each script as the script host does and plays the game's part from typed
// commands (see README.md). The tests drive the mods through this same class.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using GTA.Math;

namespace GTA
{
    public class ScriptHost
    {
        /// <summary>Game time that one frame takes.</summary>
        public const int FrameTime = 20;

        static TextWriter output;
        static List<string> drawings = new List<string>(), lastDrawings = new List<string>();
        internal static Keys PressedKey = Keys.None;

        public readonly List<Script> Scripts = new List<Script>();

        /// <summary>Starts a new world, with the player on foot, that prints to the given writer.</summary>
        public ScriptHost(TextWriter writer)
        {
            output = writer;
            drawings.Clear();
            lastDrawings.Clear();
            World.Entities.Clear();
            World.Blips.Clear();
            World.LastHandle = 0;
            Game.GameTime = 0;
            Game.Player = new Player(new Ped("player", new Vector3(-700, -1600, 25)));
        }

        internal static void Print(string line) => output.WriteLine(line);
        internal static void Draw(string line) => drawings.Add(line);

        /// <summary>Creates each public script class of the assembly.</summary>
        public void Load(Assembly assembly)
        {
            foreach (Type type in assembly.GetTypes().Where(t => t.IsPublic && t.IsSubclassOf(typeof(Script))))
            {
                try
                {
                    Scripts.Add((Script)Activator.CreateInstance(type));
                    Print("loaded " + type.FullName);
                }
                catch (TargetInvocationException e)
                {
                    Print(type.FullName + " threw " + e.InnerException);
                }
            }
        }

        /// <summary>Runs one command; false once the host has quit.</summary>
        public bool Run(string command)
        {
            string[] words = command.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
            if (words.Length == 0)
                return true;
            Ped player = Game.Player.Character;
            try
            {
                switch (words[0])
                {
                    case "tick":
                        int frames = words.Length > 1 ? int.Parse(words[1]) : 1;
                        for (int i = 0; i < frames; i++)
                            Frame();
                        return true;
                    case "wait":
                        Game.GameTime += int.Parse(words[1]);
                        break;
                    case "key":
                        // The key reads as pressed for exactly one frame, where the game keeps it
                        // pressed for as long as it is held down.
                        PressedKey = (Keys)Enum.Parse(typeof(Keys), words[1], true);
                        var args = new KeyEventArgs(PressedKey);
                        Each(s => s.RaiseKeyDown(args));
                        Frame();
                        PressedKey = Keys.None;
                        return true;
                    case "goto":
                        ((Entity)player.vehicle ?? player).Position = Read(words, 1);
                        break;
                    case "enter":
                        Vehicle vehicle = Nearest(player);
                        if (vehicle != null && vehicle.IsInRangeOf(player.Position, 5))
                        {
                            player.vehicle = vehicle;
                            vehicle.EngineRunning = true;
                        }
                        break;
                    case "leave":
                        if (player.vehicle != null)
                        {
                            player.Position = player.vehicle.GetOffsetInWorldCoords(new Vector3(-2, 0, 0));
                            player.vehicle.EngineRunning = false;
                            player.vehicle = null;
                        }
                        break;
                    case "car":
                        World.CreateVehicle("car", Read(words, 1), 0).Speed = float.Parse(words[4], CultureInfo.InvariantCulture);
                        break;
                    case "wreck":
                        Vehicle wreck = Nearest(player);
                        wreck.Health = 0;
                        wreck.EngineRunning = false;
                        break;
                    case "look":
                        Look();
                        return true;
                    case "quit":
                        Each(s => s.RaiseAborted());
                        Print("left in the world:");
                        Look();
                        return false;
                    default:
                        Print("unknown command: " + words[0]);
                        return true;
                }
                Frame();
            }
            catch (Exception e)
            {
                Print("host threw " + e.GetType().Name + ": " + e.Message);
            }
            return true;
        }

        static Vector3 Read(string[] words, int first) =>
            new Vector3(float.Parse(words[first], CultureInfo.InvariantCulture), float.Parse(words[first + 1], CultureInfo.InvariantCulture), float.Parse(words[first + 2], CultureInfo.InvariantCulture));

        static Vehicle Nearest(Ped player) => World.Entities.OfType<Vehicle>().OrderBy(v => v.Position.DistanceTo(player.Position)).FirstOrDefault();

        void Each(Action<Script> action)
        {
            foreach (Script script in Scripts)
            {
                // A script that throws is only printed and keeps ticking on later frames, whereas
                // the script host aborts such a script.
                try
                {
                    action(script);
                }
                catch (Exception e)
                {
                    Print(script.GetType().FullName + " threw " + e);
                }
            }
        }

        /// <summary>One frame: game time moves on, every script ticks, and what it drew is printed unless it is the previous frame's.</summary>
        void Frame()
        {
            // Each frame adds a fixed 20 ms, while the game's frame time varies with the frame
            // rate.
            Game.GameTime += FrameTime;
            Each(s => s.RaiseTick());
            if (!drawings.SequenceEqual(lastDrawings))
            {
                Print("frame at " + Game.GameTime + " ms:" + (drawings.Count == 0 ? " nothing drawn" : ""));
                foreach (string line in drawings)
                    Print("  " + line);
            }
            lastDrawings = drawings;
            drawings = new List<string>();
        }

        void Look()
        {
            Player player = Game.Player;
            Print("player at " + player.Character.Position + " heading " + player.Character.Heading + " money " + player.Money + " wanted " + player.WantedLevel + (player.Character.vehicle != null ? " in #" + player.Character.vehicle.Handle : ""));
            foreach (Entity entity in World.Entities)
                Print(entity.ToString());
            foreach (Blip blip in World.Blips)
                Print(blip.ToString());
        }

        static void Main()
        {
            Thread.CurrentThread.CurrentCulture = CultureInfo.InvariantCulture;
            var host = new ScriptHost(Console.Out);
            foreach (string file in Directory.GetFiles("scripts", "*.dll"))
            {
                try
                {
                    host.Load(Assembly.LoadFrom(file));
                }
                catch (Exception e)
                {
                    Print(file + ": " + e.Message);
                }
            }
            string command;
            while ((command = Console.ReadLine()) != null)
            {
                if (!host.Run(command))
                    return;
            }
            host.Run("quit");
        }
    }
}
