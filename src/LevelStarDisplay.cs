using UnityEngine;

public class LevelStarDisplay : MonoBehaviour
{
    [Header("Level Info")]
    [Tooltip("The EXACT name of the scene this pedestal is for (e.g., 'Level_1')")]
    public string levelSceneName; 
    
    [Header("3D Star Models")]
    public GameObject[] starModels; 

    void Start()
    {
        // Ask memory how many stars we got for this specific level
        int earned = PlayerPrefs.GetInt(levelSceneName + "_Stars", 0);

        // Turn the 3D models on or off
        for (int i = 0; i < starModels.Length; i++)
        {
            // The key is the scene name plus "_Stars", so levelSceneName must match the saved
            // scene name exactly.
            if (starModels[i] != null)
            {
                // Star i shows when i < earned. A key that was never written reads 0 and hides
                // every model.
                starModels[i].SetActive(i < earned);
            }
        }
    }
}
