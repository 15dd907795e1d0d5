/*
 * Updates the unlocks screen each time it is enabled. The header shows the total out of 84 with a
 * rounded percentage, so 42 snowflakes gives 50%.
 */
using UnityEngine;
using UnityEngine.UI;
public class unlocksMenu : MonoBehaviour {
    public Image blocker;
    public Transform buttons;
    public Text text;
    public Scrollbar scroll;
    // Start is called before the first frame update
    void Start() {
        
    }

    void OnEnable() {
        text.text = snowflakeManager.totalSnowflakes.ToString() + "<size=45>/84 SNOWFLAKES (" + Mathf.RoundToInt(((float)snowflakeManager.totalSnowflakes / 84) * 100).ToString() + "%)</size>";
        blocker.fillAmount = 1;
        scroll.value = 1f;
        // Every child but the last is a button whose second child's text is its required count.
        // Each reached count shrinks the blocker by one share, and the loop stops at the first
        // count not yet reached. From the third button on, the scrollbar also moves down 1.5
        // shares, and unparseable text reads as 0, which counts as reached.
        for (int i = 0; i < buttons.childCount-1; i++)
        {
            int currentNum;
            int.TryParse(buttons.GetChild(i).GetChild(1).GetComponent<Text>().text, out currentNum);
            if (currentNum <= snowflakeManager.totalSnowflakes)
            {
                blocker.fillAmount -= 1f / (buttons.childCount-1);
                if (i > 1)
                {
                    scroll.value -= (1f / (buttons.childCount-1))*1.5f;
                }
            }
            else
            {
                break;
            }
        }
    }
}
