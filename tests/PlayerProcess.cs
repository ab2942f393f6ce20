using System;
using System.Diagnostics;
using System.IO;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Runs the Player (built beside the tests) as its own process with a command script, the way the game is started.
/// </summary>
static class PlayerProcess
{
    public static string NewDataFolder()
    {
        string folder = Path.Combine(Path.GetTempPath(), "player-test-" + Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(folder);
        return folder;
    }

    /// <summary>
    /// A copy of the game-server stand-in's data file with one settings flag changed, for a run through
    /// FENNEC_SERVER_DATA.
    /// </summary>
    public static string ServerDataWithSetting(string dataFolder, string flag, bool value)
    {
        var data = Newtonsoft.Json.Linq.JObject.Parse(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "stubs", "Fennec", "server.json")));
        data["settings"][flag] = value;
        string path = Path.Combine(dataFolder, "server.json");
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

    /// <summary>The text after the last "> command" line that starts with the given command.</summary>
    public static string After(string output, string command)
    {
        int at = output.LastIndexOf("> " + command, StringComparison.Ordinal);
        Assert.True(at >= 0, "no output for " + command);
        return output.Substring(at);
    }
}
