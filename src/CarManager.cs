using UnityEngine;

/// <summary>
/// On each car prefab: its id, price and sound, and whether the player owns it.
/// </summary>
public class CarManager : MonoBehaviour
{
    public static CarManager Instance;
    public int Car_ID;
    public int Price;
    public AudioClip Select_Car_Sound;
    public bool Owned;

    void Awake()
    {
        Instance = this;
        Update_Car();
    }

    public void Update_Car()
    {
        Owned = MyPlayerPrefs.GetInt("Car_ID_" + Car_ID.ToString() + "_Owned_State", 0) == 1;
    }
}
