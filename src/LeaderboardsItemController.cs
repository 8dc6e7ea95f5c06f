using UnityEngine;
using UnityEngine.UI;

public class LeaderboardsItemController : MonoBehaviour
{
    private string username;			// Name of player that the scores belong to
    private int rank;					// Global rank of player
    private int score;					// Score of the player
    public int ID = -1;                 // The ID for this item

    public Text RankText;				// Global rank
    public Text NameText;				// Name
    public Text ScoreText;				// Contains the score of this user

    /// <summary>
    /// Fills one row. For the current player's row the caller passes "YOU" as the name, so the
    /// shown name can differ from the server's player name.
    /// </summary>
    public void SetPrefabData(int myRank, string myName, int myScore)
    {
        username = myName;
        rank = myRank;
        score = myScore;

        RankText.text = rank.ToString();        // Set the rank to the display text
        NameText.text = username;               // Set the name to the display text
        ScoreText.text = score.ToString();      // Set the score to the display text
    }
}
