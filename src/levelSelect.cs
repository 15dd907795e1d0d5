/*
 * Drives the level select screen. On each enable it writes the snowflakeManager count into the
 * message under child 2, sets the fill of the image on child 24 from the highest unlocked tier,
 * and colours the completion, timer, melee and guns markers of each level button from FlakeData.
 * Buttons start at child 3 for level 1, and the last child shows the hovered level's map.
 */
using UnityEngine;
using UnityEngine.UI;

public class levelSelect : MonoBehaviour
{
    public GameObject loadscreen;
    bool done = false;
    public Sprite[] maps;
    Image mapImage;

    void Awake()
    {
        // The last child must hold the map Image that HoverLevel and ResetHoverLevel swap.
        mapImage = transform.GetChild(transform.childCount - 1).GetComponent<Image>();
    }

    void LateUpdate ()
    {
        // Hides the load screen on the first LateUpdate after each enable; OnDisable clears done
        // so the next enable hides it again.
        if (!done)
        {
            loadscreen.SetActive(false);
            done = true;
        }
    }

    void OnDisable()
    {
        done = false;
    }

    void Update()
    {
        // Unlocked every frame so the cursor stays free while this menu is open.
        Cursor.lockState = CursorLockMode.None;

        if (Input.GetButtonDown("Pause"))
            Back();
    }

    void OnEnable()
    {
        ResetHoverLevel();
        transform.GetChild(2).GetChild(0).GetComponent<Text>().text = snowflakeManager.HowManyTillNextLevel().ToString() + " MORE UNTIL NEXT\nLEVEL SET UNLOCKS";
        transform.GetChild(2).GetChild(0).GetComponent<Text>().color = Color.white;
        // Tiers are tested from highest down, so only one branch runs. The fill shrinks from 0.62
        // with nothing past the base tier, through 0.52, 0.43, 0.33, 0.25 and 0.15, to 0 with the
        // message hidden once level 19 unlocks.
        if (snowflakeManager.IsLevelUnlocked(19))
        {
            transform.GetChild(2).gameObject.SetActive(false);
            transform.GetChild(24).GetComponent<Image>().fillAmount = 0;
        }
        else if (snowflakeManager.IsLevelUnlocked(16))
        {
            transform.GetChild(24).GetComponent<Image>().fillAmount = 0.15f;

            bool _eligibleForComplete = true;
            // The message turns red when every level in the unlocked tiers is complete; here that
            // means the first 18 entries, and each lower tier checks three fewer.
            for (int i = 0; i < 18; i++)
            {
                if (!snowflakeManager.FlakeData[i].complete)
                    _eligibleForComplete = false;
            }
            if (_eligibleForComplete)
                transform.GetChild(2).GetChild(0).GetComponent<Text>().color = Color.red;
        }
        else if (snowflakeManager.IsLevelUnlocked(13))
        {
            transform.GetChild(24).GetComponent<Image>().fillAmount = 0.25f;

            bool _eligibleForComplete = true;
            for (int i = 0; i < 15; i++)
            {
                if (!snowflakeManager.FlakeData[i].complete)
                    _eligibleForComplete = false;
            }
            if (_eligibleForComplete)
                transform.GetChild(2).GetChild(0).GetComponent<Text>().color = Color.red;
        }
        else if (snowflakeManager.IsLevelUnlocked(10))
        {
            transform.GetChild(24).GetComponent<Image>().fillAmount = 0.33f;

            bool _eligibleForComplete = true;
            for (int i = 0; i < 12; i++)
            {
                if (!snowflakeManager.FlakeData[i].complete)
                    _eligibleForComplete = false;
            }
            if (_eligibleForComplete)
                transform.GetChild(2).GetChild(0).GetComponent<Text>().color = Color.red;
        }
        else if (snowflakeManager.IsLevelUnlocked(7))
        {
            transform.GetChild(24).GetComponent<Image>().fillAmount = 0.43f;

            bool _eligibleForComplete = true;
            for (int i = 0; i < 9; i++)
            {
                if (!snowflakeManager.FlakeData[i].complete)
                    _eligibleForComplete = false;
            }
            if (_eligibleForComplete)
                transform.GetChild(2).GetChild(0).GetComponent<Text>().color = Color.red;
        }
        else if (snowflakeManager.IsLevelUnlocked(4))
        {
            transform.GetChild(24).GetComponent<Image>().fillAmount = 0.52f;

            bool _eligibleForComplete = true;
            for (int i = 0; i < 6; i++)
            {
                if (!snowflakeManager.FlakeData[i].complete)
                    _eligibleForComplete = false;
            }
            if (_eligibleForComplete)
                transform.GetChild(2).GetChild(0).GetComponent<Text>().color = Color.red;
        }
        else
        {
            transform.GetChild(24).GetComponent<Image>().fillAmount = 0.62f;

            bool _eligibleForComplete = true;
            for (int i = 0; i < 3; i++)
            {
                if (!snowflakeManager.FlakeData[i].complete)
                    _eligibleForComplete = false;
            }
            if (_eligibleForComplete)
                transform.GetChild(2).GetChild(0).GetComponent<Text>().color = Color.red;
        }

        for (int i = 0; i < snowflakeManager.FlakeData.Length; i++)
        {
            // Level i in FlakeData maps to child i + 3, whose first four children are the
            // completion, timer, melee and guns markers.
            int j = i + 3;
            //toggle completion status
            if (snowflakeManager.FlakeData[i].complete)
                transform.GetChild(j).GetChild(0).GetComponent<Image>().color = Color.green * 0.8f;
            else
                transform.GetChild(j).GetChild(0).GetComponent<Image>().color = Color.red * 0.4f;
            //toggle timer status
            if (snowflakeManager.FlakeData[i].time)
                transform.GetChild(j).GetChild(1).GetComponent<Image>().color = Color.green * 0.8f;
            else
                transform.GetChild(j).GetChild(1).GetComponent<Image>().color = Color.red * 0.4f;
            //toggle melee status
            if (snowflakeManager.FlakeData[i].melee)
                transform.GetChild(j).GetChild(2).GetComponent<Image>().color = Color.green * 0.8f;
            else
                transform.GetChild(j).GetChild(2).GetComponent<Image>().color = Color.red * 0.4f;
            //toggle guns status
            if (snowflakeManager.FlakeData[i].guns)
                transform.GetChild(j).GetChild(3).GetComponent<Image>().color = Color.green * 0.8f;
            else
                transform.GetChild(j).GetChild(3).GetComponent<Image>().color = Color.red * 0.4f;

            // A button is clickable only if its level, numbered from 1, is unlocked.
            transform.GetChild(j).GetComponent<Button>().interactable = snowflakeManager.IsLevelUnlocked(i + 1);
        }
    }

    public void LoadLevel(int ID)
    {
        // Loading is handed to musicPlayer through FadeOut with the level ID.
        musicPlayer.instance.FadeOut(ID);
    }

    public void Back()
    {
        // Reopens a sibling "Main Menu" if one exists, then hides this screen either way.
        if (transform.parent.Find("Main Menu"))
            transform.parent.Find("Main Menu").gameObject.SetActive(true);
        gameObject.SetActive(false);
    }

    public void HoverLevel(int ID)
    {
        // Locked levels leave the current map in place; index 0 of maps is the default shown on
        // reset.
        if (snowflakeManager.IsLevelUnlocked(ID))
            mapImage.sprite = maps[ID];
    }

    public void ResetHoverLevel()
    {
        mapImage.sprite = maps[0];
    }
}
