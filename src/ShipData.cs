/*
 * Owns one ship's shared battle state: the crew list, the inventory, the gold and cached deck and
 * island edge positions. The crew list holds pirates of every team, not only the player's. AddCrew
 * builds each pirate, simulating its level-ups in LevelUp and dressing it in RandomizeLook, then
 * adds it to Crew. FixedUpdate then drives every crew member, grappling hooks, the gold display
 * and the character sheet on each physics step. TakeDamage settles a hit and can end in
 * KillPirate, which removes the pirate from Crew, drops loot and leaves a body or sliced pieces.
 * Many callers reach this object through Engine.instance.OurShipDATA, and removals from Crew shift
 * the index of every later member.
 */
using UnityEngine;
using System.Collections.Generic;

public class ShipData : MonoBehaviour {


	public GameObject parent;
	
	/// <summary>
	/// FixedUpdate flips a negative total to positive and writes it to the gold label on every
	/// step. TakeDamage adds to it for the "steal" boost and the THIEF skill.
	/// </summary>
	internal int GOLD = 0;
	/// <summary>
	/// While true, FixedUpdate lerps the player ship's local y toward -20 by 0.07% of the remaining
	/// gap per physics step, so the sinking slows as it goes.
	/// </summary>
	internal bool ship_sink = false;
	/// <summary>
	/// Supplies the crew average level used by AddCrew and AssaultUndersea, the first mates that
	/// TakeDamage retargets, and the friendly indexes checked by the cannon AI.
	/// </summary>
	internal SimulationLogics SIM_LOGIC = new SimulationLogics();
	internal float ourhp;
	internal float enhp;
	/// <summary>
	/// KilledPirateStatistics reads this. When it equals 1 and a team 2 pirate dies, there is a 3
	/// in 10 chance of a short kill-cam.
	/// </summary>
	internal int enemies = 0;
	internal int allies = 0;
	internal int allies_ship = 0;
	internal int allies_land = 0;
	internal float ourmaxhp = 0.1f;
	internal float enmaxhp = 0.1f;	 

	/// <summary>
	/// Time stamp that throttles the ShipItems rescan and the ship ambience check in FixedUpdate to
	/// once every 0.1 seconds.
	/// </summary>
	private float updatedelay;
	/// <summary>
	/// Every pirate on the ship or in the current fight, of any team. Other code keeps plain int
	/// indexes into it (selected_pirate, talk_target, cannon targets), and KillPirate removes
	/// entries, so an index is only valid until the next death.
	/// </summary>
	internal BetterList<Pirate> Crew = new BetterList<Pirate>();
	/// <summary>
	/// Filled from child components in Start and rescanned every 0.1 s. DamageHull walks it to wear
	/// down hull blocks, and an empty array also stops the looping ship sound.
	/// </summary>
	internal ShipItemData[] ShipItems = new ShipItemData[0];
	/// <summary>
	/// Inventory entries. Each item.index points into Engine.instance.Tiles, which is how the name
	/// lookups below find a tile name.
	/// </summary>
	internal BetterList<Item> ITEMS = new BetterList<Item>();
	/// <summary>
	/// Previous gold label text. FixedUpdate compares against it so the scale and colour tweens
	/// replay only when the amount actually changes.
	/// </summary>
	internal string lastgold;

	/// <summary>
	/// Cached by RefreshShipCachedPositions. A zero shipCenter means the centre ray hit no deck
	/// block, and ShipCenter then returns zero for every fraction.
	/// </summary>
	internal Vector3 shipCenter;
	internal Vector3 shipLeftEdge;
	internal Vector3 shipRightEdge;

	/// <summary>
	/// Cleared at the start of each FixedUpdate and set when any crew member's Update reports true.
	/// If it stays false, both character overlays are hidden and parked at (1000,1000,1000).
	/// </summary>
	internal bool overlaystatus;
	private float surrenderdelay;

	/// <summary>
	/// Per-kill drop budgets. SpawnLoot sets them, and both ProcessAvailableLoot passes
	/// (NPC-specific, then general) draw them down, so the general pass only gets what the first
	/// pass left.
	/// </summary>
	private int remainingDrops;
	private int remainingMeleeDrops;
	private int remainingRangedDrops;
	private int remainingPassiveDrops;
	private int remainingGoldDrops;

	/// <summary>
	/// AddCrew draws one entry uniformly and only non-player teams receive it. Of the 19 entries,
	/// 10 are perk names and 9 are empty strings meaning no perk, so about 53% of enemies get one.
	/// </summary>
	internal string[] PERKS = new string[]{"FRAGILE", "BLIND", "GREEDY", "BOXER", "SAILING", string.Empty, string.Empty, string.Empty, "SHIP REPAIR", string.Empty, string.Empty, string.Empty, "POOP MACHINE", string.Empty, string.Empty, "ABSTINENTS", string.Empty, "BIG BELLY", "BULLY"};

	/// <summary>
	/// FixedUpdate feeds it Time.deltaTime. When Tick reports true, the cached ship and island
	/// positions are flagged stale and rebuilt on the next ShipCenter or IslandCenter call.
	/// </summary>
	private Timer refreshPositionsInterval = new Timer(5f, true);

	/// <summary>
	/// Case-insensitive match of itemName against the tile name of each inventory item. Items whose
	/// index falls outside Engine.instance.Tiles are skipped instead of looked up.
	/// </summary>
	public bool HasItem(string itemName){
		foreach(Item item in ITEMS){
			int tileIndex = item.index;
			if(tileIndex >= 0 && tileIndex < Engine.instance.Tiles.Count){
				Tile tile = Engine.instance.Tiles[tileIndex];
				if(tile.NAME.ToLower().Equals(itemName.ToLower())){
					return true;
				}
			}
		}
		return false;
	}

	/// <summary>
	/// Compares raw tile indexes, with no range check against Tiles and no name lookup.
	/// </summary>
	public bool HasItem(int tileId){
		foreach(Item item in ITEMS){
			int tileIndex = item.index;
			if(tileIndex == tileId){
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// Returns the first inventory item with this tile index, logging it, or null when none
	/// matches.
	/// </summary>
	public Item GetItem(int tileId){
		foreach(Item item in ITEMS){
			if(item.index == tileId){
				Debug.Log(string.Format("Got following item: (index){0}, (category){1}, (amount){2}", item.index, item.category, item.amount));
				return item;
			}
		}
		return null;
	}

	/// <summary>
	/// Like GetItem(int) but the category must also match exactly (case-sensitive Equals). The
	/// first hit wins, and null comes back when none matches.
	/// </summary>
	public Item GetItem(int index, string category){
		foreach(Item item in ITEMS){
			if(item.index == index && item.category.Equals(category)){
				Debug.Log(string.Format("Got following item: (index){0}, (category){1}, (amount){2}", item.index, item.category, item.amount));
				return item;
			}
		}
		return null;
	}

	/// <summary>
	/// Same search as HasItem(string), but returns the matching tile index, or -1 when no inventory
	/// item has that name.
	/// </summary>
	public int GetTileIndex(string tileName){
		foreach(Item item in ITEMS){
			int tileIndex = item.index;
			if(tileIndex >= 0 && tileIndex < Engine.instance.Tiles.Count){
				Tile tile = Engine.instance.Tiles[tileIndex];
				if(tile.NAME.ToLower().Equals(tileName.ToLower())){
					return tileIndex;
				}
			}
		}
		return -1;
	}

	/// <summary>
	/// Scans Crew for the first member whose Team enum is Captain and returns null when there is
	/// none. This is the Team enum, not the numeric STATS.TEAM used elsewhere.
	/// </summary>
	public Pirate Captain {
		get {
			foreach(Pirate pi in Crew){
				if(pi.Team==Pirate.Teams.Captain){
					return pi;
				}
			}
			return null;
		}
	}

	/// <summary>
	/// Counts members whose numeric STATS.TEAM equals team, for example 0 for the player side or 2
	/// for the side spawned by AssaultUndersea.
	/// </summary>
	internal int Pirates(int team){
		int y = 0;
		for(int m=0;m<Crew.size;m++){
			if(Crew[m].STATS.TEAM==team){y++;}	
		}
		return y;
	}
	
	//-----------------------------------------------
	//   Cannon AI
	//-----------------------------------------------
	internal int FindAnyTargetForCannon(Pirate we){
		int iterator = 0;
		List<int> rand_listTargets = new List<int>();
		foreach (Pirate pirate in Crew) {
			if(pirate.Team!=we.Team && pirate.STATS.OnHook == null){
				PirateTemplate template = Engine.instance.Pirates[pirate.prefab_index];
				if(template!=null){
					if(pirate.STATS.GROUP==1 || (template != null && we.STATS.TEAM==2 && pirate.STATS.TEAM==0)){
						if( Mathf.Abs( pirate.prefab.transform.position.x-we.prefab.transform.position.x )>10 ){ //<is it close enough?
							if(pirate.CurrentLocation!=we.CurrentLocation && pirate.prefab.transform.parent!=we.prefab.transform.parent){  //<pirate on same area?
								// Friendly positions come from OurShipDATA, so a target standing
								// within 5 units of any of our teammates is rejected to keep the
								// shot off our own crew.
								List<int> friends = Engine.instance.OurShipDATA.SIM_LOGIC.GetCrewIndexesIncCaptain(we.STATS.TEAM);
								bool valid = true;
								for(int f=0;f<friends.Count;f++){
									if( Mathf.Abs(Engine.instance.OurShipDATA.Crew[friends[f]].prefab.transform.position.x-pirate.prefab.transform.position.x)<5 ){
										valid=false;
									}					
								}
								if(valid){
									rand_listTargets.Add(iterator);						
								}
							}
						}					
					}
				}
			}
			// Counts every member, rejected or not, so the stored value equals the candidate's
			// position in Crew.
			iterator ++;
		}
		if(rand_listTargets.Count>0){
			return rand_listTargets[Random.Range(0, rand_listTargets.Count)];
		} else {
			return -1;
		}
	}
	
	
	/// <summary>
	/// Returns true when some member other than index we has goingto equal to pos. Unity's Vector3
	/// == treats nearly equal points as equal.
	/// </summary>
	public bool LocationNotTargetedByOthersThan(Vector3 pos, int we){
		for(int i = 0;i<Crew.size;i++){
			if(Crew[i].goingto == pos && we!=i){
				return true;
			}
		}
		return false;
	}	
	
	/// <summary>
	/// True if any member stands inside the open box |dx| &lt; range_x and |dy| &lt; range_y around
	/// pos.
	/// </summary>
	public bool PiratesNear(Vector3 pos, float range_x, float range_y){
		for(int i = 0;i<Crew.size;i++){
			if(Mathf.Abs(Crew[i].prefab.transform.position.x-pos.x) < range_x){
				if(Mathf.Abs(Crew[i].prefab.transform.position.y-pos.y) < range_y){
					return true;
				}
			}
		}
		return false;
	}	

	/// <summary>
	/// True if any member other than we has tar as its current STATS.TARGET.
	/// </summary>
	public bool IsTargetedByAnybody(Pirate tar, Pirate we){
		for(int i = 0;i<Crew.size;i++){
			if(Crew[i].STATS.TARGET==tar && Crew[i] != we){
				return true;
			}
		}
		return false;
	}
	
	public bool IsTargetedByAnybody(Pirate subject){
		for(int i = 0;i<Crew.size;i++){
			if(Crew[i].STATS.TARGET==subject){
				return true;
			}
		}
		return false;
	}	

	/// <summary>
	/// Every member heading to pos gets the far-off point (1000,1000,1000) as its destination,
	/// which clears the claim on that spot.
	/// </summary>
	public void ResetGoingTo(Vector3 pos){
		for(int i = 0;i<Crew.size;i++){
			if(Crew[i].goingto == pos){
				Crew[i].goingto = new Vector3(1000,1000,1000);
			}
		}		
	}
	
	/// <summary>
	/// True if at least one member has pos as its walk destination.
	/// </summary>
	public bool IsGoingTo(Vector3 pos){
		for(int i = 0;i<Crew.size;i++){
			if(Crew[i].goingto == pos){
				return true;
			}
		}
		return false;
	}
	/// <summary>
	/// Called when a pirate dies so nobody keeps attacking a removed object. It clears STATS.TARGET
	/// on every member that pointed at the victim.
	/// </summary>
	public void EraseTarget(Pirate victim){
		for(int i = 0;i<Crew.size;i++){
			if(Crew[i].STATS.TARGET==victim){
				Crew[i].STATS.TARGET=null;
			}
		}
	}
	
	/// <summary>
	/// Gets the trajectory velocity to allow something to be thrown towards it's target at a certain height.
	/// </summary>
	/// <returns>
	/// The trajectory velocity for .AddForce. 
	/// Make sure that rigidbody.useGravity is set to true and 
	/// gravity variable matches rigidbody.useGravity (so if rigidbody.useGravity is set to false, set gravity to Vector3.zero instead)
	/// </returns>
	/// <param name='startingPosition'>
	/// Starting position of the object being thrown.
	/// </param>
	/// <param name='targetPosition'>
	/// Target position where the object is to be thrown towards.
	/// </param>
	/// <param name='lob'>
	/// The distance from which the object should go upwards from the straight line from "startingPosition" to "tagetPosition" 
	/// ( just "height" from a Scalar perspective).  Recommend starting at 0.25 and adjusting till the object is thrown at a suitable height
	/// </param>
	/// <param name='gravity'>
	/// The gravity of the environment where the object is thrown. 
	/// This can be Physics.gravity if "rigidbody.useGravity" is true or "Vector3.zero" if Physics.useGravity is false.
	/// </param>
	public Vector3 GetTrajectoryVelocity(Vector3 startingPosition, Vector3 targetPosition, float lob, Vector3 gravity, float _time){
			
	    // Number of physics steps the flight should take, rounded up. For example _time 1 s at a
	    // 0.02 s step gives 50 steps, and with lob 0.55 the next line gives 27.5.
	    float deltaTime = Time.fixedDeltaTime;
	    float timeToReachZ = Mathf.Ceil ( _time/deltaTime );
	    float sumOfSelfAddingIntegersToZ = lob * timeToReachZ;
	 
	    // acceleration works out per second per second, so for acceleration for a frame, dan we need transform it into the right units.
	    Vector3 accelerationDueToGravityPerFrame = deltaTime * deltaTime * gravity;
	 
	    Vector3 targetPoint = targetPosition;
	    Vector3 origin = startingPosition;
	     
    	// the formula used below comes from solving the big formula under here for "c".
    	// main formula -> TargetPoint = Origin + ( Time.deltaTime * c  * timeToReachZ ) + ( ( Physics.gravity * Time.deltaTime ) * ( Time.deltaTime / 2 * ( sumOfSelfAddingIntegersToZ * sumOfSelfAddingIntegersToZ + sumOfSelfAddingIntegersToZ ) ) );
	    Vector3 velocityPerFrame = ((origin + ((( sumOfSelfAddingIntegersToZ * sumOfSelfAddingIntegersToZ + sumOfSelfAddingIntegersToZ) * accelerationDueToGravityPerFrame) / 2 - targetPoint)) * -1 / sumOfSelfAddingIntegersToZ);
	 
    	// transform velocity from "perframe interval" unit to "per second".
	    Vector3 velocity = velocityPerFrame / deltaTime;
	    // Rearranged, velocityPerFrame = (target - origin - (s*s + s) * g * dt * dt / 2) / s,
	    // where s is sumOfSelfAddingIntegersToZ. Dividing by dt turns it into per second.
	    // SpawnCannon and SpawnProjectile pass the result straight to AddForce in its default
	    // force mode.
	    return velocity;
	}

	/// <summary>
	/// ShipItems is gathered once here and then rescanned every 0.1 s by FixedUpdate, so blocks
	/// added or removed later are picked up.
	/// </summary>
	void Start () {
		ShipItems = GetComponentsInChildren<ShipItemData>();
	}


	
	/// <summary>
	/// Level 0 means "derive the level", as the full overload explains.
	/// </summary>
	public Pirate AddCrew(string _name, int _index, int _team, Vector3 pos, bool randomize){
		return AddCrew(_name, _index, _team, pos, randomize, 0, 0);
	}
	public Pirate AddCrew(string _name, int _index, int _team, Vector3 pos, bool randomize, int level){
		return AddCrew(_name, _index, _team, pos, randomize, level, 0);
	}
	
	/// <summary>
	/// Builds a pirate from template _index and appends it to Crew. With randomize false, only the
	/// name, team, size, prefab, melee skin and position are set, and the stats are left for the
	/// caller. With randomize true, it also rolls needs, level, gear, perk and stat growth, then
	/// hit points and looks. The data argument is not read.
	/// </summary>
	public Pirate AddCrew(string _name, int _index, int _team, Vector3 pos, bool randomize, int _level, int data){

		// One danger value drives both the level roll and the weapon generation below.
		int dangerLevel = Engine.GetCurrentDangerLevel();
		
		Pirate ob = new Pirate();
		ob.STATS.TEAM=_team;

		
		ob.name = _name;	
		
		// Default scale 1.8 to 2.2. Templates 13, 14, 20, 21 and 5 use their own ranges.
		// RandomizeLook later applies SIZE as a uniform local scale.
		ob.STATS.SIZE = Random.Range(1.8f, 2.2f);
		if(_index == 13){
			ob.STATS.SIZE = Random.Range(1.1f, 1.3f);
		}else if(_index == 14 || _index == 21){
			ob.STATS.SIZE = Random.Range(2.0f, 2.2f);
		}else if(_index == 20){
			ob.STATS.SIZE = Random.Range(1.4f, 2.2f);
		} else if (_index == 5){
			ob.STATS.SIZE = Random.Range(2.3f, 2.6f);
		}		
		
		// Each pirate gets its own clone of the template prefab, renamed so it can be told apart
		// in the hierarchy.
		ob.prefab = (GameObject)Instantiate(Engine.instance.Pirates[_index].PREFAB);
		ob.prefab.name = ob.name;
		ob.prefab_index=_index;				
				
		if(randomize){
			ob.Init();
			PirateTemplate template = Engine.instance.Pirates[ob.prefab_index];
			if(template.MISC.Voice !=string.Empty){
				ob.STATS.voice=template.MISC.Voice + string.Empty + Random.Range(template.MISC.VoiceCount_A, template.MISC.VoiceCount_B).ToString();
				ob.STATS.voice_pitch = Random.Range(template.MISC.VoicePitch_A, template.MISC.VoicePitch_B);
			}
			ob.STATS.AddCondition("default", 999);
			ob.STATS.AddFriend("default", 999);
			// Hunger, morale and drink all start full at 600. ShowFullCharCard draws them as a
			// fraction of these maxima.
			ob.STATS.HUNGER_MAX=600;
			ob.STATS.HUNGER = ob.STATS.HUNGER_MAX;
			ob.STATS.MORALE_MAX=600;
			ob.STATS.MORALE = ob.STATS.MORALE_MAX;		
			ob.STATS.DRINK_MAX=600;
			ob.STATS.DRINK = ob.STATS.DRINK_MAX;	
			// Sets the XP curve used by the character card. The bar fills toward BASE_XP +
			// AGE*500, for example 2500 XP at level 3.
			ob.STATS.BASE_XP=1000;
			
			ob.STATS.BIO_ATTITUDE = Random.Range(0, Engine.instance.LIBRARY.bio_attitude.Count);
			ob.STATS.BIO_BUILD = Random.Range(0, Engine.instance.LIBRARY.bio_build.Count);
			ob.STATS.BIO_PAST = Random.Range(0, Engine.instance.LIBRARY.bio_past.Count);
			
			ob.STATS.base_crap=10;
			ob.STATS.crap=0;	

			bool save_used=false;
			// First guess at the level: crew average plus -1 to +3 (int Random.Range excludes the
			// top). A player-side recruit is forced to 1 while the average is at most 1. This
			// survives only when no explicit level is given, XML saves are off and the island's
			// seventh column is "empty".
			ob.STATS.AGE = SIM_LOGIC.OurAvgLevels() + Random.Range(-1, 5);
			if(SIM_LOGIC.OurAvgLevels()<=1 && _team==0){ob.STATS.AGE=1;}
			
			// Priority: an explicit _level wins. Otherwise, with XML saves, Random.Range(danger-1,
			// danger*2) is used, so danger 3 gives 2 to 5. Otherwise the island's seventh column
			// is parsed the same way when it is not "empty".
			if(_level!=0){
				ob.STATS.AGE=_level;
			}else
			if(Engine.instance.UseXmlSaves){
				ob.STATS.AGE = Random.Range(dangerLevel-1, (dangerLevel*2));
				Debug.Log(ob.STATS.AGE);
			} else {
				if(IslandGenerator.instance.RawIslandData[IslandGenerator.instance.index][7]!="empty"){
					ob.STATS.AGE = Random.Range(int.Parse(IslandGenerator.instance.RawIslandData[IslandGenerator.instance.index][7])-1, int.Parse(IslandGenerator.instance.RawIslandData[IslandGenerator.instance.index][7])*2);
				}
			}
			if(ob.STATS.AGE<=0){ob.STATS.AGE=1;}
			// A bounty target's level is twice the crew average, overriding every earlier choice.
			// This runs after the clamp to 1, so an average of 0 gives 0, the level-up loop below
			// is skipped, and AGE ends at 1.
			if(STATE.instance.bounty_name==ob.name){
				//<estimate bounty by avg level
				int average_level = SIM_LOGIC.OurAvgLevels();
				ob.STATS.AGE = average_level*2;
			}
			ob.STATS.TP=0;
			ob.STATS.ABILITY1 = "-";
			ob.STATS.ABILITY2 = "-";
			
			// Non-animals get a random melee weapon and, except on team 3, a random ranged one,
			// while EQUIP3 is cleared. A template's custom weapon ids then regenerate those slots.
			if(!template.animal){
				ob.STATS.EQUIP1 = Engine.instance.Equips.GenerateWeapon(true, dangerLevel, _index, -1);
				if(_team==3 || Engine.instance.Pirates[_index].animal){
					ob.STATS.EQUIP2 = -1;
				} else {
					ob.STATS.EQUIP2 = Engine.instance.Equips.GenerateWeapon(false, dangerLevel, _index, -1);
				}
				ob.STATS.EQUIP3 = -1;
				if(template.custom_weapon_melee!=-1){
					ob.STATS.EQUIP1 = Engine.instance.Equips.GenerateWeapon(true, dangerLevel, _index, template.custom_weapon_melee);
				}
				if(template.custom_weapon_ranged!=-1){
					ob.STATS.EQUIP2 = Engine.instance.Equips.GenerateWeapon(false, dangerLevel, _index, template.custom_weapon_ranged);
				}
			} else {
				// Animals go to group 13 and carry only their template's custom weapons. If no
				// melee weapon resulted, they fall back to a fixed melee template id.
				ob.SetGroup(13);
				ob.STATS.TP=0;
				if(template.custom_weapon_melee!=-1){
					ob.STATS.EQUIP1 = Engine.instance.Equips.GenerateWeapon(true, dangerLevel, _index, template.custom_weapon_melee);
				}
				if(template.custom_weapon_ranged!=-1){
					ob.STATS.EQUIP2 = Engine.instance.Equips.GenerateWeapon(false, dangerLevel, _index, template.custom_weapon_ranged);
				}
				if(ob.STATS.EQUIP1==-1){
					ob.STATS.EQUIP1 = Engine.instance.Equips.GenerateWeapon(true, dangerLevel, _index, 68);
				}
			}
			// Passive templates get no TP, whatever the branches above set.
			if(Engine.instance.Pirates[_index].passive){
				ob.STATS.TP=0;
			}
			
			List<int> boosts = new List<int>();
			for(int i = 0;i<6;i++){
				int boost = 1;
				boosts.Add(boost);
			}
			
			// RC is the favoured stat class, 0 to 5 in the order STR, VIT, INT, AGI, DEX, LUCK,
			// that LevelUp biases each generated point toward.
			int RC = Random.Range(0,boosts.Count);
			
			
			boosts[Random.Range(0,boosts.Count)] = 5;

			// All six stats start at 1 and grow only through the simulated level-ups below.
			ob.STATS.STR = 1;
			ob.STATS.VIT = 1;
			ob.STATS.INT = 1;
			ob.STATS.AGI = 1;
			ob.STATS.DEX = 1;
			ob.STATS.LUCK = 1;
			
			ob.STATS.AddSkill("BASIC ATTACK", 0);
			
			string ssd = PERKS[Random.Range(0,PERKS.Length)];
			if(ssd!=string.Empty){
				// The player side never receives a perk. Others get the drawn one at skill level
				// 10.
				if(_team!=0){
					ob.STATS.AddSkill(ssd, 10);
				}
			}
			
			// AGE is reset to 1 and then replayed one LevelUp at a time, so stats and HP grow as
			// if earned. A target of 5 gives 4 level-ups of 2 stat points each, so 8 extra points.
			int levelsToGain = (int)ob.STATS.AGE-1;
			ob.STATS.AGE = 1;
			for(int i=levelsToGain;i>0;i--){
				LevelUp(ob, RC, true);
			}

			// Max HP comes from the template base, the final level and VIT. custom_hp templates
			// ignore level and use the base value as is. The pirate then starts at full life.
			ob.STATS.LIFE_MAX= Stats.CalculateMaxHP(Engine.instance.Pirates[ob.prefab_index].MAXHP[0], ob.STATS.AGE, ob.STATS.VIT);
			if(template.custom_hp){
				ob.STATS.LIFE_MAX = Engine.instance.Pirates[ob.prefab_index].MAXHP[0];
			}			
			ob.STATS.LIFE = ob.STATS.LIFE_MAX;
			RandomizeLook(ob, _index, randomize);
		}
		// The instant overload is used because it skips the weapon-rotation tween check, which a
		// new prefab would otherwise have to pass. It shows the melee skin and sets Ranged false.
		SwitchToMelee(ob, true);	
		
		
		ob.tween_rotate = ob.prefab.GetComponent<TweenRotation>();
		ob.SPRITE_SLICE = ob.prefab.GetComponentInChildren<Sliceable>();
		// A zero pos means "place automatically": Spawn drops the pirate at the ship's leftmost
		// deck point. So the exact world origin can never be requested as a spawn point.
		if(pos==Vector3.zero){
			Spawn(ob.prefab, Crew.size);
		} else {
			ob.prefab.transform.position = pos;
		}			
		// Appended last, so the new pirate's index equals Crew.size before the call.
		Crew.Add(ob);
		return ob;
	}
	/// <summary>
	/// Raises a pirate one level. Generated level-ups (generator true) are silent, add two stat
	/// points and refill life. Earned ones play sound and effects and grant TP instead. In both
	/// cases max HP is recomputed while keeping any bonus above the formula.
	/// </summary>
	internal void LevelUp(Pirate pi, int _class, bool generator){
		
		// Level 255 is the ceiling. At or above it the call only clears XP.
		if(pi.STATS.AGE>=255){
			pi.STATS.XP=0;
			return;
		}

		pi.STATS.AGE+=1f;
		pi.STATS.XP = 0;
		
		// Feedback only for earned level-ups, so AddCrew's replayed levels stay silent.
		if(!generator){
			SFX.instance.PlaySound2("levelup", false, Vector3.zero, Random.Range(0.8f, 1f));
			SFX.instance.PlaySound2("levelup", false, Vector3.zero, Random.Range(1.8f, 2.0f));
			Engine.instance.OtherEffect(pi.prefab.transform.position, 14);
			
			Engine.instance.DisplayText(
				Color.white, 
				"[7FFF00]LEVEL[-] [FFFFFF]"+(pi.STATS.AGE).ToString()+"[-]",
				3,
				pi.prefab.transform.position,
				new Vector3(0f,2f,0f)
			);
		}
		
		if(generator){
			// Each of the two points walks down STR, VIT, INT, AGI, DEX, LUCK. A stat takes the
			// point on a 1 in 7 roll, or on a 1 in 3 roll when it is the favoured class. For class
			// 0 the first test passes with 1/7 + 6/7 * 1/3 = 3/7. If all six tests fail, the point
			// goes to the class stat, or to VIT for a class outside 0 to 5.
			for(int i =0;i<2;i++){
				if(Random.Range(0, 7)==0 || (_class==0 && Random.Range(0, 3)==0)){
					pi.STATS.STR+=1;
				} else if(Random.Range(0, 7)==0 || (_class==1 && Random.Range(0, 3)==0)){
					pi.STATS.VIT+=1;
				} else if(Random.Range(0, 7)==0 || (_class==2 && Random.Range(0, 3)==0)){
					pi.STATS.INT+=1;
				} else if(Random.Range(0, 7)==0 || (_class==3 && Random.Range(0, 3)==0)){
					pi.STATS.AGI+=1;
				} else if(Random.Range(0, 7)==0 || (_class==4 && Random.Range(0, 3)==0)){
					pi.STATS.DEX+=1;
				} else if(Random.Range(0, 7)==0 || (_class==5 && Random.Range(0, 3)==0)){
					pi.STATS.LUCK+=1;
				} else
					if(_class==0){
					pi.STATS.STR+=1;
				} else if(_class==1){
					pi.STATS.VIT+=1;
				} else if(_class==2){
					pi.STATS.INT+=1;
				} else if(_class==3){
					pi.STATS.AGI+=1;
				} else if(_class==4){
					pi.STATS.DEX+=1;
				} else if(_class==5){
					pi.STATS.LUCK+=1;
				} else {
					pi.STATS.VIT+=1;
				}

				
			}
		} else {
				// Earned level-ups give 2 TP, or 3 when the pirate is using a Toys tile at that
				// moment.
				int XP = 2;
				if(pi.AI.current_interactable != null && pi.AI.current_interactable.TYPE==Tile.TileTypes.Toys){XP++;}
				pi.STATS.TP+=XP;
		}
		
		// CLV and PLV are the formula HP at the new and previous level, both computed with the
		// current VIT. Any amount by which LIFE_MAX differed from PLV is carried over. For
		// example, PLV 100, LIFE_MAX 110 and CLV 120 give 130.
		float CLV = 0;
		
		CLV = Stats.CalculateMaxHP(Engine.instance.Pirates[pi.prefab_index].MAXHP[0],pi.STATS.AGE, pi.STATS.VIT);
		float PLV = Stats.CalculateMaxHP(Engine.instance.Pirates[pi.prefab_index].MAXHP[0], pi.STATS.AGE-1f, pi.STATS.VIT);
		PirateTemplate template = Engine.instance.Pirates[pi.prefab_index];
		// custom_hp templates do not gain HP from levels. LIFE_MAX keeps its current value, or
		// resets to the base when it already equals it.
		if(template.custom_hp){
			float custom = Engine.instance.Pirates[pi.prefab_index].MAXHP[0];
			if(pi.STATS.LIFE_MAX!=custom){
				pi.STATS.LIFE_MAX=custom+(pi.STATS.LIFE_MAX-custom);
			} else {
				pi.STATS.LIFE_MAX= Engine.instance.Pirates[pi.prefab_index].MAXHP[0];
			}
		} else
		if(pi.STATS.LIFE_MAX!=PLV){
			pi.STATS.LIFE_MAX=CLV+(pi.STATS.LIFE_MAX-PLV);	
		} else {
			pi.STATS.LIFE_MAX=CLV;
		}

		// Only generated pirates are healed to the new maximum. An earned level-up keeps current
		// LIFE.
		if(generator){
			pi.STATS.LIFE = pi.STATS.LIFE_MAX;
		}
	}
	private Color[] rancolo = { Color.red, Color.yellow, Color.gray, Color.white, Color.blue };
	
	/// <summary>
	/// Draws a random blood texture into the _Acc2 slot of the child "Sprite" renderer's material
	/// and records the choice in ACC2. It does nothing when the blood list is empty. Called when a
	/// body is left behind.
	/// </summary>
	private void ApplyBlood(Pirate ob){
		Material mat = ob.prefab.transform.FindChild("Sprite").gameObject.GetComponentInChildren<Renderer>().material;
		if(Engine.instance.Equips.Blood.Count>0)
		{
			int index = Random.Range(0, Engine.instance.Equips.Blood.Count);
			mat.SetTexture("_Acc2", Engine.instance.Equips.Blood[index]);
			mat.SetColor("_AccColor2", Color.white);
			ob.STATS.ACC2=index;
		}
	}
	
	/// <summary>
	/// Emblems of pirates killed through KillPirate(victim, attacker, parts) are queued here and
	/// destroyed at the end of the next FixedUpdate, after the crew loop has finished.
	/// </summary>
	private List<GameObject> DestroyEmblems = new List<GameObject>();
	/// <summary>
	/// Applies scale, base texture, face, hair, clothes and weapon skin to a pirate's material
	/// instance. With randomize true, each slot picks a random index and colour and stores them in
	/// STATS. With randomize false, the stored indices and colours are reapplied. Many templates
	/// take an early-return branch that sets only a face, and sometimes a fixed weapon; the rest
	/// fall through to hair, shirt, jacket, accessory and weapon skin.
	/// </summary>
	internal void RandomizeLook(Pirate ob, int _index, bool randomize){
		Material mat = ob.prefab.GetComponentInChildren<Renderer>().material;
		Material mat_weapon = ob.Weapon.GetComponent<Renderer>().material;
		float cc1 = 0.1f;
		float cc2 = 1f;
	
		// SIZE is applied to all three axes, so the sprite keeps its proportions.
		ob.prefab.transform.localScale = new Vector3(ob.STATS.SIZE, ob.STATS.SIZE, ob.STATS.SIZE);
		// Humans wear their template texture as the body. Animals get an empty body with the
		// template texture in the face slot. Templates flagged disable_randomize stop right after
		// this.
		if(!Engine.instance.Pirates[ob.prefab_index].animal)
		{
			mat.SetTexture("_MainTex", Engine.instance.Pirates[_index]._TEXTURE);
			if(Engine.instance.Pirates[ob.prefab_index].disable_randomize){
				return;
			}
		} else {
			mat.SetTexture("_MainTex", Engine.instance.Equips.EMPTY);
			mat.SetTexture("_Face", Engine.instance.Pirates[ob.prefab_index]._TEXTURE);
			Color color = Color.white;
			ob.STATS.COLOR_FACE = color;
			mat.SetColor("_FaceColor", color);
			if(Engine.instance.Pirates[ob.prefab_index].disable_randomize){
				return;
			}
		}

		// Template 5 compares the pirate's name against four fixed names to pick face 0 to 3,
		// defaulting to 0. On a fresh roll the name is replaced by the text after the first
		// underscore in that face texture's name.
		if(_index == 5){ // Boss
			if(Engine.instance.Equips.Boss.Count>0){
				int index_f = 0;
				if(ob.name == "Peter Sunde"){
					index_f = 0;
				}
				if(ob.name == "Gottfrid Svartholm"){
					index_f = 1;
				}
				if(ob.name == "Aaron Swartz"){
					index_f = 2;
				}
				if(ob.name == "Tim Berners-Lee"){
					index_f = 3;
				}
				mat.SetTexture("_Face", Engine.instance.Equips.Boss[index_f]);
				ob.STATS.FACE = index_f;
				ColorHSV chsv = new ColorHSV(Random.Range(cc1, cc2), Random.Range(cc1, cc2), Random.Range(cc1, cc2));
				Color color=Color.white;
				if(!randomize){color = ob.STATS.COLOR_FACE;} else { ob.name = Engine.instance.Equips.Boss[index_f].name.Split('_')[1];}
				ob.STATS.COLOR_FACE = color;
				mat.SetColor("_FaceColor", color);
								
				// These early-return branches skip the shared weapon-skin step at the end, so each
				// sets the EQUIP1 skin itself.
				int WEAPON_SKIN = Engine.instance.Equips.ITEMS[ob.STATS.EQUIP1].SKIN;
				mat_weapon.SetTexture("_MainTex", Engine.instance.Equips.WeaponSkins[WEAPON_SKIN]);
			}
			return;
		} else 
		if(_index == 16){ // Empire Soldier
			// Soldier templates 16, 22, 23 and 24 each draw a head from their own list. Only 16
			// gets a random-hue face colour; the others use white, and all set hair colour to
			// white.
			if(Engine.instance.Equips.Imperial_Heads.Count>0){
				int index_f = Random.Range(0, Engine.instance.Equips.Imperial_Heads.Count);
				if(!randomize){index_f = ob.STATS.FACE;}
				mat.SetTexture("_Face", Engine.instance.Equips.Imperial_Heads[index_f]);
				ob.STATS.FACE = index_f;
				
				Color color = ColorHSV.GetRandomColor(Random.Range(0f, 360f), 0f, 1f);
				if(!randomize){color = ob.STATS.COLOR_FACE;}
				ob.STATS.COLOR_FACE = color;
				
				ob.STATS.COLOR_HAIR=Color.white;
				mat.SetColor("_FaceColor", color);
				
				int WEAPON_SKIN = Engine.instance.Equips.ITEMS[ob.STATS.EQUIP1].SKIN;
				mat_weapon.SetTexture("_MainTex", Engine.instance.Equips.WeaponSkins[WEAPON_SKIN]);					
			}
			return;
		} else 
		if(_index == 22){ // Chinese Soldier
			if(Engine.instance.Equips.Chinese_Heads.Count>0){
				int index_f = Random.Range(0, Engine.instance.Equips.Chinese_Heads.Count);
				if(!randomize){index_f = ob.STATS.FACE;}
				mat.SetTexture("_Face", Engine.instance.Equips.Chinese_Heads[index_f]);
				ob.STATS.FACE = index_f;
				
				Color color = Color.white;
				if(!randomize){color = ob.STATS.COLOR_FACE;}
				ob.STATS.COLOR_FACE = color;
				
				ob.STATS.COLOR_HAIR=Color.white;
				mat.SetColor("_FaceColor", color);
				
				int WEAPON_SKIN = Engine.instance.Equips.ITEMS[ob.STATS.EQUIP1].SKIN;
				mat_weapon.SetTexture("_MainTex", Engine.instance.Equips.WeaponSkins[WEAPON_SKIN]);					
			}
			return;
		} else 
		if(_index == 23){ // Viking Soldier
			if(Engine.instance.Equips.Viking_Heads.Count>0){
				int index_f = Random.Range(0, Engine.instance.Equips.Viking_Heads.Count);
				if(!randomize){index_f = ob.STATS.FACE;}
				mat.SetTexture("_Face", Engine.instance.Equips.Viking_Heads[index_f]);
				ob.STATS.FACE = index_f;
				
				Color color = Color.white;
				if(!randomize){color = ob.STATS.COLOR_FACE;}
				ob.STATS.COLOR_FACE = color;
				
				ob.STATS.COLOR_HAIR=Color.white;
				mat.SetColor("_FaceColor", color);
				
				int WEAPON_SKIN = Engine.instance.Equips.ITEMS[ob.STATS.EQUIP1].SKIN;
				mat_weapon.SetTexture("_MainTex", Engine.instance.Equips.WeaponSkins[WEAPON_SKIN]);					
			}
			return;
		} else 
		if(_index == 24){ // Spanish Soldier
			if(Engine.instance.Equips.Spanish_Heads.Count>0){
				int index_f = Random.Range(0, Engine.instance.Equips.Spanish_Heads.Count);
				if(!randomize){index_f = ob.STATS.FACE;}
				mat.SetTexture("_Face", Engine.instance.Equips.Spanish_Heads[index_f]);
				ob.STATS.FACE = index_f;
				
				Color color = Color.white;
				if(!randomize){color = ob.STATS.COLOR_FACE;}
				ob.STATS.COLOR_FACE = color;
				
				ob.STATS.COLOR_HAIR=Color.white;
				mat.SetColor("_FaceColor", color);
				
				int WEAPON_SKIN = Engine.instance.Equips.ITEMS[ob.STATS.EQUIP1].SKIN;
				mat_weapon.SetTexture("_MainTex", Engine.instance.Equips.WeaponSkins[WEAPON_SKIN]);					
			}
			return;
		} else 
		if(_index == 17){ // liberty
			// Template 17 only randomizes the accessory slot and its colour before setting the
			// weapon skin.
			if(Engine.instance.Equips.Acc1.Count>0){
				int index = Random.Range(0, Engine.instance.Equips.Acc1.Count);
				if(!randomize){index = ob.STATS.ACC1;}
				mat.SetTexture("_Acc", Engine.instance.Equips.Acc1[index]);
				ob.STATS.ACC1=index;
				
				Color color = ColorHSV.GetRandomColor(Random.Range(0f, 360f), 1f, 1f);
				if(!randomize){color = ob.STATS.COLOR_ACC1;}
				ob.STATS.COLOR_ACC1 = color;

				mat.SetColor("_AccColor", color);
				ob.STATS.COLOR_HAIR=Color.white;
				int WEAPON_SKIN = Engine.instance.Equips.ITEMS[ob.STATS.EQUIP1].SKIN;
				mat_weapon.SetTexture("_MainTex", Engine.instance.Equips.WeaponSkins[WEAPON_SKIN]);					
			}
			return;
		} else 
		if(_index == 19){ // royalty
			// Template 19 sets the template body texture again, then a face in white and hair in a
			// random hue.
			if(Engine.instance.Equips.Acc1.Count>0){
				mat.SetTexture("_MainTex", Engine.instance.Pirates[_index]._TEXTURE);
				int index = Random.Range(0, Engine.instance.Equips.Face.Count);
				if(!randomize){index = ob.STATS.FACE;}
				mat.SetTexture("_Face", Engine.instance.Equips.Face[index]);
				ob.STATS.FACE=index;
				
				Color color = Color.white;
				if(!randomize){color = ob.STATS.COLOR_FACE;}
				ob.STATS.COLOR_FACE = color;
				mat.SetColor("_FaceColor", color);

				index = Random.Range(0, Engine.instance.Equips.Hair.Count);
				if(!randomize){index = ob.STATS.HAIR;}
				mat.SetTexture("_Hair", Engine.instance.Equips.Hair[index]);
				ob.STATS.HAIR=index;

				color = ColorHSV.GetRandomColor(Random.Range(0f, 360f), 1f, 1f);
				if(!randomize){color = ob.STATS.COLOR_HAIR;}
				ob.STATS.COLOR_HAIR = color;
				mat.SetColor("_HairColor", color);
				
				int WEAPON_SKIN = Engine.instance.Equips.ITEMS[ob.STATS.EQUIP1].SKIN;
				mat_weapon.SetTexture("_MainTex", Engine.instance.Equips.WeaponSkins[WEAPON_SKIN]);			
			}
			return;
		} else 
		if(_index == 20){ // chimp
			if(Engine.instance.Equips.Monkeys.Count>0){
				int index_m = Random.Range(0, Engine.instance.Equips.Monkeys.Count);
				if(!randomize){index_m = ob.STATS.FACE;}
				mat.SetTexture("_Face", Engine.instance.Equips.Monkeys[index_m]);
				ob.STATS.FACE=index_m;
				
				Color color = Color.white;
				if(!randomize){color = ob.STATS.COLOR_FACE;}
				ob.STATS.COLOR_FACE = color;
				mat.SetColor("_FaceColor", color);
				// The chimp's hair colour copies its face colour.
				ob.STATS.COLOR_HAIR=color;
			}
			return;
		} else 
		if(_index == 2){ // parrot
			if(Engine.instance.Equips.Parrots.Count>0){
				int index_p = Random.Range(0, Engine.instance.Equips.Parrots.Count);
				if(!randomize){index_p = ob.STATS.FACE;}
				mat.SetTexture("_Face", Engine.instance.Equips.Parrots[index_p]);				
				ob.STATS.FACE=index_p;
				
				Color color = Color.white;
				if(!randomize){color = ob.STATS.COLOR_FACE;}
				ob.STATS.COLOR_FACE = color;
				mat.SetColor("_FaceColor", color);				
			}
			return;
		} else 
		if(_index == 18){ // turtle
			if(Engine.instance.Equips.Tortoise.Count>0){
				int index_t = Random.Range(0, Engine.instance.Equips.Tortoise.Count);
				if(!randomize){index_t = ob.STATS.FACE;}
				mat.SetTexture("_Face", Engine.instance.Equips.Tortoise[index_t]);				
				ob.STATS.FACE=index_t;
				
				Color color = Color.white;
				if(!randomize){color = ob.STATS.COLOR_FACE;}
				ob.STATS.COLOR_FACE = color;
				mat.SetColor("_FaceColor", color);				
			}
			return;
		} else 
		if(_index == 15){ // chick
			if(Engine.instance.Equips.Chicken.Count>0){
				int index_c = Random.Range(0, Engine.instance.Equips.Chicken.Count);
				if(!randomize){index_c = ob.STATS.FACE;}
				mat.SetTexture("_Face", Engine.instance.Equips.Chicken[index_c]);				
				ob.STATS.FACE=index_c;
				
				Color color = Color.white;
				if(!randomize){color = ob.STATS.COLOR_FACE;}
				ob.STATS.COLOR_FACE = color;
				mat.SetColor("_FaceColor", color);				
			}
			return;
		} else 
		if(_index == 13){ // cat
			if(Engine.instance.Equips.Cats.Count>0){
				int index_c = Random.Range(0, Engine.instance.Equips.Cats.Count);
				if(!randomize){index_c = ob.STATS.FACE;}
				mat.SetTexture("_Face", Engine.instance.Equips.Cats[index_c]);				
				ob.STATS.FACE=index_c;
				
				Color color = Color.white;
				if(!randomize){color = ob.STATS.COLOR_FACE;}
				ob.STATS.COLOR_FACE = color;
				mat.SetColor("_FaceColor", color);
			}
			return;
		} else 
		if(_index == 3){ // dog
			// Animal branches such as this one replace EQUIP1 with a fixed weapon generated at
			// danger 1, whatever AddCrew gave them. That fixed weapon also sets their attack
			// values.
			if(Engine.instance.Equips.Dogs.Count>0){
				int index_c = Random.Range(0, Engine.instance.Equips.Dogs.Count);
				if(!randomize){index_c = ob.STATS.FACE;}
				mat.SetTexture("_Face", Engine.instance.Equips.Dogs[index_c]);				
				ob.STATS.FACE=index_c;
				
				ColorHSV chsv = new ColorHSV(Random.Range(cc1, cc2), Random.Range(cc1, cc2), Random.Range(cc1, cc2));
				Color color = Color.white;
				if(!randomize){color = ob.STATS.COLOR_FACE;}
				ob.STATS.COLOR_FACE = color;
				mat.SetColor("_FaceColor", color);
				// Face variant 5 renames both the pirate and its prefab to a fixed name.
				if(index_c==5)
				{
					ob.name = "Dog Padna";
					ob.prefab.name = "Dog Padna";
				}				
			}
			ob.STATS.EQUIP1 = Engine.instance.Equips.GenerateWeapon(true, 1, _index, 7);
			return;
		} else 
		if(_index == 6){ // spider
			if(Engine.instance.Equips.Spiders.Count>0){
				int index_c = Random.Range(0, Engine.instance.Equips.Spiders.Count);
				if(!randomize){index_c = ob.STATS.FACE;}
				mat.SetTexture("_Face", Engine.instance.Equips.Spiders[index_c]);				
				ob.STATS.FACE=index_c;
				
				Color color = ColorHSV.GetRandomColor(Random.Range(0f, 360f), 1f, 1f);
				if(!randomize){color = ob.STATS.COLOR_FACE;}
				ob.STATS.COLOR_FACE = color;
				mat.SetColor("_FaceColor", color);				
			}	
			ob.STATS.EQUIP1 = Engine.instance.Equips.GenerateWeapon(true, 1, _index, 8);		
			return;
		} else 
		if(_index == 7){ // bigspider
			if(Engine.instance.Equips.BigSpiders.Count>0){
				int index_c = Random.Range(0, Engine.instance.Equips.BigSpiders.Count);
				if(!randomize){index_c = ob.STATS.FACE;}
				mat.SetTexture("_Face", Engine.instance.Equips.BigSpiders[index_c]);				
				ob.STATS.FACE=index_c;
				
				Color color =  ColorHSV.GetRandomColor(Random.Range(0f, 360f), 1f, 1f);
				if(!randomize){color = ob.STATS.COLOR_FACE;}
				ob.STATS.COLOR_FACE = color;
				mat.SetColor("_FaceColor", color);
			}
			ob.STATS.EQUIP1 = Engine.instance.Equips.GenerateWeapon(true, 1, _index, 8);
			return;
		} else 
		if(_index == 8){ // boar
			if(Engine.instance.Equips.Boars.Count>0){
				int index_c = Random.Range(0, Engine.instance.Equips.Boars.Count);
				if(!randomize){index_c = ob.STATS.FACE;}
				mat.SetTexture("_Face", Engine.instance.Equips.Boars[index_c]);				
				ob.STATS.FACE=index_c;
				
				ColorHSV chsv = new ColorHSV(Random.Range(cc1, cc2), Random.Range(cc1, cc2), Random.Range(cc1, cc2));
				Color color = Color.white;
				if(!randomize){color = ob.STATS.COLOR_FACE;}
				ob.STATS.COLOR_FACE = color;
				mat.SetColor("_FaceColor", color);
			}
			ob.STATS.EQUIP1 = Engine.instance.Equips.GenerateWeapon(true, 1, _index, 13);	
			return;
		} else 
		if(_index == 9){ // crab
			if(Engine.instance.Equips.Crabs.Count>0){
				int index_c = Random.Range(0, Engine.instance.Equips.Crabs.Count);
				if(!randomize){index_c = ob.STATS.FACE;}
				mat.SetTexture("_Face", Engine.instance.Equips.Crabs[index_c]);				
				ob.STATS.FACE=index_c;
				
				ColorHSV chsv = new ColorHSV(Random.Range(cc1, cc2), Random.Range(cc1, cc2), Random.Range(cc1, cc2));
				Color color = Color.white;
				if(!randomize){color = ob.STATS.COLOR_FACE;}
				ob.STATS.COLOR_FACE = color;
				mat.SetColor("_FaceColor", color);
			}	
			ob.STATS.EQUIP1 = Engine.instance.Equips.GenerateWeapon(true, 1, _index, 14);		
			return;
		} else 
		if(_index == 10){ // oyster
			if(Engine.instance.Equips.Oyster.Count>0){
				int index_c = Random.Range(0, Engine.instance.Equips.Oyster.Count);
				if(!randomize){index_c = ob.STATS.FACE;}
				mat.SetTexture("_Face", Engine.instance.Equips.Oyster[index_c]);				
				ob.STATS.FACE=index_c;

				Color color = Color.white;
				if(!randomize){color = ob.STATS.COLOR_FACE;}
				ob.STATS.COLOR_FACE = color;
				mat.SetColor("_FaceColor", color);
			}	
			ob.STATS.EQUIP1 = Engine.instance.Equips.GenerateWeapon(true, 1, _index, 14);
			return;
		} else 
		if(_index == 11){ // crate
			if(Engine.instance.Equips.Crate.Count>0){
				int index_c = Random.Range(0, Engine.instance.Equips.Crate.Count);
				if(!randomize){index_c = ob.STATS.FACE;}
				mat.SetTexture("_Face", Engine.instance.Equips.Crate[index_c]);				
				ob.STATS.FACE=index_c;
				
				ColorHSV chsv = new ColorHSV(Random.Range(cc1, cc2), Random.Range(cc1, cc2), Random.Range(cc1, cc2));
				Color color = Color.white;
				if(!randomize){color = ob.STATS.COLOR_FACE;}
				ob.STATS.COLOR_FACE = color;
				mat.SetColor("_FaceColor", color);
			}	
			ob.STATS.EQUIP1 = Engine.instance.Equips.GenerateWeapon(true, 1, _index, 14);
			return;
		} else
		if(_index == 1)
		{ // tribe
			// Templates 1, 14 and 21 draw from the tribe face list in white and then continue to
			// the shared steps. 14 and 21 are excluded from hair below.
			if(Engine.instance.Equips.Face.Count>0) {
				int index = Random.Range(0, Engine.instance.Equips.Face_Tribe.Count);
				if(!randomize){index = ob.STATS.FACE;}
				mat.SetTexture("_Face", Engine.instance.Equips.Face_Tribe[index]);	
				ob.STATS.FACE=index;
				
				Color color = Color.white;
				if(!randomize){color = ob.STATS.COLOR_FACE;}
				ob.STATS.COLOR_FACE = color;
				mat.SetColor("_FaceColor", color);
			}
		} else
		if(_index == 14)
		{ // tribe
			if(Engine.instance.Equips.Face.Count>0) {
				int index = Random.Range(0, Engine.instance.Equips.Face_Tribe.Count);
				if(!randomize){index = ob.STATS.FACE;}
				mat.SetTexture("_Face", Engine.instance.Equips.Face_Tribe[index]);	
				ob.STATS.FACE=index;
				
				Color color = Color.white;
				if(!randomize){color = ob.STATS.COLOR_FACE;}
				ob.STATS.COLOR_FACE = color;
				mat.SetColor("_FaceColor", color);
			}
		} else
		if(_index == 21)
		{ // tribe
			if(Engine.instance.Equips.Face.Count>0) {
				int index = Random.Range(0, Engine.instance.Equips.Face_Tribe.Count);
				if(!randomize){index = ob.STATS.FACE;}
				mat.SetTexture("_Face", Engine.instance.Equips.Face_Tribe[index]);	
				ob.STATS.FACE=index;
				
				Color color = Color.white;
				if(!randomize){color = ob.STATS.COLOR_FACE;}
				ob.STATS.COLOR_FACE = color;
				mat.SetColor("_FaceColor", color);
			}
		} else						
		if(_index == 12)//Girl 
		{ 
			// Template 12 uses the female face list with a random-hue face colour, then female
			// hair below.
			if(Engine.instance.Equips.Face_Female.Count>0){
				int index = Random.Range(0, Engine.instance.Equips.Face_Female.Count);
				if(!randomize){index = ob.STATS.FACE;}
				mat.SetTexture("_Face", Engine.instance.Equips.Face_Female[index]);				
				ob.STATS.FACE=index;
				
				Color color = ColorHSV.GetRandomColor(Random.Range(0f, 360f), 1f, 1f);
				if(!randomize){color = ob.STATS.COLOR_FACE;}
				ob.STATS.COLOR_FACE = color;
				mat.SetColor("_FaceColor", color);
			}	
		} else 
		if(_index == 32)
		{ // panda
			if(Engine.instance.Equips.Pandas.Count>0) {
				int index_c = Random.Range(0, Engine.instance.Equips.Pandas.Count);
				if(!randomize){index_c = ob.STATS.FACE;}
				mat.SetTexture("_Face", Engine.instance.Equips.Pandas[index_c]);				
				ob.STATS.FACE=index_c;
				
				ColorHSV chsv = new ColorHSV(Random.Range(cc1, cc2), Random.Range(cc1, cc2), Random.Range(cc1, cc2));
				Color color = Color.white;
				if(!randomize){color = ob.STATS.COLOR_FACE;}
				ob.STATS.COLOR_FACE = color;
				mat.SetColor("_FaceColor", color);	
			}
			ob.STATS.EQUIP1 = Engine.instance.Equips.GenerateWeapon(true, 1, _index, 7);				
			return;
		} else 
		if(_index == 33)
		{ // penguin
			if(Engine.instance.Equips.Penguins.Count>0) {
				int index_c = Random.Range(0, Engine.instance.Equips.Penguins.Count);
				if(!randomize){index_c = ob.STATS.FACE;}
				mat.SetTexture("_Face", Engine.instance.Equips.Penguins[index_c]);				
				ob.STATS.FACE=index_c;
				
				ColorHSV chsv = new ColorHSV(Random.Range(cc1, cc2), Random.Range(cc1, cc2), Random.Range(cc1, cc2));
				Color color = Color.white;
				if(!randomize){color = ob.STATS.COLOR_FACE;}
				ob.STATS.COLOR_FACE = color;
				mat.SetColor("_FaceColor", color);	
			}	
			ob.STATS.EQUIP1 = Engine.instance.Equips.GenerateWeapon(true, 1, _index, 7);	
			return;
		} else 
		if(_index == 34)
		{ // cow
			if(Engine.instance.Equips.Cows.Count>0) {
				int index_c = Random.Range(0, Engine.instance.Equips.Cows.Count);
				if(!randomize){index_c = ob.STATS.FACE;}
				mat.SetTexture("_Face", Engine.instance.Equips.Cows[index_c]);				
				ob.STATS.FACE=index_c;
				
				ColorHSV chsv = new ColorHSV(Random.Range(cc1, cc2), Random.Range(cc1, cc2), Random.Range(cc1, cc2));
				Color color = Color.white;
				if(!randomize){color = ob.STATS.COLOR_FACE;}
				ob.STATS.COLOR_FACE = color;
				mat.SetColor("_FaceColor", color);					
			}	
			ob.STATS.EQUIP1 = Engine.instance.Equips.GenerateWeapon(true, 1, _index, 7);
			return;
		} else
		if(Engine.instance.Equips.Face.Count>0) {// normal
			int index = Random.Range(0, Engine.instance.Equips.Face.Count);
			if(!randomize){index = ob.STATS.FACE;}
			mat.SetTexture("_Face", Engine.instance.Equips.Face[index]);	
			ob.STATS.FACE=index;
			
			Color color = Color.white;
			if(!randomize){color = ob.STATS.COLOR_FACE;}
			ob.STATS.COLOR_FACE = color;
			mat.SetColor("_FaceColor", color);
		}

		
		// Hair: template 4 uses skeleton hair in white, 12 female hair in white, and all others
		// except 14 and 21 generic hair in a random hue.
		if(_index == 4)
		{
			if(Engine.instance.Equips.Hair_Skeleton.Count>0){
				int index = Random.Range(0, Engine.instance.Equips.Hair_Skeleton.Count);
				if(!randomize){index = ob.STATS.HAIR;}
				mat.SetTexture("_Hair", Engine.instance.Equips.Hair_Skeleton[index]);	
				ob.STATS.HAIR=index;
				
				Color color = Color.white;
				if(!randomize){color = ob.STATS.COLOR_HAIR;}
				ob.STATS.COLOR_HAIR = color;
				mat.SetColor("_HairColor", color);
			}
		} else
		if(_index == 12)//Girl
		{
			if(Engine.instance.Equips.Hair_Female.Count>0){
				int index = Random.Range(0, Engine.instance.Equips.Hair_Female.Count);
				if(!randomize){index = ob.STATS.HAIR;}
				mat.SetTexture("_Hair", Engine.instance.Equips.Hair_Female[index]);	
				ob.STATS.HAIR=index;
				
				Color color = Color.white;
				if(!randomize){color = ob.STATS.COLOR_HAIR;}
				ob.STATS.COLOR_HAIR = color;
				mat.SetColor("_HairColor", color);
			}
		}  else
		if(_index != 14 && _index != 21)
		{
			if(Engine.instance.Equips.Hair.Count>0){
				int index = Random.Range(0, Engine.instance.Equips.Hair.Count);
				if(!randomize){index = ob.STATS.HAIR;}
				mat.SetTexture("_Hair", Engine.instance.Equips.Hair[index]);	
				ob.STATS.HAIR=index;
				
				Color color = ColorHSV.GetRandomColor(Random.Range(0f, 360f), 1f, 1f);
				if(!randomize){color = ob.STATS.COLOR_HAIR;}
				ob.STATS.COLOR_HAIR = color;
				mat.SetColor("_HairColor", color);
			}
			// While Engine.Christmas is set, the first special hair in white is shown over the
			// stored choice. STATS still keeps the regular hair index and colour.
			if(Engine.Christmas){
				mat.SetTexture("_Hair", Engine.instance.Equips.Hair_Special[0]);	
				mat.SetColor("_HairColor", Color.white);
			}
		}
		
		// Shirt, jacket and accessory are rolled for every template that reached this point, each
		// with its own random hue.
		if(Engine.instance.Equips.Shirt.Count>0)
		{
			int index = Random.Range(0, Engine.instance.Equips.Shirt.Count);
			if(!randomize){index = ob.STATS.SHIRT;}
			mat.SetTexture("_Shirt", Engine.instance.Equips.Shirt[index]);	
			ob.STATS.SHIRT=index;
			
			Color color = ColorHSV.GetRandomColor(Random.Range(0f, 360f), 1f, 1f);
			if(!randomize){color = ob.STATS.COLOR_SHIRT;}
			ob.STATS.COLOR_SHIRT = color;
			mat.SetColor("_ShirtColor", color);				
		}
		
		if(Engine.instance.Equips.Jacket.Count>0)
		{
			int index = Random.Range(0, Engine.instance.Equips.Jacket.Count);
			if(!randomize){index = ob.STATS.JACKET;}
			mat.SetTexture("_Jacket", Engine.instance.Equips.Jacket[index]);	
			ob.STATS.JACKET=index;
			
			Color color = ColorHSV.GetRandomColor(Random.Range(0f, 360f), 1f, 1f);
			if(!randomize){color = ob.STATS.COLOR_JACKET;}
			ob.STATS.COLOR_JACKET = color;
			mat.SetColor("_JacketColor", color);			
		}
		
		if(Engine.instance.Equips.Acc1.Count>0)
		{
			int index = Random.Range(0, Engine.instance.Equips.Acc1.Count);
			if(!randomize){index = ob.STATS.ACC1;}
			mat.SetTexture("_Acc", Engine.instance.Equips.Acc1[index]);	
			ob.STATS.ACC1=index;
			
			Color color = ColorHSV.GetRandomColor(Random.Range(0f, 360f), 1f, 1f);
			if(!randomize){color = ob.STATS.COLOR_ACC1;}
			ob.STATS.COLOR_ACC1 = color;
			mat.SetColor("_AccColor", color);				
		}
		
		// The skin is applied only when EQUIP1 is a valid index into ITEMS.
		if(Engine.instance.Equips.Weapons.Count>0 && ob.STATS.EQUIP1 < Engine.instance.Equips.ITEMS.Count && ob.STATS.EQUIP1!=-1){
			int WEAPON_SKIN = Engine.instance.Equips.ITEMS[ob.STATS.EQUIP1].SKIN;
			mat_weapon.SetTexture("_MainTex", Engine.instance.Equips.WeaponSkins[WEAPON_SKIN]);							
		}
	}
	
	/// <summary>
	/// Shows the ranged weapon skin and sets Ranged. It requires the ranged cooldown to have
	/// passed, EQUIP2 to be a valid item and the weapon rotation tween to be idle, so a swing in
	/// progress is not interrupted. Ranged stays unchanged when the ranged weapon list is empty.
	/// </summary>
	internal void SwitchToPistol(Pirate ob){
		if(ob.STATS.RangedAttackDelay<Time.time && ob.STATS.EQUIP2!=-1 && ob.STATS.EQUIP2 < Engine.instance.Equips.ITEMS.Count && !ob.WeaponRotTween.enabled){
			Material mat_weapon = ob.Weapon.GetComponent<Renderer>().material;
			if(Engine.instance.Equips.RangedWeapons.Count>0){
				int WEAPON_SKIN = Engine.instance.Equips.ITEMS[ob.STATS.EQUIP2].SKIN;
				mat_weapon.SetTexture("_MainTex", Engine.instance.Equips.WeaponSkins[WEAPON_SKIN]);		
				ob.STATS.Ranged=true;	
			}
		}
	}
	
	/// <summary>
	/// Same as the overload above but ignores the weapon rotation tween. The instant argument is
	/// not read.
	/// </summary>
	internal void SwitchToPistol(Pirate ob, bool instant){
		if(ob.STATS.RangedAttackDelay<Time.time && ob.STATS.EQUIP2!=-1 && ob.STATS.EQUIP2 < Engine.instance.Equips.ITEMS.Count){
			Material mat_weapon = ob.Weapon.GetComponent<Renderer>().material;
			if(Engine.instance.Equips.RangedWeapons.Count>0){
				int WEAPON_SKIN = Engine.instance.Equips.ITEMS[ob.STATS.EQUIP2].SKIN;
				mat_weapon.SetTexture("_MainTex", Engine.instance.Equips.WeaponSkins[WEAPON_SKIN]);		
				ob.STATS.Ranged=true;	
			}
		}
	}	

	/// <summary>
	/// Melee counterpart: needs a valid EQUIP1 and an idle rotation tween but no cooldown. It sets
	/// Ranged false only when the melee weapon list is non-empty.
	/// </summary>
	internal void SwitchToMelee(Pirate ob){
		if(ob.STATS.EQUIP1!=-1 && ob.STATS.EQUIP1 < Engine.instance.Equips.ITEMS.Count && !ob.WeaponRotTween.enabled){
			Material mat_weapon = ob.Weapon.GetComponent<Renderer>().material;
			if(Engine.instance.Equips.Weapons.Count>0){
				int WEAPON_SKIN = Engine.instance.Equips.ITEMS[ob.STATS.EQUIP1].SKIN;
				mat_weapon.SetTexture("_MainTex", Engine.instance.Equips.WeaponSkins[WEAPON_SKIN]);		
				ob.STATS.Ranged=false;
			}
		}
	}	
	/// <summary>
	/// As above without the tween check, which lets AddCrew call it on a freshly instantiated
	/// prefab.
	/// </summary>
	internal void SwitchToMelee(Pirate ob, bool instant){
		if(ob.STATS.EQUIP1!=-1 && ob.STATS.EQUIP1 < Engine.instance.Equips.ITEMS.Count ){
			Material mat_weapon = ob.Weapon.GetComponent<Renderer>().material;
			if(Engine.instance.Equips.Weapons.Count>0){
				int WEAPON_SKIN = Engine.instance.Equips.ITEMS[ob.STATS.EQUIP1].SKIN;
				mat_weapon.SetTexture("_MainTex", Engine.instance.Equips.WeaponSkins[WEAPON_SKIN]);		
				ob.STATS.Ranged=false;
			}
		}
	}
	/// <summary>
	/// Blanks the weapon texture but leaves STATS.Ranged as it was.
	/// </summary>
	internal void SwitchToUnarmed(Pirate ob){
		if(ob!=null){
			Material mat_weapon = ob.Weapon.GetComponent<Renderer>().material;
			mat_weapon.SetTexture("_MainTex", Engine.instance.Equips.EMPTY);	
		}	
	}
	
	/// <summary>
	/// Fires a grappling hook from crew member pirate toward loc and attaches the pirate to it.
	/// ProcessHook then walks the pirate to the hook start and climbs it step by step.
	/// </summary>
	internal void ShootHookAndGo(int pirate, Vector3 loc){
		Pirate pi = Engine.instance.OurShipDATA.Crew[pirate];
		
		if(pi == null || pi.prefab == null){
			Debug.Log("pirate or prefab null!");
			return;
		}

		// Three gates: a real target (zero means none), the 1 s hook cooldown from the last shot,
		// and no hook already attached.
		if(loc!=Vector3.zero && pi.STATS.GrappleShootDelay<Time.time && pi.STATS.OnHook==null){
			// Ends a conversation on both sides so neither partner keeps waiting on the pirate
			// that leaves.
			if(pi.STATS.talk_target!=-1){
				if(Crew[pi.STATS.talk_target].STATS.talk_target==pirate){Crew[pi.STATS.talk_target].STATS.talk_target=-1;}
				pi.STATS.talk_target=-1;
			}
			
			// The hook starts 0.05 above the pirate so it does not spawn inside the pirate's feet
			// collider.
			Vector3 pos = pi.prefab.transform.position + new Vector3(0, 0.05f, 0);
			GameObject hook = (GameObject)Instantiate(Engine.instance.Graple);
			hook.transform.position=pos;
			Engine.instance.OtherEffect(hook.transform.position, 0);

			// The location is sampled 2 units above loc. Island and ship targets aim straight at
			// loc. Anything else aims 0.94 lower; both branches of the encounter check do the
			// same.
			Engine.Locations loc_l = Engine.GetLocationAt(loc+new Vector3(0, 2, 0));
			if(loc_l==Engine.Locations.Island){
				Debug.Log("Shooting hook at island!");
				hook.transform.LookAt(loc+new Vector3(0, 0, 0));
			} else
			if(loc_l==Engine.Locations.PlayerShip){
				Debug.Log("Shooting hook at player ship!");
				hook.transform.LookAt(loc+new Vector3(0, 0, 0));					
			} else
			if(loc_l== Engine.Locations.EnemyShip){
				Debug.Log("Shooting hook at enemy ship!");
				hook.transform.LookAt(loc+new Vector3(0, 0, 0));					
			} else {
				Debug.Log("Shooting hook at who knows where!");
				if(ShipLibrary.instance.SHIP_ENCOUNTER_ID==-1){
					hook.transform.LookAt(loc+new Vector3(0, -0.94f, 0));
				} else {
					hook.transform.LookAt(loc+new Vector3(0, -0.94f, 0));
				}
			}
			
			// The hook is launched with a forward force of 35 and parented to the player ship, so
			// it moves with the ship.
			Engine.instance.ShakeMainCamera(new Vector3(0.4f, 0, 0));
			hook.transform.rigidbody.AddForce( hook.transform.forward * 35 );
			hook.transform.parent = Engine.instance.OurShipDATA.transform;
			// A target to the pirate's left marks the hook TO_OUR_SHIP. ProcessHook uses that flag
			// to pick the climb direction.
			if(loc.x<pi.prefab.transform.position.x){
				hook.GetComponent<Grapple>().TO_OUR_SHIP=true;
			} else {
				hook.GetComponent<Grapple>().TO_OUR_SHIP=false;
			}
			hook.GetComponent<Grapple>().tarzanlike = false;
			SFX.instance.PlaySound2("grapple_shoot", false, Vector3.zero, Random.Range(0.8f, 1.2f));
			// Registered with Engine.instance.Grapples, and dragwith links it to the pirate that
			// will travel along it.
			Engine.instance.Grapples.Add(hook.GetComponent<Grapple>());
			hook.GetComponent<Grapple>().dragwith=pi.prefab;
			pi.STATS.OnHook=hook.GetComponent<Grapple>();
			if(!hook.GetComponent<Grapple>().TO_OUR_SHIP){
				pi.STATS.HookStage=0;
			} else {
				pi.STATS.HookStage=0;
			}
			// The one-second cooldown starts here, and clearing path and attackplayership stops
			// any walk or ship attack the pirate had queued.
			pi.STATS.GrappleShootDelay = Time.time + 1.0f;
			pi.path = null;
			pi.attackplayership = false;
		}
	}
	/// <summary>
	/// Runs every physics step for a hooked pirate. First the pirate walks back to the hook start
	/// if more than 3 units away. Then it climbs: gravity is off and its position lerps from the
	/// start to the hook by HookStage. At 0.9 it lands at the target edge and receives a new walk
	/// target. Tarzan-style hooks are left alone here.
	/// </summary>
	private void ProcessHook(Pirate pi){
		if(pi.STATS.OnHook!=null){
			pi.STATS.FISHING=false;
			
			if(pi.STATS.OnHook.tarzanlike){
				
			} else {
				// The walk-back only happens before the climb has begun (HookStage 0). Once
				// progress has started, distance no longer matters.
				if(Vector3.Distance(pi.STATS.OnHook.START, pi.prefab.transform.position)>3 && pi.STATS.HookStage==0){
					pi.GOTO(pi.STATS.OnHook.START);
				} else {
					if(pi.STATS.OnHook.TO_OUR_SHIP){
						pi.MakeClimb(false);
					} else {
						pi.MakeClimb(true);
					}
					
					// A player pirate climbing at sea angers the faction named in the last ship's
					// name and turns the first team 1 member hostile. This sits in the per-step
					// climb branch, so it repeats on every step while some member still has team
					// 1.
					if(!IslandGenerator.instance.HasIsland && pi.STATS.TEAM==0){
						for(int i = 0; i < Engine.instance.OurShipDATA.Crew.size; i++){
							if(Engine.instance.OurShipDATA.Crew[i].STATS.TEAM==1){
								if(ShipLibrary.instance.last_ship_name.Contains("Dynasty")){
									STATE.instance.Relation_Dynasty-=1;
									Debug.Log("Faction is Angry -> Dynasty -> " + STATE.instance.Relation_Dynasty);
								}
								if(ShipLibrary.instance.last_ship_name.Contains("Order")){
									STATE.instance.Relation_Order-=1;
									Debug.Log("Faction is Angry -> Order -> " + STATE.instance.Relation_Order);
								}
								if(ShipLibrary.instance.last_ship_name.Contains("Empire")){
									STATE.instance.Relation_Empire-=1;
									Debug.Log("Faction is Angry -> Empire -> " + STATE.instance.Relation_Empire);
								}
								if(ShipLibrary.instance.last_ship_name.Contains("Republic")){
									STATE.instance.Relation_Republic-=1;
									Debug.Log("Faction is Angry -> Republic -> " + STATE.instance.Relation_Republic);
								}
								Engine.instance.OurShipDATA.Crew[i].MakeHostile(true);							
								break;
							}
						}
					}
					
					// Gravity stays off for the whole climb and is turned back on at landing.
					pi.prefab.transform.rigidbody.useGravity=false;
					// The hook start and the hook are moved onto the pirate's z plane so the lerp
					// changes only x and y and the pirate keeps its depth.
					if(pi.STATS.OnHook.START!=Vector3.zero)
					{
						pi.STATS.OnHook.START  = new Vector3(pi.STATS.OnHook.START.x,  pi.STATS.OnHook.START.y,  pi.prefab.transform.position.z);
						pi.STATS.OnHook.transform.position = new Vector3( pi.STATS.OnHook.transform.position.x, pi.STATS.OnHook.transform.position.y, pi.prefab.transform.position.z);
						
						pi.prefab.transform.position = Vector3.Lerp(pi.STATS.OnHook.START, pi.STATS.OnHook.transform.position, pi.STATS.HookStage);
					}
					float s = 0.005f;
					if(s>0.009){s=0.009f;}
					if(s<0.001){s=0.001f;}
					// HookStage rises by 0.005 per step. Reaching 0.9 takes 180 steps, which is
					// 3.6 s at a 0.02 s fixed step.
					pi.STATS.HookStage+=s;
					
					
					// Landing: the grapple timer is cleared and a 1.5 s grace period starts.
					// Physics is restored and the pirate snaps to the target location's edge. A
					// player-ship landing is reparented to the ship and walks 30 to 70% across the
					// deck. An island landing walks 10 to 30% in from the island's left edge, and
					// an enemy-ship landing walks to its left edge block.
					if(pi.STATS.HookStage>=0.9f){
						pi.GrappleToIsland=0;
						pi.graceperiod = Time.time + (1.5f);
						pi.STATS.OnHook.dragwith=null;
						pi.prefab.rigidbody.drag=0;
						pi.prefab.rigidbody.angularDrag = 0.05f;
						pi.prefab.rigidbody.useGravity=true;
						pi.STATE="IDLE";
						Vector3 edgepos = Engine.instance.GetLocationEdgePosition(pi.GrappleTargetLocation, true);
						pi.prefab.transform.position = new Vector3(edgepos.x, edgepos.y, pi.prefab.transform.position.z);
						if(pi.Z>=edgepos.z){
							float grace_period = 0;
							if(pi.GrappleTargetLocation==Engine.Locations.Island){ grace_period = 3f; }
							if(pi.GrappleTargetLocation==Engine.Locations.PlayerShip || pi.GrappleTargetLocation==Engine.Locations.EnemyShip){ grace_period = 1f; }
						}						
						if(pi.GrappleTargetLocation==Engine.Locations.PlayerShip){
							pi.prefab.transform.parent = Engine.instance.OurShipDATA.transform;
							pi.GOTO(ShipCenter(Random.Range(0.3f, 0.7f)));
						} else 
						if(pi.GrappleTargetLocation==Engine.Locations.Island){
							pi.prefab.transform.parent = null;
							pi.GOTO(GetPositionOnIsland(Random.Range(0.1f, 0.3f)) + new Vector3(0,1f,0));
						} else
						if(pi.GrappleTargetLocation==Engine.Locations.EnemyShip){
							pi.prefab.transform.parent = null;
							pi.GOTO(GetPositionOnIsland(0f) + new Vector3(0,1f,0));
						}
						pi.ResetHook();	
						TakeOffAnimal(pi);
					}
				}
			}
		}
	}	

	/// <summary>
	/// Unhooks the first member stuck to pi (only one is released). It is placed at pi's x/y, sent
	/// to pi's destination and given pi's parent.
	/// </summary>
	public void TakeOffAnimal(Pirate pi){
		for(int i = 0; i<Crew.size; i++){
			if(Crew[i].StickTo == pi){
				Crew[i].prefab.transform.position=new Vector3(pi.prefab.transform.position.x, pi.prefab.transform.position.y, Crew[i].prefab.transform.position.z);
				Crew[i].GOTO(pi.goingto);
				Crew[i].StickTo = null;
				Crew[i].prefab.transform.parent = pi.prefab.transform.parent;
				break;
			}
		}	
	}
	
	/// <summary>
	/// Per physics step, in this order: gold display, ship sinking, throttled item rescan and ship
	/// sound, every crew member's Update and status effects, hover and selection of the character
	/// sheet, hooks, overlay hiding, the character card, camera pan, queued emblem destruction and
	/// the cache refresh timer.
	/// </summary>
	void FixedUpdate () {
		overlaystatus = false;
		
		// Gold is kept non-negative by flipping its sign, so -30 shows as 30.
		if(GOLD<0){GOLD*=-1;}
		STATE.instance.ui_golddisplay.text=GOLD+"";
		if(STATE.instance.ui_golddisplay.text!=lastgold){
			lastgold=STATE.instance.ui_golddisplay.text;
			STATE.instance.ui_golddisplay.GetComponent<TweenScale>().Reset();
			STATE.instance.ui_golddisplay.GetComponent<TweenScale>().Play(true);
			STATE.instance.ui_golddisplay.GetComponent<TweenColor>().Reset();
			STATE.instance.ui_golddisplay.GetComponent<TweenColor>().Play(true);
		}
		
		if(ship_sink){
			Engine.instance.OurShipDATA.transform.localPosition = new Vector3(Engine.instance.OurShipDATA.transform.localPosition.x, Mathf.Lerp(Engine.instance.OurShipDATA.transform.localPosition.y, -20f, 0.0007f), Engine.instance.OurShipDATA.transform.localPosition.z);
		}
		
		// The looping "ship" sound plays only while ShipItemData children exist and is stopped as
		// soon as none are found.
		if(updatedelay<Time.time)
		{
			ShipItems = GetComponentsInChildren<ShipItemData>();
			if(ShipItems==null){
				ShipItems = new ShipItemData[0];
				if(SFX.instance.IsPlaying("ship")){SFX.instance.StopClip("ship");}
			} else 
			if(ShipItems.Length==0){
				if(SFX.instance.IsPlaying("ship")){SFX.instance.StopClip("ship");}
			} else
			if(!SFX.instance.IsPlaying("ship")){
				SFX.instance.PlaySound("ship", true, transform.position);
			}
			updatedelay=Time.time + (0.1f);
		}
		
		for(int i=0;i<Crew.size;i++){
			if(Crew[i]!=null){ 
				// A member's Update result marks it as hovered. Only the first true result in a
				// step counts toward overlaystatus.
				bool cc = Crew[i].Update();	
				Crew[i].UpdateStatusEffects(Time.deltaTime);
				
				if(!overlaystatus){
					overlaystatus = cc;
					if(Crew[i] != null){
						// Because && binds tighter than ||, there are two cases. When nothing is
						// selected, the first player-side, non-animal pirate of group 10 is
						// selected automatically. Otherwise a hovered pirate of that kind is
						// selected while the right mouse button is held. Both slide the character
						// sheet in.
						if(Crew[i].STATS.TEAM==0 && Crew[i].STATS.ANIMAL==0 && Crew[i].STATS.GROUP==10 && Engine.instance.selected_pirate == -1 || (Engine.instance.selected_pirate != i && cc && Input.GetMouseButton(1) && Engine.instance.selected_pirate != i && Crew[i].STATS.TEAM==0 && Crew[i].STATS.ANIMAL == 0 && Engine.instance.OurShipDATA.Crew[i].STATS.GROUP==10)) {
							Debug.Log("CharSheet tween activated");			
							Engine.instance.CharSheet.GetComponent<TweenPosition>().Reset();
							Engine.instance.CharSheet.GetComponent<TweenPosition>().enabled=true;
							Engine.instance.CharSheet.GetComponent<TweenPosition>().Play(true);
							Engine.instance.selected_pirate = i;
						}
					}
				}
				// Animals never grapple; everyone else gets both the start-of-hook check and the
				// climb step.
				if(Crew[i]!=null){
					if(Crew[i].STATS.ANIMAL==0){
						CanHookFromShip(i);
						ProcessHook(Crew[i]);
					}
				}
			}
		}
		if(!overlaystatus){
			Engine.instance.CharOverlay.enabled=false;
			Engine.instance.CharOverlay.transform.position = new Vector3(1000f, 1000f, 1000f);
			Engine.instance.CharOverlay2.enabled = false;
			Engine.instance.CharOverlay2.transform.position = new Vector3(1000f, 1000f, 1000f);
		}			
		// While a valid pirate is selected and no menu is open, the card is refreshed every step.
		// Otherwise the life bar is zeroed and the sheet slides out.
		if(Engine.instance.selected_pirate!=-1 && !Simulation.instance.menu){
			if(Engine.instance.selected_pirate<Crew.size){
				ShowFullCharCard(Engine.instance.selected_pirate);
			}
		}  else {
			CharSheet _temp1 = Engine.instance.CharSheet.GetComponent<CharSheet>();
			_temp1.STAT_SPRITE_LIFE.transform.localScale = new Vector3(0, _temp1.Morale.transform.localScale.y, _temp1.Morale.transform.localScale.z);
			_temp1.STAT_TEXT_LIFE.text="0";
			Engine.instance.CharSheet.GetComponent<TweenPosition>().Play(false);	
		}
		
		STATE.instance.PanCamera(false);
		
		// Emblems queued by KillPirate are destroyed after the crew loop, then the queue is
		// cleared.
		foreach(GameObject emblem in DestroyEmblems){
			Destroy(emblem);
		}
		DestroyEmblems.Clear();

		if (refreshPositionsInterval.Tick(Time.deltaTime))
		{
			RefreshCachedPositionsNow = true;
		}
	}
	
	/// <summary>
	/// GrappleToIsland holds a deadline time. While it is non-zero and still in the future, the
	/// pirate fires a hook once it is within 0.5 of its current location's edge, aiming at the
	/// target location's edge, and the deadline is cleared.
	/// </summary>
	private void CanHookFromShip(int i){
		
		Pirate pi = Crew[i];
		
		if(pi == null || pi.prefab == null){
			return;
		}

		//----------------------------------
		//     Grapple from our ship
		//----------------------------------
		if(pi.GrappleToIsland!=0 && pi.GrappleToIsland > Time.time){
			Vector3 SourceLocationEdgePosition = Engine.instance.GetLocationEdgePosition(pi.CurrentLocation, true);
			Vector3 TargetLocationEdgePosition = Engine.instance.GetLocationEdgePosition(pi.GrappleTargetLocation, false);
			
			// A zero edge means that location has no usable edge, so no hook is fired this step.
			if(SourceLocationEdgePosition == Vector3.zero || TargetLocationEdgePosition == Vector3.zero){
				return;
			}
			
			if(pi.IsWithinRange(SourceLocationEdgePosition, 0.5f)){
				Engine.instance.OurShipDATA.ShootHookAndGo(i, TargetLocationEdgePosition);
				pi.GrappleToIsland=0;
			}
		}
	}
	
	/// <summary>
	/// Fills the character sheet for Crew[ind]. Every bar is 4 units wide when full. Life and level
	/// bars ease 10% of the way toward their target each call, so they animate over several steps.
	/// </summary>
	internal void ShowFullCharCard(int ind){
		CharSheet _temp1 = Engine.instance.CharSheet.GetComponent<CharSheet>();
		Pirate pir = Crew[ind];
		// Morale above its maximum is clamped here.
		if(pir.STATS.MORALE_MAX<pir.STATS.MORALE){pir.STATS.MORALE=pir.STATS.MORALE_MAX;}
		
		_temp1.Hunger.transform.localScale = new Vector3(pir.STATS.HUNGER/pir.STATS.HUNGER_MAX*4f ,_temp1.Hunger.transform.localScale.y, _temp1.Hunger.transform.localScale.z);
		_temp1.Morale.transform.localScale = new Vector3(pir.STATS.MORALE/pir.STATS.MORALE_MAX*4f ,_temp1.Morale.transform.localScale.y, _temp1.Morale.transform.localScale.z);

		// Level bar target is XP / (BASE_XP + AGE*500) * 4. For example, AGE 2 with 1000 XP
		// against 2000 gives a width of 2.
		float nxl = (pir.STATS.BASE_XP + pir.STATS.AGE*500);
		_temp1.STAT_SPRITE_LEVEL.transform.localScale = new Vector3(Mathf.Lerp(_temp1.STAT_SPRITE_LEVEL.transform.localScale.x, pir.STATS.XP/nxl*4f, 0.1f),_temp1.Morale.transform.localScale.y, _temp1.Morale.transform.localScale.z);
		_temp1.STAT_TEXT_LEVEL.text=pir.STATS.AGE+"";
		
		// Salary is drawn against a fixed 1000, and each stat bar against
		// Engine.instance.max_skillpoints.
		_temp1.STAT_SPRITE_SALARY.transform.localScale = new Vector3(pir.STATS.SALARY/1000f*4f, _temp1.Morale.transform.localScale.y, _temp1.Morale.transform.localScale.z);
		_temp1.STAT_TEXT_SALARY.text=pir.STATS.SALARY+"";
		
		_temp1.STAT_SPRITE_STR.transform.localScale = new Vector3(pir.STATS.ACTUAL_STR/Engine.instance.max_skillpoints*4f, _temp1.Morale.transform.localScale.y, _temp1.Morale.transform.localScale.z);
		_temp1.STAT_TEXT_STR.text=pir.STATS.STR_DISPLAY_STRING;
		
		_temp1.STAT_SPRITE_VIT.transform.localScale = new Vector3(pir.STATS.ACTUAL_VIT/Engine.instance.max_skillpoints*4f, _temp1.Morale.transform.localScale.y, _temp1.Morale.transform.localScale.z);
		_temp1.STAT_TEXT_VIT.text=pir.STATS.VIT_DISPLAY_STRING;
		
		_temp1.STAT_SPRITE_INT.transform.localScale = new Vector3(pir.STATS.ACTUAL_INT/Engine.instance.max_skillpoints*4f, _temp1.Morale.transform.localScale.y, _temp1.Morale.transform.localScale.z);
		_temp1.STAT_TEXT_INT.text=pir.STATS.INT_DISPLAY_STRING;
		
		_temp1.STAT_SPRITE_AGI.transform.localScale = new Vector3(pir.STATS.ACTUAL_AGI/Engine.instance.max_skillpoints*4f, _temp1.Morale.transform.localScale.y, _temp1.Morale.transform.localScale.z);
		_temp1.STAT_TEXT_AGI.text=pir.STATS.AGI_DISPLAY_STRING;
		
		_temp1.STAT_SPRITE_DEX.transform.localScale = new Vector3(pir.STATS.ACTUAL_DEX/Engine.instance.max_skillpoints*4f, _temp1.Morale.transform.localScale.y, _temp1.Morale.transform.localScale.z);
		_temp1.STAT_TEXT_DEX.text=pir.STATS.DEX_DISPLAY_STRING;
		
		_temp1.STAT_SPRITE_LUCK.transform.localScale = new Vector3(pir.STATS.ACTUAL_LUCK/Engine.instance.max_skillpoints*4f, _temp1.Morale.transform.localScale.y, _temp1.Morale.transform.localScale.z);
		_temp1.STAT_TEXT_LUCK.text=pir.STATS.LUCK_DISPLAY_STRING;
		
		_temp1.STAT_SPRITE_LIFE.transform.localScale = new Vector3(Mathf.Lerp(_temp1.STAT_SPRITE_LIFE.transform.localScale.x, pir.STATS.LIFE/pir.STATS.LIFE_MAX*4f, 0.1f), _temp1.Morale.transform.localScale.y, _temp1.Morale.transform.localScale.z);
		_temp1.STAT_TEXT_LIFE.text=((int)pir.STATS.LIFE).ToString();
		
		// Morale and hunger are shown as whole percentages of their maximum, truncated by the int
		// cast.
		_temp1.STAT_TEXT_MORALE.text=((int)(pir.STATS.MORALE/pir.STATS.MORALE_MAX*100)).ToString()+"%";
		_temp1.STAT_TEXT_HUNGER.text=((int)(pir.STATS.HUNGER/pir.STATS.HUNGER_MAX*100)).ToString()+"%";
		// EQUIP1 is used without a -1 check, while EQUIP2 shows "-" when empty.
		_temp1.Equip1.text=Language.GetTranslation(Engine.instance.Equips.ITEMS[pir.STATS.EQUIP1].WEAPON_NAME);
		if(pir.STATS.EQUIP2==-1){
			_temp1.Equip2.text="-";
		} else {
			_temp1.Equip2.text=Language.GetTranslation(Engine.instance.Equips.ITEMS[pir.STATS.EQUIP2].WEAPON_NAME);
		}
		
		_temp1.Equip3.text=pir.STATS.ABILITY1;
		_temp1.Equip4.text=pir.STATS.ABILITY2;
		_temp1.Nimi.text=pir.name;
		_temp1.AgeSalary.text="[FFffff]"+pir.STATS.KILLS+"[-] KILLS";
	
		// All command slots are first reset to "-" with a parent named "null". Slot 0 is always
		// Grapple, and slots 1 and 2 depend on the group. Each slot's parent object name is set
		// alongside its text.
		foreach(UILabel lbl in UICommands.instance.Commands){
			lbl.text="-";
			lbl.transform.parent.name="null";
		}
		
		UICommands.instance.Commands[0].text="Grapple";
		UICommands.instance.Commands[0].transform.parent.name="grapple";
		
		if(pir.STATS.GROUP==8){
			UICommands.instance.Commands[1].text="Sail";
			UICommands.instance.Commands[1].transform.parent.name="sail";
			UICommands.instance.Commands[2].text="Speech";
			UICommands.instance.Commands[2].transform.parent.name="speech";
		}	
		if(pir.STATS.GROUP==7){
			UICommands.instance.Commands[1].text="Cannon Handling";
			UICommands.instance.Commands[1].transform.parent.name="cannons";
			UICommands.instance.Commands[2].text="Speech";
			UICommands.instance.Commands[2].transform.parent.name="speech";
		}
		if(pir.STATS.GROUP==2){
			UICommands.instance.Commands[1].text="Protect";
			UICommands.instance.Commands[1].transform.parent.name="protect";
			UICommands.instance.Commands[2].text="Open Chest";
			UICommands.instance.Commands[2].transform.parent.name="chest";
		}
		if(pir.STATS.GROUP==3){
			UICommands.instance.Commands[1].text="Cook";
			UICommands.instance.Commands[1].transform.parent.name="cook";
			UICommands.instance.Commands[2].text="First Aid";
			UICommands.instance.Commands[2].transform.parent.name="first_aid";
		}
		if(pir.STATS.GROUP==5){
			UICommands.instance.Commands[1].text="Fish";
			UICommands.instance.Commands[1].transform.parent.name="fish";
			UICommands.instance.Commands[2].text="Tame Animal";
			UICommands.instance.Commands[2].transform.parent.name="tame";
		}				
		if(pir.STATS.GROUP==4){
			UICommands.instance.Commands[1].text="Repair";
			UICommands.instance.Commands[1].transform.parent.name="repair";
			UICommands.instance.Commands[2].text="First Aid";
			UICommands.instance.Commands[2].transform.parent.name="first_aid";
		}
		if(pir.STATS.GROUP==5){
			UICommands.instance.Commands[1].text="Fish";
			UICommands.instance.Commands[1].transform.parent.name="fish";
			UICommands.instance.Commands[2].text="Tame Animal";
			UICommands.instance.Commands[2].transform.parent.name="tame";
		}	
		if(pir.STATS.GROUP==6){
			UICommands.instance.Commands[1].text="Mop";
			UICommands.instance.Commands[1].transform.parent.name="mop";
		}
	}
	
	/// <summary>
	/// Creates a cannon object from Engine.instance.Cannons[index]. Index 4 is placed directly at
	/// the target and detonates at once. Other indexes with a target are thrown along a trajectory
	/// with lob 0.55 and returned. Without a target they explode where they are, damage the hull,
	/// are destroyed, and null is returned.
	/// </summary>
	internal GameObject SpawnCannon(Vector3 fire_location, Vector3 target_location, bool effect, int index, float _time){
		if(effect){
			Engine.instance.ShakeMainCamera(new Vector3(0.8f, 0, 0));
			Engine.instance.OtherEffect(fire_location + new Vector3(0, 0, 1), 9);
		}
		GameObject cannon = (GameObject)Instantiate(Engine.instance.Cannons[index]);
		cannon.transform.position=fire_location;
		if(index==4){
			cannon.transform.position=target_location;
			target_location=Vector3.zero;
		}
		if(target_location!=Vector3.zero){
			// The collider is switched on unless the flight time is exactly 4.5.
			if(_time!=4.5f && cannon.collider != null){cannon.collider.enabled=true;}
			cannon.rigidbody.AddForce( GetTrajectoryVelocity(fire_location, target_location, 0.55f, Physics.gravity, _time) );
			Debug.Log("Should display cannon target effect now");
			Engine.instance.OtherEffect(target_location, 66);
			return cannon;
		} else {
			// Immediate blasts use range 2 with damage 5 for index 4 or 10 otherwise, different
			// effects, a strong camera shake and an explosion sound.
			if(index==4){
				DamageHull(cannon, 2f, 5);
				Engine.instance.OtherEffect(cannon.transform.position, 59);
				Engine.instance.OtherEffect(cannon.transform.position, 2);
				Engine.instance.ShakeMainCamera(new Vector3(1.5f, 0, 0));
				SFX.instance.PlaySound2("explosion", false, Vector3.zero, Random.Range(0.8f, 1.4f));
			} else {			
				DamageHull(cannon, 2f, 10);
				Engine.instance.OtherEffect(cannon.transform.position, 27);
				Engine.instance.OtherEffect(cannon.transform.position, 2);
				Engine.instance.ShakeMainCamera(new Vector3(1.5f, 0, 0));
				SFX.instance.PlaySound2("explosion", false, Vector3.zero, Random.Range(0.8f, 1.4f));
			}
			Destroy(cannon);
		}
		return null;
	}
	/// <summary>
	/// Fires a thrown-weapon projectile from Cannons[2]. Its name packs weapon name, damage,
	/// knockback and team separated by underscores, so the hit data travels with the object.
	/// </summary>
	internal void SpawnProjectile(int _team, string _name, bool rotate, int dmg, int knok, Vector3 fire_location, Vector3 target_location, Material ma, float a, float b){
		GameObject projectile = (GameObject)Instantiate(Engine.instance.Cannons[2]);
		projectile.name = _name + "_" + dmg +  "_" + knok + "_" + _team;
		if(rotate){projectile.GetComponent<ProjectileCollider>().rotate=true;}
		projectile.transform.position=fire_location;
		// The material is cloned so the projectile's texture can differ from the thrower's weapon
		// material.
		projectile.transform.GetChild(0).renderer.material = (Material)Instantiate(ma);
		// The aim point is 0.9 below the target, and a and b are the lob and flight time passed to
		// GetTrajectoryVelocity.
		projectile.rigidbody.AddForce(GetTrajectoryVelocity(fire_location, target_location + new Vector3(0, -0.9f, 0), a, Physics.gravity, b));
	}
	
	/// <summary>
	/// Places a new pirate on the ship's leftmost deck point, 0.5 above the hit. Z is -2 plus 0.001
	/// per pirate already aboard.
	/// </summary>
	void Spawn(GameObject ob, int piratesalreadyonboard){			
		RaycastHit hit;
		Vector3 left = Vector3.zero;
		Vector3 right = Vector3.zero;

		
		// Rays start 70 above the ship at offsets from +50 down to -49 and cast 100 down, hitting
		// any layer. The last hit wins, so left ends as the leftmost surface found.
		for (int i = -50; i < 50; i++) {				
			if (Physics.Raycast (base.transform.position+ new Vector3(-i,70,0), -Vector3.up, out hit, 100f)) {
				left = hit.point;
			}
		}
				
		for (int i = -50; i < 50; i++) {				
			if (Physics.Raycast (base.transform.position+ new Vector3(i,70,0), -Vector3.up, out hit, 100f)) {
				right = hit.point;				
			}
		}

		float rx = left.x;

		if (Physics.Raycast (new Vector3(rx, base.transform.position.y+70, base.transform.position.z), -Vector3.up, out hit, 100f)) {						
			ob.transform.position = new Vector3(rx, hit.point.y+0.5f, -2f+(piratesalreadyonboard/1000f));
		}					
	}

	/// <summary>
	/// When true, ShipCenter and IslandCenter use edges cached by RefreshCachedPositions instead of
	/// casting up to 400 rays per call.
	/// </summary>
	public bool UsePositionCaching = true;
	/// <summary>
	/// Set by the 5 s timer in FixedUpdate, and consumed and cleared by RefreshCachedPositions.
	/// </summary>
	public bool RefreshCachedPositionsNow;
	public void RefreshCachedPositions() {
		if (RefreshCachedPositionsNow)
		{
			if (Engine.instance.UseTestingDebugLogs)
			{
				Debug.LogWarning("ShipData.cs -> RefreshCachedPositions()");
			}
			RefreshShipCachedPositions();
			RefreshIslandCachedPositions();

			RefreshCachedPositionsNow = false;
		}
	}

	/// <summary>
	/// Finds the ship's left and right deck edges with 200 downward rays each, limited to Block and
	/// destroyed layers and to hits whose parent is this ship. The centre is cast at their
	/// midpoint, and a miss stores zero there.
	/// </summary>
	internal void RefreshShipCachedPositions()
	{
		RaycastHit hit;
		Vector3 left = Vector3.zero;
		Vector3 right = Vector3.zero;
		var blockmask = LayerMaskHelper.OnlyIncluding(LayerMask.NameToLayer("Block"), LayerMask.NameToLayer("destroyed"));
		for (int i = -100; i < 100; i++)
		{
			// Offsets run from +100 to -99, so the last hit kept is the leftmost one. The mirrored
			// loop below keeps the rightmost.
			if (Physics.Raycast(base.transform.position + new Vector3(-i, 70, 0), -Vector3.up, out hit, Mathf.Infinity, blockmask) && hit.transform.parent == transform)
			{
				left = hit.point;
			}
		}
		shipLeftEdge = left;

		for (int i = -100; i < 100; i++)
		{
			if (Physics.Raycast(base.transform.position + new Vector3(i, 70, 0), -Vector3.up, out hit, Mathf.Infinity, blockmask) && hit.transform.parent == transform)
			{
				right = hit.point;
			}
		}
		shipRightEdge = right;

		float rx = Mathf.Lerp(left.x, right.x, 0.5f);

		// The centre point is 0.5 above the deck with z fixed at -2, the plane pirates walk on.
		if (Physics.Raycast(new Vector3(rx, base.transform.position.y + 70, base.transform.position.z), -Vector3.up, out hit, Mathf.Infinity, blockmask))
		{
			shipCenter = new Vector3(rx, hit.point.y + 0.5f, -2f);
		}
		else
		{
			shipCenter = Vector3.zero;
		}
	}

	private Vector3 islandCenter;
	private Vector3 islandLeftEdge;
	private Vector3 islandRightEdge;

	/// <summary>
	/// Island counterpart, casting from the IslandGenerator's position against VillageBlock and
	/// destroyed layers with rays 100 long. The right scan reaches 249 units out, the left only 50.
	/// </summary>
	private void RefreshIslandCachedPositions()
	{
		var mask = LayerMaskHelper.OnlyIncluding(LayerMask.NameToLayer("VillageBlock"), LayerMask.NameToLayer("destroyed"));

		RaycastHit hit;
		Vector3 left = Vector3.zero;
		Vector3 right = Vector3.zero;

		for (int i = -50; i < 50; i++)
		{
			if (Physics.Raycast(IslandGenerator.instance.transform.position + new Vector3(-i, 70, 0), -Vector3.up, out hit, 100f, mask))
			{
				left = hit.point;
			}
		}
		islandLeftEdge = left;

		for (int i = -50; i < 250; i++)
		{
			if (Physics.Raycast(IslandGenerator.instance.transform.position + new Vector3(i, 70, 0), -Vector3.up, out hit, 100f, mask))
			{
				right = hit.point;
			}
		}
		islandRightEdge = right;

		float rx = Mathf.Lerp(left.x, right.x, 0.5f);

		if (Physics.Raycast(new Vector3(rx, IslandGenerator.instance.transform.position.y + 70, IslandGenerator.instance.transform.position.z), -Vector3.up, out hit, 100f, mask))
		{
			islandCenter = new Vector3(rx, hit.point.y + 0.5f, -2f);
		}
		else
		{
			islandCenter = Vector3.zero;
		}
	}

	internal Vector3 ShipCenter()
	{
		return ShipCenter(0.5f);
	}

	/// <summary>
	/// rr is the fraction from left edge (0) to right edge (1). With edges at x -10 and 10, rr 0.3
	/// gives x -4, then a downward ray finds the deck height there. Vector3.zero means no point was
	/// found, and callers must treat it that way.
	/// </summary>
	internal Vector3 ShipCenter(float rr)
	{
		if (UsePositionCaching)
		{
			if (RefreshCachedPositionsNow)
			{
				RefreshCachedPositions();
			}
			// No cached centre means no deck was found at the last refresh, so zero comes back
			// without casting.
			if (shipCenter == Vector3.zero)
			{
				return shipCenter;
			}

			RaycastHit hit;
			var left = shipLeftEdge;
			var right = shipRightEdge;
			// This final ray also accepts VillageBlock, unlike the ray used for caching.
			var blockmask = LayerMaskHelper.OnlyIncluding(LayerMask.NameToLayer("Block"), LayerMask.NameToLayer("destroyed"), LayerMask.NameToLayer("VillageBlock"));

			float rx = Mathf.Lerp(left.x, right.x, rr);

			if (Physics.Raycast(new Vector3(rx, base.transform.position.y + 70, base.transform.position.z), -Vector3.up, out hit, Mathf.Infinity, blockmask))
			{
				return new Vector3(rx, hit.point.y + 0.5f, -2f);
			}

			return Vector3.zero;
		}
		else
			return ShipCenterUncached(rr);

	}

	/// <summary>
	/// Same scan as the cache builder but with Engine.instance.blocklayermask and no check that the
	/// hit belongs to this ship.
	/// </summary>
	private Vector3 ShipCenterUncached(float rr)
	{
		RaycastHit hit;
		Vector3 left = Vector3.zero;
		Vector3 right = Vector3.zero;
		
		for (int i = -100; i < 100; i++)
		{
			if (Physics.Raycast(base.transform.position + new Vector3(-i, 70, 0), -Vector3.up, out hit, Mathf.Infinity, (int)Engine.instance.blocklayermask))
			{
				left = hit.point;
			}
		}

		for (int i = -100; i < 100; i++)
		{
			if (Physics.Raycast(base.transform.position + new Vector3(i, 70, 0), -Vector3.up, out hit, Mathf.Infinity, (int)Engine.instance.blocklayermask))
			{
				right = hit.point;
			}
		}

		float rx = Mathf.Lerp(left.x, right.x, rr);

		if (Physics.Raycast(new Vector3(rx, base.transform.position.y + 70, base.transform.position.z), -Vector3.up, out hit, Mathf.Infinity, (int)Engine.instance.blocklayermask))
		{
			return new Vector3(rx, hit.point.y + 0.5f, -2f);
		}

		return Vector3.zero;
	}
	
	/// <summary>
	/// Fraction 1, the point on the deck above the right edge.
	/// </summary>
	internal Vector3 ShipEnd(){
		return ShipCenter(1f);
	}
	
	/// <summary>
	/// Returns false only when A* finds a nearest node for both points and no path links them. If
	/// either lookup has no node, it reports true.
	/// </summary>
	public bool CanTravelTo(Vector3 pos, Vector3 po2){
		Pathfinding.NNInfo info10 = AstarPath.active.GetNearest(po2, Pathfinding.NNConstraint.Default);
		Pathfinding.NNInfo info11 = AstarPath.active.GetNearest(pos, Pathfinding.NNConstraint.Default);
		if(info11.node!=null && info10.node!=null)
		if(!Pathfinding.PathUtilities.IsPathPossible(info10.node, info11.node)){
			return false;
		}
		return true;
	}
	
	public bool WalkableNode(Vector3 pos){
		
		if(!AstarPath.active.GetNearest(pos).node.walkable){ return false; }
		
		return true;
	}
	
	/// <summary>
	/// Default fraction 0.1, just in from the island's left edge.
	/// </summary>
	internal Vector3 IslandCenter(){
		return IslandCenter(0.1f);
	}

	/// <summary>
	/// Same pattern as ShipCenter(float), but between the cached island edges, with a 100-long ray
	/// from the IslandGenerator's height.
	/// </summary>
	internal Vector3 IslandCenter(float r) {
		if (UsePositionCaching) {
			if (RefreshCachedPositionsNow) {
				RefreshCachedPositions();
			}
			if (islandCenter == Vector3.zero)
			{
				return islandCenter;
			}

			RaycastHit hit;
			var left = islandLeftEdge;
			var right = islandRightEdge;
			var mask = LayerMaskHelper.OnlyIncluding(LayerMask.NameToLayer("VillageBlock"), LayerMask.NameToLayer("destroyed"));

			float rx2 = Mathf.Lerp(left.x, right.x, r);

			if (Physics.Raycast(new Vector3(rx2, IslandGenerator.instance.transform.position.y + 70, IslandGenerator.instance.transform.position.z), -Vector3.up, out hit, 100f, mask))
			{
				return new Vector3(rx2, hit.point.y + 0.5f, -2f);
			}

			return Vector3.zero;
			 
		} else
			return IslandCenterUncached(r);
	}

	private Vector3 IslandCenterUncached(float cr){
		RaycastHit hit;
		Vector3 left = Vector3.zero;
		Vector3 right = Vector3.zero;

		for (int i = -50; i < 50; i++) {
			if (Physics.Raycast (IslandGenerator.instance.transform.position+ new Vector3(-i,70,0), -Vector3.up, out hit, 100f, (int)Engine.instance.villagelayermask)) {
				left = hit.point;
			}
		}
		
		for (int i = -50; i < 250; i++) {						
			if (Physics.Raycast (IslandGenerator.instance.transform.position+ new Vector3(i,70,0), -Vector3.up, out hit, 100f, (int)Engine.instance.villagelayermask)) {
				right = hit.point;
			}
		}		
		float rx = Mathf.Lerp(left.x, right.x,cr);
		if (Physics.Raycast (new Vector3(rx, IslandGenerator.instance.transform.position.y+70, IslandGenerator.instance.transform.position.z), -Vector3.up, out hit, 100f, (int)Engine.instance.villagelayermask)) {
			return new Vector3(rx, hit.point.y+0.5f, -2f);
		}
			
		return Vector3.zero;
	}
	
	
	/// <summary>
	/// Fraction along the island from its leftmost to its rightmost VillageBlock child. The
	/// fraction is clamped to 0 to 1 and the whole position, y and z included, is interpolated
	/// between the two block centres.
	/// </summary>
	internal Vector3 GetPositionOnIsland(float prcFromLeftEdge){
		if (IslandGenerator.instance.HasIsland){
			Transform left_block = null;
			Transform right_block = null;
			foreach (Transform block in IslandGenerator.instance.transform) {
				if(block.gameObject.layer == LayerMask.NameToLayer("VillageBlock")){
					if(left_block==null){
						left_block = block;
					} else {
						if(block.position.x<left_block.position.x){
							left_block = block;
						}
					}
					if(right_block==null){
						right_block = block;
					} else {
						if(block.position.x>right_block.position.x){
							right_block = block;
						}
					}
				}
			}
			if(left_block!=null && right_block!=null){
				var loc = Vector3.Lerp( left_block.position, right_block.position, Mathf.Clamp(prcFromLeftEdge,0,1) );
				return loc;
			}
		} else if (IslandGenerator.instance.HasEnemyShip)
		{
			// Facing an enemy ship, only fractions below 0.05 are supported and return its left
			// edge block. Other fractions log and return zero.
			if (prcFromLeftEdge < .05f)
			{
				return GridGraphManager.instance.EnemyShipLeftEdgeBlockTransform.position;
			}
			Debug.Log("GetPositionOnIsland(): Only enemy ship left edge block position implemented!");
		}
		return Vector3.zero;
	}
	
	
	
	
	/// <summary>
	/// Index of the RangedWeapons entry whose TAG equals the item's WEAPON_NAME. When none matches
	/// it returns 0, the first template.
	/// </summary>
	public int WeaponRangedID(int eq){
		for(int i=0;i<Engine.instance.Equips.RangedWeapons.Count;i++){
			if(Engine.instance.Equips.ITEMS[eq].WEAPON_NAME==Engine.instance.Equips.RangedWeapons[i].TAG){
				return i;
			}
		}
		return 0;
	}
	/// <summary>
	/// Melee counterpart of WeaponRangedID, also returning 0 when no name matches.
	/// </summary>
	public int WeaponID(int eq){
		for(int i=0;i<Engine.instance.Equips.Weapons.Count;i++){
			if(Engine.instance.Equips.ITEMS[eq].WEAPON_NAME==Engine.instance.Equips.Weapons[i].TAG){
				return i;
			}
		}
		return 0;
	}

	/// <summary>
	/// Manages a pirate's ultimate. A running one ends when no enemy remains or its hit counter
	/// passes its limit. A new one starts only when the cooldown is over and life is down to a
	/// third. The first ability at level 99 becomes the ultimate, with a 60 s cooldown.
	/// </summary>
	public void ActivateUltimate(Pirate pi){
		// Limits per ultimate: QUADRO STRIKE, GUN FRENZY and FALCON DANCE end after 4 counted
		// uses, 20 STRIKES after 20, SHADOW CLOAK after 5, and the others after 1.
		if(SIM_LOGIC.AnyEnemy(pi)==false ||
		   (pi.ultimate_name=="QUADRO STRIKE" && pi.ultimate>3) ||
		   pi.ultimate_name=="DASH ATTACK" && pi.ultimate>0 ||
		   pi.ultimate_name=="20 STRIKES" && pi.ultimate>19 ||
		   pi.ultimate_name=="GUN FRENZY" && pi.ultimate>3 || 
		   pi.ultimate_name=="BOAR STRIKE" && pi.ultimate>0 ||
		   pi.ultimate_name=="ACE" && pi.ultimate>0 ||
		   pi.ultimate_name=="FALCON DANCE" && pi.ultimate>3 ||
		   pi.ultimate_name=="SHADOW CLOAK" && pi.ultimate>4){
			pi.ultimate_name=string.Empty;
			pi.ultimate=0;
		}
		if(pi.ultimate_delay>Time.time && pi.ultimate_delay!=0){return;}
		// For example, with LIFE_MAX 90 activation needs LIFE at 30 or less.
		if(pi.STATS.LIFE_MAX/3f<pi.STATS.LIFE){return;}
		
		for(int i=0;i<pi.STATS.ABILITIES_LV.Count;i++){
			if(pi.STATS.ABILITIES_LV[i]==99){
				string ability = pi.STATS.ABILITIES[i];
				Engine.instance.OtherEffect(pi.prefab.transform.position + new Vector3(0, -0.35f, 0), 51);
				SFX.instance.PlaySound2("ultimate", false, Vector3.zero, Random.Range(1.7f, 3f));
				pi.ultimate_name=ability;
				pi.ultimate_delay=Time.time + 60f;
				// Passive 97 halves the cooldown to 30 s.
				if(pi.STATS.PassiveID()==97){
					pi.ultimate_delay=Time.time + 30f;
				}
				pi.ultimate=0;
				// ACE is spent at once as a 50% heal.
				if(ability=="ACE"){
					ability=string.Empty;
					pi.STATS.AddLifePrc(0.5f);
				}				
				break;
			}
		}
	}
	/// <summary>
	/// Spawns amount team 2 pirates of template index at the crew's average level, scattered ±1 in
	/// x around the deck centre and 1 above it. They are parented to this ship, with z stepped by
	/// the crew count as in Spawn.
	/// </summary>
	public void AssaultUndersea(int index, int amount){
		Vector3 ssc = this.ShipCenter(0.5f);
		for(int k = 0;k<amount;k++){
			float zz = -2f + Engine.instance.OurShipDATA.Crew.size/1000f;
			Vector3 pos = new Vector3(ssc.x + UnityEngine.Random.Range(-1f, 1f), ssc.y + 1, zz);
			Pirate p = Engine.instance.OurShipDATA.AddCrew(Engine.instance.Pirates[index].NAME, index, 2, pos, true, Engine.instance.OurShipDATA.SIM_LOGIC.OurAvgLevels());					
			p.prefab.transform.parent=transform;
			Engine.instance.OtherEffect(p.prefab.transform.position + new Vector3(0, 0, -1), 54);
		}			
	}
	
	/// <summary>
	/// Gives weapon XP to the player side only, for the weapon in hand. Below its template's max
	/// rank, a call adds gain until xp exceeds upgradelevel*100. The next call then resets xp,
	/// raises the level and sets DAMAGE to base + 4% of base per level, dropping that call's gain.
	/// For example, base 20 at level 3 gives 22.4.
	/// </summary>
	public void WeaponXP(Pirate attacker, float gain){
		int equip = 0;
		if(attacker.STATS.TEAM!=0){return;}
		if(!attacker.STATS.Ranged){
			equip = attacker.STATS.EQUIP1;
			for(int k=0;k<Engine.instance.Equips.Weapons.Count;k++){
				if(Engine.instance.Equips.ITEMS[equip].WEAPON_NAME==Engine.instance.Equips.Weapons[k].TAG){
					if(Engine.instance.Equips.ITEMS[equip].upgradelevel<Engine.instance.Equips.Weapons[k].max_rank)
					{
						if(Engine.instance.Equips.ITEMS[equip].xp>Engine.instance.Equips.ITEMS[equip].upgradelevel*100){
							Engine.instance.Equips.ITEMS[equip].xp=0;
							NGUITools.PlaySound(UICommands.instance.upgrade_clip, 0.1f * PlayerPrefs.GetFloat("options_sfx"), Random.Range(0.5f, 0.9f));
							Engine.instance.Equips.ITEMS[equip].upgradelevel+=1;
							Engine.instance.Equips.ITEMS[equip].DAMAGE=Engine.instance.Equips.Weapons[k].DAMAGE+(Engine.instance.Equips.Weapons[k].DAMAGE/100f)*(Engine.instance.Equips.ITEMS[equip].upgradelevel*4);
							Engine.instance.OtherEffect(attacker.prefab.transform.position + new Vector3(0, 0, -1), 77);
							Simulation.instance.AddAccuire(attacker.name+"/"+Engine.instance.Equips.Weapons[k].TAG+" is now Lv." + Engine.instance.Equips.ITEMS[equip].upgradelevel);
						} else {
							Engine.instance.Equips.ITEMS[equip].xp+=gain;
						}
					}
					break;
				}
			}
		} else {
			equip = attacker.STATS.EQUIP2;
			for(int k=0;k<Engine.instance.Equips.RangedWeapons.Count;k++){
				if(Engine.instance.Equips.ITEMS[equip].WEAPON_NAME==Engine.instance.Equips.RangedWeapons[k].TAG){
					if(Engine.instance.Equips.ITEMS[equip].upgradelevel<Engine.instance.Equips.RangedWeapons[k].max_rank)
					{
						if(Engine.instance.Equips.ITEMS[equip].xp>Engine.instance.Equips.ITEMS[equip].upgradelevel*100){
							Engine.instance.Equips.ITEMS[equip].xp=0;
							NGUITools.PlaySound(UICommands.instance.upgrade_clip, 0.1f * PlayerPrefs.GetFloat("options_sfx"), Random.Range(0.5f, 0.9f));
							Engine.instance.Equips.ITEMS[equip].upgradelevel+=1;
							Engine.instance.Equips.ITEMS[equip].DAMAGE=Engine.instance.Equips.RangedWeapons[k].DAMAGE+(Engine.instance.Equips.RangedWeapons[k].DAMAGE/100f)*(Engine.instance.Equips.ITEMS[equip].upgradelevel*4);
							Engine.instance.OtherEffect(attacker.prefab.transform.position + new Vector3(0, 0, -1), 77);
							Simulation.instance.AddAccuire(attacker.name+"/"+Engine.instance.Equips.RangedWeapons[k].TAG+" is now Lv."+Engine.instance.Equips.ITEMS[equip].upgradelevel);
						} else {
							Engine.instance.Equips.ITEMS[equip].xp+=gain;
						}
					}					
					break;
				}
			}			
		}
	}
	
	/// <summary>
	/// Resolves one attack of attacker on victim. Thrown ranged weapons only launch a projectile
	/// carrying the damage and then return. Hitscan ranged and melee attacks roll misses, dodges
	/// and parries, build damage through boosts, skills, passives, ruleset and difficulty, then
	/// subtract it. They end in KillPirate or in knockback and retargeting.
	/// </summary>
	public void TakeDamage(Pirate victim, Pirate attacker){
		

		// Weapon XP is granted before any hit roll, so misses also train the weapon. The amount is
		// 5 per victim level.
		WeaponXP(attacker, victim.STATS.AGE*5);
		
		victim.StickTo=null;
		attacker.StickTo=null;
		// A melee swing shoves every other mobile member within 0.51 in x away from the attacker
		// with an impulse of 3.
		if(!attacker.STATS.Ranged){
			for(int i =0; i < Crew.size; i++){
				if(attacker!=Crew[i]){
					if(Mathf.Abs(attacker.prefab.transform.position.x-Crew[i].prefab.transform.position.x)<0.51f && !Engine.instance.Pirates[Crew[i].prefab_index].immobile){
						if(attacker.prefab.transform.position.x>Crew[i].prefab.transform.position.x){
							Crew[i].prefab.rigidbody.AddForce(new Vector3(-3f, 0, 0), ForceMode.Impulse);
						} else {
							Crew[i].prefab.rigidbody.AddForce(new Vector3(3f, 0, 0), ForceMode.Impulse);
						}
					}
				}
			}
		}
		
		victim.STATS.talk_target = -1;
		attacker.STATS.talk_target = -1;
		
		
		
		if( attacker.STATS.PassiveID() == 38 ){
			attacker.STATS.MORALE+=4f;
		}
		
		int eq_id = -1;
		
		if(attacker.STATS.Ranged){
			eq_id = attacker.STATS.EQUIP2;
		} else {
			eq_id = attacker.STATS.EQUIP1;
		}
		
		// Thrown weapons: damage and knockback are computed now and stored in the projectile,
		// which delivers the hit on its own.
		if(attacker.STATS.Ranged && Engine.instance.Equips.RangedWeapons[WeaponRangedID(attacker.STATS.EQUIP2)].projectiled){ //Ranged Projectile
			attacker.LookAtTarget();
			attacker.MakeWeaponAnimation();
			float nx = attacker.STATS.CalcuateBaseRangedAttackDelay();
			float ALT_DELAY = Time.time + nx;
			int dmg=0;
			// Classic uses item damage plus DEX, and Balanced uses the stats' base ranged damage.
			// Any other ruleset leaves 0.
			if(Engine.CurrentRuleset==Engine.Rulesets.Classic){ // Videogame
				dmg = (int)(Engine.instance.Equips.ITEMS[attacker.STATS.EQUIP2].DAMAGE + attacker.STATS.DEX);
			}
			if(Engine.CurrentRuleset==Engine.Rulesets.Balanced){ // Balanced
				dmg = Mathf.FloorToInt(attacker.STATS.CalculateBaseRangedDamage());
			}
			
			// Knockback is rolled between KNOK/1.1 and KNOK.
			int knok = (int)(Random.Range(Engine.instance.Equips.ITEMS[attacker.STATS.EQUIP2].KNOK/1.1f, Engine.instance.Equips.ITEMS[attacker.STATS.EQUIP2].KNOK)/1f);
			
			//Boosts
			int boost = attacker.STATS.GetBoost("bash", eq_id);
			if(boost>=0){
				Debug.Log("bash");
				knok+=knok*(boost/100);
			}
			boost = attacker.STATS.GetBoost("power", eq_id);
			if(boost>=0){
				dmg+= Mathf.FloorToInt(attacker.STATS.CalculateBaseRangedDamage()*( (float)boost / 100f ) ); 
			}
			// The "death" boost executes. If the victim's life percentage is below the boost
			// value, damage becomes 9999; for example, boost 20 against 15/100 life.
			boost = attacker.STATS.GetBoost("death", eq_id);
			if(boost>=0){
				int hp_prc = Mathf.FloorToInt( victim.STATS.LIFE/victim.STATS.LIFE_MAX * 100);
				if(hp_prc < boost){
					dmg = 9999;
				}
			}
			// "fury" cuts the next ranged delay to 0.1 s.
			boost = attacker.STATS.GetBoost("fury", eq_id);
			if(boost>=0){
				ALT_DELAY = Time.time + 0.1f;
			}
			boost = attacker.STATS.GetBoost("crit", eq_id);
			// Crit when the weapon has a crit boost, when the luck difference beats a 0 to 100
			// roll, or when BabyOil is active, which costs one stack. A crit multiplies by 2 plus
			// 1% per luck point, so 10 damage at luck 30 becomes 23. HAWK EYES then adds 10% per
			// level.
			if(boost>=0 || attacker.STATS.ACTUAL_LUCK - victim.STATS.ACTUAL_LUCK > Random.Range(0, 101) || attacker.HasStatusEffect("BabyOil")){
				if(attacker.HasStatusEffect("BabyOil")){
					SE_BabyOil baby = attacker.GetStatusEffectByName("BabyOil") as SE_BabyOil;
					baby.CurrentStacks--;
				}
				SFX.instance.PlaySound2("critical", false, Vector3.zero, Random.Range(0.8f, 1.2f));
				dmg = (int)(dmg * (2f + 0.01f*attacker.STATS.ACTUAL_LUCK));
				dmg += (int)((attacker.STATS.GetSkillLV("HAWK EYES")*10f/100f) * dmg);
				attacker.STATS.AddSkillXP("HAWK EYES", 50);
			};
			
			
			// The weapon name picks sound, flight time and texture. Substring tests run in this
			// order and the first match wins.
			if(Engine.instance.Equips.ITEMS[attacker.STATS.EQUIP2].WEAPON_NAME.Contains("Tomahawk")){
				SFX.instance.PlaySound2("tomahawk", false, Vector3.zero, Random.Range(0.8f, 1.2f));
				SpawnProjectile(attacker.STATS.TEAM, Engine.instance.Equips.ITEMS[attacker.STATS.EQUIP2].WEAPON_NAME, true, dmg, knok, attacker.prefab.transform.position, victim.prefab.transform.position, attacker.Weapon.GetComponent<Renderer>().material, 0.54f, 1f);
			} else if(Engine.instance.Equips.ITEMS[attacker.STATS.EQUIP2].WEAPON_NAME.Contains("Spear")){
				SFX.instance.PlaySound2("tomahawk", false, Vector3.zero, Random.Range(1.2f, 1.6f));
				SpawnProjectile(attacker.STATS.TEAM, Engine.instance.Equips.ITEMS[attacker.STATS.EQUIP2].WEAPON_NAME, false, dmg, knok, attacker.prefab.transform.position, victim.prefab.transform.position, attacker.Weapon.GetComponent<Renderer>().material, 0.54f, 1.5f);
			} else if(Engine.instance.Equips.ITEMS[attacker.STATS.EQUIP2].WEAPON_NAME.Contains("Bow")){
				Material mat = (Material)Instantiate(attacker.Weapon.GetComponent<Renderer>().material);
				mat.SetTexture("_MainTex", Engine.instance.Equips.WeaponSkins[79]);
				SFX.instance.PlaySound2("tomahawk", false, Vector3.zero, Random.Range(1.8f, 2.2f));
				SpawnProjectile(attacker.STATS.TEAM, Engine.instance.Equips.ITEMS[attacker.STATS.EQUIP2].WEAPON_NAME, false, dmg, knok, attacker.prefab.transform.position, victim.prefab.transform.position, mat, 0.54f, 1.5f);
			} else if(Engine.instance.Equips.ITEMS[attacker.STATS.EQUIP2].WEAPON_NAME.Contains("Crossbow")){
				Material mat = (Material)Instantiate(attacker.Weapon.GetComponent<Renderer>().material);
				mat.SetTexture("_MainTex", Engine.instance.Equips.WeaponSkins[79]);
				SFX.instance.PlaySound2("tomahawk", false, Vector3.zero, Random.Range(1.8f, 2.2f));
				SpawnProjectile(attacker.STATS.TEAM, Engine.instance.Equips.ITEMS[attacker.STATS.EQUIP2].WEAPON_NAME, false, dmg, knok, attacker.prefab.transform.position, victim.prefab.transform.position, mat, 0.54f, 1.5f);
			} else if(Engine.instance.Equips.ITEMS[attacker.STATS.EQUIP2].WEAPON_NAME.Contains("Shuriken")){
				Material mat = (Material)Instantiate(attacker.Weapon.GetComponent<Renderer>().material);
				mat.SetTexture("_MainTex", Engine.instance.Equips.WeaponSkins[79]);
				SFX.instance.PlaySound2("tomahawk", false, Vector3.zero, Random.Range(2.8f, 3.2f));
				SpawnProjectile(attacker.STATS.TEAM, Engine.instance.Equips.ITEMS[attacker.STATS.EQUIP2].WEAPON_NAME, false, dmg, knok, attacker.prefab.transform.position, victim.prefab.transform.position, mat, 0.54f, 1.5f);
			} else if(Engine.instance.Equips.ITEMS[attacker.STATS.EQUIP2].WEAPON_NAME.Contains("Banarang")){
				Material mat = (Material)Instantiate(attacker.Weapon.GetComponent<Renderer>().material);
				mat.SetTexture("_MainTex", Engine.instance.Equips.WeaponSkins[94]);
				SFX.instance.PlaySound2("tomahawk", false, Vector3.zero, Random.Range(2.8f, 3.2f));
				SpawnProjectile(attacker.STATS.TEAM, Engine.instance.Equips.ITEMS[attacker.STATS.EQUIP2].WEAPON_NAME, false, dmg, knok, attacker.prefab.transform.position, victim.prefab.transform.position, attacker.Weapon.GetComponent<Renderer>().material, 0.54f, 1.5f);
			} else if(Engine.instance.Equips.ITEMS[attacker.STATS.EQUIP2].WEAPON_NAME.Contains("Animal Cage")){
				Material mat = (Material)Instantiate(attacker.Weapon.GetComponent<Renderer>().material);
				mat.SetTexture("_MainTex", Engine.instance.Equips.WeaponSkins[122]);
				SFX.instance.PlaySound2("tomahawk", false, Vector3.zero, Random.Range(2.8f, 3.2f));
				SpawnProjectile(attacker.STATS.TEAM, Engine.instance.Equips.ITEMS[attacker.STATS.EQUIP2].WEAPON_NAME, false, dmg, knok, attacker.prefab.transform.position, victim.prefab.transform.position, attacker.Weapon.GetComponent<Renderer>().material, 0.54f, 1.5f);
				// Caging an animal clears both targets so the fight between them stops.
				if(Engine.instance.Pirates[victim.prefab_index].animal){
					attacker.STATS.TARGET=null;
					victim.STATS.TARGET=null;
				}
			} else if(Engine.instance.Equips.ITEMS[attacker.STATS.EQUIP2].WEAPON_NAME.Contains("Christmas Tart")){
				Material mat = (Material)Instantiate(attacker.Weapon.GetComponent<Renderer>().material);
				mat.SetTexture("_MainTex", Engine.instance.Equips.WeaponSkins[139]);
				SFX.instance.PlaySound2("tomahawk", false, Vector3.zero, Random.Range(2.8f, 3.2f));
				SpawnProjectile(attacker.STATS.TEAM, Engine.instance.Equips.ITEMS[attacker.STATS.EQUIP2].WEAPON_NAME, false, dmg, knok, attacker.prefab.transform.position, victim.prefab.transform.position, attacker.Weapon.GetComponent<Renderer>().material, 0.54f, 1.5f);
			} else if(Engine.instance.Equips.ITEMS[attacker.STATS.EQUIP2].WEAPON_NAME.Contains("Medicine")){
				// Medicine heals instead of harming. It aims at the Captain or Crew member within
				// 8 units (x/y) with the lowest absolute LIFE below its maximum, which may be the
				// thrower. Nothing is thrown when nobody qualifies.
				Pirate most_hurt = null;
				float rng = 8f;
				foreach(Pirate pi in Crew){
					if(pi.STATS.LIFE<pi.STATS.LIFE_MAX){
						if(pi.Team==Pirate.Teams.Captain || pi.Team==Pirate.Teams.Crew){
							float dist = Vector2.Distance( new Vector2(pi.prefab.transform.position.x, pi.prefab.transform.position.y), new Vector2(attacker.prefab.transform.position.x, attacker.prefab.transform.position.y));
							if(dist <= rng){
								if(most_hurt == null){
									most_hurt = pi;
								} else 
								if(most_hurt != null && pi.STATS.LIFE < most_hurt.STATS.LIFE) {
									most_hurt = pi;
								}
							}						
						}						
					}					
				}
				if(most_hurt!=null){
					if(most_hurt == attacker){
						//********* HEAL SELF
						SFX.instance.PlaySound2("tomahawk", false, Vector3.zero, Random.Range(1.6f, 2f));
						SpawnProjectile(attacker.STATS.TEAM, Engine.instance.Equips.ITEMS[attacker.STATS.EQUIP2].WEAPON_NAME, false, dmg, knok, attacker.prefab.transform.position, attacker.prefab.transform.position + new Vector3(0.1f,-1f, 0), attacker.Weapon.GetComponent<Renderer>().material, 0.54f, 2.5f);
					} else {
						//********* HEAL OTHER
						SFX.instance.PlaySound2("tomahawk", false, Vector3.zero, Random.Range(1.6f, 2f));
						SpawnProjectile(attacker.STATS.TEAM, Engine.instance.Equips.ITEMS[attacker.STATS.EQUIP2].WEAPON_NAME, false, dmg, knok, attacker.prefab.transform.position, most_hurt.prefab.transform.position, attacker.Weapon.GetComponent<Renderer>().material, 0.54f, 2.5f);
					}
				}
			}
			
			// The cooldown is set even when no projectile was spawned, and the method returns
			// here.
			attacker.STATS.RangedAttackDelay = ALT_DELAY;
			return;
		}
		
		victim.attackplayership = false;
		attacker.LookAtTarget();
		attacker.MakeWeaponAnimation();
		
		
		//**** COMBAT
		bool success = true;
		// BLIND misses on 21 of 101 rolls unless the attacker has passive 28.
		if(attacker.STATS.GetSkillLV("BLIND")>0 && Random.Range(0,101)<=20 && attacker.STATS.PassiveID()!=28){ // blind - miss
			success=false;
		}
		// Passive 31 evades on 4 of 11 rolls, and COMBAT EVASION adds 2% per level.
		if((victim.STATS.PassiveID()==31 && Random.Range(0, 11)<=3) || victim.STATS.GetSkillLV("COMBAT EVASION")*2>Random.Range(0,100)) {
			victim.STATS.AddSkillXP("COMBAT EVASION", 20);
			success=false;
		}
		// Every hit against SHADOW CLOAK is absorbed and counted, so the cloak lasts five hits.
		if(victim.ultimate_name=="SHADOW CLOAK"){
			victim.ultimate+=1;
			success=false;
		}
		
		
		// Dodge chance starts at 10 + 5 per victim AGI - 2.5 per attacker DEX. AGI 4 against DEX 6
		// gives 15, rolled against 0 to 100.
		int evasion_max = Mathf.FloorToInt(10 + ( (victim.STATS.ACTUAL_AGI*5) - (attacker.STATS.ACTUAL_DEX*2.5f) ));
		if(Engine.CurrentRuleset==Engine.Rulesets.Balanced){
			// Balanced: 20% penalty per enemy adjacent to attacker. simulate flanking and falling into the water.
			List < Pirate > MeleeTargets = GetEnemiesInMeleeRange(victim);
			// Balanced only: each other pirate hostile to the victim and within melee reach of it
			// takes 20 off the dodge chance.
			int adjacentenemies = 0;
			foreach(Pirate subject in MeleeTargets){
				if(subject != attacker){
					adjacentenemies += 1;
				}
			}
			evasion_max -= adjacentenemies * 20;
		}
		// Dodging is capped at 90 and impossible while stunned.
		evasion_max = Mathf.Clamp(evasion_max, 0, 90);
		if(victim.Stunned){
			evasion_max = 0; //You can't evade if you're unconscious!
		}
		
		// Immobile victims never dodge. A dodge shows DODGE even if an earlier roll had already
		// failed, and MISS is shown only when no dodge happened.
		if(evasion_max > Random.Range(0,101) && !Engine.instance.Pirates[victim.prefab_index].immobile){ // Dodge
			success=false;
			Engine.instance.DisplayCombatMessage(Color.yellow, "DODGE", victim.prefab.transform.position, (attacker.prefab.transform.right + new Vector3(Random.Range(-1,1), Random.Range(2,5), 0))*Random.Range(50, 70));
			SFX.instance.PlaySound2("grapple_shoot", false, Vector3.zero, Random.Range(1.7f, 2.7f));
		} else 
		if(!success){
			Engine.instance.DisplayCombatMessage(Color.yellow, "MISS", victim.prefab.transform.position, (attacker.prefab.transform.right + new Vector3(Random.Range(-1,1), Random.Range(2,5), 0))*Random.Range(50, 70));
			SFX.instance.PlaySound2("grapple_shoot", false, Vector3.zero, Random.Range(1.7f, 2.7f));
		}
		
		// GUN FRENZY removes the ranged cooldown so shots chain.
		if(attacker.ultimate_name=="GUN FRENZY"){
			attacker.STATS.RangedAttackDelay=0;
		}
		//------------------------------
		
		int dmg2=1;
		float knok2=0;
		
		string cond_str = string.Empty;
		// Hitscan ranged attack. A visual bullet is fired whatever the outcome, the cooldown is
		// paid, and the victim's next attack is delayed before a miss returns.
		if(attacker.STATS.Ranged){ // Ranged
			float parry = 1.0f;
			GameObject first_bullet = null;
			cond_str = Engine.instance.Equips.ITEMS[attacker.STATS.EQUIP2].WEAPON_NAME;
			int b1 = 0; // bullet id for particle
			float f = 0f;
			if(victim.name.Contains("Crate") || victim.name.Contains("Urn")){
				dmg2 += UnityEngine.Random.Range(4,6);
			}
			if(Engine.instance.Equips.ITEMS[attacker.STATS.EQUIP2].WEAPON_NAME.Contains("Dagger")){
				b1 = 1;
	  			// Dagger, Dart and Rock each have their own bullet, sound and force. Everything
	  			// else counts as a firearm with a muzzle effect, a louder shot and a camera shake.
	  			SFX.instance.PlaySound2("knife_range"+Random.Range(1, 3), false, Vector3.zero, Random.Range(0.7f, 1.7f));
				f = 1000;
			} else if(Engine.instance.Equips.ITEMS[attacker.STATS.EQUIP2].WEAPON_NAME.Contains("Dart")){
				b1 = 2;
				SFX.instance.PlaySound2("knife_range"+Random.Range(1, 3), false, Vector3.zero, Random.Range(0.7f, 1.7f));
				f = 700;
			} else if(Engine.instance.Equips.ITEMS[attacker.STATS.EQUIP2].WEAPON_NAME.Contains("Rock")){
				b1 = 3;
				SFX.instance.PlaySound2("rock", false, Vector3.zero, Random.Range(0.7f, 1.7f));
				f = 700;
			} else {
				Engine.instance.OtherEffect(attacker.Weapon.transform.position, 0);
				f = 2500;
				SFX.instance.PlaySound2("pistol_new", false, Vector3.zero, Random.Range(0.7f, 1.7f));
				Engine.instance.ShakeMainCamera(new Vector3(1, 0, 0)); 			
			}
			first_bullet = (GameObject)Instantiate(Engine.instance.RangedBullets[b1], attacker.Weapon.transform.position, new Quaternion(0, 0, 0, 0 ));
			first_bullet.transform.LookAt(victim.prefab.transform.position);
			first_bullet.transform.rigidbody.AddForce(first_bullet.transform.forward * f, ForceMode.Force); 
			
			// Each AGI point cuts 0.5% off the item delay. DELAY 2 at AGI 20 gives 1.8 s.
			float inv = Engine.instance.Equips.ITEMS[attacker.STATS.EQUIP2].DELAY-Engine.instance.Equips.ITEMS[attacker.STATS.EQUIP2].DELAY/200f * attacker.STATS.ACTUAL_AGI;
			float ALT_DELAY = Time.time + inv;
			attacker.STATS.RangedAttackDelay = ALT_DELAY;
			// A "jam" boost replaces the cooldown with its value in seconds and shows a Parry
			// message over the attacker.
			int data1 = attacker.STATS.GetBoost("jam", eq_id);
			if(data1>=0){
				Engine.instance.DisplayCombatMessage(Color.yellow, "Parry", attacker.prefab.transform.position, (attacker.prefab.transform.right + new Vector3(Random.Range(-1,1), Random.Range(2,5), 0))*Random.Range(50, 70));
				attacker.STATS.RangedAttackDelay=Time.time+data1;
			}
			// Each shot delays the victim's own next attack by 0.25 to 0.5 s, or not at all during
			// GUN FRENZY.
			float mod = Random.Range(0.25f, 0.5f);
			if(attacker.ultimate_name=="GUN FRENZY"){
				attacker.ultimate+=1;
				attacker.Talk2("BANG!", 5, 10);
				mod=0;
			}
			victim.STATS.AttackDelay+= mod;

			// Hitscan damage is item damage plus DEX. Knockback is rolled between KNOK/1.2 and
			// KNOK, then divided by 1.5.
			dmg2 = (int)(Engine.instance.Equips.ITEMS[attacker.STATS.EQUIP2].DAMAGE+attacker.STATS.ACTUAL_DEX);
			knok2 = (int)(Random.Range(Engine.instance.Equips.ITEMS[attacker.STATS.EQUIP2].KNOK/1.2f, Engine.instance.Equips.ITEMS[attacker.STATS.EQUIP2].KNOK)/1.5f);
			if(!success){
				return;
			}
		} else { //melee
			
			
			//** Parry
			if(!Engine.instance.Pirates[victim.prefab_index].immobile){
				// Mobile victims parry with a "parry" boost, or when PARRY BASICS level beats a 0
				// to 100 roll.
				if(victim.STATS.GetBoost("parry", eq_id)>=0  || victim.STATS.GetSkillLV("PARRY BASICS") > Random.Range(0,101) ){
					success=false;
					SFX.instance.PlaySound2("parry", false, Vector3.zero, Random.Range(0.8f, 1.2f));
					Engine.instance.DisplayCombatMessage(Color.yellow, "Parry", victim.prefab.transform.position, (attacker.prefab.transform.right + new Vector3(Random.Range(-1,1), Random.Range(2,5), 0))*Random.Range(50, 70));
				}
			} else if ( (victim.STATS.PassiveID()==3 && Random.Range(0,11)<=2) || (victim.STATS.PassiveID()==25 && Random.Range(0,11)<=4) || (victim.STATS.PassiveID()==115 && Random.Range(0,11)<=4) || (victim.STATS.PassiveID()==138 && Engine.instance.CoinFlip(0.05f)) ) {
				// Block passives apply only to immobile victims: 3 blocks on 3 of 11 rolls, 25 and
				// 115 on 5 of 11, and 138 on a 5% coin flip. A block pushes the victim back.
				victim.prefab.rigidbody.AddForce((attacker.prefab.transform.right + new Vector3(0, 0.5f, 0)) * 100/80, ForceMode.Impulse);
				success=false;
				SFX.instance.PlaySound2("block", false, Vector3.zero, Random.Range(0.8f, 1.2f));
				Engine.instance.DisplayCombatMessage(Color.yellow, "Block", victim.prefab.transform.position, (attacker.prefab.transform.right + new Vector3(Random.Range(-1,1), Random.Range(2,5), 0))*Random.Range(50, 70));
				// After a block, passive 25 loses its EQUIP3 item on 26 of 100 rolls and passive
				// 115 on a 10% flip.
				if(victim.STATS.PassiveID()==25 && Random.Range(0,100)<=25){ 
					victim.STATS.EQUIP3=-1;
				}
				if(victim.STATS.PassiveID()==115 && Engine.instance.CoinFlip(0.1f)){ 
					victim.STATS.EQUIP3=-1;
				}
			}
			//----
			
			float parry = 1.0f;
			cond_str = Engine.instance.Equips.ITEMS[attacker.STATS.EQUIP1].WEAPON_NAME;
			// Skill XP is earned only on a hit: 5 + STR/5 for BASIC ATTACK and PARRY BASICS, 5 +
			// DEX/5 for COMBAT FOCUS, and 1 + VIT/10 IRON WILL for the victim.
			if(success){
				attacker.STATS.AddSkillXP("BASIC ATTACK", (int)(5f+(attacker.STATS.ACTUAL_STR/5f)));
				attacker.STATS.AddSkillXP("PARRY BASICS", (int)(5f+(attacker.STATS.ACTUAL_STR/5f)));
				attacker.STATS.AddSkillXP("COMBAT FOCUS", (int)(5f+(attacker.STATS.ACTUAL_DEX/5f)));
				victim.STATS.AddSkillXP("IRON WILL", 1f+(victim.STATS.ACTUAL_VIT/10f));
				int wpn_id = WeaponID(attacker.STATS.EQUIP1);

				
				// The victim's name is checked before the weapon name. After that, a weapon
				// template's custom_sound wins over the name-based sounds.
				if(victim.name.Contains("Crate")){
					SFX.instance.PlaySound2("crate_hit", false, Vector3.zero, Random.Range(0.7f, 1.3f));
					dmg2 += UnityEngine.Random.Range(2,3);
				} else if(victim.name.Contains("Bush")){
					SFX.instance.PlaySound2("slash3", false, Vector3.zero, Random.Range(1.6f, 2.3f));
				} else if(victim.name.Contains("Urn")){
					SFX.instance.PlaySound2("urn", false, Vector3.zero, Random.Range(0.9f, 1.1f));
				} else if(Engine.instance.Equips.Weapons[wpn_id].custom_sound != string.Empty){
					SFX.instance.PlaySound2(Engine.instance.Equips.Weapons[wpn_id].custom_sound, false, Vector3.zero, Random.Range(0.7f, 1.3f));
				} else if(Engine.instance.Equips.ITEMS[attacker.STATS.EQUIP1].WEAPON_NAME.Contains("Hammer")){
  					SFX.instance.PlaySound2("hammer", false, Vector3.zero, Random.Range(0.7f, 1.7f));
				} else if(Engine.instance.Equips.ITEMS[attacker.STATS.EQUIP1].WEAPON_NAME.Contains("Dog")){
  					SFX.instance.PlaySound2("dog_attack"+Random.Range(1, 3), false, Vector3.zero, Random.Range(0.7f, 1.7f));
				} else if(Engine.instance.Equips.ITEMS[attacker.STATS.EQUIP1].WEAPON_NAME.Contains("Tortoise")){
  					SFX.instance.PlaySound2("rock", false, Vector3.zero, Random.Range(0.5f, 0.8f));
				} else if(Engine.instance.Equips.ITEMS[attacker.STATS.EQUIP1].WEAPON_NAME.Contains("Spider")){
  					SFX.instance.PlaySound2("spider_attack", false, Vector3.zero, Random.Range(0.7f, 1.7f));
  					Engine.instance.OtherEffect(victim.prefab.transform.position, 32);
				} else if(Engine.instance.Equips.ITEMS[attacker.STATS.EQUIP1].WEAPON_NAME.Contains("Boar")){
  					SFX.instance.PlaySound2("boar"+Random.Range(1, 3), false, Vector3.zero, Random.Range(0.7f, 1.7f));
					attacker.prefab.rigidbody.AddForce((-attacker.prefab.transform.right + new Vector3(0, 0.5f, 0)) * 4, ForceMode.Impulse);
				} else if(Engine.instance.Equips.ITEMS[attacker.STATS.EQUIP1].WEAPON_NAME.Contains("Crab")){
  					SFX.instance.PlaySound2("crab", false, Vector3.zero, Random.Range(0.7f, 1.7f));
					attacker.prefab.rigidbody.AddForce((-attacker.prefab.transform.right + new Vector3(0, 0.5f, 0)) * 4, ForceMode.Impulse);
				} else if(Engine.instance.Equips.ITEMS[attacker.STATS.EQUIP1].WEAPON_NAME.Contains("Club") || Engine.instance.Equips.ITEMS[attacker.STATS.EQUIP1].WEAPON_NAME.Contains("Torch")){				
					SFX.instance.PlaySound2("club", false, Vector3.zero, Random.Range(0.7f, 1.2f));
				} else if(Engine.instance.Equips.ITEMS[attacker.STATS.EQUIP1].WEAPON_NAME.Contains("Rod") || Engine.instance.Equips.ITEMS[attacker.STATS.EQUIP1].WEAPON_NAME.Contains("Stick")){				
					SFX.instance.PlaySound2("club", false, Vector3.zero, Random.Range(1.5f, 2.1f));
				} else if(attacker.name.Contains("Parrot")){
					dmg2 += UnityEngine.Random.Range(0,2);
					SFX.instance.PlaySound2("parrot"+Random.Range(1, 3), false, Vector3.zero, Random.Range(0.7f, 1.7f));					
				} else {
					dmg2 += UnityEngine.Random.Range(0,2);
					SFX.instance.PlaySound2("slash"+Random.Range(1, 7), false, Vector3.zero, Random.Range(0.7f, 1.7f));					
  				}
			}

			// The melee cooldown comes from the stats, and QUADRO STRIKE shortens it to 0.1 s per
			// counted swing.
			float nx = attacker.STATS.CalculateTotalMeleeAttackDelay();
			float ALT_DELAY = Time.time + nx;
			if(attacker.ultimate_name=="QUADRO STRIKE"){
				ALT_DELAY = Time.time + 0.1f;
				attacker.ultimate+=1;
				attacker.Talk2("QUADRO "+attacker.ultimate+"!", 5, 10);
			}			
			//*** DMG
			dmg2 = Mathf.FloorToInt(attacker.STATS.CalculateBaseMeleeDamage());
			

			
			// Damage is base melee damage plus the BASIC ATTACK skill level.
			if(!attacker.STATS.Ranged){	
				dmg2 += attacker.STATS.GetSkillLV("BASIC ATTACK");
			}
			// Classic knockback is rolled between KNOK/1.2 and KNOK, truncated, then divided by
			// 1.4. Balanced adds 1% per attacker STR and removes 1% per attacker VIT. A roll of 90
			// with STR 10 and VIT 5 gives 99, then 94.05, floored to 94.
			if(Engine.CurrentRuleset==Engine.Rulesets.Classic){ // Videogame
				knok2 = (int)(Random.Range(Engine.instance.Equips.ITEMS[attacker.STATS.EQUIP1].KNOK/1.2f, Engine.instance.Equips.ITEMS[attacker.STATS.EQUIP1].KNOK)/1.0f) / 1.4f;
			}
			if(Engine.CurrentRuleset==Engine.Rulesets.Balanced){ // Balanced
				float bknok = Random.Range(Engine.instance.Equips.ITEMS[attacker.STATS.EQUIP1].KNOK/1.2f, Engine.instance.Equips.ITEMS[attacker.STATS.EQUIP1].KNOK);
				bknok+=bknok*attacker.STATS.ACTUAL_STR * 0.01f;
				bknok-=bknok*attacker.STATS.ACTUAL_VIT * 0.01f;
				knok2=Mathf.Floor(bknok);
			}
			//Boosts
			int boost = attacker.STATS.GetBoost("bash", eq_id);
			if(boost>=0){
				Debug.Log("bash");
				knok2+=knok2*(boost/100);
			}
			
			// 20 STRIKES: each hit does 10% of damage + 1 and a third of the knockback, with a
			// 0.01 s delay, until the 20-hit limit in ActivateUltimate.
			if(attacker.ultimate_name=="20 STRIKES"){
				dmg2 = (int)(dmg2*0.1f + 1); //10% dmg per hit
				ALT_DELAY = Time.time + 0.01f;
				knok2 /= 3f;
				attacker.ultimate+=1;
				attacker.Talk2("STRIKE "+attacker.ultimate+"!",5,10);
			}
			
			// BOAR STRIKE doubles both damage and knockback for its single counted hit.
			if(attacker.ultimate_name=="BOAR STRIKE"){
				knok2*=2;
				dmg2*=2;
				Engine.instance.OtherEffect(victim.prefab.transform.position, 33);
				attacker.ultimate+=1;
				attacker.Talk2("BOAR STRIKE!", 5, 10);
			}


			// The cooldown is set before the miss check, so a parried swing still costs a full
			// delay.
			attacker.STATS.AttackDelay = ALT_DELAY;

			if(attacker.STATS.GetSkillLV("BOXER") > 0){
				knok2 *= 1.3f;
			}
			if(attacker.STATS.HasAbility("Strong")){
				knok2 *= 1.5f;
			}
			if(victim.STATS.HasAbility("Weak")){
				knok2 *= 1.5f;
			}
			if(victim.STATS.PassiveID()==116){
				knok2 *= 0.5f;
			}
			// Parried, blocked, missed or dodged melee stops here, before any damage or on-hit
			// effect.
			if(!success){
				return;
			}
			// A landed melee hit delays the victim's next attack by 0.05 to 0.15 s. Passive 30
			// also throws the attacker back.
			float mod = Random.Range(0.05f, 0.15f);
			victim.STATS.AttackDelay+= mod;
			if(victim.STATS.PassiveID()==30){ // Infuriate!
				attacker.prefab.rigidbody.AddForce((-attacker.prefab.transform.right + new Vector3(0, 0.5f, 0)) * 200/15, ForceMode.Impulse);
			}
		}
		
		// COUNTER ATTACK answers melee on (level*5)% of rolls with a full nested hit against the
		// attacker. That hit lands before this one's damage, and the nested call can trigger a
		// counter of its own.
		if(!attacker.STATS.Ranged && victim.STATS.GetSkillLV("COUNTER ATTACK")*5 > Random.Range(0, 100)){
			victim.MakeWeaponAnimation();
			TakeDamage(attacker, victim);
			victim.STATS.AddSkillXP("COUNTER ATTACK", 20);
		}
		
		// Spider weapons add a visual effect on 8 of 100 rolls, outside the arena and against
		// victims that are not paralyzed.
		if(cond_str.Contains("Spider") && UnityEngine.Random.Range(0,100) <= 7 && STATE.instance.HOST_ADRESS!="arena" && !victim.STATS.CONDITION.Contains("paralyze")){
			Engine.instance.OtherEffect(victim.prefab.transform.position , 33);
		}
		// The "steal" boost adds its value to the ship's GOLD on each hit.
		int BOOST = attacker.STATS.GetBoost("steal", eq_id);
		if(BOOST>=0){
			GOLD+=BOOST;
			SFX.instance.PlaySound2("steal", false, Vector3.zero, Random.Range(0.8f, 1.2f));
		}
		
		BOOST = attacker.STATS.GetBoost("fury", eq_id);
		if(BOOST>=0){
			attacker.STATS.AttackDelay = Time.time+0.1f;
		}
		BOOST = attacker.STATS.GetBoost("stars", eq_id);
		if(BOOST>=0){
			for(int i = 0;i<3;i++){
				GameObject bullet = (GameObject)Instantiate(Simulation.instance.Comet, new Vector3(40f, Random.Range(4f, 10f), 0f), new Quaternion(0f, 0f, 0f, 0));
				bullet.rigidbody.AddForce( new Vector3(-Random.Range(60,100), 5f, 0f) , ForceMode.Impulse); 
			}
		}
		// The helper object is named "wreck" so DamageHull damages only hull blocks and spares the
		// crew.
		BOOST = attacker.STATS.GetBoost("wreck", eq_id);
		if(BOOST>=0){
			GameObject g = new GameObject();
			g.transform.position = attacker.Weapon.transform.position;
			g.name = "wreck";
			Engine.instance.OtherEffect(g.transform.position+attacker.prefab.transform.right , 42);
			DamageHull(g, 2f, BOOST);
		}
		// THIEF gives the player side a 50% chance of 1 gold when hitting template 0.
		if(attacker.STATS.TEAM==0 && attacker.STATS.GetSkillLV("THIEF")>0 && UnityEngine.Random.Range(0,2)==0 && victim.prefab_index==0){
			GOLD+=1;
		}
		BOOST = attacker.STATS.GetBoost("DoubleRange", eq_id);
		if(BOOST>=0){
			Debug.Log("DoubleRange");
			attacker.DoubleRangeForNextAttack = true;
		}
		BOOST = attacker.STATS.GetBoost("power", eq_id);
		if(BOOST>=0){
			dmg2+= Mathf.FloorToInt(attacker.STATS.CalculateBaseMeleeDamage()*( (float)BOOST / 100f ) ); 
		}
		BOOST = attacker.STATS.GetBoost("death", eq_id);
		if(BOOST>=0){
			int hp_prc = Mathf.FloorToInt( victim.STATS.LIFE/victim.STATS.LIFE_MAX * 100);
			if(hp_prc < BOOST){
				dmg2 = 9999;
			}
		}
		BOOST = attacker.STATS.GetBoost("stun", eq_id);
		if(BOOST>=0){
			victim.AddStatusEffect(new SE_Stun());
			SFX.instance.PlaySound2("critical", false, Vector3.zero, Random.Range(0.5f, 0.7f));
		}
		BOOST = attacker.STATS.GetBoost("poison", eq_id);
		if(BOOST>=0){
			victim.AddStatusEffect(new SE_Poison());
			SFX.instance.PlaySound2("critical", false, Vector3.zero, Random.Range(0.5f, 0.7f));
		}
		BOOST = attacker.STATS.GetBoost("burn", eq_id);
		if(BOOST>=0){
			victim.AddStatusEffect( new SE_Burn());
			Engine.instance.OtherEffect(victim.prefab.transform.position, 38 );
			SFX.instance.PlaySound2("burn", false, Vector3.zero, Random.Range(0.8f, 1.2f));
		}
		
		int lvl = attacker.STATS.GetSkillLV("COMBAT FOCUS");
		if(attacker.STATS.HasAbility("Assassin")){
			lvl+=20;
		}
		if(attacker.STATS.PassiveID()==39){ // Keen Hunter
			lvl+=5;
		}
		
		if(attacker.STATS.PassiveID()==121){
			lvl+=15;
		}		
			
		if(attacker.STATS.GetSkillLV("PECK")>0){
			lvl+=100;
		}
		
		if(attacker.ANIMAL_BOOST=="EXECUTION" && attacker.ANIMAL_BOOST_TIME > Time.time){
			lvl+=100;
		}
		
		// Melee crit adds 10 per nearby telescope to the luck difference, and QUADRO STRIKE always
		// crits. BabyOil and the multiplier work as in the thrown-weapon branch.
		BOOST = attacker.STATS.GetBoost("crit", eq_id);
		if(BOOST>=0 || attacker.STATS.ACTUAL_LUCK - victim.STATS.ACTUAL_LUCK + attacker.AI.TelescopesOnProximity*10 > Random.Range(0, 101) || attacker.ultimate_name=="QUADRO STRIKE" || attacker.HasStatusEffect("BabyOil")){
			if(attacker.HasStatusEffect("BabyOil")){
				SE_BabyOil baby = attacker.GetStatusEffectByName("BabyOil") as SE_BabyOil;
				baby.CurrentStacks--;
			}			
			SFX.instance.PlaySound2("critical", false, Vector3.zero, Random.Range(0.8f, 1.2f));
			dmg2 = (int)(dmg2 * (2f + 0.01f*attacker.STATS.ACTUAL_LUCK));
			dmg2 += (int)((attacker.STATS.GetSkillLV("HAWK EYES")*10f/100f) * dmg2);
			attacker.STATS.AddSkillXP("HAWK EYES", 50);
		}
		// Percentage changes run in this order with flooring at each step. For example, 40 against
		// Solid Framework becomes 30.
		if(victim.STATS.PassiveID()==41){ // Solid Framework
			SFX.instance.PlaySound2("critical", false, Vector3.zero, Random.Range(0.8f, 1.2f));
			dmg2-=Mathf.FloorToInt(dmg2*(0.25f));
		}
		if(victim.STATS.PassiveID()==117){ // Stone Golem
			dmg2-=Mathf.FloorToInt(dmg2*(0.1f));
		}
		if(attacker.STATS.PassiveID()==104){ // Berserk
			dmg2+=Mathf.FloorToInt(dmg2*0.20f);
			attacker.STATS.MORALE-=attacker.STATS.MORALE_MAX*0.01f; 
		}
		if(attacker.STATS.PassiveID()==70){ // Master
			dmg2+=Mathf.FloorToInt(dmg2*0.1f);
		}
		if(attacker.STATS.PassiveID()==77){ // Strong
			dmg2+=Mathf.FloorToInt(dmg2*0.5f);
		}		
		// FALCON DANCE sets damage to the attacker's level, replacing everything computed so far.
		if(attacker.ultimate_name=="FALCON DANCE"){
			dmg2=(int)attacker.STATS.AGE;
			SFX.instance.PlaySound2("critical", false, Vector3.zero, Random.Range(2.8f, 3.2f));
		}		
		// DASH ATTACK lunges the attacker forward and quadruples damage for its one counted hit.
		if(attacker.ultimate_name=="DASH ATTACK"){
			attacker.Talk2("DASH ATTACK!", 5, 10);
			attacker.prefab.rigidbody.AddForce((attacker.prefab.transform.right + new Vector3(0, 0.1f, 0)) * 100.0f/8, ForceMode.Impulse);
			attacker.ultimate+=1;
			dmg2*=4;
		}
		// Classic subtracts the victim's VIT/10, using integer division, so VIT 25 removes 2.
		if(Engine.CurrentRuleset == Engine.Rulesets.Classic){ // Videogame
			int dmg6 = (int)(victim.STATS.VIT/10); // Videogame system
			dmg2-=dmg6;
		}

		
		
		if(victim.STATS.GetSkillLV("FRAGILE")>0){
			dmg2+=1;
		}
		
		if(attacker.STATS.GetSkillLV("ATK 1")>0){ // attack skills  
			dmg2+=1;
		}
		if(attacker.STATS.GetSkillLV("ATK 3")>0){
			dmg2+=3;
		}
		if(attacker.STATS.GetSkillLV("ATK 5")>0){
			dmg2+=5;
		}		
		
		if(attacker.ANIMAL_BOOST=="TAG TEAM" && attacker.ANIMAL_BOOST_TIME > Time.time){
			dmg2+=2;
		}
		// SAVAGE BITE doubles damage on 2 of 11 rolls. GUILLOTINE below sets 999 whenever the
		// victim has less life than the attacker.
		if(attacker.STATS.GetSkillLV("SAVAGE BITE")>0 && Random.Range(0, 11)<=1){
			dmg2*=2;
		}
		if(attacker.STATS.GetSkillLV("VICE GRIP")>0 && victim.STATS.LIFE > attacker.STATS.LIFE){
			dmg2+=3;
		}
		if(attacker.STATS.GetSkillLV("GUILLOTINE")>0 && victim.STATS.LIFE < attacker.STATS.LIFE){
			dmg2=999;
		}
		// PROTECT halves damage with integer division, so 7 becomes 3.
		if(victim.STATS.GetSkillLV("PROTECT")>0){
			dmg2/=2;
		}
		// Floor of 1 at this point. The later reflect and difficulty scaling can still truncate it
		// to 0.
		if(dmg2<=0){{dmg2=1;}}
		
		//** Bleed Boost
		BOOST = attacker.STATS.GetBoost("bleed", eq_id);
		// Bleed deals the boost's percentage of this damage over time. It is not applied to
		// passive 89 or to passive or immobile templates.
		if(victim.STATS.PassiveID()!=89 && BOOST>=0 && !Engine.instance.Pirates[victim.prefab_index].passive && !Engine.instance.Pirates[victim.prefab_index].immobile){
			float dmg3 = (float)dmg2*((float)BOOST / 100f);
			victim.AddStatusEffect(new SE_Bleed(dmg3));
		}
		
		//** Lifesteal Boost
		int ss = attacker.STATS.GetBoost("lifesteal", eq_id);
		// Lifesteal heals the attacker by the boost's percentage of the damage, under the same
		// template limits.
		if(ss>=0 && !Engine.instance.Pirates[victim.prefab_index].passive && !Engine.instance.Pirates[victim.prefab_index].immobile){
			float dmg5 = (float)dmg2*((float)ss / 100f);
			attacker.STATS.AddLife(dmg5);
		}		
		
		// Passive 27 reflects on 6 of 11 rolls: a quarter of the damage hits the attacker through
		// the direct overload and the victim keeps three quarters, so 20 splits 5 and 15.
		if(victim.STATS.PassiveID()==27 && Random.Range(0,11)<=5){
			SFX.instance.PlaySound2("block", false, Vector3.zero, Random.Range(0.8f, 1.2f));
			TakeDamage(attacker, Mathf.FloorToInt(dmg2*0.25f), false);
			dmg2=Mathf.FloorToInt(dmg2*0.75f); 
		}
		
		// Damage from non-player attackers scales by difficulty: 70% at level 1 or below, 100% at
		// 2, 120% at 3, unchanged above.
		if(attacker.STATS.TEAM!=0){
			if(STATE.GameDificulty()<=1){
				dmg2= (int)(dmg2 * 0.7f);
			} else 
			if(STATE.GameDificulty()<=2){
				dmg2= (int)(dmg2 * 1.0f);
			} else 
			if(STATE.GameDificulty()<=3){
				dmg2= (int)(dmg2 * 1.2f);
			}
		}
		
		// Life is floored after the subtraction so it stays a whole number.
		victim.STATS.LIFE-=dmg2;				
		victim.STATS.LIFE = Mathf.Floor(victim.STATS.LIFE);
		// Passives run before the death check, so Indestructible or Undead can lift life above
		// zero and avert the kill.
		TakingDamage_Passive(victim);
		// Crates, bushes and urns get no blood, but every victim gets the hit effect.
		if(!victim.name.Contains("Crate") && !victim.name.Contains("Bush") && !victim.name.Contains("Urn")){
			Engine.instance.BloodEffect(victim.prefab.transform.position);
		}
		
		Engine.instance.HitEffect(victim.prefab.transform.position);
		// Numbers over team 2 victims are reddish and over everyone else bluish.
		if(victim.STATS.TEAM==2){
			Color c = new Color(1, 0.5f, 0.5f, 1);
			Engine.instance.DisplayDamage(c, dmg2, victim.prefab.transform.position, (attacker.prefab.transform.right + new Vector3(Random.Range(-1,1), Random.Range(2,5), 0))*Random.Range(50, 70));
		} else {
			Color c = new Color(0.5f, 0.5f, 1, 1);
			Engine.instance.DisplayDamage(c, dmg2, victim.prefab.transform.position, (attacker.prefab.transform.right + new Vector3(Random.Range(-1,1), Random.Range(2,5), 0))*Random.Range(50, 70));
		}
		// Pinata templates can drop their item on every hit, not only on death.
		SpecialCode(victim);
		if(victim.STATS.LIFE<=0)
		{
			if(Engine.instance.Pirates[victim.prefab_index].bleed){
				Engine.instance.DeathEffect(victim.prefab.transform.position);
			}
			// Kill XP is AGE*300 + 50 to 149, so level 4 gives about 1300. Martial Arts (passive
			// 6) adds 25%. Animals instead give (1 or 2)*300 + 50 to 149, times 0.7.
			float ss2 = victim.STATS.AGE*300 + Random.Range(50,150);
			if(attacker.STATS.PassiveID()==6){ //Martial Arts
				ss2*= 1.25f;
			}
			if(Engine.instance.Pirates[victim.prefab_index].animal){
				ss2= Random.Range(1,3) * 300 + Random.Range(50,150);
				ss2*= 0.7f;
			}			
			// Only Captain or Crew killers share XP and count toward the kill achievement.
			if(attacker.Team==Pirate.Teams.Captain || attacker.Team==Pirate.Teams.Crew){
				GainSharedExp(ss2, attacker);
				AchievementTracker.instance.OnEnemyKilled();
			}
			
			if(victim.name.ToLower().Contains("hobo")){
				AchievementTracker.instance.OnHoboKilled();
			}
			
			// parts 1 means no slicing for bleeding templates.
			KillPirate(victim, attacker, 1);
		} else {
			// Survivors that are mobile and not already reeling are knocked straight away from the
			// attacker on x, with 0.5 lift, at knok2/60. Windy or stormy weather adds 15%.
			if(!victim.STATS.TakingDamage && !Engine.instance.Pirates[victim.prefab_index].immobile){
				Vector3 a = attacker.prefab.transform.position;
				Vector3 v = victim.prefab.transform.position;
				Vector3 adir = attacker.prefab.transform.right;

				if(a.x>=v.x){
					adir = Vector3.right * -1f;
				} else {
					adir = Vector3.right;
				}
				
				
				if(WeatherController.instance.CurrentWeather.WeatherType==Weather.WeatherTypes.Windy || WeatherController.instance.CurrentWeather.WeatherType==Weather.WeatherTypes.Storm){
					knok2*=1.15f;
				} 
				victim.prefab.rigidbody.AddForce( (adir + new Vector3(0, 0.5f, 0)) * knok2/60, ForceMode.Impulse);
				
				StartCoroutine(victim.DamageEffect(true));
			}
			
			// Every first mate of the victim's team switches target to the attacker.
			List < int > FM = Engine.instance.OurShipDATA.SIM_LOGIC.GetFirstMates(victim.STATS.TEAM);
			
			if(FM.Count>0){
				for(int i=0;i<FM.Count;i++)
				{
					Engine.instance.OurShipDATA.Crew[FM[i]].STATS.TARGET=attacker;
				}
			}
			// Group 10 victims also shake the camera.
			if(victim.STATS.GROUP == 10){
				Engine.instance.ShakeMainCamera(new Vector3(0.5f, 0, 0));
			}
		}
	}
	
	/// <summary>
	/// Half of the kill XP goes to the killer and the other half is split evenly among the other
	/// Captain and Crew members. With 1000 XP and four others, the killer gets 500 and each other
	/// 125. Passive 61 raises the killer's share by 30% of the full amount (800 here) and another
	/// member's share by 30% of that share. A lone killer receives the whole amount.
	/// </summary>
	public void GainSharedExp(float expAmount, Pirate sharer) {
		List<Pirate> otherCrew = new List<Pirate>();
		foreach(Pirate pi in Crew){
			if(pi.Team==Pirate.Teams.Captain || pi.Team==Pirate.Teams.Crew){
				if(pi != sharer){ otherCrew.Add(pi); }
			}
		}

		if(otherCrew.Count > 0){
			float totalshared = expAmount/2;
			float splits = totalshared;
			
			if(sharer.STATS.PassiveID()==61){
				splits += Mathf.FloorToInt(expAmount*0.3f);
			}
			
			sharer.STATS.XP += splits;
			
			float othershare = totalshared/otherCrew.Count;

			string accText = string.Format(Language.GetTranslation("[ffff66]{0}[-] gained [66ff66]{1}[-] KillXP, others gained {2} each!"), sharer.name, splits, Mathf.RoundToInt(othershare));
			// With exactly one crewmate, a different message reports the equal halves.
			if(otherCrew.Count==1){
				accText = string.Format(Language.GetTranslation("[ffff66]{0}[-] and crewmate both gained [66ff66]{1}[-] KillXP!"), sharer.name, Mathf.RoundToInt(expAmount/2));
			}
			
			Simulation.instance.AddAccuire(accText);

			foreach(Pirate pi in otherCrew){
				float otherSplit = othershare;
				if(pi.STATS.PassiveID()==61){
					otherSplit += Mathf.FloorToInt(otherSplit*0.3f);
				}
				pi.STATS.XP += otherSplit;
			}
		} else {

			if(sharer.STATS.PassiveID()==61){
				expAmount += Mathf.FloorToInt(expAmount*0.3f);
			}
			sharer.STATS.XP += expAmount;
			Simulation.instance.AddAccuire(string.Format(Language.GetTranslation("[ffff66]{0}[-] gained [66ff66]{1}[-] KillXP!"), sharer.name, Mathf.RoundToInt(expAmount)));
		}
	}

	/// <summary>
	/// Lists pirates hostile toward target whose 2D distance is within their own melee range. One
	/// already targeting it counts up to twice that range. Null entries and entries without a
	/// prefab are skipped.
	/// </summary>
	public List < Pirate > GetEnemiesInMeleeRange(Pirate target){
		List < Pirate > MeleeTargets = new List<Pirate>();
		
		foreach(Pirate _target in Crew){
			if (_target == null || _target.prefab == null)
			{
				continue;
			}
			if(!_target.IsHostileToward(target)){continue;}
			
			Vector2 targetPos = new Vector2(target.prefab.transform.position.x, target.prefab.transform.position.y);
			Vector2 hostilePos = new Vector2(_target.prefab.transform.position.x, _target.prefab.transform.position.y);
			float dist = Vector2.Distance(targetPos, hostilePos); //<true distance, x & y
			float range = _target.STATS.GetMeleeRange();
			if(dist <= range){
				MeleeTargets.Add(_target);
			} else {
				if(_target.STATS.TARGET==target && dist <= range*2) {
					MeleeTargets.Add(_target);
				}
			}
		}
		
		return MeleeTargets;
	}
	
	/// <summary>
	/// A "pinjata" template drops the first ALT row's item with DropRate% chance, checked on each
	/// hit.
	/// </summary>
	public void SpecialCode(Pirate pi){

		PirateTemplate template = Engine.instance.Pirates[pi.prefab_index];

		if(template.MISC.special == "pinjata" && template.ALT.TableRows.Count > 0){

			if(Random.Range(0f, 100f) < template.ALT.TableRows[0].DropRate){ 
				IslandGenerator.instance.SpawnItem(template.ALT.TableRows[0].ItemID, pi.prefab.transform.position, true, "[77FF77]"); 
			}

		}
		
	}
	
	/// <summary>
	/// On-damage passives, run after life is reduced. Indestructible (8) refunds 20% of max once
	/// below 20% and clears EQUIP3. Undead (1) revives at half life at 0 or below. Kaboom (12)
	/// explodes with range 3 and damage 6 to 9. POISON KABOOM fires on any hit, removes itself and
	/// poisons non-animals within 3 units in x and y.
	/// </summary>
	public void TakingDamage_Passive(Pirate victim){
		if(victim.STATS.PassiveID()==8 && victim.STATS.LIFE < victim.STATS.LIFE_MAX*0.2f){ // Indestructible
			SFX.instance.PlaySound2("potion", false, Vector3.zero, Random.Range(0.8f, 1.2f));
			victim.STATS.EQUIP3=-1;
			victim.STATS.LIFE+=victim.STATS.LIFE_MAX*0.2f;
		}
		// Undead is checked before Kaboom, so a revived pirate does not also explode.
		if(victim.STATS.PassiveID()==1 && victim.STATS.LIFE<=0){ // Undead  
			SFX.instance.PlaySound2("potion", false, Vector3.zero, Random.Range(0.8f, 1.2f));
			victim.STATS.EQUIP3=-1;
			victim.STATS.LIFE=victim.STATS.LIFE_MAX/2;
		}
		// The blast goes through DamageHull, which can call TakeDamage on nearby crew, including
		// this victim.
		if(victim.STATS.PassiveID()==12 && victim.STATS.LIFE<=0){ // Kaboom!
			victim.STATS.EQUIP3=-1;
			Engine.instance.OtherEffect(victim.prefab.transform.position, 27);
			Engine.instance.OtherEffect(victim.prefab.transform.position, 2);
			Engine.instance.ShakeMainCamera(new Vector3(1.5f, 0, 0));
			SFX.instance.PlaySound2("explosion", false, Vector3.zero, Random.Range(0.6f, 1.2f));
			GameObject cannon = (GameObject)Instantiate(Engine.instance.Cannons[1]);
			cannon.transform.position=victim.prefab.transform.position;
			DamageHull(cannon, 3f, UnityEngine.Random.Range(6, 10));
			AchievementTracker.instance.OnKaboomUsed();
		}
		if(victim.STATS.GetSkillLV("POISON KABOOM")>0){ // Poison Kaboom!
			victim.STATS.RemoveSkill("POISON KABOOM");
			Engine.instance.OtherEffect(victim.prefab.transform.position, 61);
			Engine.instance.OtherEffect(victim.prefab.transform.position, 2);
			Engine.instance.ShakeMainCamera(new Vector3(1.5f, 0, 0));
			SFX.instance.PlaySound2("explosion", false, Vector3.zero, Random.Range(0.6f, 1.2f));
			for(int i =0; i <Engine.instance.OurShipDATA.Crew.size;i++){
				if(Engine.instance.OurShipDATA.Crew[i].STATS.ANIMAL==0){
					if( Mathf.Abs(Engine.instance.OurShipDATA.Crew[i].prefab.transform.position.x-victim.prefab.transform.position.x)<3f ){
						if( Mathf.Abs(Engine.instance.OurShipDATA.Crew[i].prefab.transform.position.y-victim.prefab.transform.position.y)<3f ){
							Engine.instance.OurShipDATA.Crew[i].STATS.AddCondition("spider poison", 5);
						}
					}
				}
			}
			GameObject cannon = (GameObject)Instantiate(Engine.instance.Cannons[1]);
			cannon.transform.position=victim.prefab.transform.position;
			DamageHull(cannon, 2f, UnityEngine.Random.Range(4, 8));
		}		
	}
	/// <summary>
	/// Direct damage with no evasion, defence or scaling, used by explosions and reflection. Death
	/// leaves pieces: 4 to 6 when split is set and the victim is not an animal, otherwise none. The
	/// victim is passed as its own killer.
	/// </summary>
	public void TakeDamage(Pirate victim, int dmg, bool split){
		victim.attackplayership = false;
		victim.STATS.LIFE-=dmg;
		TakingDamage_Passive(victim);
		Engine.instance.BloodEffect(victim.prefab.transform.position);
		Engine.instance.HitEffect(victim.prefab.transform.position);

		if(victim.STATS.TEAM==2){
			Color c = new Color(1, 0.5f, 0.5f, 1);
			Engine.instance.DisplayDamage(c, dmg, victim.prefab.transform.position, (victim.prefab.transform.right + new Vector3(Random.Range(-1,1), Random.Range(2,5), 0))*Random.Range(50, 70));
		} else {
			Color c = new Color(0.5f, 0.5f, 1, 1);
			Engine.instance.DisplayDamage(c, dmg, victim.prefab.transform.position, (victim.prefab.transform.right + new Vector3(Random.Range(-1,1), Random.Range(2,5), 0))*Random.Range(50, 70));
		}
		
		// Blood cubes spawn on 7 of 9 rolls.
		if(Random.Range(1, 10)<8){
			Engine.instance.SpawnBloodCube(victim.prefab.transform.position, (victim.prefab.transform.right + new Vector3(0, 0.35f, 0)) * Random.Range(300, 550), this);
		}
		if(victim.STATS.LIFE<=0)
		{
			if(Engine.instance.Pirates[victim.prefab_index].bleed){
				Engine.instance.DeathEffect(victim.prefab.transform.position);
			}
			if(split && victim.STATS.ANIMAL==0){
				KillPirate(victim, victim, UnityEngine.Random.Range(4, 7));
			} else {
				KillPirate(victim, victim, 0);
			}			
		} else {
			// Survivors get 0.25 to 1 s added to their attack delay and, if mobile and not already
			// reeling, a sideways shove.
			float mod = Random.Range(0.25f, 1f);
			victim.STATS.AttackDelay+= mod;
			if(!victim.STATS.TakingDamage && !Engine.instance.Pirates[victim.prefab_index].immobile){
				victim.prefab.rigidbody.AddForce( (victim.prefab.transform.right + new Vector3(0, 0.35f, 0)) * (float)Random.Range(100, 350), ForceMode.Force);
			}
			
			StartCoroutine(victim.DamageEffect(false));
		}
	}
	
	/// <summary>
	/// Closes the sheet when the dying pirate is the selected one. This must run before the Crew
	/// removal, while the stored index still points at the victim.
	/// </summary>
	private void ClosePirateMenu(Pirate victim){
		if(Engine.instance.selected_pirate!=-1 && victim==Crew[Engine.instance.selected_pirate]){
			Debug.Log("CharSheet tween activated");
			Engine.instance.CharSheet.GetComponent<TweenPosition>().enabled=true;
			Engine.instance.CharSheet.GetComponent<TweenPosition>().Play(false);
			Engine.instance.selected_pirate=-1;
		}
	}
	
	/// <summary>
	/// Finishes a pirate killed by attacker. The victim leaves Crew and gets loot, weapon drop,
	/// death statistics and a ragdoll push. It ends as a body or as parts pieces, with blood on it,
	/// and every target on it is erased. In the arena the prefab is destroyed right after loot.
	/// </summary>
	public void KillPirate(Pirate victim, Pirate attacker, int parts){
		
		if(victim.Team==Pirate.Teams.Captain || victim.Team==Pirate.Teams.Crew){
			Simulation.instance.AddAccuire(string.Format(Language.GetTranslation("[ff6666]{0} HAS DIED![-]"), victim.name));
		}
	
		victim.AI.Shutdown();
		
		if(victim.DragCannon!=null){
			Destroy(victim.DragCannon);
		}
		
		// Player-side kills add 1 renown, and every kill counts toward the attacker's KILLS.
		if(attacker.STATS.TEAM==0){ STATE.instance.Renown+=1; }

		attacker.STATS.KILLS+=1;

		ClosePirateMenu(victim);
		
		// Removing the victim shifts the index of every later member down by one. Loops that can
		// kill mid-iteration, such as DamageHull, must account for this.
		Crew.Remove(victim);
		// The emblem is queued rather than destroyed, and FixedUpdate removes it after its crew
		// loop.
		DestroyEmblems.Add(victim.emblem);
		Destroy(victim.prefab.GetComponent<PirateLadderLogic>());
		
		SpawnLoot(victim, attacker);
		
		if(STATE.instance.HOST_ADRESS=="arena"){
			Destroy(victim.prefab);
			victim=null;
			return;
		}
		
		// A non-animal with a valid weapon skin drops its weapon as a free physics object thrown
		// along the attacker's facing. Animals have their weapon object destroyed instead.
		if(!Engine.instance.Pirates[victim.prefab_index].animal && victim.STATS.EQUIP1!=-1 && Engine.instance.Equips.ITEMS[victim.STATS.EQUIP1].SKIN < Engine.instance.Equips.WeaponSkins.Count)
		{
			victim.Weapon.GetComponent<Renderer>().material.SetTexture("_MainTex", Engine.instance.Equips.WeaponSkins[Engine.instance.Equips.ITEMS[victim.STATS.EQUIP1].SKIN]);
			victim.Weapon.renderer.enabled=true;
			victim.Weapon.GetComponent<TweenRotation>().enabled=false;
			victim.Weapon.GetComponent<TweenPosition>().enabled=false;
			victim.Weapon.rigidbody.isKinematic=false;
			victim.Weapon.rigidbody.AddForce((attacker.prefab.transform.right + new Vector3(0, 0.5f, 0)) * (float)Random.Range(1, 8), ForceMode.Impulse);
			victim.Weapon.transform.parent=Engine.instance.OurShipDATA.transform;
			victim.Weapon.AddComponent<IfAboveThenSlow>();
			victim.Weapon.transform.parent=null;
			victim.Weapon.AddComponent<RaycastParent>();
			
			PirateTemplate template = Engine.instance.Pirates[victim.prefab_index];

			if(template.DropOnlyEquipped){
				int mw = victim.STATS.GetMeleeWeaponTemplateIndex();
				
				WeightedList<LootTableRow> avail_melee = template.GetAvailableLoot(Engine.GetCurrentDangerLevel(), false, LootTableRow.LootTypes.MeleeWeapon);
				
				foreach(LootTableRow lt in avail_melee.Objs){
					// With DropOnlyEquipped, only the first loot row for the equipped melee
					// template is rolled. On success, a hidden coin is attached as a marker and
					// the weapon is named "weapon_" plus its item index. It is then registered as
					// a dropped item with a 0.7 s pickup delay.
					if(mw != -1 && mw == lt.ItemID){
						if(UnityEngine.Random.Range(0, 101) <= lt.DropRate){
							GameObject coin = (GameObject)Instantiate(Engine.instance.Coin);
							Destroy(coin.GetComponent<RaycastParent>());
							Destroy(coin.GetComponent<Rigidbody>());
							coin.renderer.enabled=false;
							coin.transform.parent=victim.Weapon.transform;
							coin.transform.localPosition=Vector3.zero;
							if(coin.GetComponent<ParticleSystem>()!=null){
								coin.GetComponent<ParticleSystem>().startSize*=2f;
							}
							victim.Weapon.name = "weapon_" + victim.STATS.EQUIP1;
							Engine.instance.DroppedItems.Add(victim.Weapon);
							Engine.instance.DroppedItemsCD.Add(Time.time + 0.7f);
						}
						break;
					}
				}

			}
			
		} else 
		if(victim.STATS.ANIMAL>0){
			Destroy(victim.Weapon);
		}
		
		victim.MakeSleep();
		
		KilledPirateStatistics(victim);

		// The collider becomes wider and flat so the body lies on the deck.
		victim.prefab.GetComponent<CapsuleCollider>().radius*=1.5f;
		victim.prefab.GetComponent<CapsuleCollider>().height=0.24f;
		victim.prefab.rigidbody.useGravity=true;
		victim.prefab.rigidbody.drag=0;

		victim.prefab.rigidbody.AddForce(victim.prefab.transform.up*5);
		
		// The push scales with attacker STR, from 3 + STR/10 to 4 + STR/10 (5 to 6 at STR 20).
		victim.prefab.rigidbody.AddForce( (attacker.prefab.transform.right + new Vector3(0, Random.Range(0f, 1f), 0)) * (float)Random.Range(3+attacker.STATS.ACTUAL_STR/10f, 4+attacker.STATS.ACTUAL_STR/10f), ForceMode.Impulse);
		victim.prefab.AddComponent<IfAboveThenSlow>();			
		
		
		Debug.Log("Pirate died: Transform: "+victim.prefab.transform.parent + " vs " + this.transform);
		// A bleeding template with parts 0 or 1 keeps its body with bones attached. On the ship,
		// the body becomes a "dead body" Crap tile. Every other case goes through Split.
		if(parts<=1 && Engine.instance.Pirates[victim.prefab_index].bleed){ 
			GameObject bones = (GameObject)Instantiate(Engine.instance.RandomPrefabs[0], victim.prefab.transform.position, Quaternion.identity);
			bones.transform.parent = victim.prefab.transform;
			if(victim.prefab.transform.parent==this.transform){ //Ship
				ShipItemData sid = victim.prefab.AddComponent<ShipItemData>();
				sid.TILE_INDEX=54;
				sid.name = "dead body";
				sid.TYPE=Tile.TileTypes.Crap;
				sid.transform.parent=this.transform;
			}
		} else {
			Split(victim, attacker, parts);
		}

		if(!victim.name.Contains("Crate") && !victim.name.Contains("Urn") && !victim.name.Contains("Bush")){
			ApplyBlood(victim);
		}
		EraseTarget(victim);
		victim.STATS.TARGET=null;
		victim=null;		
	}

	/// <summary>
	/// The coin's amount is stored in its name as "Coin_" plus amount, and the coin is registered
	/// as a dropped item with a 0.7 s pickup delay.
	/// </summary>
	internal void SpawnCoin(int amount, Vector3 pos, Vector3 force){
		GameObject coin=(GameObject)Instantiate(Engine.instance.Coin);
		coin.name = "Coin_" + amount;
		coin.transform.position=pos;
		coin.rigidbody.AddForce(force, ForceMode.Impulse);
		coin.AddComponent<RaycastParent>();
		Engine.instance.DroppedItems.Add(coin);
		Engine.instance.DroppedItemsCD.Add(Time.time + 0.7f);
	}

	/// <summary>
	/// Rolls this kill's loot budgets and spawns NPC-specific loot, then general loot when the
	/// template allows it. A treasure map is added when flagged. Without an attacker nothing drops.
	/// </summary>
	internal void SpawnLoot(Pirate victim, Pirate attacker){
		
		if(attacker==null){return;} //<ex. killed via grapple then killed by cannons
		PirateTemplate template = Engine.instance.Pirates[victim.prefab_index]; //set pirate template
		int danger = (int)victim.STATS.AGE;
		
		// Total drops are 0 to MaximumDrops inclusive, and each type is capped by its own template
		// maximum.
		remainingDrops = UnityEngine.Random.Range(0, template.MaximumDrops+1);
		remainingMeleeDrops = template.MaximumMeleeDrops;
		remainingRangedDrops = template.MaximumRangedDrops;
		remainingPassiveDrops = template.MaximumPassiveDrops;
		remainingGoldDrops = template.MaximumGoldDrops;

		ProcessAvailableLoot(GetAvailableNPCSpecificLoot(victim), victim, attacker, false);
		
		if(template.DropGeneralLoot){
			ProcessAvailableLoot(GetAvailableGeneralLoot(victim), victim, attacker, true);
		}



		if(victim.DropsTreasureMap){
			IslandGenerator.instance.SpawnItem(131, victim.prefab.transform.position, true, "[77FF77]");
		}

	}

	/// <summary>
	/// Spawns loot at the victim from the weighted rows, drawing down the shared budgets. For
	/// DropOnlyEquipped NPC loot, only rows for the melee and ranged templates actually carried are
	/// considered. In that branch only the per-type caps apply, not the total.
	/// </summary>
	private void ProcessAvailableLoot(WeightedList<LootTableRow> AvailableLoot, Pirate victim, Pirate attacker, bool generalLoot){

		PirateTemplate template = Engine.instance.Pirates[victim.prefab_index];

		if(template.DropOnlyEquipped && !generalLoot){ //Only drop weapon the npc was carrying

			int equippedMeleeTemplateIndex = victim.STATS.GetMeleeWeaponTemplateIndex();
			int equippedRangedTemplateIndex = victim.STATS.GetRangedWeaponTemplateIndex();

			WeightedList<LootTableRow> equippedWeaponLoot = new WeightedList<LootTableRow>();

			foreach(LootTableRow lt in AvailableLoot.Objs){
				if(equippedMeleeTemplateIndex != -1 && equippedMeleeTemplateIndex == lt.ItemID && lt.LootType == LootTableRow.LootTypes.MeleeWeapon){
					equippedWeaponLoot.Add( lt, 1 );
				}
				if(equippedRangedTemplateIndex != -1 && equippedRangedTemplateIndex == lt.ItemID && lt.LootType == LootTableRow.LootTypes.RangedWeapon){
					equippedWeaponLoot.Add( lt, 1 );
				}
			}

			// The loop ends because each draw removes the drawn row.
			while(equippedWeaponLoot.Count > 0){ // iterate through all of the possible items

				LootTableRow lt = equippedWeaponLoot.GetRandomWeighted(true); // choose a random item and remove it from the weighted list

				// Random.Range(1,101) yields 1 to 100, so DropRate 100 always passes, 0 never
				// does, and 30 passes 30% of the time.
				if(UnityEngine.Random.Range(1,101) > lt.DropRate){ continue; } // are we allowed to drop it?

				switch(lt.LootType){


					case LootTableRow.LootTypes.MeleeWeapon:

						if(remainingMeleeDrops <= 0){ break; } // can we drop a melee weapon?

						// A spawn that throws is only logged and uses up no budget.
						try {
							IslandGenerator.instance.SpawnWeapons(lt.ItemID, 1, false, victim.prefab.transform.position);
							remainingDrops -= 1;
							remainingMeleeDrops -= 1;
						} catch {
							Debug.Log("Error spawning Melee weapon!");
						}

						break;


					case LootTableRow.LootTypes.RangedWeapon:

						if(remainingRangedDrops <= 0){ break; } // can we drop a ranged weapon?
						
						try {
							IslandGenerator.instance.SpawnWeapons(lt.ItemID, 1, true, victim.prefab.transform.position);
							remainingDrops -= 1;
							remainingRangedDrops -= 1;
						} catch {
							Debug.Log("Error spawning Ranged weapon!");
						}

						break;
					}
				}
			return;
		}


		// The count is captured once, so there are at most as many draws as rows at the start.
		// Each row is drawn once at most, and the loop stops early when the total budget runs out.
		for (int i = AvailableLoot.Count, j = 0; j < i; j++) { // iterate through all of the possible items

			if(remainingDrops <= 0){ break; } // can we still drop more?

			LootTableRow lt = AvailableLoot.GetRandomWeighted(true); // choose a random item
			
			if(UnityEngine.Random.Range(1,101) > lt.DropRate){ continue; } // are we allowed to drop it?

			switch(lt.LootType){


				case LootTableRow.LootTypes.Gold:

					if(remainingGoldDrops <= 0){ break; } // can we drop gold?

					// Passive 60 on the killer adds 20% gold, floored.
					int goldAmount = lt.GoldAmount;
					if(attacker.STATS.PassiveID()==60){
						goldAmount += Mathf.FloorToInt(goldAmount*0.2f);
					}
					SpawnCoin(goldAmount, victim.prefab.transform.position + new Vector3(0, 0, -1), new Vector3(UnityEngine.Random.Range(-2f, 2f), UnityEngine.Random.Range(1f, 3f), 0) * UnityEngine.Random.Range(2f, 3f) );
					SFX.instance.PlaySound2("coin"+Random.Range(1, 3), false, Vector3.zero, Random.Range(0.7f, 1.3f));
					remainingDrops -= 1;
					remainingGoldDrops -= 1;
					break;


				case LootTableRow.LootTypes.MeleeWeapon:

					if(remainingMeleeDrops <= 0){ break; } // can we drop a melee weapon?

					try {
						IslandGenerator.instance.SpawnWeapons(lt.ItemID, 1, false, victim.prefab.transform.position);
						remainingDrops -= 1;
						remainingMeleeDrops -= 1;
					} catch {
						Debug.Log("Error spawning Melee weapon!");
					}

					break;


				case LootTableRow.LootTypes.RangedWeapon:

					if(remainingRangedDrops <= 0){ break; } // can we drop a ranged weapon?
					
					try {
						IslandGenerator.instance.SpawnWeapons(lt.ItemID, 1, true, victim.prefab.transform.position);
						remainingDrops -= 1;
						remainingRangedDrops -= 1;
					} catch {
						Debug.Log("Error spawning Ranged weapon!");
					}

					break;


				case LootTableRow.LootTypes.PassiveItem:

					if(remainingPassiveDrops <= 0){ break; } // can we drop a useful item?
					
					try {
						IslandGenerator.instance.SpawnItem(lt.ItemID, victim.prefab.transform.position, true, "[77FF77]");
						remainingDrops -= 1;
						remainingPassiveDrops -= 1;
					} catch {
						Debug.Log("Error spawning Passive item!");
					}

					break;
			}
		}
	}


	/// <summary>
	/// Chest version with local budgets that hide the fields: 1 to 4 drops in total and at most one
	/// of each type. Passive 60 applies only when a looter is given.
	/// </summary>
	public void SpawnTreasureChestLoot(WeightedList<LootTableRow> AvailableLoot, Vector3 lootSpawnPosition, Pirate looter = null){
		
		int remainingDrops = UnityEngine.Random.Range(1, 5);
		int remainingMeleeDrops = 1;
		int remainingRangedDrops = 1;
		int remainingPassiveDrops = 1;
		int remainingGoldDrops = 1;
		
		for (int i = AvailableLoot.Count, j = 0; j < i; j++) { // iterate through all of the possible items
			
			if(remainingDrops <= 0){ break; } // can we still drop more?
			
			LootTableRow lt = AvailableLoot.GetRandomWeighted(true); // choose a random item
			
			if(UnityEngine.Random.Range(1,101) > lt.DropRate){ continue; } // are we allowed to drop it?
			
			switch(lt.LootType){
				
				
			case LootTableRow.LootTypes.Gold:
				
				if(remainingGoldDrops <= 0){ break; } // can we drop gold?
				
				int goldAmount = lt.GoldAmount;
				if(looter != null && looter.STATS.PassiveID()==60){
					goldAmount += Mathf.FloorToInt(goldAmount*0.2f);
				}
				SpawnCoin(goldAmount, lootSpawnPosition + new Vector3(0, 0, -1), new Vector3(UnityEngine.Random.Range(-2f, 2f), UnityEngine.Random.Range(1f, 3f), 0) * UnityEngine.Random.Range(2f, 3f) );
				SFX.instance.PlaySound2("coin"+Random.Range(1, 3), false, Vector3.zero, Random.Range(0.7f, 1.3f));
				remainingDrops -= 1;
				remainingGoldDrops -= 1;
				break;
				
				
			case LootTableRow.LootTypes.MeleeWeapon:
				
				if(remainingMeleeDrops <= 0){ break; } // can we drop a melee weapon?
				
				try {
					IslandGenerator.instance.SpawnWeapons(lt.ItemID, 1, false, lootSpawnPosition);
					remainingDrops -= 1;
					remainingMeleeDrops -= 1;
				} catch {
					Debug.Log("Error spawning Melee weapon!");
				}
				
				break;
				
				
			case LootTableRow.LootTypes.RangedWeapon:
				
				if(remainingRangedDrops <= 0){ break; } // can we drop a ranged weapon?
				
				try {
					IslandGenerator.instance.SpawnWeapons(lt.ItemID, 1, true, lootSpawnPosition);
					remainingDrops -= 1;
					remainingRangedDrops -= 1;
				} catch {
					Debug.Log("Error spawning Ranged weapon!");
				}
				
				break;
				
				
			case LootTableRow.LootTypes.PassiveItem:
				
				if(remainingPassiveDrops <= 0){ break; } // can we drop a useful item?
				
				try {
					IslandGenerator.instance.SpawnItem(lt.ItemID, lootSpawnPosition, true, "[77FF77]");
					remainingDrops -= 1;
					remainingPassiveDrops -= 1;
				} catch {
					Debug.Log("Error spawning Passive item!");
				}
				
				break;
			}
		}
	}

	/// <summary>
	/// General loot rows whose level range includes the current danger level, all with weight 1. A
	/// MaximumLevel of 0 means no upper bound.
	/// </summary>
	internal WeightedList<LootTableRow> GetAvailableGeneralLoot(Pirate victim){
		
		PirateTemplate template = Engine.instance.Pirates[victim.prefab_index];
		int danger = Engine.GetCurrentDangerLevel();
		
		WeightedList<LootTableRow> toReturn = new WeightedList<LootTableRow>();
		
		if(template.DropGeneralLoot){
			foreach(LootTableRow lt in Engine.instance.GeneralLootTable.TableRows){
				
				if(danger < lt.MinimumLevel){ continue; }
				if(danger > lt.MaximumLevel && lt.MaximumLevel != 0){ continue; }
				
				toReturn.Add( lt, 1 );
			}
		}
		
		return toReturn;
	}

	/// <summary>
	/// NPC-specific loot uses the template's own table filtered by the current danger level.
	/// </summary>
	internal WeightedList<LootTableRow> GetAvailableNPCSpecificLoot(Pirate victim){
		PirateTemplate template = Engine.instance.Pirates[victim.prefab_index];
		int danger = Engine.GetCurrentDangerLevel();
		return template.GetAvailableLoot(danger);
	}
	
	/// <summary>
	/// Only a forced call acts, and never while a menu is open. OnGameOver fires once through the
	/// GameOver flag, but the timer and tweens restart on every forced call.
	/// </summary>
	internal void GameOverCheck(Pirate victim, bool force) {
		if(Simulation.instance.menu){return;}
		if(force){ 
			
			if(!Engine.instance.GameOver){ Engine.instance.GameOver = true; Engine.instance.OnGameOver(); }
			
			Simulation.instance.gameover=Time.time + 2;

			// The death sound plays only while the info label is still fully transparent, so
			// repeated calls do not replay it.
			if(GameObject.Find ("GAMEOVER.INFO").GetComponent<UILabel>().alpha==0){
				SFX.instance.PlaySound("PP_Game_Combat_Death", false, Vector3.zero);
			}
			GameObject.Find ("GAMEOVER").GetComponent<TweenAlpha>().Play(true);
			GameObject.Find ("GAMEOVER.INFO").GetComponent<TweenAlpha>().Play(true);

			Engine.instance.CharSheet.GetComponent<TweenPosition>().Play(false);
		} 
	}
	/// <summary>
	/// Death side effects shared by both KillPirate overloads: bounty completion, occasional
	/// kill-cam, island registry removal, death voice, and the explosion for names containing
	/// "Explosive".
	/// </summary>
	internal void KilledPirateStatistics(Pirate victim){
		if(STATE.instance.bounty_name==victim.name){
			STATE.instance.bounty_delay=0;
			STATE.instance.bounty_killed=1;
			Simulation.instance.AddAccuire(Language.GetTranslation("You killed your bounty target."));
		}
		if(enemies==1 && victim.STATS.TEAM==2 && Random.Range(0, 10)<3) {
			Simulation.instance.killcam = Time.time + 1.0f;
		}
		
		IslandGenerator.instance.RemovePirateFromIslandRegistery(victim.name);
		
		PirateTemplate template = Engine.instance.Pirates[victim.prefab_index];
		if(template.MISC.Death_Voice != string.Empty){
			// Voice and explosion are skipped for bodies below y -7. A Death_VoiceCount_B of 0
			// means a single clip, otherwise a numbered variant is drawn.
			if(victim.prefab.transform.position.y>-7f){
				if(template.MISC.Death_VoiceCount_B == 0){
					SFX.instance.PlaySoundChannel(template.MISC.Death_Voice, false, Vector3.zero, Random.Range(template.MISC.Death_VoicePitch_A, template.MISC.Death_VoicePitch_B), SFX.Channels.Voice);
				} else{
					SFX.instance.PlaySoundChannel(template.MISC.Death_Voice + string.Empty + Random.Range(template.MISC.Death_VoiceCount_A, template.MISC.Death_VoiceCount_B).ToString(), false, Vector3.zero, Random.Range(template.MISC.Death_VoicePitch_A, template.MISC.Death_VoicePitch_B), SFX.Channels.Voice);
				}
			}
		}
		
		if(victim.name.Contains("Explosive")){
			if(victim.prefab.transform.position.y>-7f){
				victim.STATS.EQUIP3=-1;
				Engine.instance.OtherEffect(victim.prefab.transform.position, 27);
				Engine.instance.OtherEffect(victim.prefab.transform.position, 2);
				Engine.instance.ShakeMainCamera(new Vector3(1.5f, 0, 0));
				SFX.instance.PlaySound2("explosion", false, Vector3.zero, Random.Range(0.6f, 1.2f));
				GameObject cannon = (GameObject)Instantiate(Engine.instance.Cannons[1]);
				cannon.transform.position=victim.prefab.transform.position;
				DamageHull(cannon, 3f, 30);
			}
		}		
	}
	
	
	
	
	/// <summary>
	/// Kill without a killer, for deaths with no attacker. Team 2 deaths give every player-side
	/// member AGE*100 + 50 to 59 XP, except passive templates that die below y -8. The emblem is
	/// destroyed at once, and SpawnLoot receives null, so nothing drops.
	/// </summary>
	public void KillPirate(Pirate victim) {
		
		Debug.Log("KillPirate");
		
		if(victim.Team==Pirate.Teams.Captain || victim.Team==Pirate.Teams.Crew){
			Simulation.instance.AddAccuire(string.Format(Language.GetTranslation("[ff6666]{0} HAS DIED![-]"), victim.name));
		}
		
		victim.AI.Shutdown();
				
		if(victim.STATS.TEAM==2){
			if(victim.prefab.transform.position.y<-8f){
				Debug.Log("Died underwater!");
				if(!Engine.instance.Pirates[victim.prefab_index].passive)
				{
					float expgain = victim.STATS.AGE*100 + Random.Range(50,60);
					Simulation.instance.AddAccuire(string.Format(Language.GetTranslation("Your crew gained [66ff66] {0} [-] KillXP!"), (int)expgain));
					SIM_LOGIC.GiveEveryoneExp(0, (int)expgain);
				}
			} else {
				float expgain = victim.STATS.AGE*100 + Random.Range(50,60);
				Simulation.instance.AddAccuire(string.Format(Language.GetTranslation("Your crew gained [66ff66] {0} [-] KillXP!"),  (int)expgain));
				SIM_LOGIC.GiveEveryoneExp(0,(int)expgain);
			}
		}
		
		if(victim.DragCannon!=null){
			Destroy(victim.DragCannon);
		}
		
		KilledPirateStatistics(victim);
		ClosePirateMenu(victim);
		
		Crew.Remove(victim);
		Destroy(victim.emblem);
		Destroy(victim.prefab.GetComponent<PirateLadderLogic>());
		
		SpawnLoot(victim, null);
		
		if(STATE.instance.HOST_ADRESS=="arena"){
			Destroy(victim.prefab);
			victim=null;
			return;
		}
		
		// A body with bones is always left. On the ship it is marked as a "dead body" tile, but
		// its TYPE is not set here.
		GameObject bones = (GameObject)Instantiate(Engine.instance.RandomPrefabs[0], victim.prefab.transform.position, Quaternion.identity);
		bones.transform.parent = victim.prefab.transform;
		if(victim.prefab.transform.parent==this.transform){ //Ship
			ShipItemData sid = victim.prefab.AddComponent<ShipItemData>();
			sid.TILE_INDEX=54;
			sid.name = "dead body";
			sid.transform.parent=this.transform;
		}

		if(!Engine.instance.Pirates[victim.prefab_index].animal && victim.Weapon!=null)
		{
			victim.Weapon.GetComponent<Renderer>().material.SetTexture("_MainTex", Engine.instance.Equips.WeaponSkins[Engine.instance.Equips.ITEMS[victim.STATS.EQUIP1].SKIN]);
			victim.Weapon.renderer.enabled=true;
			victim.Weapon.GetComponent<TweenRotation>().enabled=false;
			victim.Weapon.GetComponent<TweenPosition>().enabled=false;
			victim.Weapon.rigidbody.isKinematic=false;
			victim.Weapon.rigidbody.AddForce((victim.prefab.transform.right + new Vector3(0, 0.5f, 0)) * (float)Random.Range(4, 8), ForceMode.Impulse);
			victim.Weapon.transform.parent=Engine.instance.OurShipDATA.transform;
			victim.Weapon.AddComponent<IfAboveThenSlow>();
			victim.Weapon.transform.parent=null;
			victim.Weapon.AddComponent<RaycastParent>();

			PirateTemplate template = Engine.instance.Pirates[victim.prefab_index];
			
			if(template.DropOnlyEquipped){
				int mw = victim.STATS.GetMeleeWeaponTemplateIndex();
				
				// The loot filter uses the victim's level rather than the current danger level.
				// Every matching row that passes its roll registers the weapon, without stopping
				// at the first.
				WeightedList<LootTableRow> avail_melee = template.GetAvailableLoot((int)victim.STATS.AGE, false, LootTableRow.LootTypes.MeleeWeapon);
				
				foreach(LootTableRow lt in avail_melee.Objs){
					if(mw != -1 && mw == lt.ItemID && UnityEngine.Random.Range(0, 101) <= lt.DropRate){
						victim.Weapon.name = "weapon_" + victim.STATS.EQUIP1;
						Engine.instance.DroppedItems.Add(victim.Weapon);
						Engine.instance.DroppedItemsCD.Add(Time.time + 0.7f);
					}
				}
				
			}
			
		}
		victim.MakeSleep();
		
		victim.prefab.GetComponent<CapsuleCollider>().radius*=1.5f;
		// Unlike the other overload, all rigidbody constraints are freed and continuous collision
		// is used so the body can tumble.
		victim.prefab.GetComponent<CapsuleCollider>().height=0.44f;
		victim.prefab.rigidbody.constraints = RigidbodyConstraints.None;
		victim.prefab.rigidbody.collisionDetectionMode=CollisionDetectionMode.Continuous;
		victim.prefab.rigidbody.useGravity=true;
		victim.prefab.rigidbody.drag=0;
		victim.prefab.rigidbody.AddForce(victim.prefab.transform.up*5);
		victim.prefab.AddComponent<IfAboveThenSlow>();
		
		ApplyBlood(victim);
		EraseTarget(victim);
		victim.STATS.TARGET=null;
		victim=null;		
	}

	
	/// <summary>
	/// Breaks a corpse into pieces. Breakable templates just vanish with an effect, and animals are
	/// left whole. Otherwise the sprite is cut once along a random line for parts ≤ 2, or shattered
	/// into parts fragments. Each fragment gets a collider, a rigidbody, a push and bones.
	/// </summary>
	public void Split(Pirate victim, Pirate attacker, int parts){


		if(Engine.instance.Pirates[victim.prefab_index].Breakable){
			Engine.instance.OtherEffect(victim.prefab.transform.position, 2);
			Destroy(victim.prefab);
			return;
		}
		
		if(Engine.instance.Pirates[victim.prefab_index].animal){return;}

		// The cut lines are given in screen space, so the sprite's position is converted through
		// the main camera.
		Vector3 world_pos  = Camera.main.WorldToScreenPoint(victim.SPRITE_SLICE.gameObject.transform.position+new Vector3(0, 0, 0));
		
		GameObject[] result1 = null;
		if(parts<=2){
			int perc = Random.Range(0, 3);
			if(perc==0){
				result1 = TurboSlice.instance.splitByLine(victim.SPRITE_SLICE.gameObject, Engine.instance.MainCamera, world_pos -new Vector3(1, Random.Range(-2f, 0f), 0), world_pos + new Vector3(1, Random.Range(-2f, 0f), 0));
			} else if(perc==1){
				result1 = TurboSlice.instance.splitByLine(victim.SPRITE_SLICE.gameObject, Engine.instance.MainCamera, world_pos -new Vector3(0, Random.Range(0f, -2f), 0), world_pos + new Vector3(0, Random.Range(-2f, 0f), 0));
			} else if(perc==2){
				result1 = TurboSlice.instance.splitByLine(victim.SPRITE_SLICE.gameObject, Engine.instance.MainCamera, world_pos -new Vector3(1, 0, 0), world_pos + new Vector3(1, 0, 0));
			}
		} else {
			result1 = TurboSlice.instance.shatter(victim.SPRITE_SLICE.gameObject, parts);
		}
		victim.prefab.GetComponent<TweenRotation>().enabled=false;
		Debug.Log(victim.prefab.transform.parent + " " + this.transform);
		// A corpse lying on this ship is tagged as a "dead body" Crap tile.
		if(victim.prefab.transform.parent==this.transform){ //Ship
			ShipItemData sid = victim.prefab.AddComponent<ShipItemData>();
			sid.TILE_INDEX=54;
			sid.name = "dead body";
			sid.TYPE=Tile.TileTypes.Crap;
			victim.prefab.transform.parent=(this.transform);
		}
		for(int i = 0 ; i < result1.Length ; i++){
			CapsuleCollider cc = result1[i].AddComponent<CapsuleCollider>();
			cc.radius=0.4f;
			cc.height=0.7f;
			
			result1[i].AddComponent<IfAboveThenSlow>();					
			Rigidbody rb = result1[i].AddComponent<Rigidbody>();
			rb.collisionDetectionMode=CollisionDetectionMode.Continuous;
			// More than 3 parts scatter in random directions. Fewer are thrown along the
			// attacker's facing and, on the ship, each piece is also tagged as a dead body tile.
			if(parts>3){
				rb.AddForce(new Vector3(Random.Range(-20, 20), Random.Range(2, 20), 0), ForceMode.Impulse);
			} else {
				rb.AddForce((attacker.prefab.transform.right + new Vector3(0, 1, 0)) * (float)Random.Range(2, 8), ForceMode.Impulse);
				if(victim.prefab.transform.parent==this.transform){ //Ship
					ShipItemData sid = rb.gameObject.AddComponent<ShipItemData>();
					sid.TILE_INDEX=54;
					sid.name = "dead body";
					sid.TYPE=Tile.TileTypes.Crap;
					rb.gameObject.transform.parent=(this.transform);
				}
			}
			rb.collider.enabled=false;
			rb.useGravity=true;
			// Template 4 and crates get no bones on their pieces.
			if(victim.prefab_index!=4 && !victim.name.Contains("Crate")){
				GameObject bones = (GameObject)Instantiate(Engine.instance.RandomPrefabs[0], result1[i].transform.position, Quaternion.identity);
				bones.transform.parent = result1[i].transform;
				bones.transform.localPosition=new Vector3(0,0,0);
			}
		}
	}
	
	/// <summary>
	/// Wears down Block tiles within range of the blast in the x/y plane. Durability (DATA1) drops
	/// by 50 * (range - d) / range, so at range 2 and distance 0.5 it drops by 37. At 0 or below,
	/// the tile becomes index 48, which this loop skips from then on, and switches to its destroyed
	/// sprite.
	/// </summary>
	internal void DamageHullInternal(ShipItemData[] items, GameObject _cannon, float range, int damage){
		for(int i = 0 ; i < items.Length ; i ++){
			if(items[i] !=null){
				if(items[i].collider != null )
				{
					if(items[i].TILE_INDEX != 48 && Engine.instance.Tiles[items[i].TILE_INDEX].TYPE == Tile.TileTypes.Block)
					{
						float d = Vector3.Distance (items[i].gameObject.transform.position, new Vector3(_cannon.transform.position.x, _cannon.transform.position.y, items[i].gameObject.transform.position.z));
						
						if(d<range){
							items[i].DATA1-=(int)(50*( (range-d) / range));
							if(items[i].DATA1<=0){
								Engine.instance.OtherEffect(items[i].transform.position, 3);
								items[i].gameObject.layer=21; // destroyed
								items[i].TILE_INDEX=48; 
								AnimateTiledTexture _temp = items[i].GetComponent<AnimateTiledTexture>();
								_temp._newMaterialInstance=true;
								_temp._sprite=48;
								_temp.ChangeMaterial(_temp.renderer.sharedMaterial, true);
								_temp.ApplyOffset();
							}
						}
					}
				}
			}
		}
	}
	
	
	/// <summary>
	/// Applies a blast to this ship's items and to ShipLibrary's items. Unless the source is named
	/// "wreck", crew within range take 10 + damage% of their max life. With damage 10 and LIFE_MAX
	/// 80 that is 18.
	/// </summary>
	internal void DamageHull(GameObject _cannon, float range, int damage){
		DamageHullInternal(ShipItems, _cannon, range, damage);
		DamageHullInternal(ShipLibrary.instance.ITEMS.ToArray(), _cannon, range, damage);
		if(_cannon.name!="wreck"){
			for(int i = 0; i < Crew.size; i++){
				float d = Vector3.Distance (Crew[i].prefab.transform.position, new Vector3(_cannon.transform.position.x, _cannon.transform.position.y, Crew[i].prefab.transform.position.z));
				int dmg = damage;
				if(d<range){
					int crewBefore = Crew.size;
					bool pushed = false;
					// Members close to death from this blast get an extra random push.
					if(Crew[i].STATS.LIFE<=10+dmg*(Crew[i].STATS.LIFE_MAX/100)){
						Crew[i].prefab.rigidbody.AddForce(new Vector3(Random.Range(-1f, 1f), Random.Range(-1f, 1f), 0) * (float)Random.Range(450, 550), ForceMode.Force);
						pushed=true;
					}
					// A member whose EQUIP3 is 122 takes no blast damage.
					if(Crew[i].STATS.EQUIP3!=122){
						TakeDamage(Crew[i], 10+(int)(dmg*(Crew[i].STATS.LIFE_MAX/100)), true);
					} else {
						Debug.Log("Thor's undies protects from cannon damage!");
					}
					// Surviving, idle, non-animal enemies that are not aboard the player ship
					// start attacking it once the grapple block time has passed. Crew.size is
					// rechecked because the blast may have removed members.
					if(Crew.size>i && ShipLibrary.instance.GrappleHookBlockTimeEnd<Time.time && Crew[i].STATS.TEAM!=0 && Crew[i].STATS.ANIMAL==0 && Crew[i].STATS.TARGET==null && Crew[i].STATS.LIFE>0 && Engine.instance.OurShipDATA.transform!=Crew[i].prefab.transform.parent ){
						Crew[i].attackplayership=true;
					}
					if(pushed && Crew.size < crewBefore){i--;}
				}
			}
		}
	}

	
	
	/// <summary>
	/// Starts a grapple to the player ship through PauseMenu, from the pirate's current location.
	/// </summary>
	internal void GrappleToPlayerShip(int ind){
		Pirate pi = Engine.instance.OurShipDATA.Crew[ind];
		PauseMenu.instance.BeginGrapple(pi, pi.CurrentLocation, Engine.Locations.PlayerShip);
	}

	internal void GrappleToPlayerShip(Pirate pi){
		PauseMenu.instance.BeginGrapple(pi, pi.CurrentLocation, Engine.Locations.PlayerShip);
	}
	
	/// <summary>
	/// Targets the island when one exists, else an enemy ship, else Other, and starts the grapple
	/// through PauseMenu.
	/// </summary>
	internal void GrappleToLand(int ind){
		Pirate pi = Engine.instance.OurShipDATA.Crew[ind];

		Engine.Locations grappleTargetLocation = Engine.Locations.Other;
		
		if(IslandGenerator.instance.HasIsland){
			grappleTargetLocation = Engine.Locations.Island;
		} else if(IslandGenerator.instance.HasEnemyShip){
			grappleTargetLocation = Engine.Locations.EnemyShip;
		}

		PauseMenu.instance.BeginGrapple(pi, pi.CurrentLocation, grappleTargetLocation);
	}



}
