/*
 * Holds inspector-assigned references to hunger, morale and life objects, two labels and icon
 * sprites.
 */
using System.Collections.Generic;
using UnityEngine;

public class Overlay : MonoBehaviour
{
	public GameObject Hunger;

	public GameObject Morale;

	public GameObject Life;

	public UILabel Nimi;

	public UILabel Nimi2;

	public List<UISprite> Icons;

	private void Start()
	{
	}

	private void Update()
	{
	}
}
