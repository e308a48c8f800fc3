/*
 * Exercises the game's start-up, prefs, settings, text helpers, scene loading and car menu through
 * the example's scenes and prefabs, checking results through public state, saved prefs and console
 * output. Each test starts from Fresh, directly or through Boot, which clears the engine and both
 * pref stores and pins platform, version, language, reachability and screen to known values.
 * Output captures what an action writes to the console so logged sounds, analytics and the overlay
 * label can be matched. Engine.Frame and Engine.Run advance the engine so delayed effects can be
 * seen. Test parallelism is disabled for the assembly because every test shares this static state.
 */
using System;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using CorgiRaceKit;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// What the game does, through the start-up, scenes and prefabs that the example builds.
public class GameTests
{
    // The prefs and host settings of a new install.
    static void Fresh()
    {
        // Clearing the engine first drops every live object and singleton, so a later Boot builds
        // a new GameManager instead of finding one left by an earlier test.
        Engine.Clear();
        PlayerPrefs.DeleteAll();
        MyPlayerPrefs.DeleteAll();
        Application.platform = RuntimePlatform.LinuxPlayer;
        Application.version = "1.0";
        Application.systemLanguage = SystemLanguage.English;
        // No network is the baseline, which is why the purchase test sees no deals screen and the
        // marker test sees the markers turned on.
        Application.internetReachability = NetworkReachability.NotReachable;
        // The 1920x1080 fullscreen baseline is what the resolution tests compare against to show
        // that a saved resolution was or was not applied.
        Screen.SetResolution(1920, 1080, true);
    }

    /// <summary>
    /// Boot runs Fresh before Program.Boot, so the command-line style arguments override the Fresh
    /// values rather than the other way round.
    /// </summary>
    static GameManager Boot(params string[] args)
    {
        Fresh();
        Program.Boot(args);
        return GameManager.Instance;
    }

    /// <summary>
    /// Console.Out is process-wide, so the finally block puts the old writer back even when the
    /// action throws; otherwise a failing test would swallow the output of the tests after it.
    /// </summary>
    static string Output(Action action)
    {
        var old = Console.Out;
        var text = new StringWriter();
        Console.SetOut(text);
        try
        {
            action();
        }
        finally
        {
            Console.SetOut(old);
        }
        return text.ToString();
    }

    [Fact]
    public void FpsOverlayShowsItsFiguresAndShowOffRemovesIt()
    {
        // The counter is taken from the booted manager's object, so the label it prints comes from
        // the real start-up path.
        var counter = Boot().GetComponent<FPSCounter>();
        var label = Output(() =>
        {
            // Frames run until the first sample exists, because FramesPerSec stays 0 before that.
            while (counter.FramesPerSec == 0)
                Engine.Frame();
        });
        // The \s*$ anchor matches the last label written, so earlier lines in the captured text
        // cannot satisfy the pattern.
        var m = Regex.Match(label, @"fps2: (\d+),  average fps:  ([\d.]+) min fps:  (\d+) max fps: (\d+)\s*$");
        Assert.True(int.Parse(m.Groups[1].Value) > 0);
        // After one sample, the average, min and max are that sample.
        Assert.All(new[] { 2, 3, 4 }, g => Assert.Equal(m.Groups[1].Value, m.Groups[g].Value));

        // A separate counter shows that turning Show off removes the component after one frame.
        var off = new GameObject("Overlay").AddComponent<FPSCounter>();
        off.Show = false;
        Engine.Frame();
        // GetComponent returns null once the component is destroyed, which Assert.Null accepts.
        Assert.Null(off.gameObject.GetComponent<FPSCounter>());
    }

    [Fact]
    public void MyPlayerPrefsIndexesKeysWithTheirFirstType()
    {
        Fresh();
        MyPlayerPrefs.SetInt("Laps", 3);
        MyPlayerPrefs.SetFloat("Laps", 2.5f);
        MyPlayerPrefs.GetString("Name");
        Assert.Equal("Laps;I|Name;S", PlayerPrefs.GetString("KeysList"));
        Assert.Equal(2.5f, MyPlayerPrefs.GetFloat("Laps"));
        MyPlayerPrefs.DeleteKey("Laps");
        Assert.False(MyPlayerPrefs.HasKey("Laps"));
        // Deleting Laps also removes it from the key list, leaving only Name.
        Assert.Equal(new[] { "Name" }, MyPlayerPrefs.GetKeyList().Select(k => k.Key));
    }

    [Fact]
    public void InitResetsShowCountOnANewVersionLoadsTheLanguageAndCleansSetPos()
    {
        Fresh();
        MyPlayerPrefs.SetString("AppVer", "1.0");
        MyPlayerPrefs.SetInt("ShowCount", 4);
        MyPlayerPrefs.SetInt("Car_setPOS", 1);
        Application.version = "2.0";
        Application.systemLanguage = SystemLanguage.Russian;
        Directory.CreateDirectory("Localization");
        // The file goes into a Localization folder under the working directory, so the Russian
        // system language set above has a table to load during Init.
        File.WriteAllText("Localization/ru.txt", "Start=Старт\n");
        GameEnvironment.Init();
        // With AppVer 1.0 and an app version of 2.0, Init treats this as a new version: ShowCount
        // goes back to 0 and AppVer becomes 2.0.
        Assert.Equal((0, "2.0"), (MyPlayerPrefs.GetInt("ShowCount"), MyPlayerPrefs.GetString("AppVer")));
        Assert.Equal("Старт", GameEnvironment.LocalText("Start"));
        Assert.False(MyPlayerPrefs.HasKey("Car_setPOS"));
    }

    [Fact]
    public void InitWipesOnceOnNeedResetAndCleansSetPosOnlyOnce()
    {
        Fresh();
        // The key is written through plain PlayerPrefs, so Init must read the raw store rather
        // than the MyPlayerPrefs index.
        PlayerPrefs.SetInt("NeedReset", 3);
        PlayerPrefs.SetInt("Player_Money", 900);
        MyPlayerPrefs.SetInt("ShowCount", 4);
        GameEnvironment.Init();
        Assert.False(PlayerPrefs.HasKey("Player_Money"));
        // The default of 3 would come back if the key were deleted, so reading 0 proves Init wrote
        // the flag back as 0 after the wipe.
        Assert.Equal(0, PlayerPrefs.GetInt("NeedReset", 3));

        MyPlayerPrefs.SetInt("ShowCount", 4);
        MyPlayerPrefs.SetInt("Car_setPOS", 1);
        // The second Init sees the same version and a NeedReset of 0, so it must leave ShowCount
        // at 4 and keep Car_setPOS.
        GameEnvironment.Init();
        Assert.Equal(4, MyPlayerPrefs.GetInt("ShowCount"));
        Assert.True(MyPlayerPrefs.HasKey("Car_setPOS"));
    }

    [Fact]
    public void LoadSettingsAppliesPcQualityAndResolutionAndMobileRate()
    {
        Fresh();
        MyPlayerPrefs.SetInt("PCSettings", (int)PCQSettings.Medium);
        MyPlayerPrefs.SetString("PCResolution", "1280x720");
        MyPlayerPrefs.SetInt("PCWinMode", 1);
        GameEnvironment.LoadSettings();
        // For Medium the test expects anti-aliasing 2, particles at 0.5 and targetFrameRate -1 on
        // the Linux player.
        Assert.Equal((2, 0.5f, -1), (QualitySettings.antiAliasing, GameEnvironment.ParticleSettings, Application.targetFrameRate));
        // Mode 1 gives a windowed screen at the saved 1280x720.
        Assert.Equal((1280, 720, false), (Screen.width, Screen.height, Screen.fullScreen));

        Application.platform = RuntimePlatform.Android;
        // On Android with both high flags off, the test expects 30 fps and half the start
        // resolution: 2400x1080 becomes 1200x540, still fullscreen.
        GameEnvironment.StartRes = new Resolution(2400, 1080);
        GameEnvironment.FPSHi = false;
        GameEnvironment.QualityHi = false;
        GameEnvironment.LoadSettings();
        Assert.Equal(30, Application.targetFrameRate);
        Assert.Equal((1200, 540, true), (Screen.width, Screen.height, Screen.fullScreen));
    }

    [Fact]
    public void PcResolutionIsAppliedOnlyWhenBothSidesAndTheModeDiffer()
    {
        // Each pair leaves one condition unmet. 1280x720 differs on both sides but keeps mode 0,
        // and 1280x1080 matches the height. Neither run may move the screen off the baseline.
        foreach (var (saved, windowed) in new[] { ("1280x720", 0), ("1280x1080", 1) })
        {
            Fresh();
            MyPlayerPrefs.SetString("PCResolution", saved);
            MyPlayerPrefs.SetInt("PCWinMode", windowed);
            GameEnvironment.LoadSettings();
            Assert.Equal((1920, 1080, true), (Screen.width, Screen.height, Screen.fullScreen));
        }
    }

    [Fact]
    public void EachPcLevelSetsAntiAliasingParticlesAndTheCamera()
    {
        Boot();
        // The rows are indexed by the enum's integer value, so they must stay in the order of
        // PCQSettings. The fifth level pairs no anti-aliasing with 0.5 particles.
        var expected = new[] { (0, 0.25f), (2, 0.5f), (4, 0.75f), (8, 1f), (0, 0.5f) };
        foreach (PCQSettings level in Enum.GetValues(typeof(PCQSettings)))
        {
            GameEnvironment.SetPCSetting(level);
            Assert.Equal(expected[(int)level], (QualitySettings.antiAliasing, GameEnvironment.ParticleSettings));
            // MSAA on the switch camera follows whether anti-aliasing is above zero, so the camera
            // from Boot must exist before SetPCSetting runs.
            Assert.Equal(QualitySettings.antiAliasing > 0, BuildSwichCamera.Instance.GetComponent<Camera>().allowMSAA);
        }
        // With no saved level, the stored default is Hi.
        GameEnvironment.LoadSettings();
        Assert.Equal(PCQSettings.Hi, GameEnvironment.PC_Setting);
    }

    [Fact]
    public void FpsAndQualityFollowTheAutoValuesUntilThePlayerPicks()
    {
        Fresh();
        // The auto flags are static and Fresh does not reset them, so this test sets them itself.
        GameEnvironment.AutoFPS = GameEnvironment.AutoQuality = false;
        try
        {
            Assert.False(GameEnvironment.FPSHi || GameEnvironment.QualityHi);
            GameEnvironment.FPSHi = GameEnvironment.QualityHi = true;
            Assert.True(GameEnvironment.FPSHi && GameEnvironment.QualityHi);
            GameEnvironment.AutoFPS = GameEnvironment.AutoQuality = true;
            GameEnvironment.FPSHi = GameEnvironment.QualityHi = false;
            Assert.False(GameEnvironment.FPSHi || GameEnvironment.QualityHi);
        }
        finally
        {
            // Putting both flags back to true keeps this test's changes away from the tests that
            // read FPSHi and QualityHi later.
            GameEnvironment.AutoFPS = GameEnvironment.AutoQuality = true;
        }
    }

    [Fact]
    public void MusicVolumeReachesListenersAndSaveVolumeHalvesTheSound()
    {
        var gm = Boot();
        float heard = -1;
        // The listener is set only around the call and cleared at once, so later tests that change
        // the music volume do not write to this local.
        GameEnvironment.OnSetMusic = v => heard = v;
        GameEnvironment.SetMusicVolume(0.3f);
        GameEnvironment.OnSetMusic = null;
        Assert.Equal(0.3f, heard);
        GameEnvironment.SoundVolume = 0.8f;
        GameEnvironment.SaveVolume();
        // SaveVolume saves both volumes and sets the listener to half the sound volume: 0.8
        // becomes 0.4.
        Assert.Equal((0.4f, 0.3f, 0.8f), (AudioListener.volume, MyPlayerPrefs.GetFloat("MusicVolume"), MyPlayerPrefs.GetFloat("SoundVolume")));
        gm.GUISound.volume = 0.2f;
        // Even with the GUI source at 0.2, the logged line shows the sound played at volume 1.
        Assert.Contains("Sound GUIExit at volume 1", Output(() => gm.PlaySound(gm.GUIExit)));
    }

    [Fact]
    public void TextHelpersFormatVersionTimeAndLanguage()
    {
        Boot("platform=Android", "version=1.2.3");
        // Version 1.2.3 on Android is expected as $a1.23. The second test pins 10.4 as 1.04 to fix
        // where the dot goes.
        Assert.Equal("$a1.23", GameEnvironment.ServerVersion());
        Assert.Equal(11, GameEnvironment.GetPlatform());
        // 125 seconds is 2 minutes and 5 seconds, giving 02:05 followed by :00.
        Assert.Equal("02:05:00", GameEnvironment.SecondToTimeStr(125));
        // A key with no translation comes back unchanged.
        Assert.Equal("No_Such_Key", GameEnvironment.LocalText("No_Such_Key"));
        Application.systemLanguage = SystemLanguage.Korean;
        Assert.Equal("ko", GameEnvironment.SysLanguage());
    }

    [Fact]
    public void ServerVersionAndSysLanguageMapEachCase()
    {
        Fresh();
        Application.version = "10.4";
        // Windows shares the $i prefix with iPhone.
        var prefixes = new[] { (RuntimePlatform.IPhonePlayer, "$i"), (RuntimePlatform.OSXPlayer, "$m"), (RuntimePlatform.Switch, "$n"), (RuntimePlatform.WindowsPlayer, "$i") };
        foreach (var (platform, prefix) in prefixes)
        {
            Application.platform = platform;
            Assert.Equal(prefix + "1.04", GameEnvironment.ServerVersion());
        }
        // Both Chinese variants map to zh-chs, and Unknown falls back to en like English.
        var languages = new[] { (SystemLanguage.ChineseTraditional, "zh-chs"), (SystemLanguage.Chinese, "zh-chs"), (SystemLanguage.English, "en"), (SystemLanguage.Unknown, "en") };
        foreach (var (language, code) in languages)
        {
            Application.systemLanguage = language;
            Assert.Equal(code, GameEnvironment.SysLanguage());
        }
    }

    [Fact]
    public void LoadLevelShowsTheScreenLoadsTheSceneAndRemovesTheScreen()
    {
        var gm = Boot();
        GameEnvironment.LoadLevel("race", string.Empty, Resources.Load<GameObject>("Loading"));
        // Right after the call, the loading flag is set and the screen prefab is already spawned.
        Assert.True(RaceEnvironment.isLoading);
        Assert.NotNull(GameObject.Find("Loading(Clone)"));
        while (!RaceEnvironment.isLoaded)
            Engine.Frame();
        // The race scene is loaded alone, so the spawn marker object from the shown scene is gone
        // while the CarSpawn singleton is live.
        Assert.Null(GameObject.Find("Car_Spawn_Position"));
        Assert.True(CarSpawn.Instance);
        // The manager's listener is expected off once the race scene is loaded on its own.
        Assert.False(gm.AL.enabled);
        // The loading screen outlasts the load itself and goes away only after more engine time
        // has passed.
        Engine.Run(1.2f);
        Assert.Null(GameObject.Find("Loading(Clone)"));
        Assert.False(RaceEnvironment.isLoading);
    }

    [Fact]
    public void AnAdditiveSceneLoadsBesideTheMenuAndTheListenerIsOnThere()
    {
        var gm = Boot();
        // A second scene name makes race load beside main_menu, so the spawn marker stays findable
        // and the listener stays on.
        GameEnvironment.LoadLevel("main_menu", "race", null);
        while (!RaceEnvironment.isLoaded)
            Engine.Frame();
        Assert.NotNull(GameObject.Find("Car_Spawn_Position"));
        Assert.NotNull(GameObject.Find("CarSpawn"));
        Assert.True(gm.AL.enabled);
    }

    [Fact]
    public void LookupsFindRacesCarsAndTheAdsPlane()
    {
        Boot();
        Assert.Equal(2, GameEnvironment.GetRaceByIdx(2).Challenge_ID);
        // An index with no race returns null instead of throwing.
        Assert.Null(GameEnvironment.GetRaceByIdx(9));
        Assert.Equal(1500, GameEnvironment.GetCarByIdx(1).Price);
        // Repeated reads return the same plane instance.
        Assert.Same(GameEnvironment.AdsPlane, GameEnvironment.AdsPlane);
    }

    [Fact]
    public void NoNetworkShowsTheNoInternetMarkers()
    {
        Boot();
        var marker = UI_Pnl_Top.Instance.NoInternetObj[0];
        // The marker is switched off first so the check proves InternetConnected turned it back
        // on.
        marker.SetActive(false);
        Assert.False(GameEnvironment.InternetConnected());
        Assert.True(marker.activeSelf);
    }

    [Fact]
    public void GameManagerStartSeedsPrefsAndShowsTheMoney()
    {
        var gm = Boot();
        Assert.Equal(1000, gm.Player_Money);
        // A first start saves car 0, 1000 money and the name Anonymous, and shows them in the
        // balance and top panel.
        Assert.Equal((0, 1000, "Anonymous"), (MyPlayerPrefs.GetInt("Selected_Car_ID"), MyPlayerPrefs.GetInt("Player_Money"), MyPlayerPrefs.GetString("CurentName")));
        Assert.Equal(("1000", "Anonymous"), (BalanceAdd.Instance.Balance.text, UI_Pnl_Top.Instance.Name.text));
        // English on a fresh install is expected to select miles per hour.
        Assert.Equal(RCC_Settings.Units.MPH, RCC_Settings.Instance.units);
        Assert.Equal(1, MyPlayerPrefs.GetInt("Control_Type"));
    }

    [Fact]
    public void GameManagerStaysOneAndStartsFromSavedPrefs()
    {
        var gm = Boot();
        var second = new GameObject("GameManager").AddComponent<GameManager>();
        // A second manager destroys its own object, which Unity's bool conversion reports as
        // false.
        Assert.False(second.gameObject);
        Assert.Same(gm, GameManager.Instance);

        // Only the engine is cleared here, so the prefs saved below survive into the second boot.
        Engine.Clear();
        MyPlayerPrefs.SetInt("Player_Money", 250);
        MyPlayerPrefs.SetInt("Control_Type", 3);
        Application.systemLanguage = SystemLanguage.German;
        Program.Boot();
        Assert.Equal(250, GameManager.Instance.Player_Money);
        // The German system language is expected to switch the units to kilometres per hour.
        Assert.Equal(RCC_Settings.Units.KMH, RCC_Settings.Instance.units);
        // Control_Type 3 maps to wheel steering, matching the number Controls_Wheel saves.
        Assert.True(RCC_Settings.Instance.useSteeringWheelForSteering);
    }

    [Fact]
    public void ControlSchemesSetSteeringAndSaveTheirNumber()
    {
        var gm = Boot();
        var rcc = RCC_Settings.Instance;
        gm.Controls_Accelerometer();
        Assert.Equal((true, false, 2), (rcc.useAccelerometerForSteering, rcc.useSteeringWheelForSteering, MyPlayerPrefs.GetInt("Control_Type")));
        gm.Controls_Wheel();
        Assert.Equal((false, true, 3), (rcc.useAccelerometerForSteering, rcc.useSteeringWheelForSteering, MyPlayerPrefs.GetInt("Control_Type")));
        gm.Controls_UI();
        Assert.Equal((false, false, 1), (rcc.useAccelerometerForSteering, rcc.useSteeringWheelForSteering, MyPlayerPrefs.GetInt("Control_Type")));
    }

    [Fact]
    public void BuyingACarAtItsExactPricePaysOwnsAndSelectsIt()
    {
        var gm = Boot();
        // The first menu spawn must run before Spawn_Shown_Car can replace the shown car.
        gm.Main_Menu_1st_Car_Spawn();
        gm.Shown_Car_ID = 1;
        gm.Spawn_Shown_Car();
        // Money equal to the price is enough: the purchase leaves 0, and Added shows the amount as
        // -1500.
        gm.Player_Money = 1500;
        var log = Output(gm.Buy_Car);
        Assert.Contains("Analytics Car_Buy Car_id=1 Credits=1500", log);
        Assert.Contains("Sound Car_1_Engine", log);
        Assert.Equal((0, "-1500"), (gm.Player_Money, BalanceAdd.Instance.Added.text));
        Assert.True(CarManager.Instance.Owned);
        Assert.Equal((1, 1), (MyPlayerPrefs.GetInt("Car_ID_1_Owned_State"), MyPlayerPrefs.GetInt("Selected_Car_ID")));

        UI_Pnl_Top.Instance.Name.text = "Ann";
        gm.Save_Game();
        // The default of -1 would show a missing key, so reading 0 proves Save_Game wrote the
        // money.
        Assert.Equal(("Ann", 0), (MyPlayerPrefs.GetString("CurentName"), MyPlayerPrefs.GetInt("Player_Money", -1)));
    }

    [Fact]
    public void ShortOfMoneyTheBalanceBlinksAndWithoutInternetNoDealsOpen()
    {
        var gm = Boot("platform=Android");
        gm.Main_Menu_1st_Car_Spawn();
        gm.Shown_Car_ID = 2;
        gm.Spawn_Shown_Car();
        // Car 2 costs more than the 1000 start money, so the purchase fails.
        gm.Buy_Car();
        var balance = BalanceAdd.Instance.Balance.gameObject;
        Assert.Equal((1000, false), (gm.Player_Money, balance.activeSelf));
        // The balance is hidden right after the failed buy and is visible again 0.7 seconds later.
        Engine.Run(0.7f);
        Assert.True(balance.activeSelf);
        Assert.False(CarManager.Instance.Owned);
        // The deals screen stays closed because Fresh set the network to unreachable.
        Assert.False(Menu_Manager.Instance.Deals_Screen.activeSelf);
    }

    [Fact]
    public void SelectingAShownCarSavesItAndTheMenuSpawnsTheSelection()
    {
        var gm = Boot();
        MyPlayerPrefs.SetInt("Selected_Car_ID", 2);
        gm.Main_Menu_1st_Car_Spawn();
        var car = gm.Current_Shown_Car;
        Assert.Equal((2, "(0.00, 0.00, 0.00)"), (car.GetComponent<CarManager>().Car_ID, car.transform.position.ToString()));
        // Menu cars are built with control off.
        Assert.False(car.GetComponent<RCC_CarControllerV3>().canControl);
        gm.Shown_Car_ID = 1;
        gm.Spawn_Shown_Car();
        // Spawning another shown car destroys the previous one.
        Assert.False(car);
        Assert.Contains("Sound Car_1_Engine", Output(gm.Select_Car));
        Assert.Equal(1, MyPlayerPrefs.GetInt("Selected_Car_ID"));
        MyPlayerPrefs.SetInt("Selected_Car_ID", 0);
        gm.Main_Menu_Car_Spawn();
        Assert.Equal(0, gm.Current_Selected_Car.GetComponent<CarManager>().Car_ID);
    }

    [Fact]
    public void RaceSpawnShiftsTheCarInTheStartPointsTurnedSpace()
    {
        var gm = Boot();
        MyPlayerPrefs.SetInt("Selected_Car_ID", 1);
        SceneManager.LoadSceneAsync("race");
        // The offset is applied in the spawn point's own space, so (2,0,0) lands at the expected
        // world position and the car takes the spawn rotation. Comparing ToString strings rounds
        // to two decimals, which hides float error.
        gm.Active_Car_Spawn(new Vector3(2, 0, 0));
        Assert.Equal("(10.00, 0.00, -2.00)", gm.Current_Shown_Car.transform.position.ToString());
        Assert.Equal(CarSpawn.Instance.transform.rotation, gm.Current_Shown_Car.transform.rotation);
        Assert.Equal(1, gm.Current_Shown_Car.GetComponent<CarManager>().Car_ID);
    }

    [Fact]
    public void WheelHideFlagIsStoredPerWheel()
    {
        Fresh();
        // With no saved value, a wheel reports hidden.
        Assert.True(new Wheel { Id = "Sport" }.GetHide());
        new Wheel { Id = "Sport" }.SetHide(false);
        Assert.False(new Wheel { Id = "Sport" }.GetHide());
        // Another id keeps its own default, so the flag is saved per id.
        Assert.True(new Wheel { Id = "Offroad" }.GetHide());
    }
}
