/*
 * Each physics step, at most once per 0.1 seconds of game time, restarts the cloth sail and pushes
 * it against its up axis: hard (500 to 1000) while sailing with no island and no fade running,
 * softly (5 to 10) otherwise.
 */
using UnityEngine;

public class SailController : MonoBehaviour {
	internal Vector3 orig;
	public GameObject Topplank;
	public GameObject plank;
	public InteractiveCloth Sails;
	private bool paused;
	/// <summary>
	/// Game time before which no new push is applied; starting at zero lets the first step push.
	/// </summary>
	private float delayer=0;
	// Use this for initialization
	void Start () {
		orig=plank.transform.position;
	}
	
	void FixedUpdate () {
		Sails.gameObject.SetActive(true);
		if (Time.time>delayer && !Simulation.instance.pause){
			if (!IslandGenerator.instance.HasIsland && Simulation.instance.SAILING>0 && ! STATE.instance.FaderTweener.enabled){
				Sails.enabled=false;
				Sails.enabled=true;
				delayer=Time.time+0.1f;
				Sails.externalAcceleration=-Sails.transform.up*Random.Range(500,1000);
			}else{
				Sails.enabled=false;
				Sails.enabled=true;
				delayer=Time.time+0.1f;
				Sails.externalAcceleration=-Sails.transform.up*Random.Range(5,10);
			}
		}
		if (!Simulation.instance.pause && paused){
			paused=false;
			Sails.enabled=false;
			Sails.enabled=true;
		}
		if (Simulation.instance.pause){
			paused=true;
			Sails.enabled=false;
			Sails.enabled=true;
		}
	}
}
