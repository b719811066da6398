/*
 * Re-themes a SpriteRenderer from the selected skin when OnSkin runs, the counterpart of SkinImage
 * for non-UI objects. The inspector-set spriteType picks one SkinData field. The Hex, HexBomb and
 * HexShadow types replace the sprite. The grid background, rotate control, HexColor, hammer X and
 * replace-animation background types only set the renderer's tint. Values are read from
 * SkinManager.Instance.SelectedSkinData at call time, so the manager must exist first. Unlike
 * SkinImage, nothing is resized after the switch.
 */
using Functionality.SkinBehaviours;
using UnityEngine;

public class SkinSprite : SkinBehaviour
{
    /// <summary>
    /// Unity serializes this enum by integer position like any enum field, so new values belong at
    /// the end to keep existing objects on their current type.
    /// </summary>
    public enum SpriteTypes
    {
        HexGridBg,
        RotateControl,
        Hex1,
        Hex2,
        Hex3,
        Hex4,
        Hex5,
        Hex6,
        Hex7,
        Hex8,
        Hex9,
        HexBomb,
        HexColor1,
        HexColor2,
        HexColor3,
        HexColor4,
        HexColor5,
        HexColor6,
        HexColor7,
        HexColor8,
        HexColor9,
        HexShadow1,
        HexShadow2,
        HexShadow3,
        HexShadow4,
        HexShadow5,
        HexShadow6,
        HexShadow7,
        HexShadow8,
        HexShadow9,
        HammerX,
        ReplaceAnimBg,
    }

    /// <summary>
    /// Set in the inspector; each of the enum's values has exactly one case below, so every
    /// component changes exactly one property of its renderer.
    /// </summary>
    public SpriteTypes spriteType;

    public override void OnSkin()
    {
        base.OnSkin();

        // Because one component sets one property, a tile whose sprite and tint should both follow
        // the skin needs two SkinSprite components, for example one set to Hex3 and one set to
        // HexColor3.
        switch (spriteType)
        {
            case SpriteTypes.HexGridBg:
                GetComponent<SpriteRenderer>().color = SkinManager.Instance.SelectedSkinData.hexGridBgColor;
                break;
            case SpriteTypes.RotateControl:
                // The rotate control shares hexGridBgColor with the grid background, so the two
                // always match.
                GetComponent<SpriteRenderer>().color = SkinManager.Instance.SelectedSkinData.hexGridBgColor;
                break;
            case SpriteTypes.Hex1:
                // Hex1 through Hex9 each map to the SkinData sprite with the same number; swapping
                // the sprite leaves the renderer's current tint as it is.
                GetComponent<SpriteRenderer>().sprite = SkinManager.Instance.SelectedSkinData.hex1;
                break;
            case SpriteTypes.Hex2:
                GetComponent<SpriteRenderer>().sprite = SkinManager.Instance.SelectedSkinData.hex2;
                break;
            case SpriteTypes.Hex3:
                GetComponent<SpriteRenderer>().sprite = SkinManager.Instance.SelectedSkinData.hex3;
                break;
            case SpriteTypes.Hex4:
                GetComponent<SpriteRenderer>().sprite = SkinManager.Instance.SelectedSkinData.hex4;
                break;
            case SpriteTypes.Hex5:
                GetComponent<SpriteRenderer>().sprite = SkinManager.Instance.SelectedSkinData.hex5;
                break;
            case SpriteTypes.Hex6:
                GetComponent<SpriteRenderer>().sprite = SkinManager.Instance.SelectedSkinData.hex6;
                break;
            case SpriteTypes.Hex7:
                GetComponent<SpriteRenderer>().sprite = SkinManager.Instance.SelectedSkinData.hex7;
                break;
            case SpriteTypes.Hex8:
                GetComponent<SpriteRenderer>().sprite = SkinManager.Instance.SelectedSkinData.hex8;
                break;
            case SpriteTypes.Hex9:
                GetComponent<SpriteRenderer>().sprite = SkinManager.Instance.SelectedSkinData.hex9;
                break;
            case SpriteTypes.HexBomb:
                // The bomb tile has its own sprite, but SkinData has no HexColor or HexShadow
                // entry that matches it.
                GetComponent<SpriteRenderer>().sprite = SkinManager.Instance.SelectedSkinData.hexBomb;
                break;
            case SpriteTypes.HexColor1:
                // Tint only: the sprite already on the renderer stays, so HexColorN colours
                // whatever sprite that object shows.
                GetComponent<SpriteRenderer>().color = SkinManager.Instance.SelectedSkinData.hexColor1;
                break;
            case SpriteTypes.HexColor2:
                GetComponent<SpriteRenderer>().color = SkinManager.Instance.SelectedSkinData.hexColor2;
                break;
            case SpriteTypes.HexColor3:
                GetComponent<SpriteRenderer>().color = SkinManager.Instance.SelectedSkinData.hexColor3;
                break;
            case SpriteTypes.HexColor4:
                GetComponent<SpriteRenderer>().color = SkinManager.Instance.SelectedSkinData.hexColor4;
                break;
            case SpriteTypes.HexColor5:
                GetComponent<SpriteRenderer>().color = SkinManager.Instance.SelectedSkinData.hexColor5;
                break;
            case SpriteTypes.HexColor6:
                GetComponent<SpriteRenderer>().color = SkinManager.Instance.SelectedSkinData.hexColor6;
                break;
            case SpriteTypes.HexColor7:
                GetComponent<SpriteRenderer>().color = SkinManager.Instance.SelectedSkinData.hexColor7;
                break;
            case SpriteTypes.HexColor8:
                GetComponent<SpriteRenderer>().color = SkinManager.Instance.SelectedSkinData.hexColor8;
                break;
            case SpriteTypes.HexColor9:
                GetComponent<SpriteRenderer>().color = SkinManager.Instance.SelectedSkinData.hexColor9;
                break;
            case SpriteTypes.HexShadow1:
                // Shadow sprites are separate SkinData fields, independent of the hexN tile
                // sprites, so a shadow object needs its own HexShadowN type to follow the skin.
                GetComponent<SpriteRenderer>().sprite = SkinManager.Instance.SelectedSkinData.hexShadow1;
                break;
            case SpriteTypes.HexShadow2:
                GetComponent<SpriteRenderer>().sprite = SkinManager.Instance.SelectedSkinData.hexShadow2;
                break;
            case SpriteTypes.HexShadow3:
                GetComponent<SpriteRenderer>().sprite = SkinManager.Instance.SelectedSkinData.hexShadow3;
                break;
            case SpriteTypes.HexShadow4:
                GetComponent<SpriteRenderer>().sprite = SkinManager.Instance.SelectedSkinData.hexShadow4;
                break;
            case SpriteTypes.HexShadow5:
                GetComponent<SpriteRenderer>().sprite = SkinManager.Instance.SelectedSkinData.hexShadow5;
                break;
            case SpriteTypes.HexShadow6:
                GetComponent<SpriteRenderer>().sprite = SkinManager.Instance.SelectedSkinData.hexShadow6;
                break;
            case SpriteTypes.HexShadow7:
                GetComponent<SpriteRenderer>().sprite = SkinManager.Instance.SelectedSkinData.hexShadow7;
                break;
            case SpriteTypes.HexShadow8:
                GetComponent<SpriteRenderer>().sprite = SkinManager.Instance.SelectedSkinData.hexShadow8;
                break;
            case SpriteTypes.HexShadow9:
                GetComponent<SpriteRenderer>().sprite = SkinManager.Instance.SelectedSkinData.hexShadow9;
                break;
            case SpriteTypes.HammerX:
                // The hammer's X mark uses hammerXColor, while SkinImage's UI hammer animation
                // uses the separate hammerAnimColor.
                GetComponent<SpriteRenderer>().color = SkinManager.Instance.SelectedSkinData.hammerXColor;
                break;
            case SpriteTypes.ReplaceAnimBg:
                // Takes gameplayButtonColor, the same tint SkinImage applies to the GamePlayButton
                // type, so this background matches those buttons.
                GetComponent<SpriteRenderer>().color = SkinManager.Instance.SelectedSkinData.gameplayButtonColor;
                break;
        }
    }
}
