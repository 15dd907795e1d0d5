/*
 * After a 2 second unscaled wait, scrolls upward at 100 units per second and fades the music out
 * above a height of 6000.
 */
using UnityEngine;

public class credits : MonoBehaviour {

    float wait = 2;

	void Start ()
    {
    }
	
	void Update ()
    {
        wait -= Time.unscaledDeltaTime;
        if (wait < 0)
            transform.position += Vector3.up * Time.unscaledDeltaTime * 100;

        if (transform.position.y > 6000)
            musicPlayer.instance.FadeOut(0);
    }
}
