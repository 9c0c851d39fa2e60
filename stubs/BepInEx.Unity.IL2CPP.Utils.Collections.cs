// Stand-in for BepInEx's IL2CPP enumerator wrapper. The stand-in engine runs managed enumerators
// as they are, so there is nothing to wrap.
using System.Collections;

namespace BepInEx.Unity.IL2CPP.Utils.Collections;

public static class CollectionExtensions
{
    public static IEnumerator WrapToIl2Cpp(this IEnumerator self) => self;
}
