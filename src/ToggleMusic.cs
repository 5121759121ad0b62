using Selmezo.Main.App;
using UnityEngine;
using UnityEngine.UI;

public class ToggleMusic : MonoBehaviour
{
	public Toggle MyToggle;
	public AudioSource MyAudioSource;

	/// <summary>
	/// Shows the saved setting, on unless it was saved off, and applies it.
	/// </summary>
	private void OnEnable()
	{
		MyToggle.isOn = PlayerPrefs.GetInt(MySource.MusicKey, 1) == 1;
		MyAudioSource.mute = !MyToggle.isOn;
	}

	/// <summary>
	/// The bool parameter lets this be bound to the Toggle's value-changed event.
	/// </summary>
	public void SwitchMusic(bool newValue)
	{
		PlayerPrefs.SetInt(MySource.MusicKey, newValue ? 1 : 0);
		PlayerPrefs.Save();
		MyAudioSource.mute = !newValue;
	}
}
