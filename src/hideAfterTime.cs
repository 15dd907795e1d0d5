/*
 * Hides itself on Start. After each activation it counts down 0.66 s, then hides and re-arms the
 * timer. Meanwhile it faces the main camera with y zeroed, so it only turns about the vertical
 * axis.
 */
using UnityEngine;

public class hideAfterTime : MonoBehaviour {

    float time = 0.66f;

    Transform cam;

	// Use this for initialization
	void Start () {
        cam = GameObject.Find("Main Camera").transform;
        gameObject.SetActive(false);
	}
	
	// Update is called once per frame
	void Update () {
        time -= Time.deltaTime;
        if(time < 0)
        {
            gameObject.SetActive(false);
            time = 0.66f;
        }
        Vector3 toCamera = cam.position - transform.position;
        toCamera.y = 0;
        transform.forward = toCamera;
	}
}
