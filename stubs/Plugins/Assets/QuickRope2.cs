// Stand-in for the QuickRope2 asset: a rope of joint objects from a start point to an end object. Physics is not
// simulated: each frame the joints are laid out on the straight line from the first joint to ropeEnd, and the rope's
// LineRenderer gets their positions.
using System.Collections.Generic;
using UnityEngine;

public enum BasicRopeTypes { NONE, Line, Prefab, Mesh }

public enum RopeAttachmentJointType { Fixed, Hinge }

public class QuickRope2 : MonoBehaviour
{
	public GameObject ropeEnd;
	public List<GameObject> Joints = new List<GameObject>();
	public bool enablePhysics = true;
	public bool enableRopeController = true;
	public float dampening = 1f;
	public float maxRopeLength = 25f;
	public float jointSpacing = 0.5f;
	public BasicRopeTypes ropeType;

	/// <summary>Makes a rope object (with a LineRenderer) at start and its end object at end.</summary>
	public static QuickRope2 Create(Vector3 start, Vector3 end, BasicRopeTypes type)
	{
		QuickRope2 rope = new GameObject("Rope").AddComponent<QuickRope2>();
		rope.transform.position = start;
		rope.ropeType = type;
		rope.ropeEnd = new GameObject("Rope_End");
		rope.ropeEnd.transform.position = end;
		if (type == BasicRopeTypes.Line) rope.gameObject.AddComponent<LineRenderer>();
		rope.ApplyRopeSettings();
		return rope;
	}

	/// <summary>Rebuilds the joints for the current distance (at most maxRopeLength long) and lays them out.</summary>
	public void ApplyRopeSettings()
	{
		Vector3 start = Joints.Count > 0 && Joints[0] != null ? Joints[0].transform.position : transform.position;
		ClearJointObjects();
		float length = Mathf.Min(Vector3.Distance(start, ropeEnd.transform.position), maxRopeLength);
		int count = Mathf.Max(2, Mathf.CeilToInt(length / jointSpacing) + 1);
		for (int i = 0; i < count; i++)
		{
			GameObject j = new GameObject("Joint_" + i);
			j.transform.parent = transform;
			j.transform.position = start;
			Joints.Add(j);
		}
		LayOut();
	}

	public void ClearJointObjects()
	{
		foreach (GameObject j in Joints) if (j != null) Destroy(j);
		Joints.Clear();
	}

	void LateUpdate() { LayOut(); }

	void LayOut()
	{
		if (ropeEnd == null || Joints.Count == 0 || Joints[0] == null) return;
		Vector3 a = Joints[0].transform.position, b = ropeEnd.transform.position;
		LineRenderer line = GetComponent<LineRenderer>();
		for (int i = 0; i < Joints.Count; i++)
		{
			Vector3 p = Vector3.Lerp(a, b, Joints.Count == 1 ? 0f : i / (float)(Joints.Count - 1));
			if (Joints[i] != null) Joints[i].transform.position = p;
			if (line != null) line.SetPosition(i, p);
		}
	}
}
