/*
 * Tracks health and post-hit invincibility. A collision with an Enemy-tagged object while not
 * invincible costs one health, spawns the hit effect, updates the health display, triggers the
 * damage effect and shows game over at zero or less. Update then runs the invincibility window:
 * the renderers blink and the three materials flash red and back.
 */
using System.Collections.Generic;
using UnityEngine;

public class PlayerDamageTaking : MonoBehaviour
{
    [SerializeField]
    private int health = 5;
    [SerializeField]
    private Material Top;
    [SerializeField]
    private Material Mid;
    [SerializeField]
    private Material Bot;

    [SerializeField]
    private float invincDuration = 1f;
    private float blinkDuration = 0.1f;
    private float reddeningTime = 0.3f;

    private GameObject healthUI;
    /// <summary>
    /// Filled in Start with the three serialized materials, whose colors Update tints.
    /// </summary>
    private List<Material> MaterialsToChange = new List<Material>();
    [SerializeField]
    private List<Renderer> RenderersToChange = new List<Renderer>();

    private Material playerMaterial;

    //invic
    private bool invincible;
    private float invincTimer;
    private int blinkCount;
    private bool Fading;
    private float blinkTimer;

    [SerializeField]
    private ParticleSystem takeHitFX;

    [SerializeField]
    private UIManager uiManagerDamage;

    [SerializeField]
    private InGameUIController inGameUiManager;

    [SerializeField]
    private DamageFXTrigger damageFxScript;


    // Start is called before the first frame update
    void Start()
    {
        MaterialsToChange.Add(Top);
        MaterialsToChange.Add(Bot);
        MaterialsToChange.Add(Mid);
    }

    // Update is called once per frame
    void Update()
    {
        float intensity = 1;
        if (invincible)
        {
            Debug.Log("TRIGGERED");
            blinkTimer += Time.deltaTime;
            invincTimer += Time.deltaTime;

            if (invincTimer > invincDuration)
            {
                invincible = false;
                invincTimer = 0;
                blinkTimer = 0;
                foreach (Renderer rend in RenderersToChange) { rend.enabled = true; }
            }
            // Tint ramps over reddeningTime (0.3 s): intensity falls from 1 to 0 in the first 0.15
            // s, then rises back to 1. Example: at 0.075 s or at 0.225 s it is 0.5.
            if (invincTimer < reddeningTime / 2)
            {
                intensity = 1 - (invincTimer / (reddeningTime / 2));
            }
            else if (invincTimer < reddeningTime)
            {
                intensity = (invincTimer - (reddeningTime / 2)) / (reddeningTime / 2);
            }

            // Toggles visibility every blinkDuration, about ten toggles in a 1 s window. Renderers
            // are forced back on when the window ends.
            if (blinkTimer > blinkDuration)
            {
                blinkTimer = 0;
                foreach (Renderer rend in RenderersToChange) { rend.enabled = !rend.enabled; }

            }

            foreach (Material material in MaterialsToChange)
            {
                // Color (1, i, i) is full red at i = 0 and white at i = 1. On the ending frame the
                // timer is reset to 0, which gives intensity 1 and restores white.
                material.color = new Color(1, intensity, intensity, 1);
            }
        }
    }

    void DamageAnimation()
    {
    }

    private void OnCollisionEnter(Collision other)
    {
        if (!invincible)
        {
            if (other.gameObject.CompareTag("Enemy"))
            {
                health--;
                Instantiate(takeHitFX, transform.position, Quaternion.identity);
                invincible = true;
                inGameUiManager.UpdateHealthDisplay(health);
                damageFxScript.TriggerDamageFX();
                if (health <= 0)
                {
                    uiManagerDamage.ShowGameOverScreen();
                }
            }
        }
    }
}
