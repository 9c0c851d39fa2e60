/*
 * Checks on the shared loaded plug-in that Load fetched the missing tracks and left the present
 * one alone. It also checks that the track the release lacked was logged as an error and left
 * neither a file nor a .part file. Once that track is released, later calls must ask for it and
 * for nothing else.
 */
using System.IO;
using System.Linq;
using Xunit;

namespace DanganronpaVotes.Tests;

[Collection("Plugin")]
public class DownloadTests
{
    private readonly LoadedPlugin _plugin;

    public DownloadTests(LoadedPlugin plugin)
    {
        _plugin = plugin;
    }

    [Fact]
    public void LoadFetchesTheMissingTracksAndRetriesAFailedOne()
    {
        string audio = DanganronpaVotesPlugin.AudioPath;
        foreach (var track in new[] { "trial_calm.wav", "trial_tense.wav", "trial_climax.wav", "trial_impostor_calm.wav" })
            Assert.True(File.Exists(Path.Combine(audio, track)), track);
        lock (_plugin.Requests) Assert.DoesNotContain(LoadedPlugin.PresentTrack, _plugin.Requests);

        Assert.Contains($"[Error  :DanganronpaVotes] Could not download {LoadedPlugin.FailingTrack}", _plugin.Log);
        Assert.False(File.Exists(Path.Combine(audio, LoadedPlugin.FailingTrack)));
        Assert.Empty(Directory.GetFiles(audio, "*.part"));

        // Once the release has the file, the next call fetches it, and only it.
        _plugin.Release(LoadedPlugin.FailingTrack);
        // Requests made after this count are the ones caused by the calls below.
        int asked = _plugin.Requests.Count;
        LoadedPlugin.Until(() =>
        {
            DanganronpaVotesPlugin.EnsureAudioFilesDownloaded();
            return File.Exists(Path.Combine(audio, LoadedPlugin.FailingTrack));
        });
        // Distinct lets the repeated calls ask for the released track more than once, but any
        // other track fails the test.
        lock (_plugin.Requests) Assert.Equal(new[] { LoadedPlugin.FailingTrack }, _plugin.Requests.Skip(asked).Distinct());
    }
}
