using System.IO;
using System.Runtime.Serialization;
using UnityEngine;

/// <summary>
/// Persistent game state shared by every scene: lives, score and level of the game in progress,
/// and the music setting and high score kept in the saved GameData record.
/// </summary>
public class GameController : MonoBehaviour
{
    public static GameController instance = null;

    public bool isMusicOn;
    public bool isGameStartedInMainMenu;

    public int currentLives;
    public int currentScore;
    public int highScore;
    // Level scenes are named "Level " plus this number.
    public int currentLevel = 1;

    private static readonly DataContractSerializer serializer = new DataContractSerializer(typeof(GameData));
    private GameData data;

    void Awake()
    {
        CreateInstance();
    }

    /// <summary>
    /// Keeps the first copy across scene loads; copies in later scenes destroy themselves so the
    /// saved state is not loaded again.
    /// </summary>
    void CreateInstance()
    {
        if (instance != null)
        {
            Destroy(gameObject);
        }
        else
        {
            instance = this;
            DontDestroyOnLoad(gameObject);
            InitializeGameVariables();
        }
    }

    void InitializeGameVariables()
    {
        if (File.Exists(SavePath()))
        {
            using (FileStream file = File.OpenRead(SavePath()))
            {
                data = (GameData)serializer.ReadObject(file);
            }
            isMusicOn = data.GetIsMusicOn();
            highScore = data.GetHighScore();
        }
        else
        {
            // No save yet, so this is the first launch: music on and no high score.
            data = new GameData();
            data.SetIsGameStartedFirstTIme(true);
            isMusicOn = true;
            highScore = 0;
            Save();
        }
    }

    public void Save()
    {
        data.SetIsMusicOn(isMusicOn);
        data.SetHighScore(highScore);
        using (FileStream file = File.Create(SavePath()))
        {
            serializer.WriteObject(file, data);
        }
    }

    string SavePath()
    {
        return Path.Combine(Application.persistentDataPath, "GameData.dat");
    }
}
