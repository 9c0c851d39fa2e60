/*
 * Harmony postfixes tie meeting events to the plugin. Music starts after MeetingHud.Start and
 * stops after both Close and VotingComplete, so either path ends it. Player departures and the
 * local player's confirmed vote are passed on to plugin handlers.
 */
using HarmonyLib;

namespace DanganronpaVotes;

[HarmonyPatch(typeof(MeetingHud), "Start")]
public static class MeetingHudStartPatch
{
    public static void Postfix(MeetingHud __instance)
    {
        DanganronpaVotesPlugin.PlayVoteMusic();
    }
}

[HarmonyPatch(typeof(MeetingHud), "Close")]
public static class MeetingHudClosePatch
{
    public static void Postfix(MeetingHud __instance)
    {
        DanganronpaVotesPlugin.StopVoteMusic();
    }
}

/// <summary>
/// With nameof, the compiler checks that these targets exist, while Start and Close are named by
/// strings and are checked only when Harmony applies the patch.
/// </summary>
[HarmonyPatch(typeof(MeetingHud), nameof(MeetingHud.VotingComplete))]
public static class MeetingHudVotingCompletePatch
{
    public static void Postfix()
    {
        DanganronpaVotesPlugin.Log.LogInfo("VotingComplete fired: results screen is starting, stopping the music.");
        DanganronpaVotesPlugin.StopVoteMusic();
    }
}

[HarmonyPatch(typeof(AmongUsClient), nameof(AmongUsClient.OnPlayerLeft))]
public static class AmongUsClientOnPlayerLeftPatch
{
    public static void Postfix()
    {
        DanganronpaVotesPlugin.OnPlayerLeft();
    }
}

[HarmonyPatch(typeof(PlayerVoteArea), nameof(PlayerVoteArea.VoteForMe))]
public static class PlayerVoteAreaVoteForMePatch
{
    public static void Postfix(PlayerVoteArea __instance)
    {
        DanganronpaVotesPlugin.Log.LogInfo("VoteForMe Postfix fired: local vote confirmed.");
        DanganronpaVotesPlugin.OnLocalVoteCast();
    }
}
