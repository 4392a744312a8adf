/*
 * Stand-in of the game engine: time, input, screen, application, log, web requests and JSON. The
 * host chooses the platform and the screen height and gives keys and touches through Engine.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using Newtonsoft.Json;

namespace UnityEngine
{
    public static class Time
    {
        public static float timeScale = 1f;

        public static float deltaTime { get { return Engine.frameTime * timeScale; } }
    }

    public enum KeyCode
    {
        Escape,
        LeftArrow,
        RightArrow,
        UpArrow,
        DownArrow
    }

    public enum TouchPhase
    {
        Began,
        Moved,
        Ended
    }

    public struct Touch
    {
        public TouchPhase phase;
        public Vector2 position;
    }

    /// <summary>
    /// Keys and touches last for the one frame the host gives them.
    /// </summary>
    public static class Input
    {
        internal static HashSet<KeyCode> keys = new HashSet<KeyCode>();
        internal static Touch[] touches = new Touch[0];

        public static int touchCount { get { return touches.Length; } }

        public static bool GetKeyDown(KeyCode key)
        {
            return keys.Contains(key);
        }

        public static Touch GetTouch(int index)
        {
            return touches[index];
        }
    }

    public static class Screen
    {
        public static int height { get; set; } = 1000;
    }

    public enum RuntimePlatform
    {
        WindowsPlayer,
        Android,
        IPhonePlayer
    }

    public static class Application
    {
        public static RuntimePlatform platform { get; set; } = RuntimePlatform.WindowsPlayer;

        /// <summary>
        /// The folder named by PERSISTENT_DATA_PATH, else one under the user's local data.
        /// </summary>
        public static string persistentDataPath
        {
            get
            {
                string path = Environment.GetEnvironmentVariable("PERSISTENT_DATA_PATH")
                    ?? Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "maze-game");
                Directory.CreateDirectory(path);
                return path;
            }
        }

        public static void Quit()
        {
            Engine.quitCalled = true;
        }
    }

    public static class Debug
    {
        public static void Log(object message)
        {
            Console.WriteLine(message);
        }
    }

    /// <summary>
    /// A real HTTP GET through the usual proxy setting. It is done when the constructor returns,
    /// so a coroutine that yields it goes on in the next frame.
    /// </summary>
    public class WWW
    {
        static readonly HttpClient client = new HttpClient { Timeout = TimeSpan.FromSeconds(5) };

        public string text = "";

        public WWW(string url)
        {
            try
            {
                text = client.GetStringAsync(url).GetAwaiter().GetResult();
            }
            catch (Exception)
            {
                // A failed request leaves the body empty, as in the engine.
            }
        }
    }

    public static class JsonUtility
    {
        public static T FromJson<T>(string json)
        {
            return JsonConvert.DeserializeObject<T>(json);
        }
    }
}
