/*
 * Keeps the player's progress as static data: four flags for each of 21 levels, and 19 unlocks,
 * each with display text and a cost in snowflakes. LoadSnowflakeData rebuilds the unlock table,
 * then reads the flags from a text file one bool per line, in the same order SaveSnowflakeData
 * writes them. A missing file is created first by saving. The snowflake total is the count of set
 * level flags and is recomputed before saves and level checks. Saving grants each unlock whose
 * cost the total has reached. LoadSnowflakeData must run before any save, since unlocks stays null
 * until it does.
 */
using UnityEngine;
using System.IO;

public class snowflakeManager : MonoBehaviour
{

	public struct LevelSnowflakes
	{
		public bool complete;
		public bool time;
		public bool melee;
		public bool guns;
	}

	public struct unlock
	{
		public bool unlocked;
		public string info;
		public int cost;
	}


	/// <summary>
	/// 21 levels with four flags each give at most 84 snowflakes, the cost of the last unlock.
	/// </summary>
	public static LevelSnowflakes[] FlakeData = new LevelSnowflakes[21];

	public static unlock[] unlocks;
	public static int totalSnowflakes;


	public static void LoadSnowflakeData()
	{
		//Initialise
		unlocks = new unlock[19];

		unlocks[0].info = "LEVELS UNLOCKED!\n4, 5, 6";
		unlocks[0].cost = 3;
		unlocks[1].info = "NEW WEAPON!\nWRENCH";
		unlocks[1].cost = 6;
		unlocks[2].info = "LEVELS UNLOCKED!\n7, 8, 9";
		unlocks[2].cost = 9;
		unlocks[3].info = "CHEAT UNLOCKED!\nSLOWMO";
		unlocks[3].cost = 12;
		unlocks[4].info = "LEVELS UNLOCKED!\n10, 11, 12";
		unlocks[4].cost = 15;
		unlocks[5].info = "CHEAT UNLOCKED!\nMELEE ONLY";
		unlocks[5].cost = 18;
		unlocks[6].info = "NEW WEAPON!\nTOMMY GUN";
		unlocks[6].cost = 21;
		unlocks[7].info = "LEVELS UNLOCKED!\n13, 14, 15";
		unlocks[7].cost = 24;
		unlocks[8].info = "CHEAT UNLOCKED!\nFAST...MO";
		unlocks[8].cost = 30;
		unlocks[9].info = "LEVELS UNLOCKED!\n16, 17, 18";
		unlocks[9].cost = 35;
		unlocks[10].info = "CHEAT UNLOCKED!!\nREVERSED";
		unlocks[10].cost = 40;
		unlocks[11].info = "NEW WEAPON!\nKATANA";
		unlocks[11].cost = 45;
		unlocks[12].info = "CHEAT UNLOCKED!\nMARK PAN";
		unlocks[12].cost = 50;
		unlocks[13].info = "LEVELS UNLOCKED!\n19, 20, 21";
		unlocks[13].cost = 54;
		unlocks[14].info = "CHEAT UNLOCKED!\nGUNS ONLY";
		unlocks[14].cost = 60;
        unlocks[15].info = "NEW WEAPON!\nSILENCED PISTOL";
        unlocks[15].cost = 66;
        unlocks[16].info = "CHEAT UNLOCKED!\nMEGACOLD";
        unlocks[16].cost = 72;
		unlocks[17].info = "CHEAT UNLOCKED!\nRANDOM";
		unlocks[17].cost = 80;
		unlocks[18].info = "CHEAT UNLOCKED!\nMIRROR MODE";
		unlocks[18].cost = 84;

        // On a first run this writes the current flags, normally all false, so the read below
        // always finds a file.
        if (!File.Exists("gameprogress.avarice")) 
		{
			SaveSnowflakeData();
		}

		StreamReader sr = new StreamReader("gameprogress.avarice", true);
		for (int i =0; i < FlakeData.Length; i++)
		{
			// Past the end of a short file, ReadLine returns null, TryParse fails and sets the
			// flag to false, so missing lines count as not earned.
			bool.TryParse(sr.ReadLine(), out FlakeData[i].complete);
			bool.TryParse(sr.ReadLine(), out FlakeData[i].time);
			bool.TryParse(sr.ReadLine(), out FlakeData[i].melee);
			bool.TryParse(sr.ReadLine(), out FlakeData[i].guns);
		}
		for (int i=0;i<unlocks.Length; i++)
		{
			bool.TryParse(sr.ReadLine(), out unlocks[i].unlocked);
		}


		sr.Close();
		TallySnowflakes();
	}




	public static void SaveSnowflakeData()
	{
		
		TallySnowflakes();
		//Check unlocks
		for (int i=0; i < unlocks.Length; i++)
		{
			// An unlock is granted at most once; for example, a total going from 8 to 9 grants
			// entry 2, which costs 9.
			if (!unlocks[i].unlocked  && unlocks[i].cost <= totalSnowflakes)
			{
				unlocks[i].unlocked = true;
				musicPlayer.instance.ShowUnlock(unlocks[i].info);
				SteamInterface.UnlockAchievement(i);
			}
		}

		//Save
		File.WriteAllText("gameprogress.avarice", string.Empty);
		// The file was just emptied, so appending leaves only this save; bools are written as True
		// or False, which bool.TryParse reads back.
		StreamWriter sw = new StreamWriter("gameprogress.avarice", true);
				for (int i =0; i < FlakeData.Length; i++)
				{

					sw.WriteLine(FlakeData[i].complete);
					sw.WriteLine(FlakeData[i].time);
					sw.WriteLine(FlakeData[i].melee);
					sw.WriteLine(FlakeData[i].guns);
				}
				for (int i=0;i<unlocks.Length; i++)
				{
					sw.WriteLine(unlocks[i].unlocked);
				}


				sw.Close();

		
	}


	public static void ResetAll()
	{
		for (int i =0; i < FlakeData.Length; i++)
		{
			FlakeData[i].complete = false;
			FlakeData[i].time = false;
			FlakeData[i].melee = false;
			FlakeData[i].guns = false;
		}
		for (int i=0;i<unlocks.Length; i++)
		{
			unlocks[i].unlocked = false;
		}
			// Saving re-tallies to zero and grants nothing, and loading then rebuilds the unlock
			// table from the cleared file.
			SaveSnowflakeData();
			LoadSnowflakeData();
	}


	private static void TallySnowflakes()
	{
		totalSnowflakes = 0;
		for (int i =0; i < FlakeData.Length; i++)
		{
			if (FlakeData[i].complete)
			{
				totalSnowflakes++;
			}
			if (FlakeData[i].time)
			{
				totalSnowflakes++;
			}
			if (FlakeData[i].melee)
			{
				totalSnowflakes++;
			}
			if (FlakeData[i].guns)
			{
				totalSnowflakes++;
			}
		}
	}

	public static bool IsLevelUnlocked(int Level)
	{
		TallySnowflakes();
		int lastLevelWeCanPlay;
		// The thresholds equal the costs of the level unlock entries; for example, a total of 20
		// gives 12, so level 13 is locked, and below 3 only the first three levels are open.
		if (totalSnowflakes >= 54) { lastLevelWeCanPlay = 99; } else if (totalSnowflakes >= 35) { lastLevelWeCanPlay = 18; } else if (totalSnowflakes >= 24) { lastLevelWeCanPlay = 15; } else if (totalSnowflakes >= 15) { lastLevelWeCanPlay = 12; } else if (totalSnowflakes >= 9) { lastLevelWeCanPlay = 9; } else if (totalSnowflakes >= 3) { lastLevelWeCanPlay = 6; } else { lastLevelWeCanPlay = 3; }

		
		if (Level <= lastLevelWeCanPlay)
		{
			return true;
		}
		
		return false;
	}

	public static int HowManyTillNextLevel()
	{
		// Returns the snowflakes still needed for the next group of levels, or -1 once level 19 is
		// open. For example, with a total of 20, levels 19, 16 and 13 are locked and level 10 is
		// open, so this returns 24 − 20 = 4.
		if (snowflakeManager.IsLevelUnlocked(19))
		{
			return -1;
		}
		else if (snowflakeManager.IsLevelUnlocked(16))
		{
			return 54 - totalSnowflakes;
		}
		else if (snowflakeManager.IsLevelUnlocked(13))
		{
			return 35 - totalSnowflakes;
		}
		else if (snowflakeManager.IsLevelUnlocked(10))
		{
			return 24 - totalSnowflakes;
		}
		else if (snowflakeManager.IsLevelUnlocked(7))
		{
			return 15 - totalSnowflakes;
		}
		else if (snowflakeManager.IsLevelUnlocked(4))
		{
			return 9 - totalSnowflakes;
		}
		return 3 - totalSnowflakes;
	}
}
