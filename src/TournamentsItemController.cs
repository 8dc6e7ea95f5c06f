/*
 * Drives the main tournament button. Its label and visibility come from shared GlobalVars state. A
 * click starts a chain of GameOnController requests, and each callback picks the next step. A
 * player with no name is registered, then authenticated, then the tournament list is loaded and
 * the current tournament is entered. A pending prize claim is checked and then claimed. Otherwise
 * the current tournament is entered directly. Enabling the component also parses the cached
 * tournament details and the fetched list once each, keeping the last dateEnd in
 * GlobalVars.duration.
 */
using UnityEngine;
using UnityEngine.UI;
using SimpleJSON;
using Crypto;

public class TournamentsItemController : MonoBehaviour
{
    public GameObject GameOnButton;
    public Text GameOnText;
    public UIManager uiManage;
    /// <summary>
    /// Each source is parsed at most once per component instance, because this class never sets
    /// these flags back to false.
    /// </summary>
    private bool preloadedTournaments, loadedTournaments;
    private bool JoinIsActive;
    /// <summary>
    /// Set by GameOnUpdate and read in EnterTournamentCallback, where it skips one leaderboard
    /// request and is then cleared.
    /// </summary>
    private bool update;
    public void OnEnable()
    {
        GameOnButtonCheck();
        string newTourneyID = string.Empty;
        string newTourneyTitle;
        string newDateEnd = string.Empty;
        long newEndDate;
        string TourneyStatus;

        if (!preloadedTournaments && GlobalVars.Instance.TournamentDetails != null)
        {
            if (GlobalVars.Instance.TournamentDetails.Count > 0)
            {
                for (int i = 0; i < GlobalVars.Instance.TournamentDetails.Count; i++)
                {
                    var TourneyDetails = JSON.Parse(GlobalVars.Instance.TournamentDetails[i].tournamentDetail);
                    Debug.Log("GameOn preloadedTournaments " + GlobalVars.Instance.TournamentDetails[i].tournamentDetail);
                    newTourneyID = TourneyDetails["tournamentId"];
                    newTourneyTitle = TourneyDetails["title"];
                    newDateEnd = TourneyDetails["dateEnd"];
                    // dateEnd must be an integer string. long.Parse throws otherwise, which stops
                    // the rest of OnEnable.
                    newEndDate = long.Parse(newDateEnd);
                    // Each pass overwrites duration, so after the loop it holds the last
                    // tournament's end time.
                    GlobalVars.Instance.duration = newEndDate;
                    TourneyStatus = "CLOSED";
                    Debug.Log("GameOn TournamentDetails tournament list " + newTourneyID + " " + newTourneyTitle + " " + newEndDate);
                }
            }
            preloadedTournaments = true;
        }

        if (!loadedTournaments && GameOnController.Instance.TournamentList != string.Empty)
        {
            var TourneyList = JSON.Parse(GameOnController.Instance.TournamentList);
            for (int i = 0; i < TourneyList["tournaments"].Count; i++)
            {
                newTourneyID = TourneyList["tournaments"][i]["tournamentId"];
                Debug.Log("GameOn TournamentList tournament id " + newTourneyID);
                newTourneyTitle = TourneyList["tournaments"][i]["title"];
                newDateEnd = TourneyList["tournaments"][i]["dateEnd"];
                newEndDate = long.Parse(newDateEnd);
                // This runs after the preloaded pass, so when both sources are present the fetched
                // list's last dateEnd is the one kept.
                GlobalVars.Instance.duration = newEndDate;
                bool canEnter = TourneyList["tournaments"][i]["canEnter"].AsBool;
                if (GlobalVars.IsStillTimeLeft(newEndDate))
                {
                    TourneyStatus = "OPEN";
                }
                else
                {
                    TourneyStatus = "CLOSED";
                }
                Debug.Log("GameOn TournamentList tournament list " + newTourneyID + " " + newTourneyTitle + " " + newEndDate);
            }
            loadedTournaments = true;
        }
    }

    public void GameOnUpdate(bool status)
    {
        GameOnController.Instance.PreloadUnclaimedMatches();
        GameOnController.Instance.LoadTournamentList(TourneyListCallback);
        update = status;
    }

    /// <summary>
    /// Branches are tested in priority order: server error, no player name, pending prize claim,
    /// current match, then cached details or a current tournament ID. Only some branches show the
    /// button, and InGameplay blocks showing it without hiding it. The prize-claim branch only
    /// changes the label and leaves visibility as it was.
    /// </summary>
    public void GameOnButtonCheck()
    {
        Debug.Log("GameOn ButtonCheck matchid " + GlobalVars.Instance.CurrentMatchID);
        Debug.Log("GameOn ButtonCheck tournamentid " + GlobalVars.Instance.CurrentTournamentID);
        if (GlobalVars.Instance.ServerError)
        {
            Debug.Log("GameOn ButtonCheck false");
            GameOnButton.SetActive(false);
        }
        else if (GlobalVars.Instance.PlayerName == string.Empty)
        {
            Debug.Log("GameOn ButtonCheck PlayerName");
            if (!GlobalVars.Instance.InGameplay)
            {
                GameOnButton.SetActive(true);
            }
            GameOnText.text = "Join Live Tournament Now";
        }
        else if (GlobalVars.Instance.PrizeClaimID != string.Empty)
        {
            Debug.Log("GameOn ButtonCheck PrizeClaimID");
            GameOnText.text = "Claim Prize";
        }
        else if (GlobalVars.Instance.CurrentMatchID != string.Empty)
        {
            GameOnText.text = "Live Tournament";
            if (!GlobalVars.Instance.restartingGame && !GlobalVars.Instance.InGameplay)
            {
                GameOnButton.SetActive(true);
            }
        }
        else if (GlobalVars.Instance.TournamentDetails != null)
        {
            Debug.Log("GameOn ButtonCheck TournamentDetails");
            if (GlobalVars.Instance.TournamentDetails.Count > 0)
            {
                Debug.Log("GameOn ButtonCheck TournamentDetails Count");
                if (!GlobalVars.Instance.InGameplay)
                {
                    GameOnButton.SetActive(true);
                }
                GameOnText.text = "Live Tournament Join";
            }
            else if (GlobalVars.Instance.CurrentTournamentID != string.Empty)
            {
                Debug.Log("GameOn ButtonCheck TournamentDetails CurrentTournamentID");
                if (!GlobalVars.Instance.InGameplay)
                {
                    GameOnButton.SetActive(true);
                }
                GameOnText.text = "Live Tournament Join";
            }
            else
            {
                Debug.Log("GameOn ButtonCheck TournamentDetails false");
                GameOnButton.SetActive(false);
            }
        }
        else
        {
            Debug.Log("GameOn ButtonCheck false");
            GameOnButton.SetActive(false);
        }
    }

    public void OnJoinClick()
    {
        update = false;
        if (GlobalVars.Instance.PlayerName == string.Empty)
        {
            ButtonSelectorController.Instance.SelectMainButton();
            // Needs a UserGUID of at least four characters. For example, a GUID beginning "a1b2"
            // gives "Playera1b2".
            string playerName = "Player" + GlobalVars.Instance.UserGUID.Substring(0, 4);
            // Stored before the request so RegisterCallback can save it once registration
            // succeeds, or clear it again when registration fails.
            GlobalVars.Instance.PlayerName = playerName;
            GameOnController.Instance.RegisterPlayer(playerName, RegisterCallback);
        }
        else if (GlobalVars.Instance.PrizeClaimID != string.Empty)
        {
            GameOnController.Instance.CheckPrizes(GlobalVars.Instance.PrizeClaimID, PrizeCheckCallback);
        }
        else
        {
            GameOnController.Instance.EnterTournament(GlobalVars.Instance.CurrentTournamentID, EnterTournamentCallback);
        }
    }

    void RegisterCallback(bool success, string error)
    {
        if (success)
        {
            // The name is saved only after the server accepts it, and authentication then
            // continues the join chain.
            GlobalVars.Instance.SavePlayerName(GlobalVars.Instance.PlayerName);
            GameOnController.Instance.AuthPlayer(AuthCallback);
        }
        else
        {
            // Clearing the name puts GameOnButtonCheck and OnJoinClick back on the registration
            // branch.
            GlobalVars.Instance.PlayerName = string.Empty;
            ButtonSelectorController.Instance.SelectMainButton();
        }
    }

    void AuthCallback(bool success, string error)
    {
        if (success)
        {
            GameOnController.Instance.PreloadUnclaimedMatches();
            GameOnController.Instance.LoadTournamentList(TourneyListCallback);
        }
    }

    /// <summary>
    /// After the list loads, the current tournament is entered. The button is refreshed whether or
    /// not the load succeeded.
    /// </summary>
    void TourneyListCallback(bool success, string error)
    {
        if (success)
        {
            GameOnController.Instance.EnterTournament(GlobalVars.Instance.CurrentTournamentID, EnterTournamentCallback);
        }
        GameOnButtonCheck();
    }
    void PrizeCheckCallback(bool success, string prizeID)
    {
        // Set before the outcome is known and set back to false on the failure path, so the list
        // is rebuilt only when a prize is actually claimed.
        GlobalVars.Instance.DestroyTournamentList = true;
        if (success && prizeID != string.Empty)
        {
            GameOnText.text = "Claim Prize";
            GameOnController.Instance.ClaimPrize(prizeID, ClaimPrizeCallback);
        }
        else
        {
            GlobalVars.Instance.DestroyTournamentList = false;
            GameOnButton.SetActive(false);
            ButtonSelectorController.Instance.SelectMainButton();
        }
    }
    void ClaimPrizeCallback(bool success, string prizeInfo)
    {
        if (success && prizeInfo != string.Empty)
        {
            GlobalVars.Instance.ClaimedPrize = prizeInfo;
            uiManage.ShowPrizeUI();
            // Clearing both IDs moves GameOnButtonCheck past the match branch on its next run.
            GlobalVars.Instance.CurrentTournamentID = string.Empty;
            GlobalVars.Instance.CurrentMatchID = string.Empty;
            GameOnButton.SetActive(false);
        }
    }

    public void EnterTournamentCallback(bool success, string myMatch)
    {
        if (success == true)
        {
            // The "ended" reply sends the flow to prize checking, using the current match ID
            // rather than the tournament ID.
            if (myMatch == "ended")
            {
                GlobalVars.Instance.DestroyTournamentList = true;
                GlobalVars.Instance.CurrentTournamentID = string.Empty;
                GameOnController.Instance.CheckPrizes(GlobalVars.Instance.CurrentMatchID, PrizeCheckCallback);
            }
            else
            {
                GameOnButtonCheck();
                // A GameOnUpdate refresh skips this one leaderboard request. A click-driven entry
                // still fetches the leaderboards.
                if (!update)
                {
                    GameOnController.Instance.GetLeaderboards(ViewLeaderboardsCallback);
                }
                else
                {
                    update = false;
                }
                // The entered tournament ID is saved in PlayerPrefs as PopUpNoticeVersion, and
                // Save writes it to disk immediately.
                GlobalVars.Instance.PopUpNoticeVersion = GlobalVars.Instance.CurrentTournamentID;
                PlayerPrefs.SetString("PopUpNoticeVersion", GlobalVars.Instance.PopUpNoticeVersion);
                PlayerPrefs.Save();
            }

        }
        else
        {
            if (!update)
            {
                GameOnController.Instance.GetLeaderboards(ViewLeaderboardsCallback);
            }
            else
            {
                update = false;
            }
            ButtonSelectorController.Instance.SelectMainButton();
        }
    }
    public void ViewLeaderboardsCallback(bool success, string json)
    {
        
    }
}
