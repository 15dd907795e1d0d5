/*
 * Bobs the object up and down on a sine wave around its starting height and spins it about its up
 * axis, with speeds varied by up to ten percent per object.
 */
using UnityEngine;

public class sinBob : MonoBehaviour
{
	public float amount;

	public float speed = 1f;

	public float spinSpeed;

	private float startPos;

	private float waveslice;

	private float timer;

	private void Start()
	{
		speed *= Random.Range(0.9f, 1.1f);
		spinSpeed *= Random.Range(0.9f, 1.1f);
		startPos = transform.localPosition.y;
		Mesh mesh = GetComponent<MeshFilter>().mesh;
		// The huge bounds keep the mesh from being culled as it moves.
		mesh.bounds = new Bounds(transform.position, Vector3.one * int.MaxValue);
		GetComponent<MeshFilter>().mesh = mesh;
	}

	private void Update()
	{
		// The sine is taken before the timer advances, so it lags one frame.
		waveslice = Mathf.Sin(timer);
		timer += Time.deltaTime * speed;
		// Wrapping at 2π keeps the timer small without changing the wave.
		if (timer > Mathf.PI * 2f)
		{
			timer -= Mathf.PI * 2f;
		}
		transform.localPosition = new Vector3(transform.localPosition.x, startPos + waveslice * amount, transform.localPosition.z);
		transform.localRotation *= Quaternion.AngleAxis(spinSpeed * Time.deltaTime, Vector3.up);
	}
}
