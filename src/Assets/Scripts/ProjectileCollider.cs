/*
 * Drives a thrown projectile whose GameObject name encodes its parameters, split on underscores.
 * Update aims the object along its velocity, enables its collider 0.2 s after Start and destroys
 * it 4.2 s after Start. On a collision, a Medicine projectile applies AddLifePrc to nearby crew
 * and vanishes. Any other projectile finds the first crew member of another team inside a box
 * around it and either captures that member with an Animal Cage or knocks it back and damages it.
 * Crew positions, stats and templates all come from Engine.instance.
 */
using UnityEngine;

public class ProjectileCollider : MonoBehaviour {
	/// <summary>
	/// When true, Update spins the first child 35 degrees about z each frame; any collision clears
	/// it.
	/// </summary>
	internal bool rotate;
	float timer;
	/// <summary>
	/// Set once a target is hit, so later collision callbacks do nothing.
	/// </summary>
	bool collided;
	
	void Start()
	{
		// timer marks when the collider turns on; 4 seconds after that the object is destroyed.
		timer = Time.time+0.2f;
	}
	
	void OnCollisionEnter (Collision collision){
		if(collision != null)
		if(collision.gameObject != null)
		if(!collided)
		{
			Debug.Log(collision.gameObject.name);
			rotate=false;
			
			// The name fields are [0] projectile kind, [1] damage amount, [2] knockback multiplier
			// and [3] a team id compared with STATS.TEAM. The code expects at least four fields,
			// parsing [1] to [3] as integers.
			string[] data = name.Split('_');
			if(data[0].ToString().Contains("Medicine"))
			{
				for (int i=0; i<Engine.instance.OurShipDATA.Crew.size;i++)
				{
					Pirate opponent = Engine.instance.OurShipDATA.Crew[i];
					// Only team 0 or Crew members closer than 3 in x-y distance and below LIFE_MAX
					// get AddLifePrc(0.1f) and an effect.
					if(opponent.Team == 0 || opponent.Team == Pirate.Teams.Crew)
					{
					float dist = Vector2.Distance(new Vector2(opponent.prefab.transform.position.x, opponent.prefab.transform.position.y), new Vector2(transform.position.x, transform.position.y));
					Debug.Log(string.Format("Distance from Medicine projectile: {0}", dist));
						if(dist < 3)
						{
							Debug.Log("Distance is less than 3f");
							if(opponent.STATS.LIFE < opponent.STATS.LIFE_MAX)
								{
									Engine.instance.OurShipDATA.Crew[i].STATS.AddLifePrc(0.1f);
									Engine.instance.OtherEffect(Engine.instance.OurShipDATA.Crew[i].emblem.transform.position,37);
								}
						}
					}
				}
				SFX.instance.PlaySound2("drinkrum",false,Vector3.zero,Random.Range(0.8f,1.2f));
				Engine.instance.OtherEffect(transform.position,43);
				Destroy(this);
				Destroy(gameObject);
				return;
			}
			
			for (int i=0; i<Engine.instance.OurShipDATA.Crew.size;i++)
			{
				// Any crew member whose STATS.TEAM differs from data[3] can be hit. The first one
				// within 1.5 horizontally and 2.5 vertically takes the hit and the method returns,
				// so one projectile never hits two.
				if(Engine.instance.OurShipDATA.Crew[i].STATS.TEAM != int.Parse(data[3]))
				{
					if(Mathf.Abs(Engine.instance.OurShipDATA.Crew[i].prefab.transform.position.x - transform.position.x) < 1.5f)
					{
						if(Mathf.Abs(Engine.instance.OurShipDATA.Crew[i].prefab.transform.position.y - transform.position.y) < 2.5f)
						{
							int ammount = int.Parse(data[1]);
							
							collided=true;
							gameObject.AddComponent<DestroyAfterSomeTime>();
							gameObject.GetComponent<DestroyAfterSomeTime>().del2 = Time.time+10;
							gameObject.GetComponent<DestroyAfterSomeTime>().manual = true;
						
							transform.parent = Engine.instance.OurShipDATA.Crew[i].prefab.transform;
							
							// Random.Range(0,101) yields 0..100, so <=15 passes 16 of 101 values,
							// about 15.8%. Capture also needs an animal, non-immobile template, a
							// name without "Hobo", and an Animal Cage projectile.
							if(Random.Range(0,101)<=15 && Engine.instance.Pirates[Engine.instance.OurShipDATA.Crew[i].prefab_index].animal && !Engine.instance.OurShipDATA.Crew[i].name.Contains("Hobo") && !Engine.instance.Pirates[Engine.instance.OurShipDATA.Crew[i].prefab_index].immobile && data[0].ToString().Contains("Animal Cage"))
							{
								AchievementTracker.instance.OnAnimalCaptured();
								
								SFX.instance.PlaySound2("tomahawk_hit",false,Vector3.zero,Random.Range(0.8f,1.2f));
								SFX.instance.PlaySound2("open_shop",false,Vector3.zero,Random.Range(0.1f,0.2f));
								
								Simulation.instance.AddAccuire(string.Format(Language.GetTranslation("Captured Lv. {0} {1}"), Engine.instance.OurShipDATA.Crew[i].STATS.AGE, Engine.instance.OurShipDATA.Crew[i].name));
								
								IslandGenerator.instance.RemovePirateFromIslandRegistery(Engine.instance.OurShipDATA.Crew[i].name);
								
								// Every target reference to the captured unit is cleared before it
								// moves to team 0 and group 27.
								for(int ii=0; ii<Engine.instance.OurShipDATA.Crew.size;ii++)
								{
									if(Engine.instance.OurShipDATA.Crew[ii].STATS.TARGET == Engine.instance.OurShipDATA.Crew[i])
									{
										Engine.instance.OurShipDATA.Crew[ii].STATS.TARGET = null;
									}
								}
								
								Engine.instance.OurShipDATA.Crew[i].STATS.AI_GROUP = 5;
								Engine.instance.OurShipDATA.Crew[i].STATS.GROUP = 27;
								Engine.instance.OurShipDATA.Crew[i].SetGroup(27);
								Engine.instance.OurShipDATA.Crew[i].STATS.TARGET = null;
								Engine.instance.OurShipDATA.Crew[i].STATS.TEAM = 0;
								
								Engine.instance.OtherEffect(transform.position+new Vector3(0,0,-2), 60);
								Destroy(gameObject);
							}
							else{
								// A failed cage roll and an immobile target both skip knockback
								// and damage; only the hit sound plays.
								if(!Engine.instance.Pirates[Engine.instance.OurShipDATA.Crew[i].prefab_index].immobile && !data[0].ToString().Contains("Animal Cage"))
								{
									// Pushes the target along its -right axis and slightly up,
									// scaled by data[2]. With a multiplier of 100 the force is
									// (-1.25*right + 0.15 up)*100.
									Engine.instance.OurShipDATA.Crew[i].prefab.rigidbody.AddForce( ( -Engine.instance.OurShipDATA.Crew[i].prefab.transform.right*1.25f + new Vector3(0,0.15f,0)) *int.Parse(data[2]), ForceMode.Force );
								
									Engine.instance.OurShipDATA.TakeDamage(Engine.instance.OurShipDATA.Crew[i],ammount,false);
								}
								SFX.instance.PlaySound2("tomahawk_hit",false,Vector3.zero,Random.Range(0.8f,1.2f));
								
								Destroy(gameObject);
							}
							
							Destroy(rigidbody);
							Destroy(collider);						
							Destroy(gameObject);
							
							
							return;
						}
					
					}
				}
			}
			
			// A collision with no matching crew member strips the physics but leaves the object
			// until Update's timeout. Without a rigidbody, Update also stops aiming it.
			Destroy(rigidbody);
			Destroy(collider);		
		}
	}
	
	void Update()
	{
		if(rigidbody!=null)
		{
			OnCollisionEnter(null);
			
			if(rotate)
				transform.GetChild(0).transform.eulerAngles += new Vector3(0,0,35);
				
			// Faces the point one velocity step ahead, then adds 90 degrees on x.
			transform.LookAt(rigidbody.velocity + transform.position);
			transform.eulerAngles = new Vector3(transform.eulerAngles.x+90, transform.eulerAngles.y, transform.eulerAngles.z);
		}
		
		if (timer < Time.time && collider != null) {
			collider.enabled = true;
		}
		
		if (timer + 4 < Time.time) {
			Destroy(gameObject);
		}
	}
}
