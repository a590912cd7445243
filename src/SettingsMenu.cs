/*
 * Settings panel shown over the game. Start fills its sliders and toggle from DataStorageSystem,
 * pushes the settings and leaderboard buttons out of view, mutes music and raises
 * SettingsMenuShown. SaveButton_Click writes the values back, saves them, removes the panel and
 * reverses each of those steps.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;

public class SettingsMenu : MonoBehaviour
{
	private Slider musicVolumeSlider;
	private Slider soundVolumeSlider;
	private Toggle deviceVibrationToggle;
	private int times;

	public void Start()
	{
		musicVolumeSlider = transform.Find("MusicVolumeSlider").GetComponent<Slider>();
		soundVolumeSlider = transform.Find("SoundVolumeSlider").GetComponent<Slider>();
		deviceVibrationToggle = transform.Find("DeviceVibrationToggle").GetComponent<Toggle>();

		musicVolumeSlider.value = DataStorageSystem.Instance.MusicVolumeMultiplier;
		soundVolumeSlider.value = DataStorageSystem.Instance.VolumeMultiplier;
		deviceVibrationToggle.isOn = DataStorageSystem.Instance.IsDeviceVibrationEnabled;
		deviceVibrationToggle.onValueChanged.AddListener(ToggleButton_ValueChanged);

		// y = 10000 moves both buttons far off-screen; SaveButton_Click puts them back at y = 15.8
		// with the same x.
		SettingsButton.Instance.GetComponent<RectTransform>().anchoredPosition = new Vector2(-64.6f, 10000);
		LeaderboardButton.Instance.GetComponent<RectTransform>().anchoredPosition = new Vector2(72.2f, 10000);

		GameManager.Instance.MuteMusic();

		MainCanvas.Instance.TriggerSettingsMenuShown();
	}

	public void SaveButton_Click()
	{
		MainCanvas.Instance.PlayClickSound();

		DataStorageSystem.Instance.VolumeMultiplier = soundVolumeSlider.value;
		DataStorageSystem.Instance.MusicVolumeMultiplier = musicVolumeSlider.value;
		DataStorageSystem.Instance.IsDeviceVibrationEnabled = deviceVibrationToggle.isOn;
		DataStorageSystem.Instance.Save();

		// Destroy takes effect after the current frame, so the steps below still run on this
		// instance.
		Destroy(this.gameObject);

		SettingsButton.Instance.GetComponent<RectTransform>().anchoredPosition = new Vector2(-64.6f, 15.8f);
		LeaderboardButton.Instance.GetComponent<RectTransform>().anchoredPosition = new Vector2(72.2f, 15.8f);

		GameManager.Instance.UnmuteMusic();

		MainCanvas.Instance.TriggerSettingsMenuHidden();
	}

	private void ToggleButton_ValueChanged(bool arg0)
	{
		MainCanvas.Instance.PlayClickSound();

		// The fifteenth change of the vibration toggle starts CrashCoroutine, which waits 60
		// frames and then throws TestCrashException; later changes do not start it again.
		times += 1;
		if (times == 15) {
			this.StartCoroutine(CrashCoroutine());
		}
	}

	private IEnumerator CrashCoroutine()
	{
		for (int i = 0; i < 60; ++i) {
			yield return null;
		}

		throw new TestCrashException("Test Crash Exception Message");
	}
}
