using UnityEngine;
using System.Linq;

public class combineChildren : MonoBehaviour {

	// Use this for initialization
	void Start () {
		// This object's own filter, where it has one, takes the merged mesh and is not merged itself.
		MeshFilter[] meshFilters = GetComponentsInChildren<MeshFilter>().Where(f => f.gameObject != gameObject).ToArray();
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
		if (!GetComponent<MeshFilter>())
			gameObject.AddComponent<MeshFilter>();
		transform.GetComponent<MeshFilter>().mesh = new Mesh();
		// Merges into one submesh in world space, without lightmap data. Child renderers were
		// disabled above, so only the merged mesh draws.
		transform.GetComponent<MeshFilter>().mesh.CombineMeshes(combine, true, true, false);
	}
	
}
