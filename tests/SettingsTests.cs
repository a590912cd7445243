/*
 * Checks that the settings screen shows saved volumes and vibration, applies and saves new values,
 * and logs a test crash on the fifteenth vibration toggle.
 */
using System.IO;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class SettingsTests
{
    private static readonly (string, object)[] Saved = { ("MusicVolumeMultiplier", 0.4f), ("VolumeMultiplier", 0.6f), ("IsDeviceVibrationEnabled", 0) };

    [Fact]
    public void SettingsShowSavedValuesAndSaveAppliesNewOnes()
    {
        using var game = new Game(Saved);
        var music = GameManager.Instance.audioSourceComponent;
        Assert.Equal(0.4f, music.volume);
        game.Run("click SettingsButton", "wait 0.5");
        Assert.Equal(0.4f, Commands.Find<Slider>("MusicVolumeSlider").value);
        Assert.Equal(0.6f, Commands.Find<Slider>("SoundVolumeSlider").value);
        Assert.False(Commands.Find<Toggle>("DeviceVibrationToggle").isOn);
        // While settings are open the music is muted and Content/Top is hidden.
        Assert.Equal(0f, music.volume);
        Assert.False(game.Shows("Content/Top"));

        game.Run("slide MusicVolumeSlider 0.8", "slide SoundVolumeSlider 0.3", "toggle DeviceVibrationToggle", "click SaveButton", "wait 0.5");
        // Saving applies the music volume to the game's audio source and the sound volume to
        // AudioListener, then closes the panel.
        Assert.Equal(0.8f, music.volume);
        Assert.Equal(0.3f, AudioListener.volume);
        Assert.True(game.Shows("Content/Top"));
        Assert.False(game.Shows("SaveButton"));
        var saved = File.ReadAllText(Path.Combine(game.DataPath, "PlayerPrefs.txt"));
        Assert.Contains("MusicVolumeMultiplier\t0.8", saved);
        Assert.Contains("VolumeMultiplier\t0.3", saved);
        Assert.Contains("IsDeviceVibrationEnabled\t1", saved);
    }

    [Fact]
    public void FifteenthToggleChangeCrashes()
    {
        using var game = new Game();
        game.Run("click SettingsButton", "wait 0.5");
        // Fourteen toggles log nothing. The fifteenth logs the crash.
        for (int i = 0; i < 14; i++) game.Run("toggle DeviceVibrationToggle");
        game.Run("wait 2");
        Assert.False(game.Logged("TestCrashException"));
        game.Run("toggle DeviceVibrationToggle", "wait 2");
        Assert.True(game.Logged("TestCrashException: Test Crash Exception Message"));
        // Dispose compares this with the logged error count, so the single expected crash does not
        // fail the test.
        game.ExpectedErrors = 1;
    }
}
