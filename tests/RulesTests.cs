/*
 * Plays levels through the same scripted Run commands (touch, move, release, wait, tilt, send) and
 * checks the HUD, physics, sound log, scene changes and saved data against the game's rules. All
 * collects the loaded objects of a type, Turn folds a transform's z rotation into 0 to 180
 * degrees, and Fill reads a HUD star bar. PourAndWin and DrawStrokes are input sequences made for
 * level 1-1's layout. Several tests load a level twice, or finish one first, to check what carries
 * over. EngineHost.Reset followed by clearing userData stands for a restart before saved data is
 * reloaded.
 */
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

// Star bars, tutorials, tilt, in-game buttons, sounds, effects, saved progress and reset, and the
// scoring, level reading and saved data rules they rest on.
public class RulesTests : GameTest
{
    static T[] All<T>() where T : Object
    {
        // The non-generic FindObjectsOfType returns Object[], so Cast turns it into the requested
        // type. Inactive objects are not returned.
        return Object.FindObjectsOfType(typeof(T)).Cast<T>().ToArray();
    }

    static float Turn(Component c)
    {
        // IEEERemainder maps 350 degrees to -10 and Abs gives 10, so a turn in either direction
        // counts the same.
        return (float)Math.Abs(Math.IEEERemainder(c.transform.eulerAngles.z, 360));
    }

    static float Fill(int star)
    {
        return Get<UIFilledSprite>("HUD/Star" + star).fillAmount;
    }

    // Pours on 1-1 (or 2-1) until the bubble bursts and the success screen has counted up.
    string PourAndWin()
    {
        // Holding at (0, 7) for 2 s pours the water. The 5 s after release let the success screen
        // finish counting.
        return Run("touch 0 7", "wait 2", "release", "wait 5");
    }

    // Horizontal lines on the left of 1-1, away from the water: 50 of the 300 line units each.
    void DrawStrokes(int count)
    {
        for (int i = 0; i < count; i++)
        {
            // Stroke i runs from x -14 to -4 at y = i - 8. Five strokes use 250 of the 300 units
            // and leave 50.
            Run("touch -14 " + (i - 8), "move -4 " + (i - 8), "release");
        }
    }

    [Fact]
    public void StarBarsFollowTheScore()
    {
        Level(1, 2);
        // All bars start full. Drawing a line lowers bar 3 part way, and pouring water lowers it
        // further, so both the line and the water left count toward it.
        Assert.Equal(new[] { 1f, 1f, 1f }, new[] { Fill(1), Fill(2), Fill(3) });
        Run("touch -10 3", "move 2 -1.5", "wait 0.5", "release", "wait 0.1");
        float drawn = Fill(3);
        Assert.InRange(drawn, 0.01f, 0.99f);
        Run("touch -8 7", "wait 1", "release", "wait 0.1");
        Assert.True(Fill(3) < drawn);
    }

    [Theory]
    [InlineData(1, "Tutorial_WaterSpawn(Clone)", null)]
    [InlineData(2, "Tutorial_LineDraw(Clone)", "PencilCaption")]
    [InlineData(3, "Tutorial_LineErasing(Clone)", "EraserCaption")]
    [InlineData(4, null, null)]
    public void TutorialsOnTheFirstLevels(int level, string tutorial, string caption)
    {
        Level(1, level);
        GameManagerScript game = GameManagerScript.instance;
        foreach (string clone in new[] { "Tutorial_WaterSpawn(Clone)", "Tutorial_LineDraw(Clone)", "Tutorial_LineErasing(Clone)" })
        {
            // Exactly one tutorial clone, or none on level 4, exists after loading.
            Assert.Equal(clone == tutorial, GameObject.Find(clone) != null);
        }
        Assert.Equal(caption != null, game.infoLabel.gameObject.activeSelf);
        Assert.Equal(caption != null, game.arrowSprite.activeSelf);
        if (caption != null)
        {
            // The caption matches the language table entry for the active language.
            Assert.Equal(Languages.GetValueOf(caption), game.infoLabel.text);
        }
    }

    // In package 4 gravity follows the tilt; other packages keep it down whatever the tilt. Water at
    // rest sleeps in package 1; in package 4 resting water is kept awake and a tilt moves it.
    [Theory]
    [InlineData(4, 9.8f, 0f)]
    [InlineData(1, 0f, -9.8f)]
    public void GravityFollowsTheTiltInPackageFour(int package, float gx, float gy)
    {
        Level(package, 1);
        // Gravity points down while the water settles. After 2 s the water sleeps only in package
        // 1.
        Run("tilt 0 -1");
        GameObject water = Drop(-6f, -8f);
        Run("wait 2");
        Assert.Equal(package == 1, water.GetComponent<ChipmunkBody>().isSleeping);
        float x = water.transform.position.x;
        // A tilt to the right gives gravity (9.8, 0) in package 4, and the water moves more than 1
        // unit right. Package 1 keeps (0, -9.8).
        Run("tilt 1 0", "wait 1");
        Assert.Equal(new Vector2(gx, gy), Chipmunk.gravity);
        Assert.Equal(gx > 0, water.transform.position.x > x + 1f);
    }

    // In-game and end screen buttons (in-game ones do nothing once won).
    [Theory]
    [InlineData(false, false, "ReplayInGameButtonClick", "LoadingScene", 1, false)]
    [InlineData(false, false, "BackToMenuInGameButtonClick", "MenuScene", 1, true)]
    [InlineData(false, true, "BackToMenuInGameButtonClick", "MenuScene", 1, false)]
    [InlineData(true, false, "ReplayInGameButtonClick", "EmptyGameScene", 1, false)]
    [InlineData(true, false, "ReplayButtonClick", "LoadingScene", 1, false)]
    [InlineData(true, false, "BackToMenuButtonClick", "MenuScene", 1, true)]
    [InlineData(true, false, "NextButtonClick", "LoadingScene", 2, false)]
    public void InGameButtons(bool won, bool bought, string button, string scene, int level, bool ad)
    {
        // The paid preference is written before the level loads. The bought row shows that Back to
        // menu then shows no ad.
        if (bought)
        {
            PlayerPrefs.SetInt("PopToSave_UnlockAllLevels", 1);
        }
        Level(1, 1);
        if (won)
        {
            PourAndWin();
        }
        // After a win the in-game Replay does nothing and the game scene stays. Next loads level
        // 2.
        string printed = Run("send GameManager " + button, "wait 0.4");
        Assert.Equal(scene, Application.loadedLevelName);
        Assert.Equal(level, GameManagerScript.levelIndexToLoad);
        Assert.Equal(ad, printed.Contains("AdMob: show"));
    }

    [Fact]
    public void SoundsPlayAsEventsHappen()
    {
        Level(1, 1);
        Assert.Contains("AudioSource SoundManager: play MenuMusic", Printed);
        Assert.Contains("SoundManager2: play Squirt", Run("touch 0 7"));
        string burst = Run("wait 2.5");
        // The pop must come before the character's escape, and the third star fill before the best
        // score sound.
        Assert.True(burst.IndexOf("play BubblePop") >= 0 && burst.IndexOf("play BubblePop") < burst.IndexOf("play CharacterEscape"), burst);
        string end = Run("release", "wait 5");
        Assert.True(end.IndexOf("play StarFill_3") >= 0 && end.IndexOf("play StarFill_3") < end.IndexOf("play BestScore"), end);

        Level(1, 4);
        string lasered = "";
        for (int i = 0; i < 10; i++)
        {
            // The drop is repeated ten times, 0.05 s apart, at the same point until the laser
            // sound appears in the log.
            Drop(10f, 3.2f);
            lasered += Run("wait 0.05");
        }
        Assert.Contains("SoundManager: play LaseredWater", lasered);

        Level(1, 5);
        string badBoy = "";
        // Drops repeat for up to 40 tries (4 s), stopping as soon as BadBoyPop appears.
        for (int i = 0; i < 40 && !badBoy.Contains("BadBoyPop"); i++)
        {
            Drop(10f, -3.5f);
            badBoy += Run("wait 0.1");
        }
        Assert.Contains("SoundManager: play BadBoyPop", badBoy);
    }

    [Fact]
    public void EffectsDoTheirThing()
    {
        Level(1, 2);
        Assert.Equal(new Vector3(2048f, 1536f, 1f), GameObject.Find("Fader/Sprite").transform.localScale);
        Transform ground = All<CreatedMeshScript>()[0].transform;
        Transform shadow = ground.Find("Shadow");
        // The shadow sits 0.5 right and 0.5 below the ground, at z 1.1.
        Assert.Equal(new Vector3(ground.position.x + 0.5f, ground.position.y - 0.5f, 1.1f), shadow.position);
        UISprite idle = GameObject.Find("GAME_PANEL/Bubble(Clone)/Character").GetComponent<UISprite>();
        Transform arrow = GameObject.Find("HUD/ArrowSprite").transform;
        string frame = idle.spriteName;
        Vector3 scale = arrow.localScale;
        Run("wait 0.5");
        Assert.NotEqual(scale, arrow.localScale);
        // The arrow pulses: half a second later its scale has changed and stays above 1 and at
        // most 1.2.
        Assert.True(arrow.localScale.x > 1f && arrow.localScale.x <= 1.2f);
        Run("wait 0.5");
        Assert.NotEqual(frame, idle.spriteName);
        Assert.StartsWith("idle_", idle.spriteName);

        Run("touch -10 3", "move 2 -1.5", "wait 0.5", "release", "touch -8 7", "wait 0.5");
        // Only active pooled drops count. The visuals system holds one particle per drop and at
        // least as many sparks.
        GameObject[] water = WaterPoolManager.poolWaters.Where(w => w.gameObject.activeSelf).Select(w => w.gameObject).ToArray();
        WaterVisualsManager visuals = WaterVisualsManager.instance;
        Assert.Equal(water.Length, visuals.GetComponent<ParticleSystem>().particleCount);
        Assert.True(visuals.sparkParticleSystem.particleCount >= water.Length);
        // The drop's trail stretches with the distance moved in a frame (frames without a physics step have none).
        bool stretched = false;
        for (int i = 0; i < 3 && !stretched; i++)
        {
            Run("wait 0.016");
            stretched = water.Any(w => w.transform.Find("Drop").localScale.y > 0.005f);
        }
        Assert.True(stretched);
        ParticleSystem pops = GameObject.Find("BubblePopParticleManager").GetComponent<ParticleSystem>();
        Assert.Equal(0, pops.particleCount);
        Run("wait 2", "release", "wait 4");
        // After the burst the pop system holds exactly emitCount particles.
        Assert.Equal(BubblePopParticleManager.instance.emitCount, pops.particleCount);
        // A drop placed at z 3 is flattened to z 0 within a frame.
        GameObject lifted = Drop(-12f, 0f, 3f);
        Run("wait 0.05");
        Assert.Equal(0f, lifted.transform.position.z);

    }

    [Fact]
    public void ProgressIsSavedBetweenRuns()
    {
        Level(1, 1);
        PourAndWin();
        Level(4, 1);
        // Level 4-1 is won with a left-down tilt and a longer wait of 3 s pouring and 8 s
        // counting.
        Run("tilt -1 -1", "touch 0 6", "wait 3", "release", "wait 8");
        int first = UserDataManager.userData.GetLevelUserData(1, 1).highScore;
        int second = UserDataManager.userData.GetLevelUserData(4, 1).highScore;
        EngineHost.Reset();
        UserDataManager.userData = null;
        UserDataManager.LoadData();
        // Entries reload in the order they were saved, 1-1 then 4-1. The total point count is the
        // sum of their high scores.
        Assert.Equal(new[] { "1-1", "4-1" }, UserDataManager.userData.levelUserDatas.Select(l => l.packageIndex + "-" + l.levelIndex));
        Assert.Equal(3, UserDataManager.userData.GetLevelUserData(1, 1).starCount);
        Assert.Equal(first + second, UserDataManager.CalculateTotalPoint());
        Assert.True(first > 0 && second > 0);
    }

    [Fact]
    public void ResetPutsObjectsBackAndRemovesLines()
    {
        Level(1, 5);
        // Loading the level twice makes the first load's objects stale, so the cache must hold
        // only the second load's objects.
        Level(1, 5);
        LevelObject[] obstacles = GameObject.Find("GAME_PANEL").GetComponentsInChildren<LevelObject>();
        // The first load's objects, destroyed with it, are no longer cached.
        Assert.Equal(obstacles.OrderBy(o => o.name), LevelObject.levelObjects.OrderBy(o => o.name));
        Vector3[] places = obstacles.Select(o => o.transform.position).ToArray();
        // A line at the bottom left and 2 s of play leave at least one obstacle turned by more
        // than 10 degrees.
        Run("touch -14 -8", "move -10 -8", "release", "wait 2");
        Assert.Single(All<LineScript>());
        Assert.Contains(obstacles, o => Turn(o) > 10f);
        // The reset puts every obstacle back at its recorded position with a turn under 0.01
        // degrees.
        LevelObject.ResetAllLevelObjects();
        for (int i = 0; i < obstacles.Length; i++)
        {
            Assert.Equal(places[i], obstacles[i].transform.position);
            Assert.True(Turn(obstacles[i]) < 0.01f);
        }
        LineDrawer.instance.Reset();
        // Unity destroys objects at the end of a frame, so a short wait is needed before the
        // removed lines are gone.
        Run("wait 0.05");
        Assert.Empty(All<LineScript>());
    }

    // Scoring: liquid = water left x 9, line = line left x 3, stars by the percentage of the maximum
    // against the level's limits, star points 100/300/600.
    [Theory]
    [InlineData(0, 3)]
    [InlineData(2, 2)]
    [InlineData(5, 1)]
    public void PointsAndStarsFollowTheRules(int strokes, int stars)
    {
        // Each stroke costs 50 line units. Five strokes leave 50, which gives 150 line points.
        Level(1, 1);
        DrawStrokes(strokes);
        PourAndWin();
        GameManagerScript game = GameManagerScript.instance;
        LiquidSpawnerScript spawner = game.liquidSpawners[0];
        LineDrawer drawer = LineDrawer.instance;
        Assert.Equal(spawner.GetLeftWaterCount() * 9, game.liquidPoints);
        Assert.Equal(drawer.GetLeftLineCount() * 3, game.linePoints);
        int max = spawner.startingWaterCapacity * 9 + drawer.lineDrawLimit * 3;
        // The percentage is rounded up, so 61.2 counts as 62.
        int percent = Mathf.CeilToInt((game.liquidPoints + game.linePoints) * 100f / max);
        Assert.Equal(percent >= game.threeStarLimit ? 3 : percent >= game.twoStarLimit ? 2 : 1, game.collectedLeafCount);
        Assert.Equal(stars, game.collectedLeafCount);
        // The star points are indexed by stars: 1 gives 100, 2 gives 300 and 3 gives 600.
        Assert.Equal(new[] { 0, 100, 300, 600 }[stars], game.starPoints);
        Assert.Equal(game.liquidPoints + game.linePoints + game.starPoints, game.totalPoints);
        Assert.Equal(game.totalPoints.ToString(), Get<UILabel>("HUD/SuccessEnd/TotalPoints").text);
        LevelUserData saved = UserDataManager.userData.GetLevelUserData(1, 1);
        Assert.Equal((stars, game.totalPoints), (saved.starCount, saved.highScore));
    }

    [Fact]
    public void WorseReplayKeepsHighScoreAndStars()
    {
        Level(1, 1);
        PourAndWin();
        int best = GameManagerScript.instance.totalPoints;
        Level(1, 1);
        // On reload the top score label shows the earlier best.
        Assert.Equal(best.ToString(), GameManagerScript.instance.topScoreLabel.text);
        DrawStrokes(5);
        string printed = PourAndWin();
        Assert.True(GameManagerScript.instance.totalPoints < best);
        // A lower total plays no best score sound. The saved entry keeps 3 stars and the best
        // score, and no second entry is added.
        Assert.DoesNotContain("BestScore", printed);
        LevelUserData saved = UserDataManager.userData.GetLevelUserData(1, 1);
        Assert.Equal((3, best), (saved.starCount, saved.highScore));
        Assert.Single(UserDataManager.userData.levelUserDatas);
    }

    // Version 101: no background and no movement data; the default set stays.
    [Fact]
    public void Version101LevelKeepsTheDefaultBackground()
    {
        Level(2, 1);
        GameBackgroundScript background = All<GameBackgroundScript>()[0];
        // Level 2-1 leaves the set name empty and the forest material in place. The bubble has no
        // movement, there is one spawner, and the bubble rests near (0, 1, 0).
        Assert.Equal("", background.selectedSetName);
        Assert.Equal("ForestBackground", background.renderer.sharedMaterial.name);
        ExplodingObjectScript_G bubble = All<ExplodingObjectScript_G>().Single();
        Assert.Equal(ExplodingObjectScript_G.MoveMode.None, bubble.moveMode);
        Assert.Single(All<LiquidSpawnerScript>());
        Assert.True(Vector3.Distance(new Vector3(0f, 1f, 0f), bubble.transform.position) < 0.5f);
    }

    // Version 102: background and the portal points' movement are read.
    [Fact]
    public void Version102LevelReadsBackgroundAndMovement()
    {
        Level(1, 4);
        GameBackgroundScript background = All<GameBackgroundScript>()[0];
        Assert.Equal("Desert", background.selectedSetName);
        Assert.Equal("DesertBackground", background.renderer.sharedMaterial.name);
        // Sorting by moveMode puts Circular before Path. Both points must move more than 0.1 in
        // one second.
        PortalPointScript[] points = All<PortalPointScript>().OrderBy(p => p.moveMode).ToArray();
        Assert.Equal(new[] { PortalPointScript.MoveMode.Circular, PortalPointScript.MoveMode.Path }, points.Select(p => p.moveMode));
        Vector3[] before = points.Select(p => p.transform.position).ToArray();
        Run("wait 1");
        Assert.All(points.Select((p, i) => Vector3.Distance(before[i], p.transform.position)), d => Assert.True(d > 0.1f, "moved " + d));
    }

    // Saved data: a missing file is created empty; a save and load keeps every entry.
    [Fact]
    public void SavedDataSurvivesAReload()
    {
        string file = Application.persistentDataPath + "/UserData.dta";
        // Each test starts with no data file, and LoadData creates it with no entries.
        Assert.False(File.Exists(file));
        UserDataManager.LoadData();
        Assert.True(File.Exists(file));
        Assert.Empty(UserDataManager.userData.levelUserDatas);

        UserDataManager.userData.levelUserDatas.Add(new LevelUserData { packageIndex = 3, levelIndex = 22, starCount = 2, highScore = 1500 });
        UserDataManager.userData.levelUserDatas.Add(new LevelUserData { packageIndex = 1, levelIndex = 4, starCount = 1, highScore = 700 });
        UserDataManager.SaveData();
        UserDataManager.userData = null;
        UserDataManager.LoadData();
        // Entries come back in the order they were added, 3-22 before 1-4, with every field kept.
        Assert.Equal(new[] { (3, 22, 2, 1500), (1, 4, 1, 700) },
            UserDataManager.userData.levelUserDatas.Select(l => (l.packageIndex, l.levelIndex, l.starCount, l.highScore)));
    }
}
