/*
 * Serializable description of one unit type: texture and prefab, behaviour flags, MAXHP and SKILLS
 * arrays, custom weapon indices defaulting to -1, and caps on how many drops of each kind it
 * gives. Loot queries go through GetAvailableLoot, which defers entirely to the AdvancedLootTable
 * held in ALT.
 */
using UnityEngine;

[System.Serializable]
public class PirateTemplate {
	public enum StatClasses{STR,VIT,INT,AGI,DEX,LUCK, AllEqual}
	//indices into Engine.Pirates (PirateTemplates.xml) of the units that carry storyline weapons (Equips.GenerateWeapon)
	public enum Units{Parrot = 2, MonkeyKing = 5, Spider = 6, Crab = 9, Tortoise = 18, Wildman = 19, Wizard = 35, Lavafiend = 36, Rampart = 37, Wildwoman = 38, Khan = 39}
	
	[SaveAsString]
	public Texture2D _TEXTURE;
	[SaveAsString]
	public GameObject PREFAB;
	
	public string NAME;
	public float scale;
	public bool passive;
	public bool immobile;
	public bool animal;
	
	public bool can_grapple;
	public bool disable_randomize;
	public bool custom_hp;
	
	public bool DropGeneralLoot;
	public bool DropOnlyEquipped;
	public bool Breakable;
	public float base_speed = 1;
	public bool bleed = true;
	
	public bool Talk;
	
	public float[] MAXHP;
	public string[] SKILLS;
	public int custom_weapon_melee = -1;
	public int custom_weapon_ranged = -1;
	
	public int MaximumDrops = 2;
	public int MaximumMeleeDrops = 1;
	public int MaximumRangedDrops = 1;
	public int MaximumPassiveDrops = 1;
	public int MaximumGoldDrops = 1;
	
	[SaveFieldToXml]
	public MiscData MISC = new MiscData();
	
	[SaveFieldToXml]
	[SaveDefaultValues]
	public AdvancedLootTable ALT = new AdvancedLootTable();
	
	/// <summary>
	/// Passes all three arguments to ALT unchanged, so the result depends only on the loot table.
	/// Callers may list any number of allowed loot types after the optional weighting flag.
	/// </summary>
	public WeightedList<LootTableRow> GetAvailableLoot(int targetLevel, bool DropRateAsWeight = false, params LootTableRow.LootTypes[] allowedLootTypes)
	{
		return ALT.GetAvailableLoot(targetLevel,DropRateAsWeight,allowedLootTypes);
	}
}
