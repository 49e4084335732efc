/*
 * Runs a radial command menu and carries out the orders picked from it. Menu panels are shown by
 * placing them at local origin and hidden by moving them far off. OPEN routes each button press by
 * the pressed transform's name, either to a command method or to a sub-panel of the same name. The
 * commands read and change shared game state through singletons such as Engine, ShipLibrary,
 * PauseMenu and Simulation. The grapple commands set the shared grappled flag, which the move
 * commands then read, and sail_delay spaces out repeated sail attempts.
 */
using UnityEngine;
using System.Collections.Generic;

public class RadialController : MonoBehaviour
{
    public GameObject MainCategory;
    public List<GameObject> CommandsCategories;

	internal float shout_distance = 15f;

    /// <summary>
    /// A Time.time deadline: COMMAND_SAIL does nothing until it has passed. Each accepted attempt
    /// pushes it 2 seconds ahead, and a sail that actually starts pushes it 10 seconds ahead.
    /// </summary>
    internal float sail_delay;

	internal float setsail;

    /// <summary>
    /// Assigned in Start, so scripts that reach the controller through it must run after this
    /// object's Start.
    /// </summary>
    public static RadialController instance;
	/// <summary>
	/// Set to true by the grapple commands whenever a pirate is sent to grapple; once true, both
	/// COMMAND_MOVE overloads skip animal crew members.
	/// </summary>
	public bool grappled;

	private void Start()
	{
		instance = this;
	}

	/// <summary>
	/// Unlike MAIN, this puts the main panel back without restarting its colour tweens.
	/// </summary>
	public void CloseRadial() 
	{		
		for (int i = 0; i < CommandsCategories.Count; i++)
		{
			// Every sub-panel is pushed 100000 units away on each axis, which takes it out of view
			// without deactivating it.
			CommandsCategories[i].transform.localPosition = new Vector3(100000f, 100000f, 100000f);
		}
		MainCategory.transform.localPosition = new Vector3(0f, 0f, 0f);
	}
	
	public void MAIN(Transform caller)
	{
		for (int i = 0; i < CommandsCategories.Count; i++)
		{
			CommandsCategories[i].transform.localPosition = new Vector3(100000f, 100000f, 100000f);
		}
		MainCategory.transform.localPosition = new Vector3(0f, 0f, 0f);
		// Each tween is enabled first so a component that was switched off runs again; Reset then
		// Play(true) restarts it from its beginning each time the main panel opens.
		TweenColor[] componentsInChildren = MainCategory.GetComponentsInChildren<TweenColor>();
		for (int j = 0; j < componentsInChildren.Length; j++)
		{
			componentsInChildren[j].enabled = true;
			componentsInChildren[j].Reset();
			componentsInChildren[j].Play(true);
		}
	}
	
	/// <summary>
	/// Known command names run their command. Any other name is taken as the name of a sub-panel to
	/// show. Except for the two confirmation paths under SAIL, every branch hides the main panel
	/// first.
	/// </summary>
	public void OPEN(Transform caller)
	{
		Debug.Log("open:" + caller.name);
		if (caller.name == "GRAPPLE")
		{
			MainCategory.transform.localPosition = new Vector3(10000f, 10000f, 10000f);
			// Index -1 asks COMMAND_GRAPPLE to consider every eligible crew member in the selected
			// groups rather than one pirate.
			COMMAND_GRAPPLE(Engine.instance.mouseposition, -1);
		}
		else if (caller.name == "SAIL")
		{
			// If no child named "ShipCore(Clone)" sits under the island generator, the else branch
			// below sails at once with no checks.
			Transform transform = IslandGenerator.instance.transform.Find("ShipCore(Clone)");
			if (transform != null)
			{
				// The flag is set when a barrel item already has a Rigidbody or when ITEMS_ARRAY
				// is empty. COMMAND_PLUNDER leaves items in that state, because it adds
				// Rigidbodies and replaces the array with an empty one.
				bool flag = false;
                foreach (ShipItemData shipItemData in ShipLibrary.instance.ITEMS_ARRAY)
				{
					if (shipItemData.TYPE == Tile.TileTypes.Barrel && shipItemData != null)
					{
                        if (shipItemData.GetComponent<Rigidbody>() != null)
						{
							flag = true;
							break;
						}
					}
				}
                if (ShipLibrary.instance.ITEMS_ARRAY.Length == 0)
				{
					flag = true;
				}
				// While an encounter id is set, sailing is refused with an OK notice. COMMAND_SAIL
				// itself also requires SHIP_ENCOUNTER_ID to be -1.
				if (ShipLibrary.instance.SHIP_ENCOUNTER_ID >= 0)
				{
                    // The OK button only dismisses the notice, so its callback does nothing.
                    OKMessage.OKButtonDelegate del =() => { };
					string title = Language.GetTranslation("Information");
					string desc = Language.GetTranslation("You cant escape ship encounters!");
					NotificationSystem.instance.ShowOKMessage(title, desc, del, "OK");
				}
				else
				{
                    if (!flag)
					{
                        // This runs only when the player confirms. Until then the main panel stays
                        // visible, so it is hidden inside the callback rather than before the
                        // dialog.
                        YesNoMessage.YesButtonDelegate del2 =()	=> 
						{
							instance.MainCategory.transform.localPosition = new Vector3(10000f, 10000f, 10000f);
							instance.COMMAND_SAIL();
						};
						string title2 = Language.GetTranslation("Confirm Action");
						string desc2 = Language.GetTranslation("You haven't pludered or captured the enemy ship, are you sure you want to leave?");
						NotificationSystem.instance.ShowYesNoMessage(title2, desc2, del2);
					}
					else
					{
						MainCategory.transform.localPosition = new Vector3(10000f, 10000f, 10000f);
						COMMAND_SAIL();
					}
				}
			}
			else
			{
				MainCategory.transform.localPosition = new Vector3(10000f, 10000f, 10000f);
				COMMAND_SAIL();
			}
		}
		else if (caller.name == "CAPTURE")
		{
			MainCategory.transform.localPosition = new Vector3(10000f, 10000f, 10000f);
			COMMAND_CAPTURE();
		}
		else if (caller.name == "PLUNDER")
		{
			MainCategory.transform.localPosition = new Vector3(10000f, 10000f, 10000f);
			COMMAND_PLUNDER();
		}
		else if (caller.name == "CHEST")
		{
			// CHEST only closes the menu and issues no command.
			MainCategory.transform.localPosition = new Vector3(10000f, 10000f, 10000f);
		}
		else if (caller.name == "REPRIMAND")
		{
			MainCategory.transform.localPosition = new Vector3(10000f, 10000f, 10000f);
			COMMAND_REPRIMAND();
		}
		else if (caller.name == "HOSTILE")
		{
			MainCategory.transform.localPosition = new Vector3(10000f, 10000f, 10000f);
			COMMAND_ATTACK();
		}
		else
		{
			// Sub-panels are matched by object name, so a button's name must equal its panel's
			// name. Every matching panel is shown and its colour tweens are restarted.
			MainCategory.transform.localPosition = new Vector3(10000f, 10000f, 10000f);
			for (int i = 0; i < CommandsCategories.Count; i++)
			{
				if (CommandsCategories[i].transform.name == caller.name)
				{
					CommandsCategories[i].transform.localPosition = new Vector3(0f, 0f, 0f);
					TweenColor[] componentsInChildren = CommandsCategories[i].GetComponentsInChildren<TweenColor>();
					for (int j = 0; j < componentsInChildren.Length; j++)
					{
						componentsInChildren[j].enabled = true;
						componentsInChildren[j].Reset();
						componentsInChildren[j].Play(true);
					}
				}
			}
		}
	}
	
	/// <summary>
	/// Does nothing while the ship is sailing, while an island is loaded, when the enemy ship has
	/// no items, or while it is sinking. Capture is only offered when no enemies are left, and it
	/// waits for the player to confirm.
	/// </summary>
	public void COMMAND_CAPTURE()
	{
		Debug.Log("Trying to Capture enemy ship");
		if (Simulation.instance.SAILING != 0 || IslandGenerator.instance.HasIsland || ShipLibrary.instance.ITEMS.Count == 0 || ShipLibrary.instance.ship_sink)
		{
			return;
		}
		// Any entry whose STATS.TEAM is not 0 and that is neither immobile nor passive blocks the
		// capture.
		for (int i = 0; i < Engine.instance.OurShipDATA.Crew.size; i++)
		{
			if (Engine.instance.OurShipDATA.Crew[i].STATS.TEAM != 0 && !Engine.instance.Pirates[Engine.instance.OurShipDATA.Crew[i].prefab_index].immobile && !Engine.instance.Pirates[Engine.instance.OurShipDATA.Crew[i].prefab_index].passive)
			{
				return;
			}
		}
		if (Engine.instance.selected_pirate != -1 && Engine.instance.OurShipDATA.Crew[Engine.instance.selected_pirate].prefab.transform == null)
		{
			return;
		}
		if (Engine.instance.OurShipDATA.enemies == 0 && ShipLibrary.instance.ITEMS.Count > 0)
		{
            // The closure reads Engine.instance.selected_pirate when the player confirms, not when
            // the dialog opens, so the speaker is whoever is selected at that moment.
            YesNoMessage.YesButtonDelegate del =() => {
                Debug.Log("Capturing enemy ship");
                Pirate pirate = Engine.instance.OurShipDATA.Crew[Engine.instance.selected_pirate];
                pirate.Talk(Language.GetTranslation(Engine.instance.LIBRARY.CaptureMessages[Random.Range(0, Engine.instance.LIBRARY.CaptureMessages.Count)]), 15f, 30f);
                STATE.instance.CaptureShip();
            };
			string title = Language.GetTranslation("Confirm Action");
			string desc = Language.GetTranslation("Are you sure you want to capture enemy ship?");
			NotificationSystem.instance.ShowYesNoMessage(title, desc, del);
		}
	}
    
	/// <summary>
	/// Works as a toggle. If nothing is stuck to the captain, the first Pet or Crew member within
	/// 1.5 units of the captain is attached. Otherwise the first member stuck to the captain is
	/// released.
	/// </summary>
	public void COMMAND_MOUNT()
	{
		Pirate Captain = Engine.instance.OurShipDATA.Captain;
        if (Captain.CurrentLocation == Engine.Locations.Other)
        {
            return;
        }
        if (!Captain.IsStickiedTo)
        {
            foreach (Pirate pirate in Engine.instance.OurShipDATA.Crew)
            {
                if (pirate.Team == Pirate.Teams.Pet || pirate.Team == Pirate.Teams.Crew)
                {
					// The 1.5 limit is measured in the XY plane through Engine.XYDistance.
					if (Engine.instance.XYDistance(Captain.prefab.transform.position, pirate.prefab.transform.position) <= 1.5f)
					{
						Captain.Talk(Language.GetTranslation(Engine.instance.LIBRARY.MountMessages[Random.Range(0, Engine.instance.LIBRARY.MountMessages.Count)]), 15f, 30f);
						pirate.StickTo = Captain;
						pirate.Talk("[FFFF55]Carry me![-]", 5f, 10f);
						break;
					}
                }
            }
        }
        else
        {
            foreach (Pirate pirate in Engine.instance.OurShipDATA.Crew)
            {
                if (pirate.StickTo == Captain)
                {
                    pirate.StickTo = null;
                    // The released pirate is moved back under the captain's parent, so it stops
                    // following the captain's transform.
                    pirate.prefab.transform.parent = Captain.prefab.transform.parent;
                    // The impulse is (captain.right + 0.5 up) × 500/80, which is 6.25 times that
                    // vector, throwing the pirate forward and slightly upward.
                    pirate.prefab.rigidbody.AddForce((Captain.prefab.transform.right + new Vector3(0f, 0.5f, 0f)) * 500f / 80f, ForceMode.Impulse);
                    break;
                }
            }
        }
    }
	/// <summary>
	/// Returns true as soon as any crew entry has StickTo equal to pi, and false when none do or
	/// the crew list is empty.
	/// </summary>
	private bool StickedTo(Pirate pi)
	{
		for (int i = 0; i < Engine.instance.OurShipDATA.Crew.size; i++)
		{
			if (Engine.instance.OurShipDATA.Crew[i].StickTo == pi)
			{
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// Single-pirate form of COMMAND_GRAPPLE. Only index indexer is considered, with no group
	/// filter and no exclusion of the selected pirate. Because indexer must equal i here, the
	/// indexer == -1 term below is never true, so only EnemyShipPlunderedOrSunk can make the pirate
	/// refuse.
	/// </summary>
	public void COMMAND_GRAPPLE_ALONE(Vector3 pos, int indexer)
	{
		Debug.Log("COMMAND_GRAPPLE");
		Engine.Locations locations = Engine.GetLocationAt(pos);
		Debug.Log(locations.ToString());
		if (locations == Engine.Locations.Other)
		{
			return;
		}
		// The target is stored on PauseMenu.initial_radial, and the raycast below reads it from
		// there.
		PauseMenu.instance.initial_radial = pos;
		int mask = LayerMaskHelper.OnlyIncluding(new int[]
                {
                    LayerMask.NameToLayer("Block"),
                    LayerMask.NameToLayer("VillageBlock"),
                    LayerMask.NameToLayer("destroyed")
                });
		RaycastHit raycastHit = default(RaycastHit);
		// The ray starts 100 units above the target at z 0 and points straight down through the
		// Block, VillageBlock and destroyed layers. If nothing solid lies under the point, the
		// order is dropped.
		if (!Physics.Raycast(new Vector3(PauseMenu.instance.initial_radial.x, PauseMenu.instance.initial_radial.y + 100f, 0f), -Vector3.up, out raycastHit, float.PositiveInfinity, mask))
		{
			return;
		}
        // GrappleHookBlockTimeEnd is a deadline. Before it passes, grappling is refused with a
        // message.
        if (ShipLibrary.instance.GrappleHookBlockTimeEnd > Time.time)
        {
			Simulation.instance.AddAccuire(Language.GetTranslation("You are not on a boarding range yet!"));
			return;
		}
		for (int i = 0; i < Engine.instance.OurShipDATA.Crew.size; i++)
		{
			if (indexer == i && Engine.instance.OurShipDATA.Crew[i].STATS.TEAM == 0)
			{
				Pirate p = Engine.instance.OurShipDATA.Crew[i];


				if (Engine.instance.Pirates[p.prefab_index].animal)
				{
					continue;
				}

				// Pirates already at the target location, or in location Other, are left alone.
				if (p.CurrentLocation != locations && p.CurrentLocation != Engine.Locations.Other)
				{
					// && binds tighter than ||. A pirate therefore refuses either when it has
					// AI_GRAPPLE 0 on a group order while enemies remain, or whenever the enemy
					// ship is plundered or sunk.
					if (p.STATS.AI_GRAPPLE == 0 && indexer == -1 && Engine.instance.OurShipDATA.enemies > 0 || ShipLibrary.instance.EnemyShipPlunderedOrSunk)
					{
						Engine.instance.OurShipDATA.Crew[i].Talk("Why would i grapple?", 15f, 30f);
						Debug.Log(ShipLibrary.instance.EnemyShipPlunderedOrSunk);
					}
					else
					{
						grappled = true;
						p.GrappleTargetLocation = locations;
						GrappleInitiator(i, false);
					}
				}
			}
		}
	}

	/// <summary>
	/// With indexer -1, every STATS.TEAM 0 entry except the selected pirate is considered. With
	/// indexer ≥ 0, only that index is considered. In both cases the pirate's AI_GROUP must be in
	/// PauseMenu.SelectedGroups.
	/// </summary>
	public void COMMAND_GRAPPLE(Vector3 pos, int indexer)
	{
		Debug.Log("COMMAND_GRAPPLE");
		Engine.Locations locations = Engine.GetLocationAt(pos);
		Debug.Log(locations.ToString());
		if (locations == Engine.Locations.Other)
		{
			return;
		}
		PauseMenu.instance.initial_radial = pos;
		int mask = LayerMaskHelper.OnlyIncluding(new int[]
                {
                    LayerMask.NameToLayer("Block"),
                    LayerMask.NameToLayer("VillageBlock"),
                    LayerMask.NameToLayer("destroyed")
                });
		RaycastHit raycastHit = default(RaycastHit);
		if (!Physics.Raycast(new Vector3(PauseMenu.instance.initial_radial.x, PauseMenu.instance.initial_radial.y + 100f, 0f), -Vector3.up, out raycastHit, float.PositiveInfinity, mask))
		{
			return;
		}
        if (ShipLibrary.instance.GrappleHookBlockTimeEnd > Time.time)
        {
			Simulation.instance.AddAccuire(Language.GetTranslation("You are not on a boarding range yet!"));
			return;
		}
		for (int i = 0; i < Engine.instance.OurShipDATA.Crew.size; i++)
		{
			// For example, with selected_pirate 2 and indexer -1, indices 0, 1, 3 and up qualify.
			// With indexer 2, only index 2 qualifies, through the second clause.
			if ((i != Engine.instance.selected_pirate && Engine.instance.OurShipDATA.Crew[i].STATS.TEAM == 0 && indexer == -1) || (indexer == i && Engine.instance.OurShipDATA.Crew[i].STATS.TEAM == 0))
			{
				Pirate p = Engine.instance.OurShipDATA.Crew[i];

				if (Engine.instance.Pirates[p.prefab_index].animal)
				{
					continue;
				}

				if (p.CurrentLocation != locations && p.CurrentLocation != Engine.Locations.Other && PauseMenu.instance.SelectedGroups.Contains(p.STATS.AI_GROUP))
				{
					// The AI_GRAPPLE 0 tactic only refuses group orders while enemies remain.
					// Orders to one pirate by index bypass it.
					if (p.STATS.AI_GRAPPLE == 0 && indexer == -1 && Engine.instance.OurShipDATA.enemies > 0 || ShipLibrary.instance.EnemyShipPlunderedOrSunk)
					{
						Engine.instance.OurShipDATA.Crew[i].Talk("Why would i grapple?", 15f, 30f);
						Debug.Log(ShipLibrary.instance.EnemyShipPlunderedOrSunk);
					}
					else
					{
						grappled = true;
						p.GrappleTargetLocation = locations;
						GrappleInitiator(i, false);
					}
				}
			}
		}
	}

	/// <summary>
	/// Targets the current mouse position. The first entry whose STATS.TEAM is not 0 and that lies
	/// within 1 unit on both x and y is made hostile. If nothing is found there, a STATS.TEAM 0
	/// entry in the same box is made hostile instead.
	/// </summary>
	public void COMMAND_ATTACK()
	{
		Debug.Log("command attack");
		PauseMenu.instance.initial_radial = Engine.instance.mouseposition;
		Pirate p = Engine.instance.OurShipDATA.Crew[Engine.instance.selected_pirate];
		p.Talk(Language.GetTranslation(Engine.instance.LIBRARY.CombatMessages[Random.Range(0, Engine.instance.LIBRARY.CombatMessages.Count)]), 15f, 30f);
		Engine.instance.OtherEffect(PauseMenu.instance.initial_radial + new Vector3(0f, 0f, -3f), 18);
		// Resets the press state in PauseMenu and moves the radial overlay off-screen as the order
		// is carried out.
		PauseMenu.instance.pressed = 0f;
		Engine.instance.RadialOverlay.transform.position = new Vector3(10000f, 10000f, 10000f);
		bool flag = false;
		Pirate B = null;
		if (!flag)
		{
			for (int i = 0; i < Engine.instance.OurShipDATA.Crew.size; i++)
			{
				if (Engine.instance.OurShipDATA.Crew[i].STATS.TEAM == 0)
				{
					continue;
				}
				// The hit test is a 2×2 box around the click. For a click at (5, 3), an entry at
				// (5.6, 2.2) matches because 0.6 < 1 and 0.8 < 1.
				if (Mathf.Abs(PauseMenu.instance.initial_radial.x - Engine.instance.OurShipDATA.Crew[i].prefab.transform.position.x) < 1f)
				{
					if (Mathf.Abs(PauseMenu.instance.initial_radial.y - Engine.instance.OurShipDATA.Crew[i].prefab.transform.position.y) < 1f)
					{
						Engine.instance.OurShipDATA.Crew[i].MakeHostile(true);
						B = Engine.instance.OurShipDATA.Crew[i];
						break;
					}
				}
			}
		}
		// When the chosen target's ANIMAL value is 2, every STATS.TEAM 0 member whose GROUP is not
		// 10 takes it as its target.
		if (B != null && B.STATS.ANIMAL == 2)
		{
			for (int j = 0; j < Engine.instance.OurShipDATA.Crew.size; j++)
			{
				if (Engine.instance.OurShipDATA.Crew[j].STATS.TEAM == 0 && Engine.instance.OurShipDATA.Crew[j].STATS.GROUP != 10)
				{
					Engine.instance.OurShipDATA.Crew[j].STATS.TARGET = B;
				}
			}
		}
		if (B == null)
		{
			for (int k = 0; k < Engine.instance.OurShipDATA.Crew.size; k++)
			{
				if (Engine.instance.OurShipDATA.Crew[k].STATS.TEAM == 0 && Engine.instance.OurShipDATA.Crew[k].STATS.GROUP != 10)
				{
					if (Mathf.Abs(PauseMenu.instance.initial_radial.x - Engine.instance.OurShipDATA.Crew[k].prefab.transform.position.x) < 1f)
					{
						if (Mathf.Abs(PauseMenu.instance.initial_radial.y - Engine.instance.OurShipDATA.Crew[k].prefab.transform.position.y) < 1f)
						{
							Engine.instance.OurShipDATA.Crew[k].MakeHostile(false);
							flag = true;
							break;
						}
					}
				}
			}
		}
	}
    
	/// <summary>
	/// The effect is placed at PauseMenu.initial_radial as last stored by another command, because
	/// this method does not refresh it.
	/// </summary>
	public void COMMAND_REPRIMAND()
	{
		Pirate p = Engine.instance.OurShipDATA.Crew[Engine.instance.selected_pirate];
		p.Talk(Language.GetTranslation(Engine.instance.LIBRARY.ReprimandMessages[Random.Range(0, Engine.instance.LIBRARY.ReprimandMessages.Count)]), 15f, 30f);
		Engine.instance.OtherEffect(PauseMenu.instance.initial_radial + new Vector3(0f, 0f, -3f), 18);
		PauseMenu.instance.pressed = 0f;
		Engine.instance.RadialOverlay.transform.position = new Vector3(10000f, 10000f, 10000f);
	}
    
	/// <summary>
	/// Single-pirate form of the move order. The target point is snapped to the ground and to a
	/// walkable node first. SearchForTarget then gets a chance to turn the move into an attack.
	/// </summary>
	public void COMMAND_MOVE(Vector3 pos, int indexer)
	{
		Pirate p = Engine.instance.OurShipDATA.Crew[Engine.instance.selected_pirate];
		// The order chatter comes from the selected pirate only about half the time.
		if (Engine.instance.CoinFlip())
		{
			p.Talk(Language.GetTranslation(Engine.instance.LIBRARY.OrderMessages[Random.Range(0, Engine.instance.LIBRARY.OrderMessages.Count)]), 15f, 30f);
		}
		Vector3 v = new Vector3(pos.x, pos.y, 0f);
		RaycastHit raycastHit;
		// A ray from 0.5 above the point, 200 units down, tries the village and destroyed layers
		// first and then the block layer. A hit lifts the target to 1 unit above the surface.
		if (Physics.Raycast(v + new Vector3(0f, 0.5f, 0f), -Vector3.up, out raycastHit, 200f, (int)Engine.instance.villagelayermask | (int)Engine.instance.destroymask))
		{
			v = raycastHit.point + new Vector3(0f, 1f, 0f);
		}
		else if (Physics.Raycast(v + new Vector3(0f, 0.5f, 0f), -Vector3.up, out raycastHit, 200f, (int)Engine.instance.blocklayermask))
		{
			v = raycastHit.point + new Vector3(0f, 1f, 0f);
		}
		// The hit point may carry a z value, so z is flattened to 0 again before the pathfinding
		// probe.
		v = new Vector3(v.x, v.y, 0f);
		// The probe checks offsets from -1.25 to +1.0 in steps of 0.25 and keeps the first
		// walkable one. For example, if i = -2 is the first walkable step, v.y drops by 0.5. The
		// TakingDamage check reads the selected pirate p, not the pirate being moved.
		for (int i = -5; i < 5; i++)
		{
			if (AstarPath.active.GetNearest(v + new Vector3(0f, (float)i / 4f, 0f)).node.walkable && !p.STATS.TakingDamage)
			{
				v += new Vector3(0f, (float)i / 4f, 0f);
				break;
			}
		}
		for (int j = 0; j < Engine.instance.OurShipDATA.Crew.size; j++)
		{
			if (j == indexer && Engine.instance.OurShipDATA.Crew[j].STATS.TEAM == 0 && Engine.instance.OurShipDATA.Crew[j].CurrentLocation != Engine.Locations.Other)
			{

				// Once a grapple has been ordered, animals are not moved.
				if (this.grappled == true)
				{
                    if (Engine.instance.Pirates[Engine.instance.OurShipDATA.Crew[j].prefab_index].animal)
					{
                        continue;
					}
				}


				// An AI_MOVE value of 0 makes the pirate refuse and say so instead of moving.
				if (Engine.instance.OurShipDATA.Crew[j].STATS.AI_MOVE == 0)
				{
					Engine.instance.OurShipDATA.Crew[j].Talk("[FF5555]TACTIC[-] NO MOVE", 15f, 30f);
				}
				else
				{
					// The 60-second blocksimulation keeps the pirate's own AI from overriding the
					// order. SearchForTarget may shorten it to 2 seconds if it picks a target.
					Engine.instance.OurShipDATA.Crew[j].blocksimulation = Time.time + 60f;
					Engine.instance.OurShipDATA.Crew[j].SimulationTarget = null;
					bool flag = SearchForTarget(Engine.instance.OurShipDATA.Crew[j], j, v);
					if (!flag)
					{
						MoveInitiator(j, v);
					}
				}
			}
		}
	}

	/// <summary>
	/// Group form of the move order. It excludes the selected pirate and only moves entries whose
	/// AI_GROUP is in PauseMenu.SelectedGroups. The snapping steps are the same as in the
	/// single-pirate form.
	/// </summary>
	public void COMMAND_MOVE(Vector3 pos)
	{
		Pirate p = Engine.instance.OurShipDATA.Crew[Engine.instance.selected_pirate];
		if (Engine.instance.CoinFlip())
		{
			p.Talk(Language.GetTranslation(Engine.instance.LIBRARY.OrderMessages[Random.Range(0, Engine.instance.LIBRARY.OrderMessages.Count)]), 15f, 30f);
		}
		Vector3 v = new Vector3(pos.x, pos.y, 0f);
		RaycastHit raycastHit;
		if (Physics.Raycast(v + new Vector3(0f, 0.5f, 0f), -Vector3.up, out raycastHit, 200f, (int)Engine.instance.villagelayermask | (int)Engine.instance.destroymask))
		{
			v = raycastHit.point + new Vector3(0f, 1f, 0f);
		}
		else if (Physics.Raycast(v + new Vector3(0f, 0.5f, 0f), -Vector3.up, out raycastHit, 200f, (int)Engine.instance.blocklayermask))
		{
			v = raycastHit.point + new Vector3(0f, 1f, 0f);
		}
		v = new Vector3(v.x, v.y, 0f);
		for (int i = -5; i < 5; i++)
		{
			if (AstarPath.active.GetNearest(v + new Vector3(0f, (float)i / 4f, 0f)).node.walkable && !p.STATS.TakingDamage)
			{
				v += new Vector3(0f, (float)i / 4f, 0f);
				break;
			}
		}
		for (int j = 0; j < Engine.instance.OurShipDATA.Crew.size; j++)
		{
			if (j != Engine.instance.selected_pirate && Engine.instance.OurShipDATA.Crew[j].STATS.TEAM == 0 && Engine.instance.OurShipDATA.Crew[j].CurrentLocation != Engine.Locations.Other && PauseMenu.instance.SelectedGroups.Contains(Engine.instance.OurShipDATA.Crew[j].STATS.AI_GROUP))
			{
				if (this.grappled == true)
				{
                    if (Engine.instance.Pirates[Engine.instance.OurShipDATA.Crew[j].prefab_index].animal)
					{
                        continue;
					}
				}
				if (Engine.instance.OurShipDATA.Crew[j].STATS.AI_MOVE == 0)
				{
					Engine.instance.OurShipDATA.Crew[j].Talk("[FF5555]TACTIC[-] NO MOVE", 15f, 30f);
				}
				else
				{
					Engine.instance.OurShipDATA.Crew[j].blocksimulation = Time.time + 60f;
					Engine.instance.OurShipDATA.Crew[j].SimulationTarget = null;
					bool flag = SearchForTarget(Engine.instance.OurShipDATA.Crew[j], j, v);
					if (!flag)
					{
						MoveInitiator(j, v);
					}
				}
			}
		}
	}
	/// <summary>
	/// Returns true when an entry with STATS.TEAM 2, or an animal with STATS.TEAM 1, stands within
	/// 1 unit of po on both axes, so callers skip the plain move. Only the first such entry in list
	/// order is used. It returns false at once for a pi whose STATS.TEAM is not 0.
	/// </summary>
	internal bool SearchForTarget(Pirate pi, int index, Vector3 po)
	{
		if (pi.STATS.TEAM != 0)
		{
			return false;
		}
		for (int i = 0; i < Engine.instance.OurShipDATA.Crew.size; i++)
		{
			if (i == index)
			{
				continue;
			}
			if (Engine.instance.OurShipDATA.Crew[i].STATS.TEAM == 2 || (Engine.instance.OurShipDATA.Crew[i].STATS.TEAM == 1 && Engine.instance.Pirates[Engine.instance.OurShipDATA.Crew[i].prefab_index].animal))
			{
				if (Mathf.Abs(Engine.instance.OurShipDATA.Crew[i].prefab.transform.position.x - po.x) < 1f)
				{
					if (Mathf.Abs(Engine.instance.OurShipDATA.Crew[i].prefab.transform.position.y - po.y) < 1f)
					{
						// If that entry is already pi's target, nothing is reset, but the method
						// still returns true.
						if (pi.STATS.TARGET != Engine.instance.OurShipDATA.Crew[i])
						{
							pi.SimulationTarget = null;
							// Clearing the path and pathdelay makes the pirate re-plan toward the
							// new target. The 2-second block replaces the 60 seconds set by
							// COMMAND_MOVE.
							pi.blocksimulation = Time.time + 2f;
							pi.pathdelay = 0f;
							pi.path = null;
							pi.STATS.TARGET = Engine.instance.OurShipDATA.Crew[i];
							// The target's sprite pulses through its TweenScale to show it was
							// picked.
							Engine.instance.OurShipDATA.Crew[i].SPRITE_SLICE.gameObject.GetComponent<TweenScale>().Reset();
							Engine.instance.OurShipDATA.Crew[i].SPRITE_SLICE.gameObject.GetComponent<TweenScale>().Play(true);
							// When pi and its target are in different locations, pi is sent by
							// grapple. From the player ship it goes to land, and from the island
							// or enemy ship it goes back to the player ship.
							if (pi.CurrentLocation != pi.STATS.TARGET.CurrentLocation && pi.CurrentLocation != Engine.Locations.Other)
							{
								if (pi.CurrentLocation == Engine.Locations.PlayerShip)
								{
									Engine.instance.OurShipDATA.GrappleToLand(index);
								}
								else if (pi.CurrentLocation == Engine.Locations.Island || pi.CurrentLocation == Engine.Locations.EnemyShip)
								{
									Engine.instance.OurShipDATA.GrappleToPlayerShip(index);
								}
							}
						}
						return true;
					}
				}
			}
		}
		return false;
	}

	/// <summary>
	/// Gold starts at 20 + 60 × the ship's dificulty and is scaled by game difficulty: ×1.4 at 1 or
	/// below, unchanged at 2, ×0.7 at 3. It then gains 5% per barrel on our ship. For example,
	/// dificulty 1 gives 80, game difficulty 1 makes that 112, and 3 barrels add 16 (16.8
	/// truncated) for 128.
	/// </summary>
	public void COMMAND_PLUNDER()
	{
		int num = Engine.instance.TileAmountOnShip(Tile.TileTypes.Barrel);
		int num2 = 20 + ShipLibrary.instance.dificulty * 60;
        if (STATE.GameDificulty() <= 1)
        {
			num2 = (int)((float)num2 * 1.4f);
		}
        else if (STATE.GameDificulty() <= 2)
        {
			num2 = num2;
		}
        else if (STATE.GameDificulty() <= 3)
        {
			num2 = (int)((float)num2 * 0.7f);
		}
		num2 += (int)((float)num2 / 100f * (float)num * 5f);
		// The plunder stops early, without ending the battle, while any crew member is not
		// parented to our ship and is neither immobile nor an animal.
		for (int i = 0; i < Engine.instance.OurShipDATA.Crew.size; i++)
		{
			if (Engine.instance.OurShipDATA.Crew[i].prefab.transform.parent != Engine.instance.OurShipDATA.transform && !Engine.instance.Pirates[Engine.instance.OurShipDATA.Crew[i].prefab_index].immobile && !Engine.instance.Pirates[Engine.instance.OurShipDATA.Crew[i].prefab_index].animal)
			{
				Debug.Log("ship still has hostiles");
				return;
			}
		}
		int num3 = 0;
		if (Engine.instance.OurShipDATA.enemies == 0 && ShipLibrary.instance.ITEMS.Count > 0)
		{
			for (int j = 0; j < Engine.instance.OurShipDATA.Crew.size; j++)
			{
				if (Engine.instance.OurShipDATA.Crew[j].STATS.TEAM == 0)
				{
                    // Each STATS.TEAM 0 member adds its SHIP PLUNDER level × 5% of the running
                    // total, so bonuses compound. A level of 2 on 128 adds 12 (12.8 truncated),
                    // giving 140.
                    num2 += (int)((Engine.instance.OurShipDATA.Crew[j].STATS.GetSkillLV("SHIP PLUNDER") * 5f / 100f) * num2);
					Engine.instance.OurShipDATA.Crew[j].STATS.AddSkillXP("SHIP PLUNDER", 100);
				}
			}
			// Random.Range with ints excludes the upper bound, so renown rises by 40 or 50.
			STATE.instance.Renown += Random.Range(4, 6) * 10;
			Pirate p = Engine.instance.OurShipDATA.Crew[Engine.instance.selected_pirate];
			p.Talk(Language.GetTranslation(Engine.instance.LIBRARY.PlunderMessages[Random.Range(0, Engine.instance.LIBRARY.PlunderMessages.Count)]), 15f, 30f);
			List<int> list = new List<int>();
			List<Vector3> list2 = new List<Vector3>();
			for (int k = 0; k < ShipLibrary.instance.ITEMS.Count; k++)
			{
				ShipItemData shipItemData = ShipLibrary.instance.ITEMS[k];
				// Range(0, 20) yields 0 to 19, so this is a 2-in-20 chance per non-Crap item to
				// add one of its tile to our inventory. The tile stacks onto an existing "tiles"
				// entry when one exists.
				if (Random.Range(0, 20) <= 1 && shipItemData.TYPE != Tile.TileTypes.Crap)
				{
					num3++;
					bool flag = false;
					for (int l = 0; l < Engine.instance.OurShipDATA.ITEMS.size; l++)
					{
						if (Engine.instance.OurShipDATA.ITEMS[l].index == ShipLibrary.instance.ITEMS[k].TILE_INDEX && Engine.instance.OurShipDATA.ITEMS[l].category == "tiles")
						{
							Engine.instance.OurShipDATA.ITEMS[l].amount++;
							flag = true;
							list.Add(ShipLibrary.instance.ITEMS[k].TILE_INDEX);
							break;
						}
					}
					if (!flag)
					{
						Item item = new Item();
						item.index = ShipLibrary.instance.ITEMS[k].TILE_INDEX;
						item.category = "tiles";
						item.amount = 1;
						Engine.instance.OurShipDATA.ITEMS.Add(item);
						list.Add(ShipLibrary.instance.ITEMS[k].TILE_INDEX);
					}
				}
				// Range(1, 5) yields 1 to 4, so about a quarter of the item positions are kept for
				// SpawnCannon below.
				if (Random.Range(1, 5) == 3 && shipItemData != null)
				{
					Vector3 item2 = shipItemData.gameObject.transform.position;
					list2.Add(item2);
				}
				if (shipItemData.TYPE == Tile.TileTypes.Sail)
				{
					Destroy(shipItemData.gameObject);
				}
				if (shipItemData != null)
				{
					// Items get physics with heavy drag and an IfAboveThenSlow component. The
					// Rigidbody added here is what OPEN's SAIL check later looks for.
					shipItemData.gameObject.AddComponent<Rigidbody>();
					shipItemData.gameObject.rigidbody.drag = 10f;
					shipItemData.gameObject.AddComponent<IfAboveThenSlow>();
				}
				// Range(1, 4) yields 1 to 3, so about one item in three is thrown with a random
				// impulse and destroyed. The others have a trigger collider removed.
				if (Random.Range(1, 4) == 3)
				{
					if (shipItemData != null)
					{
						shipItemData.rigidbody.AddForce(new Vector3(Random.Range(-2f, 2f), Random.Range(1f, 3f), 0f) * Random.Range(2f, 3f), ForceMode.Impulse);
						Destroy(shipItemData.gameObject);
					}
				}
				else if (shipItemData != null && shipItemData.gameObject.collider.isTrigger)
				{
					Destroy(shipItemData.gameObject.collider);
				}
			}
			List<int> list3 = new List<int>();
			// Builds one line per distinct tile index, counting repeats. For example, [4, 7, 4]
			// reports +2 of tile 4 and +1 of tile 7. list3 stops the same index from being
			// reported twice.
			for (int m = 0; m < list.Count; m++)
			{
				if (!list3.Contains(list[m]))
				{
					int num4 = 0;
					for (int n = 0; n < list.Count; n++)
					{
						if (list[m] == list[n])
						{
							num4++;
						}
					}
					Simulation.instance.AddAccuire(string.Concat(new object[]
                                        {
                                            "+[ff7777]",
                                            num4,
                                            "[-] ",
                                            Language.GetTranslation(Engine.instance.Tiles[list[m]].NAME),
                                            string.Empty
                                        }));
					list3.Add(list[m]);
				}
			}
			Simulation.instance.AddAccuire(string.Format(Language.GetTranslation("+[FFFF77]{0}[-] GOLD"), num2));
			ShipLibrary.instance.ITEMS.Clear();
			for (int num5 = 0; num5 < list2.Count; num5++)
			{
				Engine.instance.OurShipDATA.SpawnCannon(list2[num5], Vector3.zero, false, 1, 4.5f);
			}
			Engine.instance.OurShipDATA.GOLD += num2;
			GameObject[] array = GameObject.FindGameObjectsWithTag("chest");
			for (int i2 = 0; i2 < array.Length; i2++)
			{
				Destroy(array[i2]);
			}
			// The empty array is one of the states OPEN's SAIL check reads as a plundered ship.
			ShipLibrary.instance.ITEMS_ARRAY = new ShipItemData[0];
		}
		// These run whenever the hostiles check passes, even if the loot block was skipped because
		// enemies or items remained.
		Engine.instance.OnBattleEnded(true);
		Engine.instance.OnEnemyShipPlundered();
	}

	/// <summary>
	/// When end credits are pending, this shows them instead of sailing. Otherwise the simulation
	/// is paused and the camera pans before the sail checks run.
	/// </summary>
	private void COMMAND_SAIL()
	{
		if (Engine.instance.ShowEndCredits)
		{
			Engine.instance.ShowEndCredits = false;
			EndCredits.instance.ShowCredits();
			return;
		}
		Debug.Log("COMMAND_SAIL");
		Simulation.instance.PauseManual();
		STATE.instance.PanCamera(true);
		if (TutorialMarker.instance.IsFirstSail())
		{
			TutorialMarker.instance.FinishSetSailTutorial();
		}
		RaycastHit raycastHit = default(RaycastHit);
		Pirate p = Engine.instance.OurShipDATA.Crew[Engine.instance.selected_pirate];
		if (STATE.instance.story.writing)
		{
			Debug.Log("story writing");
		}
		if (Simulation.instance.SAILING != 0)
		{
			Debug.Log("SAILING != 0");
		}
		if (!IslandGenerator.instance.HasIsland)
		{
			Debug.Log("!IslandGenerator.instance.HasIsland == false");
		}
		if (this.sail_delay >= Time.time)
		{
			Debug.Log("sail_delay >= Time.time");
		}
		// Both alternatives require that sail_delay has passed, that no story is being written,
		// that no encounter id is set, and that the ship design is viable. Beyond that, either the
		// ship is not sailing or an island is present.
		if (this.sail_delay < Time.time && !STATE.instance.story.writing && ShipLibrary.instance.SHIP_ENCOUNTER_ID == -1 && Simulation.instance.SAILING == 0 && Engine.instance.ViableShipDesign() || this.sail_delay < Time.time && !STATE.instance.story.writing && ShipLibrary.instance.SHIP_ENCOUNTER_ID == -1 && IslandGenerator.instance.HasIsland && Engine.instance.ViableShipDesign())
		{
			// Each accepted attempt waits at least 2 seconds before the next one, even if the ray
			// below misses.
			this.sail_delay = Time.time + 2f;
			// The selected pirate must stand above a block. The ray starts 100 units above it and
			// reaches 200 units down.
			if (Physics.Raycast(Engine.instance.OurShipDATA.Crew[Engine.instance.selected_pirate].prefab.transform.position + new Vector3(0f, 100f, 0f), -Vector3.up, out raycastHit, 200f, (int)Engine.instance.blocklayermask))
			{
				// Both sail values must be at least 1 and the ship must not be sinking. Otherwise
				// the pirate says the first ActionInfos line instead.
				if (Simulation.instance.SAIL_x >= 1f && Simulation.instance.SAIL_y >= 1f && !Engine.instance.OurShipDATA.ship_sink)
				{
					this.sail_delay = Time.time + 10f;
					STATE.instance.StartSailBegin();
					Engine.instance.OurShipDATA.Crew[Engine.instance.selected_pirate].Talk(Language.GetTranslation(Engine.instance.LIBRARY.SailMessages[Random.Range(0, Engine.instance.LIBRARY.SailMessages.Count)]), 15f, 30f);
				}
				else
				{
					Engine.instance.OurShipDATA.Crew[Engine.instance.selected_pirate].Talk(Language.GetTranslation(Engine.instance.LIBRARY.ActionInfos[0]), 15f, 30f);
				}
			}
		}
	}

	/// <summary>
	/// Readies a pirate for a plain move. Its talk target and current target are cleared, it gets a
	/// 1-second grace period, attacks are held off for 5 seconds, and its AI is blocked for 2
	/// seconds. It then walks to pos at its own current z.
	/// </summary>
	private void MoveInitiator(int sel, Vector3 pos)
	{
		bool flag = false;
		Engine.instance.OurShipDATA.Crew[sel].STATS.talk_target = -1;
		Engine.instance.OtherEffect(Engine.instance.OurShipDATA.Crew[sel].prefab.transform.position + new Vector3(0f, 2f, 0f), 45);
		flag = false;
		Engine.instance.OurShipDATA.Crew[sel].Talk(Language.GetTranslation(Engine.instance.LIBRARY.AgreeMessages[Random.Range(0, Engine.instance.LIBRARY.AgreeMessages.Count)]), 15f, 30f);
		if (!flag)
		{
			Engine.instance.OurShipDATA.Crew[sel].graceperiod = Time.time + 1f;
			Engine.instance.OurShipDATA.Crew[sel].dontattack = Time.time + 5f;
			Engine.instance.OurShipDATA.Crew[sel].blocksimulation = Time.time + 2f;
			Engine.instance.OurShipDATA.Crew[sel].STATS.TARGET = null;
			Engine.instance.OurShipDATA.Crew[sel].GOTO(new Vector3(pos.x, pos.y, Engine.instance.OurShipDATA.Crew[sel].prefab.transform.position.z));
		}
	}

	/// <summary>
	/// Does nothing if a grapple already drags this pirate's prefab, so repeated orders do not
	/// start a second grapple. Otherwise PauseMenu starts one from the pirate's current location to
	/// its GrappleTargetLocation.
	/// </summary>
	internal void GrappleInitiator(int sel, bool ignore_morale)
	{
		Pirate p = Engine.instance.OurShipDATA.Crew[sel];
		for (int i = 0; i < Engine.instance.Grapples.Count; i++)
		{
			if (Engine.instance.Grapples[i].dragwith == Engine.instance.OurShipDATA.Crew[sel].prefab)
			{
				return;
			}
		}
		Engine.instance.OurShipDATA.Crew[sel].STATS.talk_target = -1;
		PauseMenu.instance.BeginGrapple(p, p.CurrentLocation, p.GrappleTargetLocation);
	}
}
