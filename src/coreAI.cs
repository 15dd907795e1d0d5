/*
 * Runs one enemy's behaviour. OnEnable rolls its size, animation speed and weapon, and Update
 * switches between an idle mode (standing, wandering or walking pathPoints while polling
 * checkPlayerInSight) and an alerted mode that starts once Alert has run. When alerted, a unit
 * whose weapon has a muzzle flash stands and fires through the shoot coroutine while it sees the
 * player. Otherwise chasePlayer steers straight at playerPos, or follows a Seeker path that
 * recalculatePath requests and OnPathComplete stores. playerPos is the shared last known target,
 * refreshed by sight checks, Alert and rememberLastPos, while stun cancels every coroutine and
 * freezes the unit until Update has counted stunTime down to zero.
 */
using UnityEngine;
using System.Collections;
using Pathfinding;

public class coreAI : MonoBehaviour
{
    /// <summary>
    /// Melee hits are enabled only while the flat distance to the player is below this, the player
    /// is seen and lies within 15 degrees of facing.
    /// </summary>
    public float meleRange = 1.5f;
    /// <summary>
    /// Full chase speed; wandering uses a quarter of it, turn rates scale with it, and speed/2 and
    /// speed/10 are the running and walking thresholds.
    /// </summary>
    public float speed = 5;
    public float maxStun = 0.5f;

    /// <summary>
    /// Patrol points visited in order and looped; when empty and not wandering, a type 1 Alert
    /// without sight is ignored.
    /// </summary>
    public Vector3[] pathPoints;
    public bool wander = false;

    /// <summary>
    /// On enable a value of 0 or 1 is read as a category and re-rolled into the index (0, 2, 4, 5
    /// or 1, 3, 6, 7) used for the weapons child, the flash name, the animator int and
    /// poolMaster.weapons.
    /// </summary>
    public int weapon;
    /// <summary>
    /// Shots left for shoot; SpawnGun hands the remainder to the dropped weapon.
    /// </summary>
    int ammo;
    /// <summary>
    /// Skips the weapon roll, uses the collider on weapons itself for melee, and ignores type 1
    /// alerts unless the player is in sight.
    /// </summary>
    public bool imADog;

    /// <summary>
    /// Origin of every sight cast; Awake falls back to this transform.
    /// </summary>
    public Transform eyes;
    public Transform weapons;
    public Transform flashes;
    public Transform targetTransform;
    Rigidbody targetBody;
    Animator anim;
    health myHealth;
    Collider myMele;
    public AudioClip[] alertNoise;
    ParticleSystem myFlash;
    AudioSource mySound;
    /// <summary>
    /// Root audio source, used for the alert and stun one-shots; mySound instead sits on the muzzle
    /// flash.
    /// </summary>
    AudioSource mySource;
    AudioSource footSteps;
    public AudioClip fastSteps;
    public AudioClip slowSteps;
    public Material[] suits;

    float shootCooldown;
    float fireRate = 0.25f;
    int currentPathPoint;
    /// <summary>
    /// Counts down while wandering; on expiry the walk direction swings to 45 degrees right of
    /// facing.
    /// </summary>
    float randomTurnCooldown;
    /// <summary>
    /// True only on frames where the unit is alerted and not stunned, because Update clears it
    /// before any other work.
    /// </summary>
    public bool isFree;

    /// <summary>
    /// While alerted this is refreshed every 0.075 to 0.15 seconds; it decides between aiming and
    /// chasing.
    /// </summary>
    public bool seesPlayer;
    float playerCheck;
    /// <summary>
    /// Last known player position: the direct-chase goal, the path target, and the point where
    /// reaching it unseen ends the alert.
    /// </summary>
    public Vector3 playerPos;
    bool local;
    float alertCheck;
    public bool alerted;
    Vector3 wanderDir;
    public LayerMask blockingLayers;
    /// <summary>
    /// Used instead of blockingLayers by sight checks on alerted units without a flash, and by the
    /// direct-chase ray.
    /// </summary>
    public LayerMask chaseBlockingLayers;
    RaycastHit hitInfo;
    /// <summary>
    /// Set on the first Alert only, so the melee collider stays off for 0.125 seconds after first
    /// noticing the player.
    /// </summary>
    float alertedTime;
    /// <summary>
    /// True during the shoot wind-up, which keeps chasePlayer from moving the unit mid-shot.
    /// </summary>
    bool tryingToShoot;

    public AudioClip stunSound;
    Quaternion frozenRot;
    public float stunTime = 0;
    /// <summary>
    /// When nonzero it replaces the chase velocity and turning is skipped for that frame.
    /// </summary>
    public Vector3 overrideVelocity;
    public Vector3 movementVector;

    /// <summary>
    /// Copy of speed taken on enable; patrol walks at a quarter of it.
    /// </summary>
    float constantSpeed;

    void Awake()
    {
        if (!eyes)
            eyes = transform;

        //create makeshift skins
        int randomSuit = Random.Range(0, suits.Length);
        // Children 0 and 1 share one random suit so they match, while every later skinned child
        // rolls its own.
        for (int i = 0; i < transform.childCount; i++)
        {
            if (transform.GetChild(i).GetComponent<SkinnedMeshRenderer>())
            {
                if (i <= 1)
                    transform.GetChild(i).GetComponent<SkinnedMeshRenderer>().sharedMaterial = suits[randomSuit];
                else
                    transform.GetChild(i).GetComponent<SkinnedMeshRenderer>().sharedMaterial = suits[Random.Range(0, suits.Length)];
            }
        }

        mySource = GetComponent<AudioSource>();
        myHealth = GetComponent<health>();
        anim = GetComponent<Animator>();
        myBody = GetComponent<Rigidbody>();
        // A child named "Footsteps" with an AudioSource must exist; Update drives its clip, pitch
        // and volume.
        footSteps = transform.Find("Footsteps").GetComponent<AudioSource>();

        // The Seeker is optional; without it recalculatePath requests nothing and chasing relies
        // on the direct branch.
        if (GetComponent<Seeker>())
            mySeeker = GetComponent<Seeker>();
    }

    void Start()
    {
        // Registers with enemyManager's live list and total count once per object, not on each
        // enable.
        enemyManager.liveEnemies.Add(transform);
        enemyManager.totalEnemies++;
    }

    /// <summary>
    /// Runs on every enable, clearing the alert and re-rolling scale, animation speed and weapon.
    /// </summary>
    void OnEnable()
    {
        alerted = false;
        wanderDir = transform.forward;
        constantSpeed = speed;

        float animationSpeed = Random.Range(0.9f, 1.1f);
        anim.SetFloat("speed", animationSpeed);

        if (!imADog)
        {
            float heightScale = Random.Range(1.1f, 1.25f);
            float widthScale = Random.Range(1.1f, 1.25f);
            transform.localScale = new Vector3(widthScale, heightScale, widthScale);

            // Values 1 and 2 force category 1 or 0, 3 picks either at random, and 4 swaps the two.
            if (optionsMenu.cWeaponCheat == 1)
                weapon = 1;

            if (optionsMenu.cWeaponCheat == 2)
                weapon = 0;

            if (optionsMenu.cWeaponCheat == 3)
                weapon = Random.Range(0, 2);

            if (optionsMenu.cWeaponCheat == 4)
            {
                if (weapon == 0)
                    weapon = 1;
                else if (weapon == 1)
                    weapon = 0;
            }

            if (weapon == 0)
            {
                // Index 3 needs both rareRoll 1 and enough snowflakes. With 66 or more, index 3
                // comes up with chance 1/2 × 1/4 = 1/8, and each of 0 to 2 with 1/8 + 1/6 = 7/24.
                // Below 21 only 0 or 1 can result.
                int rareRoll = Random.Range(0, 2);
                int weaponIndex;

                if (rareRoll == 1)
                    weaponIndex = Random.Range(0, 4);
                else
                    weaponIndex = Random.Range(0, 3);

                if (snowflakeManager.totalSnowflakes < 21)
                    weaponIndex = Random.Range(0, 2);
                else if (snowflakeManager.totalSnowflakes < 66)
                    weaponIndex = Random.Range(0, 3);

                switch (weaponIndex)
                {
                    // Each concrete weapon gets its delay between shots and starting ammo here.
                    case 0:
                        weapon = 0;
                        fireRate = 0.25f;
                        ammo = 4;
                        break;
                    case 1:
                        weapon = 2;
                        fireRate = 1;
                        ammo = 2;
                        break;
                    case 2:
                        weapon = 4;
                        fireRate = 0.09f;
                        ammo = 12;
                        break;
                    case 3:
                        weapon = 5;
                        fireRate = 0.25f;
                        ammo = 4;
                        break;
                }
            }

            if (weapon == 1)
            {
                int rareRoll = Random.Range(0, 2);
                int weaponIndex;

                if (rareRoll == 1)
                    weaponIndex = Random.Range(0, 4);
                else
                    weaponIndex = Random.Range(0, 3);

                // Same roll as above, but with lower snowflake thresholds of 6 and 45.
                if (snowflakeManager.totalSnowflakes < 6)
                    weaponIndex = Random.Range(0, 2);
                else if (snowflakeManager.totalSnowflakes < 45)
                    weaponIndex = Random.Range(0, 3);

                switch (weaponIndex)
                {
                    case 0:
                        weapon = 1;
                        break;
                    case 1:
                        weapon = 3;
                        break;
                    case 2:
                        weapon = 6;
                        break;
                    case 3:
                        weapon = 7;
                        break;
                }
            }

            anim.SetInteger("weapon", weapon);
            // A weapon child with a collider is a melee weapon, kept disabled until Update starts
            // an attack.
            weapons.GetChild(weapon).gameObject.SetActive(true);
            if (weapons.GetChild(weapon).GetComponent<Collider>())
            {
                myMele = weapons.GetChild(weapon).GetComponent<Collider>();
                myMele.enabled = false;
            }

            // Flashes are looked up by child name equal to the weapon number; only units that find
            // one become gunners in Update.
            if (flashes.Find(weapon.ToString()))
            {
                myFlash = flashes.Find(weapon.ToString()).GetComponent<ParticleSystem>();
                mySound = myFlash.GetComponent<AudioSource>();
            }
        }
        else
        {
            // Dogs get a larger uniform scale and always fight with the collider on weapons.
            transform.localScale = Vector3.one * Random.Range(1.4f, 1.6f);
            myMele = weapons.GetComponent<Collider>();
            myMele.enabled = false;
        }
    }

    public void SpawnGun()
    {
        // Spawns the pickup at the held weapon's pose with a random tumble, copies the remaining
        // ammo and disables its damageOnTriggerEnter component.
        if (!imADog && weapons && weapons.GetChild(weapon))
        {
            GameObject _grabbableWeapon = poolMaster.weapons[weapon].Spawn(weapons.GetChild(weapon).position, weapons.GetChild(weapon).rotation);
            _grabbableWeapon.GetComponent<Rigidbody>().velocity = Random.onUnitSphere * 3;
            _grabbableWeapon.GetComponent<Rigidbody>().angularVelocity = Random.onUnitSphere * 10;
            _grabbableWeapon.GetComponent<grabbableWeapon>().ammo = ammo;
            _grabbableWeapon.GetComponent<damageOnTriggerEnter>().active = false;
        }
    }

    IEnumerator delayedAlert(float waitTime)
    {
        // Alert(0) re-tests sight, so the alert can still be dropped by the coin flip if the
        // player has slipped away.
        yield return new WaitForSeconds(waitTime);
        Alert(0);
    }

    IEnumerator rememberLastPos()
    {
        // Taking the position 0.33 seconds after sight is lost lets the chase target lead past
        // where the player vanished.
        yield return new WaitForSeconds(0.33f);
        if (targetTransform)
            playerPos = targetTransform.position;
    }

    //adding all different ways to get AIs to notice the player
    public void Alert(int alertType = 0)
    {
        // Type 0 without sight passes only on a coin flip; type 1 is dropped for unseen dogs and
        // for unseen units that neither patrol nor wander; type 2 alerts silently.
        if (alertType == 0 && !checkPlayerInSight())
            if (Random.Range(0, 2) == 0)
                return;

        if (alertType == 1 && imADog && !checkPlayerInSight())
            return;

        if (alertType == 1 && pathPoints.Length == 0 && !wander && !checkPlayerInSight())
            return;

        if (!alerted)
            alertedTime = Time.timeSinceLevelLoad;

        // Sound and the "Alert Text" child appear only on the transition into the alert, never on
        // repeat alerts.
        if (!alerted && alertType != 2)
        {
            mySource.pitch = Random.Range(0.85f, 1.15f);
            if (imADog)
                mySource.PlayOneShot(alertNoise[Random.Range(0, alertNoise.Length)], 0.6f);
            else
                mySource.PlayOneShot(alertNoise[Random.Range(0, alertNoise.Length)], 0.8f);

            transform.Find("Alert Text").gameObject.SetActive(true);
        }

        alerted = true;
        if (alertType == 0) //only let type 0 alert AIs see the player
            seesPlayer = true;
        if (targetTransform)
            playerPos = targetTransform.position;
    }

    void Update()
    {
        //this only happens when a new stage is loaded
        if (!targetTransform)
        {
            // GameObject.Find is retried every frame until a "Player" exists, and the early return
            // keeps the rest of Update from running without a target.
            if (GameObject.Find("Player"))
            {
                targetTransform = GameObject.Find("Player").transform;
                targetBody = targetTransform.GetComponent<Rigidbody>();
            }
            else
            {
                //if you're quitting the game, kill the sounds
                footSteps.volume = 0;
            }
            return;
        }

        isFree = false;

        //start walking / running animation based on movment
        if (myBody.velocity.magnitude > speed / 2)
        {
            // Footstep volume doubles as the state marker. Each branch restarts the clip and flips
            // the animator only when the volume differs from its own level, so the sound isn't
            // restarted every frame. With speed 5, above 2.5 runs and above 0.5 walks.
            if (footSteps.volume != 1)
            {
                anim.SetBool("running",true);
                anim.SetBool("walking", false);
                footSteps.pitch = Random.Range(0.8f,1.2f);
                footSteps.clip = fastSteps;
                footSteps.volume = 1;
                footSteps.Play();
            }
        }
        else if (myBody.velocity.magnitude > speed / 10)
        {
            if (footSteps.volume != 0.75f)
            {
                anim.SetBool("running", false);
                anim.SetBool("walking", true);
                footSteps.pitch = Random.Range(0.8f, 1.2f);
                footSteps.clip = slowSteps;
                footSteps.volume = 0.75f;
                footSteps.Play();
            }
        }
        else
        {
            if (footSteps.volume != 0)
            {
                anim.SetBool("running", false);
                anim.SetBool("walking", false);
                footSteps.volume = 0;
                footSteps.Stop();
            }
        }
        
        anim.SetBool("alerted", alerted);

        if (!alerted)
        {
            // Velocity is zeroed first so a unit that neither wanders nor patrols stands still,
            // while the branches below overwrite it.
            myBody.velocity = Vector3.zero;

            alertCheck -= Time.deltaTime;
            if (alertCheck <= 0)
            {
                bool _canSeePlayer = false;
                // Sight is tested only within 14.5 units of horizontal distance, and a failed
                // check waits 0.1 to 0.2 seconds before retrying.
                if (Vector2.Distance(new Vector2(transform.position.x, transform.position.z), new Vector2(targetTransform.position.x, targetTransform.position.z)) < 14.5f)
                    if (checkPlayerInSight())
                        _canSeePlayer = true;

                if (_canSeePlayer)
                {
                    Vector3 direction = targetTransform.position - eyes.position;
                    direction.y = 0;

                    //behind the AI, only a fast-moving player gets noticed
                    if (Vector3.Angle(transform.forward, direction) > 90)
                    {
                        // The notice is delayed by 0.5 seconds from behind and 0.25 seconds from
                        // the front.
                        if (targetBody.velocity.magnitude > 10.9f)
                            StartCoroutine(delayedAlert(0.5f));
                    }
                    else
                        StartCoroutine(delayedAlert(0.25f));
                }
                else
                    alertCheck = Random.Range(0.1f,0.2f);

            }

            //wandering AIs walk slowly and turn away from obstacles
            if (wander)
            {
                wanderDir.y = 0;
                wanderDir.Normalize();

                // Walks at a quarter of speed with a fixed downward velocity of 3 added.
                myBody.velocity = (wanderDir * speed / 4) - (Vector3.up * 3);
                Vector3 lookVector = myBody.velocity;
                lookVector.y = 0;
                transform.rotation = Quaternion.Lerp(transform.rotation, (Quaternion.LookRotation(lookVector)), Time.deltaTime * speed);

                // The probe starts between the eyes and the body, nudged forward, and reaches 1
                // unit. On a hit, the walk direction reflects off the surface and the random turn
                // waits 2 seconds.
                if (Physics.Raycast((eyes.position + transform.position + transform.position + transform.forward) / 3, transform.forward, out hitInfo, 1))
                {
                    randomTurnCooldown = 2;
                    wanderDir = Vector3.Reflect(wanderDir, hitInfo.normal);
                }

                randomTurnCooldown -= Time.deltaTime;

                if (randomTurnCooldown <= 0)
                {
                    wanderDir = transform.right + transform.forward;
                    randomTurnCooldown = Random.Range(1.5f, 2.5f);
                }
            }
            else if (pathPoints.Length > 0)
            {
                Vector3 pathingVector = pathPoints[currentPathPoint] - transform.position;
                pathingVector.y = 0;

                //patrolling robot...
                myBody.velocity = pathingVector.normalized * constantSpeed / 4;
                transform.rotation = Quaternion.Lerp(transform.rotation, (Quaternion.LookRotation(pathingVector)), Time.deltaTime * speed);

                // A point counts as reached within 0.5 units of flat distance, and the index wraps
                // to 0 after the last point.
                if (pathingVector.magnitude < 0.5)
                    currentPathPoint++;

                if (currentPathPoint >= pathPoints.Length)
                    currentPathPoint = 0;
            }
        }
        else
        {
            //in case an AI fell out of level
            if ((targetTransform.position - transform.position).magnitude > 500)
            {
                // A unit more than 500 units from the player is made to take damage through its
                // health component.
                myHealth.takeDamage(true, Vector3.zero);
            }

            alertCheck -= Time.deltaTime;
            if (alertCheck <= 0)
            {
                bool canSeeNow = false;
                if (checkPlayerInSight())
                {
                    canSeeNow = true;
                    playerPos = targetTransform.position;
                }

                //was able to see the player before a new result is loaded
                if (seesPlayer && !canSeeNow)
                    StartCoroutine(rememberLastPos());

                seesPlayer = canSeeNow;

                alertCheck = Random.Range(0.075f, 0.15f);
            }

            // The stun countdown only runs while alerted, since this branch is the only place
            // stunTime decreases.
            if (stunTime > 0)
            {
                //disable charging attacks when stunned
                if (myMele)
                    myMele.enabled = false;

                //don't allow any other motion
                transform.rotation = frozenRot;
                myBody.velocity = Vector3.zero;
                stunTime -= Time.deltaTime;
            }
            else
            {
                isFree = true;
                Vector3 playerPathing = targetTransform.position - transform.position;

                shootCooldown -= Time.deltaTime;

                //is a gunner
                if (seesPlayer && myFlash)
                {
                    playerPathing.y = 0;
                    anim.SetBool("attacking", false);
                    myBody.velocity = Vector3.zero;
                    Vector3 idealLook = playerPathing.normalized + (transform.right / 5);
                    transform.rotation = Quaternion.Lerp(transform.rotation, (Quaternion.LookRotation(idealLook)), Time.deltaTime * speed * 2.5f);
                    if (playerPathing.magnitude < 2)
                        transform.rotation = Quaternion.Lerp(transform.rotation, (Quaternion.LookRotation(idealLook)), Time.deltaTime * speed);
                    if (playerPathing.magnitude <= 1.25f)
                        transform.rotation = Quaternion.Lerp(transform.rotation, (Quaternion.LookRotation(idealLook)), Time.deltaTime * speed * 2);

                    if (ammo > 0 && shootCooldown <= 0 && Vector3.Angle(transform.forward, idealLook) < 5)
                    {
                        StartCoroutine(shoot());
                        shootCooldown = fireRate;
                    }
                }
                else if (!tryingToShoot)
                {
                    // Chasing happens when the player is unseen or the unit has no flash, but not
                    // during a shot wind-up.
                    chasePlayer();
                }

                //is a melee fighter
                if (myMele)
                {
                    playerPathing.y = 0;
                    // Distance and angle are measured flat, with y already zeroed, and the melee
                    // check runs after movement so melee gunners keep both behaviours.
                    if (playerPathing.magnitude < meleRange && seesPlayer &&
                            Vector3.Angle(transform.forward, playerPathing) < 15)
                    {
                        anim.SetBool("attacking", true);
                        if (Time.timeSinceLevelLoad - alertedTime > 0.125f)
                            myMele.enabled = true;
                        transform.rotation = Quaternion.Lerp(transform.rotation, (Quaternion.LookRotation(playerPathing)), Time.deltaTime * speed * 3);
                    }
                    else
                    {
                        anim.SetBool("attacking", false);
                        myMele.enabled = false;
                    }
                }
            }
        }
    }

    IEnumerator shoot()
    {
        tryingToShoot = true;
        // After the 0.33 second wind-up the shot is cancelled if the animator shows walking or
        // running, the target is gone, or ammo ran out.
        yield return new WaitForSeconds(0.33f);

        if (!anim.GetBool("running") && !anim.GetBool("walking") && targetTransform && ammo > 0)
        {
            Vector3 muzzle = myFlash.transform.position;
            switch (weapon)
            {
                case 0:
                case 5:
                    GameObject newBullet = poolMaster.enemyBullets.Spawn(muzzle, myFlash.transform.rotation);
                    // Bullets travel at 100 toward a point a third of a unit above the target's
                    // origin.
                    newBullet.GetComponent<Rigidbody>().velocity = (targetTransform.position + Vector3.up / 3 - newBullet.transform.position).normalized * 100;
                    break;
                case 2:
                    muzzle -= this.transform.forward / 5;
                    Vector3 ranVector;
                    // Sixteen pellets are fired, each aimed along the unit direction plus a random
                    // offset of length up to 0.33, with the vertical part halved.
                    for (int i = 0; i < 16; i++)
                    {
                        newBullet = poolMaster.enemyBullets.Spawn(muzzle, myFlash.transform.rotation);
                        ranVector = Random.insideUnitSphere;
                        ranVector *= 0.33f;
                        ranVector.y *= 0.5f;
                        newBullet.GetComponent<Rigidbody>().velocity = ((targetTransform.position + Vector3.up / 3 - newBullet.transform.position).normalized + ranVector) * 100;
                    }
                    break;
                case 4:
                    muzzle -= this.transform.forward / 5;
                    newBullet = poolMaster.enemyBullets.Spawn(muzzle, myFlash.transform.rotation);
                    ranVector = Random.insideUnitSphere;
                    // A single bullet gets a smaller spread of up to 0.125, with the vertical part
                    // scaled by 0.8.
                    ranVector *= 0.125f;
                    ranVector.y *= 0.8f;
                    newBullet.GetComponent<Rigidbody>().velocity = ((targetTransform.position + Vector3.up / 3 - newBullet.transform.position).normalized + ranVector) * 100;
                    break;
            }

            myFlash.Play();
            mySound.pitch = Random.Range(0.975f, 1.025f);
            mySound.Play();
            anim.SetBool("attacking", true);

            // Ammo drops once per shot, so the 16 pellets cost a single round.
            ammo--;
        }

        // stun also clears this flag, because StopAllCoroutines prevents this line from running.
        tryingToShoot = false;
    }

    public bool checkPlayerInSight()
    {
        if (!targetTransform || !eyes)
            return false;

        // Alerted units without a flash see through whatever chaseBlockingLayers omits, which
        // matches the layers used by their direct chase.
        LayerMask _relevantBlockingLayers = blockingLayers;
        if (alerted && !myFlash)
            _relevantBlockingLayers = chaseBlockingLayers;

        // The target point is half a unit above the player's origin, and the casts stop at its
        // distance.
        var direction = targetTransform.position + Vector3.up / 2 - eyes.position;

        //the player is in sight only if neither a raycast nor a thin spherecast is blocked
        if (!Physics.Raycast(eyes.position, direction.normalized, out hitInfo, direction.magnitude, _relevantBlockingLayers))
            if (!Physics.SphereCast(eyes.position, 0.1f, direction.normalized, out hitInfo, direction.magnitude, _relevantBlockingLayers))
                return true;

        return false;
    }

    public void stun(Vector3 hitVector)
    {
        // Stops every pending shoot, delayedAlert and rememberLastPos, so a stunned unit cannot
        // fire or alert late.
        StopAllCoroutines();
        tryingToShoot = false;
        mySource.pitch = Random.Range(0.85f, 1.15f);
        mySource.PlayOneShot(stunSound, 0.33f);

        anim.SetBool("attacking", false);
        if (myMele)
            myMele.enabled = false;
        anim.SetTrigger("stunned");
        stunTime = maxStun;
        // Update holds this rotation and zero velocity until stunTime, set to maxStun here, runs
        // out.
        frozenRot = transform.rotation;
    }

    void chasePlayer()
    {
        movementVector = myBody.velocity;
        repathTimer -= Time.deltaTime;

        // Reaching within 2 units of the last known position without sight ends the alert and
        // turns the unit into a wanderer heading along its current velocity.
        if ((playerPos - transform.position).magnitude < 2 && !seesPlayer)
        {
            alerted = false;
            wanderDir = myBody.velocity;
            myBody.velocity = Vector3.zero;
            wander = true;
            return;
        }

        //Raycast from the AIs current position towards the player's last known position
        Vector3 relativeChasePointVector = playerPos - transform.position;
        // A direct run is used only when the player is seen and the straight line from half a unit
        // up is clear of chaseBlockingLayers; otherwise the path is followed.
        if (seesPlayer && !Physics.Raycast(transform.position + Vector3.up / 2, relativeChasePointVector.normalized, out hitInfo, relativeChasePointVector.magnitude, chaseBlockingLayers))
        {
            float yDamp;
            // Downward pull of 3 is applied unless the goal is higher than the unit.
            if (playerPos.y > transform.position.y) //if the player is above them, don't dampen their velocity
                yDamp = 0;
            else
                yDamp = 3f;

            relativeChasePointVector.y = 0;
            relativeChasePointVector.Normalize();
            relativeChasePointVector *= speed;
            myBody.velocity = relativeChasePointVector - (Vector3.up * yDamp);

            if (overrideVelocity != Vector3.zero)
                myBody.velocity = overrideVelocity;
            else
            {
                //smoothly look along the true velocity
                Vector3 lookVector = myBody.velocity;
                lookVector.y = 0;
                transform.rotation = Quaternion.Lerp(transform.rotation, (Quaternion.LookRotation(lookVector)), Time.deltaTime * speed * 2);
            }
        }
        //chase player by stepping towards next waypoint
        else
        {
            // Paths are requested at most every 0.25 seconds, since recalculatePath resets
            // repathTimer.
            if (repathTimer <= 0)
            {
                recalculatePath();
            }

            //no path exists yet on initial aggro
            if (myPath == null || currentWaypoint >= myPath.vectorPath.Count)
                return;

            Vector3 dir = (myPath.vectorPath[currentWaypoint] - transform.position).normalized;
            dir *= speed;

            // Blending toward the waypoint direction by deltaTime × 10 (about 0.17 at 60 fps)
            // smooths turns between waypoints.
            smoothedDir = Vector3.Lerp(smoothedDir, dir, (Time.deltaTime * 10));

            float yDamp;
            if (smoothedDir.y > 0) //if moving upward, don't dampen their velocity
                yDamp = 0;
            else
                yDamp = 3f;

            myBody.velocity = smoothedDir - Vector3.up * yDamp;

            // Waypoints advance within 0.75 units; past the last one the early return above leaves
            // the velocity as it was.
            if (Vector3.Distance(transform.position, myPath.vectorPath[currentWaypoint]) < nextWaypointDistance)
                currentWaypoint++;

            //take the override velocity as dominant...
            if (overrideVelocity != Vector3.zero)
                myBody.velocity = overrideVelocity;
            else
            {
                //smoothly look along the true velocity, not exactly the direction the pathfinder is trying to move them
                Vector3 lookVector = myBody.velocity;
                lookVector.y = 0;
                transform.rotation = Quaternion.Lerp(transform.rotation, (Quaternion.LookRotation(lookVector)), Time.deltaTime * speed);
            }
        }
    }

    void OnPathComplete(Path p)
    {
        // A failed path is ignored and the previous path is kept.
        if (!p.error)
        {
            myPath = p;
            //Reset the waypoint counter
            currentWaypoint = 0;
        }
    }

    Seeker mySeeker;
    Rigidbody myBody;
    float repathTimer = 0;
    float nextWaypointDistance = 0.75f;
    float repathFrequency = 0.25f;
    Vector3 smoothedDir;

    public void recalculatePath()
    {
        if (mySeeker)
            mySeeker.StartPath(transform.position, playerPos, OnPathComplete);
        // The timer resets even without a Seeker, so repath attempts keep the same 0.25 second
        // pace.
        repathTimer = repathFrequency;
    }

    Path myPath;
    int currentWaypoint = 0;
}
