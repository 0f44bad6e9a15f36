/*
 * Builds the game's whole scene in code inside EngineHost.Load, so no component gets Awake or
 * OnEnable until Create has set every field it reads. Create first fills GameController with its
 * sibling components and clips, then puts the prefabs under an inactive holder, lays out the UI
 * panels whose buttons switch panels and call GameController, adds the cameras, and lays the road
 * of ground, stops and destinations last. Build is the entry point: it empties the engine, picks
 * the save folder, then loads.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

/// <summary>
/// Builds the scene that the engine would load: the objects, components and field values that a
/// Unity scene and its prefabs would hold, with silent clips and blank sprites. The road runs
/// along +z from the start point: stop, destination, stop, destination.
/// </summary>
public static class Scene
{
    /// <summary>
    /// Ten music names, Track 1 to Track 10, then 25 effect names, 35 in all; among them are the
    /// exact strings PlayerController and SpawnerController pass to PlaySoundEffect, such as
    /// CarHorn1 to CarHorn4 from "CarHorn" + Random.Range(1, 5) and People01 to People04.
    /// </summary>
    static readonly string[] clipNames = Enumerable.Range(1, 10).Select(i => "Track " + i).Concat(new[] {
        "PopUpShow", "TimeBeep", "Go", "Success 2", "Buy", "GachaponOpen", "Award", "ButtonPressed",
        "CarHit", "CarExplosion", "CarBoost", "CarBoostCallback", "CarAcc", "CarBreak", "Door", "SendPeople",
        "CarHorn1", "CarHorn2", "CarHorn3", "CarHorn4", "People01", "People02", "People03", "People04", "TurboMax" }).ToArray();

    /// <summary>
    /// Clears the engine, builds the scene and wakes it; savePath, where given, is the save folder.
    /// </summary>
    public static void Build(string savePath = null)
    {
        // Marks every object from an earlier build destroyed and resets input and time scale, so a
        // second Build starts from an empty engine.
        EngineHost.Clear();
        // Set before Load because PlayerPrefs reads persistentDataPath on every call, so any save
        // read while the scene wakes already uses this folder.
        if (savePath != null) Application.persistentDataPath = savePath;
        // Load wakes the roots in the order Create made them, so GameController, made first, gets
        // Awake and OnEnable before any other object.
        EngineHost.Load(Create);
    }

    static GameObject Make(string name, Transform parent, bool active = true)
    {
        GameObject gameObject = new GameObject(name);
        // SetParent keeps the world place, so a new object, made at the origin, stays there: under
        // Destination0 at z = 60 the hint gets local z = -60 and world z = 0.
        if (parent != null) gameObject.transform.SetParent(parent);
        // An inactive object and everything under it are skipped by the frame loop and by
        // FindObjectsOfType until it is turned on.
        gameObject.SetActive(active);
        return gameObject;
    }
    /// <summary>
    /// Places the object after parenting, so position is in world coordinates whatever the parent's
    /// place.
    /// </summary>
    static GameObject Make(string name, Transform parent, Vector3 position)
    {
        GameObject gameObject = Make(name, parent);
        gameObject.transform.position = position;
        return gameObject;
    }
    static Text Label(string name, Transform parent, string text)
    {
        Text label = Make(name, parent).AddComponent<Text>();
        label.text = text;
        return label;
    }
    /// <summary>
    /// The title label, named after the panel plus Title, gives the show command one line per
    /// panel, printed as (hidden) while the panel is off.
    /// </summary>
    static GameObject Panel(string name, Transform parent, string title, bool active)
    {
        GameObject panel = Make(name, parent, active);
        Label(name + "Title", panel.transform, title);
        return panel;
    }
    /// <summary>
    /// The listener added here is what the host's click command runs through onClick.
    /// </summary>
    static Button AddButton(GameObject gameObject, UnityAction action)
    {
        Button button = gameObject.AddComponent<Button>();
        button.onClick.AddListener(action);
        return button;
    }
    /// <summary>
    /// center is an offset in the object's turned frame; the collider's bounds, used for overlap
    /// tests and for placing passengers, are the axis-aligned box around the result.
    /// </summary>
    static BoxCollider Box(GameObject gameObject, Vector3 center, Vector3 size, bool isTrigger = false)
    {
        BoxCollider box = gameObject.AddComponent<BoxCollider>();
        box.center = center;
        box.size = size;
        box.isTrigger = isTrigger;
        return box;
    }
    static Rigidbody Body(GameObject gameObject, float drag, bool useGravity = true, bool isKinematic = false)
    {
        Rigidbody body = gameObject.AddComponent<Rigidbody>();
        body.drag = drag;
        body.useGravity = useGravity;
        body.isKinematic = isKinematic;
        return body;
    }
    /// <summary>
    /// x sets the world x, so the four shop items stand 100 apart; images[0], the Bought image,
    /// starts hidden.
    /// </summary>
    static ObjectController Item(string name, Transform parent, float x)
    {
        ObjectController item = Make(name, parent, new Vector3(x, 0, 0)).AddComponent<ObjectController>();
        item.images = new[] { Make(name + "Bought", item.transform).AddComponent<Image>() };
        item.images[0].enabled = false;
        return item;
    }

    static void Create()
    {
        GameObject gameControllerObject = Make("GameController", null);
        GameController gc = gameControllerObject.AddComponent<GameController>();
        gc.controller = gameControllerObject.AddComponent<Controller>();
        gc.iapController = gameControllerObject.AddComponent<IAPController>();
        gameControllerObject.AddComponent<AudioSource>();
        PrefabController prefabs = gc.prefabController = gameControllerObject.AddComponent<PrefabController>();
        // Each clip is 44100 samples at 44100 Hz, so its length is 1 second, and it is silent.
        gc.audioClips = clipNames.Select(n => AudioClip.Create(n, 44100, 1, 44100, false)).ToArray();

        // Prefabs, kept under an inactive holder.
        Transform holder = Make("Prefabs", null, false).transform;
        // The holder is inactive, so these prefabs themselves never wake or update; their copies
        // keep the prefab's own active flag and are not placed under the holder, so they do wake.
        GameObject audio = prefabs.audioPrefab = Make("Audio", holder);
        audio.AddComponent<AudioSource>();
        audio.AddComponent<AudioController>();
        GameObject gold = prefabs.goldPrefab = Make("Gold", holder);
        gold.AddComponent<TextMesh>();
        AutoController goldTimer = gold.AddComponent<AutoController>();
        goldTimer.timer = 1;
        goldTimer.type = 1;
        GameObject fall = prefabs.fallPrefab = Make("Fall", holder);
        fall.AddComponent<TextMesh>().text = "Fell off!";
        AutoController fallTimer = fall.AddComponent<AutoController>();
        fallTimer.timer = 2;
        fallTimer.type = 1;
        ObjectController popUp = Item("ShopPopUp", holder, 0);
        // The pop-up's only text is this label, made empty.
        popUp.texts = new[] { Label("ShopPopUpText", popUp.transform, "") };
        prefabs.shopPopUp = popUp.gameObject;

        GameObject human = Make("Passenger", holder);
        HumanController humanController = human.AddComponent<HumanController>();
        humanController.minGold = 5;
        humanController.maxGold = 16;
        // Kinematic and without gravity, so the physics step never moves a passenger; its box is
        // disabled, so it takes part in no trigger or collision test.
        Body(human, 0, false, true);
        Box(human, Vector3.zero, Vector3.one * 0.5f).enabled = false;

        // Index 0 holds car id 1 and index 1 car id 2, by PrefabController's id - 1 rule.
        prefabs.allBus = new GameObject[2];
        for (int i = 0; i < 2; i++)
        {
            GameObject bus = prefabs.allBus[i] = Make("Bus" + (i + 1), holder);
            PlayerController player = bus.AddComponent<PlayerController>();
            player._rigidbody = Body(bus, 0.5f);
            // This box also gives the bounds inside which boarding passengers are placed.
            player.boxCollider = Box(bus, new Vector3(0, 1.5f, 0), new Vector3(2.5f, 2, 8));
            player.engineAudioSource = bus.AddComponent<AudioSource>();
            // Bus1 seats 8 with acceleration 8 and cap 20; Bus2 seats 12, has isHumanMagnetic set,
            // acceleration 10 and cap 25. During a boost the cap is 1.5 times, 30 and 37.5; in
            // reverse it is half, -10 and -12.5.
            player.seats = i == 0 ? 8 : 12;
            player.isHumanMagnetic = i == 1;
            player.acceleration = 8 + 2 * i;
            player.brake = 16;
            player.maxSpeed = 20 + 5 * i;
            player.turnSpeed = 60;
            player.jumpPower = 6;
            // The turbo bar fills in 10 seconds and a boost lasts 3.
            player.turboTime = 10;
            player.boostTime = 3;
            player.boostAcceleration = 16;
        }
        // Index i holds map id 10000 + i.
        prefabs.allStage = new GameObject[2];
        prefabs.allCarStage = new GameObject[2];
        for (int i = 0; i < 2; i++)
        {
            prefabs.allStage[i] = Make("Stage" + i, holder);
            prefabs.allStage[i].AddComponent<StageController>();
            Transform carStage = (prefabs.allCarStage[i] = Make("CarStage" + i, holder)).transform;
            for (int j = 0; j < 2; j++)
            {
                // Car 0 stands at x = 0, z = 45 + 20i, turned 180 degrees to face -z; car 1 at x =
                // -5, z = 105 + 20i, facing +z. For map 10001 (i = 1) that is z = 65 and z = 125.
                GameObject car = Make("TrafficCar" + j, carStage, new Vector3(j == 0 ? 0 : -5, 0, 45 + 60 * j + 20 * i));
                // PlayerController counts a hit only on objects tagged car.
                car.tag = "car";
                car.transform.rotation = Quaternion.Euler(0, 180 * (1 - j), 0);
                CarController carController = car.AddComponent<CarController>();
                carController._rigidbody = Body(car, 1);
                Box(car, new Vector3(0, 1, 0), new Vector3(2, 1.6f, 4));
                // Made after the rotation is set, so forward already points the car's way and the
                // point lands one unit ahead of it.
                carController.forcePos = Make("ForcePoint", car.transform, car.transform.position + car.transform.forward).transform;
                carController.minSpeed = 100;
                carController.maxSpeed = 300;
            }
        }

        // UI.
        Transform canvas = gc.mainCanvasTransform = Make("MainCanvas", null).transform;
        // Of the top-level panels only MainMenu and PlayerGold start shown.
        gc.loadingGameObject = Panel("Loading", canvas, "Loading...", false);
        GameObject mainMenu = gc.groupMainMenuGameObject = Panel("MainMenu", canvas, "Main menu", true);
        gc.sfxText = Label("SfxText", mainMenu.transform, "");
        gc.bgmText = Label("BgmText", mainMenu.transform, "");
        gc.volumeSlider = Make("Volume", mainMenu.transform).AddComponent<Slider>();
        gc.playerGoldGameObject = Panel("PlayerGold", canvas, "Gold", true);
        gc.mainMenuGoldText = Label("GoldText", gc.playerGoldGameObject.transform, "");

        GameObject play = gc.playCanvas = Panel("PlayCanvas", canvas, "Playing", false);
        gc.timerText = Label("TimerText", play.transform, "");
        gc.scoreText = Label("ScoreText", play.transform, "");
        gc.doorText = Label("DoorText", play.transform, "");
        gc.seatText = Label("SeatText", play.transform, "");
        gc.crashText = Label("CrashText", play.transform, "");
        gc.turboFill = Make("TurboFill", play.transform).AddComponent<Image>();
        gc.turboGameObject = Panel("Turbo", play.transform, "TURBO!", false);
        GameObject readyUp = gc.groupReadyUpGameObject = Panel("ReadyUp", play.transform, "Get ready", false);
        gc.readyUpText = Label("ReadyUpText", readyUp.transform, "");
        readyUp.AddComponent<AutoController>().timer = 3.5f;
        gc.groupDestinationChangeGameObject = Panel("DestinationChange", play.transform, "New destination!", false);
        gc.groupDestinationChangeGameObject.AddComponent<AutoController>().timer = 2;

        GameObject gameOver = gc.gameOverCanvas = Panel("GameOver", canvas, "Game over", false);
        gc.goldAwardText = Label("GoldAwardText", gameOver.transform, "");
        gc.pauseCanvas = Panel("Pause", canvas, "Paused", false);
        for (int mode = 0; mode < 4; mode++)
        {
            // A fresh copy each pass: the lambdas capture m, so Play0 to Play3 call Play with 0 to
            // 3; capturing mode instead would give all four its final value, 4.
            int m = mode;
            AddButton(Make("Play" + mode, mainMenu.transform), () => { mainMenu.SetActive(false); play.SetActive(true); gc.Play(m); });
        }
        // Both buttons hide the game-over and pause panels and show the next panel before calling
        // GameController.
        AddButton(Make("Restart", gameOver.transform), () => { gameOver.SetActive(false); gc.pauseCanvas.SetActive(false); play.SetActive(true); gc.Restart(); });
        AddButton(Make("Home", gameOver.transform), () => { gameOver.SetActive(false); gc.pauseCanvas.SetActive(false); mainMenu.SetActive(true); gc.GoToMainMenu(); });

        GameObject shop = Panel("Shop", canvas, "Shop", false);
        shop.AddComponent<BackController>();
        // A click on the shop panel itself closes it.
        AddButton(shop, () => shop.SetActive(false));
        gc.currentlyUseGameObject = Make("CurrentBus", shop.transform);
        gc.currentMapGameObject = Make("CurrentMap", shop.transform);
        // ids and prices pair by index: Car1 free, Car2 for 500, Map10000 free, Map10001 for 300;
        // ids below 10000 are cars, the rest maps.
        int[] ids = { 1, 2, 10000, 10001 };
        int[] prices = { 0, 500, 0, 300 };
        for (int i = 0; i < ids.Length; i++)
        {
            // 100 * i puts them at x = 0, 100, 200 and 300.
            ObjectController item = Item((ids[i] < 10000 ? "Car" : "Map") + ids[i], shop.transform, 100 * i);
            item.unlockId = ids[i];
            item.goldPrice = prices[i];
            item.unlockName = (ids[i] < 10000 ? "Bus " : "Map ") + ids[i];
            AddButton(item.gameObject, item.Click);
        }
        // Achievement ids 20000 to 20005 get a text each and no button.
        for (int i = 0; i < 6; i++)
        {
            ObjectController item = Item("Achievement" + (20000 + i), shop.transform, 0);
            item.unlockId = 20000 + i;
            item.texts = new[] { Label("Achievement" + (20000 + i) + "Text", item.transform, "") };
        }
        // Gold1 to Gold8 carry crystalId 1 to 8.
        for (int i = 1; i <= 8; i++)
        {
            ObjectController item = Item("Gold" + i, shop.transform, 0);
            item.crystalId = i;
            AddButton(item.gameObject, item.DoBuyCrystalWithMoney);
        }
        ObjectController link = Item("Link", shop.transform, 0);
        link.url = "https://example.com/";
        AddButton(link.gameObject, link.GoToURL);

        GameObject confirm = Make("Confirm", canvas, false);
        ConfirmController confirmController = gc.confirmController = confirm.AddComponent<ConfirmController>();
        // texts keep this order: title, description, picture title, picture description.
        confirmController.texts = new[] { "ConfirmTitle", "ConfirmDesc", "ConfirmPictureTitle", "ConfirmPictureDesc" }.Select(n => Label(n, confirm.transform, "")).ToArray();
        confirmController.images = new[] { Make("ConfirmImage", confirm.transform).AddComponent<Image>() };
        // Each confirm button hides the dialog before calling DoConfirm or DoCancel.
        confirmController.buttons = new[] {
            AddButton(Make("ConfirmOk", confirm.transform), () => { confirm.SetActive(false); confirmController.DoConfirm(); }),
            AddButton(Make("ConfirmCancel", confirm.transform), () => { confirm.SetActive(false); confirmController.DoCancel(); }) };

        // Cameras.
        gc._camera = Make("Camera", null, false);
        // The play camera starts inactive with its follower disabled; the menu camera is the one
        // active at start.
        gc._camera.AddComponent<Camera>();
        gc.mSCameraController = gc._camera.AddComponent<MSCameraController>();
        gc.mSCameraController.enabled = false;
        gc.previewCamera = Make("PreviewCamera", null, false);
        gc.previewCamera.AddComponent<Camera>();
        gc.previewCamera.AddComponent<Animator>();
        gc.mainMenuCamera = Make("MainMenuCamera", null);
        gc.mainMenuCamera.AddComponent<Camera>();
        gc.mainMenuCameraRef = new[] { Make("MenuView0", null, new Vector3(10, 8, -10)).transform, Make("MenuView1", null, new Vector3(-10, 8, 40)).transform };

        // The road.
        GameObject ground = Make("Ground", null);
        // Tagged ground; its box spans 2000 by 2000 and y from -1 to 0, so its top meets the y = 0
        // floor where the physics step stops falling bodies.
        ground.tag = "ground";
        Box(ground, new Vector3(0, -0.5f, 0), new Vector3(2000, 1, 2000));
        gc.startPos = Make("StartPos", null).transform;
        gc.carGroupHere = Make("CarGroup", null).transform;
        gc.spawnerControllers = new SpawnerController[2];
        gc.triggerControllers = new TriggerController[2];
        for (int i = 0; i < 2; i++)
        {
            // Stops stand at z = 30 and 90 and destinations at z = 60 and 120.
            GameObject stop = Make("Spawner" + i, null, new Vector3(0, 0, 30 + 60 * i));
            SpawnerController spawner = gc.spawnerControllers[i] = stop.AddComponent<SpawnerController>();
            // Each trigger box is 10 wide, 4 high and 16 long, so stop 0 covers x from -5 to 5 and
            // z from 22 to 38; its passengers are placed at random points inside it.
            spawner.boxCollider = Box(stop, new Vector3(0, 2, 0), new Vector3(10, 4, 16), true);
            spawner.humanPrefab = human;
            // Five waiting passengers per stop, fewer than either bus's 8 or 12 seats.
            spawner.humanCount = 5;
            GameObject destination = Make("Destination" + i, null, new Vector3(0, 0, 60 + 60 * i));
            TriggerController trigger = gc.triggerControllers[i] = destination.AddComponent<TriggerController>();
            Box(destination, new Vector3(0, 2, 0), new Vector3(10, 4, 16), true);
            // Made inactive: TriggerController drops passengers only while its hint is shown.
            trigger.hint = Make("Hint" + i, destination.transform, false);
            trigger.hint.AddComponent<TextMesh>().text = "Drop passengers here";
        }
    }
}
