// Builds MenuScene as its scene file would: the objects and field values the menu scripts look up.
// UI objects sit under roots scaled as an NGUI root is (local units are screen pixels).
using System;
using UnityEngine;

/// <summary>
/// Builds the menu scene under one scaled UI root. Panels are created inactive except the start
/// panel, labels are collected on the language manager, checkboxes send to the MenuGUI object, and
/// the package and level buttons are laid out at pixel positions.
/// </summary>
public static class MenuScene
{
    /// <summary>
    /// 768 screen pixels map to 2 world units, so a 1024-pixel clip width spans 1024 x 2 / 768 ≈
    /// 2.67 units.
    /// </summary>
    public const float UiScale = 2f / 768f;
    /// <summary>
    /// The order matters: indexes 0 to 5 feed englishCheckbox through germanCheckbox below, and
    /// each name forms its message, such as "OnActivateEnglish".
    /// </summary>
    static readonly string[] languages = { "English", "Turkish", "French", "Spanish", "Italian", "German" };
    /// <summary>
    /// Stars needed per package, indexed by package number minus one: package 1 needs 0 and package
    /// 4 needs 9.
    /// </summary>
    static readonly int[] starsToUnlock = { 0, 3, 6, 9 };

    public static void Build()
    {
        CameraAndFader();
        Make.Obj("Languages", null, typeof(Languages));

        GameScene.SoundManagers();

        // Children made by Make.Obj keep unit local scale, so under this root their positions are
        // in pixels.
        GameObject gui = Make.Obj("MenuGUI", null, typeof(MenuGUIEventListener));
        gui.transform.localScale = Vector3.one * UiScale;
        MenuGUIEventListener menu = gui.GetComponent<MenuGUIEventListener>();
        Transform root = gui.transform;
        // The text manager sits at the scene root, yet its labels live under the panels of the GUI
        // root.
        MenuSceneLanguageManager texts = Make.Obj("MenuSceneLanguageManager", null).AddComponent<MenuSceneLanguageManager>();

        // The start panel is made directly rather than through Panel, so it is the only menu panel
        // left active.
        menu.startPanel = Make.Obj("StartPanel", root);
        texts.startLabel = Label("StartLabel", menu.startPanel.transform);

        menu.aboutPanel = Panel("AboutPanel", root);
        texts.aboutTitleLabel = Label("TitleLabel", menu.aboutPanel.transform);
        texts.aboutTextLabel = Label("TextLabel", menu.aboutPanel.transform);

        menu.settingsPanel = Panel("SettingsPanel", root);
        Transform settings = menu.settingsPanel.transform;
        texts.settingsTitleLabel = Label("TitleLabel", settings);
        // A null radio root leaves the sound and music boxes as independent toggles.
        menu.soundCheckBox = Make.Checkbox("Sound", settings, gui, "SoundOnActivate", null);
        texts.soundLabel = Label("Label", menu.soundCheckBox.transform);
        menu.musicCheckBox = Make.Checkbox("Music", settings, gui, "MusicOnActivate", null);
        texts.musicLabel = Label("Label", menu.musicCheckBox.transform);
        // LanguageBoxes is both the parent and the radio root, so the six language boxes form one
        // group.
        Transform radio = Make.Obj("LanguageBoxes", settings).transform;
        UICheckbox[] boxes = new UICheckbox[languages.Length];
        for (int i = 0; i < languages.Length; i++)
        {
            boxes[i] = Make.Checkbox(languages[i], radio, gui, "OnActivate" + languages[i], radio);
            Label("Label", boxes[i].transform).text = languages[i];
        }
        menu.englishCheckbox = boxes[0];
        menu.turkishCheckbox = boxes[1];
        menu.frenchCheckbox = boxes[2];
        menu.spanishCheckbox = boxes[3];
        menu.italianCheckbox = boxes[4];
        menu.germanCheckbox = boxes[5];

        menu.shopPanel = Panel("ShopPanel", root);
        Transform shop = menu.shopPanel.transform;
        texts.shopTitleLabel = Label("TitleLabel", shop);
        texts.shopDescriptionLabel = Label("DescriptionLabel", shop);
        texts.buyLabel = Label("BuyLabel", shop);
        texts.restoreLabel = Label("RestoreLabel", shop);

        menu.packageSelectionPanel = Panel("PackageSelectionPanel", root);
        menu.levelSelectionPanel = Panel("LevelSelectionPanel", root);
        Transform levels = menu.levelSelectionPanel.transform;
        // Both loops add to the level panel, giving children Package_1 to Package_4, then Story_1
        // to Story_4, then the score label and the button holder.
        for (int p = 1; p <= 4; p++)
        {
            LevelPackage(p, levels);
        }
        for (int p = 1; p <= 4; p++)
        {
            Story(p, levels);
        }
        Label("ScoreLabel", levels).text = "0";
        // Under a holder: a child of the panel whose name holds "Story" is taken for a story.
        Make.Obj("StoryButton", Make.Obj("Buttons", levels).transform).AddComponent<StoryButtonScript>().storyRoot = levels;

        GameObject packages = Make.Obj("Packages", menu.packageSelectionPanel.transform, typeof(UIPanel), typeof(UIDraggablePanel));
        // A clip range of (0, 0, 1024, 768) is a 1024 x 768 pixel window centred on the panel.
        packages.GetComponent<UIPanel>().clipRange = new Vector4(0f, 0f, 1024f, 768f);
        DragPanelSnapNextScript snap = packages.AddComponent<DragPanelSnapNextScript>();
        snap.snapToObjects = new Transform[4];
        for (int p = 1; p <= 4; p++)
        {
            // The snap targets follow package order, 400 pixels apart from x 0 to x 1200.
            snap.snapToObjects[p - 1] = PackageButton(p, packages.transform, menu).transform;
        }

        menu.warningPanel = Panel("WarningPanel", root);
        texts.warningTitleLabel = Label("TitleLabel", menu.warningPanel.transform);
        texts.warningLabel = Label("WarningLabel", menu.warningPanel.transform);
    }

    // The main camera and the fader, shared with LoadingScene. The camera sees the UI root's screen
    // (2 units high) as NGUI's camera does.
    public static void CameraAndFader()
    {
        GameObject camera = Make.Obj("Camera", null, typeof(Camera));
        camera.tag = "MainCamera";
        // With the camera's default 60° vertical field of view, the half height seen at distance
        // √3 is √3 × tan 30° = 1. The view is therefore 2 units high, exactly the 768 pixels under
        // UiScale.
        camera.transform.position = new Vector3(0f, 0f, -Mathf.Sqrt(3f));
        GameObject fader = Make.Obj("Fader", null, typeof(BlackFaderScript));
        // The fader uses the same scale as the UI root, so its sprite also works in pixels.
        fader.transform.localScale = Vector3.one * UiScale;
        UISprite black = Make.Obj("Sprite", fader.transform, typeof(UISprite), typeof(ScreenSpaceSprite)).GetComponent<UISprite>();
        black.spriteName = "Black";
        black.color = Color.black;
        fader.GetComponent<BlackFaderScript>().blackSprite = black;
    }

    // A package button: its star count, or the lock with the stars still needed.
    static PackageButtonScript PackageButton(int index, Transform parent, MenuGUIEventListener menu)
    {
        GameObject button = Make.Obj("PackageButton_" + index, parent);
        // Package n sits at x 400 × (n − 1), so package 3 is at 800.
        button.transform.localPosition = new Vector3(400f * (index - 1), 0f, 0f);
        PackageButtonScript script = button.AddComponent<PackageButtonScript>();
        script.packageIndexToLoad = index;
        // index must be 1 to 4, matching the length of starsToUnlock.
        script.starCountToUnlock = starsToUnlock[index - 1];
        script.packageSelectionPanel = menu.packageSelectionPanel;
        script.levelSelectionPanel = menu.levelSelectionPanel;
        script.starBg = Sprite("StarBg", button.transform);
        script.starLabel = Label("StarLabel", button.transform);
        script.starSprite = Sprite("StarSprite", button.transform);
        script.starSprite2 = Sprite("StarSprite2", button.transform);
        script.nameLabel = Label("NameLabel", button.transform);
        script.nameLabel.text = "Package " + index;
        script.lockedSprite = Sprite("LockedSprite", button.transform);
        script.lockedLabel = Label("LockedLabel", button.transform);
        return script;
    }

    // Package_N: a draggable panel of two pages, levels 1-21 and the special levels 22-24.
    static void LevelPackage(int index, Transform parent)
    {
        GameObject package = Make.Obj("Package_" + index, parent, typeof(UIPanel), typeof(UIDraggablePanel), typeof(DragPanelSnapScript));
        package.GetComponent<UIPanel>().clipRange = new Vector4(0f, 0f, 1024f, 768f);
        Transform page = null;
        for (int level = 1; level <= 24; level++)
        {
            // Levels 1 to 21 take slots 0 to 20 on page 1, and levels 22 to 24 take slots 0 to 2
            // on page 2. Slot 0 starts a new page, so page is set before any button uses it.
            int slot = level <= 21 ? level - 1 : level - 22;
            if (slot == 0)
            {
                page = Make.Obj("Page_" + (level == 1 ? 1 : 2), package.transform).transform;
                // Page 2 sits one clip width, 1024 pixels, to the right of page 1.
                page.localPosition = new Vector3(level == 1 ? 0f : 1024f, 0f, 0f);
            }
            GameObject button = Make.Obj("Level_" + level, page);
            // Seven columns 120 pixels apart in three rows: slot 0 is at (-360, 120), slot 6 at
            // (360, 120), slot 7 at (-360, 0) and slot 20 at (360, -120).
            button.transform.localPosition = new Vector3(-360f + 120f * (slot % 7), 120f - 120f * (slot / 7), 0f);
            LevelButtonScript script = button.AddComponent<LevelButtonScript>();
            script.levelIndexToLoad = level;
            script.notCollectedColor = new Color(0.3f, 0.3f, 0.3f, 1f);
            script.levelIndexLabel = Label("Label", button.transform);
            script.levelIndexLabel.text = level.ToString();
            // One lock sprite, wrapped in an array.
            script.lockSprites = new UISprite[] { Sprite("Lock", button.transform) };
            script.star0 = Sprite("Star0", button.transform);
            script.star1 = Sprite("Star1", button.transform);
            script.star2 = Sprite("Star2", button.transform);
        }
    }

    // Story_N: a clipped draggable panel over a tall story picture, closed by its button or a double tap.
    static void Story(int index, Transform parent)
    {
        GameObject story = Make.Obj("Story_" + index, parent, typeof(UIPanel), typeof(UIDraggablePanel));
        UIPanel panel = story.GetComponent<UIPanel>();
        panel.clipRange = new Vector4(0f, 0f, 1024f, 768f);
        // The edges are soft only vertically, over 8 pixels.
        panel.clipSoftness = new Vector2(0f, 8f);
        UITexture picture = Make.Obj("Texture", story.transform, typeof(UITexture)).GetComponent<UITexture>();
        picture.mainTexture = new Texture2D(1024, 2048) { name = "Story_" + index };
        // The picture is 2048 pixels high, over two and a half times the 768-pixel window, so only
        // part of it shows at once.
        picture.transform.localScale = new Vector3(1024f, 2048f, 1f);
        StoryScript script = story.AddComponent<StoryScript>();
        script.storyTexture = picture;
        script.panelToClose = story;
        Make.Obj("CloseButton", story.transform).AddComponent<PanelToggleButtonScript>().panelToClose = story;
    }

    static GameObject Panel(string name, Transform parent)
    {
        GameObject panel = Make.Obj(name, parent);
        panel.SetActive(false);
        return panel;
    }

    static UILabel Label(string name, Transform parent)
    {
        return Make.Obj(name, parent, typeof(UILabel)).GetComponent<UILabel>();
    }

    static UISprite Sprite(string name, Transform parent)
    {
        // No atlas is set here, unlike GameScene.Sprite; the black sprite in CameraAndFader
        // likewise gets only a sprite name.
        return Make.Obj(name, parent, typeof(UISprite)).GetComponent<UISprite>();
    }
}
