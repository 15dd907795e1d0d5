/*
 * A card that pops in at a random tilt with a random sprite, grows past full size and then settles
 * back to normal size.
 */
using UnityEngine;
using UnityEngine.UI;

public class popup : MonoBehaviour
{
	public Sprite[] cards;

	private bool growing = true;

	private Vector3 bigSize = Vector3.one * 1.5f;

	private Vector3 normalSize = Vector3.one;

	private void Start()
	{
		transform.rotation = Quaternion.AngleAxis(Random.Range(-25f, 25f), Vector3.forward);
		transform.localScale = Vector3.zero;
		GetComponent<Image>().overrideSprite = cards[Random.Range(0, cards.Length)];
	}

	private void Update()
	{
		if (growing)
		{
			// Growth stops at a y scale of 1.25, since an ease toward 1.5 would never quite reach
			// it.
			if (transform.localScale.y < bigSize.y - 0.25f)
			{
				// Unscaled time keeps the animation running when the game is paused or slowed.
				transform.localScale = Vector3.Lerp(transform.localScale, bigSize, Time.unscaledDeltaTime * 5f);
			}
			else
			{
				growing = false;
			}
		}
		if (!growing)
		{
			transform.localScale = Vector3.Lerp(transform.localScale, normalSize, Time.unscaledDeltaTime * 5f);
		}
	}
}
