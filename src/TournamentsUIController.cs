/*
 * Maintains the scrollable tournament list panel. On each enable it clears the list if
 * GlobalVars.DestroyTournamentList is set, then collects tournament IDs from the cached details
 * and the fetched list, skipping fetched IDs already seen. On Fire TV it moves controller focus
 * one frame later. DestroyList resets the load flags so the next enable reads both sources again.
 * OnCloseButton only raises the destroy flag, so clearing happens on the next enable rather than
 * on close.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.EventSystems;
using Crypto;
using SimpleJSON;

public class TournamentsUIController : MonoBehaviour
{
    public ScrollRect ScrollView;
    public GameObject ScrollViewContent;
    public Button CloseButton;
    private Button FirstItem;
    public GameObject TournamentPrefab;
    private List<GameObject> ListOfItems;
    private bool preloadedTournaments, loadedTournaments;
    private bool JoinIsActive;
    /// <summary>
    /// IDs already taken from either source. TournamentIDcheck uses it to skip fetched tournaments
    /// that are already listed.
    /// </summary>
    private List<string> listedTournamentIDs;
    public float padding;
    private float PrefabSize;
    private float OffsetY = 54f;
    private int TotalDisplayed = 5;
    private GameObject previousTourney;
    private bool CloseNavSet;

    // Start is called before the first frame update
    void Start()
    {
        // Unity runs Start after the first OnEnable, so these resets undo the flags set during
        // that first pass, and the next enable parses both sources again.
        CloseNavSet = false;
        preloadedTournaments = false;
        loadedTournaments = false;
    }

    private void DestroyList()
    {
        if (GlobalVars.Instance.DestroyTournamentList)
        {
            // Children are walked from last to first because detaching one shifts the indices of
            // those after it.
            for (int i = ScrollViewContent.transform.childCount - 1; i >= 0; i--)
            {
                Transform child = ScrollViewContent.transform.GetChild(i);
                // Detaching takes effect at once, while Destroy only removes the object at the end
                // of the frame, so childCount drops straight away.
                child.parent = null;
                Destroy(child.gameObject);
            }
            JoinIsActive = false;
            preloadedTournaments = false;
            loadedTournaments = false;
            CloseNavSet = false;
            // Lowering the flag keeps the next enable from clearing the list again.
            GlobalVars.Instance.DestroyTournamentList = false;
            ListOfItems = new List<GameObject>();
            listedTournamentIDs = new List<string>();
        }
    }

    // Update is called once per frame
    void Update()
    {
    }
    private void OnEnable()
    {
        DestroyList();
        string newTourneyID = string.Empty;
        string newTourneyTitle;
        string newDateEnd = string.Empty;
        long newEndDate;
        string TourneyStatus;

        if(ListOfItems == null)
        {
            ListOfItems = new List<GameObject>();
        }

        if (listedTournamentIDs == null)
        {
            listedTournamentIDs = new List<string>();
        }

        if (GlobalVars.Instance.TournamentDetails != null)
        {
            // Preloaded IDs are added without the duplicate check that the fetched list goes
            // through.
            if (!preloadedTournaments && GlobalVars.Instance.TournamentDetails.Count > 0)
            {
                for (int i = 0; i < GlobalVars.Instance.TournamentDetails.Count; i++)
                {
                    var TourneyDetails = JSON.Parse(GlobalVars.Instance.TournamentDetails[i].tournamentDetail);
                    newTourneyID = TourneyDetails["tournamentId"];
                    newTourneyTitle = TourneyDetails["title"];
                    newDateEnd = TourneyDetails["dateEnd"];
                    newEndDate = long.Parse(newDateEnd);
                    TourneyStatus = "CLOSED";
                    listedTournamentIDs.Add(newTourneyID);
                }
                preloadedTournaments = true;
            }
        }
        if (!loadedTournaments && GameOnController.Instance.TournamentList != string.Empty)
        {
            var TourneyList = JSON.Parse(GameOnController.Instance.TournamentList);
            
            for (int i = 0; i < TourneyList["tournaments"].Count; i++)
            {
                newTourneyID = TourneyList["tournaments"][i]["tournamentId"];

                if (TournamentIDcheck(newTourneyID))
                {
                    newTourneyTitle = TourneyList["tournaments"][i]["title"];
                    newDateEnd = TourneyList["tournaments"][i]["dateEnd"];
                    newEndDate = long.Parse(newDateEnd);
                    bool canEnter = TourneyList["tournaments"][i]["canEnter"].AsBool;
                    if (GlobalVars.IsStillTimeLeft(newEndDate))
                    {
                        TourneyStatus = "OPEN";
                    }
                    else
                    {
                        TourneyStatus = "CLOSED";
                    }

                    listedTournamentIDs.Add(newTourneyID);
                }
            }
            loadedTournaments = true;
        }

        // Chooses which button gets controller focus on Fire TV.
        if (JoinIsActive)
        {
            if (GlobalVars.Instance.FIRETV)
            {
                StartCoroutine(SelectJoinButtonLater());
            }
        }
        else
        {
            if (GlobalVars.Instance.FIRETV)
            {
                StartCoroutine(SelectCloseButtonLater());
            }
        }
    }
    /// <summary>
    /// Returns false only when the ID is already in listedTournamentIDs, found by a linear scan. A
    /// null list is created empty and the ID counts as new.
    /// </summary>
    private bool TournamentIDcheck(string myTourneyID)
    {
        if (listedTournamentIDs == null)
        {
            listedTournamentIDs = new List<string>();
            return true;
        }
       
        if (listedTournamentIDs.Count == 0)
        {
            return true;
        }

        for (int i = 0; i < listedTournamentIDs.Count; i++)
        {
            if (myTourneyID == listedTournamentIDs[i])
            {
                return false;
            }
        }
        return true;
    }
    private IEnumerator SelectCloseButtonLater()
    {
        // Waiting one frame lets the panel finish activating. Clearing the selection first makes
        // setting the close button count as a new selection, even if it was already selected.
        yield return null;
        EventSystem.current.SetSelectedGameObject(null);
        EventSystem.current.SetSelectedGameObject(CloseButton.gameObject);
    }
    private IEnumerator SelectJoinButtonLater()
    {
        yield return null;
        EventSystem.current.SetSelectedGameObject(null);
        EventSystem.current.SetSelectedGameObject(FirstItem.gameObject);
    }
    public void OnCloseButton()
    {
        GlobalVars.Instance.DestroyTournamentList = true;
    }

    /// <summary>
    /// Points the close button's down and left navigation at the target button. CloseNavSet records
    /// this, and DestroyList clears it.
    /// </summary>
    private void SetCloseButtonNavigation(Button target)
    {
        Navigation newNav = CloseButton.navigation;
        newNav.selectOnDown = target;
        newNav.selectOnLeft = target;
        CloseButton.navigation = newNav;
        CloseNavSet = true;
    }
}
