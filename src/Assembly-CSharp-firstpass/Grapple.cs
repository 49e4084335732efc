/*
 * Shows a rope from a point 0.75 below this object's spawn position to its current position, using
 * a QuickRope2 line with physics and the controller off. Once a second it probes downward for a
 * Block, VillageBlock or destroyed surface near that start, and pins the first joint 0.2 below the
 * hit. The first Update starts KillOf, which removes the object from Engine.instance.Grapples,
 * fades it, and destroys the rope and this object.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class Grapple : MonoBehaviour 
{
	internal bool tarzanlike;
	
	internal GameObject dragwith;
	
	private bool last = true;
	
	public Vector3 START;
	public Quaternion ROT;
	public QuickRope2 rope;
	internal bool TO_OUR_SHIP;
	private LineRenderer liner;
	private AnimateTiledTexture tile;
	
	/// <summary>
	/// Time until which the collider stays disabled, 0.25 s after Start.
	/// </summary>
	private float colliderdis;
	
	private float creation;
	
	/// <summary>
	/// Next time the surface probe may run.
	/// </summary>
	internal float delay;
	
	/// <summary>
	/// Guard so that KillOf is started only once.
	/// </summary>
	internal bool killoffgrapple = false;

	// Use this for initialization
	void Start () 
 	{ 
		START = transform.position + new Vector3(0, -0.75f ,0);
		ROT = transform.rotation;
		
		colliderdis = Time.time + 0.25f;
		
		last = false;
		
		rope = QuickRope2.Create(START,transform.position,BasicRopeTypes.Line);
		rope.enablePhysics = false;
		rope.enableRopeController = false;
       	
		
		rope.dampening = 1.0f;
		rope.maxRopeLength = 10;
		rope.ApplyRopeSettings();
		
		
		
		tile = GetComponentInChildren<AnimateTiledTexture>();
		
		liner = rope.GetComponent<LineRenderer>();
		liner.SetWidth(0.04f, 0.13f);
	}
	
	
	
	
	void Update()
	{
		
		if (collider != null) 
		{
			if (colliderdis > Time.time)
			{
				collider.enabled = false;
			}
			else
			{
				collider.enabled = true;				
			}
		}
		
		rope.ropeEnd.transform.position = this.transform.position;
		
		if ( delay < Time.time )
		{
			delay = Time.time + 1;
			// Eight rays spaced 0.1 apart, from x-0.4 to x+0.3, are cast down from 100 above over
			// 200 units. The first hit wins; with no hit the joint stays where it was.
			for (int r = -4; r < 4; r++)
			{
				int layerMask = LayerMaskHelper.OnlyIncluding(LayerMask.NameToLayer("Block"), LayerMask.NameToLayer("VillageBlock"), LayerMask.NameToLayer("destroyed"));
							
				RaycastHit hit;
				if ( Physics.Raycast(START + new Vector3(r/10.0f, 100,0), -Vector3.up, out hit, 200, layerMask) )
				{
					rope.Joints[0].transform.position = hit.point + new Vector3(0, -0.2f, 0);	
					break;
				}
			}
		}
		
		if ( killoffgrapple == false )
		{
			killoffgrapple = true;
			StartCoroutine(KillOf(false));
		}
	}


	internal IEnumerator KillOf(bool instant)
	{
		// instant skips the 2.5 s wait, the Grapples removal and the fade, though the 2 s wait
		// below still runs.
		if (instant == false)
		{		
		yield return new WaitForSeconds(2.5f);
		Engine.instance.Grapples.Remove(this);
		}
		
		yield return new WaitForSeconds(2.0f);
		float aba = 1.0f;
		// Forty steps of 0.025, one every 0.05 s, fade both tints over about 2 s.
		while (aba > 0 && instant == false)
		{		
        yield return new WaitForSeconds(0.05f);
		aba -= 0.025f;
		liner.material.SetColor("_TintColor", new Color(0,0,0,aba));
		tile.renderer.material.SetColor("_TintColor", new Color(1,1,1,aba));
		}
		rope.ClearJointObjects();
		Destroy(rope.gameObject);
		Destroy(rope.ropeEnd);
		Destroy(rope);
		Destroy(gameObject);
		Destroy(this);
	} 
}
