// Stands in for the Unity player: loads the main menu, then takes one user action a line from
// standard input (a button press, a swipe over the tiles, a key), runs the frame that follows it and
// prints the screen. The end of input ends the program.
using System;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public static class Program
{
    public static void Main()
    {
        Scenes.Register();
        SceneManager.LoadScene(0);
        Act("");
        PrintScreen();
        string line;
        while ((line = Console.ReadLine()) != null)
        {
            if (Act(line.Trim()))
            {
                PrintScreen();
            }
        }
    }

    /// <summary>
    /// Gives one action as the player would, then runs a frame. Returns false, after saying so, for
    /// a line that names nothing it knows.
    /// </summary>
    public static bool Act(string line)
    {
        string[] words = line.Split(' ', 2);
        switch (words[0])
        {
            case "":
                break;
            case "swipe":
                EventTrigger[] tiles = line.Split(' ').Skip(1).Select(t => GameObject.Find(t)?.GetComponentInChildren<EventTrigger>()).ToArray();
                if (tiles.Length == 0 || tiles.Contains(null))
                {
                    return Unknown(line);
                }
                Input.touches = new Touch[1];
                tiles[0].OnPointerDown(new BaseEventData());
                Frame();
                foreach (EventTrigger tile in tiles.Skip(1))
                {
                    tile.OnPointerEnter(new BaseEventData());
                    Frame();
                }
                Input.touches = new Touch[0];
                break;
            case "key":
                if (words.Length < 2 || !Enum.TryParse(words[1], out KeyCode key))
                {
                    return Unknown(line);
                }
                Input.heldKeys.Add(key);
                break;
            default:
                if (!Press(words[0], words.Skip(1).ToArray()))
                {
                    return Unknown(line);
                }
                break;
        }
        Frame();
        return true;
    }

    /// <summary>
    /// Calls the button's method on the loaded scene's component or a kept one that has it. An
    /// exception from it is logged, as the engine does.
    /// </summary>
    private static bool Press(string method, object[] arguments)
    {
        foreach (MonoBehaviour behaviour in UnityEngine.Object.FindObjectsOfType<MonoBehaviour>())
        {
            MethodInfo button = behaviour.GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.Public);
            if (button != null && button.GetParameters().Length == arguments.Length)
            {
                try
                {
                    button.Invoke(behaviour, arguments);
                }
                catch (TargetInvocationException e)
                {
                    UnityEngine.Debug.Log(e.InnerException);
                }
                return true;
            }
        }
        return false;
    }

    private static bool Unknown(string line)
    {
        Console.WriteLine("Nothing here answers to: " + line);
        return false;
    }

    /// <summary>Keys are held for one frame. A loaded scene also gets its first frame.</summary>
    private static void Frame()
    {
        bool loaded = Player.Frame();
        Input.heldKeys.Clear();
        if (loaded)
        {
            Player.Frame();
        }
    }

    private static void PrintScreen()
    {
        Console.WriteLine("--- scene " + SceneManager.GetActiveScene().buildIndex);
        foreach (Text text in UnityEngine.Object.FindObjectsOfType<Text>().Where(t => InGrid(t.transform) == null))
        {
            string color = text.color == Color.white ? "" : text.color == Color.red ? " (red)" : text.color == Color.yellow ? " (yellow)" : " (" + text.color + ")";
            Console.WriteLine(text.name + ": " + text.text + color);
        }
        foreach (GridLayoutGroup grid in UnityEngine.Object.FindObjectsOfType<GridLayoutGroup>())
        {
            string[] cells = grid.transform.Cast<Transform>().Select(Cell).ToArray();
            int columns = grid.constraintCount > 0 ? grid.constraintCount : cells.Length;
            for (int row = 0; row < cells.Length; row += columns)
            {
                Console.WriteLine((row == 0 ? grid.name + ":" : "").PadRight(13) + string.Concat(cells.Skip(row).Take(columns)));
            }
        }
    }

    /// <summary>A tile showing green_panel is marked with brackets.</summary>
    private static string Cell(Transform cell)
    {
        string text = cell.GetComponentInChildren<Text>().text;
        return cell.GetComponent<Image>()?.sprite?.name == "green_panel" ? "[" + text + "]" : " " + text + " ";
    }

    private static GridLayoutGroup InGrid(Transform transform)
    {
        return transform == null ? null : transform.GetComponent<GridLayoutGroup>() ?? InGrid(transform.parent);
    }
}
