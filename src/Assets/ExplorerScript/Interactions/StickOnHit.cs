/*
 * On its first collision, the object parents itself to the collider it hit, stores its local pose,
 * and drops its rigidbody and collider. Grapple-named objects also play an impact sound. Update
 * then pins that pose every frame so it rides along with whatever it struck.
 */
using UnityEngine;

public class StickOnHit : MonoBehaviour {

	private bool sticked = false;
	void OnCollisionEnter(Collision collision) {
		sticked = true;
		transform.parent = collision.collider.transform;
		po = transform.localPosition;
		rot = transform.localRotation;
		Destroy(gameObject.rigidbody);
		Destroy(gameObject.collider);
		
		if (gameObject.name.Contains("Grapple"))
		{
			SFX.instance.PlaySound2("grapple_impact", false, Vector3.zero, 
			                        UnityEngine.Random.Range(0.8f, 1.2f));
		}
	}
	
	Vector3 po;
	Quaternion rot;
	
	void Update()
	{
		if (sticked) {
			transform.localPosition = po;
			transform.localRotation = rot;
			
		}
	}

}
