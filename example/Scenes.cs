// Builds the four scenes in code, as the engine's scene files would: the objects, their fields
// and the prefabs that Instantiate copies.
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using TMPro;
using UnityEngine;
using UnityEngine.Rendering;
using UnityEngine.Rendering.Universal;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public static class Scenes
{
    /// <summary>Registers the scenes in build order.</summary>
    public static void Register()
    {
        // Scene names here must match those passed to LoadScene and the "Level" plus number names
        // the pedestals build.
        SceneManager.AddToBuild("TitleScreen", BuildTitleScreen);
        SceneManager.AddToBuild("LevelSelect", BuildLevelSelect);
        SceneManager.AddToBuild("Level1", () => BuildLevel(false));
        SceneManager.AddToBuild("Level2", () => BuildLevel(true));
    }

    /// <summary>Sets a field by name, as a scene file does, [SerializeField] private ones too.</summary>
    public static void Set(object target, string field, object value)
    {
        // GetField finds public and private instance fields declared on the target's own type, not
        // private fields of base types. A name that matches no field gives null there, so SetValue
        // throws.
        target.GetType().GetField(field, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).SetValue(target, value);
    }

    static GameObject Make(string name, Vector3 localPosition, Transform parent = null, string tag = "Untagged")
    {
        var go = new GameObject(name) { tag = tag };
        // The parent is set first, then localPosition, so the position is an offset from the
        // parent; with no parent it is the world position.
        go.transform.parent = parent;
        go.transform.localPosition = localPosition;
        return go;
    }

    static Collider Box(GameObject go, Vector3 size, bool trigger)
    {
        var box = go.AddComponent<Collider>();
        box.size = size;
        box.isTrigger = trigger;
        return box;
    }

    static ParticleSystem Effect(string name, Transform parent) => Make(name, Vector3.zero, parent).AddComponent<ParticleSystem>();

    static GameObject Prefab(string name)
    {
        // Its copies end in (Clone) and are what Show counts as spawned effects; the prefab itself
        // is not counted.
        GameObject prefab = Make(name, Vector3.zero);
        prefab.AddComponent<ParticleSystem>();
        EngineLoop.KeepOutOfPlay(prefab);
        return prefab;
    }

    /// <summary>
    /// Two keys with one value, held past the ends: Flat(10) evaluates to 10 at any time.
    /// </summary>
    static AnimationCurve Flat(float value) => new AnimationCurve(new Keyframe(0, value), new Keyframe(1, value));

    static TextMeshProUGUI Text(string name, GameObject screen) => Make(name, Vector3.zero, screen.transform).AddComponent<TextMeshProUGUI>();

    static Image Picture(string name, GameObject screen) => Make(name, Vector3.zero, screen.transform).AddComponent<Image>();

    static GameObject Solid(string name, Vector3 position, Vector3 size, string tag = "Untagged")
    {
        GameObject go = Make(name, position, null, tag);
        Box(go, size, false);
        return go;
    }

    static UIManager Canvas()
    {
        GameObject canvas = Make("Canvas", Vector3.zero);
        var ui = canvas.AddComponent<UIManager>();
        ui.screenTitle = Make("Title", Vector3.zero, canvas.transform);
        ui.screenInGame = Make("InGame", Vector3.zero, canvas.transform);
        ui.screenPause = Make("Pause", Vector3.zero, canvas.transform);
        ui.screenWin = Make("Win", Vector3.zero, canvas.transform);
        ui.screenOptions = Make("Options", Vector3.zero, canvas.transform);
        ui.screenLeaderboard = Make("Leaderboard", Vector3.zero, canvas.transform);
        ui.screenGameOver = Make("GameOver", Vector3.zero, canvas.transform);
        ui.winScreenTimerText = Text("WinTime", ui.screenWin);
        ui.bestTimeText = Text("BestTime", ui.screenWin);
        ui.volumeSlider = Make("Volume", Vector3.zero, ui.screenOptions.transform).AddComponent<Slider>();
        ui.leaderboardHistoryText = Text("History", ui.screenLeaderboard);
        ui.fullStarSprite = new Sprite { name = "FullStar" };
        ui.emptyStarSprite = new Sprite { name = "EmptyStar" };
        ui.starImages = new Image[3];
        for (int i = 0; i < 3; i++) ui.starImages[i] = Picture("Star" + (i + 1), ui.screenWin);
        return ui;
    }

    static void BuildTitleScreen()
    {
        Canvas();
        Make("ClearPrefs", Vector3.zero).AddComponent<ClearPlayerPrefs>();
    }

    static void BuildLevelSelect()
    {
        Canvas();
        // Ground 14 wide and 20 deep at z 2 spans x -7..7 and z -8..12; the back wall at z 10.5
        // covers z 10..11.
        Solid("Ground", new Vector3(0, -1, 2), new Vector3(14, 1, 20), "Ground");
        Solid("LeftWall", new Vector3(-6.5f, 1, 2), new Vector3(1, 4, 20));
        Solid("RightWall", new Vector3(6.5f, 1, 2), new Vector3(1, 4, 20));
        Solid("BackWall", new Vector3(0, 1, 10.5f), new Vector3(14, 4, 1));
        // No effects object is passed here, so fxManagerObject stays null in this scene. The
        // player starts at z -4, 8 short of pedestal 1's trigger, which spans z 4..10.
        Player(new Vector3(0, 0, -4), null);
        Pedestal(1, new Vector3(0, 0, 7), new Vector3(4, 2, 6));
        Pedestal(2, new Vector3(4.5f, 0, 7), new Vector3(3, 2, 6));
        Make("Decoration", new Vector3(0, 3, 12)).AddComponent<TestRotation>();
    }

    static void Pedestal(int level, Vector3 position, Vector3 size)
    {
        GameObject pedestal = Make("Pedestal" + level, position);
        Box(pedestal, size, true);
        ChangeLevel change = pedestal.AddComponent<ChangeLevel>();
        // ChangeLevel's level and levelSceneName come from the same number, so pedestal 2 goes
        // with scene Level2.
        Set(change, "level", level);
        Set(change, "onPlatformFX", Effect("PlatformFX", pedestal.transform));
        var stars = pedestal.AddComponent<LevelStarDisplay>();
        stars.levelSceneName = "Level" + level;
        stars.starModels = new GameObject[3];
        // Star models sit at x -1, 0 and 1, 1.5 above the pedestal.
        for (int i = 0; i < 3; i++) stars.starModels[i] = Make("Star" + (i + 1), new Vector3(i - 1, 1.5f, 0), pedestal.transform);
    }

    /// <summary>The player with its joints, colliders, effects and, in a level, its damage script.</summary>
    static GameObject Player(Vector3 position, GameObject effects)
    {
        GameObject player = Make("Player", position, null, "Player");
        player.AddComponent<Rigidbody>();
        // The normal collider is a solid unit cube; the squashed one is a trigger, 15% wider in x
        // and z.
        Collider normal = Box(player, new Vector3(1, 1, 1), false);
        var squashed = player.AddComponent<MeshCollider>();
        squashed.size = new Vector3(1.15f, 1, 1.15f);
        squashed.isTrigger = true;

        var controller = player.AddComponent<PlayerController>();
        Transform root = Make("Root", Vector3.zero, player.transform).transform;
        // These names must match PlayerController's fields exactly, because Set finds them by
        // reflection.
        Set(controller, "rootJoint", root);
        Set(controller, "topJoint", Joint("Top", 0.001f, root));
        Set(controller, "topExtremityJoint", Make("TopExtremity", new Vector3(0, 0.003f, 0), root).transform);
        Set(controller, "botJoint", Joint("Bot", -0.001f, root));
        Set(controller, "botExtremityJoint", Make("BotExtremity", new Vector3(0, -0.002f, 0), root).transform);
        Set(controller, "thicknessJoint", Joint("Mid", 0f, root));
        Set(controller, "NormalCollider", new List<Collider> { normal });
        Set(controller, "SquashedCollider", new List<MeshCollider> { squashed });
        Set(controller, "launchCurve", new AnimationCurve(new Keyframe(0, 0), new Keyframe(1, 1)));
        Set(controller, "afterLaunchCurve", new AnimationCurve(new Keyframe(0, 0), new Keyframe(1, 1)));
        Set(controller, "rollIntensity", 1f);
        Set(controller, "shakeIntensity", 0.001f);
        Set(controller, "shakeFrequency", 20f);

        var collisionFX = player.AddComponent<PlayerCollisionFX>();
        collisionFX.fxManagerObject = effects;
        collisionFX.rockImpactPrefab = Prefab("RockImpact");
        collisionFX.sandImpactPrefab = Prefab("SandImpact");
        collisionFX.collectBurstPrefab = Prefab("CollectBurst");
        var fxManager = player.AddComponent<PlayerFXManager>();
        Set(fxManager, "contactFX", Effect("ContactFX", player.transform));
        Set(fxManager, "impactFX", Prefab("ImpactFX").GetComponent<ParticleSystem>());
        return player;
    }

    static Transform Joint(string name, float y, Transform root)
    {
        GameObject joint = Make(name, new Vector3(0, y, 0), root);
        // Each joint gets its own material, named after the joint. DamageScript finds renderers by
        // these names, so Top, Mid and Bot must stay in step with it.
        joint.AddComponent<Renderer>().material = new Material { name = name };
        return joint.transform;
    }

    static void DamageScript(GameObject player, bool level2, UIManager ui, InGameUIController hud, DamageFXTrigger flash)
    {
        MonoBehaviour script = level2 ? player.AddComponent<PlayerDamageTakingUI>() : player.AddComponent<PlayerDamageTaking>();
        var renderers = new List<Renderer>();
        foreach (string joint in new[] { "Top", "Mid", "Bot" })
        {
            // First throws if no child has this name. The script field that is set has the same
            // name as the joint.
            Renderer renderer = player.transform.GetComponentsInChildren<Renderer>().First(r => r.gameObject.name == joint);
            Set(script, joint, renderer.material);
            renderers.Add(renderer);
        }
        Set(script, "RenderersToChange", renderers);
        // PlayerDamageTakingUI takes only the two UI references; the hit effect, the flash and the
        // UI fields below are set only on PlayerDamageTaking.
        if (level2)
        {
            var damage = (PlayerDamageTakingUI)script;
            damage.gameUIController = hud;
            damage.uiManager = ui;
            return;
        }
        Set(script, "takeHitFX", Prefab("HitFX").GetComponent<ParticleSystem>());
        Set(script, "uiManagerDamage", ui);
        Set(script, "inGameUiManager", hud);
        Set(script, "damageFxScript", flash);
    }

    static Volume VolumeOn(GameObject go)
    {
        var volume = go.AddComponent<Volume>();
        // Each volume gets its own profile, so a component added to one does not appear in
        // another.
        volume.profile = new VolumeProfile();
        return volume;
    }

    /// <summary>Level1 and Level2: one course along +z; Level2's enemies are triggers.</summary>
    static void BuildLevel(bool level2)
    {
        UIManager ui = Canvas();
        var hud = ui.gameObject.AddComponent<InGameUIController>();
        hud.timerText = Text("Timer", ui.screenInGame);
        hud.progressionSlider = Make("Progress", Vector3.zero, ui.screenInGame.transform).AddComponent<Slider>();
        hud.healthPips = new Image[5];
        for (int i = 0; i < 5; i++) hud.healthPips[i] = Picture("Pip" + (i + 1), ui.screenInGame);
        hud.fullShellSprite = new Sprite { name = "FullShell" };
        hud.emptyShellSprite = new Sprite { name = "EmptyShell" };
        hud.winScreenHealthText = Text("WinHealth", ui.screenWin);

        GameObject effects = Make("DamageFX", Vector3.zero);
        var flash = effects.AddComponent<DamageFXTrigger>();
        flash.damageVolume = VolumeOn(effects);

        GameObject player = Player(Vector3.zero, effects);
        DamageScript(player, level2, ui, hud, flash);
        hud.playerTransform = player.transform;

        // Ground 110 long at z 45 spans z -10..100. The end wall at z 100.5 closes it, 20 units
        // past the finish line at z 80.
        Solid("Ground", new Vector3(0, -1, 45), new Vector3(12, 1, 110), "Ground");
        GameObject wall = Solid("LeftWall", new Vector3(-6.5f, 1, 45), new Vector3(1, 4, 110));
        Solid("RightWall", new Vector3(6.5f, 1, 45), new Vector3(1, 4, 110));
        Solid("EndWall", new Vector3(0, 1, 100.5f), new Vector3(12, 4, 1));

        GameObject ramp = Make("Ramp", new Vector3(0, 0, 18), null, "Ramp");
        // At -30 degrees about x, the ramp's +z end is the higher one.
        ramp.transform.rotation = Quaternion.Euler(-30, 0, 0);
        Box(ramp, new Vector3(12, 2, 6), true);
        ramp.AddComponent<RampInfo>().rampSpeed = 5f;
        Box(Make("Rock", new Vector3(-3, 0, 26), null, "Rock"), new Vector3(2, 2, 2), true);
        foreach (Vector3 spot in new[] { new Vector3(0, 0, 10), new Vector3(0, 0, 30), new Vector3(3, 0, 50) })
        {
            Box(Make("Pearl", spot, null, "Collectible"), new Vector3(1, 1, 1), true);
        }

        GameObject eel = Make("Eel", new Vector3(5, 0, 40), null, "Enemy");
        // Enemy colliders are triggers only in Level2; in Level1 they are solid.
        Box(eel, new Vector3(2, 1, 1), level2);
        var attack = eel.AddComponent<EnemyAttack>();
        attack.enemyspeed = Flat(10f);
        attack.decal = Make("EelDecal", new Vector3(0, 1, 0), eel.transform);
        attack.decal.SetActive(false);
        // The zone spans z 33..35 across the full 12 width, so it is crossed 5 units before the
        // eel at z 40.
        GameObject zone = Make("EelZone", new Vector3(0, 0, 34));
        Box(zone, new Vector3(12, 4, 2), true);
        zone.AddComponent<eelTriggerZone>().enemyAttack = attack;

        GameObject clam = Make("GiantClam", new Vector3(-3, 0, 55), null, "Enemy");
        Box(clam, new Vector3(3, 2, 3), level2);
        var giant = clam.AddComponent<bigAhhClam>();
        giant.highSide = Make("ClamTop", new Vector3(0, 0.5f, 0), clam.transform);
        giant.warningZone = Make("ClamWarning", new Vector3(0, 0, 3), clam.transform);
        giant.warningZone.SetActive(false);
        giant.closeCurve = Flat(30f);
        giant.openCurve = Flat(1f);

        GameObject fish = Make("BigFish", new Vector3(2, 0, 62), null, "Enemy");
        Box(fish, new Vector3(2, 2, 2), level2);
        var fishie = fish.AddComponent<biggiefishie>();
        // All three fields share one curve instance.
        fishie.enemyLoadSpeed = fishie.enemyUpSpeed = fishie.enemyDownSpeed = Flat(20f);

        GameObject walker = Make("Maboi", new Vector3(0, 0, 70), null, "Enemy");
        Box(walker, new Vector3(1.5f, 1.5f, 1.5f), level2);
        var mover = walker.AddComponent<maboi>();
        mover.enemyspeed = Flat(5f);
        mover.doLoop = true;

        GameObject finish = Make("FinishLine", new Vector3(0, 0, 80));
        Box(finish, new Vector3(12, 6, 1), true);
        var line = finish.AddComponent<FinishLineTrigger>();
        line.uiManager = ui;
        line.gameUIController = hud;
        hud.finishLineTransform = finish.transform;

        GameObject speedFX = Make("SpeedFX", Vector3.zero);
        var speed = speedFX.AddComponent<GlobalFXSpeedManager>();
        speed.playerRigidbody = player.GetComponent<Rigidbody>();
        speed.environmentParticles = new[] { Effect("Bubbles", speedFX.transform), Effect("Plankton", speedFX.transform) };
        speed.speedTrailParticle = Effect("SpeedTrail", speedFX.transform);
        speed.godRays = Effect("GodRays", speedFX.transform);
        speed.directionalLight = Make("Light", new Vector3(0, 10, 0)).transform;

        // The material goes on the left wall, the object OceanCurrentScroll is added to.
        wall.AddComponent<Renderer>().material = new Material { name = "Current" };
        wall.AddComponent<OceanCurrentScroll>().speedManager = speed;

        // The rig starts 3 up and 8 behind the player's start. The camera under it is tilted 15
        // degrees about x.
        GameObject rig = Make("CameraRig", new Vector3(0, 3, -8));
        GameObject dezoom = Make("MainCamera", Vector3.zero, rig.transform);
        dezoom.transform.localRotation = Quaternion.Euler(15, 0, 0);
        var follow = rig.AddComponent<CameraFollowPlayer>();
        Set(follow, "character", player.transform);
        Set(follow, "dezoomObject", dezoom.transform);
        Set(follow, "percentageOfPlayerMovementY", 0.5f);
        Set(follow, "lerpSpeedY", 5f);
        Set(follow, "maxDepthOffsetTolerance", 2f);
        Set(follow, "percentageOfPlayerMovementX", 0.5f);
        Set(follow, "lerpSpeedX", 5f);
        dezoom.AddComponent<Camera>();
        var dynamic = dezoom.AddComponent<DynamicCameraFX>();
        dynamic.player = player.transform;
        dynamic.speedManager = speed;

        GameObject water = Make("WaterPulse", Vector3.zero);
        Volume pulseVolume = VolumeOn(water);
        // Show looks this LensDistortion up to print the lens value; without it, that line is left
        // out.
        pulseVolume.profile.Add<LensDistortion>();
        water.AddComponent<WaterPulseAnimation>().environmentVolume = pulseVolume;

        // DirtTrailMove's field named Player takes the player object itself, not its transform.
        Set(Make("DirtTrail", Vector3.zero).AddComponent<DirtTrailMove>(), "Player", player);
    }
}
