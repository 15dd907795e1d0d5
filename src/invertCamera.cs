/*
 * When mirror mode is on, flips this camera's image left to right by negating the x axis of its
 * projection matrix, turns its first child half a turn about the up axis, and reverses face
 * culling only while this camera renders.
 */
using UnityEngine;

public class invertCamera : MonoBehaviour
{
	private Camera cam;

	private void Start()
	{
		if (optionsMenu.cMirrorMode)
		{
			cam = GetComponent<Camera>();
			// Scaling x by -1 mirrors the image.
			cam.projectionMatrix = cam.projectionMatrix * Matrix4x4.Scale(new Vector3(-1f, 1f, 1f));
			transform.GetChild(0).localRotation = Quaternion.AngleAxis(180f, Vector3.up);
		}
	}

	private void OnPreRender()
	{
		if (optionsMenu.cMirrorMode)
		{
			GL.invertCulling = true;
		}
	}

	private void OnPostRender()
	{
		if (optionsMenu.cMirrorMode)
		{
			GL.invertCulling = false;
		}
	}
}
