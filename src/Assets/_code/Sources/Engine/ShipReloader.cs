/*
 * Rescans the pathfinding graph once the ship object starts, and can add a generated crew member
 * as a child of the ship after a short delay, choosing its parameters by index.
 */
using UnityEngine;
using System.Collections;

[System.Serializable]
public class ShipLibraryItem
{
	public string TAG;
	public GameObject Prefab;
	public int rank;
	public int boss = -1;
}

public class ShipReloader : MonoBehaviour {
	
	/// <summary>
	/// Only indexes 51, 52 and 58 add anyone; any other value ends the coroutine after the wait.
	/// </summary>
	private IEnumerator AddPirate(int index, Vector3 pos)
	{
		yield return new WaitForSeconds(0.2f);
		// Depth grows with crew size, e.g. a Crew.size of 500 gives z = -2 + 0.5 = -1.5.
		float zoffset = -2.0f + (Engine.instance.OurShipDATA.Crew.size/1000.0f);
		pos = new Vector3(pos.x, pos.y+1.0f, zoffset);
		if(index == 51)
		{
			Pirate pirat = Engine.instance.OurShipDATA.AddCrew(Engine.instance.LIBRARY.GenerateRandomName(), 0, 2, pos, true);
			pirat.prefab.transform.parent = transform;
		}
		else if(index == 52)
		{
			Pirate pirat = Engine.instance.OurShipDATA.AddCrew(Engine.instance.LIBRARY.GenerateRandomName(), 0, 1, pos, true);
			pirat.prefab.transform.parent = transform;
		}
		else if(index == 58)
		{
			Pirate pirat = Engine.instance.OurShipDATA.AddCrew(Engine.instance.LIBRARY.GenerateRandomName(), 0, 1, pos, true);
			pirat.prefab.transform.parent = transform;
		}
	}
	
	void Start () {
		
		AnimateTiledTexture[] il = GetComponentsInChildren<AnimateTiledTexture>();

		Debug.LogWarning("ShipReloader.cs -> AstarPath.active.Scan()");
		AstarPath.active.Scan();
	}

}
