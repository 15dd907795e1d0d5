/*
 * Holds a singleton, a shared list of live enemy transforms, and the highest count that list has
 * reached, which Update raises each frame.
 */
using System.Collections.Generic;
using UnityEngine;


public class enemyManager : MonoBehaviour
{

    public static enemyManager instance;
    public static List<Transform> liveEnemies;
    static Transform myTransform;

    public static int totalEnemies;

    void Awake()
    {
        if (instance == null)
        {
            instance = this;
        }
        else if (instance != this)
        {
            Destroy(gameObject);
        }

        totalEnemies = 0;
        myTransform = transform;
        liveEnemies = new List<Transform>();
    }
	
	// Update is called once per frame
	void Update () {

        // Only grows, so removing enemies never lowers the recorded total.
        if (liveEnemies.Count > totalEnemies) { totalEnemies = liveEnemies.Count; }
    }
}
