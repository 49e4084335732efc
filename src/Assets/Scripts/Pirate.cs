/*
 * Represents one character on or around the player's ship, such as the captain, crew, allies,
 * hireables, enemies and animals, by pairing a Stats record with a spawned GameObject. The team is
 * worked out from STATS.TEAM and STATS.GROUP rather than stored. Init wires components, the Brain
 * and the emblem, and needs prefab, tween_rotate and STATS set first; FromXmlElement follows that
 * order. Each frame Update handles death, the health bar and hunger icon, water and ground
 * parenting, sticking, shackles, movement, facing and the hover overlay, and returns true only
 * when the mouse hovers. GOTO asks the Seeker for a path, OnPathComplete stores it, and
 * ProcessMovement steps the transform along its waypoints.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Pathfinding;
using System.Xml;

public class Pirate {
	internal string name;
	internal int prefab_index;
	/// <summary>
	/// Most delay fields below hold absolute Time.time deadlines that are compared with Time.time.
	/// rainCheckDelay and FlipHungerIconTimer are the exceptions: they are countdowns reduced by
	/// Time.deltaTime.
	/// </summary>
	[RuntimeField]
	internal string ultimate_name = string.Empty;
	[RuntimeField]
	internal float ultimate_delay;
	[RuntimeField]
	internal int ultimate;
	/// <summary>
	/// Set by an animal stuck to this pirate, with a deadline 30 seconds ahead in
	/// ANIMAL_BOOST_TIME. ProcessMovement gives a 1.25x speed factor while the boost is "FLY ME!"
	/// and unexpired.
	/// </summary>
	[RuntimeField]
	internal string ANIMAL_BOOST = string.Empty;
	[RuntimeField]
	internal float ANIMAL_BOOST_TIME;
	/// <summary>
	/// String state. "IDLE", "MOVE" and "HOOK" are used here. While it is "HOOK", GOTO refuses new
	/// paths and Update skips idle and movement handling.
	/// </summary>
	[RuntimeField]
	internal string STATE = "IDLE";
	[RuntimeField]
	internal bool _remove = false;
	/// <summary>
	/// Until Time.time passes this value, Update skips ProcessMovement and the facing logic.
	/// </summary>
	[RuntimeField]
	internal float stuntime = 0;
	[RuntimeField]
	internal float avenger = 0;
	[RuntimeField]
	internal float maniac = 0;
	/// <summary>
	/// While this deadline is in the future, Update returns false right after the rain check and
	/// skips everything after it.
	/// </summary>
	[RuntimeField]
	internal float undersea = 0;
	[RuntimeField]
	internal bool attackplayership = false;
	[RuntimeField]
	internal bool carried = false;
	
	[RuntimeField]
	internal Vector3 GRAPPLESHOOTLOCATION;
	[RuntimeField]
	internal bool block_randompath = false;
	
	[RuntimeField]
	public float speed = 3f;
	[RuntimeField]
	public float nextWaypointDistance = 0.1f;
	/// <summary>
	/// Last destination handed to the pathfinder by GOTO or WalkOverEdge.
	/// </summary>
	[RuntimeField]
	internal Vector3 goingto = Vector3.zero;
	/// <summary>
	/// Index into path.vectorPath. OnPathComplete starts it at 1, which skips the start node, or at
	/// up to 8 when leaving an island.
	/// </summary>
	[RuntimeField]
	internal int currentWaypoint = 0;	
	/// <summary>
	/// Update clears this once the pirate has been idle for more than 2 seconds.
	/// </summary>
	[RuntimeField]
	internal float pathdelay = 0;
	
	[RuntimeField]
	internal float friendsimulatedelay = 0;
	/// <summary>
	/// Deadline for reaching the next waypoint. Each reached waypoint pushes it 2 seconds ahead,
	/// and ProcessMovement drops the path once it passes.
	/// </summary>
	[RuntimeField]
	internal float timetonextwaypoint = 0;

	// Pirate Specific Data
	[RuntimeField]
	public Engine.Locations GrappleTargetLocation = Engine.Locations.Other;
	[RuntimeField]
	private float bubbledelay = 0;
	/// <summary>
	/// Cleared by GOTO and ResetHook.
	/// </summary>
	[RuntimeField]
	internal float GrappleToIsland = 0;
	/// <summary>
	/// ResetHook sets this to 1.5 seconds after the reset.
	/// </summary>
	[RuntimeField]
	internal float graceperiod = 0;
	[RuntimeField]
	internal float dontattack = 0;
	[RuntimeField]
	internal float blocksimulation = 0;
	[RuntimeField]
	internal float impressedelay2 = 0;
	[RuntimeField]
	internal float impressedelay = 0;
	[RuntimeField]
	internal float mindsetdelay = 0;
	[RuntimeField]
	internal float hungerdelay = 0;
	/// <summary>
	/// Seconds until the hunger icon's depth is nudged again. It resets to 2 after each nudge.
	/// </summary>
	[RuntimeField]
	public float FlipHungerIconTimer = 2f;
	[RuntimeField]
	internal float cookDelay = 0;
	
	[RuntimeField]
	internal Vector3 flydistance = Vector3.zero;
	[RuntimeField]
	internal float actionDelay = 0;
	/// <summary>
	/// Throttles the visual and removal part of ConditionUpdate to once every 0.1 seconds.
	/// </summary>
	[RuntimeField]
	private float delay = 0;
	[RuntimeField]
	internal float fish_delay = 0;
	[RuntimeField]
	internal float fish_delay2 = 0;
	[RuntimeField]
	internal float doctorAura_delay = 0;
	
	[RuntimeField]
	public bool DropsTreasureMap = false;
	[RuntimeField]
	public bool DoubleRangeForNextAttack = false;
	
	internal ShipItemData DragObject;
	internal Pirate DragPirate;
	internal GameObject DragCannon;
	/// <summary>
	/// When set, Update pulls this character toward that one, hovering 1.4 units above it.
	/// IsStickiedTo scans the crew list for such references.
	/// </summary>
	internal Pirate StickTo;
	/// <summary>
	/// While null, ProcessMovement may stop the walk when the talk target is close.
	/// </summary>
	internal ShipItemData SimulationTarget;
	
	// ***** Crew Members ************
	internal Stats STATS = new Stats();
	internal GameObject prefab;
	internal PirateLadderLogic ladderLogic;
	/// <summary>
	/// Null means the pirate is not walking. Many branches stop movement by clearing it.
	/// </summary>
	internal Path path = null;
	internal TweenRotation tween_rotate = null;
	internal Sliceable SPRITE_SLICE = null;
	// hand item positions
	internal GameObject Weapon = null;
	internal TweenPosition WeaponPosTween = null;
	internal TweenRotation WeaponRotTween = null;
	// crew portrait: emblem
	internal GameObject emblem = null;
	internal AnimateTiledTexture emblemtile = null;
	internal LineRenderer fishingpole;
	/// <summary>
	/// Local z captured by Update once zzwaitime has passed. It is exposed through Z.
	/// </summary>
	private float zz = 0;

	internal Brain AI;
	internal float idleanimationtimer = 0;	
	private bool idleanimationstage = false; // false=pois päältä, true=päällä
	/// <summary>
	/// Deadline 5 seconds after first going below the water line. Zero means the timer is not
	/// running, and it resets to zero on solid ground.
	/// </summary>
	private float inwatertime = 0;
	/// <summary>
	/// Shackle release deadline. Zero means no release is pending.
	/// </summary>
	private float freedelay = 0;
	internal float eatdelay = 0;
	private GameObject light = null;
	/// <summary>
	/// Time.time when the pirate last became idle, or zero while it walks.
	/// </summary>
	internal float idled = 0;
	internal float zzwaitime = 0;
	private float stundelayanim = 0;
	private float dustdelay = 0;
	private float jump_delay = 0;
	
	/// <summary>
	/// ProcessMovement ticks this with frame time and adds LIGHT STEPS skill XP whenever it reports
	/// true.
	/// </summary>
	internal Timer LightStepsExpTimer = new Timer(1f, true);
	[RuntimeField]
	internal float rainCheckDelay = 1f;
	private Vector3 oldposmov = Vector3.zero;
	
	public enum Teams { Captain, Crew, Ally, Enemy, Hireable, Other, Pet, PassiveAnimal }
	
	public float Z {
		get { return zz; }
		set { zz = value; }
	}
	
	/// <summary>
	/// Mapping: TEAM 0 gives Captain when GROUP is 10, Pet when GROUP is 27, and Crew otherwise.
	/// TEAM 1 gives Ally. TEAM 2 gives Enemy, or PassiveAnimal when the template is both animal and
	/// passive. TEAM 3 gives Hireable, and any other value gives Other.
	/// </summary>
	public Teams Team {
		get {
			if (STATS != null) {
				switch(STATS.TEAM) {
				case 0:
					if (STATS.GROUP == 10) return Teams.Captain;
					if (STATS.GROUP == 27) return Teams.Pet;
					return Teams.Crew;
				case 1: return Teams.Ally;
				case 2:
					if (Engine.instance.Pirates[prefab_index].animal && Engine.instance.Pirates[prefab_index].passive) return Teams.PassiveAnimal;
					return Teams.Enemy;
				case 3: return Teams.Hireable;
				default: return Teams.Other;
				}
			}else return Teams.Other;
		}
	}
	
	/// <summary>
	/// True when any crew-list member with the Tavern ability stands within 7 units horizontally.
	/// Vertical distance is ignored, and a pirate with the ability counts itself at distance 0.
	/// </summary>
	public bool IsCloseToTavern {
		get {
			float dist = 7f;
			foreach(Pirate p in Engine.instance.OurShipDATA.Crew) {
				if (p.STATS.HasAbility("Tavern")) {
					if (Mathf.Abs(p.prefab.transform.position.x-prefab.transform.position.x) <= dist) return true;
				}
			}
			return false;
		}
	}
	
	/// <summary>
	/// False while parented to the player's ship or hanging on a hook, and true otherwise,
	/// including while in water.
	/// </summary>
	public bool IsOnLand {
		get {
			if (prefab.transform.parent == Engine.instance.OurShipDATA.transform) return false;
			if (STATS.OnHook != null) return false;
			return true;
		}
	}
	
	public bool IsStickiedTo {
		get {
			foreach(Pirate p in Engine.instance.OurShipDATA.Crew) {
				if (p.StickTo == this) return true;
			}
			return false;
		}
	}
	
	/// <summary>
	/// Immobile characters on either side are never hostile. Otherwise only Captain, Crew and Pet
	/// versus Enemy counts, in both directions, so Ally, Hireable, PassiveAnimal and Other return
	/// false.
	/// </summary>
	public bool IsHostileToward(Pirate target) {
		
		if (Engine.instance.Pirates[this.prefab_index].immobile || Engine.instance.Pirates[target.prefab_index].immobile) return false;
		
		if (Team == Teams.Captain || Team == Teams.Crew || Team == Teams.Pet) {
			if (target.Team == Teams.Enemy) return true;
		}
		if (Team == Teams.Enemy) {
			if (target.Team == Teams.Captain || target.Team == Teams.Crew || target.Team == Teams.Pet) return true;
		}
		
		return false;
	}
	
	/// <summary>
	/// Scans the shared character list, which holds enemies as well as crew, for characters hostile
	/// toward this one. It measures straight-line XY distance against this pirate's melee range and
	/// returns a new list, which is empty when nothing qualifies.
	/// </summary>
	public List<Pirate> GetEnemiesInMeleeRange(bool onlyInFront) {
		
		List<Pirate> l = new List<Pirate>();
		
		foreach(Pirate p in Engine.instance.OurShipDATA.Crew) {
			
			if (p == null || p.prefab == null) continue;
            
			if (p.IsHostileToward(this)) {
				
				Vector2 pos1 = new Vector2(this.prefab.transform.position.x, this.prefab.transform.position.y);
				Vector2 pos2 = new Vector2(p.prefab.transform.position.x, p.prefab.transform.position.y);
				
				float d = Vector2.Distance(pos1, pos2);
				float r = this.STATS.GetMeleeRange();
				
				// Equivalent to: not onlyInFront, or the target is in front.
				if ((onlyInFront && IsInFrontOfMe(p)) || (!onlyInFront)) {
					if (d <= r) {
						l.Add(p);
					}
				}
				
			}
		}
		
		return l;
	}
	
	public Engine.Locations CurrentLocation {
		get {
			if (prefab == null) return Engine.Locations.Other;  
			else return Engine.GetLocationAt(prefab.transform.position);
		}
	}
	
	/// <summary>
	/// Expects prefab to be instantiated with a "Weapon" child and a PirateLadderLogic, and expects
	/// STATS to be set already. It starts the timers, adds the Brain and builds the emblem.
	/// </summary>
	internal void Init() {
		
		zzwaitime = Time.time+2;

		STATS.pi = this;
		
		// The first chatter comes 15 to 50 seconds later.
		AddTalkDelay(15, 50);
		
		// init delays
		mindsetdelay = Time.time+Random.Range(1f, 2f);
		hungerdelay = Time.time+Random.Range(1f, 2f);
		friendsimulatedelay = Time.time+Random.Range(1.5f, 2f);
		
		ladderLogic = 	prefab.GetComponent<PirateLadderLogic>();
		Weapon = 		prefab.transform.FindChild("Weapon").gameObject;
		WeaponRotTween =Weapon.GetComponent<TweenRotation>();
		WeaponPosTween =Weapon.GetComponent<TweenPosition>();
		
		AI = prefab.AddComponent<Brain>();
		AI.Initialize(this);
		
		emblem = Object.Instantiate(Engine.instance.Emblem) as GameObject;
		emblemtile = emblem.GetComponentInChildren<AnimateTiledTexture>();
		
		// The emblem sprite follows the team. Crew keep their own group, allies use 0, enemies 1,
		// and hireables 9 with a random BASE_GROUP from TavernClass. Teams outside 0 to 3 keep the
		// emblem's default sprite.
		if (STATS.TEAM == 0) {
			emblemtile._sprite = STATS.GROUP;
			emblemtile.name = STATS.GROUP.ToString();
		}else if (STATS.TEAM == 1) {
			emblemtile._sprite = 0;
			STATS.GROUP = 0;
			STATS.BASE_GROUP = 0;
		}else if (STATS.TEAM == 2) {
			emblemtile._sprite = 1;
			STATS.GROUP = 1;
			STATS.BASE_GROUP = 1;
		}else if (STATS.TEAM == 3) {
			emblemtile._sprite = 9;
			STATS.GROUP = 9;
			STATS.BASE_GROUP = Engine.instance.TavernClass[Random.Range(0, Engine.instance.TavernClass.Count)];
		}
		emblemtile.ApplyOffset();

		idled = 0;
		
		path = null;
		
		STATE = "IDLE";
		STATS.FISHING = false;
		STATS.SLEEPING = false;

		PirateTemplate pt = Engine.instance.Pirates[prefab_index];
		// A template's custom melee weapon is generated only when no melee weapon is equipped yet.
		if (pt.custom_weapon_melee != -1 && STATS.EQUIP1 == -1) {
			STATS.EQUIP1 = Engine.instance.Equips.GenerateWeapon(true, (int)STATS.AGE, prefab_index, pt.custom_weapon_melee);
		}
		
	}
	
	/// <summary>
	/// Turns this character into an enemy. Immobile ones keep their group but still refresh the
	/// emblem. With others_too set, a non-animal without Thief spreads hostility to non-crew,
	/// non-enemy, non-animal characters within 9 units horizontally. Each of those spreads it
	/// further, and the recursion stops because converted characters become TEAM 2 and are skipped.
	/// </summary>
	internal void MakeHostile(bool others_too) {
		
		if (others_too && STATS.GROUP == 28) others_too = false; // red dragon chickens do not get aggrovated
		
		STATS.TEAM = 2;
		if (!Engine.instance.Pirates[prefab_index].immobile) {
			emblemtile._sprite = 1;
			STATS.GROUP = 1;
		}
		emblemtile.ApplyOffset();

		if (others_too) {
			if (STATS.ANIMAL == 0 && !STATS.HasAbility("Thief")) {
				for (int i=0;i< Engine.instance.OurShipDATA.Crew.size;i++) {
					if (Engine.instance.OurShipDATA.Crew[i].STATS.TEAM != 0 && Engine.instance.OurShipDATA.Crew[i] != this) {
						if (Engine.instance.OurShipDATA.Crew[i].STATS.TEAM != 2 && !Engine.instance.Pirates[Engine.instance.OurShipDATA.Crew[i].prefab_index].animal) {
							if (Mathf.Abs(prefab.transform.position.x - Engine.instance.OurShipDATA.Crew[i].prefab.transform.position.x) < 9f) {
								Engine.instance.OurShipDATA.Crew[i].MakeHostile(true);
							}
						}
					}
				}
			}
		}
	}
	
	/// <summary>
	/// Does nothing before Init has created the emblem, and then leaves GROUP unchanged as well.
	/// </summary>
	internal void SetGroup(int g) {
		if (emblemtile != null) {
			STATS.GROUP = g;
			emblemtile._sprite = g;
			emblemtile.ApplyOffset();
		}
	}
	
	/// <summary>
	/// TalkDelay is an absolute deadline, for example now plus a value between 15 and 50.
	/// </summary>
	internal void AddTalkDelay(float a, float b){
		STATS.TalkDelay = Time.time + Random.Range(a, b);
	}
	
	internal void Talk(string message, float a, float b) {

		// "..." is shown even for animals and non-talking templates, and it does not reset the
		// talk delay.
		if (message == "...") {
			Engine.instance.DisplayText(Color.white, message, 1, prefab.transform.position, Vector3.zero);
			return;
		}

		if (STATS.ANIMAL > 0) return;
		if (Engine.instance.Pirates[prefab_index].Talk == false) return;
		
		// Speech is shown only when the selected pirate is within 5 units horizontally. The delay
		// still resets when nothing is shown.
		if (Engine.instance.selected_pirate != -1) {
			if (Mathf.Abs(Engine.instance.OurShipDATA.Crew[Engine.instance.selected_pirate].prefab.transform.position.x - prefab.transform.position.x) < 5f) {
				
				if (STATS.voice != string.Empty && STATS.voice != "none") {
					SFX.instance.PlaySoundChannel(STATS.voice, false, Vector3.zero, STATS.voice_pitch, SFX.Channels.Voice);
				}
				Engine.instance.DisplayText2(Color.white, name, message, 3.0f, prefab.transform.position, Vector3.zero+new Vector3(0, Random.Range(2f, 4f), 0));
			}
		}
		
		AddTalkDelay(a, b);
	}
	
	internal void Talk2(string message, float a, float b) {

        const float charactersForMultiplier = 15f;
        int letterCount = message.Length;
        float mult = 1 + (letterCount / charactersForMultiplier);

		if (message == "...") {
			Engine.instance.DisplayText(Color.white, message, 2, prefab.transform.position, Vector3.zero);
			return;
		}

		// Unlike Talk, animals with prefab indexes 19 and 20 may speak.
		if (STATS.ANIMAL > 0 && prefab_index != 19 && prefab_index != 20) return;
		if (Engine.instance.Pirates[prefab_index].Talk == false) return;

		if (Engine.instance.selected_pirate != -1) {
			if (Mathf.Abs(Engine.instance.OurShipDATA.Crew[Engine.instance.selected_pirate].prefab.transform.position.x - prefab.transform.position.x) < 5f) {
				
				// && binds tighter than ||, so this reads: (the voice is set and is not "none") or
				// index 19 or index 20.
				if (STATS.voice != string.Empty && STATS.voice != "none" || prefab_index == 19 || prefab_index == 20) {
					SFX.instance.PlaySoundChannel(STATS.voice, false, Vector3.zero, STATS.voice_pitch, SFX.Channels.Voice);
				}
				
				Engine.instance.DisplayText2(Color.white, name, message, 2.5f, prefab.transform.position, Vector3.zero+new Vector3(0, Random.Range(2f, 4f), 0));
			}
		}
		
		AddTalkDelay(a, b);
	}

	internal void Decay() {
		STATS.decay_eat++;
	}
	
	/// <summary>
	/// Runs one condition tick when decrease is true. Seasick damage applies only while parented to
	/// the ship. CONDITION and CONDITION_DATA are parallel lists of names and remaining ticks, and
	/// ticks are clamped at 0.
	/// </summary>
	internal void ConditionUpdate(bool decrease) {
		
		if (decrease && prefab.transform.parent == Engine.instance.OurShipDATA.transform && STATS.HasAbility("Seasick")) {
			// Integer Random.Range excludes its maximum, so this takes 1 or 2 life. Spider poison
			// below takes 2 to 4, and bleed takes 3 to 5.
			STATS.LIFE -= Random.Range(1, 3);
			// A 1 in 3 chance.
			if (Random.Range(1, 4) == 1) {
				Talk("I am seasick...", 30, 60);
			}
		}
		
		for (int i=0;i<STATS.CONDITION_DATA.Count;i++) {
			
			if (decrease) {
				STATS.CONDITION_DATA[i]--;
				if (STATS.CONDITION_DATA[i] < 0) {
					STATS.CONDITION_DATA[i] = 0;
				}
			}
			
			if (STATS.CONDITION[i] == "spider poison" && decrease) {
				STATS.LIFE -= Random.Range(2, 5);
			}
			if (STATS.CONDITION[i] == "bleed" && decrease) {
				STATS.LIFE -= Random.Range(3, 6);
			}
			
			// Effects and expiry run at most once every 0.1 seconds, but damage above runs on
			// every decreasing call.
			if (delay < Time.time) {
				if (STATS.CONDITION[i] == "paralyze") {
					Engine.instance.OtherEffect(prefab.transform.position, 33);
					if (STATS.CONDITION_DATA[i] <= 0) {
						STATS.RemoveCondition("paralyze");
						MakeAwake();
					}else{
						MakeSleep();
					}
				}else if (STATS.CONDITION[i] == "spider poison") {
					Engine.instance.OtherEffect(prefab.transform.position+new Vector3(0, 0, 0.5f), 34);
				}else if (STATS.CONDITION[i] == "ultimate") {
					Engine.instance.OtherEffect(prefab.transform.position+new Vector3(0, 0, 0.5f), 52);
					if (STATS.CONDITION_DATA[i] <= 0) {
						STATS.RemoveCondition("ultimate");
					}
				}else if (STATS.CONDITION[i] == "bleed") {
					Engine.instance.OtherEffect(prefab.transform.position+new Vector3(0, 0, 0.5f), 36);
					if (STATS.CONDITION_DATA[i] <= 0) {
						STATS.RemoveCondition("bleed");
					}
				}
			}
		}
		
		// The gate is renewed after the loop so that every condition in this pass sees the same
		// open gate.
		if (delay < Time.time) {
			delay = Time.time+0.1f;
		}
	}
	
	/// <summary>
	/// Restarts both weapon swing tweens from their start.
	/// </summary>
	internal void MakeWeaponAnimation() {
		
		if (STATS.ANIMAL > 0 && Weapon == null) return;
		
		WeaponRotTween.enabled = true;
		WeaponRotTween.Reset();
		WeaponRotTween.Play(true);
		
		WeaponPosTween.enabled = true;
		WeaponPosTween.Reset();
		WeaponPosTween.Play(true);
	}
	
	/// <summary>
	/// The small lift and upward impulse pop the body off the floor. The rotation tween goes back
	/// to the 350 to 10 walking sway also used by FaceLastPointWhenTarget.
	/// </summary>
	internal void MakeAwake() {
		prefab.transform.position += new Vector3(0, 0.25f, 0);
		prefab.rigidbody.AddForce(new Vector3(0, 10.3f, 0), ForceMode.Impulse);
		STATS.SLEEPING = false;
		tween_rotate.from = new Vector3(0, 0, 350);
		tween_rotate.to = new Vector3(0, 0, 10);
		TakeWeaponBack();
	}
	
	/// <summary>
	/// The lying pose, 90 or 270 chosen at random, is picked only on the first transition. Dead
	/// characters get the pose but are not flagged as sleeping or disarmed.
	/// </summary>
	internal void MakeSleep() {
		if (STATS.SLEEPING == false) {
			if (Random.Range(1, 3) == 2) {
				tween_rotate.from = new Vector3(0, 0, 90);
				tween_rotate.to = new Vector3(0, 0, 90);
			}else{
				tween_rotate.from = new Vector3(0, 0, 270);
				tween_rotate.to = new Vector3(0, 0, 270);
			}
		}
		if (STATS.LIFE <= 0) {
			return;
		}

		Engine.instance.OurShipDATA.SwitchToUnarmed(this);
		
		path = null;
		STATS.SLEEPING = true;
	}

	
	internal void MakeClimb(bool left) {
		if (left == false) {
			tween_rotate.from = new Vector3(0, 0, 80);
			tween_rotate.to = new Vector3(0, 0, 100);
		}else{
			tween_rotate.from = new Vector3(0, 0, 280);
			tween_rotate.to = new Vector3(0, 0, 260);
		}
	}
	
	/// <summary>
	/// Tries ShipCenter arguments from 1.0 down in steps of 0.02 (e=14 gives 0.72) and walks to the
	/// first point the pirate can reach. If none can be reached, nothing happens.
	/// </summary>
	internal void WalkOverEdge() {
		
		for (int e=0;e<15;e++) {
			Vector3 pos = Engine.instance.OurShipDATA.ShipCenter(1 - ( (float)e/50));
			
			if (Engine.instance.OurShipDATA.CanTravelTo(prefab.transform.position, pos)) {
				GOTO(pos);
				goingto = pos;
				break;
			}
		}
	}
	
	/// <summary>
	/// Only a template named "Spiky Bush" does anything here. Every other character within 1.2
	/// units horizontally, whatever its team, takes 5% of its max life, floored, with a per-victim
	/// cooldown of about 1 second. LIFE_MAX 90 gives 4 damage, and anything below 20 gives 0.
	/// </summary>
	private void BarbPassive() {
		if (Engine.instance.Pirates[prefab_index].NAME == "Spiky Bush") {
			for (int i=0;i<Engine.instance.OurShipDATA.Crew.size;i++) {
				if (Engine.instance.OurShipDATA.Crew[i] != this && Engine.instance.OurShipDATA.Crew[i].STATS.barbdamagedelay < Time.time) {
					float dist = 1.2f;
					int dmg = Mathf.FloorToInt(Engine.instance.OurShipDATA.Crew[i].STATS.LIFE_MAX*0.05f);
					if (Mathf.Abs(Engine.instance.OurShipDATA.Crew[i].prefab.transform.position.x - prefab.transform.position.x) < dist) {
						
						SFX.instance.PlaySound2("slash3", false, Vector3.zero, Random.Range(1.6f, 2.3f));
						Engine.instance.OurShipDATA.Crew[i].STATS.barbdamagedelay = Time.time + 1 + Random.Range(-0.1f, 0.1f);
						
						Engine.instance.OurShipDATA.TakeDamage(Engine.instance.OurShipDATA.Crew[i], dmg, false);
					}
				}
			}
		}
	}
	
	/// <summary>
	/// Stops walking when the target is within the equipped weapon's range minus 0.25 on both axes,
	/// for example range 1.5 gives 1.25. The pirate keeps moving while in water.
	/// </summary>
	private void StopToAttack() {
		if (STATS.TARGET == null) return;
		if (prefab == null) return;
		if (STATS.TARGET.prefab == null) return;
		
		if (STATS.EQUIP1 == -1) return;
		float rng = (Engine.instance.Equips.ITEMS[STATS.EQUIP1].RANGE) - 0.25f;
		
		if (Mathf.Abs(prefab.transform.position.x - STATS.TARGET.prefab.transform.position.x) < rng) {
			if (Mathf.Abs(prefab.transform.position.y - STATS.TARGET.prefab.transform.position.y) < rng) {
				if (STATS.INWATER == false) {
					path = null; // Stop walking if target is within reach.
				}
			}
		}
	}
	
	private void AmISleepy() {
		if (prefab == null) return;
		
		if (zz == 0) return;
		
		Vector3 pos = prefab.transform.localPosition;
	}
	
	/// <summary>
	/// Same test as HasStatusEffect("Stun").
	/// </summary>
	public bool Stunned {
		get {
			foreach(StatusEffect se in STATS.StatusEffects) {
				if (se.Name == "Stun") return true;
			}
			return false;
		}
	}
	
	/// <summary>
	/// Death is checked first, so a dead pirate is handed to KillPirate before any other
	/// processing. The return value is true only when the hover overlay was drawn for this pirate.
	/// </summary>
	public bool Update() {
		if (prefab == null) return false;
		
		if (STATS.LIFE <= 0) {
			Engine.instance.OurShipDATA.KillPirate(this);
			return false;
		}
		
		// Breakable templates are forced to a single point of life.
		if (Engine.instance.Pirates[prefab_index].Breakable && STATS.LIFE_MAX > 1) {
			STATS.LIFE_MAX = 1;
			STATS.LIFE = 1;
		}
		
		// get wet when standing in rain without a roof
		if (Team == Teams.Captain || Team == Teams.Crew) {
			// Once per second, captain and crew cast a 200-unit ray upward against block layers.
			// With no roof and rain or storm, they gain a Wet stack, and an existing Wet effect is
			// refreshed through AddStatusEffect.
			rainCheckDelay -= Time.deltaTime;
			if (rainCheckDelay <= 0f) {
				rainCheckDelay = 1f;
				
				RaycastHit roofhit;
				int roofmask = LayerMaskHelper.OnlyIncluding(new int[] {
					LayerMask.NameToLayer("Block"),
					LayerMask.NameToLayer("VillageBlock"),
					LayerMask.NameToLayer("destroyed")
				});
				
				if (!Physics.Raycast(prefab.transform.position, Vector3.up, out roofhit, 200f, roofmask)) {
					if (WeatherController.instance.CurrentWeather.WeatherType == Weather.WeatherTypes.Rain || WeatherController.instance.CurrentWeather.WeatherType == Weather.WeatherTypes.Storm) {
						this.AddStatusEffect(new SE_Wet(15));
					}
				}
			}
		}
		
		if (STATS.AGE >= 255) STATS.XP = 0; // Skeletons and their XP
		
		if (undersea > Time.time) {
			return false;
		}
		
		// About 2 seconds after Init, the first non-zero local z is stored in zz, and capturing
		// then stops.
		if (zzwaitime != 0) {
			if (prefab.transform.localPosition.z != 0 && zzwaitime < Time.time) {
				zzwaitime = 0;
				zz = prefab.transform.localPosition.z;
			}
		}
		
		// Characters in group 10 mark their current target with an effect every 0.25 seconds.
		if (STATS.GROUP == 10 && STATS.TARGET != null && targetdelay < Time.time) {
			if (STATS.TARGET.prefab != null) {
				targetdelay = Time.time+0.25f;
				Engine.instance.OtherEffect(STATS.TARGET.prefab.transform.position+new Vector3(0, 0, -1), 57);
			}
		}
		
		Transform lifeBG = emblemtile.transform.FindChild("life");
		
		// The health bar is hidden by pushing it to z 9005 when life is full or the team is not 0
		// or 2. Otherwise its width is 2.8 times the life fraction, so 30 of 60 gives 1.4. Enemies
		// get yellow, and crew get a red-to-green blend.
		if (((int)STATS.LIFE >= (int)STATS.LIFE_MAX) || (STATS.TEAM != 0 && STATS.TEAM != 2)) {
			lifeBG.transform.position = new Vector3(lifeBG.transform.position.x, lifeBG.transform.position.y, 9005f);
		}else{
			
			Transform lifeFG = emblemtile.transform.FindChild("life").FindChild("value");
			
			lifeBG.transform.position = new Vector3(lifeBG.transform.position.x, lifeBG.transform.position.y,    0    );
			lifeFG.transform.localScale = new Vector3(2.8f*((float)STATS.LIFE / (float)STATS.LIFE_MAX), 0.4f, 1);
			
			if (STATS.TEAM == 2) {
				lifeFG.GetComponent<UISprite>().color = Color.yellow;
			}else{
				lifeFG.GetComponent<UISprite>().color = Color.Lerp(Color.red, Color.green, (float)STATS.LIFE / (float)STATS.LIFE_MAX);
			}
		}
		
		if (emblemtile != null) {
			// update hunger icon
			if (Team == Teams.Crew) {
				emblemtile.gameObject.transform
					.FindChild("HungerIcon").GetComponent<SpriteRenderer>().enabled = true;

				FlipHungerIconTimer -= Time.deltaTime;
				// Every 2 seconds the icon moves 0.05 in z, back and forth depending on the side
				// of zero it sits on.
				if (FlipHungerIconTimer <= 0f) {
					if (emblemtile.gameObject.transform.FindChild("HungerIcon").localPosition.z > 0f) {
						emblemtile.gameObject.transform.FindChild("HungerIcon").position -= new Vector3(0f, 0f, 0.05f);
					} else {
						emblemtile.gameObject.transform.FindChild("HungerIcon").position += new Vector3(0f, 0f, 0.05f);
					}
					FlipHungerIconTimer = 2f;
				}

				if (STATS.HUNGER >= STATS.HUNGER_MAX*0.5) {
					emblemtile.gameObject.transform
						.FindChild("HungerIcon").GetComponent<SpriteRenderer>().sprite
							= Resources.Load<Sprite>("HungerIcons/hungerIcon1");
					emblemtile.gameObject.transform
						.FindChild("HungerIcon").GetComponent<SpriteRenderer>().enabled = false;
				} else if (STATS.HUNGER >= STATS.HUNGER_MAX*0.25) {
					emblemtile.gameObject.transform
						.FindChild("HungerIcon").GetComponent<SpriteRenderer>().sprite
							= Resources.Load<Sprite>("HungerIcons/hungerIcon2");
				} else {
					emblemtile.gameObject.transform
						.FindChild("HungerIcon").GetComponent<SpriteRenderer>().sprite
							= Resources.Load<Sprite>("HungerIcons/hungerIcon3");
				}
			} else {
				emblemtile.gameObject.transform
					.FindChild("HungerIcon").GetComponent<SpriteRenderer>().enabled = false;
			}
		}
		
		// Imobile immortal friend
		if (Engine.instance.Pirates[prefab_index].immobile && Engine.instance.Pirates[prefab_index].passive && STATS.TARGET != null) STATS.TARGET = null;
		
		StopToAttack();
		AmISleepy();
		
		BarbPassive();
		
		// There are three cases: below y -7 counts as in the sea; with no block or ladder anywhere
		// below, the pirate is detached and flagged as in water; otherwise it stands on something
		// and the water state resets.
		if (STATS.OnHook == null) { // do not fall into water while on grapple hook
			
			RaycastHit hit;
			int m1 = LayerMaskHelper.OnlyIncluding(new int[] {
				LayerMask.NameToLayer("Block"),
				LayerMask.NameToLayer("VillageBlock"),
				LayerMask.NameToLayer("destroyed")
			});
			
			int m2 = LayerMaskHelper.OnlyIncluding(new int[] {
				LayerMask.NameToLayer("Block"),
				LayerMask.NameToLayer("VillageBlock"),
				LayerMask.NameToLayer("destroyed"),
				LayerMask.NameToLayer("Ladder")
			});
			
			// In the sea the pirate is detached, crew get Wet, and a 5-second timer starts.
			// Bubbles appear every 0.1 seconds. Once the timer runs out, PassiveID 26 drops its
			// passive item and teleports, swimmers teleport, and others lose 1 life per frame.
			if (prefab.transform.position.y < -7f) {
				
				prefab.transform.parent = null;
				
				STATS.INWATER = true;
				
				if (Team == Teams.Captain || Team == Teams.Crew) {
					this.AddStatusEffect(new SE_Wet(60));
				}
				
				if (inwatertime == 0) inwatertime = Time.time+5;
				if (bubbledelay < Time.time) {
					bubbledelay = Time.time+0.1f;
					Engine.instance.OtherEffect(prefab.transform.position+new Vector3(0, 0, -2), 8);
				}
				// Drag 1.5 is the value set on ground when idle, so the splash plays once per
				// entry, and drag 10 marks it as done.
				if (prefab.rigidbody.drag == 1.5f) {
					Engine.instance.OtherEffect(prefab.transform.position, 6);
					prefab.rigidbody.drag = 10f;
				}
				
				if (inwatertime < Time.time && inwatertime != 0) {
					if (STATS.PassiveID() == 26) {
						STATS.EQUIP3 = -1;
						TeleportToShip();
						return false;
					} else if (STATS.GetSkillLV("SWIMMING") > 0) {
						TeleportToShip();
						return false;
					} else {
						STATS.LIFE--;
					}
				}
				
				if (STATS.LIFE <= 0) {
					Engine.instance.OurShipDATA.KillPirate(this);
					MakeAwake(); // Dead Pirates DON'T Sleep!
					path = null;
				}
				
				if (path != null) {
					
					// A path already walked to its end is dropped while in water.
					if (path.vectorPath.Count <= currentWaypoint) {
						path = null;
						return false;
					}
				}
				
			} else if (!Physics.Raycast(prefab.transform.position, -Vector3.up, out hit, Mathf.Infinity, m2)) {
				prefab.transform.parent = null;
				STATS.INWATER = true;
			} else {
				
				// Crew are parented to the ship when the surface below is on the Block or
				// destroyed layer, and detached for other surfaces. The destroyed mask is tried
				// only when the block mask hits nothing.
				if (STATS.TEAM == 0) { // Crew
					Physics.Raycast(prefab.transform.position, -Vector3.up, out hit, 200, (int)(Engine.instance.blocklayermask));
					if (hit.collider == null) {
						Physics.Raycast(prefab.transform.position, -Vector3.up, out hit, 200, (int)(Engine.instance.destroymask));
					}
					
					if (hit.collider != null) {
						if (hit.collider.gameObject.layer == LayerMask.NameToLayer("Block") || hit.collider.gameObject.layer == LayerMask.NameToLayer("destroyed")) {
							if (Engine.instance.OurShipDATA.transform != prefab.transform.parent) {
								prefab.transform.parent = Engine.instance.OurShipDATA.transform;
							}
						}else{
							if(prefab.transform.parent != null) prefab.transform.parent = null;
						}
					}
				}
				
				inwatertime = 0;
				STATS.INWATER = false;
				
				// Normal ground physics is restored only when no path is being walked.
				if (path == null) {
					prefab.rigidbody.drag = 1.5f;
					prefab.rigidbody.angularDrag = 0.05f;
					prefab.rigidbody.useGravity = true;
				}
			}
			
		}
		
		if (StickTo != null) {
			
			// Within 1 by 2.5 units, the pirate closes half the gap each frame; within 5 by 5, it
			// closes 10%. Farther away it walks, with repeated GOTO calls held back by lastGOTO
			// for 1 second.
			if (
				Mathf.Abs(StickTo.prefab.transform.position.x - prefab.transform.position.x) < 1f
				&& Mathf.Abs(StickTo.prefab.transform.position.y - prefab.transform.position.y) < 2.5f
			) {
				
				path = null;
				prefab.transform.position = Vector3.Lerp(
					prefab.transform.position,
					new Vector3( StickTo.prefab.transform.position.x, StickTo.prefab.transform.position.y+1.4f, prefab.transform.position.z),
					0.5f
				);
				
				
			} else if (
				Mathf.Abs(StickTo.prefab.transform.position.x - prefab.transform.position.x) < 5f
				&& Mathf.Abs(StickTo.prefab.transform.position.y - prefab.transform.position.y) < 5f
			) {
				
				path = null;
				prefab.transform.position = Vector3.Lerp(
					prefab.transform.position,
					new Vector3( StickTo.prefab.transform.position.x, StickTo.prefab.transform.position.y+1.4f, prefab.transform.position.z),
					0.1f
				);
			} else {
				
				if (lastGOTO < Time.time) {
					GOTO(new Vector3( StickTo.prefab.transform.position.x, StickTo.prefab.transform.position.y, prefab.transform.position.z));
				}
				
			}
			
			// Check for animal boosts:
			if (STATS.GetSkillLV("FLY ME!") > 0) {
				StickTo.ANIMAL_BOOST_TIME = Time.time+30f;
				StickTo.ANIMAL_BOOST = "FLY ME!";
			}
			
			if (STATS.GetSkillLV("TAG TEAM") > 0) {
				StickTo.ANIMAL_BOOST_TIME = Time.time+30f;
				StickTo.ANIMAL_BOOST = "TAG TEAM";
			}

			if (STATS.GetSkillLV("EXECUTION") > 0) {
				StickTo.ANIMAL_BOOST_TIME = Time.time+30f;
				StickTo.ANIMAL_BOOST = "EXECUTION";
			}

			if (STATS.GetSkillLV("CUTE CAT") > 0) {
				StickTo.ANIMAL_BOOST_TIME = Time.time+30f;
				StickTo.ANIMAL_BOOST = "CUTE CAT";
			}
		}
		
		// Update Shackles
		if (STATS.shacklepos != Vector3.zero && carried == false) {
			bool conreset = true;
			for (int i=0;i<Engine.instance.OurShipDATA.ShipItems.Length;i++) {
				
				if (Engine.instance.OurShipDATA.ShipItems[i].SHACKLED > 0) {
					
					if (Mathf.Abs(Engine.instance.OurShipDATA.ShipItems[i].transform.position.x - prefab.transform.position.x) < 0.8f) {
						if (Mathf.Abs(Engine.instance.OurShipDATA.ShipItems[i].transform.position.y - prefab.transform.position.y) < 2.4f) {
							
							conreset = false;
							
							Engine.instance.OurShipDATA.ShipItems[i].shackledpirate = this;
							
							STATS.shacklepos = Engine.instance.OurShipDATA.ShipItems[i].transform.position;
							prefab.transform.position = Vector3.Lerp(prefab.transform.position, STATS.shacklepos+new Vector3(0, -0.4f, 0.4f), 0.1f);
							MakeSleep();
							freedelay = 0;
							
							break;
						}
					}
					
				}
			}
			
			// With no shackle nearby, the first frame lifts the pirate 0.6 and sets a 2-second
			// timer. After that the pirate is released to group 1 with the empty accessory
			// texture.
			if (conreset) {
				
				if (freedelay != 0 && freedelay < Time.time) {
					// release
					carried = false;
					STATS.shacklepos = Vector3.zero;
					prefab.GetComponentInChildren<Renderer>().material.SetTexture("_Acc2", Engine.instance.Equips.EMPTY);
					SetGroup(1);
					if (STATS.SLEEPING) MakeAwake();
					// The z value depends on crew size, for example 150 characters give -1.85.
					prefab.transform.position = new Vector3(prefab.transform.position.x, prefab.transform.position.y, -2+(float)Engine.instance.OurShipDATA.Crew.size/1000f);
				}else{
					if (freedelay == 0) {
						prefab.transform.position += new Vector3(0, 0.6f, 0);
						freedelay = Time.time+2;
					}
					if (STATS.SLEEPING) MakeAwake();
				}
				
			}else{
				
				// Chained
				prefab.GetComponentInChildren<Renderer>().material.SetTexture("_Acc2", Engine.instance.Equips.ROPE);
				SetGroup(11);
				
			}
		}
		
		// The emblem floats 1 unit above and 2 behind. In the menu it is moved 100 units up, out
		// of view.
		if (emblem != null && !Simulation.instance.menu) {
			emblem.transform.position = prefab.transform.position + new Vector3(0, 1, 2);
		}else if (emblem != null) {
			emblem.transform.position = prefab.transform.position + new Vector3(0, 100, 2);
		}
		
		LightUpdate();
		
		// The stun effect is respawned every 2 seconds and parented so that it follows the pirate.
		if (HasStatusEffect("Stun")) {
			if (stundelayanim < Time.time) {
				stundelayanim = Time.time + 2f;
				Engine.instance.OtherEffect(prefab.transform.position, 73).transform.parent = prefab.transform;
			}
		}
		
		// Hooked or fishing pirates skip this. Idle pirates record when idling began, and after 2
		// seconds pathdelay is cleared. Walking pirates advance unless stunned.
		if (STATE != "HOOK" && !STATS.FISHING) {
			if (path == null) {
				STATE = "IDLE";
				
				if (idled == 0) {
					idled = Time.time;
					
				}else if (idled + 2 < Time.time) {
					pathdelay = 0;
				}
				
			}else{
				idled = 0;
				if (stuntime < Time.time) {
					ProcessMovement();
				}
				
			}
		}
		
		// Facing applies only to ANIMAL 0 or 2 when awake, unhooked, off ladders and not stunned.
		// Idle pirates without a target keep their y facing but lose z tilt, pirates with a target
		// face it, and walking pirates face the waypoint.
		if (stuntime < Time.time && !ladderLogic.onladder) {
			if (STATS.ANIMAL == 0 || STATS.ANIMAL == 2) {
				
				if (STATS.SLEEPING == false && STATS.OnHook == null) {
					if (path == null) {
						if (STATS.TARGET == null) {
							tween_rotate.from = new Vector3(0, tween_rotate.from.y, 0);
							tween_rotate.to = new Vector3(0, tween_rotate.to.y, 0);
						}else {
							LookAtTarget();
						}	
					}else if (path.vectorPath.Count > currentWaypoint) {
						FaceLastPointWhenTarget();	
					}
				}
			}
		}
		
		
		bool con = true;
		// The selected pirate never shows its own hover overlay.
		if (Engine.instance.selected_pirate != -1) {
			if (Engine.instance.OurShipDATA.Crew[Engine.instance.selected_pirate] == this) {
				con = false;
			}
		}
		
		if (Engine.instance.MainCamera != null && con) {
			
			Ray ray = Engine.instance.MainCamera.ScreenPointToRay(Input.mousePosition);
			
			if (!Simulation.instance.menu && !Simulation.instance.pause && !Engine.instance.dragging) {
				
				// The hover box is 0.6 units each way around the pirate, checked in world space
				// against Engine.mouseposition.
				if (Mathf.Abs(prefab.transform.position.x - Engine.instance.mouseposition.x) < 0.6f) {
					if (Mathf.Abs(prefab.transform.position.y - Engine.instance.mouseposition.y) < 0.6f) {
						
						
						// Non-crew use the second overlay, which shows the template name for
						// breakables and animals. Crew use the first one, and its tilt tween
						// restarts when it had been parked at (1000,1000,1000). The overlay not in
						// use is moved to (100,100,100).
						if (STATS.TEAM != 0) {
							Engine.instance.CharOverlay2.enabled = 	true;
							Engine.instance.CharOverlay.enabled = 		false;
							Engine.instance.CharOverlay2.transform.position = new Vector3(Engine.instance.mouseposition.x, Engine.instance.mouseposition.y, -190)+new Vector3(3.5f, -0.5f, 0);
							Engine.instance.CharOverlay.transform.position = new Vector3(100, 100, 100);
							
							Overlay om = Engine.instance.CharOverlay2.GetComponent<Overlay>();
							om.Life.transform.localScale = new Vector3((float)STATS.LIFE/(float)STATS.LIFE_MAX*2.5f, om.Life.transform.localScale.y, om.Life.transform.localScale.z);
							
							if (Engine.instance.Pirates[prefab_index].Breakable || Engine.instance.Pirates[prefab_index].animal) {
								om.Nimi.text = Engine.instance.Pirates[prefab_index].NAME;
							}else{
								om.Nimi.text = name;
							}
							
							
							
							om.Morale.GetComponent<UILabel>().text = ((int)STATS.LIFE).ToString();
							Engine.instance.CharOverlay2.DrawUpdate();
						}else{
							
							if (Engine.instance.CharOverlay.transform.position == new Vector3(1000, 1000, 1000)) {
								if (Engine.instance.CharOverlay.GetComponent<TweenRotation>().enabled == false) {
									Engine.instance.CharOverlay.GetComponent<TweenRotation>().Reset();
									Engine.instance.CharOverlay.GetComponent<TweenRotation>().enabled = true;
									Engine.instance.CharOverlay.GetComponent<TweenRotation>().Play(true);
								}
							}
							
							Engine.instance.CharOverlay2.enabled = 	false;
							Engine.instance.CharOverlay.enabled = 		true;
							
							Engine.instance.CharOverlay2.transform.position = new Vector3(100, 100, 100);
							Engine.instance.CharOverlay.transform.position = new Vector3(Engine.instance.mouseposition.x, Engine.instance.mouseposition.y, -190)+new Vector3(4, -0.5f, 0);
							
							Overlay o = Engine.instance.CharOverlay.GetComponent<Overlay>();
							o.Life.transform.localScale = new Vector3((float)STATS.LIFE/(float)STATS.LIFE_MAX*2.5f, o.Life.transform.localScale.y, o.Life.transform.localScale.z);
							
							o.Morale.GetComponent<UILabel>().text = ((int)STATS.LIFE).ToString();
							o.Nimi.text = name;
						}
						
						return true;
						
					}
				}
			}
		}
		
		return false;
	}
	
	/// <summary>
	/// Removes vitaminAmount scurvy stacks, so 3 stacks and amount 1 leave 2, and the effect goes
	/// at 0 or below. The scurvy countdown restarts in every case.
	/// </summary>
	public void OnAteVitaminFood(int vitaminAmount=1) {
		
		if (HasStatusEffect("Scurvy")) {
			
			SE_Scurvy scurvy = GetStatusEffectByName("Scurvy") as SE_Scurvy;
			scurvy.CurrentStacks -= vitaminAmount;
			
			if (scurvy.CurrentStacks <= 0) {
				RemoveStatusEffectByName("Scurvy");
			}
		}
		STATS.RemainingScurvyTime = STATS.TotalScurvyTime;
	}
	
	public void UpdateStatusEffects(float deltaTime) {
		
		// Iterates backwards because RemoveStatusEffect shrinks the list during the loop.
		for (int i=STATS.StatusEffects.Count-1;i>=0;i--) {
			
			StatusEffect effect = STATS.StatusEffects[i];
			
			if (effect.Expired) {
				RemoveStatusEffect(effect);
			}else{
				
				if (effect.Target == null) effect.Target = this;
				
				// Covers effects inserted without AddStatusEffect, which would otherwise never get
				// OnApply.
				if (!effect.Applied) {
					effect.OnApply(this);
				}
				
				effect.Update(deltaTime);
			}
		}
		
		if (Team == Teams.Captain || Team == Teams.Crew) {
			
			// This countdown uses Time.deltaTime, not the deltaTime parameter. When it runs out,
			// another scurvy stack is added and the timer restarts.
			STATS.RemainingScurvyTime -= Time.deltaTime;
			if (STATS.RemainingScurvyTime <= 0) {
				STATS.RemainingScurvyTime = STATS.TotalScurvyTime;
				Debug.Log("Add scurvy!");
				this.AddStatusEffect(new SE_Scurvy());
				
			}
		}
	}
	
	/// <summary>
	/// Returns the first effect whose name matches exactly, or null.
	/// </summary>
	public StatusEffect GetStatusEffectByName(string name) {
		foreach(StatusEffect se in STATS.StatusEffects) {
			if (se.Name.Equals(name)) {
				return se;
			}
		}
		return null;
	}
	
	public bool HasStatusEffect(string name) {
		foreach(StatusEffect se in STATS.StatusEffects) {
			if (se.Name.Equals(name)) {
				return true;
			}
		}
		return false;
	}
	
	public void RemoveStatusEffectByName(string name) {
		StatusEffect effect = GetStatusEffectByName(name);
		if (effect != null) {
			RemoveStatusEffect(effect);
		}
	}

	/// <summary>
	/// Removes one Bleed and one Poison effect by name.
	/// </summary>
	public void RemoveAllStatusEffects() {
		RemoveStatusEffectByName("Bleed");
		RemoveStatusEffectByName("Poison");
	}

	/// <summary>
	/// Effects are unique by name. A repeat adds a stack up to the maximum and refreshes tick
	/// timers, and for Bleed it copies the new damage per tick. The passed object is then discarded
	/// without OnApply. A new effect is added, gets one stack, and is applied.
	/// </summary>
	public void AddStatusEffect(StatusEffect effect) {

		foreach(StatusEffect se in STATS.StatusEffects) {
			if (se.Name.Equals(effect.Name)) {
				if (se.CurrentStacks < se.MaximumStacks) {
					se.CurrentStacks++;
				}
				
				if (se is TickOverTimeStatusEffect) {
					TickOverTimeStatusEffect tk = (TickOverTimeStatusEffect) se;
					tk.Refresh();
				}

				// If we have a Bleed status effect already, update DPT to that of the new effect.
				if (se.Name == "Bleed") {
					SE_Bleed mySE = (SE_Bleed) se;
					SE_Bleed newSE = (SE_Bleed) effect;
					mySE.damagePerTick = newSE.damagePerTick;
				}

				
				return;
			}
		}
		
		STATS.StatusEffects.Add(effect);
		if (effect.CurrentStacks < effect.MaximumStacks) {
			effect.CurrentStacks++;
		}
		
		effect.OnApply(this);
	}
	
	/// <summary>
	/// OnRemove runs only when the effect was actually in the list, so removing it twice has no
	/// further effect.
	/// </summary>
	public void RemoveStatusEffect(StatusEffect effect) {
		if (STATS.StatusEffects.Contains(effect)) {
			STATS.StatusEffects.Remove(effect);
			effect.OnRemove(this);
		}
	}
	
	/// <summary>
	/// Puts the ranged weapon back in the ship inventory as a new entry of 1 without merging
	/// stacks, then restores the melee weapon's skin on the hand object.
	/// </summary>
	public void UnequipRanged() {
		
		if (STATS.EQUIP2 == -1) {
			Debug.Log ("Nothing to Unequip");
			return;
		}
		
		int cache = STATS.EQUIP2;
		int amount = 1;
		STATS.EQUIP2 = -1;
		
		Item item = new Item();
		item.index = cache;
		item.category = "r wep";
		item.amount = amount;
		Engine.instance.OurShipDATA.ITEMS.Add( item );
		
		if (STATS.EQUIP1 != -1) {
			int weaponSkin = (int)Engine.instance.Equips.ITEMS[STATS.EQUIP1].SKIN;
			Weapon.GetComponent<Renderer>().material.SetTexture ( "_MainTex", Engine.instance.Equips.WeaponSkins[weaponSkin] );
		}
		STATS.Ranged = false;
	}
	
	/// <summary>
	/// Returns the passive item to the ship inventory, adding to an existing "passive" stack of the
	/// same index when there is one.
	/// </summary>
	public void UnequipPassive() {
		int cache = STATS.EQUIP3;
		int empty = -1;
		STATS.EQUIP3 = empty;
		
		if (cache != -1) {
			// check if we already have a stack of this item in our inventory; if so, expand stack
			bool found = false;
			for (int ox=0;ox<Engine.instance.OurShipDATA.ITEMS.size;ox++) {
				if (Engine.instance.OurShipDATA.ITEMS[ox].index == cache && Engine.instance.OurShipDATA.ITEMS[ox].category == "passive") {
					Engine.instance.OurShipDATA.ITEMS[ox].amount++;
					found = true;
					break;
				}
			}
			if (!found) {
				Item item = new Item();
				item.index = cache;
				item.category = "passive";
				item.amount = 1;
				Engine.instance.OurShipDATA.ITEMS.Add( item );
			}
		}
	}
	
	/// <summary>
	/// Keeps the current z. The pirate is reparented only when it lands on the player ship, and any
	/// other parent is left as it was.
	/// </summary>
	public void TeleportTo(Vector3 position) {
		
		SFX.instance.PlaySound2("dive", false, Vector3.zero, Random.Range(0.8f, 1.2f));
		prefab.transform.position = new Vector3(position.x, position.y, prefab.transform.position.z);
		path = null;
		ResetHook();

		if (CurrentLocation == Engine.Locations.PlayerShip) { // Ship
			prefab.transform.parent = Engine.instance.OurShipDATA.transform;
		}
  	}
	
	public void TeleportToShip() {
		
		Vector3 position = Engine.instance.OurShipDATA.ShipCenter(0.5f);
		
		ResetHook();
		// The splash sound plays only outside the menu and while the screen fade alpha is below
		// 0.6.
		if (!Simulation.instance.menu && global::STATE.instance.FaderTweener.alpha < 0.6f) {
			SFX.instance.PlaySound2("dive", false, Vector3.zero, Random.Range(0.8f, 1.2f));
		}
		
		prefab.transform.position = new Vector3(position.x, position.y+0.5f, prefab.transform.position.z);
		prefab.transform.rotation = Quaternion.identity;
		
		// still inside ship? Move to random deck piece!
		for (int i=0;i<1000;i++) {
			int rand = Random.Range(0, Engine.instance.OurShipDATA.ShipItems.Length);
			if (Engine.instance.OurShipDATA.ShipItems[rand].TYPE == Tile.TileTypes.Wall) {
				prefab.transform.position = new Vector3(Engine.instance.OurShipDATA.ShipItems[rand].transform.position.x, Engine.instance.OurShipDATA.ShipItems[rand].transform.position.y+0.5f, prefab.transform.position.z);
				prefab.transform.rotation = Quaternion.identity;
				break;
			}
		}
		
		path = null;
	}
	
	/// <summary>
	/// Clears grapple state and destroys the rope and hook. STATS.OnHook is cleared even when the
	/// hook had no rope.
	/// </summary>
	public void ResetHook() {
		GrappleToIsland = 0;
		
		graceperiod = Time.time + 1.5f;
		GrappleTargetLocation = Engine.Locations.Other;
		prefab.rigidbody.drag = 0;
		prefab.rigidbody.angularDrag = 0.05f;
		prefab.rigidbody.useGravity = true;
		
		STATE = "IDLE";
		
		if (STATS.OnHook != null && STATS.OnHook.rope != null) {
			Engine.instance.StartCoroutine(STATS.OnHook.KillOf(true));
			Object.Destroy(STATS.OnHook.rope.gameObject);
			Object.Destroy(STATS.OnHook.gameObject);
			STATS.OnHook = null;
		}
		STATS.OnHook = null;
	}
	
	/// <summary>
	/// The torch light is created under the weapon when the melee weapon's name contains "Torch",
	/// and its world rotation is reset every frame. It is destroyed when a non-torch weapon is
	/// equipped.
	/// </summary>
	public void LightUpdate() {
		if (STATS.EQUIP1 == -1 || Engine.instance.Equips.ITEMS.Count <= STATS.EQUIP1) return;
		
		bool is_light = Engine.instance.Equips.ITEMS[STATS.EQUIP1].WEAPON_NAME.Contains("Torch");
		
		if (light != null) {
			if (is_light) {
				light.transform.eulerAngles = Vector3.zero;
			}else{
				Object.Destroy(light);
				
				light = null;
			}
		}else{
			if (is_light) {
				light = Object.Instantiate(Engine.instance.OtherEffects[35].Effect) as GameObject;
				light.transform.parent = Weapon.transform;
				light.transform.localPosition = Vector3.zero;
				light.transform.eulerAngles = Vector3.zero;
			}
		}
	}
	
	/// <summary>
	/// A y rotation of 0 faces +x and 180 faces -x, so the pirate turns toward the side the target
	/// is on.
	/// </summary>
	public void LookAtTarget() {
		if (STATS.TARGET != null)   {
			if (STATS.TARGET.prefab != null) {
				if (prefab != null) {
					
					if (STATS.TARGET.prefab.transform.position.x > prefab.transform.position.x) {
						
						tween_rotate.from = new Vector3(0, 0, 0);
						tween_rotate.to = new Vector3(0, 0, 0);
					}else{
						
						tween_rotate.from = new Vector3(0, 180, 0);
						tween_rotate.to = new Vector3(0, 180, 0);
					}
				}
			}
		}
	}

	/// <summary>
	/// Any non-zero y rotation counts as facing -x. A target at exactly the same x is never in
	/// front.
	/// </summary>
	public bool IsInFrontOfMe(Pirate target) {
		
		if (target == null || target.prefab == null || this.prefab == null) return false;

		if (prefab.transform.rotation.eulerAngles.y != 0.0f) {
			if (target.prefab.transform.position.x < prefab.transform.position.x) {
				return true;
			}else { 
				return false;
			}
		} else {
			if (target.prefab.transform.position.x > prefab.transform.position.x){
				return true;
			}else { 
				return false;
			}
		}
	}
	
	public bool IsAnimal() {
		return Engine.instance.Pirates[prefab_index].animal;
	}
	
	/// <summary>
	/// Restores the melee weapon's texture on the hand object, looking the object up again when the
	/// cached reference is gone.
	/// </summary>
	public void TakeWeaponBack() {
		int weaponSkin = STATS.EQUIP1 != -1 ? Engine.instance.Equips.ITEMS[STATS.EQUIP1].SKIN : -1;
		if (Weapon == null) Weapon = prefab.transform.FindChild("Weapon").gameObject;
		
		if (Weapon != null) {
			Material mata = Weapon.GetComponent<Renderer>().material;
			if (weaponSkin != -1) mata.SetTexture ( "_MainTex", Engine.instance.Equips.WeaponSkins[weaponSkin] );
			STATS.Ranged = false;
		}
	}
	
	/// <summary>
	/// Waits while the weapon swing tween runs. The 0.15 dead band stops flipping when the waypoint
	/// is almost straight above or below.
	/// </summary>
	public void FaceLastPointWhenTarget() {
		if (path == null) return;
		if (path.vectorPath.Count <= currentWaypoint) return;
		if (WeaponRotTween.enabled) return;
		
		if (Mathf.Abs(path.vectorPath[currentWaypoint].x - prefab.transform.position.x) > 0.15f) {
			if (path.vectorPath[currentWaypoint].x > prefab.transform.position.x) {
				tween_rotate.from = new Vector3(0, 0, 350);
				tween_rotate.to = new Vector3(0, 0, 10);
			}else{
				tween_rotate.from = new Vector3(0, 180, 350);
				tween_rotate.to = new Vector3(0, 180, 10);
			}
		}
	}
	
	internal float targetdelay = 0;
	internal float lastGOTO = 0;
	
	/// <summary>
	/// Asks for a path without blocking, and OnPathComplete stores the result later. Targets within
	/// 0.3 by 0.8 units are ignored, and Vector3.zero counts as no destination. A sleeping selected
	/// pirate is woken first, so the player's order still goes through.
	/// </summary>
	public void GOTO(Vector3 pos) {
		if (STATE == "HOOK" || Stunned) return;
		if (STATS.TakingDamage2) return;
		if (prefab == null) return;
		
		if (Mathf.Abs(pos.x - prefab.transform.position.x) < 0.3f) {
			if (Mathf.Abs(pos.y - prefab.transform.position.y) < 0.8f) {
				return;
			}
		}

		if (Engine.instance.selected_pirate != -1) {
			if (Engine.instance.OurShipDATA.Crew[Engine.instance.selected_pirate] == this && STATS.SLEEPING) {
				MakeAwake();
			}
		}

		if (pos == Vector3.zero || STATS.SLEEPING || Engine.instance.Pirates[prefab_index].immobile) {
			return;
		}

		NNInfo nn = AstarPath.active.GetNearest(pos);

		// The destination must lie on a walkable node connected to the pirate's own node.
		if (nn.node == null || !nn.node.walkable || !CanTravelTo(pos)) {
			return;
		}
		
		Seeker seeker = prefab.GetComponent<Seeker>();
		seeker.StartPath(prefab.transform.position, pos, OnPathComplete);
		
		GrappleToIsland = 0;

		goingto = pos;
		
		lastGOTO = Time.time+1f;
		
		idleanimationtimer = Time.time+4f;
	}
	
	/// <summary>
	/// Both checks are inclusive, forming a box rather than a circle.
	/// </summary>
	public bool IsWithinRange(Vector3 position, float radius) {
		return IsWithinRange(position, radius, radius);
	}
	
	public bool IsWithinRange(Vector3 position, float xDist, float yDist) {
		if (Mathf.Abs(position.x - prefab.transform.position.x) <= xDist) {
			if (Mathf.Abs(position.y - prefab.transform.position.y) <= yDist) {
				return true;
			}
		}
		return false;
	}
	
	internal void RandomRotate() {
		
		if (Random.Range(1, 3) == 2) {
			tween_rotate.from = new Vector3(0, 180, 0);
			tween_rotate.to = new Vector3(0, 180, 0);
		}else{
			tween_rotate.from = new Vector3(0, 0, 0);
			tween_rotate.to = new Vector3(0, 0, 0);
		}
	}
	
	/// <summary>
	/// Moves the transform directly by pers units per call, one axis at a time. Speed starts at
	/// 0.05 times the template's base_speed, for example 2 gives 0.1, is floored at 0.05, has
	/// ability multipliers applied, and is capped at 0.19.
	/// </summary>
	private void ProcessMovement() {
		if (path == null) return;
		if (STATS.SLEEPING) return;
		if (STATS.TakingDamage) return;
		
		if (ladderLogic.onladder) {
			prefab.rigidbody.velocity = Vector3.zero;
		}
		
		// A path is dropped when it is finished or when 2 seconds pass without reaching a
		// waypoint.
		if (currentWaypoint >= path.vectorPath.Count || timetonextwaypoint != 0 && timetonextwaypoint < Time.time) {
			path = null;
			return;
		}

		// For pirates that are not selected and have no simulation target, the walk ends within
		// 1.4 units of the talk partner.
		if (Engine.instance.selected_pirate != -1 && SimulationTarget == null) {
			if (STATS.talk_target != -1 && STATS.talk_target < Engine.instance.OurShipDATA.Crew.size) {
				if (this != Engine.instance.OurShipDATA.Crew[Engine.instance.selected_pirate]) {
					if (Mathf.Abs(Engine.instance.OurShipDATA.Crew[STATS.talk_target].prefab.transform.position.x - prefab.transform.position.x) < 1.4f) {
						path = null;
						return;
					}
				}
			}
		}

		if (STATS.TARGET != null) {
			if (STATS.TARGET.prefab == null) {
				path = null;
				return;
			}
			// Closer than 0.6 by 1.4 units to the target, the walk stops.
			if (Mathf.Abs(prefab.transform.position.x - STATS.TARGET.prefab.transform.position.x) < 0.6f) {
				if (Mathf.Abs(prefab.transform.position.y - STATS.TARGET.prefab.transform.position.y) < 1.4f) {
					path = null;
					return;
				}
			}
		}
		
		idleanimationtimer = Time.time + 1f;
		STATE = "MOVE";
		idled = 0;
		
		float walklimit = 0.1f;
		
		Vector3 targetrot = path.vectorPath[currentWaypoint];
		// The pirate aims 0.3 above the waypoint. The vertical tolerance is 0.1 on a ladder, 0.5
		// off it, and 1.1 when off the ship while an island exists.
		float goposy = targetrot.y+0.3f;
		float limit2 = 0;
		bool climb = true;
		if (!ladderLogic.onladder) limit2 = 0.4f;
		if (prefab.transform.parent != Engine.instance.OurShipDATA.transform && IslandGenerator.instance.HasIsland) limit2 = 1f;
		
		float pers = 0.05f * Engine.instance.Pirates[prefab_index].base_speed;

		if (Engine.CurrentRuleset == Engine.Rulesets.Classic) {
			// Classic adds (AGI-VIT)/2000, so AGI 30 and VIT 10 add 0.01.
			pers  += ((float)STATS.AGI - STATS.VIT) / 10f / 200f;
		}
		if (Engine.CurrentRuleset == Engine.Rulesets.Balanced) {
			// Balanced adds 1% per agility point, so 0.1 at 20 AGI becomes 0.12. Each scurvy stack
			// after the first removes 10%, so 3 stacks turn 0.12 into 0.096.
			pers += pers * 0.01f * STATS.ACTUAL_AGI;
			if (HasStatusEffect("Scurvy")) {
				SE_Scurvy se =  GetStatusEffectByName("Scurvy") as SE_Scurvy;
				if (se != null) {
					pers -= (pers * ((se.CurrentStacks - 1) * 0.1f));
				}
			}
		}

		if (pers < 0.05f) pers = 0.05f;
		
		if (STATS.PassiveID() == 9) pers *= 1.25f; // Ramirez bonus
		if (STATS.HasAbility("Fast")) pers *= 1.25f;
		
		if (STATS.GetSkillLV("LIGHT STEPS") > 0) {
			float multiplier = 1 + 0.1f * STATS.GetSkillLV("LIGHT STEPS");
			pers *= multiplier;

			if (LightStepsExpTimer.Tick(Time.deltaTime)) {
				STATS.AddSkillXP("LIGHT STEPS", 2);
			}

		}
		if (STATS.HasAbility("Slow")) {
			pers *= 0.75f;
		}
		if (STATS.GetSkillLV("FAT") > 0) {
			pers *= 0.7f;
		}
		if (STATS.GetSkillLV("ROAM") > 0) {
			pers *= 1.25f;
		}
		if (STATS.HasAbility("Old")) {
			pers *= 0.75f;
		}
		if (STATS.PassiveID() == 41) { // --- Ruffneck passive
			pers *= 0.5f;
		}
		
		if (ANIMAL_BOOST == "FLY ME!" && ANIMAL_BOOST_TIME > Time.time) {
			pers *= 1.25f;
		}
		
		if (pers > walklimit*1.9f)
			pers = walklimit*1.9f;
		
		float limit011 = 0;
		
		if (!STATS.TakingDamage && !STATS.INWATER) {
			
			float mathabsX = Mathf.Abs(prefab.transform.position.x - targetrot.x);
			if (mathabsX > walklimit) {
				
				float temp01 = pers;
				if (targetrot.x < prefab.transform.position.x) {
					temp01 *= -1;
				}
				
				prefab.transform.position += new Vector3(temp01, 0, 0);
				if (CurrentLocation == Engine.Locations.Island) {
					if (IslandGenerator.instance.HasIsland && IslandGenerator.instance.CurrentIsland.IslandType == IslandData.IslandTypes.SnowIsland) {
						Engine.instance.OtherEffect(prefab.transform.position+new Vector3(0, -0.7f, 0), 71); // tiny water ripple
					}else {
						Engine.instance.OtherEffect(prefab.transform.position+new Vector3(0, -0.7f, 0), 30); // tiny dust ripple
					}
				}
			}

			float mathabsY = Mathf.Abs(prefab.transform.position.y - goposy);
			if (mathabsY > walklimit+limit2) {
				
				float temp02 = pers;
				if (goposy < prefab.transform.position.y) {
					temp02 *= -1;
				}
				
				// Zeroing velocity stops gravity or leftover impulses from adding to the scripted
				// vertical step.
				prefab.transform.position += new Vector3(0, temp02, 0);
				prefab.rigidbody.velocity = Vector3.zero; // speed fix
			}
			
			mathabsX = Mathf.Abs(prefab.transform.position.x - targetrot.x);
			mathabsY = Mathf.Abs(prefab.transform.position.y - goposy);
			
			// Once the pirate is within tolerance on both axes, it moves on to the next waypoint
			// with a fresh 2-second allowance.
			if (mathabsX <= walklimit && mathabsY <= (walklimit+limit2)) {
				currentWaypoint++;
				timetonextwaypoint = Time.time+2f;
			}else{
				
				// slow down if we walk over edge
				int m1 = LayerMaskHelper.OnlyIncluding(new int[] {
					LayerMask.NameToLayer("Block"),
					LayerMask.NameToLayer("destroyed"),
					LayerMask.NameToLayer("VillageBlock")
				});
				
				RaycastHit hitd = new RaycastHit();
				
				if (CurrentLocation == Engine.Locations.Island) {
					return;
				}
				
				// Seven one-unit rays in the facing direction, from 0.2 to 0.8 below, look for
				// blocks. If one hits while the body is moving, the pirate is nudged up by 0.025.
				// Islands skip this check.
				for (int i=0;i<7;i++) {
					if (tween_rotate.from.y == 180) {
						Physics.Raycast(prefab.transform.position+new Vector3(0, -0.2f-((float)i/10), 0), new Vector3(-1, 0, 0), out hitd, 1f, m1);
					}else{
						Physics.Raycast(prefab.transform.position+new Vector3(0, -0.2f-((float)i/10), 0), new Vector3(1, 0, 0), out hitd, 1f, m1);
					}
					
					if (hitd.collider != null && prefab.rigidbody.velocity != Vector3.zero) {
						prefab.transform.position = Vector3.Lerp(prefab.transform.position, prefab.transform.position+new Vector3(0f, 0.5f, 0f), 0.05f);
						break;
					}
				}
			}
		}
	}
	
	/// <summary>
	/// Checks only that the nearest graph nodes to here and to pos are connected. It does not check
	/// the route length or whether pos itself is walkable.
	/// </summary>
	public bool CanTravelTo(Vector3 pos) {
		if (prefab == null) {
			Debug.Log("CanTravelTo: Pirate prefab was null!");
			return false;
		}
		
		NNInfo nearest1 = AstarPath.active.GetNearest(prefab.transform.position, NNConstraint.Default);
		NNInfo nearest2 = AstarPath.active.GetNearest(pos, NNConstraint.Default);
		
		if (nearest1.node != null && nearest2.node != null) { // null will crash = terminate script
			if (PathUtilities.IsPathPossible(nearest1.node, nearest2.node)) {
				return true;
			}else{
				return false;
			}
		}else{
			return false;
		}
	}
	
	public void OnPathComplete(Path p) {
		// Failed paths are ignored, which leaves any previous path in place.
		if (!p.error) {
			
			timetonextwaypoint = Time.time + 2;
			
			path = p;
			currentWaypoint = 1;
			
			// climb off island
			if (CurrentLocation == Engine.Locations.Island && STATS.TARGET == null) {
				
				// When leaving an island without a target, the first waypoints are skipped. Short
				// paths jump to the second-to-last point, or to 0.
				currentWaypoint = 8; // skip some waypoints
				if (currentWaypoint >= path.vectorPath.Count) {
					currentWaypoint = path.vectorPath.Count-2;
					if (currentWaypoint < 0) currentWaypoint = 0;
				}
			}
			
			// Intermediate points more than 0.05 above the previous point are raised 0.7. Because
			// the previous point may already be raised, ys of 0, 1, 1 become 0, 1.7, 1. The first
			// and last points are not changed.
			if (path.vectorPath.Count > 2) {
				for(int i=1;i<path.vectorPath.Count-1;i++) { 
					Vector3 prev = path.vectorPath[i-1];
					
					float limit001 = prev.y+0.05f;
					
					Vector3 point2 = path.vectorPath[i];
					if (limit001 < point2.y) {
						path.vectorPath[i] += new Vector3(0, 0.7f, 0);
					}
				}
			}
			
			STATS.FISHING = false;
		}
	}
	
	/// <summary>
	/// Flashes the hit tint, blue for team 0 and red otherwise. Its alpha fades from 1 to 0 over
	/// 0.25 seconds, so with 0.125 seconds left it is 0.5. A stagger holds TakingDamage2 for 0.5
	/// seconds more, which blocks GOTO.
	/// </summary>
	internal System.Collections.IEnumerator DamageEffect(bool stagger) {
		if (stagger) {
			Engine.instance.OtherEffect(prefab.transform.position, 73).transform.parent = prefab.transform;
		}
		
		STATS.TakingDamage2 = true;
		
		Material ma = prefab.GetComponentInChildren<Renderer>().material;
		float delay = Time.time + 0.25f;
		while(delay > Time.time) {
			
			if (STATS.TEAM == 0) {
				ma.SetColor("_Hit", new Color(0f, 0f, 1f, Mathf.Lerp(1f, 0f, 1f-( (delay-Time.time)*4) ) ));
			}else {
				ma.SetColor("_Hit", new Color(1f, 0f, 0f, Mathf.Lerp(1f, 0f, 1f-( (delay-Time.time)*4) ) ));
			}
			yield return new WaitForSeconds(0.01f);
		}
		ma.SetColor("_Hit", new Color(1f, 0f, 0f, 0f));
		
		if (stagger) {
			yield return new WaitForSeconds(0.5f);
		}
		
		STATS.TakingDamage2 = false;
		
		STATS.TakingDamage = false;
	}

	/// <summary>
	/// Writes only the name, prefab_index, world position and Stats. Everything else is rebuilt on
	/// load.
	/// </summary>
	public XmlElement ToXmlElement(XmlDocument doc)
	{
		XmlElement element = doc.CreateElement("Pirate");
		element.SetAttribute("name", this.name);
		element.SetAttribute("prefab_index", this.prefab_index.ToString());
		element.SetAttribute("Position", this.prefab.transform.position.ToString());
		
		XmlElement stats = QDUtilities.ToXmlElement(this.STATS, doc);
		element.AppendChild(stats);
		
		return element;
	}
	
	/// <summary>
	/// Order matters. The prefab must exist before position and components are read, STATS must be
	/// replaced before Init reads TEAM and GROUP, and SetGroup works only after Init has created
	/// the emblem. A missing prefab_index keeps the current value.
	/// </summary>
	public void FromXmlElement(XmlElement element)
	{
		if (element.HasAttribute("name")) {
			this.name = element.GetAttribute("name");
		}
		if (element.HasAttribute("prefab_index")) {
			this.prefab_index = int.Parse(element.GetAttribute("prefab_index"));
		}
		
		this.prefab = Object.Instantiate(Engine.instance.Pirates[this.prefab_index].PREFAB) as GameObject;
		this.prefab.name = this.name;
		
		this.tween_rotate = prefab.GetComponent<TweenRotation>();
		this.SPRITE_SLICE = prefab.GetComponentInChildren<Sliceable>();
		
		if (element.HasAttribute("Position")) {
			this.prefab.transform.position = QDUtilities.Vector3FromString(element.GetAttribute("Position"));
		}
		
		XmlElement statselement = element["Stats"];
		if (statselement != null)
		{
			Stats temp = new Stats();
			QDUtilities.FromXmlElement(temp, statselement);
			this.STATS = temp;
		}
		
		this.Init();
		
		Engine.instance.OurShipDATA.RandomizeLook(this, this.prefab_index, false);

		SetGroup(this.STATS.GROUP);
	}
}
