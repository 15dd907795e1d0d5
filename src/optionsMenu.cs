/*
 * Runs the options screen. On load it restores settings from a plain text file in the working
 * directory, or writes defaults if there is none. It keeps those settings in static fields that
 * other scripts read and applies them to the player controls, cameras, quality settings and audio
 * mixer. LoadSettings moves values from the file into the statics and the UI controls,
 * UpdateSettings moves them from the controls into the statics and the scene, and SaveSettings
 * writes the statics back out. Navigation switches between a hub and four sub-panels and saves
 * whenever the menu is left, and the snowflake total decides which cheat options the game panel
 * offers.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Audio;
using UnityEngine.PostProcessing;
public class optionsMenu : MonoBehaviour {
    public AudioMixer myMixer;
    public static bool gamepad;
    /// <summary>
    /// Both hold the slider value, but the Y copy carries the invert toggle as its sign, so 25 with
    /// inversion on is kept as -25.
    /// </summary>
    public static int mouseSensitivityX;
    public static int mouseSensitivityY;
    public static bool showCrosshair;
    public static bool vsync;
    public static bool shadows;
    public static bool particles;
    public static bool postProcessing;
    public static bool headBob;
    public static bool screenShake;
    public static int FOV;
    public static int masterVol;
    public static int sfxVol;
    public static int musicVol;
    /// <summary>
    /// These three hold the Mirror Mode toggle and the selected indices of the Weapon Mode and Game
    /// Speed dropdowns.
    /// </summary>
    public static bool cMirrorMode;
    public static int cWeaponCheat;
    public static int cTimeCheat;
    GameObject hub;
    GameObject controlsOptions;
    GameObject gameOptions;
    GameObject graphicsOptions;
    GameObject soundOptions;
    /// <summary>
    /// True while one of the four sub-panels is showing instead of the hub; Back uses it to choose
    /// between returning to the hub and closing the menu.
    /// </summary>
    bool deep;
    /// <summary>
    /// Raised only for the duration of LoadSettings; while it is set, UpdateSettings and
    /// ApplyMirrorMode do nothing, so controls being filled from the file are not read back into
    /// the statics half-loaded.
    /// </summary>
    bool freezeEdits;
    void Awake() {
        // Snowflake data must be loaded before LoadSettings runs, because LoadSettings builds the
        // cheat dropdowns from snowflakeManager.totalSnowflakes.
        snowflakeManager.LoadSnowflakeData();
        hub = transform.Find("HUB").gameObject;
        controlsOptions = transform.Find("Controls").gameObject;
        gameOptions = transform.Find("Game").gameObject;
        graphicsOptions = transform.Find("Graphics").gameObject;
        soundOptions = transform.Find("Sound").gameObject;
        // A missing file is treated as a first run: SetDefaults writes one, so later runs take the
        // load branch.
        if (System.IO.File.Exists("settings.avarice"))
        {
            LoadSettings();
        }
        else
        {
            SetDefaults();
        }
        // Whichever branch ran, the controls now hold the settings, and this pushes them into the
        // statics and the scene.
        UpdateSettings();
    }
    // Start is called before the first frame update
    void Start() {
        // Start repeats the load-or-default step and the apply step, then hides the menu so it
        // starts closed.
        if (System.IO.File.Exists("settings.avarice"))
        {
            LoadSettings();
        }
        else
        {
            SetDefaults();
        }
        UpdateSettings();
        gameObject.SetActive(false);
    }

    // Update is called once per frame
    void Update() {
        // Pause steps back one level while a Main Menu sibling exists; otherwise it closes the
        // whole options screen at once.
        if (Input.GetButtonDown("Pause"))
        {
            if (transform.parent.Find("Main Menu"))
            {
                Back();
            }
            else
            {
                ReturnToMain();
            }
        }
    }

    /// <summary>
    /// Only LoadSettings writes to the UI controls, so the defaults are saved and then loaded back
    /// to make the controls show them too.
    /// </summary>
    public void SetDefaults() {
        gamepad = false;
        mouseSensitivityX = 25;
        mouseSensitivityY = 25;
        showCrosshair = true;
        vsync = false;
        shadows = true;
        particles = true;
        postProcessing = true;
        headBob = true;
        screenShake = true;
        FOV = 90;
        masterVol = 100;
        sfxVol = 100;
        musicVol = 40;
        cMirrorMode = false;
        cWeaponCheat = 0;
        cTimeCheat = 0;
        SaveSettings();
        LoadSettings();
    }

    /// <summary>
    /// Reads every control into the statics, refreshes the value labels, then applies the result to
    /// whichever scene objects are present.
    /// </summary>
    public void UpdateSettings() {
        if (!freezeEdits)
        {
            gamepad = transform.GetChild(1).Find("Gamepad Enabled").GetComponent<Toggle>().isOn;
            mouseSensitivityX = (int)transform.GetChild(1).Find("Mouse Sensitivity").GetComponent<Slider>().value;
            // Inversion has no field of its own: Y sensitivity becomes the negated slider value,
            // and LoadSettings turns it back into the toggle by checking the sign.
            if (transform.GetChild(1).Find("Invert Mouse").GetComponent<Toggle>().isOn)
            {
                mouseSensitivityY = -(int)transform.GetChild(1).Find("Mouse Sensitivity").GetComponent<Slider>().value;
            }
            else
            {
                mouseSensitivityY = (int)transform.GetChild(1).Find("Mouse Sensitivity").GetComponent<Slider>().value;
            }
            transform.GetChild(1).Find("Mouse Sensitivity").GetChild(0).GetComponent<Text>().text = "LOOK SENSITIVITY: " + mouseSensitivityX.ToString();

            showCrosshair = transform.GetChild(2).Find("Show Crosshair").GetComponent<Toggle>().isOn;

            vsync = transform.GetChild(3).Find("Vsync").GetComponent<Toggle>().isOn;
            shadows = transform.GetChild(3).Find("Shadows").GetComponent<Toggle>().isOn;
            particles = transform.GetChild(3).Find("Particles").GetComponent<Toggle>().isOn;
            postProcessing = transform.GetChild(3).Find("Post Effects").GetComponent<Toggle>().isOn;
            headBob = transform.GetChild(3).Find("Head bobbing").GetComponent<Toggle>().isOn;
            screenShake = transform.GetChild(3).Find("Screen Shake").GetComponent<Toggle>().isOn;
            FOV = (int)(transform.GetChild(3).Find("FOV").GetComponent<Slider>().value);
            transform.GetChild(3).Find("FOV").GetChild(0).GetComponent<Text>().text = "FOV: " + FOV.ToString();

            masterVol = (int)transform.GetChild(4).Find("Master").GetComponent<Slider>().value;
            musicVol = (int)transform.GetChild(4).Find("Music").GetComponent<Slider>().value;
            sfxVol = (int)transform.GetChild(4).Find("Sfx").GetComponent<Slider>().value;
            transform.GetChild(4).Find("Master").GetChild(0).GetComponent<Text>().text = "MASTER VOLUME: " + masterVol.ToString();
            transform.GetChild(4).Find("Music").GetChild(0).GetComponent<Text>().text = "MUSIC VOLUME: " + musicVol.ToString();
            transform.GetChild(4).Find("Sfx").GetChild(0).GetComponent<Text>().text = "SFX VOLUME: " + sfxVol.ToString();

            cMirrorMode = transform.GetChild(2).Find("Mirror Mode").GetComponent<Toggle>().isOn;
            cWeaponCheat = transform.GetChild(2).Find("Weapon Mode").GetComponent<Dropdown>().value;
            cTimeCheat = transform.GetChild(2).Find("Game Speed").GetComponent<Dropdown>().value;
            // This runs after the three cheat values are read, so menuScript sees the current
            // choices.
            menuScript.CheckIfCheating();

            QualitySettings.maxQueuedFrames = 0;

            // Scene-side settings apply only when a Player object exists. Sensitivity is divided
            // by 250, so the default 25 reaches the controls component as 0.1, and -25 with
            // inversion as -0.1.
            if (GameObject.Find("Player"))
            {
                controls control = GameObject.Find("Player").GetComponent<controls>();
                control.gamepad = gamepad;
                control.sensitivityX = mouseSensitivityX/250f;
                control.sensitivityY = mouseSensitivityY/250f;
                control.canBob = headBob;
                control.screenShakeEnabled = screenShake;
                GameObject.Find("Main Camera").GetComponent<PostProcessingBehaviour>().enabled = postProcessing;
                GameObject.Find("Gun Camera").GetComponent<PostProcessingBehaviour>().enabled = postProcessing;
                GameObject.Find("Main Camera").GetComponent<Camera>().fieldOfView = FOV;
            }
            if (GameObject.Find("_Meta"))
            {
                // The crosshair is reached by fixed child indices under _Meta, so reordering that
                // hierarchy changes which object gets shown or hidden.
                GameObject.Find("_Meta").transform.GetChild(2).GetChild(0).gameObject.SetActive(showCrosshair);
            }
            if (vsync)
            {
                // The frame rate is capped at the monitor refresh rate but never below 30: 144 Hz
                // gives 144, and a reported 0 gives 30. The value -1 in the other branch removes
                // the explicit cap.
                Application.targetFrameRate = Mathf.Max(30, Screen.currentResolution.refreshRate);
            }
            else
            {
                Application.targetFrameRate = -1;
            }
            if (shadows)
            {
                QualitySettings.shadows = ShadowQuality.All;
            }
            else
            {
                QualitySettings.shadows = ShadowQuality.Disable;
            }


            // Maps the 0–100 sliders onto the mixer curve v^0.15·50−100: 100 gives about -0.2, 40
            // about -13 and 0 gives -100, so most of the range sits near the top.
            myMixer.SetFloat("Master Volume", Mathf.Pow(masterVol, 0.15f) * 50 - 100);
            myMixer.SetFloat("Music Volume", Mathf.Pow(musicVol, 0.15f) * 50 - 100);
            myMixer.SetFloat("Sound Effects Volume", Mathf.Pow(sfxVol, 0.15f) * 50 - 100);
            // UI sounds have no slider of their own and follow the SFX volume.
            myMixer.SetFloat("UI Volume", Mathf.Pow(sfxVol, 0.15f) * 50 - 100);
        }
    }

    /// <summary>
    /// Truncates the file, then appends 17 values one per line in a fixed order. LoadSettings reads
    /// the lines in exactly this order, so adding or moving a setting needs the same change in both
    /// methods.
    /// </summary>
    public void SaveSettings() {
        System.IO.File.WriteAllText("settings.avarice", string.Empty);
        System.IO.StreamWriter writer = new System.IO.StreamWriter("settings.avarice", true);
        writer.WriteLine(gamepad);
        writer.WriteLine(mouseSensitivityX);
        writer.WriteLine(mouseSensitivityY);
        writer.WriteLine(showCrosshair);
        writer.WriteLine(vsync);
        writer.WriteLine(shadows);
        writer.WriteLine(particles);
        writer.WriteLine(postProcessing);
        writer.WriteLine(headBob);
        writer.WriteLine(screenShake);
        writer.WriteLine(FOV);
        writer.WriteLine(masterVol);
        writer.WriteLine(musicVol);
        writer.WriteLine(sfxVol);
        writer.WriteLine(cMirrorMode);
        writer.WriteLine(cWeaponCheat);
        writer.WriteLine(cTimeCheat);
        writer.Close();
    }

    public void LoadSettings() {
        // A line that is missing or fails to parse leaves its field at false or 0. ReadLine
        // returns null past the end of the file, and TryParse writes the type default on failure.
        System.IO.StreamReader reader = new System.IO.StreamReader("settings.avarice", true);
        // Raised before any control is touched and lowered only at the very end, after the reader
        // is closed.
        freezeEdits = true;
        bool.TryParse(reader.ReadLine(), out gamepad);
        int.TryParse(reader.ReadLine(), out mouseSensitivityX);
        int.TryParse(reader.ReadLine(), out mouseSensitivityY);
        transform.GetChild(1).Find("Gamepad Enabled").GetComponent<Toggle>().isOn = gamepad;
        transform.GetChild(1).Find("Mouse Sensitivity").GetComponent<Slider>().value = mouseSensitivityX;
        // A negative stored Y sensitivity is how inversion was saved, so the sign alone restores
        // the toggle.
        if (mouseSensitivityY < 0)
        {
            transform.GetChild(1).Find("Invert Mouse").GetComponent<Toggle>().isOn = true;
        }
        else
        {
            transform.GetChild(1).Find("Invert Mouse").GetComponent<Toggle>().isOn = false;
        }
        transform.GetChild(1).Find("Mouse Sensitivity").GetChild(0).GetComponent<Text>().text = "LOOK SENSITIVITY: " + mouseSensitivityX.ToString();

        bool.TryParse(reader.ReadLine(), out showCrosshair);
        transform.GetChild(2).Find("Show Crosshair").GetComponent<Toggle>().isOn = showCrosshair;

        bool.TryParse(reader.ReadLine(), out vsync);
        bool.TryParse(reader.ReadLine(), out shadows);
        bool.TryParse(reader.ReadLine(), out particles);
        bool.TryParse(reader.ReadLine(), out postProcessing);
        bool.TryParse(reader.ReadLine(), out headBob);
        bool.TryParse(reader.ReadLine(), out screenShake);
        int.TryParse(reader.ReadLine(), out FOV);
        transform.GetChild(3).Find("Vsync").GetComponent<Toggle>().isOn = vsync;
        transform.GetChild(3).Find("Shadows").GetComponent<Toggle>().isOn = shadows;
        transform.GetChild(3).Find("Particles").GetComponent<Toggle>().isOn = particles;
        transform.GetChild(3).Find("Post Effects").GetComponent<Toggle>().isOn = postProcessing;
        transform.GetChild(3).Find("Head bobbing").GetComponent<Toggle>().isOn = headBob;
        transform.GetChild(3).Find("Screen Shake").GetComponent<Toggle>().isOn = screenShake;
        transform.GetChild(3).Find("FOV").GetComponent<Slider>().value = FOV;
        transform.GetChild(3).Find("FOV").GetChild(0).GetComponent<Text>().text = "FOV: " + FOV.ToString();
        int.TryParse(reader.ReadLine(), out masterVol);
        int.TryParse(reader.ReadLine(), out musicVol);
        int.TryParse(reader.ReadLine(), out sfxVol);
        transform.GetChild(4).Find("Master").GetComponent<Slider>().value = masterVol;
        transform.GetChild(4).Find("Music").GetComponent<Slider>().value = musicVol;
        transform.GetChild(4).Find("Sfx").GetComponent<Slider>().value = sfxVol;
        transform.GetChild(4).Find("Master").GetChild(0).GetComponent<Text>().text = "MASTER VOLUME: " + masterVol.ToString();
        transform.GetChild(4).Find("Music").GetChild(0).GetComponent<Text>().text = "MUSIC VOLUME: " + musicVol.ToString();
        transform.GetChild(4).Find("Sfx").GetChild(0).GetComponent<Text>().text = "SFX VOLUME: " + sfxVol.ToString();

        bool.TryParse(reader.ReadLine(), out cMirrorMode);
        int.TryParse(reader.ReadLine(), out cWeaponCheat);
        int.TryParse(reader.ReadLine(), out cTimeCheat);

        transform.GetChild(2).Find("Mirror Mode").GetComponent<Toggle>().isOn = cMirrorMode;

        // Speed modes unlock at snowflake totals of 12, 30, 50 and 72, so the list grows in order.
        // With 35 snowflakes it holds DEFAULT, SLOWMO and FAST...MO, and the saved index picks
        // from that list.
        List<string> timeOptions = new List<string>();
        timeOptions.Add("DEFAULT");
        if (snowflakeManager.totalSnowflakes >= 12)
        {
            timeOptions.Add("SLOWMO");
        }
        if (snowflakeManager.totalSnowflakes >= 30)
        {
            timeOptions.Add("FAST...MO");
        }
        if (snowflakeManager.totalSnowflakes >= 50)
        {
            timeOptions.Add("MARK PAN");
        }
        if (snowflakeManager.totalSnowflakes >= 72)
        {
            timeOptions.Add("UBERCOLD");
        }
        transform.GetChild(2).Find("Game Speed").GetComponent<Dropdown>().ClearOptions();
        transform.GetChild(2).Find("Game Speed").GetComponent<Dropdown>().AddOptions(timeOptions);
        // The saved index is assigned only after the options are rebuilt, so it selects from the
        // current list.
        transform.GetChild(2).Find("Game Speed").GetComponent<Dropdown>().value = cTimeCheat;

        // Weapon modes unlock the same way, at totals of 18, 40, 60 and 80.
        List<string> weaponOptions = new List<string>();
        weaponOptions.Add("DEFAULT");
        if (snowflakeManager.totalSnowflakes >= 18)
        {
            weaponOptions.Add("ALL MELEE");
        }
        if (snowflakeManager.totalSnowflakes >= 40)
        {
            weaponOptions.Add("ALL GUNS");
        }
        if (snowflakeManager.totalSnowflakes >= 60)
        {
            weaponOptions.Add("TOTAL RANDOM");
        }
        if (snowflakeManager.totalSnowflakes >= 80)
        {
            weaponOptions.Add("REVERSED");
        }
        transform.GetChild(2).Find("Weapon Mode").GetComponent<Dropdown>().ClearOptions();
        transform.GetChild(2).Find("Weapon Mode").GetComponent<Dropdown>().AddOptions(weaponOptions);
        transform.GetChild(2).Find("Weapon Mode").GetComponent<Dropdown>().value = cWeaponCheat;

        // The Mirror Mode toggle is hidden below 84 snowflakes and shown at 84 or more.
        if (snowflakeManager.totalSnowflakes < 84)
        {
            transform.GetChild(2).Find("Mirror Mode").gameObject.SetActive(false);
        }
        else
        {
            transform.GetChild(2).Find("Mirror Mode").gameObject.SetActive(true);
        }
        reader.Close();
        freezeEdits = false;
    }
    public void Quit() {
        Application.Quit();
    }

    public void DeleteSave() {
        // Deleting progress takes two steps: this only opens the confirmation object, and
        // ConfirmDeleteSave or CancelDeleteSave closes it.
        transform.GetChild(2).Find("DeleteSaveConfirmation").gameObject.SetActive(true);
    }
    public void CancelDeleteSave() {
        transform.GetChild(2).Find("DeleteSaveConfirmation").gameObject.SetActive(false);
    }
    public void ConfirmDeleteSave() {
        // Progress is reset through snowflakeManager. Outside the scene at build index 0, the
        // music is also faded out.
        snowflakeManager.ResetAll();
        transform.GetChild(2).Find("DeleteSaveConfirmation").gameObject.SetActive(false);
        if (UnityEngine.SceneManagement.SceneManager.GetActiveScene().buildIndex != 0)
        {
            musicPlayer.instance.FadeOut(0);
        }
    }
    /// <summary>
    /// Applies and saves every setting, then restarts the level through menuScript when _Meta is
    /// present. Nothing happens while freezeEdits is set.
    /// </summary>
    public void ApplyMirrorMode() {
        if (!freezeEdits)
        {
            UpdateSettings();
            SaveSettings();
            if (GameObject.Find("_Meta"))
            {
                GameObject.Find("_Meta").GetComponent<menuScript>().Restart();
            }
        }
    }

    /// <summary>
    /// Saves, resets the menu to the hub so the next opening starts there, hides it and reopens
    /// whichever parent screen exists.
    /// </summary>
    void ReturnToMain() {
        UpdateSettings();
        SaveSettings();
        wipe();
        hub.SetActive(true);
        deep = false;
        gameObject.SetActive(false);
        if (transform.parent.Find("Main Menu"))
        {
            transform.parent.Find("Main Menu").gameObject.SetActive(true);
        }
        if (transform.parent.Find("Main Pause Screen"))
        {
            transform.parent.Find("Main Pause Screen").gameObject.SetActive(true);
        }
    }
    /// <summary>
    /// Always saves first. From a sub-panel it returns to the hub; from the hub it closes the menu
    /// and reopens the parent screen.
    /// </summary>
    public void Back() {
        UpdateSettings();
        SaveSettings();
        if (deep)
        {
            wipe();
            hub.SetActive(true);
            deep = false;
        }
        else
        {
            gameObject.SetActive(false);
            if (transform.parent.Find("Main Menu"))
            {
                transform.parent.Find("Main Menu").gameObject.SetActive(true);
            }
            if (transform.parent.Find("Main Pause Screen"))
            {
                transform.parent.Find("Main Pause Screen").gameObject.SetActive(true);
            }
        }
    }
    /// <summary>
    /// Hides the hub and all four panels. Each Go method calls this before showing its own panel,
    /// so exactly one panel is visible, and then sets deep.
    /// </summary>
    void wipe() {
        hub.SetActive(false);
        controlsOptions.SetActive(false);
        gameOptions.SetActive(false);
        graphicsOptions.SetActive(false);
        soundOptions.SetActive(false);
    }

    public void GoControls() {
        wipe();
        controlsOptions.SetActive(true);
        deep = true;
    }
    public void GoGame() {
        wipe();
        gameOptions.SetActive(true);
        deep = true;
    }
    public void GoGraphics() {
        wipe();
        graphicsOptions.SetActive(true);
        deep = true;
    }
    public void GoSound() {
        wipe();
        soundOptions.SetActive(true);
        deep = true;
    }
}
