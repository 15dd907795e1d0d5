/*
 * Receives damage, which healthMessenger forwards here. Awake makes sure a messenger exists and
 * points at this component, and picks the corpse pool from deadBodyID. takeDamage does nothing
 * under god. A stun hit on an AI stuns it and shows a corpse text. A lethal hit on the player
 * launches the detached camera and ends the game. A lethal hit on anything else spawns a posed
 * ragdoll, shows the enemies left, and updates the enemy list, calling Victory after the last one.
 * It then disables the listed damages and deactivates or destroys the object.
 */
using UnityEngine;
using UnityEngine.PostProcessing;
using TMPro;

public class health : MonoBehaviour {
    public bool god;

    public bool pooled;

    public int deadBodyID = -1;
    /// <summary>
    /// Keeps death effects to a single run; OnEnable clears it so pooled objects can die again.
    /// </summary>
    bool died;

    public AudioClip[] hurtSounds;
    AudioSource globalSound;
    AudioSource mySource;

    controls myControls;
    coreAI myAI;

    objectPooler deadBody;

    public PostProcessingProfile deathColors;

    // Use this for initialization
    void Awake () {
        if (GetComponent<controls>())
        {
            myControls = GetComponent<controls>();
        }
        if (GetComponent<coreAI>())
        {
            myAI = GetComponent<coreAI>();
        }

        if (!GetComponent<healthMessenger>())
        {
            gameObject.AddComponent<healthMessenger>();
        }
        gameObject.GetComponent<healthMessenger>().target = this;

        // mySource is looked up only when there are hurt sounds; the player branch plays
        // hurtSounds[0], so the player needs at least one.
        if (hurtSounds.Length > 0)
        {
            mySource = GetComponent<AudioSource>();
        }

        // 1 uses the dead men pool and 2 the dead dogs pool; any other value spawns no ragdoll.
        switch (deadBodyID)
        {
            case 1:
                deadBody = poolMaster.deadMen;
                break;
            case 2:
                deadBody = poolMaster.deadDogs;
                break;
            default:
                break;
        }
    }

    void OnEnable()
    {
        died = false;
    }
	
	public void takeDamage (bool kill, Vector3 angle) {
        if (!god)
        {
            // An AI gets one corpse text on its first hit and reuses it for later hits.
            if (myAI && !myCorpseText)
            {
                myCorpseText = poolMaster.corpseTexts.Spawn(transform.position, new Quaternion()).GetComponent<corpseText>();
                textRef = myCorpseText.GetComponent<TextMeshPro>();
                textRef.isRightToLeftText = false;
            }
            if (!kill)
            {
                if (myAI)
                {
                    myAI.Alert(2);
                    // A stun lands only while stunTime is under 90% of maxStun; with a maxStun of
                    // 2 that means below 1.8.
                    if (!died && myAI.stunTime < myAI.maxStun * 0.9f)
                    {
                        myAI.stun(angle);
                        
                        myCorpseText.Reset();
                        myCorpseText.transform.position = transform.position;
                        myCorpseText.myCorpse = transform;
                        // An exact match with the dive knock from damageOnTriggerEnter picks the
                        // alternate line.
                        if (angle == Vector3.up * 100)
                        {
                            textRef.text = "JOY TO THE FLOOR";
                        }
                        else
                        {
                            textRef.text = "DECK THE HALLS";
                        }
                        textRef.fontSize = 4;
                        myCorpseText.GetComponent<AudioSource>().volume = 0.5f;
                        if (hurtSounds.Length > 0)
                        {
                            mySource.PlayOneShot(hurtSounds[Random.Range(0, hurtSounds.Length)]);
                        }
                    }
                }
            }
            else if (myControls)
            {
                // Death only counts while menuScript.timerGoing is set.
                if (!died && menuScript.timerGoing)
                {
                    // Turns the camera into a loose physics ball with a 0.25 radius, pushed along
                    // the hit direction with a slight lift and spun about its right axis.
                    myControls.cameraTransform.gameObject.layer = 13;
                    myControls.cameraTransform.gameObject.AddComponent<SphereCollider>();
                    myControls.cameraTransform.GetComponent<SphereCollider>().radius = 0.25f;
                    myControls.cameraTransform.gameObject.AddComponent<Rigidbody>();
                    myControls.cameraTransform.GetComponent<Rigidbody>().AddForce(((angle.normalized + Vector3.up / 25f) * 1000));
                    myControls.cameraTransform.GetComponent<Rigidbody>().AddTorque((Vector3.right * 3 + Vector3.up * Random.Range(-3f, 3f)));
                    myControls.cameraTransform.GetComponent<Rigidbody>().interpolation = RigidbodyInterpolation.Interpolate;
                    myControls.transform.GetChild(0).GetChild(0).GetComponent<PostProcessingBehaviour>().profile = deathColors;
                    menuScript.instance.mySource.volume = 1f;
                    menuScript.instance.mySource.PlayOneShot(hurtSounds[0]);
                    // The camera is unparented before the Destroy below, so it survives if it sits
                    // under the player object.
                    myControls.cameraTransform.parent = null;
                    if (myControls.currentGun.myDamage)
                    {
                        myControls.currentGun.myDamage.enabled = false;
                    }
                    menuScript.instance.GameOver();
                    Destroy(myControls.gameObject);
                    died = true;
                }
            }
            else
            {
                if (!died)
                {
                    if (deadBody)
                    {
                        // The ragdoll launch is the hit direction scaled to 85 plus this body's
                        // velocity. A direction of (1,0,0) with a velocity of (0,2,0) gives
                        // (85,2,0).
                        angle = angle.normalized * 85;
                        if (GetComponent<Rigidbody>())
                        {
                            angle += GetComponent<Rigidbody>().velocity;
                        }
                        Transform dead = deadBody.Spawn(transform.position, transform.rotation).transform;
                        if (dead.GetComponent<ragdoll>())
                        {
                            dead.GetComponent<ragdoll>().rootBody.velocity = angle;
                        }
                        // myCorpseText is only created for objects with coreAI, and myCorpse needs
                        // a ragdoll on the spawned body, so this branch relies on both.
                        myCorpseText.Reset();
                        myCorpseText.transform.position = transform.position;
                        myCorpseText.myCorpse = dead.GetComponent<ragdoll>().rootBody.transform;
                        // This enemy is still listed until it is removed below, hence the minus
                        // one: three listed shows "2 LEFT".
                        int enemiesLeft = enemyManager.liveEnemies.Count-1;
                        if (enemiesLeft > 0)
                        {
                            textRef.text = enemiesLeft.ToString() + " LEFT";
                            textRef.fontSize = 8;
                        }
                        else
                        {
                            textRef.text = "ENEMIES SLEIGHN";
                            textRef.fontSize = 10;
                        }
                        myCorpseText.GetComponent<AudioSource>().volume = 1f;
                        // Raises the pitch as fewer enemies remain. With 4 in total, none left
                        // adds 0.1875 and three left adds 0.
                        myCorpseText.GetComponent<AudioSource>().pitch += (0.75f - (float)enemiesLeft / enemyManager.totalEnemies)/4f;
                        CopyTransforms(transform, dead);
                    }
                    if (myAI)
                    {
                        myAI.SpawnGun();
                        enemyManager.liveEnemies.Remove(transform);
                        if (enemyManager.liveEnemies.Count <= 0)
                        {
                            menuScript.instance.Victory();
                        }
                    }
                    died = true;
                }
                // Runs on every lethal non-player hit, even after death, so the listed hitboxes
                // stop hitting before the object goes away.
                for (int i = 0; i < damages.Length; i++)
                {
                    damages[i].active = false;
                }
                // A pooled object is only deactivated, so OnEnable can reset it for its next use.
                if (pooled)
                {
                    gameObject.SetActive(false);
                }
                else
                {
                    Destroy(gameObject);
                }
            }
        }
    }

    /// <summary>
    /// Copies the local pose, and any skinned material, recursively from src onto dest, matching
    /// children by name.
    /// </summary>
    void CopyTransforms(Transform src, Transform dest)
    {
        dest.localPosition = src.localPosition;
        dest.localRotation = src.localRotation;
        dest.localScale = src.localScale;
        if (dest.GetComponent<SkinnedMeshRenderer>())
        {
            dest.GetComponent<SkinnedMeshRenderer>().sharedMaterial = src.GetComponent<SkinnedMeshRenderer>().sharedMaterial;
        }
        foreach (Transform child in src)
        {
            // Only direct children with the same name are matched; children without a match, and
            // everything below them, are skipped.
            Transform foundChild = dest.Find(child.name);
            if (foundChild)
            {
                CopyTransforms(child, foundChild);
            }
        }
    }

    public damageOnTriggerEnter[] damages;

    corpseText myCorpseText;
    TextMeshPro textRef;
}
