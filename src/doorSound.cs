/*
 * Plays a door creak from the hinge's angular speed, checked each physics step. The sound stops
 * below 50 degrees/s. It restarts at a random pitch of 0.8–1 when speed rises by more than 25 over
 * the last step, nothing is playing and the one-second cooldown has run out.
 */
using UnityEngine;

public class doorSound : MonoBehaviour {

    AudioSource mySource;

    HingeJoint joint;

    float lastVel;

    dieOnTriggerEnter myDestruction;

    float soundCooldown;

	// Use this for initialization
	void Start () {
        mySource = GetComponent<AudioSource>();
        joint = GetComponent<HingeJoint>();
	}
	
	void FixedUpdate () {
        if (Mathf.Abs(joint.velocity) < 50)
        {
            mySource.Stop();
        }
        else if (soundCooldown <= 0 && (Mathf.Abs(joint.velocity) - Mathf.Abs(lastVel) > 25) && !mySource.isPlaying)
        {
            mySource.pitch = Random.Range(0.8f, 1f);
            mySource.Play();
            soundCooldown = 1;
        }
        soundCooldown -= Time.deltaTime;
        lastVel = joint.velocity;
	}
}
