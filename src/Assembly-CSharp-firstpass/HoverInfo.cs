/*
 * Moves this object toward the mouse on the UI camera while the simulation is paused and the
 * object is at full scale; otherwise it is parked at (1000,1000,1000).
 */
using UnityEngine;

public class HoverInfo : MonoBehaviour 
{
	
	
	// Use this for initialization
	void Start () 
 	{ 
		transform.position = new Vector3(1000, 1000, 1000);
		transform.localScale = new Vector3(0.1f,0.1f,0.1f);
	}
	
	// Update is called once per frame
	void Update () 
 	{
		if (transform.localScale.x >= 1.0f && Simulation.instance.pause == true)
		{
			float speed = 0.1f;
			
			// From the parked spot it snaps straight to the cursor instead of easing in at 10% per
			// frame.
			if (transform.position == new Vector3(1000, 1000, 1000))
			{
				speed = 1.0f;
			}
			
			Vector3 screenpos = Engine.instance.UICAMERA.gameObject.camera.ScreenToWorldPoint(Input.mousePosition);
			
			transform.position = Vector3.Lerp(transform.position, new Vector3(screenpos.x + 0.1f, screenpos.y - 0.2f, -15), speed);
		}
		else
		{
			transform.position = new Vector3(1000, 1000, 1000);
		}
		
	}
	
	
}
