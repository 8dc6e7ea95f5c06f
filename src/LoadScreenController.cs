/*
 * Runs the startup loading screen. Each frame Update reads the shared
 * GlobalVars.Instance.IsLoading state and, depending on it, asks serverController for admin, promo
 * and game data, moves the loading bar, or hands off to CheckVersion, so the shared state alone
 * decides which step runs next. CheckVersion then shows the maintenance path, the version menu, or
 * loads nextScene after duration seconds. Server or timeout states show the error menu instead.
 * Start separately copies Share.png from streaming assets into persistent storage when it is
 * missing.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using System.IO;

public class LoadScreenController : MonoBehaviour
{
    public float duration;

    public GameObject VersionMenu;
    public Button VersionButton;

    public GameObject ErrorMenu;
    public Button ErrorButton;

    public string nextScene;

    public ServerController serverController;

    public GameObject LoadingLandscape;
    public GameObject LoadingPortrait;
    public GameObject LoadingBarObj;
    public Slider LoadingBarSlider;
    public Text LoadingPercentTxt;

    private void Start()
    {
        // The copy happens only when the file is absent, so it is written once and reused on later
        // launches.
        if (!File.Exists(Application.persistentDataPath + "/Share.png"))
        {
            StartCoroutine(MoveShareImage());
        }
    }

    IEnumerator MoveShareImage()
    {
        yield return new WaitForEndOfFrame();
        // WWW is used because streaming assets may sit inside the app package, where File cannot
        // read them.
        WWW www = new WWW(Application.streamingAssetsPath + "/Share.png");
        yield return www;
        File.WriteAllBytes(Application.persistentDataPath + "/Share.png", www.bytes);
    }

    IEnumerator GoHome(float delay)
    {
        yield return new WaitForSeconds(delay);
        SceneManager.LoadScene(nextScene);
    }

    // Update is called once per frame
    void Update()
    {
        // Update polls the shared loading state every frame. A branch repeats each frame until the
        // state changes, so AppStart calls GetAdminData again until that happens.
        if (GlobalVars.Instance.IsLoading == GlobalVars.LoadingState.ServerError || GlobalVars.Instance.IsLoading == GlobalVars.LoadingState.LoadingTimeOut)
        {
            Debug.Log("Amazontrack GotoErrorCheck");
            // GotoErrorCheck sets NetworkError, which no branch matches, so the error menu is
            // shown once and server polling stops.
            GotoErrorCheck();
            LoadingBarObj.SetActive(false);
        }
        else if (GlobalVars.Instance.IsLoading == GlobalVars.LoadingState.ServerAllDataFinished)
        {
            Debug.Log("Amazontrack CheckVersion");
            CheckVersion();
        }
        else if (GlobalVars.Instance.IsLoading == GlobalVars.LoadingState.AppStart)
        {
            serverController.GetAdminData();
        }
        else if (GlobalVars.Instance.IsLoading == GlobalVars.LoadingState.LoadingAdminFinished)
        {
            // These calls repeat every frame for as long as the state stays LoadingAdminFinished.
            serverController.GetPromoData();
            serverController.SetBanners();
            LoadingBarSlider.value = 0.7f;
        }
        else if (GlobalVars.Instance.IsLoading == GlobalVars.LoadingState.LoadingPromoFinished)
        {
            serverController.GetGameData();
            LoadingBarSlider.value = 0.85f;
        }
        else if (GlobalVars.Instance.IsLoading == GlobalVars.LoadingState.LoadingDataFinished)
        {
            Debug.Log("Amazontrack SetData");
            GlobalVars.Instance.SetData();
            // Moving the state here makes SetData run once and sends the next frame to
            // CheckVersion.
            GlobalVars.Instance.IsLoading = GlobalVars.LoadingState.ServerAllDataFinished;

            FinishLoadingBar();
        }

        // The bar creeps forward by 1/30 per second between the fixed checkpoints; one second
        // after the 0.7 checkpoint it reads about 0.733, shown as "73%" because the cast
        // truncates.
        LoadingBarSlider.value += Time.deltaTime / 30;
        LoadingPercentTxt.text = ((int)(LoadingBarSlider.value * 100) + "%");
    }

    void CheckVersion()
    {
        // Leaving ServerAllDataFinished first keeps Update from calling CheckVersion again, so
        // GoHome starts only once.
        GlobalVars.Instance.IsLoading = GlobalVars.LoadingState.StartMenus;

        if (GlobalVars.Instance.ServerMaintenance == "on")
        {
            Debug.Log("Amazontrack GotoMaintenance");
            GotoMaintenance();
        }
        else if (GlobalVars.Instance.versionNumber > GlobalVars.Instance.DEFAULTVERSIONUMBER)
        {
            Debug.Log("Amazontrack GotoVersionCheck");
            GotoVersionCheck();
        }
        else
        {
            Debug.Log("Amazontrack GotoMainMenu");
            GotoMainMenu();
        }
    }

    void FinishLoadingBar()
    {
        LoadingBarSlider.value = 1f;
        LoadingPercentTxt.text = ("100 %");
    }

    public void GotoVersionCheck()
    {
        VersionMenu.SetActive(true);
        if (GlobalVars.Instance.FIRETV == true)
        {
            // On Fire TV the button is selected so the remote has focus on it.
            VersionButton.Select();
        }
    }

    public void GotoErrorCheck()
    {
        ErrorMenu.SetActive(true);
        if (GlobalVars.Instance.FIRETV == true)
        {
            ErrorButton.Select();
        }
        GlobalVars.Instance.IsLoading = GlobalVars.LoadingState.NetworkError;
    }

    public void OnClickErrorButton()
    {
        Application.Quit();
    }

    public void GotoVersionStore()
    {
        // Opens the store page from GlobalVars.Instance.gameURL for the version menu's update
        // button.
        Application.OpenURL(GlobalVars.Instance.gameURL);
    }

    void GotoMaintenance()
    {
    }

    void GotoMainMenu()
    {
        // Load home
        StartCoroutine(GoHome(duration));
    }
}
