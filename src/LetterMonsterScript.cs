/*
 * Moves a spawned letter monster down the screen and removes it when it leaves view, is typed
 * correctly or touches the wall.
 */
using UnityEngine;

public class LetterMonsterScript : MonoBehaviour
{
    public SpriteRenderer spriteRenderer;
    public float min_speed = 0.2f;
    public float max_speed = 5f;
    private GameManagerScript gameManager;
    private Rigidbody2D myRigidbody;
    public string letter;
    void Start()
    {
        gameManager = GameObject.Find("GameManager").GetComponent<GameManagerScript>();
        myRigidbody = GetComponent<Rigidbody2D>();
    }

    void Update()
    {
        // Speed follows the 0–100 speed setting. At the default of 50 it is 5 × 0.5 + 0.2 = 2.7
        // units per second, and at 0 it is only 0.2.
        float speed = (max_speed * (PlayerPrefs.GetFloat("speed", 50) / 100)) + min_speed;
        transform.position += Vector3.down * speed * Time.deltaTime;
    }

    void OnBecameInvisible()
    {
        Destroy(gameObject);
    }

    public void setLetter(object[] parameters)
    {
        // Expects the letter first and then its sprite, as the spawner sends them.
        letter = parameters[0] as string;
        spriteRenderer.sprite = parameters[1] as Sprite;
    }
    
    public void checkLetter(string checkLetter)
    {
        if (letter == checkLetter)
        {
            gameManager.updateScore(1);
            Destroy(gameObject);
        }
    }

    public void hitWall()
    {
        Destroy(gameObject);
        print(letter + " hit the wall");
    }
}
