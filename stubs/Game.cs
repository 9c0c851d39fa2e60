// Stand-in for the game's own classes that the plug-in reads and patches. The host program sets
// the instances and calls the game methods; the methods themselves do nothing here, and are kept
// from being inlined so that Harmony's patches on them always run.
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using UnityEngine.Audio;

public class PlayerControl
{
    public static PlayerControl LocalPlayer { get; set; }

    public GameData.PlayerInfo Data { get; set; }
}

public class GameData
{
    public static GameData Instance { get; set; }

    public List<PlayerInfo> AllPlayers { get; } = new();

    public class PlayerInfo
    {
        public RoleBehaviour Role { get; set; }
        public bool IsDead { get; set; }
        public bool Disconnected { get; set; }
    }
}

public class RoleBehaviour
{
    public bool IsImpostor { get; set; }
}

public class SoundManager
{
    public static SoundManager Instance { get; set; }

    public AudioMixerGroup MusicChannel { get; set; }
}

public class MeetingHud
{
    [MethodImpl(MethodImplOptions.NoInlining)]
    public void Start()
    {
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public void Close()
    {
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public void VotingComplete()
    {
    }
}

public class AmongUsClient
{
    [MethodImpl(MethodImplOptions.NoInlining)]
    public void OnPlayerLeft()
    {
    }
}

public class PlayerVoteArea
{
    [MethodImpl(MethodImplOptions.NoInlining)]
    public void VoteForMe()
    {
    }
}
