/*
 * Plays collision effects from the Rigidbody's motion. A hit on anything not tagged Ground, faster
 * than 4 units/s, spawns an impact effect at the first contact, then a 2 s cooldown follows.
 * Touching Ground places the looping contact effect behind the horizontal motion and plays it;
 * leaving Ground stops it after 1 s unless contact resumes first.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class PlayerFXManager : MonoBehaviour
{
    [SerializeField]
    private float maxScale = 5f;

    float maxMomentum = 50f;
    private bool leftGround = true;
    [SerializeField]
    private ParticleSystem contactFX;
    [SerializeField]
    private ParticleSystem impactFX;

    private Rigidbody playerRB;
    float rbMinVelocityImpact = 4f;

    bool coroutineRunning;
    Coroutine contactFxDelayRoutine;

    Coroutine coroutImpact;
    bool impactReady = true;
    // Start is called before the first frame update
    void Start()
    {
        playerRB = transform.GetComponent<Rigidbody>();
        contactFX.Stop();
    }

    // Update is called once per frame
    void Update()
    {
    }

    private void OnCollisionEnter(Collision collision)
    {
        if (!collision.gameObject.CompareTag("Ground"))
        {
            if (impactReady)
            {
                if (playerRB.linearVelocity.magnitude > rbMinVelocityImpact)
                {
                    Vector3 contactPoint = collision.GetContact(0).point;

                    Instantiate(impactFX, contactPoint, Quaternion.identity);
                    // StartCoroutine runs up to the first yield at once, so impactReady is already
                    // false when this returns.
                    StartCoroutine(ImpactFxDelay());
                }
            }
        }
        if (leftGround)
        {
            if (collision.gameObject.CompareTag("Ground"))
            {
                // Cancels a pending stop so the effect keeps playing on touchdown; the flag reset
                // lets the next exit schedule a new stop.
                if (contactFxDelayRoutine != null) { StopCoroutine(contactFxDelayRoutine); }
                coroutineRunning = false;
                foreach (var contact in collision.contacts)
                {
                    Debug.Log("Ground detected");
                    Vector3 moveVector = playerRB.linearVelocity;

                    // Horizontal direction opposite the motion. The effect sits 0.24 behind the
                    // body, facing backward.
                    moveVector = (new Vector3(moveVector.x, 0, moveVector.z)).normalized * -1;
                    contactFX.transform.position = transform.position + 0.24f * moveVector;
                    contactFX.transform.forward = moveVector;
                    contactFX.gameObject.SetActive(true);
                    contactFX.Play();

                }
            }
        }
    }

    private void OnCollisionExit(Collision collision)
    {
        if (collision.gameObject.CompareTag("Ground"))
        {
            if (!coroutineRunning)
            {
                // Only one delayed stop is scheduled at a time.
                contactFxDelayRoutine = StartCoroutine(ContactFxDelay());
                coroutineRunning = true;
            }
        }
    }

    private IEnumerator ContactFxDelay()
    {

        yield return new WaitForSeconds(1f);
        contactFX.Stop();
        coroutineRunning = false;
    }

    private IEnumerator ImpactFxDelay()
    {
        impactReady = false;
        yield return new WaitForSeconds(2f);
        impactReady = true;
    }
}
