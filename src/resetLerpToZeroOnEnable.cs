using UnityEngine;

/// <summary>
/// Restarts the first child's lerpToZero whenever this object is enabled, so a reused pooled object
/// starts fresh.
/// </summary>
public class resetLerpToZeroOnEnable : MonoBehaviour
{
    lerpToZero myLerp;
    // Awake is called when the script instance is being loaded.
    void Awake()
    {
        myLerp = transform.GetChild(0).GetComponent<lerpToZero>();
    }

    void OnEnable() {
        myLerp.Reset();
    }
}
