/*
 * Runs the game without a window: Main loads the start menu, then reads one command per console
 * line, passes it to Run and prints Screen's text after it, until input ends or Application.Quit
 * sets Engine.quit. Run turns a command into stub input, a slider or dropdown change, or a
 * SendMessage call. It then advances the shared Engine by frames of 0.02 seconds, so all timing is
 * counted in whole frames. Screen reports only active objects, one line for each object that has
 * state worth showing.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Text;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

/// <summary>
/// Does the engine's part: loads the start menu, turns each typed command into the player's input and
/// frames of 0.02 seconds, and prints the screen after it.
/// </summary>
public static class Program
{
    /// <summary>
    /// Objects with these names get " shown" on their screen line even when they carry no other
    /// state, so whether they are active can be seen.
    /// </summary>
    static readonly string[] panels = { "PauseMenu", "Cheatsheet", "GameOverCanvas", "PauseButton" };

    public static void Main()
    {
        Load("StartMenuScene");
        Console.Write(Screen());
        string command;
        while (!Engine.quit && (command = Console.ReadLine()) != null)
        {
            Run(command);
            Console.Write(Screen());
        }
    }

    public static void Load(string scene)
    {
        // Set to the invariant culture so that float.TryParse in Run and the number text in Screen
        // use '.' whatever the machine's settings are.
        CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
        Scenes.Register();
        SceneManager.LoadScene(scene);
        // LoadScene only marks the scene as pending. The first zero-length frame builds the scene
        // at its end, and the second calls Start and Update on its scripts without moving time.
        Engine.Frame(0);
        Engine.Frame(0);
    }

    public static void Run(string command)
    {
        // Three empty words are appended so that words[1] and words[2] always exist. For example,
        // "wait" becomes {"wait", "", "", ""}, fails the float parse and ends as "Unknown
        // command".
        string[] words = command.Split(' ', StringSplitOptions.RemoveEmptyEntries).Concat(new[] { "", "", "" }).ToArray();
        // Looked up for every command, so for "key W" or "wait 0.5" the code searches for an
        // object named "W" or "0.5" and normally finds none.
        GameObject target = GameObject.Find(words[1]);
        TMP_Dropdown dropdown = target?.GetComponent<TMP_Dropdown>();
        float frames = 1;
        // "key Mouse0" falls through to "Unknown command"; the mouse button is pressed only
        // through "mouse down".
        if (words[0] == "key" && Enum.TryParse(words[1], out KeyCode key) && key != KeyCode.Mouse0)
        {
            // The key counts as down only in the next frame, because Engine.Frame clears Input at
            // its end.
            Input.Press(key);
        }
        else if (words[0] == "mouse" && words[1] == "down")
        {
            Input.Press(KeyCode.Mouse0);
        }
        else if (words[0] == "mouse" && words[1] == "up")
        {
            Input.Release(KeyCode.Mouse0);
        }
        else if (words[0] == "wait" && float.TryParse(words[1], out float seconds))
        {
            // Rounded to whole frames: "wait 0.5" gives 25 frames, "wait 0.16" gives 8, and "wait
            // 0.005" gives 0, so no frame runs.
            frames = MathF.Round(seconds / 0.02f);
        }
        else if ((words[0] == "click" || words[0] == "set") && target == null)
        {
            // A click or set on a missing object returns before any frame, so no time passes.
            Console.WriteLine("There is no " + words[1] + " on the screen.");
            return;
        }
        else if (words[0] == "click" && words[2] != "")
        {
            // The third word is the method name, for example "click GameManager startGame". A
            // click with no third word reaches "Unknown command".
            target.SendMessage(words[2]);
        }
        else if (words[0] == "set" && target.GetComponent<Slider>() != null && float.TryParse(words[2], out float value))
        {
            // The slider raises onValueChanged only when the new value differs from the current
            // one.
            target.GetComponent<Slider>().value = value;
        }
        else if (words[0] == "set" && dropdown?.options.Contains(words[2]) == true)
        {
            // The option is chosen by its text, so "set PresetsDropdown Schwer" selects the index
            // of "Schwer".
            dropdown.value = dropdown.options.IndexOf(words[2]);
        }
        else
        {
            Console.WriteLine("Unknown command: " + command);
            return;
        }
        // Every command other than wait runs one frame, so Update sees a key press in exactly that
        // frame.
        for (int i = 0; i < frames; i++)
        {
            Engine.Frame(0.02f);
        }
        if (words[0] == "click")
        {
            // A scene that the click loaded starts before the screen is drawn.
            Engine.Frame(0);
        }
    }

    public static string Screen()
    {
        StringBuilder screen = new StringBuilder("== " + SceneManager.GetActiveScene().name + "\n");
        foreach (GameObject shown in Engine.active())
        {
            string line = panels.Contains(shown.name) ? " shown" : "";
            if (shown.GetComponent<TMP_Text>() is TMP_Text text)
            {
                line += " \"" + text.text + "\"";
            }
            if (shown.GetComponent<Slider>() is Slider slider)
            {
                line += " " + slider.value;
            }
            if (shown.GetComponent<TMP_Dropdown>() is TMP_Dropdown dropdown)
            {
                // ElementAtOrDefault gives null for an index outside the options, for example when
                // there are none, and null prints as nothing before " of ".
                line += " " + dropdown.options.ElementAtOrDefault(dropdown.value) + " of " + string.Join(", ", dropdown.options);
            }
            if (shown.GetComponent<LetterMonsterScript>() is LetterMonsterScript letter)
            {
                line += " " + letter.letter + " at (" + letter.transform.position.x.ToString("0.00") + ", " + letter.transform.position.y.ToString("0.00") + ")";
            }
            if (shown.GetComponent<Light>() is Light halo)
            {
                line += " halo range " + halo.range.ToString("0.#");
            }
            if (shown.GetComponent<GameManagerScript>() is GameManagerScript manager)
            {
                line += " score " + manager.score + ", time scale " + Time.timeScale;
            }
            // Objects that match none of the checks above and are not in panels are left off the
            // screen.
            if (line != "")
            {
                screen.AppendLine(shown.name + ":" + line);
            }
        }
        return screen.ToString();
    }
}
