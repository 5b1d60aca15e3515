using System;
using System.Diagnostics;
using System.IO;

/// <summary>Runs the host as a player would: a fresh process fed commands on standard input.</summary>
public static class HostRun
{
    // The shared ways in: a quick game on Summerville up to its lobby with CPU players, then the early start.
    public const string ToLobby = "wait 1; tap StartButton; tap SummervilleLevelButton; wait 8; ";
    public const string ToRound = ToLobby + "tap LobbyStartGameButton; tap GreenButton; ";
    public const string AsProp = "DEBUG_START_AS_PROP=true";
    // As a prop: behind the Crate at (-6, 0, 6), out of the CPU hunters' sight from their spawns.
    public const string BehindTheCrate = ToRound + "wait 3.5; drag LeftJoystick 60 104 0.4; drag LeftJoystick 104 -60 0.1; ";
    public const string Flash = "  [FlashText(Clone)/Text]";

    public static string Run(string commands, string prefs = null, params string[] args)
    {
        string host = Path.Combine(AppContext.BaseDirectory, "Host.dll");
        ProcessStartInfo start = new ProcessStartInfo("dotnet")
        {
            RedirectStandardInput = true,
            RedirectStandardOutput = true,
            RedirectStandardError = true,
            UseShellExecute = false,
        };
        start.ArgumentList.Add(host);
        start.ArgumentList.Add("--prefs");
        start.ArgumentList.Add(prefs ?? Path.GetTempFileName());
        // The country lookup asks a closed port on this machine, unless a test sets a server of its own.
        start.ArgumentList.Add("--set");
        start.ArgumentList.Add("CountryCodeURL=http://127.0.0.1:1/");
        foreach (string arg in args)
        {
            start.ArgumentList.Add(arg);
        }
        using Process process = Process.Start(start);
        process.StandardInput.Write(commands.Replace("; ", "\n") + "\nquit\n");
        process.StandardInput.Close();
        string output = process.StandardOutput.ReadToEnd() + process.StandardError.ReadToEnd();
        process.WaitForExit();
        return output;
    }

    /// <summary>What each `show` printed, in order, from the first (index 1) on; index 0 is what came before.</summary>
    public static string[] Shows(string output)
    {
        string[] parts = output.Split("> show\n");
        for (int i = 1; i < parts.Length; i++)
        {
            int next = parts[i].IndexOf("\n> ");
            parts[i] = next < 0 ? parts[i] : parts[i].Substring(0, next + 1);
        }
        return parts;
    }
}
