/*
 * Keeps one game object alive across scene loads and holds the game's settings, store and server
 * identifiers, player progress and tournament state, which other code reaches through the static
 * Instance. Awake keeps the first copy and destroys later ones. SetData then either builds
 * first-run defaults or calls LoadData, which reads PlayerPrefs and runs FreeLivesCheck to refill
 * lives from elapsed time. Assignments to Lives raise OnLivesChange, and SubtractLives,
 * FreeLivesCheck and SaveData write progress back to PlayerPrefs. Nested classes hold downloaded
 * promo, banner, product and tournament records, and each finished promo image load increments
 * curDownIdx.
 */
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System;
using System.Net.Security;
using System.Security.Cryptography.X509Certificates;
using UnityEngine;
using UnityEngine.UI;

public class GlobalVars : MonoBehaviour {

	/// <summary>
	/// Set only in Awake by the first copy, so any read of Instance before that Awake runs gets
	/// null.
	/// </summary>
	public static GlobalVars _instance = null;

	public static GlobalVars Instance
    {
        get
        {
			return _instance;
        }
    }
	
	[System.NonSerialized]
	private string datafilename =   "gamedata04202018.txt";
	[System.NonSerialized]
	private string adminfilename =  "switchyadmin.txt";
	[System.NonSerialized]
	private string admintestfilename = "switchyadmintest.txt";

	[System.NonSerialized]
	public string GADEBUG = "off";
	
	/// <summary>
	/// Path segment that both URL builders insert between datafilebaseurl and the file name; with
	/// "release/" GetAdminURL picks adminfilename.
	/// </summary>
	private string SERVERFOLDER = "release/";

	void Awake()
	{
		// Lower-casing first makes the match case-insensitive, so models reported as "AFT..." or
		// "aft..." both set the flag.
		FIRETV = SystemInfo.deviceModel.ToLower().Contains("aft");

		// The debug flag can only force FIRETV on; it never clears a value set by the model check.
		if (FIRETVDEBUG)
		{
			FIRETV = true;
		}

		// A copy made by loading the scene again destroys itself and leaves Instance with the kept
		// one, as ServerController's copies do.
		if (created)
		{
			Destroy(this.gameObject);
			return;
		}

		// Assigned only after the duplicate check, so Instance keeps pointing at the first object.
		_instance = this;
		
		// The static flag makes only the first instance persistent across scene loads.
		if (!created) {
			DontDestroyOnLoad(this.gameObject);
			created = true;
		}
		// Both lists are built here, so they exist before any promo loading adds entries to them.
		Promo = new List<SwitchyPromo>();
		OOLPromo = new List<SwitchyPromo>();
		// The saved version is read before the promo fetch compares it with the server's.
		PromoVersion = PlayerPrefs.GetInt("PromoVersion", 0);
	}

	[System.NonSerialized]
	public  int StartingLives = 5;
	[System.NonSerialized]
	public  int TimeoutTimer = 1000;

	[System.NonSerialized]
	public  string sku1 = "rallyroadunlock01";
	[System.NonSerialized]
	public  string sku2 =  "rallyroadunlock02";
	[System.NonSerialized]
	public  string sku3 =  "rallyroadunlock03";
	[System.NonSerialized]
	public  string sku4 =  "rallyroadunlock04";
	[System.NonSerialized]
	public  string sku0 =  "rallyroadunlock00";

	[System.NonSerialized]
	public  string skue1 = "SRExtreme1";
	[System.NonSerialized]
	public  string skue2 = "SRExtreme2";
	[System.NonSerialized]
	public  string skue3 = "SRExtreme3";
	[System.NonSerialized]
	public  string skue4 = "SRExtreme4";
	[System.NonSerialized]
	public  string skue0 = "SRExtreme0";

	[System.NonSerialized]
	public  string DEFAULTBANNERURL1 =
		"https://www.amazon.com/gp/mas/dl/android?p=com.ixvanix.lotsoslots2017";

	[System.NonSerialized]
	public  string DEFAULTBANNERURL2 =
		"https://www.amazon.com/gp/mas/dl/android?p=com.ixvanix.wokrabbitamzfiretv";

	[System.NonSerialized]
	public  string DEFAULTBANNERURL3 =
		"https://www.amazon.com/gp/mas/dl/android?p=com.ixvanix.superspaceserpentfiretv";
	
	[System.NonSerialized]
	public  string DEFAULTBANNERTVURL1 =
		"https://www.amazon.com/gp/mas/dl/android?p=com.ixvanix.lotsoslots2017tv";

	[System.NonSerialized]
	public  string DEFAULTBANNERTVURL2 =
		"https://www.amazon.com/gp/mas/dl/android?p=com.ixvanix.wokrabbitamzfiretv";

	[System.NonSerialized]
	public  string DEFAULTBANNERTVURL3 =
		"https://www.amazon.com/gp/mas/dl/android?p=com.ixvanix.superspaceserpentfiretv";

	[System.NonSerialized]
	public  string DEFAULTIMAGEURL1 =
		"http://content.example/android/adfiles/amazon/adlos.png";

	[System.NonSerialized]
	public  string DEFAULTIMAGEURL2 =
		"http://content.example/android/adfiles/amazon/adwok.png";

	[System.NonSerialized]
	public  string DEFAULTIMAGEURL3 =
		"http://content.example/android/adfiles/amazon/adsss.png";

	public bool DEBUG;


	/// <summary>
	/// When set, SetData treats each launch as the first, which replaces lives, coins and the GUID
	/// and restarts the refill period.
	/// </summary>
	public bool FIRSTRUNDEBUG;

	public  bool TESTINGAMAZONBYPASS = false;

	public  bool RESETSKINSDEBUG;

	/// <summary>
	/// SetData copies this flag into gameUnlocked after loading, so the stored unlock value is
	/// replaced on each launch.
	/// </summary>
	public  bool UNLIMITLIVES = false;

	[System.NonSerialized]
	public  bool STOREBYPASS;

	[System.NonSerialized]
	public bool FIRETV;
	public bool FIRETVDEBUG = false;

	public Text DebugText;

	public Text DebugTextTimerServer;

	public Text DebugTextTimerAmazon;

	public Text DebugTextTimerTotal;

	[System.NonSerialized]
	public bool IsCharSelect = false;

	[System.NonSerialized]
	public bool purchaseComplete = false;

	[System.NonSerialized]
	public bool PurchasesDownloaded = false;

	/// <summary>
	/// At 1, SubtractLives stops spending lives and CanGetFreeLives returns false; the daily grant
	/// in FreeLivesCheck also needs 0.
	/// </summary>
	[System.NonSerialized]
	public int gameUnlocked = 0;

	/// <summary>
	/// LoadData compares this with the stored value. A missing key defaults to this same value, so
	/// an install without the key is not reset.
	/// </summary>
	[System.NonSerialized]
	public int LivesVersion = 1;

	[System.NonSerialized]
	public string UnlockSku;

	[System.NonSerialized]
	public string TriesSku;
	[System.NonSerialized]
	public int TriesAmount;

	/// <summary>
	/// Cap that every refill clamps to; spending a life from this full count restarts the refill
	/// period in SubtractLives.
	/// </summary>
	[System.NonSerialized]
	public int MaxLives = 5;

	[System.NonSerialized]
	public bool CrossOutTries = false;

	[System.NonSerialized]
	public bool CrossOutPremium = false;

	[System.NonSerialized]
	public float ServerSpeedDisplayPlus = 0;

	[System.NonSerialized]
	public Dictionary<string, string> AmazonProductList = new Dictionary<string, string>();

	int[] ads = new int[10];

	[System.NonSerialized]
	public bool IsResults = false;

	byte[] arr = new byte[100];

	[System.NonSerialized]
	public bool restartingGame = false;

	[System.NonSerialized]
	public bool gameStarted = false;

	public List<Image> serverImages;

	[SerializeField]
	public List<Banners> BannerList;

	[System.NonSerialized]
	public int BannersToShow = 1;

	public List<Image> serverCrossImages;
	[SerializeField]
	public List<Banners> BannerCrossList;

	[System.NonSerialized]
	public int BannersCrossToShow = 1;

	[System.NonSerialized]
	public List<ServerSpeed> ServerSpeeds;

	[System.NonSerialized]
	public List<ServerFreq> ServerFreqs;

	[System.NonSerialized]
	public int speedIndex = 0;

	[System.NonSerialized]
	public int freqIndex = 0;

	[System.Serializable]
	public class Banners
	{
		public string bannerURL;
		public string imageURL =
			"http://content.example/android/adfiles/googleplay/adsss.png";

		public int CoinsAmount;
		public int TriesAmount;
		public string action = string.Empty;
		public string sku = string.Empty;
	}

	public class ServerSpeed
	{
		public int distance;
		public float speed;
		public float maxspeed;
	}

	public class ServerFreq
	{
		public int distance;
		public float ServerCarFreq;
		public float ServerReverseCarFreq;
	}

	[System.NonSerialized]
	public int freeLives = 5;

	[System.NonSerialized]
	public int freeLivesMinutes = 1440;

	[System.NonSerialized]
	public int NotificationsDay1 = 1;

	[System.NonSerialized]
	public int NotificationsDay2 = 3;

	[System.NonSerialized]
	public int NotificationsDay3 = 6;

	[System.NonSerialized]
	public int NotificationsDay4 = 10;

	[System.NonSerialized]
	public int NotificationsDay5 = 20;

	[System.NonSerialized]
	public int AdLives = 5;

	[System.NonSerialized]
	public DateTime LastDay = System.DateTime.Today;
	[System.NonSerialized]
	public DateTime LastLogin = System.DateTime.Now;
	/// <summary>
	/// Start of the current refill period, not the calendar date. ResetTime sets it to now and
	/// FreeLivesCheck moves it forward.
	/// </summary>
	DateTime today;

	/// <summary>
	/// Text form of today. It is saved so the period start survives restarts.
	/// </summary>
	string lastLoginString;

	[System.NonSerialized]
	public	int freeLivesNextDay = 0;

	/// <summary>
	/// Grants lives for time away. With freeLivesNextDay at 0 it adds freeLives for each whole
	/// period since today while Lives is below MaxLives. Otherwise it grants once when the calendar
	/// day has changed and the game is locked.
	/// </summary>
	public void FreeLivesCheck()
	{
		// The cast comes before the multiply, so the period in seconds is computed as a long.
		long livestime = (long) freeLivesMinutes * 60;

		DateTime dt = System.DateTime.Now;

		if (freeLivesNextDay == 0)
		{
			// Dividing the 100 ns DateTime ticks by TicksPerSecond gives whole seconds.
			long curtime = dt.Ticks - today.Ticks;
			curtime = curtime / TimeSpan.TicksPerSecond;

			int origlives = Lives;

			// Example: a 10 minute period is 600 s. After 1,450 s elapsed the loop runs twice,
			// leaving 250 s, and adds up to two grants clamped at MaxLives. The test is strict, so
			// exactly 600 s grants nothing yet.
			while (curtime > livestime)
			{
				curtime = curtime - livestime;
				// Periods still use up time while Lives is full, so a long absence cannot bank
				// extra grants.
				if (Lives < MaxLives)
				{
					Lives = Lives + freeLives;
					if (Lives > MaxLives)
					{
						Lives = MaxLives;
					}
				}
			}


			// Moving today back by the leftover seconds keeps the partial period: in the example,
			// the next grant comes after 350 s more. At full Lives, today stays where it was.
			if (Lives < MaxLives)
			{
				today = System.DateTime.Now.AddSeconds(-1 * curtime);

				lastLoginString = today.ToString("G");
			}

			// Saves only when lives were added, so an idle check writes nothing.
			if (Lives > origlives)
			{
				SaveData();
			}
		}
		else

		if (FreeLivesDayCheck() && gameUnlocked == 0)
		{
			// Daily mode adds one freeLives grant, clamped to MaxLives.
			if (Lives < MaxLives)
			{
				Lives = Lives + freeLives;
				if (Lives > MaxLives)
				{
					Lives = MaxLives;
				}
			}

			// LastDay is stamped even when Lives was already full, so that day's grant is used up
			// either way.
			LastDay = System.DateTime.Today;

			string nextDay = LastDay.ToString("G");

			PlayerPrefs.SetString("LastDay", nextDay);
			PlayerPrefs.SetInt("lives", Lives);

			SaveData();
		}
	}

	/// <summary>
	/// True when the stored day of year is below today's or the stored year is earlier. Example:
	/// LastDay on 31 December and today on 1 January gives day 365 against 1, and the year test
	/// makes the result true.
	/// </summary>
	public bool FreeLivesDayCheck()
	{
		return (LastDay.DayOfYear < System.DateTime.Today.DayOfYear || LastDay.Year < System.DateTime.Today.Year);
	}

	/// <summary>
	/// Builds a TimeSpan from whole seconds and cuts its text at the first dot. The int times the
	/// long TicksPerSecond is computed as a long. Example: 3,725 s gives "01:02:05", which has no
	/// dot to cut.
	/// </summary>
	public string GetTimeLeftString(int secsLeft)
	{
		System.TimeSpan t = new System.TimeSpan(secsLeft * TimeSpan.TicksPerSecond);
		string val = t.ToString();

		int decimalspot = val.IndexOf('.');
		if (decimalspot > 0)
		{
			val = val.Substring(0, decimalspot);
		}

		return val;
	}

	/// <summary>
	/// Seconds until the current refill period ends, counted from today; 0 once it has passed.
	/// Example: with a 600 s period and 250 s elapsed, it returns 350.
	/// </summary>
	public int getSecondsLeft()
	{
		int val = 0;

		long livestime = (long)freeLivesMinutes * 60;

		DateTime dt = System.DateTime.Now;
		long curtime = dt.Ticks - today.Ticks;
		curtime = curtime / TimeSpan.TicksPerSecond;

		if (curtime < livestime)
		{
			val = (int)(livestime - curtime);
		}

		return val;
	}

	[System.NonSerialized]
	private  string DEFAULTPURCHASESKU1 = "frostyjump2coins1";
	[System.NonSerialized]
	private  string DEFAULTPURCHASESKU2 = "frostyjump2coins2";
	[System.NonSerialized]
	private  string DEFAULTPURCHASESKU3 = "frostyjump2coins3";
	[System.NonSerialized]
	private  string DEFAULTPURCHASESKU4 = "frostyjump2coins4";
	[System.NonSerialized]
	private  string DEFAULTPURCHASESKU5 = "frostyjump2coins5";
	[System.NonSerialized]
	private  string DEFAULTPURCHASESKUSUPERCHARGE = "frostyjump2supercharge";
	[System.NonSerialized]
	private  string DEFAULTPURCHASESKUUNLOCK = "frostyjump2unlock";

	[System.NonSerialized]
	public int TotalCoins = 0;
	[System.NonSerialized]
	public int UnlockCoins = 0;

	[System.NonSerialized]
	public string PriceUnlock;

	[System.NonSerialized]
	public string PriceTries;

	[System.NonSerialized]
	public string PriceDeal;

	[System.NonSerialized]
	public List<string> AmazonSkus = new List<string>();

	[System.NonSerialized]
	public bool soundsOn;

	[System.NonSerialized]
	public bool musicOn;

	[System.NonSerialized]
	public bool voicesOn;

	/// <summary>
	/// Sets up player data for the session. The launch counter in "savedFirstRun" chooses between
	/// first-run defaults and LoadData, and is then incremented and stored. It also keeps the
	/// screen from sleeping.
	/// </summary>
	public void SetData()
	{
		Screen.sleepTimeout = SleepTimeout.NeverSleep;

		// GetInt returns 0 for a missing key, which is how a first run is detected.
		TotalLaunches = PlayerPrefs.GetInt("savedFirstRun");

		thisAd = 0;
		
		if (FIRSTRUNDEBUG)
		{
			TotalLaunches = 0;
		}
		
		// First run: starting lives, FreeCoins, sound and music on, a new GUID and a refill period
		// starting now, all saved together.
		if (TotalLaunches == 0)
		{
			Debug.Log("Running for the first time!");
			Lives = StartingLives;
			TotalCoins = FreeCoins;
			Debug.Log("StartingLives = " + StartingLives + " Lives = " + Lives);
			soundsOn = true;
			musicOn = true;
			gameUnlocked = 0;
			UserGUID = System.Guid.NewGuid().ToString();
			TotalPlays = 0;
			Welcome = true;
			ResetTime();
			SaveData();
		}
		else
		{
			LoadData();
		}
		// Incremented after either branch, so the second launch sees 1 and loads the saved data.
		TotalLaunches++;
		PlayerPrefs.SetInt("savedFirstRun", TotalLaunches);

		// Runs after LoadData, so this overrides whatever unlock value was loaded.
		if (UNLIMITLIVES)
		{
			gameUnlocked = 1;
		}
		else
		{
			gameUnlocked = 0;
		}
	}

	[System.NonSerialized]
	public int thisAd;

	[System.NonSerialized]
	public int thisCrossAd;
	[System.NonSerialized]
	public int thisCrossAdCounter;
	[System.NonSerialized]
	public int thisCrossAdStart;
	[System.NonSerialized]
	public int thisCrossAdEvery;
	
	[System.NonSerialized]
	public int thisCrossCarAd;
	[System.NonSerialized]
	public bool showCarAd;

	public Image serverImage;

	[System.NonSerialized]
	public int bannersLoaded;

	public Texture2D DEFAULTIMAGE1;
	public Texture2D DEFAULTIMAGE2;
	public Texture2D DEFAULTIMAGE3;

	public bool HackScrollToUpgrades;

	public bool Welcome;

	[System.NonSerialized]
	public string adID;

	[System.NonSerialized]
	public string PopupNoticeImageURL;

	[System.NonSerialized]
	public Texture2D PopupNoticeImage;

	[System.NonSerialized]
	public string bannerURL1;
	[System.NonSerialized]
	public string bannerURL2;
	[System.NonSerialized]
	public string bannerURL3;
	[System.NonSerialized]
	public string bannerURL4;

	[System.NonSerialized]
	public string bannerTVURL1;
	[System.NonSerialized]
	public string bannerTVURL2;
	[System.NonSerialized]
	public string bannerTVURL3;
	[System.NonSerialized]
	public string bannerTVURL4;

	[System.NonSerialized]
	public List<CoinsProduct> CoinProducts;

	[System.NonSerialized]
	public List<CarsProducts> CarProducts;

	/// <summary>
	/// Restores saved state in a fixed order: counters and flags, then the LivesVersion reset,
	/// LastDay, LastLogin and the period start, then FreeLivesCheck, which needs today and LastDay
	/// already set.
	/// </summary>
	private void LoadData()
	{
		Lives = PlayerPrefs.GetInt("lives");

		Debug.Log("Loading Data: " + Lives);

		// Clamps a negative stored count to 0.
		if (Lives < 0)
		{
			Lives = 0;
		}

		TotalCoins = PlayerPrefs.GetInt("snowflakes");
		soundsOn = (PlayerPrefs.GetInt("soundsOn") != 0);
		musicOn = (PlayerPrefs.GetInt("musicOn") != 0);
		AdCounter = PlayerPrefs.GetInt("AdCounter");
		// Keeps an unlock that is already set instead of reading the stored value.
		if (gameUnlocked != 1)
		{
			gameUnlocked = PlayerPrefs.GetInt("gameUnlocked");
		}

		// The "TEST_GUID" default marks a missing key, so such an install gets a fresh GUID, which
		// the next SaveData stores.
		UserGUID = PlayerPrefs.GetString("userguid", "TEST_GUID");

		if (string.IsNullOrEmpty(UserGUID) || UserGUID == "TEST_GUID")
		{
			UserGUID = System.Guid.NewGuid().ToString();
		}

		PlayerName = PlayerPrefs.GetString("PlayerName", string.Empty);

		TotalPlays = PlayerPrefs.GetInt("TotalPlays");

		int savedLivesVersion = PlayerPrefs.GetInt("LivesVersion", LivesVersion);
		// SaveData then stores the current LivesVersion, so this reset happens once per version
		// bump.
		if (savedLivesVersion < LivesVersion)
        {
			Lives = StartingLives;
			SaveData();
        }

		// "none" marks a missing key. Convert.ToDateTime parses with the current culture, the same
		// culture that the "G" strings were written with.
		string lastday = PlayerPrefs.GetString("LastDay", "none");
		if (lastday != "none")
		{
			LastDay = System.Convert.ToDateTime(lastday);
		}

		string lastlogin = PlayerPrefs.GetString("LastLogin", "none");
		if (lastlogin != "none")
		{
			LastLogin = System.Convert.ToDateTime(lastlogin);
		}

		lastLoginString = PlayerPrefs.GetString("lastLoginString", "nope");

		// Without a saved period start, the refill period begins now.
		if (string.IsNullOrEmpty(lastLoginString) || lastLoginString == "nope")
		{
			ResetTime();
		}
		else
		{
			today = System.Convert.ToDateTime(lastLoginString);
		}


		FreeLivesClaimed = PlayerPrefs.GetInt("FreeLivesClaimed");

		// Runs last, so any grant sees the loaded period start, LastDay and unlock flag.
		FreeLivesCheck();

	}

	public event System.Action<int> OnLivesChange;

	int lives = 0;

	/// <summary>
	/// Every assignment, even one to the same value, logs and raises OnLivesChange with the new
	/// count.
	/// </summary>
	public int Lives
	{
		get
		{
			return lives;
		}
		set
		{
			lives = value;
			Debug.Log("Set Lives = " + lives);
			if (OnLivesChange != null)
				OnLivesChange(lives);
		}
	}

	public event System.Action<int> OnNotEnoughCoins;

	/// <summary>
	/// Raises OnNotEnoughCoins with the current TotalCoins; with no subscribers nothing happens.
	/// </summary>
	public void NotEnoughCoinsTrigger()
	{
		if (OnNotEnoughCoins != null)
			OnNotEnoughCoins(TotalCoins);
	}

	public event System.Action<GameObject, Vector3> OnStoreScroll;

	/// <summary>
	/// Passes the target object and its local position on to OnStoreScroll subscribers.
	/// </summary>
	public void OnStoreScrollTrigger(GameObject target, Vector3 localPosition)
	{
		if (OnStoreScroll != null)
			OnStoreScroll(target, localPosition);
	}
	
	public event System.Action<GameObject, Vector3> OnSkinsScroll;

	/// <summary>
	/// Same relay as OnStoreScrollTrigger, for OnSkinsScroll subscribers.
	/// </summary>
	public void OnSkinsScrollTrigger(GameObject target, Vector3 localPosition)
	{
		if (OnSkinsScroll != null)
			OnSkinsScroll(target, localPosition);
	}

	/// <summary>
	/// Counts the play, marks gameplay and spends one life when any remain and the game is locked.
	/// The save at the end runs in every case.
	/// </summary>
	public void SubtractLives()
	{
		TotalPlays++;

		InGameplay = true;

		if (Lives != 0 && gameUnlocked == 0)
		{
			// Spending from full starts a new refill period now, so the timer counts from the
			// first life lost. Example: at 5 of 5, ResetTime runs and Lives becomes 4.
			if (Lives == MaxLives)
			{
				ResetTime();
			}
			Lives--;
			// At zero the current LastDay is written and flushed at once; LastDay itself does not
			// change here.
			if (Lives == 0)
			{
				string nextDay = LastDay.ToString("G");
				PlayerPrefs.SetString("LastDay", nextDay);
				PlayerPrefs.Save();
			}
		}
		SaveData();
	}

	void OnApplicationPause(bool paused)
	{
	}

	/// <summary>
	/// Starts a refill period at the current local time and keeps its "G" string in step for
	/// SaveData.
	/// </summary>
	public void ResetTime()
	{
		today = System.DateTime.Now;
		lastLoginString = today.ToString("G");
	}

	/// <summary>
	/// Grants freeLives only when the day has passed, no grant was claimed before and Lives is 0,
	/// and returns whether it granted. It saves its own keys directly instead of calling SaveData.
	/// </summary>
	public bool CanGetFreeLives()
	{
		if (Instance.gameUnlocked == 1)
		{
			return false;
		}
		// LastDay is compared with today's midnight, so any earlier calendar day qualifies.
		if (
			LastDay < System.DateTime.Today &&
			FreeLivesClaimed == 0 &&
			Lives == 0)
		{
			LastDay = System.DateTime.Today;
			Lives += freeLives;
			FreeLivesClaimed = 1;
			string nextDay = LastDay.ToString("G");
			PlayerPrefs.SetString("LastDay", nextDay);
			PlayerPrefs.SetInt("lives", Lives);
			PlayerPrefs.SetInt("FreeLivesClaimed", FreeLivesClaimed);
			PlayerPrefs.Save();
			return true;
		}
		return false;
	}

	/// <summary>
	/// Writes lives, flags, counters, the GUID and both time strings, then flushes. A negative
	/// Lives is first set to 0 through the setter, which raises OnLivesChange.
	/// </summary>
	public void SaveData()
	{
		if (Lives < 0)
		{
			Lives = 0;
		}

		Debug.Log("Saving Data: " + Lives);

		PlayerPrefs.SetInt("lives", Lives);
		PlayerPrefs.SetInt("LivesVersion", LivesVersion);
		PlayerPrefs.SetInt("soundsOn", soundsOn == true ? 1 : 0);
		PlayerPrefs.SetInt("musicOn", musicOn == true ? 1 : 0);
		PlayerPrefs.SetInt("gameUnlocked", gameUnlocked);
		PlayerPrefs.SetString("userguid", UserGUID);
		PlayerPrefs.SetInt("TotalPlays", TotalPlays);
		PlayerPrefs.SetInt("AdCounter", AdCounter);

		// The two time values are separate: LastLogin drives tournament timing, and
		// lastLoginString holds the lives refill period start.
		string nextLogin = LastLogin.ToString("G");
		PlayerPrefs.SetString("LastLogin", nextLogin);
		PlayerPrefs.SetString("lastLoginString", lastLoginString);

		PlayerPrefs.Save();
	}

	/// <summary>
	/// Stores the name and flushes at once; SaveData writes other keys.
	/// </summary>
	public void SavePlayerName(string name)
	{
		PlayerName = name;
		PlayerPrefs.SetString("PlayerName", PlayerName);
		PlayerPrefs.Save();
	}

	/// <summary>
	/// Example: datafilebaseurl + "release/" + datafilename gives the data file address in the
	/// release folder.
	/// </summary>
	public string GetDataURL()
	{
		string dataurl = datafilebaseurl;

		dataurl = dataurl + SERVERFOLDER;
		dataurl = dataurl + datafilename;


		return dataurl;
	}

	public string GetAdminURL()
	{
		string adminurl = datafilebaseurl;

		adminurl = adminurl + SERVERFOLDER;
		// Only the exact string "debug/" selects the test admin file.
		if(SERVERFOLDER == "debug/")
		{
			adminurl = adminurl + admintestfilename;
		}
		else
		{
			adminurl = adminurl + adminfilename;
		}

		return adminurl;
	}
	
	/// <summary>
	/// Clears only the tournament ID; match and prize IDs keep their values.
	/// </summary>
	public void ResetTournaments()
	{
		CurrentTournamentID = string.Empty;
		Debug.Log("GameOn ResetTournaments");
	}

	[System.NonSerialized]
	private int DEFAULTSTARTINGLIVES = 5;
	[System.NonSerialized]
	private int DEFAULTMAXLIVES = 5;
	[System.NonSerialized]
	private int DEFAULTFREELIVESAMOUNT = 1;
	[System.NonSerialized]
	private int DEFAULTFREELIVESMINUTES = 10;

	/// <summary>
	/// Counts down from LastLogin rather than from the lives period start. Example: 30 minutes is
	/// 1,800 s, so 600 s after LastLogin it returns 1,200, and past the end it returns 0.
	/// </summary>
	public int getTournamentsSecondsLeft(int tournamentDurationInMinutes)
	{
		int val = 0;
		long livestime = tournamentDurationInMinutes * 60;
		var dt = System.DateTime.Now;
		long curtime = dt.Ticks - LastLogin.Ticks;
		curtime = curtime / TimeSpan.TicksPerSecond;
		if (curtime < livestime)
		{
			val = (int)(livestime - curtime);
		}
		return val;
	}

	/// <summary>
	/// Returns a point in time, not a duration: it converts epoch milliseconds to UTC, shifts the
	/// result back seven hours and formats it as month/day/year with 12-hour time and an AM/PM
	/// marker.
	/// </summary>
	public string GetTournamentTimeLeftString(long unixTime)
	{
		DateTime time = FromUnixTime(unixTime);
		var timeConverted = time.AddHours(-7);

		var timeString = timeConverted.ToString("MM/dd/yy hh:mm tt");

		return timeString;
	}

	/// <summary>
	/// UTC epoch shared by FromUnixTime and IsStillTimeLeft.
	/// </summary>
	static readonly DateTime epoch = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);

	/// <summary>
	/// Input is in milliseconds, not seconds; the result has Kind Utc.
	/// </summary>
	public static DateTime FromUnixTime(long unixTime)
	{
		return epoch.AddMilliseconds(unixTime);
	}

	public static DateTime? ConvertUnixTimeStamp(string unixTimeStamp)
	{
		return new DateTime(1970, 1, 1, 0, 0, 0).AddMilliseconds(Convert.ToDouble(unixTimeStamp));
	}

	public static bool IsStillTimeLeft(long endTime)
	{
		// Whole seconds are taken before scaling by 1000, so the current time is rounded down to a
		// second; an end time equal to that value still counts as time left.
		long milliseconds = (long)(System.DateTime.UtcNow.Subtract(epoch).TotalSeconds) * 1000;
		return milliseconds <= endTime;
	}
	
	[System.NonSerialized]
	public string PlayerName = string.Empty;

	[System.NonSerialized]
	public string PopUpNoticeVersion = string.Empty;

	[System.NonSerialized]
	public int PopUpServerVersion = 1;

	[System.NonSerialized]
	public string CurrentTournamentID = string.Empty;
	
	[System.NonSerialized]
	public string CurrentMatchID = string.Empty;

	[System.NonSerialized]
	public string PrizeClaimID = string.Empty;

	[System.NonSerialized]
	public string MatchType = string.Empty;

	[System.NonSerialized]
	public string ClaimedPrize = "0";

	[System.NonSerialized]
	public  string gameURL =
		"https://www.amazon.com/gp/mas/dl/android?p=com.ixvanix.rallyroad";

	[System.NonSerialized]
    public  string PromoDataURLBase =
		"http://content.example/android/datafiles/amazon/rally/";

	[System.NonSerialized]
	public  string imageURL1 =
		"http://content.example/android/adfiles/amazon/adlos.png";

	[System.NonSerialized]
	public  string imageURL2 =
		"http://content.example/android/adfiles/amazon/adwok.png";

	[System.NonSerialized]
	public  string imageURL3 =
		"http://content.example/android/adfiles/amazon/adfrosty.png";

	[System.NonSerialized]
	public string PromoFileName = "promo3.txt";
	[System.NonSerialized]
	public int PromoIndex = 2;
	[System.NonSerialized]
	public int ServerPromoVersion = 1;

	[System.NonSerialized]
	public int PromoStart = 4;

	[System.NonSerialized]
	public int PromoEvery = 5;


	[System.NonSerialized]
	public int ADMINFILEVERSION = 2;
	[System.NonSerialized]
	public string ServerMaintenance = "off";
	[System.NonSerialized]
	public string SalesFlag = "on";
	[System.NonSerialized]
	public string ForcedUpdateFlag = "on";


	[System.NonSerialized]
	public int DEFAULTVERSIONUMBER = 1110031;
	[System.NonSerialized]
    public int versionNumber = 1110002;


	[System.NonSerialized]
	public string datafilebaseurl =
		"http://content.example/android/datafiles/amazon/rally/";

	/// <summary>
	/// The {0} placeholder takes an app id such as androidAppId.
	/// </summary>
	[System.NonSerialized]
	public string androidurl = "http://play.google.com/store/apps/details?id={0}";
	public string androidAppId = "com.ixvanix.rallyroadgoogle";

	[System.NonSerialized]
	public int rateUsPerGames = 5;


	[System.NonSerialized]
	public ulong GameOnScore = 0;

	[System.NonSerialized]
	public ulong CoinsCollected = 0;

	[System.NonSerialized]
	public List<TournmamentDetail> TournamentDetails;

	[System.NonSerialized]
	public bool DestroyTournamentList;

	public class TournmamentDetail
	{
		public string matchID;
		public string tournamentDetail;
	}

	[System.NonSerialized]
	public List<Prizes> PrizeList;

	public class Prizes
	{
		public string id;
		public string name;
	}

	[System.NonSerialized]
	public bool firstTimeShown = false;

	[System.NonSerialized]
	public int StopShowingFirstTourneyPopup = 0;

	[System.NonSerialized]
	public long duration;

	[System.NonSerialized]
	public int AdCounter = 0;

	[System.NonSerialized]
	public int ThanksToPromoFlag = 0;

	[System.NonSerialized]
	public int FreeLivesClaimed = 0;

	[System.NonSerialized]
	public string UserGUID;

	public enum PromoTypes
	{
		Launch,
		Results,
		OOL,
		Thanks
	}

	[System.NonSerialized]
	public PromoTypes PromoType = PromoTypes.Launch;

	public enum StoreStates
	{
		HOME,
		PAUSE,
		RESULTS
	}

	[System.NonSerialized]
	public StoreStates StoreState = StoreStates.HOME;

	public enum LoadingBarState
	{
		None,
		ShowStart,
		CalcStart,
		CalcEnd
	}

	public enum LoadingState
	{
		AppStart,
		LoadingAdmin,
		LoadingAdminFinished,
		LoadingData,
		LoadingDataFinished,
		LoadingPromo,
		LoadingPromoFinished,
		LoadingTimeOut,
		GetIAPUser,
		GetIAPUserFinished,
		GetIAPPurchasePrices,
		GetIAPPurchasePricesFinished,
		GetIAPGetPrevious,
		GetIAPGetPreviousFinished,
		ServerAllDataFinished,
		ServerError,
		StartMenus,
		NetworkError
	}

	static bool created = false;

	public bool DEBUGEditorPurchaseSuccess;

	private enum Languages
	{
		/// <summary>
		/// Explicit values: ENGLISH 0 through PORTUGUESE 3, and NONE -1.
		/// </summary>
		ENGLISH = 0,
		SPANISH,
		FRENCH,
		PORTUGUESE,
		NONE = -1,
	}

	public class CoinsProduct
	{
		public int amount;
		public int triesAmount;
		public string sku;
	}

	public class CarsProducts
	{
		public int amount;
	}

	/// <summary>
	/// A promo entry with its image and button layout. Its constructor writes PromoVersion through
	/// Instance, so building one before Awake has set Instance throws.
	/// </summary>
	public class SwitchyPromo
	{
		public string PromoImageURL =
			"http://content.example/android/adfiles/amazon/frosty/frostypromo20180306.png";

		public string PromoClickURL = string.Empty;

		public string PromoAction = "Coins";

		public string PromoButtonText = "Buy Now";

		public string PromoSKU = "frostyjump2promo01";

		public string PromoPrice = "$1.99";

		private bool promoClaimed;

		public int PromoOn = 0;

		public int BonusCoins = 0;

		public int PromoAmount = 4000;

		public int PromoButtonY = -200;
		
		public int PromoButtonWidth = 300;
		
		public int PromoButtonHeight = 100;
		
		public int PromoButtonX;

		public Texture2D PromoImage;

		public bool PromoIsLoaded = false;

		public SwitchyPromo()
		{
			// All promos share one "PromoClaimed" key, so each new instance starts with the same
			// claimed state.
			promoClaimed = PlayerPrefs.GetInt("PromoClaimed", 0) == 1;

			GlobalVars.Instance.PromoVersion = PlayerPrefs.GetInt("PromoVersion", 0);
		}

		public bool PromoClaimed
		{
			get { return promoClaimed; }
			set
			{
				// Writes the key and flushes before updating the cached field.
				int val = value ? 1 : 0;
				PlayerPrefs.SetInt("PromoClaimed", val);
				PlayerPrefs.Save();
				promoClaimed = value;
			}
		}

		/// <summary>
		/// Coroutine that, with getNewPromoImage, downloads PromoImageURL and on success caches it
		/// as Promo{index}.png under persistentDataPath; otherwise it loads that cached file.
		/// Either way it then marks the promo loaded and increments curDownIdx.
		/// </summary>
		public IEnumerator SavePromoImageToFile(bool getNewPromoImage, int index)
		{
			if (getNewPromoImage)
			{
				WWW www = new WWW(PromoImageURL);
				yield return www;
				// On a download error, PromoImage and the cached file stay unchanged.
				if (string.IsNullOrEmpty(www.error))
				{
					PromoImage = www.texture;
					byte[] pngBytes = PromoImage.EncodeToPNG();
					// The index names the cache file, so two promos with the same index overwrite
					// each other's image.
					string destination = Application.persistentDataPath + "/Promo" + index +".png";
					File.WriteAllBytes(destination, pngBytes);
				}
				www.Dispose();
			}
			else
			{
				string pathToImage = Application.persistentDataPath + "/Promo" + index +".png"; 
				WWW fileLoad = new WWW("file:///" + pathToImage);
				yield return fileLoad;
				PromoImage = fileLoad.texture;
				fileLoad.Dispose();
			}
			PromoIsLoaded = true;
			GlobalVars.Instance.curDownIdx++;
		}
	}
	
	[NonSerialized]
	public List<SwitchyPromo> Promo;

	[NonSerialized]
	public List<SwitchyPromo> OOLPromo;

	[NonSerialized]
	public int PromoVersion;

	[NonSerialized]
	public int PromoCount;

	[NonSerialized]
	public int OOLPromoIndex = 0;

	/// <summary>
	/// Banner record whose coroutine downloads ImageURL into BannerImage, keeping the texture only
	/// in memory and leaving it unchanged on error.
	/// </summary>
	public class ResultsBanner
	{
		public int ID;
		public string Promotion;
		public string ImageURL;
		public Texture2D BannerImage;

		private string BannerType = ".png";

		public IEnumerator GetBannerImageFromServerAndSave(int index)
		{
			WWW www = new WWW(ImageURL);

			yield return www;
			if (string.IsNullOrEmpty(www.error))
			{
				BannerImage = www.texture;
			}

			www.Dispose();
		}
	}

	[System.NonSerialized]
	public List<ResultsBanner> ResultsBanners;

	[System.NonSerialized]
	public int FreeLivesAmount;

	[System.NonSerialized]
	public int FreeLivesMinutes;

	[System.NonSerialized]
	public int FreeCoins;

	[System.NonSerialized]
	public int TotalLaunches;

	[System.NonSerialized]
	public int TotalPlays;

	[System.NonSerialized]
	public int LastScore;

	[System.NonSerialized]
	public int BestScore;

	[System.NonSerialized]
	public List<Codes> CodeList;

	public class Codes
	{
		public int tries;
		public string code = string.Empty;
	}

	[System.NonSerialized]
	public bool ServerError;

	[System.NonSerialized]
	public bool InGameplay;

	[System.NonSerialized]
	public LoadingState IsLoading = LoadingState.AppStart;

	[System.NonSerialized]
	public int downloadCnt;

	/// <summary>
	/// Incremented by every finished SavePromoImageToFile run, whether or not its download
	/// succeeded.
	/// </summary>
	[System.NonSerialized]
	public int curDownIdx;

}
