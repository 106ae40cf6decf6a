// Stand-in for the Unity engine's scene loading: scenes are the builders the host registered.
using System;

namespace UnityEngine.SceneManagement;

public struct Scene
{
    public string name;
}

public static class SceneManager
{
    // Loads at the end of the frame; an unknown name loads nothing.
    public static void LoadScene(string _name)
    {
        if (Host.scenes.ContainsKey(_name ?? ""))
            Host.pendingScene = _name;
        else
            Console.WriteLine("error: scene '" + _name + "' is not in the build");
    }

    public static Scene GetActiveScene() => new Scene { name = Host.activeScene };
}
