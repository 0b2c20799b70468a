using UnityEngine;
using UnityEngine.Rendering;
using UnityEngine.Rendering.Universal;

public class WaterPulseAnimation : MonoBehaviour
{
    [Header("Pulse Settings")]
    public float minIntensity = -0.05f;
    /// <summary>
    /// maxIntensity is the larger magnitude, not the larger number; Lerp just moves between the
    /// two.
    /// </summary>
    public float maxIntensity = -0.15f;
    public float pulseSpeed = 1.5f;

    public Volume environmentVolume;

    // Reference to the specific Universal Rendering property
    private LensDistortion lensDistortion;

    void Start()
    {
        // TryGet looks for the override inside the volume's profile
        if (environmentVolume == null || !environmentVolume.profile.TryGet(out lensDistortion))
        {
            Debug.LogWarning("No Lens Distortion found!");
        }
    }

    void Update()
    {
       // Check if we found the Lens Distortion override
        if (lensDistortion != null)
        {
            // Calculate a 0-to-1 pulse using a sine wave
            float lerpTime = (Mathf.Sin(Time.time * pulseSpeed) + 1f) / 2f;

            // Lerp between the two intensities and update the override
            lensDistortion.intensity.value = Mathf.Lerp(minIntensity, maxIntensity, lerpTime);
        }
    }
}
