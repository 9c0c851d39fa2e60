// Stand-in for BepInEx's log source: each line goes to the console with its level and source name.
using System;

namespace BepInEx.Logging;

public class ManualLogSource
{
    private readonly string _sourceName;

    public ManualLogSource(string sourceName)
    {
        _sourceName = sourceName;
    }

    public void LogInfo(object data) => Write("Info", data);

    public void LogWarning(object data) => Write("Warning", data);

    public void LogError(object data) => Write("Error", data);

    private void Write(string level, object data) => Console.WriteLine($"[{level,-7}:{_sourceName}] {data}");
}
