// Stand-in for Unity's scene manager: LoadScene makes the named scene the active one at once and
// raises activeSceneChanged.
using System;

namespace UnityEngine.SceneManagement;

public struct Scene
{
    public string name { get; internal set; }
}

public static class SceneManager
{
    private static Scene _activeScene;

    public static event Action<Scene, Scene> activeSceneChanged;

    public static void LoadScene(string sceneName)
    {
        var oldScene = _activeScene;
        _activeScene = new Scene { name = sceneName };
        activeSceneChanged?.Invoke(oldScene, _activeScene);
    }
}
