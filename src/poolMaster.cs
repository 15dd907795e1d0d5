/*
 * Resolves named child objectPooler components once in Awake and stores them in static fields, so
 * other code reaches each pool without a reference to this object. Only the first instance fills
 * the fields; later copies destroy themselves and return first. Each child must exist under its
 * exact name, because the Find result is used directly and GetComponent on a missing child throws.
 */
using UnityEngine;

public class poolMaster : MonoBehaviour
{
    public static poolMaster instance;

    public static objectPooler playerBullets;
    public static objectPooler enemyBullets;
    public static objectPooler sparks;
    public static objectPooler bloodParticle;
    public static objectPooler deadMen;
    public static objectPooler corpseTexts;
    public static objectPooler bulletHoles;
    public static objectPooler deadDogs;

    public static objectPooler[] weapons;

    void Awake()
    {
        if (instance == null)
        {
            instance = this;
        }
        else if (instance != this)
        {
            Destroy(gameObject);
            // Returning stops a duplicate from overwriting the static references.
            return;
        }


        playerBullets = transform.Find( "Pool_PlayerBullets" ).GetComponent<objectPooler>();
        enemyBullets = transform.Find( "Pool_EnemyBullets" ).GetComponent<objectPooler>();
        sparks = transform.Find( "Pool_Sparks" ).GetComponent<objectPooler>();
        bloodParticle = transform.Find( "Pool_Blood" ).GetComponent<objectPooler>();
        deadMen = transform.Find( "Pool_DeadSuitmen" ).GetComponent<objectPooler>();
        corpseTexts = transform.Find( "Pool_CorpseText" ).GetComponent<objectPooler>();
        bulletHoles = transform.Find( "Pool_BulletHoles" ).GetComponent<objectPooler>();
        deadDogs = transform.Find( "Pool_DeadDoggies" ).GetComponent<objectPooler>();



        // Weapon pools are stored by array index, so the order here is what decides which pool
        // code that indexes the array receives.
        weapons = new objectPooler[8];
        weapons[0] = transform.Find( "Pool_Pistols" ).GetComponent<objectPooler>();
        weapons[1] = transform.Find( "Pool_Bats" ).GetComponent<objectPooler>();
        weapons[2] = transform.Find( "Pool_Shotguns" ).GetComponent<objectPooler>();
        weapons[3] = transform.Find( "Pool_Knives" ).GetComponent<objectPooler>();
        weapons[4] = transform.Find( "Pool_Tommys" ).GetComponent<objectPooler>();
        weapons[5] = transform.Find( "Pool_SilencedPistols" ).GetComponent<objectPooler>();
        weapons[6] = transform.Find( "Pool_Wrenches" ).GetComponent<objectPooler>();
        weapons[7] = transform.Find( "Pool_Katanas" ).GetComponent<objectPooler>();

    }
}
