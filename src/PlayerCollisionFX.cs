/*
 * Handles the player's trigger contacts. Collectibles raise the score, spawn a burst at the player
 * and are destroyed. Rocks and ground flash the damage volume and spawn an impact effect at the
 * contact point. The DamageFXTrigger is looked up once in Start, so if it is absent the flash is
 * skipped but the particles still spawn. Other tags do nothing.
 */
using UnityEngine;

public class PlayerCollisionFX : MonoBehaviour
{
    [Header("Game State")]
    public int currentScore;

    [Header("Screen Feedback")]
    public GameObject fxManagerObject; // The object holding the damage script

    [Header("Impact Particle Prefabs")]
    public GameObject rockImpactPrefab;
    public GameObject sandImpactPrefab;

    [Header("Collectible FX")]
    public GameObject collectBurstPrefab;

    private DamageFXTrigger damageFlashScript;

    void Start()
    {
        // Automatically finds the damage script attached to the fxManagerObject
        if (fxManagerObject != null)
        {
            damageFlashScript = fxManagerObject.GetComponent<DamageFXTrigger>();
        }
    }

    void OnTriggerEnter(Collider other)
    {
        if (other.CompareTag("Collectible"))
        {
            currentScore++;
            
            if (collectBurstPrefab != null)
            {
                Instantiate(collectBurstPrefab, transform.position, Quaternion.identity);
            }

            Destroy(other.gameObject);
        }
        else
        {
            // The point on the other collider nearest the player's centre; if that centre is
            // already inside the collider, Unity returns the centre itself.
            Vector3 impactPoint = other.ClosestPoint(transform.position);
            
            if (other.CompareTag("Rock"))
            {
                TriggerGlobalDamage();
                if (rockImpactPrefab != null)
                {
                    Instantiate(rockImpactPrefab, impactPoint, Quaternion.identity);
                }
            }
            else if (other.CompareTag("Ground"))
            {
                TriggerGlobalDamage();
                if (sandImpactPrefab != null)
                {
                    Instantiate(sandImpactPrefab, impactPoint, Quaternion.identity);
                }
            }
        }
    }

    private void TriggerGlobalDamage()
    {
        if (damageFlashScript != null)
        {
            damageFlashScript.TriggerDamageFX();
        }
    }
}
