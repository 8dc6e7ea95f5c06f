using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class LeaderboardsUIController : MonoBehaviour
{
    private bool leaderboardsShowing;

    private int rank;
    private string username;
    private int score;

    public ScrollRect ScrollView;
    public GameObject ScrollViewContent;
    public Button CloseButton;

    public GameObject LeaderboardsPrefab;
    public GameObject LeaderboardsPlayerPrefab;

    private List<GameObject> ListOfItems;
    private bool listInitialized;

    private bool LeaderboardsLoaded;

    private float OffsetY = 54;                 // How high should the next prefab be offset?
    public float padding;                         // How big of a gap should there be between prefabs added?
    private float PrefabSize;                   // Height of the Prefab instantiated
    public Scrollbar VertScrollBar;

    private int TotalDisplayed = 7;             // Out of the LeaderboardsList at any one time will be LeaderboardsMax

    public Text myRankPrefab;
    public Text myScorePrefab;

    // Start is called before the first frame update
    void Start()
    {
        if (listInitialized == false)
        {
            ListOfItems = new List<GameObject>();
            listInitialized = true;
        }
    }
    private void Update()
    {
        // Pressing Up while the scrollbar is at its top (value 1) moves focus to the close button,
        // so a remote or controller can leave the list.
        if (Input.GetKeyUp(KeyCode.UpArrow) && leaderboardsShowing && VertScrollBar.value == 1)
        {
            StartCoroutine(SelectCloseButtonLater());
        }
    }

    private void OnEnable()
    {
        // On Fire TV the close button gets focus when the panel opens. The coroutine waits one
        // frame before selecting it.
        if (GlobalVars.Instance.FIRETV)
        {
            StartCoroutine(SelectCloseButtonLater());
        }
        // OnEnable runs before Start on first activation, so the list must also be created here.
        if (listInitialized == false)
        {
            ListOfItems = new List<GameObject>();
            listInitialized = true;
        }

        // Rows are built once per load. LeaderboardsLoaded stops a re-enable from adding duplicate
        // rows until DestroyList clears it.
        if (Crypto.GameOnController.Instance.LeaderboardsList != string.Empty && LeaderboardsLoaded == false)
        {
            var MyJsonNode = SimpleJSON.JSON.Parse(Crypto.GameOnController.Instance.LeaderboardsList);

            for (int i = 0; i < MyJsonNode["leaderboard"].Count; i++)
            {
                rank = MyJsonNode["leaderboard"][i]["rank"].AsInt;
                username = MyJsonNode["leaderboard"][i]["playerName"];
                score = MyJsonNode["leaderboard"][i]["score"].AsInt;
                bool iscurrentplayer = MyJsonNode["leaderboard"][i]["isCurrentPlayer"].AsBool;

                AddPrefabToLeaderboards(rank, username, score, iscurrentplayer);
            }

            LeaderboardsLoaded = true;
        }

        leaderboardsShowing = true;
    }

    IEnumerator SelectButtonLater()
    {
        yield return null;
        // Clearing the selection first forces a fresh select, even if the scrollbar was already
        // selected.
        UnityEngine.EventSystems.EventSystem.current.SetSelectedGameObject(null);
        UnityEngine.EventSystems.EventSystem.current.SetSelectedGameObject(VertScrollBar.gameObject);
    }
    IEnumerator SelectCloseButtonLater()
    {
        yield return null;
        UnityEngine.EventSystems.EventSystem.current.SetSelectedGameObject(null);
        UnityEngine.EventSystems.EventSystem.current.SetSelectedGameObject(CloseButton.gameObject);
    }

    private void DestroyList()
    {
        // Destroy anything left in the list
        for (int i = 0; i < ListOfItems.Count; i++)
        {
            Destroy(ListOfItems[i].gameObject);
        }
        // With these flags reset, the next OnEnable starts a new list and rebuilds every row from
        // LeaderboardsList.
        listInitialized = false;
        LeaderboardsLoaded = false;
        leaderboardsShowing = false;
    }

    public void OnCloseButton()
    {
        DestroyList();
    }

    // Add one prefab to the leaderboards
    void AddPrefabToLeaderboards(int myRank, string myName, int myScore, bool isPlayer)
    {
        GameObject DynamicBox;

        // The current player's rank and score also go to the separate summary texts. A second
        // current-player entry would overwrite them.
        if (isPlayer)
        {
            DynamicBox = Instantiate(LeaderboardsPlayerPrefab);
            myName = "YOU";

            myRankPrefab.text = myRank.ToString();
            myScorePrefab.text = myScore.ToString();
        }
        else
        {
            DynamicBox = Instantiate(LeaderboardsPrefab);
        }

        ListOfItems.Add(DynamicBox);                    // Add the game object to the list

        DynamicBox.transform.SetParent(ScrollViewContent.transform, false);                 // Set DynamicBox as a child of the scroll view content
        DynamicBox.GetComponent<LeaderboardsItemController>().SetPrefabData(myRank, myName, myScore);

        PrefabSize = DynamicBox.GetComponent<RectTransform>().sizeDelta.y;
        // Content height covers the rows added so far, and each row sits one row lower than the
        // one before. With a 50-unit row and padding 4 the third row makes the height 3 × 54 = 162
        // and sits at y = -2 × 54 = -108.
        ScrollViewContent.GetComponent<RectTransform>().sizeDelta = new Vector2(ScrollViewContent.GetComponent<RectTransform>().sizeDelta.x, (ListOfItems.Count * (PrefabSize + padding)));
        DynamicBox.GetComponent<RectTransform>().localPosition = new Vector3(0, -((ListOfItems.Count - 1) * (PrefabSize + padding)), 0);
    }
}
