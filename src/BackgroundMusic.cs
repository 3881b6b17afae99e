using UnityEngine;

/// <summary>
/// Keeps the background music's AudioSource playing across scene loads
/// </summary>
public class BackgroundMusic : MonoBehaviour
{
    /// <summary>
    /// Singleton instance for the BackgroundMusic class
    /// </summary>
    private static BackgroundMusic instance = null;
    public static BackgroundMusic Instance
    {
        get { return instance; }
    }

    private void Awake()
    {
        // The menu's copy is destroyed when one is already playing, so the track is not started
        // twice.
        if (instance != null && instance != this)
        {
            Destroy(this.gameObject);
            return;
        }
        else
        {
            instance = this;
            DontDestroyOnLoad(this.gameObject);
        }
    }
}
