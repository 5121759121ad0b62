namespace Selmezo.GameLayer
{
	using UnityEngine;

	/// <summary>
	/// The game's root. MyApp starts it once the app is up.
	/// </summary>
	public class MainGame : MonoBehaviour
	{
		private static readonly string Tag = "{" + typeof(MainGame) + "}";

		public void StartGame()
		{
			Debug.Log(Tag + " StartGame");
			gameObject.SetActive(true);
		}
	}
}
