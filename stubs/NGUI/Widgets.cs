// Stand-in for the NGUI toolkit: widgets (labels, sprites, textures), atlases, panels and buttons.
// They keep the values the game gives them and draw nothing.
using System;
using System.Collections.Generic;
using UnityEngine;

public class UIWidget : MonoBehaviour
{
    public Color color = Color.white;
}

public class UILabel : UIWidget
{
    public string text = "";
}

public class UISprite : UIWidget
{
    public UIAtlas atlas;
    public string spriteName;
    public float fillAmount = 1f;
}

public class UIFilledSprite : UISprite
{
}

public class UITexture : UIWidget
{
    public Texture mainTexture;
    public Rect uvRect = new Rect(0f, 0f, 1f, 1f);
}

public class UIAtlas : MonoBehaviour
{
    [Serializable]
    public class Sprite
    {
        public string name;
        public Rect inner;
    }

    public List<Sprite> spriteList = new List<Sprite>();

    public Sprite GetSprite(string name)
    {
        return spriteList.Find(s => s.name == name);
    }
}

public class UIPanel : MonoBehaviour
{
    public Vector4 clipRange;
    public Vector2 clipSoftness;
}

public class UIButton : MonoBehaviour
{
}
