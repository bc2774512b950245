using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;

/// <summary>Runs the host program as a player would: typed commands in, the record out. Each run
/// gets its own folders; <see cref="Again"/> starts the host anew on the same saved data.</summary>
public sealed class HostRun
{
    public readonly string Folder = Path.Combine(Path.GetTempPath(), "game-test-" + Guid.NewGuid().ToString("N"));
    public List<string> Lines = new List<string>();

    public static HostRun Start(params string[] commands) { return new HostRun().Again(commands); }

    public HostRun Prefs(params (string key, object value)[] values)
    {
        Directory.CreateDirectory(Path.Combine(Folder, "persistent"));
        File.WriteAllLines(Path.Combine(Folder, "persistent", "playerprefs.txt"), values.Select(v => v.key + "\t" + v.value));
        return this;
    }

    public HostRun Again(params string[] commands)
    {
        var psi = new ProcessStartInfo("dotnet", Path.Combine(AppContext.BaseDirectory, "Host.dll"))
        {
            RedirectStandardInput = true,
            RedirectStandardOutput = true,
            UseShellExecute = false,
            WorkingDirectory = AppContext.BaseDirectory,
        };
        psi.Environment["GAME_PERSISTENT_DATA_PATH"] = Path.Combine(Folder, "persistent");
        psi.Environment["GAME_STREAMING_ASSETS_PATH"] = Path.Combine(Folder, "StreamingAssets");
        psi.Environment["GAME_DATA_PATH"] = Path.Combine(Folder, "Data");
        psi.Environment["GAME_RANDOM_SEED"] = "7";
        using (Process p = Process.Start(psi))
        {
            foreach (string c in commands) p.StandardInput.WriteLine(c);
            p.StandardInput.Close();
            string output = p.StandardOutput.ReadToEnd();
            p.WaitForExit();
            Lines = output.Split('\n').Select(l => l.TrimEnd('\r')).Where(l => l.Length > 0).ToList();
        }
        return this;
    }

    /// <summary>The lines printed after the command that starts with <paramref name="command"/>
    /// (its last occurrence), up to the next command.</summary>
    public List<string> After(string command)
    {
        int i = Lines.FindLastIndex(l => l.StartsWith("> " + command));
        return Lines.Skip(i + 1).TakeWhile(l => !l.StartsWith("> ")).ToList();
    }

    public bool Has(string line) { return Lines.Contains(line); }

    public string Pref(string key)
    {
        string file = Path.Combine(Folder, "persistent", "playerprefs.txt");
        string line = File.Exists(file) ? File.ReadAllLines(file).FirstOrDefault(l => l.StartsWith(key + "\t")) : null;
        return line == null ? null : line.Substring(key.Length + 1);
    }
}
