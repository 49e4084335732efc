/*
 * Every 20 seconds of scaled time, spawns a random body prefab at y 15 and z 5, with a
 * whole-number x from -15 to 14.
 */
using UnityEngine;
using System.Collections.Generic;

public class MenuCannonSpawner : MonoBehaviour {

    public List<GameObject> body;
    private float delau = 0;
	
	// Update is called once per frame
	void Update () {
	    // delau starts at 0, so the first spawn happens on the first frame.
	    if(delau < Time.time) {
            delau = Time.time + 20;
            GameObject g = Instantiate(body[UnityEngine.Random.Range(0, body.Count)]) as GameObject;
            g.transform.position = new Vector3(UnityEngine.Random.Range(-15, 15), 15, 5);
	    }
	}
}
