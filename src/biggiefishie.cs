/*
 * Moves a fish vertically in a cycle. It rests, sinks at half speed until y reaches lowestLimit,
 * rises at full speed to highLimit, pauses, then sinks at half speed to lowLimit, repeating while
 * doLoop is set. Each phase reads its own curve from time zero and ends on a world y test, while
 * Translate moves along the local up axis.
 */
using System.Collections;
using UnityEngine;

public class biggiefishie : MonoBehaviour
{
    public float waitBuildup = 0.5f;
    public float waitWhileUp = 0.1f;
    public float waitRest = 0.1f;
    public float speed = 1f; 
    public float highLimit = 30;
    public float lowLimit = -30;
    public float lowestLimit = -10f;

    public bool doLoop = false;


    public AnimationCurve enemyUpSpeed;
    public AnimationCurve enemyDownSpeed;
    public AnimationCurve enemyLoadSpeed;

    private void Start()
    {
        StartCoroutine(BiggieFishieBehavior());
    }

    IEnumerator BiggieFishieBehavior()
    {
        do
        {
            yield return new WaitForSeconds(waitRest);

            //starting position and down
            float elapsedTime  = 0f;
            // Skipped when the fish is already at or below lowestLimit: with the defaults it
            // settles at -30, below -10, so later cycles go straight to the rise.
            while(transform.position.y > lowestLimit)
            {
                elapsedTime += Time.deltaTime;
                float currentSpeed = enemyLoadSpeed.Evaluate(elapsedTime) * (speed / 2f);

                transform.Translate(0, (-currentSpeed) * Time.deltaTime, 0);
                yield return null;
            }

            //upwards
            elapsedTime = 0f;
            while (transform.position.y < highLimit)
            {
                elapsedTime += Time.deltaTime;
                float currentSpeed = enemyUpSpeed.Evaluate(elapsedTime) * speed;

                transform.Translate(0, currentSpeed * Time.deltaTime, 0);
                yield return null;
            }

            yield return new WaitForSeconds(waitWhileUp);

            //back to normal level
            elapsedTime = 0;
            while (transform.position.y > lowLimit)
            {
                elapsedTime += Time.deltaTime;
                float currentSpeed = enemyDownSpeed.Evaluate(elapsedTime) * (speed / 2f);

                transform.Translate(0, (-currentSpeed) * Time.deltaTime, 0);
                yield return null;
            }


        } while (doLoop);
    }
}
