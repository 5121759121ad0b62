using UnityEngine;

/// <summary>
/// Base of the scene's single components. Instance is the scene's active T, found once and kept
/// while it lives; it is null when there is none.
/// </summary>
public class Singleton<T> : MonoBehaviour where T : MonoBehaviour
{
	private static T _instance;

	public static T Instance
	{
		get
		{
			if (_instance == null)
				_instance = FindObjectOfType<T>();

			return _instance;
		}
	}
}
