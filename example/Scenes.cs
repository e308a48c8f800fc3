// The engine's data, as the Unity editor would hold it: the persistent GameManager object, the
// scenes in build order and the prefabs under Resources.
using System;
using System.Linq;
using CarControlUserInput;
using CorgiRaceKit;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public static class Scenes
{
    /// <summary>
    /// The new object joins the scene and AddComponent sends Awake at once, so Awake runs before
    /// the caller fills any field; CarManager's Awake, for one, reads its owned state while Car_ID
    /// is still 0.
    /// </summary>
    static T Add<T>(string name) where T : Component, new()
    {
        return new GameObject(name).AddComponent<T>();
    }

    static AudioClip Clip(string name)
    {
        return new AudioClip { name = name };
    }

    public static void Register()
    {
        // Indexed by car id: car 0 is free, car 1 costs 1500, car 2 costs 4000.
        int[] prices = { 0, 1500, 4000 };
        for (int i = 0; i < prices.Length; i++)
        {
            var car = Add<CarManager>("Car_ID_" + i);
            car.Car_ID = i;
            car.Price = prices[i];
            car.Select_Car_Sound = Clip("Car_" + i + "_Engine");
            car.gameObject.AddComponent<RCC_CarControllerV3>();
            // Registering takes the car out of the scene, so scene searches skip it, while
            // Resources.Load("DL_Cars/Car_ID_1") returns it for car 1.
            Resources.Add("DL_Cars/Car_ID_" + i, car.gameObject);
        }
        var races = Add<RaceList>("RaceList");
        // Three races, with challenge numbers 1, 2 and 3.
        races.Race = Enumerable.Range(1, 3).Select(id => new RaceSetup { Challenge_ID = id }).ToList();
        Resources.Add("RaceList", races.gameObject);
        Resources.Add("AdsShowPlane", Add<AdsShowPlane>("AdsShowPlane").gameObject);
        var loading = Add<RectTransform>("Loading").gameObject;
        loading.AddComponent<Animator>();
        Resources.Add("Loading", loading);
        // Build order gives Empty index 0, main_menu 1 and race 2; a single load passes that index
        // to OnLevelWasLoaded.
        SceneManager.Scenes = new (string, Action)[] { ("Empty", () => { }), ("main_menu", MainMenu), ("race", Race) };
    }

    public static void Persistent()
    {
        // Made outside any scene builder; Boot calls this before main_menu loads.
        var gm = Add<GameManager>("GameManager");
        gm.Default_Player_Money = 1000;
        gm.GUISound = gm.gameObject.AddComponent<AudioSource>();
        gm.AL = gm.gameObject.AddComponent<AudioListener>();
        gm.GUIExit = Clip("GUIExit");
        gm.GUIReject = Clip("GUIReject");
        gm.GUIui = Clip("GUIui");
        gm.WheelsList = new[] { new Wheel { Id = "Sport" }, new Wheel { Id = "Offroad" } };
        gm.gameObject.AddComponent<FPSCounter>();
    }

    static void MainMenu()
    {
        new GameObject("Car_Spawn_Position");
        Add<AudioSource>("Select_Car_Sound");
        var ui = Add<BalanceAdd>("UI");
        ui.Balance = Add<Text>("Balance");
        ui.Added = Add<Text>("Added");
        ui.gameObject.AddComponent<Menu_Buttons>();
        var deals = new GameObject("Deals_Screen");
        // Inactive from the start, so GameObject.Find and FindObjectOfType skip it until something
        // activates it.
        deals.SetActive(false);
        ui.gameObject.AddComponent<Menu_Manager>().Deals_Screen = deals;
        var top = ui.gameObject.AddComponent<UI_Pnl_Top>();
        top.NoInternetObj = new[] { new GameObject("No_Internet") };
        top.Name = Add<InputField>("Name");
        var camera = Add<Camera>("Main Camera").gameObject;
        camera.AddComponent<BuildSwichCamera>();
        camera.AddComponent<MouseCursor>();
    }

    static void Race()
    {
        var start = Add<CarSpawn>("CarSpawn").transform;
        // The start point sits at x = 10.
        start.position = new Vector3(10, 0, 0);
        // Turned 90 degrees about y.
        start.rotation = new Quaternion(0, MathF.Sqrt(0.5f), 0, MathF.Sqrt(0.5f));
    }
}
