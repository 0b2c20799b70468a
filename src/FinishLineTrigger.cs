/*
 * Reports the finish once: on the first entry of a Player-tagged collider it reads the timer's
 * displayed text and raw time from the in-game UI, counts the health pips whose sprite is the
 * full-shell sprite, and hands all three to the victory screen.
 */
using UnityEngine;

public class FinishLineTrigger : MonoBehaviour
{
    public UIManager uiManager;
    public InGameUIController gameUIController;
    private bool calculatedOnce = false;
    private void OnTriggerEnter(Collider other)
    {
        if (other.CompareTag("Player") && !calculatedOnce)
        {
            string time = gameUIController.timerText.text;
            float currentTime = gameUIController.currentTime;
            int healthLeft = 0;

            for (int i = 0; i < gameUIController.healthPips.Length; i++)
            {
                if (gameUIController.healthPips[i].sprite == gameUIController.fullShellSprite)
                {
                    healthLeft++;
                }
            }
            uiManager.ShowVictoryScreen(time, currentTime, healthLeft);
            // Set only after the screen is shown, so any later entry into the trigger does
            // nothing.
            calculatedOnce = true;
        }
    }
}
