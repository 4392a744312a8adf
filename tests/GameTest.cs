/*
 * Each test starts from a cleared world with its own save folder and plays the example's scenes
 * through the example's commands, reading the game's state and the lines the stand-ins print. The
 * ads-config service is a small server on 127.0.0.1 that the game reaches by the proxy setting.
 */
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Text;
using System.Threading;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public abstract class GameTest : IDisposable
{
    /// <summary>
    /// The body the ads-config service answers; null closes the connection without an answer.
    /// </summary>
    protected static string adsReply;

    protected readonly StringWriter output = new StringWriter();
    readonly string saveFolder = Directory.CreateTempSubdirectory().FullName;

    static GameTest()
    {
        TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
        listener.Start();
        Environment.SetEnvironmentVariable("http_proxy", "http://127.0.0.1:" + ((IPEndPoint)listener.LocalEndpoint).Port);
        Environment.SetEnvironmentVariable("no_proxy", null);
        new Thread(() =>
        {
            while (true)
            {
                using (TcpClient client = listener.AcceptTcpClient())
                {
                    StreamReader request = new StreamReader(client.GetStream());
                    while (!string.IsNullOrEmpty(request.ReadLine()))
                    {
                    }
                    string body = adsReply;
                    if (body != null)
                    {
                        string response = "HTTP/1.1 200 OK\r\nConnection: close\r\nContent-Length: " + Encoding.UTF8.GetByteCount(body) + "\r\n\r\n" + body;
                        client.GetStream().Write(Encoding.UTF8.GetBytes(response));
                    }
                }
            }
        }) { IsBackground = true }.Start();
    }

    protected GameTest()
    {
        Environment.SetEnvironmentVariable("PERSISTENT_DATA_PATH", saveFolder);
        Console.SetOut(output);
        Console.SetError(output);
        adsReply = null;
        DataManager.AdsPriority = 10;
    }

    /// <summary>
    /// Starts the game as the example does, on the given platform.
    /// </summary>
    protected void Launch(RuntimePlatform platform = RuntimePlatform.WindowsPlayer)
    {
        Engine.Clear();
        Application.platform = platform;
        Scenes.Start();
        Engine.Frame();
    }

    protected static void Run(params string[] commands)
    {
        foreach (string command in commands)
        {
            Program.Run(command);
        }
    }

    /// <summary>
    /// From the menu into a level whose intro is over.
    /// </summary>
    protected void Play(RuntimePlatform platform = RuntimePlatform.WindowsPlayer)
    {
        Launch(platform);
        Run("click Start", "wait 3.5");
    }

    /// <summary>
    /// Runs frames until the player arrives on the node of that cell, for at most ten seconds.
    /// </summary>
    protected static void Until(Vector2 cell)
    {
        // Exact: arriving snaps onto the node, where a near miss of the tolerant == does not.
        for (int frame = 0; frame < 600 && (Position(Player).x != cell.x || Position(Player).y != cell.y); frame++)
        {
            Engine.Frame();
        }
    }

    /// <summary>
    /// Stops the player on the ghost's cell and runs the frame in which the ghost meets it.
    /// </summary>
    protected static void Meet(EnemyController ghost)
    {
        Player.GetComponent<PlayerController>().canMove = false;
        Player.transform.position = ghost.transform.position;
        Engine.Frame();
    }

    /// <summary>
    /// Stops the player on a wall cell where no ghost can touch it.
    /// </summary>
    protected static void Park(Vector2 cell)
    {
        Player.GetComponent<PlayerController>().canMove = false;
        Player.transform.position = cell;
    }

    protected static GameObject Player { get { return GameObject.Find("Player"); } }

    protected static EnemyController Ghost(string color)
    {
        return GameObject.Find(color + " Enemy").GetComponent<EnemyController>();
    }

    protected static Vector2 Position(GameObject gameObject)
    {
        return gameObject.transform.position;
    }

    protected static AudioSource Music { get { return MusicController.instance.audioSource; } }

    /// <summary>
    /// Reads a private field or calls a private method of a script.
    /// </summary>
    protected static object Private(object script, string name, params object[] arguments)
    {
        const BindingFlags flags = BindingFlags.Instance | BindingFlags.NonPublic;
        FieldInfo field = script.GetType().GetField(name, flags);
        return field != null ? field.GetValue(script) : script.GetType().GetMethod(name, flags).Invoke(script, arguments);
    }

    public void Dispose()
    {
        Engine.Clear();
        Console.SetOut(new StreamWriter(Console.OpenStandardOutput()) { AutoFlush = true });
        Console.SetError(new StreamWriter(Console.OpenStandardError()) { AutoFlush = true });
        Directory.Delete(saveFolder, true);
    }
}
