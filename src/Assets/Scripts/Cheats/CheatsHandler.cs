using System;
using System.Collections.Generic;
using UnityEngine;

//Cheat keys and the cheats the dev console calls; lives on the Engine's GameObject.
//Engine calls HandleCheatsInput every frame while Engine.CheatsEnabled (F8 in beta builds).
public class CheatsHandler : MonoBehaviour
{
    public static CheatsHandler instance;
    public static bool EndlessMapVisibility = false;
    public bool FindEpicLootWhenDigging = false;

    void Awake()
    {
        instance = this;
    }

    //BackQuote (`) opens and closes the dev console
    public void HandleCheatsInput()
    {
        if (Input.GetKeyDown(KeyCode.BackQuote) && DevConsole.instance != null)
        {
            if (DevConsole.instance.IsEnabled) DevConsole.instance.Disable();
            else DevConsole.instance.Enable();
        }
    }

    void Update()
    {
        //while the console's input has focus Engine doesn't call HandleCheatsInput: Escape closes it then
        if (DevConsole.instance != null && DevConsole.instance.IsEnabled && Input.GetKeyDown(KeyCode.Escape))
        {
            DevConsole.instance.Disable();
        }
    }

    //type: a pirate template's name ("Chicken") or a PirateData.PirateTypes name ("hobo"), any case
    public Pirate SpawnAnimal(string type, Vector3 pos)
    {
        PirateData data = new PirateData();
        int index = data.GetPrefabIndex(type);
        PirateData.PirateTypes pirateType;
        if (index < 0 && Enum.TryParse(type, true, out pirateType)) index = data.GetPrefabIndex(pirateType);
        if (index < 0) throw new Exception(string.Format("No animal called '{0}'", type));
        return Spawn(index, Engine.instance.Pirates[index].NAME, pos);
    }

    public Pirate SpawnRandomPassiveAnimal(Vector3 pos)
    {
        List<int> passives = new List<int>();
        for (int i = 0; i < Engine.instance.Pirates.Count; i++)
        {
            if (Engine.instance.Pirates[i].animal && Engine.instance.Pirates[i].passive) passives.Add(i);
        }
        int index = passives[UnityEngine.Random.Range(0, passives.Count)];
        return Spawn(index, string.Format("{0} {1}", Engine.instance.Pirates[index].NAME, Engine.instance.LIBRARY.GenerateRandomSingleName()), pos);
    }

    private Pirate Spawn(int index, string name, Vector3 pos)
    {
        PirateTemplate template = Engine.instance.Pirates[index];
        Pirate pirate = Engine.instance.OurShipDATA.AddCrew(name, index, 2, pos, true);
        pirate.STATS.GROUP = template.passive ? 17 : 13;
        pirate.SetGroup(pirate.STATS.GROUP);
        if (template.animal) pirate.STATS.ANIMAL = 2;
        return pirate;
    }

    //the captain learns every skill of Engine.SKILLS, past the usual limit of 20
    public void GiveAllSkillbooks()
    {
        Stats stats = Engine.instance.OurShipDATA.Captain.STATS;
        foreach (TemplateSkills skill in Engine.instance.SKILLS)
        {
            stats.AddSkill(skill.Name, 1);
            if (!stats.ABILITIES.Contains(skill.Name))
            {
                stats.ABILITIES.Add(skill.Name);
                stats.ABILITIES_XP.Add(0);
                stats.ABILITIES_LV.Add(1);
            }
        }
        Debug.Log(string.Format("Captain knows {0} skills", stats.ABILITIES.Count));
    }
}
