/*
 * Shows rewarded video ads for two rewards, a revive and a coin grant. It prefers the AdMob reward
 * video and falls back to the UnityAds component when no AdMob ad is loaded. Start picks the ad
 * unit for the platform, builds the request, subscribes to AdMob events, loads the first ad and
 * then attaches handlers to UnityAds' notifiers, so UnityAds.Instance must already exist by then.
 * _Show stores the reward type in _typeRewarded before showing. Whichever network reports
 * completion calls _ProcessReward, which reads that field to decide what to grant.
 */
using UnityEngine;
using GoogleMobileAds.Api;
using System.Collections;
using UnityEngine.UI;

public class AdMob : MonoBehaviour
{
    private string adUnitId;
    private readonly string _IOS_ID = "ca-app-pub-xxxxxxxxxxxxxxxxxxx/xxxxxxxxx";
    private readonly string _ANDROID_ID = "ca-app-pub-xxxxxxxxxxxxxxxxxxx/xxxxxxxxx";
    AdRequest request;
    RewardType _typeRewarded;
    public static AdMob instance;
    public bool testDevice;
    public GameObject bonus;
    public Button buttonVideo;
    public Button buttonBuyCoin;

    /// <summary>
    /// Any platform other than Android, the editor included, gets the iOS unit id; this has to run
    /// before _InitAdmob because the id is logged there and passed to LoadAd.
    /// </summary>
    void DetectPlatform()
    {
        switch (Application.platform)
        {
            case RuntimePlatform.Android:
                adUnitId = _ANDROID_ID;
                break;

            case RuntimePlatform.IPhonePlayer:
                adUnitId = _IOS_ID;
                break;

            default:
                adUnitId = _IOS_ID;
                break;
        }
    }
	
    void Awake()
    {
        instance = this;
    }

    void Start()
    {
        DetectPlatform();
        _InitAdmob();
        _HookWithUnityAds();
    }

    void _HookWithUnityAds()
    {
        // A failed or skipped UnityAds view grants nothing and takes the forcedDisable path, so
        // the video button becomes non-interactable.
        UnityAds.Instance.UnityAdsShownFailed = delegate
        {
            RefreshFreeSaveMeButton(true,false);
            Debug.Log("[UnityAds] Failed to show video.");
        };
        
        UnityAds.Instance.UnityAdsShownSkipped = delegate
        {
            RefreshFreeSaveMeButton(true,false);
            Debug.Log("[UnityAds] Video Skipped.");
        };

        // Only a finished view grants a reward, and the reward is whatever type the last _Show
        // call stored.
        UnityAds.Instance.UnityAdsShownFinished = delegate
        {
            _ProcessReward();
            Analytic.instance.WatchAdLog("UnityAds");
            Debug.Log("[UnityAds] rewarded.");
        };
    }

    void _InitAdmob()
    {
        if (testDevice)
        {
            // With testDevice set, the simulator and one device id are registered as test devices
            // on the request.
            request = new AdRequest.Builder().AddTestDevice(AdRequest.TestDeviceSimulator).AddTestDevice("YOUR_TEST_DEVICE_ID").Build();
        }

        else request = new AdRequest.Builder().Build();

        if(Debug.isDebugBuild)
            Debug.Log(string.Format("[Admob] built ad request for {0}",adUnitId));
        
        // AdMob reports rewards through this event rather than through Show, which is why the
        // reward type must be set before the ad is shown.
        RewardBasedVideoAd.Instance.OnAdRewarded += _AdmobRewarded;
        RewardBasedVideoAd.Instance.OnAdLoaded += (a, b) =>
        {
            Debug.Log("[Admob] reward video loaded from: " + adUnitId);
        };

        RewardBasedVideoAd.Instance.OnAdFailedToLoad += (a, b) =>
        {
            Debug.Log("[Admob] failed to load. switching to UnityAds...");
        };
        LoadAd();
    }

    void OnDestroy()
    {
        // The ad client outlives this object, so its reward must not reach it once destroyed.
        RewardBasedVideoAd.Instance.OnAdRewarded -= _AdmobRewarded;
    }

    public void ShowSpecialOffer()
    {
        // The offer is only considered once the stored mail flag is non-zero; otherwise the bonus
        // object is left as it is. The single | evaluates both readiness checks before combining
        // them.
        if (PlayerPrefs.GetInt(MailFeedback.SEND_MAIL_KEY) != 0)
        {
            if (RewardBasedVideoAd.Instance.IsLoaded() | UnityAds.Instance.IsReady)
            {
                bonus.SetActive(true);
            }
            else
            {
                bonus.SetActive(false);
            }
        }
    }

    /// <summary>
    /// forcedDisable takes priority over forcedEnable; with neither flag set, the button is
    /// interactable only when at least one network has an ad ready.
    /// </summary>
    public void RefreshFreeSaveMeButton(bool forcedDisable = false, bool forcedEnable = false)
    {
        if (forcedDisable)
        {
            buttonVideo.interactable = false;
            return;
        }

        if (forcedEnable)
        {
            buttonVideo.interactable = true;
            return;
        }

        buttonVideo.interactable = _IsAdmobLoadedAd || UnityAds.Instance.IsReady;
    }

    public void SaveMe()
    {         
        _Show(RewardType.SaveMe);
    }

    public void BuyCoin()
    {
        _Show(RewardType.BuyCoin);
        // The bonus offer is hidden even when neither network had an ad to show.
        bonus.SetActive(false);
    }

    public void LoadAd()
    {
        try
        {
            // No new request is made while an ad is already loaded; a UnityException from the SDK
            // is logged and not rethrown.
            if (!RewardBasedVideoAd.Instance.IsLoaded())
            {
                RewardBasedVideoAd.Instance.LoadAd(request, adUnitId);
            }
        }

        catch (UnityException e)
        {
            Debug.Log("[Admob] " + e.Message);
        }
    }

    /// <summary>
    /// When neither network is ready nothing is shown, but _typeRewarded still changes to the
    /// requested type.
    /// </summary>
    void _Show(RewardType type)
    {
        _typeRewarded = type;

        if (_IsAdmobLoadedAd)
        {
            StartCoroutine(ShowBaseVideo());            
        }
        
        else if (UnityAds.Instance.IsReady)
        {
            UnityAds.Instance.ShowVideoAd();
        }
    }

    void _AdmobRewarded(object sender, Reward e)
    {
        _ProcessReward();
        Debug.Log("[Admob] Rewarded Player !");
        Analytic.instance.WatchAdLog("Admob");
    }

    void _ProcessReward()
    {        
        switch (_typeRewarded)
        {
            case RewardType.SaveMe:
                FindObjectOfType<PlayerState>().SaveMe();
                break;

            case RewardType.BuyCoin:
                CoinTable.instance.AddCoin(CoinTable.coinFree);
                break;

            default:
                break;
        }
    }

    bool _IsAdmobLoadedAd
    {
        get
        {
            return RewardBasedVideoAd.Instance.IsLoaded();
        }
    }

    /// <summary>
    /// Waits one frame after the loaded check and then shows the ad.
    /// </summary>
    IEnumerator ShowBaseVideo()
    {
        if (RewardBasedVideoAd.Instance.IsLoaded())
        {
            yield return null;
            RewardBasedVideoAd.Instance.Show();
        }
    }
}
