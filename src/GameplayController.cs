/*
 * Runs one maze level. It registers itself as the static instance and stores scene objects in a
 * 28×36 grid while counting coins. It then drives the ready, play, eat, death, pause and
 * level-complete phases through chains of coroutines. Score, lives, level and high score are read
 * from and written back to GameController.instance so they carry across scene loads. Each frame it
 * copies the score to the UI and checks whether every coin has been collected. Movement is
 * switched through the player's and enemies' canMove flags, and the private phase flags decide
 * which entry point may act next.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class GameplayController : MonoBehaviour
{

    // The actual Instance 
    public static GameplayController instance;
    // A static variable already initialize with the size of our maze x and y
    public static int width = 28, height = 36;

    // variable size of an array of GameObject
    public GameObject[,] grid = new GameObject[width, height];
    // An object for toggling gamePause
    public GameObject pausePanel;

    /// <summary>
    /// Set once per scene in InitializeGrid, from objects whose Coins component marks a silver or
    /// gold coin.
    /// </summary>
    public int totalCoins = 0;
    /// <summary>
    /// Compared with totalCoins on every frame in CheckCoins, and the level completes when the two
    /// are equal. If both are 0, for example in a scene with no marked coins, completion starts on
    /// the first Update.
    /// </summary>
    public int coins;

    // score for calculating what to display to the current score text
    [HideInInspector]
    public int scoreCounter = 0;
    // index for iteration on getting the enemies score

    [HideInInspector]
    public int counter = 0;
    // Total score
    public int score;
    // High Score
    public int highScore;

    // Total lives
    public int maxLive;

    // A readyText for UI of Start Game and Pausing 
    public Text readyText;
    // HighScore Text
    public Text highscoreText;
    // score text
    public Text enemyScoreText;
    public Text scoreText;
    public Text blinkingScore;

    /// <summary>
    /// The life-display loops index this from 0 to maxLive − 1, so it needs at least maxLive
    /// entries. Icon i is shown while lives &gt; i.
    /// </summary>
    public Image[] liveSprites;

    // Boolean value if the game isProgress
    private bool gameInProgress = false;
    // Boolean value if the game isPause
    private bool gameInPause = false;
    // Boolean value if the player died
    private bool isDied = false;
    // Boolean value if an enemy is being consumed
    private bool isStartEat = false;
    // a boolean to check if the Instance is new highscore
    private bool newHighscore = false;
    // Boolean value if the level completion has already started
    private bool isLevelComplete = false;

    // Total Lives that display in the sprites
    private int lives;

    // Awake Method that initializes first the Instance
    void Awake()
    {
        // Done in Awake so the static reference exists before any other script's Start can reach
        // it.
        CreateInstance();
    }

    // Start Method that initializes many variables
    void Start()
    {

        // Grid, coin count, lives and score text are set up before StartGame freezes the actors
        // and begins the ready countdown.
        InitializeGameplayVariables();
        StartGame();
    }

    // Update Method that handles the checking of life and score list
    void Update()
    {
        UpdateGameplay();
    }

    void UpdateGameplay()
    {
        // This method handles the updating and checking of player's score

        if (GameController.instance != null)
        {
            score = GameController.instance.currentScore;
            scoreText.text = score.ToString("N0");
            // The test uses >=, so the high score is copied and Save is called on every frame the
            // current score ties or leads it, not only on the frame a record is first reached.
            if (GameController.instance.currentScore >= GameController.instance.highScore)
            {
                GameController.instance.highScore = score;
                highScore = GameController.instance.highScore;
                highscoreText.text = highScore.ToString("N0");
                GameController.instance.Save();
            }

        }
        // Runs even when GameController.instance is null, so levels still complete without it.
        CheckCoins();
    }


    // This method is checking the Instance if it null next is assigns to be the actual
    void CreateInstance()
    {
        // When a new scene loads, the previous scene's controller has been destroyed, and Unity's
        // overloaded == reports it as null, so the new controller takes over. A second controller
        // in the same scene leaves the reference unchanged.
        if (instance == null)
        {
            // assign it the actual instance
            instance = this;

        }
    }

    void InitializeGameplayVariables()
    {
        InitializeGrid();

        if (GameController.instance != null)
        {
            // A run begun from the main menu resets score to 0 and level to 1 and grants maxLive −
            // 1 lives; for example, maxLive 3 gives lives 2. The flag is then cleared, so later
            // level scenes take the else branch and carry lives and score over.
            if (GameController.instance.isGameStartedInMainMenu)
            {
                lives = maxLive - 1;
                GameController.instance.currentLives = lives;
                GameController.instance.currentScore = 0;
                GameController.instance.currentLevel = 1;
                score = GameController.instance.currentScore;
                highScore = GameController.instance.highScore;
                scoreText.text = score.ToString("N0");
                highscoreText.text = highScore.ToString("N0");
                GameController.instance.isGameStartedInMainMenu = false;
            }
            else
            {
                lives = GameController.instance.currentLives;
                score = GameController.instance.currentScore;
                highScore = GameController.instance.highScore;
                scoreText.text = score.ToString("N0");
                highscoreText.text = highScore.ToString("N0");
            }

        }

        // With lives 2 and maxLive 3, icons 0 and 1 are shown and icon 2 is hidden. Without a
        // GameController, lives stays 0 and every icon is hidden.
        for (int i = 0; i < maxLive; i++)
        {
            if (lives > i)
            {
                liveSprites[i].gameObject.SetActive(true);
            }
            else
            {
                liveSprites[i].gameObject.SetActive(false);
            }
        }
    }

    void CheckCoins()
    {
        // isLevelComplete stops the completion sequence from starting again on every following
        // frame; isStartEat holds it back until an eat in progress has ended.
        if (totalCoins == coins && !isLevelComplete && !isStartEat)
        {
            isLevelComplete = true;
            gameInProgress = false;
            LevelComplete();
        }
    }

    void LevelComplete()
    {
        // The next scene follows after 2 s here plus 2 s in PrepareNextLevel.
        StartCoroutine(CompleteTimer(2f));
    }

    IEnumerator CompleteTimer(float delay)
    {
        // Actors are frozen but stay visible during this first wait. Music is stopped only when it
        // is switched on.
        GameObject player = GameObject.FindGameObjectWithTag("Player");
        player.transform.GetComponent<PlayerController>().canMove = false;
        player.transform.GetComponent<Animator>().enabled = false;
        if (GameController.instance != null && MusicController.instance != null)
        {
            if (GameController.instance.isMusicOn)
            {
                MusicController.instance.StopAllSounds();
            }
        }

        GameObject[] enemies = GameObject.FindGameObjectsWithTag("Enemy");

        foreach (GameObject enemy in enemies)
        {
            enemy.transform.GetComponent<EnemyController>().canMove = false;
            enemy.transform.GetComponent<Animator>().enabled = false;
        }

        yield return new WaitForSeconds(delay);

        // Chained from inside this coroutine; StartConsumed refuses eats while isLevelComplete is
        // set, so its StopAllCoroutines cannot break the chain at either wait.
        StartCoroutine(PrepareNextLevel(2f));
    }

    IEnumerator PrepareNextLevel(float delay)
    {
        if (GameController.instance != null)
        {
            // Incremented before the scene name is built, so finishing with currentLevel 1 loads
            // "Level 2".
            GameController.instance.currentLevel++;
        }

        GameObject player = GameObject.FindGameObjectWithTag("Player");
        player.transform.GetComponent<SpriteRenderer>().enabled = false;

        GameObject[] enemies = GameObject.FindGameObjectsWithTag("Enemy");

        foreach (GameObject enemy in enemies)
        {
            enemy.transform.GetComponent<SpriteRenderer>().enabled = false;
        }

        yield return new WaitForSeconds(delay);
        StartNextLevel();
    }

    void StartNextLevel()
    {
        // The last scene in build order counts as the final level. Any other scene loads by name,
        // so each reached level needs a scene called "Level N". If GameController.instance is null
        // here, no scene loads and the level stays frozen.
        if (SceneManager.GetActiveScene().buildIndex == SceneManager.sceneCountInBuildSettings - 1)
        {
            StartCoroutine(FinishAllLevel(5f));
        }
        else if (GameController.instance != null)
        {
            SceneManager.LoadScene("Level " + GameController.instance.currentLevel);
        }
    }

    IEnumerator FinishAllLevel(float delay)
    {
        // The message shows for 5 s, then an interstitial ad is requested and the main menu loads.
        readyText.text = "LEVEL COMPLETED";
        readyText.color = Color.blue;
        readyText.gameObject.SetActive(true);
        yield return new WaitForSeconds(delay);

        AdsManager.Instanse.ShowInterstitialAds(true);

        SceneManager.LoadScene("Main Menu");
    }

    /// <summary>
    /// Each GameObject not excluded by name or tag is stored at grid[(int)x, (int)y]. Positions are
    /// truncated toward zero and must fall within 0–27 and 0–35, or the array index throws. Two
    /// objects on one cell leave only the later one found. Inactive objects are not returned by
    /// FindObjectsOfType, so they are neither stored nor counted.
    /// </summary>
    void InitializeGrid()
    {
        // Create an array of GameObject that contains all the GameObjects
        Object[] sceneObjects = FindObjectsOfType(typeof(GameObject));

        // iterate it using foreach
        foreach (GameObject obj in sceneObjects)
        {

            Vector2 objPosition = obj.transform.position;

            // Check every Mazes GameObject and doesn't contains the TAG UI freom the Canvas
            if (obj.name != "Player" && obj.name != "Non Intersect" && obj.name != "Intersect" && obj.name != "Maze"
            && !obj.CompareTag("Enemy") && !obj.CompareTag("Running Point") && !obj.CompareTag("Gameplay UI"))
            {
                if (obj.GetComponent<Coins>() != null)
                {
                    // A Coins object with neither flag set is still placed in the grid but does
                    // not add to totalCoins.
                    if (obj.GetComponent<Coins>().silverCoin || obj.GetComponent<Coins>().goldCoin)
                    {
                        totalCoins++;
                    }
                }
                grid[(int)objPosition.x, (int)objPosition.y] = obj;
            }

        }
    }




    /// <summary>
    /// Only the first call runs until ProcessConsumed clears isStartEat; overlapping eats are
    /// ignored, and so are eats during a death or a level completion.
    /// </summary>
    public void StartConsumed(EnemyController consumed)
    {

        if (!isStartEat && !isDied && !isLevelComplete)
        {
            // Stops every coroutine on this object, including blinking.
            StopAllCoroutines();
            // Blocks further eats and holds back CheckCoins until ProcessConsumed clears it. The
            // cleared gameInProgress also refuses pausing during the eat.
            isStartEat = true;
            gameInProgress = false;
            GameObject[] enemies = GameObject.FindGameObjectsWithTag("Enemy");
            foreach (GameObject enemy in enemies)
            {
                enemy.transform.GetComponent<EnemyController>().canMove = false;
            }
            GameObject player = GameObject.FindGameObjectWithTag("Player");
            player.transform.GetComponent<PlayerController>().canMove = false;
            player.transform.GetComponent<SpriteRenderer>().enabled = false;
            // Both the player and the eaten enemy are hidden, so only the score popup marks the
            // spot.
            consumed.transform.GetComponent<SpriteRenderer>().enabled = false;

            if (GameController.instance != null && MusicController.instance != null)
            {
                if (GameController.instance.isMusicOn)
                {
                    MusicController.instance.audioSource.Stop();
                }
            }

            Vector2 consumedPosition = consumed.transform.position;
            // The viewport point runs from 0 to 1 across the screen. Using it as both anchors pins
            // the score text over the position where the enemy was eaten.
            Vector2 result = Camera.main.WorldToViewportPoint(consumedPosition);
            enemyScoreText.GetComponent<RectTransform>().anchorMin = result;
            enemyScoreText.GetComponent<RectTransform>().anchorMax = result;
            // Reads the counter field; for example, counter 2 shows 400.
            enemyScoreText.text = ScoreCounter(counter).ToString();
            enemyScoreText.gameObject.SetActive(true);

            if (GameController.instance != null)
            {
                if (GameController.instance.isMusicOn)
                {
                    player.transform.GetComponent<PlayerController>().GetBite();
                }
            }

            // The frozen state lasts 0.75 s before ProcessConsumed undoes it.
            StartCoroutine(ProcessConsumed(0.75f, consumed));
        }
    }

    public int ScoreCounter(int counter)
    {

        // The parameter hides the field of the same name, so the value passed in decides the
        // result. Values 1 to 4 give 200, 400, 800 and 1600. Any other value, such as 0 or 5,
        // leaves scoreCounter unchanged and returns what it last held, which is 0 before any
        // match.
        switch (counter)
        {
            case 1:
                scoreCounter = 200;
                break;
            case 2:
                scoreCounter = 400;
                break;
            case 3:
                scoreCounter = 800;
                break;
            case 4:
                scoreCounter = 1600;
                break;

        }

        return scoreCounter;
    }

    /// <summary>
    /// Toggles the text every 0.25 s by starting a fresh copy of itself before ending. The chain
    /// keeps running until StopAllCoroutines, such as the call in StartConsumed, or destruction of
    /// this object stops it.
    /// </summary>
    IEnumerator StartBlinking(Text blinkingText)
    {
        yield return new WaitForSeconds(0.25f);
        blinkingText.enabled = !blinkingText.enabled;
        StartCoroutine(StartBlinking(blinkingText));
    }


    IEnumerator ProcessConsumed(float delay, EnemyController consumed)
    {
        // Undoes the freeze from StartConsumed. Clearing isStartEat re-enables both CheckCoins and
        // the next eat.
        yield return new WaitForSeconds(delay);
        enemyScoreText.gameObject.SetActive(false);
        GameObject player = GameObject.FindGameObjectWithTag("Player");
        player.transform.GetComponent<SpriteRenderer>().enabled = true;
        consumed.transform.GetComponent<SpriteRenderer>().enabled = true;

        GameObject[] enemies = GameObject.FindGameObjectsWithTag("Enemy");
        foreach (GameObject enemy in enemies)
        {
            enemy.transform.GetComponent<EnemyController>().canMove = true;
        }
        player.transform.GetComponent<PlayerController>().canMove = true;
        if (GameController.instance != null && MusicController.instance != null)
        {
            if (GameController.instance.isMusicOn)
            {
                // Play starts the currently loaded clip again after the Stop in StartConsumed.
                MusicController.instance.audioSource.Play();
            }
        }

        isStartEat = false;
        gameInProgress = true;
        // StartConsumed's StopAllCoroutines ended the earlier blinking chain, so it is started
        // again here.
        StartCoroutine(StartBlinking(blinkingScore));
    }

    public void StartGame()
    {
        // Enemies are hidden and all actors frozen for the 3.5 s ready phase. gameInProgress stays
        // false until StartGameTimer ends, so pausing is refused until then.
        readyText.gameObject.SetActive(true);
        GameObject[] enemies = GameObject.FindGameObjectsWithTag("Enemy");
        foreach (GameObject enemy in enemies)
        {
            enemy.transform.GetComponent<SpriteRenderer>().enabled = false;
            enemy.transform.GetComponent<EnemyController>().canMove = false;
        }
        GameObject player = GameObject.FindGameObjectWithTag("Player");
        player.transform.GetComponent<Animator>().enabled = false;
        player.transform.GetComponent<PlayerController>().canMove = false;

        if (GameController.instance != null && MusicController.instance != null)
        {
            if (GameController.instance.isMusicOn)
            {
                MusicController.instance.PlayStartSound();
            }
            else
            {
                MusicController.instance.StopAllSounds();
            }
        }

        // Both coroutines run side by side. The blinking chain outlives the timer.
        StartCoroutine(StartGameTimer(3.5f));
        StartCoroutine(StartBlinking(blinkingScore));
    }

    /// <summary>
    /// A shorter, 1 s ready phase used after a lost life. The player sprite is reset to the standby
    /// image and no start sound is played.
    /// </summary>
    void RestartGame()
    {
        readyText.gameObject.SetActive(true);
        GameObject[] enemies = GameObject.FindGameObjectsWithTag("Enemy");
        foreach (GameObject enemy in enemies)
        {
            enemy.transform.GetComponent<SpriteRenderer>().enabled = false;
            enemy.transform.GetComponent<EnemyController>().canMove = false;
        }
        GameObject player = GameObject.FindGameObjectWithTag("Player");
        player.transform.GetComponent<Animator>().enabled = false;
        player.transform.GetComponent<SpriteRenderer>().sprite = player.transform.GetComponent<PlayerController>().standby;
        player.transform.GetComponent<PlayerController>().canMove = false;

        StartCoroutine(RestartGameTimer(1f));
    }

    IEnumerator RestartGameTimer(float delay)
    {
        yield return new WaitForSeconds(delay);
        GameObject[] enemies = GameObject.FindGameObjectsWithTag("Enemy");
        foreach (GameObject enemy in enemies)
        {
            enemy.transform.GetComponent<SpriteRenderer>().enabled = true;
            enemy.transform.GetComponent<EnemyController>().canMove = true;
        }
        GameObject player = GameObject.FindGameObjectWithTag("Player");
        player.transform.GetComponent<Animator>().enabled = true;
        player.transform.GetComponent<PlayerController>().canMove = true;

        readyText.gameObject.SetActive(false);

        if (GameController.instance != null && MusicController.instance != null)
        {
            if (GameController.instance.isMusicOn)
            {
                MusicController.instance.PlayGameplaySound();
            }
        }
        // Setting this re-enables pausing once the restart has finished.
        gameInProgress = true;
    }

    IEnumerator StartGameTimer(float delay)
    {
        yield return new WaitForSeconds(delay);
        GameObject[] enemies = GameObject.FindGameObjectsWithTag("Enemy");
        foreach (GameObject enemy in enemies)
        {
            enemy.transform.GetComponent<SpriteRenderer>().enabled = true;
            enemy.transform.GetComponent<EnemyController>().canMove = true;
        }
        GameObject player = GameObject.FindGameObjectWithTag("Player");
        player.transform.GetComponent<Animator>().enabled = true;
        player.transform.GetComponent<PlayerController>().canMove = true;

        readyText.gameObject.SetActive(false);

        if (MusicController.instance != null && GameController.instance != null)
        {
            if (GameController.instance.isMusicOn)
            {
                MusicController.instance.PlayGameplaySound();
            }
        }
        gameInProgress = true;
    }

    public void PlayerDied()
    {
        // isDied makes repeated calls harmless. It also blocks eats until RestartLevel clears it.
        // The death sequence takes 2 s frozen, then 0.9 s of death animation, then 1 s hidden
        // before RestartLevel runs.
        if (!isDied)
        {
            isDied = true;
            // Pause is refused from here until RestartGameTimer has ended the restart.
            gameInProgress = false;
            GameObject[] enemies = GameObject.FindGameObjectsWithTag("Enemy");
            foreach (GameObject enemy in enemies)
            {
                enemy.transform.GetComponent<EnemyController>().canMove = false;
            }
            GameObject player = GameObject.FindGameObjectWithTag("Player");
            player.transform.GetComponent<Animator>().enabled = false;
            player.transform.GetComponent<PlayerController>().canMove = false;
            if (MusicController.instance != null && GameController.instance != null)
            {
                if (GameController.instance.isMusicOn)
                {
                    MusicController.instance.StopAllSounds();
                }
            }
            StartCoroutine(PlayerDiedTimer(2f));
        }
    }

    IEnumerator PlayerDiedTimer(float delay)
    {
        yield return new WaitForSeconds(delay);
        GameObject[] enemies = GameObject.FindGameObjectsWithTag("Enemy");
        foreach (GameObject enemy in enemies)
        {
            enemy.transform.GetComponent<SpriteRenderer>().enabled = false;
        }

        StartCoroutine(DeathAnimation(0.9f));
    }

    IEnumerator DeathAnimation(float delay)
    {
        GameObject player = GameObject.FindGameObjectWithTag("Player");
        // The player's animator controller is swapped to the death animation before it is
        // re-enabled.
        player.transform.GetComponent<Animator>().runtimeAnimatorController = player.transform.GetComponent<PlayerController>().deathAnimation;
        player.transform.GetComponent<Animator>().enabled = true;
        if (GameController.instance != null && MusicController.instance != null)
        {
            if (GameController.instance.isMusicOn)
            {
                // PlayDeathSound plays only when nothing is playing. The StopAllSounds call in
                // PlayerDied ensures that when music is on.
                MusicController.instance.PlayDeathSound();
            }
        }
        yield return new WaitForSeconds(delay);
        StartCoroutine(Restarting(1f));
    }

    IEnumerator Restarting(float delay)
    {
        GameObject player = GameObject.FindGameObjectWithTag("Player");
        player.transform.GetComponent<SpriteRenderer>().enabled = false;

        yield return new WaitForSeconds(delay);
        AdsManager.Instanse.ShowInterstitialAds(false);
        RestartLevel();
    }

    public void RestartLevel()
    {

        // Lives count spare lives, so the game ends when they drop below zero. Starting with lives
        // 2, the third death goes 0 → −1 and shows GAME OVER.
        lives--;
        if (GameController.instance != null)
        {
            GameController.instance.currentLives = lives;
        }

        // In this branch isDied stays true, so eats and further deaths are refused until the main
        // menu loads.
        if (lives < 0)
        {
            readyText.text = "GAME OVER";
            readyText.color = Color.red;
            readyText.gameObject.SetActive(true);
            StartCoroutine(BackToMainMenu(3f));
        }
        else
        {
            GameObject player = GameObject.FindGameObjectWithTag("Player");
            player.transform.GetComponent<PlayerController>().Restart();
            player.transform.localRotation = Quaternion.Euler(0, 0, 0);
            player.transform.localScale = new Vector3(1, 1, 1);
            GameObject[] enemies = GameObject.FindGameObjectsWithTag("Enemy");
            foreach (GameObject enemy in enemies)
            {
                enemy.transform.GetComponent<EnemyController>().Restart();
            }
            isDied = false;
            RestartGame();
        }
        // set player's lives
        for (int i = 0; i < maxLive; i++)
        {
            // After game over lives is −1, so every icon is hidden.
            if (lives > i)
            {
                liveSprites[i].gameObject.SetActive(true);
            }
            else
            {
                liveSprites[i].gameObject.SetActive(false);
            }
        }
    }

    IEnumerator BackToMainMenu(float delay)
    {
        yield return new WaitForSeconds(delay);

        SceneManager.LoadScene("Main Menu");
    }

    public void PauseButton()
    {
        // Allowed only while play is running, not during the ready, eat, death or completion
        // phases. Time.timeScale is left unchanged, so coroutine timers keep counting; only the
        // canMove flags halt movement.
        if (!gameInPause && gameInProgress)
        {
            // Muting keeps the current clip and its position, unlike stopping it.
            MusicController.instance.StopOrPlaySoundWhenAdsShow(true);
            AdsManager.Instanse.ShowBannerAds(0);
            gameInPause = true;
            gameInProgress = false;

            GameObject player = GameObject.FindGameObjectWithTag("Player");
            player.transform.GetComponent<PlayerController>().canMove = false;
            GameObject[] enemies = GameObject.FindGameObjectsWithTag("Enemy");
            foreach (GameObject enemy in enemies)
            {
                enemy.transform.GetComponent<EnemyController>().canMove = false;
            }
            pausePanel.SetActive(true);
        }
    }

    public void ResumeButton()
    {
        // Runs only from the paused state that PauseButton set.
        if (gameInPause && !gameInProgress)
        {
            MusicController.instance.StopOrPlaySoundWhenAdsShow(false);
            AdsManager.Instanse.HideBannerAds();
            gameInPause = false;
            gameInProgress = true;
            GameObject player = GameObject.FindGameObjectWithTag("Player");
            player.transform.GetComponent<PlayerController>().canMove = true;
            GameObject[] enemies = GameObject.FindGameObjectsWithTag("Enemy");
            foreach (GameObject enemy in enemies)
            {
                enemy.transform.GetComponent<EnemyController>().canMove = true;
            }
            pausePanel.SetActive(false);
        }
    }

    public void QuitButton()
    {
        // MusicController survives scene loads, so it is unmuted here, otherwise the menu would
        // stay silent.
        MusicController.instance.StopOrPlaySoundWhenAdsShow(false);
        AdsManager.Instanse.HideBannerAds();
        SceneManager.LoadScene("Main Menu");
    }
}
