using UnityEngine;

public class LookAtProjectile : MonoBehaviour {

    public GameObject _object;

	// Use this for initialization
	void Start() {
	
	}
	
	// Update is called once per frame
	void Update () {
	    if(rigidbody != null) {
            // Points _object along the current velocity each frame, so it faces where it is
            // heading.
            _object.transform.LookAt(this.transform.position + rigidbody.velocity);
	    }
	}
}
