using System;
using System.Linq;
using Xunit;

namespace DanganronpaVotes.Tests;

public class PickTrackForVoteTests
{
    [Theory]
    // Crewmate tiers: a margin of 5 is calm, 4 and 3 are tense, 2 is climax.
    [InlineData(1, 6, 2, false, false, 0, "trial_calm.wav")]
    [InlineData(1, 5, 2, false, false, 0, "trial_tense.wav")]
    [InlineData(2, 5, 2, false, false, 0, "trial_tense.wav")]
    [InlineData(2, 4, 2, false, false, 0, "trial_climax.wav")]
    // A first meeting without deaths is calm whatever the margin; the bonus lifts a margin of 3 to 5.
    [InlineData(2, 2, 2, false, true, 0, "trial_calm.wav")]
    [InlineData(2, 5, 2, false, false, 2, "trial_calm.wav")]
    // A lone impostor at match start hears the crewmate tier, tense at margin 4.
    [InlineData(1, 5, 1, true, false, 0, "trial_impostor_tense.wav")]
    // A margin of 1 or less is climax for an impostor, even at a calm start.
    [InlineData(2, 3, 2, true, true, 0, "trial_impostor_climax.wav")]
    // The last impostor alive goes one step up: tense at margin 4 becomes climax.
    [InlineData(1, 5, 2, true, false, 0, "trial_impostor_climax.wav")]
    // A comfortable impostor team is capped at tense.
    [InlineData(2, 4, 2, true, false, 0, "trial_impostor_tense.wav")]
    public void PicksTheTierForTheRole(int aliveImpostors, int aliveCrewmates, int totalImpostors, bool isLocalImpostor, bool forceCalmBase, int marginBonus, string expected)
    {
        Assert.Equal(expected, DanganronpaVotesPlugin.PickTrackForVote(aliveImpostors, aliveCrewmates, totalImpostors, isLocalImpostor, forceCalmBase, marginBonus));
    }
}

public class WavParseTests
{
    [Fact]
    public void DecodesEachSupportedDepth()
    {
        Assert.True(WavUtility.TryParse(TestWav.Make(16, 2, 22050, TestWav.Pcm16(0, 16384, -32768, 0)), out var samples, out int channels, out int rate));
        Assert.Equal(new[] { 0f, 0.5f, -1f, 0f }, samples);
        Assert.Equal((2, 22050), (channels, rate));

        Assert.True(WavUtility.TryParse(TestWav.Make(8, 1, 8000, new byte[] { 0, 128, 255 }), out samples, out _, out _));
        Assert.Equal(new[] { -1f, 0f, 127f / 128f }, samples);

        var data32 = new byte[8];
        BitConverter.GetBytes(int.MaxValue).CopyTo(data32, 0);
        Assert.True(WavUtility.TryParse(TestWav.Make(32, 1, 8000, data32), out samples, out _, out _));
        Assert.Equal(new[] { 1f, 0f }, samples);
    }

    [Fact]
    public void FindsTheDataChunkAfterAnOddSizedChunk()
    {
        byte[] file = TestWav.Make(16, 1, 8000, TestWav.Pcm16(100, -100), extraChunk: new byte[] { 1, 2, 3 });
        Assert.True(WavUtility.TryParse(file, out var samples, out _, out _));
        Assert.Equal(new[] { 100 / 32768f, -100 / 32768f }, samples);
    }

    [Fact]
    public void ClampsADataSizeLargerThanTheFile()
    {
        Assert.True(WavUtility.TryParse(TestWav.Make(16, 1, 8000, TestWav.Pcm16(1, 2), declaredDataSize: 1000), out var samples, out _, out _));
        Assert.Equal(2, samples.Length);
    }

    [Fact]
    public void RejectsANonRiffFile24BitAndFloat()
    {
        byte[] file = TestWav.Make(16, 1, 8000, TestWav.Pcm16(1, 2));
        file[0] = (byte)'X';
        Assert.False(WavUtility.TryParse(file, out _, out _, out _));
        Assert.False(WavUtility.TryParse(TestWav.Make(24, 1, 8000, new byte[6]), out _, out _, out _));

        // Format tag 3 is 32-bit float, whose bit patterns are not integer samples.
        file = TestWav.Make(32, 1, 8000, BitConverter.GetBytes(0.5f));
        file[20] = 3;
        Assert.False(WavUtility.TryParse(file, out _, out _, out _));
    }
}

public class LowPassTests
{
    [Fact]
    public void PassesASteadySignalAndDampsAFastOne()
    {
        var steady = Enumerable.Repeat(1f, 2000).ToArray();
        Assert.True(WavUtility.ApplyLowPass(steady, 1, 44100, 800f).Last() > 0.99f);

        var alternating = Enumerable.Range(0, 2000).Select(i => i % 2 == 0 ? 1f : -1f).ToArray();
        Assert.True(WavUtility.ApplyLowPass(alternating, 1, 44100, 800f).Skip(1000).Max(Math.Abs) < 0.1f);
    }

    [Fact]
    public void FiltersEachChannelApart()
    {
        // Left is steady at 1, right at -1: filtered together they would pull towards each other.
        var stereo = Enumerable.Range(0, 4000).Select(i => i % 2 == 0 ? 1f : -1f).ToArray();
        var output = WavUtility.ApplyLowPass(stereo, 2, 44100, 800f);
        Assert.True(output[^2] > 0.99f && output[^1] < -0.99f);
    }
}
