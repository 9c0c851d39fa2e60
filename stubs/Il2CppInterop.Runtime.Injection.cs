// Stand-in for Il2CppInterop's class injector. As in the IL2CPP runtime, a managed component type
// can only be added to a game object once it has been registered.
using System;
using System.Collections.Generic;

namespace Il2CppInterop.Runtime.Injection;

public static class ClassInjector
{
    internal static readonly HashSet<Type> Registered = new();

    public static void RegisterTypeInIl2Cpp<T>() => Registered.Add(typeof(T));
}
