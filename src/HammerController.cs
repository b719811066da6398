/*
 * Lets the player spend coins to knock a single hex off the grid. ClickHammer arms the hammer: it
 * puts a rotating marker on every occupied cell and sets `clicked`, but only if the hammer is not
 * already armed, the grid is not `Spawnable` and there are enough coins; otherwise it opens the
 * shop. While armed, Update tests each left mouse press against the hex centers. A hit charges
 * PRICE, moves the hammer graphic over the hex, logs two analytics events and starts
 * MoveTargetPosition, which removes the hex half a second later. A press that hits nothing disarms
 * after 0.1 seconds.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;
public class HammerController : MonoBehaviour {

    /// <summary>
    /// Coin cost of one hammer use: ClickHammer checks it before arming, Update deducts it on a
    /// hit, and the transaction event reports it as the amount spent.
    /// </summary>
    private const int PRICE = 40;

    public Animator hammerHitAnin;
    public RectTransform hammerPositionAnim;
    public GameObject circleRotating;
    private Button hammerButton;

    private HexGridManager hexGridManager;
    private CoinManager coinManager;
    private PanelManager panelManager;

    private ConnectionManager connectionManager;

    // Rotated X list
    private List<GameObject> xList = new List<GameObject>();

    /// <summary>
    /// Anchored position of the hammer graphic, captured in Start; MoveTargetPosition puts the
    /// graphic back here after every hit.
    /// </summary>
    private Vector2 defualtPosition;

    /// <summary>
    /// True while the hammer is armed and waiting for a tap on a hex; Update ignores presses while
    /// it is false, and ClickHammer will not re-arm while it is true.
    /// </summary>
    private bool clicked;

    /// <summary>
    /// The managers are found by GameObject name, so the scene needs objects named Canvas,
    /// HexGridManager, Coin and ConnectionManager with these components, or the GetComponent call
    /// on a null Find result throws.
    /// </summary>
    private void Awake()
    {
        hammerButton = GetComponent<Button>();

        panelManager = GameObject.Find("Canvas").GetComponent<PanelManager>();
        hexGridManager = GameObject.Find("HexGridManager").GetComponent<HexGridManager>();
        coinManager = GameObject.Find("Coin").GetComponent<CoinManager>();
        connectionManager = GameObject.Find("ConnectionManager").GetComponent<ConnectionManager>();
    }

    private void Start()
    {
        defualtPosition = hammerPositionAnim.anchoredPosition;

        clicked = false;

        Refresh();
    }

    /// <summary>
    /// The button is enabled only when the grid holds at least one hex and the second tip is
    /// completed; the first child's Image is tinted white or the button's disabled color to match.
    /// Nothing changes while the object is inactive in the hierarchy.
    /// </summary>
    public void Refresh()
    {
        if (gameObject.activeInHierarchy)
        {
            if (hexGridManager.IsHexGridEmpty() == false && TipController.IsTip2Completed())
            {
                hammerButton.interactable = true;
                transform.GetChild(0).GetComponent<Image>().color = Color.white;
            }                
            else
            {
                hammerButton.interactable = false;
                transform.GetChild(0).GetComponent<Image>().color = hammerButton.colors.disabledColor;
            }
        }
    }

    // Update is called once per frame
    private void Update()
    {
        // Presses count only while armed; the mouse position is converted to world space so it can
        // be compared with hex positions.
        if (Input.GetMouseButtonDown(0) && clicked)
        {
            bool isClicked = false;
            Vector2 mousePos = Camera.main.ScreenToWorldPoint(Input.mousePosition);

            // Every cell is scanned, and a hex counts as hit when its center is less than 0.27
            // world units from the press.
            for (int c = 0; c < HexGridManager.column; c++)
            {
                for (int r = 0; r < HexGridManager.row; r++)
                {
                    if (hexGridManager.hexGrid[c, r] != null && Vector2.Distance(hexGridManager.hexGrid[c, r].position, mousePos) < 0.27f)
                    {
                        // Coins are taken here at the tap, not when arming, so arming and then
                        // missing costs nothing.
                        coinManager.Coin -= PRICE;

                        hammerHitAnin.SetTrigger("Hit");
                        // Disarming at once means presses in later frames are ignored while the
                        // removal animation plays.
                        clicked = false;
                        ClearX();

                        // The hammer graphic is placed 0.5 right and 0.4 up of the hex center in
                        // world units, converted to screen space because it is a UI RectTransform.
                        Vector2 screenPosition = Camera.main.WorldToScreenPoint(new Vector2(hexGridManager.hexGrid[c, r].position.x + 0.5f, hexGridManager.hexGrid[c, r].position.y + 0.4f));
                        hammerPositionAnim.GetComponent<RectTransform>().position = screenPosition;
                        
                        // The removal is delayed in a coroutine so the Hit animation can play
                        // first.
                        StartCoroutine(MoveTargetPosition(c, r));
                        isClicked = true;

                        // Power-up usage event; the coin balance is read after the deduction
                        // above.
                        Dictionary<string, object> parameters = new Dictionary<string, object>();
                        parameters.Add("powerUpName", "HammerPowerUp");
                        parameters.Add("missionName", DontDestroyOnloadObject.GameCount.ToString());
                        parameters.Add("skinName", SkinManager.Instance.SelectedSkinData.skinName);
                        parameters.Add("softCurrencyBalance", coinManager.Coin);
                        parameters.Add("undoBalance", UndoController.UndoQty());
                        parameters.Add("userScore", GameManager.Instance.ScoreMngr.LastScore);
                        // Logs a game event with the given parameters
                        PublishingService.Instance.LogEvent("powerUpUsed", parameters);

                        // Transaction event recording PRICE coins spent and one hex removed.
                        Dictionary<string, object> transactionParameters = new Dictionary<string, object>();
                        transactionParameters.Add("isInitiator", true);
                        transactionParameters.Add("missionID", DontDestroyOnloadObject.GameCount.ToString());
                        transactionParameters.Add("missionName", DontDestroyOnloadObject.GameCount.ToString());
                        transactionParameters.Add("platform", "ANDROID");
                        transactionParameters.Add("productID", "hammer");
                        transactionParameters.Add("productsReceived", new Dictionary<string, object> { { "items", new Dictionary<string, object>[] { new Dictionary<string, object> { { "item", new Dictionary<string, object> { { "itemAmount", 1 }, { "itemName", "Hex Removed" }, { "itemType", "Hex Removed" } } } } } } });
                        transactionParameters.Add("productsSpent", new Dictionary<string, object> { { "virtualCurrencies", new Dictionary<string, object>[] { new Dictionary<string, object> { { "virtualCurrency", new Dictionary<string, object> { { "virtualCurrencyAmount", PRICE }, { "virtualCurrencyName", "Coin" }, { "virtualCurrencyType", "COIN" } } } } } } });
                        transactionParameters.Add("transactionName", "Purchasing hammer");
                        transactionParameters.Add("transactionType", "TRADE");
                        transactionParameters.Add("shopSource", "MainScreen");
                        transactionParameters.Add("shopSourceType", "HammerButton");
                        transactionParameters.Add("skinName", SkinManager.Instance.SelectedSkinData.skinName);
                        transactionParameters.Add("userLevel", GameManager.Instance.ScoreMngr.GetBestScore());
                        transactionParameters.Add("userScore", GameManager.Instance.ScoreMngr.LastScore);
                        transactionParameters.Add("userXP", DontDestroyOnloadObject.GameCount);
                        // Logs a game event with the given parameters
                        PublishingService.Instance.LogEvent("transaction", transactionParameters);

                    }
                }
            }

            // A press that hit no hex disarms after 0.1 seconds through Unclick, which clears the
            // markers and resets the animator.
            if (isClicked == false)
                Invoke("Unclick", 0.1f);
        }
    }   

    /// <summary>
    /// Spawns one circleRotating marker at each occupied cell and keeps them in xList so ClearX can
    /// destroy them later, then arms the hammer and plays its enable animation.
    /// </summary>
    private void Click()
    {
        for (int c = 0; c < HexGridManager.column; c++)
        {
            for (int r = 0; r < HexGridManager.row; r++)
            {
                if (hexGridManager.hexGrid[c, r] != null)
                {
                    xList.Add(Instantiate(circleRotating, hexGridManager.hexGrid[c, r].position, circleRotating.transform.rotation));
                }
            }
        }

        clicked = true;
        GetComponent<Animator>().SetTrigger("HammerEnable");
    }

    /// <summary>
    /// Destroys every marker and empties the list; with an empty list it does nothing, so calling
    /// it more than once is harmless.
    /// </summary>
    private void ClearX()
    {
        for (int i = 0; i < xList.Count; i++)
            Destroy(xList[i]);
        xList.Clear();
    }

    private void Unclick()
    {
        clicked = false;
        ClearX();
        GetComponent<Animator>().SetTrigger("HammerNormal");
    }

    /// <summary>
    /// After 0.5 seconds, plays the sound, removes the hex's connection by instance ID, starts its
    /// disappear animation at its own position, then nulls the grid slot and runs DeleteHexs. The
    /// slot must be read before it is nulled. Another 0.5 seconds later the animator and the hammer
    /// position are reset.
    /// </summary>
    private IEnumerator MoveTargetPosition(int c, int r)
    {
        yield return new WaitForSeconds(0.5f);
        
        GetComponent<AudioSource>().Play();

        connectionManager.RemoveConnection(hexGridManager.hexGrid[c, r].gameObject.GetInstanceID());
        hexGridManager.hexGrid[c, r].GetComponent<Hex>().StartDisappear(hexGridManager.hexGrid[c, r].position);
        hexGridManager.hexGrid[c, r] = null;

        StartCoroutine(hexGridManager.DeleteHexs());

        clicked = false;
        ClearX();

        yield return new WaitForSeconds(0.5f);

        GetComponent<Animator>().SetTrigger("HammerNormal");
        hammerPositionAnim.anchoredPosition = defualtPosition;
    }

    /// <summary>
    /// The UI interaction is logged on every press, even when the press is then ignored because the
    /// hammer is already armed or the grid is `Spawnable`. When coins are short, the shop opens
    /// with "MainScreen" and "NotEnoughCoins".
    /// </summary>
    public void ClickHammer()
    {
        Dictionary<string, object> parameters = new Dictionary<string, object>();
        parameters.Add("UIAction", "Click");
        parameters.Add("UILocation", "MainScreen");
        parameters.Add("UIName", "HammerButton");
        parameters.Add("UIType", "Button");
        parameters.Add("skinName", SkinManager.Instance.SelectedSkinData.skinName);
        parameters.Add("userLevel", GameManager.Instance.ScoreMngr.GetBestScore());
        parameters.Add("userScore", GameManager.Instance.ScoreMngr.LastScore);
        parameters.Add("userXP", DontDestroyOnloadObject.GameCount);
        // Logs a game event with the given parameters
        PublishingService.Instance.LogEvent("uiInteraction", parameters);


        if (clicked == true)
            return;

        if (hexGridManager.Spawnable)
            return;

        if (coinManager.Coin >= PRICE)
        {
            Click();
        }
        else
        {
            panelManager.ShowShopPanel("MainScreen", "NotEnoughCoins");
        }
    }
}
