/*
 * Drives a level elevator. Start writes the active scene's build index on two text children, and a
 * spawn elevator opens at once. Open plays the sounds and the opening animation only once; on a
 * non-spawn elevator it also activates child 2. When the object named Player enters a non-spawn
 * elevator, it closes, hides child 2 and, after a second, asks musicPlayer to fade out toward the
 * next scene.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.SceneManagement;

public class elevator : MonoBehaviour {

    public bool spawnElevator;

    Animation myAnim;
    AudioSource mySource;
    public AudioClip ding;

    /// <summary>
    /// Set by Open so a second call replays nothing.
    /// </summary>
    bool open;

	// Use this for initialization
	void Start () {
        mySource = GetComponent<AudioSource>();
        myAnim = GetComponent<Animation>();
        if (spawnElevator)
        {
            Open();
        }
        transform.GetChild(0).GetComponent<TextMesh>().text = SceneManager.GetActiveScene().buildIndex.ToString();
        transform.GetChild(1).GetComponent<TextMesh>().text = SceneManager.GetActiveScene().buildIndex.ToString();
	}
	
	// Update is called once per frame
	void Update () {
	
	}

    public void Open()
    {
        if (!open)
        {
            mySource.PlayOneShot(mySource.clip, 0.1f);
            mySource.PlayOneShot(ding, 0.33f);
            myAnim.Play("elevator open");
            open = true;
            if (!spawnElevator)
            {
                transform.GetChild(2).gameObject.SetActive(true);
            }
        }
    }

    void OnTriggerEnter(Collider other)
    {
        if (!spawnElevator && other.name == "Player")
        {
            myAnim.Play("elevator close");
            mySource.PlayOneShot(mySource.clip, 0.1f);
            if (!spawnElevator)
            {
            transform.GetChild(2).gameObject.SetActive(false);
            }
            StartCoroutine(WaitAndLoad());
        }
    }

    IEnumerator WaitAndLoad()
    {
        yield return new WaitForSeconds(1f);
        // Only fades when a next build index exists; in the last scene nothing follows the
        // closing.
        if (SceneManager.GetActiveScene().buildIndex + 1 < SceneManager.sceneCountInBuildSettings)
        {
            musicPlayer.instance.FadeOut(SceneManager.GetActiveScene().buildIndex + 1);
        }
    }
}
