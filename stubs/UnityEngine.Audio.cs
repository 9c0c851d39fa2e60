// Stand-in for Unity's audio mixer group, which the game's music channel is.
namespace UnityEngine.Audio;

public class AudioMixerGroup : Object
{
}
