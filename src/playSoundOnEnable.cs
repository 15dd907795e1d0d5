using UnityEngine;
/// <summary>
/// Replays this object's sound each time it is enabled.
/// </summary>
public class playSoundOnEnable : MonoBehaviour {
    AudioSource mySound;
    // Awake is called when the script instance is being loaded.
    void Awake() {
        mySound = GetComponent<AudioSource>();
    }
    void OnEnable() {
        mySound.Play();
    }
}
