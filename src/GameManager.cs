/*
 * Runs the missions. The home screen's Play starts one, HexGridManager ends it when no group fits,
 * and a revive, a retry or the way home go on from there; a retry reloads the scene straight into
 * a new mission. A mission left by pausing or quitting the app has its board stored, and the next
 * launch takes it up again behind the welcome back panel.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

public class GameManager : MonoBehaviour
{
    public static GameManager Instance;

    /// <summary>
    /// Static, so it survives the scene reload that a retry makes.
    /// </summary>
    static bool isRetry;

    public CoinManager coinManager;
    public HexGridManager hexGridManager;

    public PanelManager PanelMngr { get; private set; }
    public ScoreManager ScoreMngr { get; private set; }
    public SoundManager SoundMngr { get; private set; }

    public bool isReviveRequested;
    public bool isReviveClosed;

    /// <summary>
    /// Seconds of game time the mission has been played.
    /// </summary>
    public float MissionDuration { get; private set; }

    bool isMission;
    bool isPaused;
    bool isOver;
    bool startAtOnce;

    void Awake()
    {
        Instance = this;
        GameObject canvas = GameObject.Find("Canvas");
        PanelMngr = canvas.GetComponent<PanelManager>();
        ScoreMngr = canvas.GetComponent<ScoreManager>();
        SoundMngr = canvas.GetComponent<SoundManager>();

        // The home screen is hidden before it wakes when the mission starts at once.
        startAtOnce = isRetry || PlayerPrefs.HasKey(HexGridManager.PrefsHexGridString);
        isRetry = false;
        if (startAtOnce)
        {
            PanelMngr.ShowHome(false);
        }
    }

    void Start()
    {
        if (startAtOnce)
        {
            Play();
            if (PlayerPrefs.HasKey(HexGridManager.PrefsHexGridString))
            {
                hexGridManager.RestoreHexGrid();
                // The undo, saved at each drop, starts from the restored board.
                hexGridManager.UpdateBackHexGrid(hexGridManager.hexGrid, hexGridManager.nextHexGroup);
                PanelMngr.ShowWelcomeBack();
            }
        }
    }

    void Update()
    {
        if (IsPlay())
        {
            MissionDuration += Time.deltaTime;
        }
    }

    public bool IsPlay()
    {
        return isMission && !isPaused && !isOver;
    }

    public void Play()
    {
        PanelMngr.ShowHome(false);
        PanelMngr.ShowHUD();
        isMission = true;
    }

    public void GameOver()
    {
        isOver = true;
        DropStoredMission();
        PanelMngr.ShowGameOverPanel();
    }

    public void Revive(int reviveSecondsLeft)
    {
        isReviveRequested = true;
        PublishingService.Instance.ShowRewardedVideo((bool isSuccess) =>
        {
            if (isSuccess)
            {
                hexGridManager.Revive();
                isOver = false;

                Dictionary<string, object> parameters = new Dictionary<string, object>();
                parameters.Add("rvOrigin", "GameOverScreen");
                parameters.Add("rvType", "Revive");
                parameters.Add("reviveSecondsLeft", reviveSecondsLeft);
                parameters.Add("skinName", SkinManager.Instance.SelectedSkinData.skinName);
                parameters.Add("softCurrencyBalance", coinManager.Coin);
                parameters.Add("userLevel", ScoreMngr.GetBestScore());
                parameters.Add("userScore", ScoreMngr.LastScore);
                parameters.Add("userXP", DontDestroyOnloadObject.GameCount);
                PublishingService.Instance.LogEvent("rvWatched", parameters);
            }
            else
            {
                // The game-over panel comes back without a revive and without a second
                // missionFailed.
                isReviveClosed = true;
                PanelMngr.ShowGameOverPanel();
            }
        });
    }

    public void Retry(bool showInterstitial)
    {
        if (showInterstitial)
        {
            PublishingService.Instance.ShowInterstitial(InterstitialLocation.IN_SCENE, () => LeaveMission(true));
        }
        else
        {
            LeaveMission(true);
        }
    }

    public void CallBackToMainMenuLocation()
    {
        LeaveMission(false);
    }

    /// <summary>
    /// Reloads the scene to the home screen.
    /// </summary>
    public void Restart()
    {
        SceneManager.LoadScene(SceneManager.GetActiveScene().buildIndex);
    }

    void LeaveMission(bool retry)
    {
        DontDestroyOnloadObject.GameCount++;
        isRetry = retry;
        Restart();
    }

    public void Pause(bool showPausePanel)
    {
        isPaused = true;
        if (showPausePanel)
        {
            PanelMngr.ShowPausePanel();
        }
    }

    public void Unpause()
    {
        isPaused = false;
        PanelMngr.ClosePausePanel();
    }

    public void MissionAbandon()
    {
        isMission = false;
        DropStoredMission();

        Dictionary<string, object> parameters = new Dictionary<string, object>();
        parameters.Add("isTutorial", DontDestroyOnloadObject.isMissionTutorial);
        parameters.Add("missionDuration", (int)MissionDuration);
        parameters.Add("missionID", DontDestroyOnloadObject.GameCount.ToString());
        parameters.Add("missionName", DontDestroyOnloadObject.GameCount.ToString());
        parameters.Add("skinName", SkinManager.Instance.SelectedSkinData.skinName);
        parameters.Add("softCurrencyBalance", coinManager.Coin);
        parameters.Add("undoBalance", UndoController.UndoQty());
        parameters.Add("surpriseBoxStatus", hexGridManager.surpriseBoxController.GetFillPercent(ScoreMngr.Score));
        parameters.Add("userLevel", ScoreMngr.GetBestScore());
        parameters.Add("userScore", ScoreMngr.LastScore);
        parameters.Add("userXP", DontDestroyOnloadObject.GameCount);
        PublishingService.Instance.LogEvent("missionAbandoned", parameters);
    }

    void DropStoredMission()
    {
        PlayerPrefs.DeleteKey(HexGridManager.PrefsHexGridString);
        PlayerPrefs.DeleteKey(HexGridManager.PrefsHexGroupString);
    }

    void OnApplicationPause(bool pauseStatus)
    {
        if (isMission && !isOver)
        {
            if (pauseStatus)
            {
                hexGridManager.StoreHexGrid();
            }
            else
            {
                PanelMngr.ShowWelcomeBack();
            }
        }
    }

    void OnApplicationQuit()
    {
        if (isMission && !isOver)
        {
            hexGridManager.StoreHexGrid();
        }
        PanelMngr.GetComponent<SessionCalculator>().SessionDestroy();
    }
}
