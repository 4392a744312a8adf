/*
 * Keeps one ad object alive across scenes, builds banner and interstitial requests, and on wake-up
 * fetches a remote setting that overwrites DataManager.AdsPriority. An interstitial is shown only
 * once it has loaded, and then either because the caller forces it or because a random draw passes
 * the priority gate. Opening one pauses game time and sound, and closing it resumes them and
 * requests the next interstitial.
 */
using GoogleMobileAds.Api;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class AdsManager : MonoBehaviour
{
    /// <summary>
    /// Set by the first copy to wake; later copies destroy themselves so only one persists across
    /// scene loads.
    /// </summary>
    public static AdsManager Instanse;

    public string AndroidBannerID;
    public string AndroidInterstitalID;

    InterstitialAd interstitial;
    BannerView bannerView;

    private const string URL = "http://ads-config.example/GameWebServices/ManageAds/Services/ManageAds.php?appid=packman.ud.pop";

    // Use this for initialization
    void Awake () {

        if(Instanse != null)
        {
            Destroy(gameObject);
        }
        else
        {
            Instanse = this;
            DontDestroyOnLoad(gameObject);
        }

        Request();

    }

    private void Start()
    {
    }

    public void ShowBannerAds(int Pos = 0)
    {
        // Pos 0 places the banner at the bottom and 1 at the top.
        if(Pos == 0)
        {
            bannerView = new BannerView(AndroidBannerID, AdSize.SmartBanner, AdPosition.Bottom);
        }
        else if(Pos == 1)
        {
            bannerView = new BannerView(AndroidBannerID, AdSize.SmartBanner, AdPosition.Top);
        }
        else
        {
            Debug.Log("Banner Ads Position Somthing else");
        }

        AdRequest request = new AdRequest.Builder()
            .AddTestDevice("TEST_DEVICE_ID_1")
            .AddTestDevice("TEST_DEVICE_ID_2")
            .AddTestDevice(AdRequest.TestDeviceSimulator)   // Simulator.
            .Build();
        bannerView.LoadAd(request);

        
    }

    public void HideBannerAds()
    {
        if(bannerView != null)
            bannerView.Destroy();
    }

    public void ShowInterstitialAds(bool isCompalusory)
    {
        // RequestInterstitialAds must have run first so that interstitial has been created.
        if (interstitial.IsLoaded())
        {
            int randomNum = UnityEngine.Random.Range(0, 999);
            // Range(0, 999) yields 0 to 998; with AdsPriority 10, the 100 multiples of 10 pass, so
            // a non-forced call shows the ad about one time in ten, and with 0 never.
            if(isCompalusory || (DataManager.AdsPriority != 0 && randomNum % DataManager.AdsPriority == 0))
                interstitial.Show();
        }
    }

    public void RequestInterstitialAds()
    {
        interstitial = new InterstitialAd(AndroidInterstitalID);

        AdRequest request = new AdRequest.Builder()
            .AddTestDevice(AdRequest.TestDeviceSimulator)       // Simulator.
            .AddTestDevice("TEST_DEVICE_ID_1")
            .AddTestDevice("TEST_DEVICE_ID_2")
            .AddTestDevice("TEST_DEVICE_ID_3")
            .Build();

        interstitial.OnAdOpening += Interstitial_OnAdOpened;
        interstitial.OnAdClosed += Interstitial_OnAdClosed;
        interstitial.LoadAd(request);

    }

    void Interstitial_OnAdOpened(object sender, System.EventArgs e)
    {
        MusicController.instance.StopOrPlaySoundWhenAdsShow(true);
        // A time scale of 0 freezes all gameplay driven by deltaTime while the ad covers the
        // screen.
        Time.timeScale = 0f;
        
    }
    void Interstitial_OnAdClosed(object sender, System.EventArgs e)
    {
        MusicController.instance.StopOrPlaySoundWhenAdsShow(false);
        Time.timeScale = 1f;
        // An interstitial object can be shown only once, so a new one is built and loaded for the
        // next show.
        RequestInterstitialAds();
    }

    public void Request()
    {
        WWW req = new WWW(URL);
        StartCoroutine(OnResponse(req));
    }

    private IEnumerator OnResponse(WWW req)
    {
        yield return req;

        // Removing the brackets turns a one-element JSON array into a single object that
        // JsonUtility can parse.
        string newRespone = req.text.Replace("]", string.Empty);
        newRespone = newRespone.Replace("[", string.Empty);

        PackMan packman_details = JsonUtility.FromJson<PackMan>(newRespone);

        // Priority arrives as a string; a non-numeric value makes int.Parse throw, which ends the
        // coroutine and leaves the earlier AdsPriority in place.
        DataManager.AdsPriority = int.Parse(packman_details.Priority);

        Debug.Log("-----------------------------------  " + DataManager.AdsPriority);
    }

}
/// <summary>
/// Fields match the keys of the remote JSON record; only Priority is read.
/// </summary>
public class PackMan
{
    public string ID;
    public string Name;
    public string Icon;
    public string AppID;
    public string Priority;
    public string RateFlag;
    public string ExtraPeram;
}
