/*
 * Moves an Image's alpha toward 1 while fadeIn is set, or toward 0 otherwise, at half a unit per
 * unscaled second. A full fade takes about two seconds and still runs when time scale is zero.
 */
using UnityEngine;
using UnityEngine.UI;

public class fade : MonoBehaviour {

    Image myImage;

    public bool fadeIn;

	// Use this for initialization
	void Start () {
        myImage = GetComponent<Image>();
	}
	
	// Update is called once per frame
	void Update () {
        if (fadeIn)
        {
            if (myImage.color.a < 1f)
            {
                myImage.color += new Color(0, 0, 0, Time.unscaledDeltaTime/2f);
            }
        }
        if (!fadeIn)
        {
            if (myImage.color.a > 0f)
            {
                myImage.color -= new Color(0, 0, 0, Time.unscaledDeltaTime/ 2f);
            }
        }
	}
}
