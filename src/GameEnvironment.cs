/*
 * Holds game-wide settings and helpers as static state: audio and input sensitivity, quality and
 * frame-rate choices kept in MyPlayerPrefs, and helpers for scene loading, race and car lookup,
 * localisation and connectivity. Init runs automatically on load. It wipes stored data when
 * required, captures the starting resolution and picks the language, then calls LoadSettings.
 * LoadSettings takes either the mobile/Switch quality path or the desktop resolution and
 * anti-aliasing path. Scene changes go through LoadLevel, which runs its coroutine on
 * GameManager.Instance because a static class cannot start one.
 */
using CarControlUserInput;
using CorgiRaceKit;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using SmartLocalization;
using System.Linq;

public static class GameEnvironment
{
    // Main Music
    public static float MusicVolume = 1f;
    public static float SoundVolume = 1f;
    public static float GyroSens = 1f;
    public static float WheelSens = 1f;
    public static float ParticleSettings = 1f;
    public static SetMusic OnSetMusic;
    public static PCQSettings PC_Setting;
    public static bool UserQuality
    {
        get
        {
            return (MyPlayerPrefs.GetInt("UserQuality", 0) == 1 ? true : false);
        }
        set
        {
            MyPlayerPrefs.SetInt("UserQuality", (value ? 1 : 0));
        }
    }
    public static bool AutoFPS = true;
    public static bool AutoQuality = true;

    public static bool UserFPS
    {
        get
        {
            return ( MyPlayerPrefs.GetInt("UserFPS", 0) == 1 ? true : false);
        }
        set
        {
            MyPlayerPrefs.SetInt("UserFPS", (value ? 1 : 0));
        }
    }
    /// <summary>
    /// Returns AutoFPS until the player writes a value. After that it returns the stored flag, or
    /// DefaultFPS if the key is missing. Writing stores the flag and marks the choice as the
    /// user's.
    /// </summary>
    public static bool FPSHi
    {
        get
        {
            if (UserFPS)
                return MyPlayerPrefs.GetInt("FPSHi", DefaultFPS()) == 1;
            return AutoFPS;
        }
        set
        {
            MyPlayerPrefs.SetInt("FPSHi", (value ? 1 : 0));
            UserFPS = true;
        }
    }
    /// <summary>
    /// Works like FPSHi: returns AutoQuality until a value is written, then the stored flag with
    /// DefaultQuality as fallback. The setter also sets UserQuality.
    /// </summary>
    public static bool QualityHi
    {
        get
        {
            if (UserQuality)
                return MyPlayerPrefs.GetInt("QualityHi", DefaultQuality()) == 1;
            return AutoQuality;
        }
        set
        {
            MyPlayerPrefs.SetInt("QualityHi", (value ? 1 : 0));
            UserQuality = true;
        }
    }
    public static Action<float> OnSetSFX { get; internal set; }
    private static AdsShowPlane adsPlane;
    /// <summary>
    /// Loaded from Resources on first access and then cached. Unity's bool test on the component
    /// also reloads it if the cached one was destroyed.
    /// </summary>
    public static AdsShowPlane AdsPlane
    {
        get
        {
            if (!adsPlane)
            {
                
                adsPlane = Resources.Load<GameObject>("AdsShowPlane").GetComponent<AdsShowPlane>();
            }
            return adsPlane;
        }
    }

    /// <summary>
    /// Removes every dot and puts one back after the first digit, then adds a platform tag. For
    /// example, "1.2.3" becomes "123", then "1.23", and returns "$a1.23" on Android. Unlisted
    /// platforms get the iPhone tag.
    /// </summary>
    public static string ServerVersion()
    {
        string version = Application.version;
        version = version.Replace(".", string.Empty);
        version = version.Substring(0, 1) + "." + version.Substring(1);
        switch (Application.platform)
        {
            case RuntimePlatform.Android:
                return "$a" + version;
            case RuntimePlatform.IPhonePlayer:
                return "$i" + version;
            case RuntimePlatform.OSXPlayer:
                return "$m" + version;
            case RuntimePlatform.Switch:
                return "$n" + version;
            default:
            return "$i" + version;
        }
    }
    [RuntimeInitializeOnLoadMethod()]
    public static void Init()
    {
        Debug.Log("Init");

        // Whenever the stored NeedReset differs from this constant, all PlayerPrefs are wiped once
        // and the new value is recorded.
        int NeedReset = 0;
        if (PlayerPrefs.GetInt("NeedReset", 0) != NeedReset)
        {
            PlayerPrefs.DeleteAll();
            PlayerPrefs.SetInt("NeedReset", NeedReset);
        }

        // A new app version resets ShowCount and stores the version, so this runs once per update.
        if (Application.version != MyPlayerPrefs.GetString("AppVer", string.Empty))
        {
            MyPlayerPrefs.SetInt("ShowCount", 0);
            MyPlayerPrefs.SetString("AppVer", Application.version);
        }

        // Must be captured before LoadSettings: SetQuality halves this saved resolution rather
        // than the current one, so repeated calls don't keep shrinking the screen.
        StartRes = Screen.currentResolution;
       
        //localize
        LanguageManager L = LanguageManager.Instance;
        // The language manager is kept across scene loads so the chosen language stays active.
        GameObject.DontDestroyOnLoad(L.gameObject);
        L.ChangeLanguage(SysLanguage());


        LoadSettings();

        // One-time cleanup guarded by the ResetBtn key that deletes every stored key containing
        // _setPOS. It needs the MyPlayerPrefs key index, because PlayerPrefs alone cannot list
        // keys.
        if (!MyPlayerPrefs.HasKey("ResetBtn"))
        {
            MyPlayerPrefs.SetInt("ResetBtn", 1);
            var keys = MyPlayerPrefs.GetKeyList();
            foreach (var item in keys)
            {
                if (item.Key.Contains("_setPOS") && MyPlayerPrefs.HasKey(item.Key))
                    MyPlayerPrefs.DeleteKey(item.Key);
            }

        }
     
    }

    internal static void LoadSettings()
    {
        MusicVolume = MyPlayerPrefs.GetFloat("MusicVolume", 1f);
        SoundVolume = MyPlayerPrefs.GetFloat("SoundVolume", 1f);
        GyroSens = MyPlayerPrefs.GetFloat("GyroSens", 1f);
        WheelSens = MyPlayerPrefs.GetFloat("WheelSens", 1f);
        ParticleSettings = MyPlayerPrefs.GetFloat("ParticleSetting", 1f);

        // Mobile and Switch use the frame-rate and half-resolution switches. Other platforms get
        // an uncapped frame rate, a PC quality tier and a saved resolution.
        if (Application.isMobilePlatform || Application.platform == RuntimePlatform.Switch)
        {
            SetQuality();
        }
        else
            {
            Application.targetFrameRate = -1;

            // SetPCSetting rewrites ParticleSettings, so on desktop the value read above is
            // replaced by the tier's value. The tier defaults to Hi.
            SetPCSetting((PCQSettings)MyPlayerPrefs.GetInt("PCSettings", (int)PCQSettings.Hi));
            string resStr = MyPlayerPrefs.GetString("PCResolution", string.Empty);
            bool setResDefault = false;
            // With no saved resolution, the last entry of Screen.resolutions is used and
            // SetResolution is forced below. A saved value is parsed from the "WIDTHxHEIGHT" form,
            // e.g. "1920x1080".
            if (resStr == string.Empty)
            {
                PC_Resolution = Screen.resolutions[Screen.resolutions.Length - 1];
                setResDefault = true;
            }
            else
            {
                var resParts = resStr.Split('x');
                PC_Resolution = new Resolution();
                PC_Resolution.width = int.Parse(resParts[0]);
                PC_Resolution.height = int.Parse(resParts[1]);
            }

            // A stored 1 means windowed. With nothing stored, the default mirrors the current
            // fullscreen state.
            WinMode = MyPlayerPrefs.GetInt("PCWinMode", (Screen.fullScreen ? 0 : 1)) == 1;
            // Applied when a default was just chosen, or when both width and height differ from
            // the screen and WinMode equals Screen.fullScreen. The fullscreen argument is the
            // inverse of WinMode.
            if ((PC_Resolution.width != Screen.width && PC_Resolution.height != Screen.height && WinMode == Screen.fullScreen) || setResDefault)
            {
                Screen.SetResolution(PC_Resolution.width, PC_Resolution.height, !WinMode);
            }
        }
        RaceEnvironment.Reset();
    }


    public static Resolution PC_Resolution;
    internal static void SetQuality()
    {
        // 60 fps when FPSHi, else 30. Low quality halves the startup resolution, so 2560x1440
        // becomes 1280x720 fullscreen.
        Application.targetFrameRate = FPSHi ? 60 : 30;
            if (!QualityHi)
            Screen.SetResolution(StartRes.width / 2, StartRes.height / 2, true);
    }

    public static bool WinMode;

    /// <summary>
    /// Maps a tier to an MSAA sample count and a particle multiplier: Hi 4/0.75, Medium 2/0.5, Low
    /// 0/0.25, SwitchMedium 0/0.5, any other value 8/1. Afterwards the camera switcher, if present,
    /// refreshes its quality.
    /// </summary>
    internal static void SetPCSetting(PCQSettings pcSet)
    {
        PC_Setting = pcSet;
        switch (PC_Setting)
        {
            case PCQSettings.Hi:
                QualitySettings.antiAliasing = 4;
                ParticleSettings = 0.75f;
                break;
            case PCQSettings.Medium:
                QualitySettings.antiAliasing = 2;
                ParticleSettings = 0.50f;
                break;
            case PCQSettings.Low:
                QualitySettings.antiAliasing = 0;
                ParticleSettings = 0.25f;
                break;
            case PCQSettings.SwitchMedium:
                QualitySettings.antiAliasing = 0;
                ParticleSettings = 0.50f;
                break;
            default:
                QualitySettings.antiAliasing = 8;
                ParticleSettings = 1f;
                break;
        }
        if (BuildSwichCamera.Instance)
            BuildSwichCamera.Instance.SetQuality();
    }

    /// <summary>
    /// Both defaults return 1, so a user-chosen flag with no stored value reads as high.
    /// </summary>
    private static int DefaultQuality()
    {
        return 1; 
    }
    private static int DefaultFPS()
    {
        return 1;
    }
    public static Resolution StartRes;

    /// <summary>
    /// Formats whole seconds as minutes:seconds with a fixed ":00" suffix; 125 gives m=2, s=5 and
    /// "02:05:00". Minutes are not capped, so 3600 gives "60:00:00".
    /// </summary>
    internal static string SecondToTimeStr(int timeSeconds)
    {
        int m = timeSeconds / 60;
        int s = timeSeconds - m * 60;
        return string.Format("{0}:{1}:00", m.ToString("00"), s.ToString("00"));
    }

    /// <summary>
    /// Stores the target scenes in RaceEnvironment before loading begins. Requires
    /// GameManager.Instance to exist.
    /// </summary>
    public static void LoadLevel(string SceneName, string AddScene, GameObject Prefab)
    {
        RaceEnvironment.SceneName = SceneName;
        RaceEnvironment.AddSceneName = AddScene;
        GameManager.Instance.StartCoroutine(LoadLevelScreen(SceneName, AddScene, Prefab));
    }

    private static IEnumerator LoadLevelScreen(string SceneName, string AddScene, GameObject Prefab)
    {
        if (MouseCursor.Instance)
        {
            MouseCursor.Instance.isOn = false;
        }
        // Read before the scenes change, so the extra online delay uses the value from when the
        // load was called.
        bool OpenOnline = RaceEnvironment.OpenOnline;
        RaceEnvironment.isLoaded = false;
        RaceEnvironment.isLoading = true;
        GameObject  obj = null;
        // The optional loading-screen prefab survives the scene swaps and is centred through its
        // RectTransform.
        if (Prefab)
        {
            obj = GameObject.Instantiate(Prefab);
            GameObject.DontDestroyOnLoad(obj);
            obj.transform.localScale = Vector3.one;
            (obj.transform as RectTransform).anchoredPosition = Vector2.zero;

        }
        float timer = 0;
        // Waits one second of unscaled time, so the wait still ends when the time scale is zero.
        while (timer < 1f)
        {
            timer += Time.unscaledDeltaTime;
            yield return null;
        }
        // Loading Empty in single mode unloads the previous scene before the target loads. The
        // GameManager listener is then enabled only when the target is main_menu.
        yield return SceneManager.LoadSceneAsync("Empty");
        GameManager.Instance.AL.enabled = SceneName == "main_menu";

        yield return SceneManager.LoadSceneAsync(SceneName);

        // An empty AddScene skips the additive load.
        if (AddScene != string.Empty)
            yield return SceneManager.LoadSceneAsync(AddScene, LoadSceneMode.Additive);
        RaceEnvironment.isLoaded = true;
        RaceEnvironment.isLoading = false;
        // Two frames pass after the flags flip, and online races wait two more real seconds,
        // before the loading screen starts hiding.
        yield return null;
        yield return null;
        if (OpenOnline)
        {
            yield return new WaitForSecondsRealtime(2f);
        }

        Animator anim = obj ? obj.GetComponent<Animator>() : null;
        // Setting show to false starts the hide animation. The following second lets it play
        // before the object is destroyed.
        if (anim)
            anim.SetBool("show", false);
        timer = 0;
        while (timer < 1)
        {
            timer += Time.unscaledDeltaTime;
            yield return null;
        }

        if (obj)
            GameObject.Destroy(obj);
        yield break;
    }

    /// <summary>
    /// Loads the race list and returns the first RaceSetup whose Challenge_ID equals idx, or null
    /// if none match. It then clears the static Race reference and unloads unused assets.
    /// </summary>
    public static RaceSetup GetRaceByIdx(int idx)
    {
        Race = Resources.Load<GameObject>("RaceList").GetComponent<RaceList>().Race;
        RaceSetup rs = null;
        foreach (var item in Race)
        {
            if (item.Challenge_ID == idx)
            {
                rs = item;
                break;
            }
        }
        Race = null;
        Resources.UnloadUnusedAssets();

        return rs;
    }
    public static List<RaceSetup> Race;

    /// <summary>
    /// Loads the prefab at DL_Cars/CAR_ID_&lt;idx&gt; and returns the CarManager on the asset
    /// itself, not on a scene instance.
    /// </summary>
    internal static CarManager GetCarByIdx(int idx)
    {
        GameObject obj = Resources.Load<GameObject>("DL_Cars/CAR_ID_" + idx.ToString());
        return obj.GetComponent<CarManager>();
    }

    /// <summary>
    /// Updates the volume and notifies OnSetMusic subscribers. The value is only saved by
    /// SaveVolume.
    /// </summary>
    public static void SetMusicVolume(float Volume)
    {
        MusicVolume = Volume;
        if (OnSetMusic != null)
        {
            OnSetMusic(MusicVolume);
        }
    }

    public static void SaveVolume()
    {
        MyPlayerPrefs.SetFloat("MusicVolume", MusicVolume);
        MyPlayerPrefs.SetFloat("SoundVolume", SoundVolume);
        // The global listener volume is half the sound setting; 1 gives 0.5.
        AudioListener.volume = SoundVolume/2;
    }

    /// <summary>
    /// Returns the key itself when no translation exists, so missing entries show their key.
    /// </summary>
    public static string LocalText(string Key)
    {        
        var txt = LanguageManager.Instance.GetTextValue(Key);
        if (string.IsNullOrEmpty(txt))
        {
            return Key;
        }
        return txt;
    }

    /// <summary>
    /// Maps the OS language to a localisation code. All three Chinese variants share zh-chs, and
    /// any other language falls back to en.
    /// </summary>
    public static string SysLanguage()
    {
        Debug.LogFormat("System language = {0}", Application.systemLanguage);
        switch (Application.systemLanguage)
        {
            case SystemLanguage.Russian:
                return "ru";
            case SystemLanguage.French:
                return "fr";
            case SystemLanguage.Spanish:
                return "es";
            case SystemLanguage.ChineseSimplified:
                return "zh-chs";
            case SystemLanguage.Japanese:
                return "ja";
            case SystemLanguage.Korean:
                return "ko";
            case SystemLanguage.German:
                return "de";
            case SystemLanguage.Thai:
                return "th";
            case SystemLanguage.ChineseTraditional:
                return "zh-chs";
            case SystemLanguage.Chinese:
                return "zh-chs";

            default:
                break;
        }

        return "en";
    }

    /// <summary>
    /// Checks reachability first, then tries to resolve two host names in turn. GetHostEntry is
    /// synchronous, so the caller waits on DNS. The result also shows or hides the top panel's
    /// no-internet objects.
    /// </summary>
    public static bool InternetConnected()
    {
        bool rv = false;
        if (Application.internetReachability == NetworkReachability.NotReachable)
        {
            rv = false;
        }
        else
        {
            try
            {
                System.Net.Dns.GetHostEntry("www.google.com");
                rv = true;
            }
            catch
            {
                try
                {
                    System.Net.Dns.GetHostEntry("www.yandex.ru");
                    rv = true;

                }
                catch
                {
                    rv = false;
                }

            }

        }
        if (UI_Pnl_Top.Instance)
        {
            foreach (var item in UI_Pnl_Top.Instance.NoInternetObj)
            {
                item.SetActive(!rv);
            }
        }
        return rv;
    }

    internal static int GetPlatform()
    {
        return (int)Application.platform;
    }
}
