// The prefabs the game scene instantiates, built once per process outside any scene. Sizes are world
// units for a camera at z = -20 looking at the plane z = 0 (about x -15..15, y -11.5..11.5 in view).
// Art is blank: materials, sprites and the atlas are named placeholders.
using UnityEngine;

/// <summary>
/// Builds each prefab once through EngineHost.Prefab and keeps it in a static field for GameScene
/// to wire into the loader and managers. Shapes, sensors, sprites and animations come from small
/// helpers, and the build order follows which prefab reads which.
/// </summary>
public static class Prefabs
{
    /// <summary>
    /// The atlas also serves as the built flag: it is set first in Build, so a non-null atlas means
    /// Build has already run.
    /// </summary>
    public static UIAtlas atlas;
    public static GameObject water, jointObstacle, crossJointObstacle, booster, laser, portal, spike, liquidSpawner,
        explodingObject, motoredJointObstacle, motoredCrossJointObstacle, preDrawnLine, badBoy, terrainSegment,
        flyingCharacter, tutorialWaterSpawn, tutorialLineDraw, tutorialLineErasing;
    /// <summary>
    /// Balloon sprite names: each balloon starts on the first name, and ExplodingObject hands the
    /// whole set to its script.
    /// </summary>
    static readonly string[] balloons = { "Balloon_Blue", "Balloon_Green", "Balloon_Pink" };

    public static void Build()
    {
        // A second call, from a later game scene build, keeps the first set of prefabs.
        if (atlas != null)
        {
            return;
        }
        // The atlas is built first because Skin and GameScene.Sprite read it; a sprite made
        // earlier would get no atlas.
        atlas = EngineHost.Prefab(Atlas).GetComponent<UIAtlas>();
        water = EngineHost.Prefab(Water);
        // The terrain segment is a poly shape with an empty collision type and no body of its own.
        terrainSegment = EngineHost.Prefab(() => Shape<ChipmunkPolyShape>("TerrainSegment", null, "").gameObject);
        // flyingCharacter must exist before ExplodingObject and BadBoy, which read
        // flyingCharacter.transform.
        flyingCharacter = EngineHost.Prefab(FlyingCharacter);
        explodingObject = EngineHost.Prefab(ExplodingObject);
        badBoy = EngineHost.Prefab(BadBoy);
        laser = EngineHost.Prefab(Laser);
        portal = EngineHost.Prefab(Portal);
        spike = EngineHost.Prefab(Spike);
        booster = EngineHost.Prefab(Booster);
        // The two flags pick the kind: cross adds a second bar and motor adds a motor.
        jointObstacle = EngineHost.Prefab(() => Joint("JointObstacle", typeof(JointObstacleScript), false, false));
        crossJointObstacle = EngineHost.Prefab(() => Joint("CrossJointObstacle", typeof(CrossJointObstacleScript), true, false));
        motoredJointObstacle = EngineHost.Prefab(() => Joint("MotoredJointObstacle", typeof(MotoredJointObstacleScript), false, true));
        motoredCrossJointObstacle = EngineHost.Prefab(() => Joint("MotoredCrossJointObstacle", typeof(MotoredCrossJointObstacleScript), true, true));
        liquidSpawner = EngineHost.Prefab(LiquidSpawner);
        // preDrawnLine is only an object carrying PreDrawnLineScript.
        preDrawnLine = EngineHost.Prefab(() => Make.Obj("PreDrawnLine", null, typeof(PreDrawnLineScript)));
        tutorialWaterSpawn = EngineHost.Prefab(() =>
        {
            Tutorial_WaterSpawn t = Make.Add<Tutorial_WaterSpawn>("Tutorial_WaterSpawn", null);
            t.graphicalTransform = Picture("Hand", t.transform, 0f, -1.5f);
            return Front(t);
        });
        tutorialLineDraw = EngineHost.Prefab(() =>
        {
            Tutorial_LineDraw t = Make.Add<Tutorial_LineDraw>("Tutorial_LineDraw", null);
            t.lineTransform = Picture("Line", t.transform, 0f, 0f);
            // The line picture sits at the origin, and the hand sits 2 to the right and 1 below.
            t.handTransform = Picture("Hand", t.transform, 2f, -1f);
            return Front(t);
        });
        tutorialLineErasing = EngineHost.Prefab(() =>
        {
            Tutorial_LineErasing t = Make.Add<Tutorial_LineErasing>("Tutorial_LineErasing", null);
            t.handTransform = Picture("Hand", t.transform, 0f, -1f);
            return Front(t);
        });
    }

    public static Material Mat(string name)
    {
        // Every call makes a new material, so two calls with the same name give two separate
        // materials.
        return new Material(Shader.Find("Unlit/Transparent")) { name = name };
    }

    public static UISprite Skin(GameObject g, string sprite)
    {
        UISprite s = g.AddComponent<UISprite>();
        // Reads the static atlas, which is set at the start of Build.
        s.atlas = atlas;
        s.spriteName = sprite;
        return s;
    }

    // Sprites for the animations: idle_0..3 (a balloon's character) and fly_0..3 (the escaping one).
    static GameObject Atlas()
    {
        UIAtlas a = Make.Add<UIAtlas>("GameAtlas", null);
        foreach (string anim in new[] { "idle_", "fly_" })
        {
            for (int i = 0; i < 4; i++)
            {
                // Eight entries, idle_0 to idle_3 and fly_0 to fly_3, each a 64 x 64 rectangle at
                // the origin. Animated starts each animation on its "0" frame, which must be among
                // these entries.
                a.spriteList.Add(new UIAtlas.Sprite { name = anim + i, inner = new Rect(0f, 0f, 64f, 64f) });
            }
        }
        return a.gameObject;
    }

    static T Shape<T>(string name, Transform parent, string collisionType) where T : ChipmunkShape
    {
        T shape = Make.Add<T>(name, parent);
        shape.collisionType = collisionType;
        return shape;
    }

    // A sensor of the given type on its own kinematic body (its script moves the body), since the
    // collision handlers send to the sensor body's object.
    static T Sensor<T>(string name, Transform parent, string collisionType) where T : ChipmunkShape
    {
        T shape = Shape<T>(name, parent, collisionType);
        shape.isSensor = true;
        shape.gameObject.AddComponent<ChipmunkBody>().isKinematic = true;
        return shape;
    }

    static SpriteAnimationScript_G Animated(string name, Transform parent, string anim, SpriteAnimation_G.Mode mode)
    {
        SpriteAnimationScript_G script = GameScene.Sprite(name, parent, anim + "0").gameObject.AddComponent<SpriteAnimationScript_G>();
        // Each animation plays at 0.25 s a frame, so its four frames last one second.
        script.spriteAnimations = new[] { new SpriteAnimation_G { name = anim, mode = mode, state = SpriteAnimation_G.State.Playing, frameDuration = 0.25f } };
        return script;
    }

    static MeshRenderer Picture(string name, Transform parent, float x, float y)
    {
        // A 1 x 1 quad at (x, y) under parent, with its own material named after the object.
        GameObject g = Make.Obj(name, parent, typeof(MeshFilter), typeof(MeshRenderer));
        g.transform.localPosition = new Vector3(x, y, 0f);
        g.GetComponent<MeshFilter>().sharedMesh = Quad();
        g.renderer.sharedMaterial = Mat(name);
        return g.GetComponent<MeshRenderer>();
    }

    static GameObject Front(Component tutorial)
    {
        // World z -2 puts the tutorial in front of the lines at z -1 and the level at z 0, for the
        // camera at z -20 looking along +z.
        tutorial.transform.position = new Vector3(0f, 0f, -2f);
        return tutorial.gameObject;
    }

    static Mesh Quad()
    {
        // With h = 0.5 the quad is 1 x 1 unit centred on the origin, and triangles 0-2-1 and 0-3-2
        // cover it.
        const float h = 0.5f;
        Mesh mesh = new Mesh();
        mesh.vertices = new[] { new Vector3(-h, -h, 0f), new Vector3(h, -h, 0f), new Vector3(h, h, 0f), new Vector3(-h, h, 0f) };
        mesh.triangles = new[] { 0, 2, 1, 0, 3, 2 };
        return mesh;
    }

    // Water: radius 0.25, mass 0.05, speed limit 10; pooled by WaterPoolManager.
    static GameObject Water()
    {
        ChipmunkCircleShape shape = Shape<ChipmunkCircleShape>("Water", null, "water");
        GameObject g = shape.gameObject;
        g.tag = "WaterParticle";
        shape.radius = 0.25f;
        shape.friction = 0.1f;
        g.AddComponent<ChipmunkBody>().mass = 0.05f;
        TrailRenderer trail = g.AddComponent<TrailRenderer>();
        trail.sharedMaterial = Mat("WaterTrail");
        trail.time = 0.1f;
        // The trail lasts 0.1 s and starts 0.4 wide, a little under the drop's 0.5 diameter.
        trail.startWidth = 0.4f;
        g.AddComponent<WaterParticleScript>().trailRenderer = trail;
        g.AddComponent<PositionManager>();
        // The drop sprite is a child object that carries TrailScript.
        GameScene.Sprite("Drop", g.transform, "Drop").gameObject.AddComponent<TrailScript>();
        return g;
    }

    static GameObject FlyingCharacter()
    {
        // PlayAndDestroy, unlike the looping idle character on the balloons.
        SpriteAnimationScript_G character = Animated("FlyingCharacter", null, "fly_", SpriteAnimation_G.Mode.PlayAndDestroy);
        character.gameObject.AddComponent<CustomTrailRenderer>().material = Mat("CharacterTrail");
        return character.gameObject;
    }

    // A balloon: "baloon" sensor circle, its sprite, filler, idle character and the LoopPath child its
    // movement reads. Its script sets the radius in Awake to 0.65 x totalParticleToSuck / 15 from the
    // prefab's value (35: 1.52) before the level sets it; Start then scales by the level's capacity / 15.
    static GameObject Balloon(string name, System.Type script, out UISprite balloon, out UISprite filler)
    {
        // Sensor supplies the kinematic body. The script is added as a plain Type, so callers
        // fetch it with GetComponent.
        GameObject g = Sensor<ChipmunkCircleShape>(name, null, "baloon").gameObject;
        g.AddComponent(script);
        balloon = GameScene.Sprite("Balloon", g.transform, balloons[0]);
        // The filler is a UIFilledSprite, so its atlas and sprite name are set here rather than
        // through Skin, which adds a plain UISprite.
        filler = Make.Add<UIFilledSprite>("Filler", g.transform);
        filler.atlas = atlas;
        filler.spriteName = "Filler";
        // The LoopPath child is created empty at the balloon's origin.
        Make.Obj("Path", g.transform, typeof(LoopPath));
        Animated("Character", g.transform, "idle_", SpriteAnimation_G.Mode.Loop).gameObject.AddComponent<IdleCharacter_G>();
        return g;
    }

    static GameObject ExplodingObject()
    {
        GameObject g = Balloon("Bubble", typeof(ExplodingObjectScript_G), out UISprite balloon, out UISprite filler);
        ExplodingObjectScript_G s = g.GetComponent<ExplodingObjectScript_G>();
        s.totalParticleToSuck = 35;
        s.baloonTransform = balloon;
        s.fillerTransform = filler;
        s.randomTextureSet = balloons;
        s.flyingCharacter = flyingCharacter.transform;
        s.pathVisualMaterial = Mat("BubblePath");
        return g;
    }

    static GameObject BadBoy()
    {
        GameObject g = Balloon("BadBoy", typeof(BadBoyScript_G), out UISprite balloon, out UISprite filler);
        BadBoyScript_G s = g.GetComponent<BadBoyScript_G>();
        // This is the same 35 as the bubble, so both kinds start from the same radius.
        s.totalParticleToSuck = 35;
        s.baloonTransform = balloon;
        s.fillerTransform = filler;
        // The set holds a single name, so any pick from it is BadBoy.
        s.randomTextureSet = new[] { "BadBoy" };
        s.flyingCharacter = flyingCharacter.transform;
        s.pathVisualMaterial = Mat("BadBoyPath");
        return g;
    }

    // Laser: end bodies Point1/Point2 (placed by the level) and the "laser" beam sensor on Collider.
    static GameObject Laser()
    {
        Laser_G_Script s = Make.Add<Laser_G_Script>("Laser", null);
        // The two ends start 4 units apart, at x -2 and x 2.
        s.point1 = LaserPoint("Point1", s.transform, -2f);
        s.point2 = LaserPoint("Point2", s.transform, 2f);
        // The beam is a sensor, so it reports contacts without pushing drops.
        ChipmunkSegmentShape beam = Sensor<ChipmunkSegmentShape>("Collider", s.transform, "laser");
        beam.radius = 0.1f;
        beam.gameObject.AddComponent<LaserColliderScript>();
        Skin(beam.gameObject, "LaserBeam");
        return s.gameObject;
    }

    static Transform LaserPoint(string name, Transform parent, float x)
    {
        UISprite point = GameScene.Sprite(name, parent, "LaserPoint");
        point.gameObject.AddComponent<ChipmunkBody>().isKinematic = true;
        point.transform.localPosition = new Vector3(x, 0f, 0f);
        return point.transform;
    }

    // Portal: Point1/Point2, each a "portal" sensor of radius 0.6 with a LoopPath child.
    static GameObject Portal()
    {
        Portal_G_Script s = Make.Add<Portal_G_Script>("Portal", null);
        s.styleOneColor = new Color(0.3f, 0.6f, 1f);
        s.styleTwoColor = new Color(1f, 0.6f, 0.2f);
        s.styleThreeColor = new Color(0.4f, 1f, 0.4f);
        s.styleFourColor = new Color(0.8f, 0.4f, 1f);
        for (int i = 1; i <= 2; i++)
        {
            ChipmunkCircleShape point = Sensor<ChipmunkCircleShape>("Point" + i, s.transform, "portal");
            point.radius = 0.6f;
            // Point 1 is at x -3 and point 2 at x 3, 6 units apart.
            point.transform.localPosition = new Vector3(i * 6f - 9f, 0f, 0f);
            // Each point gets its own material instance through Mat.
            point.gameObject.AddComponent<PortalPointScript>().pathVisualMaterial = Mat("PortalPath");
            Skin(point.gameObject, "Portal");
            Make.Obj("Path", point.transform, typeof(LoopPath));
        }
        return s.gameObject;
    }

    // Spike: a "spike" box sensor, 0.7 x pieces wide and 0.7 high (set by its script).
    static GameObject Spike()
    {
        ChipmunkBoxShape shape = Sensor<ChipmunkBoxShape>("Spike", null, "spike");
        shape.gameObject.AddComponent<SpikeScript_G>().visualSprite = GameScene.Sprite("Visual", shape.transform, "Spike");
        return shape.gameObject;
    }

    // Booster: its "booster" sensor Area spans 1.5 wide and 4 along the booster's up from its origin.
    static GameObject Booster()
    {
        BoosterScript s = Make.Obj("Booster", null, typeof(ParticleSystem), typeof(BoosterScript)).GetComponent<BoosterScript>();
        s.particleSystem = s.GetComponent<ParticleSystem>();
        s.maxForce = 150f;
        Skin(s.gameObject, "Booster");
        ChipmunkBoxShape area = Sensor<ChipmunkBoxShape>("Area", s.transform, "booster");
        // Centred 2 up with a height of 4, the box runs from the booster's origin to 4 along its
        // local up, 0.75 to each side.
        area.transform.localPosition = new Vector3(0f, 2f, 0f);
        area.transform.localScale = new Vector3(1.5f, 4f, 1f);
        area.gameObject.AddComponent<BoosterAreaScript>();
        s.boosterAreaTransform = area.transform;
        return s.gameObject;
    }

    // A turning obstacle: a dynamic body (mass 0.5) pinned at its origin, bars 4 x 0.3 (two crossed
    // for the cross kinds) in the group "joint" that drawn lines have; the motored kinds turn at speed.
    static GameObject Joint(string name, System.Type script, bool cross, bool motor)
    {
        GameObject g = Make.Obj(name, null, typeof(ChipmunkBody), typeof(Rigidbody), script);
        g.GetComponent<ChipmunkBody>().mass = 0.5f;
        // There is one bar, or two for the cross kinds; the second is turned 90° so that the bars
        // cross.
        for (int i = 0; i < (cross ? 2 : 1); i++)
        {
            ChipmunkBoxShape bar = Shape<ChipmunkBoxShape>("Bar" + (i + 1), g.transform, "");
            bar.size = new Vector2(4f, 0.3f);
            bar.group = "joint";
            bar.friction = 0.3f;
            bar.transform.localEulerAngles = new Vector3(0f, 0f, i * 90f);
            Skin(bar.gameObject, "Bar");
        }
        // Motored cross obstacles pin on a child named "Joint" whose transform goes to the script;
        // every other kind puts the pivot and any motor on the root itself.
        GameObject pin = cross && motor ? Make.Obj("Joint", g.transform) : g;
        pin.AddComponent<ChipmunkPivotJoint>();
        if (motor)
        {
            pin.AddComponent<ChipmunkSimpleMotor>();
        }
        if (cross && motor)
        {
            // This is reached only when cross and motor are both set, which is the case only for
            // the call passing MotoredCrossJointObstacleScript, so the component is present.
            g.GetComponent<MotoredCrossJointObstacleScript>().jointTransform = pin.transform;
        }
        return g;
    }

    // Liquid spawner: touched within 60 px (clickRadius 120) of its origin it pours, one drop per
    // ~2 frames at 6 units/s from SpawnPoint, 1.2 along Pivot's x axis (the level sets Pivot's angle).
    static GameObject LiquidSpawner()
    {
        LiquidSpawnerScript s = Make.Add<LiquidSpawnerScript>("LiquidSpawner", null);
        s.bodyObject = GameScene.Sprite("Body", s.transform, "Spawner").gameObject;
        s.turnablePivot = Make.Obj("Pivot", s.transform).transform;
        GameScene.Sprite("Nozzle", s.turnablePivot, "Nozzle");
        s.spawnPoint = Make.Obj("SpawnPoint", s.turnablePivot).transform;
        // The spawn point is 1.2 along the pivot's local x, so the pivot's angle sets where drops
        // appear.
        s.spawnPoint.localPosition = new Vector3(1.2f, 0f, 0f);
        // The filler is a plain picture quad at the spawner's origin.
        s.fillerObject = Picture("Filler", s.transform, 0f, 0f).gameObject;
        s.clickRadius = 120f;
        // Drops come 0.05 s apart; at 6 units per second, a drop covers 0.3 units per interval.
        s.spawnInterval = 0.05f;
        s.startingForce = 6f;
        return s.gameObject;
    }
}
