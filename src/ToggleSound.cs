using UnityEngine;
using UnityEngine.UI;

public class ToggleSound : MonoBehaviour
{
	public Toggle MyToggle;

	private void OnEnable()
	{
	}

	/// <summary>
	/// The bool parameter lets this be bound to the Toggle's value-changed event.
	/// </summary>
	public void SwitchSound(bool newValue)
	{
	}
}
