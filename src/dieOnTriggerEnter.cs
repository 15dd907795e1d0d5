using UnityEngine;

/// <summary>
/// Breakable door. Child 0 is intact; child 1 or child 2 is the broken version shown, chosen by hit
/// side.
/// </summary>
public class dieOnTriggerEnter : MonoBehaviour {
	public bool rightNotForward;
    bool dead;
	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}

    void OnTriggerEnter(Collider other)
    {
        // The player only breaks it while diving; layer 2, Ignore Raycast, never does, nor does
        // a collider without a body, such as a wall.
        if (other.GetComponent<controls>() && !other.GetComponent<controls>().diving)
        {
            return;
        }
        if (other.gameObject.layer == 2 || !other.attachedRigidbody)
        {
            return;
        }
        die(other.attachedRigidbody.velocity);
    }

    public void die(Vector3 direction)
    {
        if (!dead)
        {
            transform.GetChild(0).gameObject.SetActive(false);
            Vector3 facingAxis = transform.forward;
            if (rightNotForward)
            {
                facingAxis = -transform.right;
            }
            // Direction within 90 degrees of the facing axis shows child 1, otherwise child 2.
            if (Mathf.Abs((Vector3.Angle(facingAxis, direction))) > 90)
            {
                transform.GetChild(2).gameObject.SetActive(true);
            }
            else
            {
                transform.GetChild(1).gameObject.SetActive(true);
            }
            if (GetComponent<doorSound>())
            {
                // The creak stops once broken.
                GetComponent<doorSound>().enabled = false;
            }
            dead = true;
        }
    }
}
