using UnityEngine;

public class Menu_Manager : MonoBehaviour
{
    public static Menu_Manager Instance;
    // The shop on this screen is a billing service, which is not rebuilt.
    public GameObject Deals_Screen;

    void Awake()
    {
        Instance = this;
    }

    public void To_Deals_Screen()
    {
        Deals_Screen.SetActive(true);
    }
}
