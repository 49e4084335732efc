/*
 * On Start, fills its own transform with a 40 by 20 grid of button_prefab copies, 800 in all. Each
 * copy is scaled to 200 and placed in 200-unit steps right and down from the pointer's local
 * position.
 */
using UnityEngine;

public class MenuMetro : MonoBehaviour {
    public GameObject button_prefab;

    public GameObject pointer;

    // Use this for initialization
    void Start() {
        for(int i = 0; i < 40; i++) {
            for(int j = 0; j < 20; j++) {
                GameObject go = Instantiate(button_prefab) as GameObject;
                go.transform.parent = this.transform;
                go.transform.localScale = new Vector3(200, 200, 200);
                go.transform.localPosition = pointer.transform.localPosition + new Vector3(i * 200, -j * 200);
            }
        }
    }
	
	// Update is called once per frame
	void Update () {
	    
	}
}
