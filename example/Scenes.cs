/*
 * Builds both scenes in code for EngineHost: Register sets the screen size and gives the engine
 * one builder per scene index. The engine runs a builder while Awake is held back, then wakes the
 * new objects, so fields set here are in place before any script reads them. The card and board
 * prefabs are made on the first menu build, kept in static fields and reused by every later menu
 * build. Panels is replaced on each build, so Show lists only the current scene's panels.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// The host's part of the two scenes: 0, the menu with the board shop, and 1, the ride. No engine scene
/// file exists, so each is built in code with every field that a script reads set before Awake.
/// </summary>
public static class Scenes
{
    /// <summary>
    /// Also marks whether the prefabs have been built, as BuildMenu checks.
    /// </summary>
    static GameObject cardPrefab;
    static GameObject[] boardPrefabs;

    /// <summary>The panels that open and close, for the host's show.</summary>
    public static GameObject[] Panels = new GameObject[0];

    public static void Register()
    {
        Screen.SetResolution(480, 800, false);
        EngineHost.RegisterScene(0, BuildMenu);
        EngineHost.RegisterScene(1, BuildRide);
    }

    /// <summary>
    /// RectTransform is put first so the object's transform is one, which the cast below and
    /// Program.ShowUi rely on.
    /// </summary>
    static GameObject Ui(string name, GameObject parent, float x, float y, float width, float height, params Type[] types)
    {
        var go = new GameObject(name, types.Prepend(typeof(RectTransform)).ToArray());
        var rect = (RectTransform)go.transform;
        rect.parent = parent == null ? null : parent.transform;
        rect.offset = new Vector2(x, y);
        rect.size = new Vector2(width, height);
        return go;
    }

    static GameObject Label(string name, GameObject parent, float x, float y, float width, float height, string text)
    {
        var go = Ui(name, parent, x, y, width, height, typeof(Text));
        go.GetComponent<Text>().text = text;
        return go;
    }

    /// <summary>
    /// Scene objects keep a plain Transform, so the host's UI listing skips them.
    /// </summary>
    static GameObject Thing(string name, GameObject parent, Vector3 localPosition, params Type[] types)
    {
        var go = new GameObject(name, types);
        go.transform.parent = parent == null ? null : parent.transform;
        go.transform.localPosition = localPosition;
        return go;
    }

    static void BuildMenu()
    {
        // Only the first menu build makes the prefabs; later loads of scene 0 reuse them.
        if (cardPrefab == null) BuildPrefabs();
        var canvas = Ui("Canvas", null, 0, 0, 480, 800);
        Ui("Money", canvas, 20, 740, 200, 40, typeof(Text), typeof(TotalMoneyText));
        Ui("BestScore", canvas, 260, 740, 200, 40, typeof(Text), typeof(TotalScoreText));

        var scroll = Ui("ScrollView", canvas, 0, 200, 480, 400, typeof(ScrollRect), typeof(SkateMenuScrollView));
        var viewport = Ui("Viewport", scroll, 0, 0, 480, 400);
        var content = Ui("Content", viewport, 0, 0, 480, 400, typeof(GridLayoutGroup), typeof(SkateGridSizer), typeof(SkateListMenuController));
        var scrollRect = scroll.GetComponent<ScrollRect>();
        scrollRect.viewport = (RectTransform)viewport.transform;
        scrollRect.content = (RectTransform)content.transform;
        content.GetComponent<SkateGridSizer>().TopPadding = 40;
        var list = content.GetComponent<SkateListMenuController>();
        list.MenuItemPrefab = cardPrefab;
        // Each build gets its own list, holding the same shared board prefabs.
        list.SkatePrefabs = boardPrefabs.ToList();
        list.skateViews = new List<GameObject>();
        list.scrollRect = scrollRect;

        // No click listener is attached here; the host's "press play" calls MenuManager.LoadLevel
        // directly.
        Label("PlayButton", canvas, 140, 60, 200, 80, "PLAY").AddComponent<Button>();

        var popup = Ui("BuySkatePopup", canvas, 0, 0, 480, 800, typeof(BuySkatePopup)).GetComponent<BuySkatePopup>();
        popup.bg = Ui("bg", popup.gameObject, 0, 0, 480, 800, typeof(Image));
        popup.menuPanel = Ui("menuPanel", popup.gameObject, 40, 150, 400, 500, typeof(Image), typeof(Animation));
        popup.CardImage = Ui("CardImage", popup.menuPanel, 20, 120, 200, 290, typeof(Image)).GetComponent<Image>();
        popup.ScoreText = Label("ScoreText", popup.menuPanel, 240, 300, 140, 40, "").GetComponent<Text>();
        popup.MoneyText = Label("MoneyText", popup.menuPanel, 240, 240, 140, 40, "").GetComponent<Text>();
        Label("BuyButton", popup.menuPanel, 20, 20, 160, 60, "BUY").AddComponent<Button>();
        Label("CloseButton", popup.menuPanel, 220, 20, 160, 60, "CLOSE").AddComponent<Button>();

        // The loading panel starts inactive and is handed to MenuManager below.
        var loading = Label("LoadingPanel", canvas, 0, 0, 480, 800, "Loading...");
        loading.SetActive(false);
        new GameObject("MenuManager", typeof(MenuManager)).GetComponent<MenuManager>().loadingPanel = loading;
        new GameObject("EventSystem", typeof(EventSystem));
        // Show prints whichever of these is active in the hierarchy.
        Panels = new[] { popup.bg, popup.menuPanel, loading };
    }

    static void BuildRide()
    {
        // The rig sits at the same offset from the start point (the origin) as the board's
        // camOffset.
        var rig = Thing("CameraRig", null, new Vector3(0, 6, -8));
        var camera = Thing("MainCamera", rig, Vector3.zero, typeof(Camera), typeof(Animator));
        camera.tag = "MainCamera";
        camera.transform.localRotation = Quaternion.Euler(35, 0, 0);

        var start = Thing("SkateStartPoint", null, Vector3.zero);
        Thing("GameInitializer", null, Vector3.zero, typeof(GameInitializer)).GetComponent<GameInitializer>().SkateStartPoint = start.transform;

        var ground = Thing("Ground", null, new Vector3(0, -0.5f, 0), typeof(BoxCollider));
        ground.tag = "Ground";
        // The object sits at y -0.5 with a 1-high box centred on it, so the ground's top is at y
        // 0; centred at z 250 and 2000 long, it spans z -750 to 1250.
        Box(ground, new Vector3(0, 0, 250), new Vector3(2000, 1, 2000));

        // A rail ahead within jumping height, from the ground to 1.5 high, from z 60 to 100; the board grinds at 0.6.
        var rail = Thing("Rail", null, new Vector3(0, 0.75f, 80), typeof(BoxCollider), typeof(SliderObjectScript));
        rail.tag = "Slider";
        // A trigger, so the board passes into the rail instead of bouncing off it.
        Box(rail, Vector3.zero, new Vector3(1, 1.5f, 40)).isTrigger = true;
        // In world terms this is y 0.75 - 0.15 = 0.6 and z 80 - 20 = 60, the rail's near end at
        // grinding height.
        rail.GetComponent<SliderObjectScript>().BottomPosition = Thing("BottomPosition", rail, new Vector3(0, -0.15f, -20)).transform;

        // Not a trigger: the 6-high box centred at y 2 spans y -1 to 5 across z 399 to 401, a
        // solid block the board runs into.
        Box(Thing("Wall", null, new Vector3(0, 2, 400), typeof(BoxCollider)), Vector3.zero, new Vector3(2000, 6, 2));

        var canvas = Ui("Canvas", null, 0, 0, 480, 800);
        // Both labels share one rectangle; TrainingManager decides which one is shown.
        var training = new GameObject("TrainingManager", typeof(TrainingManager)).GetComponent<TrainingManager>();
        training.Training1 = Label("Training1", canvas, 40, 300, 400, 200, "Put two fingers down to ride");
        training.Training2 = Label("Training2", canvas, 40, 300, 400, 200, "Lift your fingers to go on");

        var flasher = new GameObject("Flasher", typeof(flasherScript)).GetComponent<flasherScript>();
        flasher.timeForLight = 0.5f;
        // i * 4 - 8 places the three lights at x -4, 0 and 4, five high at z 30.
        flasher.lights = Enumerable.Range(1, 3).Select(i => Thing("Light" + i, null, new Vector3(i * 4 - 8, 5, 30), typeof(Light)).GetComponent<Light>()).ToArray();
        // Only the first light starts lit.
        flasher.lights[1].enabled = flasher.lights[2].enabled = false;
        Panels = new[] { training.Training1, training.Training2 };
    }

    /// <summary>
    /// The object must already carry a BoxCollider.
    /// </summary>
    static BoxCollider Box(GameObject go, Vector3 center, Vector3 size)
    {
        var box = go.GetComponent<BoxCollider>();
        box.center = center;
        box.size = size;
        return box;
    }

    // Built once, inside the first scene's build, and kept out of every scene.
    static void BuildPrefabs()
    {
        var card = Ui("SkateCard", null, 0, 0, 240, 360, typeof(Image), typeof(SkateMenuView), typeof(Animation));
        var view = card.GetComponent<SkateMenuView>();
        view.check = Ui("Check", card, 10, 310, 40, 40, typeof(Image)).GetComponent<Image>();
        view.ScoreModText = Label("ScoreModText", card, 10, 110, 200, 30, "").GetComponent<Text>();
        view.MoneyModText = Label("MoneyModText", card, 10, 70, 200, 30, "").GetComponent<Text>();
        view.priceButton = Ui("PriceButton", card, 10, 10, 200, 50, typeof(Button)).GetComponent<Button>();
        view.priceText = Label("PriceText", view.priceButton.gameObject, 0, 0, 200, 50, "").GetComponent<Text>();
        // Becoming a prefab takes the card and its children out of the scene, so they get no
        // messages; only clones do.
        cardPrefab = EngineHost.MakePrefab(card);

        var touch = Thing("TouchObj", null, Vector3.zero, typeof(TouchObj));
        touch.GetComponent<TouchObj>().touchModel = Thing("TouchModel", touch, Vector3.zero).transform;
        EngineHost.MakePrefab(touch);
        // Clones are named "CoinUpParticle(Clone)", which Show counts by that prefix.
        var coin = EngineHost.MakePrefab(new GameObject("CoinUpParticle"));

        // Gives four boards, SkateChristmas, SkateBasic, SkateCrystal and SkateLongboard, all
        // sharing one touch prefab and one coin prefab.
        boardPrefabs = new[] { "Christmas", "Basic", "Crystal", "Longboard" }.Select(name => EngineHost.MakePrefab(Board("Skate" + name, touch, coin))).ToArray();
    }

    static GameObject Board(string name, GameObject touchPrefab, GameObject coinPrefab)
    {
        var board = new GameObject(name, typeof(Rigidbody), typeof(BoxCollider), typeof(FixedJoint), typeof(SkateScript));
        board.GetComponent<Rigidbody>().useGravity = false;
        // A 1 × 0.2 × 2 box, centred 0.1 up, so the board spans y 0 to 0.2 and z -1 to 1.
        Box(board, new Vector3(0, 0.1f, 0), new Vector3(1, 0.2f, 2));
        // Above a landing's impact (about 30), below a crash into the wall at riding speed.
        board.GetComponent<FixedJoint>().breakForce = 40;

        var skate = board.GetComponent<SkateScript>();
        skate.skateModel = Thing("SkateModel", board, new Vector3(0, 0.1f, 0), typeof(Animation));
        skate.leg1 = Thing("Leg1", board, new Vector3(0, 0.2f, 0.5f)).transform;
        skate.leg2 = Thing("Leg2", board, new Vector3(0, 0.2f, -0.5f)).transform;
        // The array holds the same transforms as leg1 and leg2, so cloning points both at the
        // clone's legs.
        skate.legs = new[] { skate.leg1, skate.leg2 };
        skate.shoesContainer = Thing("ShoesContainer", board, new Vector3(0, 0.2f, 0), typeof(Animation));
        skate.shoes1 = Thing("Shoes1", skate.shoesContainer, new Vector3(0, 0, 0.5f));
        skate.shoes2 = Thing("Shoes2", skate.shoesContainer, new Vector3(0, 0, -0.5f));
        // Shoes start hidden; Show reports whether shoes1 is shown.
        skate.shoes1.SetActive(false);
        skate.shoes2.SetActive(false);
        // The sliders sit at z ±0.9, just inside the board's ends at ±1.
        skate.sliders = new[] { Thing("SliderFront", board, new Vector3(0, 0.1f, 0.9f)).transform, Thing("SliderBack", board, new Vector3(0, 0.1f, -0.9f)).transform };
        skate.HumanBodyJoint = board.GetComponent<FixedJoint>();
        skate.touchPref = touchPrefab;
        skate.CoinUpParticlePrefab = coinPrefab;
        skate.camOffset = new Vector3(0, 6, -8);
        return board;
    }
}
