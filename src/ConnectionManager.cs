/*
 * Draws connector sprites between neighbouring hexes that carry the same number, both on the board
 * and inside the upcoming hex group. MakeConnections rebuilds the whole board set from
 * hexGridManager.hexGrid. MakeNextHexGroupConnection starts a coroutine that waits for the group's
 * numbers before linking them. Every connector goes through CreateConnection, which stores the
 * instance IDs of the two hexes it joins in the shared connections list. RemoveConnection uses
 * those IDs to drop every connector that touches one hex.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class ConnectionManager : MonoBehaviour
{
    public HexGridManager hexGridManager;
    /// <summary>
    /// Indexed by hex number minus one, so the prefab at index 0 serves number 1; the list must
    /// cover every number a hex can hold.
    /// </summary>
    public List<GameObject> connectionsPref = new List<GameObject>();
    /// <summary>
    /// Every connector currently alive, from both the board and the next group; each entry must
    /// carry a ConnectionController for the ID lookups.
    /// </summary>
    List<GameObject> connections = new List<GameObject>();

    // Start is called before the first frame update
    void Start()
    {
        
    }

    void Update()
    {
 
    }

    void ClearConnections()
    {
        for (int i = 0; i < connections.Count; ++i)
        {
            Destroy(connections[i]);
        }

        connections.Clear();
    }

    /// <summary>
    /// Removes the first connector with instanceId at either end, then calls itself again. A hex
    /// linked to three neighbours therefore costs four passes, and the last pass finds nothing and
    /// stops.
    /// </summary>
    public void RemoveConnection(int instanceId)
    {
        int connectionsCount = connections.Count;
        bool hasConnection = false;

        for (int i = 0; i < connectionsCount; ++i)
        {
            if (instanceId == connections[i].GetComponent<ConnectionController>().numberInstanceId1)
            {
                Destroy(connections[i]);
                connections.RemoveAt(i);

                hasConnection = true;
                // Stopping here is required: RemoveAt shifts later entries down while the loop
                // bound stays at the cached count, so continuing would skip an entry and then
                // index past the end.
                break;
            }

            if (instanceId == connections[i].GetComponent<ConnectionController>().numberInstanceId2)
            {
                Destroy(connections[i]);
                connections.RemoveAt(i);

                hasConnection = true;
                break;
            }
        }

        if (hasConnection)
        {
            RemoveConnection(instanceId);
        }
    }

    public void RemoveNextHexGroupConnection(GameObject nextHexGroup)
    {
        // The group's connectors are its children from index 2 on, after the hexs and shadows.
        for (int i = 2; i < nextHexGroup.transform.childCount; i++)
        {
            connections.Remove(nextHexGroup.transform.GetChild(i).gameObject);
            Destroy(nextHexGroup.transform.GetChild(i).gameObject);
        }
        
    }

    public void MakeNextHexGroupConnection(GameObject nextHexGroup)
    {
        // The group kind is recognised by its instantiated clone name; any other name gets no
        // connectors.
        if (nextHexGroup.name == "HexGroup4(Clone)")
        {
            Hex hex0 = nextHexGroup.GetComponent<HexGroup>().hexs.transform.GetChild(0).GetComponent<Hex>();
            Hex hex1 = nextHexGroup.GetComponent<HexGroup>().hexs.transform.GetChild(1).GetComponent<Hex>();
            Hex hex2 = nextHexGroup.GetComponent<HexGroup>().hexs.transform.GetChild(2).GetComponent<Hex>();
            Hex hex3 = nextHexGroup.GetComponent<HexGroup>().hexs.transform.GetChild(3).GetComponent<Hex>();

            StartCoroutine(CreateHexGroup4Connection(hex0, hex1, hex2, hex3));
        }
        if (nextHexGroup.name == "HexGroup3(Clone)")
        {
            Hex hex0 = nextHexGroup.GetComponent<HexGroup>().hexs.transform.GetChild(0).GetComponent<Hex>();
            Hex hex1 = nextHexGroup.GetComponent<HexGroup>().hexs.transform.GetChild(1).GetComponent<Hex>();
            Hex hex2 = nextHexGroup.GetComponent<HexGroup>().hexs.transform.GetChild(2).GetComponent<Hex>();

            StartCoroutine(CreateHexGroup3Connection(hex0, hex1, hex2));
        }
    }

    IEnumerator CreateHexGroup4Connection(Hex hex0, Hex hex1, Hex hex2, Hex hex3)
    {
        // Polls every 0.01 s until none of the four hexes still holds -1, then waits a further 0.1
        // s before comparing. Only hex0 is compared with the others, so a pair such as hex1 and
        // hex2 is never linked.
        while (hex0.HexNumber == -1 || hex1.HexNumber == -1 || hex2.HexNumber == -1 || hex3.HexNumber == -1)
        {
            yield return new WaitForSeconds(0.01f);
        }

        yield return new WaitForSeconds(0.1f);

        if (hex0.HexNumber == hex1.HexNumber)
        {
            // sortingOrder 1 draws these connectors above the board's, which use the default 0.
            CreateConnection(hex0, hex1, 0, 1);
        }

        if (hex0.HexNumber == hex2.HexNumber)
        {
            CreateConnection(hex0, hex2, 60, 1);
        }

        if (hex0.HexNumber == hex3.HexNumber)
        {
            CreateConnection(hex0, hex3, -60, 1);
        }
    }

    IEnumerator CreateHexGroup3Connection(Hex hex0, Hex hex1, Hex hex2)
    {
        while (hex0.HexNumber == -1 || hex1.HexNumber == -1 || hex2.HexNumber == -1)
        {
            yield return new WaitForSeconds(0.01f);
        }

        yield return new WaitForSeconds(0.1f);

        if (hex0.HexNumber == hex1.HexNumber)
        {
            CreateConnection(hex0, hex1, -60, 1);
        }

        if (hex0.HexNumber == hex2.HexNumber)
        {
            CreateConnection(hex0, hex2, -60, 1);
        }
    }

    public void MakeConnections()
    {
        ClearConnections();

        // Columns are doubled: even rows visit odd columns 1,3,…,15 and odd rows visit even
        // columns 0,2,…,14. Each hex checks only three forward neighbours, (i, j+2), (i+1, j+1)
        // and (i+1, j-1), so every adjacent pair is tested once. For (0,1) these are (0,3), (1,2)
        // and (1,0).
        for (int i = 0; i < HexGridManager.column; ++i)
        {
            int xPosStartIndex = 0;

            if (i % 2 == 0)
            {
                xPosStartIndex = 1;
            }

            for (int j = xPosStartIndex; j < HexGridManager.row; j += 2)
            {
                var hexGridPos = new HexGridPos(i, j);

                if (hexGridPos.IsValue(hexGridManager))
                {
                    // 0
                    Hex curHex = hexGridManager.hexGrid[i, j].GetComponent<Hex>();
                    HexGridPos hexGridPos0 = new HexGridPos(i, j + 2);

                    if (hexGridPos0.IsValue(hexGridManager))
                    {
                        Hex otherHex0 = hexGridManager.hexGrid[hexGridPos0.x, hexGridPos0.y].GetComponent<Hex>();
                        if (curHex.HexNumber == otherHex0.HexNumber)
                        {
                            CreateConnection(curHex, otherHex0, 0);
                        }
                    }

                    // 1
                    HexGridPos hexGridPos1 = new HexGridPos(i + 1, j + 1);

                    if (hexGridPos1.IsValue(hexGridManager))
                    {
                        Hex otherHex1 = hexGridManager.hexGrid[hexGridPos1.x, hexGridPos1.y].GetComponent<Hex>();
                        if (curHex.HexNumber == otherHex1.HexNumber)
                        {
                            CreateConnection(curHex, otherHex1, -60);
                        }
                    }

                    // 2
                    HexGridPos hexGridPos2 = new HexGridPos(i + 1, j - 1);

                    if (hexGridPos2.IsValue(hexGridManager))
                    {
                        Hex otherHex2 = hexGridManager.hexGrid[hexGridPos2.x, hexGridPos2.y].GetComponent<Hex>();
                        if (curHex.HexNumber == otherHex2.HexNumber)
                        {
                            CreateConnection(curHex, otherHex2, 60);
                        }
                    }
                }
            }
        }
    }

    void CreateConnection(Hex hex1, Hex hex2, float eulerAnglesZ, int sortingOrder = 0)
    {
        // The prefab comes from the first hex's number, and the connector sits at the midpoint of
        // the two hex positions, so hexes at (0,0) and (2,1) give (1, 0.5); the prefab rotation is
        // then overwritten by eulerAnglesZ.
        GameObject connection = Instantiate(connectionsPref[hex1.HexNumber - 1],
        new Vector2((hex1.transform.position.x + hex2.transform.position.x) / 2, (hex1.transform.position.y + hex2.transform.position.y) / 2),
        connectionsPref[hex1.HexNumber - 1].transform.rotation);
        
        connection.transform.eulerAngles = new Vector3(0, 0, eulerAnglesZ);

        // Parented to the first hex's grandparent, so the connector is not a child of either hex.
        connection.transform.SetParent(hex1.transform.parent.parent);
        connection.GetComponent<SpriteRenderer>().sortingOrder = sortingOrder;
        connections.Add(connection);
        // These two IDs are what RemoveConnection matches against.
        connection.GetComponent<ConnectionController>().numberInstanceId1 = hex1.gameObject.GetInstanceID();
        connection.GetComponent<ConnectionController>().numberInstanceId2 = hex2.gameObject.GetInstanceID();
    }
}
