/*
 * Keeps the coin balance in PlayerPrefs and mirrors it into every label in coinTexts. EarnHex
 * stores the new coin at once and starts a flying coin from the hex's screen position. Update then
 * moves that coin toward hexCoinImage and refreshes the labels only when it arrives.
 */
using UnityEngine;
using UnityEngine.UI;
//Control coin label, add coin when earn hex and play hexcoin animation
public class CoinManager : MonoBehaviour
{
    public Animator hexCoinAnimator;
    public GameObject hexCoinAnim;
    public Text[] coinTexts;
    public GameObject hexCoinImage;
    public const string CoinKey = "coin";  //all , player's coin for small store (include RV)
    public const int DefaultCoin = 100;
    public const int CoinForRV = 30;
    float elapsedTime = 0;
    bool isAniming = false;

    public int Coin
    {
        get
        {
            // The -1 default marks a missing key, so the first read seeds the balance with
            // DefaultCoin (100).
            if(PlayerPrefs.GetInt(CoinKey, -1) == -1){
                PlayerPrefs.SetInt(CoinKey, DefaultCoin);
            }
            return PlayerPrefs.GetInt(CoinKey, 0);
        }
        set
        {
            // The setter refreshes the labels immediately. EarnHex skips this setter so the label
            // waits for the animation.
            PlayerPrefs.SetInt(CoinKey, value);
            RefreshText();
        }
    }

	void Awake ()
    {
        RefreshText();
	}
	
	void Update ()
    {
        if(isAniming)
        {
            // The lerp fraction grows with elapsed time. After 2 seconds it reaches 1, and the
            // coin jumps onto the target.
            hexCoinAnim.transform.position = Vector3.Lerp(hexCoinAnim.transform.position, 
                                                          hexCoinImage.transform.position,
                                                          elapsedTime / 2);
            elapsedTime += Time.deltaTime;

            // The balance was already saved in EarnHex, so the label update is deferred until the
            // coin lands within 0.1 units.
            if(Vector2.Distance(hexCoinAnim.transform.position, hexCoinImage.transform.position) < .1f) { 
                RefreshText();
                isAniming = false;
            }

        }
	}

    public void EarnHex(Vector2 hexPosition)
    {
        GetComponent<AudioSource>().Play();
        elapsedTime = 0;
        
        // The hex is in world space but the animated coin is a UI RectTransform, so the position
        // is converted to screen pixels.
        Vector2 screenPosition = Camera.main.WorldToScreenPoint(hexPosition); 
        hexCoinAnim.GetComponent<RectTransform>().position = screenPosition;
        hexCoinAnimator.SetTrigger("HexCoin");
        PlayerPrefs.SetInt(CoinKey, PlayerPrefs.GetInt(CoinKey, 0) + 1);
        isAniming = true;
    }

    public void RefreshText()
    {
        foreach (Text coinText in coinTexts)
        {
            coinText.text = PlayerPrefs.GetInt(CoinKey, 0).ToString();
        }
    }
}
