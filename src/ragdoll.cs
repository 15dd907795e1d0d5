/*
 * Holds a reference to a ragdoll's root rigidbody.
 */
using UnityEngine;

public class ragdoll : MonoBehaviour
{
	public Rigidbody rootBody;
}
