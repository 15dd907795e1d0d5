/*
 * Gives a rigidbody a random launch in Start, optionally detaching it from its parent first so it
 * moves on its own in world space.
 */
using UnityEngine;
public class randomVelOnEnable : MonoBehaviour {
    public bool unparent = true;
    public bool veryForward;
    public bool rightNotForward;
    public int howMuch = 3;
    // Start is called before the first frame update
    void Start() {
        if (unparent)
        {
            transform.parent = null;
        }
        if (veryForward)
        {
            // A unit right or forward vector is added to a random point in the unit sphere, so the
            // push always leans that way. With howMuch 3 the speed reaches up to 2·3·3.5 = 21.
            if (rightNotForward)
            {
                GetComponent<Rigidbody>().velocity = (Random.insideUnitSphere + transform.right) * howMuch * 3.5f;
            }
            else
            {
                GetComponent<Rigidbody>().velocity = (Random.insideUnitSphere + transform.forward) * howMuch * 3.5f;
            }
        }
        else
        {
            GetComponent<Rigidbody>().velocity = Random.insideUnitSphere * howMuch;
        }
        GetComponent<Rigidbody>().angularVelocity = Random.insideUnitSphere * howMuch * 10;
    }
}
