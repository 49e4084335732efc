using UnityEngine;

public class Greenlight : MonoBehaviour 
{
	
	
	// Use this for initialization
	void Start () 
 	{ 
		// VOTE sets "gl", which hides this object for good.
		if (PlayerPrefs.HasKey("gl"))
		{
			Destroy(gameObject);
		}
	}
	
	// Update is called once per frame
	void Update () 
 	{
		
	}

	
	public void VOTE()
	{
		Application.OpenURL("http://steamcommunity.com/sharedfiles/filedetails/?id=197015198");
		
		PlayerPrefs.SetInt("gl", 1);
		
		Destroy(gameObject);
	}
}
