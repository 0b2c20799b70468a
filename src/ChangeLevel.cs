/*
 * Turns a trigger into a level exit: while the player stands inside, particles play and holding
 * Space loads the scene named Level plus the number, so level 2 loads Level2.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class ChangeLevel : MonoBehaviour
{
    [SerializeField] private int level;
    [SerializeField] private ParticleSystem onPlatformFX;
    [SerializeField] private bool playerOnPlatform = false;
    private void Start()
    {
        onPlatformFX.Stop();
    }

    private void Update()
    {
        if (playerOnPlatform && Input.GetKey(KeyCode.Space))
        {
            SceneManager.LoadScene("Level" + level);
        }
    }

    private void OnTriggerEnter(Collider other)
    {
        if (other.gameObject.CompareTag("Player"))
        {
            playerOnPlatform = true;
            onPlatformFX.gameObject.SetActive(true);
            onPlatformFX.Play();
        }
    }

    private void OnTriggerExit(Collider other)
    {
        if (other.gameObject.CompareTag("Player"))
        {
            playerOnPlatform = false;
            // Stops emitting but lets live particles finish rather than clearing them.
            onPlatformFX.Stop(true, ParticleSystemStopBehavior.StopEmitting);
        }
    }
}
