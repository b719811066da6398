/*
 * Builds drop shadows that preview where a hex group's hexes would land on the grid. One inactive
 * shadow is created for each child of hexs. PlaceShadows then matches each ordered child to an
 * unused shadow with the same number, finds the empty cell in that child's column, and stacks
 * shadows that share a column. IsPlaced is scratch state for a single PlaceShadows call and is
 * cleared at the end of it.
 */
using UnityEngine;

public class ShadowsController : MonoBehaviour
{
    public HexGroup hexGroup;
    public GameObject hexs;
    
    GameObject[] hexShadows;
    HexGridManager hexGridManager;

    void Awake()
    {
        // Requires a scene object named exactly "HexGridManager" with that component.
        hexGridManager = GameObject.Find("HexGridManager").GetComponent<HexGridManager>();
    }

    // Use this for initialization
    void Start()
    {
        CreateHexShadows();
    }

    public void CreateHexShadows()
    {
        hexShadows = new GameObject[hexs.transform.childCount];

        for(int i = 0; i < hexs.transform.childCount; i++)
        {
            // HexNumber is 1-based: a hex numbered 1 uses prefab index 0.
            GameObject hexShadow = Instantiate(hexGridManager.hexShadowPrefabs[hexs.transform.GetChild(i).GetComponent<Hex>().HexNumber - 1]);
            hexShadow.transform.SetParent(transform);
            hexShadow.transform.localScale = Hex.hexScale;
            hexShadow.SetActive(false);
            hexShadows[i] = hexShadow;
        }
    }

    public void DisableShadows()
    {
        for (int i = 0; i < hexShadows.Length; i++)
        {
            hexShadows[i].SetActive(false);
        }
    }

    void DestroyShadows()
    {
        for (int i = 0; i < hexShadows.Length; i++)
        {
            Destroy(hexShadows[i]);
        }
    }

    GameObject FindNotPlacedHexShadow(int hexNumber)
    {
        for (int i = 0; i < hexShadows.Length; i++)
        {
            // Placed shadows are skipped, so several hexes with the same number each get their own
            // shadow. Returns null when no unplaced shadow of that number is left.
            if (hexShadows[i].GetComponent<HexShadow>().hexNumber == hexNumber && !hexShadows[i].GetComponent<HexShadow>().IsPlaced)
            {
                return hexShadows[i];
            }
        }
        return null;
    }

    void ResetPlaced()
    {
        for (int i = 0; i < hexShadows.Length; i++)
        {
            hexShadows[i].GetComponent<HexShadow>().IsPlaced = false;
        }
    }

    public void PlaceShadows()
    {
        for (int childIndex = 0; childIndex < hexGroup.orderedChildren.Count; childIndex++)
        {
            GameObject hexShadow = FindNotPlacedHexShadow(hexGroup.orderedChildren[childIndex].GetComponent<Hex>().HexNumber);
            
            hexShadow.GetComponent<HexShadow>().IsPlaced = true;
            hexShadow.SetActive(true);

            HexGridPos curHexGridPos = hexGroup.GetNearestHexGridPosition(hexGroup.orderedChildren[childIndex].position);
            int columnNumber = curHexGridPos.x;
            int startRow = hexGridManager.GetStartRowByColumn(columnNumber);

            int rowNumber = 0;
            // Walks down the column from its start row, two rows at a time, and stops at the first
            // empty cell. For example, with start row 7 it checks rows 7, 5, 3 and 1. If all are
            // filled, rowNumber ends at -1.
            for (rowNumber = startRow; rowNumber >= 0; rowNumber -= 2)
            {
                if (hexGridManager.hexGrid[columnNumber, rowNumber] == null)
                {
                    break;
                }
            }
            
            // Row indices step by 2 per cell, so the y position uses the half step.
            hexShadow.transform.position = new Vector3(columnNumber * HexGridManager.xStep, rowNumber * HexGridManager.yStepHalf, 0);

            // Each shadow already placed in this call at the same x (within 0.1) pushes this
            // shadow down one full yStep. For example, the third shadow in a column lands 2 yStep
            // below the empty cell. This makes the result depend on the order of orderedChildren.
            int topShadowCount = 0;
            for (int i = 0; i < hexShadows.Length; i++)
            {
                if (hexShadow != hexShadows[i] && hexShadows[i].GetComponent<HexShadow>().IsPlaced)
                {
                    if (Mathf.Abs(hexShadow.transform.position.x - hexShadows[i].transform.position.x) < 0.1f)
                    {
                        topShadowCount++;
                    }
                }
            }
            hexShadow.transform.position -= new Vector3(0, topShadowCount * HexGridManager.yStep, 0);
        }

        ResetPlaced();
    }
}
