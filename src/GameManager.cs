using UnityEngine;

public class GameManager : MonoBehaviour
{
    public GameObject winScreen;

    /// <summary>
    /// Shows the win screen. ProgressBar calls it from every tween step once the bar is full, so a
    /// repeated call changes nothing more.
    /// </summary>
    public void LevelComplete()
    {
        winScreen.SetActive(true);
    }
}
