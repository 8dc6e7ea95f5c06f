using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using UnityEngine;
using SimpleJSON;

namespace Crypto
{
/// <summary>
/// Client of the tournaments service. Each call is a coroutine with WWW; the reply is read with
/// SimpleJSON and handed to the caller's callback as (success, string).
/// </summary>
public class GameOnController : MonoBehaviour
{
	public static GameOnController _instance = null;
	public static GameOnController Instance { get { return _instance; } }

	// Set like the other inspector values: the service's base URL (ending in '/') and the game's key.
	public string ServiceURL = string.Empty;
	public string GameApiKey = string.Empty;

	[System.NonSerialized]
	public string TournamentList = string.Empty;
	[System.NonSerialized]
	public string LeaderboardsList = string.Empty;

	private string sessionId = string.Empty;

	void Awake()
	{
		_instance = this;
	}

	private static string Quote(string value)
	{
		return "\"" + (value ?? string.Empty).Replace("\\", "\\\\").Replace("\"", "\\\"") + "\"";
	}

	/// <summary>
	/// A call that needs a session first authenticates a player registered in an earlier run.
	/// </summary>
	IEnumerator Request(string path, string body, bool needsSession, Action<WWW> done)
	{
		if (needsSession && sessionId == string.Empty && PlayerPrefs.GetString("GameOnPlayerId") != string.Empty)
		{
			yield return Auth(null);
		}
		Dictionary<string, string> headers = new Dictionary<string, string>();
		headers["x-api-key"] = GameApiKey;
		headers["Content-Type"] = "application/json";
		headers["session-id"] = sessionId;
		WWW www = new WWW(ServiceURL + path, body == null ? null : Encoding.UTF8.GetBytes(body), headers);
		yield return www;
		Debug.Log("GameOn " + path + " " + (www.error == null ? "ok" : www.error));
		done(www);
		www.Dispose();
	}

	public void RegisterPlayer(string name, Action<bool, string> callback)
	{
		StartCoroutine(Request("players/register", "{\"playerName\":" + Quote(name) + "}", false, www =>
		{
			if (www.error == null)
			{
				var N = JSON.Parse(www.text);
				PlayerPrefs.SetString("GameOnPlayerId", N["externalPlayerId"]);
				PlayerPrefs.SetString("GameOnPlayerToken", N["playerToken"]);
				PlayerPrefs.Save();
			}
			callback(www.error == null, www.error ?? string.Empty);
		}));
	}

	public void AuthPlayer(Action<bool, string> callback)
	{
		StartCoroutine(Auth(callback));
	}

	IEnumerator Auth(Action<bool, string> callback)
	{
		string body = "{\"externalPlayerId\":" + Quote(PlayerPrefs.GetString("GameOnPlayerId")) +
			",\"playerToken\":" + Quote(PlayerPrefs.GetString("GameOnPlayerToken")) +
			",\"playerName\":" + Quote(GlobalVars.Instance.PlayerName) + "}";
		yield return Request("players/auth", body, false, www =>
		{
			if (www.error == null)
			{
				sessionId = JSON.Parse(www.text)["sessionId"];
			}
			if (callback != null)
			{
				callback(www.error == null, www.error ?? string.Empty);
			}
		});
	}

	/// <summary>
	/// Keeps the list and makes the first tournament that the player can enter the current one.
	/// </summary>
	public void LoadTournamentList(Action<bool, string> callback)
	{
		StartCoroutine(Request("tournaments", null, true, www =>
		{
			if (www.error != null)
			{
				callback(false, www.error);
				return;
			}
			TournamentList = www.text;
			var tournaments = JSON.Parse(TournamentList)["tournaments"];
			GlobalVars.Instance.PrizeList = new List<GlobalVars.Prizes>();
			for (int i = 0; i < tournaments.Count; i++)
			{
				if (tournaments[i]["canEnter"].AsBool)
				{
					GlobalVars.Instance.CurrentTournamentID = tournaments[i]["tournamentId"];
					var prizes = tournaments[i]["prizes"];
					for (int p = 0; p < prizes.Count; p++)
					{
						GlobalVars.Prizes prize = new GlobalVars.Prizes();
						prize.id = prizes[p]["prizeId"];
						prize.name = prizes[p]["title"];
						GlobalVars.Instance.PrizeList.Add(prize);
					}
					break;
				}
			}
			callback(true, TournamentList);
		}));
	}

	/// <summary>
	/// Gives the match id, or "ended" when the service says that the tournament has ended.
	/// </summary>
	public void EnterTournament(string tournamentId, Action<bool, string> callback)
	{
		StartCoroutine(Request("tournaments/" + tournamentId + "/enter", "{}", true, www =>
		{
			if (www.error == null)
			{
				GlobalVars.Instance.CurrentMatchID = JSON.Parse(www.text)["matchId"];
				callback(true, GlobalVars.Instance.CurrentMatchID);
			}
			else if ((string)JSON.Parse(www.text)["errorCode"] == "TOURNAMENT_ENDED")
			{
				callback(true, "ended");
			}
			else
			{
				callback(false, www.error);
			}
		}));
	}

	public void GetMatches(Action<bool, string> callback)
	{
		StartCoroutine(Request("matches", null, true, www =>
		{
			if (www.error == null)
			{
				var matches = JSON.Parse(www.text)["matches"];
				for (int i = 0; i < matches.Count; i++)
				{
					if ((string)matches[i]["tournamentId"] == GlobalVars.Instance.CurrentTournamentID)
					{
						GlobalVars.Instance.CurrentMatchID = matches[i]["matchId"];
					}
				}
			}
			callback(www.error == null, www.error == null ? www.text : www.error);
		}));
	}

	public void EnterMatch(string matchId, Action<bool, string> callback)
	{
		StartCoroutine(Request("matches/" + matchId + "/enter", "{}", true, www =>
		{
			callback(www.error == null, www.error == null ? www.text : www.error);
		}));
	}

	/// <summary>
	/// Lists the player's matches that hold an unclaimed prize, and makes the last one the one to claim.
	/// </summary>
	public void PreloadUnclaimedMatches()
	{
		StartCoroutine(Request("matches", null, true, www =>
		{
			if (www.error != null)
			{
				return;
			}
			List<GlobalVars.TournmamentDetail> details = new List<GlobalVars.TournmamentDetail>();
			string claimID = string.Empty;
			var matches = JSON.Parse(www.text)["matches"];
			for (int i = 0; i < matches.Count; i++)
			{
				if (UnclaimedPrize(matches[i]) != string.Empty)
				{
					GlobalVars.TournmamentDetail detail = new GlobalVars.TournmamentDetail();
					detail.matchID = matches[i]["matchId"];
					detail.tournamentDetail = matches[i]["tournamentDetails"].ToString();
					details.Add(detail);
					claimID = detail.matchID;
				}
			}
			GlobalVars.Instance.TournamentDetails = details;
			GlobalVars.Instance.PrizeClaimID = claimID;
		}));
	}

	private static string UnclaimedPrize(JSONNode match)
	{
		var prizes = match["awardedPrizes"];
		for (int p = 0; p < prizes.Count; p++)
		{
			if ((string)prizes[p]["status"] == "unclaimed")
			{
				return prizes[p]["awardedPrizeId"];
			}
		}
		return string.Empty;
	}

	/// <summary>
	/// Gives the id of the match's awarded, unclaimed prize, or an empty string.
	/// </summary>
	public void CheckPrizes(string matchId, Action<bool, string> callback)
	{
		StartCoroutine(Request("matches/" + matchId, null, true, www =>
		{
			callback(www.error == null, www.error == null ? UnclaimedPrize(JSON.Parse(www.text)) : string.Empty);
		}));
	}

	/// <summary>
	/// Gives the claimed prize's prizeInfo, the coins that it is worth.
	/// </summary>
	public void ClaimPrize(string prizeId, Action<bool, string> callback)
	{
		StartCoroutine(Request("prizes/claim", "{\"awardedPrizeIds\":[" + Quote(prizeId) + "]}", true, www =>
		{
			callback(www.error == null, www.error == null ? (string)JSON.Parse(www.text)["prizes"][0]["prizeInfo"] : string.Empty);
		}));
	}

	public void GetLeaderboards(Action<bool, string> callback)
	{
		StartCoroutine(Request("matches/" + GlobalVars.Instance.CurrentMatchID + "/leaderboard", null, true, www =>
		{
			if (www.error == null)
			{
				LeaderboardsList = www.text;
			}
			callback(www.error == null, www.error == null ? www.text : www.error);
		}));
	}
}
}
