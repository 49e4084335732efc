/*
 * Gives a falling body or dropped weapon water physics and feedback. Start tags the object, pins
 * it to depth -10 and records its start position in flydistance. After a one-second wait, Update
 * switches drag between air and water at height -7.5, plays one splash and repeating bubbles, and
 * reports how far a body fell. OnCollisionEnter adds an impact reaction and the same distance
 * readout, sharing the hitdelay2 cooldown with the drowned check.
 */
using UnityEngine;

public class IfAboveThenSlow : MonoBehaviour {
	
	public float drag;
	private float bubbledelay;

	private bool done;

	private Vector3 flydistance = Vector3.zero;
	private float hitdelay2 = 0, delay = 0;
	private bool hitted = false;
	private int hitdelay;
	private float hittime;
	// Use this for initialization
	void Start () {
		// Anything not named as a weapon and without a ProjectileCollider is renamed "dead body";
		// every later check keys on that exact name.
		if (this.name.ToLower ().Contains ("weapon") || GetComponent<ProjectileCollider>() != null) {
				} else {
						this.name = "dead body";
				}
		// Update ignores water and unparenting until this one second has passed.
		delay = Time.time + 1.0f;
		transform.position = new Vector3 (transform.position.x, transform.position.y, -10f);
		flydistance = transform.position;
	}

	// Update is called once per frame
	void Update () {
				
		if(rigidbody != null && delay < Time.time) { //wait till falls
				//if object had parent delete parent
				if(transform.parent != null && Engine.GetLocationAt(transform.position) != Engine.Locations.Other) {
						// Once Engine reports a location other than Other, the body is detached,
						// which also makes it eligible for the fader cleanup below.
						transform.parent = null;
				}

			//set below water
			if(transform.position.y < -7.5f) {

						if(name=="dead body") {
								//lowest position, last splash, aka drowned
							if(transform.position.y < -8.5f && Vector3.Distance(flydistance, transform.position) >= 2f && hitdelay2 < Time.time) {
								name = "drowned";
								Engine.instance.DisplayMeters(Color.white, (int)(Vector3.Distance(flydistance, transform.position) * 2f) + " m", transform.position+new Vector3(0f, 0.5f, 0f), new Vector3(0f, 3f, 0f));
								hitdelay2 = Time.time + 110.5f;
							}
						}

						rigidbody.drag = 10;
			// done limits the splash effect and sound to the first entry into the water.
			if(!done) {
				done = true;
				Engine.instance.OtherEffect(transform.position, 6);
				SFX.instance.PlaySound2("splash", false, Vector3.zero, Random.Range(0.8f, 1.4f));
			}

					if(bubbledelay < Time.time) {
						bubbledelay = Time.time + 0.5f;
						Engine.instance.OtherEffect(transform.position+new Vector3(0f, 0f, -2f), 8);
					}
			} else {
				rigidbody.drag = 0.1f;
			}
				}

		if(transform.position.y < -13f || (STATE.instance.FaderTweener.alpha > 0.9f && transform.parent == null) || (STATE.instance.FaderTweener.alpha > 0.9f && name.ToLower().Contains("weapon"))) {//if below water less transalpha, destroy object
						Destroy(gameObject);
			Destroy(this);
				}
	}

	void OnCollisionEnter(Collision collision) {

			// At most four reactions, counted by hitdelay, only above a speed of 0.1 and at least
			// 10.2 s after the last one.
			if(name=="dead body" && hitdelay < 4 && Vector3.Distance(rigidbody.velocity, Vector3.zero) > 0.1f && hittime < Time.time) {
			hittime = Time.time + 10.2f;
				SFX.instance.PlaySound2("impact", false, Vector3.zero, Random.Range(1.9f, 2.1f));
				rigidbody.AddForce(transform.right/3);
			Engine.instance.HitEffect(transform.position);

					hitdelay++;
					if(name=="dead body" && Vector3.Distance(flydistance, transform.position) >= 2f && hitdelay2 < Time.time) {
				Engine.instance.ShakeMainCamera(new Vector3(0.5f, 0f, 0f));
		hitdelay2 = Time.time + 110.5f;
						Engine.instance.DisplayMeters(Color.white, (int)(Vector3.Distance(flydistance, transform.position) * 2f) + " m", transform.position+new Vector3(0f, 0.5f, 0f), new Vector3(0f, 3f, 0f));
							}
			}
		}

}
