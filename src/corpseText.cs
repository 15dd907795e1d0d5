/*
 * Shows a floating text over a corpse or a stunned target. Each Reset starts it at zero scale with
 * a random offset and roll. Update then turns it toward the player and, 0.1 s later, plays its
 * sound and grows it toward 1.5 before settling at 1. Once lifeTime runs out it pops up once more,
 * then shrinks to nothing and deactivates. While velocity is zero it rides myCorpse plus the
 * offset; otherwise it falls under a gravity of 20 units/s². Both sizes carry a negative x,
 * mirroring the object on that axis.
 */
using UnityEngine;

public class corpseText : MonoBehaviour {

    public Transform myCorpse;
    Transform player;
    RectTransform myTransform;

    Vector3 normalSize;
    Vector3 bigSize;

    float lifeTime;
    bool growing;
    bool leaving;

    Vector3 offset;

    Vector3 velocity;

    float rotation;

    bool played;
    AudioSource mySource;

	// Use this for initialization
	void Start () {
        myTransform = GetComponent<RectTransform>();
        if (GameObject.Find("Player"))
        {
            player = GameObject.Find("Player").transform;
        }
        normalSize = new Vector3(-1, 1, 1);
        bigSize = new Vector3(-1.5f, 1.5f, 1.5f);
        mySource = GetComponent<AudioSource>();
	}

    void OnEnable () {
        Reset();
    }

    public void Reset () {
        transform.localScale = Vector3.zero;
        growing = true;
        leaving = false;
        played = false;
        lifeTime = 1.5f;
        // A random point within half a unit, lowered by 0.25, so the vertical offset falls between
        // -0.75 and 0.25.
        offset = (((Random.insideUnitSphere) * 0.5f) - (Vector3.up * 0.25f));
        // The integer overload returns a whole number of degrees from -30 to 29, applied as a roll
        // about the facing axis in Update.
        rotation = Random.Range(-30, 30);
        gameObject.SetActive(true);
    }
	
	// Update is called once per frame
	void Update () {
        if (!player)
        {
            return;
        }
        transform.LookAt(player.position);
        transform.rotation = transform.rotation * Quaternion.AngleAxis(rotation, Vector3.forward);

        lifeTime -= Time.deltaTime;

        // Reset sets lifeTime to 1.5, so growth and the sound start 0.1 s after a reset.
        if (lifeTime < 1.4f && growing)
        {
            if (!played)
            {
                mySource.Play();
                played = true;
            }
            // Lerp only approaches its target, so growth is called finished 0.1 short of bigSize,
            // at a y scale of 1.4.
            if (transform.localScale.y < bigSize.y-0.1f)
            {
                transform.localScale = Vector3.Lerp(transform.localScale, bigSize, Time.deltaTime * 10f);
            }
            else
            {
                growing = false;
                if (lifeTime < 0)
                {
                    leaving = true;
                }
            }
        }
        if (!growing)
        {
            if (lifeTime > 0)
            {
                transform.localScale = Vector3.Lerp(transform.localScale, normalSize, Time.deltaTime * 10f);
            }
        }

        // After the settle, an expired lifeTime re-arms growing, which gives a second pop to 1.4;
        // this time the growing branch sets leaving.
        if (lifeTime < 0 && !leaving && !growing)
        {
            growing = true;
        }

        if (leaving)
        {
            transform.localScale = Vector3.Lerp(transform.localScale, Vector3.zero, Time.deltaTime * 10f);
            // Vector3 equality in Unity is approximate, so this fires once the shrinking scale is
            // within a tiny tolerance of zero.
            if (transform.localScale == Vector3.zero)
            {
                gameObject.SetActive(false);
            }
        }

        if (velocity.magnitude != 0)
        {
            velocity.y -= Time.deltaTime * 20;
            transform.position += velocity * Time.deltaTime;
        }
        else if (myCorpse != null)
        {
            transform.position = myCorpse.position + offset;
        }
	}
}
