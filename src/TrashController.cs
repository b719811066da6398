/*
 * Runs the paid replace button, which swaps the group waiting to be placed for a new one.
 * TrashClick checks the grid and the player's coins, then starts MoveToTrash, which shrinks the
 * group into the button. When the group arrives, Trashed charges 20 coins, destroys the group and
 * uses Invoke to schedule Spawn and DestroyAnimation. Spawn builds the replacement through
 * CreateNextHexGroup, which finds the landing spot with GetHexPlacePos, collects the cells around
 * it with GetNearestHexs and picks a number through GetMatchNumber. CostumHexNumber then fills the
 * group's cells with that number. Every step reads the current group through
 * hexGridManager.nextHexGroup.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class TrashController : MonoBehaviour
{
    /// <summary>
    /// Taken from this same object in Awake; Refresh and TrashClick switch its interactable state.
    /// </summary>
    Button trashButton;

    /// <summary>
    /// Hidden while the throw animation plays and shown again in DestroyAnimation.
    /// </summary>
    public Image bgHexImage;

    /// <summary>
    /// Hidden and restored together with bgHexImage.
    /// </summary>
    public Image capImage;

    HexGridManager hexGridManager;

    /// <summary>
    /// Instance of trashAnimPreb made in MoveToTrash and destroyed by DestroyAnimation; only the
    /// latest one is held.
    /// </summary>
    GameObject trashAnim;

    public GameObject trashAnimPreb;

    CoinManager coinManager;

    PanelManager panelManager;
    public Text priceText;

    /// <summary>
    /// World-space point the group flies to, set once in Start from the button's own position.
    /// </summary>
    Vector2 trashPosition;
    /// <summary>
    /// Scale the group shrinks toward during the flight, ending at about 5% of its size.
    /// </summary>
    Vector2 targetScale = new Vector2(0.05f, 0.05f);

    /// <summary>
    /// Coin cost of one replace; checked in TrashClick, charged in Trashed and reported in the
    /// transaction event.
    /// </summary>
    const int Price = 20;

    void Awake()
    {

        // Scene objects are found by the names Canvas, HexGridManager and Coin, so all three must
        // exist when this object wakes.
        panelManager = GameObject.Find("Canvas").GetComponent<PanelManager>();
        hexGridManager = GameObject.Find("HexGridManager").GetComponent<HexGridManager>();
        coinManager = GameObject.Find("Coin").GetComponent<CoinManager>();

        trashButton = GetComponent<Button>();
    }

    void Start()
    {
        // The RectTransform position is passed to ScreenToWorldPoint as screen pixels; only x and
        // y are kept, so the target has no depth.
        trashPosition = new Vector2(Camera.main.ScreenToWorldPoint(GetComponent<RectTransform>().transform.position).x, Camera.main.ScreenToWorldPoint(GetComponent<RectTransform>().transform.position).y); ;
    }

    void OnEnable()
    {
        priceText.text = Price.ToString();
        Refresh();
    }

    public void Refresh()
    {
        // Does nothing while the object is inactive; OnEnable calls it again when the object comes
        // back.
        if (gameObject.activeInHierarchy)
        {
            // The button unlocks only after the second tip is done; until then its first child
            // image takes the button's disabled tint so it looks greyed out.
            if (TipController.IsTip2Completed())
            {
                trashButton.interactable = true;
                transform.GetChild(0).GetComponent<Image>().color = Color.white;
            }
            else
            {
                trashButton.interactable = false;
                transform.GetChild(0).GetComponent<Image>().color = trashButton.colors.disabledColor;
            }

        }
    }

    /// <summary>
    /// Always reads the manager's current field, so after a spawn it returns the new group.
    /// </summary>
    private GameObject GetNextHexGroup() { return hexGridManager.nextHexGroup; }

    public void TrashClick()
    {
        // The click is logged before any check, so clicks that end up doing nothing are logged
        // too.
        Dictionary<string, object> eventParams = new Dictionary<string, object>();
        eventParams.Add("UIAction", "Click");
        eventParams.Add("UILocation", "MainScreen");
        eventParams.Add("UIName", "ReplaceButton");
        eventParams.Add("UIType", "Button");
        eventParams.Add("skinName", SkinManager.Instance.SelectedSkinData.skinName);
        eventParams.Add("userLevel", GameManager.Instance.ScoreMngr.GetBestScore());
        eventParams.Add("userScore", GameManager.Instance.ScoreMngr.LastScore);
        eventParams.Add("userXP", DontDestroyOnloadObject.GameCount);
        PublishingService.Instance.LogEvent("uiInteraction", eventParams);
        // Acts only when the grid is not Spawnable and the player isn't holding the group, so a
        // group being dragged is never thrown away.
        if (!hexGridManager.Spawnable && !GetNextHexGroup().GetComponent<HexGroupControl>().IsGrabed)
        {
            // With exactly 20 coins the replace still goes ahead; the coins are deducted later in
            // Trashed, not here.
            if (coinManager.Coin >= Price)
            {


                // Turning off HexGroupControl stops the player from picking the group up while it
                // flies.
                GetNextHexGroup().GetComponent<HexGroupControl>().enabled = false;
                // Off until the new group spawns, whose Refresh turns it back on.
                trashButton.interactable = false;
                // 0.02 is the pause in seconds between animation steps.
                StartCoroutine(MoveToTrash(0.02f));


            }
            else
            {
                panelManager.ShowShopPanel("MainScreen", "NotEnoughCoins");
            }

        }

    }

    /// <summary>
    /// Each step moves the group's position and scale toward the target by Time.deltaTime * 20 of
    /// the remaining gap. At 60 fps that is about 0.33, so roughly a third of the distance is
    /// closed per step. Lerp clamps t at 1, so a frame time of 0.05 s or more snaps the group
    /// straight to the target.
    /// </summary>
    IEnumerator MoveToTrash(float waitTime)
    {
        bgHexImage.enabled = false;
        capImage.enabled = false;
        trashAnim = Instantiate(trashAnimPreb, trashAnimPreb.transform.position, trashAnimPreb.transform.rotation);
        // Stops within 0.04 world units of the button; assigning the Vector2 result also sets the
        // group's z to 0.
        while (Vector2.Distance(GetNextHexGroup().transform.position, trashPosition) > 0.04f)
        {
            GetNextHexGroup().transform.localScale = Vector3.Lerp(GetNextHexGroup().transform.localScale, targetScale, Time.deltaTime * 20f);
            GetNextHexGroup().transform.position = Vector2.Lerp(GetNextHexGroup().transform.position, trashPosition, Time.deltaTime * 20f);
            yield return new WaitForSeconds(waitTime);

        }
        Trashed();

    }

    void Trashed()
    {

        // Coins are charged only here, once the flight has ended.
        GetComponent<AudioSource>().Play();
        coinManager.Coin -= Price;
        // The group's connection entry is removed while it is still the manager's next group,
        // before it is destroyed.
        hexGridManager.connectionManager.RemoveNextHexGroupConnection(GetNextHexGroup());
        Destroy(GetNextHexGroup());
        // The new group arrives after 0.2 s and the animation is cleared after 0.1 s, so the
        // button images return before the replacement shows.
        Invoke("Spawn", 0.2f);
        // Clears the button's selected highlight left over from the click.
        gameObject.GetComponent<Button>().OnDeselect(null);
        Invoke("DestroyAnimation", 0.1f);

        Dictionary<string, object> eventParamsPowerUpUsed = new Dictionary<string, object>();
        eventParamsPowerUpUsed.Add("powerUpName", "ReplacePowerUp");
        eventParamsPowerUpUsed.Add("missionName", DontDestroyOnloadObject.GameCount.ToString());
        eventParamsPowerUpUsed.Add("skinName", SkinManager.Instance.SelectedSkinData.skinName);
        // Read after the deduction, so it reports the balance that is left.
        eventParamsPowerUpUsed.Add("softCurrencyBalance", coinManager.Coin);
        eventParamsPowerUpUsed.Add("undoBalance", UndoController.UndoQty());
        eventParamsPowerUpUsed.Add("userScore", GameManager.Instance.ScoreMngr.LastScore);
        PublishingService.Instance.LogEvent("powerUpUsed", eventParamsPowerUpUsed);

        // Records the trade of Price coins for one new hex group.
        Dictionary<string, object> eventParams = new Dictionary<string, object>
        {
            { "isInitiator", true },
            { "missionID", DontDestroyOnloadObject.GameCount.ToString() },
            { "missionName", DontDestroyOnloadObject.GameCount.ToString() },
            { "platform", "ANDROID" },
            { "productID", "replace" },
            { "productsReceived", new Dictionary<string, object> {
                    { "items", new [] {
                            new Dictionary<string, object> {
                                { "item", new Dictionary<string, object> {
                                        { "itemAmount", 1 },
                                        { "itemName", "NewHexGroup" },
                                        { "itemType", "NewHexGroup" }
                                    }
                                }
                            }
                        }
                    }
                }
            },
            { "productsSpent", new Dictionary<string, object> {
                    { "virtualCurrencies", new [] {
                            new Dictionary<string, object> {
                                { "virtualCurrency", new Dictionary<string, object> {
                                        { "virtualCurrencyAmount", Price },
                                        { "virtualCurrencyName", "Coin" },
                                        { "virtualCurrencyType", "COIN" }
                                    }
                                }
                            }
                        }
                    }
                }
            },{ "transactionName", "Purchasing replace" },
            { "transactionType", "TRADE" },
            { "shopSource", "MainScreen" },
            { "shopSourceType", "ReplaceButton" },
            { "skinName", SkinManager.Instance.SelectedSkinData.skinName },
            { "userLevel", GameManager.Instance.ScoreMngr.GetBestScore() },
            { "userScore", GameManager.Instance.ScoreMngr.LastScore },
            { "userXP", DontDestroyOnloadObject.GameCount }
        };
        PublishingService.Instance.LogEvent("transaction", eventParams);

    }

    void Spawn()
    {
        // Whatever CreateNextHexGroup returns is handed to the grid manager as the next group.
        hexGridManager.Spawn(CreateNextHexGroup());

    }

    /// <summary>
    /// Picks a random available group shape, instantiates it under the grid manager and chooses one
    /// number for its cells. A number shared by two direct neighbours of the landing spot wins.
    /// Failing that, it takes the number of a neighbour that has a matching neighbour of its own.
    /// Failing that, CostumHexNumber uses the first neighbour's number. With no available groups it
    /// returns the tmpNextHexGroup argument, null by default.
    /// </summary>
    private GameObject CreateNextHexGroup(GameObject tmpNextHexGroup = null)
    {
        int matchNumber = -1;
        List<HexGridPos> nearestHexs = null;
        HexGridManager.PatternAndColumn patternAndColumn = null;

        List<GameObject> avialablesHexGroups = hexGridManager.GetAvialableHexGroups();

        if (avialablesHexGroups.Count > 0)
        {
            GameObject selecetdHexGroup = avialablesHexGroups[Random.Range(0, avialablesHexGroups.Count)];

            // A null result means the chosen shape has no room, and then no instance is created.
            patternAndColumn = hexGridManager.GetAvialableSpacePosition(selecetdHexGroup);

            if (patternAndColumn != null)
            {
                tmpNextHexGroup = Instantiate(selecetdHexGroup);

                tmpNextHexGroup.transform.SetParent(hexGridManager.gameObject.transform);

                HexGridPos hexPlacePos = GetHexPlacePos(patternAndColumn);
                nearestHexs = GetNearestHexs(hexPlacePos.y, hexPlacePos.x);
                matchNumber = GetMatchNumber(nearestHexs);

                if (matchNumber == -1)
                {
                    // Second pass: for each neighbour, check that neighbour's own neighbours and
                    // take the first number that appears in such a pair. For example, a neighbour
                    // holding 4 next to another 4 gives 4.
                    for (int i = 0; i < nearestHexs.Count; i++)
                    {
                        List<HexGridPos> secondNearestHexs = GetNearestHexs(nearestHexs[i].y, nearestHexs[i].x);
                        for (int j = 0; j < secondNearestHexs.Count; j++)
                        {
                            if (hexGridManager.hexGrid[nearestHexs[i].x, nearestHexs[i].y].GetComponent<Hex>().HexNumber ==
                            hexGridManager.hexGrid[secondNearestHexs[j].x, secondNearestHexs[j].y].GetComponent<Hex>().HexNumber)
                            {
                                matchNumber = hexGridManager.hexGrid[nearestHexs[i].x, nearestHexs[i].y].GetComponent<Hex>().HexNumber;
                                break;
                            }
                        }

                        if (matchNumber != -1)
                        {
                            break;
                        }

                    }

                }
            }
            CostumHexNumber(matchNumber, tmpNextHexGroup, nearestHexs);

        }


        return tmpNextHexGroup;
    }

    /// <summary>
    /// Fills each cell of the new group with a hex prefab of one number. hexPrefabs is indexed from
    /// 1, so number 3 uses hexPrefabs[2]. With no match and no neighbours the group is left
    /// unfilled.
    /// </summary>
    private void CostumHexNumber(int matchedNumber, GameObject tmpNextHexGroup, List<HexGridPos> nearestHexs)
    {
        if (matchedNumber == -1 && nearestHexs.Count == 0)
        {
            return;
        }
        int number = -1;
        // No match, so it takes the first neighbour's number; that follows the order of
        // GetNearestHexs, which starts at top-left.
        if (matchedNumber == -1)
        {
            number = hexGridManager.hexGrid[nearestHexs[0].x, nearestHexs[0].y].GetComponent<Hex>().HexNumber;
        }
        else
        {
            number = matchedNumber;
        }


        // The cells are children of the group's first child; child 1 is filled first and always
        // has its HexNumber set to the chosen number.
        GameObject hex1 = Instantiate(hexGridManager.hexPrefabs[number - 1], tmpNextHexGroup.transform.GetChild(0).GetChild(1).transform);
        hex1.transform.SetParent(tmpNextHexGroup.transform.GetChild(0).GetChild(1).transform);
        hex1.transform.parent.gameObject.GetComponent<Hex>().HexNumber = number;


        GameObject hex2 = Instantiate(hexGridManager.hexPrefabs[number - 1], tmpNextHexGroup.transform.GetChild(0).GetChild(0).transform);
        hex2.transform.SetParent(tmpNextHexGroup.transform.GetChild(0).GetChild(0).transform);
        // Child 0's HexNumber is set here only on the fallback path; after a match it keeps its
        // existing value.
        if (matchedNumber == -1)
        {
            hex2.transform.parent.gameObject.GetComponent<Hex>().HexNumber = number;
        }



        GameObject hex3 = Instantiate(hexGridManager.hexPrefabs[number - 1], tmpNextHexGroup.transform.GetChild(0).GetChild(2).transform);
        hex3.transform.SetParent(tmpNextHexGroup.transform.GetChild(0).GetChild(2).transform);


        // Unity names instances after their prefab plus "(Clone)", so only the HexGroup4 shape
        // gets a fourth cell filled.
        if (tmpNextHexGroup.name == "HexGroup4(Clone)")
        {

            GameObject hex4 = Instantiate(hexGridManager.hexPrefabs[number - 1], tmpNextHexGroup.transform.GetChild(0).GetChild(3).transform);
            hex4.transform.SetParent(tmpNextHexGroup.transform.GetChild(0).GetChild(3).transform);
        }

    }

    /// <summary>
    /// Compares every pair of neighbours in list order and returns the first shared number. It
    /// returns -1 if all numbers differ or there are fewer than two neighbours. Example: numbers
    /// [3, 5, 3] give 3, from the pair at indexes 0 and 2.
    /// </summary>
    int GetMatchNumber(List<HexGridPos> nearestHexs)
    {
        for (int i = 0; i < nearestHexs.Count - 1; i++)
        {
            for (int j = i + 1; j < nearestHexs.Count; j++)
            {

                if (
                    hexGridManager.hexGrid[nearestHexs[i].x, nearestHexs[i].y].GetComponent<Hex>().HexNumber ==
                    hexGridManager.hexGrid[nearestHexs[j].x, nearestHexs[j].y].GetComponent<Hex>().HexNumber
                )
                {
                    return hexGridManager.hexGrid[nearestHexs[j].x, nearestHexs[j].y].GetComponent<Hex>().HexNumber;
                }
            }
        }
        return -1;

    }

    /// <summary>
    /// Scans the column from row 0 and places the group two rows above the first filled cell. For
    /// example, a first filled cell at row 10 gives row 8. An empty column gives row 15.
    /// </summary>
    HexGridPos GetHexPlacePos(HexGridManager.PatternAndColumn patternAndColumn)
    {
        for (int i = 0; i < HexGridManager.row; i++)
        {
            if (hexGridManager.hexGrid[patternAndColumn.column, i] != null)
            {
                return new HexGridPos(patternAndColumn.column, i - 2);
            }

        }
        return new HexGridPos(patternAndColumn.column, 15);
    }

    /// <summary>
    /// Checks five positions around (column, row): the diagonal cells on each side at row - 1 and
    /// row + 1, and the cell below at row + 2; row - 2 is not checked. A position is kept only when
    /// IsValue accepts it. The order is top-left, bottom-left, bottom, bottom-right, top-right.
    /// </summary>
    List<HexGridPos> GetNearestHexs(int row, int column)
    {
        List<HexGridPos> nearestHexs = new List<HexGridPos>();
        HexGridPos topLeft = new HexGridPos(column - 1, row - 1);
        HexGridPos bottomLeft = new HexGridPos(column - 1, row + 1);
        HexGridPos bottom = new HexGridPos(column, row + 2);
        HexGridPos bottomRight = new HexGridPos(column + 1, row + 1);
        HexGridPos topRight = new HexGridPos(column + 1, row - 1);

        if (topLeft.IsValue(hexGridManager))
        {
            nearestHexs.Add(topLeft);
        }
        if (bottomLeft.IsValue(hexGridManager))
        {
            nearestHexs.Add(bottomLeft);
        }
        if (bottom.IsValue(hexGridManager))
        {
            nearestHexs.Add(bottom);
        }
        if (bottomRight.IsValue(hexGridManager))
        {
            nearestHexs.Add(bottomRight);
        }
        if (topRight.IsValue(hexGridManager))
        {
            nearestHexs.Add(topRight);
        }

        return nearestHexs;
    }

    /// <summary>
    /// Runs 0.1 s after Trashed and restores the button images hidden in MoveToTrash.
    /// </summary>
    void DestroyAnimation()
    {
        Destroy(trashAnim);
        bgHexImage.enabled = true;
        capImage.enabled = true;
    }
}
