/*
 * Builds pirate equipment from the texture lists, weapon templates and progression tables held
 * here, and records every piece in ITEMS. GenerateWeapon picks a melee or ranged template index in
 * several layers: a weighted loot-table roll filtered by drop rate, then a level-based fallback
 * from WeaponProgression, then a caller-supplied index, then fixed picks for certain unit types.
 * It copies that template's stats, skin and boosts into a new PirateEquip. Both generators return
 * the new item's index in ITEMS, and callers refer to the item by that index.
 */
using System.Collections.Generic;
using UnityEngine;
using System.Linq;

/// <summary>
/// Serializable lets Unity save these public lists and show them in the Inspector when an Equips is
/// held as a field of a serialized object.
/// </summary>
[System.Serializable]
public class Equips
{

	public Texture2D ROPE;
    public Texture2D EMPTY;
    public List<Texture2D> Monkeys = new List<Texture2D>();
    public List<Texture2D> Parrots = new List<Texture2D>();
    public List<Texture2D> Dogs = new List<Texture2D>();
    public List<Texture2D> Cats = new List<Texture2D>();
    public List<Texture2D> Boars = new List<Texture2D>();
    public List<Texture2D> Boss = new List<Texture2D>();
    public List<Texture2D> Spiders = new List<Texture2D>();
    public List<Texture2D> BigSpiders = new List<Texture2D>();
    public List<Texture2D> Crabs = new List<Texture2D>();
    public List<Texture2D> Chicken = new List<Texture2D>();
    public List<Texture2D> Oyster = new List<Texture2D>();
    public List<Texture2D> Crate = new List<Texture2D>();
    public List<Texture2D> Tortoise = new List<Texture2D>();
    public List<Texture2D> Pandas = new List<Texture2D>();
    public List<Texture2D> Penguins = new List<Texture2D>();
    public List<Texture2D> Cows = new List<Texture2D>();
 
    public List<Texture2D> Face = new List<Texture2D>();
    public List<Texture2D> Face_Tribe = new List<Texture2D>();
    public List<Texture2D> Face_Female = new List<Texture2D>();

    public List<Texture2D> Hair = new List<Texture2D>();
    public List<Texture2D> Hair_Female = new List<Texture2D>();
    public List<Texture2D> Hair_Skeleton = new List<Texture2D>();
    public List<Texture2D> Hair_Special = new List<Texture2D>();

    public List<Texture2D> Imperial_Heads = new List<Texture2D>();
    public List<Texture2D> Chinese_Heads = new List<Texture2D>();
    public List<Texture2D> Spanish_Heads = new List<Texture2D>();
    public List<Texture2D> Viking_Heads = new List<Texture2D>();

    public List<Texture2D> Shirt = new List<Texture2D>();
    public List<Texture2D> Jacket = new List<Texture2D>();
    public List<Texture2D> Acc1 = new List<Texture2D>();
    public List<Texture2D> Acc2 = new List<Texture2D>();
    /// <summary>
    /// Weapons and RangedWeapons are indexed by the ItemID from loot rows and by WEAPON_ID from
    /// progression entries, so their order must match that data.
    /// </summary>
    public List<WeaponTemplate> Weapons = new List<WeaponTemplate>();
    public List<WeaponTemplate> RangedWeapons = new List<WeaponTemplate>();
    public List<PassiveTemplate> PassiveItems = new List<PassiveTemplate>();
    public List<int> FoodPointers = new List<int>();
    public List<int> ShipPointers = new List<int>();
    public List<int> GoodsPointers = new List<int>();
    public List<Texture2D> WeaponSkins = new List<Texture2D>();
    public List<Texture2D> PassiveItemSkins = new List<Texture2D>();

    public List<Texture2D> Blood = new List<Texture2D>();

    /// <summary>
    /// Both generators append here and return the position of what they appended.
    /// </summary>
    public List<PirateEquip> ITEMS = new List<PirateEquip>();

    /// <summary>
    /// GenerateWeapon reads only this table, keeping entries whose TAG is "melee" or "ranged" and
    /// whose LV_REQUIRED is at most the requested level.
    /// </summary>
    public List<WeaponProgression> WeaponProgression = new List<WeaponProgression>();
    public List<WeaponProgression> TileProgression = new List<WeaponProgression>();
    public List<WeaponProgression> PassiveProgression = new List<WeaponProgression>();


    /// <summary>
    /// Makes an item that carries only a passive index and returns its ITEMS index, e.g. 7 when
    /// ITEMS already held 7 items.
    /// </summary>
    public int GeneratePassiveItem(int _in)
    {
        PirateEquip n_Item = new PirateEquip();


        n_Item.passive = _in;


        ITEMS.Add(n_Item);
        return ITEMS.Count - 1;

    }
    /// <summary>
    /// rarity acts as the target level for both the loot table and the progression fallback. A
    /// randomizer of 0 or more forces that template index. The melee branch always adds an item.
    /// The ranged branch may return -1 and add nothing, so callers must check for it.
    /// </summary>
    public int GenerateWeapon(bool melee, int rarity, int unit_type, int randomizer)
    {
        PirateEquip n_Item = new PirateEquip();

        if (melee)
        {
          
            
            // The unit's template supplies the loot table; unit_type must be a valid index into
            // Engine.instance.Pirates.
            PirateTemplate pirate = Engine.instance.Pirates[unit_type];

            int lvl = rarity;              // foes target level: between 1-30
            int lootRoll = -1;
           
            WeightedList<LootTableRow> lootTable = pirate.GetAvailableLoot(lvl, false, LootTableRow.LootTypes.MeleeWeapon);
            // Each pass draws a weighted row and gives it a DropRate-percent chance. Random.Range
            // on ints excludes the upper bound, so rnd is 1 to 100; with DropRate 30, rolls 1 to
            // 30 accept the row. The loop stops at the first accepted row or when the table is
            // empty.
            while (lootTable.Count > 0)
            {
                LootTableRow row = lootTable.GetRandomWeighted(true);

                // select loot by drop rate
                int rnd = UnityEngine.Random.Range(1, 101);
                if (rnd <= row.DropRate)
                {
                    lootRoll = row.ItemID;

                    // invalid item ID? reset roll (update xml file)
                    if (lootRoll >= Engine.instance.Equips.Weapons.Count)
                        lootRoll = -1;

                    break;
                }
            }

            // fallback if can't find anything fitting from available loot in it's lvl range
            if (lootRoll == -1)
            {
                List<int> items = new List<int>();

                for (int i = 0; i < WeaponProgression.Count; ++i)
                {
                    // Every melee entry unlocked at this level is an equal candidate; with rarity
                    // 5, entries needing levels 1, 3 and 5 qualify and one needing 8 does not.
                    if (WeaponProgression[i].LV_REQUIRED <= rarity && WeaponProgression[i].TAG == "melee")
                    {
                        items.Add(WeaponProgression[i].WEAPON_ID);                       
                    }

                   
                }
                if (items.Count > 0)
                    lootRoll = items[UnityEngine.Random.Range(0, items.Count)];
               
            }

            // This runs after the roll and the fallback, so a forced index replaces even a valid
            // roll. The unit checks below run later still and override a forced index.
            if (randomizer >= 0)
                lootRoll = randomizer;

            // special weapons for storyline NPCs            
            if (unit_type == (int)PirateTemplate.Units.MonkeyKing)
            {
                lootRoll = 5; // gold cutlass
            }
			

			if (unit_type == (int)PirateTemplate.Units.Spider)
            {
                // Spiders get one of this fixed set of indices, each equally likely.
                lootRoll = Engine.PickAtRandom(new int[] { 30, 31, 32, 53,54,55,56,57,58,59,60,61,62,63,64,65 });
            }

            if (unit_type == (int)PirateTemplate.Units.Crab)
            {
                lootRoll = 23; // bone fist
            }
            if (unit_type == (int)PirateTemplate.Units.Parrot)
            {
                lootRoll = 28; // gentle touch
            }
            if (unit_type == (int)PirateTemplate.Units.Tortoise)
            {
                lootRoll = 7; // FLintlock
            }
            if (unit_type == (int)PirateTemplate.Units.Wizard)
            {
                lootRoll = 39; // wizard staff
            }
            if (unit_type == (int)PirateTemplate.Units.Lavafiend)
            {
                lootRoll = 80; // LAVA sword
            }

            if (unit_type == (int)PirateTemplate.Units.Rampart)
            {
                lootRoll = 29; // pitchfork
            }
            
            if (unit_type == (int)PirateTemplate.Units.Wildman || unit_type == (int)PirateTemplate.Units.Wildwoman)
            {
                lootRoll = 33; // bow
            }
           
            if (unit_type == (int)PirateTemplate.Units.Khan)
            {
                lootRoll = 26; // spear

                // The int range 0 to 4 makes this a one-in-five chance of index 27 instead of 26.
                if (UnityEngine.Random.Range(0, 5) == 3)
                    lootRoll = 27;
            }
            
            // The skin is a random entry of the template's texture list; when the list is empty,
            // SKIN keeps its default until the check below.
            if (Engine.instance.Equips.Weapons[lootRoll].textures.Length > 0)
                n_Item.SKIN = Engine.instance.Equips.Weapons[lootRoll].textures[UnityEngine.Random.Range(0, Engine.instance.Equips.Weapons[lootRoll].textures.Length)];
            n_Item.WEAPON_NAME = Engine.instance.Equips.Weapons[lootRoll].TAG;

            n_Item.DELAY = Engine.instance.Equips.Weapons[lootRoll].DELAY;
            // Both bounds are the same, so this yields the template's DAMAGE value.
            n_Item.DAMAGE = (int)UnityEngine.Random.Range(Engine.instance.Equips.Weapons[lootRoll].DAMAGE, Engine.instance.Equips.Weapons[lootRoll].DAMAGE);
            n_Item.KNOK = Engine.instance.Equips.Weapons[lootRoll].KNOK;
            n_Item.DELAY_DAMAGE = Engine.instance.Equips.Weapons[lootRoll].DELAY_DAMAGE;
            n_Item.RANGE = Engine.instance.Equips.Weapons[lootRoll].RANGE;
            // A template with no textures, or with a single texture entry of 0, gets skin 137
            // instead of the pick above.
            if (Engine.instance.Equips.Weapons[lootRoll].textures.Length == 1)
            {
                if (Engine.instance.Equips.Weapons[lootRoll].textures[0] == 0)
                    n_Item.SKIN = 137;
            }
            else if (Engine.instance.Equips.Weapons[lootRoll].textures.Length == 0)
                n_Item.SKIN = 137;

            // The template's boosts are appended one by one onto the new item's Boost list.
            foreach (var boost in Engine.instance.Equips.Weapons[lootRoll].Boost)
            {
                n_Item.Boost.Add(boost);
            }
        }
        else
        {
			PirateTemplate pirate = Engine.instance.Pirates[unit_type];

            int lvl = rarity;              // foes target level: between 1-30
            int lootRoll = -1;
            // Unlike the melee branch, a forced index here skips the loot table entirely, so no
            // drop-rate rolls are made.
            if (randomizer >= 0)
                lootRoll = randomizer;
            else
            {
                WeightedList<LootTableRow> lootTable = pirate.GetAvailableLoot(lvl, false, LootTableRow.LootTypes.RangedWeapon);
                while (lootTable.Count > 0)
                {
                    LootTableRow row = lootTable.GetRandomWeighted(true);

                    // select loot by drop rate
                    int rnd = UnityEngine.Random.Range(1, 101);
                    if (rnd <= row.DropRate)
                    {
                        lootRoll = row.ItemID;

                        // invalid item ID? reset roll (update xml file)
                        if (lootRoll >= Engine.instance.Equips.RangedWeapons.Count)
                            lootRoll = -1;

                        break;
                    }
                }
            }

            // fallback if can't find anything in current level from available loot
            if (lootRoll == -1)
            {
                List<int> items = new List<int>();

                for (int i = 0; i < WeaponProgression.Count; ++i)
                {
                    // progressive ranged weapon unlock incl. grenades and bows for special units
                    if (WeaponProgression[i].LV_REQUIRED <= rarity && WeaponProgression[i].TAG == "ranged")
                    {
                        items.Add(WeaponProgression[i].WEAPON_ID);
                    }
                }

                // boss monkey can't have ranged weapons (no textures assigned for gun)
                if ((items.Count == 0 && randomizer == -1)||unit_type == 1)
                    return -1;

                lootRoll = 0;
                if (randomizer >= 0 )
                    lootRoll = randomizer;
                else
                {
                    
                    // A uniform pick among the unlocked ranged entries; the earlier check
                    // guarantees the list is not empty here.
                    lootRoll = items[UnityEngine.Random.Range(0, items.Count)];
                }
                
                
            }
          
            // Same skin selection as the melee branch, but reading the RangedWeapons template.
            if (Engine.instance.Equips.RangedWeapons[lootRoll].textures.Length > 0)
                n_Item.SKIN = Engine.instance.Equips.RangedWeapons[lootRoll].textures[UnityEngine.Random.Range(0, Engine.instance.Equips.RangedWeapons[lootRoll].textures.Length)];
            n_Item.WEAPON_NAME = Engine.instance.Equips.RangedWeapons[lootRoll].TAG;

            n_Item.DELAY = Engine.instance.Equips.RangedWeapons[lootRoll].DELAY;
            n_Item.DAMAGE = (int)UnityEngine.Random.Range(Engine.instance.Equips.RangedWeapons[lootRoll].DAMAGE, Engine.instance.Equips.RangedWeapons[lootRoll].DAMAGE);
            n_Item.KNOK = Engine.instance.Equips.RangedWeapons[lootRoll].KNOK;
            n_Item.DELAY_DAMAGE = Engine.instance.Equips.RangedWeapons[lootRoll].DELAY_DAMAGE;
            n_Item.RANGE = Engine.instance.Equips.RangedWeapons[lootRoll].RANGE;
           

            // Every generated ranged weapon starts with both ammo and ammo_max at zero.
            n_Item.ammo_max = 0;
            n_Item.ammo = 0;
            // A single texture entry of 0, or no textures at all, falls back to skin 137, as in
            // the melee branch.
            if (Engine.instance.Equips.RangedWeapons[lootRoll].textures.Length == 1)
            {
                if (Engine.instance.Equips.RangedWeapons[lootRoll].textures[0] == 0)
                    n_Item.SKIN = 137;
            }
            else if ( Engine.instance.Equips.RangedWeapons[lootRoll].textures.Length == 0)
                n_Item.SKIN = 137;

            foreach (var boost in Engine.instance.Equips.RangedWeapons[lootRoll].Boost )
            {
                n_Item.Boost.Add(boost);
            }
        }
        // Both branches reach this point, so the returned index always refers to the item just
        // built.
        ITEMS.Add(n_Item);
        return ITEMS.Count - 1;
    }

}
