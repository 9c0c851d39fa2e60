/*
 * Runs a per-frame poll of the plugin's pending muffle clips and drives AudioSource volume fades
 * as coroutines wrapped for IL2CPP. One field tracks the running fade. Each Start method cancels
 * that fade before launching its own. Each routine clears the field when it ends. Volumes move
 * linearly from their current level over summed Time.deltaTime, and fade-out and crossfade stop
 * the outgoing source at zero.
 */
using System.Collections;
using BepInEx.Unity.IL2CPP.Utils.Collections;
using Il2CppInterop.Runtime.Attributes;
using UnityEngine;

namespace DanganronpaVotes;

public class DanganronpaVotesRunner : MonoBehaviour
{
    public DanganronpaVotesRunner(System.IntPtr ptr) : base(ptr) { }

    public void Update()
    {
        DanganronpaVotesPlugin.PollPendingMuffleClips();
    }

    private Coroutine? _activeFade;

    public void StartFadeIn(AudioSource source, float duration, float targetVolume)
    {
        // Cancelling first stops two routines from writing the same volume on one frame; the new
        // fade continues from wherever the old one left off.
        CancelFade();
        _activeFade = StartCoroutine(FadeInRoutine(source, duration, targetVolume).WrapToIl2Cpp());
    }

    public void StartFadeOut(AudioSource source, float duration)
    {
        CancelFade();
        _activeFade = StartCoroutine(FadeOutRoutine(source, duration).WrapToIl2Cpp());
    }

    public void StartCrossfade(AudioSource outSource, AudioSource inSource, float duration, float targetVolume)
    {
        CancelFade();
        _activeFade = StartCoroutine(CrossfadeRoutine(outSource, inSource, duration, targetVolume).WrapToIl2Cpp());
    }

    public void StopAndSilenceImmediate(AudioSource source)
    {
        if (source == null) return;
        if (source.isPlaying) source.Stop();
        source.volume = 0f;
    }

    public void CancelFade()
    {
        if (_activeFade != null)
        {
            StopCoroutine(_activeFade);
            _activeFade = null;
        }
    }

    /// <summary>
    /// HideFromIl2Cpp keeps these managed IEnumerator methods out of IL2CPP registration; they are
    /// reached only through WrapToIl2Cpp.
    /// </summary>
    [HideFromIl2Cpp]
    private IEnumerator FadeInRoutine(AudioSource source, float duration, float targetVolume)
    {
        float elapsed = 0f;
        // Starting from the current volume means an interrupted fade resumes smoothly: a fade-out
        // cut at 0.4 followed by a fade-in to 1 rises from 0.4.
        float startVolume = source.volume;
        // With a duration of zero or less, the loop is skipped and the volume jumps straight to
        // the target.
        while (elapsed < duration)
        {
            elapsed += Time.deltaTime;
            source.volume = Mathf.Lerp(startVolume, targetVolume, elapsed / duration);
            yield return null;
        }
        source.volume = targetVolume;
        _activeFade = null;
    }

    [HideFromIl2Cpp]
    private IEnumerator FadeOutRoutine(AudioSource source, float duration)
    {
        float elapsed = 0f;
        float startVolume = source.volume;
        while (elapsed < duration)
        {
            elapsed += Time.deltaTime;
            source.volume = Mathf.Lerp(startVolume, 0f, elapsed / duration);
            yield return null;
        }
        source.volume = 0f;
        source.Stop();
        _activeFade = null;
    }

    [HideFromIl2Cpp]
    private IEnumerator CrossfadeRoutine(AudioSource outSource, AudioSource inSource, float duration, float targetVolume)
    {
        float elapsed = 0f;
        float outStartVolume = outSource.volume;
        float inStartVolume = inSource.volume;
        while (elapsed < duration)
        {
            elapsed += Time.deltaTime;
            // One shared t keeps both curves in step: at t=0.5, an outgoing source that started at
            // 0.8 sits at 0.4, while one rising from 0 to 1 sits at 0.5.
            float t = elapsed / duration;
            outSource.volume = Mathf.Lerp(outStartVolume, 0f, t);
            inSource.volume = Mathf.Lerp(inStartVolume, targetVolume, t);
            yield return null;
        }
        outSource.volume = 0f;
        outSource.Stop();
        inSource.volume = targetVolume;
        _activeFade = null;
    }
}
