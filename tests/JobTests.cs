/*
 * One short test a job of ../shared/jobs.md, numbered as there.
 */
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

public class JobTests : GameTest
{
    [Fact]
    public void Job01_MainMenuOpens()
    {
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
        Run("wait 0.25");
        Assert.NotEqual(shown, blinking.enabled);
    }
}
