using System.Linq;
using UnityEngine;
using Xunit;

// The game scene (EmptyGameScene) and the rules they rest on, driven through the host's scene and commands.
public class GameTests : GameTest
{
    static GameObject[] Lines()
    {
        return Object.FindObjectsOfType(typeof(LineScript)).Cast<LineScript>().Select(l => l.gameObject).ToArray();
    }

    // How near any drawn line's mesh comes to (x, y).
    static float Reach(float x, float y)
    {
        return Lines().SelectMany(l => l.GetComponent<MeshFilter>().sharedMesh.vertices)
            .Min(v => Vector2.Distance(new Vector2(v.x, v.y), new Vector2(x, y)));
    }

    static Vector3[] Waters()
    {
        return WaterPoolManager.poolWaters.Where(w => w.gameObject.activeSelf).Select(w => w.gameObject.transform.position).ToArray();
    }

    // Both file versions build the objects, terrain, background, line limit, tools and star limits.
    [Theory]
    [InlineData(1, 4, "Desert", "Booster,Bubble,Bubble,Laser,Portal,Spike")]
    [InlineData(1, 5, "Snow", "BadBoy,Bubble,CrossJointObstacle,JointObstacle,MotoredCrossJointObstacle,MotoredJointObstacle,Water,Water,Water,Water,Water")]
    [InlineData(2, 1, "Forest", "Bubble")]
    public void LevelFileBuildsTheLevel(int package, int level, string set, string objects)
    {
        Level(package, level);
        var built = GameObject.Find("GAME_PANEL").transform.Cast<Transform>().Where(t => t.gameObject.activeSelf)
            .Select(t => t.name.Replace("(Clone)", "")).OrderBy(n => n, System.StringComparer.Ordinal);
        Assert.Equal(objects, string.Join(",", built));
        Assert.Equal(100, Get<LiquidSpawnerScript>("LiquidSpawner(Clone)").startingWaterCapacity);
        Transform floor = GameObject.Find("MeshCreator/Floor").transform;
        ChipmunkPolyShape[] shapes = floor.GetComponentsInChildren<ChipmunkPolyShape>();
        Assert.Equal(2, shapes.Length);
        Assert.All(shapes, s => Assert.All(s.verts, v => Assert.InRange(v.y, -11f, -9f)));
        Assert.Equal(set + "Background", GameObject.Find("Background").renderer.sharedMaterial.name);
        Assert.Equal(set + "Ground", floor.renderer.sharedMaterial.name);
        Assert.Equal(set + "Border", floor.Find("Border").renderer.sharedMaterial.name);
        LineDrawer drawer = LineDrawer.instance;
        Assert.Equal(300, drawer.lineDrawLimit);
        Assert.Equal(new[] { 0, 1, 2, 3, -1 }, drawer.allowedLineTypeIndexes);
        Assert.Equal(50, GameManagerScript.instance.twoStarLimit);
        Assert.Equal(75, GameManagerScript.instance.threeStarLimit);
    }

    // A level without a file logs "LEVEL NOT FOUND" and builds nothing.
    [Fact]
    public void MissingLevelIsLogged()
    {
        Level(3, 9);
        Assert.Contains("LEVEL NOT FOUND", Printed);
        Assert.Equal(0, GameObject.Find("GAME_PANEL").transform.childCount);
        Assert.Null(GameObject.Find("LiquidSpawner(Clone)"));
    }

    // Lines cost their type's multiplier and water rests on them instead of reaching the bubble below.
    [Fact]
    public void DrawnLinesCostTheirTypeAndHoldWater()
    {
        Level(1, 4);
        LineDrawer drawer = LineDrawer.instance;
        Run("touch -12 5", "move -4 4", "release");
        int pencil1 = drawer.GetUsedLineCount();
        Run("check HUD/Tools/Pencil3 true", "touch -4 -3", "move 4 -4", "release");
        Assert.True(pencil1 > 20);
        Assert.Equal(4 * pencil1, drawer.GetUsedLineCount());
        Assert.Equal(1f - 4 * pencil1 / 300f, GameManagerScript.instance.lineProgressBar.fillAmount, 3);
        Assert.Equal(new[] { "Line1", "Line3" }, Lines().Select(l => l.renderer.sharedMaterial.name).OrderBy(n => n));

        ExplodingObjectScript_G bubbleA = Object.FindObjectsOfType(typeof(ExplodingObjectScript_G)).Cast<ExplodingObjectScript_G>()
            .Single(b => b.transform.position.x < 0f);
        Run("touch -10 7", "wait 0.5", "release", "wait 2");
        Assert.True(LiquidSpawnerScript.instance.GetLeftWaterCount() < 95);
        Assert.Equal(0, bubbleA.SuckedWaterParticleCount);
        Assert.Contains(Waters(), p => p.y > 4f && p.x > -12f && p.x < -4f);

        // A quick stroke, one frame long, still reaches the finger.
        Run("touch -12 -6");
        EngineHost.Move(Camera.main.WorldToScreenPoint(new Vector3(-8f, -6f, 0f)));
        EngineHost.Frame();
        Run("release");
        Assert.True(Reach(-8f, -6f) < 0.5f);
    }

    // 1-3 comes with a pre-drawn line; erasing its middle splits it and lets the water through.
    [Fact]
    public void EraserSplitsThePreDrawnLine()
    {
        Level(1, 3);
        Run("wait 0.1");
        Assert.Single(Lines());
        Run("check HUD/Tools/Eraser true", "touch -0.5 3.3", "move 0.5 2.9", "release");
        Assert.Equal(2, Lines().Length);
        Assert.True(Reach(0f, 3.1f) > 1f);
        Run("touch 0 7", "wait 1.5", "release", "wait 1");
        Assert.True(GameManagerScript.instance.IsGameEnded());
    }

    // The tool boxes pick pencil types and the eraser; tools a level does not allow are hidden.
    [Fact]
    public void ToolsSwitchAndHide()
    {
        Level(1, 1);
        LineDrawer drawer = LineDrawer.instance;
        Assert.False(drawer.eraserCheckBox.gameObject.activeSelf);
        Assert.False(drawer.lineTypes[1].multiplierLabel.transform.parent.gameObject.activeSelf);
        Assert.True(drawer.lineCheckBox.isChecked);

        Level(1, 4);
        drawer = LineDrawer.instance;
        Run("check HUD/Tools/Pencil2 true");
        Assert.Equal(DrawMode.Draw, drawer.drawMode);
        Assert.Same(drawer.lineTypes[1], drawer.selectedLineType);
        Assert.Equal("x2", drawer.lineTypes[1].multiplierLabel.text);
        Run("check HUD/Tools/Eraser true");
        Assert.Equal(DrawMode.Erase, drawer.drawMode);
        Assert.False(Get<UICheckbox>("HUD/Tools/Pencil2").isChecked);
        Run("check HUD/Tools/Pencil4 true");
        Assert.Equal(DrawMode.Draw, drawer.drawMode);
        Assert.Same(drawer.lineTypes[3], drawer.selectedLineType);
    }

    // Holding the spawner pours pool water with squirt and spray, up to its capacity; its fill level
    // (seen with the host's show) goes down from the top of the filler to its bottom.
    [Fact]
    public void SpawnerPoursUpToItsCapacity()
    {
        Level(1, 2);
        LiquidSpawnerScript spawner = LiquidSpawnerScript.instance;
        string fill = "show LiquidSpawner(Clone)/Filler";
        Assert.Contains("{_ProgressY=7.5}", Run(fill));
        Assert.Contains("SoundManager2: play Squirt", Run("touch -8 7", "wait 0.5"));
        Assert.Matches(@"\{_ProgressY=7\.[34]\d*\}", Run(fill));
        Assert.True(iTween.Count(spawner.gameObject) > 0);
        int poured = 100 - spawner.GetLeftWaterCount();
        Assert.InRange(poured, 5, 20);
        Assert.Equal(poured, Waters().Length);
        Assert.Contains("SoundManager2: stop", Run("wait 8"));
        Assert.Equal(0, spawner.GetLeftWaterCount());
        Assert.Matches(@"\{_ProgressY=6\.[45]\d*\}", Run(fill));
        Assert.Equal(0, iTween.Count(spawner.gameObject));
        Assert.Equal(1f, spawner.transform.localScale.x);
        Assert.True(Waters().Length <= 100);

        // Held, the spawner pours one drop each spawnInterval.
        Level(1, 1);
        spawner = LiquidSpawnerScript.instance;
        spawner.spawnInterval = 0.25f;
        int left = spawner.GetLeftWaterCount();
        Run("touch 0 7", "wait 1");
        Assert.InRange(left - spawner.GetLeftWaterCount(), 4, 5);
    }

    // Water falls and rests on the floor; a drop off the edge dies and its pool slot is reused.
    [Fact]
    public void WaterFallsRestsDiesAndIsReused()
    {
        Level(1, 2);
        int pool = WaterPoolManager.poolWaters.Count;
        GameObject kept = Drop(0f, 0f), lost = Drop(-16f, 0f);
        Run("wait 0.5");
        Assert.True(kept.transform.position.y < -1f);
        Run("wait 3");
        Assert.InRange(kept.transform.position.y, -8.85f, -8.65f);
        Assert.InRange(kept.transform.position.x, -0.1f, 0.1f);
        Assert.False(lost.activeSelf);
        Assert.Equal(pool, WaterPoolManager.poolWaters.Count);
        Assert.Same(lost, Drop(0f, 5f));
        Assert.True(lost.activeSelf);
    }

    // 1-1 won: points by the rules, three stars, success screen, best score, saved, Next offered.
    [Fact]
    public void FilledBubbleWinsAndSavesTheScore()
    {
        Level(1, 1);
        string log = Run("touch 0 7", "wait 2", "release", "wait 5");
        GameManagerScript game = GameManagerScript.instance;
        Assert.NotNull(GameObject.Find("HUD/SuccessEnd"));
        Assert.Equal(LiquidSpawnerScript.instance.GetLeftWaterCount() * 9, game.liquidPoints);
        Assert.Equal(300 * 3, game.linePoints);
        // (liquid + line) of the most (100 x 9 + 300 x 3) is over 75%: three stars, 600 points.
        Assert.Equal(3, game.collectedLeafCount);
        Assert.Equal(600, game.starPoints);
        Assert.Equal(game.liquidPoints + game.linePoints + 600, game.totalPoints);
        Assert.Equal(game.totalPoints.ToString(), Get<UILabel>("HUD/SuccessEnd/TotalPoints").text);
        Assert.Equal(game.liquidPoints.ToString(), Get<UILabel>("HUD/SuccessEnd/LiquidPoints").text);
        Assert.Equal(1f, Get<UIFilledSprite>("HUD/SuccessEnd/Star3").fillAmount);
        Assert.Contains("play BestScore", log);
        Assert.True(iTween.Count(game.topScoreSprite.gameObject) > 0);
        Assert.NotNull(GameObject.Find("HUD/SuccessEnd/NextButton"));
        UserDataManager.userData = null;
        UserDataManager.LoadData();
        LevelUserData saved = UserDataManager.userData.GetLevelUserData(1, 1);
        Assert.Equal(game.totalPoints, saved.highScore);
        Assert.Equal(3, saved.starCount);
    }

    // A full bad boy (1-5) bursts and the failed screen shows.
    [Fact]
    public void FullBadBoyFailsTheLevel()
    {
        Level(1, 5);
        Transform badBoy = GameObject.Find("GAME_PANEL/BadBoy(Clone)").transform;
        for (int i = 0; i < 15; i++)
        {
            Drop(badBoy.position.x, badBoy.position.y);
            Run("wait 0.05");
        }
        Assert.Contains("BAD BOY FAIL", Printed);
        Assert.Contains("play BadBoyPop", Run("wait 3"));
        Assert.False(badBoy.gameObject.activeSelf);
        Assert.NotNull(GameObject.Find("HUD/FailedEnd"));
        Assert.Null(GameObject.Find("HUD/SuccessEnd"));
    }

    // The moving, turning spike kills water. Poured as the README says, the water from the portal's twin
    // falls through the laser: the beam lets it pass while off and kills it while on, and the level is still won.
    [Fact]
    public void LaserAndSpikeKillWater()
    {
        Level(1, 4);
        Transform spike = GameObject.Find("GAME_PANEL/Spike(Clone)").transform;
        Vector3 spikeStart = spike.position;
        float spikeAngle = spike.eulerAngles.z;
        LaserColliderScript beam = Get<LaserColliderScript>("GAME_PANEL/Laser(Clone)/Collider");
        Run("wait 0.5");
        Assert.NotEqual(spikeStart.x, spike.position.x);
        Assert.NotEqual(spikeAngle, spike.eulerAngles.z);
        GameObject spiked = Drop(spike.position.x, spike.position.y + 0.6f), spared = Drop(-6f, -7f);
        Run("wait 0.3");
        Assert.False(spiked.activeSelf);
        Assert.True(spared.activeSelf);
        string off = Run("touch -10 7", "wait 2.5");
        Assert.False(beam.isActive);
        Assert.False(beam.GetComponent<UISprite>().enabled);
        Assert.DoesNotContain("LaseredWater", off);
        Assert.Contains(Waters(), p => Mathf.Abs(p.x - 10f) < 1.5f && p.y < 2f);
        string on = Run("wait 1");
        Assert.True(beam.isActive);
        int killed = (on.Length - on.Replace("play LaseredWater", "").Length) / "play LaseredWater".Length;
        Assert.True(killed > 0, on);
        Assert.Equal(10 * killed, LaserParticleManager.instance.particleSystem.particleCount);
        Run("wait 2.5", "release", "wait 6");
        Assert.NotNull(GameObject.Find("HUD/SuccessEnd"));
    }

    // The portal moves water to its twin keeping its speed; the booster pushes water along its axis.
    [Fact]
    public void PortalAndBoosterMoveWater()
    {
        Level(1, 4);
        Transform point1 = GameObject.Find("GAME_PANEL/Portal(Clone)/Point1").transform;
        Transform point2 = GameObject.Find("GAME_PANEL/Portal(Clone)/Point2").transform;
        GameObject ported = Drop(point1.position.x - 1f, point1.position.y + 1f);
        ported.GetComponent<ChipmunkBody>().velocity = new Vector2(4f, -4f);
        GameObject boosted = Drop(4.5f, -8.5f), idle = Drop(-6f, -8.5f);
        Run("wait 0.3");
        Assert.True(Vector3.Distance(ported.transform.position, point2.position) < 1.5f);
        Assert.InRange(ported.GetComponent<ChipmunkBody>().velocity.x, 3.5f, 4.5f);
        Run("wait 0.3");
        Assert.True(boosted.transform.position.x > 6.5f);
        Assert.True(boosted.GetComponent<ChipmunkBody>().velocity.x > 5f);
        Assert.InRange(idle.transform.position.x, -6.2f, -5.8f);
    }

    // Joints turn when water hits them, motored joints turn by themselves, all about their pivots.
    [Fact]
    public void JointsTurn()
    {
        Level(1, 5);
        string[] names = { "JointObstacle", "CrossJointObstacle", "MotoredJointObstacle", "MotoredCrossJointObstacle" };
        Transform[] joints = names.Select(n => GameObject.Find("GAME_PANEL/" + n + "(Clone)").transform).ToArray();
        float[] angles = joints.Select(j => j.eulerAngles.z).ToArray();
        Vector3[] pivots = joints.Select(j => j.position).ToArray();
        for (int i = 0; i < 5; i++)
        {
            Drop(-7.5f, 3f);
            Drop(-3.5f, -2f);
            Run("wait 0.1");
        }
        Run("wait 1");
        for (int i = 0; i < joints.Length; i++)
        {
            Assert.True(Mathf.Abs(((joints[i].eulerAngles.z - angles[i]) % 360f + 540f) % 360f - 180f) > 20f, names[i]);
            Assert.True(Vector3.Distance(pivots[i], joints[i].position) < 0.1f, names[i]);
        }
    }

    // Rule: the eraser takes off what it reaches: a trimmed end leaves one shorter line, a line wholly within
    // reach goes, and each part it touches goes even when it touches the line twice.
    [Theory]
    [InlineData("5 0", -5f, 0f, 1)]
    [InlineData("5 0", 5f, 0f, 1)]
    [InlineData("-4 0", -4.5f, 0f, 0)]
    [InlineData("5 0|5 1.4|-5 1.4", 0f, 0.7f, 3)]
    public void Rule_EraserRemovesWhatItReaches(string stroke, float x, float y, int lines)
    {
        Level(1, 4);
        Run("touch -5 0");
        Run(stroke.Split('|').Select(p => "move " + p).ToArray());
        Run("release");
        int vertices = Lines().Sum(l => l.GetComponent<MeshFilter>().sharedMesh.vertices.Length);
        Run("check HUD/Tools/Eraser true", System.FormattableString.Invariant($"touch {x} {y}"), "release");
        Assert.Equal(lines, Lines().Length);
        if (lines > 0)
        {
            Assert.True(Reach(x, y) > 0.6f);
            Assert.True(Lines().Sum(l => l.GetComponent<MeshFilter>().sharedMesh.vertices.Length) < vertices);
        }
    }

    // Rule: the stroke that uses up the line budget ends there, and no stroke draws after it.
    [Fact]
    public void Rule_LineBudgetEndsDrawing()
    {
        Level(1, 4);
        LineDrawer drawer = LineDrawer.instance;
        Run("check HUD/Tools/Pencil4 true", "touch -12 0", "move 12 0", "release", "wait 0.1");
        Assert.Equal(drawer.lineDrawLimit, drawer.GetUsedLineCount());
        Assert.Equal(0f, GameManagerScript.instance.lineProgressBar.fillAmount);
        Assert.InRange(Assert.Single(Lines()).renderer.bounds.max.x, 2f, 4f);
        Run("check HUD/Tools/Pencil1 true", "touch -5 -4", "move 5 -4", "release");
        Assert.Single(Lines());
        Assert.Equal(drawer.lineDrawLimit, drawer.GetUsedLineCount());
    }

    // Rule: a pre-drawn line costs nothing from the budget.
    [Fact]
    public void Rule_PreDrawnLineIsFree()
    {
        Level(1, 3);
        Assert.Single(Lines());
        Assert.Equal(0, LineDrawer.instance.GetUsedLineCount());
        Assert.Equal(1f, GameManagerScript.instance.lineProgressBar.fillAmount);
    }

    // Rule: bubble and bad boy take in water up to their capacity (the bubble's starting water counts), then the
    // game ends and further water is left alone.
    [Theory]
    [InlineData("Bubble", 10)]
    [InlineData("BadBoy", 0)]
    public void Rule_BalloonTakesInUpToItsCapacity(string name, int start)
    {
        Level(1, 5);
        // The pool holds the spawner's 100, the 5 lying drops and the bubble's 10 that a burst gives back.
        Assert.Equal(115, WaterPoolManager.poolWaters.Count);
        Transform balloon = GameObject.Find("GAME_PANEL/" + name + "(Clone)").transform;
        UIFilledSprite filler = balloon.Find("Filler").GetComponent<UIFilledSprite>();
        Assert.Equal(start / 15f, filler.fillAmount, 3);
        for (int i = start; i < 14; i++)
        {
            Drop(balloon.position.x, balloon.position.y);
            Run("wait 0.05");
        }
        Assert.Equal(14 / 15f, filler.fillAmount, 3);
        Assert.False(GameManagerScript.instance.IsGameEnded());
        Drop(balloon.position.x, balloon.position.y);
        Run("wait 0.05");
        Assert.True(GameManagerScript.instance.IsGameEnded());
        GameObject extra = Drop(balloon.position.x, balloon.position.y);
        Run("wait 0.05");
        Assert.True(extra.activeSelf);
        Assert.Equal(1f, filler.fillAmount);
    }
}
