// Stand-in for BepInEx's IL2CPP plug-in base class. The loader creates the plug-in and calls
// Load(); the log source is named after the plug-in's BepInPlugin attribute.
using System.Reflection;
using BepInEx.Logging;

namespace BepInEx.Unity.IL2CPP;

public abstract class BasePlugin
{
    protected BasePlugin()
    {
        Log = new ManualLogSource(GetType().GetCustomAttribute<BepInPluginAttribute>().Name);
    }

    public ManualLogSource Log { get; }

    public abstract void Load();
}
