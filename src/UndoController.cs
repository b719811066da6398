/*
 * Gives the player a one-step undo by keeping a snapshot of the grid's hex numbers and of the
 * group waiting to be placed. UpdateHexGrid overwrites that snapshot, and Undo rebuilds the grid
 * and the group from it. UndoClick spends a stored undo or, when none are left, offers a rewarded
 * video that grants one. The undo count lives in PlayerPrefs under "undo", so it persists between
 * sessions, and other code can read it through UndoQty. Refresh sets the button's look from tip
 * progress, grid state, undo count and internet status.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class UndoController : MonoBehaviour
{

    public HexGridManager hexGridManager;
    /// <summary>
    /// Prefab cloned for each saved cell when the grid is rebuilt.
    /// </summary>
    public GameObject hexagon;
    public Text number;
    public Image video;

    public Image undoIcon;
    public Image hexBtnBg;
    public Button undoButton;

    /// <summary>
    /// Hex number for each cell, indexed [column, row] like the grid; 0 marks an empty cell.
    /// </summary>
    int[,] savedHexGrid = new int[HexGridManager.column, HexGridManager.row];
    /// <summary>
    /// Clone name and cell numbers of the waiting group at snapshot time.
    /// </summary>
    HexGroupStore savedNextHexGroup = new HexGroupStore();

    CoinManager coinManager;
    PanelManager panelManager;

    public const string UndoKey = "undo";

    void Awake()
    {
        coinManager = GameObject.Find("Coin").GetComponent<CoinManager>();
        panelManager = GameObject.Find("Canvas").GetComponent<PanelManager>();
    }


    void OnEnable()
    {
        Refresh();
    }

    /// <summary>
    /// Unity calls this both on pause and on resume, so the button is rechecked when the app
    /// returns, for example after internet status changes.
    /// </summary>
    void OnApplicationPause(bool pauseStatus)
    {
        Refresh();
    }

    public static int UndoQty() { return PlayerPrefs.GetInt(UndoKey, 0); }

    /// <summary>
    /// States in priority order: locked before tip 2 is done or on an empty grid; the count is
    /// shown when undos are stored; the video icon is shown when online with none stored; otherwise
    /// locked.
    /// </summary>
    public void Refresh()
    {
        if (gameObject.activeInHierarchy)
        {
            if (TipController.IsTip2Completed())
            {
                if (hexGridManager.IsHexGridEmpty())
                {
                    Disable();
                }
                else if (PlayerPrefs.GetInt(UndoKey, 0) > 0)
                {
                    GetComponent<CanvasGroup>().alpha = 1f;
                    number.text = PlayerPrefs.GetInt(UndoKey, 0).ToString();
                    video.gameObject.SetActive(false);
                    hexBtnBg.gameObject.SetActive(true);
                    undoIcon.gameObject.SetActive(true);
                    undoButton.interactable = true;
                }
                else if (InternetChecker.Status())
                {
                    GetComponent<CanvasGroup>().alpha = 1f;
                    video.gameObject.SetActive(true);
                    undoIcon.gameObject.SetActive(true);
                    hexBtnBg.gameObject.SetActive(false);
                    number.text = string.Empty;
                    undoButton.interactable = true;
                }
                else
                {
                    Disable();
                }
            }
            else
            {
                Disable();
            }

        }
    }

    /// <summary>
    /// Drops the button to half opacity but still shows the stored count or the video icon,
    /// matching what it would offer when enabled.
    /// </summary>
    private void Disable()
    {
        undoButton.interactable = false;
        undoIcon.gameObject.SetActive(true);
        GetComponent<CanvasGroup>().alpha = 0.5f;
        if (PlayerPrefs.GetInt(UndoKey, 0) > 0)
        {
            hexBtnBg.gameObject.SetActive(true);
            video.gameObject.SetActive(false);
            number.text = PlayerPrefs.GetInt(UndoKey, 0).ToString();
        }
        else
        {
            hexBtnBg.gameObject.SetActive(false);
            video.gameObject.SetActive(true);
            number.text = string.Empty;
        }
    }

    /// <summary>
    /// Overwrites the snapshot, so only one level of undo is kept. The group's name comes from the
    /// nextHexGroup argument, while its cell numbers come from hexGridManager.nextHexGroup.
    /// </summary>
    public void UpdateHexGrid(Transform[,] hexGrid, GameObject nextHexGroup)
    {

        for (int i = 0; i < HexGridManager.column; i++)
        {
            for (int j = 0; j < HexGridManager.row; j++)
            {

                if (hexGrid[i, j] != null)
                {
                    savedHexGrid[i, j] = hexGrid[i, j].GetComponent<Hex>().HexNumber;


                }
                else
                {
                    savedHexGrid[i, j] = 0;
                }
            }
        }

        savedNextHexGroup.gameObjectName = nextHexGroup.name;
        // Cleared first so numbers from an earlier group with more cells don't remain.
        savedNextHexGroup.numbers.Clear();
        for (int i = 0; i < hexGridManager.nextHexGroup.transform.GetChild(0).childCount; i++)
        {
            savedNextHexGroup.numbers.Add(hexGridManager.nextHexGroup.transform.GetChild(0).GetChild(i).GetComponent<Hex>().HexNumber);
        }
    }


    public void UndoClick()
    {
        Dictionary<string, object> eventParams = new Dictionary<string, object>();
        eventParams.Add("UIAction", "Click");
        eventParams.Add("UILocation", "MainScreen");
        eventParams.Add("UIName", "UndoButton");
        eventParams.Add("UIType", "Button");
        eventParams.Add("skinName", SkinManager.Instance.SelectedSkinData.skinName);
        eventParams.Add("userLevel", GameManager.Instance.ScoreMngr.GetBestScore());
        eventParams.Add("userScore", GameManager.Instance.ScoreMngr.LastScore);
        eventParams.Add("userXP", DontDestroyOnloadObject.GameCount);
        PublishingService.Instance.LogEvent("uiInteraction", eventParams);
        // Clicks are ignored while the grid is Spawnable.
        if (!hexGridManager.Spawnable)
        {
            if (PlayerPrefs.GetInt(UndoKey, 0) > 0)
            {
                Undo();
            }
            else
            {
                // Blocked until the video result arrives so it can't be started twice; it is
                // turned back on in either branch.
                undoButton.interactable = false;
                var publishingService = PublishingService.Instance;
                if (publishingService.IsRewardedVideoAvailable())
                {
                    Dictionary<string, object> eventParamsRvClicked = new Dictionary<string, object>
                {
                    { "reviveSecondsLeft", 0 },
                    { "rvOrigin", "MainScreen" },
                    { "rvType", "Undo" },
                    { "skinName", SkinManager.Instance.SelectedSkinData.skinName },
                    { "softCurrencyBalance", coinManager.Coin },
                    { "userLevel", GameManager.Instance.ScoreMngr.GetBestScore() },
                    { "userScore", GameManager.Instance.ScoreMngr.LastScore },
                    { "userXP", DontDestroyOnloadObject.GameCount }

                };
                    PublishingService.Instance.LogEvent("rvClicked", eventParamsRvClicked);
                    publishingService.ShowRewardedVideo(isSuccess =>
                    {
                        undoButton.interactable = true;
                        if (isSuccess)
                        {
                            // The reward adds one undo and Undo spends it at once, so the stored
                            // count ends where it started.
                            PlayerPrefs.SetInt(UndoKey, PlayerPrefs.GetInt(UndoKey, 0) + 1);
                            Undo();

                            // Undo ends by disabling the button, so Refresh is needed to restore
                            // the state that fits what is left.
                            Refresh();

                        }
                        Dictionary<string, object> eventParamsRvWatched = new Dictionary<string, object>
                        {
                            { "rvOrigin", "MainScreen" },
                            { "rvType", "Undo" },
                            { "reviveSecondsLeft", 0 },
                            { "skinName", SkinManager.Instance.SelectedSkinData.skinName },
                            { "softCurrencyBalance", coinManager.Coin },
                            { "userLevel", GameManager.Instance.ScoreMngr.GetBestScore() },
                            { "userScore", GameManager.Instance.ScoreMngr.LastScore },
                            { "userXP", DontDestroyOnloadObject.GameCount }
                        };
                        PublishingService.Instance.LogEvent("rvWatched", eventParamsRvWatched);
                    });
                }
                else
                {
                    undoButton.interactable = true;
                }
            }

        }
    }

    void Undo()
    {
        PlayerPrefs.SetInt(UndoKey, PlayerPrefs.GetInt(UndoKey, 0) - 1);
        hexGridManager.DeleteAllHex();
        // The first two children of the grid manager are kept; every later child is destroyed.
        for (int i = 2; i < hexGridManager.transform.childCount; i++)
        {
            Destroy(hexGridManager.transform.GetChild(i).gameObject);
        }

        for (int i = 0; i < HexGridManager.column; i++)
        {
            for (int j = 0; j < HexGridManager.row; j++)
            {
                // Only positive numbers create a hex, so cells saved as 0 stay empty.
                if (savedHexGrid[i, j] > 0)
                {
                    GameObject hex = Instantiate(hexagon);
                    hex.transform.position = hexGridManager.GetPosition(new HexGridPos(i, j));
                    hexGridManager.hexGrid[i, j] = hex.transform;
                    hex.transform.SetParent(hexGridManager.transform);

                    hex.GetComponent<Hex>().enabled = true;
                    hex.GetComponent<AudioSource>().enabled = true;

                    hex.GetComponent<Hex>().HexNumber = savedHexGrid[i, j];
                }
            }
        }

        // Connections are rebuilt only after every saved cell is back in hexGrid.
        hexGridManager.connectionManager.MakeConnections();

        Destroy(hexGridManager.nextHexGroup);
        GameObject spawned = null;
        for (int i = 0; i < hexGridManager.hexGroupPrefabs.Length; i++)
        {
            // Strips the 7 characters of "(Clone)" from the saved name to find the source prefab,
            // e.g. "HexGroup4(Clone)" becomes "HexGroup4".
            if (hexGridManager.hexGroupPrefabs[i].name == savedNextHexGroup.gameObjectName.Remove(savedNextHexGroup.gameObjectName.Length - 7))
            {
                spawned = Instantiate(hexGridManager.hexGroupPrefabs[i]);
                spawned.transform.SetParent(hexGridManager.gameObject.transform);
            }
        }
        hexGridManager.Spawn(spawned);

        // Numbers are restored by child index, so the prefab's cells must be in the same order as
        // when they were saved.
        for (int i = 0; i < hexGridManager.nextHexGroup.transform.GetChild(0).transform.childCount; i++)
        {
            hexGridManager.nextHexGroup.transform.GetChild(0).GetChild(i).GetComponent<Hex>().HexNumber = savedNextHexGroup.numbers[i];
        }

        // After an undo from stored count, the button stays disabled until something calls
        // Refresh.
        Disable();
        StartCoroutine(MoveFirstPosition());

        Dictionary<string, object> eventParamsPowerUpUsed = new Dictionary<string, object>();
        eventParamsPowerUpUsed.Add("powerUpName", "UndoPowerUp");
        eventParamsPowerUpUsed.Add("missionName", DontDestroyOnloadObject.GameCount.ToString());
        eventParamsPowerUpUsed.Add("skinName", SkinManager.Instance.SelectedSkinData.skinName);
        eventParamsPowerUpUsed.Add("softCurrencyBalance", coinManager.Coin);
        eventParamsPowerUpUsed.Add("undoBalance", UndoQty());
        eventParamsPowerUpUsed.Add("userScore", GameManager.Instance.ScoreMngr.LastScore);
        PublishingService.Instance.LogEvent("powerUpUsed", eventParamsPowerUpUsed);
    }

    /// <summary>
    /// Lifts the group 3 units and slides it back down. tPos grows by 3 per second, so the move
    /// takes about a third of a second, and Lerp clamps any tPos past 1 to the end point.
    /// DefaultPos is set only after the group lands.
    /// </summary>
    IEnumerator MoveFirstPosition()
    {
        float tPos = 0;
        hexGridManager.nextHexGroup.transform.position = new Vector3(hexGridManager.nextHexGroup.transform.position.x, hexGridManager.nextHexGroup.transform.position.y + 3f, hexGridManager.nextHexGroup.transform.position.z);
        Vector3 startPosition = hexGridManager.nextHexGroup.transform.position;
        Vector3 finalPosition = new Vector3(startPosition.x, startPosition.y - 3, startPosition.z);

        while (tPos < 1)
        {
            tPos += 3f * Time.deltaTime;
            hexGridManager.nextHexGroup.transform.position = Vector3.Lerp(startPosition, finalPosition, tPos);
            yield return null;
        }
        hexGridManager.nextHexGroup.GetComponent<HexGroup>().DefaultPos = hexGridManager.nextHexGroup.transform.position;

    }

    private class HexGroupStore
    {
        public string gameObjectName;
        public List<int> numbers = new List<int>();
    }
}
