/*
 * When started, schedules local notifications from DefaultSettings. Each period is added to a
 * running total; every entry but the last becomes a one-shot notification at that total, and the
 * last repeats with its own period as the interval. Each notification gets its array index as its
 * ID and a random message. Example: periods 259200, four of 604800, then 2592000 give one-shots at
 * 259200, 864000, 1468800, 2073600 and 2678400, then a repeating one at 5270400 every 2592000.
 */
using System;

using UnityEngine;
using UnityEngine.UI;

public class NotificationHandler : MonoBehaviour
{

	void Start()
	{
		AddNotificactions();
	}
		
	void AddNotificactions()
	{
		int totalTime = 0;

		for (int i = 0; i < DefaultSettings.NotificationPeriods.Length; i++)  
		{
			totalTime += DefaultSettings.NotificationPeriods[i];

			//this assumed the last notification is repeating notification
			if (i >= DefaultSettings.NotificationPeriods.Length - 1)
			{
				SetNotificationRepeatingAndroid(i,totalTime,DefaultSettings.NotificationPeriods[i]);
			}
			else
			{
				SetNotificationAndroid(i,totalTime);
			}
		}	
	}

	void SetNotificationAndroid(int id, int time)
	{
		LocalNotification.SendNotification(id,time,DefaultSettings.NotificationTitle,
			DefaultSettings.NotificationMessages[UnityEngine.Random.Range(0, DefaultSettings.NotificationMessages.Length)],
			new Color32(  0, 0, 0, 0),
			true,true, true, "notify_icon_big",LocalNotification.NotificationExecuteMode.Inexact);		
	}

	void SetNotificationRepeatingAndroid(int id, int time, int interval)
	{
		LocalNotification.SendRepeatingNotification(id,time,interval,DefaultSettings.NotificationTitle,
			DefaultSettings.NotificationMessages[UnityEngine.Random.Range(0, DefaultSettings.NotificationMessages.Length)],
			new Color32(  0, 0, 0, 0), 
			true,true, true, "notify_icon_big");
	}

	void ClearNotificationsiOS()
	{
	}
	
	void SetNotificationiOS(int time, bool interval)
	{
	}
}
