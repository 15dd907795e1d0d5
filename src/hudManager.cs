/*
 * Drives the HUD from static values that other code writes. Start finds the health bar and four
 * crosshair arms by their scene object names. Each frame, Update spreads the crosshair arms. Every
 * 0.1 seconds it redraws the health bar width and the health text.
 */
using UnityEngine;
using UnityEngine.UI;

public class hudManager : MonoBehaviour
{
    public static hudManager instance;

    RectTransform healthBar;
    Text healthText;
    RectTransform topCH; RectTransform botCH; RectTransform leftCH; RectTransform rightCH;

    public static float currentHealth;
    public static float maxHealth;
    public static int currentLevel;
    public static int liveEnemies;
    public static float currentSpread;


    float hudTimer;

    void Start()
    {
        if( instance == null ) {
            instance = this;
        } else if( instance != this ) {
            Destroy( gameObject );
        }

        // These objects must exist under these exact names when Start runs.
        healthBar = GameObject.Find( "Health Bar Filling" ).GetComponent<RectTransform>();
        healthText = GameObject.Find( "Health Text" ).GetComponent<Text>();
        topCH = GameObject.Find( "Top CH" ).GetComponent<RectTransform>();
        botCH = GameObject.Find( "Bottom CH" ).GetComponent<RectTransform>();
        leftCH = GameObject.Find( "Left CH" ).GetComponent<RectTransform>();
        rightCH = GameObject.Find( "Right CH" ).GetComponent<RectTransform>();
    }

    // Update is called once per frame
    void Update ()
    {
        EveryFrame();

        // The timer starts at zero, so the health display is drawn on the first frame.
        if( (hudTimer -= Time.deltaTime) <= 0) {
            Infrequent();
            hudTimer = 0.1f;
        }
    }

    void Infrequent()
    {
       // Width is the health fraction of 344 units: 50 of 100 health gives 172, at a fixed height
       // of 44.
       healthBar.sizeDelta = new Vector2( (currentHealth / maxHealth) * 344f, 44 );
       // Shows rounded current health, then the maximum in smaller rich-text size.
       healthText.text = Mathf.RoundToInt( currentHealth )+"<size=30> / "+ maxHealth +"</size>" ;
    }

    void EveryFrame()
    {
        // Each arm moves outward by spread times 50: a spread of 0.2 puts each arm 10 units from
        // the centre.
        float spreadForHUD = currentSpread * 50.0f;
        topCH.anchoredPosition = new Vector2( 0, spreadForHUD );
        botCH.anchoredPosition = new Vector2( 0, -spreadForHUD );
        leftCH.anchoredPosition = new Vector2( -spreadForHUD, 0 );
        rightCH.anchoredPosition = new Vector2( spreadForHUD, 0 );
    }
}
