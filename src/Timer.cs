/*
 * Blocks input for secondsToBlockInput seconds after ResetTimer. Only the start time is saved, as
 * a string in PlayerPrefs, and the end time, time left and blocked state are all derived from it.
 * Pausing the app while blocked schedules a local notification for the remaining whole seconds,
 * and resuming cancels notifications.
 */
using UnityEngine;
using System;


public class Timer : MonoBehaviour 
{
	const string timerSaverKey_Start = "BlockStartTime";

	public float secondsToBlockInput = 180;

	/// <summary>
	/// DateTime.MinValue means no block: its end lies far in the past, so isBlocked is false.
	/// </summary>
	DateTime blockStartDate = DateTime.MinValue;

	public DateTime blockEndDate
	{
		get
		{
			return blockStartDate.AddSeconds(secondsToBlockInput);
		}
	}

	public TimeSpan blockTimeLeft
	{
		get
		{
			return blockEndDate - DateTime.Now;
		}
	}

	int scheduleNotificationTimer
	{
		get
		{
			// Rounds up so that a fractional remainder still waits; for example, 12.3 s left
			// schedules 13 s.
			return Mathf.CeilToInt((float)blockTimeLeft.TotalSeconds);
		}
	}

	public bool isBlocked
	{
		get
		{
			return blockTimeLeft.TotalSeconds > 0;
		}
	}

	public static Timer Instance { get; private set; }

	#region Setup
	void OnEnable()
	{
		Instance = this;

		if (!DateTime.TryParse(PlayerPrefs.GetString(timerSaverKey_Start), out blockStartDate))
		{
			blockStartDate = DateTime.MinValue;
		}

		LocalNotificationManager.ClearAllNotifications();
	}

	void OnApplicationPause(bool pause)
	{
		DebugLogger.LogDebug("Applicaiton On Pause : " + pause, this);

		if (pause)
		{
			if (isBlocked)
			{
				LocalNotificationManager.ScheduleNotificationForTimerEneded(scheduleNotificationTimer);
			}
		}
		else
		{
			LocalNotificationManager.CancelAllNotifications();
		}
	}
	#endregion

	#region Setup Functions
	public void ResetTimer()
	{
		blockStartDate = DateTime.Now;
		SaveStartAndEndDate();
	}

	public void ClearTimer()
	{
		blockStartDate = DateTime.MinValue;
		SaveStartAndEndDate();
		LocalNotificationManager.CancelAllNotifications();
	}

	void SaveStartAndEndDate()
	{
		PlayerPrefs.SetString(timerSaverKey_Start, blockStartDate.ToString());
	}
	#endregion
}
