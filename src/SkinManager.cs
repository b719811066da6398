/*
 * Owns the list of skins and the selected index, saves that index in PlayerPrefs and pushes skin
 * changes to every entry in the static SkinBehaviours list. Awake restores the index and tints the
 * camera. ChangeSkin flips between the first two skins, saves the new index, retints the camera
 * and calls OnSkin on each registered behaviour.
 */
using System.Collections.Generic;
using Functionality.SkinBehaviours;
using UnityEngine;

public class SkinManager : MonoBehaviour
{
    private const string PrefsSelectedSkinIndex = "SelectedSkinIndex";
    public static SkinManager Instance;

    public static List<SkinBehaviour> SkinBehaviours = new List<SkinBehaviour>();

    public SkinData[] skinDatas;

    public int selectedSkinIndex;

    public SkinData SelectedSkinData { get { return skinDatas[selectedSkinIndex]; } }
    /// <summary>
    /// Index 0 maps to 1 and any other index maps to 0, so skinDatas needs at least two entries.
    /// </summary>
    public SkinData NotSelectedSkinData { get { return skinDatas[(selectedSkinIndex == 0) ? 1 : 0]; } }
    
    private void Awake()
    {
        Instance = this;
        selectedSkinIndex = PlayerPrefs.GetInt(PrefsSelectedSkinIndex, 0);
        GetComponent<Camera>().backgroundColor = SelectedSkinData.baseColor;
    }

    public void ChangeSkin()
    {
        // Toggles between 0 and 1 only: index 0 becomes 1, and 1 becomes 0.
        selectedSkinIndex = (selectedSkinIndex == 0) ? 1 : 0;
        PlayerPrefs.SetInt(PrefsSelectedSkinIndex, selectedSkinIndex);

        GetComponent<Camera>().backgroundColor = SelectedSkinData.baseColor;

        CallOnSkin();
    }

    private void CallOnSkin()
    {
        foreach (SkinBehaviour item in SkinBehaviours)
        {
            item.OnSkin();
        }
    }
}
