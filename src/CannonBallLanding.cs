using UnityEngine;

// A fired cannon ball (Engine.Cannons): it flies through the crews and, where it first lands on something fixed (a deck,
// a hull), bursts as SpawnCannon's shot without a target does.
public class CannonBallLanding : MonoBehaviour {
	bool landed;
	
	void OnCollisionEnter(Collision collision){
		if(landed || collision.rigidbody != null) return;
		landed = true;
		Engine.instance.OurShipDATA.SpawnCannon(transform.position, Vector3.zero, false, 1, 0f);
		Destroy(gameObject);
	}
}
