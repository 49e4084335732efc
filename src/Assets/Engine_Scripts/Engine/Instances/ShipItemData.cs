/*
 * Holds the per-tile state of one constructed ship tile: a copy of its Engine.instance.Tiles
 * entry, plus hit points, food and cannon counters. Update removes a Meal whose DATA1 has reached
 * zero. For tiles whose DATA4 is "update", it polls the crew every 0.4 s and swaps a Door or
 * DoorOpen tile for the tile named in its DATA1. Use locks the item to one pirate until a given
 * time. CanUse and CanUseNonNode then read that lock, together with the captain_only and crew_only
 * markers in DATA4. CREATE and Fade are coroutines that grow the object in and shrink it away.
 */
using UnityEngine;
using System.Collections;

public class ShipItemData : MonoBehaviour {
	
	internal float cooldown_cannonfire = 0f;
	public float HP;
	public float MAXHP;
	public float FOOD = 0f;
	public float FOODMAX = 0f;
	public float FOODSTOCK = 0f;
	
	public bool HasVitamins = false;
	internal float SLEEP_RECOVER = 0f;
	internal int CANNONS = 0;
	internal int CANNONS_MAX = 0;
	internal int MAINTANANCED = 100;
	/// <summary>
	/// Index into Engine.instance.Tiles; Update reads the tile there, and SetToNewtile rewrites it
	/// along with the sprite.
	/// </summary>
	public int TILE_INDEX;
	internal int team;
	internal int SHACKLED = 0;
	internal Pirate shackledpirate;
	public Tile.TileTypes TYPE;
	/// <summary>
	/// DATA1 to DATA4 are copied from the tile by SetToNewtile; DATA4 is treated as a text of
	/// markers ("update", "captain_only", "crew_only").
	/// </summary>
	public int DATA1;
	public int DATA2;
	public int DATA3;
	public string DATA4 = string.Empty;
	
	internal bool deleting = false;
	/// <summary>
	/// Next Time.time at which Update may poll for nearby pirates; starting at zero lets the first
	/// frame poll at once.
	/// </summary>
	private float UpdateDelay = 0f;
	internal Vector3 ORIGINAL_POS;
	
	/// <summary>
	/// lastPirateUsed and lasttimeused are written by Use and checked by CanUse and CanUseNonNode
	/// to keep the item reserved for one pirate.
	/// </summary>
	internal Pirate lastPirateUsed;
	internal float lasttimeused;
	void Start()
	{
		UpdateDelay = 0f;
		lasttimeused = 0f;
		lastPirateUsed = null;
	}
	
	
	
	internal void Finished()
	{
		// The effect is spawned one unit lower on z than the item, so it is not placed at the
		// item's own depth.
		Engine.instance.OtherEffect(this.transform.position + new Vector3(0f, 0f, -1f), 76);
		SFX.instance.PlaySound2("ping", false, Vector3.zero, 3f);
	}
	void Update()
	{
        // Once a Meal's DATA1 count reaches zero, the object is removed, and the return keeps the
        // rest of Update from running in that frame.
        if (TYPE == Tile.TileTypes.Meal && DATA1 == 0)
        {
            Destroy(this.gameObject);
            return;
        }
        // Only an exact "update" value in DATA4 enables polling, so the door logic runs only for
        // tiles whose data carries that marker.
        if (UpdateDelay < Time.time && DATA4 == "update")
        {
			Pirate hit_pirate = null;
			// Throttles polling to at most once every 0.4 seconds.
			UpdateDelay = Time.time + 0.4f;
			Tile tile = Engine.instance.Tiles[TILE_INDEX];
			// Takes the first crew member inside a box reaching 1.6 units either side and 1 unit
			// up or down from the item; the break stops the scan there.
			foreach (Pirate pi in Engine.instance.OurShipDATA.Crew)
			{
				if (Mathf.Abs(pi.prefab.transform.position.x - this.transform.position.x) < 1.6f)
				{
					if (Mathf.Abs(pi.prefab.transform.position.y - this.transform.position.y) < 1f)
					{
						hit_pirate = pi;
						break;
					}
				}
			}
			
			// A closed Door with a pirate near becomes tile DATA1, and a DoorOpen with nobody near
			// becomes its DATA1. The pair toggles when each tile's DATA1 names the other.
			if (tile.TYPE == Tile.TileTypes.Door && hit_pirate != null)
			{
				SFX.instance.PlaySound2("door_open", false, this.transform.position, Random.Range(0.8f, 1f));
				this.SetToNewtile(tile.DATA1);
			}
			else if (tile.TYPE == Tile.TileTypes.DoorOpen && hit_pirate == null)
			{
				SFX.instance.PlaySound2("door_open", false, this.transform.position, Random.Range(0.8f, 1f));
				this.SetToNewtile(tile.DATA1);
			}
		}
	}
	/// <summary>
	/// Replaces this item's identity with another tile entry. The DATA4 copied from the new tile
	/// decides whether Update keeps polling. It needs an AnimateTiledTexture on the same object to
	/// move the sprite.
	/// </summary>
	void SetToNewtile(int index)
	{
		Tile tile = Engine.instance.Tiles[index];
		AnimateTiledTexture ATT1 = GetComponent<AnimateTiledTexture>();
		TILE_INDEX = index;
		TYPE = tile.TYPE;
		DATA1 = tile.DATA1;
		DATA2 = tile.DATA2;
		DATA3 = tile.DATA3;
		DATA4 = tile.DATA4;
		ATT1._sprite = TILE_INDEX;
		Engine.instance.GetMaterial(this.gameObject, TILE_INDEX);
		ATT1.ApplyOffset();
		
	}
	/// <summary>
	/// Sets the pirate's action delay, the item lock and the AI lock to the same expiry. Example: t
	/// = 2 at Time.time 10 makes all three expire at 12, and until then CanUse refuses other
	/// pirates.
	/// </summary>
	internal void Use(Pirate pi, float t)
	{
		pi.STATS.ActionEffectDelay = Time.time + t;
		this.lasttimeused = Time.time + t;
		this.lastPirateUsed = pi;
		pi.AI.current_interactable_lock = (Time.time + t);
		pi.AI.current_interactable = this;
	}
	/// <summary>
	/// The first check fails when the nearest A* node is not walkable. It also fails when the
	/// pirate belongs to our ship and that ship cannot travel from the item to a point one unit
	/// above its right edge. After that, a free item passes if the pirate's role fits. While the
	/// item is still locked, only the pirate recorded by Use passes, and a role mismatch fails
	/// either way.
	/// </summary>
	internal bool CanUse(Pirate pi, float delay)
	{
        // Contains is a substring test, so a marker anywhere inside DATA4 applies.
        bool restrict_master = this.DATA4.Contains("captain_only");
        bool restrict_crew = this.DATA4.Contains("crew_only");
		if (!AstarPath.active.GetNearest(this.transform.position).node.Walkable || 
		    (pi.prefab.transform.parent == Engine.instance.OurShipDATA.transform &&     
		    !Engine.instance.OurShipDATA.CanTravelTo(this.transform.position, Engine.instance.OurShipDATA.shipRightEdge + new Vector3(0f, 1f, 0f))))
		{
			return false;
		}
		if (this.lasttimeused < Time.time && !(restrict_master && pi != Engine.instance.OurShipDATA.Captain) && !(restrict_crew && pi == Engine.instance.OurShipDATA.Captain))
		{
			return true;
		}
		else if (this.lasttimeused > Time.time && pi != this.lastPirateUsed || 
            (pi != this.lastPirateUsed && this.lastPirateUsed != null || (restrict_master && pi != Engine.instance.OurShipDATA.Captain) || (restrict_crew && pi == Engine.instance.OurShipDATA.Captain)))
		{
			return false;
		}
		return true;
	}
	/// <summary>
	/// Applies the same lock and role rules as CanUse, but without the pathing checks. A null DATA4
	/// is treated as carrying no role marker.
	/// </summary>
	internal bool CanUseNonNode(Pirate pi, float delay)
	{
        bool restrict_master = false;
        bool restrict_crew = false;
        if (DATA4 != null)
        {
            restrict_master = this.DATA4.Contains("captain_only");
            restrict_crew = this.DATA4.Contains("crew_only");
        }
		if (this.lasttimeused < Time.time && !(restrict_master && pi != Engine.instance.OurShipDATA.Captain) && !(restrict_crew && pi == Engine.instance.OurShipDATA.Captain))
		{
			return true;
		}
		else if (this.lasttimeused > Time.time && pi != this.lastPirateUsed || 
                 (pi != this.lastPirateUsed && this.lastPirateUsed != null || (restrict_master && pi != Engine.instance.OurShipDATA.Captain) || (restrict_crew && pi == Engine.instance.OurShipDATA.Captain)))
		{
			return false;
		}
		return true;
	}
	
	
	/// <summary>
	/// Unlike Object.Destroy, this overload keeps the object while DATA1 is above zero, so only
	/// used-up items are removed.
	/// </summary>
	internal void Destroy()
	{
		if (DATA1 <= 0)
		{
			Destroy(this.gameObject);
		}
	}
	/// <summary>
	/// The scale is divided by 1.5 ten times at 0.1 s steps, which leaves about 1/58 of the start
	/// size after roughly one second. The object is destroyed after that.
	/// </summary>
	IEnumerator Fade()
	{
		deleting = true;
		for (int i = 0; i < 10; i++)
		{
			yield return new WaitForSeconds(0.1f);
			this.gameObject.transform.localScale /= 1.5f;
		}
		Destroy(this.gameObject);
	}
	/// <summary>
	/// Spins the object to a random whole-degree z angle and picks a target 0.8 to 1.4 times its
	/// scale. It starts from 0.01 and closes 20% of the gap every 0.1 s. After ten steps about 11%
	/// of the gap remains, and the last assignment snaps the scale to the target.
	/// </summary>
	internal IEnumerator CREATE()
	{
		this.gameObject.transform.eulerAngles += new Vector3(0f, 0f, Random.Range(0, 360));
		Vector3 orig = this.gameObject.transform.localScale * Random.Range(0.8f, 1.4f);
		this.gameObject.transform.localScale = new Vector3(0.01f, 0.01f, 0.01f);
		for (int i = 0; i < 10; i++)
		{
			yield return new WaitForSeconds(0.1f);
			this.gameObject.transform.localScale = Vector3.Lerp(this.gameObject.transform.localScale, orig, 0.2f);
		}
		this.gameObject.transform.localScale = orig;
	}
}
