/*
 * Wraps the Unity Ads "rewardedVideo" placement and reports each view result through three
 * Notifier fields that other code assigns. Awake sets the static instance. Start initializes the
 * SDK with the platform's game id and attaches the result callback to the shared ShowOptions, so a
 * show that happens before Start runs gets no callback.
 */
using UnityEngine;
using UnityEngine.Advertisements;

public class UnityAds : MonoBehaviour {

    string _GAMEID;
    readonly string _IOS_ID = "YOUR_IOS_GAME_ID", _ANDROID_ID = "YOUR_ANDROID_GAME_ID";
    static UnityAds _instance;
    ShowOptions options = new ShowOptions();
    public Notifier UnityAdsShownFailed;
    public Notifier UnityAdsShownSkipped;
    public Notifier UnityAdsShownFinished;

    /// <summary>
    /// Platforms other than Android, the editor included, use the iOS game id.
    /// </summary>
    void DetectPlatform()
    {
        switch (Application.platform)
        {
            case RuntimePlatform.Android:
                _GAMEID = _ANDROID_ID;
                break;
            
            case RuntimePlatform.IPhonePlayer:
                _GAMEID = _IOS_ID;
                break;

            default:
                _GAMEID = _IOS_ID;
                break;
        }
    }

    /// <summary>
    /// Returns null when no instance has registered yet, only logging in that case. Because
    /// FindObjectsOfType returns an array, the count message is written whenever the instance is
    /// null.
    /// </summary>
    public static UnityAds Instance
    {
        get
        {
            if (_instance == null)
            {
                if (FindObjectsOfType<UnityAds>() != null)
                {
                    Debug.Log("[UnityAds] Duplicated objects :" + FindObjectsOfType<UnityAds>().Length);
                }
                Debug.Log("[UnityAds] not yet adding to scene.");
            }
            return _instance;
        }
    }

    void Awake()
    {
        _instance = this;
    }

    void Start()
    {
        DetectPlatform();

        Advertisement.Initialize(_GAMEID);

        if(Debug.isDebugBuild)
            Debug.Log("[UnityAds] registered with ID: " + _GAMEID);

        Debug.Log("[UnityAds] initialized: " + Advertisement.isInitialized);
        Debug.Log("[UnityAds] is supported: " + Advertisement.isSupported);
        Debug.Log("[UnityAds] test mode enabled: " + Advertisement.testMode);
        options.resultCallback = _HandlerCallback;
    }

    /// <summary>
    /// Each result invokes its notifier only when one has been assigned; any other value is just
    /// logged.
    /// </summary>
    void _HandlerCallback(ShowResult result)
    {
        switch (result)
        {
            case ShowResult.Failed:
                if(UnityAdsShownFailed!=null) UnityAdsShownFailed();
                break;

            case ShowResult.Skipped:
                if (UnityAdsShownSkipped != null) UnityAdsShownSkipped();
                break;

            case ShowResult.Finished:
                if (UnityAdsShownFinished != null) UnityAdsShownFinished();
                break;

            default:
                Debug.Log("[UnityAds] invalid result !");
                break;
        }
    }

    /// <summary>
    /// Checks the same placement that ShowVideoAd shows.
    /// </summary>
    public bool IsReady
    {
        get { return Advertisement.IsReady("rewardedVideo"); }
    }

    /// <summary>
    /// Does nothing when the placement is not ready, so no notifier fires in that case.
    /// </summary>
    public void ShowVideoAd()
    {      
        if (Advertisement.IsReady("rewardedVideo"))
        {
            Advertisement.Show("rewardedVideo",options);
        }       
    }
}
