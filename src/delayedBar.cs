/*
 * Makes a trailing bar follow a target bar, using either its RectTransform width or, when
 * fillTarget is set, its Image fill amount. When the target drops below it, this bar waits delay
 * seconds and then shrinks at speed units per second. When the target rises, this bar snaps to
 * match it and restarts the wait.
 */
using UnityEngine;
using UnityEngine.UI;
public class delayedBar : MonoBehaviour {

    public RectTransform target;
    public Image fillTarget;

    Image meFill;
    RectTransform me;

    public float speed = 200;
    public float delay = 0.25f;
    float currentDelay;

	// Use this for initialization
	void Start () {
        if (fillTarget)
        {
            meFill = GetComponent<Image>();
        }
        me = GetComponent<RectTransform>();
	}
	
	// Update is called once per frame
	void Update () {
        // currentDelay only counts down while this bar is ahead. It starts at zero, so the first
        // drop shrinks at once; later drops wait the full delay after the last rise.
        if (target.sizeDelta.x < me.sizeDelta.x || (fillTarget && fillTarget.fillAmount < meFill.fillAmount))
        {
            currentDelay -= Time.deltaTime;
            if(currentDelay < 0)
            {
                if (fillTarget)
                {
                    meFill.fillAmount -= speed*Time.deltaTime;
                }
                else
                {
                    // There is no clamp; if a step passes the target, the next frame sees the
                    // target larger and snaps back to it.
                    me.sizeDelta -= new Vector2(speed, 0) * Time.deltaTime;
                }
            }
        }
        else if (target.sizeDelta.x > me.sizeDelta.x || (fillTarget && fillTarget.fillAmount > meFill.fillAmount))
        {
            if (fillTarget)
            {
                meFill.fillAmount = fillTarget.fillAmount;
            }
            else
            {
                me.sizeDelta = target.sizeDelta;
            }
            currentDelay = delay;
        }
	}
}
