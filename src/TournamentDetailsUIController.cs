/*
 * Shows the prize names and the remaining tournament time whenever the panel is enabled, and runs
 * the play flow through Crypto.GameOnController callbacks: fetch matches, then enter the match
 * stored in GlobalVars.CurrentMatchID. If entering fails, it flags the shared tournament list to
 * be rebuilt and reloads unclaimed matches.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

public class TournamentDetailsUIController : MonoBehaviour
{
    public List<Text> PrizeTexts;
    public Text EndDate;
    
    // Start is called before the first frame update
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        
    }

    private void OnEnable()
    {
        Debug.Log("GameOn detailsenable start");
        // The loop is bounded by PrizeList, so PrizeTexts needs at least as many entries, and any
        // extra texts keep whatever they showed before.
        for (int i = 0; i < GlobalVars.Instance.PrizeList.Count; i++)
        {
            PrizeTexts[i].text = GlobalVars.Instance.PrizeList[i].name;
            Debug.Log("GameOn detailsenable prizes " + i + " " + GlobalVars.Instance.PrizeList[i].name);
        }
        // duration is the last dateEnd written by TournamentsItemController.OnEnable, so this
        // shows that tournament's time left.
        EndDate.text = GlobalVars.Instance.GetTournamentTimeLeftString(GlobalVars.Instance.duration) + " PST";
    }
    public void OnCloseButton()
    {
    }

    public void OnPlayTournamentClicked()
    {
        Crypto.GameOnController.Instance.GetMatches(GetMatchesCallback);
    }
    public void GetMatchesCallback(bool success, string error)
    {
        // A failed fetch leaves CurrentMatchID unconfirmed, so no match is entered.
        if (success)
        {
            Crypto.GameOnController.Instance.EnterMatch(GlobalVars.Instance.CurrentMatchID, EnterMatchesCallback);
        }
    }
    public void EnterMatchesCallback(bool success, string json)
    {
        if (success)
        {
            
        }
        else
        {
            // Raising this flag makes TournamentsUIController clear its items on its next enable.
            GlobalVars.Instance.DestroyTournamentList = true;
            Crypto.GameOnController.Instance.PreloadUnclaimedMatches();
            OnCloseButton();
        }
    }

    public void OnViewLeaderboardsClicked()
    {
        Crypto.GameOnController.Instance.GetLeaderboards(ViewLeaderboardsCallback);
    }

    public void ViewLeaderboardsCallback(bool success, string json)
    {
        
    }
}
