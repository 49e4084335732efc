using System.Collections.Generic;
using UnityEngine;

//The 64x32 enemy ship layouts of one difficulty tier (ShipLibrary.ShipTemplates).
[System.Serializable]
public class TierShipData
{
	public List<Texture2D> Tex = new List<Texture2D>();
}
