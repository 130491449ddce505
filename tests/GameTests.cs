/*
 * xUnit tests that play the game through Program.Run commands and read its state back through
 * GameObject.Find, Program.Screen, PlayerPrefs and captured console output. The tests share static
 * engine state, so parallel runs are turned off. Before each test the constructor resets the
 * prefs, the tower's static input text and the quit flag, and sends Console output to a fresh
 * StringWriter. Each test then loads its scene with Program.Load, which clears the objects left by
 * the previous test. Time is counted in 0.02-second frames: one for each key, mouse or click
 * command, plus the frames of each wait.
 */
using System.IO;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// The jobs of the game, played through the example's scenes and commands as a player would.
public class GameTests
{
    /// <summary>
    /// Codes in alphabet order, indexed by letter minus 'A' in Code and by the loop index in
    /// MorseTableUnknownCodesAndFlush.
    /// </summary>
    static readonly string[] morse = ".- -... -.-. -.. . ..-. --. .... .. .--- -.- .-.. -- -. --- .--. --.- .-. ... - ..- ...- .-- -..- -.-- --..".Split(' ');
    readonly StringWriter output = new StringWriter();

    public GameTests()
    {
        // Also rewrites the prefs file on disk as empty, so every test starts from the default
        // settings.
        PlayerPrefs.DeleteAll();
        // inputText is static, so without this reset it would carry over from the previous test.
        TowerScript.inputText = "";
        Engine.quit = false;
        System.Console.SetOut(output);
    }

    static void Play(params string[] commands)
    {
        foreach (string command in commands)
        {
            Program.Run(command);
        }
    }

    static void Key(string code)
    {
        // Each '.' becomes "key W" and any other symbol becomes "key E", one frame each. For
        // example, "-.." gives key E, key W, key W.
        Play(code.Select(symbol => symbol == '.' ? "key W" : "key E").ToArray());
    }

    static string Text(string name)
    {
        return GameObject.Find(name).GetComponent<TMP_Text>().text;
    }

    static bool Shown(string name)
    {
        // Find returns only objects active in the hierarchy, so Shown is false both for an
        // inactive panel and for a missing object.
        return GameObject.Find(name) != null;
    }

    static LetterMonsterScript[] Letters()
    {
        return Engine.active().Select(g => g.GetComponent<LetterMonsterScript>()).Where(l => l != null).ToArray();
    }

    static string Code(LetterMonsterScript letter)
    {
        // For example, letter "C" gives index 2 and the code "-.-.".
        return morse[letter.letter[0] - 'A'];
    }

    static float[] Prefs(params string[] keys)
    {
        // A key that was never saved reads as 0, the GetFloat default.
        return keys.Select(key => PlayerPrefs.GetFloat(key)).ToArray();
    }

    static GameManagerScript Manager()
    {
        return GameObject.Find("GameManager").GetComponent<GameManagerScript>();
    }

    [Fact]
    public void StartMenuStartsSwitchesAndQuits()
    {
        Program.Load("StartMenuScene");
        // A click runs one frame that loads the new scene at its end and then a zero frame that
        // starts it, so the assertion sees the new scene.
        Play("click GameManager startGame");
        Assert.Equal("GameScene", SceneManager.GetActiveScene().name);
        Play("click Settings changeScene");
        Assert.Equal("StartMenuScene", SceneManager.GetActiveScene().name);
        Play("click Settings changeScene");
        Assert.Equal("GameScene", SceneManager.GetActiveScene().name);
        Play("click GameManager quitGame");
        Assert.True(Engine.quit);
    }

    [Fact]
    public void PresetsSetSlidersAndCustomValuesComeBack()
    {
        Program.Load("StartMenuScene");
        Play("key Escape");
        // The trailing "\n" checks that the list ends at "Schwer", with no "Individuell" option.
        Assert.Contains("PresetsDropdown: Normal of Einfach, Normal, Schwer\n", Program.Screen());
        Play("set PresetsDropdown Einfach");
        Assert.Equal(new[] { 0f, 0f, 4f }, Prefs("speed", "spawnrate", "maxHp"));
        Play("set PresetsDropdown Schwer");
        Assert.Equal(new[] { 100f, 100f, 0f }, Prefs("speed", "spawnrate", "maxHp"));
        Play("set SpeedSlider 30");
        // A slider value that matches no preset adds "Individuell" and selects it; setting the
        // preset's value again removes it.
        Assert.Contains("PresetsDropdown: Individuell of Einfach, Normal, Schwer, Individuell", Program.Screen());
        Play("set SpeedSlider 100");
        Assert.Contains("PresetsDropdown: Schwer of Einfach, Normal, Schwer\n", Program.Screen());

        // The custom value must survive a scene change through the prefs: after startGame the new
        // scene's slider shows 30 and the dropdown "Individuell".
        Play("set SpeedSlider 30", "click GameManager startGame", "key Escape");
        Assert.Contains("SpeedSlider: 30", Program.Screen());
        Assert.Contains("PresetsDropdown: Individuell", Program.Screen());
    }

    [Fact]
    public void SlidersSaveAndVolumeReachesEveryPlayer()
    {
        Program.Load("GameScene");
        Play("key Escape", "set VolumeSlider 0.25", "set SpeedSlider 10", "set HpSlider 3");
        Assert.Equal(new[] { 0.25f, 10f, 3f }, Prefs("volume", "speed", "maxHp"));
        TowerScript tower = GameObject.Find("Tower").GetComponent<TowerScript>();
        Assert.All(new[] { Manager().musikplayer, tower.zapplayer, tower.beepplayer }, player => Assert.Equal(0.25f, player.volume));

        // Reload builds the scene again, so the new audio players must read the volume from the
        // prefs once more.
        Play("click GameManager Reload");
        tower = GameObject.Find("Tower").GetComponent<TowerScript>();
        Assert.All(new[] { Manager().musikplayer, tower.zapplayer, tower.beepplayer }, player => Assert.Equal(0.25f, player.volume));
    }

    [Fact]
    public void PauseStopsTimeAndIgnoresMorse()
    {
        Program.Load("GameScene");
        Play("key Escape");
        Assert.True(Shown("PauseMenu"));
        Assert.False(Shown("PauseButton"));
        Assert.Equal(0, Time.timeScale);
        // Time scale 0 makes deltaTime 0 in every frame, so the letter's y must not change during
        // the 25 frames of "wait 0.5".
        float y = Letters()[0].transform.position.y;
        Play("key W", "wait 0.5");
        Assert.Equal("", TowerScript.inputText + Text("LetterDisplay"));
        Assert.Equal(y, Letters()[0].transform.position.y);

        // The click runs first and time restarts, so the W press in the following frame is read
        // and shows ".".
        Play("click Settings toogleSettings", "key W");
        Assert.False(Shown("PauseMenu"));
        Assert.True(Shown("PauseButton"));
        Assert.Equal(1, Time.timeScale);
        Assert.Equal(".", Text("InputDisplay"));
    }

    [Fact]
    public void CheatsheetTakesThePauseMenusPlace()
    {
        Program.Load("GameScene");
        Play("key Escape", "click Settings toggleCheatsheet");
        Assert.True(Shown("Cheatsheet"));
        Assert.False(Shown("PauseMenu"));
        Play("click Settings toggleCheatsheet");
        Assert.False(Shown("Cheatsheet"));
        Assert.True(Shown("PauseMenu"));
    }

    [Fact]
    public void LettersSpawnAndFallFromTheirSettingsAndGoOutOfView()
    {
        // Set before Load so that the new scene's scripts find these values when they start.
        PlayerPrefs.SetFloat("speed", 100);
        PlayerPrefs.SetFloat("spawnrate", 0);
        Program.Load("GameScene");
        LetterMonsterScript letter = Letters().Single();
        Assert.Equal(letter.letter, letter.GetComponent<SpriteRenderer>().sprite.name);
        // With the wall off, the letter is not caught at y = -3 and can fall out of the camera's
        // view.
        GameObject.Find("Wall").SetActive(false);
        Play("wait 1");
        // After one second of frames the letter must have fallen 5.2, from the spawner's y of 4.5
        // to -0.7, checked to two decimals.
        Assert.Equal(4.5f - 5.2f, letter.transform.position.y, 2);
        Play("wait 1");
        // One more second takes it to about -5.9, below the camera's half height of 5, and the
        // letter must be gone.
        Assert.Empty(Letters());
        Play("wait 3.1");
        // With spawnrate 0, no new letter has appeared after 5.1 seconds in total, but one has
        // after 5.3. HP stays 5/5 because the wall is off.
        Assert.Empty(Letters());
        Play("wait 0.2");
        Assert.Single(Letters());
        Assert.Equal("5/5", Text("HpDisplay"));
    }

    [Fact]
    public void KeyedLetterDestroysEveryCopyAndScores()
    {
        // Half a second at spawnrate 100 gives several letters. Spawnrate 0 is set before keying
        // to slow any further spawning.
        PlayerPrefs.SetFloat("spawnrate", 100);
        Program.Load("GameScene");
        Play("wait 0.5");
        PlayerPrefs.SetFloat("spawnrate", 0);
        LetterMonsterScript[] letters = Letters();
        string keyed = letters[0].letter;
        // Gives the second letter the first letter's value, so one keyed code must destroy both.
        letters[1].setLetter(new object[] { keyed, null });
        Key(Code(letters[0]));
        // After 0.3 seconds without a key the code is not yet decoded; after 0.5 seconds it is.
        Play("wait 0.3");
        Assert.Equal("", Text("LetterDisplay"));
        Play("wait 0.2");
        Assert.Equal(keyed, Text("LetterDisplay"));
        // The score rises by one for each letter destroyed.
        Assert.Equal(letters.Count(l => l.letter == keyed), Manager().score);
        Assert.All(letters, l => Assert.Equal(l.letter != keyed, Letters().Contains(l)));
        Assert.True(GameObject.Find("Tower").GetComponent<Light>().range > 0);
        Assert.Contains("zap plays", output.ToString());
        Assert.Contains("pop plays", output.ToString());
    }

    [Fact]
    public void MorseTableUnknownCodesAndFlush()
    {
        // maxHp 4 is the infinite setting (the "∞" case in WallCostsHpAndEachHpSettingApplies), so
        // letters reaching the wall cannot end this long test.
        PlayerPrefs.SetFloat("maxHp", 4);
        Program.Load("GameScene");
        for (int i = 0; i < morse.Length; i++)
        {
            Key(morse[i]);
            Play("wait 0.5");
            Assert.Equal(((char)('A' + i)).ToString(), Text("LetterDisplay"));
        }
        int score = Manager().score;
        // "..--" is not in the table, so nothing is shown and the score stays the same.
        Key("..--");
        Play("wait 0.5");
        Assert.Equal("", Text("LetterDisplay"));
        Assert.Equal(score, Manager().score);

        // Five dots still show after one frame, but a sixth symbol clears both the display and
        // inputText.
        Key(".....");
        Play("wait 0.02");
        Assert.Equal(".....", Text("InputDisplay"));
        Play("key W", "wait 0.02");
        Assert.Equal("", Text("InputDisplay"));
        Assert.Equal("", TowerScript.inputText);
    }

    [Fact]
    public void MouseKeysDotsAndDashesWithTheBeep()
    {
        Program.Load("GameScene");
        // A press held through "wait 0.16" counts as a dot, and one held through "wait 0.2" counts
        // as a dash.
        Play("mouse down", "wait 0.16", "mouse up");
        Assert.Equal(".", Text("InputDisplay"));
        Play("mouse down", "wait 0.2", "mouse up");
        Assert.Equal(".-", Text("InputDisplay"));
        Assert.Contains("beep plays", output.ToString());
        Play("wait 0.5");
        Assert.Equal("A", Text("LetterDisplay"));
    }

    [Fact]
    public void WallCostsHpAndEachHpSettingApplies()
    {
        Program.Load("GameScene");
        Assert.Equal("5/5", Text("HpDisplay"));
        // With default settings the first letter reaches the wall within 3.2 seconds and costs one
        // HP.
        Play("wait 3.2");
        Assert.Equal("4/5", Text("HpDisplay"));
        Play("key Escape");
        // HpSlider values 0 to 4 give a maximum HP of 1, 3, 5 and 9, and then infinite HP shown as
        // "∞".
        Assert.Equal(new[] { "1/1", "3/3", "5/5", "9/9", "∞" }, Enumerable.Range(0, 5).Select(i =>
        {
            Play("set HpSlider " + i);
            return Text("HpDisplay");
        }));
        Play("key Escape", "wait 3");
        // Splitting on the phrase and subtracting one counts its occurrences: the two wall hits so
        // far, the second within these 3 seconds, costs no HP at "∞", and the game keeps running.
        Assert.Equal(2, output.ToString().Split("hit the wall").Length - 1);
        Assert.Equal("∞", Text("HpDisplay"));
        Assert.Equal(1, Time.timeScale);
    }

    [Fact]
    public void GameOverShowsTheScoreAndReloadRestarts()
    {
        // maxHp 0 means one HP, so the first letter to reach the wall ends the game.
        PlayerPrefs.SetFloat("maxHp", 0);
        Program.Load("GameScene");
        Key(Code(Letters()[0]));
        // 0.5 seconds for the keyed letter to be decoded and scored, then 6 seconds for another
        // letter to reach the wall.
        Play("wait 0.5", "wait 6");
        Assert.Equal(0, Time.timeScale);
        Assert.Equal("Score: 1", Text("ScoreText"));
        // After game over, Escape and Morse keys change neither the time scale nor the input.
        Play("key Escape", "key W", "wait 0.5");
        Assert.Equal(0, Time.timeScale);
        Assert.Equal("", Text("InputDisplay"));

        // Reload must reset the score and time scale and hide the game-over canvas.
        Play("click GameManager Reload");
        Assert.Equal(0, Manager().score);
        Assert.Equal(1, Time.timeScale);
        Assert.False(Shown("GameOverCanvas"));
    }
}
