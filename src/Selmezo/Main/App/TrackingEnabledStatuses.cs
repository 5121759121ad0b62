namespace Selmezo.Main.App
{
	/// <summary>
	/// Whether ad tracking may be used. unknown, the default, means nobody has answered yet.
	/// </summary>
	public enum TrackingEnabledStatuses
	{
		unknown,
		enabled,
		disabled
	}
}
