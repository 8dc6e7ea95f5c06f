// The scenes, built in code as a scene file would hold them: objects, components, inspector values,
// prefabs and each button's onClick wired to its handler and to the panel that it opens or closes.
using System.IO;
using System.Linq;
using System.Reflection;
using Crypto;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using WellaZo;

namespace Start
{
    /// <summary>
    /// Builds every scene in code and registers each builder with Engine under a scene name, then
    /// loads the Preloader scene first. Start resets Engine and prepares the data folder before any
    /// scene is built. The Loading and Menu builders capture the parsed settings, so the server
    /// address and the FireTV flag reach GlobalVars and GameOnController whenever those scenes are
    /// built. The helpers give each object a fixed name, which is how typed commands find it, and
    /// they wire each button's onClick listeners in the order given. The Menu builder fills each
    /// manager's and controller's fields the way a scene file would, and it builds prefabs through
    /// Engine.Prefab.
    /// </summary>
    public static class Scenes
    {
        /// <summary>
        /// These names are the keys the builders are registered under; the Loading screen's
        /// nextScene is set to Menu.
        /// </summary>
        public const string First = "Preloader", Loading = "Loading", Menu = "Menu";

        public static void Start(Settings settings)
        {
            Engine.Reset();
            // A relative data folder resolves against the current directory, so "userdata" becomes
            // an absolute path under it; the folder is created before the first scene loads.
            Application.persistentDataPath = Path.GetFullPath(settings.Data);
            Directory.CreateDirectory(Application.persistentDataPath);
            Engine.RegisterScene(First, BuildPreloader);
            // The lambdas keep the settings, so each later build of these scenes uses the same
            // server and FireTV values.
            Engine.RegisterScene(Loading, () => BuildLoading(settings));
            Engine.RegisterScene(Menu, () => BuildMenu(settings));
            Engine.LoadScene(First);
        }

        static GameObject Obj(string name, GameObject parent, bool active = true)
        {
            GameObject go = new GameObject(name);
            // Passing false to SetParent keeps the child's local position, rotation and scale
            // rather than its world ones.
            if (parent != null) go.transform.SetParent(parent.transform, false);
            // A child created active under an inactive panel is active itself but not shown in the
            // hierarchy, and Commands reports a click on it as not shown until the panel opens.
            go.SetActive(active);
            return go;
        }

        static T Add<T>(string name, GameObject parent, bool active = true) where T : Component
        {
            return Obj(name, parent, active).AddComponent<T>();
        }

        static Button Btn(string name, GameObject parent, params UnityAction[] clicks)
        {
            Button button = Add<Button>(name, parent);
            // Each button gets a child Text named after it plus "Text", which Label later finds as
            // the first Text among its children.
            Add<Text>(name + "Text", button.gameObject);
            // Listeners run in the order passed, so a handler listed first runs before any panel
            // toggle that follows it.
            foreach (UnityAction click in clicks) button.onClick.AddListener(click);
            return button;
        }

        static Text Label(Button button) { return button.gameObject.GetComponentInChildren<Text>(); }

        /// <summary>An inactive panel, a main-menu button that opens it in place of the menu and a Close button that brings the menu back.</summary>
        static GameObject Panel(string name, GameObject canvas, GameObject menu, out Button close)
        {
            // The panel starts hidden; Panel("PrizePanel", …) makes the buttons OpenPrizePanel in
            // the main menu and PrizePanelClose inside the panel.
            GameObject panel = Obj(name, canvas, false);
            Btn("Open" + name, menu, () => panel.SetActive(true), () => menu.SetActive(false));
            // Listeners that callers add to close later run after these two, so they see the panel
            // hidden and the menu shown again.
            close = Btn(name + "Close", panel, () => panel.SetActive(false), () => menu.SetActive(true));
            return panel;
        }

        static void BuildPreloader()
        {
            GameObject canvas = Obj("Canvas", null);
            // The preloader's progress slider and percent text are its only wired fields here.
            Preloader preloader = Add<Preloader>("Preloader", canvas);
            preloader.slider = Add<Slider>("PreloaderBar", canvas);
            preloader.progress = Add<Text>("PreloaderPercent", canvas);
        }

        static void BuildLoading(Settings settings)
        {
            GameObject holder = Obj("GlobalVars", null);
            // The FireTV flag from the settings is copied onto the GlobalVars component as soon as
            // it is added.
            GlobalVars vars = holder.AddComponent<GlobalVars>();
            vars.FIRETVDEBUG = settings.FireTV;
            // Five server images and five cross images become children of the GlobalVars object.
            vars.serverImages = Enumerable.Range(0, 5).Select(i => Add<Image>("ServerImage" + i, holder)).ToList();
            vars.serverCrossImages = Enumerable.Range(0, 5).Select(i => Add<Image>("ServerCrossImage" + i, holder)).ToList();
            if (settings.Server != null)
            {
                vars.datafilebaseurl = settings.Server + "/content/";
                vars.PromoDataURLBase = settings.Server + "/content/";
            }
            ServerController server = Add<ServerController>("ServerController", null);
            Add<EventSystem>("EventSystem", null);

            GameObject canvas = Obj("Canvas", null);
            LoadScreenController load = Add<LoadScreenController>("LoadScreen", canvas);
            // The load screen runs for one second and then moves to the Menu scene.
            load.duration = 1f;
            load.nextScene = Menu;
            load.serverController = server;
            load.LoadingLandscape = Obj("LoadingLandscape", canvas);
            // Only the landscape layout and the bar start active; the portrait layout and the
            // version and error menus stay hidden.
            load.LoadingPortrait = Obj("LoadingPortrait", canvas, false);
            load.LoadingBarObj = Obj("LoadingBar", canvas);
            load.LoadingBarSlider = Add<Slider>("LoadingSlider", load.LoadingBarObj);
            load.LoadingPercentTxt = Add<Text>("LoadingPercent", load.LoadingBarObj);
            load.VersionMenu = Obj("VersionMenu", canvas, false);
            load.VersionButton = Btn("VersionButton", load.VersionMenu, load.GotoVersionStore);
            load.ErrorMenu = Obj("ErrorMenu", canvas, false);
            load.ErrorButton = Btn("ErrorButton", load.ErrorMenu, load.OnClickErrorButton);
        }

        static GameObject RowPrefab(string name)
        {
            GameObject row = Obj(name, null);
            ((RectTransform)row.transform).sizeDelta = new Vector2(400, 50);
            LeaderboardsItemController item = row.AddComponent<LeaderboardsItemController>();
            item.RankText = Add<Text>("Rank", row);
            item.NameText = Add<Text>("Name", row);
            item.ScoreText = Add<Text>("Score", row);
            // The row is turned into a prefab with three Text children named Rank, Name and Score.
            return Engine.Prefab(row);
        }

        static void BuildMenu(Settings settings)
        {
            Add<EventSystem>("EventSystem", null);
            GameOnController gameOn = Add<GameOnController>("GameOnController", null);
            if (settings.Server != null) gameOn.ServiceURL = settings.Server + "/v1/";
            gameOn.GameApiKey = "stand-in-game-key";
            Add<CoinManager>("CoinManager", null);
            // 22050 samples at 44100 Hz make a half-second mono clip for the unlock sound.
            Add<SoundManager>("SoundManager", null).unlock = AudioClip.Create("Unlock", 22050, 1, 44100, false);
            AudioManager audio = Add<AudioManager>("AudioManager", null);
            // Each music clip is 120 seconds of stereo at 44100 Hz, created as a streamed clip.
            audio.Music = new[] { AudioClip.Create("MenuMusic", 44100 * 120, 2, 44100, true), AudioClip.Create("RaceMusic", 44100 * 120, 2, 44100, true) };

            GameObject player = Obj("Player", null);
            player.AddComponent<MeshFilter>().sharedMesh = new Mesh { name = "PlayerMesh" };
            player.AddComponent<MeshCollider>();
            // The player's mesh and material are given names, so a car bought in the shop can be
            // recognised by the names it puts in their place.
            player.AddComponent<MeshRenderer>().sharedMaterial = new Material { name = "PlayerMaterial" };
            Add<GameManager>("GameManager", null).playerController = player;
            GameObject camera = Obj("MainCamera", null);
            camera.AddComponent<Camera>();
            camera.AddComponent<BenderCamera>();

            UIManager ui = Add<UIManager>("UIManager", null);
            ButtonSelectorController selector = Add<ButtonSelectorController>("ButtonSelector", null);
            GameObject canvas = Obj("Canvas", null);
            GameObject menu = Obj("MainMenu", canvas);
            Button close;

            // The Play button subtracts a life and is the selector's main focus target.
            selector.MainButton = Btn("PlayButton", menu, () => GlobalVars.Instance.SubtractLives());
            BannerController banner = Add<BannerController>("BannerController", menu);
            banner.BannerObj = Obj("Banner", menu);
            banner.MainBanner = banner.BannerObj.AddComponent<Image>();
            // The lambda reads thisCrossAd when clicked, so the banner opens whatever address
            // GlobalVars holds at that moment.
            banner.BannerObj.AddComponent<Button>().onClick.AddListener(() => banner.OpenURL(GlobalVars.Instance.thisCrossAd));

            GameObject prize = Panel("PrizePanel", canvas, menu, out close);
            PrizeUIController prizeUI = prize.AddComponent<PrizeUIController>();
            prizeUI.PrizeText = Add<Text>("PrizeText", prize);
            // The prize panel's close button runs OnPrizeClose after the built-in hide and show,
            // and UIManager keeps the panel for ShowPrizeUI.
            close.onClick.AddListener(prizeUI.OnPrizeClose);
            selector.PrizeCloseButton = close;
            ui.PrizePanel = prize;

            TournamentsItemController item = Add<TournamentsItemController>("TournamentsItem", menu);
            // The join button's label Text is handed to the tournaments item, which can change it
            // at run time.
            Button join = Btn("GameOnButton", menu, item.OnJoinClick);
            item.GameOnButton = join.gameObject;
            item.GameOnText = Label(join);
            item.uiManage = ui;
            selector.TournamentButton = join;

            GameObject list = Panel("TournamentsPanel", canvas, menu, out close);
            TournamentsUIController tournaments = list.AddComponent<TournamentsUIController>();
            close.onClick.AddListener(tournaments.OnCloseButton);
            tournaments.CloseButton = close;
            tournaments.ScrollView = Add<ScrollRect>("TournamentsScroll", list);
            tournaments.ScrollViewContent = Obj("TournamentsContent", tournaments.ScrollView.gameObject);
            GameObject tournamentPrefab = Obj("TournamentItem", null);
            tournamentPrefab.AddComponent<Button>();
            // A tournament entry prefab is only a button; the controller fills its copies at run
            // time.
            tournaments.TournamentPrefab = Engine.Prefab(tournamentPrefab);

            GameObject boards = Panel("LeaderboardsPanel", canvas, menu, out close);
            LeaderboardsUIController leaderboards = boards.AddComponent<LeaderboardsUIController>();
            close.onClick.AddListener(leaderboards.OnCloseButton);
            leaderboards.CloseButton = close;
            leaderboards.ScrollView = Add<ScrollRect>("LeaderboardsScroll", boards);
            leaderboards.ScrollViewContent = Obj("LeaderboardsContent", leaderboards.ScrollView.gameObject);
            leaderboards.VertScrollBar = Add<Scrollbar>("LeaderboardsScrollbar", boards);
            // A vertical scrollbar value of 1 puts the leaderboard list at its top.
            leaderboards.VertScrollBar.value = 1;
            leaderboards.myRankPrefab = Add<Text>("MyRank", boards);
            leaderboards.myScorePrefab = Add<Text>("MyScore", boards);
            leaderboards.LeaderboardsPrefab = RowPrefab("LeaderboardRow");
            // The player's own row uses a separate prefab with the same three texts.
            leaderboards.LeaderboardsPlayerPrefab = RowPrefab("LeaderboardPlayerRow");

            GameObject details = Panel("TournamentDetailsPanel", canvas, menu, out close);
            TournamentDetailsUIController detailsUI = details.AddComponent<TournamentDetailsUIController>();
            close.onClick.AddListener(detailsUI.OnCloseButton);
            // The details panel holds three prize texts, named Prize0 to Prize2.
            detailsUI.PrizeTexts = Enumerable.Range(0, 3).Select(i => Add<Text>("Prize" + i, details)).ToList();
            detailsUI.EndDate = Add<Text>("EndDate", details);
            Btn("PlayTournament", details, detailsUI.OnPlayTournamentClicked);
            // The details panel stays open under the leaderboards panel, because this button shows
            // the leaderboards without hiding anything.
            Btn("ViewLeaderboards", details, detailsUI.OnViewLeaderboardsClicked, () => boards.SetActive(true));

            GameObject enterName = Panel("EnterNamePanel", canvas, menu, out close);
            EnterNameUIController nameUI = enterName.AddComponent<EnterNameUIController>();
            nameUI.NameField = Add<InputField>("NameField", enterName);
            // The name panel's OK button calls OKPressed; its Close button only hides the panel.
            nameUI.OKbutton = Btn("NameOK", enterName, nameUI.OKPressed);

            GameObject more = Panel("MoreGamesPanel", canvas, menu, out close);
            MoreGamesController moreGames = more.AddComponent<MoreGamesController>();
            moreGames.BannerButtons = Enumerable.Range(0, 5).Select(i =>
            {
                // Each lambda keeps its own i, so MoreGamesButton2 calls OnBannerClicked(2).
                Button b = Btn("MoreGamesButton" + i, more, () => moreGames.OnBannerClicked(i));
                // The five buttons start hidden, and each image is added as a child of its button.
                b.gameObject.SetActive(false);
                return b.gameObject;
            }).ToList();
            moreGames.BannerImages = moreGames.BannerButtons.Select((b, i) => Add<Image>("MoreGamesImage" + i, b)).ToList();
            // The selector focuses the first More Games button.
            selector.MoreGamesButton = moreGames.BannerButtons[0].GetComponent<Button>();

            // Each of the three promo panels gets its own controller type, wired by PromoPanel.
            PromoPanel<PromoController>("PromoPanel", canvas, menu);
            PromoPanel<IntroPromoController>("IntroPromoPanel", canvas, menu);
            PromoPanel<OOLPromoController>("OOLPromoPanel", canvas, menu);

            GameObject shop = Panel("CarShopPanel", canvas, menu, out close);
            CharacterManager cars = shop.AddComponent<CharacterManager>();
            // Five car prefabs with numbered meshes and materials become the models the shop can
            // show.
            cars.characters = Enumerable.Range(0, 5).Select(i =>
            {
                GameObject car = Obj("Car" + i, null);
                car.AddComponent<MeshFilter>().sharedMesh = new Mesh { name = "CarMesh" + i };
                car.AddComponent<MeshRenderer>().sharedMaterial = new Material { name = "CarMaterial" + i };
                return Engine.Prefab(car);
            }).ToArray();
            cars.characters_2d = Enumerable.Range(0, 5).Select(i =>
            {
                GameObject icon = Obj("CarIcon" + i, null);
                icon.AddComponent<Image>();
                icon.AddComponent<MeshRenderer>();
                CharacterPref pref = icon.AddComponent<CharacterPref>();
                pref.characterName = "Car" + i;
                pref.border = Obj("Border", icon, false);
                // The border starts hidden and the lock mark shown; CharacterPref's Start sets the
                // lock mark from the unlock state.
                pref.lockMark = Obj("Lock", icon);
                // Clicking an icon runs its CharacterPref.OnClick.
                icon.AddComponent<Button>().onClick.AddListener(pref.OnClick);
                return Engine.Prefab(icon);
            }).ToArray();
            cars.m_content = Obj("CarIcons", shop);
            cars.carView = Obj("CarView", shop).transform;
            cars.totalCoins = Add<Text>("TotalCoins", shop);
            cars.priceText = Add<Text>("PriceText", shop);
            cars.priceImg = Add<Image>("PriceImage", shop);
            cars.selectButon = Btn("SelectCar", shop, cars.SelectCharacter);
            cars.unlockButton = Btn("UnlockCar", shop, cars.UnlockCharacter);
            // The locked-car button has no listeners.
            cars.lockButton = Btn("LockedCar", shop);
            selector.StoreButton = cars.unlockButton;
            selector.SkinsButton = cars.selectButon;

            // The remaining focus targets of the selector are plain buttons of the main menu.
            foreach (FieldInfo f in typeof(ButtonSelectorController).GetFields().Where(f => f.FieldType == typeof(Button) && f.GetValue(selector) == null))
                f.SetValue(selector, Btn(f.Name, menu));
        }

        static void PromoPanel<T>(string name, GameObject canvas, GameObject menu) where T : MonoBehaviour
        {
            Button close;
            GameObject panel = Panel(name, canvas, menu, out close);
            Button buy = Btn(name + "Buy", panel);
            Image image = Add<Image>(name + "Image", panel);
            T promo = panel.AddComponent<T>();
            // The controller type must declare public instance fields named PromoButton,
            // PromoButtonText and PromoImage, because they are set by name; the Buy button gets no
            // listener here.
            typeof(T).GetField("PromoButton").SetValue(promo, buy);
            typeof(T).GetField("PromoButtonText").SetValue(promo, Label(buy));
            typeof(T).GetField("PromoImage").SetValue(promo, image);
        }
    }
}
