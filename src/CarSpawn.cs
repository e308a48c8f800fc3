using UnityEngine;

/// <summary>
/// The start point of a race scene.
/// </summary>
public class CarSpawn : MonoBehaviour
{
    public static CarSpawn Instance;

    void Awake()
    {
        Instance = this;
    }

    public GameObject GetStartPosition()
    {
        return gameObject;
    }
}
