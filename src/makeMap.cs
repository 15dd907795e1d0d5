/*
 * Start and Update are empty, so this component does nothing.
 */
using UnityEngine;

public class makeMap : MonoBehaviour
{
	private void Start()
	{
	}

	private void Update()
	{
	}
}
