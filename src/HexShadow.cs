/*
 * Holds a shadow tile's number and whether it is placed.
 */
using UnityEngine;

public class HexShadow : MonoBehaviour
{
    public int hexNumber;
    
    bool isPlaced;
    public bool IsPlaced { 
        get { return isPlaced; }
        set { isPlaced = value; }
    }
}
