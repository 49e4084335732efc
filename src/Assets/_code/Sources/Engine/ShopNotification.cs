/*
 * Shows or hides a prompt when the captain stands near a crew member with the Merchant ability or
 * the MissionWanted ability, and flags bounty-board proximity on the simulation. The instance is
 * stored statically in Start so other code can reach it, for example to call Hide.
 */
using UnityEngine;

public class ShopNotification : MonoBehaviour 
{
	public static ShopNotification instance;
	
	private Timer shopNotificationRefresh = new Timer(0.1f, true);

	private float ActivationDistance = 3f;
	public States State;
	public enum States
	{
		Hidden,
		Show,
		Visible,
		Hide
	}

	void Start () 
	{
		instance = this;
	}

	void Update () 
	{
		// Runs every frame, apart from the throttled check below, so the bounty flag stays
		// current.
		Pirate board = IslandGenerator.instance.HasIsland && Engine.instance.OurShipDATA.Captain != null ? GetClosestMerchant(true) : null;
		Simulation.instance.CloseToBountyBoard = board != null && board.STATS.ABILITY2 == "MissionWanted";
		// The visibility check runs only on refresh timer ticks, and only with an island, no
		// pause, no enemies, a selected pirate and a captain.
		if(shopNotificationRefresh.Tick(Time.deltaTime)
		   && IslandGenerator.instance.HasIsland
		   && !Simulation.instance.pause
		   && Engine.instance.OurShipDATA.enemies == 0
		   && Engine.instance.selected_pirate != -1
		   && Engine.instance.OurShipDATA.Captain != null)
		{
			Pirate merchantPirate = GetClosestMerchant(true);
			if(merchantPirate != null
			   && !NotificationSystem.instance.IsShowingMessage)
			{
				GetComponent<TweenColor>().enabled = true;
				GetComponent<TweenScale>().Play(true);
			}
			else
			{
				GetComponent<TweenColor>().enabled = false;
				GetComponent<TweenScale>().Play(false);
			}
		}
	}

	public Pirate GetClosestMerchant(bool maxRangeLimit)
	{
		Pirate merchantPirate = null;
		float merchantPirateDistance = 0f;
		Pirate player = Engine.instance.OurShipDATA.Captain;

		foreach (Pirate pirate in Engine.instance.OurShipDATA.Crew)
		{
			if (pirate.STATS.HasAbility("Merchant") || pirate.STATS.ABILITY2 == "MissionWanted")
			{
				// Only horizontal distance counts; on equal distance the earlier crew member wins.
				var distance = Mathf.Abs(pirate.prefab.transform.position.x - player.prefab.transform.position.x);

				if (merchantPirate == null)
				{
					merchantPirate = pirate;
					merchantPirateDistance = distance;
				}
				else if (distance < merchantPirateDistance)
				{
					merchantPirate = pirate;
					merchantPirateDistance = distance;
				}
			}
		}

		if (merchantPirate != null)
		{
			// With the limit, a merchant more than 3 units away yields null.
			if (maxRangeLimit)
			{
				if (merchantPirateDistance <= ActivationDistance)
				{
					return merchantPirate;
				}
			}
			else
			{
				return merchantPirate;
			}
		}

		return null;
	}

	public void Hide(bool immediate)
	{
		if (immediate)
		{
			// An immediate hide zeroes the label's alpha at once instead of waiting for the tween.
			GameObject.Find("SHOP.INFO").GetComponent<UILabel>().alpha = 0;
		}

		GetComponent<TweenColor>().enabled = false;
		GetComponent<TweenScale>().Play(false);
	}
}
