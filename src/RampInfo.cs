/*
 * Holds the speed a ramp trigger gives a player's launch.
 */
using UnityEngine;

public class RampInfo : MonoBehaviour
{
    [SerializeField]

    public float rampSpeed;
}
