/*
 * Loading screen that waits about one second of real time after its first update. It then
 * activates the game manager and in-game objects, deactivates the pre-game objects and hides
 * itself.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;


public class DialogLoadingGame : MonoBehaviour
{
    private float _startTimer;

    private void Update()
    {
        // Zero marks an unarmed timer. The first frame sets the deadline one unscaled second
        // ahead, and the reset below rearms the timer for the next showing.
        if (_startTimer == 0)
        {
            _startTimer = Time.realtimeSinceStartup + 1;
        }

        if (_startTimer != 0 && Time.realtimeSinceStartup >= _startTimer)
        {
            GameGlobal.GameManager.gameObject.SetActive(true);
            GameGlobal.InGame.SetActive(true);

            _startTimer = 0;
            GameGlobal.PreGame.SetActive(false);
            Hide();
        }
    }

    public void Show()
    {
        gameObject.SetActive(true);
    }

    public void Hide()
    {
        gameObject.SetActive(false);
    }
}
