/*
 * Runs a clam trap in a repeating cycle. It optionally blinks a warning zone three times, then
 * closes the upper shell while sliding the body back along its forward axis, holds, opens while
 * sliding back to where it started, and cools down. Both motions are bounded by time rather than
 * by reaching their targets, so a slow curve leaves the shell partway. The closed and open poses
 * are fixed local rotations, and the cycle repeats while doLoop is set.
 */
using System.Collections;
using UnityEngine;

public class bigAhhClam : MonoBehaviour
{
    public GameObject highSide;

    public float closeSpeed = 1f;
    public float openSpeed = 1f;
    public AnimationCurve closeCurve; //data of speed of closing
    public AnimationCurve openCurve; //data of speed of opening

    public float closeInSeconds = 5f;
    public float openInSeconds = 5f;

    public float closeWait = 3f;
    public float cooldown = 1f;

    private Quaternion closedAngle = new Quaternion(0.786989033f, 0f, -8.94069465E-08f, -0.616966963f);
    private Quaternion openedAngle = new Quaternion(0.000349415026f, 0f, 0f, -0.999999940f);
    public float forwardDistance = 2f;

    public bool doLoop = true;

    public GameObject warningZone;
    public bool hasWarningZone = true;
    public float beepLength = 1f;
    public float beepBetween = 1f;

    private void Start()
    {
        StartCoroutine(BigAhhClamBehaviour());
    }

    IEnumerator BigAhhClamBehaviour()
    {
        // The start is read once, so each cycle opens back towards the same spot.
        Vector3 ogPos = transform.position;
        do
        {
            //beeping
            if (hasWarningZone)
            {
                for (int i = 0; i < 3; i++)
                {
                    warningZone.SetActive(true);
                    yield return new WaitForSeconds(beepLength);
                    warningZone.SetActive(false);
                    yield return new WaitForSeconds(beepBetween);

                }
            }

            //closing

            float time = 0;
            float animTime = closeInSeconds;
            while(time < animTime)
            {
                Quaternion newRotationClose = highSide.transform.localRotation;
                // Curves are sampled at the seconds since the phase began, giving a speed that
                // scales both the rotation step and the slide factor.
                float newSpeedClose = closeCurve.Evaluate(time) * closeSpeed;

                Vector3 closedPos = ogPos - transform.forward * forwardDistance;

                // RotateTowards moves at most speed times deltaTime degrees and never overshoots;
                // a curve value of 2 with a closeSpeed of 1 and a deltaTime of 0.02 turns 0.04
                // degrees this frame.
                newRotationClose = Quaternion.RotateTowards(newRotationClose, closedAngle, newSpeedClose * Time.deltaTime);
                // Half the speed is used as a per-frame fraction of the remaining gap, so the same
                // example moves 2% of the way.
                Vector3 newPosClose = Vector3.Lerp(transform.position, closedPos, (newSpeedClose/2f) * Time.deltaTime);

                transform.position = newPosClose;
                highSide.transform.localRotation = newRotationClose;

                time += Time.deltaTime;

                yield return null;

            }

            yield return new WaitForSeconds(closeWait);

            //opening
            
            time = 0;
            animTime = openInSeconds;
            while (time < animTime)
            {
                Quaternion newRotationOpen = highSide.transform.localRotation;
                float newSpeedOpen = openCurve.Evaluate(time) * openSpeed;
                Vector3 newPosOpen;

                // Opening uses Lerp instead, taking a fraction of the remaining angle each frame,
                // so it eases out rather than turning at a capped rate.
                newRotationOpen = Quaternion.Lerp(newRotationOpen, openedAngle, newSpeedOpen * Time.deltaTime);
                newPosOpen = Vector3.Lerp(transform.position, ogPos, (newSpeedOpen / 2f) * Time.deltaTime);


                transform.position = newPosOpen;
                highSide.transform.localRotation = newRotationOpen;

                time += Time.deltaTime;

                yield return null;
            }

            yield return new WaitForSeconds(cooldown);

        } while (doLoop);
    }
}
