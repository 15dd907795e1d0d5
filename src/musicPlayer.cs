/*
 * Persists across scenes as a single instance that plays music, fades a black overlay with a
 * random tip between scenes, and shows an unlock popup. FadeOut runs a coroutine that raises the
 * overlay alpha and then loads the target scene, or scene 0 if that level is locked. Each scene
 * load triggers FadeIn, whose coroutine lowers the same alpha field. Halfway through, it decides
 * whether a level or the menu is showing and picks music to match. Update restarts music whenever
 * the source stops. The static fading flag blocks a second fade-out while one is running.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class musicPlayer : MonoBehaviour
{
    public static musicPlayer instance = null;

    bool inMainMenu = true;		// allow switch songs after level ends
    static AudioSource mySource;
    public AudioClip[] songs;
    public AudioClip cheevo;

    float maxVolume = 0.25f;

    // Fade
    static Image blackness;
    static Text tip;
    /// <summary>
    /// Starts at 1, so the first scene begins fully black and fades in.
    /// </summary>
    float alpha = 1;
    bool goin2LvlSelect;
    static bool fading; 

    // Unlock Popup
    static Image unlockImg;
    static Text unlockTxt;
    float popupAlpha;
    bool fadedPopupIn;


    void Awake()
    {
        if( instance == null ) {
            instance = this;
        } else if( instance != this ) {
            Destroy( gameObject );
            return;
        }

        // Only the kept instance sets the static fields below and listens for scene loads.
        DontDestroyOnLoad( gameObject );
        mySource = GetComponent<AudioSource>();
        blackness = transform.GetChild( 0 ).GetComponent<Image>();
        tip = transform.GetChild( 1 ).GetComponent<Text>();
        unlockImg = transform.GetChild( 2 ).GetComponent<Image>();
        unlockTxt = unlockImg.transform.GetChild( 0 ).GetComponent<Text>();

        SceneManager.sceneLoaded += FadeIn;
        // Also starts a fade-in at once for the scene that is active now.
        FadeIn( SceneManager.GetActiveScene(), LoadSceneMode.Single );
    }


    void Update()
    {
        // A finished clip stops the source, which triggers the choice of the next song.
        if( !mySource.isPlaying )
            SwitchSong();
    }

    void SwitchSong()
    {
        // No music starts until splash.played is true.
        if( !splash.played )
            return;

        if( inMainMenu ) {
            if( !mySource.isPlaying || mySource.clip != songs[0] ) {
                mySource.clip = songs[0];
                mySource.Play();
            }
        } else if( !mySource.isPlaying || mySource.clip == songs[0] ) {
            bool foundNewSong = false;

            while( !foundNewSong ) {
                // no intro song in main level rotation
                int whichSong = Random.Range( 1, songs.Length );
                if( mySource.clip != songs[whichSong] ) {
                    mySource.clip = songs[whichSong];
                    foundNewSong = true;
                }
            }
            mySource.Play();
        }
    }


    public void FadeOut(int levelToLoad)
    {
        // A call made while a fade-out runs is ignored.
        if( !fading )
        {
            UpdateTip();
            fading = true;
            StartCoroutine( SlowlyFadeOut( levelToLoad ) );
        }
    }


    IEnumerator SlowlyFadeOut( int levelToLoad )
    {
        if( levelToLoad == 0 )
            inMainMenu = true;

        while( alpha < 1 )
        {
            // Uses unscaled time, so the fade works even when game speed is changed. At 5 per
            // second, it takes about 0.2 seconds.
            alpha += Time.unscaledDeltaTime * 5.0f;
            
            if( menuScript.instance )
                menuScript.instance.mySource.volume = 0.75f - alpha;

            // Music fades out only when heading to the menu; level music keeps playing across the
            // load.
            if( inMainMenu )
                mySource.volume = 1 - alpha;

            blackness.color = new Color( 0, 0, 0, alpha );
            tip.color = new Color( 0.9f, 0.9f, 0.9f, alpha );

            yield return new WaitForEndOfFrame();
        }

        if( inMainMenu ) 
            mySource.volume = 0;

        blackness.color = Color.black;
        tip.color = new Color( 0.9f, 0.9f, 0.9f, 1 );


        // Cleared before the load starts, so the next scene can fade out again.
        fading = false;

        if( snowflakeManager.IsLevelUnlocked( levelToLoad ) )
         {
            SceneManager.LoadSceneAsync( levelToLoad );
        } else
        {
            // A locked level sends the player to scene 0, and the flag tells the next fade-in to
            // open level select.
            goin2LvlSelect = true;
            SceneManager.LoadSceneAsync( 0 );
        }
    }


    void FadeIn( Scene scene, LoadSceneMode mode )
    {        
        StartCoroutine( SlowlyFadeIn() );
    }

    IEnumerator SlowlyFadeIn()
    {
        if( goin2LvlSelect )
        {
            GameObject.Find( "Main Menu" ).GetComponent<mainMenu>().GoLevelSelect();
            Cursor.lockState = CursorLockMode.None;
            goin2LvlSelect = false;
        }

        bool startedLevel = false;

        while( alpha > 0 )
        {
            // For each frame of the fade, it calls menuScript.resetTime when a Player object
            // exists, otherwise it sets game speed to 1.
            if( GameObject.Find( "Player" ) )
                menuScript.resetTime();
            else
                timeManager.ChangeGameSpeed( 1 );


            // Uses scaled time, unlike the fade-out.
            alpha -= Time.deltaTime * 5.0f;
            blackness.color = new Color( 0, 0, 0, alpha );
            tip.color = new Color( 0.9f, 0.9f, 0.9f, alpha );

            if( inMainMenu )
                mySource.volume = 1 - alpha;

            // Runs once, at the halfway point. A Player object means a level, so the player is
            // woken and level music is chosen; otherwise menu music is chosen.
            if( !startedLevel && alpha <= 0.5f )
            {
                if( GameObject.Find( "Player" ) )
                {
                    GameObject.Find( "Player" ).GetComponent<controls>().sleeping = false;
                    inMainMenu = false;
                }
                else    // Level Select?
                    inMainMenu = true;

                SwitchSong();

                startedLevel = true;
            }

            yield return new WaitForEndOfFrame();
        }

        blackness.color = Color.clear;
        tip.color = Color.clear;
        // After the fade-in, the volume ends at full even if it was lowered for the menu.
        mySource.volume = 1;
    }


    void UpdateTip()
    {
        // The integer overload excludes the maximum, so the range is 0 to 20, one value for each
        // case below.
        int whichTip = Random.Range( 0,21 );

        tip.text = "TIP: ";

        switch( whichTip )
        {
            case 0: tip.text += "STANDING ENEMIES CAN'T HEAR GUNSHOTS"; break;
            case 1: tip.text += "ENEMY MOVEMENTS AREN'T RANDOM"; break;
            case 2: tip.text += "DIVE INTO ENEMIES TO STUN THEM"; break;
            case 3: tip.text += "THROW WEAPONS AT ENEMIES TO STUN THEM"; break;
            case 4: tip.text += "DOGS CAN'T HEAR GUNSHOTS"; break;
            case 5: tip.text += "GREEN WEAPONS HAVE FULL AMMO"; break;
            case 6: tip.text += "RED WEAPONS HAVE NO AMMO"; break;
            case 7: tip.text += "DOGS ARE LESS SUSCEPTIBLE TO STUNS"; break;
            case 8: tip.text += "KNIVES DON'T WORK WELL AGAINST DOGS"; break;
            case 9: tip.text += "THROW SHARP WEAPONS AT ENEMIES TO KILL THEM"; break;
            case 10: tip.text += "MELEE WEAPONS SPAWN IN ANY LEVEL YOU START WITH A GUN"; break;
            case 11: tip.text += "GUNS SPAWN IN ANY LEVEL YOU START WITH A MELEE WEAPON"; break;
            case 12: tip.text += "TOMMY GUNS GET MORE ACCURATE THE LONGER YOU HOLD THE TRIGGER"; break;
            case 13: tip.text += "DYING IS OK"; break;
            case 14: tip.text += "BUY ARKSHOT"; break;
            case 15: tip.text += "PATROLLING ENEMIES HEAR GUNSHOTS WHEN NEARBY"; break;
            case 16: tip.text += "HOLD DOWN SPACE TO SLIDE FOR LONGER AFTER A DIVE"; break;
            case 17: tip.text += "ENEMIES MAKE A NOISE WHEN THEY NOTICE YOU"; break;
            case 18: tip.text += "KEEP AN EAR OUT FOR ENEMY FOOTSTEPS"; break;
            case 19: tip.text += "SOMETIMES BEING MORE AGGRESSIVE CAN MAKE A LEVEL EASIER"; break;
            case 20: tip.text += "HOLD R TO RESTART AT ANY TIME (EVEN WHEN ALIVE)"; break;
        }
    }

    public void ShowUnlock(string info)
    {
        // The sound plays through the AudioSource on the object named _Meta.
        GameObject.Find("_Meta").GetComponent<AudioSource>().PlayOneShot( cheevo );
        unlockTxt.text = info;
        popupAlpha = 0;
        fadedPopupIn = false;
        StartCoroutine( FadePopup() );
    }

    IEnumerator FadePopup()
    {
        // popupAlpha climbs toward 20 at 5 per second, so the popup holds for about 4 seconds. It
        // is then set to 1 and fades out in about 0.2 seconds.
        while( popupAlpha < 20 && !fadedPopupIn )
        {
            popupAlpha += Time.unscaledDeltaTime * 5.0f;
            unlockImg.color = new Color( 1, 1, 1, popupAlpha );
            unlockTxt.color = new Color( 0.75f, 0, 0, popupAlpha );

            yield return new WaitForEndOfFrame();
        }

        popupAlpha = 1;
        fadedPopupIn = true;

        while( popupAlpha > 0 )
        {
            popupAlpha -= Time.unscaledDeltaTime * 5.0f;
            unlockImg.color = new Color( 1, 1, 1, popupAlpha );
            unlockTxt.color = new Color( 0.75f, 0, 0, popupAlpha );
            yield return new WaitForEndOfFrame();
        }

        popupAlpha = 0;
        unlockImg.color = new Color( 1, 1, 1, popupAlpha );
        unlockTxt.color = new Color( 0.75f, 0, 0, popupAlpha );
    }

}
