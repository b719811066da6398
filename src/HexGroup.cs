/*
 * Animates one group of hex tiles through a small state machine and then writes its tiles into the
 * shared hex grid. HexGroupControl fills in the start and end positions and rotations and then
 * sets Action. Update then lerps to the drop target or back to the spawn spot, or slerps through a
 * 60° turn. After reaching the target, each tile slides upward into its own free cell. Once every
 * tile has arrived, the tiles are recorded in hexGridManager.hexGrid, row deletion is started, and
 * both this component and HexGroupControl are switched off. orderedChildren, the tiles sorted from
 * highest to lowest, is shared with HexGroupControl and drives the column stacking.
 */
using System.Collections.Generic;
using UnityEngine;

public class HexGroup : MonoBehaviour
{
    ConnectionManager connectionManager;
    HexGridManager hexGridManager;
    /// <summary>
    /// Parent of the tile transforms. Every child loop walks it, and grid ownership is tested as
    /// cell.parent == hexs.transform.
    /// </summary>
    public GameObject hexs;
    
    Vector3 defaultPos;
    public Vector3 DefaultPos
    {
        get { return defaultPos; }
        set { defaultPos = value; }
    }

    Vector3 currentPos;
    public Vector3 CurrentPos
    {
        get { return currentPos; }
        set { currentPos = value; }
    }

    Vector3 targetPos;
    public Vector3 TargetPos
    {
        get { return targetPos; }
        set { targetPos = value; }
    }

    Quaternion currentRotation;
    public Quaternion CurrentRotation
    {
        get { return currentRotation; }
        set { currentRotation = value; }
    }

    Quaternion targetRotation;
    public Quaternion TargetRotation
    {
        get { return targetRotation; }
        set { targetRotation = value; }
    }

    Quaternion childCurrentRotation;
    public Quaternion ChildCurrentRotation
    {
        get { return childCurrentRotation; }
        set { childCurrentRotation = value; }
    }

    Quaternion childTargetRotation;
    public Quaternion ChildTargetRotation
    {
        get { return childTargetRotation; }
        set { childTargetRotation = value; }
    }

    /// <summary>
    /// Shared 0-to-1 progress for whichever action is running. The Action setter zeroes it, so set
    /// CurrentPos, TargetPos and the rotations before assigning Action.
    /// </summary>
    float t;
    Actions action;
    public Actions Action
    {
        get { return action; }
        set 
        {
            t = 0;
            action = value;
        }
    }

    /// <summary>
    /// Children of hexs sorted by world y, highest first. It is rebuilt in Start and after every
    /// rotation.
    /// </summary>
    public List<Transform> orderedChildren = new List<Transform>();

    void Start()
    {
        hexGridManager = GameObject.Find("HexGridManager").GetComponent<HexGridManager>();
        connectionManager = GameObject.Find("ConnectionManager").GetComponent<ConnectionManager>();

        // The rotator's position is the spawn spot that ToDefault returns to and that Rotate snaps
        // back to.
        defaultPos = hexGridManager.rotator.transform.position;
        OrderChildrenByY();
    }

    /// <summary>
    /// Insertion sort by descending y; a tile with equal y goes after those already placed.
    /// Example: heights 0.37, 0 and 0.74 give the order 0.74, 0.37, 0.
    /// </summary>
    void OrderChildrenByY()
    {
        orderedChildren.Clear();
        foreach (Transform child in hexs.transform)
        {
            bool isAdded = false;
            for (int i = 0; i < orderedChildren.Count; i++)
            {
                if (child.position.y > orderedChildren[i].position.y)
                {
                    orderedChildren.Insert(i, child);
                    isAdded = true;
                    break;
                }
            }
            if(!isAdded)
            {
                orderedChildren.Add(child);
            }
        }
    }

    public void ChangeSortingOrder(int orderNumber)
    {
        foreach (Transform child in hexs.transform)
        {
            // Only the first child of each tile carries the SpriteRenderer that is changed;
            // HexGroupControl passes 1 while dragging and 0 once the group is placed.
            child.GetChild(0).GetComponent<SpriteRenderer>().sortingOrder = orderNumber;
        }
    }

    void Update()
    {
        // ToTarget adds 0.1 per frame, so the move to the snapped target takes ten frames.
        if (action == Actions.ToTarget)
        {
            t += 0.1f;
            transform.position = Vector3.Lerp(currentPos, targetPos, t);
            if (t >= 1.0f)
            {
                // Children are visited from highest to lowest. topHexCount counts the higher tiles
                // in the same column (x within 0.1), and each one pushes this tile two rows
                // further down. Example: two tiles in one column get the first free row r and r-2.
                for (int i = 0; i < orderedChildren.Count; i++)
                {
                    int topHexCount = 0;
                    for (int j = 0; j < i; j++)
                    {
                        if (Mathf.Abs(orderedChildren[i].position.x - orderedChildren[j].position.x) < 0.1f)
                        {
                            topHexCount++;
                        }
                    }

                    orderedChildren[i].GetComponent<Hex>().targetPos = GetAvailablePos(orderedChildren[i].position, topHexCount);
                }
                // The field is set directly, bypassing the setter, so t is not reset; Up does not
                // use t.
                action = Actions.Up;
                connectionManager.RemoveNextHexGroupConnection(gameObject);
            }
        }
        else if (action == Actions.ToDefault)
        {
            t += 0.1f;
            transform.position = Vector3.Lerp(currentPos, defaultPos, t);
            if (t >= 1.0f)
            {
                action = Actions.None;
            }
        }
        else if (action == Actions.Rotate)
        {
            // At 20 per second the turn finishes in about 0.05 s whatever the frame rate.
            t += 20 * Time.deltaTime;
            transform.rotation = Quaternion.Slerp(currentRotation, targetRotation, t);
            foreach (Transform child in hexs.transform)
            {
                child.localRotation = Quaternion.Slerp(childCurrentRotation, childTargetRotation, t);
            }
            if (t >= 1.0f)
            {
                // Rotating changes each tile's height, so the order must be rebuilt before the
                // next drop relies on it.
                OrderChildrenByY();
                action = Actions.None;
            }
        }
        else if (action == Actions.Up)
        {
            int checkDone = 0;
            foreach (Transform child in orderedChildren)
            {
                // A tile that has passed its target is snapped back and counted again every frame,
                // so checkDone reaches the child count only once all tiles have arrived.
                child.position += Vector3.up * 30 * Time.deltaTime;
                if (child.position.y > child.GetComponent<Hex>().targetPos.y)
                {
                    child.position = child.GetComponent<Hex>().targetPos;
                    checkDone++;
                }
            }

            if (checkDone >= hexs.transform.childCount)
            {
                // The grid must be updated before StartDeleteHexs so the deletion pass sees this
                // group's tiles.
                UpdateHexGridPosition();
                GetComponent<AudioSource>().Play();
                ChangeSortingOrder(0);
                hexGridManager.StartDeleteHexs();
                enabled = false;
                GetComponent<HexGroupControl>().enabled = false;   
            }
        }
    }

    /// <summary>
    /// Starts at the column's start row and steps down two rows at a time, because cells in one
    /// column are two rows apart, until it finds an empty cell. It then moves further down for each
    /// tile stacked above this one.
    /// </summary>
    Vector3 GetAvailablePos(Vector3 pos, int topHexCount)
    {
        HexGridPos hexGridPos = hexGridManager.GetHexGridPosition(pos);
        int startRow = hexGridManager.GetStartRowByColumn(hexGridPos.x);

        for(; startRow >= 0; startRow -= 2)
        {
            if(hexGridManager.hexGrid[hexGridPos.x, startRow] == null)
            {
                break;
            }
        }

        hexGridPos.y = startRow - topHexCount * 2;

        return hexGridManager.GetPosition(hexGridPos);
    }

    /// <summary>
    /// Clears only the cells this group owns, then snaps each tile to its nearest cell and
    /// registers it there. Clearing first means a tile that moved leaves no stale entry. The loops
    /// cover 16 rows by 7 columns.
    /// </summary>
    void UpdateHexGridPosition()
    {
        // clear grid
        for (int r = 0; r < HexGridManager.row; r++)
        {
            for (int c = 0; c < HexGridManager.column; c++)
            {
                if (hexGridManager.hexGrid[c, r] != null)
                {
                    if (hexGridManager.hexGrid[c, r].parent == hexs.transform)
                    {
                        hexGridManager.hexGrid[c, r] = null;
                    }
                }
            }
        }

        // update grid
        foreach (Transform child in hexs.transform)
        {
            HexGridPos hexGridPos = hexGridManager.GetHexGridPosition(child.position);
            child.position = hexGridManager.GetPosition(hexGridPos);
            hexGridManager.hexGrid[hexGridPos.x, hexGridPos.y] = child;
        }
    }

    /// <summary>
    /// Converts world coordinates to a column and row by dividing by the column and row spacing and
    /// rounding. Valid cells have x+y odd, so a same-parity result moves one row toward the
    /// unrounded value. Example: (1.3, 0.8) gives x=2, y=2, both even; 2.16 &gt; 2, so the result
    /// is (2,3).
    /// </summary>
    public HexGridPos GetNearestHexGridPosition(Vector2 v)
    {
        int x = Mathf.RoundToInt(v.x / HexGridManager.xStep);
        float unroundedY = v.y / HexGridManager.yStepHalf;
        int y = Mathf.RoundToInt(v.y / HexGridManager.yStepHalf);

        if ((x % 2 == 0 && y % 2 == 0) || (x % 2 != 0 && y % 2 != 0))
        {
            if (unroundedY > y)
            {
                y += 1;
            }
            else
            {
                y -= 1;
            }
        }

        return new HexGridPos(x, y);
    }

    bool IsValidHexGridPos(Transform hex)
    {
        HexGridPos hexGridPos = hexGridManager.GetHexGridPosition(hex.position);
        if(!hexGridManager.InsideHexGrid(hexGridPos))
        {
            return false;
        }

        if(hexGridManager.hexGrid[hexGridPos.x, hexGridPos.y] != null)
        {
            return false;
        }

        foreach (Transform child in orderedChildren)
        {
            if (hex.Equals(child))
            {
                return true;
            }

            if(Vector3.Distance(hex.position, child.position) < 0.1f)
            {
                return false;
            }
        }
        
        return true;
    }

    /// <summary>
    /// Snaps the first tile to its nearest cell, lifts it by GetDistY and converts back to world
    /// units with the same spacing factors.
    /// </summary>
    public Vector3 GetNearestTargetPos()
    {
        HexGridPos hexGridPos = GetNearestHexGridPosition(hexs.transform.GetChild(0).position);
        hexGridPos.y += GetDistY();

        return new Vector3(hexGridPos.x * HexGridManager.xStep, hexGridPos.y * HexGridManager.yStepHalf, 0);
    }

    bool IsValidHexGridPosByGroup()
    {
        foreach (Transform childHex in hexs.transform)
        {
            HexGridPos hexGridPos = hexGridManager.GetHexGridPosition(childHex.position);
            if (!hexGridManager.InsideHexGrid(hexGridPos))
            {
                return false;
            }

            if (hexGridManager.hexGrid[hexGridPos.x, hexGridPos.y] != null && hexGridManager.hexGrid[hexGridPos.x, hexGridPos.y].parent != hexs.transform)
            {
                return false;
            }
        }
        return true;
    }

    /// <summary>
    /// The lowest valid row of a column is 1 for even columns and 0 for odd ones, which matches the
    /// x+y-odd layout.
    /// </summary>
    public int GetMinYByX(int x)
    {
        int y = 0;
        if (x % 2 == 0)
        {
            y = 1;
        }
        return y;
    }

    /// <summary>
    /// Uses the lowest tile, the last in orderedChildren. If its nearest row is below the column
    /// minimum, returns the rows needed to lift it. Example: column 2, row -1, minimum 1, returns
    /// 2.
    /// </summary>
    public int GetDistY()
    {
        HexGridPos hexGridPos = GetNearestHexGridPosition(orderedChildren[orderedChildren.Count - 1].position);

        int targetY = 0;
        int minY = GetMinYByX(hexGridPos.x);

        if (hexGridPos.y < minY)
        {
            targetY = minY - hexGridPos.y;
        }

        return targetY;
    }

    /// <summary>
    /// HexGroupControl uses this both to show shadows and to accept a drop. Each tile's snapped
    /// column must be in range, and its lifted cell must be on the board and empty or already
    /// owned by this group.
    /// </summary>
    public bool IsValidNearestHexGridPosByGroup()
    {
        int distY = GetDistY();
        for (int i = orderedChildren.Count - 1; i >= 0; i--)
        {
            HexGridPos hexGridPos = GetNearestHexGridPosition(orderedChildren[i].position);
            if (!hexGridManager.InsideHexGridByX(hexGridPos))
            {
                return false;
            }

            hexGridPos.y += distY;
            if (!hexGridManager.InsideHexGridByY(hexGridPos) || hexGridManager.hexGrid[hexGridPos.x, hexGridPos.y] != null && hexGridManager.hexGrid[hexGridPos.x, hexGridPos.y].parent != hexs.transform)
            {
                return false;
            }
        }
        return true;
    }

    /// <summary>
    /// Only None and Rotate let HexGroupControl grab the group.
    /// </summary>
    public enum Actions
    {
        None,
        Rotate,
        Up,
        ToDefault,
        ToTarget
    }
}
