/*
 * Eases the object's local position, and optionally its scale, toward fixed targets each frame,
 * and can snap back to the values it had at Awake.
 */
using UnityEngine;

public class lerpToZero : MonoBehaviour
{
	public Vector3 finalOffset;

	public Vector3 finalScale;

	public float speed;

	private Vector3 startOffset;

	private Vector3 startScale;

	public bool alwaysReset;

	private void Awake()
	{
		startOffset = transform.localPosition;
		startScale = transform.localScale;
	}

	private void LateUpdate()
	{
		transform.localPosition = Vector3.Lerp(transform.localPosition, finalOffset, Time.deltaTime * speed);
		// A zero target scale means scale is not animated at all.
		if (finalScale != Vector3.zero)
		{
			transform.localScale = Vector3.Lerp(transform.localScale, finalScale, Time.deltaTime * speed);
		}
	}

	public void Reset()
	{
		// A start position of exactly zero skips the reset unless alwaysReset is set, and then the
		// scale is left alone too.
		if (startOffset != Vector3.zero || alwaysReset)
		{
			transform.localPosition = startOffset;
			transform.localScale = startScale;
		}
	}
}
