using UnityEngine;

public class GameManager : MonoBehaviour
{
    public GameObject winScreen;

    /// <summary>
    /// Shows the win screen. A repeated call changes nothing more.
    /// </summary>
    public void LevelComplete()
    {
        winScreen.SetActive(true);
    }
}
