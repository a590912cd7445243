/*
 * The player's settings kept in PlayerPrefs: sound volume, music volume (both 1 at first) and
 * device vibration (on at first). Start and Save apply the volumes to the audio listener and to
 * the game music.
 */
using UnityEngine;

public class DataStorageSystem : MonoBehaviour
{
    private static DataStorageSystem _instance;

    public static DataStorageSystem Instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = GameObject.Find("DataStorageSystem").GetComponent<DataStorageSystem>();
            }

            return _instance;
        }
    }

    public float VolumeMultiplier
    {
        get { return PlayerPrefs.GetFloat("VolumeMultiplier", 1f); }
        set { PlayerPrefs.SetFloat("VolumeMultiplier", value); }
    }

    public float MusicVolumeMultiplier
    {
        get { return PlayerPrefs.GetFloat("MusicVolumeMultiplier", 1f); }
        set { PlayerPrefs.SetFloat("MusicVolumeMultiplier", value); }
    }

    public bool IsDeviceVibrationEnabled
    {
        get { return PlayerPrefs.GetInt("IsDeviceVibrationEnabled", 1) == 1; }
        set { PlayerPrefs.SetInt("IsDeviceVibrationEnabled", value ? 1 : 0); }
    }

    public void Save()
    {
        PlayerPrefs.Save();
        this.Apply();
    }

    private void Start()
    {
        this.Apply();
    }

    private void Apply()
    {
        AudioListener.volume = this.VolumeMultiplier;
        GameManager.Instance.SetMusicVolumeMultiplier(this.MusicVolumeMultiplier);
    }
}
