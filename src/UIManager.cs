/*
 * Runs the screen flow in every scene it sits in: Start picks the visible screen from the active
 * scene's name, and the navigation methods toggle screen objects, Time.timeScale and scene loads.
 * A win grades the run into one to three stars and keeps the best count per level under the scene
 * name plus _Stars, the key LevelStarDisplay reads. It also tracks a global best time and a
 * timestamped history for the leaderboard screen, and saves volume on every change.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using TMPro;

public class UIManager : MonoBehaviour
{
    [Header("UI Screens")]
    public GameObject screenTitle;
    public GameObject screenInGame;
    public GameObject screenPause;
    public GameObject screenWin;
    public GameObject screenOptions;
    public GameObject screenLeaderboard;
    public GameObject screenGameOver;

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
    
    [Header("Scene Names")]
    public string levelSelectSceneName = "LevelSelect";
    public string titleMenuSceneName = "TitleScreen";

    void Start()
    {
        // Setup default UI states
        screenPause.SetActive(false);
        // In Start only screenGameOver is null-checked, so every other screen must be assigned.
        screenWin.SetActive(false);
        screenOptions.SetActive(false);
        screenLeaderboard.SetActive(false);

        // Check which scene we woke up in
        string currentScene = SceneManager.GetActiveScene().name;

        // Names are compared exactly, so both scene-name fields must match the build's scene
        // names; any other scene is treated as a playable level.
        if (currentScene == titleMenuSceneName)
        {
            screenTitle.SetActive(true);
            screenInGame.SetActive(false);
        }
        else if (currentScene == levelSelectSceneName)
        {
            // If we are in the Level Select scene, hide all the UI
            // so the player can see and click the 3D world behind the canvas!
            screenTitle.SetActive(false);
            screenInGame.SetActive(false);
        }
        else
        {
            // In a gameplay level
            screenTitle.SetActive(false);
            screenInGame.SetActive(true);
        }

        if (screenGameOver != null) screenGameOver.SetActive(false);

        if (volumeSlider != null)
        {
            volumeSlider.value = PlayerPrefs.GetFloat("GameVolume", 1f);
            // SetVolume also saves, so Start writes back the stored volume, or 1 when none was
            // stored.
            SetVolume(volumeSlider.value);
        }
    }
    
    public void LoadLevelSelect()
    {
        SceneManager.LoadScene(levelSelectSceneName);
    }

    public void LoadTitleScreen()
    {
        // Make sure the game isn't paused when we load the new scene
        Time.timeScale = 1f; 
        SceneManager.LoadScene(titleMenuSceneName);
    }

    // --- NAVIGATION METHODS ---
    public void ShowTitleScreen()
    {
        screenTitle.SetActive(true);
        screenInGame.SetActive(false);
        screenPause.SetActive(false);
        screenWin.SetActive(false);
        screenOptions.SetActive(false);
        screenLeaderboard.SetActive(false);
        if (screenGameOver != null) screenGameOver.SetActive(false);
        Time.timeScale = 1f;
    }

    public void StartGame()
    {
        screenTitle.SetActive(false);
        screenInGame.SetActive(true);
    }

    public void ShowOptionsScreen()
    {
        screenTitle.SetActive(false);
        screenOptions.SetActive(true);
    }
    
    public void ShowLeaderboardScreen()
    {
        screenTitle.SetActive(false);
        screenLeaderboard.SetActive(true);
        UpdateLeaderboardDisplay(); 
    }

    public void PauseGame()
    {
        screenInGame.SetActive(false);
        screenPause.SetActive(true);
        // Scale 0 halts deltaTime-driven code such as the HUD timer until ResumeGame, RestartGame,
        // ShowTitleScreen or LoadTitleScreen sets it back to 1.
        Time.timeScale = 0f;
    }

    public void ResumeGame()
    {
        screenPause.SetActive(false);
        screenInGame.SetActive(true);
        Time.timeScale = 1f;
    }

    public void RestartGame()
    {
        // timeScale is global and survives scene loads, so it is reset before the level is
        // reloaded by build index.
        Time.timeScale = 1f; 
        SceneManager.LoadScene(SceneManager.GetActiveScene().buildIndex);
    }

    public void QuitGame()
    {
        Debug.Log("Exiting!");
        Application.Quit();
    }
    
    public void ShowGameOverScreen()
    {
        screenInGame.SetActive(false); 
        screenGameOver.SetActive(true); 
        Time.timeScale = 0f;           
    }

    // --- SETTINGS & DATA ---
    public void SetVolume(float volume)
    {
        AudioListener.volume = volume;
        // Each call saves GameVolume at once, so volume persists without SaveGameData.
        PlayerPrefs.SetFloat("GameVolume", volume);
        PlayerPrefs.Save();
    }
    
    public void SaveGameData()
    {
        if (volumeSlider != null) PlayerPrefs.SetFloat("GameVolume", volumeSlider.value);
        PlayerPrefs.Save();
    }
    
    // --- VICTORY & LEADERBOARD LOGIC ---
    public void ShowVictoryScreen(string finalTimeFormatted, float rawTimeInSeconds, int finalHealth)
    {
        screenInGame.SetActive(false);
        screenWin.SetActive(true);
        Time.timeScale = 0f; 
        
        if (winScreenTimerText != null) winScreenTimerText.text = "Time: " + finalTimeFormatted;

        // --- STAR CALCULATION ---
        int starsEarned = 1;
        // Both limits of a tier must hold. With the defaults, 85 s and 4 health give 2 stars, 100
        // s and 5 health give 2, and 130 s gives 1.
        if (rawTimeInSeconds <= threeStarTimeLimit && finalHealth >= threeStarMinHealth)
        {
            starsEarned = 3;
        }
        else if (rawTimeInSeconds <= twoStarTimeLimit && finalHealth >= twoStarMinHealth)
        {
            starsEarned = 2;
        }

        // --- SAVE LEVEL STARS TO MEMORY ---
        // We use the current scene's name as the Key!
        string currentScene = SceneManager.GetActiveScene().name;
        // A level with no record reads 0, so the first win always stores at least 1 star.
        int previousBest = PlayerPrefs.GetInt(currentScene + "_Stars", 0);

        // Only save if this was the best star rating they've ever gotten for this level
        if (starsEarned > previousBest)
        {
            PlayerPrefs.SetInt(currentScene + "_Stars", starsEarned);
            PlayerPrefs.Save();
        }

        // Update the UI stars on the Win Screen
        for (int i = 0; i < starImages.Length; i++)
        {
            // Image i is full when i is below starsEarned, so three images and 2 stars leave the
            // last one empty.
            if (starImages[i] != null) starImages[i].sprite = (i < starsEarned) ? fullStarSprite : emptyStarSprite;
        }

        // Handle Global Personal Best
        float globalBestTime = PlayerPrefs.GetFloat("BestTime", 9999f); 
        // A missing BestTime reads as 9999, which UpdateLeaderboardDisplay treats as no record.
        // This best time is shared by all levels, unlike the per-level stars.
        if (rawTimeInSeconds < globalBestTime)
        {
            globalBestTime = rawTimeInSeconds;
            PlayerPrefs.SetFloat("BestTime", globalBestTime);
        }
        
        if (bestTimeText != null)
        {
            // Example: a best of 75.4 s shows as Best: 01:15.
            int bestMinutes = Mathf.FloorToInt(globalBestTime / 60);
            int bestSeconds = Mathf.FloorToInt(globalBestTime % 60);
            bestTimeText.text = string.Format("Best: {0:00}:{1:00}", bestMinutes, bestSeconds);
        }

        // Update Leaderboard History
        string timeStamp = System.DateTime.Now.ToString("dd/MM/yyyy - HH:mm");
        string newEntry = timeStamp + " : score -> " + finalTimeFormatted;
        string currentHistory = PlayerPrefs.GetString("ScoreHistory", ""); 
        // Entries are joined into one string with each prefixed by a newline, so the first entry
        // follows an empty first line.
        PlayerPrefs.SetString("ScoreHistory", currentHistory + "\n" + newEntry);

        // This save covers the BestTime and history writes above; the stars were saved separately,
        // and only when they improved.
        PlayerPrefs.Save();
    }
    
    private void UpdateLeaderboardDisplay()
    {
        if (leaderboardHistoryText == null) return;

        float bestTime = PlayerPrefs.GetFloat("BestTime", 9999f);
        string bestTimeDisplay = "None";
        // Only values below 9999 count as a recorded time; otherwise None is shown.
        if (bestTime < 9999f)
        {
            int bestMinutes = Mathf.FloorToInt(bestTime / 60);
            int bestSeconds = Mathf.FloorToInt(bestTime % 60);
            bestTimeDisplay = string.Format("{0:00}:{1:00}", bestMinutes, bestSeconds);
        }

        // The fallback text appears only while the key is absent, such as right after
        // ResetLeaderboard.
        string history = PlayerPrefs.GetString("ScoreHistory", "No scores recorded yet.");
        leaderboardHistoryText.text = "BEST TIME: " + bestTimeDisplay + "\n\n--- HISTORY ---\n" + history;
    }

    public void ResetLeaderboard()
    {
        PlayerPrefs.DeleteKey("BestTime");
        PlayerPrefs.DeleteKey("ScoreHistory");
        PlayerPrefs.Save();
        // Refreshes at once so the cleared keys show as None and the fallback text.
        UpdateLeaderboardDisplay(); 
    }
}
