/*
 * Counts successive merges and spawns a combo popup under this object once the count reaches
 * mergeCount. Reset returns the counter to -1, so the first merges after it never pop up.
 */
using UnityEngine;

public class ComboMananger : MonoBehaviour {

	public GameObject comboPrefab;

	/// <summary>
	/// -1 means no merge yet. The first MakeCombo call only raises it to 0.
	/// </summary>
	private int comboNumber = -1;

	//Min combo score for give extra combo score popup

    public const int comboScore = 10;
    public const int mergeCount = 1;   //need merge count to add combo


    public int ComboNumber
	{
		get
		{
			return this.comboNumber;
		}
		set
		{
			this.comboNumber = value;
		}
	}

	public void Reset()
	{
		this.comboNumber = -1;
	}

    public bool MakeCombo(Vector3 hexPosition)
    {
        bool result = false;
        // After a Reset, the calls go -1→0 and 0→1 with no popup. The third call sees 1 and shows
        // "1 COMBO".
        if (this.comboNumber >= mergeCount)
        {
            result = true;
            GameObject combo = Instantiate(comboPrefab);
            combo.transform.SetParent(this.transform);
            combo.GetComponent<ComboControl>().SetComboNumber(this.comboNumber);
            combo.transform.localScale = Vector3.one;
			// The popup is a UI element, so the hex's world position is converted to screen
			// pixels.
			combo.GetComponent<RectTransform>().position = Camera.main.WorldToScreenPoint(hexPosition);
        }
        // The counter increments whether or not a popup was shown.
        this.comboNumber++;
        return result;
    }
}
