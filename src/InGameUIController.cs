/*
 * Runs the in-game HUD: each frame it advances an mm:ss timer and sets a slider to the player's
 * progress along z, from its starting point to the finish line. Health pips change only when
 * UpdateHealthDisplay is called, which happens from Start and from the damage handler.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class InGameUIController : MonoBehaviour
{
    [Header("UI References")]
    public TextMeshProUGUI timerText;
    public Slider progressionSlider;
    
    [Header("Health UI")]
    public Image[] healthPips; 
    public Sprite fullShellSprite;
    public Sprite emptyShellSprite;
    public TextMeshProUGUI winScreenHealthText; 
    
    [Header("Gameplay References")]
    public Transform playerTransform;
    public Transform finishLineTransform; 
    
    [HideInInspector]
    public float currentTime;
    private float startDistance;

    void Start()
    {
        if (playerTransform != null)
        {
            // The player's z at Start is the zero point for both distances measured below.
            startDistance = playerTransform.position.z;
        }
        
        UpdateHealthDisplay(healthPips.Length);
    }

    void Update()
    {
        UpdateTimer();
        UpdateProgressionBar();
    }

    void UpdateTimer()
    {
        if (timerText == null || !timerText.gameObject.activeInHierarchy) return;

        currentTime += Time.deltaTime;
        
        // Example: 125.7 s shows as 02:05. Because the timer uses scaled deltaTime, the clock
        // stands still while timeScale is 0.
        int minutes = Mathf.FloorToInt(currentTime / 60);
        int seconds = Mathf.FloorToInt(currentTime % 60);
        timerText.text = string.Format("{0:00}:{1:00}", minutes, seconds);
    }

    void UpdateProgressionBar()
    {
        if (playerTransform == null || finishLineTransform == null || progressionSlider == null || !progressionSlider.gameObject.activeInHierarchy) return;

        float totalDistance = finishLineTransform.position.z - startDistance;
        float currentDistance = playerTransform.position.z - startDistance;

        // Example: start z 0, finish z 200 and player z 50 give 0.25. A player behind the start or
        // past the finish clamps to 0 or 1.
        progressionSlider.value = Mathf.Clamp01(currentDistance / totalDistance);
    }

    public void UpdateHealthDisplay(int currentHealth)
    {
        for (int i = 0; i < healthPips.Length; i++)
        {
            if (healthPips[i] != null)
            {
                healthPips[i].sprite = (i < currentHealth) ? fullShellSprite : emptyShellSprite;
            }
        }

        if (winScreenHealthText != null)
        {
            winScreenHealthText.text = "Health: " + currentHealth + "/" + healthPips.Length;
        }
    }
}
