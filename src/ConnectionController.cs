/*
 * A data-only component with two public int fields and no logic.
 */
using UnityEngine;
//Hold instance Id of hex1 and hex2 for both hex connected
public class ConnectionController : MonoBehaviour
{
    public int numberInstanceId1;
    public int numberInstanceId2;
}
