/*
 * Animates a prize card from an opened surprise box toward the counter it rewards, undo or coins,
 * and then refreshes those counters. MoveToNextPosition starts the coroutine. The popup closes
 * partway through by Invoke, and the card is reparented next to the box once the motion ends.
 * Start must run first, because it caches the RectTransform of the card's parent that the
 * animation moves.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class PrizeCardController : MonoBehaviour
{

    public GameObject cardCoin;
    public GameObject cardUndo;
    public UndoController undoController;
    public CoinManager coinManager;
    public GameObject boxOpened;
    public SurpriseBoxPanel surpriseBoxPanel;

    RectTransform rec;

    Vector2 firstPosition = new Vector2(0, 65);

    // Use this for initialization
    void Start()
    {
        rec = cardCoin.transform.parent.gameObject.GetComponent<RectTransform>();
    }

    // Update is called once per frame
    void Update()
    {
    }

    public void MoveToNextPosition()
    {
        StartCoroutine(MoveToUndo());
    }

    public IEnumerator MoveToUndo()
    {
        Vector2 undoPosition = new Vector2(400, -450);
        Vector2 coinPosition = new Vector2(-350, 900);
        Vector2 finalPosition = new Vector2(0, 0);

        // If both cards are active, the undo target wins because it is checked last. If neither is
        // active, the card heads to (0,0).
        if (cardCoin.activeSelf)
        {
            finalPosition = coinPosition;
        }
        if (cardUndo.activeSelf)
        {
            finalPosition = undoPosition;
        }

        Invoke("ClosePopUp", 0.2f);

        float tPos = 0;

        // tPos rises by 3 per second, so the loop runs for about 0.43 s. Lerp clamps t at 1, so
        // after about 0.33 s the position stops changing. The scale still shrinks by 0.02 every
        // frame, so the final size depends on frame rate.
        while (tPos < 1.3f)
        {
            tPos += 3 * Time.deltaTime;
            rec.anchoredPosition = Vector3.Lerp(firstPosition, finalPosition, tPos);
            rec.localScale = new Vector3(rec.localScale.x - 0.02f, rec.localScale.y - 0.02f, rec.localScale.z - 0.02f);
            yield return null;
        }

        undoController.Refresh();
        coinManager.RefreshText();
        transform.SetParent(boxOpened.transform.parent);
    }

    void ClosePopUp()
    {
        surpriseBoxPanel.ClosePopUp();
    }
}
