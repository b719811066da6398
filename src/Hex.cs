/*
 * A numbered tile on the grid. A new hex (number -1) draws a random number from the manager's
 * shared list, drawing again while two siblings already hold it; a hex that already has a number
 * just shows it. Each redraw adds a visual child, grows it in, and then removes the older
 * children. The coroutines slide the tile for merging, moving and disappearing.
 */
using UnityEngine;
using System.Collections;

public class Hex : MonoBehaviour {

    public AudioClip maxHexSound;

    public bool isChecked;

    private HexGridManager hexGridManager;

    /// <summary>
    /// -1 marks a hex with no number yet, which Start then assigns.
    /// </summary>
    private int hexNumber = -1;
    /// <summary>
    /// Numbers 1 to 9 map to hexPrefabs[number - 1]; any number above 9 is shown as a bomb.
    /// </summary>
    public const int maxHexNumber = 9;
    public static Vector2 hexScale = new Vector2(0.5f, 0.5f);

    public Vector3 targetPos;

    public static bool IsMaxHexNumber(int number)
    {
        return number >= maxHexNumber;
    }

    public int HexNumber
    {
        get
        {
            return hexNumber;
        }
        set
        {
            hexNumber = value;
        }
    }

    public bool IsHexBomb()
    {
        if (hexNumber > maxHexNumber)
            return true;

        return false;
    }

    public bool IsMaxHex()
    {
        if (hexNumber == maxHexNumber)
            return true;

        return false;
    }

    private void Awake()
    {
        hexGridManager = GameObject.Find("HexGridManager").GetComponent<HexGridManager>();
    }

    private void Start()
    {
        if (hexNumber == -1)
        {
            // New hex
            SetHexNumber();
        }
        else
        {
            RefreshHex();
        }
        
    }

    /// <summary>
    /// If maxHexNumber is in the shared list, it is removed with a 1-in-3 chance (`Random.Range(0,
    /// 3)` with ints gives 0, 1 or 2). That removal changes the manager's list for every later hex.
    /// An entry is then picked uniformly, so the list must not be empty.
    /// </summary>
    private int GetRandomAvailableHexNumber()
    {
        for (int i = 0; i < hexGridManager.availableHexNumbers.Count; i++)
        {
            if (hexGridManager.availableHexNumbers[i] == Hex.maxHexNumber)
            {
                if (Random.Range(0, 3) == 0)
                    hexGridManager.availableHexNumbers.RemoveAt(i);

                break;
            }
        }

        return hexGridManager.availableHexNumbers[Random.Range(0, hexGridManager.availableHexNumbers.Count)];
    }

    private void SetHexNumber()
    {
        hexNumber = GetRandomAvailableHexNumber();

        // A new hex is never given a number that two of its siblings already share.
        while (IsHexNumberExist(hexNumber))
        {
            hexNumber = GetRandomAvailableHexNumber();
        }

        RefreshHex();
    }

    /// <summary>
    /// Destroys every child except the last, which is the visual added most recently; Destroy takes
    /// effect at the end of the frame.
    /// </summary>
    private void DestroyHex()
    {
        for (int i = 0; i < transform.childCount - 1; i++)
            Destroy(transform.GetChild(i).gameObject);
    }

    /// <summary>
    /// Number 1 uses hexPrefabs[0]. The new visual starts at zero scale at the parent's origin, and
    /// Apppear grows it.
    /// </summary>
    private void RefreshHex()
    {
        if (IsHexBomb())
        {
            GameObject item = Instantiate(hexGridManager.hex9Bomb);

            item.transform.SetParent(transform);
            item.transform.localScale = Vector3.zero;
            item.transform.position = Vector3.zero;
            item.transform.localPosition = Vector3.zero;

            StartCoroutine(Apppear(item.transform));
        }
        else
        {
            GameObject item = Instantiate(hexGridManager.hexPrefabs[hexNumber - 1]);

            item.transform.SetParent(transform);
            item.transform.localScale = Vector3.zero;
            item.transform.position = Vector3.zero;
            item.transform.localPosition = Vector3.zero;

            StartCoroutine(Apppear(item.transform));
        }
        
    }

    /// <summary>
    /// Scales the visual from zero to hexScale with t rising by 6 per second, so about 1/6 second.
    /// It draws at sortingOrder 1, above the old visual, until the old children are removed, then
    /// drops back to 0.
    /// </summary>
    IEnumerator Apppear(Transform hex)
    {
        float t = 0;
        var startScale = hex.localScale;
        hex.GetComponent<SpriteRenderer>().sortingOrder = 1;
        while (t < 1)
        {
            t += 6 * Time.deltaTime;
            hex.localScale = Vector3.Lerp(startScale, hexScale, t);
            yield return null;
        }
        DestroyHex();
        hex.GetComponent<SpriteRenderer>().sortingOrder = 0;
    }

    /// <summary>
    /// Raises the number by one; reaching exactly 9 plays maxHexSound, any other value plays the
    /// default clip. A value past 9 turns the visual into a bomb.
    /// </summary>
    public void IncreaseHexNumber()
    {
        hexNumber++;
        if (IsMaxHex())
            GetComponent<AudioSource>().PlayOneShot(maxHexSound);
        else
            GetComponent<AudioSource>().Play();

        RefreshHex();
    }

    private void RefreshHexColor()
    {
        GameObject item = Instantiate(hexGridManager.hexColorPrefabs[hexNumber - 1]);

        item.transform.SetParent(transform);
        item.transform.localScale = hexScale;
        item.transform.position = Vector3.zero;
        item.transform.localPosition = Vector3.zero;
    }

    /// <summary>
    /// Adds the colored version of the current number as the last child, so DestroyHex then removes
    /// every other visual.
    /// </summary>
    public void EnableHexColor()
    {
        RefreshHexColor();
        DestroyHex();
    }

    /// <summary>
    /// Counts other children of the same parent with this number and returns true at two or more;
    /// every sibling needs a Hex component.
    /// </summary>
    private bool IsHexNumberExist(int hNumber)
    {
        int identicalNumber = 0;

        foreach (Transform hex in transform.parent)
        {
            if (hex.gameObject != gameObject && hex.GetComponent<Hex>().hexNumber == hNumber)
                identicalNumber++;
        }

        if (identicalNumber >= 2)
            return true;

        return false;
    }

    public void StartMerge(Vector3 targetPos)
    {
        EnableHexColor();
        StartCoroutine(Merge(targetPos));
    }

    /// <summary>
    /// Vector3.Lerp clamps t to 1, so the final frame lands exactly on the target even when t
    /// overshoots.
    /// </summary>
    IEnumerator Merge(Vector3 targetPos)
    {
        float t = 0;
        var startPosition = transform.position;
        while (t < 1)
        {
            t += 6 * Time.deltaTime;
            transform.position = Vector3.Lerp(startPosition, targetPos, t);
            yield return null;
        }
    }

    /// <summary>
    /// Switches to the colored look, slides to finalPosition over about 0.25 seconds (t rises by 4
    /// per second), then destroys the whole hex.
    /// </summary>
    public void StartDisappear(Vector3 finalPosition)
    {
        DestroyHex();
        EnableHexColor();

        StartCoroutine(Disappear(finalPosition));
    }

    IEnumerator Disappear(Vector3 finalPosition)
    {
        float t = 0;
        var startPosition = transform.position;
        while (t < 1)
        {
            t += 4 * Time.deltaTime;
            transform.position = Vector3.Lerp(startPosition, finalPosition, t);
            yield return null;
        }

        Destroy(gameObject);
    }

    public void StartToTargetPos(Vector3 targetPos)
    {
        StartCoroutine(ToTargetPos(targetPos));
    }

    /// <summary>
    /// A quick move of about 1/20 second; the hex is not destroyed.
    /// </summary>
    IEnumerator ToTargetPos(Vector3 targetPos)
    {
        float t = 0;
        var startPosition = transform.position;
        while (t < 1)
        {
            t += 20 * Time.deltaTime;
            transform.position = Vector3.Lerp(startPosition, targetPos, t);
            yield return null;
        }
    }

    public void StartDisappear2(Vector3 finalPosition)
    {
        StartCoroutine(Disappear2(finalPosition));
    }

    /// <summary>
    /// Slides for about 1/7 second without changing the visual, then destroys the hex.
    /// </summary>
    IEnumerator Disappear2(Vector3 finalPosition)
    {
        float tPos = 0;
        var startPosition = transform.position;
        while (tPos < 1)
        {
            tPos += 7 * Time.deltaTime;
            transform.position = Vector3.Lerp(startPosition, finalPosition, tPos);
            yield return null;
        }

        Destroy(gameObject);
    }
    
}
