// Stand-in for the tournaments service (not the real one): its REST calls over state kept in memory.
// Every call but register and auth needs the session-id header of an authenticated player.
using System.Text.Json.Nodes;

public class Tournaments
{
    class Player { public string Id, Token, Name; }
    class Prize { public string Id, Title, PrizeInfo; }
    class Entrant { public Player Player; public long Score; }
    class Award { public string Id; public Prize Prize; public Player Winner; public bool Claimed; }

    class Tournament
    {
        public string Id, Title;
        public long DateEnd;
        public List<Prize> Prizes = new List<Prize>();
        public List<Entrant> Entrants = new List<Entrant>();
        public Award Award;
        public string MatchId { get { return "match-" + Id; } }
        public bool Ended { get { return Now() > DateEnd; } }
    }

    readonly List<Tournament> tournaments = new List<Tournament>();
    readonly Dictionary<string, Player> players = new Dictionary<string, Player>();
    readonly Dictionary<string, Player> sessions = new Dictionary<string, Player>();
    readonly object gate = new object();

    static long Now() { return DateTimeOffset.UtcNow.ToUnixTimeMilliseconds(); }

    /// <summary>Seed: tournaments with tournamentId, title, dateEnd (ms) or endsInSeconds, prizes and scores.</summary>
    public Tournaments(string seed)
    {
        foreach (JsonNode t in JsonNode.Parse(seed)["tournaments"].AsArray())
        {
            Tournament tournament = new Tournament
            {
                Id = (string)t["tournamentId"],
                Title = (string)t["title"],
                DateEnd = t["dateEnd"] != null ? (long)t["dateEnd"] : Now() + 1000 * (long)t["endsInSeconds"]
            };
            foreach (JsonNode p in t["prizes"]?.AsArray() ?? new JsonArray())
                tournament.Prizes.Add(new Prize { Id = (string)p["prizeId"], Title = (string)p["title"], PrizeInfo = (string)p["prizeInfo"] });
            foreach (JsonNode s in t["scores"]?.AsArray() ?? new JsonArray())
                tournament.Entrants.Add(new Entrant { Player = new Player { Id = Guid.NewGuid().ToString(), Name = (string)s["playerName"] }, Score = (long)s["score"] });
            tournaments.Add(tournament);
        }
    }

    public static void Map(WebApplication app, Tournaments state)
    {
        app.MapPost("/v1/players/register", (Delegate)(async (HttpContext c) => state.Register(await Body(c))));
        app.MapPost("/v1/players/auth", (Delegate)(async (HttpContext c) => state.Auth(await Body(c))));
        app.MapGet("/v1/tournaments", (HttpContext c) => state.Call(c, p => state.List()));
        app.MapPost("/v1/tournaments/{id}/enter", (HttpContext c, string id) => state.Call(c, p => state.Enter(p, id)));
        app.MapGet("/v1/matches", (HttpContext c) => state.Call(c, p => state.Matches(p)));
        app.MapGet("/v1/matches/{id}", (HttpContext c, string id) => state.Call(c, p => state.OneMatch(p, id, false)));
        app.MapPost("/v1/matches/{id}/enter", (HttpContext c, string id) => state.Call(c, p => state.OneMatch(p, id, true)));
        app.MapGet("/v1/matches/{id}/leaderboard", (HttpContext c, string id) => state.Call(c, p => state.Leaderboard(p, id)));
        app.MapPost("/v1/prizes/claim", (Delegate)(async (HttpContext c) => { JsonNode body = await Body(c); return state.Call(c, p => state.Claim(p, body)); }));
    }

    static async Task<JsonNode> Body(HttpContext c)
    {
        string text = await new StreamReader(c.Request.Body).ReadToEndAsync();
        try { return JsonNode.Parse(text) ?? new JsonObject(); } catch (System.Text.Json.JsonException) { return new JsonObject(); }
    }

    static IResult Error(int status, string code) { return Results.Json(new { errorCode = code, message = code }, statusCode: status); }

    IResult Call(HttpContext c, Func<Player, IResult> call)
    {
        lock (gate)
        {
            Player player;
            if (!sessions.TryGetValue(c.Request.Headers["session-id"].ToString(), out player)) return Error(401, "INVALID_SESSION");
            return call(player);
        }
    }

    IResult Register(JsonNode body)
    {
        lock (gate)
        {
            Player player = new Player { Id = Guid.NewGuid().ToString(), Token = Guid.NewGuid().ToString("N"), Name = (string)body["playerName"] };
            players[player.Id] = player;
            return Results.Json(new { externalPlayerId = player.Id, playerToken = player.Token });
        }
    }

    IResult Auth(JsonNode body)
    {
        lock (gate)
        {
            Player player;
            if (!players.TryGetValue((string)body["externalPlayerId"] ?? "", out player) || player.Token != (string)body["playerToken"])
                return Error(401, "INVALID_PLAYER");
            if (!string.IsNullOrEmpty((string)body["playerName"])) player.Name = (string)body["playerName"];
            string session = Guid.NewGuid().ToString();
            sessions[session] = player;
            return Results.Json(new { sessionId = session, sessionExpirationDate = Now() + 3600000 });
        }
    }

    IResult List()
    {
        return Results.Json(new
        {
            tournaments = tournaments.Select(t => new
            {
                tournamentId = t.Id, title = t.Title, dateEnd = t.DateEnd, canEnter = !t.Ended,
                prizes = t.Prizes.Select(p => new { prizeId = p.Id, title = p.Title, prizeInfo = p.PrizeInfo })
            })
        });
    }

    IResult Enter(Player player, string id)
    {
        Tournament t = tournaments.FirstOrDefault(x => x.Id == id);
        if (t == null) return Error(404, "TOURNAMENT_NOT_FOUND");
        if (t.Ended) return Error(400, "TOURNAMENT_ENDED");
        if (!t.Entrants.Any(e => e.Player == player)) t.Entrants.Add(new Entrant { Player = player });
        return Results.Json(new { matchId = t.MatchId, tournamentId = t.Id });
    }

    /// <summary>Once a tournament has ended, its top-ranked entrant is awarded its first prize.</summary>
    static List<Entrant> Ranked(Tournament t)
    {
        List<Entrant> ranked = t.Entrants.OrderByDescending(e => e.Score).ToList();
        if (t.Ended && t.Award == null && ranked.Count > 0 && t.Prizes.Count > 0)
            t.Award = new Award { Id = Guid.NewGuid().ToString(), Prize = t.Prizes[0], Winner = ranked[0].Player };
        return ranked;
    }

    object MatchJson(Player player, Tournament t)
    {
        Ranked(t);
        Award a = t.Award != null && t.Award.Winner == player ? t.Award : null;
        return new
        {
            matchId = t.MatchId, tournamentId = t.Id, title = t.Title, dateEnd = t.DateEnd, canEnter = !t.Ended,
            tournamentDetails = new { tournamentId = t.Id, title = t.Title, dateEnd = t.DateEnd },
            awardedPrizes = a == null ? new object[0] : new object[] { new { awardedPrizeId = a.Id, prizeId = a.Prize.Id, title = a.Prize.Title, status = a.Claimed ? "claimed" : "unclaimed" } }
        };
    }

    IResult Matches(Player player)
    {
        return Results.Json(new { matches = tournaments.Where(t => t.Entrants.Any(e => e.Player == player)).Select(t => MatchJson(player, t)).ToList() });
    }

    Tournament PlayersMatch(Player player, string matchId)
    {
        return tournaments.FirstOrDefault(t => t.MatchId == matchId && t.Entrants.Any(e => e.Player == player));
    }

    IResult OneMatch(Player player, string matchId, bool enter)
    {
        Tournament t = PlayersMatch(player, matchId);
        if (t == null) return Error(404, "MATCH_NOT_FOUND");
        if (enter && t.Ended) return Error(400, "TOURNAMENT_ENDED");
        return Results.Json(MatchJson(player, t));
    }

    IResult Leaderboard(Player player, string matchId)
    {
        Tournament t = PlayersMatch(player, matchId);
        if (t == null) return Error(404, "MATCH_NOT_FOUND");
        return Results.Json(new
        {
            leaderboard = Ranked(t).Select((e, i) => new { rank = i + 1, playerName = e.Player.Name, score = e.Score, isCurrentPlayer = e.Player == player })
        });
    }

    IResult Claim(Player player, JsonNode body)
    {
        List<string> ids = (body["awardedPrizeIds"]?.AsArray() ?? new JsonArray()).Select(n => (string)n).ToList();
        List<Award> awards = tournaments.Select(t => { Ranked(t); return t.Award; }).Where(a => a != null && ids.Contains(a.Id)).ToList();
        if (ids.Count == 0 || awards.Count != ids.Count || awards.Any(a => a.Winner != player || a.Claimed)) return Error(400, "PRIZE_NOT_CLAIMABLE");
        awards.ForEach(a => a.Claimed = true);
        return Results.Json(new { prizes = awards.Select(a => new { awardedPrizeId = a.Id, prizeInfo = a.Prize.PrizeInfo, status = "claimed" }) });
    }
}
