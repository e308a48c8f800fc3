using UnityEngine;

public class Menu_Buttons : MonoBehaviour
{
    public static Menu_Buttons Instance;

    void Awake()
    {
        Instance = this;
    }

    public void Select_Car_Button()
    {
        GameManager.Instance.Select_Car();
    }

    public void Exit_With_Not_Your_Car()
    {
        // Puts the selected car back in place of the shown one.
        GameManager.Instance.Main_Menu_Car_Spawn();
    }
}
