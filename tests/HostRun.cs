using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using TeldeVio;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Game.Tests
{
    /// <summary>
    /// Runs the program as the README starts it (the host, in a fresh working directory) with a
    /// command script, and gives back what it printed.
    /// </summary>
    internal static class HostRun
    {
        /// <summary>
        /// Runs the script; prefs, when given, is written to PlayerPrefs.txt first (null: a first start).
        /// The working directory is kept in Dir for a second run.
        /// </summary>
        public static string Run(string script, string prefs = "GemBattleGuide=1", string dir = null)
        {
            Dir = dir ?? Directory.CreateTempSubdirectory("endless").FullName;
            if (prefs != null)
            {
                File.WriteAllText(Path.Combine(Dir, "PlayerPrefs.txt"), prefs + "\n");
            }
            File.WriteAllText(Path.Combine(Dir, "script.txt"), script + "\nquit\n");
            string host = Path.Combine(AppContext.BaseDirectory, "Host.dll");
            ProcessStartInfo start = new ProcessStartInfo("dotnet")
            {
                WorkingDirectory = Dir,
                RedirectStandardOutput = true,
                RedirectStandardError = true,
                UseShellExecute = false,
            };
            start.ArgumentList.Add(host);
            start.ArgumentList.Add("--script");
            start.ArgumentList.Add("script.txt");
            using (Process p = Process.Start(start))
            {
                string output = p.StandardOutput.ReadToEndAsync().Result + p.StandardError.ReadToEnd();
                p.WaitForExit();
                Assert.True(p.ExitCode == 0, "host exited with " + p.ExitCode + "\n" + output);
                return output;
            }
        }

        public static string Dir;

        /// <summary>
        /// Two gems from the GM panel on lane 3, level 1's one lane: they clear level 1 before the
        /// boss casts. With no towers its three monsters take three of the five hearts.
        /// </summary>
        public const string Defence = "click GMButton\nclick Blink\nclick Blink\nclick Close\ndrag cell 0,0 cell 2,2\ndrag cell 1,0 cell 2,3\n";

        /// <summary>
        /// The "screen" sections of a run's output, in order.
        /// </summary>
        public static string[] Screens(string output)
        {
            return output.Split("> screen")[1..];
        }

        public static string Repeat(string lines, int times)
        {
            return string.Concat(Enumerable.Repeat(lines, times));
        }

        /// <summary>
        /// Empties the static event bus, for in-process tests.
        /// </summary>
        public static void ResetEvents()
        {
            typeof(EventCenter).GetField("s_Ins", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
        }
    }
}
