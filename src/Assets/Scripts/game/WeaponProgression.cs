//When an item (WEAPON_ID: a weapon, tile or passive index) becomes available; TAG is its list ("melee", "ranged", "food"...).
[System.Serializable]
public class WeaponProgression
{
	public int LV_REQUIRED;
	public int COMBINED_LV_REQUIRED;
	public int WEAPON_ID;
	public string TAG = string.Empty;
}
