/*
 * Allows MSAA on this object's Camera only while the quality setting's antiAliasing exceeds zero.
 */
using UnityEngine;

public class BuildSwichCamera : MonoBehaviour
{
    public static BuildSwichCamera Instance;

    void Awake()
    {
        Instance = this;
    }

    public void SetQuality()
    {
        GetComponent<Camera>().allowMSAA = QualitySettings.antiAliasing > 0;
    }
}
