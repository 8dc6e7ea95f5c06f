using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class MoreGamesController : MonoBehaviour
{
    public List<Image> BannerImages;
    public List<GameObject> BannerButtons;

    private void Start()
    {
        // Buttons are there to start, and they get reset on show as of right now.
        for(int i = 0; i < GlobalVars.Instance.BannerList.Count; i ++)
        {
            BannerImages[i].sprite = GlobalVars.Instance.serverImages[i].sprite;
            BannerButtons[i].SetActive(true);
        }

    }

    public void OnBannerClicked(int index)
    {
        Application.OpenURL(GlobalVars.Instance.BannerList[index].bannerURL);
    }

    public void OnThanksBannerClicked(int index)
    {
        Application.OpenURL(GlobalVars.Instance.BannerList[index].bannerURL);
    }
}
