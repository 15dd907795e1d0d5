/*
 * Spawns one pooled weapon at this point, then destroys itself. The weapon-cheat option can force
 * melee (1) or ranged (2), flip a coin (3) or invert the setting (4). The choice among pool
 * weapons then depends on the player's total snowflakes, with the rarest choice available only at
 * high counts.
 */
using UnityEngine;

public class weaponSpawnPoint : MonoBehaviour
{
	public bool mele;

	private void Start()
	{
		// Other cheat values keep the inspector setting.
		if (optionsMenu.cWeaponCheat == 1)
		{
			mele = true;
		}
		if (optionsMenu.cWeaponCheat == 2)
		{
			mele = false;
		}
		if (optionsMenu.cWeaponCheat == 3)
		{
			if (Random.Range(0, 2) == 0)
			{
				mele = true;
			}
			else
			{
				mele = false;
			}
		}
		if (optionsMenu.cWeaponCheat == 4)
		{
			mele = !mele;
		}
		if (mele)
		{
			// The integer Random.Range excludes its upper bound, so this is a coin flip, and a win
			// lets index 3 be drawn.
			int rareRoll = Random.Range(0, 2);
			int weaponIndex = (rareRoll != 1) ? Random.Range(0, 3) : Random.Range(0, 4);
			// Below 6 snowflakes only indexes 0 and 1 are possible, and below 45 only 0 to 2,
			// overriding the roll.
			if (snowflakeManager.totalSnowflakes < 6)
			{
				weaponIndex = Random.Range(0, 2);
			}
			else if (snowflakeManager.totalSnowflakes < 45)
			{
				weaponIndex = Random.Range(0, 3);
			}
			switch (weaponIndex)
			{
			case 0:
				// Melee choices map to pool slots 1, 3, 6 and 7.
				poolMaster.weapons[1].Spawn(transform.position, transform.rotation);
				break;
			case 1:
				poolMaster.weapons[3].Spawn(transform.position, transform.rotation);
				break;
			case 2:
				poolMaster.weapons[6].Spawn(transform.position, transform.rotation);
				break;
			case 3:
				poolMaster.weapons[7].Spawn(transform.position, transform.rotation);
				break;
			}
		}
		else
		{
			int rareRoll = Random.Range(0, 2);
			int weaponIndex = (rareRoll != 1) ? Random.Range(0, 3) : Random.Range(0, 4);
			// Ranged weapons need more snowflakes: 21 to allow index 2, and 66 before index 3 can
			// appear.
			if (snowflakeManager.totalSnowflakes < 21)
			{
				weaponIndex = Random.Range(0, 2);
			}
			else if (snowflakeManager.totalSnowflakes < 66)
			{
				weaponIndex = Random.Range(0, 3);
			}
			switch (weaponIndex)
			{
			case 0:
				// Ranged choices map to pool slots 0, 2, 4 and 5.
				poolMaster.weapons[0].Spawn(transform.position, transform.rotation);
				break;
			case 1:
				poolMaster.weapons[2].Spawn(transform.position, transform.rotation);
				break;
			case 2:
				poolMaster.weapons[4].Spawn(transform.position, transform.rotation);
				break;
			case 3:
				poolMaster.weapons[5].Spawn(transform.position, transform.rotation);
				break;
			}
		}
		// The spawn point is used only once.
		Destroy(gameObject);
	}
}
