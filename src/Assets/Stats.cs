/*
 * Holds one character's data: vitals, six attributes, equipment slots, appearance, timers, and
 * name/value records kept as parallel lists. Effective attributes are recomputed on every read by
 * adding status-effect modifiers and the passive item's modifiers to the base value. The display
 * strings colour that result by the sign of the modifier sum. Equipment fields are indices into
 * Engine.instance.Equips.ITEMS, with -1 for an empty slot. Damage, delay, health and XP formulas
 * branch on Engine.CurrentRuleset, so the same stats give different numbers under Classic and
 * Balanced.
 */
using UnityEngine;
using System.Collections.Generic;

public class Stats
{
	internal string ABILITY2 = string.Empty;
	internal string ABILITY1 = string.Empty;

	/// <summary>
	/// Each condition name at index n pairs with CONDITION_DATA[n], so both lists must be added to
	/// and removed from together.
	/// </summary>
	internal List<string>	CONDITION = new List<string>();
	internal List<int>	CONDITION_DATA = new List<int>();

	/// <summary>
	/// Friendship names pair by index with FRIENDSHIP_DATA; AddFriend and GetFriend keep or repair
	/// that pairing.
	/// </summary>
	internal List<string>	FRIENDSHIP = new List<string>();
	internal List<int>	FRIENDSHIP_DATA = new List<int>();

/// <summary>
/// Three parallel lists indexed alike: ability name, XP toward the next level, and current level.
/// </summary>
internal List<string>	ABILITIES = new List<string>();
	internal List<int>	ABILITIES_XP = new List<int>();
	internal List<int>	ABILITIES_LV = new List<int>();

	internal int TEAM;
	internal int GROUP = 2;	//DEFAULT GROUP = Player's Enemy
	internal int BASE_GROUP = 2;

	internal float LIFE;
	internal float LIFE_MAX;

	internal float HUNGER;
	internal float HUNGER_MAX;

	internal float MORALE;
	internal float MORALE_MAX;

	internal float DRINK;
	internal float DRINK_MAX;

	[SaveDefaultValues] internal int AI_GRAPPLE = 1;
	[SaveDefaultValues] internal int AI_MOVE	= 1;
	internal int AI_RETREAT	= 0;
	[SaveDefaultValues] internal int AI_CANNON = 1;
	[SaveDefaultValues] internal int AI_GROUP	= 2;

	internal int BIO_PAST;
	internal int BIO_ATTITUDE;

	internal int BIO_BUILD;

	internal int TP;
	internal int AI;
	internal float AGE;
	internal float XP;
	internal float SALARY;
	internal int EQUIP1	=	-1;//Weapon
	internal int EQUIP2	=	-1;//Ranged Weapon
	internal int EQUIP3	=	-1;//Passive Item

	internal float STR;
	internal float VIT;
	internal float INT;
	internal float AGI;
	internal float DEX;
	internal float LUCK;

	/// <summary>
	/// Truncates the base value to int, adds the STR modifier of every status effect and of the
	/// passive item in EQUIP3, then clamps to 0..999. For example, base 12.7 with an effect of -3
	/// and a passive of +5 gives 12 - 3 + 5 = 14. The other ACTUAL_ getters below follow the same
	/// pattern for their own stat.
	/// </summary>
	internal float ACTUAL_STR {
		get {
			int amt = (int)STR;
			foreach(StatusEffect SE in StatusEffects)
			{
				foreach(StatModifier MOD in SE.StatModifiers)
				{amt += MOD.STR;}
			}
			if(EQUIP3!=-1){
				PassiveTemplate CE = Engine.instance.Equips.PassiveItems[EQUIP3];
				foreach(StatModifier SE in CE.StatModifiers)
				{amt += SE.STR;}
			}
			return Mathf.Clamp(amt,0,999);
		}
	}
	internal float ACTUAL_VIT {
		get {
			int amt = (int)VIT;
			foreach(StatusEffect SE in StatusEffects)
			{
				foreach(StatModifier MOD in SE.StatModifiers)
				{amt += MOD.VIT;}
			}
		if(EQUIP3!=-1){
			PassiveTemplate CE = Engine.instance.Equips.PassiveItems[EQUIP3];
			foreach(StatModifier SE in CE.StatModifiers)
			{amt += SE.VIT;}
		}
			return Mathf.Clamp(amt,0,999);
		}
	}
	internal float ACTUAL_INT {
		get {
			int amt = (int)INT;
			foreach(StatusEffect SE in StatusEffects)
			{
				foreach(StatModifier MOD in SE.StatModifiers)
				{amt += MOD.INT;}
			}
		if(EQUIP3!=-1){
			PassiveTemplate CE = Engine.instance.Equips.PassiveItems[EQUIP3];
			foreach(StatModifier SE in CE.StatModifiers)
			{amt += SE.INT;}
		}
			return Mathf.Clamp(amt,0,999);
		}
	}
	internal float ACTUAL_AGI {
		get {
			int amt = (int)AGI;
			foreach(StatusEffect SE in StatusEffects)
			{
				foreach(StatModifier MOD in SE.StatModifiers)
				{amt += MOD.AGI;}
			}
		if(EQUIP3!=-1){
			PassiveTemplate CE = Engine.instance.Equips.PassiveItems[EQUIP3];
			foreach(StatModifier SE in CE.StatModifiers)
			{amt += SE.AGI;}
		}
			return Mathf.Clamp(amt,0,999);
		}
	}
	internal float ACTUAL_DEX {
		get {
			int amt = (int)DEX;
			foreach(StatusEffect SE in StatusEffects)
			{
				foreach(StatModifier MOD in SE.StatModifiers)
				{amt += MOD.DEX;}
			}
		if(EQUIP3!=-1){
			PassiveTemplate CE = Engine.instance.Equips.PassiveItems[EQUIP3];
			foreach(StatModifier SE in CE.StatModifiers)
			{amt += SE.DEX;}
		}
			return Mathf.Clamp(amt,0,999);
		}
	}
	internal float ACTUAL_LUCK {
		get {
			int amt = (int)LUCK;
			foreach(StatusEffect SE in StatusEffects)
			{
				foreach(StatModifier MOD in SE.StatModifiers)
				{amt += MOD.LUCK;}
			}
		if(EQUIP3!=-1){
			PassiveTemplate CE = Engine.instance.Equips.PassiveItems[EQUIP3];
			foreach(StatModifier SE in CE.StatModifiers)
			{amt += SE.LUCK;}
		}
			return Mathf.Clamp(amt,0,999);
		}
	}

	/// <summary>
	/// Sums the same modifiers as ACTUAL_STR but leaves out the base and applies no clamp, so the
	/// result can be negative. Its sign drives the colour of STR_DISPLAY_STRING.
	/// </summary>
	internal float STR_MOD {
		get{
			int amt = 0;
			foreach(StatusEffect SE in StatusEffects)
			{
				foreach(StatModifier MOD in SE.StatModifiers)
				{amt += MOD.STR;}
			}
		if(EQUIP3!=-1){
			PassiveTemplate CE = Engine.instance.Equips.PassiveItems[EQUIP3];
			foreach(StatModifier SE in CE.StatModifiers)
			{amt += SE.STR;}
		}
			return amt;
		}
	}
	internal float VIT_MOD {
		get{
			int amt = 0;
			foreach(StatusEffect SE in StatusEffects)
			{
				foreach(StatModifier MOD in SE.StatModifiers)
				{amt += MOD.VIT;}
			}
		if(EQUIP3!=-1){
			PassiveTemplate CE = Engine.instance.Equips.PassiveItems[EQUIP3];
			foreach(StatModifier SE in CE.StatModifiers)
			{amt += SE.VIT;}
		}
			return amt;
		}
	}
	internal float INT_MOD {
		get{
			int amt = 0;
			foreach(StatusEffect SE in StatusEffects)
			{
				foreach(StatModifier MOD in SE.StatModifiers)
				{amt += MOD.INT;}
			}
		if(EQUIP3!=-1){
			PassiveTemplate CE = Engine.instance.Equips.PassiveItems[EQUIP3];
			foreach(StatModifier SE in CE.StatModifiers)
			{amt += SE.INT;}
		}
			return amt;
		}
	}
	internal float AGI_MOD {
		get{
			int amt = 0;
			foreach(StatusEffect SE in StatusEffects)
			{
				foreach(StatModifier MOD in SE.StatModifiers)
				{amt += MOD.AGI;}
			}
		if(EQUIP3!=-1){
			PassiveTemplate CE = Engine.instance.Equips.PassiveItems[EQUIP3];
			foreach(StatModifier SE in CE.StatModifiers)
			{amt += SE.AGI;}
		}
			return amt;
		}
	}
	internal float DEX_MOD {
		get{
			int amt = 0;
			foreach(StatusEffect SE in StatusEffects)
			{
				foreach(StatModifier MOD in SE.StatModifiers)
				{amt += MOD.DEX;}
			}
		if(EQUIP3!=-1){
			PassiveTemplate CE = Engine.instance.Equips.PassiveItems[EQUIP3];
			foreach(StatModifier SE in CE.StatModifiers)
			{amt += SE.DEX;}
		}
			return amt;
		}
	}
	internal float LUCK_MOD {
		get{
			int amt = 0;
			foreach(StatusEffect SE in StatusEffects)
			{
				foreach(StatModifier MOD in SE.StatModifiers)
				{amt += MOD.LUCK;}
			}
		if(EQUIP3!=-1){
			PassiveTemplate CE = Engine.instance.Equips.PassiveItems[EQUIP3];
			foreach(StatModifier SE in CE.StatModifiers)
			{amt += SE.LUCK;}
		}
			return amt;
		}
	}

	/// <summary>
	/// Red when modifiers lower the stat, green when they raise it, yellow when they cancel or are
	/// absent. The colour tag wraps the effective value and is closed by [-]. The value is read
	/// through pi.STATS, so pi must be set before this is read.
	/// </summary>
	internal string STR_DISPLAY_STRING {
		get{ 
			int modAmt = (int)STR_MOD;
			if(modAmt<0)
			{return string.Format("[FF0000]{0}[-]",pi.STATS.ACTUAL_STR);}
			else
				if(modAmt>0)
			{return string.Format("[00FF00]{0}[-]",pi.STATS.ACTUAL_STR);}
			return string.Format("[ffff55]{0}[-]",pi.STATS.ACTUAL_STR);
		}
	}
	internal string VIT_DISPLAY_STRING {get{
			int modAmt = (int)VIT_MOD;
			if(modAmt<0)
			{return string.Format("[FF0000]{0}[-]",pi.STATS.ACTUAL_VIT);}
			else
				if(modAmt>0)
			{return string.Format("[00FF00]{0}[-]",pi.STATS.ACTUAL_VIT);}
		return string.Format("[ffff55]{0}[-]",pi.STATS.ACTUAL_VIT);
		}}
	internal string INT_DISPLAY_STRING {get{
			int modAmt = (int)INT_MOD;
			if(modAmt<0)
			{return string.Format("[FF0000]{0}[-]",pi.STATS.ACTUAL_INT);}
			else
				if(modAmt>0)
			{return string.Format("[00FF00]{0}[-]",pi.STATS.ACTUAL_INT);}
		return string.Format("[ffff55]{0}[-]",pi.STATS.ACTUAL_INT);
		}}
	internal string AGI_DISPLAY_STRING {get{
			int modAmt = (int)AGI_MOD;
			if(modAmt<0)
			{return string.Format("[FF0000]{0}[-]",pi.STATS.ACTUAL_AGI);}
			else
				if(modAmt>0)
			{return string.Format("[00FF00]{0}[-]",pi.STATS.ACTUAL_AGI);}
		return string.Format("[ffff55]{0}[-]",pi.STATS.ACTUAL_AGI);
		}}
	internal string DEX_DISPLAY_STRING {get{
			int modAmt = (int)DEX_MOD;
			if(modAmt<0)
			{return string.Format("[FF0000]{0}[-]",pi.STATS.ACTUAL_DEX);}
			else
				if(modAmt>0)
			{return string.Format("[00FF00]{0}[-]",pi.STATS.ACTUAL_DEX);}
		return string.Format("[ffff55]{0}[-]",pi.STATS.ACTUAL_DEX);
		}}
	internal string LUCK_DISPLAY_STRING {get{
			int modAmt = (int)LUCK_MOD;
			if(modAmt<0)
			{return string.Format("[FF0000]{0}[-]",pi.STATS.ACTUAL_LUCK);}
			else
				if(modAmt>0)
			{return string.Format("[00FF00]{0}[-]",pi.STATS.ACTUAL_LUCK);}
		return string.Format("[ffff55]{0}[-]",pi.STATS.ACTUAL_LUCK);
		}}

	internal float BASE_STR;
	internal float BASE_VIT;
	internal float BASE_INT;
	internal float BASE_AGI;
	internal float BASE_DEX;
	internal float BASE_LUCK;

	internal float BASE_HP;
	internal float BASE_XP;

	internal int KILLS;

	internal bool FISHING;

	internal int FACE;
	internal int HAIR;
	internal int JACKET;
	internal int SHIRT;
	internal int ACC1;
	internal int ACC2;

	internal int TOTAL_MONEY;
	
	internal Color COLOR_FACE;
	internal Color COLOR_HAIR;
	internal Color COLOR_JACKET;
	internal Color COLOR_SHIRT;
	internal Color COLOR_ACC1;
	internal Color COLOR_ACC2;

	internal float SIZE;
	internal float BOUNDTO_RANGE;
	internal Vector3 BOUNDTO = Vector3.zero;

	internal int ANIMAL = 0; //LESS THAN 0 IF IS NOT AN ANIMAL, MORE THAN 0 IF IS
	internal string voice = "none";
	internal float voice_pitch = 1f;

	/// <summary>
	/// Owning character, used for its name in messages and by the display strings.
	/// </summary>
	[RuntimeField] internal Pirate pi;

	[RuntimeField] internal float talk_ready_delay = 0f; //DELAY BEFORE IS ABLE TO SAY SOMETHING
	[RuntimeField] internal float talk_delay = 0f; //DELAY AMONG ACTIONS
	[RuntimeField] internal int thief_target = -1; //ID THAT THIS PLAYER WILL STEAL IN THE NEXT OPPORTUNITY
	[RuntimeField] internal int talk_target = -1; //ID THAT THIS PLAYER WILL TALK FOR THE NEXT TEXT ACTION
	internal Vector3 shacklepos = Vector3.zero;
	[RuntimeField] internal float old_talk_target_delay = 0f;
	[RuntimeField] internal float old_talk_target = -1;

	[RuntimeField] internal float barbdamagedelay;
	[RuntimeField] internal Grapple OnHook =null;
	[RuntimeField] internal float HookStage;

	internal bool SLEEPING;

	[RuntimeField] internal float GrappleShootDelay;
	[RuntimeField] internal Pirate TARGET;

	[RuntimeField] internal float TalkDelay = 0f;
	[RuntimeField] internal float AttackDelay = 0f;
	[RuntimeField] internal float RangedAttackDelay = 0f;
	[RuntimeField] internal bool TakingDamage = false;
	[RuntimeField] internal bool TakingDamage2 = false;
	[RuntimeField] internal bool Ranged = false;

	[RuntimeField] internal float ActionEffectDelay = 0.0f;

	[RuntimeField] internal int PREFFERED_SHIPITEM = -1;

	[SaveDefaultValues] public List<StatusEffect> StatusEffects = new List<StatusEffect>();

	[RuntimeField] internal int lasthourheal = 0;

	[RuntimeField] internal float TotalScurvyTime = 600f;
	internal float RemainingScurvyTime = 600f;

	[RuntimeField] internal bool ON_ISLAND;

	internal int crap;
	internal int base_crap;
	internal int crap_hour;

	[RuntimeField] internal int decay_eat;

	[RuntimeField] internal bool INWATER = false;

	[RuntimeField] internal float MORALE_DELAY;
	[RuntimeField] internal float HUNGER_DELAY;

	/// <summary>
	/// Adds a signed amount and keeps LIFE within 0..LIFE_MAX, so it serves for both healing and
	/// damage.
	/// </summary>
	public void AddLife(float fixedAmount)
	{
		LIFE += fixedAmount;
		if(LIFE>LIFE_MAX)
		{LIFE = LIFE_MAX;}
		if(LIFE<0)
		{LIFE = 0;}
	}
	/// <summary>
	/// The fraction is clamped to 0..1 and scaled by LIFE_MAX. For example, with LIFE_MAX 80 and
	/// prc 0.25 this adds 20; prc 3 behaves as 1 and heals to full.
	/// </summary>
	public void AddLifePrc(float prc)
	{
		LIFE += LIFE_MAX*Mathf.Clamp(prc,0f,1f);
		if(LIFE>LIFE_MAX)
		{LIFE = LIFE_MAX;}
		if(LIFE<0)
		{LIFE = 0;}
	}
	public void ReduceLifePrc(float prc)
	{
		LIFE -= LIFE_MAX*Mathf.Clamp(prc,0f,1f);
		if(LIFE>LIFE_MAX)
		{LIFE = LIFE_MAX;}
		if(LIFE<0)
		{LIFE = 0;}
	}

	/// <summary>
	/// Removes only the first matching entry, deleting its data at the same index.
	/// </summary>
	public void RemoveCondition(string cond)
	{
		for (int n = 0; n < CONDITION.Count; n++) {
			if(CONDITION[n] == cond){
				CONDITION.RemoveAt(n);
				CONDITION_DATA.RemoveAt(n);
				break;
			}				
		}
	}
	/// <summary>
	/// An existing condition is left untouched, so calling this again does not update its data.
	/// </summary>
	public void AddCondition(string cond, int dat)
	{
		if(!CONDITION.Contains(cond)){
			CONDITION.Add(cond);
			CONDITION_DATA.Add(dat);}	
	}
	public bool HasCondition(string cond)
	{
		if(CONDITION.Contains(cond))
		{return true;}
		else
		return false;
	}

	/// <summary>
	/// Adds XP to the named ability unless it is already at level 10. A level-up needs
	/// 350*(level+1) XP and resets XP to 0, discarding any overflow; for example, level 2 needs
	/// 1050.
	/// </summary>
	public void AddSkillXP(string ability, int xp){

		//BALANCED XP BOOST
		if(Engine.CurrentRuleset == Engine.Rulesets.Balanced)
		{
			// For example, 20 XP with ACTUAL_INT 10 becomes floor(20 + 20*0.05*10) = 30.
			xp = Mathf.FloorToInt(xp + xp * 0.05f * ACTUAL_INT);
		}

		int n;
		for (n = 0; n < ABILITIES.Count; n++) {
			if(ABILITIES[n] == ability && ABILITIES_LV[n] < 10)
			{
						ABILITIES_XP[n]+=xp;
						
						if(ABILITIES_XP[n]>= 350*(ABILITIES_LV[n]+1))
						{
							ABILITIES_LV[n]+=1;
							ABILITIES_XP[n] = 0;
							Simulation.instance.AddAccuire(string.Format("[ff4444]{0}[-] /[FF7777]{1}[-] improved!",pi.name,ability));
						
							//SKILL BONUS STATS
							if(ability == "IRON WILL")
							{
								LIFE_MAX += 5;
							}
							if(ability == "FISH BODY")
							{
								AGI += 10;
							}
						}
						break;
			}
		}
	}
	/// <summary>
	/// Truncates the fractional XP toward zero before delegating.
	/// </summary>
	public void AddSkillXP(string ability, float xp){AddSkillXP(ability, (int)xp);}

	public void RemoveSkill(string ability)
	{
		int n;
		for (n = 0; n < ABILITIES.Count; n++) {
			if(ABILITIES[n] == ability)
			{
				ABILITIES.RemoveAt(n);
				ABILITIES_LV.RemoveAt(n);
				// XP is removed only when that list is long enough to hold index n.
				if(n < ABILITIES_XP.Count)
				{ABILITIES_XP.RemoveAt(n);}
			}
		}
	}
	
	/// <summary>
	/// Matches case-insensitively on a substring, so "rampage" finds "RAMPAGE" and the first match
	/// wins. Returns 0 when nothing matches, which callers treat as not having the skill.
	/// </summary>
	public int GetSkillLV(string ability){
		for (int n = 0; n < ABILITIES.Count; n++) {
			if(ABILITIES[n].ToLower().Contains(ability.ToLower()))
			{return ABILITIES_LV[n];
			}
		}return 0;}

	/// <summary>
	/// Ignores duplicates and stops adding once 20 abilities are held. A new ability starts with 0
	/// XP, and its one-time bonus is applied right away.
	/// </summary>
	public void AddSkill(string ability, int level)
	{
			if(!ABILITIES.Contains(ability) && ABILITIES.Count < 20)
			{
				ABILITIES.Add(ability);
				ABILITIES_XP.Add(0);
				ABILITIES_LV.Add(level);
				AbilityBonus(ability);
			}
	}

	/// <summary>
	/// Raises LIFE_MAX for the HP abilities, then refreshes the pause menu's animal card when
	/// ANIMAL is not negative and the simulation is paused.
	/// </summary>
	void AbilityBonus(string ability)
	{
		if(ability == "HP 5")
		{LIFE_MAX += 5;}
		if(ability == "HP 20")
		{LIFE_MAX += 20;}
		if(ability == "HP 50")
		{LIFE_MAX += 50;}
		if(ability == "HP 100")
		{LIFE_MAX += 100;}

		if(ANIMAL>=0 && Simulation.instance.pause)
		{
			PauseMenu.instance.ShowParrots();
			UICommands.instance.HideInfo(null);
			PauseMenu.instance.ShowAnimalCard(PauseMenu.instance.lastindex);
		}
	}

	/// <summary>
	/// Adds dat to an existing entry's value, or appends a new entry with dat as its starting
	/// value.
	/// </summary>
	public void AddFriend(string cond, int dat)
	{
		bool found = false;
		for (int n = 0; n < FRIENDSHIP.Count; n++) {
			if(FRIENDSHIP[n] == cond && FRIENDSHIP_DATA.Count > n){
				FRIENDSHIP_DATA[n] += dat;
				found = true;
				return;}	
		}
		if(!found){FRIENDSHIP.Add(cond);FRIENDSHIP_DATA.Add(dat);}
	}
	/// <summary>
	/// Returns 0 for an unknown name. A name whose paired data is missing is dropped from
	/// FRIENDSHIP during the scan.
	/// </summary>
	public int GetFriend(string cond)
	{
		if(FRIENDSHIP.Contains(cond)){
        for (int n = 0; n < FRIENDSHIP.Count; n++) {
				if(FRIENDSHIP_DATA.Count>n)
				{
					if(FRIENDSHIP[n] == cond)
					{return FRIENDSHIP_DATA[n];}
				}else{FRIENDSHIP.RemoveAt(n);}
			}
		}return 0;	
	}

	/// <summary>
	/// Walks the item's Boost entries in order. Random.Range(0,101) rolls 0..100, so a chance of
	/// 100 always passes and a chance of 0 passes only on a roll of 0. A failed roll moves on to
	/// later entries. Returns the first passing entry's data, or -1 if none pass.
	/// </summary>
	public int GetBoost(string boost, int index)
	{
		for (int n = 0; n < Engine.instance.Equips.ITEMS[index].Boost.Count; n++) {
			if(Engine.instance.Equips.ITEMS[index].Boost[n].index==boost && Engine.instance.Equips.ITEMS[index].Boost[n].chance >= Random.Range(0,101))
			{
				return Engine.instance.Equips.ITEMS[index].Boost[n].data;
			}
		}return -1;
	}

	/// <summary>
	/// Raw sum of the six stored attributes, without modifiers.
	/// </summary>
	public float		EXP(){
		return STR+VIT+INT+AGI+DEX+LUCK;}

	public int 			PassiveID(){
		return EQUIP3;}

	/// <summary>
	/// An empty name counts as held.
	/// </summary>
	public bool 		HasAbility(string _name){
		if(ABILITY1==_name||ABILITY2==_name||_name==string.Empty)
		{return true;}
		return false;}

	/// <summary>
	/// Picks a random ability from the engine list but does not assign it. Returns "-" when the
	/// pick matches either current slot.
	/// </summary>
	public string		AddAbility(){
		string n = Engine.instance.Abilities[Random.Range(0, Engine.instance.Abilities.Count)];
		if(ABILITY1!=n && ABILITY2!=n){return n;}
			else{return "-";}}
	/// <summary>
	/// Maps the equipped melee item to its weapon template by comparing WEAPON_NAME with TAG.
	/// Returns -1 when nothing is equipped or no template matches.
	/// </summary>
	public int GetMeleeWeaponTemplateIndex()
	{
		if(EQUIP1<0){
			return -1;
		}
		
		PirateEquip eq = Engine.instance.Equips.ITEMS[EQUIP1];
		string eqWeapon = eq.WEAPON_NAME;
		
		for (int i = 0; i < Engine.instance.Equips.Weapons.Count; i++) {
			WeaponTemplate wp = Engine.instance.Equips.Weapons[i];
			if(wp.TAG == eqWeapon)
			{
				return i;
			}
		}
		return -1;
	}
	public int GetRangedWeaponTemplateIndex()
	{
		if(EQUIP2<0){
			return -1;
		}
		
		PirateEquip eq = Engine.instance.Equips.ITEMS[EQUIP2];
		string eqWeapon = eq.WEAPON_NAME;
		
		for (int i = 0; i < Engine.instance.Equips.RangedWeapons.Count; i++) {
			WeaponTemplate wp =  Engine.instance.Equips.RangedWeapons[i];
			if(wp.TAG == eqWeapon)
			{
				return i;
			}
		}
		return -1;
	}


	/// <summary>
	/// Classic shows raw STR. Balanced shows the percentage bonus, so ACTUAL_STR 10 gives
	/// 10*0.05*100 = 50. Any other ruleset gives 0.
	/// </summary>
	public float GetMeleeDamageDisplayBonusPrc()
	{
		float value = 0;
		
		switch(Engine.CurrentRuleset)
		{
		case Engine.Rulesets.Classic:
			value = STR;
			break;
		case Engine.Rulesets.Balanced:
			value = ACTUAL_STR*0.05f*100f;
			break;
		}
		
		return value;
	}

	public float GetRangedDamageDisplayBonusPrc()
	{
		float value = 0;
		
		switch(Engine.CurrentRuleset)
		{
		case Engine.Rulesets.Classic:
			value = DEX;
			break;
		case Engine.Rulesets.Balanced:
			value = ACTUAL_DEX*0.05f*100f;
			break;
		}
		
		return value;
	}

	/// <summary>
	/// Same split as the bonus percentage, but as text; Balanced appends a percent sign.
	/// </summary>
	public string GetMeleeDamageBonusDisplay() {
		string bonusDmg = "0";
		switch (Engine.CurrentRuleset) {
		case Engine.Rulesets.Classic:
			bonusDmg = string.Format ("{0}", STR);
			break;
		case Engine.Rulesets.Balanced:
			bonusDmg = string.Format("{0}%",ACTUAL_STR*0.05f*100);
			break;
		}
		return bonusDmg;
	}
	public string GetRangedDamageBonusDisplay() {
		string bonusDmg = "0";
		switch (Engine.CurrentRuleset) {
		case Engine.Rulesets.Classic:
			bonusDmg = string.Format ("{0}", DEX);
			break;
		case Engine.Rulesets.Balanced:
			bonusDmg = string.Format("{0}%",ACTUAL_DEX*0.05f*100);
			break;
		}
		
		return bonusDmg;
	}

	public float GetMeleeRange(){
		if(EQUIP1<0){return 0f;}
		return Engine.instance.Equips.ITEMS[EQUIP1].RANGE;
	}

	/// <summary>
	/// Classic scales (DAMAGE + STR) by half of the total melee delay. That delay includes a QUICK
	/// ATTACK roll, so repeated calls can differ. Balanced adds 5% per point of ACTUAL_STR; for
	/// example, DAMAGE 20 with ACTUAL_STR 10 gives 20 + 20*10*0.05 = 30.
	/// </summary>
	public float CalculateBaseMeleeDamage(PirateEquip weaponEquip)
	{
		float meleeDamage = 0.0f;
		switch (Engine.CurrentRuleset) {
		case Engine.Rulesets.Classic:
			meleeDamage = (weaponEquip.DAMAGE + STR) * CalculateTotalMeleeAttackDelay () * 0.5f;
			break;
		case Engine.Rulesets.Balanced:
			float baseDmg = weaponEquip.DAMAGE;
			meleeDamage = baseDmg + baseDmg * ACTUAL_STR * 0.05f;
			break;
		}
		return meleeDamage;
	}
	/// <summary>
	/// Returns 0 when no melee weapon is equipped.
	/// </summary>
	public float CalculateBaseMeleeDamage()
	{
		if(EQUIP1<0){return 0f;}
		return CalculateBaseMeleeDamage(Engine.instance.Equips.ITEMS[EQUIP1]);
	}

	/// <summary>
	/// Uses the Balanced-style 5% per ACTUAL_DEX point under every ruleset.
	/// </summary>
	public float CalculateBaseRangedDamage(PirateEquip weaponEquip)
	{
		float rangedDamage = (float) weaponEquip.DAMAGE; 
		float finalRangedDamage = rangedDamage+rangedDamage*ACTUAL_DEX*0.05f;
		
		return finalRangedDamage;
	}

	public float CalculateBaseRangedDamage()
	{
		if(EQUIP2<0){return 0f;}
		return CalculateBaseRangedDamage(Engine.instance.Equips.ITEMS[EQUIP2]);
	}

	/// <summary>
	/// Divides the weapon delay by (AGI/100 + 1) using raw AGI, with a floor of 0.1. For example,
	/// DELAY 2 and AGI 100 give 2/2 = 1.
	/// </summary>
	public float CalculateBaseAttackDelay(PirateEquip weaponEquip)
	{
		float cDelay = weaponEquip.DELAY / (((float)AGI) / 100 + 1);
		if (cDelay < 0.1f)
		{
			cDelay = 0.1f;
		}
		
		return cDelay;
	}

	/// <summary>
	/// Reads ITEMS[EQUIP1] without checking for -1, so a melee weapon must be equipped.
	/// </summary>
	public float CalculateBaseMeleeAttackDelay()
	{
		return CalculateBaseAttackDelay(Engine.instance.Equips.ITEMS[EQUIP1]);
	}

	/// <summary>
	/// Divides the base delay by 1.4 and halves it with RAMPAGE. With QUICK ATTACK, a roll of 0 or
	/// 1 out of 0..10 (2 in 11) forces 0.1. For example, a base of 1.4 becomes 1.0, then 0.5 with
	/// RAMPAGE. The result never drops below 0.1.
	/// </summary>
	public float CalculateTotalMeleeAttackDelay()
	{
		float cDelay = CalculateBaseMeleeAttackDelay()/(1.4f);

		if(GetSkillLV("RAMPAGE")>0){cDelay/=2f;}
		if(GetSkillLV("QUICK ATTACK")>0 && Random.Range(0,11)<=1){cDelay = 0.1f;}
				
		if (cDelay < 0.1f)
		{
			cDelay = 0.1f;
		}
		
		return cDelay;
	}
	
	/// <summary>
	/// Uses ACTUAL_AGI over 150 and applies no lower floor; for example, DELAY 3 with ACTUAL_AGI
	/// 150 gives 1.5. EQUIP2 must hold a valid item.
	/// </summary>
	public float CalcuateBaseRangedAttackDelay()
	{
		return Engine.instance.Equips.ITEMS[EQUIP2].DELAY / (((float)ACTUAL_AGI) / 150 + 1);
	}
	
	/// <summary>
	/// The first branch compares against the enum's zero value. Base 50, level 3 and VIT 5 give 50
	/// + 30 + 20 = 100 there, and 110 under Balanced with 6 per VIT. Any other ruleset yields 0.
	/// </summary>
	public static float CalculateMaxHP(float npcBaseHealth, float npcLevel, float VIT)
	{
		float health = 0.0f;
		
		if(Engine.CurrentRuleset == 0 /* Classic */)
		{
			health = npcBaseHealth + npcLevel*10+VIT*4;
		}
		if(Engine.CurrentRuleset == Engine.Rulesets.Balanced)
		{
			health = npcBaseHealth + npcLevel*10+VIT*6;
		}	
		return health;
	}

	/// <summary>
	/// A flat 10 plus 5 per ACTUAL_AGI point; for example, ACTUAL_AGI 4 gives 30.
	/// </summary>
	public float CalculateDodgeChance()
	{
		return 10.0f + ((float) ACTUAL_AGI) * 5.0f;;
	}
}
