/*
 * Flashes a post-processing volume by raising its weight from 0 to 1 and back over flashDuration,
 * split evenly, so 0.5 gives 0.25 seconds each way.
 */
using UnityEngine;
using UnityEngine.Rendering;
using System.Collections;

public class DamageFXTrigger : MonoBehaviour
{
    public Volume damageVolume;
    public float flashDuration = 0.5f;

    void Start()
    {
        if (damageVolume != null)
        {
            damageVolume.weight = 0f;
        }
    }

    public void TriggerDamageFX()
    {
        if (damageVolume != null)
        {
            // Restarts the flash from zero if one is already running; this stops every coroutine
            // on this component.
            StopAllCoroutines();
            StartCoroutine(FlashRoutine());
        }
    }

    IEnumerator FlashRoutine()
    {
        float elapsedTime = 0f;
        float halfDuration = flashDuration / 2f;

        while (elapsedTime < halfDuration)
        {
            elapsedTime += Time.deltaTime;
            damageVolume.weight = Mathf.Lerp(0f, 1f, elapsedTime / halfDuration);
            yield return null;
        }

        elapsedTime = 0f;

        while (elapsedTime < halfDuration)
        {
            elapsedTime += Time.deltaTime;
            damageVolume.weight = Mathf.Lerp(1f, 0f, elapsedTime / halfDuration);
            yield return null;
        }

        // Pins the weight to exactly 0 after the last frame.
        damageVolume.weight = 0f;
    }
}
