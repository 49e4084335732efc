using System.Collections.Generic;
using UnityEngine;

//The ambient creatures around the ship and the island (index 1 a fish, 2 a bird), and their spawner (index 0,
//the scene's Wild). Fish swim to and fro under the water near the ship, where fishing pirates catch them.
public class Wild : MonoBehaviour
{
	public static Wild instance;

	public List<Wild> SpawnedWilds = new List<Wild>();
	public int index;				//0 the spawner, 1 a fish, 2 a bird
	public Vector3 catched;			//set by FishingTask: a caught fish flies there, then is gone
	public float RANGE = 30f;		//how far from the ship the creatures roam
	private float speed;
	private float homeX;

	void Start()
	{
		if (index == 0) instance = this;
	}

	//atIsland: docked at an island (fewer fish, more birds), else out at sea
	public void SpawnNewDistant(bool atIsland)
	{
		for (int i = 0; i < SpawnedWilds.Count; i++)
		{
			if (SpawnedWilds[i] != null) Destroy(SpawnedWilds[i].gameObject);
		}
		SpawnedWilds.Clear();
		float x = Engine.instance.OurShipDATA.transform.position.x;
		for (int i = 0; i < (atIsland ? 4 : 8); i++) Spawn(1, x, Random.Range(-9f, -7.6f), -5f);
		for (int i = 0; i < (atIsland ? 4 : 2); i++) Spawn(2, x, Random.Range(8f, 14f), 5f);
	}

	private void Spawn(int kind, float x, float y, float z)
	{
		Wild wild = new GameObject(kind == 1 ? "Fish" : "Bird").AddComponent<Wild>();
		wild.index = kind;
		wild.homeX = x;
		wild.RANGE = RANGE;
		wild.speed = Random.Range(1f, 3f) * (Random.Range(0, 2) == 0 ? -1f : 1f);
		wild.transform.position = new Vector3(x + Random.Range(-RANGE, RANGE), y, z);
		SpawnedWilds.Add(wild);
	}

	void Update()
	{
		if (index == 0) return;
		if (catched != Vector3.zero)
		{
			transform.position = Vector3.Lerp(transform.position, catched, Mathf.Min(1f, 8f * Time.deltaTime));
			if (Vector3.Distance(transform.position, catched) < 0.3f)
			{
				instance.SpawnedWilds.Remove(this);
				Destroy(gameObject);
			}
			return;
		}
		transform.position += new Vector3(speed * Time.deltaTime, 0f, 0f);
		if ((transform.position.x > homeX + RANGE && speed > 0f) || (transform.position.x < homeX - RANGE && speed < 0f)) speed = -speed;
	}
}
