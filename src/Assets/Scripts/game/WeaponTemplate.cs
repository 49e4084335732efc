//A kind of weapon, read from Resources/Mods/MeleeWeaponTemplates.xml and RangedWeaponTemplates.xml.
public class WeaponTemplate
{
	public string TAG = string.Empty;
	public int COST;
	public float DAMAGE;
	public float DELAY;
	public float DELAY_DAMAGE;
	public float KNOK;
	public float RANGE;
	public int max_rank = 1;
	public int[] textures = new int[0]; //indices into Equips.WeaponSkins
	public WeaponBoost[] Boost = new WeaponBoost[0];
	public string custom_sound = string.Empty;
	public bool projectiled; //ranged weapons that fly as a projectile instead of a bullet
}
