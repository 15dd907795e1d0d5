/*
 * Keeps two static ring buffers of decal placements, one for manually added decals and one for
 * particle collision hits, and pushes their newest entries into two child particle systems. Static
 * callers record a position, orientation and random size through SetParticleData, which advances a
 * write index and counts the entries added since the last display. At most once every 0.1 seconds,
 * FixedUpdate copies only those new entries into each system's particle array and hands the whole
 * array to the ParticleSystem. Start must run on the kept instance before any entries are
 * displayed, because it allocates the buffers.
 */
using UnityEngine;

public class ParticleDecalPools : MonoBehaviour
{
    struct ParticleData
    {
        public Vector3 Position;
        public float size;
        public Vector3 rotation;
        public Color color;
    }

    /// <summary>
    /// One decal pool: particleIndex is the next slot to write and addedParticles counts the writes
    /// not yet shown.
    /// </summary>
    struct DecalSystem
    {
        public int maxDecals;
        public int particleIndex;
        public int addedParticles;
        public float maxSize;
        public float minSize;
        public ParticleSystem mySystem;
        public ParticleData[] fakeParticles;
        public ParticleSystem.Particle[] realParticles;
    }

    /// <summary>
    /// The component that owns the shared decal buffers; later copies destroy themselves.
    /// </summary>
    static ParticleDecalPools instance;
    static DecalSystem[] decals;

    /// <summary>
    /// Countdown in seconds; it starts at zero, so the first FixedUpdate already displays pending
    /// entries.
    /// </summary>
    private float infrequentUpdate;
	
	void  Start ()
    {
        if( instance == null )
        {
            instance = this;
        }
        else if( instance != this )
        {
            Destroy( gameObject );
            // Returning keeps a duplicate from reallocating the shared buffers.
            return;
        }

        // Decals are static and rebuilt here by the kept instance only; a second one leaves them.
        decals = new DecalSystem[2];

        decals[0].maxDecals = 5000;
        decals[0].minSize = 0.04f;
        decals[0].maxSize = 0.06f;
        // Child order decides the pools: child 0 takes the small manual decals and child 1 the
        // larger hit decals.
        decals[0].mySystem = transform.GetChild( 0 ).GetComponent<ParticleSystem>();
        decals[0].fakeParticles = new ParticleData[decals[0].maxDecals];
        decals[0].realParticles = new ParticleSystem.Particle[decals[0].maxDecals];

        decals[1].maxDecals = 5000;
        decals[1].minSize = 0.1f;
        decals[1].maxSize = 0.5f;
        decals[1].mySystem = transform.GetChild( 1 ).GetComponent<ParticleSystem>();
        decals[1].fakeParticles = new ParticleData[decals[1].maxDecals];
        decals[1].realParticles = new ParticleSystem.Particle[decals[1].maxDecals];

        for( int i = 0; i < decals.Length; i++ )
        {
            // Seeds each pool with one entry far below the scene, so addedParticles is 1 and the
            // first display pushes an array.
            SetParticleData( Vector3.up * -100, Vector3.up, i );
        }
	}

    // This function will set the "fake" particle's values with the information passed
    // from the other classes.
    static void SetParticleData( Vector3 pos, Vector3 nml, int decalID )
    {
        // Wraps the write index to slot 0 once all 5000 slots are used, so the oldest decals get
        // overwritten.
        if( decals[decalID].particleIndex >= decals[decalID].maxDecals)
        {
            decals[decalID].particleIndex = 0;
        }

        decals[decalID].fakeParticles[decals[decalID].particleIndex].Position = pos;
        Vector3 eulerRotation = Quaternion.LookRotation( nml ).eulerAngles;
        // LookRotation aligns the decal with the normal; only the roll is replaced, by a whole
        // degree from 0 to 359.
        eulerRotation.z = Random.Range( 0, 360 );
        decals[decalID].fakeParticles[decals[decalID].particleIndex].rotation = eulerRotation;
        decals[decalID].fakeParticles[decals[decalID].particleIndex].size = Random.Range( decals[decalID].minSize, decals[decalID].maxSize );
        decals[decalID].particleIndex++;
        decals[decalID].addedParticles++;
    }
	
    void FixedUpdate()
    {
        // Inside FixedUpdate this reads the fixed timestep.
        infrequentUpdate -= Time.deltaTime;
        if( infrequentUpdate <= 0 )
        {
            if( decals[0].addedParticles > 0 )
                DisplayParticles( 0 );
            if( decals[1].addedParticles > 0 )
                DisplayParticles( 1 );
            infrequentUpdate = 0.1f;
        }
    }

    // Allow other classes to add particles manually:
    public static void ManualParticleAdd( Vector3 pos, Vector3 nml ) {
        SetParticleData( pos, nml, 0 );
    }

    public static void ParticleHit( ParticleCollisionEvent collision )
    {
        // The normal is negated, so the decal's forward axis points into the surface it hit.
        SetParticleData( collision.intersection, -collision.normal, 1 );
    }

    // This part sets the particles directly to where the "fake" particles currently are
    // This also sets the colour and size of each particle. 
    static void DisplayParticles( int decalID )
    {
        int maxDecals = decals[decalID].maxDecals;
        // Example: with particleIndex 3 and addedParticles 5, j runs from -2 to 2, which maps to
        // slots 4998, 4999, 0, 1 and 2.
        for( int j = (decals[decalID].particleIndex - decals[decalID].addedParticles); j < decals[decalID].particleIndex; j++ )
        {
            // Wrap around when the ring buffer restarted since the last display
            int i = ( j % maxDecals + maxDecals ) % maxDecals;

            decals[decalID].realParticles[i].position = decals[decalID].fakeParticles[i].Position;
            decals[decalID].realParticles[i].rotation3D = decals[decalID].fakeParticles[i].rotation;
            decals[decalID].realParticles[i].startSize = decals[decalID].fakeParticles[i].size;
            decals[decalID].realParticles[i].startColor = Color.white;
        }

        // The full array is passed each time, so entries shown earlier stay on screen.
        decals[decalID].mySystem.SetParticles( decals[decalID].realParticles, decals[decalID].realParticles.Length );
        decals[decalID].addedParticles = 0;
    }
}
