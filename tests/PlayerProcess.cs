using System;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using Newtonsoft.Json.Linq;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Runs the Player (built beside the tests) as its own process with a command script, the way the game is started,
/// and cuts what it printed into screens. The tests run in English whatever the machine's language, and delete the
/// data folders they make.
/// </summary>
static class PlayerProcess
{
    static readonly string root = Path.Combine(Path.GetTempPath(), "player-tests-" + Environment.ProcessId);

    [ModuleInitializer]
    internal static void RunInEnglish()
    {
        CultureInfo.DefaultThreadCurrentCulture = CultureInfo.DefaultThreadCurrentUICulture = CultureInfo.CurrentCulture =
            CultureInfo.CurrentUICulture = new CultureInfo("en-US");
        AppDomain.CurrentDomain.ProcessExit += (sender, e) =>
        {
            if (Directory.Exists(root)) Directory.Delete(root, true);
        };
    }

    public static string NewDataFolder()
    {
        string folder = Path.Combine(root, Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(folder);
        return folder;
    }

    /// <summary>A copy of the game-server stand-in's data file, changed, for a run through FENNEC_SERVER_DATA.</summary>
    public static string ServerData(string dataFolder, Action<JObject> change, string name = "server.json")
    {
        JObject data = JObject.Parse(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "stubs", "Fennec", "server.json")));
        change(data);
        string path = Path.Combine(dataFolder, name);
        File.WriteAllText(path, data.ToString());
        return path;
    }

    public static string Run(string dataFolder, string commands, string options = "", int seed = 1, string serverData = null)
    {
        string script = Path.Combine(dataFolder, "script.txt");
        File.WriteAllText(script, commands.Replace("; ", "\n"));
        var start = new ProcessStartInfo("dotnet")
        {
            RedirectStandardOutput = true,
            RedirectStandardError = true,
            UseShellExecute = false,
        };
        start.Environment["LANG"] = start.Environment["LC_ALL"] = "en_US.UTF-8";
        if (serverData != null)
        {
            start.Environment["FENNEC_SERVER_DATA"] = serverData;
        }
        foreach (string arg in new[] { Path.Combine(AppContext.BaseDirectory, "Player.dll"), "--data", dataFolder, "--seed", seed.ToString() })
        {
            start.ArgumentList.Add(arg);
        }
        foreach (string option in options.Split(' ', StringSplitOptions.RemoveEmptyEntries))
        {
            start.ArgumentList.Add(option);
        }
        start.ArgumentList.Add(script);
        using (Process process = Process.Start(start))
        {
            var error = process.StandardError.ReadToEndAsync();
            string output = process.StandardOutput.ReadToEnd();
            Assert.True(process.WaitForExit(120000), "the Player did not finish");
            return output + error.Result;
        }
    }

    /// <summary>The screens the Player printed: [0] at the start, [i] after the i-th command, each from its command line.</summary>
    public static string[] Screens(string output) => output.Split("\n> ").Select(screen => screen + "\n").ToArray();

    /// <summary>The screen printed after the nth (from 1; by default the last) run of this command line.</summary>
    public static string Screen(string output, string command, int nth = 0)
    {
        string[] found = Screens(output).Skip(1).Where(screen => screen.StartsWith(command + "\n", StringComparison.Ordinal)).ToArray();
        Assert.True(found.Length >= Math.Max(nth, 1), "no output for " + command);
        return found[nth == 0 ? found.Length - 1 : nth - 1];
    }
}
