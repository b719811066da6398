/*
 * Turns mouse or touch input into actions on one HexGroup. A press within 0.8 of the spawn spot
 * grabs the group. Releasing without having moved more than 0.1 rotates it; otherwise the group
 * follows the finger, clamped by the GetMinX, GetMaxX and GetMaxY limits, and shadows appear while
 * the drop spot is valid. On release, a valid spot above targetY sends the group to ToTarget,
 * marks the grid spawnable and disables this component; any other spot sends it back to ToDefault.
 * A pull zone near the bottom gradually lowers the group toward the finger.
 */
using System.Collections.Generic;
using UnityEngine;

public class HexGroupControl : MonoBehaviour
{
    HexGroup hexGroup;
    public ShadowsController shadowsController;

    // for rotation
    Vector2 touchStartPosition;
    public AudioClip rotateSound;

    // for move
    Vector2 touchPosition;
    public Vector2 TouchPosition { get { return touchPosition; } }
    bool isGrabed;
    public bool IsGrabed { get { return isGrabed; } }
    bool isRotate;
    float minX;
    float maxX;
    float maxY;
    float spaceY; 
    HexGridManager hexGridManager;

    bool isPull;

    /// <summary>
    /// The group must be higher than this to show shadows or to be accepted on release.
    /// </summary>
    float targetY = -0.4f;

    /// <summary>
    /// Pull zone: x within 1.4 of touchTargetX and y below touchTargetY.
    /// </summary>
    float touchTargetY = -1.4f;
    float touchTargetX = 1.9035f;

    /// <summary>
    /// Amount subtracted from the finger offset, kept between 0 and spaceY. It grows by 0.1 per
    /// frame inside the pull zone and shrinks by 0.2 per frame outside it.
    /// </summary>
    float touchDistY;

    const float maxHexY = 5.5575f;

    void Awake()
    {
        hexGridManager = GameObject.Find("HexGridManager").GetComponent<HexGridManager>();
        hexGroup = GetComponent<HexGroup>();
    }

    public void Rotate()
    {
        // Rotation always happens at the spawn spot.
        transform.position = hexGroup.DefaultPos;

        hexGroup.CurrentRotation = transform.rotation;
        hexGroup.ChildCurrentRotation = hexGroup.hexs.transform.GetChild(0).localRotation;

        // While a turn is in progress, another 60° step is chained onto the pending target, so
        // quick taps add up. The group turns -60° and each tile +60°, which leaves the tiles' own
        // orientation unchanged on screen.
        if (hexGroup.Action == HexGroup.Actions.Rotate)
        {
            hexGroup.TargetRotation = hexGroup.TargetRotation * Quaternion.Euler(0, 0, -60);
            hexGroup.ChildTargetRotation = hexGroup.ChildTargetRotation * Quaternion.Euler(0, 0, 60);
        }
        else
        {
            hexGroup.TargetRotation = transform.rotation * Quaternion.Euler(0, 0, -60);
            hexGroup.ChildTargetRotation = hexGroup.hexs.transform.GetChild(0).localRotation * Quaternion.Euler(0, 0, 60);
        }
        
        hexGroup.Action = HexGroup.Actions.Rotate;

        GetComponent<AudioSource>().PlayOneShot(rotateSound);
    }

    void Update()
    {
        if(!GameManager.Instance.IsPlay())
        {
            return;
        }

        // Groups that are flying to a target or back to spawn cannot be grabbed.
        if (Input.GetMouseButtonDown(0) && (hexGroup.Action == HexGroup.Actions.None || hexGroup.Action == HexGroup.Actions.Rotate))
        {
            touchStartPosition = touchPosition = Camera.main.ScreenToWorldPoint(Input.mousePosition);
            if((Vector2.Distance(hexGroup.DefaultPos, touchPosition) <= 0.8f))
            {
                spaceY = GetSpaceY();
                isGrabed = true;
                isRotate = true;
            }
        }
        else if (Input.GetMouseButtonUp(0) && isGrabed)
        {
            shadowsController.DisableShadows();
            isGrabed = false;
            // CurrentPos must be set before Action, because the ToTarget and ToDefault lerps start
            // from it.
            hexGroup.CurrentPos = transform.position;
            if (isRotate)
            {
                Rotate();
            }
            else
            {
                if(hexGroup.IsValidNearestHexGridPosByGroup())
                {
                    if (transform.position.y > targetY)
                    {
                        hexGroup.TargetPos = hexGroup.GetNearestTargetPos();
                        hexGroup.Action = HexGroup.Actions.ToTarget;
                        hexGridManager.Spawnable = true;
                        enabled = false;
                        // The grid is updated before the ToTarget move has even started playing.
                        hexGridManager.UpdateBackHexGrid(hexGridManager.hexGrid, gameObject);
                    }
                    else
                    {
                        hexGroup.Action = HexGroup.Actions.ToDefault;
                    }
                }
                else
                {
                    hexGroup.Action = HexGroup.Actions.ToDefault;
                }
            }
        }
        else if (Input.GetMouseButton(0) && isGrabed)
        {
            touchPosition = Camera.main.ScreenToWorldPoint(Input.mousePosition);

            if(Mathf.Abs(touchPosition.x - touchTargetX) < 1.4f && touchPosition.y < touchTargetY){
                isPull = true;
            }else{
                isPull = false;
            }

            if(isPull){
                touchDistY += 0.1f;
            }else{
                touchDistY -= 0.2f;
            }

            touchDistY = Mathf.Clamp(touchDistY, 0, spaceY);

            // Once the finger has moved more than 0.1 from the press point, the gesture becomes a
            // drag for the rest of the press.
            if (Vector2.Distance(touchStartPosition, touchPosition) > 0.1f)
            {
                hexGroup.ChangeSortingOrder(1);
                isRotate = false;
            }
            
            if (!isRotate && isGrabed)
            {
                minX = GetMinX();
                maxX = GetMaxX();
                maxY = GetMaxY();
                // The group floats spaceY above the finger, less touchDistY, and never goes higher
                // than GetMaxY.
                transform.position = new Vector2(Mathf.Clamp(touchPosition.x, minX, maxX), Mathf.Min((touchPosition.y + spaceY) - touchDistY, maxY));

                if(hexGroup.IsValidNearestHexGridPosByGroup())
                {
                    if (transform.position.y > targetY)
                    {
                        shadowsController.PlaceShadows();
                        return;
                    }
                }
                shadowsController.DisableShadows();
            }
        }
    }

    /// <summary>
    /// Distance from the hexs pivot down to its lowest tile, plus 1.0. Example: pivot at 0 and
    /// lowest tile at -0.74 give 1.74.
    /// </summary>
    float GetSpaceY()
    {
        float minY = hexGroup.hexs.transform.position.y;
        foreach (Transform child in hexGroup.hexs.transform)
        {
            if (minY > child.position.y)
            {
                minY = child.position.y;
            }
        }
        return Mathf.Abs(hexGroup.hexs.transform.position.y - minY) + 1.0f;
    }

    /// <summary>
    /// Returns the horizontal distance from the pivot to the leftmost tile, which is used as the
    /// lower clamp for the group's x.
    /// </summary>
    float GetMinX()
    {
        float minX = hexGroup.hexs.transform.position.x;
        foreach (Transform child in hexGroup.hexs.transform)
        {
            if (minX > child.position.x)
            {
                minX = child.position.x;
            }
        }
        return Mathf.Abs(hexGroup.hexs.transform.position.x - minX);
    }

    float GetMaxX()
    {
        float maxX = hexGroup.hexs.transform.position.x;
        foreach (Transform child in hexGroup.hexs.transform)
        {
            if (maxX < child.position.x)
            {
                maxX = child.position.x;
            }
        }

        // The right-hand limit constant minus the distance from the pivot to the rightmost tile.
        return 3.85038f - Mathf.Abs(maxX - hexGroup.hexs.transform.position.x);
    }

    /// <summary>
    /// Scans rows from 0 upward; the first row holding any tile r gives 16 - r, for example 10
    /// gives 6. An empty grid returns 0.
    /// </summary>
    public float GetFilledRowCount()
    {
        for (int r = 0; r < HexGridManager.row; r++)
        {
            for (int c = 0; c < HexGridManager.column; c++)
            {
                if (hexGridManager.hexGrid[c, r] != null)
                {
                   return  HexGridManager.row - r;
                }
            }
        }
        return 0;
    }

    /// <summary>
    /// Only the first tile seen in each column counts, which is the highest one since
    /// orderedChildren is sorted by y. For each such column, topY is the start row if the column is
    /// empty, or two rows below its lowest occupied row.
    /// </summary>
    float GetMaxY()
    {  
        float availableY = 15;
        float topChildDist = 0;
 
        List<int> columns = new List<int>();
        for (int i = 0; i < hexGroup.orderedChildren.Count; i++)
        {
            int x = Mathf.RoundToInt(hexGroup.orderedChildren[i].position.x / HexGridManager.xStep);
            if(!columns.Contains(x)){
                columns.Add(x);
                int topY = hexGridManager.GetStartRowByColumn(x);
                for (int y = 0; y < HexGridManager.row; y++)
                {
                    if (hexGridManager.hexGrid[x, y] != null)
                    {
                        topY = y - 2;
                        break;
                    }
                }

                float childDisY = hexGroup.hexs.transform.position.y - hexGroup.orderedChildren[i].position.y;

                // The column with the smallest topY + childDisY wins, and its offset below the
                // pivot is kept in topChildDist.
                if(availableY + topChildDist > topY + childDisY)
                {
                    availableY = topY;
                    topChildDist = hexGroup.hexs.transform.position.y - hexGroup.orderedChildren[i].position.y;
                }
            }
        }

        // Turns the winning row into a world y and adds the tile's offset back. Example:
        // availableY 13 and offset 0.37 give maxHexY - 2*0.3705 + 0.37.
        return maxHexY - ((HexGridManager.row - availableY - 1) * HexGridManager.yStepHalf) + topChildDist;
    }
}
