/*
 * A grid coordinate with flag and distance fields that start at 0; both Equals overloads compare
 * only x and y.
 */
using UnityEngine;

public class HexGridPos
{
    public int x, y;
    public int flag, distance;

    public HexGridPos(int x, int y)
    {
        this.x = x;
        this.y = y;
        flag = 0;
        distance = 0;
    }

    public bool Equals(HexGridPos hgp)
    {
        if (hgp == null)
            return false;

        return x == hgp.x && y == hgp.y;
    }

    public bool Equals(int x, int y)
    {
        return this.x == x && this.y == y;
    }

    public bool IsValue(HexGridManager hexGridManager)
    {
        // The range check runs first, so an out-of-range index never reaches the array; Unity's
        // bool conversion also treats destroyed objects as empty cells.
        if (IsInGridRange() && hexGridManager.hexGrid[x, y])
            return true;

        return false;
    }

    private bool IsInGridRange()
    {
        if (x >= 0 && x < HexGridManager.column && y >= 0 && y < HexGridManager.row)
            return true;

        return false;
    }
}
