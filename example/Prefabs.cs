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
			GameObject p = Resources.Load<GameObject>("PiratePrefabs/Pirate");
			if (p.GetComponent<Seeker>() != null) return;
			foreach (Type t in new[] { typeof(Rigidbody), typeof(CapsuleCollider), typeof(TweenRotation), typeof(PirateLadderLogic), typeof(Seeker) }) p.AddComponent(t);
			p.GetComponent<Rigidbody>().useGravity = false;
			TweenRotation wobble = p.GetComponent<TweenRotation>();
			wobble.style = UITweener.Style.PingPong; wobble.duration = 0.3f; wobble.enabled = false;
			p.layer = LayerMask.NameToLayer("Pirate") >= 0 ? LayerMask.NameToLayer("Pirate") : 8;
			Part("Sprite", typeof(MeshRenderer), typeof(Sliceable)).transform.parent = p.transform;
			GameObject weapon = Part("Weapon", typeof(MeshRenderer), typeof(TweenRotation), typeof(TweenPosition));
			weapon.transform.parent = p.transform;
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
			foreach (GameObject g in new[] { e.DamageText, e.MeterText, e.MessageText, e.MessageText2 })
				foreach (UITweener t in g.GetComponentsInChildren<UITweener>(true)) t.enabled = false;
			e.DamageText.GetComponent<Rigidbody>().useGravity = false;
		}

		/// <summary>Effects: blank art that goes away by itself; a few are read into (41: the tactical overlay of a pirate).</summary>
		public static List<Effects> EffectList(string name, int count)
		{
			var list = new List<Effects>();
			for (int i = 0; i < count; i++) list.Add(new Effects { Effect = Effect(name + i, i == 57 || i == 74 ? 1000f : 2f) });
			return list;
		}

		public static void Effects(Engine e)
		{
			e.HitEffects = EffectList("HitEffect", 8);
			e.DeathEffects = EffectList("DeathEffect", 8);
			e.BloodEffects = EffectList("BloodEffect", 8);
			e.Guts = EffectList("Guts", 8);
			e.OtherEffects = EffectList("OtherEffect", 90);
			e.OtherEffects[75].Effect = Prefab("ShopSign", Part("Label", typeof(UILabel)));
			e.OtherEffects[41].Effect = Prefab("TacticalOverlay", typeof(Overlay), Part("StatusEffectIconRoot"),
				Part("command_attack", typeof(UIButtonMessage), typeof(BoxCollider)), Part("command_move", typeof(UIButtonMessage), typeof(BoxCollider)));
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
				for (int i = 0; i < 16; i++)
				{
					GameObject p = Prefab(tag + i, typeof(MeshRenderer));
					if (tag == "actions") { p.AddComponent<ShopActivator>(); p.AddComponent<AnimateTiledTexture>(); p.AddComponent<TweenScale>().enabled = false; p.tag = "shop_action"; }
					if (tag == "walkable") { p.layer = 15; p.AddComponent<BoxCollider>().size = new Vector3(1f, 1f, 10f); }   // the ground that pirates walk on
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
