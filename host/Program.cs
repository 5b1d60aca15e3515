using System;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;
using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// The engine's part: registers the scenes, loads the menu, runs frames and feeds the player's
/// taps and typing, one command a line.
/// </summary>
public static class Program
{
    public static int Main(string[] args)
    {
        CultureInfo.DefaultThreadCurrentCulture = CultureInfo.InvariantCulture;
        CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
        for (int i = 0; i + 1 < args.Length; i += 2)
        {
            if (args[i] == "--prefs")
            {
                Engine.PrefsPath = args[i + 1];
            }
            else if (args[i] == "--set")
            {
                string[] pair = args[i + 1].Split('=', 2);
                FieldInfo field = typeof(DefaultSettings).GetField(pair[0], BindingFlags.Public | BindingFlags.Static);
                if (field == null)
                {
                    Console.WriteLine("no setting " + pair[0]);
                    return 2;
                }
                field.SetValue(null, Convert.ChangeType(pair[1], field.FieldType, CultureInfo.InvariantCulture));
            }
        }
        Scenes.Register();
        SceneManager.LoadScene("Menu");
        Engine.Frame();

        string line;
        while (!Engine.QuitRequested && (line = Console.ReadLine()) != null)
        {
            line = line.Trim();
            if (line.Length == 0 || line.StartsWith("#"))
            {
                continue;
            }
            Console.WriteLine("> " + line);
            if (line == "quit")
            {
                break;
            }
            try
            {
                Commands.Run(line);
            }
            catch (ArgumentException e)
            {
                Console.WriteLine(e.Message);
            }
        }
        return 0;
    }
}
