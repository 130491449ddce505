/*
 * Spawns letter monsters as its own children on a timer and passes each decoded letter on to them.
 */
using UnityEngine;
using UnityEngine.UIElements;

public class LetterMonsterSpawnerScript : MonoBehaviour
{
    public GameObject letterMonster;
    public Sprite[] letterMonsterSpriteArray;
    public float min_SpawnWaitTime = 0.2f;
    public float max_SpawnWaitTime = 5f;
    public float borderMargin;
    private float timer;

    private Camera cam;

    private string[] letters;
   
    void Start()
    {
        cam = GameObject.FindWithTag("MainCamera").GetComponent<Camera>();
        letters = new string[] { "A", "B", "C", "D", "E", "F", "G", "H", "I", "J", "K", "L", "M", "N", "O", "P", "Q", "R", "S", "T", "U", "V", "W", "X", "Y", "Z" };
        spawnLetterMonster();
    }

    void Update()
    {
        // A higher spawnrate means shorter waits. A setting of 50 gives 5 × 0.5 + 0.2 = 2.7 s, 100
        // gives 0.2 s and 0 gives 5.2 s.
        float spawnWaitTime = (max_SpawnWaitTime * (1 - (PlayerPrefs.GetFloat("spawnrate", 50)/100))) + min_SpawnWaitTime;
        timer += Time.deltaTime;
        if (timer >= spawnWaitTime)
        {
            timer = 0;
            spawnLetterMonster();
        }
    }

    void spawnLetterMonster()
    {
        float cameraWidth = cam.orthographicSize * cam.aspect;

        // Picks a random horizontal offset around the spawner, kept borderMargin away from both
        // ends of the range.
        Vector3 spawnPos = transform.position + Vector3.right * Random.Range((-cameraWidth/2) + borderMargin, (cameraWidth / 2) - borderMargin);

        GameObject spawnedObject = Instantiate(letterMonster, spawnPos, transform.rotation, transform);

        // Bounded by the shorter array so the letter and its sprite share an index without running
        // past either one.
        int index = Random.Range(0, Mathf.Min(letters.Length, letterMonsterSpriteArray.Length));
        
        spawnedObject.SendMessage("setLetter", new object[] { letters[index], letterMonsterSpriteArray[index]});
    }

    public void broadcastLetter(string checkLetter)
    {
        // With no monsters there is no receiver, so the broadcast is skipped.
        if(transform.childCount > 0)
        {
            BroadcastMessage("checkLetter", checkLetter);
        }
    }
}
