// Crew life, orders and combat on a running game: the crew's Brain, the player's mouse orders and the fights.
using System;
using System.Linq;
using UnityEngine;
using Xunit;
using static System.FormattableString;

public class CrewTests : GameTest
{
	ShipData Ship { get { return Engine.instance.OurShipDATA; } }
	Pirate Captain { get { return Ship.Captain; } }
	/// <summary>
	/// This throws if no team-0 member besides the captain exists. ToArray takes a copy, so the
	/// game changing Crew meanwhile does not break the query.
	/// </summary>
	Pirate Mate { get { return Ship.Crew.ToArray().First(p => p.STATS.TEAM == 0 && p != Ship.Captain); } }

	/// <summary>Typed into the dev console (BackQuote opens it, Escape closes it).</summary>
	void Console(params string[] commands)
	{
		Run("key BackQuote");
		foreach (string c in commands) Run("type " + c);
		Run("key Escape");
	}

	/// <summary>A point on the deck: standing on the x-th column of blocks of the ship counted from the left.</summary>
	Vector3 Deck(int x)
	{
		// Blocks are grouped by their exact x, so a column's tiles must share the same float x.
		// ElementAt throws when x is not below Columns. The point sits one unit above the column's
		// top block.
		var column = Ship.ShipItems.Where(i => i.TYPE == Tile.TileTypes.Block).GroupBy(i => i.transform.position.x).OrderBy(g => g.Key).ElementAt(x);
		return new Vector3(column.Key, column.Max(i => i.transform.position.y) + 1f, 0f);
	}

	int Columns { get { return Ship.ShipItems.Where(i => i.TYPE == Tile.TileTypes.Block).Select(i => i.transform.position.x).Distinct().Count(); } }

	/// <summary>
	/// Invariant keeps a decimal point whatever the culture. Trim drops the trailing space when no
	/// button is given, e.g. (2.5, 1) with "0" gives "mouse world 2.5 1 0".
	/// </summary>
	static string At(Vector3 p, string button = "") { return Invariant($"mouse world {p.x} {p.y} {button}").Trim(); }

	/// <summary>Waits up to 'seconds' of game time, a second at a time, until the condition holds.</summary>
	bool WaitFor(Func<bool> done, float seconds)
	{
		// The condition is checked before each one-second wait, so a wait of 8 runs at most 8
		// steps. It is checked once more after the loop, so a last wait that met it still passes.
		for (float t = 0; t < seconds && !done(); t += 1f) Run("wait 1");
		return done();
	}

	/// <summary>The console's "spawn animal" at the mouse pointer, put over 'at'.</summary>
	Pirate Spawn(string type, Vector3 at)
	{
		Run(At(at));
		Console("spawn animal " + type);
		// This counts on the new animal being appended last to Crew.
		return Ship.Crew.ToArray().Last();
	}

	[Fact]
	public void HungryCrewWalksToFoodAndEatsWhileHandlersRunAndCrewTalk()
	{
		NewGame();
		Vector3 food = Deck(1);
		ShipItemData bread = Engine.instance.ConstructTile(new Vector3(food.x, food.y, 0f), 45, true, false).GetComponent<ShipItemData>();
		Console("var ch 0.3");
		Pirate mate = Mate;
		float hunger = mate.STATS.HUNGER, xp = mate.STATS.XP, morale = mate.STATS.MORALE;
		Assert.True(hunger < mate.STATS.HUNGER_MAX * 0.5f);

		// the hungry crew walk to the bread, take portions of it and eat them
		Assert.True(WaitFor(() => mate.STATS.HUNGER > hunger + 5f, 20f), "the mate never ate");
		Assert.True(bread == null || bread.DATA1 < 10);
		Assert.True(mate.STATS.XP > xp && mate.STATS.MORALE < morale);
		// talk: bubbles appear and the crew make friends
		Assert.True(WaitFor(() => Printed("[Label/message]") && Captain.STATS.GetFriend(mate.name) != 0, 20f));

		// a bully's talk now and then hurts the one he talks to, never himself
		int c = Array.IndexOf(Ship.Crew.ToArray(), Captain), m = Array.IndexOf(Ship.Crew.ToArray(), mate);
		Captain.STATS.AddSkill("BULLY", 1);
		float capLife = Captain.STATS.LIFE, mateLife = mate.STATS.LIFE;
		// The hurt comes only now and then, so the talk is repeated up to 100 times until the
		// mate's life changes.
		for (int i = 0; i < 100 && mate.STATS.LIFE == mateLife; i++) Engine.instance.FRIEND.Talk(c, m);
		Assert.Equal(capLife, Captain.STATS.LIFE);
		float hurt = mate.STATS.LIFE;
		Assert.True(hurt < mateLife);
		// the wound heals by itself (HP regeneration)
		Assert.True(WaitFor(() => mate.STATS.LIFE > hurt, 12f));
	}

	[Fact]
	public void CaptainWalksToAClickedDeckPointAndGroupsAndTacticalOrdersMoveTheCrew()
	{
		NewGame();
		Pirate captain = Captain, mate = Mate;
		// These are the second column from each end, so both points are on the deck and away from
		// its edges.
		Vector3 left = Deck(1), right = Deck(Columns - 2);

		// a left click on the deck: the captain walks there along a path on the ship's graph
		Run(At(left, "0"), "wait 0.5");
		Assert.True(Printed("Moving captain within a location"));
		Assert.NotNull(captain.path);
		// The path must stay within the ship's span, with a one-unit margin.
		Assert.True(captain.path.vectorPath.All(p => p.x >= left.x - 1f && p.x <= right.x + 1f));
		Assert.True(WaitFor(() => Mathf.Abs(captain.prefab.transform.position.x - left.x) < 0.5f, 6f));

		// a click in the air beside the ship is refused
		Run(At(right + new Vector3(6f, 3f, 0f), "0"), "wait 1");
		Assert.True(Printed("Captain movement - no collider under clicked position"));
		Assert.True(Mathf.Abs(captain.prefab.transform.position.x - left.x) < 0.5f);

		// key 3 selects the crew's group; a right click sends it there
		Run("key Alpha3", At(right, "1"), "wait 0.5");
		Assert.Contains(mate.STATS.AI_GROUP, PauseMenu.instance.SelectedGroups);
		Assert.True(WaitFor(() => Mathf.Abs(mate.prefab.transform.position.x - right.x) < 0.6f, 8f));

		// tactical view (pause): drag the captain's order marker to a point, and he goes there once the game runs on
		Run("key Space");
		Assert.True(Simulation.instance.pause);
		int index = Array.IndexOf(Ship.Crew.ToArray(), captain);
		Run(At(right), Invariant($"click {index}_attack_tactical"), "wait 0.2", "key Space");
		Assert.False(Simulation.instance.pause);
		Assert.True(WaitFor(() => Mathf.Abs(captain.prefab.transform.position.x - right.x) < 0.6f, 8f));
	}

	/// <summary>Where a pirate stands on the island ground at x.</summary>
	static Vector3 Island(float x)
	{
		Assert.True(Physics.Raycast(new Vector3(x, 20f, 0f), -Vector3.up, out RaycastHit hit, 100f, Engine.instance.villagelayermask));
		return new Vector3(x, hit.point.y + 0.5f, 0f);
	}

	[Fact]
	public void CrewOrderedAtAFoeOnTheIslandGrappleOverAndTheRopeGoes()
	{
		NewGame();
		Pirate mate = Mate;
		// This is a point 8 units in from the island's edge, raised to stand on its ground.
		Vector3 spot = Island(Engine.instance.GetLocationEdgePosition(Engine.Locations.Island, false).x + 8f);
		Pirate crab = Spawn("crab", spot);
		Assert.Equal(Engine.Locations.Island, crab.CurrentLocation);

		// the crew's group, ordered at the crab across the water, walk to the ship's edge, fire a hook and climb over
		Run("key Alpha3", At(spot, "1"));
		Assert.True(WaitFor(() => mate.STATS.OnHook != null, 8f), "no hook fired");
		Assert.True(Printed("Shooting hook at island!"));
		Assert.True(WaitFor(() => mate.STATS.OnHook == null && mate.CurrentLocation == Engine.Locations.Island, 10f), "never landed");
		Assert.Null(crab.STATS.OnHook);
		// the rope and its end are cleared away once the pirate is off the hook
		Run("wait 3");
		Assert.Null(GameObject.Find("Rope_End"));
		Assert.Empty(UnityEngine.Object.FindObjectsOfType<Grapple>());

		// the radial menu's HOSTILE order on a townsman angers him and the townsfolk about him
		Func<Pirate, bool> human = p => p.STATS.TEAM != 0 && !Engine.instance.Pirates[p.prefab_index].animal;
		// A townsman is picked with another non-hostile human within 9 units, so the anger has
		// someone near to spread to.
		Pirate towns = Ship.Crew.ToArray().First(p => human(p) && p.STATS.TEAM != 2
			&& Ship.Crew.ToArray().Any(q => q != p && human(q) && q.STATS.TEAM != 2 && Mathf.Abs(q.prefab.transform.position.x - p.prefab.transform.position.x) < 9f));
		int hostile = Ship.Crew.ToArray().Count(p => human(p) && p.STATS.TEAM == 2);
		Run(At(towns.prefab.transform.position), "click RADIAL OPEN HOSTILE");
		Assert.Equal(2, towns.STATS.TEAM);
		// This expects at least two more: the one clicked and at least one near him.
		Assert.True(Ship.Crew.ToArray().Count(p => human(p) && p.STATS.TEAM == 2) >= hostile + 2);
	}

	[Fact]
	public void OrderedAttackFightsToTheDeathDropsLootAndTheCaptainsDeathEndsTheGame()
	{
		NewGame();
		Pirate captain = Captain, mate = Mate;
		Vector3 spot = Deck(Columns - 4);   // room to be knocked back on deck
		Pirate foe = Spawn("PirateMale", spot);
		int gold = Ship.GOLD, items = Ship.ITEMS.size;
		UnityEngine.Random.seed = 1234;   // the loot is by chance (ShipData.SpawnLoot): the fight's draws from a fixed seed

		// captain (left click) and crew (group, right click) are ordered at the foe and fight until it dies
		Run(At(foe.prefab.transform.position, "0"));
		Assert.Same(foe, captain.STATS.TARGET);
		Assert.False(Ship.IsTargetedByAnybody(foe, captain));   // the asker's own aim doesn't count
		Run("key Alpha3", At(foe.prefab.transform.position, "1"));
		Assert.Same(foe, mate.STATS.TARGET);
		Assert.True(Ship.IsTargetedByAnybody(foe, captain));
		Assert.True(WaitFor(() => !Ship.Crew.Contains(foe), 30f), "the foe never died");
		Assert.True(Printed("KillXP"));
		// Exactly one kill must be split between the captain and the mate.
		Assert.Equal(1, captain.STATS.KILLS + mate.STATS.KILLS);
		// it drops its weapon (and gold), which the crew picks up
		Assert.True(WaitFor(() => Ship.ITEMS.size > items || Ship.GOLD > gold, 10f), "no loot");

		// the captain dies: his first mate takes over; when he dies too, the game is over
		Console("set life 0.01");
		// A foe is spawned on the weakened captain so that he is fought and dies.
		Spawn("PirateMale", captain.prefab.transform.position);
		Assert.True(WaitFor(() => !Ship.Crew.Contains(captain), 20f), "the captain never died");
		Assert.True(WaitFor(() => Ship.Captain == mate, 5f));
		Assert.True(Printed("You have a new captain!"));
		// By now the mate is captain, so this time it is his death that must end the game.
		Console("set life 0.01");
		Assert.True(WaitFor(() => Engine.instance.GameOver, 25f), "no game over");
		Assert.True(Printed("GAME OVER"));
	}

	[Fact]
	public void AFoeOnDeckBeginsABattleThatIsWonWhenItDies()
	{
		NewGame();
		Assert.Equal(0, Ship.enemies);   // the town's chickens are no foes
		Pirate foe = Spawn("PirateMale", Deck(Columns - 4));
		Run("wait 0.2");
		Assert.True(Printed("OnBattleBegun"));
		Assert.Equal(1, Ship.enemies);
		Run(At(foe.prefab.transform.position, "0"));   // the captain attacks it
		Assert.True(WaitFor(() => !Ship.Crew.Contains(foe), 30f), "the foe never died");
		Run("wait 0.2");
		Assert.True(Printed("OnBattleEnded"));
		Assert.Equal((1, 1), (PlayerPrefs.GetInt("stat_CombatsBegun"), PlayerPrefs.GetInt("stat_CombatsWon")));
	}
}
