/*
 * Main-page leaderboard button: a click plays the canvas click sound and asks SocialSystem to show
 * the leaderboard.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Main Page Leaderboard button
/// </summary>
public class LeaderboardButton : MonoBehaviour
{
    static LeaderboardButton _instance;

    public static LeaderboardButton Instance
    {
        get
        {
            if (_instance == null)
            {
                // Found lazily under MainCanvas's content layer at Bottom/LeaderboardButton and
                // cached after the first lookup.
                _instance = MainCanvas.Instance.MainContentLayer.transform.Find("Bottom/LeaderboardButton").GetComponent<LeaderboardButton>();
            }
            return _instance;
        }
    }

    private void Awake()
    {
        GetComponent<Button>().onClick.AddListener(Click);
    }

    private void Click()
    {
        MainCanvas.Instance.PlayClickSound();
        SocialSystem.Instance.ShowLeaderboard();
    }
}
