using System;

public class ShopItemData
{
	public string Name;
	public string Description;
	public ItemTypes ItemType;
	public int Stock = -1; // -1 = infinite, 0 = depleted, 1+ = available stock

	public enum ItemTypes
	{
	    MeleeWeapon,
		RangedWeapon,
		PassiveItem,
		ShipTile
	}

	/// <summary>
	/// Returns the position of the first template whose name equals Name, searching the list that
	/// matches ItemType. Returns -1 when nothing matches, including for an empty list.
	/// </summary>
	public int GetShopItemTemplateIndex()
	{
		switch (this.ItemType)
		{
			case ShopItemData.ItemTypes.MeleeWeapon:
			{
				for (int i=0; i<Engine.instance.Equips.Weapons.Count; i++)
				{
					if (Engine.instance.Equips.Weapons[i].TAG == this.Name)
					{
						return i;
					}
				}
			}
			break;

			case ShopItemData.ItemTypes.RangedWeapon:
			{
				for (int i=0; i<Engine.instance.Equips.RangedWeapons.Count; i++)
				{
					if (Engine.instance.Equips.RangedWeapons[i].TAG == this.Name)
					{
						return i;
					}
				}
			}
			break;

			case ShopItemData.ItemTypes.PassiveItem:
			{
				for (int i=0; i<Engine.instance.Equips.PassiveItems.Count; i++)
				{
					if (Engine.instance.Equips.PassiveItems[i].TAG == this.Name)
					{
						return i;
					}
				}
			}
			break;
			
			// Ship tiles match on NAME in Engine.instance.Tiles, while the other three types match
			// on TAG in the equipment lists.
			case ShopItemData.ItemTypes.ShipTile:
			{
				for (int i=0; i<Engine.instance.Tiles.Count; i++)
				{
					if (Engine.instance.Tiles[i].NAME == this.Name)
					{
						return i;
					}
				}
			}
			break;
		}

		// -1 = no match found
		return -1;
	}
}

[Serializable]
public class ShopProgressionData
{
	public ShopItemData.ItemTypes ItemType;
	public string ItemName; // used by melee, ranged and passive items only
	public int MinimumCombinedLevel;
	public int MinimumDangerLevel;
	public int MaximumDangerLevel;
	public BuildingData.BuildingTypes ShopType;
	public int Availability; // chance % to show in shop when generating a new shop - does not affect prereqs
	public bool AlwaysAvailable; // if this is true, then prereqs aren't even checked, it just shows up in shop, still uses availability % for being shown

	public int Stock;
}
