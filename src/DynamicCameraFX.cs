/*
 * Rolls the camera against the player's world x while keeping its starting pitch and yaw, and
 * widens the field of view with the speed published by GlobalFXSpeedManager.
 */
using UnityEngine;

public class DynamicCameraFX : MonoBehaviour
{
    [Header("Player Tracking")]
    public Transform player;

    [Tooltip("How smoothly the camera catches up")]
    public float smoothSpeed = 5f;

    [Header("Dodge Tilt")]
    [Tooltip("How much the camera rolls/tilts into the turn")]
    public float tiltMultiplier = 2f;

    [Header("Speed FOV")]
    public GlobalFXSpeedManager speedManager;
    public float baseFOV = 60f;
    public float fovSpeedMultiplier = 2f;

    private Camera cam;
    private Quaternion initialRotation;

    void Start()
    {
        cam = GetComponent<Camera>();
        initialRotation = transform.localRotation;
    }

    void LateUpdate()
    {
        // 1. Chase Camera / Dodge Tilt (Dutch Angle)
        if (player != null)
        {
            // Calculate world space tilt
            float targetTilt = -player.position.x * tiltMultiplier;
            
            // Example: a player at x 3 with a tiltMultiplier of 2 targets a roll of -6 degrees; at
            // x 0 the camera returns to level.
            Quaternion targetRotation = Quaternion.Euler(
                initialRotation.eulerAngles.x, 
                initialRotation.eulerAngles.y, 
                targetTilt
            );
            
            // The Lerp factor of deltaTime times smoothSpeed is clamped at 1, so a long frame
            // snaps straight to the target.
            transform.localRotation = Quaternion.Lerp(transform.localRotation, targetRotation, Time.deltaTime * smoothSpeed);
        }

        // 2. Speed FOV
        if (cam != null && speedManager != null)
        {
            // A speed of 10 with the defaults targets 60 + 20 = 80 degrees.
            float targetFOV = baseFOV + (speedManager.currentSpeed * fovSpeedMultiplier);
            cam.fieldOfView = Mathf.Lerp(cam.fieldOfView, targetFOV, Time.deltaTime * smoothSpeed);
        }
    }
}
