// Stand-in for the car physics package (Realistic Car Controller): not rebuilt, plain fields only.
using UnityEngine;

public class RCC_Settings
{
    public static RCC_Settings Instance = new RCC_Settings();

    public enum Units { KMH, MPH }

    public Units units;
    public bool useAccelerometerForSteering;
    public bool useSteeringWheelForSteering;
}

public class RCC_CarControllerV3 : MonoBehaviour
{
    public bool engineRunning;
    public bool engineStarting;
    public bool canControl;
}
