/*
 * Drives the title scene's two screens, title and options, and starts play by loading the
 * LevelSelect scene by name. Volume is read from PlayerPrefs at Start but saved only by
 * SaveGameData. The options screen also shows the best time and score history that win screens
 * store, and ResetLeaderboard clears both.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using TMPro;

public class UITitleManager : MonoBehaviour
{
    [Header("UI Screens")]
    public GameObject screenTitle;
    public GameObject screenOptions;

    [Header("Win Screen Stats")]
    public TextMeshProUGUI winScreenTimerText;
    public TextMeshProUGUI bestTimeText;

    [Header("Options & Leaderboard")]
    public Slider volumeSlider;
    public TextMeshProUGUI leaderboardHistoryText;

    [Header("Star System UI")]
    public Image[] starImages;
    public Sprite fullStarSprite;
    public Sprite emptyStarSprite;
    
    [Header("Star Requirements")]
    [Tooltip("Max time in seconds to get 3 stars")]
    public float threeStarTimeLimit = 90f; 
    public int threeStarMinHealth = 5;     
    [Tooltip("Max time in seconds to get 2 stars")]
    public float twoStarTimeLimit = 120f;  
    public int twoStarMinHealth = 3; 

    void Start()
    {
        if (volumeSlider != null)
        {
            // A missing GameVolume key gives 1; SetVolume here only changes the live AudioListener
            // level.
            volumeSlider.value = PlayerPrefs.GetFloat("GameVolume", 1f);
            SetVolume(volumeSlider.value);
        }

        ShowTitleScreen(); 
    }

    public void ShowTitleScreen()
    {
        screenTitle.SetActive(true);
        screenOptions.SetActive(false);
        // Sets timeScale back to 1 in case this scene was loaded while time was frozen.
        Time.timeScale = 1f;
    }
    
    public void StartGame()
    {
        // The scene name is fixed here, so it must match the level-select scene in the build.
        SceneManager.LoadScene("LevelSelect");
    }

    public void ShowOptionsScreen()
    {
        screenTitle.SetActive(false);
        screenOptions.SetActive(true);
        UpdateLeaderboardDisplay();
    }

    public void QuitGame()
    {
        Debug.Log("Exiting!");
        Application.Quit();
    }

    public void SetVolume(float volume)
    {
        AudioListener.volume = volume;
    }
    
    public void SaveGameData()
    {
        if (volumeSlider != null) PlayerPrefs.SetFloat("GameVolume", volumeSlider.value);
        PlayerPrefs.Save();
    }
    
    private void UpdateLeaderboardDisplay()
    {
        if (leaderboardHistoryText == null) return;

        float bestTime = PlayerPrefs.GetFloat("BestTime", 9999f);
        string bestTimeDisplay = "None";
        // A missing BestTime reads as 9999 and is shown as None; for example, 75.4 s becomes
        // 01:15.
        if (bestTime < 9999f)
        {
            int bestMinutes = Mathf.FloorToInt(bestTime / 60);
            int bestSeconds = Mathf.FloorToInt(bestTime % 60);
            bestTimeDisplay = string.Format("{0:00}:{1:00}", bestMinutes, bestSeconds);
        }

        string history = PlayerPrefs.GetString("ScoreHistory", "No scores recorded yet.");
        leaderboardHistoryText.text = "BEST TIME: " + bestTimeDisplay + "\n\n--- HISTORY ---\n" + history;
    }

    public void ResetLeaderboard()
    {
        PlayerPrefs.DeleteKey("BestTime");
        // Deleting the keys brings back the defaults read in UpdateLeaderboardDisplay, so the
        // refresh shows None and the no-scores text.
        PlayerPrefs.DeleteKey("ScoreHistory");
        PlayerPrefs.Save();
        UpdateLeaderboardDisplay(); 
    }
}
