using System;
using System.IO;
using System.Linq;
using GTA;
using GTA.Math;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
    /// <summary>Starts the script host with both mods loaded, as the console host does, and keeps what it prints.</summary>
    class Play
    {
        readonly StringWriter output = new StringWriter();
        public readonly ScriptHost Host;

        public Play()
        {
            Environment.CurrentDirectory = AppDomain.CurrentDomain.BaseDirectory;
            Host = new ScriptHost(output);
            Host.Load(typeof(cleaner.main).Assembly);
            Host.Load(typeof(SpeedRadar.SpeedRadar).Assembly);
        }

        public T Script<T>() => Host.Scripts.OfType<T>().Single();

        public string Goto(Vector3 position) => Run(FormattableString.Invariant($"goto {position.X:R} {position.Y:R} {position.Z:R}"));

        /// <summary>Runs the commands and returns what was printed since the last run.</summary>
        public string Run(params string[] commands)
        {
            foreach (string command in commands)
                Host.Run(command);
            string printed = output.ToString();
            output.GetStringBuilder().Clear();
            return printed;
        }
    }
}
