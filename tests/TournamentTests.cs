/*
 * Tournament tests that drive the game through typed commands against a local tournament server,
 * seeded either with its default tournament or with the one-tournament Sprint JSON. Joined is the
 * common start: it boots, reaches the menu, clicks GameOnButton and waits until a match and the
 * popup version are stored. Tests then check saved PlayerPrefs, GlobalVars fields, on-screen
 * texts, selection focus and the World log. The timed tests set the static End before joining so
 * WaitForTheEnd can wait past the seeded tournament's end.
 */
using System.Collections.Generic;
using System.Reflection;
using Crypto;
using UnityEngine;
using Xunit;

public class TournamentTests
{
    /// <summary>
    /// One tournament ending 8 seconds after the server starts, with a single "Cup" prize whose
    /// prizeInfo is 300; tests that use it set End to now plus 8 seconds to match.
    /// </summary>
    const string Sprint = "{\"tournaments\":[{\"tournamentId\":\"sprint\",\"title\":\"Sprint\",\"endsInSeconds\":8,\"prizes\":[{\"prizeId\":\"cup\",\"title\":\"Cup\",\"prizeInfo\":\"300\"}]}]}";

    static World Joined(string seed = null, bool fireTV = false)
    {
        // Serve comes before Boot so the client is started against the server's URL.
        World w = new World().Serve(seed).Boot(fireTV).ToMenu();
        w.Run("click GameOnButton");
        // Joining is treated as finished only once both a match ID and the popup notice version
        // have been saved.
        w.Until(() => World.Vars.CurrentMatchID != string.Empty && PlayerPrefs.GetString("PopUpNoticeVersion") != string.Empty);
        return w;
    }

    static void WaitForTheEnd(World w)
    {
        // Waits until 1.5 seconds after End, for at most 15 seconds; with End set 8 seconds ahead,
        // that is about 9.5 seconds after the seeding test set it.
        w.Until(() => System.DateTime.UtcNow > End.AddSeconds(1.5), 15);
    }

    /// <summary>
    /// Shared by every test, which works only because the assembly turns off parallel test runs.
    /// </summary>
    static System.DateTime End;

    [Fact]
    public void ANewPlayerIsRegisteredAndEntersTheCurrentTournament()
    {
        using (World w = Joined())
        {
            w.Until(() => GameOnController.Instance.LeaderboardsList != string.Empty);
            // The default name is "Player" followed by the first four characters of the user GUID.
            string name = "Player" + World.Vars.UserGUID.Substring(0, 4);
            Assert.Equal(name, World.Vars.PlayerName);
            Assert.Equal(name, PlayerPrefs.GetString("PlayerName"));
            Assert.NotEqual(string.Empty, PlayerPrefs.GetString("GameOnPlayerId"));
            Assert.Equal("winter-rally", World.Vars.CurrentTournamentID);
            Assert.Equal("match-winter-rally", World.Vars.CurrentMatchID);
            Assert.Equal("winter-rally", PlayerPrefs.GetString("PopUpNoticeVersion"));
            Assert.Equal("Live Tournament", World.Text("GameOnButton"));
        }
    }

    [Fact]
    public void AFailedRegistrationSavesNoNameAndReturnsFocus()
    {
        // Serve is not called, so the client keeps World's default URL with no server behind it
        // and registration fails.
        using (World w = new World().Boot(fireTV: true).ToMenu())
        {
            // Clears the error flag and rechecks the button so it is shown and can be clicked.
            World.Vars.ServerError = false;
            World.Get<TournamentsItemController>("TournamentsItem").GameOnButtonCheck();
            w.Run("click GameOnButton");
            w.Until(() => w.Log.ToString().Contains("GameOn players/register "));
            // Two more frames let the failed register request be handled before the checks.
            w.Run("frames 2");
            Assert.Equal(string.Empty, PlayerPrefs.GetString("PlayerName"));
            Assert.Equal(string.Empty, PlayerPrefs.GetString("GameOnPlayerId"));
            Assert.Equal(string.Empty, World.Vars.PlayerName);
            // Booted in fireTV mode, so the test checks that focus goes back to PlayButton.
            Assert.Equal("PlayButton", World.Selected);
        }
    }

    [Fact]
    public void EnterNameRegistersATypedNameOnly()
    {
        using (World w = new World().Serve().Boot().ToMenu())
        {
            // A name made only of spaces is refused, and no player name is stored.
            w.Run("click OpenEnterNamePanel", "type NameField    ", "click NameOK", "wait 0.5");
            Assert.Equal(string.Empty, World.Vars.PlayerName);
            // An empty name keeps focus on the field and sends no registration.
            w.Run("type NameField", "click NameOK", "frames 2");
            Assert.Equal("NameField", World.Selected);
            Assert.Equal(string.Empty, PlayerPrefs.GetString("GameOnPlayerId"));
            w.Run("type NameField Speedy", "click NameOK");
            w.Until(() => PlayerPrefs.GetString("PopUpNoticeVersion") == "winter-rally");
            Assert.Equal("Speedy", PlayerPrefs.GetString("PlayerName"));
            Assert.NotEqual(string.Empty, GameOnController.Instance.TournamentList);
        }
    }

    [Fact]
    public void DetailsShowPrizesAndEndAndPlayEntersTheMatch()
    {
        End = System.DateTime.UtcNow.AddSeconds(8);
        using (World w = Joined(Sprint))
        {
            w.Run("click OpenLeaderboardsPanel", "click LeaderboardsPanelClose", "click OpenTournamentDetailsPanel", "click PlayTournament");
            Assert.Equal("Cup", World.Text("Prize0"));
            // dateEnd is read in Unix milliseconds from the server's tournament list, and the
            // expected label is built from it.
            long dateEnd = long.Parse(SimpleJSON.JSON.Parse(GameOnController.Instance.TournamentList)["tournaments"][0]["dateEnd"]);
            Assert.Equal(System.DateTimeOffset.FromUnixTimeMilliseconds(dateEnd).UtcDateTime.AddHours(-7).ToString("MM/dd/yy hh:mm tt") + " PST", World.Text("EndDate"));
            w.Until(() => w.Log.ToString().Contains("GameOn matches/match-sprint/enter ok"));
            Assert.False(World.Vars.DestroyTournamentList);
            // Setting the private sessionId to an invalid value makes the next match request come
            // back 401.
            FieldInfo session = typeof(GameOnController).GetField("sessionId", BindingFlags.NonPublic | BindingFlags.Instance);
            session.SetValue(GameOnController.Instance, "expired");
            w.Run("click PlayTournament");
            w.Until(() => w.Log.ToString().Contains("GameOn matches 401"));
            w.Run("frames 2");
            // After the 401 the tournament list is still kept.
            Assert.False(World.Vars.DestroyTournamentList);
            // Once the tournament has ended, Play marks the list for removal and queues the match
            // as the prize to claim.
            session.SetValue(GameOnController.Instance, string.Empty);
            WaitForTheEnd(w);
            w.Run("click PlayTournament");
            w.Until(() => World.Vars.DestroyTournamentList && World.Vars.PrizeClaimID == "match-sprint");
        }
    }

    [Fact]
    public void LeaderboardRowsMarkThePlayerAndCloseClears()
    {
        using (World w = Joined())
        {
            w.Until(() => GameOnController.Instance.LeaderboardsList != string.Empty);
            w.Run("click OpenLeaderboardsPanel");
            Transform rows = Engine.Find("LeaderboardsContent").transform;
            Assert.Equal(3, rows.childCount);
            // Rows are placed 50 units apart, going down from 0.
            Assert.Equal(new[] { 0f, -50f, -100f }, new[] { rows.GetChild(0).localPosition.y, rows.GetChild(1).localPosition.y, rows.GetChild(2).localPosition.y });
            // The content height is 3 rows times 50, which is 150.
            Assert.Equal(150f, ((RectTransform)rows).sizeDelta.y);
            // The player's own row shows "YOU" instead of the player's name.
            Assert.Equal("YOU", World.Get<LeaderboardsItemController>("LeaderboardPlayerRow(Clone)").NameText.text);
            Assert.Equal("Ace", rows.GetChild(0).GetComponent<LeaderboardsItemController>().NameText.text);
            Assert.Equal("3", World.Text("MyRank"));
            Assert.Equal("0", World.Text("MyScore"));
            // From the rows, the up arrow moves selection to the close button.
            w.Run("key UpArrow", "frames 1");
            Assert.Equal("LeaderboardsPanelClose", World.Selected);
            w.Run("click LeaderboardsPanelClose", "frames 1");
            // Closing the panel removes every row, and reopening it builds three again rather than
            // six.
            Assert.Equal(0, rows.childCount);
            w.Run("click OpenLeaderboardsPanel");
            Assert.Equal(3, rows.childCount);
        }
    }

    [Fact]
    public void AnEndedTournamentsPrizeIsClaimedOnceForCoins()
    {
        End = System.DateTime.UtcNow.AddSeconds(8);
        using (World w = Joined(Sprint))
        {
            WaitForTheEnd(w);
            string awarded = null;
            // The callback gives the ID of the awarded prize, which is then used for the second
            // claim.
            GameOnController.Instance.CheckPrizes("match-sprint", (ok, id) => awarded = id);
            w.Until(() => awarded != null);
            w.Run("click GameOnButton");
            w.Until(() => World.Shown("PrizePanel"));
            Assert.Equal("300 Coins", World.Text("PrizeText"));
            Assert.Equal(300, World.Vars.TotalCoins);
            // The 300 coins are counted in GlobalVars and also saved under the "snowflakes" pref.
            Assert.Equal(300, PlayerPrefs.GetInt("snowflakes"));
            Assert.False(World.Shown("GameOnButton"));

            bool? again = null;
            // A second claim of the same prize reports failure.
            GameOnController.Instance.ClaimPrize(awarded, (ok, info) => again = ok);
            w.Until(() => again != null);
            Assert.False(again);
            // Shows the button again and queues the same claim, then checks that clicking only
            // hides the button and the coins stay at 300.
            Engine.Find("GameOnButton").SetActive(true);
            World.Vars.PrizeClaimID = "match-sprint";
            w.Run("click GameOnButton");
            w.Until(() => !World.Shown("GameOnButton"));
            Assert.Equal(300, World.Vars.TotalCoins);
        }
    }

    [Fact]
    public void TheListMergesCachedAndServerTournamentsOnce()
    {
        using (World w = Joined(fireTV: true))
        {
            // Cached details hold one tournament the server lacks and one it also lists.
            World.Vars.TournamentDetails = new List<GlobalVars.TournmamentDetail>
            {
                new GlobalVars.TournmamentDetail { matchID = "m1", tournamentDetail = "{\"tournamentId\":\"old-cup\",\"title\":\"Old\",\"dateEnd\":1}" },
                new GlobalVars.TournmamentDetail { matchID = "m2", tournamentDetail = "{\"tournamentId\":\"winter-rally\",\"title\":\"Winter\",\"dateEnd\":1}" }
            };
            w.Run("click OpenTournamentsPanel", "frames 2");
            TournamentsUIController list = World.Get<TournamentsUIController>("TournamentsPanel");
            FieldInfo listed = typeof(TournamentsUIController).GetField("listedTournamentIDs", BindingFlags.NonPublic | BindingFlags.Instance);
            // "winter-rally" comes from both the cache and the server but is listed once, after
            // the cached "old-cup".
            Assert.Equal(new[] { "old-cup", "winter-rally" }, (List<string>)listed.GetValue(list));
            Assert.Equal("TournamentsPanelClose", World.Selected);
            w.Run("click TournamentsPanelClose");
            Assert.True(World.Vars.DestroyTournamentList);
            // With the cache empty, reopening lists only the server's tournament.
            World.Vars.TournamentDetails.Clear();
            w.Run("click OpenTournamentsPanel");
            Assert.Equal(new[] { "winter-rally" }, (List<string>)listed.GetValue(list));
        }
    }

    [Fact]
    public void AReturningPlayerIsAuthenticatedAgainAndTheButtonFollowsTheState()
    {
        using (World w = Joined())
        {
            // Booting again over the same data directory starts a returning player, and the button
            // is hidden until the update call.
            w.Boot().ToMenu();
            Assert.False(World.Shown("GameOnButton"));
            w.Run("call TournamentsItem TournamentsItemController GameOnUpdate true");
            w.Until(() => World.Vars.CurrentMatchID == "match-winter-rally" && World.Shown("GameOnButton"));
            Assert.Equal("Live Tournament", World.Text("GameOnButton"));
            Assert.NotEqual(string.Empty, GameOnController.Instance.TournamentList);
            // After the restart the tournament list is fetched again, but the leaderboards list is
            // not.
            Assert.Equal(string.Empty, GameOnController.Instance.LeaderboardsList);
            TournamentsItemController item = World.Get<TournamentsItemController>("TournamentsItem");
            // The check hides the button when there is a server error and also during gameplay.
            World.Vars.ServerError = true;
            item.GameOnButtonCheck();
            Assert.False(World.Shown("GameOnButton"));
            World.Vars.ServerError = false;
            World.Vars.InGameplay = true;
            item.GameOnButtonCheck();
            Assert.False(World.Shown("GameOnButton"));
        }
    }
}
