using UnityEngine;

public class TrailEnd : MonoBehaviour {

	/// <summary>
	/// Public fields, so Unity assigns both trails from the Inspector.
	/// </summary>
	public TrailRenderer Trail1;
    public TrailRenderer Trail2;

    void Start () {

    }
	
	// Update is called once per frame
	void Update () {
	
	}
}
