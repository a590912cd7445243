/*
 * Runs the end-of-round score pad. It slides up from below the screen, bobs gently while shown,
 * then counts up play time, score and bonus in turn with sounds, flashes the total and slams
 * record stickers. StartCountingScore drives the whole count through one CountingScore coroutine,
 * whose steps run strictly in order with short unscaled-time pauses, so they keep going whatever
 * the game's time scale is. Share captures the screen and hands the PNG to FacebookSystem, and its
 * progress and result replace the score content with a message through DisplayMessage. The OK
 * button brings that content back through ClearMessage, using the states DisplayMessage saved, and
 * opening the settings menu hides the whole pad by scaling it to zero.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections;

public class ScorePadController : BaseBehaviour
{
	[Header("Required Components")]
	public AudioSource audioSource;
	public RectTransform rectTransformComponent;

	[Header("Resources")]
	public AudioClip clickSound;
	public AudioClip scoreCountingSound;
	public AudioClip scoreCountingFinishedSound;
	public AudioClip scoreCountingFinishedSound2;
	public AudioClip buttonClickSound;
	public AudioClip sadSound;
	public AudioClip slamSound;
	
	private bool isShown;
	/// <summary>
	/// Period of the idle bob in Update: one full sine wave every 8 seconds of unscaled time.
	/// </summary>
	private const float durationPer2PI = 8; // in seconds
	/// <summary>
	/// Peak vertical offset of that bob, so the pad moves between y = -10 and y = 10.
	/// </summary>
	private const float margin = 10.0f; // animate offset
	private GameObject durationLabel;
	private GameObject durationValueLabel;
	private GameObject scoreLabel;
	private GameObject scoreValueLabel;
	private GameObject bonusLabel;
	private GameObject bonusLabel2;
	private GameObject bonusValueLabel;
	private GameObject totalScoreLabel;
	private GameObject messageOkButton;
	private Button shareButton;
	private Button replayButton;
	private Text durationValueText;
	private Text scoreValueText;
	private Text bonusValueText;
	/// <summary>
	/// Title text saved by DisplayMessage so ClearMessage can put it back.
	/// </summary>
	private string dialogTitleBeforeShowingMessage;
	/// <summary>
	/// Backing delegate for the ReplayButtonClicked event; ReplayButton_Click invokes it only when
	/// it has subscribers.
	/// </summary>
	private EventHandler replayButtonClicked;
	
	/// <summary>
	/// Visibility of the record stickers and best label, captured by DisplayMessage before it hides
	/// them and reapplied by ClearMessage.
	/// </summary>
	private bool newHighScoreStickerActive;
	private bool newBestTimeActive;
	private bool yourBestLabelActive;
	
	public event EventHandler ReplayButtonClicked
	{
		add { replayButtonClicked += value; }
		remove { replayButtonClicked -= value; }
	}
	
	/// <summary>
	/// Parks the pad a full screen height below its resting place until ShowCoroutine slides it in,
	/// then caches the named children; each lookup throws if no child has that exact name.
	/// </summary>
	public void Start()
	{
		// temporarily set height so it is hidden
		transform.localPosition = new Vector3(0, -Screen.height, 0);

		durationLabel = transform.Find("DurationLabel").gameObject;
		durationValueLabel = transform.Find ("DurationValueLabel").gameObject;
		durationValueText = durationValueLabel.GetComponent<Text>();
		scoreLabel = transform.Find("ScoreLabel").gameObject;
		scoreValueLabel = transform.Find("ScoreValueLabel").gameObject;
		scoreValueText = scoreValueLabel.GetComponent<Text>();
		bonusLabel = transform.Find("BonusLabel").gameObject;
		bonusLabel2 = transform.Find("BonusLabel2").gameObject;
		bonusValueLabel = transform.Find("BonusValueLabel").gameObject;
		bonusValueText = bonusValueLabel.GetComponent<Text>();
		totalScoreLabel = transform.Find("TotalScoreLabel").gameObject;
		shareButton = transform.Find("ShareButton").gameObject.GetComponent<Button>();
		replayButton = transform.Find("ReplayButton").gameObject.GetComponent<Button>();
		messageOkButton = transform.Find("MessageOkButton").gameObject;


		// Each button plays the click sound first, then runs its handler.
		shareButton.onClick.AddListener(() => {
			this.audioSource.PlayOneShot(this.clickSound);
			this.ShareButton_Click();
		});

		replayButton.onClick.AddListener(() => {
			this.audioSource.PlayOneShot(this.clickSound);
			this.ReplayButton_Click();
		});

		messageOkButton.GetComponent<Button>().onClick.AddListener(() => {
			this.audioSource.PlayOneShot(this.clickSound);
			this.MessageOkButton_Click();
		});

	}

	public void Update()
	{
		// Bobbing starts only once ShowCoroutine has finished, because isShown is set at its end.
		if (!isShown) {
			return;
		}

		float currentTime = Time.unscaledTime % durationPer2PI;
		// Example: 2 s into the 8 s cycle the angle is π/2, so y = 10; at 6 s it is 3π/2, so y =
		// -10. Only y changes, x and z are kept.
		float y = Mathf.Sin(currentTime * Mathf.PI * 2 / durationPer2PI) * margin;
		rectTransformComponent.localPosition = new Vector3 {
			x = rectTransformComponent.localPosition.x,
			y = y,
			z = rectTransformComponent.localPosition.z
		};
	}

	/// <summary>
	/// Subscribing in Awake lets the pad react to the settings menu from its first frame;
	/// MainCanvas.Instance must already exist at this point.
	/// </summary>
	public void Awake()
	{
		MainCanvas.Instance.SettingsMenuShown += MainCanvas_SettingsMenuShown;
		MainCanvas.Instance.SettingsMenuHidden += MainCanvas_SettingsMenuHidden;
	}

	/// <summary>
	/// Unsubscribes so MainCanvas holds no handler to a destroyed pad; the null check covers a
	/// canvas that is already gone.
	/// </summary>
	protected override void OnDestroyButNotQuit()
	{
		if (MainCanvas.Instance != null) {
			MainCanvas.Instance.SettingsMenuShown -= MainCanvas_SettingsMenuShown;
			MainCanvas.Instance.SettingsMenuHidden -= MainCanvas_SettingsMenuHidden;
		}
		base.OnDestroyButNotQuit();
	}
	
	/// <summary>
	/// Entry point for the result sequence; every argument goes unchanged to CountingScore.
	/// </summary>
	public void StartCountingScore(float totalTime, int score, int bonusAmount, int scoreForOneBonus,
	                               int totalScore, int lastHighScore, float lastHighTime)
	{
		StartCoroutine(CountingScore(totalTime, score, bonusAmount, scoreForOneBonus, totalScore, lastHighScore, lastHighTime));
	}
	
	public IEnumerator ShowCoroutine(System.Action completion = null)
	{
		// Slides the pad from one screen height below up to y = 0 over 0.3 s of unscaled time,
		// with progress from Helper.EasyOut; afterwards isShown hands y over to Update, and
		// completion runs last if given.
		float startTime = Time.unscaledTime;
		float duration = 0.3f;
		Vector3 startPosition = new Vector3(0, -Screen.height, 0);
		Vector3 endPosition = Vector3.zero;

		while (Time.unscaledTime < startTime + duration) {
			// y is (1 - progress) × (-Screen.height): at progress 0 the pad is a full screen
			// below, at 1 it sits at 0.
			float progress = Helper.EasyOut(Time.unscaledTime - startTime, duration, 0, 1);
			this.transform.localPosition = new Vector3 {
				x = startPosition.x,
				y = (1 - progress) * (startPosition.y - endPosition.y),
				z = startPosition.z
			};
			yield return null;
		}
		
		this.isShown = true;

		if (completion != null) {
			completion();
		}
	}

	private void ShareButton_Click()
	{
		StartCoroutine(ShareScreenShot());
	}

	private void ReplayButton_Click()
	{
		if (replayButtonClicked != null) {
			replayButtonClicked(this, EventArgs.Empty);
		}
	}
	
	/// <summary>
	/// Scaling to zero hides the pad without deactivating it, so its running coroutines keep going;
	/// the hidden event restores scale 1.
	/// </summary>
	private void MainCanvas_SettingsMenuHidden(object sender, EventArgs e)
	{
		this.GetComponent<RectTransform>().localScale = new Vector3(1f, 1f, 1f);
	}
	
	private void MainCanvas_SettingsMenuShown(object sender, EventArgs e)
	{
		this.GetComponent<RectTransform>().localScale = new Vector3(0f, 0f, 0f);
	}
	
	private void MessageOkButton_Click()
	{
		this.ClearMessage();
	}

	/// <summary>
	/// Maps a Graph API result to one of three messages (cancelled, error with its text, or
	/// success), each shown with the OK button.
	/// </summary>
	private void FbShareCallback(Facebook.Unity.IGraphResult result)
	{
		Debug.Log("FbShareCallback: result=" + result.ToString());

		if (result.Cancelled) {
			DisplayMessage("Facebook Share", "You have cancelled Facebook sharing", true);
		}
		else if (result.Error != null) {
			DisplayMessage("Facebook Share", "Error: " + result.Error, true);
		}
		else {
			DisplayMessage("Facebook Share", "Your awesome score has been shared on Facebook ✓", true);
		}
	}
	
	/// <summary>
	/// Swaps the score content for a message: hides labels and buttons, records which record
	/// markers were visible and saves the current title unless a message already shows, then
	/// writes the new title and text. With withOkButton false the message cannot be dismissed
	/// until a later DisplayMessage shows the button.
	/// </summary>
	private void DisplayMessage(string title, string message, bool withOkButton = true)
	{
		this.durationValueLabel.SetActive(false);
		this.shareButton.gameObject.SetActive(false);
		this.replayButton.gameObject.SetActive(false);
		this.durationLabel.SetActive(false);
		this.scoreValueLabel.SetActive(false);
		this.scoreLabel.SetActive(false);
		this.bonusValueLabel.SetActive(false);
		this.bonusLabel.SetActive(false);
		this.bonusLabel2.SetActive(false);
		this.totalScoreLabel.SetActive(false);
		
		// These states must be read before the SetActive(false) calls below, or ClearMessage would
		// restore every marker as hidden; a message already showing keeps what it saved.
		if (!transform.Find("MessageLabel").gameObject.activeSelf) {
			newHighScoreStickerActive = transform.Find("NewHighScoreSticker").gameObject.activeSelf;
			newBestTimeActive = transform.Find ("NewBestTimeTicker").gameObject.activeSelf;
			yourBestLabelActive = transform.Find ("YourBestLabel").gameObject.activeSelf;
			dialogTitleBeforeShowingMessage = transform.Find("TitleLabel").GetComponent<Text>().text;
		}
		
		transform.Find("NewHighScoreSticker").gameObject.SetActive(false);
		transform.Find ("NewBestTimeTicker").gameObject.SetActive (false);
		transform.Find ("YourBestLabel").gameObject.SetActive (false);

		transform.Find("TitleLabel").GetComponent<Text>().text = title;
		transform.Find("MessageLabel").gameObject.SetActive(true);
		transform.Find("MessageLabel").gameObject.GetComponent<Text>().text = message;

		this.messageOkButton.SetActive(withOkButton);
	}
	
	/// <summary>
	/// Reverses DisplayMessage using the marker states and title it saved.
	/// </summary>
	private void ClearMessage()
	{
		this.durationValueLabel.SetActive(true);
		this.shareButton.gameObject.SetActive(true);
		this.replayButton.gameObject.SetActive(true);
		this.durationLabel.SetActive(true);
		this.scoreValueLabel.SetActive(true);
		this.scoreLabel.SetActive(true);
		this.bonusValueLabel.SetActive(true);
		this.bonusLabel.SetActive(true);
		this.bonusLabel2.SetActive(true);
		this.totalScoreLabel.SetActive(true);
		transform.Find("NewHighScoreSticker").gameObject.SetActive(newHighScoreStickerActive);
		transform.Find ("NewBestTimeTicker").gameObject.SetActive(newBestTimeActive);
		transform.Find ("YourBestLabel").gameObject.SetActive (yourBestLabelActive);
		transform.Find("TitleLabel").GetComponent<Text>().text = dialogTitleBeforeShowingMessage;
		
		this.messageOkButton.SetActive(false);
		transform.Find("MessageLabel").gameObject.SetActive(false);
	}
	
	private IEnumerator ShareScreenShot()
	{
		// Waiting for the end of the frame lets ReadPixels copy the fully rendered screen into an
		// RGB24 texture the size of the screen, without mipmaps.
		yield return new WaitForEndOfFrame();
		int width = Screen.width;
		int height = Screen.height;
		var tex = new Texture2D(width, height, TextureFormat.RGB24, false);
		tex.ReadPixels(new Rect(0, 0, width, height), 0, 0);
		tex.Apply();
		byte[] screenshot = tex.EncodeToPNG();
		Destroy(tex);
		
		// SharePhoto takes three callbacks: the first shows a wait message with no OK button, the
		// second reports success, the third shows the error text.
		FacebookSystem.Instance.SharePhoto(screenshot, () => {
			this.DisplayMessage("Facebook Share", "Sharing your awesome score on Facebook, please wait..", false);
		},
		() => {
			this.DisplayMessage("Facebook Share", "Your awesome score has been shared on Facebook ✓", true);
		},
		(errorMessage) => {
			this.DisplayMessage("Facebook Share", "Error: " + errorMessage, true);
		});
	}
	
	/// <summary>
	/// Three counting phases (time, score, bonus), each followed by stopping the loop sound, a
	/// finished sound and a 0.2 s pause, then the total with record markers and a blink. Each phase
	/// ends by writing the exact final value, since the last frame inside a loop stops short of
	/// progress 1.
	/// </summary>
	private IEnumerator CountingScore(float totalTime, int score, int bonusAmount, int scoreForOneBonus,
	                                  int totalScore, int lastHighScore, float lastHighTime)
	{
		yield return null; // wait for this.durationValueText to be assigned
		
		durationLabel.SetActive(true);
		durationValueLabel.SetActive(true);
		
		this.audioSource.PlayOneShot(scoreCountingSound, 0.65f);
		
		float start = Time.unscaledTime;
		// Counting length is totalTime / 60, capped at 2 s: 90 s of play counts in 1.5 s, 300 s in
		// 2 s. A totalTime of 0 gives 0 and skips the loop.
		float duration = totalTime / 60;
		duration = duration > 2 ? 2 : duration;
		float end = start + duration;
		while (Time.unscaledTime < end) {
			float progress = (Time.unscaledTime - start) / (end - start);
			TimeSpan amount = TimeSpan.FromSeconds(progress * totalTime);
			// Under one hour the label reads mm:ss, otherwise hh:mm:ss; Minutes and Seconds are
			// the 0–59 parts of the TimeSpan, so 3725 s reads 01:02:05.
			if (totalTime < 3600) {
				this.durationValueText.text = string.Format ("{0:00}:{1:00}", amount.Minutes, amount.Seconds);
			}
			else {
				this.durationValueText.text = string.Format ("{0:00}:{1:00}:{2:00}", amount.Hours, amount.Minutes, amount.Seconds);
			}

			// Restarts the loop sound whenever the previous clip has ended, so counting stays
			// audible for the whole phase.
			if (!this.audioSource.isPlaying) {
				this.audioSource.PlayOneShot(scoreCountingSound);
			}
			
			yield return null;
		}
		
		TimeSpan timeSpan = TimeSpan.FromSeconds(totalTime);
		if (totalTime < 3600) {
			this.durationValueText.text = string.Format("{0:00}:{1:00}", timeSpan.Minutes, timeSpan.Seconds);
		}
		else {
			this.durationValueText.text = string.Format("{0:00}:{1:00}:{2:00}", timeSpan.Hours, timeSpan.Minutes, timeSpan.Seconds);
		}
		
		if (this.audioSource.isPlaying) {
			this.audioSource.Stop();
		}

		this.audioSource.PlayOneShot(scoreCountingFinishedSound);

		// A new best time needs an earlier record: with lastHighTime 0 the sticker stays hidden
		// even on a first round.
		if (lastHighTime > 0 && lastHighTime < totalTime) {
			StartCoroutine(SlamLabelCoroutine(transform.Find ("NewBestTimeTicker").gameObject));
		}
		
		// Waits on unscaled time rather than WaitForSeconds, which follows Time.timeScale.
		double waitUntil = Time.unscaledTime + 0.2;
		while (Time.unscaledTime < waitUntil) {
			yield return null;
		}
		
		this.audioSource.PlayOneShot(scoreCountingSound);
		
		this.scoreLabel.SetActive(true);
		this.scoreValueLabel.SetActive(true);
		
		// score / 30, capped at 2 s: 45 points count in 1.5 s. Zero or negative scores skip the
		// count and appear at once in red.
		if (score > 0) {
			duration = score * 1.0f / 30;
			duration = duration > 2 ? 2 : duration;
			start = Time.unscaledTime;
			end = start + duration;
			while (Time.unscaledTime < end) {
				float progress = (Time.unscaledTime - start) / (end - start);
				this.scoreValueText.text = Mathf.Floor(progress * score).ToString();
				
				if (!this.audioSource.isPlaying) {
					this.audioSource.PlayOneShot(scoreCountingSound);
				}
				
				yield return null;
			}
			
			this.scoreValueText.text = score.ToString();
		}
		else {
			this.scoreValueText.text = score.ToString();
			
			this.scoreValueText.color = Color.red;
		}
		
		if (this.audioSource.isPlaying) {
			this.audioSource.Stop();
		}
		
		this.audioSource.PlayOneShot(scoreCountingFinishedSound);
		
		waitUntil = Time.unscaledTime + 0.2;
		while (Time.unscaledTime < waitUntil) {
			yield return null;
		}
		
		this.audioSource.PlayOneShot(scoreCountingSound);
		
		this.bonusLabel.SetActive(true);
		
		this.bonusValueLabel.SetActive(true);

		this.bonusLabel2.SetActive(true);

		if (bonusAmount > 0) {
			// bonusAmount / 15, capped at 2 s: 15 bonuses count in 1 s. The shown count is
			// floored, so halfway through 15 it reads 7 x scoreForOneBonus.
			float duration2 = Mathf.Min(2, bonusAmount / 15f);
			
			float startTime = Time.unscaledTime;
			float endTime = Time.unscaledTime + duration2;
			
			while (Time.unscaledTime < endTime) {
				int scoreToShow = (int)Mathf.Floor(Mathf.Lerp(0, bonusAmount, (Time.unscaledTime - startTime) / duration2));
				this.bonusValueText.text = scoreToShow.ToString() + " x " + scoreForOneBonus.ToString();
				
				if (!this.audioSource.isPlaying) {
					this.audioSource.PlayOneShot(scoreCountingSound);
				}
				
				yield return null;
			}
			
			this.bonusValueText.text = bonusAmount.ToString() + " x " + scoreForOneBonus.ToString();
		}
		else {
			// With no bonus the multiplier line still appears, as 0 x scoreForOneBonus.
			this.bonusValueText.text = "0 x " + scoreForOneBonus.ToString();
			
			this.audioSource.PlayOneShot(scoreCountingFinishedSound);
		}
		
		if (this.audioSource.isPlaying) {
			this.audioSource.Stop();
		}
		
		this.audioSource.PlayOneShot(scoreCountingFinishedSound);
		
		waitUntil = Time.unscaledTime + 0.2;
		while (Time.unscaledTime < waitUntil) {
			yield return null;
		}
	
		// Replay becomes available only after all three phases, just before the total is revealed.
		this.replayButton.gameObject.SetActive(true);
		
		// total score

		this.totalScoreLabel.GetComponent<Text>().text = string.Format("{0:N0}", totalScore);
		// The total uses N0, digit grouping from the current culture (12345 reads 12,345 in
		// English). A zero or negative total turns red, plays the sad sound and stops the
		// background music by clearing the music player's clip.
		if (totalScore <= 0) {
			this.totalScoreLabel.GetComponent<Text>().color = Color.red;
			
			this.audioSource.PlayOneShot(sadSound);
			
			MainCanvas.Instance.MusicPlayerAudioSource.clip = null;
			MainCanvas.Instance.MusicPlayerAudioSource.Stop();
		}
		else {
			this.audioSource.PlayOneShot(scoreCountingFinishedSound2);
		}

		// Same rule as the best time: the sticker needs a positive earlier record that the new
		// total beats.
		if (lastHighScore > 0 && lastHighScore < totalScore) {
			StartCoroutine(SlamLabelCoroutine(transform.Find ("NewHighScoreSticker").gameObject));
		}
		
		// Adds MyApplication.TestRewardCointAmount coins to the inventory and saves, only when that
		// amount is positive.
		if (MyApplication.TestRewardCointAmount > 0) {
			InventorySystem.Instance.Add(ItemId.Coin, MyApplication.TestRewardCointAmount);
			InventorySystem.Instance.Save();
		}
		
		// Shows the earlier records only when both exist; the time layout follows the same
		// one-hour rule as the duration label, keyed on the best time itself.
		if (lastHighTime > 0 && lastHighScore > 0) {
			TimeSpan lastHighTimeTimeSpan = TimeSpan.FromSeconds(lastHighTime);
			string lastHighTimeFormatted = string.Empty;

			if (lastHighTime < 3600) {
				lastHighTimeFormatted = string.Format("{0:00}:{1:00}", lastHighTimeTimeSpan.Minutes, lastHighTimeTimeSpan.Seconds);
			} else {
				lastHighTimeFormatted = string.Format("{0:00}:{1:00}:{2:00}", lastHighTimeTimeSpan.Hours, lastHighTimeTimeSpan.Minutes, lastHighTimeTimeSpan.Seconds);
			}

			transform.Find ("YourBestLabel").GetComponent<Text> ().text = string.Format ("Your best: {0} and {1}", lastHighScore, lastHighTimeFormatted);
			transform.Find ("YourBestLabel").gameObject.SetActive (true);
		}

		// Blinks the total: i runs from 0 to 6 and the label is visible on even steps, 0.1 s each,
		// so 0.7 s in all, ending visible.
		for (int i = 0; i <= 6; i++) {
			bool visible = i % 2 == 0;
			this.totalScoreLabel.SetActive(visible);
			waitUntil = Time.unscaledTime + 0.1;
			while (Time.unscaledTime < waitUntil) {
				yield return null;
			}
		}
	}

	/// <summary>
	/// The label appears at 10× scale and shrinks towards zero over 0.15 s with Helper.EasyIn, then
	/// snaps to scale 1; the slam sound starts with it.
	/// </summary>
	private IEnumerator SlamLabelCoroutine(GameObject label)
	{
		label.SetActive (true);
		label.transform.localScale = new Vector3 (10, 10, 10);

		float startTime = Time.unscaledTime;
		float duration = 0.15f;
		float endTime = startTime + duration;

		audioSource.PlayOneShot (slamSound);
		while (Time.unscaledTime < endTime) {
			float t = Helper.EasyIn(Time.unscaledTime - startTime, duration, 0, 1);
			label.transform.localScale = Vector3.Lerp(new Vector3(10, 10, 10), Vector3.zero, t);
			yield return null;
		}

		label.transform.localScale = Vector3.one;
	}
}
