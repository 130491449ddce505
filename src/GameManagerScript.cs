/*
 * Holds the run's score and pause state, and handles scene changes and music volume. Other scripts
 * call into it: updateScore adds a hit and plays a pop, gameOver freezes time and shows the
 * result, and togglePause flips gameRunning, which TowerScript reads each frame to decide whether
 * to accept input.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using TMPro;
using UnityEngine.UI;

public class GameManagerScript : MonoBehaviour
{
    public int score;
    public AudioSource musikplayer;
    public GameObject gameOverCanvas;
    public TMP_Text scoretext;
    public TowerScript tower;
    public AudioClip popsound;
    /// <summary>
    /// TowerScript reads this every frame. It is false both while paused and after gameOver.
    /// </summary>
    public bool gameRunning = true;
    void Start()
    {
        musikplayer.volume = PlayerPrefs.GetFloat("volume", 1);
        if(gameOverCanvas != null)
        {
            gameOverCanvas.SetActive(false);
        }
        // Time.timeScale is global and outlives a scene load, so a reload after a pause or
        // gameOver would stay frozen without this reset.
        Time.timeScale = 1;
    }

    // Update is called once per frame
    void Update()
    {
        
    }

    public void togglePause()
    {
        // Once the game-over screen is shown, pausing can no longer restart time.
        if (gameOverCanvas != null && gameOverCanvas.activeSelf)
        {
            return;
        }
        gameRunning = !gameRunning;
        if (gameRunning)
        {
            Time.timeScale = 1;
            print("unpaused");
        }
        else
        {
            Time.timeScale = 0;
            print("paused");
        }
    }

    public void updateScore(int points)
    {
        score += points;
        musikplayer.PlayOneShot(popsound);
    }

    public void gameOver()
    {
        print("Game Over");
        gameRunning = false;
        Time.timeScale = 0;
        scoretext.text = "Score: " + score;
        gameOverCanvas.SetActive(true);
    }

    public void changeVolume()
    {
        musikplayer.volume = PlayerPrefs.GetFloat("volume", 1);
        if(tower != null)
        {
            tower.changeVolume();
        }
    }

    public void Reload()
    {
        SceneManager.LoadScene(SceneManager.GetActiveScene().name);
    }

    public void startGame()
    {
        SceneManager.LoadScene("GameScene");
    }

    public void quitGame()
    {
        Application.Quit();
    }
}
