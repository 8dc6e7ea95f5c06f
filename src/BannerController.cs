/*
 * Shows one banner image at a time from lists held in GlobalVars, and opens a banner's link on
 * request. rotateAd moves the shared index thisCrossAd forward, wrapping it at BannersCrossToShow.
 * It then sets MainBanner's sprite from serverCrossImages at that same index. A server error or
 * the showCarAd flag decides which banner appears, if any.
 */
using UnityEngine;
using UnityEngine.UI;

public class BannerController : MonoBehaviour 
{
    public static BannerController _instance = null;
    public static BannerController Instance { get { return _instance; } }

    public Image MainBanner;
    public GameObject BannerObj;

    private bool Initialized = false;
    private int dealsSkipped = 0;
    void Awake()
    {
        // Each Awake overwrites the static, so the most recently awakened controller is Instance.
        _instance = this;
    }

    public void Initialize()
    {
        if(!Initialized)
        {

            Initialized = true;
        }
    }

    void OnEnable()
    {
        Initialize();
    }
    public string OpenURL(int ad)
    {
        // ad indexes BannerCrossList directly, and the URL that was opened is also returned to the
        // caller.
        string adURL = GlobalVars.Instance.BannerCrossList[ad].bannerURL;

        Application.OpenURL(adURL);

        return adURL;
    }
    public void rotateAd()
    {
        // The counter rises on every call, including each recursive skip below.
        GlobalVars.Instance.thisCrossAdCounter++;

        bool canUseServer = true;
        if (GlobalVars.Instance.ServerError)
        {
            canUseServer = false;
            // The flag is cleared in GlobalVars itself, so it stays off for later calls as well.
            GlobalVars.Instance.showCarAd = false;
        }

        if(GlobalVars.Instance.showCarAd)
        {
            BannerObj.SetActive (true);
            GlobalVars.Instance.thisCrossAd = 0;
            MainBanner.sprite = GlobalVars.Instance.serverCrossImages [0].sprite;
        }
        else
        {
            if (canUseServer)
            {
                BannerObj.SetActive(true);
                GlobalVars.Instance.thisCrossAd++;

                if (GlobalVars.Instance.thisCrossAd >= GlobalVars.Instance.BannersCrossToShow)
                {
                    // With three banners, index 2 becomes 3 and wraps to 0.
                    GlobalVars.Instance.thisCrossAd = 0;
                }

                // Once the game is unlocked, "deal" banners are skipped by rotating again. The
                // sprite below then uses the index that call settled on. After one full turn of
                // skips the deal banner stays, so a rotation of deals only still ends.
                if (GlobalVars.Instance.BannerCrossList[GlobalVars.Instance.thisCrossAd].action ==
                    "deal" && GlobalVars.Instance.gameUnlocked == 1 && dealsSkipped < GlobalVars.Instance.BannersCrossToShow)
                {
                    dealsSkipped++;
                    rotateAd();
                }
                dealsSkipped = 0;

                MainBanner.sprite = GlobalVars.Instance.serverCrossImages[GlobalVars.Instance.thisCrossAd].sprite;
            }
            else
            {
                // On a server error the banner is hidden and the index is left unchanged.
                BannerObj.SetActive(false);
            }
        }
    }
}
