// host/ stands in for the Unity player that loads the scenes: the start of the program.
using System;
using System.IO;
using System.Text;
using UnityEngine;

namespace Host
{
    /// <summary>
    /// Registers the scenes and prefabs, loads the first scene (or the one given with --scene),
    /// then runs the player's commands from standard input or from the file given with --script.
    /// </summary>
    internal static class Program
    {
        private static int Main(string[] args)
        {
            Console.OutputEncoding = Encoding.UTF8;
            string scene = null;
            string script = null;
            for (int i = 0; i + 1 < args.Length; i++)
            {
                if (args[i] == "--scene")
                {
                    scene = args[++i];
                }
                else if (args[i] == "--script")
                {
                    script = args[++i];
                }
            }

            Scenes.Register();
            StandIn.LoadScene(scene ?? Scenes.First);
            Player.Step();

            TextReader input = script != null ? new StreamReader(script) : Console.In;
            string line;
            while (!StandIn.QuitRequested && (line = input.ReadLine()) != null)
            {
                if (!Player.Run(line))
                {
                    break;
                }
            }
            return 0;
        }
    }
}
