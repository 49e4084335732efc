//A weapon's special effect: index names it (parry, power, crit, bleed, steal, fury, stun, burn, poison...),
//chance is in percent, data its strength; the _upgrade values are what an upgrade adds.
[System.Serializable]
public class WeaponBoost
{
	public string index = string.Empty;
	public int chance;
	public int chance_upgrade;
	public int data;
	public int data_upgrade;
}
