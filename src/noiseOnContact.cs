/*
 * Plays the object's own audio clip when it collides, louder for harder impacts, with slightly
 * random pitch.
 */
using UnityEngine;

public class noiseOnContact : MonoBehaviour
{
	private Rigidbody myBody;

	private AudioSource mySource;

	public AudioClip charOverride;

	private AudioClip myClip;

	private bool initialized;

	private void Awake()
	{
		myBody = GetComponent<Rigidbody>();
		mySource = GetComponent<AudioSource>();
		myClip = mySource.clip;
		initialized = true;
	}

	private void OnCollisionEnter(Collision collision)
	{
		// Covers a collision that arrives before Awake has set the source.
		if (!initialized)
		{
			mySource = GetComponent<AudioSource>();
			myClip = mySource.clip;
			initialized = true;
		}
		mySource.pitch = Random.Range(0.9f, 1.1f);
		if (!collision.gameObject.GetComponent<healthMessenger>())
		{
			mySource.spatialBlend = 1f;
			// Volume is (relative speed − 2) / 10, so an impact at 7 units per second plays at
			// 0.5; the call is skipped entirely when the other object has a healthMessenger.
			mySource.PlayOneShot(myClip, (collision.relativeVelocity.magnitude - 2f) / 10f);
		}
	}
}
