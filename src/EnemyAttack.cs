/*
 * Drives an enemy that blinks a warning decal three times, then slides along its own x axis until
 * it passes a world x limit, then turns around. The routine starts in Start when there is no
 * trigger zone, and otherwise only when StartTheAttack is called. It repeats while doLoop is set.
 */
using System.Collections;
using UnityEngine;

public class EnemyAttack : MonoBehaviour
{
    public bool hasTriggerZone = true;
    public float beepBetween = 0.5f;
    public float beepLength = 0.1f;
    public float speed = 1f;
    public float leftLimit = -30;
    public float rightLimit = 30;

    public bool doLoop = false;
    public AnimationCurve enemyspeed;

    public GameObject decal;

    private void Start()
    {
        if (!hasTriggerZone)
        {
            StartCoroutine(WaitAttack());
        }
    }

    public void StartTheAttack()
    {
        if (hasTriggerZone) 
        {
            StartCoroutine(WaitAttack());
        }
    }

    IEnumerator WaitAttack()
    {
        // Each leg heads the way the enemy faces, as another routine may have turned it.
        bool movingLeft = true;
        do
        {
            //beeping
            for (int i = 0; i < 3; i++)
            {
                decal.SetActive(true);
                yield return new WaitForSeconds(beepLength);
                decal.SetActive(false);
                yield return new WaitForSeconds(beepBetween);

            }

            //move until the limit on the current side is reached
            float elapsedTime = 0f;
            movingLeft = transform.right.x > 0;
            while (movingLeft && transform.position.x > leftLimit ||
                    !movingLeft && transform.position.x < rightLimit)
            {
                elapsedTime += Time.deltaTime;
                // The curve is read at the seconds since this leg began, so each leg replays its
                // speed profile from the start.
                float currentSpeed = enemyspeed.Evaluate(elapsedTime) * speed;

                // Translate works in local space here, so a negative x step moves along
                // -transform.right, which is world-left when right.x is positive.
                transform.Translate(-(currentSpeed) * Time.deltaTime, 0, 0);

                yield return null;
            }

            movingLeft = !movingLeft;
            transform.Rotate(0, 180f, 0);

        } while (doLoop);
    }
}
