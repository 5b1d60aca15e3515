/*
 * Starts the engine from the command line. It sets the invariant culture, applies option pairs,
 * registers the scenes, loads the menu and runs one frame. It then reads commands from standard
 * input until input ends, quit is read, or the engine asks to quit. Each command is echoed with a
 * "> " prefix before it runs, and the exit code is 0, or 2 for an unknown setting.
 */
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
        // The invariant culture is set on every thread, so numbers are read and printed with a
        // dot.
        CultureInfo.DefaultThreadCurrentCulture = CultureInfo.InvariantCulture;
        CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
        // Options come in name and value pairs; a trailing name with no value, or an unknown name,
        // is ignored.
        for (int i = 0; i + 1 < args.Length; i += 2)
        {
            if (args[i] == "--prefs")
            {
                Engine.PrefsPath = args[i + 1];
            }
            else if (args[i] == "--friend")
            {
                // --friend takes two or three colon-separated parts, and the third is empty when
                // absent.
                string[] names = args[i + 1].Split(':');
                Facebook.Unity.FB.AddFriend(names[0], names[1], names.Length > 2 ? names[2] : "");
            }
            else if (args[i] == "--room")
            {
                // Another player's private custom game, as Connector.CreatePrivateRoom makes it, on the server stand-in
                // in the lobby of the region the game connects to first.
                ExitGames.Client.Photon.Hashtable properties = new ExitGames.Client.Photon.Hashtable
                {
                    { "name", args[i + 1] }, { "duration", DefaultSettings.DefaultDuration }, { "gameState", GameState.Lobby }, { "private", true }, { "map", Level.Smalltown }
                };
                Room room = GameServer.Create(GameServer.Lobby(CloudRegionCode.eu, DefaultSettings.Version), args[i + 1], new RoomOptions
                {
                    MaxPlayers = (byte)DefaultSettings.DefaultPlayerAmount,
                    CustomRoomProperties = properties,
                    CustomRoomPropertiesForLobby = new string[] { "name", "map", "duration", "gameState", "private" }
                });
                GameServer.Join(room, new PhotonPlayer(0, false));
            }
            else if (args[i] == "--set")
            {
                // The option is split at the first = only, so a value may itself contain =, and
                // the value is converted to the field's type with the invariant culture.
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
            // Blank lines and lines starting with # are skipped without an echo.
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
                // Only ArgumentException is printed before the loop goes on; any other exception
                // leaves Main.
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
