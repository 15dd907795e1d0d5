using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using System.Linq;

/// <summary>
/// Tracks what a moving box overlaps each frame and raises enter, stay and leave through
/// SendMessage on this object and through the UnityEvents, in that order.
/// </summary>
public class ReliableTrigger : MonoBehaviour {
	[Header("Trigger Settings")]
	[Tooltip("The half-extents for the trigger box")]			public Vector3	halfExtents;
	[Tooltip("The layers that the volume can be triggered by")]	public LayerMask hitLayers;
	[Tooltip("If true, we also message/process every frame something is inside us (costs a bit more)")]	public bool continuousCheck = false;
	protected Color gizmoColor = new Color( 0f, 1f, 0f, 0.5f );

	public class OnTriggerStateChanged : UnityEvent<GameObject> { }
	public OnTriggerStateChanged OnTriggerEnter = new OnTriggerStateChanged();
	public OnTriggerStateChanged OnTriggerStay = new OnTriggerStateChanged();
	public OnTriggerStateChanged OnTriggerExit = new OnTriggerStateChanged();

	Vector3 lastPos;


	protected class InsideTracking {
		public bool shouldRemove = false;
	};
	/// <summary>
	/// Keyed by GameObject, so an object with several colliders in the box is entered once and left
	/// once.
	/// </summary>
	protected Dictionary<GameObject, InsideTracking>  insideUs = new Dictionary<GameObject, InsideTracking>();


	// Is there blocked by anything?
	public bool IsBlocked() {
		if( insideUs.Count > 0 )
			return true;

		return false;
	}


	virtual protected void OnEnable() {
		// The first cast after enabling starts where the object stands.
		lastPos = transform.position;
	}

	virtual protected void OnDisable() {
		// Each leave callback runs before Clear, so listeners still see the object as inside while
		// they handle it.
		for( int i = 0; i < insideUs.Count; i ++ ) {
			KeyValuePair<GameObject, InsideTracking> whoShouldntBeHere = insideUs.ElementAt( i );
			DoTriggerLeave( whoShouldntBeHere.Key );
		}
		insideUs.Clear();
	}


	// Check all objects we overlap
	virtual protected void Update() {
		float deltaTime = Time.deltaTime;

		foreach( KeyValuePair<GameObject, InsideTracking> pair in insideUs ) {
			// Mark-and-sweep: every tracked object is assumed gone until a hit this frame clears
			// its flag.
			pair.Value.shouldRemove = true;
		}

		Collider[] colliders = GetOverlappingObjects();
		foreach( Collider col in colliders ) {
			// Check for null or inactive
			if( col.gameObject == null )
				continue;

			// Ignore inactive
			if( !col.gameObject.activeInHierarchy )
				continue;

			if( ShouldIgnoreObject( col.gameObject ) )
				continue;

			InsideTracking insideTracking;
			// Objects that are inactive, ignored or null never get tracked, so they never get an
			// enter or a leave.
			if( !insideUs.TryGetValue( col.gameObject, out insideTracking ) ) {
				insideTracking = AddTrackedObject( col.gameObject );
				
				// Add
				DoTriggerEnter( col.gameObject );
			}
			// Existing Object
			else {
				insideTracking.shouldRemove = false;
				
				// Stay
				if( continuousCheck )
					DoTriggerStay( col.gameObject, deltaTime );
			}
			
		}


		// Index only advances when nothing was removed, because Remove shifts the later entries
		// down by one.
		for( int i = 0; i < insideUs.Count; ) {
			KeyValuePair<GameObject, InsideTracking> pair = insideUs.ElementAt( i );
			if( pair.Value.shouldRemove ) {
				DoTriggerLeave( pair.Key );
				insideUs.Remove( pair.Key );
			}
			else {
				i ++;
			}
		}

		// Stored after the sweep so next frame's cast spans from here to the new position.
		lastPos = gameObject.transform.position;
	}



	// Helper enable for moving objects too quickly for boxcast
	public Collider[] GetOverlappingObjects() {
		// Convert local to global halfExtents.
		Vector3 resizedHalfExtents = transform.lossyScale;
		// Scale is multiplied per axis and its sign dropped, so a mirrored object still gets a
		// positive extent.
		resizedHalfExtents.x = Mathf.Abs(resizedHalfExtents.x * halfExtents.x);
		resizedHalfExtents.y = Mathf.Abs(resizedHalfExtents.y * halfExtents.y);
		resizedHalfExtents.z = Mathf.Abs(resizedHalfExtents.z * halfExtents.z);

		// The cast covers the whole path since last frame, so a fast mover cannot skip past a thin
		// collider.
		Vector3 dir = gameObject.transform.position - lastPos;

		// When the object has not moved, direction is zero and distance is zero, so this checks
		// the box only where it stands.
		RaycastHit[] hits = Physics.BoxCastAll( lastPos, resizedHalfExtents, dir.normalized, gameObject.transform.rotation, dir.magnitude, hitLayers );

		Collider[] colliders = new Collider[hits.Length];
		for( int i = 0; i < colliders.Length; i ++ ) {
			colliders[i] = hits[i].collider;
		}

		return colliders;
	}



	// Allow filtering in derived class
	virtual protected bool ShouldIgnoreObject( GameObject newObj ) {
		return false;
	}
	/// <summary>
	/// Derived classes can return their own InsideTracking subtype, but it must be added to
	/// insideUs here or the object is entered again every frame.
	/// </summary>
	virtual protected InsideTracking AddTrackedObject( GameObject newObj ) {
		InsideTracking insideTracking = new InsideTracking();
		insideUs.Add( newObj, insideTracking );
		return insideTracking;
	}


	virtual protected void DoTriggerEnter( GameObject enteringObj ) {
		// Tell host we trigger on
		gameObject.SendMessage( "OnReliableTriggerEnter", enteringObj, SendMessageOptions.DontRequireReceiver );
		if( OnTriggerEnter != null )
			OnTriggerEnter.Invoke( enteringObj );
	}

	virtual protected void DoTriggerStay( GameObject stayingObj, float deltaTime ) {
		// Tell host we trigger on
		gameObject.SendMessage( "OnReliableTriggerStay", stayingObj, SendMessageOptions.DontRequireReceiver );
		if( OnTriggerStay != null )
			OnTriggerStay.Invoke( stayingObj );
	}

	virtual protected void DoTriggerLeave( GameObject leavingObj ) {
		// Tell host we trigger off
		gameObject.SendMessage( "OnReliableTriggerLeave", leavingObj, SendMessageOptions.DontRequireReceiver );
		if( OnTriggerExit != null )
			OnTriggerExit.Invoke( leavingObj );
	}




	// Draw a little box so I can see wtf is going on
	virtual protected void OnDrawGizmos() {
		// Convert local to global extents without clamping to identity flipping.
		Vector3 resizedHalfExtents = transform.lossyScale;
		// Doubled because DrawCube draws a unit cube, so the scale must be the full size, not the
		// half-extents.
		resizedHalfExtents.x *= halfExtents.x * 2f;
		resizedHalfExtents.y *= halfExtents.y * 2f;
		resizedHalfExtents.z *= halfExtents.z * 2f;

		Gizmos.color = gizmoColor;

		Gizmos.matrix = Matrix4x4.TRS( gameObject.transform.position, gameObject.transform.rotation, resizedHalfExtents );
		Gizmos.DrawCube(Vector3.zero, Vector3.one);
	}
};
