/*
 * Camera controller that registers itself as PlayerCamera.instance in Start. Each frame only
 * FollowTarget mode moves it, easing toward LookTarget pushed Distance units back on z; Static and
 * LookAtPosition leave it where it is. ProcessInput is called from outside and does nothing while
 * ControlsLocked.
 */
using UnityEngine;

public class PlayerCamera : MonoBehaviour {
	public enum LookModes {Static, LookAtPosition, FollowTarget}
	
	public LookModes LookMode = LookModes.Static;
	public Transform LookTarget = null;
	
	public Vector3 LookPosition = new Vector3(0, 0, 0); //Position where camera is looking, not neccesseraly a position where we are focusing.
	
	/// <summary>
	/// SmoothDamp reads and writes this velocity every frame, so it must persist between frames for
	/// the easing to stay continuous.
	/// </summary>
	Vector3 currentVelocity = new Vector3(0, 0, 0);
	public Camera Cam; //The camera that were controling.
	public float MoveTime = 0.1f;
	public float Distance = 5f;
	public bool ControlsLocked = false;
	
	public float targetZoom = 12f;
	public float zoomTime = 0.1f;
	public float currentZoomSpeed = 0f;
	
	public static PlayerCamera instance;
	
	void Start()
	{
		instance = this;
	}
	
	void Update()
	{
		switch(LookMode)
		{
		case LookModes.Static:
			break;
		case LookModes.LookAtPosition:
			break;
		case LookModes.FollowTarget:
			if(LookTarget != null)
			{
				Vector3 newCameraPos = Vector3.SmoothDamp(transform.position, LookTarget.position + new Vector3(0,0,-Distance), ref currentVelocity, MoveTime);
				transform.position = newCameraPos;
			}
			break;
		}
	}
	
	public void ProcessInput()
	{
		if(ControlsLocked)
		{
			return;
		}
		
		// The base step is 70000 units per second, cut to 17500 while either Shift key is held.
		float movementSpeed = 7000f * 10;
		
		if(Input.GetKey(KeyCode.LeftShift) || Input.GetKey(KeyCode.RightShift))
			movementSpeed /= 4;
		
		Vector3 movementVector = new Vector3(movementSpeed, 0,0) * Time.deltaTime;
		
		// While paused, the step ignores frame time and uses a fixed 0.01 factor, so 70000 gives
		// 700 per call.
		if(Simulation.instance.pause)
			movementVector = new Vector3(movementSpeed, 0,0) * 0.01f;
		
		if(Input.GetButton("PanCameraRight"))
		{
			LookPosition = LookPosition + movementVector;
		}
		
		if(Input.GetButton("PanCameraLeft"))
		{
		}
		
		if(Input.GetButton("PanCameraUp"))
		{
		}
		
		if(Input.GetButton("PanCameraDown"))
		{
		}
		
		if(Input.GetButton("ZoomIn") || Input.GetAxis("Mouse ScrollWheel") > 0)
		{
			// Each call with zoom input moves targetZoom by 0.5, clamped to 6..12, so a full sweep
			// from 12 to 6 takes 12 calls.
			targetZoom -= 0.5f;
			if(targetZoom < 6) targetZoom = 6;
		}
		
		if(Input.GetButton("ZoomOut") || Input.GetAxis("Mouse ScrollWheel") < 0)
		{
			targetZoom += 0.5f;
			if(targetZoom > 12) targetZoom = 12;
		}
		
	}
}
