/*
 * Gives the character card one reference per bar and per label, so the code that fills the card
 * writes to fields instead of searching the hierarchy. Each bar is a plain GameObject and each
 * number or text is a UILabel. Awake resolves any reference the scene left empty before other
 * scripts' Start methods run. References set in the inspector are kept as they are, so the child
 * names matter only for the empty ones.
 */
using UnityEngine;

/// <summary>
/// Holder of the selected pirate's card (on Engine.CharSheet), filled by ShipData.ShowFullCharCard:
/// bars are GameObjects scaled on x, numbers are UILabels. Missing ones are created as children named after the field.
/// </summary>
public class CharSheet : MonoBehaviour
{
	/// <summary>
	/// Hunger and Morale are bars like the STAT_SPRITE_ ones; their numbers go in STAT_TEXT_HUNGER
	/// and STAT_TEXT_MORALE below.
	/// </summary>
	public GameObject Hunger;
	public GameObject Morale;
	public GameObject STAT_SPRITE_LIFE;
	public GameObject STAT_SPRITE_LEVEL;
	public GameObject STAT_SPRITE_SALARY;
	public GameObject STAT_SPRITE_STR;
	public GameObject STAT_SPRITE_VIT;
	public GameObject STAT_SPRITE_INT;
	public GameObject STAT_SPRITE_AGI;
	public GameObject STAT_SPRITE_DEX;
	public GameObject STAT_SPRITE_LUCK;

	/// <summary>
	/// Each STAT_TEXT_ label carries the number for the bar of the same suffix.
	/// </summary>
	public UILabel STAT_TEXT_LIFE;
	public UILabel STAT_TEXT_LEVEL;
	public UILabel STAT_TEXT_SALARY;
	public UILabel STAT_TEXT_STR;
	public UILabel STAT_TEXT_VIT;
	public UILabel STAT_TEXT_INT;
	public UILabel STAT_TEXT_AGI;
	public UILabel STAT_TEXT_DEX;
	public UILabel STAT_TEXT_LUCK;
	public UILabel STAT_TEXT_MORALE;
	public UILabel STAT_TEXT_HUNGER;
	public UILabel Equip1;
	public UILabel Equip2;
	public UILabel Equip3;
	public UILabel Equip4;
	public UILabel Nimi;
	public UILabel AgeSalary;

	/// <summary>
	/// Each field is checked on its own, so a card with only some children wired in the inspector
	/// still gets the rest; this has to happen in Awake, before anything reads the fields.
	/// </summary>
	void Awake()
	{
		if (Hunger == null) Hunger = UIBuild.Child(transform, "Hunger");
		if (Morale == null) Morale = UIBuild.Child(transform, "Morale");
		if (STAT_SPRITE_LIFE == null) STAT_SPRITE_LIFE = UIBuild.Child(transform, "STAT_SPRITE_LIFE");
		if (STAT_SPRITE_LEVEL == null) STAT_SPRITE_LEVEL = UIBuild.Child(transform, "STAT_SPRITE_LEVEL");
		if (STAT_SPRITE_SALARY == null) STAT_SPRITE_SALARY = UIBuild.Child(transform, "STAT_SPRITE_SALARY");
		if (STAT_SPRITE_STR == null) STAT_SPRITE_STR = UIBuild.Child(transform, "STAT_SPRITE_STR");
		if (STAT_SPRITE_VIT == null) STAT_SPRITE_VIT = UIBuild.Child(transform, "STAT_SPRITE_VIT");
		if (STAT_SPRITE_INT == null) STAT_SPRITE_INT = UIBuild.Child(transform, "STAT_SPRITE_INT");
		if (STAT_SPRITE_AGI == null) STAT_SPRITE_AGI = UIBuild.Child(transform, "STAT_SPRITE_AGI");
		if (STAT_SPRITE_DEX == null) STAT_SPRITE_DEX = UIBuild.Child(transform, "STAT_SPRITE_DEX");
		if (STAT_SPRITE_LUCK == null) STAT_SPRITE_LUCK = UIBuild.Child(transform, "STAT_SPRITE_LUCK");

		// These come from UIBuild.Widget<UILabel> rather than UIBuild.Child, so each field holds
		// the UILabel component itself and not just its GameObject.
		if (STAT_TEXT_LIFE == null) STAT_TEXT_LIFE = UIBuild.Widget<UILabel>(transform, "STAT_TEXT_LIFE");
		if (STAT_TEXT_LEVEL == null) STAT_TEXT_LEVEL = UIBuild.Widget<UILabel>(transform, "STAT_TEXT_LEVEL");
		if (STAT_TEXT_SALARY == null) STAT_TEXT_SALARY = UIBuild.Widget<UILabel>(transform, "STAT_TEXT_SALARY");
		if (STAT_TEXT_STR == null) STAT_TEXT_STR = UIBuild.Widget<UILabel>(transform, "STAT_TEXT_STR");
		if (STAT_TEXT_VIT == null) STAT_TEXT_VIT = UIBuild.Widget<UILabel>(transform, "STAT_TEXT_VIT");
		if (STAT_TEXT_INT == null) STAT_TEXT_INT = UIBuild.Widget<UILabel>(transform, "STAT_TEXT_INT");
		if (STAT_TEXT_AGI == null) STAT_TEXT_AGI = UIBuild.Widget<UILabel>(transform, "STAT_TEXT_AGI");
		if (STAT_TEXT_DEX == null) STAT_TEXT_DEX = UIBuild.Widget<UILabel>(transform, "STAT_TEXT_DEX");
		if (STAT_TEXT_LUCK == null) STAT_TEXT_LUCK = UIBuild.Widget<UILabel>(transform, "STAT_TEXT_LUCK");
		if (STAT_TEXT_MORALE == null) STAT_TEXT_MORALE = UIBuild.Widget<UILabel>(transform, "STAT_TEXT_MORALE");
		if (STAT_TEXT_HUNGER == null) STAT_TEXT_HUNGER = UIBuild.Widget<UILabel>(transform, "STAT_TEXT_HUNGER");
		if (Equip1 == null) Equip1 = UIBuild.Widget<UILabel>(transform, "Equip1");
		if (Equip2 == null) Equip2 = UIBuild.Widget<UILabel>(transform, "Equip2");
		if (Equip3 == null) Equip3 = UIBuild.Widget<UILabel>(transform, "Equip3");
		if (Equip4 == null) Equip4 = UIBuild.Widget<UILabel>(transform, "Equip4");
		if (Nimi == null) Nimi = UIBuild.Widget<UILabel>(transform, "Nimi");
		if (AgeSalary == null) AgeSalary = UIBuild.Widget<UILabel>(transform, "AgeSalary");
	}
}
