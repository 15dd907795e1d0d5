using UnityEngine;
using System.Collections;

/// <summary>
/// The player. Only what the other scripts read and set is here; moving, looking, shooting and
/// throwing are not part of this code.
/// </summary>
public class controls : MonoBehaviour
{
    public bool diving;
    public Transform cameraTransform;
    public gun currentGun;
    // Asleep until musicPlayer wakes the player halfway through the fade-in.
    public bool sleeping = true;
    public bool gamepad;
    public float sensitivityX;
    public float sensitivityY;
    public bool canBob;
    public bool screenShakeEnabled;
    public float shakyness;

    damageOnTriggerEnter diveHitbox;
    Vector3 gunHome;

    void Awake()
    {
        foreach (damageOnTriggerEnter hitbox in GetComponents<damageOnTriggerEnter>())
        {
            if (hitbox.dive)
                diveHitbox = hitbox;
        }
        gunHome = currentGun.transform.localPosition;
    }

    void Update()
    {
        // The dive hitbox on the player only hits while diving.
        if (diveHitbox)
            diveHitbox.active = diving;
    }

    /// <summary>
    /// Knocks the held weapon back after a melee hit, then eases it home.
    /// </summary>
    public IEnumerator bounceWeapon(bool hardHit)
    {
        currentGun.transform.localPosition = gunHome - Vector3.forward * (hardHit ? 0.3f : 0.15f);
        while ((currentGun.transform.localPosition - gunHome).magnitude > 0.001f)
        {
            currentGun.transform.localPosition = Vector3.Lerp(currentGun.transform.localPosition, gunHome, Time.deltaTime * 15);
            yield return null;
        }
        currentGun.transform.localPosition = gunHome;
    }
}
