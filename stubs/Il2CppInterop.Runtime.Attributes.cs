// Stand-in for Il2CppInterop's marker that keeps a member out of the IL2CPP side.
using System;

namespace Il2CppInterop.Runtime.Attributes;

[AttributeUsage(AttributeTargets.Method | AttributeTargets.Property | AttributeTargets.Field)]
public class HideFromIl2CppAttribute : Attribute
{
}
