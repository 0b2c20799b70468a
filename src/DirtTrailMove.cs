/*
 * Caches the player's Rigidbody, then each frame zeroes its vertical velocity and normalizes the
 * rest into a local horizontal direction.
 */
using UnityEngine;

public class DirtTrailMove : MonoBehaviour
{
    [SerializeField] private GameObject Player;
    private Rigidbody playerRB;

    void Start()
    {
       playerRB = Player.GetComponent<Rigidbody>();
    }

    void Update()
    {

        Vector3 currentVelocity = playerRB.linearVelocity;
        currentVelocity = new Vector3(currentVelocity.x, 0, currentVelocity.z).normalized;
    }
}
