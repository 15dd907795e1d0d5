/*
 * Shows a splash image and video that fade out. The static played flag skips the video on later
 * loads, and the object is destroyed on any key press or after six seconds.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Video;
public class splash : MonoBehaviour {
    VideoPlayer myVideo;
    RawImage myImage;
    public static bool played;
    float timer = 6;
    // Start is called before the first frame update
    void Start() {
        myVideo = GetComponent<VideoPlayer>();
        myImage = GetComponent<RawImage>();
        if (!played)
        {
            myVideo.Play();
        }
    }

    // Update is called once per frame
    void Update() {
        timer -= Time.deltaTime;
        // During the last second the alpha equals the remaining time, so the image fades from 1 to
        // 0.
        if (timer <= 1)
        {
            myImage.color = new Color(myImage.color.r, myImage.color.g, myImage.color.b, timer);
        }
        if (Input.anyKey || timer <= 0)
        {
            played = true;
            Destroy(gameObject);
        }
    }
}
