using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The menu's top panel: the player's name and the no-internet markers.
/// </summary>
public class UI_Pnl_Top : MonoBehaviour
{
    public static UI_Pnl_Top Instance;
    public GameObject[] NoInternetObj;
    public InputField Name;

    void Awake()
    {
        Instance = this;
    }

    void Start()
    {
        Name.text = MyPlayerPrefs.GetString("CurentName");
    }

    public void SaveData()
    {
        MyPlayerPrefs.SetString("CurentName", Name.text);
    }
}
