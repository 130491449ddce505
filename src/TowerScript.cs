/*
 * Reads Morse input, decodes it into letters and tracks the player's hit points. W and E, or short
 * and long mouse presses, add dots and dashes to inputText. After a pause in input the sequence is
 * decoded and sent to the spawner, which passes it on to the monsters. Hits arrive as updateHp
 * messages from WallScript, and the maxHp setting is read from PlayerPrefs every frame so menu
 * changes apply at once. Input is ignored while the game manager reports that the game is not
 * running.
 */
using UnityEngine;
using TMPro;
using UnityEngine.UIElements;

public class TowerScript : MonoBehaviour
{
    [SerializeField]
    private TMP_Text inputDisplay;
    [SerializeField]
    private TMP_Text letterDisplay;
    [SerializeField]
    private TMP_Text hpDisplay;
    [SerializeField]
    private GameObject letterMonsterSpawner;
    private float hpSetting;
    private int maxHp;
    private int hp;
    private bool invulnerable;
    public GameManagerScript gameManager;
    public AudioSource zapplayer;
    public AudioSource beepplayer;
    public Light halo;
    /// <summary>
    /// Static, so it belongs to the class rather than one tower. Start clears the displays but not
    /// this string.
    /// </summary>
    public static string inputText= "";
    public float timeoutTime = 0.4f;
    /// <summary>
    /// A mouse press held at least this long counts as a dash.
    /// </summary>
    private float dashmintime = 0.2f;
    private float timer;
    private bool mousedown;
    private float mousedowntimer;
    /// <summary>
    /// Starts true, so a release without a press seen while running is ignored.
    /// </summary>
    private bool mousecooldown = true;
    private float haloTimer = 1;
    // Start is called before the first frame update
    void Start()
    {
        zapplayer.volume = PlayerPrefs.GetFloat("volume", 1);
        beepplayer.volume = PlayerPrefs.GetFloat("volume", 1);
        updateMaxHp(PlayerPrefs.GetFloat("maxHp", 2));
        letterDisplay.text = "";
        inputDisplay.text = "";
    }

    // Update is called once per frame
    void Update()
    {
        if (gameManager.gameRunning)
        {
            if (Input.GetKeyDown(KeyCode.W))
            {
                // The display updates below, because anyKeyDown is true on this frame.
                inputText += ".";
            }
            else if (Input.GetKeyDown(KeyCode.E))
            {
                inputText += "-";
            }

            if (mousedown)
            {
                mousedowntimer += Time.deltaTime;
            }

            if (Input.GetMouseButtonDown(0))
            {
                mousedown = true;
                mousedowntimer = 0;
                mousecooldown = false;
            }
            else if (Input.GetMouseButtonUp(0) && !mousecooldown)
            {
                // For example, a 0.15 s press is a dot and a 0.3 s press is a dash.
                if (mousedowntimer < dashmintime)
                {
                    inputText += ".";
                }
                else
                {
                    inputText += "-";
                }
                inputDisplay.text = inputText;
                mousedown = false;
            }

            //timeout letter
            if (Input.anyKeyDown || mousedown)
            {
                // Any key or mouse button pressed this frame, or a held button, restarts the
                // timeout and keeps the beep playing.
                timer = 0;

                inputDisplay.text = inputText;

                if (!beepplayer.isPlaying)
                {
                    beepplayer.Play();
                }
            }
            else
            {
                timer += Time.deltaTime;
                // Decoding waits for timeoutTime of silence, 0.4 s by default, or for more than
                // five symbols, a length no letter in the table has.
                if (timer >= timeoutTime || inputText.Length > 5)
                {
                    if (inputText != "")
                    {
                        // An unknown sequence decodes to an empty string, which matches none of
                        // the A–Z letters the spawner hands out.
                        string letter = morseToLetter(inputText);
                        letterDisplay.text = letter;
                        letterMonsterSpawner.SendMessage("broadcastLetter", letter);
                        // Restarting haloTimer makes the light below flash.
                        haloTimer = 0f;
                        zapplayer.Play();
                    }
                    inputText = "";
                    timer = 0;
                    inputDisplay.text = inputText;

                }
            }

        }
        else
        {
            // Clearing the press state here means a button held through a pause is not decoded
            // when it is released.
            mousecooldown = true;
            mousedown = false;
            mousedowntimer = 0;
        }
        // Changing the HP slider mid-game rebuilds maxHp and refills hp straight away.
        if(hpSetting != PlayerPrefs.GetFloat("maxHp", 2))
        {
            updateMaxHp(PlayerPrefs.GetFloat("maxHp"));
        }

        if(haloTimer < 0.5)
        {
            // The light grows from 0 to 50 over half a second after a decode, for example range 25
            // at 0.25 s, and then switches off.
            halo.range = haloTimer * 100;
        }
        else
        {
            halo.range = 0;
        }
        haloTimer += Time.deltaTime;
    }

    private void updateHp(int damage)
    {
        // While invulnerable, damage is ignored and the display shows infinity.
        if (!invulnerable)
        {
            // WallScript sends 1 for each monster that reaches it. At 0 or below the game ends.
            hp -= damage;
            hpDisplay.text = hp + "/" + maxHp;

            if (hp <= 0)
            {
                gameManager.gameOver();
            }
        }
        else
        {
            hpDisplay.text = "∞";
        }
        
    }

    public void updateMaxHp(float newHpSetting)
    {
        hpSetting = newHpSetting;

        // Maps the floored setting to max HP: 0→1, 1→3, 2→5, 3→9, 4→9 and invulnerable, anything
        // else 3.
        switch(Mathf.FloorToInt(newHpSetting))
        {
            case 0:
                maxHp = 1;
                invulnerable = false;
                break;
            case 1:
                maxHp = 3;
                invulnerable = false;
                break;
            case 2:
                maxHp = 5;
                invulnerable = false;
                break;
            case 3:
                maxHp = 9;
                invulnerable = false;
                break;
            case 4:
                maxHp = 9;
                invulnerable = true;
                break;
            default:
                maxHp = 3;
                invulnerable=false;
                break;
        }
        hp = maxHp;
        // Zero damage only refreshes the display.
        updateHp(0);
        print("maxHp=" + maxHp);
    }

    public void changeVolume()
    {
        zapplayer.volume = PlayerPrefs.GetFloat("volume", 1);
        beepplayer.volume = PlayerPrefs.GetFloat("volume", 1);
    }

    string morseToLetter(string morse)
    {
        string letter;
        // Covers Morse for A–Z only. Digits and punctuation fall to the default.
        switch (morse)
        {
            case ".-":
                letter = "A";
                break;
            case "-...":
                letter = "B";
                break;
            case "-.-.":
                letter = "C";
                break;
            case "-..":
                letter = "D";
                break;
            case ".":
                letter = "E";
                break;
            case "..-.":
                letter = "F";
                break;
            case "--.":
                letter = "G";
                break;
            case "....":
                letter = "H";
                break;
            case "..":
                letter = "I";
                break;
            case ".---":
                letter = "J";
                break;
            case "-.-":
                letter = "K";
                break;
            case ".-..":
                letter = "L";
                break;
            case "--":
                letter = "M";
                break;
            case "-.":
                letter = "N";
                break;
            case "---":
                letter = "O";
                break;
            case ".--.":
                letter = "P";
                break;
            case "--.-":
                letter = "Q";
                break;
            case ".-.":
                letter = "R";
                break;
            case "...":
                letter = "S";
                break;
            case "-":
                letter = "T";
                break;
            case "..-":
                letter = "U";
                break;
            case "...-":
                letter = "V";
                break;
            case ".--":
                letter = "W";
                break;
            case "-..-":
                letter = "X";
                break;
            case "-.--":
                letter = "Y";
                break;
            case "--..":
                letter = "Z";
                break;
            default:
                letter = "";
                break;
        }
        return letter;
    }
}
