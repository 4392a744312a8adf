/*
 * The console start: does the engine's host part through the engine stand-in. It builds the
 * scenes, runs the frames, takes one typed command a line and prints the screen after each.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public static class Program
{
    static readonly Dictionary<string, KeyCode> keys = new Dictionary<string, KeyCode>
    {
        { "left", KeyCode.LeftArrow }, { "right", KeyCode.RightArrow }, { "up", KeyCode.UpArrow },
        { "down", KeyCode.DownArrow }, { "escape", KeyCode.Escape }
    };

    static readonly Dictionary<string, Vector2> swipes = new Dictionary<string, Vector2>
    {
        { "left", Vector2.left }, { "right", Vector2.right }, { "up", Vector2.up }, { "down", Vector2.down }
    };

    /// <summary>
    /// The optional argument names the platform the run plays: WindowsPlayer, Android or
    /// IPhonePlayer.
    /// </summary>
    public static void Main(string[] args)
    {
        Application.platform = args.Length > 0 ? Enum.Parse<RuntimePlatform>(args[0]) : RuntimePlatform.WindowsPlayer;
        Scenes.Start();
        Engine.Frame();
        Console.WriteLine(Screen());
        string command;
        while (!Engine.quitCalled && (command = Console.ReadLine()) != null)
        {
            Run(command);
            Console.WriteLine(Screen());
        }
    }

    /// <summary>
    /// left, right, up, down, escape: that key for one frame; swipe DIRECTION: a drag a fifth of
    /// the screen long; click NAME: the active button of that name; wait SECONDS: game time at 60
    /// frames a second.
    /// </summary>
    public static void Run(string command)
    {
        string[] words = command.Trim().Split(' ', 2);
        string argument = words.Length > 1 ? words[1].Trim() : "";
        int scene = SceneManager.GetActiveScene().buildIndex;
        if (keys.ContainsKey(words[0]))
        {
            Engine.PressKey(keys[words[0]]);
            Engine.Frame();
        }
        else if (words[0] == "swipe" && swipes.ContainsKey(argument))
        {
            Engine.PutTouches(new Touch { phase = TouchPhase.Began });
            Engine.Frame();
            Engine.PutTouches(new Touch { phase = TouchPhase.Ended, position = swipes[argument] * (UnityEngine.Screen.height / 5f) });
            Engine.Frame();
        }
        else if (words[0] == "click" && GameObject.Find(argument)?.GetComponent<Button>() != null)
        {
            GameObject.Find(argument).GetComponent<Button>().onClick.Invoke();
            Engine.Frame();
        }
        else if (words[0] == "wait" && float.TryParse(argument, NumberStyles.Float, CultureInfo.InvariantCulture, out float seconds))
        {
            for (int frame = 0; frame < Math.Round(seconds / Engine.frameTime); frame++)
            {
                Engine.Frame();
            }
        }
        else
        {
            Console.WriteLine("unknown command: " + command);
        }
        if (SceneManager.GetActiveScene().buildIndex != scene)
        {
            // A loaded scene is shown once its objects have started, as the engine draws it.
            Engine.Frame();
        }
    }

    /// <summary>
    /// The active scene, the active UI objects with the text they show, and in a level the maze,
    /// each visible sprite drawn by the first letter of its animator controller or its sprite.
    /// </summary>
    public static string Screen()
    {
        int scene = SceneManager.GetActiveScene().buildIndex;
        char[][] maze = Scenes.layout.Select((row, r) => row.Select((cell, c) => Scenes.IsOpen(c, r) ? ' ' : '#').ToArray()).ToArray();
        List<string> ui = new List<string>();
        foreach (GameObject gameObject in UnityEngine.Object.FindObjectsOfType(typeof(GameObject)))
        {
            Text text = gameObject.GetComponent<Text>();
            if (text != null || gameObject.GetComponent<Image>() != null || gameObject.GetComponent<Button>() != null)
            {
                ui.Add(text != null && text.enabled ? gameObject.name + " \"" + text.text + "\"" : gameObject.name);
            }
            SpriteRenderer sprite = gameObject.GetComponent<SpriteRenderer>();
            Animator animator = gameObject.GetComponent<Animator>();
            int row = Scenes.layout.Length - Mathf.RoundToInt(gameObject.transform.position.y);
            int column = Mathf.RoundToInt(gameObject.transform.position.x) - 1;
            if (sprite != null && sprite.enabled && sprite.sprite != null && row >= 0 && row < maze.Length && column >= 0 && column < maze[row].Length)
            {
                bool animated = animator != null && animator.enabled && animator.runtimeAnimatorController != null;
                maze[row][column] = (animated ? animator.runtimeAnimatorController.name : sprite.sprite.name)[0];
            }
        }
        string screen = "== " + Scenes.names[scene] + " ==\n";
        if (scene > 0)
        {
            screen += string.Join("\n", maze.Select(row => new string(row))) + "\n";
        }
        return screen + "ui: " + string.Join(" | ", ui);
    }
}
