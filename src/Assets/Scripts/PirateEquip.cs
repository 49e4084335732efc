/*
 * Plain data holder with no methods: one weapon's name (default "empty"), stats such as DELAY,
 * DAMAGE and KNOK, an upgradelevel starting at 1, boosts and ammo counts.
 */
using UnityEngine;
using System.Collections.Generic;

public class PirateEquip
{
    public string WEAPON_NAME = "empty";
    public int SKIN;
    public float DELAY;	
	public float DAMAGE;	    
	public float DELAY_DAMAGE;    
	public float KNOK;	    
	public float RANGE;	    
	public float PRICE;
	
	public int upgradelevel = 1;
	public int passive;
	public float xp;
	
	public List<WeaponBoost> Boost = new List<WeaponBoost>();
    public int ammo_max;
    public int ammo;
}
