using UnityEngine;
/// <summary>
/// Ring buffer of pre-created objects reused in order instead of instantiating at runtime.
/// </summary>
public class objectPooler : MonoBehaviour {
    /// <summary>
    /// -1 means no per-frame spawn limit.
    /// </summary>
    public int maxPerFrame = -1;
    public int poolSize;
    public bool isParticle;
    int spawnedThisFrame;
    public GameObject pooledObj;
    Transform[] myObjs;
    int currentIndex;
    bool allocated = false;

    // Awake is called when the script instance is being loaded.
    void Awake() {
        if (!allocated)
        {
            myObjs = new Transform[poolSize];
            allocated = true;
        }
        // Every pooled copy is a child of this object and starts inactive.
        for (int i = 0; i < poolSize; i++)
        {
            myObjs[i] = Instantiate(pooledObj, transform.position, Quaternion.identity, transform).transform;
            myObjs[i].gameObject.SetActive(false);
        }
    }

    private void Update() {
        spawnedThisFrame = 0;
    }

    public GameObject GetNext() {
        return myObjs[currentIndex].gameObject;
    }

    public GameObject Spawn(Vector3 pos, Quaternion rot = new Quaternion()) {
        // Particle pools return null when particles are disabled, so callers must handle null.
        if (isParticle && !optionsMenu.particles)
        {
            return null;
        }
        if (maxPerFrame == -1 || spawnedThisFrame < maxPerFrame)
        {
            GameObject result = SpawnLocal(pos, rot);
            spawnedThisFrame += 1;
            return result;
        }
        return null;
    }

    /// <summary>
    /// The default rotation is all zeros, not identity.
    /// </summary>
    GameObject SpawnLocal(Vector3 pos, Quaternion rot = new Quaternion()) {
        myObjs[currentIndex].position = pos;
        myObjs[currentIndex].rotation = rot;

        GameObject result = myObjs[currentIndex].gameObject;

        currentIndex += 1;
        if (currentIndex >= poolSize)
        {
            currentIndex = 0;
        }
        // If the next slot is still active the pool is too small; that object is deactivated early
        // so the following spawn can reuse it. This one is shown after, so a pool of one restarts
        // its object instead of hiding it.
        if (myObjs[currentIndex].gameObject.activeSelf)
        {
            myObjs[currentIndex].gameObject.SetActive(false);// and then kill it instead!
            Debug.Log("OVERFLOW! (" + name + ")");
        }

        result.SetActive(true);

        return result;
    }
}
