/*
 * Runs a three-step first-play tutorial whose progress is saved in PlayerPrefs under KeyTipStatus.
 * Start skips, resumes or begins the tutorial based on that saved value. In step one, existing
 * spawned groups are cleared, a fixed group is spawned and a drag hint is animated, and
 * IsSuccesTip1 confirms the drag. Tip2 then spawns a second group that can only be rotated by a
 * tap near its default position. Update watches input for both steps, then slows and restores time
 * as HexGridManager's MergeCount rises, and finally calls Finish, which records the last step and
 * destroys this object.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class TipController : MonoBehaviour
{
    /// <summary>
    /// Stored as ints and compared with &gt;=, so a higher step implies all earlier ones are done;
    /// 0 means no step is done.
    /// </summary>
    private enum TipStatus
    {
        Tip1Completed = 1,
        Tip2Completed = 2,
        Tip3Completed = 3
    }

    public static string KeyTipStatus = "TipStatus"; // 1, 2, 3
    /// <summary>
    /// ResetTip sets this to 1 and the next Start clears it, marking that run as a replay.
    /// </summary>
    public static string KeyIsTipIntro = "IsTipIntro"; // 0, 1
    
    public Animator animator;
    public GameObject thumb;
    public GameObject rotateArrowAnimation;

    private HexGridManager hexGridManager;
    private GameObject hexGridManagerObj;
    private ConnectionManager connectionManager;
    
    private bool isRotate, isMatchTextShowed;
    private Canvas canvas;

    /// <summary>
    /// Each field is non-null only while its step waits for the player, and Update's checks for
    /// that step run only while it is set.
    /// </summary>
    private GameObject tip1HexGroup, tip2HexGroup;
    
    private Vector2 touchStartPosition;
    
    private bool isHold;
    
    /// <summary>
    /// Sent with every tutorial event; Start changes it to "MIDGAME" when the tutorial was
    /// restarted through ResetTip.
    /// </summary>
    private string tutorialType = "INTRO";

    /// <summary>
    /// Restarts the tutorial from step zero and marks the next run as a replay.
    /// </summary>
    public static void ResetTip()
    {
        PlayerPrefs.SetInt(KeyTipStatus, 0);
        PlayerPrefs.SetInt(KeyIsTipIntro, 1);
    }
    
    public static bool IsTip1Completed()
    {
        return PlayerPrefs.GetInt(KeyTipStatus, 0) >= (int) TipStatus.Tip1Completed;
    }

    public static bool IsTip2Completed()
    {
        return PlayerPrefs.GetInt(KeyTipStatus, 0) >= (int) TipStatus.Tip2Completed;
    }

    public static bool IsTipCompleted()
    {
        return PlayerPrefs.GetInt(KeyTipStatus, 0) >= (int) TipStatus.Tip3Completed;
    }

    /// <summary>
    /// Only ever raises the saved step, so finishing an earlier step again cannot move progress
    /// backwards.
    /// </summary>
    private void ChangeTipStatus(TipStatus newStatus)
    {
        if ((int) newStatus > PlayerPrefs.GetInt(KeyTipStatus, 0))
        {
            PlayerPrefs.SetInt(KeyTipStatus, (int) newStatus);
        }
    }
    
    private void Awake()
    {
        hexGridManagerObj = GameObject.Find("HexGridManager");
        connectionManager = GameObject.Find("ConnectionManager").GetComponent<ConnectionManager>();
        
        hexGridManager = hexGridManagerObj.GetComponent<HexGridManager>();
        canvas = GameObject.Find("Canvas").GetComponent<Canvas>();
    }

    // Start is called before the first frame update
    void Start()
    {
        // Destroy takes effect at the end of the frame, so the positioning at the end of Start
        // still runs when the tutorial is already finished.
        if (IsTipCompleted())
        {
            DontDestroyOnloadObject.isMissionTutorial = false;
            Destroy(gameObject);
        }
        else if (!IsTip2Completed())
        {
            // Mission tutorial
            DontDestroyOnloadObject.isMissionTutorial = true;
            
            // A pending replay mark is consumed here, so only the first run after ResetTip is
            // logged as MIDGAME.
            if (PlayerPrefs.GetInt(KeyIsTipIntro, 0) == 1)
            {
                PlayerPrefs.SetInt(KeyIsTipIntro, 0);
                tutorialType = "MIDGAME";
            }
            Tip1();
        }
        else
        {
            // Step two is done but the merge step is not, so no hint group is spawned; the thumb
            // is hidden and Update waits on MergeCount.
            StopAnimator();
        }

        // Places this hint over the rotate arrow's world position.
        GetComponent<RectTransform>().anchoredPosition = GetScreenPosition(rotateArrowAnimation.transform.position, canvas);
    }
    
    /// <summary>
    /// Converts a world point into a canvas anchored position. The screen point is divided by the
    /// screen size to get 0..1 fractions, scaled by the canvas size, shifted by half so the canvas
    /// centre is the origin, and then raised by a fixed 1490 units. For example, a point at the
    /// screen centre gives (0, 1490).
    /// </summary>
    Vector3 GetScreenPosition(Vector3 worldGameObject, Canvas canvas) {
        float width = canvas.GetComponent<RectTransform> ().sizeDelta.x;
        float height = canvas.GetComponent<RectTransform> ().sizeDelta.y;
        float x = Camera.main.WorldToScreenPoint (worldGameObject).x / Screen.width;
        float y = Camera.main.WorldToScreenPoint (worldGameObject).y / Screen.height;
        return new Vector3(width * x - width / 2, y * height - height / 2 + 1490f);
    }
 
    private void Tip1()
    {
        // This guard keeps a repeated hint after a failed drag from spawning the group again.
        if (tip1HexGroup == null)
        {
            for (int i = 0; i < hexGridManagerObj.transform.childCount; i++)
            {
                for (int j = 0; j < hexGridManager.hexGroupPrefabs.Length; j++)
                {
                    // Unity names instances after their prefab plus "(Clone)", so this removes
                    // every group the grid has spawned. Destroy is deferred to the end of the
                    // frame, so the child indices stay valid during the loop.
                    if (hexGridManager.transform.GetChild(i).name == hexGridManager.hexGroupPrefabs[j].name + "(Clone)")
                    {
                        Destroy(hexGridManager.transform.GetChild(i).gameObject);
                    }
                }
            }
            // Prefab 0 is the fixed group used for the drag step.
            tip1HexGroup = Instantiate(hexGridManager.hexGroupPrefabs[0]);
            hexGridManager.Spawn(tip1HexGroup);
        }
        ShowTip1();
    }

    private void Tip2()
    {
        foreach (GameObject hexGroup in GameObject.FindGameObjectsWithTag("HexGroup"))
        {
            // Removes any groups lying below -1.5 in world y before the tap-step group is spawned.
            if (hexGroup.transform.position.y < -1.5f)
            {
                Destroy(hexGroup); 
            } 
        }
        
        tip2HexGroup = Instantiate(hexGridManager.hexGroupPrefabs[1]);
        // The group's own control is disabled so it cannot be rotated until the tap check in
        // Update enables it.
        tip2HexGroup.GetComponent<HexGroupControl>().enabled = false;
        hexGridManager.Spawn(tip2HexGroup);
        // The hint appears after 0.3 seconds of scaled time.
        Invoke("ShowTip2", 0.3f);
    }

    private void ShowTip1()
    {
        thumb.SetActive(true);
        animator.SetTrigger("TipThumbDrag");
        
        Dictionary<string, object> paramDictionary = new Dictionary<string, object>();
        paramDictionary.Add("step", "01started");
        paramDictionary.Add("tutorialStepiD", 1);
        paramDictionary.Add("tutorialType", tutorialType);
        paramDictionary.Add("skinName", SkinManager.Instance.SelectedSkinData.skinName);
        PublishingService.Instance.LogEvent("tutorial", paramDictionary);
    }

    private void ShowTip2()
    {
        thumb.SetActive(true);
        animator.SetTrigger("TipThumbTap");
        
        Dictionary<string, object> paramDictionary = new Dictionary<string, object>();
        paramDictionary.Add("step", "01started");
        paramDictionary.Add("tutorialStepiD", 2);
        paramDictionary.Add("tutorialType", tutorialType);
        paramDictionary.Add("skinName", SkinManager.Instance.SelectedSkinData.skinName);
        PublishingService.Instance.LogEvent("tutorial", paramDictionary);
    }

    // Update is called once per frame
    void Update()
    {
        // isHold is true from press to release, so the drag check below reacts only while the
        // player is holding.
        if (Input.GetMouseButtonUp(0))
        {
            isHold = false;
        }

        if (Input.GetMouseButtonDown(0))
        {
            isHold = true;
        }
        
        if (tip1HexGroup != null)
        {
            // Moving the group more than 0.4 units from the prefab's position while holding counts
            // as starting the drag, which hides the hint.
            if (Vector3.Distance(hexGridManager.hexGroupPrefabs[0].transform.position, tip1HexGroup.transform.position) > .4f && isHold)
            {
                StopAnimator();
            }
            
            // Every release during step one starts a new success check.
            if (Input.GetMouseButtonUp(0))
            {
                StartCoroutine(IsSuccesTip1());     
            }
        }

        if (tip2HexGroup != null)
        {
            // Taps are counted only while the hint animator is in its TipThumb state.
            if (animator.GetCurrentAnimatorStateInfo(0).IsName("TipThumb"))
            {
                if (Input.GetMouseButtonDown(0))
                {
                    touchStartPosition = Camera.main.ScreenToWorldPoint(Input.mousePosition);
                    // A press within 0.8 world units of the group's default position arms the
                    // rotation, and the release must also land within that range.
                    if (Vector2.Distance(tip2HexGroup.GetComponent<HexGroup>().DefaultPos, touchStartPosition) <= .8f)
                    {
                        isRotate = true;
                    }
                }

                if (Input.GetMouseButtonUp(0))
                {
                    if (Vector2.Distance(tip2HexGroup.GetComponent<HexGroup>().DefaultPos, Camera.main.ScreenToWorldPoint(Input.mousePosition)) <= .8f && isRotate)
                    {
                        // Snaps the group back to its default position before handing it to its
                        // own control and rotating it once.
                        tip2HexGroup.transform.position = tip2HexGroup.GetComponent<HexGroup>().DefaultPos;
                        tip2HexGroup.GetComponent<HexGroupControl>().enabled = true;
                        tip2HexGroup.GetComponent<HexGroupControl>().Rotate();
                        // Clearing the field ends the tap checks for step two.
                        tip2HexGroup = null;
                        StopAnimator();
                        ChangeTipStatus(TipStatus.Tip2Completed);
                        
                        Dictionary<string, object> paramDictionary = new Dictionary<string, object>();
                        paramDictionary.Add("step", "02completed");
                        paramDictionary.Add("tutorialStepiD", 2);
                        paramDictionary.Add("tutorialType", tutorialType);
                        paramDictionary.Add("skinName", SkinManager.Instance.SelectedSkinData.skinName);
                        PublishingService.Instance.LogEvent("tutorial", paramDictionary);
                    }
                    
                    // Reset on every release, so a later release cannot reuse an earlier press.
                    isRotate = false;
                }
            }
        }

        // During the final step, time runs at 0.6 once at the third merge, returns to normal from
        // the fourth, and from the fifth Finish is scheduled 0.2 seconds later.
        if (hexGridManager.MergeCount > 2)
        {
            if (hexGridManager.MergeCount == 3 && !isMatchTextShowed)
            {
                isMatchTextShowed = true;
                Time.timeScale = .6f;
            }

            if (hexGridManager.MergeCount > 3)
            {
                Time.timeScale = 1f;
            }

            if (hexGridManager.MergeCount > 4)
            {
                
                Invoke("Finish", .2f);
            }
        }
    }

    private void StopAnimator()
    {
        // Does nothing if the animator is already in the Stopped state, so repeated calls do not
        // queue more Stop triggers.
        if (!animator.GetCurrentAnimatorStateInfo(0).IsName("Stopped"))
        {
            animator.SetTrigger("Stop");
            thumb.SetActive(false);
        }
    }

    private IEnumerator IsSuccesTip1()
    {
        // A short wait so that the released group's Action reflects the release before it is read.
        yield return new WaitForSeconds(.02f);

        // Reads the first object returned for the HexGroup tag; an Up or ToTarget action counts as
        // a successful drag.
        if (GameObject.FindGameObjectsWithTag("HexGroup")[0].GetComponent<HexGroup>().Action == HexGroup.Actions.Up || GameObject.FindGameObjectsWithTag("HexGroup")[0].GetComponent<HexGroup>().Action == HexGroup.Actions.ToTarget)
        {
            // Time briefly slows and then snaps back: .99, .83, .67, .51, .35, .19, and since the
            // last value is below .2 it is set to 1 and the loop ends. Starting at .99 rather than
            // 1 is what lets the loop run at all.
            Time.timeScale = .99f;
            // Cleared first so that Update stops starting new step-one checks.
            tip1HexGroup = null;
            while (Time.timeScale != 1)
            {
                Time.timeScale -= .16f;
                yield return new WaitForSeconds(.017f);

                if (Time.timeScale < .2f)
                {
                    Time.timeScale = 1;
                }
            }

            // Waits until a second group exists before moving on to step two.
            while (GameObject.FindGameObjectsWithTag("HexGroup").Length < 2)
            {
                yield return new WaitForSeconds(.01f);
            }

            ChangeTipStatus(TipStatus.Tip1Completed);
            
            Dictionary<string, object> paramDictionary = new Dictionary<string, object>();
            paramDictionary.Add("step", "02completed");
            paramDictionary.Add("tutorialStepiD", 1);
            paramDictionary.Add("tutorialType", tutorialType);
            paramDictionary.Add("skinName", SkinManager.Instance.SelectedSkinData.skinName);
            PublishingService.Instance.LogEvent("tutorial", paramDictionary);
            
            Tip2();
        }
        else
        {
            // The drag did not count, so the hint is shown again and another started event is
            // logged.
            ShowTip1();
        }
    }

    private void Finish()
    {
        // Destroying this object ends the tutorial for this session, and IsTipCompleted makes
        // Start remove it on later runs.
        ChangeTipStatus(TipStatus.Tip3Completed);
        Destroy(gameObject);
    }
}
