/*
 * Shows a pickup weapon's ammo state while it is highlighted. LateUpdate clears hilighted every
 * frame, so it stays on only in frames where it is set again before Update. The child 0 collider
 * is off while disabled and comes back in the first LateUpdate after enabling. time counts seconds
 * since the last enable.
 */
using UnityEngine;

public class grabbableWeapon : MonoBehaviour {
    public bool hilighted;
    public int weaponID;
    public int ammo;
    public int maxAmmo;

    MeshRenderer myRenderer;
    public Material full;
    public Material empty;
    public Material other;

    Material defaultMat;

    public float time;

    bool done;

    void Awake()
    {
        myRenderer = transform.GetChild(0).GetComponent<MeshRenderer>();
        // Keeps the renderer's starting material to restore whenever the weapon is not
        // highlighted.
        defaultMat = myRenderer.material;
    }

    void LateUpdate()
    {
        if (!done)
        {
            transform.GetChild(0).GetComponent<Collider>().enabled = true;
            done = true;
        }
        hilighted = false;
    }

    void OnEnable()
    {
        done = false;
        time = 0;
    }

    void OnDisable()
    {
        transform.GetChild(0).GetComponent<Collider>().enabled = false;
    }

	void Update () {
        if (hilighted)
        {
            // A maxAmmo of -1 always shows as full; otherwise full means ammo equals maxAmmo, and
            // zero or less shows empty.
            if (ammo == maxAmmo || maxAmmo == -1)
            {
                myRenderer.material = full;
            } 
            else if (ammo <= 0)
            {
                myRenderer.material = empty;
            }
            else
            {
                myRenderer.material = other;
            }
        }
        else
        {
            myRenderer.material = defaultMat;
        }

        time += Time.deltaTime;
	}
}
