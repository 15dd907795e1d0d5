using UnityEngine;

public class combineChildren : MonoBehaviour {

	// Use this for initialization
	void Start () {
		MeshFilter[] meshFilters = GetComponentsInChildren<MeshFilter>();
		CombineInstance[] combine = new CombineInstance[meshFilters.Length];
		
		int i = 0;
		while (i < meshFilters.Length) {
			// Each child mesh is baked with its world matrix. The result sits on this object's
			// filter, so this object should have an identity transform, or the merged mesh is
			// offset.
			combine[i].mesh = meshFilters[i].sharedMesh;
			combine[i].transform = meshFilters[i].transform.localToWorldMatrix;
			meshFilters[i].gameObject.GetComponent<MeshRenderer>().enabled = false;
			i++;
		}
		transform.gameObject.AddComponent<MeshFilter>().mesh = new Mesh();
		// Merges into one submesh in world space, without lightmap data. Child renderers were
		// disabled above, so only the merged mesh draws.
		transform.GetComponent<MeshFilter>().mesh.CombineMeshes(combine, true, true, false);
	}
	
}
