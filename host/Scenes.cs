// Registers the scene builders with the engine stand-in, in build order (MenuScene is scene 0).
using UnityEngine;

public static class Scenes
{
    static bool registered;

    public static void Register()
    {
        if (registered)
        {
            return;
        }
        registered = true;
        EngineHost.RegisterScene("MenuScene", MenuScene.Build);
        EngineHost.RegisterScene("LoadingScene", LoadingScene.Build);
        EngineHost.RegisterScene("EmptyGameScene", GameScene.Build);
    }
}
