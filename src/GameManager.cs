/*
 * A scene-surviving singleton that holds the player's money, selected car and control scheme, and
 * spawns car prefabs for the showroom and for races. Start fills in missing preferences, loads the
 * money and applies the saved control type. Purchases and selections write straight back to
 * MyPlayerPrefs. Spawning loads DL_Cars/Car_ID_<id> from Resources at the Car_Spawn_Position
 * object or a CarSpawn start point. Wheel is a small serializable record whose hidden flag is
 * saved per Id.
 */
using UnityEngine;
using UnityEngine.UI;
using CodeStage.AntiCheat.ObscuredTypes;
using System.Collections;
using System.Collections.Generic;

public class GameManager : MonoBehaviour
    {
        public static GameManager Instance;
        /// <summary>
        /// Held as an anti-cheat ObscuredInt. player_Money_Loaded stays false until the first
        /// assignment, so loading the saved balance doesn't play the change animation.
        /// </summary>
        ObscuredInt player_Money;
        bool player_Money_Loaded = false;
        public int Player_Money
        {
            get
            {
                return player_Money;
            }
            set
            {
                // The animation plays only for real changes after the first load, e.g. 500 to 300
                // animates from 500 to 300. The balance panel refreshes on every set.
                if (BalanceAdd.Instance && player_Money_Loaded && player_Money != value)
                {
                    BalanceAdd.Instance.Show(player_Money, value);
                }
                player_Money_Loaded = true;
                 player_Money = value;
                if (BalanceAdd.Instance)
                {
                    BalanceAdd.Instance.OnEnable();
                }
            }
        }
        public int Default_Player_Money;

        public ObscuredInt Selected_Car_ID;
        public int Shown_Car_ID;
        
        public int Control_Type;

        public GameObject Current_Shown_Car;
        public GameObject Current_Selected_Car;

        public Wheel[] WheelsList;

        public Material[] Car_Colors;

        public GameObject Spawn_Position;

        public string Selected_Car_String;
        public AudioSource GUISound;
        public AudioClip GUIExit;
        public AudioClip GUIReject;
        public AudioClip GUIui;
    public void PlaySound(AudioClip clip)
    {
        GUISound.volume = 1;
        GUISound.PlayOneShot(clip);
    }
    /// <summary>
    /// The first instance survives scene loads; any later copy is destroyed immediately.
    /// </summary>
    void Awake()
    {
        if (Instance == null)
        {
            Instance = this;
            DontDestroyOnLoad(gameObject);
        }

        else
        {
            DestroyImmediate(gameObject);
        }
    }
    public void Start()
    {
        // Speed units follow the system language: English uses MPH, every other language KMH.
        if (Application.systemLanguage == SystemLanguage.English)
            RCC_Settings.Instance.units = RCC_Settings.Units.MPH;
        else
            RCC_Settings.Instance.units = RCC_Settings.Units.KMH;

        // Missing keys are filled with the inspector defaults so later reads find stored values.
        if (!MyPlayerPrefs.HasKey("Selected_Car_ID"))
        {
            MyPlayerPrefs.SetInt("Selected_Car_ID", Selected_Car_ID);
        }
        if (!MyPlayerPrefs.HasKey("Player_Money"))
        {
            MyPlayerPrefs.SetInt("Player_Money", Default_Player_Money);
        }

        if (!MyPlayerPrefs.HasKey("CurentName"))
        {
            MyPlayerPrefs.SetString("CurentName", "Anonymous");
        }

        // Control type 1 is on-screen UI, 2 accelerometer, 3 steering wheel; any other value
        // leaves the RCC settings untouched. Each Controls_ method also saves its number, so
        // calling one from a menu saves the choice.
        Control_Type = MyPlayerPrefs.GetInt("Control_Type", 1);

        // This first assignment only marks the money as loaded.
        Player_Money = MyPlayerPrefs.GetInt("Player_Money", Default_Player_Money);
       
        if (Control_Type == 1)
            Controls_UI();

        if (Control_Type == 2)
            Controls_Accelerometer();

        if (Control_Type == 3)
            Controls_Wheel();
        
    }

    public void Controls_Accelerometer()
    {
        RCC_Settings.Instance.useAccelerometerForSteering = true;
        RCC_Settings.Instance.useSteeringWheelForSteering = false;
        MyPlayerPrefs.SetInt("Control_Type", 2);
    }

    public void Controls_Wheel()
    {
        RCC_Settings.Instance.useAccelerometerForSteering = false;
        RCC_Settings.Instance.useSteeringWheelForSteering = true;
        MyPlayerPrefs.SetInt("Control_Type", 3);
    }

    public void Controls_UI()
    {
        RCC_Settings.Instance.useAccelerometerForSteering = false;
        RCC_Settings.Instance.useSteeringWheelForSteering = false;
        MyPlayerPrefs.SetInt("Control_Type", 1);
    }


    public void Save_Game()
    {
        MyPlayerPrefs.SetInt("Player_Money", Player_Money);
        MyPlayerPrefs.Save();
        if (UI_Pnl_Top.Instance)
            UI_Pnl_Top.Instance.SaveData();

    }

    public void Buy_Car()
    {
        // Both analytics events report the balance before the price is subtracted.
        if (Player_Money >= CarManager.Instance.Price)
        {
            Dictionary<string, object> p = new Dictionary<string, object>();
            p.Add("Car_id", CarManager.Instance.Car_ID);
            p.Add("Credits", Instance.Player_Money);


            UnityEngine.Analytics.Analytics.CustomEvent("Car_Buy", p);

            Firebase.Analytics.FirebaseAnalytics.LogEvent("Car_Buy",
                                                          new Firebase.Analytics.Parameter("Car_id", CarManager.Instance.Car_ID),
                                                          new Firebase.Analytics.Parameter("Credits", Instance.Player_Money));

            // Playerprefs
            Player_Money = Player_Money - CarManager.Instance.Price;
            // Ownership is saved as Car_ID_<id>_Owned_State = 1 next to the new balance.
            // CarManager and the menu then refresh from these values.
            MyPlayerPrefs.SetInt("Player_Money", Player_Money);
            MyPlayerPrefs.SetInt("Car_ID_" + CarManager.Instance.Car_ID.ToString() + "_Owned_State", 1);


            // values
            CarManager.Instance.Update_Car();

            // UI
            Menu_Buttons.Instance.Select_Car_Button();
        }
        else
        {
            // Without enough money, the player is sent toward the shop instead.
            OpenShop();
        }

    }
    /// <summary>
    /// Always blinks the balance. The deals screen opens half a second later through OpenIAP, but
    /// only on mobile with a working connection.
    /// </summary>
    public void OpenShop()
    {
        BalanceAdd.Instance.Blink(0.5f);
        if (Application.isMobilePlatform && GameEnvironment.InternetConnected())
            StartCoroutine(OpenIAP());
        
    }
    IEnumerator OpenIAP()
    {
        yield return new WaitForSeconds(0.5f);
        Menu_Buttons.Instance.Exit_With_Not_Your_Car();
        Menu_Manager.Instance.To_Deals_Screen();
    }
    /// <summary>
    /// Makes the displayed car the selected one and saves its ID. The confirmation sound needs a
    /// Select_Car_Sound object in the scene.
    /// </summary>
    public void Select_Car()
    {
        Current_Selected_Car = Current_Shown_Car;
        
        Selected_Car_ID = Current_Selected_Car.GetComponent<CarManager>().Car_ID;
        MyPlayerPrefs.SetInt("Selected_Car_ID", Selected_Car_ID);            // Prefs
        UnityEngine.GameObject.Find("Select_Car_Sound").GetComponent<UnityEngine.AudioSource>().PlayOneShot(Current_Selected_Car.GetComponent<CarManager>().Select_Car_Sound);  // Sound        
    }
    /// <summary>
    /// Spawns the saved car as a showroom model with the engine off and starting, and player
    /// control disabled. Main_Menu_Car_Spawn does the same after destroying the current car.
    /// </summary>
    public void Main_Menu_1st_Car_Spawn()
    {
        Spawn_Position = GameObject.Find("Car_Spawn_Position");
        Selected_Car_ID = MyPlayerPrefs.GetInt("Selected_Car_ID", Selected_Car_ID);
        Selected_Car_String = "DL_Cars/Car_ID_" + Selected_Car_ID.ToString();
        Current_Shown_Car = Instantiate(Resources.Load(Selected_Car_String) as GameObject, Spawn_Position.transform.position, Spawn_Position.transform.rotation);
        Current_Shown_Car.GetComponent<RCC_CarControllerV3>().engineRunning = false;
        Current_Shown_Car.GetComponent<RCC_CarControllerV3>().engineStarting = true;
        Current_Shown_Car.GetComponent<RCC_CarControllerV3>().canControl = false;
        Current_Selected_Car = Current_Shown_Car;
    }
    //Spawn Car
    public void Main_Menu_Car_Spawn()
    {

        Destroy(Current_Shown_Car);

        Spawn_Position = GameObject.Find("Car_Spawn_Position");
        Selected_Car_ID = MyPlayerPrefs.GetInt("Selected_Car_ID", Selected_Car_ID);         //prefs
        Selected_Car_String = "DL_Cars/Car_ID_" + Selected_Car_ID.ToString();
        Current_Shown_Car = Instantiate(Resources.Load(Selected_Car_String) as GameObject, Spawn_Position.transform.position, Spawn_Position.transform.rotation);

        Current_Shown_Car.GetComponent<RCC_CarControllerV3>().engineRunning = false;
        Current_Shown_Car.GetComponent<RCC_CarControllerV3>().engineStarting = true;
        Current_Shown_Car.GetComponent<RCC_CarControllerV3>().canControl = false;
        Current_Selected_Car = Current_Shown_Car;

    }
    /// <summary>
    /// Uses CarSpawn's start point when present and offsets the car by shift along that point's
    /// local axes; shift (2,0,0) places it two units to the spawn's right. The car stays
    /// controllable.
    /// </summary>
    public void Active_Car_Spawn(Vector3 shift)
    {
        Destroy(Current_Shown_Car);
        if (CarSpawn.Instance)
            Spawn_Position = CarSpawn.Instance.GetStartPosition();
        else
            Spawn_Position = GameObject.Find("Car_Spawn_Position");
        Selected_Car_ID = MyPlayerPrefs.GetInt("Selected_Car_ID", Selected_Car_ID);         //prefs
        Selected_Car_String = "DL_Cars/Car_ID_" + Selected_Car_ID.ToString();
        var SpawnPosition = Spawn_Position.transform.position + Spawn_Position.transform.TransformDirection(shift);
        Current_Shown_Car = Instantiate(Resources.Load(Selected_Car_String) as GameObject, SpawnPosition, Spawn_Position.transform.rotation);
        Current_Selected_Car = Current_Shown_Car;
    }
    //Spawn Shown_Car
    public void Spawn_Shown_Car()
    {

        // Previews Shown_Car_ID at the last Spawn_Position without changing Current_Selected_Car,
        // so browsing leaves the selection alone. A spawn method must have set Spawn_Position
        // first.
        Destroy(Current_Shown_Car);

        Selected_Car_String = "DL_Cars/Car_ID_" + Shown_Car_ID.ToString();
        Current_Shown_Car = Instantiate(Resources.Load(Selected_Car_String) as GameObject, Spawn_Position.transform.position, Spawn_Position.transform.rotation);

        Current_Shown_Car.GetComponent<RCC_CarControllerV3>().engineRunning = false;
        Current_Shown_Car.GetComponent<RCC_CarControllerV3>().engineStarting = true;
        Current_Shown_Car.GetComponent<RCC_CarControllerV3>().canControl = false;

    }


    public AudioListener AL;
    /// <summary>
    /// Unity calls this after each scene load. The listener is enabled only for build index 1,
    /// separately from the name check in GameEnvironment.LoadLevelScreen.
    /// </summary>
    public void OnLevelWasLoaded(int level)
    {
        Resources.UnloadUnusedAssets();
        AL.enabled = level == 1;
    }
}

[System.Serializable]
public class Wheel
{
    public string Id;
    public GameObject Model;
    public Sprite ShopPic;
    public int Price;
    public bool Hide=true;

    /// <summary>
    /// Reads this wheel's hidden flag from Wheel_&lt;Id&gt;Hide, falling back to the serialized
    /// Hide value.
    /// </summary>
    public bool GetHide()
    {
        return MyPlayerPrefs.GetInt("Wheel_" +Id + "Hide", Hide?1:0)==1;

    }
    public void SetHide(bool val)
    {
        Hide = val;
        MyPlayerPrefs.SetInt("Wheel_" + Id + "Hide", Hide ? 1:0);

    }
}
