/*
 * A lamp that switches its light source off beyond a set distance from the main camera, rechecked
 * at random short intervals, and can be turned permanently off.
 */
using UnityEngine;

public class light : MonoBehaviour
{
	public bool on = true;

	public Light myLight;

	public MeshRenderer myRenderer;

	public bool broken;

	public Material offMat;

	private float timer;

	private Transform player;

	private void Start()
	{
		// About half of all lamps lose shadows.
		if (Random.Range(0, 2) == 0)
		{
			myLight.shadows = LightShadows.None;
		}
		if (!on)
		{
			flip();
		}
		player = GameObject.Find("Main Camera").transform;
	}

	private void FixedUpdate()
	{
		timer -= Time.deltaTime;
		if (timer < 0f)
		{
			// The squared distance of 750 is about 27.4 units.
			if ((player.position - transform.position).sqrMagnitude > 750f)
			{
				myLight.enabled = false;
			}
			else
			{
				myLight.enabled = true;
			}
			// A random delay staggers the checks across lamps.
			timer = Random.Range(0.1f, 0.33f);
		}
	}

	public void flip()
	{
		myLight.gameObject.SetActive(false);
		myRenderer.material = offMat;
	}
}
