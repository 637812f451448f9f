// Builds LoadingScene as its scene file would: camera, fader, LoadingScript with the background
// texture of each package, and the label with the animated dots.
using UnityEngine;

public static class LoadingScene
{
    public static void Build()
    {
        MenuScene.CameraAndFader();
        GameObject loading = Make.Obj("Loading", null, typeof(LoadingScript));
        loading.transform.localScale = Vector3.one * MenuScene.UiScale;
        LoadingScript script = loading.GetComponent<LoadingScript>();
        script.uiTexture = Make.Add<UITexture>("Background", loading.transform);
        script.uiTexture.transform.localScale = new Vector3(1024f, 768f, 1f);
        script.bgTextures = new Texture[4];
        for (int i = 0; i < 4; i++)
        {
            script.bgTextures[i] = new Texture2D(1024, 768) { name = "LoadingBackground_" + (i + 1) };
        }
        GameObject dots = Make.Obj("LoadingLabel", loading.transform, typeof(UILabel), typeof(LoadingThreeDotScript));
        dots.transform.localScale = Vector3.one;
        dots.GetComponent<LoadingThreeDotScript>().oneDotTime = 0.25f;
    }
}
