/*
 * Recolours a UI Text from the selected skin on each OnSkin call. The inspector-set textType
 * chooses which of SkinData's text colour fields is applied. Only the colour changes, never the
 * font or the content.
 */
using Functionality.SkinBehaviours;
using UnityEngine;
using UnityEngine.UI;

public class SkinText : SkinBehaviour
{
    /// <summary>
    /// The enum order differs from the switch order, because TapToContinueText comes before
    /// GameOverScoreText here. Values are stored by position, so reordering them would retarget
    /// existing components.
    /// </summary>
    public enum TextTypes
    {
        CoinText,
        BestScoreText,
        GameplayText,
        ComboText,
        StarterPackText,
        TapToContinueText,
        GameOverScoreText,
        PowerUpQtyText,
    }

    public TextTypes textType;

    public override void OnSkin()
    {
        base.OnSkin();

        switch (textType)
        {
            case TextTypes.CoinText:
                GetComponent<Text>().color = SkinManager.Instance.SelectedSkinData.coinTextColor;
                break;
            case TextTypes.BestScoreText:
                GetComponent<Text>().color = SkinManager.Instance.SelectedSkinData.bestScoreTextColor;
                break;
            case TextTypes.GameplayText:
                // Shares gameplayTextColor with SkinImage's PauseButton and UndoPrice tints, so
                // gameplay text and those icons change together.
                GetComponent<Text>().color = SkinManager.Instance.SelectedSkinData.gameplayTextColor;
                break;
            case TextTypes.ComboText:
                GetComponent<Text>().color = SkinManager.Instance.SelectedSkinData.comboTextColor;
                break;
            case TextTypes.StarterPackText:
                GetComponent<Text>().color = SkinManager.Instance.SelectedSkinData.starterPackTextColor;
                break;
            case TextTypes.GameOverScoreText:
                GetComponent<Text>().color = SkinManager.Instance.SelectedSkinData.gameOverScoreTextColor;
                break;
            case TextTypes.TapToContinueText:
                GetComponent<Text>().color = SkinManager.Instance.SelectedSkinData.tapToContinueTextColor;
                break;
            case TextTypes.PowerUpQtyText:
                GetComponent<Text>().color = SkinManager.Instance.SelectedSkinData.powerUpQtyTextColor;
                break;
        }
    }
}
