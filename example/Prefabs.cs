// The prefabs of the scene: built with the children and components that the code looks up on their clones.
// Art is blank (a MeshRenderer with a blank material stands for any drawn thing).
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using static Example.Build;

namespace Example
{
	static class Prefabs
	{
		/// <summary>The pirate (Resources "PiratePrefabs/Pirate", the PREFAB of every PirateTemplate): read by Pirate.Init and ShipData.AddCrew.</summary>
		public static void Pirate()
		{
			// The loaded asset itself is edited, so every clone made from it later carries these
			// parts. Resources.Load returns null when no asset sits at that path, and the next
			// line then throws.
			GameObject p = Resources.Load<GameObject>("PiratePrefabs/Pirate");
			// A Seeker means an earlier call already built this asset, so repeated calls add
			// nothing twice.
			if (p.GetComponent<Seeker>() != null) return;
			foreach (Type t in new[] { typeof(Rigidbody), typeof(CapsuleCollider), typeof(TweenRotation), typeof(PirateLadderLogic), typeof(Seeker) }) AddC(p, t);
			p.GetComponent<CapsuleCollider>().radius = 0.25f; p.GetComponent<CapsuleCollider>().height = 0.8f;   // a pirate's size (the clone is scaled about 2): on a deck its centre is where walking takes it (a node + 0.3)
			TweenRotation wobble = p.GetComponent<TweenRotation>();
			wobble.style = UITweener.Style.PingPong; wobble.duration = 0.3f; wobble.enabled = false;
			// NameToLayer returns -1 when no layer has that name; layer 8 is used then.
			p.layer = LayerMask.NameToLayer("Pirate") >= 0 ? LayerMask.NameToLayer("Pirate") : 8;
			Part("Sprite", typeof(MeshRenderer), typeof(Sliceable), typeof(TweenScale)).transform.parent = p.transform;
			p.transform.FindChild("Sprite").GetComponent<TweenScale>().enabled = false;   // the pause menu pulses our crew
			GameObject weapon = Part("Weapon", typeof(MeshRenderer), typeof(TweenRotation), typeof(TweenPosition), typeof(Rigidbody));
			weapon.transform.parent = p.transform;
			weapon.GetComponent<Rigidbody>().isKinematic = true;   // held; dropped on death (ShipData.KillPirate)
			weapon.GetComponent<TweenRotation>().enabled = weapon.GetComponent<TweenPosition>().enabled = false;
		}

		/// <summary>The crew portrait over a pirate's head (Engine.Emblem): the group tile, the life bar and the hunger icon.</summary>
		public static GameObject Emblem()
		{
			return Prefab("Emblem", Part("tile", typeof(MeshRenderer), typeof(AnimateTiledTexture),
				Part("life", typeof(UISprite), Part("value", typeof(UISprite))),
				Part("HungerIcon", typeof(SpriteRenderer))));
		}

		/// <summary>Floating texts: damage numbers, chat bubbles (captain name + message) and meters.</summary>
		public static void Texts(Engine e)
		{
			e.DamageText = Prefab("DamageText", typeof(Rigidbody), typeof(TweenScale), typeof(DestroyAfterSomeTime), Part("Label", typeof(UILabel)));
			e.MeterText = Prefab("MeterText", typeof(DestroyAfterSomeTime), Part("Label", typeof(UILabel)));
			e.MessageText = Prefab("MessageText", typeof(DestroyAfterSomeTime), Part("Label", typeof(UILabel), typeof(TweenScale), typeof(TweenPosition)));
			e.MessageText2 = Prefab("MessageText2", typeof(DestroyAfterSomeTime), Part("Label", typeof(TweenPosition),
				Part("message", typeof(UILabel), typeof(TweenScale)), Part("captain", typeof(UILabel), typeof(TweenScale))));
			// The true argument reaches inactive children too. Every tweener stays off until it is
			// played.
			foreach (GameObject g in new[] { e.DamageText, e.MeterText, e.MessageText, e.MessageText2 })
				foreach (UITweener t in g.GetComponentsInChildren<UITweener>(true)) t.enabled = false;
			e.DamageText.GetComponent<Rigidbody>().useGravity = false;
		}

		/// <summary>Effects: blank art that goes away by itself; a few are read into (41: the tactical overlay of a pirate).</summary>
		public static List<Effects> EffectList(string name, int count)
		{
			var list = new List<Effects>();
			// Names run "HitEffect0", "HitEffect1" and on. Every effect gets 2 as its second
			// argument except indices 57 and 74, which get 1000.
			for (int i = 0; i < count; i++) list.Add(new Effects { Effect = Effect(name + i, i == 57 || i == 74 ? 1000f : 2f) });
			return list;
		}

		/// <summary>
		/// Builds the effect lists. Each list must stay longer than the highest index read from it.
		/// OtherEffects needs at least 76 entries for indices 41, 68 and 75.
		/// </summary>
		public static void Effects(Engine e)
		{
			e.HitEffects = EffectList("HitEffect", 8);
			e.DeathEffects = EffectList("DeathEffect", 8);
			e.BloodEffects = EffectList("BloodEffect", 8);
			e.Guts = EffectList("Guts", 8);
			e.OtherEffects = EffectList("OtherEffect", 90);
			// These slots are overwritten after the list is built, so the blank effect at each of
			// them is dropped.
			e.OtherEffects[75].Effect = Prefab("ShopSign", Part("Label", typeof(UILabel)));
			e.OtherEffects[41].Effect = OverlayParts(Prefab("TacticalOverlay", typeof(Overlay), Part("StatusEffectIconRoot"),
				Part("command_attack", typeof(UIButtonMessage), typeof(BoxCollider), (Action<GameObject>)(b => b.GetComponent<UIButtonMessage>().functionName = "SelectTacticalCommand")), Part("command_move", typeof(UIButtonMessage), typeof(BoxCollider))));
			Overlay tac = Tree(e.OtherEffects[41].Effect, "Life:UISprite Hunger:UILabel").GetComponent<Overlay>();   // life bar, name (CreateTacticalHP)
			tac.Life = tac.transform.FindChild("Life").gameObject; tac.Hunger = tac.transform.FindChild("Hunger").gameObject;
			Fill(new[] { tac.gameObject });
			// a status effect's icon on the tactical overlay (Simulation.CreateStatusEffectIcons): its stack count and time left
			e.OtherEffects[68].Effect = P("StatusEffectIcon", ".:SpriteRenderer,UIButtonMessage,BoxCollider Stacks:UILabel Timer:UIFilledSprite");
		}

		/// <summary>
		/// Builds a named prefab from a spec and fills it. Ui has its own copy of this helper.
		/// </summary>
		static GameObject P(string name, string spec) { GameObject p = Tree(Prefab(name), spec); Fill(new[] { p }); return p; }

		/// <summary>The rest of the engine's prefabs and scene objects: coins, hooks, cannon balls, bullets, the ship's sail
		/// and flag, the tile painter, the tactical overlay, the world map's renderers and the shop's inner actions.</summary>
		public static void Engine(Engine e, GameObject ui)
		{
			e.Coin = P("Coin", ".:Rigidbody,SphereCollider,MeshRenderer");
			e.Coin.GetComponent<Rigidbody>().useGravity = false;
			e.Graple = P("Grapple", ".:Grapple,Rigidbody,MeshRenderer tile:MeshRenderer,AnimateTiledTexture");
			e.Graple.GetComponent<Rigidbody>().useGravity = false;
			// balls fly as GetTrajectoryVelocity aims them (its velocity given by one step's AddForce: mass = the step) and burst
			// where they land; 1 is the blast that bursts in place, 4 the swivel gun's; 2 is a thrown weapon (its sprite a child)
			// whose collider ProjectileCollider turns on; the bullets fly straight
			e.Cannons = Enumerable.Range(0, 6).Select(i => P("Cannon" + i, ".:Rigidbody,SphereCollider,MeshRenderer,DestroyAfterSome" + (i == 2 ? ",ProjectileCollider Sprite:MeshRenderer" : i != 1 && i != 4 ? ",CannonBallLanding" : ""))).ToList();
			e.RangedBullets = Enumerable.Range(0, 6).Select(i => P("Bullet" + i, ".:Rigidbody,SphereCollider,MeshRenderer,DestroyAfterSome")).ToList();
			// All twelve start with 6 and no gravity. The next loop must run after this one,
			// because it overrides gravity for four of the cannons.
			foreach (GameObject b in e.Cannons.Concat(e.RangedBullets)) { b.GetComponent<DestroyAfterSome>()._time = 6f; b.GetComponent<Rigidbody>().useGravity = false; }
			// With mass equal to the physics step, one step of AddForce (ForceMode.Force) changes
			// velocity by F * dt / m = F. For example, dt 0.02 and mass 0.02 give a change of
			// exactly F.
			foreach (int i in new[] { 0, 2, 3, 5 }) { e.Cannons[i].GetComponent<Rigidbody>().useGravity = true; e.Cannons[i].GetComponent<Rigidbody>().mass = Time.fixedDeltaTime; }
			e.Cannons[2].GetComponent<SphereCollider>().enabled = false;
			e.BloodCube = P("BloodCube", ".:Rigidbody,BoxCollider,MeshRenderer,DestroyAfterSome");
			e.BloodCube.GetComponent<DestroyAfterSome>()._time = 5f;
			e.SAILPREFAB = P("Sail", ".:MeshRenderer");
			e.PirateFlagPrefab = P("PirateFlag", ".:MeshRenderer");
			e.prefab_WalkableTop = P("WalkableTop", ".");
			e.BuriedTreasureIndicatorPrefab = P("BuriedTreasureIndicator", ".:MeshRenderer");
			e.PaintTile = Tree(Obj("PaintTile", null), ".:MeshRenderer,AnimateTiledTexture");
			// Parked far outside the scene until it is moved into place.
			e.PaintTile.transform.position = new Vector3(10000f, 10000f, 10000f);
			e.HITZONE = OverlayParts(Obj("HITZONE", ui.transform));
			// Each command adds a child such as
			// "command_attack:UIButtonMessage,BoxCollider,TweenScale", eight in all.
			Tree(e.HITZONE, ".:Overlay StatusEffectIconRoot" + string.Concat(new[] { "attack", "move", "interact", "plunder", "capture", "mount", "shovel", "tutorial" }.Select(c => " command_" + c + ":UIButtonMessage,BoxCollider,TweenScale")));
			// This must run after Tree so that all eight buttons exist. Without its true argument
			// GetComponentsInChildren skips inactive buttons.
			foreach (UIButtonMessage m in e.HITZONE.GetComponentsInChildren<UIButtonMessage>()) { m.target = e.gameObject; m.functionName = "SelectGeneralCommand"; }   // the general commands: Engine copies the move/attack button as the marker
			e.MAP = Tree(Obj("MAP", null), ".:MeshRenderer");
			e.MAP_LINUX = Tree(Obj("MAP_LINUX", null), ".:MeshRenderer");
			e.MAP_LINUX_TEX = new Texture2D(512, 512) { name = "MAP_LINUX_TEX" };   // 32 x 32 cells of 16: the new game starts at the middle cell (16, 16)
			e.water2d = Tree(Obj("WATER", null), ".:Water2D,MeshRenderer").GetComponent<Water2D>();
			e.InnerShopActons = Enumerable.Range(0, 2).Select(i => Tree(Obj("InnerShopAction" + i, ui.transform), ".:ShopActivator,TweenScale,BoxCollider,MeshRenderer tile:MeshRenderer,AnimateTiledTexture")).ToList();
			e.boarding_sprite = Tree(Obj("boarding_sprite", ui.transform), ".:UISprite").GetComponent<UISprite>();
			e.boarding_text = Tree(Obj("boarding_text", ui.transform), ".:UILabel").GetComponent<UILabel>();
		}

		// the colours ShipLibrary.PixelLogic reads from a layout (first pass: hull; second pass: what stands on it)
		static readonly Color Floor = Color.black, DeckWall = new Color(0.66f, 0.33f, 0f, 1f), Cannon = new Color(0.129f, 0.129f, 0.129f, 1f),
			Mast = new Color(0.33f, 0.33f, 1f, 1f), Spawn = new Color(1f, 0f, 0f, 1f), Chest = new Color(1f, 1f, 0f, 1f), Lamp = Color.white,
			Bombs = new Color(190.5f / 255f, 0f, 1f, 1f);
		static readonly Color[] Bosses = { new Color(235 / 255f, 182 / 255f, 1f, 1f), new Color(1f, 199 / 255f, 182 / 255f, 1f), new Color(199 / 255f, 1f, 182 / 255f, 1f), new Color(182 / 255f, 235 / 255f, 1f, 1f) };

		/// <summary>A 64x32 enemy ship layout, in its plainest form: a deck of blocks with its deck walls, a mast with a sail,
		/// cannons at the ends, their bombs, a lamp, a chest, and a spawn point per crewman (the first is its captain).</summary>
		static Texture2D Layout(int length, int crew, Color? boss)
		{
			// Rows: y 0 is floor, y 1 is what stands on the deck, y 2 to 5 is the mast. The widest
			// layout, length 26, reaches x 30 of 64.
			var t = new Texture2D(64, 32) { name = "ship" + length + "_" + crew };
			for (int x = 4; x < 4 + length; x++) { t.SetPixel(x, 0, Floor); t.SetPixel(x, 1, DeckWall); }
			t.SetPixel(3, 1, Cannon); t.SetPixel(4 + length, 1, Cannon);
			t.SetPixel(4, 0, Floor); t.SetPixel(3, 0, Floor); t.SetPixel(4 + length, 0, Floor);
			// For length 10 the mast is at x 9, and the chest is at 9 - 1 - (5 % 2) = 7.
			int mast = 4 + length / 2;
			for (int y = 2; y < 6; y++) t.SetPixel(mast, y, Mast);
			// The chest always falls on an odd x and every spawn on an even x, so they never
			// overwrite each other. The lamp (6) and bombs (5) lie left of the first spawn (8).
			t.SetPixel(6, 1, Lamp); t.SetPixel(mast - 1 - length / 2 % 2, 1, Chest); t.SetPixel(5, 1, Bombs);
			// Spawns wrap every length - 6 columns, so length must exceed 6. For length 10 with
			// crew 3 the spawns are 8, 10, 8: spawns past (length - 6) / 2 share a pixel.
			for (int i = 0; i < crew; i++) t.SetPixel(8 + (i * 2) % (length - 6), 1, Spawn);
			// The boss pixel is at length + 2. For even lengths this is past the last spawn (at
			// most x = length), and it is written last.
			if (boss != null) t.SetPixel(4 + length - 2, 1, boss.Value);
			return t;
		}

		/// <summary>ShipLibrary: the encounter ship (ShipCore) and the layouts of each difficulty tier and of the four legendary ships.</summary>
		public static void Ships(ShipLibrary lib)
		{
			lib.ShipPrefabs = new List<ShipLibraryItem> { new ShipLibraryItem { TAG = "ship", Prefab = Prefab("ShipCore"), rank = 1 } };
			// Tier t gives lengths 10 + 2(t-1) and 12 + 2(t-1), with crews t + 1 and t + 2. For
			// tier 1 that is 10 with 2 and 12 with 3.
			lib.ShipTemplates = Enumerable.Range(1, 8).Select(tier => new TierShipData { Tex = new List<Texture2D> { Layout(8 + tier * 2, 1 + tier, null), Layout(10 + tier * 2, 2 + tier, null) } }).ToList();
			// One boss layout per Bosses colour, each 24 long with crew 6.
			lib.BossShipTemplates = new List<TierShipData> { new TierShipData { Tex = Bosses.Select(b => Layout(24, 6, b)).ToList() } };
			lib.ITEMS_ARRAY = new ShipItemData[0];
		}

		/// <summary>A ship tile (Engine.TilePrefab): its frame of the tile sheet, its ShipItemData and a collider.</summary>
		public static GameObject Tile()
		{
			GameObject t = Prefab("Tile", typeof(MeshRenderer), typeof(BoxCollider), typeof(AnimateTiledTexture), typeof(ShipItemData));
			t.GetComponent<BoxCollider>().size = new Vector3(1f, 1f, 10f);   // deep enough for the rays cast down at z = 0
			return t;
		}

		/// <summary>IslandGenerator.IslandTile: the groups of island pieces by tag, at the places the code indexes by number.</summary>
		public static List<IslandTile> IslandTiles()
		{
			string[] tags = { "sand", "palm", "flower", "rock", "chest", "village", "walkable", "decor", "actions", "buriedChest", "misc", "volcano",
				"grass", "lavastone", "gift", "snow", "moss", "orientalGround", "jungleGround", "bamboo", "pineTrees", "orientalProps", "snowProps",
				"volcanoProps", "jungleProps", "mossyRocks", "snowrock" };
			var list = new List<IslandTile>();
			foreach (string tag in tags)
			{
				var tile = new IslandTile { TAG = tag, Prefab = new List<GameObject>() };
				// Sixteen prefabs per tag, named like "sand0" to "sand15".
				for (int i = 0; i < 16; i++)
				{
					GameObject p = Prefab(tag + i, typeof(MeshRenderer));
					// Setting a tag that is missing from the project's tag list throws, so
					// "shop_action", "chest", "buriedChest" and "christmasGift" must exist.
					if (tag == "actions") { p.AddComponent<ShopActivator>().tile = Part("tile", typeof(MeshRenderer)); p.GetComponent<ShopActivator>().tile.transform.parent = p.transform; p.AddComponent<AnimateTiledTexture>(); p.AddComponent<TweenScale>().enabled = false; p.tag = "shop_action"; }
					if (tag == "walkable")   // the ground that pirates walk on, a block as a ship's tile: its top 0.5 below where they stand (IslandCenter, the grapple's landing)
					{ p.layer = 15; BoxCollider g = p.AddComponent<BoxCollider>(); g.size = new Vector3(1f, 1f, 10f); }
					if (tag == "chest") p.tag = "chest";
					if (tag == "buriedChest") p.tag = "buriedChest";
					if (tag == "gift") p.tag = "christmasGift";
					tile.Prefab.Add(p);
				}
				list.Add(tile);
			}
			return list;
		}
	}
}
