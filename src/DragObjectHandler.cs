/*
 * Runs each tick for a pirate, keeping a carried cannon or object beside it and switching the
 * pirate to unarmed. A carried crap tile is thrown at the current target with knockback and 15–19
 * damage, or thrown upward when nothing blocks the sky and the pirate is off a ladder; otherwise
 * the pirate walks over an edge. Meal and drink objects are used up one portion per second through
 * DATA1, and an object with DATA1 at zero or below is destroyed first. When nothing is carried,
 * the weapon is given back once, tracked by taken.
 */
using UnityEngine;

public class DragObjectHandler
{
	private float eatdelay;

	private bool taken;

	internal void Update(Pirate pirate)
	{
		if (pirate.DragCannon != null)
		{
			this.taken = false;
			Engine.instance.OurShipDATA.SwitchToUnarmed(pirate);
			// A dragged cannon is snapped each frame half the facing direction sideways, one unit
			// down and one unit forward in z, and nothing else runs that frame.
			pirate.DragCannon.transform.position = pirate.prefab.transform.position + new Vector3(pirate.prefab.transform.right.x / 2f, -1f, -1f);
			return;
		}
		if (pirate.DragObject != null)
		{
			this.taken = false;
			pirate.DragObject.Use(pirate, 2f);
			pirate.DragObject.transform.eulerAngles = new Vector3(0f, 180f, 0f);
			// Lerping 20% per frame makes the object trail smoothly to its hold point. Zeroing
			// velocity stops physics from pulling it away.
			pirate.DragObject.transform.position = Vector3.Lerp(pirate.DragObject.transform.position, pirate.prefab.transform.position + new Vector3(pirate.prefab.transform.right.x / 2f, -0.4f, -1f), 0.2f);
			pirate.DragObject.transform.GetComponent<Rigidbody>().velocity = Vector3.zero;
			Engine.instance.OurShipDATA.SwitchToUnarmed(pirate);
			if (pirate.DragObject.TYPE == Tile.TileTypes.Crap)
			{
				RaycastHit raycastHit;
				// At a target, the crap gets an impulse of 5–9 toward it. Its collider is turned
				// off, constraints are freed and it is unparented, and it is set to go 20 seconds
				// later.
				if (pirate.STATS.TARGET != null)
				{
					Engine.instance.ShakeMainCamera(new Vector3(0.3f, 0f, 0f));
					SFX.instance.PlaySound2("rock", false, Vector3.zero, (float)UnityEngine.Random.Range(3, 4));
					if (pirate.DragObject.gameObject.GetComponent<IfAboveThenSlow>() == null)
					{
						pirate.DragObject.gameObject.AddComponent<IfAboveThenSlow>();
					}
					float d = UnityEngine.Random.Range(10, 40);
					float d2 = UnityEngine.Random.Range(10, 40);
					Vector3 force = (pirate.STATS.TARGET.prefab.transform.position - pirate.prefab.transform.position).normalized * (float)UnityEngine.Random.Range(5, 10);
					pirate.DragObject.collider.enabled = false;
					pirate.DragObject.transform.GetComponent<Rigidbody>().constraints = RigidbodyConstraints.None;
					pirate.DragObject.transform.GetComponent<Rigidbody>().AddForce(force, ForceMode.Impulse);
					pirate.DragObject.transform.parent = null;
					pirate.idled = 0f;
					DestroyAfterSomeTime destroyAfterSomeTime = pirate.DragObject.gameObject.AddComponent<DestroyAfterSomeTime>();
					destroyAfterSomeTime.del2 = Time.time + 20f;
					destroyAfterSomeTime.manual = true;
					pirate.DragObject = null;
					pirate.TakeWeaponBack();
					// The target is shoved away with a slight upward tilt and takes 15–19 damage
					// through the ship.
					pirate.STATS.TARGET.prefab.GetComponent<Rigidbody>().AddForce((Vector3.Normalize(pirate.STATS.TARGET.prefab.transform.position - pirate.prefab.transform.position) + new Vector3(0f, 0.15f, 0f)) * (float)UnityEngine.Random.Range(400, 450), ForceMode.Force);
					Engine.instance.OurShipDATA.TakeDamage(pirate.STATS.TARGET, UnityEngine.Random.Range(15, 20), false);
					return;
				}
				else if (!Physics.Raycast(pirate.prefab.transform.position, Vector3.up, out raycastHit, float.PositiveInfinity, Engine.instance.blocklayermask) && !pirate.ladderLogic.onladder)
				{
					// This throw needs no target, nothing on blocklayermask overhead and the
					// pirate off a ladder. It goes up and along +x with 5–9 on each axis.
					Engine.instance.ShakeMainCamera(new Vector3(0.3f, 0f, 0f));
					SFX.instance.PlaySound2("rock", false, Vector3.zero, (float)UnityEngine.Random.Range(3, 4));
					if (pirate.DragObject.gameObject.GetComponent<IfAboveThenSlow>() == null)
					{
						pirate.DragObject.gameObject.AddComponent<IfAboveThenSlow>();
					}
					float x = UnityEngine.Random.Range(5, 10);
					float y = UnityEngine.Random.Range(5, 10);
					Vector3 force2 = new Vector3(x, y, 0f);
					pirate.DragObject.collider.enabled = false;
					pirate.DragObject.transform.GetComponent<Rigidbody>().constraints = RigidbodyConstraints.None;
					pirate.DragObject.transform.GetComponent<Rigidbody>().AddForce(force2, ForceMode.Impulse);
					pirate.DragObject.transform.parent = null;
					pirate.idled = 0f;
					pirate.currentWaypoint = 9999;
					DestroyAfterSomeTime destroyAfterSomeTime2 = pirate.DragObject.gameObject.AddComponent<DestroyAfterSomeTime>();
					destroyAfterSomeTime2.del2 = Time.time + 20f;
					destroyAfterSomeTime2.manual = true;
					pirate.DragObject = null;
					pirate.TakeWeaponBack();
					return;
				}
				// When blocked, the crap stays carried, and a pirate with no path walks over an
				// edge.
				if (pirate.path == null)
				{
					pirate.WalkOverEdge();
				}
			}
			else if (pirate.DragObject.DATA1 <= 0)
			{
				// Checked before eating, so an object with no portions left is removed and never
				// consumed.
				UnityEngine.Object.Destroy(pirate.DragObject.gameObject);
				pirate.DragObject = null;
				pirate.TakeWeaponBack();
				return;
			}
			Tile tile = Engine.instance.Tiles[pirate.DragObject.TILE_INDEX];
			// eatdelay paces use to one portion per second. It is pushed forward while nothing is
			// carried, so a newly picked item waits a second before the first bite.
			if (pirate.DragObject.TYPE == Tile.TileTypes.Meal && this.eatdelay < Time.time)
			{
				this.eatdelay = Time.time + 1f;
				SFX.instance.PlaySound2("eating" + UnityEngine.Random.Range(1, 3).ToString(), false, Vector3.zero, UnityEngine.Random.Range(0.6f, 1.4f));
				// DATA2 is a percentage of the maximum: DATA2 2 with HUNGER_MAX 500 adds 10
				// hunger. The object rises 0.3 with each bite.
				pirate.STATS.HUNGER += pirate.STATS.HUNGER_MAX / 100f * pirate.DragObject.DATA2;
				Engine.instance.OtherEffect(pirate.DragObject.transform.position, 5);
				pirate.DragObject.DATA1--;
				pirate.DragObject.transform.position += new Vector3(0f, 0.3f, 0f);
				if (pirate.DragObject.DATA4.Contains("vitamin"))
				{
					pirate.OnAteVitaminFood(1);
				}
			}
			else if (pirate.DragObject.TYPE == Tile.TileTypes.MealDrink && this.eatdelay < Time.time)
			{
				this.eatdelay = Time.time + 1f;
				SFX.instance.PlaySound2("drink" + UnityEngine.Random.Range(1, 4), false, Vector3.zero, UnityEngine.Random.Range(0.9f, 1.1f));
				// A drink whose DATA4 contains "healing" restores life by DATA2 percent; any other
				// drink raises morale by the same percentage.
				if (pirate.DragObject.DATA4.Contains("healing"))
				{
					pirate.STATS.LIFE += pirate.STATS.LIFE_MAX / 100f * pirate.DragObject.DATA2;
				}
				else
				{
					pirate.STATS.MORALE += pirate.STATS.MORALE_MAX / 100f * pirate.DragObject.DATA2;
				}
				Engine.instance.OtherEffect(pirate.DragObject.transform.position, 5);
				pirate.DragObject.DATA1--;
				pirate.DragObject.transform.position += new Vector3(0f, 0.3f, 0f);
				if (pirate.DragObject.DATA4.Contains("vitamin"))
				{
					pirate.OnAteVitaminFood(1);
				}
			}
		}
		else
		{
			this.eatdelay = Time.time + 1f;
			// taken limits TakeWeaponBack to one call after an object is let go; carrying anything
			// sets it false again.
			if (!this.taken)
			{
				this.taken = true;
				pirate.TakeWeaponBack();
			}
		}
	}
}
