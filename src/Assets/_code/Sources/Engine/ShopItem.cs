/*
 * Holds references to the labels and buy button of one shop entry.
 */
using UnityEngine;

public class ShopItem : MonoBehaviour {
	
	public UILabel INFO;
	public UILabel PRICE;
	public UILabel DESC1;
	public UILabel DESC2;

	public GameObject BUY;

	// Use this for initialization
	void Start () {
	
	}
}
