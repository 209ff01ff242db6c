/*
 * Breakable object. On waking it gives each child a collider and a frozen rigidbody. When a weapon
 * collider enters its trigger, it plays a sound, spawns an effect, unfreezes the pieces and
 * destroys itself 9 seconds later.
 */
using UnityEngine;

public class destroyobject : MonoBehaviour {

	[HideInInspector]  public  Component[] component;
	[HideInInspector] public Collider[] colliders;
	public GameObject effect;
	public float Mass = 1.0f;
	public float Drag = 2.0f;

// Use this for initialization
	void Awake () {
		component = gameObject.GetComponentsInChildren<Component>();
		
		foreach (Component child in component)
		{
			child.gameObject.AddComponent<BoxCollider>();
			child.gameObject.AddComponent<Rigidbody>();
			child.GetComponent<Rigidbody>().constraints = RigidbodyConstraints.FreezeAll;
			child.GetComponent<Rigidbody>().mass = Mass;
			child.GetComponent<Rigidbody>().drag = Drag;
		}
	}

	void OnTriggerEnter (Collider col) 
	{ 
		var hit = col.gameObject.GetComponent<TM_ColliderCtrl>();
		// Only colliders carrying a TM_ColliderCtrl flagged as a weapon break the object.
		if( hit == null || !hit.a_bIsWeapon ) return;
		
		GetComponent<AudioSource>().Play();
		
		GameObject clone;
		clone = Instantiate(effect, transform.position, transform.rotation) as GameObject;
		clone.transform.parent = transform;
		// The effect is parented to this object and turned toward the main camera.
		clone.transform.LookAt(Camera.main.transform);
			
		colliders = gameObject.GetComponentsInChildren<Collider>();
		foreach (Collider child in colliders)
			{
				child.GetComponent<Rigidbody>().constraints = RigidbodyConstraints.None;
				// Each rigidbody is removed after 3 seconds.
				Destroy(child.GetComponent<Rigidbody>(), 3);
			}

		Destroy(gameObject, 9);		
	}

	void Update ()
	{
		// Runs every frame, turning any collider whose rigidbody is gone into a trigger, so the
		// pieces stop colliding.
		colliders = gameObject.GetComponentsInChildren<Collider>();
		foreach (Collider child in colliders)
		{
			if(child.GetComponent<Rigidbody>() == null)
			{
				child.isTrigger = true;
			}
		}
	}
}
