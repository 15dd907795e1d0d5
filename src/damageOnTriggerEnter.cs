/*
 * Applies hits from this object's trigger collider to whatever it touches, both on entry and on
 * every physics step the contact stays, as long as active is set. DamageCode sorts each contact.
 * Objects with a healthMessenger get a stun hit when kill is false, or a lethal hit otherwise;
 * anything else plays a wall sound. With a damageOrigin, the touched rigidbody is then pushed, and
 * any dieOnTriggerEnter on it or its parent is broken. alreadyHit stops repeated damage and sounds
 * until Update empties it. Awake must run before any contact, since it builds the list and finds
 * the body and audio source.
 */
using UnityEngine;
using System.Collections.Generic;

public class damageOnTriggerEnter : MonoBehaviour {

    public bool fromPlayer;
    public bool dive;

    /// <summary>
    /// When false, hits only stun through healthMessenger.takeDamage(false, ...) and can bounce the
    /// weapon back toward the player.
    /// </summary>
    public bool kill = true;

    public bool active = true;

    public Transform damageOrigin;
    public AudioClip charSound;
    public AudioClip wallSound;
    AudioSource mySource;
    float soundCooldown;
    public float force;

    controls myControls;

    Rigidbody myBody;

    /// <summary>
    /// Holds both collider and rigidbody transforms already hit; repeats skip damage and sound but
    /// are still pushed and broken below.
    /// </summary>
    List<Transform> alreadyHit;
    float stillTime;

    Collider myTrigger;

    float listClear;

    float aliveTime;

    /// <summary>
    /// Stay lets a contact that never left deal damage again once alreadyHit has been cleared.
    /// </summary>
    void OnTriggerStay(Collider other)
    {
        if (active) { DamageCode(other); }
    }

	void OnTriggerEnter (Collider other) {
        if (active) { DamageCode(other); }
    }

    void DamageCode(Collider other)
    {
        bool playSound = true;
        if (alreadyHit.Contains(other.transform) || (other.attachedRigidbody && alreadyHit.Contains(other.attachedRigidbody.transform)))
        {
            playSound = false;
        }

        if (other.GetComponent<healthMessenger>())
        {
            // Dive hits ignore targets whose messenger has bleed turned off.
            if (dive && !other.GetComponent<healthMessenger>().bleed)
            {
                return;
            }
            if (!kill)
            {
                // A stun needs a dive or a body moving faster than 1 unit/s. A dive knocks with
                // exactly Vector3.up * 100, which health.takeDamage compares against to pick its
                // text.
                if (dive || myBody.velocity.magnitude > 1)
                {
                    if (playSound)
                    {
                        if (dive)
                        {
                            other.gameObject.GetComponent<healthMessenger>().takeDamage(false, Vector3.up * 100f);
                        }
                        else
                        {
                            other.gameObject.GetComponent<healthMessenger>().takeDamage(false, (other.transform.position - damageOrigin.position).normalized);
                        }
                    }
                    if (soundCooldown <= 0 && playSound)
                    {
                        mySource.PlayOneShot(charSound, 1f);
                        soundCooldown = 0.15f;
                    }
                }
                // Throws the body back toward the player. The push is clamped to 2.5–5 units long,
                // plus 4 up; a player 10 units away gives 5 toward them and 4 up.
                if (fromPlayer && !dive && myBody && GameObject.Find("Player"))
                {
                    Vector3 pushDir = GameObject.Find("Player").transform.position - transform.position;
                    if (pushDir.magnitude > 5f)
                    {
                        pushDir = pushDir.normalized * 5f;
                    }
                    if (pushDir.magnitude < 2.5f)
                    {
                        pushDir = pushDir.normalized * 2.5f;
                    }
                    myBody.velocity = pushDir + (Vector3.up * 4f);
                }
            }
            else if (!myBody || myBody.velocity.magnitude > 1)
            {
                // Non-player hits ignore trigger colliders and only land on a controls owner that
                // is not diving; player hits take any messenger.
                if (fromPlayer || !other.isTrigger)
                {
                    if (other.GetComponent<controls>())
                    {
                        if (other.GetComponent<controls>().diving)
                        {
                            return;
                        }
                    }
                    else if (!fromPlayer)
                    {
                        return;
                    }

                    if (playSound)
                    {
                        if (other.GetComponent<healthMessenger>().bleed)
                        {
                            poolMaster.bloodParticle.Spawn(other.ClosestPointOnBounds(damageOrigin.position), Quaternion.identity);
                        }
                        // Direction from the origin to the nearest point of the target's bounds,
                        // passed on as the hit angle.
                        Vector3 angle = ((other.ClosestPointOnBounds(damageOrigin.position) - damageOrigin.position).normalized);
                        other.gameObject.GetComponent<healthMessenger>().takeDamage(true, angle);
                    }
                    if (fromPlayer)
                    {
                        menuScript.instance.gunsOnly = false;
                    }
                    if (soundCooldown <= 0 && playSound)
                    {
                        mySource.PlayOneShot(charSound, 1f);
                        soundCooldown = 0.15f;
                    }
                }
            }
            // Runs for every contact with a messenger, repeats included: a dive sets the shake,
            // while other hits start the weapon bounce coroutine.
            if (myControls)
            {
                if (dive)
                {
                    myControls.shakyness = 0.2f;
                }
                else
                {
                    StartCoroutine(myControls.bounceWeapon(true));
                }
            }
        }
        else
        {
            if (soundCooldown <= 0 && mySource && playSound)
            {
                mySource.PlayOneShot(wallSound);
                // Dive wall hits leave the cooldown alone, so their wall sound can repeat on later
                // contacts.
                if (!dive)
                {
                    soundCooldown = 0.15f;
                }
            }
        }

        if (damageOrigin)
        {
            if (other.attachedRigidbody)
            {
                // Pushes with half of force along the line from the origin to the target, applied
                // at the origin's position.
                other.attachedRigidbody.AddForceAtPosition(((other.transform.position - damageOrigin.position).normalized * force / 2f), damageOrigin.position);
                if (other.attachedRigidbody.GetComponent<dieOnTriggerEnter>())
                {
                    other.attachedRigidbody.GetComponent<dieOnTriggerEnter>().die(other.transform.position - transform.position);
                }
            }
            if (other.GetComponent<dieOnTriggerEnter>())
            {
                other.GetComponent<dieOnTriggerEnter>().die(other.transform.position - transform.position);
            }
            if (other.transform.parent)
            {
                if (other.transform.parent.GetComponent<dieOnTriggerEnter>())
                {
                    other.transform.parent.GetComponent<dieOnTriggerEnter>().die(other.transform.position - transform.position);
                }
                if (other.transform.parent.GetComponent<Rigidbody>())
                {
                    other.transform.parent.GetComponent<Rigidbody>().AddForceAtPosition(((other.transform.position - damageOrigin.position).normalized * force / 2f), damageOrigin.position);
                }
            }
        }

        // Transforms on layer 9 are never recorded, so they are struck on every contact.
        if (other.transform.gameObject.layer != 9)
        {
            alreadyHit.Add(other.transform);
        }

        if (other.attachedRigidbody && other.attachedRigidbody.gameObject.layer != 9)
        {
            alreadyHit.Add(other.attachedRigidbody.transform);
        }
    }

    /// <summary>
    /// Sets up references from the inspector flags; damageOrigin defaults to this transform.
    /// </summary>
    void Awake()
    {
        alreadyHit = new List<Transform>();

        if (!damageOrigin)
        {
            damageOrigin = transform;
        }

        if (fromPlayer && damageOrigin.GetComponent<controls>())
        {
            myControls = damageOrigin.GetComponent<controls>();
        }

        // A dive setup takes controls and body from this object, replacing whatever the origin
        // provided.
        if (dive)
        {
            myControls = GetComponent<controls>();
            myBody = GetComponent<Rigidbody>();
        }

        // The origin's rigidbody becomes myBody only when no controls were found.
        if (!myControls)
        {
            if (damageOrigin.GetComponent<Rigidbody>())
            {
                myBody = damageOrigin.GetComponent<Rigidbody>();
            }
        }

        // A player-side source comes from the object named Main Camera; otherwise a parent with an
        // AudioSource is required whenever a clip is set.
        if (charSound || wallSound)
        {
            if (fromPlayer)
            {
                mySource = GameObject.Find("Main Camera").GetComponent<AudioSource>();
            }
            else
            {
                mySource = transform.parent.GetComponent<AudioSource>();
            }
        }

        // If there are several trigger colliders, the last one found is kept.
        Collider[] cols = GetComponents<Collider>();
        for (int i = 0; i < cols.Length; i++)
        {
            if (cols[i].isTrigger)
            {
                myTrigger = cols[i];
            }
        }
    }

    void OnEnable()
    {
        Reset();
    }

    /// <summary>
    /// Re-enables the trigger and the active flag only for body-driven hits, which Update may have
    /// switched off.
    /// </summary>
    void Reset()
    {
        alreadyHit.Clear();
        listClear = Random.Range(0.75f, 1.5f);
        // A negative cooldown lets the first hit after enabling play its sound at once.
        soundCooldown = -1;
        if (myBody)
        {
            myTrigger.enabled = true;
            active = true;
        }
        aliveTime = 0;
        stillTime = 0;
    }

    void Update()
    {
        if (!dive)
        {
            aliveTime += Time.deltaTime;
            // A thrown body stops hitting once it has lived over 0.5 s and is below a height of
            // 3.2, or has stayed under 0.1 units/s for over 0.5 s.
            if (aliveTime > 0.5f && myBody && myTrigger.enabled)
            {
                if (transform.position.y < 3.2f)
                {
                    myTrigger.enabled = false;
                }
            }

            if (myBody)
            {
                if (myBody.velocity.magnitude < 0.1f)
                {
                    stillTime += Time.deltaTime;
                    if (stillTime > 0.5f && (myTrigger.enabled))
                    {
                        myTrigger.enabled = false;
                    }
                }
                else
                {
                    stillTime = 0;
                }
            }
        }

        // The cooldown only counts down when there is something to play, or for a dive.
        if (charSound || wallSound || dive)
        {
            soundCooldown -= Time.deltaTime;
        }

        listClear -= Time.deltaTime;
        // Forgets past hits every 0.75–1.5 s, chosen at random each time, so lingering contacts
        // can be hit again.
        if (listClear < 0)
        {
            alreadyHit.Clear();
            listClear = Random.Range(0.75f, 1.5f);
        }
    }
}
