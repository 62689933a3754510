/*
 * Holds per-notification settings and works out when local notifications should fire.
 * SetupNotifications first clears the stored notification ids and count, then runs the subscribe
 * steps, and only logs an exception it catches when debugging is enabled. Times are taken from
 * GameSettings.NOTIFICATIONS by notification name: CalculateLightningNotificationDate derives a
 * date from the lightning weapon's missing ammo, and AdjustTime moves a date into that
 * notification's allowed hours.
 */
using UnityEngine;
using System;

public class LocalNotificationProperty
{
	public string name;
	public bool repeat;
	public int delay;
	public int[] showTime;
	
	/// <summary>
	/// strShowTime must be "start-end" in hours, so "8-22" gives showTime {8, 22}; a string without
	/// '-' makes Split return one element and reading index 1 throws.
	/// </summary>
	public LocalNotificationProperty (string name, bool repeat = false, int delay = 0, string strShowTime = "8-22")
	{
		this.name = name;
		this.repeat = repeat;
		this.delay = delay;
		this.showTime = new int[2];
		this.showTime[0] = Convert.ToInt32(strShowTime.Split ('-')[0]);
		this.showTime[1] = Convert.ToInt32(strShowTime.Split ('-')[1]);
	}
}

public class LocalNotificationsController
{
	const int REPEATING_TIMES = 10;

	public LocalNotificationsController ()
	{}

	public static void SetupNotifications()
	{
		try{
			UnsubcribeFromNotifications();
			SubcribeToLightning();
			SubcribeToDays();
		}
		catch(Exception e)
		{
		    if (GameManager.DEBUG_ENABLED)
				Debug.Log ("Error setting local notifications" + e);
		}
	}
	
	public static void SubcribeToLightning()
	{
	}
	
	//Calculates the date when the lightning gets to full charge.
	private static DateTime CalculateLightningNotificationDate()
	{
		WeaponLightning lightningWeapon = UnityEngine.Object.FindObjectOfType(typeof(WeaponLightning)) as WeaponLightning;
		float ammoMissing = lightningWeapon.m_base_ammo - PlayerData.m_lightningAmmo;
		// Each missing ammo unit costs m_recharge_duration / 100 minutes; with m_base_ammo 100, 40
		// ammo left and a duration of 5, that is 60 * 5 / 100 = 3 minutes.
		DateTime dateTime = DateTime.Now.AddMinutes(ammoMissing * lightningWeapon.m_recharge_duration/ 100f);
		
		// A delay of -1 skips the recharge date and fires one minute from now.
		if(GameSettings.NOTIFICATIONS["lightning"].delay == -1) //tuto
			return DateTime.Now.AddMinutes(1);
		
		// The cast truncates toward zero, so 3 minutes gives 0 hours, and a delay of 2 then pushes
		// the date to two hours from now; delay acts as a minimum wait in hours.
		int extraHours = (int)dateTime.Subtract(DateTime.Now).TotalHours;
		
		if(extraHours < GameSettings.NOTIFICATIONS["lightning"].delay)
			return DateTime.Now.AddHours(GameSettings.NOTIFICATIONS["lightning"].delay);
		
		return dateTime;
	}
	
	
	public static void SubcribeToDays()
	{
	}
	
	public static void UnsubcribeFromNotifications()
	{
		if(GameManager.DEBUG_ENABLED)
			Debug.Log("NotificationsController :: Removing all notification");

		foreach(int id in PlayerData.m_localNotificationsIds){
		}
		
		// The id list and the count are reset together so they stay in step.
		PlayerData.m_localNotificationsIds.Clear();
		PlayerData.m_localNotificationsCount = 0;
	}

	public static DateTime AdjustTime(string name, DateTime selectedTime)
	{
		DateTime notificationDate = new DateTime();
		notificationDate = selectedTime;
		try{
			//Check that the notification is on the correct time
			while(notificationDate.TimeOfDay.Hours < GameSettings.NOTIFICATIONS[name].showTime[0]
			      || notificationDate.TimeOfDay.Hours > GameSettings.NOTIFICATIONS[name].showTime[1]){
				notificationDate = notificationDate.AddHours(1);
			}
		}
		catch(Exception e){
		   if (GameManager.DEBUG_ENABLED)
				Debug.Log("Error setting local notifications time " + e);
			return selectedTime;
		}
		return notificationDate;
	}
}
