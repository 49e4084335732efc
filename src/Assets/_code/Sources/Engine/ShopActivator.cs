/*
 * Drives a clickable shop or tavern marker on the ship: each frame it hides or shows itself based
 * on ship state, the selected pirate and distance, highlights its tile under the mouse, and on
 * click opens or closes the shop UI. The open flags of all activators in
 * Engine.instance.shop_activators are counted by Opens, which gates both visibility and clicks.
 */
using UnityEngine;
using System.Collections.Generic;

public class ShopActivator : MonoBehaviour {
	/// <summary>
	/// Scale captured in Start so the marker can be restored after being shrunk to near zero to
	/// hide it.
	/// </summary>
	internal Vector3 localscale;
	public GameObject tile;

	internal bool open = false;
	internal string data;
	
	internal BuildingData shopBuilding;
	
	public bool shop = false;
	public bool buy_sell = false;
	
	public bool tavern = false;
	
	

	private ShopActivator[] acts;
	// Use this for initialization
	void Start () {
		localscale = transform.localScale;
	}

	private float del = 0f;

	/// <summary>
	/// Counts open activators across the whole engine list, not just this one.
	/// </summary>
	public int Opens()
	{
		int open_count = 0;
		for(int i = 0; i < Engine.instance.shop_activators.Count; i++)
		{
			if(Engine.instance.shop_activators[i].open)
			{
				open_count++;
			}
		}
		return open_count;
	}
	
	// Update is called once per frame
	void Update () {
		if(Camera.main == null || Simulation.instance.pause)
		{
			return;
		}
			if(Opens() == 0)
			{
				// Hide when enhp exceeds 1, there is no crew, nothing is selected or there are no
				// allies; if this marker had the overlay open, toggling it closes the overlay
				// first.
				if(Engine.instance.OurShipDATA.enhp > 1 || Engine.instance.OurShipDATA.Pirates(0) == 0 || Engine.instance.selected_pirate == -1 || !Engine.instance.OurShipDATA.SIM_LOGIC.AnyAllys())
				{
					if(open)
					{
						((Component)Engine.instance.ShopOverlay).GetComponent<TweenScale>().Toggle();
					}
					open = false;
					GetComponentInChildren<AnimateTiledTexture>()._sprite = 0;
					GetComponentInChildren<AnimateTiledTexture>().ApplyOffset();
					transform.localScale = new Vector3(0.00001f, 0.00001f, 0.00001f);
					return;
				} else if(Mathf.Abs(Engine.instance.OurShipDATA.Crew[Engine.instance.selected_pirate].prefab.transform.position.x - transform.localPosition.x) > 2f) {
					transform.localScale = new Vector3(0.00001f, 0.00001f, 0.00001f);
					return;
				}
				if(tavern)
				{
					// Integer division: captain level 5 gives size 3, so the tavern hides once the
					// crew including the captain reaches 3.
					int size = 1+Engine.instance.OurShipDATA.SIM_LOGIC.GetCaptainLevel()/2;
				
					List<int> crew = Engine.instance.OurShipDATA.SIM_LOGIC.GetCrewIndexesIncCaptain(0);
					if(size <= crew.Count)
					{
						transform.localScale = new Vector3(0.00001f, 0.00001f, 0.00001f);
						return;
					}
				}
				
				// Restore only a hidden marker; buy_sell markers stay shrunk here.
				if(transform.localScale == new Vector3(0.00001f, 0.00001f, 0.00001f)
					&& !buy_sell)
				{
					transform.localScale = localscale;	
				}
				if(!gameObject.activeSelf)
				{
					gameObject.SetActive(true);
				}
			}

		// Tavern clicks use the second inner action, shop clicks the first.
		int _off = 0;
		if(tavern)
			_off = 1;
	
		Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);
		RaycastHit hit;
		if(Physics.Raycast(ray, out hit, 1000))
		{
			// The hit is matched by position, not by object reference.
			if(hit.collider.gameObject.transform.position == gameObject.transform.position)
			{
				tile.transform.localScale = new Vector3(1f, 1f, 1f);
				if(Input.GetMouseButtonDown(0))
				{
					if(shop)
					{
						// Allow the click only when nothing is open or this is the single open
						// one, so a second shop cannot open on top.
						if((Opens() == 1 && open) || Opens() == 0)
						{
							Engine.instance.InnerShopActons[_off].GetComponent<TweenScale>().Toggle();
							Engine.instance.InnerShopActons[_off].transform.position = hit.collider.gameObject.transform.position + new Vector3(-2f, 0f, 0f);
							
							SFX.instance.PlaySound("open_shop", false, Vector3.zero);
							
							((Component)Engine.instance.ShopOverlay).transform.position = 
								hit.collider.gameObject.transform.position + new Vector3(-0.65f, 5.25f, 10f);
							
							((Component)Engine.instance.ShopOverlay).GetComponent<TweenScale>().Toggle();
							Engine.instance.InnerShopActons[_off].GetComponent<ShopActivator>().data = data;
							Engine.instance.InnerShopActons[_off].GetComponentInChildren<AnimateTiledTexture>()._sprite = 1;
							Engine.instance.InnerShopActons[_off].GetComponentInChildren<AnimateTiledTexture>().ApplyOffset();
							
							// Forward direction after the toggle means the overlay is now opening,
							// so the shop is filled and marked open; otherwise it is closing.
							if(((Component)Engine.instance.ShopOverlay).GetComponent<TweenScale>().direction == AnimationOrTween.Direction.Forward)
							{
							
								ShopSystem.instance.OpenShop(data);
								open = true;
							
								GetComponentInChildren<AnimateTiledTexture>()._sprite = 1;
								GetComponentInChildren<AnimateTiledTexture>().ApplyOffset();
							} else {
								open = false;
								GetComponentInChildren<AnimateTiledTexture>()._sprite = 0;
								GetComponentInChildren<AnimateTiledTexture>().ApplyOffset();
							}
						}
					} else if(buy_sell)
					{
						// The sprite frame serves as the buy/sell toggle: frame 0 opens buying,
						// frame 1 switches to selling.
						if(GetComponentInChildren<AnimateTiledTexture>()._sprite == 0)
						{
							ShopSystem.instance.OpenShop(data);
							GetComponentInChildren<AnimateTiledTexture>()._sprite = 1;
							GetComponentInChildren<AnimateTiledTexture>().ApplyOffset();
						} else {
							ShopSystem.instance.OpenShopSell();
						
							GetComponentInChildren<AnimateTiledTexture>()._sprite = 0;
							GetComponentInChildren<AnimateTiledTexture>().ApplyOffset();
						}
					} 
				}
			} else {
				tile.transform.localScale = new Vector3(0.9f, 0.9f, 0.9f);
			}
		}
	}
}
