using UnityEngine;
/// <summary>
/// Replays the first child's particles each time this object is enabled, such as on pool spawn.
/// </summary>
public class playParticleOnEnable : MonoBehaviour {
    ParticleSystem myParticle;
    // Awake is called when the script instance is being loaded.
    void Awake() {
        myParticle = transform.GetChild(0).GetComponent<ParticleSystem>();
    }

    void OnEnable() {
        myParticle.Play(true);
    }
}
