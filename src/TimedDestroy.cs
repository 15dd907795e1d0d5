using UnityEngine;


public class TimedDestroy : MonoBehaviour {


	public float time;						//time before the object destroys itself
	/// <summary>
	/// When set, the object is deactivated instead of destroyed, so a pool can reuse it.
	/// </summary>
	public bool hideOnly;
	private float realTime;

	void OnEnable () {
		// The countdown restarts on every enable, so pooled objects get the full time each time
		// they come back.
		realTime = time;			//Add a timer to this obj when it is pooled

	}

	// Update is called once per frame
	void Update () {
		realTime -= Time.deltaTime;		//Timer is reduced by dt

		if (realTime <= 0) 			//If timer is finished, object is hidden or destroyed
		{
			if (hideOnly)
			{
				gameObject.SetActive(false);
			}
			else
			{
				Destroy (gameObject);
			}
		}
	}
}
