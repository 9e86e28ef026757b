// Stand-in of the game and its script host's GTA API (the game is not here): only what the mods and
// the NativeUI replacement call. The world is a list of entities and blips with no map.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.Linq;
using System.Windows.Forms;
using GTA.Math;

namespace GTA
{
    public class Script
    {
        public event EventHandler Tick;
        public event KeyEventHandler KeyDown;
        public event EventHandler Aborted;

        /// <summary>Nothing else runs meanwhile here: game time just moves on.</summary>
        public static void Wait(int ms) => Game.GameTime += ms;

        internal void RaiseTick() => Tick?.Invoke(this, EventArgs.Empty);
        internal void RaiseKeyDown(KeyEventArgs e) => KeyDown?.Invoke(this, e);
        internal void RaiseAborted() => Aborted?.Invoke(this, EventArgs.Empty);
    }

    public static class Game
    {
        public static Player Player { get; internal set; }
        public static int GameTime { get; internal set; }

        /// <summary>True during the frame that follows the key's press.</summary>
        public static bool IsKeyPressed(Keys key) => ScriptHost.PressedKey == key;

        /// <summary>
        /// The time is ignored and the screen is never darkened; the fade is only printed.
        /// </summary>
        public static void FadeScreenOut(int time) => ScriptHost.Print("screen fades out");
        public static void FadeScreenIn(int time) => ScriptHost.Print("screen fades in");
    }

    public class Player
    {
        internal Player(Ped character)
        {
            Character = character;
        }

        public Ped Character { get; }
        public int WantedLevel { get; set; }

        /// <summary>The player's account.</summary>
        public int Money { get; set; }
    }

    public static class World
    {
        internal static readonly List<Entity> Entities = new List<Entity>();
        internal static readonly List<Blip> Blips = new List<Blip>();
        internal static int LastHandle;

        public static Blip CreateBlip(Vector3 position)
        {
            var blip = new Blip { position = position };
            Blips.Add(blip);
            return blip;
        }

        /// <summary>
        /// dynamic and placeOnGround are ignored, and of a rotation only Z is kept, as the heading;
        /// the game can drop the prop to the ground.
        /// </summary>
        public static Prop CreateProp(Model model, Vector3 position, bool dynamic, bool placeOnGround) => new Prop(model, position, 0);
        public static Prop CreateProp(Model model, Vector3 position, Vector3 rotation, bool dynamic, bool placeOnGround) => new Prop(model, position, rotation.Z);
        public static Vehicle CreateVehicle(Model model, Vector3 position, float heading) => new Vehicle(model, position, heading);
        public static Ped CreatePed(Model model, Vector3 position) => new Ped(model, position);
        /// <summary>
        /// Always gives the same model name, where the game picks a random ped model.
        /// </summary>
        public static Ped CreateRandomPed(Vector3 position) => new Ped("random_ped", position);

        public static Vehicle[] GetNearbyVehicles(Ped ped, float radius) =>
            Entities.OfType<Vehicle>().Where(v => v.IsInRangeOf(ped.Position, radius)).ToArray();

        /// <summary>
        /// Source, target and options are all ignored.
        /// </summary>
        public static RaycastResult Raycast(Vector3 source, Vector3 target, IntersectOptions options) => new RaycastResult();

        /// <summary>There are no roads here: the way is the straight line.</summary>
        public static float CalculateTravelDistance(Vector3 origin, Vector3 destination) => origin.DistanceTo(destination);

        /// <summary>There are no streets here: the name gives the spot.</summary>
        public static string GetStreetName(Vector2 position) =>
            string.Format(CultureInfo.InvariantCulture, "Street at {0:0}, {1:0}", position.X, position.Y);

        public static float GetDistance(Vector3 origin, Vector3 destination) => origin.DistanceTo(destination);

        public static void DrawMarker(MarkerType type, Vector3 pos, Vector3 dir, Vector3 rot, Vector3 scale, Color color) =>
            ScriptHost.Draw("marker " + type + " at " + pos + " scale " + scale + " color " + color.Name);
    }

    public static class UI
    {
        public const int WIDTH = 1280;
        public const int HEIGHT = 720;

        public static void Notify(string message) => ScriptHost.Print("notify: " + message);
        public static void ShowSubtitle(string message) => ScriptHost.Draw("subtitle: " + message);
        public static void ShowHelpMessage(string helpText) => ShowHelpMessage(helpText, true);
        /// <summary>
        /// beep is ignored: no sound is played.
        /// </summary>
        public static void ShowHelpMessage(string helpText, bool beep) => ScriptHost.Draw("help: " + helpText);
    }

    public class UIText
    {
        readonly string caption;
        readonly Point position;
        readonly float scale;

        public UIText(string caption, Point position, float scale)
        {
            this.caption = caption;
            this.position = position;
            this.scale = scale;
        }

        public Color Color { get; set; } = Color.White;

        public void Draw() => ScriptHost.Draw("text \"" + caption + "\" at " + position.X + ", " + position.Y + " scale " + scale.ToString(CultureInfo.InvariantCulture) + " color " + Color.Name);
    }

    public class Sprite
    {
        readonly string textureDict, textureName;
        readonly Point position;
        readonly Size size;

        public Sprite(string textureDict, string textureName, Point position, Size size)
        {
            this.textureDict = textureDict;
            this.textureName = textureName;
            this.position = position;
            this.size = size;
        }

        public Color Color { get; set; } = Color.White;
        public float Heading { get; set; }

        public void Draw() => ScriptHost.Draw("sprite " + textureDict + "/" + textureName + " at " + position.X + ", " + position.Y + " size " + size.Width + "x" + size.Height + " heading " + Heading.ToString(CultureInfo.InvariantCulture) + " color " + Color.Name);
    }
}
