/*
 * Calls MyAds.Instance.UpdateUI each time this object is enabled or disabled.
 */
using Selmezo.Main.App;
using UnityEngine;

public class UpdatePrivacyUI : MonoBehaviour
{
	private void OnEnable()
	{
		MyAds.Instance.UpdateUI();
	}

	private void OnDisable()
	{
		MyAds.Instance.UpdateUI();
	}
}
