using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Reflection;
using System.Threading.Tasks;
using BepInEx;
using BepInEx.Logging;
using BepInEx.Unity.IL2CPP;
using HarmonyLib;
using Il2CppInterop.Runtime.Injection;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace DanganronpaVotes;

[BepInPlugin(PluginGuid, PluginName, PluginVersion)]
public class DanganronpaVotesPlugin : BasePlugin
{
    public const string PluginGuid = "com.example.danganronpavotes";
    public const string PluginName = "DanganronpaVotes";
    public const string PluginVersion = "1.1.0";

    private const float FadeInSeconds = 2f;
    private const float FadeOutSeconds = 1f;
    private const float CrossfadeSeconds = 1.5f;
    private const float TargetVolume = 0.8f;

    private const float MuffledCutoffFrequency = 800f;
    private const float MuffleTransitionSeconds = 0.4f;

    private const int FirstMeetingMarginBonus = 2;

    private static readonly string[] CrewmateTrackFiles =
    {
        "trial_calm.wav",
        "trial_tense.wav",
        "trial_climax.wav",
    };

    private static readonly string[] ImpostorTrackFiles =
    {
        "trial_impostor_calm.wav",
        "trial_impostor_tense.wav",
        "trial_impostor_climax.wav",
    };

    private enum Tier
    {
        Calm = 0,
        Tense = 1,
        Climax = 2,
    }

    private const string MainMenuSceneName = "MainMenu";

    private static AudioSource _sourceA;
    private static AudioSource _sourceB;
    private static DanganronpaVotesRunner _runner;
    private static bool _usingA = true;
    private static string _currentTrackName;
    private static bool _isMuffled;
    private static bool _pendingLocalVoteMuffle;

    // True while a meeting is active (between PlayVoteMusic and StopVoteMusic). Lets the
    // mid-meeting events (a player disconnecting) know whether they have to re-evaluate the
    // music or not.
    private static bool _meetingActive;

    // Whether this is the first meeting of the match and whether any death has been seen yet:
    // a first meeting without deaths starts calm, a first meeting with deaths gets a margin bonus.
    private static bool _isFirstMeetingOfMatch = true;
    private static bool _anyDeathObservedThisMatch;

    // Initial team sizes, recorded at the first meeting of the match.
    private static bool _matchTotalsCaptured;
    private static int _matchTotalImpostors;
    private static int _matchTotalCrewmates;

    // Missing audio files are downloaded from this release into the Audio folder on startup;
    // files already present there are skipped.
    private const string AudioBaseUrl = "https://github.com/GarneNia/dynamicmeetingsaudio/releases/download/audio-v1/";
    private static bool _downloadRunning;

    internal static ManualLogSource Log;

    /// <summary>
    /// Margins of 5 or more are calm, 3 to 4 are tense, and 2 or less (including negatives) are
    /// climax. The tier value doubles as the index into the track arrays, so its order has to match
    /// the file order.
    /// </summary>
    private static Tier BaseTierForMargin(int margin)
    {
        if (margin >= 5) return Tier.Calm;
        if (margin >= 3) return Tier.Tense;
        return Tier.Climax;
    }

    public static bool IsLocalPlayerImpostor()
    {
        var player = PlayerControl.LocalPlayer;
        if (player == null || player.Data == null || player.Data.Role == null) return false;
        return player.Data.Role.IsImpostor;
    }

    public static bool IsLocalPlayerGhost()
    {
        var player = PlayerControl.LocalPlayer;
        if (player == null || player.Data == null) return false;
        return player.Data.IsDead;
    }

    public static (int aliveImpostors, int aliveCrewmates, int totalImpostors, int totalCrewmates) CountRoles()
    {
        int aliveImpostors = 0;
        int aliveCrewmates = 0;
        int totalImpostors = 0;
        int totalCrewmates = 0;

        foreach (var info in GameData.Instance.AllPlayers)
        {
            // Disconnected players are left out of both the alive counts and the totals. A player
            // with no role yet counts as a crewmate.
            if (info.Disconnected) continue;

            bool isImpostor = info.Role != null && info.Role.IsImpostor;
            if (isImpostor)
            {
                totalImpostors++;
                if (!info.IsDead) aliveImpostors++;
            }
            else
            {
                totalCrewmates++;
                if (!info.IsDead) aliveCrewmates++;
            }
        }

        return (aliveImpostors, aliveCrewmates, totalImpostors, totalCrewmates);
    }

    public static string PickTrackForVote(int aliveImpostors, int aliveCrewmates, int totalImpostors, bool isLocalImpostor, bool forceCalmBase = false, int marginBonus = 0)
    {
        // The margin is crewmates minus impostors alive, and the bonus only shifts the
        // crewmate-side tier. Example: 5 crewmates and 2 impostors alive give a margin of 3, which
        // is tense; with a first-meeting bonus of 2 it becomes 5, which is calm. The impostor
        // rules below still read the raw margin.
        int margin = aliveCrewmates - aliveImpostors;
        Tier baseTier = forceCalmBase ? Tier.Calm : BaseTierForMargin(margin + marginBonus);
        if (!isLocalImpostor) return CrewmateTrackFiles[(int)baseTier];

        // Impostor tiers only apply with two or more impostors at match start; a lone impostor
        // hears the same tier a crewmate would. A margin of 1 or less is always climax. When only
        // one impostor is left alive, the tier goes up one step, capped at climax. Otherwise it is
        // capped at tense, so a comfortable impostor team never hears the climax track.
        Tier tier;
        if (totalImpostors <= 1)
            tier = baseTier;
        else if (margin <= 1)
            tier = Tier.Climax;
        else if (aliveImpostors <= 1)
            tier = (Tier)Math.Min((int)Tier.Climax, (int)baseTier + 1);
        else
            tier = (Tier)Math.Min((int)Tier.Tense, (int)baseTier);

        return ImpostorTrackFiles[(int)tier];
    }

    public static string BasePath
    {
        get
        {
            if (Application.platform == RuntimePlatform.Android)
            {
                // On Android the plugin folder comes from this environment variable when it is
                // set; otherwise the BepInEx plugin path is used.
                string dataPath = Environment.GetEnvironmentVariable("STAR_DATA_PATH");
                if (!string.IsNullOrEmpty(dataPath)) return dataPath + "/" + PluginName;
            }
            return Path.Combine(Paths.PluginPath, PluginName);
        }
    }

    public static string AudioPath => Path.Combine(BasePath, "Audio");

    internal static void EnsureAudioFilesDownloaded()
    {
        // Stops a second call from starting overlapping downloads of the same files while one is
        // still running.
        if (_downloadRunning) return;

        try
        {
            Directory.CreateDirectory(AudioPath);
        }
        catch (Exception ex)
        {
            Log.LogError($"Could not create the audio folder '{AudioPath}': {ex.Message}");
            return;
        }

        var missing = new List<string>();
        foreach (var file in CrewmateTrackFiles)
            if (!File.Exists(Path.Combine(AudioPath, file))) missing.Add(file);
        foreach (var file in ImpostorTrackFiles)
            if (!File.Exists(Path.Combine(AudioPath, file))) missing.Add(file);
        if (missing.Count == 0) return;

        // This environment variable, when set, points the download at another copy of the release.
        string baseUrl = Environment.GetEnvironmentVariable("DANGANRONPAVOTES_AUDIO_URL");
        if (string.IsNullOrEmpty(baseUrl)) baseUrl = AudioBaseUrl;

        _downloadRunning = true;
        Log.LogInfo($"{missing.Count} audio files are missing, downloading from {baseUrl} ...");

        Task.Run(async () =>
        {
            try
            {
                using var http = new HttpClient { Timeout = TimeSpan.FromMinutes(2) };
                // Files are fetched one after another. A failure only skips that file; the rest
                // are still tried, and the missing ones are tried again on the next call.
                foreach (var file in missing)
                {
                    string dest = Path.Combine(AudioPath, file);
                    string tmp = dest + ".part";
                    try
                    {
                        // Each file is written to a ".part" file and then moved into place. An
                        // interrupted download therefore never leaves a truncated wav under the
                        // real name, which the existence check would otherwise skip forever.
                        byte[] data = await http.GetByteArrayAsync(baseUrl + file);
                        File.WriteAllBytes(tmp, data);
                        if (File.Exists(dest)) File.Delete(dest);
                        File.Move(tmp, dest);
                        Log.LogInfo($"Downloaded: {file}");
                    }
                    catch (Exception ex)
                    {
                        Log.LogError($"Could not download {file}: {ex.Message}");
                        try
                        {
                            if (File.Exists(tmp)) File.Delete(tmp);
                        }
                        catch
                        {
                        }
                    }
                }
            }
            finally
            {
                // Cleared even if the loop throws, so a later call can start a new download.
                _downloadRunning = false;
            }
        });
    }

    public override void Load()
    {
        Log = base.Log;

        ClassInjector.RegisterTypeInIl2Cpp<DanganronpaVotesRunner>();

        var harmony = new Harmony(PluginGuid);
        harmony.PatchAll(Assembly.GetExecutingAssembly());

        // Safety net for when the player comes back to the menu: the scene change always fires,
        // so this guarantees the music stops.
        SceneManager.activeSceneChanged += (Action<Scene, Scene>)OnActiveSceneChanged;

        EnsureAudioFilesDownloaded();

        Log.LogInfo($"{PluginName} loaded successfully (IL2CPP).");
    }

    private static void OnActiveSceneChanged(Scene oldScene, Scene newScene)
    {
        if (newScene.name == MainMenuSceneName)
        {
            Log.LogInfo("Returned to the main menu, stopping the music immediately.");
            StopVoteMusicImmediate();
        }
    }

    private static void EnsureAudioSetup()
    {
        // The sources live on a DontDestroyOnLoad object. If Unity destroyed it, the null checks
        // fail and everything, including the runner, is rebuilt.
        if (_sourceA != null && _sourceB != null) return;

        var go = new GameObject("DanganronpaVotesAudio");
        UnityEngine.Object.DontDestroyOnLoad(go);

        _sourceA = go.AddComponent<AudioSource>();
        _sourceA.playOnAwake = false;
        _sourceA.loop        = true;
        _sourceA.volume      = 0f;

        _sourceB = go.AddComponent<AudioSource>();
        _sourceB.playOnAwake = false;
        _sourceB.loop        = true;
        _sourceB.volume      = 0f;

        // The null check on SoundManager.Instance keeps this working when the SoundManager
        // instance is gone and Instance returns null.
        try
        {
            var musicMixer = SoundManager.Instance != null ? SoundManager.Instance.MusicChannel : null;
            if (musicMixer != null)
            {
                _sourceA.outputAudioMixerGroup = musicMixer;
                _sourceB.outputAudioMixerGroup = musicMixer;
                Log.LogInfo("AudioSources routed to the game's music channel: the volume slider now affects them.");
            }
            else
            {
                Log.LogWarning("SoundManager.Instance.MusicChannel is null; the mod's music will not follow the game's volume slider.");
            }
        }
        catch (Exception ex)
        {
            Log.LogError($"Could not route to the music channel: {ex}");
        }

        // Fresh sources: the playing track starts out on source A.
        _usingA = true;

        // The runner is added to the same object, so it is recreated together with the sources.
        _runner = go.AddComponent<DanganronpaVotesRunner>();
        Log.LogInfo("Audio object (re)created.");
    }

    public static void PlayVoteMusic()
    {
        EnsureAudioSetup();
        _meetingActive = true;
        // Reset each meeting: the "muffle" markers from the previous one don't carry over.
        _pendingLocalVoteMuffle = false;
        UpdateVoteMusic("Voting started");
    }

    private static readonly Dictionary<string, AudioClip> _cleanClipCache = new();                  // "file name" -> clean clip
    private static readonly Dictionary<string, AudioClip> _muffledClipCache = new();                 // "file name" -> already muffled clip
    private static readonly Dictionary<string, Task<float[]>> _pendingMuffleTasks = new();          // "file name" -> in-progress muffle job
    private static readonly Dictionary<string, (int channels, int sampleRate)> _pendingMuffleInfo = new();

    private static AudioClip GetOrLoadCleanClip(string track)
    {
        if (_cleanClipCache.TryGetValue(track, out var cached))
        {
            if (cached != null) return cached;

            // The cached clip was released by Unity (its native object is gone): drop it and
            // reload it from disk.
            _cleanClipCache.Remove(track);
            Log.LogInfo($"The cached clean clip for '{track}' is no longer valid (released by Unity); reloading from disk.");
        }

        string path = Path.Combine(AudioPath, track);
        if (!File.Exists(path))
        {
            Log.LogWarning($"Audio file not found: {path}");
            return null;
        }

        try
        {
            byte[] data = File.ReadAllBytes(path);
            if (!WavUtility.TryParse(data, out var samples, out int channels, out int sampleRate))
            {
                Log.LogError($"Could not decode the wav (unsupported format): {path}");
                return null;
            }

            var clip = WavUtility.CreateClip(track, samples, channels, sampleRate);
            _cleanClipCache[track] = clip;

            // The muffled version is queued right after the clean clip loads, so it is usually
            // ready before the player votes.
            EnsureMuffledClipQueued(track, samples, channels, sampleRate);
            return clip;
        }
        catch (Exception ex)
        {
            Log.LogError($"Error loading audio: {ex}");
            return null;
        }
    }

    // Processes the low-pass filter in a background thread so loading a track doesn't stall the
    // game. ApplyLowPass only reads the source samples to compute a new array, so running it
    // outside the main thread is safe; building the AudioClip (which IS engine code) still has
    // to happen on the main thread with the result of the task, see PollPendingMuffleClips.
    private static void EnsureMuffledClipQueued(string track, float[] samples, int channels, int sampleRate)
    {
        if (_muffledClipCache.TryGetValue(track, out var cached))
        {
            // Same as for the clean clips: a cached clip that Unity released is dropped so it
            // gets generated again.
            if (cached != null) return;
            _muffledClipCache.Remove(track);
        }
        // Only one filter job runs per track at a time; the samples array is shared with the job,
        // which only reads it.
        if (_pendingMuffleTasks.ContainsKey(track)) return;

        _pendingMuffleInfo[track] = (channels, sampleRate);
        _pendingMuffleTasks[track] = Task.Run(() => WavUtility.ApplyLowPass(samples, channels, sampleRate, MuffledCutoffFrequency));
    }

    // Runs each frame from DanganronpaVotesRunner.Update: pulls in the muffled versions that have
    // finished processing (generating the clip is engine code and has to run back on the main thread).
    internal static void PollPendingMuffleClips()
    {
        if (_pendingMuffleTasks.Count == 0) return;

        List<string> completed = null;
        foreach (var kvp in _pendingMuffleTasks)
        {
            if (kvp.Value.IsCompleted) (completed ??= new List<string>()).Add(kvp.Key);
        }
        if (completed == null) return;

        foreach (var track in completed)
        {
            // Completed keys were collected first because the dictionaries cannot be changed while
            // they are being enumerated.
            var task = _pendingMuffleTasks[track];
            _pendingMuffleTasks.Remove(track);
            var (channels, sampleRate) = _pendingMuffleInfo[track];
            _pendingMuffleInfo.Remove(track);

            if (task.IsFaulted)
            {
                Log.LogError($"Error generating the muffled version of '{track}': {task.Exception}");
                continue;
            }

            var muffledClip = WavUtility.CreateClip(track + "_muffled", task.Result, channels, sampleRate);
            _muffledClipCache[track] = muffledClip;
            Log.LogInfo($"Muffled version of '{track}' is ready.");

            // If the player is a ghost or cast a vote while this was being processed, and the
            // music is still on the same track, switch to the muffled version now. If the track
            // has changed in the meantime, the muffled version gets reused later from the cache.
            bool localIsGhost = IsLocalPlayerGhost();
            if (track == _currentTrackName && !_isMuffled && (localIsGhost || _pendingLocalVoteMuffle) && TryApplyMuffle())
            {
                // Cleared only when the muffle actually went through, so a vote that is still
                // pending keeps waiting for a later clip.
                _pendingLocalVoteMuffle = false;
                Log.LogInfo(localIsGhost
                    ? "You are a ghost: music muffled as soon as it finished processing."
                    : "Pending vote: music muffled as soon as it finished processing (the vote came in late).");
            }
        }
    }

    private static void NormalizeAudioState()
    {
        if (_runner == null || _sourceA == null || _sourceB == null) return;

        _runner.CancelFade();
        // With no fade left to finish, a playing active source is set straight to full volume.
        if (ActiveSource.isPlaying) ActiveSource.volume = TargetVolume;
        if (InactiveSource.isPlaying) _runner.StopAndSilenceImmediate(InactiveSource);
    }

    // "_usingA" tracks which of the two sources ("A" or "B") holds the track that's playing: the
    // one being switched to always uses the other so the transition isn't abrupt.
    private static AudioSource ActiveSource => _usingA ? _sourceA : _sourceB;
    private static AudioSource InactiveSource => _usingA ? _sourceB : _sourceA;

    // Starts the muffled version of the current track on the source that isn't playing, at the
    // same position, and crossfades over to it.
    private static bool TryApplyMuffle()
    {
        if (_runner == null || _currentTrackName == null) return false;              // nothing playing yet

        // Settle any fade in progress first, so isPlaying reflects the audio actually heard.
        NormalizeAudioState();

        if (ActiveSource == null || !ActiveSource.isPlaying) return false;           // genuinely nothing audible.
        if (_isMuffled) return false;                                                 // already muffled

        if (!_muffledClipCache.TryGetValue(_currentTrackName, out var muffled)) return false; // not processed yet
        if (muffled == null)
        {
            // Unity released the muffled clip: drop the stale entry.
            _muffledClipCache.Remove(_currentTrackName);
            return false;
        }

        var current = ActiveSource;
        var incoming = InactiveSource;
        incoming.clip = muffled;
        // The muffled clip is started at the same playback position so the switch sounds like a
        // filter rather than a restart. The modulo keeps the time inside the clip if the lengths
        // differ.
        incoming.time = current.time % muffled.length;
        incoming.volume = 0f;
        incoming.Play();
        _runner.StartCrossfade(current, incoming, MuffleTransitionSeconds, TargetVolume);
        // Flipped only after the crossfade has been started, so ActiveSource names the source now
        // fading in.
        _usingA = !_usingA;

        _isMuffled = true;
        return true;
    }

    public static void OnLocalVoteCast()
    {
        Log.LogInfo("OnLocalVoteCast() called.");

        // A ghost can't vote either: their music goes muffled as soon as the voting starts
        // (UpdateVoteMusic), not when a command like this would come in.
        if (IsLocalPlayerGhost()) return;

        // If muffling can't happen now, the vote is remembered as pending; PollPendingMuffleClips
        // switches to the muffled version as soon as it is ready.
        if (!TryApplyMuffle())
        {
            _pendingLocalVoteMuffle = true;
            Log.LogInfo($"OnLocalVoteCast: not applied yet (runner/track is null, nothing playing, already muffled, or the muffled version of '{_currentTrackName}' is not ready yet); it stays pending and will be applied once ready.");
        }
        else
        {
            Log.LogInfo("Vote cast: muffling the music.");
        }
    }

    // A player leaving during a meeting changes the counts, so the tension level is recalculated.
    public static void OnPlayerLeft()
    {
        if (_sourceA == null || _sourceB == null) return;
        if (!_meetingActive) return;

        Log.LogInfo("A player left the game, recalculating the tension level.");
        // A local vote's muffle carries over to a new track that the recalculation switches to.
        _pendingLocalVoteMuffle |= _isMuffled;
        UpdateVoteMusic("Recalculation after a player left");
    }

    private static void UpdateVoteMusic(string reason)
    {
        // The counts skip disconnected players. The match totals below are frozen at the first
        // meeting, so the impostor rule compares against the starting impostor count, not the
        // count after someone leaves.
        var (aliveImpostors, aliveCrewmates, totalImpostors, totalCrewmates) = CountRoles();
        int margin = aliveCrewmates - aliveImpostors;

        // The initial team sizes are recorded once per match, at the first meeting.
        if (!_matchTotalsCaptured)
        {
            _matchTotalImpostors = totalImpostors;
            _matchTotalCrewmates = totalCrewmates;
            _matchTotalsCaptured = true;
            Log.LogInfo($"Match snapshot set: {_matchTotalImpostors} initial impostors / {_matchTotalCrewmates} initial crewmates.");
        }

        // Fewer alive players than connected ones means somebody has died; a player who left is
        // in neither count, so a disconnect is not taken for a death.
        if (aliveCrewmates < totalCrewmates || aliveImpostors < totalImpostors)
            _anyDeathObservedThisMatch = true;
        bool firstVoteWithoutDeaths = _isFirstMeetingOfMatch && !_anyDeathObservedThisMatch;

        // A first meeting without deaths starts from the calm tier; a first meeting that already
        // has deaths gets a bonus added to the margin instead.
        int firstVoteBonus = _isFirstMeetingOfMatch && _anyDeathObservedThisMatch ? FirstMeetingMarginBonus : 0;
        bool localIsImpostor = IsLocalPlayerImpostor();

        // The match-start impostor total is passed in, not the current one.
        string wantedTrack = PickTrackForVote(aliveImpostors, aliveCrewmates, _matchTotalImpostors, localIsImpostor, firstVoteWithoutDeaths, firstVoteBonus);
        Log.LogInfo($"[{reason}] Alive impostors: {aliveImpostors} (of {_matchTotalImpostors} initial) | Alive crewmates: {aliveCrewmates} (of {_matchTotalCrewmates} initial) | Margin: {margin} | First vote without deaths: {firstVoteWithoutDeaths} | First-vote bonus: {firstVoteBonus} -> role: {(localIsImpostor ? "Impostor" : "Crewmate")} -> track: {wantedTrack}");
        SwitchToTrack(wantedTrack);

        // If the local player is already a ghost when the meeting starts, the music goes muffled
        // right away, same as if they'd just cast a vote (or as soon as the muffled version is ready).
        // A vote still pending, or carried over from the track before, is applied the same way.
        if ((IsLocalPlayerGhost() || _pendingLocalVoteMuffle) && TryApplyMuffle())
        {
            _pendingLocalVoteMuffle = false;
            Log.LogInfo(IsLocalPlayerGhost() ? "You are a ghost: music muffled from the start of the voting." : "Pending vote: music muffled on the new track.");
        }
    }

    private static void SwitchToTrack(string track)
    {
        NormalizeAudioState();

        bool isPlaying = ActiveSource.isPlaying;
        // Re-evaluating with the same result leaves the music alone, so a recalculation after a
        // player leaves does not restart the track. A track that was muffled stays muffled.
        if (isPlaying && _currentTrackName == track) return;   // already playing exactly this track

        var incomingClip = GetOrLoadCleanClip(track);
        if (incomingClip == null) return;

        if (!isPlaying)
        {
            ActiveSource.clip = incomingClip;
            ActiveSource.volume = 0f;
            ActiveSource.Play();
            _runner.StartFadeIn(ActiveSource, FadeInSeconds, TargetVolume);
        }
        else
        {
            var current = ActiveSource;
            var incoming = InactiveSource;
            incoming.clip = incomingClip;
            incoming.volume = 0f;
            incoming.Play();
            _runner.StartCrossfade(current, incoming, CrossfadeSeconds, TargetVolume);
            // Same flip as in TryApplyMuffle: once the crossfade begins, the incoming source
            // becomes the active one.
            _usingA = !_usingA;
        }

        _currentTrackName = track;
        // A newly switched track always starts clean. A ghost or a voter is muffled again by
        // UpdateVoteMusic, or by PollPendingMuffleClips once the muffled clip is ready.
        _isMuffled = false;
    }

    public static void StopVoteMusic()
    {
        if (_sourceA == null || _sourceB == null) return;   // audio was never set up

        _meetingActive = false;
        _pendingLocalVoteMuffle = false;
        // Once a meeting has ended, the following ones are no longer the first of the match.
        _isFirstMeetingOfMatch = false;

        // Only the audible source fades out; the other is cut at once, so no stray track keeps
        // looping after the meeting.
        if (ActiveSource.isPlaying) _runner.StartFadeOut(ActiveSource, FadeOutSeconds);
        if (InactiveSource.isPlaying) _runner.StopAndSilenceImmediate(InactiveSource);
    }

    // Stops everything outright, without fading out (used when returning to the main menu).
    public static void StopVoteMusicImmediate()
    {
        if (_sourceA == null || _sourceB == null) return;

        _meetingActive = false;
        _pendingLocalVoteMuffle = false;

        // CancelFade runs first so a running fade cannot raise a volume again after the sources
        // have been silenced.
        _runner?.CancelFade();
        _runner?.StopAndSilenceImmediate(_sourceA);
        _runner?.StopAndSilenceImmediate(_sourceB);
        _currentTrackName = null;
        _isMuffled = false;

        // Back at the main menu the match is over: reset the per-match state.
        _isFirstMeetingOfMatch = true;
        _anyDeathObservedThisMatch = false;
        _matchTotalsCaptured = false;
        _matchTotalImpostors = 0;
        _matchTotalCrewmates = 0;
    }
}
