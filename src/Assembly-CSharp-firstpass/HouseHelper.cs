/*
 * Holds two position lists and a string list, which Clear empties together.
 */
using UnityEngine;
using System.Collections.Generic;

public class HouseHelper
{
	internal List<Vector3> Location_A = new List<Vector3>();
	internal List<Vector3> Location_B = new List<Vector3>();
	internal List<string> HouseType = new List<string>();


	public HouseHelper()
	{
		
	}
	
	public void Clear()
	{
		Location_A.Clear();
		Location_B.Clear();
		HouseType.Clear();
	}
}
