/*
 * Moves an object back and forth between its start and a point distance units ahead, turning about
 * y at each end, after an optional delay. The turn rate is tied to speed, and the cycle repeats
 * while doLoop is set.
 */
using System.Collections;
using UnityEngine;

public class maboi : MonoBehaviour
{
    public float speed = 1f;
    public float distance = 20f;
    public bool doLoop = false;

    public AnimationCurve enemyspeed;


    public float delaySec;
    private void Start()
    {
        StartCoroutine(WaitAttack());
    }

    IEnumerator WaitAttack()
    {
        if (delaySec > 0f)
        {
            yield return new WaitForSeconds(delaySec);
        }

        bool movingForward = true;
        Vector3 ogPos = transform.position;
        Vector3 destination = ogPos + (transform.forward * distance);
        do
        {

            //forward
            float elapsedTime = 0;
            // Stops within 0.5 units rather than exactly on the target; a distance of 20 at a
            // steady speed of 1 takes about 19.5 seconds.
            while (movingForward && Vector3.Distance(transform.position, destination) > 0.5f)
            {
                elapsedTime += Time.deltaTime;
                float currentSpeed = enemyspeed.Evaluate(elapsedTime) * speed;

                Vector3 newPos = Vector3.MoveTowards(transform.position, destination, currentSpeed * Time.deltaTime);
                transform.position = newPos;
                yield return null;
            }

            while (!movingForward && Vector3.Distance(transform.position, ogPos) > 0.5f)
            {
                elapsedTime += Time.deltaTime;
                float currentSpeed = enemyspeed.Evaluate(elapsedTime) * speed;

                // On return legs destination has been set to ogPos, so this heads home.
                Vector3 newPos = Vector3.MoveTowards(transform.position, destination, currentSpeed * Time.deltaTime);
                transform.position = newPos;
                yield return null;
            }

            //rotate back
            while ((movingForward && Mathf.Abs(Mathf.DeltaAngle(transform.eulerAngles.y, 180f)) > 1f)
                    || (!movingForward && Mathf.Abs(Mathf.DeltaAngle(transform.eulerAngles.y, 0f)) > 1f))
            {
                // A speed of 1 turns 100 degrees per second, so a half turn takes about 1.8
                // seconds; DeltaAngle above handles the 0 to 360 wrap.
                transform.Rotate(0, speed * 100f * Time.deltaTime, 0);
                yield return null;
            }

            if (movingForward)
            {
                // Snapping also zeroes pitch and roll.
                transform.rotation = Quaternion.Euler(0, -180f, 0);
            }
            else
            {
                transform.rotation = Quaternion.Euler(0, 0, 0);
            }

            movingForward = !movingForward;
            if (movingForward)
            {
                // Recomputed after the snap to yaw 0, so later outward legs go along world forward
                // even if the first leg followed the starting facing.
                destination = ogPos + (transform.forward * distance);
            }
            else
            {
                destination = ogPos;
            }

        } while (doLoop);
    }
}
