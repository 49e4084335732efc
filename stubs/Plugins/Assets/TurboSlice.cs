// Stand-in for the TurboSlice asset: Sliceable marks an object that can be cut; TurboSlice cuts it into pieces.
// Nothing is drawn, so a piece is a copy of the object in its place; the object itself is destroyed.
using UnityEngine;

public class Sliceable : MonoBehaviour { }

public class TurboSlice : MonoBehaviour
{
	static TurboSlice single;

	/// <summary>The scene's TurboSlice; one is made when the scene has none.</summary>
	public static TurboSlice instance
	{
		get
		{
			if (single == null) single = FindObjectOfType<TurboSlice>() ?? new GameObject("TurboSlice").AddComponent<TurboSlice>();
			return single;
		}
	}

	/// <summary>Cuts target along the screen-space line from start to end: returns the two pieces.</summary>
	public GameObject[] splitByLine(GameObject target, Camera camera, Vector3 start, Vector3 end) { return Cut(target, 2); }

	/// <summary>Cuts target steps times, each cut halving every piece: returns the 2^steps pieces.</summary>
	public GameObject[] shatter(GameObject target, int steps) { return Cut(target, 1 << Mathf.Clamp(steps, 1, 6)); }

	static GameObject[] Cut(GameObject target, int count)
	{
		GameObject[] pieces = new GameObject[count];
		for (int i = 0; i < count; i++)
		{
			pieces[i] = (GameObject)Instantiate(target, target.transform.position, target.transform.rotation);
			pieces[i].name = target.name;
			pieces[i].transform.parent = target.transform.parent;
			pieces[i].transform.localScale = target.transform.localScale;
		}
		Destroy(target);
		return pieces;
	}
}
