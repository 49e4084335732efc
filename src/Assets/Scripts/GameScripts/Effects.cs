using UnityEngine;

//An effect prefab of Engine's effect lists.
[System.Serializable]
public class Effects
{
	public GameObject Effect;
}
