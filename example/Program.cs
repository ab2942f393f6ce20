// The Player: a short console host that does the engine's part for the game on the headless stand-ins.
// It boots the first scene, steps frames, reads commands and prints the screen; it holds no game logic.
using System;
using System.Globalization;
using System.IO;
using UnityEngine;

/// <summary>
/// Runs the game from the command line by booting the "Init" scene with the data folder and seed,
/// printing the screen, and then reading commands one per line from a script file or standard
/// input. Each line is split at its first space into a command and an argument and handed to Run,
/// and the screen is printed after every command. Blank lines and lines starting with # are
/// skipped, and "quit" or the end of input leads to Engine.Quit.
/// </summary>
static class Program
{
    const string Usage = "usage: Player [--data DIR] [--seed N] [--offline] [SCRIPT]\n" +
        "commands: click NAME | type NAME TEXT | gui LABEL | key KEY | wait SECONDS | pause | online | scene NAME | screen | quit";

    static int Main(string[] args)
    {
        string data = Path.Combine(AppContext.BaseDirectory, "data");
        int seed = 0;
        string script = null;
        for (int i = 0; i < args.Length; i++)
        {
            switch (args[i])
            {
                case "--data": data = args[++i]; break;
                case "--seed": seed = int.Parse(args[++i], CultureInfo.InvariantCulture); break;
                // Options are all read before Engine.Boot, so the boot already sees the server as
                // unreachable.
                case "--offline": Fennec.Server.GameServer.Reachable = false; break;
                case "--help": Console.WriteLine(Usage); return 0;
                // Any other argument is taken as the script path, and the last such argument wins.
                default: script = args[i]; break;
            }
        }

        Engine.Boot("Init", data, seed);
        Console.Write(Engine.Screen());

        TextReader input = script != null ? new StreamReader(script) : Console.In;
        string line;
        while ((line = input.ReadLine()) != null)
        {
            line = line.Trim();
            if (line.Length == 0 || line.StartsWith("#"))
            {
                continue;
            }
            Console.WriteLine("> " + line);
            int space = line.IndexOf(' ');
            string command = space < 0 ? line : line.Substring(0, space);
            // For example, "type Name Alice Smith" gives the command "type" and the argument "Name
            // Alice Smith".
            string argument = space < 0 ? "" : line.Substring(space + 1).Trim();
            if (command == "quit")
            {
                break;
            }
            if (!Run(command, argument))
            {
                // Reached when Run returns false, which happens when click, gui or type report
                // false.
                Console.WriteLine("(nothing to " + command + ": " + argument + ")");
            }
            Console.Write(Engine.Screen());
        }
        Engine.Quit();
        return 0;
    }

    static bool Run(string command, string argument)
    {
        switch (command)
        {
            case "click":
                return Engine.Click(argument);
            case "type":
                int space = argument.IndexOf(' ');
                // The argument is split again at its first space into a field name and a text, so
                // "Name Alice Smith" types "Alice Smith" into Name; with no space, Engine.Type is
                // not called.
                return space > 0 && Engine.Type(argument.Substring(0, space), argument.Substring(space + 1));
            case "gui":
                return Engine.PressGui(argument);
            case "key":
                Engine.PressKey(argument);
                return true;
            case "wait":
                // The invariant culture reads "0.5" as half a second in any locale.
                Engine.Step(float.Parse(argument, CultureInfo.InvariantCulture));
                return true;
            case "pause":
                Engine.Pause(true);
                Engine.Pause(false);
                return true;
            case "online":
                Fennec.Server.GameServer.Reachable = true;
                return true;
            case "scene":
                Application.LoadLevel(argument);
                // One frame is stepped after the load, before the screen is printed.
                Engine.Frame();
                return true;
            case "screen":
                // Nothing to do here, because the loop prints the screen after every command.
                return true;
            default:
                // An unknown command prints the usage but returns true, so no "nothing to" note
                // follows.
                Console.WriteLine(Usage);
                return true;
        }
    }
}
