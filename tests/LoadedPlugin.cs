using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.Threading.Tasks;
using BepInEx;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.SceneManagement;
using Xunit;

namespace DanganronpaVotes.Tests;

// The plug-in's state, its Harmony patches and its scene hook are static, so the classes of this
// collection share one load, and run one after another.
[CollectionDefinition("Plugin")]
public class PluginCollection : ICollectionFixture<LoadedPlugin>
{
}

// Does the loader's part once: an empty plug-in folder but for one track, a release served over
// HTTP on 127.0.0.1 that answers 404 for one other track, then Load() as the loader calls it.
public sealed class LoadedPlugin : IDisposable
{
    public const string PresentTrack = "trial_impostor_tense.wav";
    public const string FailingTrack = "trial_impostor_climax.wav";

    private readonly HttpListener _server = new();
    private readonly StringWriter _log = new();
    private readonly Dictionary<string, byte[]> _release = new();

    public LoadedPlugin()
    {
        Paths.PluginPath = Directory.CreateTempSubdirectory().FullName;
        Directory.CreateDirectory(DanganronpaVotesPlugin.AudioPath);
        File.WriteAllBytes(Path.Combine(DanganronpaVotesPlugin.AudioPath, PresentTrack), Tone());
        foreach (var track in new[] { "trial_calm.wav", "trial_tense.wav", "trial_climax.wav", "trial_impostor_calm.wav" })
            _release[track] = Tone();

        var probe = new TcpListener(IPAddress.Loopback, 0);
        probe.Start();
        int port = ((IPEndPoint)probe.LocalEndpoint).Port;
        probe.Stop();
        _server.Prefixes.Add($"http://127.0.0.1:{port}/");
        _server.Start();
        Task.Run(Serve);
        Environment.SetEnvironmentVariable("DANGANRONPAVOTES_AUDIO_URL", $"http://127.0.0.1:{port}/");

        Console.SetOut(TextWriter.Synchronized(_log));
        GameData.Instance = new GameData();
        SoundManager.Instance = new SoundManager { MusicChannel = new AudioMixerGroup() };
        new DanganronpaVotesPlugin().Load();
        Until(() => Log.Contains($"Could not download {FailingTrack}"));
    }

    public List<string> Requests { get; } = new();

    public string Log => _log.ToString();

    public void Release(string track) => _release[track] = Tone();

    // A new match at the main menu, which resets the per-match state. The local player is the
    // first crewmate, or the first impostor when localImpostor is set.
    public List<GameData.PlayerInfo> NewMatch(int crewmates, int impostors, bool localImpostor = false)
    {
        SceneManager.LoadScene("MainMenu");
        GameData.Instance = new GameData();
        for (int i = 0; i < crewmates + impostors; i++)
            GameData.Instance.AllPlayers.Add(new GameData.PlayerInfo { Role = new RoleBehaviour { IsImpostor = i >= crewmates } });
        PlayerControl.LocalPlayer = new PlayerControl { Data = GameData.Instance.AllPlayers[localImpostor ? crewmates : 0] };
        return GameData.Instance.AllPlayers;
    }

    public static void Frames(float seconds)
    {
        for (float t = 0; t < seconds; t += 1f / 60f) MonoBehaviour.RunFrame(1f / 60f);
    }

    // Runs frames, and gives background work time, until the condition holds.
    public static void Until(Func<bool> condition)
    {
        var clock = Stopwatch.StartNew();
        while (!condition())
        {
            Assert.True(clock.Elapsed < TimeSpan.FromSeconds(10), "timed out");
            MonoBehaviour.RunFrame(1f / 60f);
            Thread.Sleep(5);
        }
    }

    // The clip names of the sources that are playing, found as a Unity program finds them.
    public static string[] Playing() =>
        UnityEngine.Object.FindObjectsOfType<AudioSource>().Where(s => s.isPlaying).Select(s => s.clip.name).OrderBy(n => n).ToArray();

    private static byte[] Tone() =>
        TestWav.Make(16, 1, 8000, TestWav.Pcm16(Enumerable.Range(0, 4000).Select(i => (short)(i % 16 * 1000)).ToArray()));

    private async Task Serve()
    {
        while (_server.IsListening)
        {
            var context = await _server.GetContextAsync();
            string track = context.Request.Url.AbsolutePath.TrimStart('/');
            lock (Requests) Requests.Add(track);
            if (_release.TryGetValue(track, out var data))
                await context.Response.OutputStream.WriteAsync(data);
            else
                context.Response.StatusCode = 404;
            context.Response.Close();
        }
    }

    public void Dispose() => _server.Close();
}
