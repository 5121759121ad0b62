/*
 * A coroutine that asks Unity once for the advertising-tracking setting, waits about three seconds
 * for the callback, and sends the status and an error marker to Analytics. The marker shows how
 * the request ended: skipped, timed out, or the callback's own error, with null and empty errors
 * replaced by fixed markers.
 */
using System.Collections;
using System.Collections.Generic;
using Selmezo.Main.App;
using UnityEngine;
using UnityEngine.Analytics;

public class SystemAdsSettingsService
{
	private static readonly string Tag = "{" + typeof(SystemAdsSettingsService) + "}";
	private TrackingEnabledStatuses _paramSystemTrackingEnabled;
	private readonly string _systemSettingsERRORcantRecieve = "*CantReceive*";
	private readonly string _systemSettingsERRORinitalValue = "*InitialValue*";
	private readonly string _systemSettingsERRORisEmpty = "*ErrorIsEmpty*";
	private readonly string _systemSettingsERRORisNull = "*ErrorIsNull*";
	private readonly string _systemSettingsERRORRnoCallBack = "*NoCallBack*";
	private readonly string _systemSettingsERRORRtimeExceed = "*TimeExceed*";

	public bool IsWorking { get; private set; }
    public TrackingEnabledStatuses ParamSystemTrackingEnabled => _paramSystemTrackingEnabled;
	
	internal IEnumerator GetSystemAdsSettings()
	{
		string _systemSettingsERROR = _systemSettingsERRORinitalValue;

		// Requests only when no status has arrived yet, no request is running, and the app is
		// active. Otherwise the marker becomes CantReceive and the wait loop is skipped.
		if (_paramSystemTrackingEnabled == default(TrackingEnabledStatuses) && !IsWorking && MyApp.IsActive)
		{
			IsWorking = true;
			Debug.Log(Tag+ " SystemSettingsRecieving");
			_systemSettingsERROR = _systemSettingsERRORRnoCallBack;

			// The call returns false on platforms that do not support it, which clears IsWorking
			// and ends the wait at once.
			IsWorking = Application.RequestAdvertisingIdentifierAsync(
				(advertisingId, trackingEnabled, error) =>
				{
					Debug.Log(Tag + " advertisingId " + advertisingId + " " +  trackingEnabled + " " + error);
                    _systemSettingsERROR = error;
					IsWorking = false;
					_paramSystemTrackingEnabled = trackingEnabled ? TrackingEnabledStatuses.enabled: TrackingEnabledStatuses.disabled;
                });
        }
        else
        {
            _systemSettingsERROR = _systemSettingsERRORcantRecieve;
        }	

		float startTime = Time.time;
        // Polls once a second. For example, checks at about 1, 2 and 3 s still wait, and at about
        // 4 s more than 3 s have passed, so TimeExceed is set and the loop exits.
        while (IsWorking && _systemSettingsERROR == _systemSettingsERRORRnoCallBack && _paramSystemTrackingEnabled == default(TrackingEnabledStatuses))
        {
            Debug.Log(Tag + " Recieving system settings...");
            yield return new WaitForSeconds(1);

            if (IsWorking && _systemSettingsERROR == _systemSettingsERRORRnoCallBack
                && _paramSystemTrackingEnabled == default(TrackingEnabledStatuses)
                && Time.time - startTime > 3f)
            {
                _systemSettingsERROR = _systemSettingsERRORRtimeExceed;
            }
        }

        IsWorking = false;

		if (_systemSettingsERROR == null)
			_systemSettingsERROR = _systemSettingsERRORisNull;
		else if (_systemSettingsERROR == string.Empty)
            _systemSettingsERROR = _systemSettingsERRORisEmpty;

        Debug.Log(Tag + " SystemSettingsRecieved: " + _paramSystemTrackingEnabled +"; _systemSettingsERROR: " + _systemSettingsERROR);
        Analytics.CustomEvent(Tag,
			new Dictionary<string, object>
			{
				{"SystemEnabled", _paramSystemTrackingEnabled},
				{"SystemError", _systemSettingsERROR}
			});
	}
}
