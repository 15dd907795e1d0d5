/*
 * Turns its object off on Awake when particles are disabled in the options.
 */
using UnityEngine;

public class particle : MonoBehaviour
{
	private void Awake()
	{
		if (!optionsMenu.particles)
		{
			gameObject.SetActive(false);
		}
	}
}
