using UnityEngine;


/// <summary>
/// Only one of this component may exist on a GameObject.
/// </summary>
[DisallowMultipleComponent]
public class SteamManager : MonoBehaviour
{
}
