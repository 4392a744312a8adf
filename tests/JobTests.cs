/*
 * One short test a job of ../shared/jobs.md, numbered as there.
 */
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// Each test sets the ads reply or priority where it needs to, starts with Launch for the menu or
/// Play for a level whose intro is over, steps time with wait commands, and checks screen text,
/// printed ads and audio lines, scene indices and script fields. Some launch again within one test,
/// which clears the world but keeps the save folder, to check what was stored. Many timings are
/// pinned by two waits that fall just before and just after the expected change.
/// </summary>
public class JobTests : GameTest
{
    [Fact]
    public void Job01_MainMenuOpens()
    {
        // The service sends the priority as the string "4", and the test expects
        // DataManager.AdsPriority to end as the number 4 instead of the 10 set before each test.
        adsReply = "[{\"ID\":\"1\",\"AppID\":\"packman.ud.pop\",\"Priority\":\"4\"}]";
        Launch();

        Assert.Equal("Menu", Music.clip.name);
        Assert.True(Music.isPlaying);
        Assert.Contains("[ads] interstitial test-interstitial loaded", output.ToString());
        Assert.Contains("[ads] banner test-banner shown at Bottom", output.ToString());
        Assert.Equal(4, DataManager.AdsPriority);
    }

    [Fact]
    public void Job02_EscapeOpensAndClosesTheExitPanel()
    {
        Launch();
        Run("escape");
        Assert.Contains("Exit Panel | Start | Yes | No", Program.Screen());
        // A second escape removes the panel, and No closes it too without quitting, so
        // Engine.quitCalled stays false until Yes.
        Run("escape");
        Assert.Null(GameObject.Find("Exit Panel"));
        Run("escape", "click No");
        Assert.Null(GameObject.Find("Yes"));
        Assert.False(Engine.quitCalled);
        Run("escape", "click Yes");
        Assert.True(Engine.quitCalled);
    }

    [Fact]
    public void Job03_NewGameStartsLevelOneWithSpareLivesAndTheSavedHighScore()
    {
        Launch();
        GameController.instance.highScore = 120;
        GameController.instance.Save();
        // This Launch clears the world, so the 120 shown after Start must come back from the save
        // written into this test's folder.
        Launch();
        Run("click Start");

        Assert.Contains("[ads] banner test-banner hidden", output.ToString());
        Assert.Equal(1, SceneManager.GetActiveScene().buildIndex);
        Assert.Equal(2, GameController.instance.currentLives);
        Assert.Contains("Score \"0\" | High Score \"120\" | 1UP \"1UP\" | Life 1 | Life 2 | Pause", Program.Screen());
    }

    [Fact]
    public void Job04_IntroHoldsEveryoneForThreeAndAHalfSeconds()
    {
        Launch();
        Run("click Start");
        Assert.Contains("Ready \"READY\"", Program.Screen());
        Assert.Equal("Start", Music.clip.name);
        // 3.4 s is just short of the 3.5 s intro, so everyone is still held and the ghosts hidden;
        // the || fails if either flag is true.
        Run("wait 3.4");
        Assert.All(new[] { "Red", "Yellow", "Purple", "Green" }, c => Assert.False(Ghost(c).canMove || Ghost(c).GetComponent<SpriteRenderer>().enabled));
        Assert.False(Player.GetComponent<PlayerController>().canMove);

        Run("wait 0.1");
        Assert.DoesNotContain("READY", Program.Screen());
        Assert.All(new[] { "Red", "Yellow", "Purple", "Green" }, c => Assert.True(Ghost(c).canMove && Ghost(c).GetComponent<SpriteRenderer>().enabled));
        Assert.True(Player.GetComponent<PlayerController>().canMove);
        Assert.Equal("Gameplay", Music.clip.name);
        Text blinking = GameObject.Find("1UP").GetComponent<Text>();
        bool shown = blinking.enabled;
        // The 1UP text blinks: whatever its state at the end of the intro, 0.25 s later it has
        // flipped.
        Run("wait 0.25");
        Assert.NotEqual(shown, blinking.enabled);
    }

    [Fact]
    public void Job05_KeysOnWindowsButtonsOnPhonesReverseAtOnce()
    {
        Play();
        // On Windows the Right button does not turn the player, which is at 9.3 after it; the
        // Right key then reverses it at once, taking it to 9.4 and its x scale to -1.
        Run("wait 0.1", "click Right");
        Assert.Equal(9.3f, Position(Player).x, 3);
        Run("right");
        Assert.Equal(9.4f, Position(Player).x, 3);
        Assert.Equal(-1, Player.transform.localScale.x);

        // On Android the roles swap: the key is ignored and the button reverses the player, with
        // the same 9.3 and 9.4.
        Play(RuntimePlatform.Android);
        Run("wait 0.1", "right");
        Assert.Equal(9.3f, Position(Player).x, 3);
        Run("click Right");
        Assert.Equal(9.4f, Position(Player).x, 3);
    }

    [Fact]
    public void Job06_CoinsCountOnceAndGoldFrightensTheGhosts()
    {
        Play();
        Run("wait 0.1");
        GameObject coin = GameplayController.instance.grid[9, 2];
        Assert.False(coin.GetComponent<SpriteRenderer>().enabled);
        // Coins are worth 10 each: one eaten gives 10 here, and the 8 counted by 2.5 s give 80.
        Assert.Equal(10, GameController.instance.currentScore);
        Assert.Equal(1, GameplayController.instance.coins);
        Assert.Contains("[audio] play once Coin", output.ToString());
        Assert.Equal("Gameplay", Music.clip.name);

        Run("wait 1.4");
        Assert.Equal("Coin Rush", Music.clip.name);
        Assert.Equal("Frightened", Ghost("Red").GetComponent<Animator>().runtimeAnimatorController.name);
        Run("wait 1");
        Assert.Equal(8, GameplayController.instance.coins);
        Assert.Equal(80, GameController.instance.currentScore);
    }

    [Fact]
    public void Job07_HighScoreReachedIsShownSavedAndKept()
    {
        Launch();
        GameController.instance.highScore = 20;
        GameController.instance.Save();
        Play();
        Run("wait 0.1");
        Assert.Contains("Score \"10\" | High Score \"20\"", Program.Screen());
        // One coin gives 10, below the saved 20; 0.2 s later the score has reached the high score
        // and the two are shown equal, and the next launch finds that value saved.
        Run("wait 0.2");
        int score = GameController.instance.currentScore;
        Assert.Contains("Score \"" + score + "\" | High Score \"" + score + "\"", Program.Screen());

        Launch();
        Run("click Start");
        Assert.Contains("High Score \"" + score + "\"", Program.Screen());
    }

    [Fact]
    public void Job08_GhostsLeaveTheHouseInTurnAndFollowTheModeSchedule()
    {
        Play();
        // Parking keeps the player out of reach, so no death cuts into the 100 s schedule checked
        // below.
        Park(new Vector2(27, 35));
        EnemyController red = Ghost("Red");
        (float seconds, string inHouse, EnemyController.Mode mode)[] timeline =
        {
            (4.9f, "YPG", EnemyController.Mode.Running), (5.1f, "PG", EnemyController.Mode.Running),
            (6.9f, "PG", EnemyController.Mode.Running), (7.2f, "PG", EnemyController.Mode.Chase),
            (14.9f, "PG", EnemyController.Mode.Chase), (15.1f, "G", EnemyController.Mode.Chase),
            (19.9f, "G", EnemyController.Mode.Chase), (20.1f, "", EnemyController.Mode.Chase),
            (26.9f, "", EnemyController.Mode.Chase), (27.2f, "", EnemyController.Mode.Running),
            (33.9f, "", EnemyController.Mode.Running), (34.2f, "", EnemyController.Mode.Chase),
            (53.9f, "", EnemyController.Mode.Chase), (54.2f, "", EnemyController.Mode.Running),
            (58.9f, "", EnemyController.Mode.Running), (59.2f, "", EnemyController.Mode.Chase),
            (100f, "", EnemyController.Mode.Chase)
        };
        // now holds the seconds since the intro ended, so each wait is only the gap to the next
        // checkpoint: after 4.9 the wait for 5.1 is 0.2 s. Yellow leaves between 4.9 and 5.1 s,
        // Purple by 15.1, Green by 20.1; red runs until about 7 s, chases to 27, runs to 34,
        // chases to 54, runs to 59, then chases to at least 100.
        float now = 0;
        foreach ((float seconds, string inHouse, EnemyController.Mode mode) in timeline)
        {
            Run("wait " + (seconds - now));
            now = seconds;
            Assert.Equal(inHouse, string.Concat(new[] { "Yellow", "Purple", "Green" }.Where(c => Ghost(c).isInHouse).Select(c => c[0])));
            Assert.Equal(mode, Private(red, "currentMode"));
        }
    }

    [Fact]
    public void Job09_EatingFrightenedGhostsScoresByOrderAndFreezesEveryone()
    {
        Play();
        string[] colors = { "Red", "Yellow", "Purple", "Green" };
        foreach (string color in colors)
        {
            Ghost(color).StartAfraidMode();
        }
        // Each eat doubles the points, 200, 400, 800, 1600, in the order eaten.
        int[] points = { 200, 400, 800, 1600 };
        for (int i = 0; i < colors.Length; i++)
        {
            int before = GameController.instance.currentScore;
            Meet(Ghost(colors[i]));
            Assert.Equal(before + points[i], GameController.instance.currentScore);
            Assert.Contains("Enemy Score \"" + points[i] + "\"", Program.Screen());
            Assert.DoesNotContain(colors, c => Ghost(c).canMove);
            Assert.False(Player.GetComponent<SpriteRenderer>().enabled);
            // The freeze after an eat ends between 0.73 and 0.75 s: the score label and the held
            // ghosts are still there at 0.73 s and gone or released 0.02 s later.
            Run("wait 0.73");
            Assert.Contains("Enemy Score", Program.Screen());
            Run("wait 0.02");
            Assert.DoesNotContain("Enemy Score", Program.Screen());
            Assert.All(colors, c => Assert.True(Ghost(c).canMove));
        }
        Assert.Equal(4, output.ToString().Split("[audio] play once Bite").Length - 1);
        // ScoreCounter(5) is expected to give 1600 again, the same as the fourth eat.
        Assert.Equal(1600, GameplayController.instance.ScoreCounter(5));
    }

    [Fact]
    public void Job10_DeathRestartsWithOneLifeLessUntilGameOver()
    {
        DataManager.AdsPriority = 1;
        Play();
        Meet(Ghost("Red"));
        Assert.DoesNotContain(new[] { "Red", "Yellow", "Purple", "Green" }, c => Ghost(c).canMove);
        Assert.Contains("[audio] stop Gameplay", output.ToString());
        // Two seconds into the death the ghost is hidden and the player's animator is the one
        // named X; by 3.9 s the ad has run and the player is back on 10, 2 with one spare life.
        Run("wait 2");
        Assert.False(Ghost("Red").GetComponent<SpriteRenderer>().enabled);
        Assert.Equal("X", Player.GetComponent<Animator>().runtimeAnimatorController.name);
        Assert.Contains("[audio] play Death", output.ToString());
        Run("wait 1.9");
        Assert.Contains("[ads] interstitial test-interstitial shown", output.ToString());
        Assert.Equal(new Vector2(10, 2), Position(Player));
        Assert.Contains("Ready \"READY\"", Program.Screen());
        Assert.Contains("| Life 1 | Pause", Program.Screen());

        // One coin short of totalCoins, the next coin eaten finishes the level, and the single
        // spare life carries into level 2.
        GameplayController.instance.coins = GameplayController.instance.totalCoins - 1;
        Run("wait 4.2", "wait 3.5");
        Assert.Matches("== Level 2 ==[^=]*\\| Life 1 \\| Pause", Program.Screen());
        Run("wait 1");
        // The first of these two deaths uses the last spare life; the second ends the game with a
        // red GAME OVER and, 3 s later, menu scene 0.
        Meet(Ghost("Red"));
        Run("wait 3.9", "wait 1");
        Meet(Ghost("Red"));
        Run("wait 3.9");
        Assert.Contains("Ready \"GAME OVER\"", Program.Screen());
        Assert.Equal(Color.red, GameplayController.instance.readyText.color);
        Run("wait 3");
        Assert.Equal(0, SceneManager.GetActiveScene().buildIndex);
    }

    [Fact]
    public void Job11_ClearingTheLastLevelReturnsToTheMenuAndANewGameStartsAtLevelOne()
    {
        // Priority 1000 skips an interstitial in Job13, yet clearing the last level is expected to
        // show one.
        DataManager.AdsPriority = 1000;
        Play();
        for (int level = 1; level <= 2; level++)
        {
            // Within 0.1 s of the last coin the player is held and music stops, and by 2.1 s the
            // player is hidden; after level 2 the LEVEL COMPLETED text shows in blue, and 5 s
            // later the menu.
            GameplayController.instance.coins = GameplayController.instance.totalCoins - 1;
            Run("wait 0.1");
            Assert.False(Player.GetComponent<PlayerController>().canMove);
            Assert.False(Music.isPlaying);
            Run("wait 2");
            Assert.False(Player.GetComponent<SpriteRenderer>().enabled);
            Run("wait 2", "wait 3.5");
        }
        Assert.Contains("Ready \"LEVEL COMPLETED\"", Program.Screen());
        Assert.Equal(Color.blue, GameplayController.instance.readyText.color);
        Run("wait 5");
        Assert.Contains("[ads] interstitial test-interstitial shown", output.ToString());
        Assert.Equal(0, SceneManager.GetActiveScene().buildIndex);

        Run("click Start", "wait 3.5");
        Assert.Equal(1, SceneManager.GetActiveScene().buildIndex);
        // This time the last coin goes during an eat: the completion waits for the eat, then holds
        // everyone, refuses pause, and an eat after that cannot cancel it.
        Ghost("Red").StartAfraidMode();
        Meet(Ghost("Red"));
        GameplayController.instance.coins = GameplayController.instance.totalCoins;
        // wait 1 outlasts the 0.75 s eat freeze of Job09, so the completion hold has begun by the
        // Pause click.
        Run("wait 1", "click Pause");
        Assert.False(Ghost("Red").canMove);
        Assert.DoesNotContain("Pause Panel", Program.Screen());
        GameplayController.instance.StartConsumed(Ghost("Yellow"));
        Run("wait 4");
        Assert.Equal(2, SceneManager.GetActiveScene().buildIndex);
    }

    [Fact]
    public void Job12_PauseOnlyOnceUnderWayThenResumeOrQuit()
    {
        Launch();
        Run("click Start", "click Pause");
        Assert.DoesNotContain("Pause Panel", Program.Screen());
        // After the 3.5 s intro Pause mutes music, holds everyone and shows a second Bottom
        // banner, the first being the menu's.
        Run("wait 3.5", "click Pause");
        Assert.True(Music.mute);
        Assert.Equal(2, output.ToString().Split("banner test-banner shown at Bottom").Length - 1);
        Assert.False(Player.GetComponent<PlayerController>().canMove || Ghost("Red").canMove);
        Assert.Contains("Pause Panel | Resume | Quit", Program.Screen());

        Run("click Resume");
        Assert.False(Music.mute);
        Assert.True(Player.GetComponent<PlayerController>().canMove && Ghost("Red").canMove);
        Assert.DoesNotContain("Pause Panel", Program.Screen());

        // Pause is refused while a death, its restart or an eat runs, and taken again after each.
        Meet(Ghost("Red"));
        // The death lasts 3.9 s, as in Job10; clicks during it and 1 s into the restart open no
        // panel, while the next one does, raising the banner count to 3.
        Run("click Pause", "wait 3.9", "click Pause", "wait 1");
        Assert.DoesNotContain("Pause Panel", Program.Screen());
        Run("click Pause", "click Resume");
        Assert.Equal(3, output.ToString().Split("banner test-banner shown at Bottom").Length - 1);
        Ghost("Red").StartAfraidMode();
        Meet(Ghost("Red"));
        // 0.75 s is the eat freeze of Job09; a Pause clicked inside it is refused, and the next
        // one, after it, opens the panel.
        Run("click Pause", "wait 0.75");
        Assert.DoesNotContain("Pause Panel", Program.Screen());

        Run("click Pause", "click Quit");
        Assert.False(Music.mute);
        // Four hides match one for the Start click, as in Job03, and one for leaving each of the
        // three pauses by Resume, Resume and Quit.
        Assert.Equal(4, output.ToString().Split("banner test-banner hidden").Length - 1);
        Assert.Equal(0, SceneManager.GetActiveScene().buildIndex);
    }

    [Fact]
    public void Job13_BannersAndInterstitialsByThePriorityDraw()
    {
        Launch();
        AdsManager.Instanse.ShowBannerAds(1);
        AdsManager.Instanse.HideBannerAds();
        Assert.EndsWith("banner test-banner shown at Top\n[ads] banner test-banner hidden\n", output.ToString());

        DataManager.AdsPriority = 1000;
        AdsManager.Instanse.ShowInterstitialAds(false);
        // At priority 1000 no shown line is followed by the muting an ad brings; at priority 1 the
        // ad shows, mutes and unmutes the menu music, loads the next one and leaves timeScale at
        // 1.
        Assert.DoesNotContain("shown\n[audio]", output.ToString());
        DataManager.AdsPriority = 1;
        AdsManager.Instanse.ShowInterstitialAds(false);
        Assert.EndsWith("interstitial test-interstitial shown\n[audio] mute Menu\n[audio] unmute Menu\n[ads] interstitial test-interstitial loaded\n", output.ToString());
        Assert.Equal(1f, Time.timeScale);
    }

    [Fact]
    public void Job14_APriorityThatIsNotANumberOrNoAnswerLeavesTheSetting()
    {
        // A priority that is not a number is logged as a FormatException and the 10 from setup
        // stays; with no answer at all it stays 10 too.
        adsReply = "[{\"ID\":\"1\",\"AppID\":\"packman.ud.pop\",\"Priority\":\"often\"}]";
        Launch();
        Assert.Equal(10, DataManager.AdsPriority);
        Assert.Contains("[error] FormatException", output.ToString());

        adsReply = null;
        Launch();
        Assert.Equal(10, DataManager.AdsPriority);
    }

    [Fact]
    public void Job15_SavedMusicSettingKeepsMenuAndLevelsSilent()
    {
        Launch();
        Assert.True(GameController.instance.isMusicOn);
        Assert.Equal(0, GameController.instance.highScore);
        GameController.instance.isMusicOn = false;
        GameController.instance.Save();
        int launched = output.ToString().Length;

        Play();
        Run("wait 1");
        Assert.False(GameController.instance.isMusicOn);
        Assert.True(GameController.instance.currentScore > 0);
        // "[audio] play" also begins the "play once" lines, and the score above 0 shows coins were
        // eaten, so this requires sound effects to be silent as well as music.
        Assert.DoesNotContain("[audio] play", output.ToString().Substring(launched));
    }
}
