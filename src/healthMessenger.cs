/*
 * Relays hits: it plays its own sound's clip when one is set, then passes the kill flag and angle
 * to target, which health.Awake assigns.
 */
using UnityEngine;

public class healthMessenger : MonoBehaviour {

    public health target;
    public AudioSource sound;

    public float damageMutliplier = 1;
    public bool bleed = true;

    public void takeDamage(bool kill, Vector3 angle)
    {
        if (sound)
        {
            sound.PlayOneShot(sound.clip);
        }
        target.takeDamage(kill, angle);
    }
}
