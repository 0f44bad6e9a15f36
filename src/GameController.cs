/*
 * Runs the bus game's session. On Awake it loads player data, fills in default unlocks, starts
 * menu music, builds the map and waits one second behind a loading screen before spawning the bus.
 * Play or Restart calls Init to reset spawners, triggers, timers and the bus for a mode, then the
 * StartGame coroutine runs a preview and countdown before setting the player's isPlay flag. While
 * that flag is set, Update counts down the round and destination timers, and at zero pays the
 * score into gold and saves. Sound effects and music are looked up by clip name in audioClips, and
 * music fades are driven from Update through shared fade fields.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class GameController : Singleton<GameController>
{

    [Header("• Singleton")]
    public MSCameraController mSCameraController;
    public PlayerController playerController;
    public Controller controller;
    public PrefabController prefabController;
    public ConfirmController confirmController;
    public IAPController iapController;
    public StageController stageController;

    [Header("• Gameplay")]
    bool isFadingBGM;
    float fadeBGMPower;
    float fadeBGMTimer;
    AudioClip nextBGM;
    public static string lastSaveString;
    /// <summary>
    /// Used as a stack by the Escape handler: only the last entry is clicked, and only if it is
    /// currently active in the scene.
    /// </summary>
    public List<BackController> backController = new List<BackController>();
    public GameObject groupMainMenuGameObject;
    public GameObject groupReadyUpGameObject;
    public GameObject groupDestinationChangeGameObject;
    public GameObject _camera;
    public GameObject previewCamera;
    public GameObject mainMenuCamera;
    public GameObject playCanvas;
    public GameObject gameOverCanvas;
    public GameObject pauseCanvas;
    public SpawnerController[] spawnerControllers;
    public TriggerController[] triggerControllers;
    /// <summary>
    /// Gold earned this round. HumanController adds to it for each delivered passenger, and it is
    /// moved into playerDataVO.gold when the timer runs out.
    /// </summary>
    public int score;
    public float timer;
    /// <summary>
    /// Seconds until a new destination is chosen; Update resets it to 30 in mode 2 and 60
    /// otherwise.
    /// </summary>
    public float targetSwitchTimer;
    public int currentStage;
    public bool isPause;
    /// <summary>
    /// Round mode passed to Play: 0 easy, 1 normal, 2 hell, 3 free, as labelled in Init.
    /// </summary>
    public int mode;

    [Header("• UI")]
    public GameObject loadingGameObject;
    public GameObject turboGameObject;
    public GameObject currentlyUseGameObject;
    public GameObject currentMapGameObject;
    public GameObject playerGoldGameObject;
    public Slider volumeSlider;
    public Text sfxText;
    public Text bgmText;
    public Text doorText;
    public Text seatText;
    public Text scoreText;
    public Text timerText;
    public Text crashText;
    public Text readyUpText;
    public Text goldAwardText;
    public Text mainMenuGoldText;
    public Image turboFill;

    [Header("• Transform")]
    public Transform mainCanvasTransform;
    public Transform startPos;
    public Transform carGroupHere;
    /// <summary>
    /// Indexed by currentMap - 10000, like the map prefab arrays, to place the menu camera.
    /// </summary>
    public Transform[] mainMenuCameraRef;

    [Header("• Audio Clip")]
    public AudioClip[] audioClips;

    [Header("• Game Data")]
    public PlayerDataVO playerDataVO = new PlayerDataVO();
    /// <summary>
    /// Base levels before scaling by playerDataVO.volume (0.2 × volume for music, 0.3 × volume for
    /// effects) or zeroing when a channel is off.
    /// </summary>
    float bgmVolume = 0.2f;
    float sfxVolume = 0.3f;

    /// <summary>
    /// Held between Save and SaveCallback; a later Save replaces it before it runs.
    /// </summary>
    System.Action saveCallback;

    private void Awake()
    {
        IsPC();
        // The rest of startup lives in LoadCallback, so the scene is not configured until the data
        // load reports back.
        playerDataVO.Load(LoadCallback);
    }
    void LoadCallback()
    {
        // When the loaded data already carries isInit, its saved sound settings are applied;
        // otherwise the flag is set here and the default levels from the field initialisers stay.
        if (playerDataVO.isInit)
        {
            SetVolume(true);
            SetMusicVolume(playerDataVO.isBGMOff);
        }
        else
        {
            playerDataVO.isInit = true;
        }

        // Car 1 and map 10000 are the starting unlocks; when either is missing it is added and
        // selected, and volume is reset to full.
        if (!playerDataVO.allUnlock.Contains(1))
        {
            playerDataVO.volume = 1;
            playerDataVO.allUnlock.Add(1);
            playerDataVO.currentCar = 1;
        }
        if (!playerDataVO.allUnlock.Contains(10000))
        {
            playerDataVO.volume = 1;
            playerDataVO.allUnlock.Add(10000);
            playerDataVO.currentMap = 10000;
        }

        // Menu music starts at once, with no fade.
        PlayMusic("Track 6", false, 0);

        RefreshGold();
        RefreshSettingUI();
        RefreshMap();
        // The loading screen stays up for the one-second DoProcess delay, then RefreshCarCallback
        // spawns the selected bus and hides it.
        ShowLoading(true);
        DoProcess(RefreshCarCallback);
    }
    void RefreshCarCallback()
    {
        RefreshCar();
        ShowLoading(false);
    }

    private void Update()
    {

        if (IsPlaying())
        {
            // In free mode neither countdown moves here, so the timer Init sets to 1 never reaches
            // zero in this method.
            if (mode != 3)
            {
                timer -= Time.deltaTime;
                targetSwitchTimer -= Time.deltaTime;
                timerText.text = timer.ToString("f0");
            }


            // Example: mode 1 starts with 90 on the clock and 60 on this timer, so the destination
            // changes once, 60 seconds in, besides the pick made at the end of StartGame.
            if (targetSwitchTimer <= 0)
            {
                if (mode == 2)
                    targetSwitchTimer = 30;
                else
                    targetSwitchTimer = 60;
                RandomDestination();

                // In modes 2 and 3 the stage's car group is also respawned on each switch, using
                // the same currentMap - 10000 index as Init.
                if (mode == 2 || mode == 3)
                {
                    if (carGroupHere.childCount > 0)
                    {
                        // Destroy only takes effect at the end of the frame, so childCount stays
                        // fixed and forward indexing reaches every child.
                        for (int i = 0; i < carGroupHere.childCount; i++)
                        {
                            Destroy(carGroupHere.GetChild(i).gameObject);
                        }
                    }

                    Instantiate(prefabController.allCarStage[playerDataVO.currentMap - 10000], carGroupHere);
                }

            }

            // Round end: gold is credited before score is zeroed, the award text keeps the amount
            // for the game-over screen, all cars get Break, and EndGameCallback is handed to Save
            // to run from SaveCallback.
            if (timer <= 0)
            {
                playerController.isPlay = false;
                controller.ResetVariable();
                goldAwardText.text = score.ToString();
                playerDataVO.gold += score;
                timer = 0;
                score = 0;
                CarController[] cars = FindObjectsOfType<CarController>();
                foreach (CarController car in cars) car.Break();
                playCanvas.SetActive(false);
                gameOverCanvas.SetActive(true);
                Save(EndGameCallback);
            }
        }

        if (Input.GetKeyDown(KeyCode.Escape))
        {
            if (backController.Count > 0)
            {
                // FindObjectsOfType returns only active objects, so if the top entry's panel is
                // hidden, nothing is clicked.
                BackController[] activeBackControllers = FindObjectsOfType<BackController>();
                if (activeBackControllers.Length > 0)
                {
                    for (int i = 0; i < activeBackControllers.Length; i++)
                    {
                        if (activeBackControllers[i] == backController[backController.Count - 1])
                        {
                            activeBackControllers[i].GetComponent<Button>().onClick.Invoke();
                            break;
                        }
                    }
                }
            }
            else if (groupMainMenuGameObject.activeSelf)
            {
                // With no back targets open, Escape on the main menu asks for confirmation before
                // Exit.
                confirmController.DoShowConfirm("Exit game?", "Do you want to exit from lnw BUS?", Exit);
            }
        }

        if (isFadingBGM)
        {
            fadeBGMTimer -= Time.deltaTime;
            // When the four-second cap expires mid-fade, the target clip is forced in at full
            // bgmVolume.
            if (fadeBGMTimer <= 0)
            {
                isFadingBGM = false;
                gameObject.GetComponent<AudioSource>().clip = nextBGM;
                gameObject.GetComponent<AudioSource>().volume = bgmVolume;
                gameObject.GetComponent<AudioSource>().Play();
            }
            else if (GetComponent<AudioSource>().clip != nextBGM)
            {
                // Fade-out phase: volume drops by fadeBGMPower per second until zero, then the new
                // clip starts. The clip now equals nextBGM, so later frames take the fade-in
                // branch. Example: power 0.5 and bgmVolume 0.2 give 0.4 s out and 0.4 s in.
                gameObject.GetComponent<AudioSource>().volume -= fadeBGMPower * Time.deltaTime;
                if (gameObject.GetComponent<AudioSource>().volume <= 0)
                {
                    gameObject.GetComponent<AudioSource>().clip = nextBGM;
                    gameObject.GetComponent<AudioSource>().Play();
                }
            }
            else
            {
                // Fade-in phase: volume climbs to bgmVolume and is clamped there. With power 0.1
                // and bgmVolume 0.2, fading out and in take two seconds each, right on the
                // four-second cap.
                gameObject.GetComponent<AudioSource>().volume += fadeBGMPower * Time.deltaTime;
                if (gameObject.GetComponent<AudioSource>().volume >= bgmVolume)
                {
                    gameObject.GetComponent<AudioSource>().volume = bgmVolume;
                    isFadingBGM = false;
                }
            }
        }
    }

    /// <summary>
    /// Runs after the end-of-round save; it switches back to menu music with a slow fade and shows
    /// the gold total.
    /// </summary>
    public void EndGameCallback()
    {
        PlayMusic("Track 6", true, 0.1f);
        PlaySoundEffect("Success 2");
        playerGoldGameObject.SetActive(true);
        RefreshGold();

        if (playerController != null)
        {
            playerController.ClearHuman();
        }
    }

    /// <summary>
    /// Replays the current mode; Play does the same with a new mode. Both reset timeScale, so a
    /// paused game starts running again.
    /// </summary>
    public void Restart()
    {
        Time.timeScale = 1;
        playerGoldGameObject.SetActive(false);
        Init(mode);
        StartCoroutine(StartGame());
    }

    public void Play(int mode)
    {
        Time.timeScale = 1;
        playerGoldGameObject.SetActive(false);
        Init(mode);
        StartCoroutine(StartGame());
    }

    /// <summary>
    /// Spawners and triggers are all switched on first so a previous hell round leaves none
    /// disabled; hell mode then turns them off again.
    /// </summary>
    void Init(int mode)
    {
        foreach (SpawnerController s in spawnerControllers)
            s.gameObject.SetActive(true);

        foreach (TriggerController t in triggerControllers)
            t.gameObject.SetActive(true);

        this.mode = mode;
        scoreText.text = "0";

        //Easy mode
        if (mode == 0)
        {
            timer = 180;
            targetSwitchTimer = 60;
            timerText.text = timer.ToString("f0");
        }

        //Normal mode
        else if (mode == 1)
        {
            timer = 90;
            targetSwitchTimer = 60;
            timerText.text = timer.ToString("f0");
        }

        //Hell mode
        else if (mode == 2)
        {
            timer = 60;
            targetSwitchTimer = 30;
            timerText.text = timer.ToString("f0");
            foreach (SpawnerController s in spawnerControllers)
                s.gameObject.SetActive(false);

            foreach (TriggerController t in triggerControllers)
                t.gameObject.SetActive(false);
        }

        //Free mode
        else if (mode == 3)
        {
            timer = 1;
            targetSwitchTimer = 1;
            // Free mode shows no clock.
            timerText.text = "";
        }

        // Init runs on every spawner, including those just disabled by hell mode.
        foreach (SpawnerController s in spawnerControllers)
            s.Init();

        // The bus is moved to the start and reset before the car group is rebuilt for the current
        // map.
        playerController.transform.position = startPos.position;
        playerController.ResetTheBus();
        playerController.CarReset();

        if (carGroupHere.childCount > 0)
        {
            for (int i = 0; i < carGroupHere.childCount; i++)
            {
                Destroy(carGroupHere.GetChild(i).gameObject);
            }
        }

        // Map ids start at 10000, so map 10002 selects allCarStage[2].
        Instantiate(prefabController.allCarStage[playerDataVO.currentMap - 10000], carGroupHere);


    }

    /// <summary>
    /// Timeline: a 5 s map preview, then a 3-2-1 countdown at one second per beep, so control
    /// starts 8 s after the call. WaitForSeconds uses scaled time, so a pause stretches it.
    /// </summary>
    IEnumerator StartGame()
    {
        // Random.Range with ints excludes the upper bound, so n is 1–10. Draws of 6 and 7 are
        // repeated, leaving tracks 1–5 and 8–10 for a round; Track 6 is what the menu plays.
        int n = UnityEngine.Random.Range(1, 11);
        while (n == 6 || n == 7)
            n = UnityEngine.Random.Range(1, 11);

        PlayMusic("Track " + n, true, 0.5f);
        playerController.isPlay = false;
        mainMenuCamera.SetActive(false);
        _camera.SetActive(false);
        // The main camera object stays inactive during the preview; only its Camera component is
        // enabled here, ready for when the object is switched on after the wait.
        _camera.GetComponent<Camera>().enabled = true;
        mSCameraController.RefreshStart();
        previewCamera.SetActive(true);

        // The preview camera's animation is chosen by the map index.
        previewCamera.GetComponent<Animator>().SetInteger("key", playerDataVO.currentMap - 10000);


        yield return new WaitForSeconds(5);
        previewCamera.SetActive(false);
        groupReadyUpGameObject.SetActive(true);
        _camera.SetActive(true);
        mSCameraController.enabled = true;
        readyUpText.text = "3";
        PlaySoundEffect("TimeBeep");
        yield return new WaitForSeconds(1);
        readyUpText.text = "2";
        PlaySoundEffect("TimeBeep");
        yield return new WaitForSeconds(1);
        readyUpText.text = "1";
        PlaySoundEffect("TimeBeep");
        yield return new WaitForSeconds(1);
        PlaySoundEffect("Go");
        // Driving starts and the first destination is picked on the same frame.
        playerController.isPlay = true;
        RandomDestination();
    }

    /// <summary>
    /// All hints are hidden before one trigger is drawn, so a single destination shows at a time;
    /// the index runs from 0 to Length - 1.
    /// </summary>
    public void RandomDestination()
    {
        for (int i = 0; i < triggerControllers.Length; i++)
            triggerControllers[i].hint.SetActive(false);

        int destination = UnityEngine.Random.Range(0, triggerControllers.Length);
        triggerControllers[destination].hint.SetActive(true);
        groupDestinationChangeGameObject.SetActive(true);
    }

    /// <summary>
    /// Tears down a round from any state: it removes stage cars, hands the view back to the menu
    /// camera, stops the player, breaks all cars and shows the gold total. Unlike the timer ending,
    /// the score is dropped without being added to gold.
    /// </summary>
    public void GoToMainMenu()
    {
        if (carGroupHere.childCount > 0)
        {
            for (int i = 0; i < carGroupHere.childCount; i++)
            {
                Destroy(carGroupHere.GetChild(i).gameObject);
            }
        }
        mSCameraController.enabled = false;
        _camera.SetActive(false);
        groupDestinationChangeGameObject.SetActive(false);
        groupReadyUpGameObject.SetActive(false);
        mainMenuCamera.SetActive(true);
        playerController.isPlay = false;
        controller.ResetVariable();
        timer = 0;
        score = 0;
        CarController[] cars = FindObjectsOfType<CarController>();
        foreach (CarController car in cars) car.Break();
        playCanvas.SetActive(false);
        playerGoldGameObject.SetActive(true);
        RefreshGold();
        PlayMusic("Track 6", false, 0.1f);

        if (playerController != null)
        {
            playerController.ClearHuman();
        }
    }

    /// <summary>
    /// Toggles pause. Pausing sets timeScale to 0, which also freezes Update's deltaTime-based
    /// countdowns and any WaitForSeconds in StartGame.
    /// </summary>
    public void Pause()
    {
        if (isPause)
        {
            Resume();
        }
        else
        {
            pauseCanvas.SetActive(true);
            Time.timeScale = 0;
            isPause = true;
        }
    }

    public void Resume()
    {
        isPause = false;
        pauseCanvas.SetActive(false);
        Time.timeScale = 1; 
    }

    /////////////////////////////
    // • FUNCTION
    /////////////////////////////
    public void Save()
    {
        // Clears any callback left from an earlier Save so it cannot fire when this save
        // completes.
        saveCallback = null;
        ShowLoading(true);
        playerDataVO.Save(SaveCallback);
    }

    public void Save(System.Action callback)
    {
        // Stores the callback for SaveCallback to run, while the loading screen covers the save.
        saveCallback = callback;
        ShowLoading(true);
        playerDataVO.Save(SaveCallback);
    }

    void SaveCallback()
    {
        ShowLoading(false);
        // The stored callback runs here when there is no network, and below whenever IsPC returns
        // false; either path clears it, so it runs at most once. On Android or iPhone with
        // network, neither branch runs it, and it stays stored until the next Save replaces it.
        if (Application.internetReachability == NetworkReachability.NotReachable)
        {
            if (saveCallback != null)
            {
                saveCallback();
            }
            saveCallback = null;
        }

        if (!IsPC())
        {
            if (saveCallback != null)
                saveCallback();
            saveCallback = null;
        }
    }

    public void ShowLoading(bool isOn)
    {
        loadingGameObject.SetActive(isOn);
    }

    public void PlaySoundEffect(string name)
    {
        // Returns without sound when SFX is off. Otherwise each effect gets its own instance of
        // audioPrefab under this object, destroyed one second after the clip's length.
        if (playerDataVO.isSFXOff)
            return;

        AudioClip audioClip = null;

        for (int i = 0; i < audioClips.Length; i++)
        {
            if (audioClips[i].name == name)
            {
                audioClip = audioClips[i];
                break;
            }
        }

        if (audioClip != null)
        {
            GameObject audioObject = Instantiate(prefabController.audioPrefab, transform);
            audioObject.GetComponent<AudioSource>().clip = audioClip;
            // Per-clip gain on the base level. Example at full volume: sfxVolume is 0.3, so "Door"
            // gives 1.5 and "CarHit" 0.1.
            float volume = sfxVolume;
            if (name == "CarHit")
                volume /= 3;
            else if (name == "CarExplosion")
                volume /= 2;
            else if (name == "CarBoost")
                volume *= 3;
            else if (name == "CarBoostCallback")
                volume *= 2;
            else if (name == "CarAcc")
                volume /= 2;
            else if (name == "CarBreak")
                volume /= 2;
            else if (name == "Door")
                volume *= 5;
            else if (name == "SendPeople")
                volume *= 5f;
            else if (name == "CarHorn1")
                volume *= 5f;
            else if (name == "CarHorn2")
                volume *= 5f;
            else if (name == "CarHorn3")
                volume *= 5f;
            else if (name == "CarHorn4")
                volume *= 5f;
            else if (name == "People01")
                volume *= 2f;
            else if (name == "People02")
                volume *= 2f;
            else if (name == "People03")
                volume *= 2f;
            else if (name == "People04")
                volume *= 2f;
            else if (name == "TurboMax")
                volume /= 3f;
            audioObject.GetComponent<AudioSource>().volume = volume;
            audioObject.GetComponent<AudioSource>().Play();
            Destroy(audioObject, audioObject.GetComponent<AudioSource>().clip.length + 1);
        }
    }

    public void PlaySoundEffect(string name, float startDelay)
    {
        // Uses the same lookup and gains as the one-argument form. Playback goes through
        // AudioController.DelayPlay, and the lifetime is extended by startDelay so the object
        // outlives the delayed clip.
        if (playerDataVO.isSFXOff)
            return;

        AudioClip audioClip = null;

        for (int i = 0; i < audioClips.Length; i++)
        {
            if (audioClips[i].name == name)
            {
                audioClip = audioClips[i];
                break;
            }
        }

        if (audioClip != null)
        {
            GameObject audioObject = Instantiate(prefabController.audioPrefab, transform);
            audioObject.GetComponent<AudioSource>().clip = audioClip;
            float volume = sfxVolume;
            if (name == "CarHit")
                volume /= 3;
            else if (name == "CarExplosion")
                volume /= 2;
            else if (name == "CarBoost")
                volume *= 3;
            else if (name == "CarBoostCallback")
                volume *= 2;
            else if (name == "CarAcc")
                volume /= 2;
            else if (name == "CarBreak")
                volume /= 2;
            else if (name == "Door")
                volume *= 5;
            else if (name == "SendPeople")
                volume *= 5f;
            else if (name == "CarHorn1")
                volume *= 5f;
            else if (name == "CarHorn2")
                volume *= 5f;
            else if (name == "CarHorn3")
                volume *= 5f;
            else if (name == "CarHorn4")
                volume *= 5f;
            else if (name == "People01")
                volume *= 2f;
            else if (name == "People02")
                volume *= 2f;
            else if (name == "People03")
                volume *= 2f;
            else if (name == "People04")
                volume *= 2f;
            else if (name == "TurboMax")
                volume /= 3f;
            audioObject.GetComponent<AudioSource>().volume = volume;
            audioObject.GetComponent<AudioController>().DelayPlay(startDelay);
            Destroy(audioObject, audioObject.GetComponent<AudioSource>().clip.length + 1 + startDelay);
        }
    }

    public void SetMusicVolume(bool isOff)
    {
        // Applies at once to the music AudioSource; when on, the level is 0.2 ×
        // playerDataVO.volume.
        if (isOff)
        {
            bgmVolume = 0;
        }
        else
        {
            bgmVolume = 0.2f * playerDataVO.volume;
        }

        gameObject.GetComponent<AudioSource>().volume = bgmVolume;
    }

    public void PlayMusic(string name, bool isFade, float fadePower)
    {
        // An unknown name leaves the current clip playing and stops any fade. Without a fade, or
        // with BGM off, the clip switches immediately, muted when BGM is off; with a fade, Update
        // fades the old clip out and nextBGM in.
        AudioClip audioClip = null;

        for (int i = 0; i < audioClips.Length; i++)
        {
            if (audioClips[i].name == name)
            {
                audioClip = audioClips[i];
                break;
            }
        }

        if (audioClip != null)
        {
            nextBGM = audioClip;
            if (!isFade || playerDataVO.isBGMOff)
            {
                gameObject.GetComponent<AudioSource>().clip = nextBGM;
                gameObject.GetComponent<AudioSource>().volume = bgmVolume;
                if (playerDataVO.isBGMOff)
                {
                    isFade = false;
                    fadePower = 0;
                    gameObject.GetComponent<AudioSource>().volume = 0;
                }
                gameObject.GetComponent<AudioSource>().Play();
            }

            // Set even when no fade follows; Update only reads it while isFadingBGM is true.
            fadeBGMTimer = 4;
            isFadingBGM = isFade;
            fadeBGMPower = fadePower;
        }
        else
        {
            isFadingBGM = false;
        }
    }

    public void SetVolume()
    {
        // Slider handler: stores the slider value and rescales both levels; the bus sounds re-read
        // them through RefreshSound.
        playerDataVO.volume = volumeSlider.value;
        bgmVolume = 0.2f * playerDataVO.volume;
        sfxVolume = 0.3f * playerDataVO.volume;

        if (playerController != null)
        {
            playerController.RefreshSound();
        }
    }

    public void SetVolume(bool isFromVO)
    {
        // Recomputes both levels from the stored off flags and volume, without touching the slider
        // or the music source.
        if (playerDataVO.isBGMOff)
        {
            bgmVolume = 0;
        }
        else
        {
            bgmVolume = 0.2f * playerDataVO.volume;
        }

        if (playerDataVO.isSFXOff)
        {
            sfxVolume = 0;
        }
        else
        {
            sfxVolume = 0.3f * playerDataVO.volume;
        }
    }

    /// <summary>
    /// The flag is read on every PlaySoundEffect call, so new effects obey it immediately; the
    /// levels are set anew from the flags, so effects are heard again once SFX is back on. Sounds
    /// on the bus need RefreshSound.
    /// </summary>
    public void SfxButton()
    {
        playerDataVO.isSFXOff = !playerDataVO.isSFXOff;
        SetVolume(true);
        RefreshSettingUI();

        if (playerController != null)
        {
            playerController.RefreshSound();
        }
    }

    public void BgmButton()
    {
        // Flips the stored flag and applies the music level directly to the playing source.
        playerDataVO.isBGMOff = !playerDataVO.isBGMOff;
        RefreshSettingUI();
        SetMusicVolume(playerDataVO.isBGMOff);
    }

    public void RefreshGold()
    {
        mainMenuGoldText.text = playerDataVO.gold.ToString();
    }

    public void RefreshSettingUI()
    {
        if (playerDataVO.isSFXOff)
            sfxText.text = "SFX: OFF";
        else
            sfxText.text = "SFX: ON";

        if (playerDataVO.isBGMOff)
            bgmText.text = "BGM: OFF";
        else
            bgmText.text = "BGM: ON";

        volumeSlider.value = playerDataVO.volume;
    }

    public void RefreshCar()
    {
        // Replaces the bus with the prefab for currentCar, where car 1 is allBus[0]. The camera is
        // moved under the main canvas first, since Destroy also removes any children of the old
        // bus; the camera controller is then retargeted to the new bus.
        _camera.transform.SetParent(mainCanvasTransform);
        if (playerController != null)
        {
            Destroy(playerController.gameObject);
        }
        GameObject bus = Instantiate(prefabController.allBus[playerDataVO.currentCar - 1], startPos.position, Quaternion.identity);
        playerController = bus.GetComponent<PlayerController>();
        playerController.RefreshSound();
        mSCameraController.target = bus.transform;
        mSCameraController.RefreshAwake();
    }

    public void RefreshMap()
    {
        // Swaps the stage prefab and moves the menu camera to that map's reference, all indexed by
        // currentMap - 10000.
        if (stageController != null)
        {
            Destroy(stageController.gameObject);
        }
        GameObject stage = Instantiate(prefabController.allStage[playerDataVO.currentMap - 10000]);
        stageController = stage.GetComponent<StageController>();
        mainMenuCamera.transform.localPosition = mainMenuCameraRef[playerDataVO.currentMap - 10000].localPosition;
        mainMenuCamera.transform.localRotation = mainMenuCameraRef[playerDataVO.currentMap - 10000].localRotation;
    }

    public Color HexColorToColor(string hexColor)
    {
        Color color;
        ColorUtility.TryParseHtmlString(hexColor, out color);
        return color;
    }

    public static Vector3 RandomPointInBounds(Bounds bounds)
    {
        // Float Random.Range includes both ends, so the point may lie on the box's faces.
        return new Vector3(
            Random.Range(bounds.min.x, bounds.max.x),
            Random.Range(bounds.min.y, bounds.max.y),
            Random.Range(bounds.min.z, bounds.max.z)
        );
    }

    public void ClearGameObjectList(List<GameObject> list)
    {
        // Destroys each entry, then empties the list so it keeps no references to destroyed
        // objects.
        for (int i = 0; i < list.Count; i++)
        {
            Destroy(list[i]);
        }
        list.Clear();
    }

    public void RefreshAll()
    {
        ObjectController[] objectControllers = GameObject.FindObjectsOfType<ObjectController>();
        for (int i = 0; i < objectControllers.Length; i++)
        {
            objectControllers[i].Refresh();
        }
    }

    public static bool IsPC()
    {
        // Returns true only on the Android and iPhone players; every other platform, including the
        // editor, gives false.
        if (Application.platform != RuntimePlatform.Android && Application.platform != RuntimePlatform.IPhonePlayer)
        {
            return false;
        }
        return true;
    }


    public bool IsPlaying()
    {
        // False when no bus exists yet, as during the load delay.
        if (playerController == null)
            return false;
        return playerController.isPlay;
    }

    public void Exit()
    {
        Application.Quit();
    }

    #region DO PROCESS
    /// <summary>
    /// Each call keeps its own callback, so calls that overlap each run theirs.
    /// </summary>
    public void DoProcess(System.Action callback)
    {
        StartCoroutine(Process(callback));
    }

    public void DoProcess(System.Action callback, float timer)
    {
        StartCoroutine(Process(callback, timer));
    }

    IEnumerator Process(System.Action processCallback)
    {
        // Both overloads wait in scaled time, so a delay started while paused does not elapse
        // until timeScale is raised; this one waits a fixed second.
        yield return new WaitForSeconds(1);
        processCallback();
    }

    IEnumerator Process(System.Action processCallback, float timer)
    {
        yield return new WaitForSeconds(timer);
        processCallback();
    }
    #endregion
}
