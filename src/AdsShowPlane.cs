// Stand-in: the ad service is not rebuilt, so the plane that shows ads holds nothing.
using UnityEngine;

public class AdsShowPlane : MonoBehaviour
{
}
