/*
 * Runs the in-level HUD and menus. One instance finds the pause, game-over, loading,
 * level-complete and crosshair UI by child position in Awake, counts level time in Update, and
 * handles restart, pause and exit input. Victory hands off to a coroutine that records earned
 * snowflakes in snowflakeManager.FlakeData, indexed by build index minus one. That coroutine saves
 * them and animates the result rows one after another. GameOver shows the death popup and eases
 * time to a crawl. Static fields such as instance, paused, timerGoing, isCheating and
 * crosshairPieces are shared, so Awake must run before SetCrosshairSize is used.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;
using UnityEngine.Audio;

public class menuScript : MonoBehaviour
{
    public static menuScript instance;
    private void Awake()
    {//SINGLETON
        if (instance == null)
        { instance = this; }
        else if (instance != this)
        { Destroy(gameObject); }

        // Each level starts at the speed chosen by the time option, with the shared timer flag
        // running.
        resetTime();
        timerGoing = true;

        pauseScreen = transform.GetChild(2).Find("Pause Menu").gameObject;
        mainPause = pauseScreen.transform.GetChild(0).gameObject;
        optionsPause = pauseScreen.transform.GetChild(1).gameObject;
        
        // Setting paused true first makes TogglePause take its unpause branch, which hides the
        // pause screen and restores the sound-effects volume. It must come after the pauseScreen
        // lookup above, since that branch uses it.
        paused = true; //FORCE SWITCH TO UNPAUSED
        TogglePause();

        deathScreen = transform.GetChild(2).Find("Game Over Popup").gameObject;
        loading = transform.GetChild(2).Find("Loading Popup").gameObject;

        deathScreen.SetActive(false);
        enemiesKilled = deathScreen.transform.GetChild(1).GetComponent<Text>();

        loading.SetActive(false);
        mySource = GetComponent<AudioSource>();

        winScreen = transform.GetChild(2).Find("Level Complete").gameObject;
        winScreen.SetActive(false);
        winImage = winScreen.transform.Find("Overlay").GetComponent<Image>();
        clearedRect = winScreen.transform.GetChild(0).GetComponent<RectTransform>();
        timeRect = winScreen.transform.GetChild(1).GetComponent<RectTransform>();
        timetxt = timeRect.GetChild(0).GetComponent<Text>();
        meleeRect = winScreen.transform.GetChild(2).GetComponent<RectTransform>();
        gunsRect = winScreen.transform.GetChild(3).GetComponent<RectTransform>();

        // Pieces 0 and 1 are used as the vertical bars and 2 and 3 as the horizontal ones by
        // SetCrosshairSize, so child order under the crosshair matters.
        crosshairPieces = new RectTransform[4];
        for (int i = 0; i < crosshairPieces.Length; i++)
        {
            crosshairPieces[i] = instance.transform.GetChild(2).GetChild(0).GetChild(i).GetComponent<RectTransform>();
        }

        timerText = transform.GetChild(2).Find("Timer").GetComponent<Text>();

        // Runs last because it needs pauseScreen and the snowFlake sprite already set.
        SetPauseMenuStats();

    }

    void SetPauseMenuStats()
    {
        // Build index 22 gets no stats. For every other scene the record is FlakeData[buildIndex -
        // 1], so scene 1 reads entry 0.
        if(SceneManager.GetActiveScene().buildIndex == 22)
        {
            return;
        }
        // Each of the four rows under the pause screen's third child has a label at child 0 and an
        // icon at child 1. An earned record swaps in the snowflake and tints both with Color.white
        // * 0.9f, which also scales alpha to 0.9.
        if (snowflakeManager.FlakeData[SceneManager.GetActiveScene().buildIndex -1].complete)
        {
            pauseScreen.transform.GetChild(2).GetChild(0).GetChild(1).GetComponent<Image>().sprite = snowFlake;
            pauseScreen.transform.GetChild(2).GetChild(0).GetChild(1).GetComponent<Image>().color = Color.white * 0.9f;
            pauseScreen.transform.GetChild(2).GetChild(0).GetChild(0).GetComponent<Text>().color = Color.white * 0.9f;
        }
        // The time row always shows par, e.g. a par of 7.5 prints TIME:  07.50.
        pauseScreen.transform.GetChild(2).GetChild(1).GetChild(0).GetComponent<Text>().text = "TIME:  " + parTime.ToString("00.00");
        if (snowflakeManager.FlakeData[SceneManager.GetActiveScene().buildIndex -1].time)
        {
            pauseScreen.transform.GetChild(2).GetChild(1).GetChild(1).GetComponent<Image>().sprite = snowFlake;
            pauseScreen.transform.GetChild(2).GetChild(1).GetChild(1).GetComponent<Image>().color = Color.white * 0.9f;
            pauseScreen.transform.GetChild(2).GetChild(1).GetChild(0).GetComponent<Text>().color = Color.white * 0.9f;
        }
        
        if (snowflakeManager.FlakeData[SceneManager.GetActiveScene().buildIndex -1].melee)
        {
            pauseScreen.transform.GetChild(2).GetChild(2).GetChild(1).GetComponent<Image>().sprite = snowFlake;
            pauseScreen.transform.GetChild(2).GetChild(2).GetChild(1).GetComponent<Image>().color = Color.white * 0.9f;
            pauseScreen.transform.GetChild(2).GetChild(2).GetChild(0).GetComponent<Text>().color = Color.white * 0.9f;
        }
        if (snowflakeManager.FlakeData[SceneManager.GetActiveScene().buildIndex -1].guns)
        {
            pauseScreen.transform.GetChild(2).GetChild(3).GetChild(1).GetComponent<Image>().sprite = snowFlake;
            pauseScreen.transform.GetChild(2).GetChild(3).GetChild(1).GetComponent<Image>().color = Color.white * 0.9f;
            pauseScreen.transform.GetChild(2).GetChild(3).GetChild(0).GetComponent<Text>().color = Color.white * 0.9f;
        }
    }
    void Start()
    {
        // isCheating is static, so it is cleared here before a check that can only set it true.
        isCheating = false;
        CheckIfCheating();
    }

    /// <summary>
    /// Maps the time cheat option to game speed: 1 gives 0.5, 2 gives 1.5, and any other value
    /// gives 1.0. TogglePause also calls it on unpause.
    /// </summary>
    public static void resetTime()
    {
        if (optionsMenu.cTimeCheat == 1)
        { timeManager.ChangeGameSpeed(0.5f); }
        else if (optionsMenu.cTimeCheat == 2)
        { timeManager.ChangeGameSpeed(1.5f); }
        else
        { timeManager.ChangeGameSpeed(1.0f); }
    }
    public static GameObject player;
    private GameObject deathScreen;

    private GameObject loading;

    private GameObject pauseScreen;

    GameObject mainPause;
    GameObject optionsPause;
    
    Text enemiesKilled;

    public AudioSource mySource;
    public AudioClip goldSound;

    Image winImage;
    GameObject winScreen;

    RectTransform clearedRect;
    RectTransform timeRect;
    RectTransform meleeRect;
    RectTransform gunsRect;

    Text timetxt;

    public Sprite snowFlake;
    /// <summary>
    /// Read at victory to award the melee and guns records; both start true.
    /// </summary>
    public bool meleeOnly = true;
    public bool gunsOnly = true;

    Text timerText;
    string timerBuffer;

    /// <summary>
    /// Static, so once Victory clears it the timer stops and further Victory calls do nothing until
    /// Awake sets it again.
    /// </summary>
    public static bool timerGoing = true;


    /// <summary>
    /// Target seconds for the time record, compared to timer with a 0.005 margin.
    /// </summary>
    public float parTime;
    float timer = 0f;
    /// <summary>
    /// Shown value that counts up to timer during the results animation.
    /// </summary>
    float delayedTimer;

    private bool gameOver = false;
    public static bool paused = true;

    public AudioMixer myMixer;

    /// <summary>
    /// Seconds the Restart button has been held, measured in unscaled time.
    /// </summary>
    float restartHold = 0;
    /// <summary>
    /// Lets the old-records display in SmoothDisplayStats run only once.
    /// </summary>
    bool checkedRecords = false;

    /// <summary>
    /// Set when a weapon or time cheat option is on. It blocks saving records and the gold effects.
    /// </summary>
    static bool isCheating;

    static RectTransform[] crosshairPieces;
    
    void Update()
    {
        // Uses scaled time, so the level time follows the game speed and stops while paused at
        // time scale 0.
        if (timerGoing) { timer = timer + Time.deltaTime; }

        if (gameOver)
        {
            // After a game over, a single press restarts at once.
            if (Input.GetButtonDown("Restart"))
            {
                Restart();
            }
        }

        // Otherwise holding Restart for one second restarts. Unscaled time lets the hold count
        // while paused, and releasing resets it to zero.
        if (Input.GetButton("Restart"))
        {
            restartHold = restartHold + Time.unscaledDeltaTime;
            if (restartHold >= 1)
            {
                Restart();
                restartHold = 0;
            }

        }
        else
        {
            restartHold = 0;
        }

        if (Input.GetButtonDown("Pause"))
        {
            TogglePause();
        }

        if (!paused)
        {
            // Re-locks the cursor every frame during play, since the pause menu and BackToMenu
            // unlock it.
            Cursor.lockState = CursorLockMode.Locked;
        }
    }

    public void Restart()
    {
        Destroy(this);  //GET RID OF OUR WEIRD DOUBLEMENU THING!
        Destroy(enemyManager.instance);
        // Removes this component and the enemy manager first, then asks the music player to fade
        // out with the current build index.
        musicPlayer.instance.FadeOut(SceneManager.GetActiveScene().buildIndex);
    }

    public void TogglePause(int forcedState = -1)
    {
        // -1 flips paused, 0 forces play and 1 forces pause. Any other value keeps the current
        // state but still reapplies its effects.
        switch (forcedState)
        {
            case -1:
                paused = !paused;
                break;
            case 0:
                paused = false;
                break;
            case 1:
                paused = true;
                break;
        }


        if (paused)
        {
            // After a game over the time scale is left alone, so SlowlyFreezeTime keeps control of
            // it.
            if (!gameOver)
            {
                Time.timeScale = 0;
            }
            pauseScreen.SetActive(true);
            Cursor.lockState = CursorLockMode.None; //PAUSE CUR LOCK STATE
            myMixer.SetFloat("Sound Effects Volume", -100); //Mute world while paused
        }
        else
        {
            if (!gameOver)
            {
                resetTime();
            }
            pauseScreen.SetActive(false);
            // Converts the sfxVol option to mixer decibels: sfxVol 1 gives 1 * 50 - 100 = -50, and
            // 0 gives -100, the same as the paused mute.
            myMixer.SetFloat("Sound Effects Volume", Mathf.Pow(optionsMenu.sfxVol, .15f) * 50 - 100); //unmuteworld
            
        }
    }

    public void GoOptions()
    {
        mainPause.SetActive(false);
        optionsPause.SetActive(true);
    }

    public void BackToMenu()
    {
        Cursor.lockState = CursorLockMode.None; //EXIT CURSORLOCKS
        // Restores normal speed before leaving, so the menu does not keep a cheat or frozen time
        // scale. Then the music player fades to build index 0.
        timeManager.ChangeGameSpeed(1);
        musicPlayer.instance.FadeOut(0);
    }

    public static void CheckIfCheating()
    {
        // Only ever sets the flag true; Start clears it first.
        if (optionsMenu.cWeaponCheat != 0 || optionsMenu.cTimeCheat != 0)
        {
            isCheating = true;
        }
    }
    public void Victory()
    {
        // The guard needs no game over and a running timer. Clearing timerGoing below closes it,
        // so victory plays once per level.
        if (instance.gameOver == false && timerGoing == true)
        {
            // Makes the player invulnerable while the results play.
            GameObject.Find("Player").GetComponent<health>().god = true;
            winScreen.SetActive(true);


            timerGoing = false;



            elevator[] allofem = FindObjectsOfType<elevator>();
            for (int i = 0; i < allofem.Length; i++)
            {
                allofem[i].Open();
            }

            StartCoroutine(SmoothDisplayStats());
        }
    }
    IEnumerator SmoothDisplayStats()
    {
        // Before the new result is written, rows already earned get a faded snowflake at alpha
        // 0.33, so old records look different from new ones.
        if (checkedRecords == false)
        {
            if (snowflakeManager.FlakeData[SceneManager.GetActiveScene().buildIndex - 1].complete)
            {
                clearedRect.GetChild(1).GetComponent<Image>().sprite = snowFlake;
                clearedRect.GetChild(1).GetComponent<Image>().color = new Color(1, 1, 1, 0.33f);
            }
            if (snowflakeManager.FlakeData[SceneManager.GetActiveScene().buildIndex - 1].time)
            {
                timeRect.GetChild(1).GetComponent<Image>().sprite = snowFlake;
                timeRect.GetChild(1).GetComponent<Image>().color = new Color(1, 1, 1, 0.33f);

            }
            if (snowflakeManager.FlakeData[SceneManager.GetActiveScene().buildIndex - 1].melee)
            {
                meleeRect.GetChild(1).GetComponent<Image>().sprite = snowFlake;
                meleeRect.GetChild(1).GetComponent<Image>().color = new Color(1, 1, 1, 0.33f);
            }
            if (snowflakeManager.FlakeData[SceneManager.GetActiveScene().buildIndex - 1].guns)
            {
                gunsRect.GetChild(1).GetComponent<Image>().sprite = snowFlake;
                gunsRect.GetChild(1).GetComponent<Image>().color = new Color(1, 1, 1, 0.33f);

            }


            checkedRecords = true;
        }
        // Flags are only ever set true here, so a worse run cannot lose a saved record, and
        // nothing is saved while cheating.
        if (!isCheating)
        {
            snowflakeManager.FlakeData[SceneManager.GetActiveScene().buildIndex - 1].complete = true;

            // The margin matches the two-decimal display: a timer of 30.004 against par 30.00
            // prints 30.00 and counts.
            if (timer <= parTime + 0.005)
            {
                snowflakeManager.FlakeData[SceneManager.GetActiveScene().buildIndex - 1].time = true;
            }

            if (meleeOnly)
            {
                snowflakeManager.FlakeData[SceneManager.GetActiveScene().buildIndex - 1].melee = true;
            }

            if (gunsOnly)
            {
                snowflakeManager.FlakeData[SceneManager.GetActiveScene().buildIndex - 1].guns = true;
            }

            snowflakeManager.SaveSnowflakeData();
        }

        // Refreshes the pause menu so it shows the records just earned.
        SetPauseMenuStats();

        // Fills by scaled time, one full fill per second at normal speed.
        while (winImage.fillAmount < 1f)
        {
            winImage.fillAmount = winImage.fillAmount + Time.deltaTime;
            yield return new WaitForEndOfFrame();
        }
        mySource.volume = 0.5f;
        // Each row lerps toward a target 10 units past its loop limit, e.g. 220 against 210. Lerp
        // only approaches its target, so an exact target would never end the loop.
        while (clearedRect.anchoredPosition.x < 210)
        {
            clearedRect.anchoredPosition = Vector2.Lerp(clearedRect.anchoredPosition, new Vector2(220, clearedRect.anchoredPosition.y), Time.unscaledDeltaTime * 10);
            yield return new WaitForEndOfFrame();
        }
        if (!isCheating)
        {
            mySource.PlayOneShot(goldSound);


            clearedRect.GetChild(1).GetComponent<Image>().sprite = snowFlake;
            clearedRect.GetChild(1).GetComponent<Animation>().Play();
        }

        yield return new WaitForSeconds(0.25f);

        while (timeRect.anchoredPosition.x < 375)
        {
            timeRect.anchoredPosition = Vector2.Lerp(timeRect.anchoredPosition, new Vector2(385, timeRect.anchoredPosition.y), Time.unscaledDeltaTime * 10);
            timetxt.text = "TIME:  " + delayedTimer.ToString("00.00") + " / " + parTime.ToString("00.00");
            yield return new WaitForEndOfFrame();
        }
        mySource.Stop();


        // Counts the shown time up at 50 seconds per real second, so a 25-second run takes half a
        // second. The source's clip is restarted whenever it stops, giving a running tick.
        while (delayedTimer < timer) 
        {
            if(!mySource.isPlaying)
            {
                mySource.Play();
            }
            delayedTimer = Mathf.MoveTowards(delayedTimer, timer, Time.unscaledDeltaTime * 50);
            timetxt.text = "TIME:  " + delayedTimer.ToString("00.00") + " (" + parTime.ToString("00.00") + ")";
            yield return new WaitForEndOfFrame();
        }
        mySource.Stop();
        // Pitch rises 0.2 here and after each later chime, so the sounds climb.
        mySource.pitch += 0.2f;

        if (timer <= parTime + 0.005f && !isCheating)
        {

            // The gold colour marks a time within par.
            timetxt.text = "TIME:  <color=#E59300FF>" + delayedTimer.ToString("00.00") + "</color> (" + parTime.ToString("00.00") + ")";
            mySource.PlayOneShot(goldSound);
            mySource.pitch += 0.2f;

            timeRect.GetChild(1).GetComponent<Image>().sprite = snowFlake;
            timeRect.GetChild(1).GetComponent<Animation>().Play();
        }

        yield return new WaitForSeconds(0.25f);

        while (meleeRect.anchoredPosition.x < 390)
        {
            meleeRect.anchoredPosition = Vector2.Lerp(meleeRect.anchoredPosition, new Vector2(400, meleeRect.anchoredPosition.y), Time.unscaledDeltaTime * 10);
            yield return new WaitForEndOfFrame();
        }
        if (meleeOnly && !isCheating)
        {

            mySource.PlayOneShot(goldSound);
            mySource.pitch += 0.2f;


            meleeRect.GetChild(1).GetComponent<Image>().sprite = snowFlake;
            meleeRect.GetChild(1).GetComponent<Animation>().Play();
        }
        yield return new WaitForSeconds(0.25f);

        while (gunsRect.anchoredPosition.x < 460)
        {
            gunsRect.anchoredPosition = Vector2.Lerp(gunsRect.anchoredPosition, new Vector2(470f, gunsRect.anchoredPosition.y), Time.unscaledDeltaTime * 10);
            yield return new WaitForEndOfFrame();
        }
        if (gunsOnly && !isCheating)
        {

            mySource.PlayOneShot(goldSound);
            mySource.pitch += 0.2f;

            gunsRect.GetChild(1).GetComponent<Image>().sprite = snowFlake;
            gunsRect.GetChild(1).GetComponent<Animation>().Play();
        }
        yield return new WaitForSeconds(0.25f);
    }

    public void GameOver()
    {
        // Runs once. The kill count is total minus those still alive, e.g. 12 total with 3 live
        // shows 9/12, then the level time.
        if (gameOver == false)
        {
            StartCoroutine(SlowlyFreezeTime());
            deathScreen.SetActive(true);

            enemiesKilled.text = "<color=#FFFFFF>" + (enemyManager.totalEnemies - enemyManager.liveEnemies.Count) + "</color>/<color=#FFFFFF>" + enemyManager.totalEnemies + "</color><b> ENEMIES SLEIGHN IN </b><color=#FFFFFF>" + timer.ToString("00.00") + "</color>";

            gameOver = true;
        }
    }

    /// <summary>
    /// Eases the time scale toward 0.01 each frame using unscaled time, so the slowdown is not
    /// itself slowed.
    /// </summary>
    IEnumerator SlowlyFreezeTime()
    {
        while (Time.timeScale > 0.01f)
        {
            timeManager.ChangeGameSpeed(Mathf.Lerp(Time.timeScale, 0.01f, Time.unscaledDeltaTime * 3));
            yield return new WaitForEndOfFrame();
        }

    }

   

    /// <summary>
    /// Pieces 0 and 1 are vertical bars w wide and l long, set y below and above centre. Pieces 2
    /// and 3 are horizontal bars l long and w tall, set x right and left. With x = y = 6 and the
    /// defaults, each 2 by 10 bar sits 6 units from centre.
    /// </summary>
    public static void SetCrosshairSize(int x, int y, int w = 2, int l = 10)
    {
        crosshairPieces[0].anchoredPosition = new Vector2(0, -y);
        crosshairPieces[0].sizeDelta = new Vector2(w, l);

        crosshairPieces[1].anchoredPosition = new Vector2(0, y);
        crosshairPieces[1].sizeDelta = new Vector2(w, l);

        crosshairPieces[2].anchoredPosition = new Vector2(x, 0);
        crosshairPieces[2].sizeDelta = new Vector2(l, w);

        crosshairPieces[3].anchoredPosition = new Vector2(-x, 0);
        crosshairPieces[3].sizeDelta = new Vector2(l, w);
    }
}
