/*
 * Switches the title, in-game, pause, win, options and game-over screens, and freezes or resumes
 * play through Time.timeScale. Volume is read from PlayerPrefs at Start but written back only by
 * SaveGameData. A win grades the run into one to three stars, keeps one global best time and
 * appends a timestamped line to a stored history, which the options screen shows.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using TMPro;

public class UIGameManager : MonoBehaviour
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

    void Start()
    {
        if (volumeSlider != null)
        {
            // A missing GameVolume key gives 1; SetVolume applies it to AudioListener without
            // saving it.
            volumeSlider.value = PlayerPrefs.GetFloat("GameVolume", 1f);
            SetVolume(volumeSlider.value);
        }

        ShowTitleScreen(); 
    }

    public void ShowTitleScreen()
    {
        screenTitle.SetActive(true);
        screenInGame.SetActive(false);
        screenPause.SetActive(false);
        screenWin.SetActive(false);
        screenOptions.SetActive(false);
        // Restores normal time in case the title is reached from a paused or finished state.
        Time.timeScale = 1f;
    }

    public void ShowOptionsScreen()
    {
        screenInGame.SetActive(false);
        screenPause.SetActive(false);
        screenWin.SetActive(false);
        screenOptions.SetActive(false);
        screenOptions.SetActive(true);
        UpdateLeaderboardDisplay();
    }

    public void PauseGame()
    {
        screenInGame.SetActive(false);
        screenPause.SetActive(false);
        screenWin.SetActive(false);
        screenOptions.SetActive(false);
        screenInGame.SetActive(false);
        screenPause.SetActive(true);
        // timeScale 0 stops deltaTime-driven code until ResumeGame, ShowTitleScreen or RestartGame
        // sets it back to 1.
        Time.timeScale = 0f;
    }

    public void ResumeGame()
    {
        screenInGame.SetActive(false);
        screenPause.SetActive(false);
        screenWin.SetActive(false);
        screenOptions.SetActive(false);
        screenPause.SetActive(false);
        screenInGame.SetActive(true);
        Time.timeScale = 1f;
    }

    public void RestartGame()
    {
        // timeScale is global and survives scene loads, so it is reset first; otherwise a level
        // reloaded after a pause or win would start frozen.
        Time.timeScale = 1f; 
        SceneManager.LoadScene(SceneManager.GetActiveScene().buildIndex);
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
    
    public void ShowVictoryScreen(string finalTimeFormatted, float rawTimeInSeconds, int finalHealth)
    {
        screenInGame.SetActive(false);
        screenWin.SetActive(true);
        Time.timeScale = 0f; 
        
        if (winScreenTimerText != null) winScreenTimerText.text = "Time: " + finalTimeFormatted;

        // --- STAR CALCULATION ---
        int starsEarned = 1;
        // Both limits of a tier must hold. With the defaults, 85 s and 5 health give 3 stars, 85 s
        // and 4 health give 2, and 130 s gives 1.
        if (rawTimeInSeconds <= threeStarTimeLimit && finalHealth >= threeStarMinHealth)
        {
            starsEarned = 3;
        }
        else if (rawTimeInSeconds <= twoStarTimeLimit && finalHealth >= twoStarMinHealth)
        {
            starsEarned = 2;
        }

        // Update the UI stars on the Win Screen
        for (int i = 0; i < starImages.Length; i++)
        {
            // Image i is full when i is below starsEarned, so 2 stars fill the first two images.
            if (starImages[i] != null) starImages[i].sprite = (i < starsEarned) ? fullStarSprite : emptyStarSprite;
        }

        // Handle Global Personal Best
        float globalBestTime = PlayerPrefs.GetFloat("BestTime", 9999f); 
        // A missing BestTime key reads as 9999, which UpdateLeaderboardDisplay treats as no
        // record, so the first win under that value is stored as the best.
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
        // The history is one growing string with each entry prefixed by a newline, so even the
        // first entry starts on a new line.
        PlayerPrefs.SetString("ScoreHistory", currentHistory + "\n" + newEntry);

        // This one save covers both BestTime and ScoreHistory, which are not saved separately.
        PlayerPrefs.Save();
    }
    
    private void UpdateLeaderboardDisplay()
    {
        if (leaderboardHistoryText == null) return;

        float bestTime = PlayerPrefs.GetFloat("BestTime", 9999f);
        string bestTimeDisplay = "None";
        if (bestTime < 9999f)
        {
            int bestMinutes = Mathf.FloorToInt(bestTime / 60);
            int bestSeconds = Mathf.FloorToInt(bestTime % 60);
            bestTimeDisplay = string.Format("{0:00}:{1:00}", bestMinutes, bestSeconds);
        }

        // The fallback text shows only while the key is absent, such as after ResetLeaderboard
        // deletes it.
        string history = PlayerPrefs.GetString("ScoreHistory", "No scores recorded yet.");
        leaderboardHistoryText.text = "BEST TIME: " + bestTimeDisplay + "\n\n--- HISTORY ---\n" + history;
    }

    public void ResetLeaderboard()
    {
        PlayerPrefs.DeleteKey("BestTime");
        PlayerPrefs.DeleteKey("ScoreHistory");
        PlayerPrefs.Save();
        // Refreshing at once makes the cleared keys show as None and the fallback text.
        UpdateLeaderboardDisplay(); 
    }

    public void ShowGameOverScreen()
    {
        screenInGame.SetActive(false); 
        screenGameOver.SetActive(true); 
        Time.timeScale = 0f;           
    }

    public void GoToTitleScreen()
    {
        SceneManager.LoadScene("TitleScreen"); 
    }
}
