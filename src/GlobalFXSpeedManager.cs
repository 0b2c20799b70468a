/*
 * Reads the player Rigidbody's speed each frame into currentSpeed, which the camera and shader
 * scripts read, and scales particle and light effects from it. Each effect is skipped when it is
 * unassigned. If the Rigidbody is missing, currentSpeed keeps its previous value.
 */
using UnityEngine;

public class GlobalFXSpeedManager : MonoBehaviour
{
    [Header("Master Speed")]
    public Rigidbody playerRigidbody;
    [HideInInspector]
    public float currentSpeed; // Exposed publicly for other scripts to read

    [Header("Ambient Particles")]
    public ParticleSystem[] environmentParticles;

    [Header("Sonic Dash Trail")]
    public ParticleSystem speedTrailParticle;
    [Tooltip("The speed at which the white speed lines start appearing")]
    public float speedThresholdForTrail = 5f; 
    public float baseParticleSpeed = 0.2f;
    public float particleSpeedMultiplier = 0.5f;
    public float maxTrailEmission = 50f;

    [Header("God Rays & Caustics")]
    public ParticleSystem godRays;
    public Transform directionalLight;
    public float baseGodRaysSpeed = 1f;
    public float godRaysSpeedMultiplier = 0.3f;
    public float baseCausticsScrollZ = -1f;
    public float baseCausticsScrollX = 0.5f;
    public float causticsSpeedMultiplier = 1f;

    void Update()
    {
        // 1. Calculate the magnitude (total speed)
        if (playerRigidbody != null)
        {
            currentSpeed = playerRigidbody.linearVelocity.magnitude;
        }

        // 2. Handle Sonic Speed Lines (The Trail)
        if (speedTrailParticle != null)
        {
            var emission = speedTrailParticle.emission;
            
            if (currentSpeed >= speedThresholdForTrail)
            {
                // Scale emission rate up to max when moving faster than the threshold
                float speedOverThreshold = (currentSpeed - speedThresholdForTrail) / 5f; 
                // Dividing by 5 means full emission is reached 5 units above the threshold, since
                // Mathf.Lerp clamps its factor; a threshold of 5 and a speed of 7.5 give 0.5, so
                // 25 with the default max of 50.
                float targetEmission = Mathf.Lerp(0, maxTrailEmission, speedOverThreshold);
                emission.rateOverTime = targetEmission;
            }
            else
            {
                // Turn off the trail when moving slowly
                emission.rateOverTime = 0;
            }
        }

        // 3. Handle Ambient Particles Speed
        float targetParticleSpeed = baseParticleSpeed + (currentSpeed * particleSpeedMultiplier);
        // All ambient systems share one simulation speed: a speed of 10 with the defaults gives
        // 0.2 + 5 = 5.2.
        foreach (ParticleSystem ps in environmentParticles)
        {
            if (ps != null)
            {
                var main = ps.main;
                main.simulationSpeed = targetParticleSpeed;
            }
        }

        // 4. Handle God Rays Speed
        if (godRays != null)
        {
            var main = godRays.main;
            // With the defaults, a speed of 10 runs the god rays at 1 + 3 = 4 times normal.
            main.simulationSpeed = baseGodRaysSpeed + (currentSpeed * godRaysSpeedMultiplier);
        }

        // 5. Handle Caustics Scrolling Speed
        if (directionalLight != null)
        {
            // The z rate grows more negative with speed, so a speed of 4 gives -1 - 4 = -5 units
            // per second, while the x drift stays constant.
            float scrollSpeedZ = baseCausticsScrollZ - (currentSpeed * causticsSpeedMultiplier);
            
            directionalLight.Translate(Vector3.right * baseCausticsScrollX * Time.deltaTime, Space.World);
            directionalLight.Translate(Vector3.forward * scrollSpeedZ * Time.deltaTime, Space.World); 
        }
    }
}
