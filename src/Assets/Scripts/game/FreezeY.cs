using UnityEngine;

/// <summary>
/// Holds the object at the y it had when Start ran.
/// </summary>
public class FreezeY : MonoBehaviour {

    Vector3 originalpos;
	// Use this for initialization
	void Start () {
        originalpos = transform.position;
	}
	
	// Called once per frame, after all Update calls
	void LateUpdate ()
    {
        transform.position = new Vector3(transform.position.x, originalpos.y, transform.position.z);
	}
}
