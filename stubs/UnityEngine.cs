// Stand-in for the Unity engine: objects, components, the frame loop with Update and coroutines,
// audio sources and clips (they keep their state; no sound is made), time and maths. The host
// runs each frame with MonoBehaviour.RunFrame.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Il2CppInterop.Runtime.Injection;
using UnityEngine.Audio;

namespace UnityEngine;

public class Object
{
    public string name { get; set; }

    public static void DontDestroyOnLoad(Object target)
    {
    }

    public static T[] FindObjectsOfType<T>() where T : Object => Component.Live.OfType<T>().ToArray();
}

public class GameObject : Object
{
    public GameObject(string name)
    {
        this.name = name;
    }

    public T AddComponent<T>() where T : Component
    {
        if (typeof(MonoBehaviour).IsAssignableFrom(typeof(T)) && !ClassInjector.Registered.Contains(typeof(T)))
            throw new InvalidOperationException($"{typeof(T)} is not registered in IL2CPP.");
        return (T)Activator.CreateInstance(typeof(T), IntPtr.Zero);
    }
}

public class Component : Object
{
    // Every component ever added, in the order added; nothing here destroys objects.
    internal static readonly List<Component> Live = new();

    public Component(IntPtr ptr)
    {
        Live.Add(this);
    }
}

public class Coroutine
{
    internal Coroutine(IEnumerator routine)
    {
        Routine = routine;
    }

    internal IEnumerator Routine { get; }
}

public class MonoBehaviour : Component
{
    private readonly List<Coroutine> _coroutines = new();

    public MonoBehaviour(IntPtr ptr) : base(ptr)
    {
    }

    public Coroutine StartCoroutine(IEnumerator routine)
    {
        // As in Unity, the routine runs up to its first yield at once.
        var coroutine = new Coroutine(routine);
        if (routine.MoveNext()) _coroutines.Add(coroutine);
        return coroutine;
    }

    public void StopCoroutine(Coroutine coroutine) => _coroutines.Remove(coroutine);

    // One frame: Update on each behaviour, then one more step of each coroutine that was running
    // before it, unless it has been stopped since.
    public static void RunFrame(float deltaTime)
    {
        Time.deltaTime = deltaTime;
        foreach (var behaviour in Live.OfType<MonoBehaviour>().ToArray())
        {
            var running = behaviour._coroutines.ToArray();
            behaviour.GetType().GetMethod("Update", Type.EmptyTypes)?.Invoke(behaviour, null);
            foreach (var coroutine in running)
            {
                if (behaviour._coroutines.Contains(coroutine) && !coroutine.Routine.MoveNext())
                    behaviour._coroutines.Remove(coroutine);
            }
        }
    }
}

public class AudioSource : Component
{
    public AudioSource(IntPtr ptr) : base(ptr)
    {
    }

    public bool playOnAwake { get; set; }
    public bool loop { get; set; }
    public float volume { get; set; }
    public AudioClip clip { get; set; }
    public float time { get; set; }
    public AudioMixerGroup outputAudioMixerGroup { get; set; }
    public bool isPlaying { get; private set; }

    public void Play() => isPlaying = true;

    public void Stop() => isPlaying = false;
}

public class AudioClip : Object
{
    private int _frames;
    private int _frequency;
    private float[] _samples;

    public float length => (float)_frames / _frequency;

    public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream)
    {
        return new AudioClip { name = name, _frames = lengthSamples, _frequency = frequency };
    }

    public bool SetData(float[] data, int offsetSamples)
    {
        _samples = data;
        return true;
    }
}

public enum RuntimePlatform
{
    LinuxPlayer,
    Android,
}

public static class Application
{
    public static RuntimePlatform platform => RuntimePlatform.LinuxPlayer;
}

public static class Time
{
    public static float deltaTime { get; internal set; }
}

public static class Mathf
{
    public const float PI = (float)Math.PI;

    public static float Lerp(float a, float b, float t) => a + (b - a) * Math.Clamp(t, 0f, 1f);

    public static float Max(float a, float b) => Math.Max(a, b);
}
