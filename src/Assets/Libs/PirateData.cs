/*
 * Holds the values needed to spawn one pirate or creature, fills them at random from engine
 * templates, and copies them to and from a live Pirate. The main constructor sets defaults and
 * calls Randomize, which picks size, group, voice, two distinct abilities, weapons, stat growth
 * and max HP, and then calls RandomizeLook. Instantiate builds the scene object from the template
 * prefab, pushes these values into its STATS, adds it to the ship's crew and keeps it in
 * InstantiatedPirate. DeSpawn reverses this: it pulls STATS back, saves the position and marks the
 * object for removal. Every step reads shared lists from Engine.instance, so the engine's
 * templates, abilities and equipment must already be loaded.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime;
using UnityEngine;
using Random = UnityEngine.Random;


/// <summary>
/// Contains everything needed to spawn a pirate.  Look, feel, personality, all in one unit.
/// </summary>
public class PirateData
{
    private static Dictionary<string, int> ha;

    /// <summary>
    /// Enum names double as template names: GetPrefabIndex(PirateTypes) looks each one up by its
    /// ToString text, and renames a few (for example Hobo becomes "Wild Man"), so renaming a member
    /// breaks the lookup for that type.
    /// </summary>
    public enum PirateTypes
    {
        PirateMale,
        Tribal,
        Parrot,
        Dog,
        Skeleton,
        BOSS,
        Spider,
        BigSpider,
        Boar,
        Crab,
        Oyster,
        Crate,
        PirateFemale,
        Cat,
        Klamath,
        Chicken,
        Imperial,
        Fishman,
        Tortoise, Hobo, Monkey, Butcher, Chinese, Viking, Spanish, Rat, ExplosiveCrate, SpikyBush, RaspberryBush, BlueberryBush, Urn, OldHag, Panda, Penguin, Cow
	};
	
    public PirateTypes PirateType;
    public string Name;
    /// <summary>
    /// Index into Engine.instance.Pirates. Randomize, LevelUp and Instantiate all use it directly
    /// as a list index, so it must point at a real template.
    /// </summary>
    public int PrefabIndex;
    public Vector3 Position;

    public int TEAM;                 // 0 = PLAYER | 1 = ENEMY
    public float LIFE;
    public float LIFE_MAX;
    public float HUNGER;
    public float HUNGER_MAX;
    public float MORALE;
    public float MORALE_MAX;
    public float AGE;
    public float SALARY;
    public float STR;
    public float VIT;
    public float INT;
    public float AGI;
    public float DEX;
    public float LUCK;

    /// <summary>
    /// Equipment slots hold a weapon id from Equips.GenerateWeapon, or -1 for an empty slot.
    /// Randomize relies on the -1 set by the constructor when it decides whether an animal still
    /// needs a fallback melee weapon.
    /// </summary>
    public int EQUIP1;
    public int EQUIP2;
    public int EQUIP3;
    public string ABILITY1;
    public string ABILITY2;

    public int FACE;
    public int HAIR;
    public int JACKET;
    public int SHIRT;
    public int ACC1;
    public int ACC2;
    public Color FaceColor;
    public Color HairColor;
    public Color JacketColor;
    public Color ShirtColor;
    public Color Accessory1Color;
    public Color Accessory2Color;

    public int GROUP;
    public float SIZE;
    public Vector3 BOUNDTO;
    public float BOUNDTO_RANGE;
    public int ANIMAL;
    public float BASE_HP;
    public float BASE_XP;
    public int KILLS;
    public float XP;
    public string voice;
    public float voice_pitch;
    public int BASE_GROUP;
    public int crap;
    public int base_crap;
    public Vector3 shacklepos;
    public int AI;
    public int AI_GRAPPLE;
    public int AI_GROUP;
    public int AI_RETREAT;
    public int AI_CANNON;

    /// <summary>
    /// CONDITION and CONDITION_DATA are parallel lists where entry i of one belongs to entry i of
    /// the other. Randomize seeds them with the pair "default"/999, and the copy methods rebuild
    /// both together.
    /// </summary>
    public List<string> CONDITION = new List<string>();
    public List<int> CONDITION_DATA = new List<int>();
    public float DRINK;
    public float DRINK_MAX;
    /// <summary>
    /// Parallel name/value lists like CONDITION, also seeded with "default"/999 by Randomize.
    /// </summary>
    public List<string> FRIENDSHIP = new List<string>();
    public List<int> FRIENDSHIP_DATA = new List<int>();
    public int TP;
    public int BIO_BUILD;
    public int BIO_PAST;
    public int BIO_ATTITUDE;

    /// <summary>
    /// ABILITIES, ABILITIES_XP and ABILITIES_LV are parallel lists that always grow together, one
    /// entry each per ability. For example, "BASIC ATTACK" is added with XP 0 and level 0, and a
    /// ship perk is added with XP 0 and level 10.
    /// </summary>
    public List<string> ABILITIES = new List<string>();
    public List<int> ABILITIES_XP = new List<int>();
    public List<int> ABILITIES_LV = new List<int>();
    public int TOTAL_MONEY;
    public int MELEE_WEAPON_INDEX;
    public int MELEE_WEAPON_TEMPLATE_INDEX;
    public int RANGED_WEAPON_INDEX;
    public int RANGED_WEAPON_TEMPLATE_INDEX;

    public bool BountyTarget;
    public int DangerLevel;

    /// <summary>
    /// Live scene object built from this data. Instantiate sets it and DeSpawn clears it, so a
    /// non-null value means the pirate is currently spawned.
    /// </summary>
    [RuntimeField]
    public Pirate InstantiatedPirate;
    
    /// <summary>
    /// Sets the defaults that Randomize depends on before calling it. ABILITY1/2 must be
    /// string.Empty for the ability draw loop to run, EQUIP1 must be -1 for the animal fallback
    /// weapon check, and DangerLevel must be set because the weapon generation reads it.
    /// </summary>
    public PirateData(PirateTypes type, string name, int team, int dangerLevel, int level = 1)
    {
        PirateType = type;
        Name = name;
        PrefabIndex = GetPrefabIndex(type);
        TEAM = team;

        AI_GRAPPLE = 1;
        AI_CANNON = 1;
        AI_GROUP = 2;
        
        ABILITY1 = string.Empty;
        ABILITY2 = string.Empty;

        EQUIP1 = -1;
        EQUIP2 = -1;
        EQUIP3 = -1;

        DangerLevel = dangerLevel;
        Randomize(type, team, level);
    }

    /// <summary>
    /// Leaves every field at its default and the lists empty, and does not randomize. If Randomize
    /// is later called on such an object, ABILITY1/2 are null rather than string.Empty, so the
    /// ability loop does not run. EQUIP1 is 0 rather than -1, so an animal gets no fallback melee
    /// weapon.
    /// </summary>
    public PirateData()
    {
    }

    /// <summary>
    /// Fills in a freshly generated pirate. Order matters: the template is fetched before the voice
    /// and weapon steps that read it, stats are raised before LIFE_MAX is computed from VIT, and
    /// the look is chosen last. The lists are appended to, not cleared, so each call adds another
    /// "default" condition and friendship entry and another "BASIC ATTACK".
    /// </summary>
    public void Randomize(PirateTypes type, int team, int level)
    {
        SIZE = GetRandomSize(type);
        PrefabIndex = GetPrefabIndex(type);

        // Team selects the group: 1 gives group 0, 2 gives group 1, and 3 gives group 9 with
        // BASE_GROUP drawn from the tavern classes. Any other team, such as 0, leaves GROUP and
        // BASE_GROUP unchanged. Animals get GROUP 13 further down, which overrides these values.
        if (team == 1)
        {
            GROUP = 0;
            BASE_GROUP = 0;
        }

        if (team == 2)
        {
            GROUP = 1;
            BASE_GROUP = 1;
        }

        if (team == 3)
        {
            GROUP = 9;
            BASE_GROUP = Engine.instance.TavernClass[UnityEngine.Random.Range(0, Engine.instance.TavernClass.Count)];
        }

        Debug.Log(PrefabIndex + " " + Engine.instance.Pirates.Count);
        PirateTemplate pirateTemplate = Engine.instance.Pirates[PrefabIndex];
        // A template with a voice name gets that name followed by a random number drawn between
        // VoiceCount_A and VoiceCount_B, plus a random pitch. Without a voice name, the result is
        // "none" at pitch 1.
        if (pirateTemplate.MISC.Voice != string.Empty)
        {
            voice = pirateTemplate.MISC.Voice + string.Empty +
                     Random.Range(pirateTemplate.MISC.VoiceCount_A, pirateTemplate.MISC.VoiceCount_B);

            voice_pitch = Random.Range(pirateTemplate.MISC.VoicePitch_A, pirateTemplate.MISC.VoicePitch_B);
        }
        else
        {
            voice = "none";
            voice_pitch = 1f;
        }

        CONDITION.Add("default");
        CONDITION_DATA.Add(999);

        FRIENDSHIP.Add("default");
        FRIENDSHIP_DATA.Add(999);

        HUNGER_MAX = 600f;
        HUNGER = 600f;
        
        MORALE_MAX = 600f;
        MORALE = 600f;
                
        DRINK_MAX = 600f;
        DRINK = 600f;             

        BASE_XP = 1000f;

        BIO_ATTITUDE = UnityEngine.Random.Range(0, Engine.instance.LIBRARY.bio_attitude.Count);
        BIO_BUILD = UnityEngine.Random.Range(0, Engine.instance.LIBRARY.bio_build.Count);
        BIO_PAST = UnityEngine.Random.Range(0, Engine.instance.LIBRARY.bio_past.Count);

        base_crap = 10;
        crap = 0;

        // AGE stores the requested level. Stats begin at 1 each and are raised by AGE - 1
        // level-ups below.
        AGE = (float)level;
        TP = 0;

        // Draws until both slots are filled with different names. After a draw fills ABILITY1, the
        // second check sees ABILITY1 equal to the same draw and skips it, so ABILITY2 always comes
        // from a later, different draw. The loop can only end if Engine.instance.Abilities holds
        // at least two distinct names.
        while (ABILITY1 == string.Empty || ABILITY2 == string.Empty)
        {
            string random_ability = Engine.instance.Abilities[Random.Range(0, Engine.instance.Abilities.Count)];

            if (ABILITY1 == string.Empty && ABILITY2 != random_ability)
            {
                ABILITY1 = random_ability;
            }
            if (ABILITY2 == string.Empty && ABILITY1 != random_ability)
            {
                ABILITY2 = random_ability;
            }
        }

        // Humanoid templates get a generated melee weapon and, except on team 3, a ranged one.
        // Animals get only the custom weapons named by their template.
        if (pirateTemplate.animal == false)
        {

            EQUIP1 = Engine.instance.Equips.GenerateWeapon(true, DangerLevel, PrefabIndex, -1);

            if (TEAM == 3 || Engine.instance.Pirates[PrefabIndex].animal)
            {
                EQUIP2 = -1;
            }
            else
            {
                EQUIP2 = Engine.instance.Equips.GenerateWeapon(false, DangerLevel, PrefabIndex, -1);
            }

            EQUIP3 = -1;
        }
        else
        {
            GROUP = 13;
            TP = 0;

            Debug.Log("Generate Custom WEapon -> " + PrefabIndex + " " + pirateTemplate.custom_weapon_melee);

            if (pirateTemplate.custom_weapon_melee != -1)
            {
                EQUIP1 = Engine.instance.Equips.GenerateWeapon(true, DangerLevel, PrefabIndex,
                                                               pirateTemplate.custom_weapon_melee);
            }

            if (pirateTemplate.custom_weapon_ranged != -1)
            {
                EQUIP2 = Engine.instance.Equips.GenerateWeapon(false, DangerLevel, PrefabIndex,
                                                               pirateTemplate.custom_weapon_ranged);
            }
            // An animal whose template names no custom melee weapon still gets one, generated with
            // the fixed template argument shown.
            if (EQUIP1 == -1)
            {
                EQUIP1 = Engine.instance.Equips.GenerateWeapon(true, DangerLevel, PrefabIndex, 68);
            }
        }

        if (Engine.instance.Pirates[PrefabIndex].passive == true)
        {
            TP = 0;
        }

        STR = 1;
        VIT = 1;
        INT = 1;
        AGI = 1;
        DEX = 1;
        LUCK = 1;

        ABILITIES.Add("BASIC ATTACK");
        ABILITIES_XP.Add(0);
        ABILITIES_LV.Add(0);

        // One ship perk is drawn for every pirate, but it is added only when it is non-empty and
        // the team is not 0. It starts at level 10 with no XP.
        string ship_ability = Engine.instance.OurShipDATA.PERKS[Random.Range(0, Engine.instance.OurShipDATA.PERKS.Length)];
        if (ship_ability != string.Empty && team != 0)
        {
            ABILITIES.Add(ship_ability);
            ABILITIES_XP.Add(0);
            ABILITIES_LV.Add(10);
        }

        // One stat class is picked for the whole life of this pirate, so every level-up leans
        // toward the same stat. For example, at level 5 the loop runs 4 times, adding 8 points on
        // top of the starting 1s.
        PirateTemplate.StatClasses rClass = GetRandomClass();
        for (int levels = (int)AGE - 1, j = 0; j < levels; j++)
        {
            LevelUp(rClass);
        }

        // Max HP comes from the template's first MAXHP entry scaled by AGE and VIT. Templates
        // flagged custom_hp use that MAXHP entry as-is, so for them VIT and level do not affect
        // health.
        LIFE_MAX = Stats.CalculateMaxHP(Engine.instance.Pirates[PrefabIndex].MAXHP[0], AGE, VIT);

        if (pirateTemplate.custom_hp == true)
        {
            LIFE_MAX = Engine.instance.Pirates[PrefabIndex].MAXHP[0];
        }

        LIFE = LIFE_MAX;
        RandomizeLook(type);
    }

    /// <summary>
    /// Picks any StatClasses value with equal chance. The integer Random.Range excludes its upper
    /// bound, so the index stays between 0 and Length - 1.
    /// </summary>
    PirateTemplate.StatClasses GetRandomClass()
    {
        Array values = Enum.GetValues(typeof(PirateTemplate.StatClasses));
        return (PirateTemplate.StatClasses) values.GetValue(Random.Range(0, values.Length));
    }

    /// <summary>
    /// Builds the stat weights for one class. The named stat gets 0.5 and each of the other five
    /// gets 0.1, for a total of 1.0. AllEqual gives all six a weight of 1. A class not listed in
    /// the switch returns an empty pool.
    /// </summary>
    WeightedList<string> GetStatPoolByClas(PirateTemplate.StatClasses Class)
    {
        WeightedList<string> statPool = new WeightedList<string>();
        switch (Class)
        {
            case PirateTemplate.StatClasses.STR:
                statPool.Add("STR", 0.5f);
                statPool.Add("VIT", 0.1f);
                statPool.Add("INT", 0.1f);
                statPool.Add("AGI", 0.1f);
                statPool.Add("DEX", 0.1f);
                statPool.Add("LUCK", 0.1f);
                break;
            case PirateTemplate.StatClasses.AGI:
                statPool.Add("STR", 0.1f);
                statPool.Add("VIT", 0.1f);
                statPool.Add("INT", 0.1f);
                statPool.Add("AGI", 0.5f);
                statPool.Add("DEX", 0.1f);
                statPool.Add("LUCK", 0.1f);
                break;
            case PirateTemplate.StatClasses.DEX:
                statPool.Add("STR", 0.1f);
                statPool.Add("VIT", 0.1f);
                statPool.Add("INT", 0.1f);
                statPool.Add("AGI", 0.1f);
                statPool.Add("DEX", 0.5f);
                statPool.Add("LUCK", 0.1f);
                break;
            case PirateTemplate.StatClasses.INT:
                statPool.Add("STR", 0.1f);
                statPool.Add("VIT", 0.1f);
                statPool.Add("INT", 0.5f);
                statPool.Add("AGI", 0.1f);
                statPool.Add("DEX", 0.1f);
                statPool.Add("LUCK", 0.1f);
                break;
            case PirateTemplate.StatClasses.LUCK:
                statPool.Add("STR", 0.1f);
                statPool.Add("VIT", 0.1f);
                statPool.Add("INT", 0.1f);
                statPool.Add("AGI", 0.1f);
                statPool.Add("DEX", 0.1f);
                statPool.Add("LUCK", 0.5f);
                break;
            case PirateTemplate.StatClasses.VIT:
                statPool.Add("STR", 0.1f);
                statPool.Add("VIT", 0.5f);
                statPool.Add("INT", 0.1f);
                statPool.Add("AGI", 0.1f);
                statPool.Add("DEX", 0.1f);
                statPool.Add("LUCK", 0.1f);
                break;
            case PirateTemplate.StatClasses.AllEqual:
                statPool.Add("STR", 1);
                statPool.Add("VIT", 1);
                statPool.Add("INT", 1);
                statPool.Add("AGI", 1);
                statPool.Add("DEX", 1);
                statPool.Add("LUCK", 1);
                break;
        }

        return statPool;
    }

    /// <summary>
    /// Adds two stat points, each drawn from the class's weighted pool, so the same stat can be
    /// drawn twice. It then recomputes LIFE_MAX and refills LIFE. It never changes AGE itself, so
    /// Randomize sets AGE beforehand and the HP formula uses the final level on every pass.
    /// </summary>
    void LevelUp(PirateTemplate.StatClasses Class)
    {
        // Once AGE reaches 255, the call only resets XP and adds no stats.
        if (AGE >= 255f)
        {
            // life does not increase
            XP = 0f;
            return;
        }

        XP = 0f;

        WeightedList<string> statPool = GetStatPoolByClas(Class);

        for (int i = 0; i < 2; i++)
        {
            string selectedStat = statPool.GetRandomWeighted();
            switch (selectedStat)
            {
                case "STR":
                    STR++;
                    break;
                case "VIT":
                    VIT++;
                    break;
                case "INT":
                    INT++;
                    break;
                case "AGI":
                    AGI++;
                    break;
                case "DEX":
                    DEX++;
                    break;
                case "LUCK":
                    LUCK++;
                    break;
            }
        }

        LIFE_MAX = Stats.CalculateMaxHP(Engine.instance.Pirates[PrefabIndex].MAXHP[0], AGE, VIT);

        PirateTemplate xx = Engine.instance.Pirates[PrefabIndex];
        if (xx.custom_hp == true)
        {
            LIFE_MAX = Engine.instance.Pirates[PrefabIndex].MAXHP[0];
        }

        LIFE = LIFE_MAX;
    }

    /// <summary>
    /// Copies a live pirate's Stats back into this record, for example when DeSpawn saves state.
    /// Lists are cleared and refilled element by element, so this object keeps its own list
    /// instances instead of sharing those in Stats. Name, PirateType, PrefabIndex and Position are
    /// not touched; DeSpawn saves Position separately.
    /// </summary>
    public void UpdateStatsFromPirate(Stats pirateStats)
    {
        TEAM = pirateStats.TEAM;
        LIFE = pirateStats.LIFE;
        LIFE_MAX = pirateStats.LIFE_MAX;
        HUNGER = pirateStats.HUNGER;
        HUNGER_MAX = pirateStats.HUNGER_MAX;
        MORALE = pirateStats.MORALE;
        MORALE_MAX = pirateStats.MORALE_MAX;
        AGE = pirateStats.AGE;
        SALARY = pirateStats.SALARY;
        STR = pirateStats.STR;
        VIT = pirateStats.VIT;
        INT = pirateStats.INT;
        AGI = pirateStats.AGI;
        DEX = pirateStats.DEX;
        LUCK = pirateStats.LUCK;

        EQUIP1 = pirateStats.EQUIP1;
        EQUIP2 = pirateStats.EQUIP2;
        ABILITY1 = pirateStats.ABILITY1;
        ABILITY2 = pirateStats.ABILITY2;

        FACE = pirateStats.FACE;
        HAIR = pirateStats.HAIR;
        JACKET = pirateStats.JACKET;
        SHIRT = pirateStats.SHIRT;
        ACC1 = pirateStats.ACC1;
        ACC2 = pirateStats.ACC2;
        GROUP = pirateStats.GROUP;
        FaceColor = pirateStats.COLOR_FACE;
        HairColor = pirateStats.COLOR_HAIR;
        JacketColor = pirateStats.COLOR_JACKET;
        ShirtColor = pirateStats.COLOR_SHIRT;
        Accessory1Color = pirateStats.COLOR_ACC1;
        Accessory2Color = pirateStats.COLOR_ACC2;
        SIZE = pirateStats.SIZE;
        BOUNDTO = pirateStats.BOUNDTO;
        BOUNDTO_RANGE = pirateStats.BOUNDTO_RANGE;
        ANIMAL = pirateStats.ANIMAL;
        BASE_HP = pirateStats.BASE_HP;
        BASE_XP = pirateStats.BASE_XP;
        KILLS = pirateStats.KILLS;
        XP = pirateStats.XP;
        voice = pirateStats.voice;
        voice_pitch = pirateStats.voice_pitch;
        BASE_GROUP = pirateStats.BASE_GROUP;
        crap = pirateStats.crap;
        base_crap = pirateStats.base_crap;
        shacklepos = pirateStats.shacklepos;
        AI = pirateStats.AI;
        EQUIP3 = pirateStats.EQUIP3;
        AI_GRAPPLE = pirateStats.AI_GRAPPLE;

        CONDITION.Clear();
        foreach (string Condition in pirateStats.CONDITION)
        {
            CONDITION.Add(Condition);
        }

        CONDITION_DATA.Clear();
        foreach (int Condition in pirateStats.CONDITION_DATA)
        {
            CONDITION_DATA.Add(Condition);
        }

        DRINK = pirateStats.DRINK;
        DRINK_MAX = pirateStats.DRINK_MAX;

        FRIENDSHIP.Clear();
        foreach (string Condition in pirateStats.FRIENDSHIP)
        {
            FRIENDSHIP.Add(Condition);
        }
        FRIENDSHIP_DATA.Clear();
        foreach (int Condition in pirateStats.FRIENDSHIP_DATA)
        {
            FRIENDSHIP_DATA.Add(Condition);
        }
        TP = pirateStats.TP;
        BIO_BUILD = pirateStats.BIO_BUILD;
        BIO_PAST = pirateStats.BIO_PAST;
        BIO_ATTITUDE = pirateStats.BIO_ATTITUDE;

        ABILITIES.Clear();
        foreach (string ability in pirateStats.ABILITIES)
        {
            ABILITIES.Add(ability);
        }
        ABILITIES_LV.Clear();
        foreach (int ability in pirateStats.ABILITIES_LV)
        {
            ABILITIES_LV.Add(ability);
        }
        ABILITIES_XP.Clear();
        foreach (int ability in pirateStats.ABILITIES_XP)
        {
            ABILITIES_XP.Add(ability);
        }

        TOTAL_MONEY = pirateStats.TOTAL_MONEY;
        AI_CANNON = pirateStats.AI_CANNON;
        AI_GROUP = pirateStats.AI_GROUP;
        AI_RETREAT = pirateStats.AI_RETREAT;
    }

    /// <summary>
    /// Writes this record into the live pirate's STATS, the mirror of UpdateStatsFromPirate. STATS
    /// lists are cleared before refilling, so entries left over from an earlier state do not
    /// survive.
    /// </summary>
    public void UpdateStatsToPirate(Pirate pi)
    {

        pi.STATS.TEAM = TEAM;
        pi.STATS.LIFE = LIFE;
        pi.STATS.LIFE_MAX = LIFE_MAX;
        pi.STATS.HUNGER = HUNGER;
        pi.STATS.HUNGER_MAX = HUNGER_MAX;
        pi.STATS.MORALE = MORALE;
        pi.STATS.MORALE_MAX = MORALE_MAX;
        pi.STATS.AGE = AGE;
        pi.STATS.SALARY = SALARY;
        pi.STATS.STR = STR;
        pi.STATS.VIT = VIT;
        pi.STATS.INT = INT;
        pi.STATS.AGI = AGI;
        pi.STATS.DEX = DEX;
        pi.STATS.LUCK = LUCK;

        pi.STATS.EQUIP1 = EQUIP1;
        pi.STATS.EQUIP2 = EQUIP2;
        pi.STATS.ABILITY1 = ABILITY1;
        pi.STATS.ABILITY2 = ABILITY2;

        pi.STATS.FACE = FACE;
        pi.STATS.HAIR = HAIR;
        pi.STATS.JACKET = JACKET;
        pi.STATS.SHIRT = SHIRT;
        pi.STATS.ACC1 = ACC1;
        pi.STATS.ACC2 = ACC2;
        pi.STATS.GROUP = GROUP;
        pi.STATS.COLOR_FACE = FaceColor;
        pi.STATS.COLOR_HAIR = HairColor;
        pi.STATS.COLOR_JACKET = JacketColor;
        pi.STATS.COLOR_SHIRT = ShirtColor;
        pi.STATS.COLOR_ACC1 = Accessory1Color;
        pi.STATS.COLOR_ACC2 = Accessory2Color;
        pi.STATS.SIZE = SIZE;
        pi.STATS.BOUNDTO = BOUNDTO;
        pi.STATS.BOUNDTO_RANGE = BOUNDTO_RANGE;
        pi.STATS.ANIMAL = ANIMAL;
        pi.STATS.BASE_HP = BASE_HP;
        pi.STATS.BASE_XP = BASE_XP;
        pi.STATS.KILLS = KILLS;
        pi.STATS.XP = XP;

        pi.STATS.voice = voice;
        pi.STATS.voice_pitch = voice_pitch;
        // Init runs after the fields down to the voice are written and before the rest. The fields
        // assigned below therefore replace whatever Init may have set for them, and moving this
        // call changes which values Init sees.
        pi.Init();

        pi.STATS.BASE_GROUP = BASE_GROUP;
        pi.STATS.crap = crap;
        pi.STATS.base_crap = base_crap;

        pi.STATS.shacklepos = shacklepos;

        pi.STATS.AI = AI;
        pi.STATS.EQUIP3 = EQUIP3;
        pi.STATS.AI_GRAPPLE = AI_GRAPPLE;

        pi.STATS.CONDITION.Clear();
        foreach (string Condition in CONDITION)
        {
            pi.STATS.CONDITION.Add(Condition);
        }

        pi.STATS.CONDITION_DATA.Clear();
        foreach (int Condition in CONDITION_DATA)
        {
            pi.STATS.CONDITION_DATA.Add(Condition);
        }

        pi.STATS.DRINK = DRINK;
        pi.STATS.DRINK_MAX = DRINK_MAX;

        pi.STATS.FRIENDSHIP.Clear();
        foreach (string Condition in FRIENDSHIP)
        {
            pi.STATS.FRIENDSHIP.Add(Condition);
        }
        pi.STATS.FRIENDSHIP_DATA.Clear();
        foreach (int Condition in FRIENDSHIP_DATA)
        {
            pi.STATS.FRIENDSHIP_DATA.Add(Condition);
        }
        pi.STATS.TP = TP;
        pi.STATS.BIO_BUILD = BIO_BUILD;
        pi.STATS.BIO_PAST = BIO_PAST;
        pi.STATS.BIO_ATTITUDE = BIO_ATTITUDE;

        pi.STATS.ABILITIES.Clear();
        foreach (string ability in ABILITIES)
        {
            pi.STATS.ABILITIES.Add(ability);
        }
        pi.STATS.ABILITIES_LV.Clear();
        foreach (int ability in ABILITIES_LV)
        {
            pi.STATS.ABILITIES_LV.Add(ability);
        }
        pi.STATS.ABILITIES_XP.Clear();
        foreach (int ability in ABILITIES_XP)
        {
            pi.STATS.ABILITIES_XP.Add(ability);
        }

        pi.STATS.TOTAL_MONEY = TOTAL_MONEY;
        pi.STATS.AI_CANNON = AI_CANNON;
        pi.STATS.AI_GROUP = AI_GROUP;
        pi.STATS.AI_RETREAT = AI_RETREAT;
    }

    /// <summary>
    /// Search the pirates array for a match, return the index
    /// </summary>
    /// <param name="templateName"></param>
    /// <returns></returns>
    public int GetPrefabIndex(string templateName)
    {
        for (int i = 0; i < Engine.instance.Pirates.Count; i++)
        {
            PirateTemplate t = Engine.instance.Pirates[i];
            if (t.NAME == "Panda")
            {
                Debug.Log("A Panda!");
            }
            if (t.NAME.ToLower().Equals(templateName.ToLower()))
            {
                return i;
            }

        }


        return -1;
    }

    /// <summary>
    /// Most types use their enum name as the template name. The listed types map to names with
    /// spaces, or in Hobo's case to a different name. A type with no matching template yields -1,
    /// which Randomize then uses as a list index.
    /// </summary>
    public int GetPrefabIndex(PirateTypes type)
    {
        String typeName = type.ToString();
        if (type == PirateTypes.PirateMale) typeName = "Pirate Man";
        if (type == PirateTypes.BigSpider) typeName = "Big Spider";
        if (type == PirateTypes.Hobo) typeName = "Wild Man";
        if (type == PirateTypes.PirateFemale) typeName = "Pirate Female";
        if (type == PirateTypes.ExplosiveCrate) typeName = "Explosive Crate";
        if (type == PirateTypes.SpikyBush) typeName = "Spiky Bush";
        if (type == PirateTypes.RaspberryBush) typeName = "Raspberry Bush";
        if (type == PirateTypes.BlueberryBush) typeName = "Blueberry Bush";

        return GetPrefabIndex(typeName);
    }

    /// <summary>
    /// Float Random.Range includes both ends. Cats get 1.1 to 1.3, Klamath and Butcher 2.0 to 2.2,
    /// Monkeys 1.4 to 2.2, and every other type 1.8 to 2.2.
    /// </summary>
    public float GetRandomSize(PirateTypes type)
    {
        switch (type)
        {
            case PirateTypes.Cat:
                return Random.Range(1.1f, 1.3f);
            case PirateTypes.Klamath:
            case PirateTypes.Butcher:
                return Random.Range(2f, 2.2f);
            case PirateTypes.Monkey:
                return Random.Range(1.4f, 2.2f);
            default:
                return Random.Range(1.8f, 2.2f);
        }
    }

    /// <summary>
    /// Spawns the scene object. It clones the template prefab, takes the TweenRotation and the
    /// child Sliceable from it, places it at Position and copies the stats in. The ship's look
    /// randomizer and SetGroup run after the stats copy, and the pirate joins OurShipDATA.Crew.
    /// Keeping the reference lets DeSpawn find it later.
    /// </summary>
    public void Instantiate()
    {
        Pirate p = new Pirate();

        p.name = Name;
        p.prefab_index = PrefabIndex;
        p.prefab = UnityEngine.Object.Instantiate(Engine.instance.Pirates[PrefabIndex].PREFAB) as GameObject;
        p.prefab.name = Name;

        p.tween_rotate = p.prefab.GetComponent<TweenRotation>();
        p.SPRITE_SLICE = p.prefab.GetComponentInChildren<Sliceable>();

        p.prefab.transform.position = Position;

        UpdateStatsToPirate(p);

        if(PrefabIndex == 32)
        {
            Debug.Log("Panda!");
        }

        Engine.instance.OurShipDATA.RandomizeLook(p, PrefabIndex, false);
        p.SetGroup(GROUP);
        Engine.instance.OurShipDATA.Crew.Add(p);

        InstantiatedPirate = p;
    }

    /// <summary>
    /// Stops the AI, then reads the final stats and position back before flagging the object for
    /// removal. The position is read only if the prefab still exists. Clearing the reference makes
    /// a second call do nothing.
    /// </summary>
    public void DeSpawn()
    {
        if (InstantiatedPirate != null)
        {
            InstantiatedPirate.AI.Shutdown();
            UpdateStatsFromPirate(InstantiatedPirate.STATS);
            if (InstantiatedPirate.prefab != null)
            {
                Position = InstantiatedPirate.prefab.transform.position;
            }
            InstantiatedPirate._remove = true;
            InstantiatedPirate = null;
        }
    }

    /// <summary>
    /// Resets every part index to 0 and every color to white, then draws shirt, jacket and first
    /// accessory with a random hue. Hair is drawn as well for all types except Klamath and Butcher.
    /// ACC2 always stays 0 and white. The switch then picks FACE from the list that matches the
    /// type, and may redraw or whiten hair and accessory values.
    /// </summary>
    public void RandomizeLook(PirateTypes type)
    {
        FACE = 0;
        HAIR = 0;
        JACKET = 0;
        SHIRT = 0;
        ACC1 = 0;
        ACC2 = 0;
        FaceColor = Color.white;
        HairColor = Color.white;
        JacketColor = Color.white;
        ShirtColor = Color.white;
        Accessory1Color = Color.white;
        Accessory2Color = Color.white;

        if (type != PirateTypes.Klamath && type != PirateTypes.Butcher)
        {
            HAIR = Random.Range(0, Engine.instance.Equips.Hair.Count);
            HairColor = ColorHSV.GetRandomColor(Random.Range(0f, 360f), 1f, 1f);
        }
        SHIRT = Random.Range(0, Engine.instance.Equips.Shirt.Count);
        ShirtColor = ColorHSV.GetRandomColor(Random.Range(0f, 360f), 1f, 1f);
        JACKET = Random.Range(0, Engine.instance.Equips.Jacket.Count);
        JacketColor = ColorHSV.GetRandomColor(Random.Range(0f, 360f), 1f, 1f);
        ACC1 = Random.Range(0, Engine.instance.Equips.Acc1.Count);
        Accessory1Color = ColorHSV.GetRandomColor(Random.Range(0f, 360f), 1f, 1f);

        switch (type)
        {
            case PirateTypes.BOSS:
                FACE = Random.Range(0, Engine.instance.Equips.Boss.Count);

                break;
            // Imperial faces get a random hue with the middle color argument at 0 instead of the 1
            // used elsewhere.
            case PirateTypes.Imperial:
                FACE = Random.Range(0, Engine.instance.Equips.Imperial_Heads.Count);
                FaceColor = ColorHSV.GetRandomColor(Random.Range(0f, 360f), 0f, 1f);
                HairColor = Color.white;
                break;
            case PirateTypes.Chinese:
                FACE = Random.Range(0, Engine.instance.Equips.Chinese_Heads.Count);
                FaceColor = Color.white;
                HairColor = Color.white;
                break;
            case PirateTypes.Viking:
                FACE = Random.Range(0, Engine.instance.Equips.Viking_Heads.Count);
                FaceColor = Color.white;
                HairColor = Color.white;
                break;
            case PirateTypes.Spanish:
                FACE = Random.Range(0, Engine.instance.Equips.Spanish_Heads.Count);
                FaceColor = Color.white;
                HairColor = Color.white;
                break;
            // Fishman draws ACC1 and its color a second time, replacing the values drawn above.
            case PirateTypes.Fishman:
                ACC1 = Random.Range(0, Engine.instance.Equips.Acc1.Count);
                Accessory1Color = ColorHSV.GetRandomColor(Random.Range(0f, 360f), 1f, 1f);
                HairColor = Color.white;
                break;
            case PirateTypes.Hobo:
                FACE = Random.Range(0, Engine.instance.Equips.Face.Count);
                FaceColor = Color.white;
                HAIR = Random.Range(0, Engine.instance.Equips.Hair.Count);
                HairColor = ColorHSV.GetRandomColor(Random.Range(0f, 360f), 1f, 1f);
                break;
            case PirateTypes.Monkey:
                FACE = Random.Range(0, Engine.instance.Equips.Monkeys.Count);
                FaceColor = Color.white;
                HairColor = Color.white;
                break;
            case PirateTypes.Parrot:
                FACE = Random.Range(0, Engine.instance.Equips.Parrots.Count);
                FaceColor = Color.white;
                break;
            case PirateTypes.Tortoise:
                FACE = Random.Range(0, Engine.instance.Equips.Tortoise.Count);
                FaceColor = Color.white;
                break;
            case PirateTypes.Chicken:
                FACE = Random.Range(0, Engine.instance.Equips.Chicken.Count);
                FaceColor = Color.white;
                break;
            case PirateTypes.Cat:
                FACE = Random.Range(0, Engine.instance.Equips.Cats.Count);
                FaceColor = Color.white;
                break;
            case PirateTypes.Dog:
                FACE = Random.Range(0, Engine.instance.Equips.Dogs.Count);
                FaceColor = Color.white;
                break;
            case PirateTypes.Spider:
                FACE = Random.Range(0, Engine.instance.Equips.Spiders.Count);
                FaceColor = ColorHSV.GetRandomColor(Random.Range(0f, 360f), 1f, 1f);
                break;
            case PirateTypes.BigSpider:
                FACE = Random.Range(0, Engine.instance.Equips.BigSpiders.Count);
                FaceColor = ColorHSV.GetRandomColor(Random.Range(0f, 360f), 1f, 1f);
                break;
            case PirateTypes.Boar:
                FACE = Random.Range(0, Engine.instance.Equips.Boars.Count);
                FaceColor = Color.white;
                break;
            case PirateTypes.Crab:
                FACE = Random.Range(0, Engine.instance.Equips.Crabs.Count);
                FaceColor = Color.white;
                break;
            case PirateTypes.Oyster:
                FACE = Random.Range(0, Engine.instance.Equips.Oyster.Count);
                FaceColor = Color.white;
                break;
            case PirateTypes.Crate:
                FACE = Random.Range(0, Engine.instance.Equips.Crate.Count);
                FaceColor = Color.white;
                break;
            case PirateTypes.Tribal:
                FACE = Random.Range(0, Engine.instance.Equips.Face_Tribe.Count);
                FaceColor = Color.white;
                break;
            case PirateTypes.Klamath:
                FACE = Random.Range(0, Engine.instance.Equips.Face_Tribe.Count);
                FaceColor = Color.white;
                break;
            case PirateTypes.Butcher:
                FACE = Random.Range(0, Engine.instance.Equips.Face_Tribe.Count);
                FaceColor = Color.white;
                break;
            // Female pirates use separate face and hair lists. The hair index is redrawn from
            // Hair_Female, replacing the general Hair draw, and the hair color is forced to white.
            case PirateTypes.PirateFemale:
                FACE = Random.Range(0, Engine.instance.Equips.Face_Female.Count);

                FaceColor = ColorHSV.GetRandomColor(Random.Range(0f, 360f), 1f, 1f);

                HAIR = Random.Range(0, Engine.instance.Equips.Hair_Female.Count);
                HairColor = Color.white;
                break;
            case PirateTypes.PirateMale:
                FACE = Random.Range(0, Engine.instance.Equips.Face.Count);
                FaceColor = Color.white;
                break;
            // Skeletons take their hair index from Hair_Skeleton and keep FACE at 0.
            case PirateTypes.Skeleton:
                HAIR = Random.Range(0, Engine.instance.Equips.Hair_Skeleton.Count);
                HairColor = Color.white;
                break;
            case PirateTypes.Panda:
                FACE = Random.Range(0, Engine.instance.Equips.Pandas.Count);
                FaceColor = Color.white;
                break;
            case PirateTypes.Penguin:
                FACE = Random.Range(0, Engine.instance.Equips.Penguins.Count);
                FaceColor = Color.white;
                break;
        }
    }
}
