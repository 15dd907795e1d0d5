/*
 * Moves a pooled bullet by its rigidbody and, each physics step, casts ahead along its velocity so
 * a hit is found before the body passes through it. On enable it first looks for targets already
 * overlapping its start point, then resets hit state and runs collisionCheck. Once collisionCheck
 * finds a hit, it stores the start point and velocity and stops the body. FixedUpdate then slides
 * the bullet onto the hit point over a few steps before it applies damage, effects and force. The
 * object disables itself 0.1 seconds later so the pool can reuse it.
 */
using UnityEngine;
using System.Collections;

public class bulletTracker : MonoBehaviour {

	public bool fromPlayer;
	public bool kill;
	public GameObject deadBody;
	/// <summary>
	/// Mask for the thin ray cast, and for the sphere cast of bullets not fired by the player.
	/// </summary>
	public LayerMask layamask;
	/// <summary>
	/// Mask for the overlap test at spawn.
	/// </summary>
	public LayerMask ignoreSelf;
	/// <summary>
	/// Mask for the sphere cast of player bullets, so their wide cast reaches only what this mask
	/// holds.
	/// </summary>
	public LayerMask enemiesOnly;
	private objectPooler charPool;
	private objectPooler wallPool;
	public int force;
	private Rigidbody myBody;
	private RaycastHit hitInfo;
	private bool finished;
	private AudioSource mySource;
	private float doneAmount;
	private bool collided;
	private Vector3 positionWhenHitDetected;
	private Vector3 finalVel;
	public LayerMask glass;
	private RaycastHit glassHit;
	/// <summary>
	/// Radius of the spawn overlap and of the sphere casts; at zero, every bullet uses only the
	/// thin ray.
	/// </summary>
	public float thickness = 0.01f;

	void Awake ()
	{
		charPool = poolMaster.bloodParticle;
		wallPool = poolMaster.sparks;
	}
	
	void OnEnable () {
		if (!myBody)
		{
			myBody = GetComponent <Rigidbody>();
		}
		
		// Casts skip colliders they start inside, so a target the bullet spawned within is caught
		// here instead.
		Collider[] hitColliders = Physics.OverlapSphere(transform.position, thickness, ignoreSelf);
		foreach(Collider col in hitColliders)
		{
			if (col.GetComponent<healthMessenger>())
			{
				poolMaster.bloodParticle.Spawn(col.ClosestPointOnBounds(transform.position), Quaternion.identity);
				col.GetComponent<healthMessenger>().takeDamage(true, myBody.velocity.normalized);
				if (fromPlayer)
					menuScript.instance.meleeOnly = false;
				// The bullet is disabled at once, and the reset and casts below are skipped.
				gameObject.SetActive(false);
				return;
			}
		}
			
		
		
		// Hit state is reset before the first check, so a hit found by that check is kept and
		// reached on the next physics steps.
		doneAmount = 0;
		collided = false;
		positionWhenHitDetected = Vector3.zero;
		finalVel = Vector3.zero;
		hitInfo = new RaycastHit();
		glassHit = new RaycastHit();
		finished = false;
		collisionCheck(transform.position);
	}
	void FixedUpdate () {
		if (finished)
			return;
		
		if (!collided)
		{
			
			transform.forward = myBody.velocity.normalized;
			collisionCheck(transform.position);
		}
		if (collided)
		{
			// With a fixed step of 0.02 s this adds 0.5 per step, so the bullet reaches the hit
			// point after two steps.
			doneAmount += Time.deltaTime * 25;
			transform.position = Vector3.Lerp(positionWhenHitDetected, hitInfo.point, doneAmount);
			
			if (doneAmount >= 1)
			{
				// The slide spans several steps, so the collider is checked again before it is
				// used.
				if (hitInfo.collider)
				{
					if (hitInfo.collider.gameObject.GetComponent<healthMessenger>())
					{
						//Kill the person we hit.
						hitInfo.collider.gameObject.GetComponent<healthMessenger>().takeDamage(true, finalVel.normalized);
						if (fromPlayer)
							menuScript.instance.meleeOnly = false;
						if (hitInfo.collider.gameObject.GetComponent<healthMessenger>().bleed)
						{
							charPool.Spawn(hitInfo.point, Quaternion.LookRotation(-hitInfo.normal));
						}
						else
						{
							wallPool.Spawn(hitInfo.point, Quaternion.LookRotation(hitInfo.normal));
							if (hitInfo.collider.gameObject.layer == 0)
							{
								// The decal sits 0.02 units out from the surface, facing into it,
								// and only on layer 0.
								ParticleDecalPools.ManualParticleAdd(hitInfo.point + (hitInfo.normal/50f), -hitInfo.normal);
							}
						}
					}
					else
					{
						//Play the bullet hit effect
						if (hitInfo.transform.gameObject.layer == 13)
						{
							charPool.Spawn(hitInfo.point, Quaternion.LookRotation(-hitInfo.normal));
						}
						else
						{
							wallPool.Spawn(hitInfo.point, Quaternion.LookRotation(hitInfo.normal));
							if (hitInfo.collider.gameObject.layer == 0)
							{
								ParticleDecalPools.ManualParticleAdd(hitInfo.point + (hitInfo.normal/50f), -hitInfo.normal);
							}
						}
						
						if (hitInfo.transform.GetComponent<dieOnTriggerEnter>())
						{
							hitInfo.transform.GetComponent<dieOnTriggerEnter>().die(finalVel);
						}
					}
				}
				
				if (hitInfo.rigidbody)
				{
					hitInfo.rigidbody.AddForceAtPosition(finalVel.normalized * force, hitInfo.point);
				}
				// Setting finished stops FixedUpdate from acting again while the coroutine waits.
				finished = true;
				StartCoroutine(delayedDeath());
			}
		}
	}
	
	IEnumerator delayedDeath()
	{
		yield return new WaitForSeconds(0.1f);
		gameObject.SetActive(false);
	}
	
	void collisionCheck(Vector3 startPos)
	{
		if (!collided)
		{
			// Glass is probed three steps ahead and broken without setting collided, so the bullet
			// keeps flying through it.
			Physics.Raycast(startPos, myBody.velocity.normalized, out glassHit, myBody.velocity.magnitude * Time.deltaTime * 3f, glass);
			if (glassHit.collider)
			{
				glassHit.collider.GetComponent<dieOnTriggerEnter>().die(myBody.velocity);
			}
			
			// Player bullets, or any bullet with zero thickness, first try a thin ray against
			// layamask.
			if (fromPlayer || thickness == 0)
				Physics.Raycast(startPos, myBody.velocity.normalized, out hitInfo, myBody.velocity.magnitude * Time.deltaTime * 2f, layamask);
			
			// The sphere cast runs only when the ray found nothing, so a ray hit takes priority.
			if (!hitInfo.collider && thickness != 0)
			{
				if (fromPlayer)
				{
					Physics.SphereCast(startPos, thickness, myBody.velocity.normalized, out hitInfo, myBody.velocity.magnitude * Time.deltaTime * 2f, enemiesOnly);
					
				}
				else
				{
					Physics.SphereCast(startPos, thickness, myBody.velocity.normalized, out hitInfo, myBody.velocity.magnitude * Time.deltaTime * 2f, layamask);
				}
			}
			if (hitInfo.collider)
			{
				positionWhenHitDetected = transform.position;
				collided = true;
				finalVel = myBody.velocity;
				// The body is stopped so that the slide in FixedUpdate alone moves the bullet to
				// the hit point.
				myBody.velocity = Vector3.zero;
			}
		}
	}
}
