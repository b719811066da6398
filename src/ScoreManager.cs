using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Score manager.
/// </summary>
public class ScoreManager : MonoBehaviour
{
    /// <summary>
    /// The leaderboard identifier.
    /// </summary>
    private static readonly LeaderboardId LEADERBOARD_ID = LeaderboardId.NewCommonId("YOUR_LEADERBOARD_ID");

    /// <summary>
    /// The preferences key for Best Score.
    /// </summary>
    public const string PrefsBestScore = "best_score";

    /// <summary>
    /// The preferences key for Last Score.
    /// </summary>
    public const string PrefsLastScore = "LastScore";

    /// <summary>
    /// The score text.
    /// </summary>
    public Text scoreText;

    /// <summary>
    /// The score.
    /// </summary>
    private int score;

    /// <summary>
    /// Start this instance.
    /// </summary>
	void Start ()
    {
		Score = 0;
	}

    /// <summary>
    /// Increase the specified newScore.
    /// </summary>
    /// <param name="newScore">New score.</param>
	public void Increase (int newScore)
    {
        Score = newScore;
	}

    /// <summary>
    /// Stores the Best Score.
    /// </summary>
    /// <returns><c>true</c>, if Best Score was stored, <c>false</c> otherwise.</returns>
    public bool StoreBestScore ()
    {
		if (score > PlayerPrefs.GetInt (PrefsBestScore, 0))
        {
			PlayerPrefs.SetInt (PrefsBestScore, score);
            // We are checking if there is the new  score before invoking ReportScore
            PublishingService.Instance.ReportScore(LEADERBOARD_ID, score);
			return true;
		}
		return false;
	}

    /// <summary>
    /// Gets or sets the score.
    /// </summary>
    /// <value>The score.</value>
    public int Score
    {
        get
        {
            return score; 
        }
        set
        {
            score = value;
            if (score > 0)
            {
                LastScore = score;
            }
            Refresh();
        }
    }

    /// <summary>
    /// Gets or sets the last score.
    /// </summary>
    /// <value>The last score.</value>
    public int LastScore
    {
        get { return PlayerPrefs.GetInt(PrefsLastScore, 0); }
        set { PlayerPrefs.SetInt(PrefsLastScore, value); }

    }

    /// <summary>
    /// Gets the best score.
    /// </summary>
    /// <returns>The best score.</returns>
    public int GetBestScore()
    {
        return PlayerPrefs.GetInt(PrefsBestScore, 0);
    }

    /// <summary>
    /// Refresh this instance.
    /// </summary>
	void Refresh ()
    {
		scoreText.text = score.ToString ();
	}
}
