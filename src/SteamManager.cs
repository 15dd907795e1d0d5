using UnityEngine;
using Steamworks;


/// <summary>
/// Only one of this component may exist on a GameObject.
/// </summary>
[DisallowMultipleComponent]
public class SteamManager : MonoBehaviour
{
	/// <summary>
	/// Whether the Steam API started; achievements are only reported while it has.
	/// </summary>
	public static bool Initialized;

	void Awake()
	{
		Initialized = SteamAPI.Init();
	}

	void OnDestroy()
	{
		if (Initialized)
		{
			SteamAPI.Shutdown();
			Initialized = false;
		}
	}
}
