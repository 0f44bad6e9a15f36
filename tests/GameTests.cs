/*
 * Drives a built game scene through text commands passed to Commands.Run and checks the results in
 * three places: UI texts, GameController state, and console lines of the form "play <clip>
 * <volume>". The commands are "wait" (advances time), "click", "press"/"release" (keys), "mouse"
 * and "call" (invokes a named method). xUnit creates a new class instance for each test. The
 * constructor captures console output, seeds Unity's random generator and builds the scene on a
 * fresh save folder, and Dispose removes that folder. StartRound and Board bring the game into a
 * running round with passengers aboard, so that most tests only need to assert what follows.
 */
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.UI;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Each test starts the scene that the example builds, on a fresh save folder, and drives it with
/// the start's own commands; what the audio stand-in prints is read back.
/// </summary>
public class GameTests : IDisposable
{
    /// <summary>
    /// The Guid makes the folder unique to each test instance, so no test starts from a save
    /// written by another.
    /// </summary>
    readonly string save = Path.Combine(Path.GetTempPath(), "bus-test-" + Guid.NewGuid());
    /// <summary>
    /// Played counts lines in this writer. StartRound clears it, so only lines written after the
    /// clear are counted.
    /// </summary>
    readonly StringWriter output = new StringWriter();
    /// <summary>
    /// Instance is read on every access, so after a second Scene.Build this returns the rebuilt
    /// controller rather than the first one.
    /// </summary>
    static GameController gc => GameController.Instance;
    static PlayerController Bus => gc.playerController;

    public GameTests()
    {
        // Redirecting before Scene.Build means lines printed while the scene is built are captured
        // as well.
        Console.SetOut(output);
        // A fixed seed makes random values repeat between runs. Assertions such as five boarded
        // passengers, car speeds and the marked destination depend on it.
        UnityEngine.Random.InitState(7);
        Scene.Build(save);
    }
    public void Dispose()
    {
        // Deletes recursively. The check covers tests that never wrote a save.
        if (Directory.Exists(save)) Directory.Delete(save, true);
    }

    /// <summary>
    /// Commands run in the given order and each finishes before the next, so a "wait" advances time
    /// between the commands around it.
    /// </summary>
    static void Run(params string[] lines)
    {
        foreach (string line in lines) Commands.Run(line);
    }
    static GameObject Find(string name) => GameObject.Find(name);
    static string Text(string name) => Find(name).GetComponent<Text>().text;
    /// <summary>
    /// The trailing space after the clip name stops "CarBoost" from also counting "play
    /// CarBoostCallback ..." lines. Only whole lines that begin with the prefix count.
    /// </summary>
    int Played(string clip) => output.ToString().Split('\n').Count(l => l.StartsWith("play " + clip + " "));
    void StartRound(int mode)
    {
        // Waits 1.1 s for the bus to spawn, clicks the mode button, then waits 8.1 s. That covers
        // the preview, which ends between 4.9 s and 5.1 s after the click, and the three-second
        // countdown, so the bus is driveable afterwards.
        Run("wait 1.1", "click Play" + mode, "wait 8.1");
        // Clearing here drops the "Go" clip and earlier lines, so later Played counts cover only
        // the round itself.
        output.GetStringBuilder().Clear();
    }
    /// <summary>
    /// Teleports the bus onto a stop. "mouse 0" is sent only while the door is closed, because
    /// sending it again would close it. The 0.2 s wait lets passengers board.
    /// </summary>
    void Board(string stop)
    {
        Bus.transform.position = Find(stop).transform.position;
        if (!Bus.isDoorOpen) Run("mouse 0");
        Run("wait 0.2");
    }

    [Fact]
    public void FirstStartChoosesDefaultsPlaysMenuMusicAndSpawnsTheBusAfterOneSecond()
    {
        // A first start with an empty folder unlocks bus 1 and map 10000 and selects them, with
        // volume 1.
        Assert.Equal(new[] { 1, 10000 }, gc.playerDataVO.allUnlock);
        Assert.Equal((1, 10000, 1f), (gc.playerDataVO.currentCar, gc.playerDataVO.currentMap, gc.playerDataVO.volume));
        Assert.Equal("Track 6", gc.GetComponent<AudioSource>().clip.name);
        Assert.Equal(("0", "SFX: ON", "BGM: ON"), (Text("GoldText"), Text("SfxText"), Text("BgmText")));
        Assert.Equal("Stage0(Clone)", gc.stageController.gameObject.name);
        Assert.True(Find("Loading").activeSelf);
        // The bus is still absent at 0.9 s and present at 1.1 s, which pins the spawn delay
        // between the two.
        Run("wait 0.9");
        // Compared with == so that UnityEngine.Object's equality operator decides, rather than
        // Assert.True on a plain reference check.
        Assert.True(Bus == null);
        Run("wait 0.2");
        Assert.False(Find("Loading").activeSelf);
        Assert.Equal(gc.startPos.position, Bus.transform.position);
        Assert.Same(Bus.transform, gc.mSCameraController.target);
        // The follow camera sits behind the bus along z.
        Assert.True(Find("Camera").transform.position.z < Bus.transform.position.z);
    }

    [Fact]
    public void ASavedGameIsReadBackAtTheNextStart()
    {
        gc.playerDataVO.gold = 42;
        // Turns SFX off and saves. The second Scene.Build then reads the same folder, so both the
        // gold and the SFX setting must come back from the file.
        Run("call GameController SfxButton", "call GameController Save");
        Scene.Build(save);
        Assert.Equal(("SFX: OFF", "42"), (Text("SfxText"), Text("GoldText")));
    }

    [Fact]
    public void ANormalRoundPreviewsCountsDownMarksADestinationAndSwitchesIt()
    {
        // Runs the same sequence StartRound uses, but in steps, so each phase can be checked at
        // its edges.
        Run("wait 1.1", "click Play1", "wait 4.9");
        Assert.True(Find("PreviewCamera").activeSelf);
        Assert.False(Bus.isPlay);
        Run("wait 0.2");
        // At 5.1 s after the click the preview is over and the countdown shows 3. A second later
        // it shows 2, and after two more seconds play begins.
        Assert.Equal("3", Text("ReadyUpText"));
        Run("wait 1");
        Assert.Equal("2", Text("ReadyUpText"));
        Run("wait 2");
        Assert.True(Bus.isPlay);
        Assert.Equal(1, Played("Go"));
        // Exactly one trigger shows its hint, i.e. one destination is marked at a time.
        Assert.Single(gc.triggerControllers, t => t.hint.activeSelf);
        Run("wait 10");
        // Ten seconds into play the timer reads 80, so a normal round starts at 90.
        Assert.Equal("80", Text("TimerText"));
        Run("wait 48");
        // The destination-change panel is still hidden 58 s into play and shown by 60.1 s.
        Assert.False(Find("DestinationChange").activeSelf);
        Run("wait 2.1");
        Assert.True(Find("DestinationChange").activeSelf);
    }

    [Fact]
    public void AtZeroTheRoundEndsAndRestartAndHomeWork()
    {
        StartRound(1);
        Board("Spawner0");
        gc.score = 7;
        // Setting 0.01 s left and waiting 0.1 s makes the clock reach zero inside one wait, which
        // ends the round.
        gc.timer = 0.01f;
        Run("wait 0.1");
        // The round's score of 7 is added to gold, which starts at 0, and then written to the save
        // string.
        Assert.Equal(7, gc.playerDataVO.gold);
        Assert.True(Find("GameOver").activeSelf && !Find("PlayCanvas").activeSelf);
        Assert.Contains("\"gold\":7", GameController.lastSaveString);
        // Every traffic car is stopped once the round ends.
        Assert.All(UnityEngine.Object.FindObjectsOfType<CarController>(), c => Assert.Equal(Vector3.zero, c._rigidbody.velocity));
        Assert.Empty(Bus.humans);
        Assert.Equal(1, Played("Success 2"));
        Run("click Restart");
        Assert.True(Find("PlayCanvas").activeSelf && !Find("GameOver").activeSelf);
        // Restart brings the timer back to the normal round's 90 s.
        Assert.Equal("90", Text("TimerText"));
        Run("click Home", "wait 0.1");
        Assert.True(Find("MainMenu").activeSelf && !Find("PlayCanvas").activeSelf);
        // Going home removes all spawned traffic.
        Assert.Equal(0, gc.carGroupHere.childCount);
    }

    [Fact]
    public void TheBusDrivesBrakesTurnsJumpsResetsBoostsAndHonks()
    {
        StartRound(1);
        Run("press W", "wait 3");
        Assert.True(Bus.transform.position.z > 10);
        // Counts exact plays over three seconds, so a change in how often the engine clip repeats
        // breaks this line.
        Assert.Equal(2, Played("CarAcc"));
        Run("press S", "wait 0.1");
        Assert.Equal(1, Played("CarBreak"));
        Run("release W", "release S", "press A", "wait 1", "release A");
        Assert.True(Bus.transform.forward.x < -0.5f);
        Run("press D", "wait 2", "release D");
        Assert.True(Bus.transform.forward.x > 0.5f);
        Run("press Space", "wait 0.2");
        Assert.True(Bus.transform.position.y > 0.5f);
        Run("wait 2");
        Assert.Equal(0, Bus.transform.position.y);
        // Faces the bus along +x and tilts it 80° about z. R must stand it upright (up.y = 1)
        // while keeping the heading (forward.x = 1), both to three decimals.
        Bus.transform.rotation = Quaternion.Euler(0, 90, 80);
        Run("press R", "wait 0.02");
        Assert.Equal(1, (Bus.transform.rotation * Vector3.up).y, 3);
        Assert.Equal(1, Bus.transform.forward.x, 3);
        // Boost is not yet available right after the round starts. After ten more seconds one
        // press works, counts one turbo use and shows the Turbo panel for under three seconds.
        Run("press LeftShift", "wait 0.1");
        Assert.Equal(0, Played("CarBoost"));
        Run("wait 10", "press LeftShift", "wait 0.1");
        Assert.Equal((1, 1), (Played("CarBoost"), gc.playerDataVO.turboUsed));
        Assert.True(Find("Turbo").activeSelf);
        Run("wait 3");
        Assert.Equal(1, Played("CarBoostCallback"));
        Assert.False(Find("Turbo").activeSelf);
        Run("mouse 1", "wait 0.02");
        Assert.Contains("play CarHorn", output.ToString());
    }

    [Fact]
    public void PassengersBoardUpToTheSeatsAndLeaveAtTheMarkedDestination()
    {
        StartRound(1);
        Board("Spawner0");
        // Spawner0 gives five passengers with this seed.
        Assert.Equal(("OPEN", "5/8"), (Text("DoorText"), Text("SeatText")));
        // Spawner1 fills the bus to its 8 seats and leaves two people waiting, so boarding stops
        // at capacity.
        Board("Spawner1");
        Assert.Equal("8/8", Text("SeatText"));
        Assert.Equal(2, gc.spawnerControllers[1].humans.Count);
        float timer = gc.timer;
        // A destination without the hint must not unload anyone.
        TriggerController other = gc.triggerControllers.First(t => !t.hint.activeSelf);
        Bus.transform.position = other.transform.position;
        Run("wait 0.1");
        Assert.Equal("8/8", Text("SeatText"));
        Bus.transform.position = gc.triggerControllers.First(t => t.hint.activeSelf).transform.position;
        Run("wait 0.1");
        Assert.Equal("0/8", Text("SeatText"));
        // Each of the 8 passengers scores between 5 and 15, so the total lies between 40 and 120.
        Assert.InRange(gc.score, 8 * 5, 8 * 15);
        Assert.Equal(gc.score.ToString(), Text("ScoreText"));
        // Unloading adds 8 s, one per passenger. The 0.3 s margin allows for the 0.1 s that ran
        // between reading the timer and checking it, within a small tolerance.
        Assert.InRange(gc.timer, timer + 8 - 0.3f, timer + 8);
        Assert.Equal(8, gc.playerDataVO.peopleSend);
        Assert.Equal(1, Played("SendPeople"));
    }

    [Fact]
    public void ASeatedPassengerTouchingTheGroundFallsOffUnlessTheBusIsMagnetic()
    {
        StartRound(1);
        Board("Spawner0");
        HumanController human = Bus.humans[0];
        // Moving a seated passenger to ground height while keeping its z makes it fall off within
        // 0.04 s. The seat count drops to 4 and a Fall effect is spawned.
        human.transform.position = new Vector3(0, 0, human.transform.position.z);
        Run("wait 0.04");
        Assert.True(human.isFallOff);
        Assert.Equal(("4/8", 4), (Text("SeatText"), Bus.humans.Count));
        Assert.NotNull(Find("Fall(Clone)"));
        // With the bus magnetic, the same move leaves the passenger aboard and pulls it back
        // inside the bus's box collider on y.
        Bus.isHumanMagnetic = true;
        human = Bus.humans[0];
        human.transform.position = new Vector3(0, 0, human.transform.position.z);
        Run("wait 0.04");
        Assert.False(human.isFallOff);
        Assert.Equal(4, Bus.humans.Count);
        Assert.InRange(human.transform.position.y, Bus.boxCollider.bounds.min.y, Bus.boxCollider.bounds.max.y);
    }

    [Fact]
    public void TrafficDrivesAndHittingACarCountsAHit()
    {
        StartRound(1);
        Run("wait 1");
        CarController car = UnityEngine.Object.FindObjectsOfType<CarController>()[0];
        // After a second of play the first car found has a speed between 100 and 300 and is
        // actually moving.
        Assert.InRange(car.speed, 100, 300);
        Assert.True(car._rigidbody.velocity.magnitude > 0.5f);
        // Placing the car on the bus makes them collide, and one collision must raise the crash
        // text, the saved hit count and the CarHit clip by exactly one each.
        car.transform.position = Bus.transform.position;
        Run("wait 0.1");
        Assert.Equal(("1", 1, 1), (Text("CrashText"), gc.playerDataVO.carHit, Played("CarHit")));
    }

    [Fact]
    public void EscapePausesAndResumesWithTheClockFrozenMeanwhile()
    {
        StartRound(1);
        // The 0.02 s wait lets the key press be handled before the timer is read.
        Run("press Escape", "wait 0.02");
        float timer = gc.timer;
        Assert.True(Find("Pause").activeSelf);
        Run("wait 2");
        // While paused, two seconds pass with the timer unchanged to the last bit.
        Assert.Equal(timer, gc.timer);
        Run("press Escape", "wait 1");
        Assert.False(Find("Pause").activeSelf);
        // One second after resuming, the timer has dropped by about one second (between 0.97 and
        // 1.01).
        Assert.InRange(gc.timer, timer - 1.01f, timer - 0.97f);
    }

    [Fact]
    public void EasyHellAndFreeRoundsRunAsGameControllerSays()
    {
        StartRound(0);
        // Mode 0 runs 180 s and mode 2 runs 60 s. Mode 2 also turns off every spawner and trigger.
        Assert.Equal("180", Text("TimerText"));
        Run("click Home", "click Play2", "wait 8.1");
        Assert.Equal("60", Text("TimerText"));
        Assert.All(gc.spawnerControllers, s => Assert.False(s.gameObject.activeSelf));
        Assert.All(gc.triggerControllers, t => Assert.False(t.gameObject.activeSelf));
        GameObject traffic = gc.carGroupHere.GetChild(0).gameObject;
        // In mode 2 the first traffic car is destroyed within 30.1 s, and exactly one car is left
        // in the group afterwards.
        Run("wait 30.1");
        Assert.True(traffic == null);
        Assert.Equal(1, gc.carGroupHere.childCount);
        Run("click Home", "click Play3", "wait 8.1", "wait 5");
        Assert.True(Bus.isPlay);
        // In mode 3 the timer text is empty and the timer stays at 1 even after five seconds of
        // play, while every spawner stays on.
        Assert.Equal(("", 1f), (Text("TimerText"), gc.timer));
        Assert.All(gc.spawnerControllers, s => Assert.True(s.gameObject.activeSelf));
    }

    [Fact]
    public void TheShopSellsAndChoosesBusesAndMaps()
    {
        // The shop panel is opened by calling SetActive directly. With 0 gold, Bus 2 cannot be
        // bought and the dialog names its 500 gold price.
        Run("wait 1.1", "call Shop SetActive true", "click Car2");
        Assert.Equal(("Cannot buy Bus 2", "Need 500 Gold"), (Text("ConfirmTitle"), Text("ConfirmDesc")));
        Run("click ConfirmOk");
        gc.playerDataVO.gold = 800;
        Run("click Car2");
        Assert.Equal("Buy Bus 2", Text("ConfirmTitle"));
        Run("click ConfirmOk");
        // With 800 gold, buying Bus 2 for 500 leaves 300 in both the data and the gold text.
        Assert.Equal((300, "300"), (gc.playerDataVO.gold, Text("GoldText")));
        Assert.True(Find("Car2Bought").GetComponent<Image>().enabled);
        // Clicking an owned bus selects it instead of buying again, and respawns the bus from the
        // Bus2 prefab.
        Run("click Car2", "wait 0.02");
        Assert.Equal(2, gc.playerDataVO.currentCar);
        Assert.Equal("Bus2(Clone)", Bus.gameObject.name);
        Assert.Equal(Find("Car2").transform.position, Find("CurrentBus").transform.position);
        // The first click buys map 10001 and the second selects it. The 300 gold left is spent
        // exactly, the Stage1 prefab replaces the stage and the menu camera moves to the matching
        // view.
        Run("click Map10001", "click ConfirmOk", "click Map10001", "wait 0.02");
        Assert.Equal((0, 10001), (gc.playerDataVO.gold, gc.playerDataVO.currentMap));
        Assert.Equal("Stage1(Clone)", gc.stageController.gameObject.name);
        Assert.Equal(Find("MenuView1").transform.localPosition, gc.mainMenuCamera.transform.localPosition);
        Assert.Equal(Find("Map10001").transform.position, Find("CurrentMap").transform.position);
        gc.playerDataVO.carHit = 5;
        // Reopening the shop refreshes achievement texts from the current counters, shown as
        // "hits/100".
        Run("click Shop", "call Shop SetActive true");
        Assert.Equal("5/100", Text("Achievement20000Text"));
    }

    [Fact]
    public void AnAchievementAwardsItsGoldOnceAndSaves()
    {
        // 100 people sent completes achievement 20002, while 20003 shows progress toward 1000.
        gc.playerDataVO.peopleSend = 100;
        Run("wait 1.1", "call Shop SetActive true");
        Assert.Equal(("100/100", "100/1000"), (Text("Achievement20002Text"), Text("Achievement20003Text")));
        // Completing the achievement grants 50 gold and records its id in the save.
        Assert.Equal(50, gc.playerDataVO.gold);
        Assert.Contains("20002", GameController.lastSaveString);
        // Opening the shop again neither pays a second time nor replays the Award clip.
        Run("click Shop", "call Shop SetActive true");
        Assert.Equal((50, 1), (gc.playerDataVO.gold, Played("Award")));
    }

    [Fact]
    public void GoldPacksGoToTheStoreWhichDeclinesUnlessGranted()
    {
        Run("wait 0.1");
        // Pack 1 reports a price part and a title part separated by a newline, and all eight packs
        // return some text.
        Assert.Equal("-\ngold100", gc.iapController.GetGoldInfo(1));
        Assert.All(Enumerable.Range(1, 8), t => Assert.NotEqual("", gc.iapController.GetGoldInfo(t)));
        // Without a grant the store reports OnPurchaseFailed and gold stays at 0.
        Run("click Gold1");
        Assert.Equal(0, gc.playerDataVO.gold);
        Assert.Contains("OnPurchaseFailed", output.ToString());
        // Granting the 2500 pack lets Gold4 complete, which adds the gold, shows a pop-up with the
        // amount formatted with a thousands separator, saves, and plays GachaponOpen once.
        StandInStore.Grant(IAPController.gold2500);
        Run("click Gold4");
        Assert.Equal(2500, gc.playerDataVO.gold);
        Assert.Equal("+2,500 Gold", Find("ShopPopUp(Clone)").GetComponent<ObjectController>().texts[0].text);
        Assert.Contains("\"gold\":2500", GameController.lastSaveString);
        Assert.Equal(1, Played("GachaponOpen"));
        gc.iapController.RestorePurchases();
        Assert.Contains("Not supported on this platform", output.ToString());
        // Application.platform is shared by every test, so finally restores the Linux value even
        // when an assertion fails.
        try
        {
            Application.platform = RuntimePlatform.IPhonePlayer;
            gc.iapController.RestorePurchases();
            Assert.Contains("RestorePurchases continuing: True", output.ToString());
        }
        finally
        {
            Application.platform = RuntimePlatform.LinuxPlayer;
        }
        // Clears the static store controller through reflection, so the info call runs with no
        // store set.
        typeof(IAPController).GetField("m_StoreController", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static).SetValue(null, null);
        Assert.Equal("", gc.iapController.GetGoldInfo(1));
    }

    [Fact]
    public void PopUpsFillTheirTextsAndRunTheirCallbacksOnce()
    {
        ConfirmController confirm = gc.confirmController;
        int ok = 0, cancel = 0;
        // The OK callback runs once. Calling DoConfirm again after the dialog has closed does not
        // run it a second time.
        confirm.DoShowOkay("Title", "Desc", () => ok++);
        Assert.Equal(("Title", "Desc"), (Text("ConfirmTitle"), Text("ConfirmDesc")));
        Run("click ConfirmOk");
        Assert.False(Find("Confirm").activeSelf);
        confirm.DoConfirm();
        Assert.Equal(1, ok);
        confirm.DoShowConfirm("Sure?", "Really", () => ok++, () => cancel++);
        // Cancel runs only the cancel callback, which leaves ok at 1.
        Run("click ConfirmCancel");
        Assert.Equal((1, 1), (ok, cancel));
        Sprite sprite = new Sprite();
        // The picture overload fills a separate title and description pair and shows the given
        // sprite in the first image.
        confirm.DoShowConfirm("Picture", "Text", sprite, () => ok++);
        Assert.Equal(("Picture", "Text"), (Text("ConfirmPictureTitle"), Text("ConfirmPictureDesc")));
        Assert.Same(sprite, confirm.images[0].sprite);
        // While not interactable, an OK click neither runs the callback nor closes the dialog.
        confirm.DoSetConfirmInteractable(false);
        Run("click ConfirmOk");
        Assert.Equal(1, ok);
        Assert.True(Find("Confirm").activeSelf);
    }

    [Fact]
    public void SoundSettingsTurnEffectsAndMusicOffAndSetTheVolume()
    {
        Run("call GameController SfxButton");
        gc.PlaySoundEffect("Buy");
        // With SFX off, PlaySoundEffect prints nothing for the clip.
        Assert.Equal(("SFX: OFF", 0), (Text("SfxText"), Played("Buy")));
        Run("call GameController SfxButton", "call GameController BgmButton");
        // BGM off mutes the music source by setting its volume to 0.
        Assert.Equal(("SFX: ON", "BGM: OFF", 0f), (Text("SfxText"), Text("BgmText"), gc.GetComponent<AudioSource>().volume));
        Run("call GameController BgmButton", "call Volume set_value 0.5", "call GameController SetVolume");
        gc.PlaySoundEffect("Buy");
        // At full volume Buy plays at 0.3. With the slider at 0.5 it plays at 0.3 × 0.5 = 0.15.
        Assert.Contains("play Buy 0.15", output.ToString());
        // A 0.5 s delay means the clip has not started at 0.4 s and has started by 0.6 s.
        gc.PlaySoundEffect("Award", 0.5f);
        Run("wait 0.4");
        Assert.Equal(0, Played("Award"));
        Run("wait 0.2");
        Assert.Equal(1, Played("Award"));
        // With the 0.5 s argument, the old track is still set 0.1 s later and Track 2 is set by
        // 0.6 s. Half a second after that the source volume is 0.1.
        gc.PlayMusic("Track 2", true, 0.5f);
        Run("wait 0.1");
        Assert.Equal("Track 6", gc.GetComponent<AudioSource>().clip.name);
        Run("wait 0.5");
        Assert.Equal("Track 2", gc.GetComponent<AudioSource>().clip.name);
        Run("wait 0.5");
        Assert.Equal(0.1f, gc.GetComponent<AudioSource>().volume, 3);
    }

    [Fact]
    public void EscapeClosesTheNewestPanelAndOnTheMainMenuAsksToExit()
    {
        bool quit = false;
        Action onQuit = () => quit = true;
        // The first Escape closes the newest panel, the shop. The second, on the main menu, opens
        // the exit dialog.
        Run("wait 1.1", "call Shop SetActive true", "press Escape", "wait 0.02");
        Assert.False(Find("Shop").activeSelf);
        Run("press Escape", "wait 0.02");
        Assert.Equal("Exit game?", Text("ConfirmTitle"));
        // Application.quitting is static, so the handler is attached only around the click and
        // detached before asserting to keep it from firing in other tests.
        Application.quitting += onQuit;
        Run("click ConfirmOk");
        Application.quitting -= onQuit;
        Assert.True(quit);
    }

    [Fact]
    public void TimedObjectsHideOrDestroyThemselvesAndStartAgain()
    {
        GameObject panel = gc.groupDestinationChangeGameObject;
        gc.playCanvas.SetActive(true);
        panel.SetActive(true);
        // The destination-change panel hides itself between 1.9 s and 2.1 s after it is shown.
        // Showing it again restarts that count, so it is still visible 1.9 s later.
        Run("wait 1.9");
        Assert.True(panel.activeSelf);
        Run("wait 0.2");
        Assert.False(panel.activeSelf);
        panel.SetActive(true);
        Run("wait 1.9");
        Assert.True(panel.activeSelf);
        // An instantiated gold effect destroys itself within 1.1 s.
        GameObject gold = UnityEngine.Object.Instantiate(gc.prefabController.goldPrefab);
        Run("wait 1.1");
        Assert.True(gold == null);
    }

    [Fact]
    public void LinkOpensItsUrlAndHexTextBecomesAColour()
    {
        Run("click Link");
        Assert.Contains("open https://example.com/", output.ToString());
        // Each hex pair maps to 0–255 divided by 255, so 0x80 = 128 gives 128 / 255 ≈ 0.502. Alpha
        // defaults to 1 when no pair is given for it.
        Color c = gc.HexColorToColor("#FF8000");
        Assert.Equal((1f, 0.502f, 0f, 1f), (c.r, MathF.Round(c.g, 3), c.b, c.a));
    }

    [Fact]
    public void SaveRunsItsCallbackBehindTheLoadingOverlay()
    {
        bool called = false;
        // The callback runs before Save returns, and by then the loading overlay is hidden again.
        gc.Save(() => called = Find("Loading").activeSelf == false);
        Assert.True(called);
        Assert.Contains("\"isInit\":true", GameController.lastSaveString);
    }

    // Faults mended (issue 5).

    [Fact]
    public void ACallbackThatOpensAnotherPopUpKeepsThatPopUpsCallback()
    {
        int second = 0;
        // The first dialog's OK callback opens a second dialog. The second must keep its own
        // callback instead of having it replaced when the first one closes.
        gc.confirmController.DoShowConfirm("First", "", () => gc.confirmController.DoShowConfirm("Second", "", () => second++));
        Run("click ConfirmOk");
        Assert.Equal("Second", Text("ConfirmTitle"));
        Run("click ConfirmOk");
        Assert.Equal(1, second);
    }

    [Fact]
    public void TwoProcessesWithinTheDelayRunEachTheirOwnCallback()
    {
        int a = 0, b = 0;
        // The second process starts within the first's delay, and each must still run its own
        // callback once within 1.1 s.
        gc.DoProcess(() => a++);
        gc.DoProcess(() => b++, 0.5f);
        Run("wait 1.1");
        Assert.Equal((1, 1), (a, b));
    }

    [Fact]
    public void TheEngineSoundStopsWhenWIsReleased()
    {
        StartRound(1);
        // Expects no CarAcc line in the output after W is held for one second and then released.
        Run("press W", "wait 1", "release W", "wait 1");
        Assert.Equal(0, Played("CarAcc"));
    }

    [Fact]
    public void TurningSfxBackOnAfterASavedOffMakesEffectsAudible()
    {
        // SFX is saved as off and the scene rebuilt from that save. Switching it back on must
        // restore effects at the full 0.3 volume.
        Run("call GameController SfxButton", "call GameController Save");
        Scene.Build(save);
        Run("call GameController SfxButton");
        gc.PlaySoundEffect("Buy");
        Assert.Contains("play Buy 0.3", output.ToString());
    }
}
