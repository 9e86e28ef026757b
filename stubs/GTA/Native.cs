// Stand-in of the script host's GTA.Native calls (the game is not here): each call is printed with
// its arguments; the few natives whose results the mods read are answered plainly.
using System;
using System.Globalization;
using System.Linq;
using GTA.Math;

namespace GTA.Native
{
    /// <summary>
    /// These values are small numbers in this stub, not the game's native hashes; a hash outside
    /// the enum is printed in hex.
    /// </summary>
    public enum Hash : ulong
    {
        PLAY_SOUND_FRONTEND = 1,
        _SET_NOTIFICATION_TEXT_ENTRY,
        ADD_TEXT_COMPONENT_SUBSTRING_PLAYER_NAME,
        _SET_NOTIFICATION_MESSAGE,
        SET_PED_CURRENT_WEAPON_VISIBLE,
        GET_SCREEN_COORD_FROM_WORLD_COORD,
        REQUEST_NAMED_PTFX_ASSET,
        USE_PARTICLE_FX_ASSET,
        START_PARTICLE_FX_NON_LOOPED_AT_COORD,
        DRAW_MARKER
    }

    public class InputArgument
    {
        internal object Value;

        internal InputArgument(object value)
        {
            Value = value;
        }

        public static implicit operator InputArgument(int value) => new InputArgument(value);
        public static implicit operator InputArgument(float value) => new InputArgument(value);
        public static implicit operator InputArgument(bool value) => new InputArgument(value);
        public static implicit operator InputArgument(string value) => new InputArgument(value);
        public static implicit operator InputArgument(Entity value) => new InputArgument(value);

        public override string ToString()
        {
            switch (Value)
            {
                case float f: return f.ToString("0.###", CultureInfo.InvariantCulture);
                case string s: return "\"" + s + "\"";
                case bool b: return b ? "true" : "false";
                case Entity e: return "#" + e.Handle;
                default: return Convert.ToString(Value, CultureInfo.InvariantCulture);
            }
        }
    }

    public class OutputArgument : InputArgument
    {
        public OutputArgument() : base(null)
        {
        }

        /// <summary>
        /// Only casts the value that the stub's Call stored, while the script host reads the result
        /// back from native memory.
        /// </summary>
        public T GetResult<T>() => (T)Value;
    }

    public static class Function
    {
        static string textComponent = "";

        public static void Call(Hash hash, params InputArgument[] arguments)
        {
            Call<object>(hash, arguments);
        }

        public static T Call<T>(Hash hash, params InputArgument[] arguments)
        {
            object result = null;
            if (hash == Hash.GET_SCREEN_COORD_FROM_WORLD_COORD)
            {
                // No camera here: the screen shows the ground from above, 200 m across, centred
                // on the player.
                Vector3 player = Game.Player.Character.Position;
                arguments[3].Value = 0.5f + ((float)arguments[0].Value - player.X) / 200;
                arguments[4].Value = 0.5f - ((float)arguments[1].Value - player.Y) / 200;
                result = true;
            }
            string name = Enum.IsDefined(typeof(Hash), hash) ? hash.ToString() : "0x" + ((ulong)hash).ToString("X");
            string line = "native " + name + "(" + string.Join(", ", arguments.Select(a => a.ToString())) + ")";
            // Natives that a script calls every frame to draw belong to the frame's drawings.
            if (hash == Hash.DRAW_MARKER || hash == Hash.GET_SCREEN_COORD_FROM_WORLD_COORD)
            {
                ScriptHost.Draw(line);
            }
            else
            {
                ScriptHost.Print(line);
            }
            if (hash == Hash.ADD_TEXT_COMPONENT_SUBSTRING_PLAYER_NAME)
            {
                textComponent = (string)arguments[0].Value;
            }
            else if (hash == Hash._SET_NOTIFICATION_MESSAGE)
            {
                ScriptHost.Print("notification: " + arguments[4].Value + " | " + arguments[5].Value + " | " + textComponent);
                // Returns 0 rather than a notification handle from the game.
                result = 0;
            }
            return (T)result;
        }
    }
}
