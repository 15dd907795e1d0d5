/*
 * Reports an achievement, named by its number as text, to Steam only while Steam started.
 */
using UnityEngine;
using Steamworks;

public class SteamInterface : MonoBehaviour
{
	public static void UnlockAchievement(int achievement)
	{
		if (SteamManager.Initialized)
		{
			SteamUserStats.SetAchievement(achievement.ToString());
			SteamUserStats.StoreStats();
		}
	}
}
