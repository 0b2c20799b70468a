/*
 * Tracks player health and a short invincibility window after each hit from a trigger tagged
 * Enemy. A hit lowers health and sends the new value to the HUD; at zero or below it has the UI
 * manager reload the scene. While the player is invincible, Update blinks the listed renderers and
 * flashes the three materials red.
 */
using UnityEngine;
using System.Collections.Generic;

public class PlayerDamageTakingUI : MonoBehaviour
{
    [SerializeField]
    private int health = 5;
    [SerializeField]
    private float invincDuration = 1.0f;
    
    [SerializeField]
    private Material Top;
    [SerializeField]
    private Material Mid;
    [SerializeField]
    private Material Bot;
    
    private float blinkDuration = 0.1f;
    private float reddeningTime = 0.3f;
    private List<Material> MaterialsToChange = new List<Material>();
    [SerializeField]
    private List<Renderer> RenderersToChange = new List<Renderer>();
    
    public InGameUIController gameUIController; 
    public UIManager uiManager; 
    
    private Material playerMaterial;
    private bool invincible = false;
    private float invincTimer = 0.0f;
    private int blinkCount = 0;
    private bool Fading = false;
    private float blinkTimer = 0;

    void Start()
    {
        MaterialsToChange.Add(Top);
        MaterialsToChange.Add(Bot);
        MaterialsToChange.Add(Mid);
        
        if (gameUIController != null)
        {
            gameUIController.UpdateHealthDisplay(health);
        }
    }

    void Update()
    {
        float fadeValue = 1;
        if (invincible)
        {
            blinkTimer += Time.deltaTime;
            invincTimer += Time.deltaTime;
            
            // When the window passes invincDuration, the timers reset and every renderer is turned
            // back on. The rest of this frame then sees invincTimer 0, so fadeValue is 1 and the
            // materials return to white.
            if (invincTimer > invincDuration)
            {
                invincible = false;
                invincTimer = 0.0f;
                blinkTimer = 0;
                for (int i = 0; i < RenderersToChange.Count; i++)
                {
                    RenderersToChange[i].enabled = true;
                }
            }
            
            // fadeValue falls from 1 to 0 over the first half of reddeningTime and rises back over
            // the second half; with 0.3 s, both t = 0.075 and t = 0.225 give 0.5.
            if (invincTimer < reddeningTime / 2)
            {
                fadeValue = 1 - (invincTimer / (reddeningTime / 2));
            }
            else if (invincTimer < reddeningTime)
            {
                fadeValue = (invincTimer - reddeningTime / 2) / (reddeningTime / 2);
            }
            
            if (blinkTimer > blinkDuration)
            {
                blinkTimer = 0;
                for (int i = 0; i < RenderersToChange.Count; i++)
                {
                    RenderersToChange[i].enabled = !RenderersToChange[i].enabled;
                }
            }
            
            for (int i = 0; i < MaterialsToChange.Count; i++)
            {
                // Red stays 1 while green and blue follow fadeValue, so 0 is pure red and 1 is
                // white.
                MaterialsToChange[i].color = new Color(1, fadeValue, fadeValue, 1);
            }
        }
    }

    void DamageAnimation() { }

    void OnTriggerEnter(Collider other)
    {
        // Contact during invincibility is ignored, so at most one health point is lost per window.
        if (!invincible)
        {
            if (other.gameObject.CompareTag("Enemy"))
            {
                health -= 1;
                invincible = true;
                
                if (gameUIController != null)
                {
                    gameUIController.UpdateHealthDisplay(health);
                }
                
                if (health <= 0 && uiManager != null)
                {
                    uiManager.RestartGame();
                }
            }
        }
    }
}
