/*
 * Shows the match header: the clock, blue and red scores, a centre countdown behind a mask layer,
 * a slide-in score bar, and a victory or defeat animation. Awake resets the clock to 0:00 and both
 * scores to 0; callers drive everything else.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class PanelTop : MonoBehaviour
{
	[SerializeField] private Text time;
	[SerializeField] private Text blueScore;
	[SerializeField] public Text redScore;
	[SerializeField] GameObject maskLayer;
	[SerializeField] GameObject scoreBar;
	[SerializeField] Text centerTime;
	[SerializeField] GameObject victoryPrefab;
	[SerializeField] GameObject defeatPrefab;

	void Awake()
	{
		SetBlueScore(0);
		SetRedScore(0);
		SetTime(0, 0);
	}

	public void SetTime(int minutes, int seconds)
	{
		// Seconds are padded to two digits but minutes are not, so (3, 7) shows "3:07".
		time.text = minutes + ":" + seconds.ToString ("d2");
	}

	public void SetBlueScore(int score)
	{
		blueScore.text = score.ToString();
	}

	/// <summary>
	/// Returns the displayed text, not a number.
	/// </summary>
	public string GetBlueScore()
	{
		return blueScore.text;
	}

	public void SetRedScore(int score)
	{
		redScore.text = score.ToString();
	}

	public string GetRedScore()
	{
		return redScore.text;
	}

	public void SetCountDownVisible(bool visible)
	{
		maskLayer.SetActive(visible);
	}

	public void SetCountDownTime(int seconds)
	{
		centerTime.text = seconds.ToString();
	}

	/// <summary>
	/// The chosen prefab is instantiated under this panel, keeping its local layout. Nothing
	/// happens when that prefab is unassigned.
	/// </summary>
	public void ShowEndView(bool victory)
	{
		if (victory)
		{
			if (victoryPrefab)
			{
				GameObject go = Instantiate(victoryPrefab);
				if (go)
				{
					go.transform.SetParent(transform, false);
				}
				else
				{
					Debug.LogError("Failed to create victory end animation!");
                }
			}
		}
		else
		{
            if (defeatPrefab)
            {
                GameObject go = Instantiate(defeatPrefab);
                if (go)
                {
                    go.transform.SetParent(transform, false);
                }
                else
                {
                    Debug.LogError("Failed to create defeat end animation!");
                }
            }
        }
	}

	public void ShowScoreBar(bool animated)
	{
		scoreBar.SetActive(true);

		var dstPos = new Vector2(0, 0);
		RectTransform rectTrans = scoreBar.GetComponent<RectTransform>();
		if (animated)
		{
            // Snaps the bar 120 units up, then eases it back to (0, 0) over 1 s with back easing.
            BTween.MoveUIAnchored(rectTrans, new Vector2(0, 120));
            BTween.MoveUIAnchored(rectTrans, dstPos, 1f, BTween.EaseType.BackEaseInOut);
        }
		else
		{
			rectTrans.anchoredPosition = dstPos;
		}
	}

    public void HideScoreBar()
    {
        Debug.Log("Hide score bar");
        scoreBar.SetActive(false);
    }
}
