/*
 * Builds the objects of the two scenes in code and registers one builder for each scene name with
 * the stub SceneManager, which calls the builder when a load takes effect. The game scene calls
 * the menu builder first, so both scenes have the GameManager and Settings objects, the pause menu
 * with its sliders and dropdown, and the cheatsheet. On top of these the game scene adds the
 * camera, tower, letter spawner, letter template and wall. References are assigned directly, and
 * private fields are set through reflection. Each object joins Engine.scene in its constructor, so
 * the building order is also the order in which their scripts later get Start and Update.
 */
using System.Linq;
using System.Reflection;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

/// <summary>
/// What the Unity editor's scene files would hold: each scene's objects, components and references.
/// </summary>
public static class Scenes
{
    public static void Register()
    {
        // Wrapped in a lambda because menus returns a value, and a method group with a return
        // value cannot convert to Action.
        SceneManager.builders["StartMenuScene"] = () => menus();
        SceneManager.builders["GameScene"] = game;
    }

    static GameManagerScript menus()
    {
        GameManagerScript gameManager = new GameObject("GameManager").AddComponent<GameManagerScript>();
        // A 120-second clip, so after Play the stub AudioSource reports isPlaying for 120 seconds
        // of unscaled time.
        gameManager.musikplayer = audio(gameManager.gameObject, "music", 120);
        gameManager.popsound = new AudioClip { name = "pop", length = 0.2f };
        SettingScript settings = new GameObject("Settings").AddComponent<SettingScript>();
        settings.gameManager = gameManager;
        // The dropdown and sliders are children of PauseMenu. While PauseMenu is inactive they are
        // not active in the hierarchy, so neither Find nor Screen reaches them, and "set
        // SpeedSlider 3" prints "There is no SpeedSlider".
        settings.pauseMenu = child("PauseMenu", settings.gameObject);
        settings.presetsDropdown = child("PresetsDropdown", settings.pauseMenu).AddComponent<TMP_Dropdown>();
        settings.speedSlider = child("SpeedSlider", settings.pauseMenu).AddComponent<Slider>();
        settings.spawnrateSlider = child("SpawnrateSlider", settings.pauseMenu).AddComponent<Slider>();
        settings.hpSettingSlider = child("HpSlider", settings.pauseMenu).AddComponent<Slider>();
        settings.volumeSlider = child("VolumeSlider", settings.pauseMenu).AddComponent<Slider>();
        settings.cheatsheet = child("Cheatsheet", settings.gameObject);
        settings.cheatsheet.AddComponent<TMP_Text>().text = "A .- B -... C -.-. D -.. E . F ..-. G --. H .... I .. J .--- K -.- L .-.. M -- "
            + "N -. O --- P .--. Q --.- R .-. S ... T - U ..- V ...- W .-- X -..- Y -.-- Z --..";
        settings.pauseButton = child("PauseButton", settings.gameObject);
        return gameManager;
    }

    static void game()
    {
        GameManagerScript gameManager = menus();
        // The visibility test in Engine.Frame uses this size and aspect around the camera's
        // position at the origin. A sprite is seen while |x| ≤ 5 × 16 / 9 ≈ 8.89 and |y| ≤ 5, so a
        // falling letter leaves view below y = -5.
        Camera camera = new GameObject("Main Camera") { tag = "MainCamera" }.AddComponent<Camera>();
        camera.orthographicSize = 5;
        camera.aspect = 16f / 9;
        gameManager.gameOverCanvas = new GameObject("GameOverCanvas");
        gameManager.scoretext = child("ScoreText", gameManager.gameOverCanvas).AddComponent<TMP_Text>();

        TowerScript tower = new GameObject("Tower").AddComponent<TowerScript>();
        tower.transform.position = new Vector3(0, -4.5f, 0);
        gameManager.tower = tower;
        tower.gameManager = gameManager;
        tower.zapplayer = audio(tower.gameObject, "zap", 0.3f);
        tower.beepplayer = audio(tower.gameObject, "beep", 0.1f);
        tower.halo = tower.gameObject.AddComponent<Light>();
        // inputDisplay, letterDisplay, hpDisplay and letterMonsterSpawner are non-public fields of
        // TowerScript, so they can only be set through serialized.
        serialized(tower, "inputDisplay", child("InputDisplay", tower.gameObject).AddComponent<TMP_Text>());
        serialized(tower, "letterDisplay", child("LetterDisplay", tower.gameObject).AddComponent<TMP_Text>());
        serialized(tower, "hpDisplay", child("HpDisplay", tower.gameObject).AddComponent<TMP_Text>());

        LetterMonsterSpawnerScript spawner = new GameObject("LetterMonsterSpawner").AddComponent<LetterMonsterSpawnerScript>();
        spawner.transform.position = new Vector3(0, 4.5f, 0);
        serialized(tower, "letterMonsterSpawner", spawner.gameObject);
        spawner.letterMonster = new GameObject("LetterMonster");
        // Removed from Engine.scene so the template itself never gets Start or Update and is not
        // found by Find, Screen or the tests. Only the copies made by Instantiate join the scene.
        Engine.scene.Remove(spawner.letterMonster);
        LetterMonsterScript letter = spawner.letterMonster.AddComponent<LetterMonsterScript>();
        letter.spriteRenderer = spawner.letterMonster.AddComponent<SpriteRenderer>();
        spawner.letterMonster.AddComponent<Rigidbody2D>();
        // The stub collider is 1 by 1 by default, so a letter meets the 40-wide wall once their
        // centres are less than 1 apart vertically and less than 20.5 apart horizontally.
        spawner.letterMonster.AddComponent<Collider2D>();
        // One sprite for each capital letter, named after it; a test checks that a letter's sprite
        // name equals its letter.
        spawner.letterMonsterSpriteArray = "ABCDEFGHIJKLMNOPQRSTUVWXYZ".Select(c => new Sprite { name = c.ToString() }).ToArray();
        spawner.borderMargin = 0.5f;

        GameObject wall = new GameObject("Wall");
        wall.transform.position = new Vector3(0, -4, 0);
        Collider2D box = wall.AddComponent<Collider2D>();
        // Engine.Frame tests only trigger colliders against the others, so the wall's scripts
        // receive OnTriggerEnter2D. Centred at y = -4, the wall meets a letter falling from 4.5
        // once the letter's y drops below -3.
        box.isTrigger = true;
        box.size = new Vector3(40, 1, 0);
        serialized(wall.AddComponent<WallScript>(), "tower", tower.gameObject);
    }

    static GameObject child(string name, GameObject parent)
    {
        GameObject child = new GameObject(name);
        child.transform.SetParent(parent.transform);
        return child;
    }

    static AudioSource audio(GameObject owner, string clip, float length)
    {
        AudioSource source = owner.AddComponent<AudioSource>();
        source.clip = new AudioClip { name = clip, length = length };
        return source;
    }

    static void serialized(Component script, string field, object value)
    {
        // Finds only non-public instance fields declared on the script's own type. A wrong name
        // gives null, and SetValue on null throws NullReferenceException.
        script.GetType().GetField(field, BindingFlags.Instance | BindingFlags.NonPublic).SetValue(script, value);
    }
}
