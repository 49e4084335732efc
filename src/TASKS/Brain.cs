using UnityEngine;

// The crew AI on every pirate's prefab (Pirate.Init): each frame it runs the pirate's conditions, friendships,
// handlers, events, targeting and ordinary combat, and the tasks that use the ship items.
public class Brain : MonoBehaviour {
	
	private const float AGRO_RANGE = 10f;
	
	internal Pirate pirate;
	internal ShipItemData current_interactable;
	internal float current_interactable_lock;
	internal int CrapsOnProximity;
	internal int TelescopesOnProximity;
	internal int GuardsOnProximity;
	
	// one instance of each task, handler and event, made with the Brain
	// tasks on ship items
	internal IdleMoveTask IdleMoveTask = new IdleMoveTask();
	internal DumbellTask dumbellTask = new DumbellTask();
	internal FishingTask fishingTask = new FishingTask();
	internal HullRepairTask hullRepairTask = new HullRepairTask();
	internal FoodPrepareTask foodPrepareTask = new FoodPrepareTask();
	internal DrinkTask drinkTask = new DrinkTask();
	internal PillowBedTask pillowBedTask = new PillowBedTask();
	internal EatTask eatTask = new EatTask();
	internal GuardPost guardPost = new GuardPost();
	internal DrinkHealingTask drinkHealingTask = new DrinkHealingTask();
	internal CowBucket cowBucket = new CowBucket();
	internal ToiletBowlTask toiletBowlTask = new ToiletBowlTask();
	internal ToiletPaperTask toiletPaperTask = new ToiletPaperTask();
	internal Toys toys = new Toys();
	internal TelescopePost telescopePost = new TelescopePost();
	internal TrainingSwords trainingSwords = new TrainingSwords();
	internal ReadingBooks readingBooks = new ReadingBooks();
	internal PlayingCards playingCards = new PlayingCards();
	internal CaptainChair captainChair = new CaptainChair();
	internal CanonShootTask canonShootTask = new CanonShootTask();
	internal CanonArmTask canonArmTask = new CanonArmTask();
	internal ChickenNest chickenNest = new ChickenNest();
	internal CombatPoop combatPoop = new CombatPoop();
	internal CleaningTask cleaningTask = new CleaningTask();
	internal TargetingTask targetingTask = new TargetingTask();
	
	// handlers and events
	internal MoraleHandler moraleHandler = new MoraleHandler();
	internal TargetLineHandler targetLineHandler = new TargetLineHandler();
	internal ShopSignHandler shopSignHandler = new ShopSignHandler();
	internal TalkEngine talkEngine = new TalkEngine();
	internal CrapHandler crapHandler = new CrapHandler();
	internal DragObjectHandler dragObjectHandler = new DragObjectHandler();
	internal EXPHandler expHandler = new EXPHandler();
	internal HpRegenHandler hpRegenHandler = new HpRegenHandler();
	internal HungerHandler hungerHandler = new HungerHandler();
	internal LootCollectHandler lootCollectHandler = new LootCollectHandler();
	internal CowardEvent cowardEvent = new CowardEvent();
	internal TraitorEvent traitorEvent = new TraitorEvent();
	internal RobberyEvent robberyEvent = new RobberyEvent();
	internal CorruptEvent corruptEvent = new CorruptEvent();
	internal SkeletronEvent skeletronEvent = new SkeletronEvent();
	internal CowEvent cowEvent = new CowEvent();
	internal TavernEvent tavernEvent = new TavernEvent();
	
	private bool shutdown = false;
	private bool onship = false;
	private float seconddelay = 0;
	private float chasedelay = 0;
	
	internal void Initialize(Pirate pi) {
		pirate = pi;
	}
	
	void Update() {
		if (shutdown || pirate == null || pirate._remove || pirate.prefab == null || pirate.STATS.LIFE <= 0) return;
		
		// the item the pirate was busy with is free again once its lock has passed
		if (current_interactable != null && current_interactable_lock < Time.time) current_interactable = null;
		onship = pirate.prefab.transform.parent == Engine.instance.OurShipDATA.transform || pirate.CurrentLocation == Engine.Locations.EnemyShip;
		
		// conditions (one step down a second) and friendships
		bool second = seconddelay < Time.time;
		if (second) {
			seconddelay = Time.time + 1f;
			pirate.Decay();
		}
		pirate.ConditionUpdate(second);
		int index = CrewIndex();
		if (index != -1) Engine.instance.FRIEND.Simulate(index);
		
		// needs, experience, loot, talk and personality events
		hungerHandler.Update(pirate);
		hpRegenHandler.Update(pirate);
		crapHandler.Update(pirate);
		expHandler.Update(pirate);
		dragObjectHandler.Update(pirate);
		lootCollectHandler.Update(pirate);
		moraleHandler.Update(this);
		targetLineHandler.Update(this);
		shopSignHandler.Update(pirate);
		talkEngine.Update(pirate);
		cowardEvent.Update(pirate);
		traitorEvent.Update(pirate);
		robberyEvent.Update(pirate);
		corruptEvent.Update(pirate);
		skeletronEvent.Update(pirate);
		cowEvent.Update(pirate);
		tavernEvent.Update(pirate);
		if (shutdown) return;
		
		// fight (a move order forbids picking a new target for a while)
		if (pirate.dontattack < Time.time) targetingTask.Update(this, AGRO_RANGE);
		Fight();
		if (shutdown) return;
		
		// tasks on ship items
		canonShootTask.Update(this);
		canonArmTask.Update(this);
		hullRepairTask.Update(this);
		drinkHealingTask.Update(this);
		eatTask.Update(this);
		drinkTask.Update(this);
		pillowBedTask.Update(this);
		toiletBowlTask.Update(this);
		toiletPaperTask.Update(this);
		cleaningTask.Update(this);
		cleaningTask.UpdateBowl(this);
		foodPrepareTask.Update(this);
		guardPost.Update(this);
		telescopePost.Update(this);
		captainChair.Update(this);
		cowBucket.Update(this);
		chickenNest.Update(this);
		combatPoop.Update(this);
		dumbellTask.Update(this);
		trainingSwords.Update(this);
		readingBooks.Update(this);
		playingCards.Update(this);
		toys.Update(this);
		fishingTask.Update(this);
		IdleMoveTask.Update(this);
	}
	
	// The ship's fight counts, once per living pirate each frame while the game runs (when Simulation.Update resets them);
	// the Brains and the others that read them in Update run before Simulation, so each reads the whole count of the frame before.
	void LateUpdate() {
		if (shutdown || pirate == null || pirate._remove || pirate.prefab == null || pirate.STATS.LIFE <= 0) return;
		if (Simulation.instance.menu || Simulation.instance.pause) return;
		ShipData ship = Engine.instance.OurShipDATA;
		bool ours = pirate.STATS.TEAM == 0;
		if (!ours && pirate.Team != Pirate.Teams.Enemy) return;   // townsfolk, hirelings and passive animals (team 2 chickens, crabs)
		if (ship.allies == 0 && ship.enemies == 0) ship.ourhp = 0;   // the reset's 1111 holds only until the first is counted
		if (ours) {
			ship.allies++;
			ship.ourhp += pirate.STATS.LIFE;
			Engine.Locations at = pirate.CurrentLocation;
			if (at == Engine.Locations.Island) ship.allies_land++;
			else if (at != Engine.Locations.Other) ship.allies_ship++;
		}else {
			ship.enemies++;
			ship.enhp += pirate.STATS.LIFE;
		}
	}
	
	// Ordinary combat: shoot when the ranged weapon reaches and is reloaded, strike when the target is within the
	// melee weapon's range and the attack delay has passed (ShipData.TakeDamage sets both delays), else walk to it.
	private void Fight() {
		Pirate target = pirate.STATS.TARGET;
		if (target == null) return;
		if (target.prefab == null || target.STATS.LIFE <= 0) {
			pirate.STATS.TARGET = null;
			return;
		}
		if (pirate.STATS.SLEEPING || pirate.Stunned || pirate.STATS.OnHook != null || pirate.STATS.shacklepos != Vector3.zero) return;
		
		ShipData ship = Engine.instance.OurShipDATA;
		Vector3 a = pirate.prefab.transform.position;
		Vector3 b = target.prefab.transform.position;
		
		if (pirate.STATS.EQUIP2 != -1 && pirate.STATS.RangedAttackDelay < Time.time
		    && Vector2.Distance(new Vector2(a.x, a.y), new Vector2(b.x, b.y)) <= Engine.instance.Equips.ITEMS[pirate.STATS.EQUIP2].RANGE) {
			ship.SwitchToPistol(pirate);
			if (pirate.STATS.Ranged) {
				ship.TakeDamage(target, pirate);
				return;
			}
		}
		
		// melee reach: the weapon's range, at least the box in which walking stops beside the target
		float range = pirate.STATS.GetMeleeRange();
		if (pirate.STATS.EQUIP1 != -1 && Mathf.Abs(a.x - b.x) < Mathf.Max(range, 0.6f) && Mathf.Abs(a.y - b.y) < Mathf.Max(range, 1.4f)) {
			if (pirate.STATS.AttackDelay < Time.time) {
				ship.SwitchToMelee(pirate);
				if (!pirate.STATS.Ranged) ship.TakeDamage(target, pirate);
			}
		}else if (current_interactable == null && chasedelay < Time.time) {
			chasedelay = Time.time + 1f;
			pirate.GOTO(new Vector3(b.x, b.y, a.z));
		}
	}
	
	internal void Shutdown() {
		shutdown = true;
		StopAllCoroutines();
		if (targetLineHandler != null) targetLineHandler.Kill();
		if (shopSignHandler != null && shopSignHandler.ShopSign != null) Destroy(shopSignHandler.ShopSign.gameObject);
	}
	
	private int CrewIndex() {
		for (int i=0;i<Engine.instance.OurShipDATA.Crew.size;i++) {
			if (Engine.instance.OurShipDATA.Crew[i] == pirate) return i;
		}
		return -1;
	}
	
	// ----- gates for the ship-object tasks -----
	
	// a living, awake, unshackled pirate of our own crew (or of the given team) on a ship, not on a hook or in water, not under a player's order
	internal bool AllowShipObjectInteractionWithoutTarget(int team = 0) {
		Stats s = pirate.STATS;
		return !shutdown && onship && s.TEAM == team && s.LIFE > 0 && !s.SLEEPING && s.shacklepos == Vector3.zero
			&& s.OnHook == null && !s.INWATER && pirate.blocksimulation < Time.time;
	}
	
	internal bool AllowShipObjectInteraction() {
		return AllowShipObjectInteractionWithoutTarget() && pirate.STATS.TARGET == null;
	}
	
	// our gunners, and an enemy ship's (team 2) at their own cannons (FindAnyTargetForCannon aims them at our crew)
	internal bool AllowShipObjectInteractionCannon() {
		return AllowShipObjectInteractionWithoutTarget(pirate.CurrentLocation == Engine.Locations.EnemyShip ? 2 : 0) && pirate.STATS.AI_CANNON != 0;
	}
	
	// fishing wants calm: no enemies about
	internal bool AllowShipObjectInteractionFishing() {
		return AllowShipObjectInteraction() && Engine.instance.OurShipDATA.enemies == 0;
	}
	
	internal bool AllowedTileType(Tile.TileTypes type) {
		switch (type) {
		case Tile.TileTypes.Food: case Tile.TileTypes.Meal: case Tile.TileTypes.RawFood: case Tile.TileTypes.MealDrink:
		case Tile.TileTypes.DrinkBottle: case Tile.TileTypes.DrinkMedicineBottle: case Tile.TileTypes.CowBucket:
		case Tile.TileTypes.ChickenNest: case Tile.TileTypes.Bed: case Tile.TileTypes.ToiletBowl: case Tile.TileTypes.ToiletPaper:
		case Tile.TileTypes.Crap: case Tile.TileTypes.Dumbell: case Tile.TileTypes.TrainingSwords: case Tile.TileTypes.Book:
		case Tile.TileTypes.PlayingCards: case Tile.TileTypes.Toys: case Tile.TileTypes.GuardPost: case Tile.TileTypes.Telescope:
		case Tile.TileTypes.CaptainChair: case Tile.TileTypes.Cannon: case Tile.TileTypes.CannonAmmo:
			return true;
		}
		return false;
	}
	
	internal bool AllowedTileTypeRepair(Tile.TileTypes type) {
		return type == Tile.TileTypes.Hull;
	}
	
	// ----- items -----
	
	private ShipItemData[] ShipItemsHere() {
		if (pirate.prefab.transform.parent == Engine.instance.OurShipDATA.transform) return Engine.instance.OurShipDATA.ShipItems;
		return ShipLibrary.instance.ITEMS_ARRAY;
	}
	
	// the nearest usable item of the same type on the pirate's ship; the argument when there is none
	internal ShipItemData ClosestShipItemTile(ShipItemData item) {
		return Closest(item, it => it.TYPE == item.TYPE && it.CanUse(pirate, 3f));
	}
	
	// the nearest cannon in the argument's state: loaded and cooled down (ready to fire), or empty (ready to load)
	internal ShipItemData ClosestShipItemTileCannon(ShipItemData item) {
		return Closest(item, it => it.TYPE == item.TYPE && (it.DATA1 > 0) == (item.DATA1 > 0) && it.cooldown_cannonfire < Time.time && it.CanUse(pirate, 3f));
	}
	
	private ShipItemData Closest(ShipItemData item, System.Func<ShipItemData, bool> usable) {
		ShipItemData best = item;
		float bestdist = float.MaxValue;
		Vector3 pos = pirate.prefab.transform.position;
		foreach (ShipItemData it in ShipItemsHere()) {
			if (it == null) continue;
			float dist = Vector2.Distance(new Vector2(pos.x, pos.y), new Vector2(it.transform.position.x, it.transform.position.y));
			if (dist < bestdist && usable(it)) {
				best = it;
				bestdist = dist;
			}
		}
		return best;
	}
	
	// the most damaged hull piece that can be repaired; the argument when none is damaged
	internal ShipItemData ClosestHullShipItemTile(ShipItemData item) {
		ShipItemData best = item;
		int most = 0;
		foreach (ShipItemData it in ShipItemsHere()) {
			if (it == null || it.TYPE != Tile.TileTypes.Hull || it.TILE_INDEX == 48) continue;
			int damage = Engine.instance.Tiles[it.TILE_INDEX].DATA1 - it.DATA1;
			if (damage > most && it.CanUseNonNode(pirate, 2f)) {
				best = it;
				most = damage;
			}
		}
		return best;
	}
	
	// "standing at the item": wider than GOTO's no-move box (dx < 0.3, dy < 0.8), so a pirate GOTO leaves alone has arrived
	internal bool NearShipTile(Vector3 pos) {
		return NearShipTile(pos, 0.5f);
	}
	
	internal bool NearShipTile(Vector3 pos, float range) {
		Vector3 p = pirate.prefab.transform.position;
		return Mathf.Abs(p.x - pos.x) < range && Mathf.Abs(p.y - pos.y) < range + 0.5f;
	}
}
