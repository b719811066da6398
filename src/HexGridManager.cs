/*
 * Keeps a 7-by-16 board of numbered hex pieces, merges runs of three or more touching pieces with
 * the same number, and drives the gravity, bomb and spawn steps that follow each merge. Cells are
 * addressed as hexGrid[column, row], and the scans use only cells whose column and row differ in
 * parity, so neighbours sit two rows apart in one column or one row apart in an adjacent column.
 * DeleteHexs is the main loop: after a merge, a shift or a bomb it restarts itself as a coroutine,
 * and only when nothing changes does it call Spawn to pick the next group that fits. StoreHexGrid
 * and RestoreHexGrid save and rebuild the board and the next group through PlayerPrefs strings.
 */
using System.Collections;
using System.Collections.Generic;
using System;
using UnityEngine;

public class HexGridManager : MonoBehaviour
{
    public const string PrefsHexGridString = "HexGridString";
    public const string PrefsHexGroupString = "HexGroupString";

    /// <summary>
    /// Columns are xStep apart and grid rows yStepHalf apart, so two cells in one column are yStep
    /// apart, and a diagonal neighbour lies sqrt(0.64173² + 0.3705²) ≈ 0.741 away, the same as a
    /// vertical one.
    /// </summary>
    public const float xStep = 0.64173f;
    public const float yStep = 0.741f;
    public const float yStepHalf = yStep / 2f;
    /// <summary>
    /// Smallest number of touching same-number hexes that DeleteHexs merges.
    /// </summary>
    public const int destroyCount = 3;
    public const int column = 7;
    public const int row = 16;
    public GameObject[] hexGroupPrefabs;
    public GameObject[] hexPrefabs;
    public GameObject[] hexColorPrefabs;
    public GameObject[] hexShadowPrefabs;
    public Color[] hexColors;
    public GameObject hex9Bomb;
    public GameObject hexagonPrefab;
    public GameObject rotator;
    /// <summary>
    /// Indexed [column, row]; null marks an empty cell.
    /// </summary>
    public Transform[,] hexGrid = new Transform[column, row];
    /// <summary>
    /// Numbers a new group may use; rebuilt by RefreshAvailableHexNumbers, grown by merges, and
    /// kept free of duplicates by AddAvailableHexNumber.
    /// </summary>
    public List<int> availableHexNumbers = new List<int>();
    public TrashController trashController;
    public HammerController hammerController;
    public UndoController undoController;
    public SurpriseBoxController surpriseBoxController;
    public CoinManager coinManager;
    public ConnectionManager connectionManager;
    ScoreManager scoreManager;
    ComboMananger comboManager;
    int mergeCount;
    public GameObject nextHexGroup;
    /// <summary>
    /// Score threshold for the next coin; each time the score reaches it, one coin is earned and
    /// the threshold moves up by 100.
    /// </summary>
    int nextCoinScore = 100;
    /// <summary>
    /// Cleared by Spawn; DeleteHexs only spawns a new group while it is true.
    /// </summary>
    bool spawnable;

    /// <summary>
    /// Highest usable row in column x: even columns use odd rows and odd columns use even rows, so
    /// column 0 starts at 15 and column 1 at 14. DecreaseRow walks down from here in steps of two.
    /// </summary>
    public int GetStartRowByColumn(int x){
        return x % 2 == 0 ? HexGridManager.row - 1 : HexGridManager.row - 2;
    }

    /// <summary>
    /// First usable column in row y under the same parity rule: row 0 starts at column 1, row 1 at
    /// column 0.
    /// </summary>
    public int GetStartColumnByRow(int y){
        return y % 2 == 0 ? 1 : 0;
    }

    /// <summary>
    /// True for a cell inside the board whose column and row differ in parity, e.g. (2,3) but not
    /// (2,4).
    /// </summary>
    public bool IsHexGridPosCorrect(int x, int y)
    {
        return InsideHexGrid(x, y) && x % 2 != y % 2;
    }

    public int MergeCount { get { return mergeCount; } }

    void Awake(){
        scoreManager = GameObject.Find("Canvas").GetComponent<ScoreManager>();
        comboManager = GameObject.Find("Canvas").GetComponent<ComboMananger>();
    }

    public void StoreHexGrid()
    {
        // Builds one string per row: seven comma-separated numbers with 0 for an empty cell, rows
        // joined by ';', e.g. "0,2,0,3,0,0,0" for row 0. RestoreHexGrid splits it the same way, so
        // a stored 0 reads back as an empty cell.
        string hexGridString = string.Empty;
        for (int i = 0; i < row; i++)
        {
            for (int j = 0; j < column; j++)
            {
                if (hexGrid[j, i] == null)
                {
                    hexGridString += "0";
                }
                else
                {
                    hexGridString += hexGrid[j, i].GetComponent<Hex>().HexNumber;
                }

                if (j < column - 1)
                {
                    hexGridString += ",";
                }
            }
            if(i < row - 1){
                hexGridString += ";";
            }
        }
        PlayerPrefs.SetString(PrefsHexGridString, hexGridString);

        // The next group's hexes are the children of its first child; their numbers are saved in
        // child order, comma-separated.
        string hexGroupString = string.Empty;
        int childCount = nextHexGroup.transform.GetChild(0).childCount;
        for (int i = 0; i < nextHexGroup.transform.GetChild(0).childCount; i++)
        {
            hexGroupString += nextHexGroup.transform.GetChild(0).GetChild(i).GetComponent<Hex>().HexNumber;
            if (i < childCount - 1)
            {
                hexGroupString += ",";
            }
        }
        PlayerPrefs.SetString(PrefsHexGroupString, hexGroupString);
    }

    public void RestoreHexGrid()
    {
        // Each ';' part is a grid row y and each ',' part within it a column x, mirroring
        // StoreHexGrid; int.Parse throws on any part that is not a whole number.
        string hexGridString = PlayerPrefs.GetString(PrefsHexGridString);
        string[] hexGridRowArray = hexGridString.Split(';');
        int y = 0;
        foreach (string hexGridRow in hexGridRowArray)
        {
            int x = 0;
            string[] hexGridColumnArray = hexGridRow.Split(',');
            foreach (string hexGridColumn in hexGridColumnArray)
            {
                int number = int.Parse(hexGridColumn);
                if (number != 0)
                {
                    GameObject go = Instantiate(hexagonPrefab);
                    go.transform.SetParent(transform);
                    // GetPosition puts the restored hex on the same world spot as a hex placed by
                    // play.
                    go.transform.position = GetPosition(new HexGridPos(x, y));
                    go.GetComponent<Hex>().HexNumber = number;
                    hexGrid[x, y] = go.transform;
                }
                x++;
            }
            y++;
        }
        // Destroy takes effect at the end of the frame, and nextHexGroup is reassigned right below
        // by Spawn.
        Destroy(nextHexGroup);
        GameObject nextGroup;
        // More than three saved numbers selects prefab index 1, otherwise index 0: "2,3,1" gives
        // index 0 and "2,3,1,4" gives index 1.
        if(PlayerPrefs.GetString(PrefsHexGroupString).Split(',').Length > 3){
            nextGroup = Instantiate(hexGroupPrefabs[1]);
        }else{
            nextGroup = Instantiate(hexGroupPrefabs[0]);
        }
        nextGroup.transform.SetParent(transform);
        // Spawn has to run before the loop below, because it points nextHexGroup at the new group
        // whose children receive the saved numbers; this path does not move the group to the
        // rotator.
        Spawn(nextGroup);
        string[] hexGroupArray = PlayerPrefs.GetString(PrefsHexGroupString).Split(',');
        int i = 0;
        foreach(string h in hexGroupArray){
            // Numbers are matched to children by index, so the saved list may not have more
            // entries than the prefab's first child has children.
            nextHexGroup.transform.GetChild(0).GetChild(i).GetComponent<Hex>().HexNumber = int.Parse(h);
            i++;
        }
    }

    public void AddAvailableHexNumber(int number)
    {
        if (availableHexNumbers.IndexOf(number) == -1)
        {
            availableHexNumbers.Add(number);
        }
    }

    /// <summary>
    /// Starts from 1–3, adds 4 and 5 once the tips are done, then 6 at a score of 500 and 7 at 1000
    /// (both only after the tips), and finally every number already on the board, so a merged 8 on
    /// the board also becomes available.
    /// </summary>
    public void RefreshAvailableHexNumbers()
    {
        availableHexNumbers.Clear();
        availableHexNumbers.Add(1);
        availableHexNumbers.Add(2);
        availableHexNumbers.Add(3);
        if(TipController.IsTipCompleted()){
            availableHexNumbers.Add(4);
            availableHexNumbers.Add(5);
            if(scoreManager.Score >= 500){
                availableHexNumbers.Add(6);
            }
            if(scoreManager.Score >= 1000){
                availableHexNumbers.Add(7);
            }
        }
        
        for (int i = 0; i < HexGridManager.column; i++)
        {
            for (int j = 0; j < HexGridManager.row; j++)
            {
                if (hexGrid[i, j] != null)
                {
                    AddAvailableHexNumber(hexGrid[i, j].GetComponent<Hex>().HexNumber);
                }
            }
        }
    }

	public bool Spawnable {
		get {
			return spawnable;
		}
		set {
			spawnable = value;
		}
	}

    /// <summary>
    /// A group assigned in the scene is kept and only the available numbers are rebuilt; otherwise
    /// a group is spawned.
    /// </summary>
    void Start()
    {
        spawnable = true;
        nextCoinScore = 100;
        if(nextHexGroup == null){
            Spawn();
        }else{
            RefreshAvailableHexNumbers();
        }
    }

    /// <summary>
    /// A group passed in, as RestoreHexGrid does, is adopted as it is; without one, a random prefab
    /// is drawn from those that fit somewhere and placed at the rotator, and when none fits the
    /// game ends. Either way spawnable is cleared and the four tool controllers are refreshed, the
    /// surprise box with the current score.
    /// </summary>
    public void Spawn(GameObject nextHexGroup = null)
    {
        spawnable = false;
        if(nextHexGroup != null){
            this.nextHexGroup = nextHexGroup;
            this.nextHexGroup.transform.SetParent(transform);
            connectionManager.MakeNextHexGroupConnection(this.nextHexGroup);
        }else{
            RefreshAvailableHexNumbers();

            List<GameObject> avialableHexGroups = GetAvialableHexGroups();
            if(avialableHexGroups.Count > 0)
            {
                // Random.Range with int arguments excludes the upper bound, so every index
                // 0..Count-1 can be picked.
                this.nextHexGroup = Instantiate(avialableHexGroups[UnityEngine.Random.Range(0, avialableHexGroups.Count)]);
                this.nextHexGroup.transform.SetParent(transform);
                connectionManager.MakeNextHexGroupConnection(this.nextHexGroup);
                this.nextHexGroup.transform.position = rotator.transform.position;
            }else{
                GameManager.Instance.GameOver();
            }
        }
        trashController.Refresh();
        hammerController.Refresh();
        undoController.Refresh();
        surpriseBoxController.Refresh(scoreManager.Score);
    }

    public void UpdateBackHexGrid(Transform[,] hexGrid, GameObject nextHexGroup)
    {
        undoController.UpdateHexGrid(hexGrid, nextHexGroup);
    }

    /// <summary>
    /// Gets the avialable hex groups.
    /// </summary>
    /// <returns>The avialable hex groups.</returns>
    public List<GameObject> GetAvialableHexGroups()
    {
        List<GameObject> avialableHexGroups = new List<GameObject>();
        // A prefab counts as available when GetAvialableSpacePosition finds an empty spot for at
        // least one of its patterns.
        for(int i = 0; i < hexGroupPrefabs.Length; i++)
        {
            if(GetAvialableSpacePosition(hexGroupPrefabs[i]) == null)
            {
                continue;
            }
            avialableHexGroups.Add(hexGroupPrefabs[i]);
        }
        return avialableHexGroups;
    }

    /// <summary>
    /// Gravity pass: in each column, hexes slide towards higher row indices over empty cells and
    /// keep their two-row spacing. Returns true when a hex moved, which makes DeleteHexs run again.
    /// </summary>
    public bool DecreaseRow()
    {
        bool decreased = false;
        for (int i = column - 1; i >= 0; i--)
        {
            int startRow = GetStartRowByColumn(i);

            // n counts the empty usable cells seen so far from the column's top; a hex found after
            // n gaps moves 2n rows. Example: in column 0 with rows 15 and 13 empty and a hex at
            // row 11, n is 2, so the hex moves to row 15 and animates yStep * 2 along y.
            int n = 0;
            for (int j = startRow; j >= 0; j -= 2)
            {
                if (hexGrid[i, j] == null)
                {
                    n++;
                }
                else if (n > 0)
                {
                    decreased = true;
                    hexGrid[i, j + n * 2] = hexGrid[i, j];
                    hexGrid[i, j] = null;
                    Vector3 toPos = hexGrid[i, j + n * 2].position + new Vector3(0f, yStep * n, 0f);
                    hexGrid[i, j + n * 2].GetComponent<Hex>().StartToTargetPos(toPos);
                    // The moved hex's connection is dropped because its neighbours changed;
                    // DeleteHexs rebuilds connections after the shift.
                    connectionManager.RemoveConnection(hexGrid[i, j + n * 2].GetComponent<Hex>().gameObject.GetInstanceID());
                }
            }
        }
        return decreased;
    }

    /// <summary>
    /// Grid to world: (3, 4) maps to (3 * 0.64173, 4 * 0.3705) ≈ (1.925, 1.482).
    /// </summary>
    public Vector2 GetPosition(HexGridPos hgp)
    {
        return new Vector2(hgp.x * xStep, hgp.y * yStepHalf);
    }

    /// <summary>
    /// Inverse of GetPosition, rounding to the nearest column and row, so (1.925, 1.482) returns
    /// (3, 4).
    /// </summary>
    public HexGridPos GetHexGridPosition(Vector2 v)
    {
        return new HexGridPos(Mathf.RoundToInt(v.x / xStep), Mathf.RoundToInt(v.y / yStepHalf));
    }

    public void StartDeleteHexs(){
        connectionManager.MakeConnections();
        StartCoroutine(DeleteHexs());
    }

    /// <summary>
    /// Each connection is removed before its hex is destroyed, and each cell is nulled at once so
    /// the board reads as empty.
    /// </summary>
    public void DeleteAllHex(){
        for (int i = 0; i < column; i++)
        {
            for (int j = 0; j < row; j++)
            {
                if (hexGrid[i, j] != null)
                {
                    connectionManager.RemoveConnection(hexGrid[i, j].gameObject.GetInstanceID());
                    Destroy(hexGrid[i, j].gameObject);
					hexGrid[i, j] = null;
                }
            }
        }
    }

    /// <summary>
    /// Uses current world positions: at rest neighbours are ≈0.741 apart and the next-nearest cells
    /// ≈1.283, so 0.841 accepts the six neighbours. A hex is also within range of itself.
    /// </summary>
    bool IsHexsConnected(HexGridPos hex1Pos, HexGridPos hex2Pos){
        return GetDistance(hex1Pos, hex2Pos) <= 0.841f;
    }

    /// <summary>
    /// Labels the group with step counts from the start hex. flag 0 means unlabelled, 1 labelled
    /// but not expanded, 2 expanded. Each call labels its unlabelled neighbours with its own
    /// distance plus one, then recurses into them depth-first. Because the start hex is within
    /// range of itself, its first pass labels it 1 and its neighbours 2, leaving it the only hex
    /// with the smallest distance.
    /// </summary>
    void SetDistances(HexGridPos hexGridPos, List <HexGridPos> hexPosList){
        if(hexGridPos.flag == 2){
            return;
        }
        if(hexGridPos.flag == 1){
            hexGridPos.flag = 2;
        }
        List<HexGridPos> connectedList = new List<HexGridPos>();
        for(int i = 0; i < hexPosList.Count; i++){
            if(hexPosList[i].flag < 1 && IsHexsConnected(hexGridPos, hexPosList[i])){
                hexPosList[i].distance = hexGridPos.distance + 1;
                hexPosList[i].flag = 1;
                connectedList.Add(hexPosList[i]);
            }
        }
        for(int j = 0; j < connectedList.Count; j++){
            SetDistances(connectedList[j], hexPosList);
        }  
    }

    /// <summary>
    /// SetDistances only labels entries with flag 0, so the labels are cleared first.
    /// </summary>
    void ResetFlag(List<HexGridPos> hexPosList){
        for(int i = 0; i < hexPosList.Count; i++){
            hexPosList[i].flag = 0;
            hexPosList[i].distance = 0;
        }
    }

    /// <summary>
    /// Sum of column and row differences, e.g. (1,2) to (3,5) gives 2 + 3 = 5.
    /// </summary>
    float GetGridDistance(HexGridPos hgp1, HexGridPos hgp2){
        return Mathf.Abs(hgp1.x - hgp2.x) + Mathf.Abs(hgp1.y - hgp2.y);
    }

    /// <summary>
    /// Both cells must hold a hex, since the distance is taken between their transforms.
    /// </summary>
    float GetDistance(HexGridPos hgp1, HexGridPos hgp2)
    {
        return Vector2.Distance(GetTransformByHexGridPos(hgp1).position, GetTransformByHexGridPos(hgp2).position);
    }

    Transform GetTransformByHexGridPos(HexGridPos hgp)
    {
        return hexGrid[hgp.x, hgp.y];
    }

    /// <summary>
    /// Sorts by distance ascending with the middle element as pivot and ties going right; the pivot
    /// is removed from the list passed in, so callers use the returned list. Example: [2,1,3]
    /// pivots on 1, giving [1] + sort([2,3]) = [1,2,3].
    /// </summary>
    List<HexGridPos> Quicksort(List<HexGridPos> list){
        if (list.Count <= 1) {
            return list;
        }

        int pivotIndex = list.Count / 2;
        HexGridPos pivot = list[pivotIndex];
        list.RemoveAt(pivotIndex);

        List<HexGridPos> left = new List<HexGridPos>();
        List<HexGridPos> right = new List<HexGridPos>();
        foreach (HexGridPos hgp in list) {
            if (hgp.distance < pivot.distance)
            {
                left.Add(hgp);
            } else {
                right.Add(hgp);
            }
        }

        List<HexGridPos> result =  Quicksort(left);
        result.Add(pivot);
        result.AddRange(Quicksort(right));
        return result;
    }

    /// <summary>
    /// Walks the entries after index 0 that share its row, stopping at the first entry in another
    /// row. Half their column gap sets two bounds, and if more entries lie beyond the right bound
    /// than before the left one, that entry is swapped into index 0. Example: columns 1 and 5 give
    /// half 2 and both bounds at 3.
    /// </summary>
    void FindTargetHexGridPos(List<HexGridPos> hexPosList){
        for(int i = 1; hexPosList[0].y == hexPosList[i].y; i++){
            int diffAbsYHalf = Mathf.FloorToInt(Mathf.Abs(hexPosList[0].x - hexPosList[i].x) / 2);
            int minXBound = hexPosList[0].x + diffAbsYHalf;
            int maxXBound = hexPosList[i].x - diffAbsYHalf;
            int leftCount = 0;
            int rightCount = 0;
            for(int j = 0; j < hexPosList.Count; j++){
                if(hexPosList[j].x < minXBound){
                    leftCount++;
                }else if(hexPosList[j].x > maxXBound){
                    rightCount++;
                }
            }
            if(rightCount > leftCount){
                HexGridPos temp = hexPosList[0];
                hexPosList[0] = hexPosList[i];
                hexPosList[i] = temp;
            }
        }
    }

    /// <summary>
    /// Blasts a six-row band around (2,2) without scoring; spawnable is set before the coroutines
    /// reach their waits, so the merge pass that follows can spawn.
    /// </summary>
    public void Revive()
    {
        StartCoroutine(BoomAndDelete(new HexGridPos(2, 2), 6, false));
        spawnable = true;
    }

    /// <summary>
    /// Waits a fixed 1.5 seconds, not for Boom to end, before starting the merge pass.
    /// </summary>
    IEnumerator BoomAndDelete(HexGridPos hexGridPos, int boomRowNumber, bool isScoreAble){
        StartCoroutine(Boom(hexGridPos, boomRowNumber, isScoreAble));
        yield return new WaitForSeconds(1.5f);   
        StartCoroutine(DeleteHexs());
    }
    /// <summary>
    /// One pass makes at most one merge, animates it, then restarts itself; the chain stops only
    /// when there is no merge, shift or bomb, and then spawns if spawnable is set.
    /// </summary>
    public IEnumerator DeleteHexs()
    {
        int hexNumber = 0;
        bool increased = false;
        for (int i = 0; i < row; i++)
        {
            int startColumn = GetStartColumnByRow(i);
            for (int j = startColumn; j < column; j += 2)
            {
                if (hexGrid[j, i] != null)
                {
                    hexNumber = hexGrid[j, i].GetComponent<Hex>().HexNumber;
                    List<HexGridPos> hexPosList = new List<HexGridPos>();
                    // Collects the connected same-number hexes ordered by row descending, then
                    // column ascending, so index 0 is the group's hex with the highest row and,
                    // within that row, the lowest column.
                    GetSameColorHexPos(hexNumber, new HexGridPos(j, i), hexPosList);
                    if (hexPosList.Count >= destroyCount)
                    {
                        mergeCount += 1;
                        // After SetDistances and the sort, index 0 is the hex the group merges
                        // into, being the only one with the smallest distance.
                        ResetFlag(hexPosList);
                        SetDistances(hexPosList[0], hexPosList);
                        hexPosList = Quicksort(hexPosList);
                        for(int l = hexPosList.Count - 1; l >= 0; l--){
                            GetTransformByHexGridPos(hexPosList[l]).GetComponent<Hex>().EnableHexColor();
                        }
                        // Hexes are removed from farthest to nearest; each drop in distance adds a
                        // 0.13 s pause, so the group collapses in waves.
                        int dist = hexPosList[hexPosList.Count - 1].distance;
                        for (int k = hexPosList.Count - 1; k > 0; k--){
                            HexGridPos toMergePos = hexPosList[k];
                            if(toMergePos.distance != dist){
                                dist = toMergePos.distance;
                                yield return new WaitForSeconds(0.13f);
                            }
                            // Picks the touching entry before k with the smallest distance, so
                            // each hex flies one step closer to index 0, or to its own spot if
                            // none touches it. Entries before k are still on the board, which
                            // IsHexsConnected needs.
                            for (int m = k - 1; m >= 0; m--){
                                if(IsHexsConnected(hexPosList[k], hexPosList[m]) && hexPosList[m].distance < toMergePos.distance){
                                    toMergePos = hexPosList[m];
                                }
                            }
                            // Each removed hex adds its number to the score; this check matches
                            // CheckNextCoinScore and gives at most one coin per hex.
                            scoreManager.Score += GetTransformByHexGridPos(hexPosList[k]).GetComponent<Hex>().HexNumber;
                            if(scoreManager.Score >= nextCoinScore){
                                nextCoinScore += 100;
                                coinManager.EarnHex(GetTransformByHexGridPos(hexPosList[k]).position);
                            }
                            GetTransformByHexGridPos(hexPosList[k]).GetComponent<Hex>().StartDisappear2(GetTransformByHexGridPos(toMergePos).position);
                            connectionManager.RemoveConnection(GetTransformByHexGridPos(hexPosList[k]).GetComponent<Hex>().gameObject.GetInstanceID());
                            // The cell is cleared only after its transform has been used; later
                            // iterations read only lower indices.
                            hexGrid[hexPosList[k].x, hexPosList[k].y] = null;
                        }

                        // The survivor scores its number before it is raised, so three 2s add 6 in
                        // total.
                        scoreManager.Score += GetTransformByHexGridPos(hexPosList[0]).GetComponent<Hex>().HexNumber;
                        CheckNextCoinScore(GetTransformByHexGridPos(hexPosList[0]).position);


                        yield return new WaitForSeconds(0.16f);

                        GetTransformByHexGridPos(hexPosList[0]).GetComponent<Hex>().IncreaseHexNumber();
                        AddAvailableHexNumber(GetTransformByHexGridPos(hexPosList[0]).GetComponent<Hex>().HexNumber);

                        if(comboManager.MakeCombo(GetTransformByHexGridPos(hexPosList[0]).transform.position)){
                            scoreManager.Score += ComboMananger.comboScore;
                            CheckNextCoinScore(GetTransformByHexGridPos(hexPosList[0]).position);
                        }

                        yield return new WaitForSeconds(0.1f);
                        connectionManager.MakeConnections();
                        yield return new WaitForSeconds(0.2f);
                        ResetHexCheck();
                        // Setting i to row and breaking leaves both loops after one merge;
                        // increased makes the pass restart and rescan from row 0.
                        i = row;
                        increased = true;
                        break;
                    }
                    // A fill marks every cell it visits, including neighbours with another number,
                    // so marks must be cleared before the next fill or those cells would be
                    // skipped.
                    ResetHexCheck();
                }
            }
        }
        // Follow-ups in order: a gravity shift, a restart after a merge, a bomb found on the
        // board, and only when none applies, a spawn.
        if (DecreaseRow())
        {
           yield return new WaitForSeconds(0.05f);
           connectionManager.MakeConnections();
           yield return new WaitForSeconds(0.25f);
           StartCoroutine(DeleteHexs());
        }else if(increased){
           StartCoroutine(DeleteHexs());
        }else{
            HexGridPos boomPos = GetBoomPos();
            if(boomPos != null){
                StartCoroutine(BoomAndDelete(boomPos, 3, true));
            }else{
                if(spawnable){
                    comboManager.Reset();
                    // GetComponentInParent checks this GameObject first, so the call reaches this
                    // same manager; the combo is reset before each new group.
                    GetComponentInParent<HexGridManager>().Spawn();
                }
            }
        }
    }

    /// <summary>
    /// Scans from the highest row down, left to right, returning the first bomb hex or null when
    /// there is none.
    /// </summary>
    HexGridPos GetBoomPos(){
        for(int i = row - 1; i >= 0; i-=1){
            for(int j = 0; j < column; j+=1){
                if(hexGrid[j, i] != null && hexGrid[j, i].GetComponent<Hex>().IsHexBomb()){
                    return new HexGridPos(j, i);
                }
            }
        }
        return null;
    }
    /// <summary>
    /// Clears the start cell and fires its bomb with no target, then sweeps column pairs outward
    /// across a band of rows, spawning a hex9Bomb on each usable cell and handing it that cell's
    /// hex, which may be null. Each usable cell, empty or not, adds HexBomb.bombScore on top of one
    /// for the start bomb.
    /// </summary>
    IEnumerator Boom(HexGridPos startHexGridPos, int rowNumber, bool isScoreAble){
        if (hexGrid [startHexGridPos.x, startHexGridPos.y] != null) {
			hexGrid [startHexGridPos.x, startHexGridPos.y].GetComponentInChildren<HexBomb>().StartBoom(null);
			hexGrid [startHexGridPos.x, startHexGridPos.y] = null;
            yield return new WaitForSeconds(0.02f);
		}
        int leftC = startHexGridPos.x;
        int rightC = startHexGridPos.x + 1;
        // The band is y ± rowNumber/2, e.g. rowNumber 3 at y = 8 covers rows 7–9; on the top row
        // it covers y-2 to y. Rows off the board fail IsHexGridPosCorrect.
        int startR = startHexGridPos.y - rowNumber / 2;
        int endR = startHexGridPos.y + rowNumber / 2;
        if(startHexGridPos.y == row - 1){
            startR = startHexGridPos.y - 2;
            endR = startHexGridPos.y;
        }

        int totalBombScore = HexBomb.bombScore;
        // From x = 2 the column pairs are (2,3), (1,4), (0,5), (-1,6), ending once both are off
        // the board; off-board columns are skipped cell by cell.
        while (leftC >= 0 || rightC <= column - 1)
        {
            for (int r = startR; r <= endR; r++)
            {
                // The left side starts at the start column, so the start cell is skipped here; the
                // right side starts one column over and never reaches it.
                if (!startHexGridPos.Equals(leftC, r) && IsHexGridPosCorrect(leftC, r))
                {
                    GameObject go = Instantiate(hex9Bomb);
                    go.transform.SetParent(transform);
                    go.transform.position = GetPosition(new HexGridPos(leftC, r));
					go.transform.localScale = Vector3.zero;
                    go.GetComponent<HexBomb>().StartBoom(hexGrid[leftC, r]);
                    totalBombScore += HexBomb.bombScore;
                }

                if (IsHexGridPosCorrect(rightC, r))
                {
                    GameObject go = Instantiate(hex9Bomb);
                    go.transform.SetParent(transform);
                    go.transform.position = GetPosition(new HexGridPos(rightC, r));
					go.transform.localScale = Vector3.zero;
                    go.GetComponent<HexBomb>().StartBoom(hexGrid[rightC, r]);
                    totalBombScore += HexBomb.bombScore;
                }
                yield return new WaitForSeconds(0.02f);
            }

            leftC -= 1;
            rightC += 1;
            yield return new WaitForSeconds(0.05f);
        }
        // Score is added only when requested (Revive passes false); the coin check runs either
        // way.
        if(isScoreAble){
            scoreManager.Score += totalBombScore;
        }
        CheckNextCoinScore(GetPosition(startHexGridPos));
    }

    /// <summary>
    /// At most one coin per call, and the threshold rises by only 100: at threshold 100 a jump to
    /// 250 earns one coin and leaves it at 200, so the next check earns another.
    /// </summary>
    void CheckNextCoinScore(Vector2 pos){
        if(scoreManager.Score >= nextCoinScore){
            nextCoinScore += 100;
            coinManager.EarnHex(pos);
        }
    }

    /// <summary>
    /// Recursive flood fill. A visited cell is marked checked before the number test, so each cell
    /// is entered at most once per fill; cells with another number are marked but not added.
    /// </summary>
    void GetSameColorHexPos(int hexNumber, HexGridPos hexGridPos, List<HexGridPos> hexPosList)
    {
        if (!InsideHexGrid(hexGridPos) || hexGrid[hexGridPos.x, hexGridPos.y] == null 
            || hexGrid[hexGridPos.x, hexGridPos.y].GetComponent<Hex>().isChecked)
        {
            return;
        }
        hexGrid[hexGridPos.x, hexGridPos.y].GetComponent<Hex>().isChecked = true;
        if (hexGrid[hexGridPos.x, hexGridPos.y].GetComponent<Hex>().HexNumber != hexNumber)
        {
            return;
        }

        bool added = false;
        // Inserts before the first entry in a lower row, or in the same row with a higher column,
        // keeping the order row descending, then column ascending.
        for (int i = 0; i < hexPosList.Count; i++)
        {
            if (hexGridPos.y > hexPosList[i].y || (hexGridPos.y == hexPosList[i].y && hexGridPos.x < hexPosList[i].x))
            {
                hexPosList.Insert(i, hexGridPos);
                added = true;
                break;
            }
        }
        if (!added)
        {
            hexPosList.Add(hexGridPos);
        }
        
        // The six neighbours in this layout: two rows away in the same column, and one row away in
        // each adjacent column. Off-board positions return at the top of the next call.
        for (int i = 1; i < 7; i++){
            HexGridPos p;
            switch(i){
                case (1):
                    p = new HexGridPos (hexGridPos.x, hexGridPos.y - 2);
                    break;
                case (2):
                    p = new HexGridPos (hexGridPos.x - 1, hexGridPos.y - 1);
                    break;
                case (3):
                    p = new HexGridPos (hexGridPos.x + 1, hexGridPos.y - 1);
                    break;
                case (4):
                    p = new HexGridPos (hexGridPos.x + 1, hexGridPos.y + 1);
                    break;
                case (5):
                    p = new HexGridPos (hexGridPos.x - 1, hexGridPos.y + 1);
                    break;
                default:
                    p = new HexGridPos (hexGridPos.x, hexGridPos.y + 2);
                    break;
            }
            GetSameColorHexPos(hexNumber, p, hexPosList);
        }
    }

    /// <summary>
    /// Bounds only; parity is checked by IsHexGridPosCorrect.
    /// </summary>
    public bool InsideHexGrid(int x, int y)
    {
        return x >= 0 && x < column && y >= 0 && y < row;
    }

    public bool InsideHexGrid(HexGridPos pos)
    {
        return pos.x >= 0 && pos.x < column && pos.y >= 0 && pos.y < row;
    }

    public bool InsideHexGridByX(HexGridPos pos){
        return pos.x >= 0 && pos.x < column;
    }

    public bool InsideHexGridByY(HexGridPos pos){
        return pos.y >= 0 && pos.y < row;
    }

    public void ResetHexCheck()
    {
        for (int i = 0; i < column; i++)
        {
            for (int j = 0; j < row; j++)
            {
                if (hexGrid[i, j] != null)
                {
                    hexGrid[i, j].GetComponent<Hex>().isChecked = false;
                }
            }
        }
    }

    public bool IsHexGridEmpty()
    {
        for (int i = 0; i < column; i++)
        {
            for (int j = 0; j < row; j++)
            {
                if (hexGrid[i, j] != null)
                {
                    return false;
                }
            }
        }
        return true;
    }

    /// <summary>
    /// Tries every usable anchor cell, column by column from 0 and rows upwards from the lowest,
    /// against each pattern; a pattern fits when every offset lands on the board on an empty cell.
    /// Returns the first fit with its anchor column, or null when none fits or the group has no
    /// patterns. The locals column and row shadow the constants, hence the qualified names.
    /// </summary>
    public PatternAndColumn GetAvialableSpacePosition(GameObject nextHexGroup)
    {
        List<List<HexGridPos>> patterns = new List<List<HexGridPos>>();
        patterns = GetPatterns(nextHexGroup, patterns);
        for (int column = 0; column < HexGridManager.column; column++)
        {
            int startRow = 0;
            if ((column % 2) == 0)
            {
                startRow = 1;
            }
            for (int row = startRow; row < HexGridManager.row; row += 2)
            {
                foreach (List<HexGridPos> pattern in patterns)
                {
                    bool isAvailable = true;
                    for (int patternElement = 0; patternElement < pattern.Count; patternElement++)
                    {
                        if (column + pattern[patternElement].x >= 0 && column + pattern[patternElement].x < HexGridManager.column
                            && row + pattern[patternElement].y >= 0 && row + pattern[patternElement].y < HexGridManager.row)
                        {
                            if (hexGrid[column + pattern[patternElement].x, row + pattern[patternElement].y] != null)
                            {
                                isAvailable = false;
                                break;
                            }
                        }
                        else
                        {
                            isAvailable = false;
                            break;
                        }
                    }
                    if (isAvailable)
                    {
                        return new PatternAndColumn()
                        {
                            pattern = pattern,
                            column = column
                        };
                    }
                }
            }
        }
        return null;
    }

    /// <summary>
    /// Patterns are chosen by GameObject name, and a name matching none leaves the list unchanged.
    /// In every offset the column and row changes add up to an even number, so a pattern anchored
    /// on a usable cell covers only usable cells.
    /// </summary>
    List<List<HexGridPos>> GetPatterns(GameObject nextHexGroup, List<List<HexGridPos>> patterns)
    {
        // Three cells in one column, or along either diagonal.
        if (nextHexGroup.name == "HexGroup3")
        {
            List<HexGridPos> pattern1 = new List<HexGridPos>();
            pattern1.Add(new HexGridPos(0, 0));
            pattern1.Add(new HexGridPos(0, 2));
            pattern1.Add(new HexGridPos(0, 4));
            patterns.Add(pattern1);
            List<HexGridPos> pattern2 = new List<HexGridPos>();
            pattern2.Add(new HexGridPos(0, 2));
            pattern2.Add(new HexGridPos(1, 1));
            pattern2.Add(new HexGridPos(2, 0));
            patterns.Add(pattern2);
            List<HexGridPos> pattern3 = new List<HexGridPos>();
            pattern3.Add(new HexGridPos(0, 0));
            pattern3.Add(new HexGridPos(1, 1));
            pattern3.Add(new HexGridPos(2, 2));
            patterns.Add(pattern3);
        }
        if (nextHexGroup.name == "HexGroup4")
        {
            List<HexGridPos> pattern1 = new List<HexGridPos>();
            pattern1.Add(new HexGridPos(0, 0));
            pattern1.Add(new HexGridPos(1, 1));
            pattern1.Add(new HexGridPos(1, 3));
            pattern1.Add(new HexGridPos(2, 0));
            patterns.Add(pattern1);
            List<HexGridPos> pattern2 = new List<HexGridPos>();
            pattern2.Add(new HexGridPos(0, 0));
            pattern2.Add(new HexGridPos(1, -3));
            pattern2.Add(new HexGridPos(1, -1));
            pattern2.Add(new HexGridPos(2, 0));
            patterns.Add(pattern2);
        }
        if (nextHexGroup.name == "HexGroup5")
        {
            List<HexGridPos> pattern1 = new List<HexGridPos>();
            pattern1.Add(new HexGridPos(0, 0));
            pattern1.Add(new HexGridPos(1, 1));
            pattern1.Add(new HexGridPos(-1, -1));
            pattern1.Add(new HexGridPos(-1, 1));
            pattern1.Add(new HexGridPos(1, -1));
            patterns.Add(pattern1);
            List<HexGridPos> pattern2 = new List<HexGridPos>();
            pattern2.Add(new HexGridPos(0, 0));
            pattern2.Add(new HexGridPos(-1, -1));
            pattern2.Add(new HexGridPos(1, 1));
            pattern2.Add(new HexGridPos(0, 2));
            pattern2.Add(new HexGridPos(0, -2));
            patterns.Add(pattern2);
            List<HexGridPos> pattern3 = new List<HexGridPos>();
            pattern3.Add(new HexGridPos(0, 0));
            pattern3.Add(new HexGridPos(-1, 1));
            pattern3.Add(new HexGridPos(1, -1));
            pattern3.Add(new HexGridPos(0, 2));
            pattern3.Add(new HexGridPos(0, -2));
            patterns.Add(pattern3);
        }
        return patterns;
    }

    /// <summary>
    /// A pattern that fits and its anchor column; the anchor row is not kept.
    /// </summary>
    public class PatternAndColumn
    {
        public List<HexGridPos> pattern;
        public int column;
    }
}
