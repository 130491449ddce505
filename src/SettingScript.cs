/*
 * Binds the settings sliders and the difficulty dropdown to PlayerPrefs, and runs the pause and
 * cheatsheet menus. Each slider change writes its key and calls checkforPreset, which selects the
 * matching difficulty entry. Choosing an entry calls changePreset, which moves the sliders and
 * saves all three values. GameManagerScript and TowerScript read these keys, so changes take
 * effect in a running game. Escape or the pause button toggles the menu and, when a
 * GameManagerScript is assigned, also pauses the game.
 */
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class SettingScript : MonoBehaviour
{
    public TMP_Dropdown presetsDropdown;
    public Slider speedSlider;
    public Slider spawnrateSlider;
    public Slider hpSettingSlider;
    public Slider volumeSlider;
    public GameObject pauseMenu;
    public GameObject cheatsheet;
    public GameObject pauseButton;
    public GameManagerScript gameManager;
    public GameObject hauptmenuButton;
    private bool showCheatsheet;
    private bool paused;
    void Start()
    {
        // The sliders are filled before the listeners are added, so loading them neither writes
        // prefs back nor triggers changePreset.
        speedSlider.value = PlayerPrefs.GetFloat("speed", 50);
        spawnrateSlider.value = PlayerPrefs.GetFloat("spawnrate", 50);
        hpSettingSlider.value = PlayerPrefs.GetFloat("maxHp", 2);
        volumeSlider.value = PlayerPrefs.GetFloat("volume", 1);
        checkforPreset();

        presetsDropdown.onValueChanged.AddListener((_) => { changePreset(); });
        speedSlider.onValueChanged.AddListener((_) => changeSpeed());
        spawnrateSlider.onValueChanged.AddListener((_) => changeSpawnrate());
        hpSettingSlider.onValueChanged.AddListener((_) => changehpSetting());
        volumeSlider.onValueChanged.AddListener((_) => changeVolume());
        pauseMenu.SetActive(false);
        cheatsheet.SetActive(false);
    }

    // Update is called once per frame
    void Update()
    {
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            toogleSettings();
        }
    }

    public void changeSpeed()
    {
        PlayerPrefs.SetFloat("speed", speedSlider.value);
        checkforPreset();
    }

    public void changeSpawnrate()
    {
        PlayerPrefs.SetFloat("spawnrate", spawnrateSlider.value);
        checkforPreset();
    }

    public void changehpSetting()
    {
        PlayerPrefs.SetFloat("maxHp", hpSettingSlider.value);
        checkforPreset();
    }

    public void changeVolume()
    {
        PlayerPrefs.SetFloat("volume",volumeSlider.value);
        // The pref is written first because the manager's changeVolume reads the new value from
        // PlayerPrefs.
        gameManager.changeVolume();
    }

    public void toogleSettings()
    {
        paused = !paused;
        pauseMenu.SetActive(paused);
        showCheatsheet = false;
        cheatsheet.SetActive(false);
        print("TogglePause");
        // Without a manager, only the menu panel toggles and game time is left alone.
        if (gameManager != null)
        {
            gameManager.togglePause();
            pauseButton.SetActive(!paused);
        }
    }

    public void toggleCheatsheet()
    {
        showCheatsheet = !showCheatsheet;
        // The cheatsheet replaces the pause menu rather than covering it.
        pauseMenu.SetActive(!showCheatsheet);
        cheatsheet.SetActive(showCheatsheet);
    }

    public void changeScene()
    {
        if (SceneManager.GetActiveScene().name == "StartMenuScene")
        {
            SceneManager.LoadScene("GameScene");
        }
        else
        {
            SceneManager.LoadScene("StartMenuScene");
        }
    }

    public void changePreset()
    {
        // Index 3, Individuell, has no case, so the sliders keep their custom values and are
        // simply saved again.
        switch (presetsDropdown.value)
        {
            case 0:
                speedSlider.value = 0f;
                spawnrateSlider.value = 0f;
                // An hp setting of 4 is TowerScript's invulnerable mode, 2 gives 5 HP and 0 gives
                // 1 HP.
                hpSettingSlider.value = 4;
                break;
            case 1:
                speedSlider.value = 50f;
                spawnrateSlider.value = 50f;
                hpSettingSlider.value = 2;
                break;
            case 2:
                speedSlider.value = 100f;
                spawnrateSlider.value = 100f;
                hpSettingSlider.value = 0;
                break;
        }
        // Setting a slider to its current value fires no listener, so all three keys are saved
        // here explicitly.
        PlayerPrefs.SetFloat("speed", speedSlider.value);
        PlayerPrefs.SetFloat("spawnrate", spawnrateSlider.value);
        PlayerPrefs.SetFloat("maxHp", hpSettingSlider.value);
    }

    void checkforPreset()
    {
        // The options are rebuilt on every call, so Individuell appears only while the values
        // match no preset.
        presetsDropdown.ClearOptions();
        List<string> options = new List<string>();
        options.Add("Einfach");
        options.Add("Normal");
        options.Add("Schwer");
        presetsDropdown.AddOptions(options);

        if (speedSlider.value == 50f && spawnrateSlider.value == 50f && hpSettingSlider.value == 2)
        {
            // After Start, selecting an entry here fires changePreset, which reapplies the same
            // preset values.
            presetsDropdown.value = 1;
        }
        else if (speedSlider.value == 0f && spawnrateSlider.value == 0f && hpSettingSlider.value == 4)
        {
            presetsDropdown.value = 0;
        }
        else if (speedSlider.value == 100f && spawnrateSlider.value == 100f && hpSettingSlider.value == 0)
        {
            presetsDropdown.value = 2;
        }
        else
        {
            // For example, speed 70 with spawnrate 50 matches no row, so the list gains
            // Individuell and that entry is selected.
            presetsDropdown.ClearOptions();
            List<string> options2 = new List<string>();
            options2.Add("Einfach");
            options2.Add("Normal");
            options2.Add("Schwer");
            options2.Add("Individuell");
            presetsDropdown.AddOptions(options2);
            presetsDropdown.value = 3;
        }
    }
}
