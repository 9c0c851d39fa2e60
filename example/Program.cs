/*
 * Reads commands from standard input, one per line, and turns each into a call on the game's own
 * objects, so the loaded plug-in reacts as it would in a match. After every accepted command it
 * prints each audio source it can find. The plug-in folder, GameData and SoundManager are set up
 * before Load is called. The players dictionary holds the same PlayerInfo objects as
 * GameData.AllPlayers, so later commands change what the game sees.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Threading;
using BepInEx;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.SceneManagement;

namespace DanganronpaVotes.Example;

// The host's part: loads the plug-in as the BepInEx loader would, then plays a match from commands
// on standard input. Every event reaches the plug-in through the game's methods, which the
// plug-in's Harmony patches hook.
public static class Program
{
    /// <summary>
    /// Printed for any line whose command is unknown or whose arguments fail the case guards below.
    /// </summary>
    private const string Usage = "commands: player NAME crew|impostor [local] | die NAME | leave NAME | meeting | vote | results | close | menu | wait SECONDS";

    public static int Main(string[] args)
    {
        // Exactly one argument, the plug-in folder, is required; any other count exits with code
        // 2.
        if (args.Length != 1)
        {
            Console.WriteLine("usage: ExampleHost PLUGINS_FOLDER");
            return 2;
        }

        Paths.PluginPath = args[0];
        GameData.Instance = new GameData();
        SoundManager.Instance = new SoundManager { MusicChannel = new AudioMixerGroup() };
        new DanganronpaVotesPlugin().Load();

        // Maps each name to its PlayerInfo so that later die and leave commands can change that
        // player's flags.
        var players = new Dictionary<string, GameData.PlayerInfo>();
        var client = new AmongUsClient();
        // A MeetingHud exists from the start, so results or close given before any meeting still
        // have an object to call on.
        var meeting = new MeetingHud();
        string line;
        while ((line = Console.ReadLine()) != null)
        {
            string[] words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
            if (words.Length == 0) continue;
            switch (words[0])
            {
                // For example, "player Ann impostor local" adds an impostor and makes her the
                // local player. Reusing a name replaces the dictionary entry but adds a second
                // entry to AllPlayers.
                case "player" when words.Length >= 3 && (words[2] == "crew" || words[2] == "impostor"):
                    var info = new GameData.PlayerInfo { Role = new RoleBehaviour { IsImpostor = words[2] == "impostor" } };
                    players[words[1]] = info;
                    GameData.Instance.AllPlayers.Add(info);
                    if (words.Length > 3 && words[3] == "local") PlayerControl.LocalPlayer = new PlayerControl { Data = info };
                    break;
                case "die" when words.Length == 2 && players.ContainsKey(words[1]):
                    players[words[1]].IsDead = true;
                    break;
                // The Disconnected flag is set before the client is told, so the player already
                // shows as gone when OnPlayerLeft runs.
                case "leave" when words.Length == 2 && players.ContainsKey(words[1]):
                    players[words[1]].Disconnected = true;
                    client.OnPlayerLeft();
                    break;
                case "meeting":
                    // Each meeting gets a new MeetingHud, and later results and close commands act
                    // on it.
                    meeting = new MeetingHud();
                    meeting.Start();
                    break;
                case "vote":
                    new PlayerVoteArea().VoteForMe();
                    break;
                case "results":
                    meeting.VotingComplete();
                    break;
                case "close":
                    meeting.Close();
                    break;
                case "menu":
                    SceneManager.LoadScene("MainMenu");
                    break;
                // The invariant culture makes "0.5" parse the same way under any locale; 0.5
                // seconds gives frames 0 to 29, so 30 frames.
                case "wait" when words.Length == 2 && float.TryParse(words[1], NumberStyles.Float, CultureInfo.InvariantCulture, out float seconds):
                    // Frames of 1/60 s in real time, so background work finishes as it would in the game.
                    for (int frame = 0; frame < seconds * 60; frame++)
                    {
                        MonoBehaviour.RunFrame(1f / 60f);
                        // Integer division makes this 16 ms, so each step runs slightly faster
                        // than real time.
                        Thread.Sleep(1000 / 60);
                    }
                    break;
                default:
                    Console.WriteLine(Usage);
                    // Skips the source listing, so a rejected command prints only the usage text.
                    continue;
            }
            PrintSources();
        }
        return 0;
    }

    private static void PrintSources()
    {
        var sources = UnityEngine.Object.FindObjectsOfType<AudioSource>();
        // An empty result still prints a line, so every accepted command produces output.
        if (sources.Length == 0) Console.WriteLine("no audio sources yet");
        for (int i = 0; i < sources.Length; i++)
        {
            var source = sources[i];
            Console.WriteLine(string.Format(CultureInfo.InvariantCulture, "source {0}: {1,-30} volume {2:0.00} {3}",
                i + 1, source.clip?.name ?? "(no clip)", source.volume, source.isPlaying ? "playing" : "stopped"));
        }
    }
}
