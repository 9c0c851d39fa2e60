// Stand-in for the BepInEx loader's plug-in attribute and paths. The real loader sets PluginPath
// to its plugins folder; here the host program sets it.
using System;

namespace BepInEx;

[AttributeUsage(AttributeTargets.Class)]
public class BepInPluginAttribute : Attribute
{
    public BepInPluginAttribute(string GUID, string Name, string Version)
    {
        this.Name = Name;
    }

    public string Name { get; }
}

public static class Paths
{
    public static string PluginPath { get; set; }
}
