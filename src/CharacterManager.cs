using UnityEngine;
using UnityEngine.UI;

public class CharacterManager : MonoBehaviour
{
    /// <summary>
    /// Instance.
    /// </summary>
    public static CharacterManager Instance;

    /// <summary>
    /// The save key for saving currently selected character
    /// </summary>
    public static readonly string CURRENT_CHARACTER_KEY = "WELLAZO_CURRENT_CHARACTER";
    
    /// <summary>
    /// The currently selected character index
    /// </summary>
    public int selectedCharacterIdx = 0;

    /// <summary>
    /// The characters list.
    /// </summary>
    public GameObject[] characters;

    /// <summary>
    /// The characters_2d list.
    /// </summary>
    public GameObject[] characters_2d;

    /// <summary>
    /// The m_content.
    /// </summary>
    public GameObject m_content;

    /// <summary>
    /// The car view.
    /// </summary>
    public Transform carView;

    /// <summary>
    /// The lock color.
    /// </summary>
	public Color lockColor = Color.black;

    [Header("Object References")]

    /// <summary>
    /// The total coins text.
    /// </summary>
    public Text totalCoins;

    /// <summary>
    /// The price text.
    /// </summary>
    public Text priceText;

    /// <summary>
    /// The price image.
    /// </summary>
    public Image priceImg;

    /// <summary>
    /// The select button.
    /// </summary>
    public Button selectButon;

    /// <summary>
    /// The unlock button.
    /// </summary>
    public Button unlockButton;

    /// <summary>
    /// The lock button.
    /// </summary>
    public Button lockButton;

    /// <summary>
    /// Gets or sets the index of the current character.
    /// </summary>
    /// <value>The index of the current character.</value>
    public int CurrentCharacterIndex
    {
        get
        {
            // by default we return the first character
            return PlayerPrefs.GetInt(CURRENT_CHARACTER_KEY, 0);
        }

        set
        {
            PlayerPrefs.SetInt(CURRENT_CHARACTER_KEY, value);
            // Saving right away keeps the choice even if the app is closed without a clean quit.
            PlayerPrefs.Save();
        }
    }

    /// <summary>
    /// Awake this instance.
    /// </summary>
    void Awake()
    {
        // The most recently awoken instance replaces any earlier one.
        Instance = this;
    }

    /// <summary>
    /// Start this instance.
    /// </summary>
    void Start()
    {
        // updateShopCoins
        ShowTotalCoin();

        // When nothing has been saved yet, this is 0, the first car.
        int selectedCharacter = CurrentCharacterIndex;
        // Select and Unlock act on the saved car shown below until another icon is clicked.
        selectedCharacterIdx = selectedCharacter;



        // adding cars icon in scroll view and then binding click events for car selection
        for (int i = 0; i < characters_2d.Length; i++)
        {
            GameObject carIcon = Instantiate(characters_2d[i]);
            // worldPositionStays false keeps the prefab's local layout inside the scroll content
            // instead of preserving its world position.
            carIcon.transform.SetParent(m_content.transform, false);
            CharacterPref preference = carIcon.GetComponent<CharacterPref>();
            // This index is what later maps a clicked icon back to characters[i] and to the child
            // at position i.
            preference.characterSequenceNumber = i;

            // 車種購入費用
            // last 2 items are exclusive cars so let's mark them exclusive and not unlockable with normal coins
            if (i < characters_2d.Length-2)
            {
                // Only the first Length-2 entries are read, so CarProducts needs at least that
                // many items, in the same order as characters_2d.
                preference.price = GlobalVars.Instance.CarProducts[i].amount;

                // 無料車は取得リワードとみなしてアンロックしていたが、
                // 現状仕様では無料車はプレイ開始時の初期車設定のため、コンバイン処理はオミットした。
                if (GlobalVars.Instance.CarProducts[i].amount == 0)
                {
                    // A price of 0 marks the car as free, which also hides its price label.
                    preference.isFree = true;
                }
            }
            else
            {
                // Exclusive cars keep their default price; ShowCarInfo hides it and never offers
                // the unlock button for them, whatever the coin count.
                preference.isExclusive = true;
            }
        }

        // show selected characterstats on load
        ShowCarInfo(selectedCharacter);

    }

    /// <summary>
    /// Shows the car info.
    /// </summary>
    /// <param name="idx">Index of car.</param>
    public void ShowCarInfo(int idx)
    {
        // Child index must equal car index, so m_content must hold only the icons added in Start,
        // in the same order as characters_2d and characters.
        CharacterPref currentpreference = m_content.transform.GetChild(idx).GetComponent<CharacterPref>();
        
        // highlighting current car
        currentpreference.ShowBorder(true);

        // shows price and currency if price is not free
        if (!currentpreference.isFree && !currentpreference.isExclusive)
        {
            priceText.gameObject.SetActive(true);
            priceText.text = currentpreference.price.ToString();
            priceImg.gameObject.SetActive(true);
        }
        else // else price info should be blank to avoid 0 text (free text has been removed)
        {
            priceText.gameObject.SetActive(false);
            priceImg.gameObject.SetActive(false);
        }
        
        // if character is already unlocked then showing select button
        if (currentpreference.IsUnlocked)
        {
            unlockButton.gameObject.SetActive(false);
            lockButton.gameObject.SetActive(false);
            selectButon.gameObject.SetActive(true);
        }

        // if character is not unlocked then showing unlock button
        else
        {
            selectButon.gameObject.SetActive(false);
            // Buying is offered only when coins cover the full price; otherwise the lock button is
            // shown.
            if (WellaZo.CoinManager.Instance.Coins >= currentpreference.price && !currentpreference.isExclusive)
            {
                unlockButton.gameObject.SetActive(true);
                lockButton.gameObject.SetActive(false);
            }

            else
            {
                unlockButton.gameObject.SetActive(false);
                lockButton.gameObject.SetActive(true);
            }
        }

        // code to instantiate 3d car in show room        
        for (int i = 0; i < carView.childCount; i++)
        {
            // Destroy is deferred to the end of the frame, so childCount stays fixed during this
            // loop and every old preview is removed; for one frame they coexist with the new one.
            Destroy(carView.GetChild(i).gameObject);
        }
        Instantiate(characters[idx], carView);
    }

    /// <summary>
    /// Shows the total coin.
    /// </summary>
    public void ShowTotalCoin()
    {
        totalCoins.text = WellaZo.CoinManager.Instance.Coins.ToString();
    }

    /// <summary>
    /// Changes the car lock and unlock status.
    /// </summary>
    public void ChangeCharacterStatus()
    {
        for (int i = 0; i < m_content.transform.childCount; i++)
        {
            CharacterPref preference = m_content.transform.GetChild(i).GetComponent<CharacterPref>();

            // reloading status will change the lock and unlock status of car
            preference.ChangeStatus();
        }
    }

    /// <summary>
    /// Hides the border of all cars by disabling the highlighter of car icon
    /// </summary>
    public void HideBorderAll()
    {
        // this functions goes thru all cars to disable the highlighter
        for (int i = 0; i < m_content.transform.childCount; i++)
        {
            CharacterPref preference = m_content.transform.GetChild(i).GetComponent<CharacterPref>();

            // hiding current border
            preference.ShowBorder(false);
        }
    }

    /// <summary>
    /// Unlocks the character when you buy by deducting the price of character which is then saved as total coins
    /// <para>After deducting price from total coins and saving it, locked car icon is changed to unlocked car icon and is saved for future sessions  </para>
    /// </summary>
    public void UnlockCharacter()
    {
        // finding out the preference of currently selected character
        CharacterPref preference = m_content.transform.GetChild(selectedCharacterIdx).GetComponent<CharacterPref>();

        // Guards against an icon prefab that lacks a CharacterPref.
        if (preference != null)
        {
            // getting the unlock status after trying to unlock the car
            bool unlocked = preference.Unlock();

            // if unlocked then changing the lock icon to unlock icon for car icon in scroll view
            if (unlocked)
            {
                // Every icon is refreshed, not just the bought one, so all lock icons reflect the
                // new state.
                ChangeCharacterStatus();
                
                //changing button
                unlockButton.gameObject.SetActive(false);
                selectButon.gameObject.SetActive(true);
                // The hidden unlock button may have held focus, so the select button takes it when
                // the FIRETV flag is set.
                if (GlobalVars.Instance.FIRETV)
                {
                    selectButon.Select();
                }

                // playing unlock success sound
                WellaZo.SoundManager.Instance.PlaySound(WellaZo.SoundManager.Instance.unlock, false, true, 1f);
            }
        }
    }

    /// <summary>
    /// Selects the character.
    /// </summary>
    public void SelectCharacter()
    {
        // save currently selected character to future sessions
        CurrentCharacterIndex = selectedCharacterIdx;

        // here mesh of player's ship is replaced with the currently selected car. you can optimize this
        MeshFilter meshFilter = GameManager.Instance.playerController.GetComponent<MeshFilter>();
        // The chosen prefab needs MeshFilter and MeshRenderer on its root; the collider reuses the
        // visual mesh.
        MeshCollider meshCollider = GameManager.Instance.playerController.GetComponent<MeshCollider>();
        MeshRenderer meshRenderer = GameManager.Instance.playerController.GetComponent<MeshRenderer>();
        meshFilter.sharedMesh = characters[selectedCharacterIdx].GetComponent<MeshFilter>().sharedMesh;
        meshCollider.sharedMesh = characters[selectedCharacterIdx].GetComponent<MeshFilter>().sharedMesh;
        meshRenderer.sharedMaterial = characters[selectedCharacterIdx].GetComponent<MeshRenderer>().sharedMaterial;


        Debug.Log("Replace Mesh here");
    }
}
