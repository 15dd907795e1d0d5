using UnityEngine;

public class timeManager : MonoBehaviour
{
	/// <summary>
	/// Sets the time scale and keeps the physics step in proportion.
	/// </summary>
	public static void ChangeGameSpeed(float newSpeed)
	{
		Time.timeScale = newSpeed;
		// A speed of 0.5 gives a step of 1/120 s, keeping sixty physics steps per second of game
		// time.
		Time.fixedDeltaTime = newSpeed / 60f;
	}
}
