/*
 * Drives the title menu panel: it finds its sibling Options and Level Select panels, creates the
 * fader and music player once, keeps the cursor unlocked, and swaps itself for either sibling.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;
using UnityEngine.Audio;


public class mainMenu : MonoBehaviour
{
    public GameObject faderPlayer;

    GameObject options;
    GameObject lvlSelect;
    public GameObject loadscreen;
    private void Awake()
    {
        options = transform.parent.Find("Options MUST START VISIBLE").gameObject;
        lvlSelect = transform.parent.Find("Level Select").gameObject;
        // Instantiate names copies with a (Clone) suffix, so this check keeps the menu from
        // spawning a second player when it loads again.
        if(!GameObject.Find("_LEVEL FADER AND MUSIC PLAYER_(Clone)"))
        {
            Instantiate(faderPlayer);
        }
    }
    void Update()
    {
        Cursor.lockState = CursorLockMode.None; 
    }


    public void GoLevelSelect()
    {
        loadscreen.SetActive(true);
        StartCoroutine(waitandenablelevelselect());
    }
    IEnumerator waitandenablelevelselect()
    {
        yield return new WaitForEndOfFrame();
        gameObject.SetActive(false);
        lvlSelect.SetActive(true);
    }
    public void GoOptions()
    {
        gameObject.SetActive(false);
        options.SetActive(true);
    }
}
