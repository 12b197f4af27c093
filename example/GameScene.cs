/*
 * The host's part of the engine: lays out the game's scene (what the engine would load from the
 * scene file), with blank placeholder sprites, clips and labels, the level prefabs and the
 * cross-sell prefab registered in Resources, then runs the player's commands against it.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Bellavik;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Object = UnityEngine.Object;
using Random = UnityEngine.Random;

public partial class GameScene
{
    /// <summary>
    /// Must match the four entries of the prices array in BuildCarGame, which is indexed by car
    /// number.
    /// </summary>
    const int CarCount = 4;
    /// <summary>
    /// The number of grid buttons, named "grid 1" to "grid 36".
    /// </summary>
    const int GridSize = 36;

    /// <summary>
    /// Objects built during layout, kept so the commands can reach the car, popups and managers.
    /// </summary>
    public GameObject Car;
    public Character Character;
    public OGameMgr GameMgr;
    public GameManager GameManager;
    public SResultsPopup Results;

    readonly TextWriter m_output;
    /// <summary>
    /// Set by BuildCarGame and used by BuildShapeGame as the parent for the shape game, so the car
    /// game must be built first.
    /// </summary>
    Transform m_gameScene;

    /// <summary>Lays out the scene with OGRoot pointed at the cross-sell server, wakes it and runs the first frame.</summary>
    public GameScene(string crossSellHost, TextWriter output)
    {
        m_output = output;
        Host.BeginScene();
        // A fixed 720 by 1280 portrait screen keeps the side command's mouse positions the same on
        // every run.
        Screen.width = 720;
        Screen.height = 1280;
        // A fixed seed makes random values repeat from run to run, so the same commands give the
        // same output.
        Random.InitState(7);

        new GameObject("EventSystem").AddComponent<EventSystem>();
        // Registered under this path, so a Resources load of it returns the prefab built here.
        Resources.Register("Technologies/OGCrossSell/CrossSellPrefab", CrossSellPrefab());

        OGRoot root = new GameObject("OGRoot").AddComponent<OGRoot>();
        root.m_crossSellServerHost = crossSellHost;
        root.m_localyticsAppKey = "sample-localytics-key";
        root.m_androidBannerApId = "sample-banner";
        root.m_androidRectangleApId = "sample-rectangle";
        root.m_androidInterstitialApId = "sample-interstitial";

        // The car game sets Character and m_gameScene; the popups then wire Character to the
        // results and shop popups, and the shape game is parented under m_gameScene.
        BuildCarGame();
        BuildPopups();
        BuildShapeGame();

        Host.EndScene();
        // One frame runs before the first command is read.
        Host.Step();
    }

    // ------------------------------------------------------------------ layout helpers

    static T Add<T>(string name, Transform parent) where T : Component
    {
        GameObject go = new GameObject(name);
        go.transform.parent = parent;
        // Every GameObject already has a Transform, which cannot be added again, so Add<Transform>
        // returns it and serves as an empty grouping object.
        return typeof(T) == typeof(Transform) ? (T)(Component)go.transform : go.AddComponent<T>();
    }

    static Sprite Art(string name)
    {
        // A 4 by 4 texture named after its field, used whole, with the pivot at the centre.
        return Sprite.Create(new Texture2D(4, 4) { name = name }, new Rect(0, 0, 4, 4), new Vector2(0.5f, 0.5f));
    }

    static AudioClip Clip(string name)
    {
        // One second of mono sound: 44100 samples at 44100 Hz.
        return AudioClip.Create(name, 44100, 1, 44100, false);
    }

    static OLabel Label(string name, Transform parent)
    {
        OLabel label = Add<OLabel>(name, parent);
        label.gameObject.AddComponent<TextMesh>();
        // A label is an OLabel plus TextMesh and Renderer on one object; Show reads the TextMesh
        // text.
        label.gameObject.AddComponent<Renderer>();
        return label;
    }

    static T Button<T>(string id, Transform parent) where T : OButton
    {
        T button = Add<T>(id, parent);
        // The id equals the object's name, and FindButton matches on this id.
        button.m_buttonId = id;
        button.gameObject.AddComponent<SpriteRenderer>();
        // Every button gets a sprite renderer and a 2D collider.
        button.gameObject.AddComponent<Collider2D>();
        return button;
    }

    static GameObject Piece(string name, Transform parent)
    {
        return Add<SpriteRenderer>(name, parent).gameObject;
    }

    /// <summary>Gives every unset art, sound, label and plain object field of a script a blank placeholder.</summary>
    static void Fill(MonoBehaviour script)
    {
        // Only public instance fields declared on the script's own type; inherited fields are left
        // alone.
        foreach (FieldInfo f in script.GetType().GetFields(BindingFlags.Public | BindingFlags.Instance | BindingFlags.DeclaredOnly))
        {
            object value = f.GetValue(script);
            // Fields already set are skipped; a Unity object that compares equal to null counts as
            // unset.
            if (value != null && !(value is Object o && o == null)) { continue; }
            Type t = f.FieldType;
            if (t == typeof(Sprite)) { value = Art(f.Name); }
            else if (t == typeof(AudioClip)) { value = Clip(f.Name); }
            else if (t == typeof(OLabel)) { value = Label(f.Name, script.transform); }
            else if (t == typeof(GameObject)) { value = Piece(f.Name, script.transform); }
            else if (t == typeof(SpriteRenderer)) { value = Piece(f.Name, script.transform).GetComponent<SpriteRenderer>(); }
            else if (t == typeof(List<AudioClip>)) { value = new List<AudioClip> { Clip(f.Name + "1"), Clip(f.Name + "2") }; }
            else if (t == typeof(CSFXHandler)) { value = new CSFXHandler { m_listAudio = new List<AudioClip> { Clip(f.Name + "1"), Clip(f.Name + "2") } }; }
            else { continue; }
            f.SetValue(script, value);
        }
    }

    // ------------------------------------------------------------------ cross-sell

    static GameObject CrossSellPrefab()
    {
        // The prefab root has no parent; the ad_open and ad_close names are what the tap command
        // checks for.
        OGCrossSellPrefabScript script = Add<OGCrossSellPrefabScript>("CrossSellPrefab", null);
        CanvasScaler canvas = Add<CanvasScaler>("AdCanvas", script.transform);
        // Reference resolution 1080 by 1920.
        canvas.referenceResolution = new Vector2(1080, 1920);
        script.adCanvas = canvas.gameObject;
        script.adImage = Add<Image>("AdImage", canvas.transform).gameObject;
        script.closeBtn = Add<RectTransform>("ad_close", canvas.transform).gameObject;
        script.openBtn = Add<RectTransform>("ad_open", canvas.transform).gameObject;
        // The ad image gets a RectTransform added as well.
        script.adImage.AddComponent<RectTransform>();
        return script.gameObject;
    }

    // ------------------------------------------------------------------ car game

    static readonly string[] Levels = { "Mainroad_1", "TwoLane_1", "ThreeLane_1", "OneLane_1", "Train_1", "FiveLane_1", "Checkpoint_1" };
    /// <summary>
    /// Lane counts by index for the level names above; the two zero-lane levels get no traffic.
    /// </summary>
    static readonly int[] LevelLanes = { 0, 2, 3, 1, 1, 5, 0 };

    void BuildCarGame()
    {
        GameObject rootChar = new GameObject("RootChar");
        rootChar.transform.position = new Vector3(-0.75f, -22, 0);

        // The car object is tagged Player and carries the physics body and collider.
        Car = new GameObject("Player") { tag = "Player" };
        Car.AddComponent<Rigidbody2D>().mass = 0.5f;
        Car.AddComponent<Collider2D>();
        Character = Car.AddComponent<Character>();
        Character.m_objectRootChar = rootChar;
        // The body child holds the dimension handler and is the parent of each car sprite.
        Character.m_scriptDimensionHandler = Add<CDimensionHandler>("body", Car.transform);
        // These child names are the parts the collide, trigger and leave commands accept; each
        // gets its own collider.
        Add<CFrontChecker>("front", Car.transform).gameObject.AddComponent<Collider2D>();
        CBackChecker back = Add<CBackChecker>("back", Car.transform);
        back.gameObject.AddComponent<Collider2D>();
        back.dimensionHandler = Character.m_scriptDimensionHandler;
        Add<CDieChecker>("die", Car.transform).gameObject.AddComponent<Collider2D>();
        Add<CNearMissChecker>("nearmiss", Car.transform).gameObject.AddComponent<Collider2D>();

        Character.m_listCars = new List<CCar>();
        // Price by car index, so CarCount may not exceed four.
        int[] prices = { 0, 100, 250, 500 };
        for (int i = 0; i < CarCount; i++)
        {
            // Stats grow with the index: car i accelerates at 100 + 10i with top speed 8 + i, so
            // car 2 gets 120 and 10.
            Character.m_listCars.Add(new CCar
            {
                sprite = Piece("car" + i, Character.m_scriptDimensionHandler.transform), name = "CAR " + (i + 1), price = prices[i], count = i,
                spriteTexture = Art("car" + i), engineAudio = Clip("engine" + i),
                breakDefault_Value = 10, breakUp_Magnitude = 3, breakUp_Price = 10,
                acceDefault_Value = 100 + 10 * i, acceUp_Magnitude = 10, acceUp_Price = 10,
                maxSpeedDefault_Value = 8 + i, maxSpdUp_Magnitude = 0.5f, maxSpdUp_Price = 10,
                handlingDefault_Value = 20, handlingUp_Magnitude = 4, handlingUp_Price = 10,
            });
        }

        // Fields are set by name through reflection; a name not found on Character makes GetField
        // return null and SetValue throw.
        foreach (string part in new[] { "m_particleTireBot", "m_particleTireTop" })
        {
            ParticleSystem particles = Add<ParticleSystem>(part, Car.transform);
            particles.gameObject.AddComponent<Renderer>();
            typeof(Character).GetField(part).SetValue(Character, particles);
        }
        // The title, tutorial arrows and best indicator are top-level objects, not children of the
        // car.
        Character.m_objectTitleName = Piece("Title", null);
        Character.m_objectTitleName.AddComponent<FJBlinker>();
        Character.m_spriteRendererLeft = Add<SpriteRenderer>("TutorialLeft", null);
        Character.m_spriteRendererRight = Add<SpriteRenderer>("TutorialRight", null);
        foreach (SpriteRenderer arrow in new[] { Character.m_spriteRendererLeft, Character.m_spriteRendererRight })
        {
            arrow.gameObject.AddComponent<FJHorizontaler>();
            arrow.gameObject.AddComponent<FJBlinker>();
        }
        Character.m_objectBestIndicator = Piece("BestIndicator", null);

        Camera camera = Add<Camera>("Main Camera", null);
        camera.orthographicSize = 8;
        Character.m_cameraGame = camera;
        Character.m_objectCamera = camera.gameObject;
        Character.m_scriptFollowCamera = camera.gameObject.AddComponent<CFollowCamera>();
        // The follow camera tracks the car's transform.
        Character.m_scriptFollowCamera.target = Car.transform;

        Transform hud = Add<Transform>("HUD", null);
        // The near-miss and top-speed objects are built as labels too.
        foreach (string label in new[] { "m_labelScore", "m_labelBestScore", "m_labelCarBestScore", "m_labelCurrency", "m_objectNearMiss", "m_objectTopSpeed" })
        {
            typeof(Character).GetField(label).SetValue(Character, Label(label, hud));
        }
        Character.m_objectNearMiss.GetComponent<TextMesh>().text = "NEAR MISS!";
        // Run after the explicit assignments, so only fields still unset get blanks.
        Fill(Character);

        CLevelManager levels = Add<CLevelManager>("LevelManager", null);
        levels.m_labelLevel = Label("m_labelLevel", levels.transform);
        levels.m_listToSpawn = new List<GameObject>();
        for (int i = 0; i < Levels.Length; i++)
        {
            // Only the level at index (int)LaneType.TRAIN is built as a train crossing.
            GameObject prefab = LevelPrefab(Levels[i], LevelLanes[i], i == (int)LaneType.TRAIN);
            // Each level prefab is both registered by name and added to the spawn list.
            Resources.Register(Levels[i], prefab);
            levels.m_listToSpawn.Add(prefab);
        }
        LaneType[] sequence = { LaneType.ONE_LANE, LaneType.MAIN_ROAD, LaneType.TWO_LANE, LaneType.MAIN_ROAD, LaneType.THREE_LANE, LaneType.TRAIN,
            LaneType.MAIN_ROAD, LaneType.TWO_LANE, LaneType.FIVE_LANE, LaneType.MAIN_ROAD, LaneType.ONE_LANE, LaneType.THREE_LANE };
        // Every public CLevelManager field whose name starts with m_listDifficulty gets a list of
        // 12 entries.
        foreach (FieldInfo f in typeof(CLevelManager).GetFields().Where(f => f.Name.StartsWith("m_listDifficulty")))
        {
            // For example, a 17-character field name starts at sequence[17 % 12] = sequence[5];
            // fields whose names have the same length get identical lists.
            int shift = f.Name.Length; // the lists start at different places in the sequence
            // Each entry has the same five lane speeds.
            f.SetValue(levels, sequence.Select((_, k) => new SDifficulty
            {
                lanetype = sequence[(k + shift) % sequence.Length],
                lanespeed = new List<float> { 0, 1, -1, 1, 0 },
            }).ToList());
        }

        SGameScene scene = Add<SGameScene>("GameScene", null);
        Fill(scene);
        Button<OButton>("btn_game", scene.transform);
        m_gameScene = scene.transform;
    }

    static GameObject LevelPrefab(string name, int lanes, bool train)
    {
        CLevelIntersection level = Add<CLevelIntersection>(name, null);
        level.gameObject.AddComponent<Collider2D>();
        // Height is 4 with no lanes, otherwise 2 + 1.5 per lane: 3 lanes give 6.5 and 5 lanes give
        // 9.5.
        level.m_height = lanes == 0 ? 4 : 2 + 1.5f * lanes;
        level.m_listLanes = new List<SLane>();
        for (int i = 0; i < lanes; i++)
        {
            // Lane directions alternate: even lanes move +1 and odd lanes -1.
            SLane lane = new SLane { direction = i % 2 == 0 ? 1 : -1, m_listObject = new List<CLevelIntersectionCar>() };
            // A train lane holds one obstacle; other lanes hold two.
            for (int k = 0; k < (train ? 1 : 2); k++)
            {
                CLevelIntersectionCar car = Add<CLevelIntersectionCar>(train ? "Train" : "Car", level.transform);
                car.tag = "Obstacle";
                // Lanes sit 1.5 apart starting at y = 1; the two cars start at x = -8 and x = 4,
                // and a train at x = -40.
                car.transform.localPosition = new Vector3(train ? -40 : -8 + 12 * k, 1 + 1.5f * i, 0);
                car.gameObject.AddComponent<SpriteRenderer>();
                car.gameObject.AddComponent<Rigidbody2D>();
                car.gameObject.AddComponent<Collider2D>();
                // Cars move at 2 within -12 to 16; a train moves at 10 within -40 to 40.
                car.SPEED = train ? 10 : 2;
                car.m_minPosition = train ? -40 : -12;
                car.m_maxPosition = train ? 40 : 16;
                if (train)
                {
                    // The train's CTrain sits on the train object itself, while its stop light is
                    // a separate child of the level.
                    CTrain light = car.gameObject.AddComponent<CTrain>();
                    light.m_stopLight = Piece("StopLight", level.transform).GetComponent<SpriteRenderer>();
                    Fill(light);
                }
                Fill(car);
                lane.m_listObject.Add(car);
            }
            level.m_listLanes.Add(lane);
        }
        level.m_listCoins = new List<GameObject>();
        for (int k = 0; k < 2; k++)
        {
            GameObject coin = Piece("Coin", level.transform);
            // Two coins sit half the level's height up, at x = -0.75 and -1.25; -0.75 is also
            // RootChar's x.
            coin.transform.localPosition = new Vector3(-0.75f - 0.5f * k, level.m_height / 2, 0);
            coin.AddComponent<Collider2D>();
            coin.AddComponent<CCoinChecker>();
            level.m_listCoins.Add(coin);
        }
        // A second list holding the same coin objects.
        level.m_listCoinCollection = new List<GameObject>(level.m_listCoins);
        GameObject barricade = Piece("Barricade", level.transform);
        // The barricade is tagged ObstacleDie, unlike the lane traffic, which is tagged Obstacle.
        barricade.tag = "ObstacleDie";
        barricade.AddComponent<Collider2D>();
        level.m_listBarricade = new List<GameObject> { barricade };
        Fill(level);
        return level.gameObject;
    }

    // ------------------------------------------------------------------ popups

    void BuildPopups()
    {
        GameMgr = Add<OGameMgr>("OGameMgr", null);
        // Filled by Popup<T> in creation order.
        GameMgr.m_listPopups = new List<OPopupScene>();

        Results = Popup<SResultsPopup>();
        Results.m_listButtonsUpgrades = new List<GameObject>();
        foreach (string upgrade in new[] { "handling", "break", "speed" })
        {
            Transform group = Add<Transform>("upgrade_" + upgrade, Results.transform);
            Button<OButton>("btn_" + upgrade, group);
            // The handling upgrade uses the Turning label fields; the others use Break and Speed,
            // so the fields are m_labelTurningLevel, m_labelBreakPrice, and so on.
            string label = upgrade == "handling" ? "Turning" : upgrade == "break" ? "Break" : "Speed";
            typeof(SResultsPopup).GetField("m_label" + label + "Level").SetValue(Results, Label(label + "Level", group));
            typeof(SResultsPopup).GetField("m_label" + label + "Price").SetValue(Results, Label(label + "Price", group));
            Results.m_listButtonsUpgrades.Add(group.gameObject);
        }
        Results.m_objectEarn = Piece("Earn", Results.transform);
        Results.m_labelEarn = Label("m_labelEarn", Results.m_objectEarn.transform);
        Results.m_objectNewBest = Piece("NewBest", Results.transform);
        Results.m_labelNewBest = Label("m_labelNewBest", Results.m_objectNewBest.transform);
        // The three earn buttons are kept in a list on the results popup.
        Results.m_listButtonsEarn = new[] { "btn_watch", "btn_rateUs1", "btn_rateUs2" }.Select(id => Button<OButton>(id, Results.transform).gameObject).ToList();
        Results.m_objectPlay = Button<OButton>("btn_play", Results.transform).gameObject;
        // These buttons exist only to be pressed by id; no field refers to them.
        foreach (string id in new[] { "btn_gold", "btn_save", "btn_settings", "btn_shop", "btn_share" }) { Button<OButton>(id, Results.transform); }
        Fill(Results);

        SAboutPopup about = Popup<SAboutPopup>();
        about.m_toggleBGM = Button<OSpriteToggleButton>("btn_bgm", about.transform);
        Button<OButton>("btn_back", about.transform);

        SShopPopup shop = Popup<SShopPopup>();
        foreach (string id in new[] { "btn_left", "btn_right", "btn_buy", "btn_back" }) { Button<OButton>(id, shop.transform); }
        Fill(shop);
        // The same shop popup is shared by the results popup and the character.
        Results.m_scriptShopPopup = shop;
        Character.m_scriptResultsPopup = Results;
        Character.m_scriptShopPopup = shop;

        SHomePopup home = Popup<SHomePopup>();
        home.m_toggleBGM = Button<OSpriteToggleButton>("btn_bgm", home.transform);
        home.m_toggleSFX = Button<OSpriteToggleButton>("btn_sfx", home.transform);
        // The home play button is also a grid object, with its own shadow, check, wrong and faces.
        home.m_objectPlay = GridObject(Button<OButton>("btn_play", home.transform).gameObject);
        home.m_listUIAnimate = Enumerable.Range(0, 4).Select(i => Piece("ui" + i, home.transform)).ToList();
        foreach (string id in new[] { "btn_shop", "btn_aboutScreen", "btn_debug" }) { Button<OButton>(id, home.transform); }
        Fill(home);

        SDebugPopup debug = Popup<SDebugPopup>();
        foreach (string id in new[] { "btn_back", "btn_banner", "btn_interstitial", "btn_sendevent" }) { Button<OButton>(id, debug.transform); }

        SPausePopup pause = Popup<SPausePopup>();
        Button<OButton>("btn_resume", pause.transform);
    }

    T Popup<T>() where T : OPopupScene
    {
        // Each popup is named after its type, sits under OGameMgr and starts inactive, so
        // FindButton sees its buttons only once it is shown.
        T popup = Add<T>(typeof(T).Name, GameMgr.transform);
        popup.gameObject.SetActive(false);
        GameMgr.m_listPopups.Add(popup);
        return popup;
    }

    static SGridObject GridObject(GameObject go)
    {
        SGridObject grid = go.AddComponent<SGridObject>();
        // The main sprite renderer is the one Button<T> put on the object.
        grid.main = go.GetComponent<SpriteRenderer>();
        grid.shadow = Piece("shadow", go.transform).GetComponent<SpriteRenderer>();
        grid.check = Label("check", go.transform);
        grid.wrong = Label("wrong", go.transform);
        // Five face objects per grid object.
        grid.m_listFaces = Enumerable.Range(0, 5).Select(i => Piece("face" + i, go.transform)).ToList();
        Fill(grid);
        return grid;
    }

    // ------------------------------------------------------------------ shape game

    void BuildShapeGame()
    {
        // Relies on BuildCarGame having set m_gameScene.
        Transform scene = m_gameScene;
        GameManager = Add<GameManager>("GameManager", scene);
        GameManager.m_objectGameUI = Piece("GameUI", scene);
        GameManager.m_objectTopUI = Piece("TopUI", scene);
        GameManager.m_objectResultsUI = Piece("ResultsUI", scene);
        GameManager.m_objectRootTimer = Piece("RootTimer", GameManager.m_objectGameUI.transform);
        GameManager.m_labelTimer = Label("m_labelTimer", GameManager.m_objectRootTimer.transform);
        foreach (string label in new[] { "m_labelScore", "m_labelTutorial", "m_labelBest", "m_labelMessage", "m_labelCurrency" })
        {
            // the score and the message sit beside the grid, since the game hides TopUI during play
            GameObject parent = label == "m_labelScore" || label == "m_labelMessage" ? GameManager.m_objectGameUI : GameManager.m_objectTopUI;
            // Fields are set by name through reflection, as in the car game.
            typeof(GameManager).GetField(label).SetValue(GameManager, Label(label, parent.transform));
        }
        GameManager.m_buttonRetry = Button<OButton>("btn_retry", GameManager.m_objectResultsUI.transform).gameObject;
        // The home button's id is btn_setting.
        GameManager.m_buttonHome = Button<OButton>("btn_setting", scene).gameObject;
        GameManager.m_buttonShop = Button<OButton>("btn_shop", scene).gameObject;

        GameManager.m_listShapes = new List<SShape>();
        // Shape prices by index; shape 0 is free.
        int[] prices = { 0, 4, 40, 80 };
        for (int i = 0; i < prices.Length; i++)
        {
            GameManager.m_listShapes.Add(new SShape { name = "shape" + i, price = prices[i], m_listSprites = new List<Sprite> { Art("shape" + i), Art("shape" + i + "b") } });
        }
        // Two patterns, one the reverse of the other.
        GameManager.m_listPatterns = new List<SPattern> { new SPattern { pattern = new List<int> { 0, 1, 2 } }, new SPattern { pattern = new List<int> { 2, 1, 0 } } };
        GameManager.m_listGridSkin = new List<SGridSkin> { new SGridSkin() };
        GameManager.m_listShapeButtons = new List<SGridObject>();
        // Grid button names are 1-based, from "grid 1" to "grid 36", and the press command
        // addresses them that way.
        for (int i = 1; i <= GridSize; i++)
        {
            GameManager.m_listShapeButtons.Add(GridObject(Button<OSpriteButton>("grid " + i, GameManager.m_objectGameUI.transform).gameObject));
        }
        // Fill runs last, so only fields still unset get blanks.
        Fill(GameManager);
    }
}
