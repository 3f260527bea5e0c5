using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Text.Json;

/// <summary>Runs the host as a user does: a command script on standard input, a fresh
/// persistent-data folder, and what it printed.</summary>
public class HostRun
{
    public readonly string DataDir;
    public readonly Dictionary<string, string> Env = new Dictionary<string, string>
    {
        ["LC_ALL"] = "en_US.UTF-8",
        // No run leaves this machine: the ads server address points at a closed local port.
        ["UNITY_URL_MAP"] = "https://ads-api.example/v1=http://127.0.0.1:9/v1",
    };

    public HostRun(string cache = null)
    {
        DataDir = Path.Combine(Path.GetTempPath(), "hostrun-" + Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(DataDir);
        if (cache != null) File.WriteAllText(PrefsFile, JsonSerializer.Serialize(new Dictionary<string, string> { ["Cache_1.2"] = cache }));
    }

    public string PrefsFile => Path.Combine(DataDir, "PlayerPrefs.json");

    /// <summary>The saved progress (CacheInfo as JSON).</summary>
    public JsonElement Cache => JsonDocument.Parse(JsonDocument.Parse(File.ReadAllText(PrefsFile)).RootElement.GetProperty("Cache_1.2").GetString()).RootElement;

    public string Run(string script, string args = "")
    {
        var psi = new ProcessStartInfo("dotnet", "\"" + Path.Combine(AppContext.BaseDirectory, "Host.dll") + "\" " + args)
        {
            RedirectStandardInput = true,
            RedirectStandardOutput = true,
            RedirectStandardError = true,
            UseShellExecute = false,
        };
        psi.Environment["UNITY_PERSISTENT_DATA_PATH"] = DataDir;
        foreach (var kv in Env) psi.Environment[kv.Key] = kv.Value;
        using var p = Process.Start(psi);
        var stderr = p.StandardError.ReadToEndAsync();
        p.StandardInput.Write(script.Replace(";", "\n") + "\nquit\n");
        p.StandardInput.Close();
        var output = p.StandardOutput.ReadToEnd();
        if (!p.WaitForExit(120000)) p.Kill();
        return output + stderr.Result;
    }

    /// <summary>The lines a `screen` command printed, up to the next command.</summary>
    public static string LastScreen(string output)
    {
        var at = output.LastIndexOf("> screen");
        var end = output.IndexOf("\n> ", at + 1);
        return end < 0 ? output.Substring(at) : output.Substring(at, end - at);
    }
}
