// Builds EmptyGameScene as its scene file would: the objects and field values the game scripts look
// up. The camera looks along +z from z = -20 (the level file sets its z) at the level on the plane z = 0.
using UnityEngine;

/// <summary>
/// Builds the game scene's objects in a fixed order and wires each script's fields by direct
/// assignment to the components and prefabs made here.
/// </summary>
public static class GameScene
{
    /// <summary>
    /// Tool name i gives checkbox Pencil(i+1), its name plus "CheckBoxStateChange" as the message,
    /// material Line(i+1) and multiplier i+1. The first tool gives "FirstCheckBoxStateChange" and
    /// multiplier 1.
    /// </summary>
    static readonly string[] tools = { "First", "Second", "Third", "Fourth" };
    /// <summary>
    /// Each name yields three material names: "Forest" gives ForestBackground, ForestGround and
    /// ForestBorder.
    /// </summary>
    static readonly string[] backgrounds = { "Forest", "Desert", "Snow", "Night" };

    public static void Build()
    {
        // This runs first because the wiring below reads Prefabs' static fields. On later scene
        // builds it returns at once and the same prefabs are reused.
        Prefabs.Build();
        GameObject camera = Make.Obj("Camera", null, typeof(Camera));
        // The MainCamera tag is what Camera.main looks for, and the touch commands project through
        // that camera.
        camera.tag = "MainCamera";
        camera.transform.position = new Vector3(0f, 0f, -20f);
        GameObject fader = Make.Obj("Fader", null, typeof(BlackFaderScript));
        // GameScene.Sprite skins with Prefabs' atlas, which Prefabs.Build has just set.
        UISprite black = Sprite("Sprite", fader.transform, "Black");
        black.gameObject.AddComponent<ScreenSpaceSprite>();
        black.color = Color.black;
        fader.GetComponent<BlackFaderScript>().blackSprite = black;
        // The menu's singletons, for a game scene loaded on its own (Languages loads once).
        Make.Obj("Languages", null, typeof(Languages));
        SoundManagers();

        // Woken before the game manager, which loads the level (and its water) in its Awake.
        GameObject visuals = Make.Obj("WaterVisualsManager", null, typeof(ParticleSystem), typeof(WaterVisualsManager));
        // The sparks get their own child object with a second ParticleSystem, separate from the
        // manager's own.
        visuals.GetComponent<WaterVisualsManager>().sparkParticleSystem = Make.Add<ParticleSystem>("Sparks", visuals.transform);
        Make.Obj("BubblePopParticleManager", null, typeof(ParticleSystem), typeof(BubblePopParticleManager));
        Make.Obj("LaserParticleManager", null, typeof(ParticleSystem), typeof(LaserParticleManager));
        Make.Obj("ChipmunkEventListener", null, typeof(ChipmunkEventListener));
        // GAME_PANEL is a root-level UIPanel that is handed to the game manager below as
        // gamePanel.
        UIPanel gamePanel = Make.Add<UIPanel>("GAME_PANEL", null);

        BackgroundSet[] sets = new BackgroundSet[backgrounds.Length];
        for (int i = 0; i < sets.Length; i++)
        {
            sets[i] = new BackgroundSet { name = backgrounds[i], backgroundMaterial = Prefabs.Mat(backgrounds[i] + "Background"),
                foregroundMaterial = Prefabs.Mat(backgrounds[i] + "Ground"), borderMaterial = Prefabs.Mat(backgrounds[i] + "Border") };
        }
        GameObject background = Make.Obj("Background", null, typeof(MeshRenderer), typeof(GameBackgroundScript));
        background.transform.position = new Vector3(0f, 0f, 10f);
        // The first set, Forest, is the starting look for both the background and the terrain
        // meshes.
        background.renderer.sharedMaterial = sets[0].backgroundMaterial;
        background.GetComponent<GameBackgroundScript>().backgroundSets = sets;
        MeshCreator meshCreator = Make.Add<MeshCreator>("MeshCreator", null);
        meshCreator.meshMaterial = sets[0].foregroundMaterial;
        meshCreator.borderMaterial = sets[0].borderMaterial;
        // Terrain pieces use the poly shape prefab built in Prefabs.
        meshCreator.chipmunkSegment = Prefabs.terrainSegment;

        // One object carries the game manager, the level loader and the line drawer, so
        // GetComponent on it reaches all three; it is also tagged GameManager.
        GameObject manager = Make.Obj("GameManager", null, typeof(GameManagerScript), typeof(LevelLoader_G), typeof(LineDrawer));
        manager.tag = "GameManager";
        GameManagerScript game = manager.GetComponent<GameManagerScript>();
        game.gamePanel = gamePanel;
        game.tutorial_WaterSpawn = Prefabs.tutorialWaterSpawn.transform;
        game.tutorial_LineDraw = Prefabs.tutorialLineDraw.transform;
        game.tutorial_LineErasing = Prefabs.tutorialLineErasing.transform;
        LevelLoader_G loader = manager.GetComponent<LevelLoader_G>();
        loader.jointObstaclePrefab = Prefabs.jointObstacle;
        loader.crossJointObstaclePrefab = Prefabs.crossJointObstacle;
        loader.boosterPrefab = Prefabs.booster;
        loader.laserPrefab = Prefabs.laser;
        loader.portalPrefab = Prefabs.portal;
        loader.spikePrefab = Prefabs.spike;
        loader.liquidSpawnerPrefab = Prefabs.liquidSpawner;
        loader.explodingObjectPrefab = Prefabs.explodingObject;
        loader.motoredJointObstaclePrefab = Prefabs.motoredJointObstacle;
        loader.motoredCrossJointObstaclePrefab = Prefabs.motoredCrossJointObstacle;
        loader.preDrawnLinePrefab = Prefabs.preDrawnLine;
        loader.badBoyPrefab = Prefabs.badBoy;
        loader.waterPrefab = Prefabs.water;
        // The pool is given the same water prefab that the loader holds, as a Transform.
        Make.Obj("WaterPoolManager", null, typeof(WaterPoolManager)).GetComponent<WaterPoolManager>().waterPrefab = Prefabs.water.transform;

        Transform hud = Make.Add<UIPanel>("HUD", null).transform;
        game.lineProgressBar = Make.Add<UIFilledSprite>("LineProgressBar", hud);
        game.starProgressBar = Make.Add<UIFilledSprite>("StarProgressBar", hud);
        game.twoStarSeperator = Sprite("TwoStarSeperator", hud, "Seperator");
        game.threeStarSeperator = Sprite("ThreeStarSeperator", hud, "Seperator");
        game.star1FilledSprite = Make.Add<UIFilledSprite>("Star1", hud);
        game.star2FilledSprite = Make.Add<UIFilledSprite>("Star2", hud);
        game.star3FilledSprite = Make.Add<UIFilledSprite>("Star3", hud);
        game.topScoreSprite = Sprite("TopScore", hud, "TopScore");
        // The score label is a child of the top score sprite, so it moves with that sprite.
        game.topScoreLabel = Label("Label", game.topScoreSprite.transform, "0");
        game.infoLabel = Label("InfoLabel", hud, "");
        game.arrowSprite = Sprite("ArrowSprite", hud, "Arrow").gameObject;
        // scaleTo is 1.2 on x and y, with z left at 1.
        game.arrowSprite.AddComponent<ScaleAnimation>().scaleTo = new Vector3(1.2f, 1.2f, 1f);
        // Shown by the game manager on the drawing and erasing tutorials only.
        game.infoLabel.gameObject.SetActive(false);
        game.arrowSprite.SetActive(false);

        // The tools: one radio group under a table, each pencil with its multiplier label.
        LineDrawer drawer = manager.GetComponent<LineDrawer>();
        // The Tools table is both the parent and the radio root of all five checkboxes, so picking
        // a pencil or the eraser unchecks the rest of the group.
        Transform table = Make.Add<UITable>("Tools", hud).transform;
        drawer.lineTypes = new LineType[tools.Length];
        for (int i = 0; i < tools.Length; i++)
        {
            UICheckbox box = Make.Checkbox("Pencil" + (i + 1), table, manager, tools[i] + "CheckBoxStateChange", table);
            drawer.lineTypes[i] = new LineType { typeName = LineTypeName.Normal, visualMaterial = Prefabs.Mat("Line" + (i + 1)),
                multiplier = i + 1, multiplierLabel = Label("Multiplier", box.transform, "") };
            if (i == 0)
            {
                // Only the first pencil is kept as lineCheckBox.
                drawer.lineCheckBox = box;
            }
        }
        drawer.eraserCheckBox = Make.Checkbox("Eraser", table, manager, "EraserCheckBoxStateChange", table);
        // The drawer gets the same camera that the touch commands project through.
        drawer.mainCamera = camera.GetComponent<Camera>();
        // Lines lie at z = -1 in front of the level; the drawing plane is levelZ + 1 = 0.
        drawer.levelZ = -1f;
        drawer.layerID = 0;

        // The success screen is created under the HUD and then switched off. The children added
        // afterwards stay inactive through it, which is why show and check need Find's inactive
        // fallback to reach them.
        GameObject success = Make.Obj("SuccessEnd", hud, typeof(SuccessEndScript));
        success.SetActive(false);
        SuccessEndScript end = success.GetComponent<SuccessEndScript>();
        end.blackBackground = Sprite("Black", success.transform, "Black");
        end.endGameHeader = Label("Header", success.transform, "Level [PackageNo]-[LevelNo]");
        // Three leaves, each starting empty at fill 0.
        end.leafSprites = new UIFilledSprite[3];
        for (int i = 0; i < 3; i++)
        {
            end.leafSprites[i] = Make.Add<UIFilledSprite>("Star" + (i + 1), success.transform);
            end.leafSprites[i].fillAmount = 0f;
        }
        end.liquidPointsLabel = Label("LiquidPoints", success.transform, "0");
        end.linePointsLabel = Label("LinePoints", success.transform, "0");
        end.leafPointsLabel = Label("StarPoints", success.transform, "0");
        end.totalPointsLabel = Label("TotalPoints", success.transform, "0");
        end.nextLevelButton = Make.Add<UIButton>("NextButton", success.transform);
        game.successEndScript = end;

        // Like the success screen, the failed end screen starts inactive, with only its black
        // background wired.
        GameObject failed = Make.Obj("FailedEnd", hud, typeof(FailedEndScript_2));
        failed.SetActive(false);
        failed.GetComponent<FailedEndScript_2>().blackBackground = Sprite("Black", failed.transform, "Black");
        game.failedEndScript_2 = failed.GetComponent<FailedEndScript_2>();
    }

    // The sound managers, in every scene; the first ones, kept across loads, destroy the later
    // scenes' duplicates.
    public static void SoundManagers()
    {
        // AudioSource is added before SoundManager so that the component's audio shortcut finds a
        // source; that source is then set to loop.
        SoundManager sound = Make.Obj("SoundManager", null, typeof(AudioSource), typeof(SoundManager)).GetComponent<SoundManager>();
        sound.audio.loop = true;
        // The clips carry only names.
        sound.menuBackgroundMusic = new AudioClip("MenuMusic");
        sound.badBoyPopSound = new AudioClip("BadBoyPop");
        sound.bubblePopSound = new AudioClip("BubblePop");
        sound.laseredWaterSound = new AudioClip("LaseredWater");
        sound.characterEscapeSound = new AudioClip("CharacterEscape");
        sound.bestScoreSound = new AudioClip("BestScore");
        // The second manager's source is left at its default settings.
        SoundManager2 sound2 = Make.Obj("SoundManager2", null, typeof(AudioSource), typeof(SoundManager2)).GetComponent<SoundManager2>();
        sound2.squirtSound = new AudioClip("Squirt");
        sound2.starFillSound_1 = new AudioClip("StarFill_1");
        sound2.starFillSound_2 = new AudioClip("StarFill_2");
        sound2.starFillSound_3 = new AudioClip("StarFill_3");
    }

    /// <summary>
    /// This helper is public because Prefabs builds its sprites with it too. The sprite shares
    /// Prefabs.atlas, so the call must come after Prefabs.Build has set the atlas.
    /// </summary>
    public static UISprite Sprite(string name, Transform parent, string sprite)
    {
        return Prefabs.Skin(Make.Obj(name, parent), sprite);
    }

    static UILabel Label(string name, Transform parent, string text)
    {
        // Made through Make.Add, so the label sits at its parent's origin with unit scale.
        UILabel label = Make.Add<UILabel>(name, parent);
        label.text = text;
        return label;
    }
}
