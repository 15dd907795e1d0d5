/*
 * Passes every collision this particle system reports against another object on to the decal pool,
 * one event at a time.
 */
using System.Collections.Generic;
using UnityEngine;

public class splatOnColission : MonoBehaviour
{
	private ParticleSystem myParticles;

	private List<ParticleCollisionEvent> collisionEvents;

	private void Start()
	{
		myParticles = GetComponent<ParticleSystem>();
		// The list is reused on each collision to avoid new allocations.
		collisionEvents = new List<ParticleCollisionEvent>();
	}

	private void OnParticleCollision(GameObject other)
	{
		int eventCount = myParticles.GetCollisionEvents(other, collisionEvents);
		for (int i = 0; i < eventCount; i++)
		{
			ParticleDecalPools.ParticleHit(collisionEvents[i]);
		}
	}
}
