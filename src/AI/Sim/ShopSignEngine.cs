/*
 * Keeps a floating label above a shop pirate's prefab. The label is created once as a child of the
 * prefab and is destroyed when the prefab is gone. It reads TAVERN for a Tavern ABILITY2; for a
 * Merchant ABILITY1 its text is derived from ABILITY2.
 */
using UnityEngine;

public class ShopSignHandler {
	
	public UILabel ShopSign;
	
	internal void Update(Pirate pi){
		
		if (pi.prefab == null){
			if(ShopSign != null){
				Object.Destroy(ShopSign.gameObject);
			}
			return;
		}
		
		if (ShopSign == null && pi.STATS.ABILITY2 == "Tavern"){
			GameObject go = Object.Instantiate(Engine.instance.OtherEffects[75].Effect) as GameObject;
			go.transform.position = pi.prefab.transform.position + new Vector3(0f, 6f, 0f);
			go.transform.parent = pi.prefab.transform;
			
			ShopSign = go.GetComponentInChildren<UILabel>();
			ShopSign.text = "TAVERN";
			
		}
		else if(ShopSign == null && pi.STATS.ABILITY1 == "Merchant"){
			GameObject go = Object.Instantiate(Engine.instance.OtherEffects[75].Effect) as GameObject;
			go.transform.position = pi.prefab.transform.position + new Vector3(0f, 6f, 0f);
			go.transform.parent = pi.prefab.transform;

			ShopSign = go.GetComponentInChildren<UILabel>();
			// For example, "Fish Shop" becomes "FISH " and "Mayor" becomes "ITEMS".
			ShopSign.text = pi.STATS.ABILITY2.ToUpper().Replace("SHOP",string.Empty).Replace("MAYOR","ITEMS");
			
		}
		else if(ShopSign != null){
			// Resets the world rotation on every call, so the sign stays level while its parent
			// turns.
			ShopSign.transform.eulerAngles = Vector3.zero;
		}

	}
}
