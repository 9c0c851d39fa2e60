using System.Linq;
using HarmonyLib;
using UnityEngine;
using Xunit;
using static DanganronpaVotes.Tests.LoadedPlugin;

namespace DanganronpaVotes.Tests;

// Each job from the loaded plug-in, through the game's methods and the Harmony patches on them.
[Collection("Plugin")]
public class JobTests
{
    private readonly LoadedPlugin _plugin;

    public JobTests(LoadedPlugin plugin)
    {
        _plugin = plugin;
    }

    private static AudioSource Heard() => Assert.Single(Object.FindObjectsOfType<AudioSource>(), s => s.isPlaying);

    [Fact]
    public void LoadPatchesTheFiveGameMethods()
    {
        Assert.Contains("DanganronpaVotes loaded successfully (IL2CPP).", _plugin.Log);
        var patched = new Harmony(DanganronpaVotesPlugin.PluginGuid).GetPatchedMethods().Select(m => m.DeclaringType.Name + "." + m.Name);
        Assert.Equal(new[] { "AmongUsClient.OnPlayerLeft", "MeetingHud.Close", "MeetingHud.Start", "MeetingHud.VotingComplete", "PlayerVoteArea.VoteForMe" }, patched.OrderBy(n => n));
    }

    [Fact]
    public void FirstMeetingFadesInCalmAndDeathsGiveTheMarginBonus()
    {
        _plugin.NewMatch(crewmates: 4, impostors: 2);
        new MeetingHud().Start();
        var source = Heard();
        Assert.Equal(("trial_calm.wav", SoundManager.Instance.MusicChannel), (source.clip.name, source.outputAudioMixerGroup));
        Assert.True(source.volume < 0.1f);
        Frames(2f);
        Assert.Equal(0.8f, source.volume);

        // 3 crewmates and 2 impostors alive: a margin of 1 is climax, with the bonus of 2 it is tense.
        _plugin.NewMatch(crewmates: 4, impostors: 2)[1].IsDead = true;
        new MeetingHud().Start();
        Assert.Equal("trial_tense.wav", Heard().clip.name);
    }

    [Fact]
    public void VoteCrossfadesToTheMuffledTrackWhenItIsReady()
    {
        // Only this test plays trial_impostor_calm.wav, so its muffled clip is not ready at the first vote.
        _plugin.NewMatch(crewmates: 4, impostors: 2, localImpostor: true);
        new MeetingHud().Start();
        new PlayerVoteArea().VoteForMe();
        Assert.Equal(new[] { "trial_impostor_calm.wav" }, Playing());
        Until(() => Playing().SequenceEqual(new[] { "trial_impostor_calm.wav_muffled" }));
        Frames(0.5f);
        Assert.Equal(0.8f, Heard().volume);

        // Now that it is ready, a vote crossfades at once.
        _plugin.NewMatch(crewmates: 4, impostors: 2, localImpostor: true);
        new MeetingHud().Start();
        Frames(2f);
        new PlayerVoteArea().VoteForMe();
        Assert.Equal(new[] { "trial_impostor_calm.wav", "trial_impostor_calm.wav_muffled" }, Playing());
        Frames(0.5f);
        Assert.Equal(new[] { "trial_impostor_calm.wav_muffled" }, Playing());
    }

    [Fact]
    public void AGhostHearsTheMuffledTrackAndItsVoteChangesNothing()
    {
        _plugin.NewMatch(crewmates: 4, impostors: 2)[0].IsDead = true;
        new MeetingHud().Start();
        Until(() => Playing().Contains("trial_tense.wav_muffled"));

        // A vote during the crossfade to the muffled track leaves it running.
        new PlayerVoteArea().VoteForMe();
        Assert.Equal(new[] { "trial_tense.wav", "trial_tense.wav_muffled" }, Playing());
        Frames(1f);
        var source = Heard();
        Assert.Equal(("trial_tense.wav_muffled", 0.8f), (source.clip.name, source.volume));
    }

    [Fact]
    public void APlayerLeavingReevaluatesTheTrackDuringAMeetingOnly()
    {
        var players = _plugin.NewMatch(crewmates: 4, impostors: 2);
        players[3].IsDead = true;
        var client = new AmongUsClient();
        new MeetingHud().Start();
        Frames(2f);

        // 2 crewmates and 2 impostors are left: climax, even with the first meeting's bonus.
        players[1].Disconnected = true;
        client.OnPlayerLeft();
        Assert.Equal(new[] { "trial_climax.wav", "trial_tense.wav" }, Playing());
        Frames(2f);
        new PlayerVoteArea().VoteForMe();
        Until(() => Playing().SequenceEqual(new[] { "trial_climax.wav_muffled" }));

        // 1 crewmate and 2 impostors: still climax, so the muffled track plays on.
        players[2].Disconnected = true;
        client.OnPlayerLeft();
        Assert.Equal(new[] { "trial_climax.wav_muffled" }, Playing());

        var meeting = new MeetingHud();
        meeting.Close();
        Frames(1.5f);
        players[5].Disconnected = true;
        client.OnPlayerLeft();
        Assert.Empty(Playing());
    }

    [Fact]
    public void ResultsAndCloseFadeOutAndLaterMeetingsAreNotTheFirst()
    {
        _plugin.NewMatch(crewmates: 4, impostors: 2);
        var meeting = new MeetingHud();
        meeting.Start();
        Frames(2f);
        new PlayerVoteArea().VoteForMe();
        Until(() => Playing().Length == 2);

        // Results during the crossfade to the muffled track: it fades out, the clean one is cut.
        meeting.VotingComplete();
        Assert.Equal(new[] { "trial_calm.wav_muffled" }, Playing());
        Assert.True(Heard().volume > 0f);
        Frames(1.1f);
        Assert.Empty(Playing());

        // The same margin of 2 is climax once the first meeting is over.
        meeting = new MeetingHud();
        meeting.Start();
        Assert.Equal("trial_climax.wav", Heard().clip.name);
        Frames(2f);
        meeting.Close();
        Frames(1.1f);
        Assert.Empty(Playing());
        Assert.All(Object.FindObjectsOfType<AudioSource>(), s => Assert.Equal(0f, s.volume));
    }

    [Fact]
    public void TheMainMenuStopsAtOnceAndStartsANewMatch()
    {
        _plugin.NewMatch(crewmates: 4, impostors: 2);
        var meeting = new MeetingHud();
        meeting.Start();
        meeting.VotingComplete();
        meeting.Start();
        Frames(0.5f);

        UnityEngine.SceneManagement.SceneManager.LoadScene("MainMenu");
        Assert.Empty(Playing());
        Assert.All(Object.FindObjectsOfType<AudioSource>(), s => Assert.Equal(0f, s.volume));

        new MeetingHud().Start();
        Assert.Equal("trial_calm.wav", Heard().clip.name);
    }
}
