/*
 * Holds the buttons of the game's menus and moves the UI selection to the one a Select method
 * names, but only while GlobalVars.Instance.FIRETV is set; otherwise those calls select nothing.
 * The selection is made one frame later by a coroutine. Two flags track whether the store or skins
 * screen is open: the store and skins selectors set them, and SelectStoreExitReturnButton clears
 * them.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;

public class ButtonSelectorController : MonoBehaviour {

    /// <summary>
    /// Awake assigns this unconditionally, so the last controller to wake becomes Instance.
    /// </summary>
    public static ButtonSelectorController _instance = null;
    public static ButtonSelectorController Instance { get { return _instance; } }
    public Button MainButton;
    public Button StoreButton;
    public Button TournamentButton;
	public Button FirstSkinsButton;
    public Button SkinsButton;
	public Button SettingsButton;
	public Button MoreGamesButton;
    public Button PurchaseResponseButton;
    public Button PurchaseResponseOOCButton;
    public Button HelpButton;
	public Button ResultsButton;
	public Button OutOfLivesButton;
	public Button NotEnoughCoinsButton;
    public Button ThanksButton;
    public Button TutorialButton;
    public Button WelcomeButton;

	//InApp Promotions
    public Button PromoButton;
    public Button PromoButton2;
    public Button PromoButtonOOL;
    public Button PromoButtonCoins;
	public Button PrizeCloseButton;
    public Button CodeEntryButton;

    private Button StoreExitReturnButton;
    private bool IsStore = false;
    private bool IsSkins = false;

    void Awake() 
    {
        _instance = this;
    }

    void Start()
    {
    }

    void Update()
    {
    }
	void ButtonSelect(Button targetButton)
	{
		// Without the flag nothing is selected, but callers have already updated IsStore or
		// IsSkins before calling here.
		if (GlobalVars.Instance.FIRETV)
		{
			StartCoroutine(SelectButtonLater(targetButton));
		}
	}

	IEnumerator SelectButtonLater(Button targetButton) 
    { 
		// The selection is made on the next frame rather than during the calling one.
		yield return null; 
		// EventSystem ignores a request to select the object that is already selected. Clearing
		// first makes the target receive a fresh select even when it was selected before.
		UnityEngine.EventSystems.EventSystem.current.SetSelectedGameObject(null); 
		UnityEngine.EventSystems.EventSystem.current.SetSelectedGameObject(targetButton.gameObject);  
    }
    public void SelectMainButton()
    {
		// While results are showing, the main selection goes to ResultsButton instead.
		if (GlobalVars.Instance.IsResults)
		{
			ButtonSelect (ResultsButton);
		} else {
			ButtonSelect (MainButton);
		}
    }
    public void SelectStoreButton()
    {
        IsStore = true;
        ButtonSelect (StoreButton);
    }
	public void SetSkinsButton(Button temp)
	{
		// Replaces the target that SelectSkinsButton uses; nothing is selected here.
		SkinsButton = temp;
	}
	public void SelectSkinsButton()
    {
        IsSkins = true;
        ButtonSelect(SkinsButton);
    }
	public void SelectFirstSkinsButton()
	{
		IsSkins = true;
		ButtonSelect(FirstSkinsButton);
	}
	public void SelectSettingsButton()
    {
        ButtonSelect(SettingsButton);
    }
    public void SelectHelpButton()
    {
        ButtonSelect(HelpButton);
    }
	public void SelectMoreGamesButton()
	{
		ButtonSelect (MoreGamesButton);
	}
	public void SelectPurchaseResponseButton()
	{
		ButtonSelect (PurchaseResponseButton);
	}
	public void SelectPurchaseResponseOOCButton()
	{
		ButtonSelect (PurchaseResponseOOCButton);
	}

    public void SelectResultsButton()
    {
        ButtonSelect(ResultsButton);
    }
    public void SelectThanksButton()
    {
        ButtonSelect(ThanksButton);
    }
    public void SelectWelcomeButton()
    {
        ButtonSelect(WelcomeButton);
    }
	//PROMOS
	public void SelectPromoButton()
	{
		ButtonSelect (PromoButton);
	}
	public void SelectPromo2Button()
	{
		ButtonSelect (PromoButton2);
	}
	public void SelectPromoOOLButton()
	{
		ButtonSelect (PromoButtonOOL);
	}
	public void SelectPromoCoinsButton()
	{
		ButtonSelect (PromoButtonCoins);
	}
	//PRIZES
	public void SelectPrizeCloseButton()
	{
		// Only this selector and the tournament one skip a null button.
		if(PrizeCloseButton != null)
		{
			ButtonSelect (PrizeCloseButton);
		}
	}
	//Tournaments
	public void SelectTournamentDetailsButton()
	{
		if(TournamentButton != null)
		{
			ButtonSelect (TournamentButton);
		}
	}
    public void SelectOutOfLivesButton()
	{
		// Selects only when no lives remain; otherwise the current selection stays.
		if (GlobalVars.Instance.Lives <= 0)
		{
			ButtonSelect (OutOfLivesButton);
		}
	}
	public void SelectNotEnoughCoinsButton()
	{
		ButtonSelect (NotEnoughCoinsButton);
	}
    public void SelectTutorialButton()
    {
        ButtonSelect(TutorialButton);
    }
	public void SelectCodeEntryButton()
	{
		ButtonSelect (CodeEntryButton);
	}
    public void SelectStoreExitReturnButton()
	{
        // Only resets both flags; no button is selected.
        IsStore = false;
        IsSkins = false;
	}
	public bool InStore()
	{
		return IsStore;
	}
	public bool InSkins()
	{
		return IsSkins;
	}
}
