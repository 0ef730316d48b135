/*
 * Reports whether the local clock is at or past a fixed calendar day.
 */
using UnityEngine;

public class TimeCheck
{
	internal static bool InActiveTime()
	{
		var time = System.DateTime.Now;
		var limitTime = new System.DateTime(2016, 6, 11);
		return (System.DateTime.Compare(time, limitTime) >= 0);
	}
}
