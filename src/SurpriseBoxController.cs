/*
 * Tracks progress toward a surprise box from the player's score and shows it as a fill gauge. The
 * box fills over 500 points counted from surpriseBoxScore, which is the score when a box was last
 * claimed. GetFillPercent turns that gap into a percentage, and Refresh moves the gauge in 10%
 * steps and starts a shake animation when it is full. ClickSurpriseBox logs the tap and opens the
 * panel only once the gap reaches 500. SucceedSurpriseBox moves the baseline to the current score,
 * so filling starts again.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class SurpriseBoxController : MonoBehaviour
{
    private float boxFillScore = 500f;

    public GameObject surpriseBoxPanel;
    public RectTransform mask;
    public RectTransform surpriseBoxActive;
    public Animator animator;

    private int surpriseBoxScore;
    private const float maxPositionY = 140;
    
    // Start is called before the first frame update
    void Start()
    {
        surpriseBoxScore = 0;
    }

    public void ClickSurpriseBox()
    {
        Dictionary<string, object> paramDictionary = new Dictionary<string, object>();
        paramDictionary.Add("UIAction", "Click");
        paramDictionary.Add("UILocation", "MainScreen");
        paramDictionary.Add("UIName", "SurpriseBoxButton");
        paramDictionary.Add("UIType", "Button");
        paramDictionary.Add("surpriseBoxStatus", GetFillPercent(GameManager.Instance.ScoreMngr.Score));
        paramDictionary.Add("skinName", SkinManager.Instance.SelectedSkinData.skinName);
        paramDictionary.Add("userLevel", GameManager.Instance.ScoreMngr.GetBestScore());
        paramDictionary.Add("userScore", GameManager.Instance.ScoreMngr.LastScore);
        paramDictionary.Add("userXP", DontDestroyOnloadObject.GameCount);
        PublishingService.Instance.LogEvent("uiInteraction", paramDictionary);
        
        // This is the same 500-point threshold as a full gauge, so the panel opens only when
        // Refresh shows the box full.
        if (GameManager.Instance.ScoreMngr.Score - surpriseBoxScore >= boxFillScore)
        {
            surpriseBoxPanel.SetActive(true);
        }
    }

    public void SucceedSurpriseBox(int score)
    {
        surpriseBoxScore = score;
        Refresh(score);
    }

    public void Refresh(int score)
    {
        // Worked example: a gap of 237 gives 47.4%, which truncates to 4 tens, so value is 40 and
        // positionY = 40/100*140 = 56.
        var value = (((int) GetFillPercent(score)) / 10) * 10f;
        var positionY = value / 100 * maxPositionY;
        // The mask and the active image move by the same amount in opposite directions: at 56 the
        // mask sits at -84 and the image at 84.
        mask.anchoredPosition = new Vector3( mask.anchoredPosition.x, -maxPositionY + positionY );
        surpriseBoxActive.anchoredPosition = new Vector3( surpriseBoxActive.anchoredPosition.x, maxPositionY - positionY );

        // This is reached only at the 100% step, that is, a gap of at least 500.
        if (positionY >= maxPositionY)
        {
            animator.SetTrigger("Shake");
        }
        else
        {
            animator.SetTrigger("Stop");
        }
    }
    
    public float GetFillPercent(int score)
    {
        float value = score - surpriseBoxScore;
        
        // The clamp caps the result at 100%: a gap of 750 becomes 500 and returns 100.
        if (value > boxFillScore)
        {
            value = boxFillScore;
        }
        
        // After the clamp, a positive gap is at most 500, so the modulo by 501 leaves it
        // unchanged.
        var fill = (value) % (boxFillScore + 1);
        return fill / boxFillScore * 100;
    }
}
