/*
 * Runs the main menu. It plays menu music or silence according to the stored setting, prepares
 * ads, and toggles the exit panel with Escape. Starting a game flags a new run in GameController
 * and loads the next scene.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class MainMenuController : MonoBehaviour
{

    public GameObject exitPanel;

    // Start is called before the first frame update
    void Start()
    {
        if (GameController.instance.isMusicOn)
        {
            MusicController.instance.PlayMainMenuBg();
        }
        else
        {
            MusicController.instance.StopAllSounds();
        }
        AdsManager.Instanse.RequestInterstitialAds();
        AdsManager.Instanse.ShowBannerAds(0);
    }

    // Update is called once per frame
    void Update()
    {
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            if (!exitPanel.activeInHierarchy)
            {
                exitPanel.SetActive(true);
            }
            else
            {
                exitPanel.SetActive(false);
            }
        }
    }

    public void StartButton()
    {
        AdsManager.Instanse.HideBannerAds();
        if (GameController.instance != null)
        {
            GameController.instance.isGameStartedInMainMenu = true;
        }

        // Loads the scene after this one in build order, for example from index 0 to index 1. The
        // flag set above makes GameplayController reset score, level and lives there.
        SceneManager.LoadScene(SceneManager.GetActiveScene().buildIndex + 1);
    }

    public void YesButton()
    {
        Application.Quit();
    }

    public void NoButton()
    {
        exitPanel.SetActive(false);
    }
}
