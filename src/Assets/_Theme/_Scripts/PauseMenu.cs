/*
 * Runs the pause screen. It builds crew grids, pirate and animal detail cards, the ship-item list
 * and a scrollable world map as child objects under the POINT and POINT2 anchors. ClearPoint and
 * ClearMenu tear these down again. Update runs every frame: in unpaused play it handles hovering,
 * selecting and ordering crew through UpdateSelectPirate and PirataAction, and while paused it
 * dispatches on the menu string, with the world map handled by UpdateWorldMapLogic. World map
 * markers carry "x_y" coordinates at the start of their names, and hovering, clicking and route
 * building read those names back to choose Simulation's sail target. Most shared state lives in
 * the Engine, Simulation, STATE and IslandGenerator singletons, and Start sets the static instance
 * that many methods reach their fields through.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// Start stores the component in the static instance field, so with several copies the last one
/// started wins. Many methods below go through instance rather than this, so they act on that copy.
/// </summary>
public class PauseMenu : MonoBehaviour
{
    /// <summary>
    /// Travel dots spawned along the sail route. Each dot is named with the DateTime.Now.ToBinary()
    /// tick value of its creation, and UpdateWorldMapLogic parses that name with long.Parse to age
    /// it out, so the names must stay numeric. Update destroys them all when play resumes, and
    /// ClearMenu does the same.
    /// </summary>
    internal List<GameObject> objs = new List<GameObject>();

    public UITweener FadeThing;
    public UITweener seperator1;
    public UITweener seperator2;
    public UILabel boarders;
    public UILabel bombardiers;
    public UILabel shipcrew;
    public UILabel training;
    public UILabel custom1;
    public UILabel custom2;
    public GameObject PauseStats;
    public TweenPosition hpinfi_position;
    public List<Texture2D> AiCommandTextures;
    public GameObject PirateCardPrefab;
    public GameObject AnimalCardPrefab;
    public GameObject SettingsMenuWindowPrefab;

    /// <summary>
    /// Name of the open pause menu. Update compares it with "PIRATE CREW" and "WORLD MAP", and
    /// ClearMenu compares it with "SHIP SYSTEM". An empty string means no menu, which lets pirates
    /// be hovered while paused.
    /// </summary>
    internal string menu = string.Empty;
    /// <summary>
    /// Hoverable world map markers built by ShowWorldMap, islands first and then ships. Every name
    /// begins with "x_y" coordinates that hover, click and OnPathComplete split on '_'. In the
    /// raw-data branch each RawIslandData row adds exactly one entry, placeholders included, so a
    /// marker's index equals its row index.
    /// </summary>
    public List<GameObject> MapLocations = new List<GameObject>();
    /// <summary>
    /// One empty object per STATE.SeaPoints entry, named "x_y" from truncated coordinates.
    /// OnPathComplete searches these before MapLocations when it turns route points into SAIL_PATH
    /// names.
    /// </summary>
    public List<GameObject> MapLocationsPoints = new List<GameObject>();

    public GameObject ShowEquipInfo;
    public GameObject ShowPassiveItemInfo;
    public GameObject ShowStatsInfo;
    public GameObject ShowTacticalInfo;
    internal bool generatedonce = false;
    internal Pathfinding.Path path_destionation;
    /// <summary>
    /// Position of the animated travel point along the route, as a percentage. The Lerp in
    /// UpdateWorldMapLogic puts 0 on the destination marker and 100 on the captain marker.
    /// OnPathComplete resets it to 100.
    /// </summary>
    public int currentWaypoint = 0;
    /// <summary>
    /// Direction of currentWaypoint's back-and-forth sweep: true while it counts up.
    /// </summary>
    private bool forward = false;

    public UILabel SHIPBUILD_INFOLABEL;
    public UILabel info;
    public UIPanel panel;
    public UILabel SAILPERCENT;
    public UILabel SAILSPEED;

    /// <summary>
    /// Template for insTravelPoint. Its time is set to 0 whenever a new destination is chosen.
    /// </summary>
    public TrailRenderer TravelPoint;
    /// <summary>
    /// Template for the fading travel dots stored in objs.
    /// </summary>
    public GameObject TravelDot;

    private List<GameObject> GameObjectPool = new List<GameObject>();

    /// <summary>
    /// Current route marker. ResetTrail destroys and re-creates it from TravelPoint, and new travel
    /// dots spawn at its position.
    /// </summary>
    internal TrailRenderer insTravelPoint;

    /// <summary>
    /// Anchor for menu content such as crew grids, cards, map backgrounds and the settings window.
    /// ClearPoint destroys all of its children.
    /// </summary>
    public GameObject POINT;
    /// <summary>
    /// Anchor for world map markers. Dragging the map moves it, and ClearPoint destroys its
    /// children and puts it back at the local origin.
    /// </summary>
    public GameObject POINT2;
    public GameObject ActionTrail;
    public GameObject ActionTrailEnd;
    public UIPanel MAIN_PANEL;

    public GameObject PauseText;
    /// <summary>
    /// Destroyed by PirataAction once an order has been issued.
    /// </summary>
    public GameObject ActivePauseText;

    /// <summary>
    /// Template for the background quads of the crew screens and the world map.
    /// </summary>
    public GameObject MAP_BACK;
    public GameObject MAP_BACK2;
    /// <summary>
    /// Marker template; index 0 is used for every island, ship, captain and destination icon. The
    /// sprite index of its AnimateTiledTexture picks the icon. Child 1 is switched on as a quest
    /// marker and child 2 as a treasure marker.
    /// </summary>
    public List<GameObject> WorldMapTiles;
    /// <summary>
    /// Background quad created by the latest ShowCrewNew, ShowParrots or ShowWorldMap. Panning and
    /// Delayer move it together with POINT2 so the markers stay aligned with it.
    /// </summary>
    internal GameObject mapbackinstance;
    /// <summary>
    /// Material for the second background layer that ShowWorldMap places in front of the first.
    /// </summary>
    public Material backmat;
    public static PauseMenu instance;

    /// <summary>
    /// Crew group numbers 0 to 5 currently selected for right-click move orders. SelectGroup
    /// toggles membership and only adds a group that has members.
    /// </summary>
    public List<int> SelectedGroups = new List<int>();

    /// <summary>
    /// Offset from POINT2 to the captain marker, computed by ShowWorldMap. Delayer applies it once
    /// on the next world map update and then sets it back to zero.
    /// </summary>
    private Vector3 jumpto = Vector3.zero;
    /// <summary>
    /// Red destination marker, created and destroyed by UpdateWorldMapLogic as the sail target
    /// changes.
    /// </summary>
    public GameObject instanceDestination;
    public UILabel LegendaryPiratesKilledLabel;

    /// <summary>
    /// Guard for opening the character sheet with the right button. The sheet only opens while this
    /// is -1, and ClearPirateColor resets it to -1.
    /// </summary>
    private int selected_pi = -1;
    private Vector3 mousepos = Vector3.zero;
    /// <summary>
    /// Crew index of the pirate or animal card shown last. CyclePirateCards scrolls from here.
    /// </summary>
    internal int lastindex = 0;
    public bool ShowingPirateCard = false;
    public bool ShowingAnimalCard = false;
    Vector3 corepo;
    Vector3 corepo2;
    /// <summary>
    /// World x of the latest background quad. It is passed as the _Loc float into marker and ring
    /// materials, so their shaders get the same value the background received.
    /// </summary>
    float locc = 0f;
    /// <summary>
    /// Captain marker on the world map. It is the far end of the travel point's Lerp.
    /// </summary>
    public GameObject captain;
    long currentDate = 0;
    Vector3 first;
    bool firsted = false;
    bool seconded = false;
    private GameObject actioner;
    /// <summary>
    /// Set when hovering a ship or event marker. It stands in for the hovered island so the indexes
    /// below stay valid.
    /// </summary>
    internal Vector3 initial_radial;
    /// <summary>
    /// Grid coordinates of the hovered ship or event marker, taken from its name. They become the
    /// sail target when map_id is above 10000.
    /// </summary>
    private int enc_x;
    private int enc_y;
    /// <summary>
    /// The hovered marker: -1 for none, or a MapLocations index for an island (in raw saves also
    /// the RawIslandData row). A ship or event marker stores 10000 plus its MapLocations index.
    /// </summary>
    private int map_id;

    void Start()
    {
        delayer2 = DateTime.Now.ToBinary();
        // Starts the travel-dot spawn timer. It is measured in DateTime ticks, like every later
        // comparison against it.
        delayer_ins = DateTime.Now.ToBinary();

        // Publishes this component as the shared instance. Everything that reads
        // PauseMenu.instance depends on Start having run.
        instance = this;
        // Parks the radial overlay at (10000, 10000, 10000). UpdateSelectPirate and PirataAction
        // treat an overlay near that point as closed.
        Engine.instance.RadialOverlay.transform.position = new Vector3(10000, 10000, 10000);
    }

    /// <summary>
    /// Hides the four info panels by shrinking them to near-zero scale rather than deactivating
    /// them. The caller argument is not read, so ClearMenu passes null.
    /// </summary>
    public void HideInfo(Transform caller)
    {
        instance.ShowEquipInfo.transform.localScale = new Vector3(0.001f, 0.001f, 0.01f);
        instance.ShowPassiveItemInfo.transform.localScale = new Vector3(0.001f, 0.001f, 0.01f);
        instance.ShowStatsInfo.transform.localScale = new Vector3(0.001f, 0.001f, 0.01f);
        instance.ShowTacticalInfo.transform.localScale = new Vector3(0.001f, 0.001f, 0.01f);
    }

    /// <summary>
    /// Builds the human crew grid and its background under POINT. It only adds objects, so callers
    /// clear POINT first, as ShowCrew does through ClearPoint.
    /// </summary>
    public void ShowCrewNew()
    {
        GameObject flah = Instantiate(MAP_BACK) as GameObject;
        flah.renderer.enabled = true;
        corepo = new Vector3(1.899214f, -1.897987f, -.9f);
        flah.transform.parent = POINT.transform;
        flah.transform.localPosition = corepo;
        // The quad's own material gets _Loc -1000 while its first child gets the quad's world x;
        // ShowWorldMap instead gives both the real x.
        flah.name = "popo";
        corepo2 = flah.transform.position;
        flah.renderer.material.SetFloat("_Loc", -1000f);
        flah.transform.GetChild(0).renderer.material.SetFloat("_Loc", flah.transform.position.x);
        mapbackinstance = flah;
        locc = flah.transform.position.x;


        int skillpointlimit = 1 + (int)(Engine.instance.OurShipDATA.SIM_LOGIC.GetCaptainLevel()/2) + 999;
        // Indexes into OurShipDATA.Crew for team 0, captain included. Grid slot k shows
        // crewarray[k].
        List<int> crewarray = Engine.instance.OurShipDATA.SIM_LOGIC.GetCrewIndexesIncCaptain(0);
        int count_x = 0;
        int count_y = 0;
        // Lays out 36 slots, six per row and 0.31 units apart, filled row by row. For k = 13 the
        // slot is in column 1 of row 2, at local (0.362, -0.674).
        for (int k = 0; k < 36; k++)
        {
            GameObject obj = Instantiate(Engine.instance.RandomPrefabs[4]) as GameObject;
            obj.transform.parent = POINT.transform;
            obj.name = "none";
            obj.transform.localPosition = new Vector3(0.052f + (count_x * 0.31f), (-count_y * 0.31f) - 0.054f, -1f);

            if (skillpointlimit < (1 + k) && crewarray.Count <= k)
            {
                obj.collider.enabled = false;
                obj = Instantiate(Engine.instance.RandomPrefabs[5]) as GameObject;
                obj.transform.parent = POINT.transform;
                obj.transform.localPosition = new Vector3(0.056f + (count_x * 0.31f), (-count_y * 0.31f) - 0.012f, -1.1f);
                UILabel l = obj.transform.FindChild("LV").GetComponent<UILabel>() as UILabel;
                l.text = (k * 2).ToString();
                if ((k * 2) < 10)
                {
                    l.text = "0" + (k * 2).ToString();
                }
            }
            else if (crewarray.Count > k && !Engine.instance.Pirates[Engine.instance.OurShipDATA.Crew[crewarray[k]].prefab_index].animal)
            {
                // The slot is named with the crew index, and its button messages go to Engine, so
                // a click identifies the pirate by that name.
                obj.GetComponent<CrewSlot>().Initialize(Engine.instance.OurShipDATA.Crew[crewarray[k]]);
                obj.name = crewarray[k].ToString();
                obj.GetComponent<UIButtonMessage>().target = Engine.instance.gameObject;

                // Fills up to four icon children named "0" to "3". Each pass takes the first
                // skill, in the fixed order COOKING, CLEANING, CANNON MASTERY, FISHING, that the
                // pirate has above level zero and has not shown yet, so icons pack from slot 0. A
                // pirate with only CLEANING and FISHING gets them in slots 0 and 1, and slots 2
                // and 3 stay hidden.
                List<string> tUsedSkillNames = new List<string>();
                for (int iSkill = 0; iSkill < 4; iSkill++)
                {
                    if (Engine.instance.OurShipDATA.Crew[crewarray[k]].STATS.GetSkillLV("COOKING") > 0 && !tUsedSkillNames.Contains("COOKING"))
                    {
                        tUsedSkillNames.Add("COOKING");
                        AnimateTiledTexture t = obj.transform.FindChild(iSkill.ToString()).GetComponent<AnimateTiledTexture>();
                        t._sprite = 3;
                        t.ApplyOffset();
                        t.renderer.enabled = true;
                        continue;
                    }
                    if (Engine.instance.OurShipDATA.Crew[crewarray[k]].STATS.GetSkillLV("CLEANING") > 0 && !tUsedSkillNames.Contains("CLEANING"))
                    {
                        tUsedSkillNames.Add("CLEANING");
                        AnimateTiledTexture t = obj.transform.FindChild(iSkill.ToString()).GetComponent<AnimateTiledTexture>();
                        t._sprite = 14;
                        t.ApplyOffset();
                        t.renderer.enabled = true;
                        continue;
                    }
                    if (Engine.instance.OurShipDATA.Crew[crewarray[k]].STATS.GetSkillLV("CANNON MASTERY") > 0 && !tUsedSkillNames.Contains("CANNON MASTERY"))
                    {
                        tUsedSkillNames.Add("CANNON MASTERY");
                        AnimateTiledTexture t = obj.transform.FindChild(iSkill.ToString()).GetComponent<AnimateTiledTexture>();
                        t._sprite = 7;
                        t.ApplyOffset();
                        t.renderer.enabled = true;
                        continue;
                    }
                    if (Engine.instance.OurShipDATA.Crew[crewarray[k]].STATS.GetSkillLV("FISHING") > 0 && !tUsedSkillNames.Contains("FISHING"))
                    {
                        tUsedSkillNames.Add("FISHING");                  
                        AnimateTiledTexture t = obj.transform.FindChild(iSkill.ToString()).GetComponent<AnimateTiledTexture>();
                        t._sprite = 8;
                        t.ApplyOffset();
                        t.renderer.enabled = true;
                        continue;
                    }
                }

                // newExp ends as the number of crew with strictly more EXP than this pirate. Zero
                // gives star sprite 24 and one gives sprite 25. With EXPs 80, 80 and 50, both 80s
                // score 0 and share the top star because the comparison is <=, while the 50 scores
                // 2 and gets no star.
                int newExp = crewarray.Count;
                for (int q = 0; q < crewarray.Count; q++)
                {
                    if (Engine.instance.OurShipDATA.Crew[crewarray[q]].STATS.EXP() <= Engine.instance.OurShipDATA.Crew[crewarray[k]].STATS.EXP()) { newExp--; }
                }
                if (newExp <= 0)
                {
                    AnimateTiledTexture t = obj.transform.FindChild("STAR").GetComponent<AnimateTiledTexture>();
                    t._sprite = 24;
                    t.ApplyOffset();
                    t.renderer.enabled = true;
                }
                else if (newExp <= 1)
                {
                    AnimateTiledTexture t = obj.transform.FindChild("STAR").GetComponent<AnimateTiledTexture>();
                    t._sprite = 25;
                    t.ApplyOffset();
                    t.renderer.enabled = true;
                }

                obj.transform.FindChild("SPRITE").renderer.enabled = true;
                // Copies the material of the pirate's in-world sprite, so the slot portrait
                // matches how the pirate looks in the scene.
                obj.transform.FindChild("SPRITE").renderer.material = Engine.instance.OurShipDATA.Crew[crewarray[k]].prefab.transform.FindChild("Sprite").transform.renderer.material;
                // Each space becomes a line break, so multi-word names stack inside the narrow
                // slot.
                obj.transform.FindChild("NAME").GetComponent<UILabel>().text = Engine.instance.OurShipDATA.Crew[crewarray[k]].name.Replace(" ", "\n").ToUpper();
                // The level label shows STATS.AGE, the same value the detail cards treat as the
                // level.
                obj.transform.FindChild("LEVEL").GetComponent<UILabel>().text = Engine.instance.OurShipDATA.Crew[crewarray[k]].STATS.AGE.ToString();
                // Crew in GROUP 10 get a yellow name; GROUP 10 members are also the only ones
                // UpdateSelectPirate highlights on hover.
                if (Engine.instance.OurShipDATA.Crew[crewarray[k]].STATS.GROUP == 10)
                {
                    obj.transform.FindChild("NAME").GetComponent<UILabel>().color = Color.yellow;
                }
                // Health is the life fraction times 100, formatted with at least two integer
                // digits. The same fraction blends the colour from red at 0 to green at 1.
                obj.transform.FindChild("HP").GetComponent<UILabel>().text = "" + string.Format("{0:00}", (Engine.instance.OurShipDATA.Crew[crewarray[k]].STATS.LIFE / Engine.instance.OurShipDATA.Crew[crewarray[k]].STATS.LIFE_MAX) * 100) + "%";
                obj.transform.FindChild("HP").GetComponent<UILabel>().color = Color.Lerp(Color.red, Color.green, (Engine.instance.OurShipDATA.Crew[crewarray[k]].STATS.LIFE / Engine.instance.OurShipDATA.Crew[crewarray[k]].STATS.LIFE_MAX));

                // Morale above 60 % of the maximum shows sprite 2, above 30 % sprite 3, and
                // anything lower sprite 1. With MORALE_MAX 100, morale 45 picks sprite 3.
                // ShowPirateCard and ShowParrots use the same thresholds.
                if (Engine.instance.OurShipDATA.Crew[crewarray[k]].STATS.MORALE_MAX * 0.6 < Engine.instance.OurShipDATA.Crew[crewarray[k]].STATS.MORALE)
                {
                    obj.transform.FindChild("morale").GetComponent<AnimateTiledTexture>().enabled = true;
                    obj.transform.FindChild("morale").GetComponent<AnimateTiledTexture>()._sprite = 2;
                    obj.transform.FindChild("morale").GetComponent<AnimateTiledTexture>().ApplyOffset();
                }
                else if (Engine.instance.OurShipDATA.Crew[crewarray[k]].STATS.MORALE_MAX * 0.3 < Engine.instance.OurShipDATA.Crew[crewarray[k]].STATS.MORALE)
                {
                    obj.transform.FindChild("morale").GetComponent<AnimateTiledTexture>().enabled = true;
                    obj.transform.FindChild("morale").GetComponent<AnimateTiledTexture>()._sprite = 3;
                    obj.transform.FindChild("morale").GetComponent<AnimateTiledTexture>().ApplyOffset();
                }
                else
                {
                    obj.transform.FindChild("morale").GetComponent<AnimateTiledTexture>().enabled = true;
                    obj.transform.FindChild("morale").GetComponent<AnimateTiledTexture>()._sprite = 1;
                    obj.transform.FindChild("morale").GetComponent<AnimateTiledTexture>().ApplyOffset();
                }

            }
            else
            {
                // Empty slot: the base slot's collider is turned off and its CrewSlot gets null. A
                // placeholder from RandomPrefabs[6] is placed just in front of it at z -1.1.
                obj.collider.enabled = false;
                obj.GetComponent<CrewSlot>().Initialize(null);
                obj = Instantiate(Engine.instance.RandomPrefabs[6]) as GameObject;
                obj.transform.parent = POINT.transform;
                obj.transform.localPosition = new Vector3(0.056f + (count_x * 0.31f), (-count_y * 0.31f) - 0.012f, -1.1f);
            }

            count_x++;
            // Wrapping after column 5 gives six columns.
            if (count_x > 5)
            {
                count_x = 0;
                count_y++;
            }
        }



    }
    /// <summary>
    /// Maps the clicked button's name to a group number from 0 to 5 and toggles that group. A name
    /// that matches none toggles nothing, but the category sound still plays.
    /// </summary>
    public void UISelectGroup(Transform caller)
    {
        Debug.Log("UISelectGroup -> " + caller.name);
        if (caller.name == "boarder")
        {
            SelectGroup(0);
        }
        if (caller.name == "gunner")
        {
            SelectGroup(1);
        }
        if (caller.name == "crew")
        {
            SelectGroup(2);
        }
        if (caller.name == "training")
        {
            SelectGroup(3);
        }
        if (caller.name == "custom1")
        {
            SelectGroup(4);
        }
        if (caller.name == "custom2")
        {
            SelectGroup(5);
        }

        SFX.instance.PlaySound("category", false, Vector3.zero);
    }

    public void Unselect()
    {
        // Walks backwards because SelectGroup removes a selected group from SelectedGroups. A
        // forward loop would skip entries as the list shrinks.
        for (int j = SelectedGroups.Count - 1; j >= 0; j--)
        {
            SelectGroup(SelectedGroups[j]);
        }
    }
    /// <summary>
    /// Toggles one group. A selected group is removed and its "selected" highlight is scaled back
    /// to 1. An unselected group is added, and its highlight stretched to (1050, 390, 100), only
    /// when SIM_LOGIC reports members in it. Values outside 0 to 5 do nothing. The six blocks
    /// differ only in which label's parent holds the highlight.
    /// </summary>
    public void SelectGroup(int group)
    {
        if (group == 0)
        {
            if (SelectedGroups.Contains(group))
            {
                SelectedGroups.Remove(group);
                instance.boarders.transform.parent.transform.FindChild("selected").transform.localScale = new Vector3(1f, 1f, 1f);
            }
            else
            {
                if (Engine.instance.OurShipDATA.SIM_LOGIC.GetGroupNumbers(group) > 0)
                {
                    SelectedGroups.Add(group);
                    instance.boarders.transform.parent.transform.FindChild("selected").transform.localScale = new Vector3(1050f, 390f, 100f);
                }
            }
        }
        if (group == 1)
        {
            if (SelectedGroups.Contains(group))
            {
                SelectedGroups.Remove(group);
                instance.bombardiers.transform.parent.transform.FindChild("selected").transform.localScale = new Vector3(1f, 1f, 1f);
            }
            else
            {
                if (Engine.instance.OurShipDATA.SIM_LOGIC.GetGroupNumbers(group) > 0)
                {
                    SelectedGroups.Add(group);
                    instance.bombardiers.transform.parent.transform.FindChild("selected").transform.localScale = new Vector3(1050f, 390f, 100f);
                }
            }
        }
        if (group == 2)
        {
            if (SelectedGroups.Contains(group))
            {
                SelectedGroups.Remove(group);
                instance.shipcrew.transform.parent.transform.FindChild("selected").transform.localScale = new Vector3(1f, 1f, 1f);
            }
            else
            {
                if (Engine.instance.OurShipDATA.SIM_LOGIC.GetGroupNumbers(group) > 0)
                {
                    SelectedGroups.Add(group);
                    instance.shipcrew.transform.parent.transform.FindChild("selected").transform.localScale = new Vector3(1050f, 390f, 100f);
                }
            }
        }
        if (group == 3)
        {
            if (SelectedGroups.Contains(group))
            {
                SelectedGroups.Remove(group);
                instance.training.transform.parent.transform.FindChild("selected").transform.localScale = new Vector3(1f, 1f, 1f);
            }
            else
            {
                if (Engine.instance.OurShipDATA.SIM_LOGIC.GetGroupNumbers(group) > 0)
                {
                    SelectedGroups.Add(group);
                    instance.training.transform.parent.transform.FindChild("selected").transform.localScale = new Vector3(1050f, 390f, 100f);
                }
            }
        }
        if (group == 4)
        {
            if (SelectedGroups.Contains(group))
            {
                SelectedGroups.Remove(group);
                instance.custom1.transform.parent.transform.FindChild("selected").transform.localScale = new Vector3(1f, 1f, 1f);
            }
            else
            {
                if (Engine.instance.OurShipDATA.SIM_LOGIC.GetGroupNumbers(group) > 0)
                {
                    SelectedGroups.Add(group);
                    instance.custom1.transform.parent.transform.FindChild("selected").transform.localScale = new Vector3(1050f, 390f, 100f);
                }
            }
        }
        if (group == 5)
        {
            if (SelectedGroups.Contains(group))
            {
                SelectedGroups.Remove(group);
                instance.custom2.transform.parent.transform.FindChild("selected").transform.localScale = new Vector3(1f, 1f, 1f);
            }
            else
            {
                if (Engine.instance.OurShipDATA.SIM_LOGIC.GetGroupNumbers(group) > 0)
                {
                    SelectedGroups.Add(group);
                    instance.custom2.transform.parent.transform.FindChild("selected").transform.localScale = new Vector3(1050f, 390f, 100f);
                }
            }
        }
    }
    /// <summary>
    /// Rebuilds all six highlights from SelectedGroups: each is reset to scale 1, then the listed
    /// groups are stretched. The display then matches the list however it got there.
    /// </summary>
    public void UpdateSelectedGroupsUI()
    {
        instance.boarders.transform.parent.transform.FindChild("selected").transform.localScale = new Vector3(1f, 1f, 1f);
        instance.bombardiers.transform.parent.transform.FindChild("selected").transform.localScale = new Vector3(1f, 1f, 1f);
        instance.shipcrew.transform.parent.transform.FindChild("selected").transform.localScale = new Vector3(1f, 1f, 1f);
        instance.training.transform.parent.transform.FindChild("selected").transform.localScale = new Vector3(1f, 1f, 1f);
        instance.custom1.transform.parent.transform.FindChild("selected").transform.localScale = new Vector3(1f, 1f, 1f);
        instance.custom2.transform.parent.transform.FindChild("selected").transform.localScale = new Vector3(1f, 1f, 1f);
        foreach (int i in SelectedGroups)
        {
            if (i == 0)
            {
                instance.boarders.transform.parent.transform.FindChild("selected").transform.localScale = new Vector3(1050f, 390f, 100f); continue;
            }
            if (i == 1)
            {
                instance.bombardiers.transform.parent.transform.FindChild("selected").transform.localScale = new Vector3(1050f, 390f, 100f); continue;
            }
            if (i == 2)
            {
                instance.shipcrew.transform.parent.transform.FindChild("selected").transform.localScale = new Vector3(1050f, 390f, 100f); continue;
            }
            if (i == 3)
            {
                instance.training.transform.parent.transform.FindChild("selected").transform.localScale = new Vector3(1050f, 390f, 100f); continue;
            }
            if (i == 4)
            {
                instance.custom1.transform.parent.transform.FindChild("selected").transform.localScale = new Vector3(1050f, 390f, 100f); continue;
            }
            if (i == 5)
            {
                instance.custom2.transform.parent.transform.FindChild("selected").transform.localScale = new Vector3(1050f, 390f, 100f); continue;
            }
        }
    }
    public void ShowPreviousPirateCard()
    {
        CyclePirateCards(true);
    }
    public void ShowNextPirateCard()
    {
        CyclePirateCards(false);
    }
    /// <summary>
    /// Asks Engine for the next card index from lastindex. ShowCrew clears POINT, which removes the
    /// old card, before the card for the new index opens on top of the rebuilt grid.
    /// </summary>
    void CyclePirateCards(bool reverse)
    {
        instance.lastindex = Engine.instance.ScrollPirateCardIndices(instance.lastindex, reverse);
        instance.ShowCrew();
        instance.ShowPirateCard(instance.lastindex);
    }
    /// <summary>
    /// Builds a pirate detail card under POINT on top of whatever is there, since it does not clear
    /// POINT itself. Most buttons on it send to Engine, and several carry the crew index in their
    /// object names.
    /// </summary>
    public void ShowPirateCard(int index)
    {
        ShowingPirateCard = true;
        lastindex = index;
        // Reads the crew entry directly by index. A SALARY of 0 is then replaced and stored on the
        // pirate as (10 × a roll from 2 to 4 + AGE × 10 + abilities × 20) / 2. A roll of 3 with
        // AGE 5 and three abilities gives (30 + 50 + 60) / 2 = 70.
        Pirate pi = Engine.instance.OurShipDATA.Crew[index];

        // For backwards compatibility
        if (pi.STATS.SALARY == 0) { pi.STATS.SALARY = (int)((10 * UnityEngine.Random.Range(2, 5)) + (pi.STATS.AGE * 10) + (pi.STATS.ABILITIES.Count * 20)) / 2; }

        GameObject info = Instantiate(PirateCardPrefab) as GameObject;
        info.transform.parent = POINT.transform;

        //Allows control over it's position and number
        info.name = index.ToString();
        // Placed in front of the grid at z -7.
        info.transform.localPosition = new Vector3(-0.1f, 0.059f, -7f);

        // The XP bar is 4 × XP / (BASE_XP + AGE × 500) units wide and keeps its prefab y and z
        // scale. With BASE_XP 1000, AGE 2 and XP 1500 it is 3 of 4 units wide.
        float max_xp= pi.STATS.BASE_XP + pi.STATS.AGE * 500f;
        info.transform.FindChild("stat_XP").FindChild("txt_value").GetComponent<UILabel>().text = ((int)pi.STATS.XP).ToString();
        info.transform.FindChild("stat_XP").FindChild("value").transform.localScale = new Vector3(((4f * pi.STATS.XP) / max_xp), info.transform.FindChild("stat_XP").FindChild("value").transform.localScale.y, info.transform.FindChild("stat_XP").FindChild("value").transform.localScale.z);

        info.transform.FindChild("name").GetComponent<UILabel>().text = pi.name.ToUpper();
        // Edits to the name field are reported to Engine.
        info.transform.FindChild("name").GetComponent<UIInput>().eventReceiver = Engine.instance.gameObject;
        // The level bar reaches its full 4 units at AGE 99.
        info.transform.FindChild("stat_LV").FindChild("value").transform.localScale = new Vector3((pi.STATS.AGE / 99f) * 4f, 0.1f, 1f);
        info.transform.FindChild("stat_LV").FindChild("txt_value").GetComponent<UILabel>().text = ((int)pi.STATS.AGE).ToString();
        // The TP bar is full once TP exceeds three points per level, and otherwise fills TP / (AGE
        // × 3) of 4 units. At AGE 4 with TP 6 it fills half.
        if (pi.STATS.TP > pi.STATS.AGE * 3)
        {
            info.transform.FindChild("stat_TP").FindChild("value").transform.localScale = new Vector3(4f, 0.1f, 1f);
        }
        else
        {
            info.transform.FindChild("stat_TP").FindChild("value").transform.localScale = new Vector3((pi.STATS.TP / (pi.STATS.AGE * 3)) * 4f, 0.1f, 1f);
        }

        info.transform.FindChild("stat_TP").FindChild("txt_value").GetComponent<UILabel>().text = (pi.STATS.TP).ToString();
        info.transform.FindChild("stat_HUNG").FindChild("value").transform.localScale = new Vector3((pi.STATS.HUNGER / pi.STATS.HUNGER_MAX) * 4f, 0.1f, 1f);
        info.transform.FindChild("stat_HUNG").FindChild("txt_value").GetComponent<UILabel>().text = ((int)pi.STATS.HUNGER).ToString();
        info.transform.FindChild("stat_MORALE").FindChild("value").transform.localScale = new Vector3((pi.STATS.MORALE / pi.STATS.MORALE_MAX) * 4f, 0.1f, 1f);
        info.transform.FindChild("stat_MORALE").FindChild("txt_value").GetComponent<UILabel>().text = ((int)pi.STATS.MORALE).ToString();
        info.transform.FindChild("stat_HP").FindChild("value").transform.localScale = new Vector3((pi.STATS.LIFE / pi.STATS.LIFE_MAX) * 4f, 0.1f, 1f);
        // [aaaaaa] and [-] are NGUI colour markup around the slash between current and maximum
        // life.
        info.transform.FindChild("stat_HP").FindChild("txt_value").GetComponent<UILabel>().text = ((int)pi.STATS.LIFE).ToString() + "[aaaaaa]/[-]" + ((int)pi.STATS.LIFE_MAX).ToString();

        if (pi.STATS.MORALE_MAX * 0.6 < pi.STATS.MORALE)
        {
            info.transform.FindChild("pay").FindChild("morale").GetComponent<AnimateTiledTexture>()._sprite = 2;
        }
        else if (pi.STATS.MORALE_MAX * 0.3 < pi.STATS.MORALE)
        {
            info.transform.FindChild("pay").FindChild("morale").GetComponent<AnimateTiledTexture>()._sprite = 3;
        }
        else
        {
            info.transform.FindChild("pay").FindChild("morale").GetComponent<AnimateTiledTexture>()._sprite = 1;
        }
        info.transform.FindChild("pay").FindChild("morale").GetComponent<AnimateTiledTexture>().ApplyOffset();

        // The amount on the pay button is SALARY × (1 − MORALE / MORALE_MAX), floored at zero. A
        // salary of 70 at morale 30 of 100 gives 49. Morale above the maximum would give a
        // negative amount and shows 0.
        float salary = pi.STATS.SALARY;
        float morale = pi.STATS.MORALE / pi.STATS.MORALE_MAX;
        int distribution = (int)((float)salary * (1f - morale));
        if (distribution < 0) { distribution = 0; }

        info.transform.FindChild("pay").FindChild("AMOUNT").GetComponent<UILabel>().text = distribution.ToString();
        // Every pay button targets Engine and is renamed "<index>_pay", so the receiving handler
        // gets the crew index from the name.
        UIButtonMessage[] m2 = info.transform.FindChild("pay").GetComponentsInChildren<UIButtonMessage>();
        for (int u = 0; u < m2.Length; u++)
        {
            m2[u].target = Engine.instance.gameObject;
            m2[u].name = index + "_pay";
        }

        //Calculates crew wage, sets up buttons for pay button below this.
        int TotalPay = 0;
        // Adds up the same per-pirate amount over every team 0 entry in the whole crew list, not
        // only crewarray.
        for (int a = 0; a < Engine.instance.OurShipDATA.Crew.size; a++)
        {
            if (Engine.instance.OurShipDATA.Crew[a].STATS.TEAM == 0)
            {
                Pirate PlayerCrewMember = Engine.instance.OurShipDATA.Crew[a];
                salary = PlayerCrewMember.STATS.SALARY;
                morale = PlayerCrewMember.STATS.MORALE / PlayerCrewMember.STATS.MORALE_MAX;
                distribution = (int)((float)salary * (1f - morale));
                if (distribution < 0) { distribution = 0; }
                TotalPay += distribution;
            }
        }
        info.transform.FindChild("pay_all").FindChild("AMOUNT").GetComponent<UILabel>().text = TotalPay.ToString();
        // The pay-all buttons get the same "<index>_pay" name as the single pay buttons.
        m2 = info.transform.FindChild("pay_all").GetComponentsInChildren<UIButtonMessage>();
        for (int u = 0; u < m2.Length; u++)
        {
            m2[u].target = Engine.instance.gameObject;
            m2[u].name = index + "_pay";
        }


        //Always should be there, label to send event to
        UIButtonMessage[] m = info.transform.FindChild("exit").gameObject.GetComponentsInChildren<UIButtonMessage>();
        for (int i = 0; i < m.Length; i++)
        {
            // Exit buttons send to this component.
            m[i].target = instance.gameObject;
        }
        // The browse arrows send to this component, which provides ShowPreviousPirateCard and
        // ShowNextPirateCard.
        info.transform.FindChild("browse_left").GetComponent<UIButtonMessage>().target = this.gameObject;
        info.transform.FindChild("browse_right").GetComponent<UIButtonMessage>().target = this.gameObject;

        //DELETES STAT PUSHBUTONS IF NO TRAINING POINTS! THIS CAN BREAK IF YOU DONT RESTORE THESE TAGS.
        if (pi.STATS.TP > 0)
        {
            // With training points left, the six boost buttons send to Engine. With none left they
            // are destroyed below, so no attribute can be raised from this card.
            info.transform.FindChild("boost_str").GetComponentInChildren<UIButtonMessage>().target = Engine.instance.gameObject;
            info.transform.FindChild("boost_dex").GetComponentInChildren<UIButtonMessage>().target = Engine.instance.gameObject;
            info.transform.FindChild("boost_agi").GetComponentInChildren<UIButtonMessage>().target = Engine.instance.gameObject;
            info.transform.FindChild("boost_vit").GetComponentInChildren<UIButtonMessage>().target = Engine.instance.gameObject;
            info.transform.FindChild("boost_int").GetComponentInChildren<UIButtonMessage>().target = Engine.instance.gameObject;
            info.transform.FindChild("boost_luck").GetComponentInChildren<UIButtonMessage>().target = Engine.instance.gameObject;

        }
        else
        {
            Destroy(info.transform.FindChild("boost_str").gameObject);
            Destroy(info.transform.FindChild("boost_dex").gameObject);
            Destroy(info.transform.FindChild("boost_agi").gameObject);
            Destroy(info.transform.FindChild("boost_int").gameObject);
            Destroy(info.transform.FindChild("boost_vit").gameObject);
            Destroy(info.transform.FindChild("boost_luck").gameObject);
        }


        //Copys values to UI.
        info.transform.FindChild("stat_STR").FindChild("value").transform.localScale = new Vector3((pi.STATS.ACTUAL_STR / Engine.instance.max_skillpoints) * 4f, 0.1f, 1f);
        // Each attribute bar is ACTUAL value / Engine.max_skillpoints × 4 units wide. The text
        // shows the stat's own display string, not the raw number.
        info.transform.FindChild("stat_STR").FindChild("txt_value").GetComponent<UILabel>().text = pi.STATS.STR_DISPLAY_STRING;
        info.transform.FindChild("stat_VIT").FindChild("value").transform.localScale = new Vector3((pi.STATS.ACTUAL_VIT / Engine.instance.max_skillpoints) * 4f, 0.1f, 1f);
        info.transform.FindChild("stat_VIT").FindChild("txt_value").GetComponent<UILabel>().text = pi.STATS.VIT_DISPLAY_STRING;
        info.transform.FindChild("stat_LUCK").FindChild("value").transform.localScale = new Vector3((pi.STATS.ACTUAL_LUCK / Engine.instance.max_skillpoints) * 4f, 0.1f, 1f);
        info.transform.FindChild("stat_LUCK").FindChild("txt_value").GetComponent<UILabel>().text = pi.STATS.LUCK_DISPLAY_STRING;
        info.transform.FindChild("stat_INT").FindChild("value").transform.localScale = new Vector3((pi.STATS.ACTUAL_INT / Engine.instance.max_skillpoints) * 4f, 0.1f, 1f);
        info.transform.FindChild("stat_INT").FindChild("txt_value").GetComponent<UILabel>().text = pi.STATS.INT_DISPLAY_STRING;
        info.transform.FindChild("stat_AGI").FindChild("value").transform.localScale = new Vector3((pi.STATS.ACTUAL_AGI / Engine.instance.max_skillpoints) * 4f, 0.1f, 1f);
        info.transform.FindChild("stat_AGI").FindChild("txt_value").GetComponent<UILabel>().text = pi.STATS.AGI_DISPLAY_STRING;
        info.transform.FindChild("stat_DEX").FindChild("value").transform.localScale = new Vector3((pi.STATS.ACTUAL_DEX / Engine.instance.max_skillpoints) * 4f, 0.1f, 1f);
        info.transform.FindChild("stat_DEX").FindChild("txt_value").GetComponent<UILabel>().text = pi.STATS.DEX_DISPLAY_STRING;

        //Ability Card
        int count_x = 0;
        int count_y = 0;
        // Ability tags form columns of four starting at ABILITY.POINT: count_x steps down 0.09 and
        // count_y steps right 0.395. The sixth ability (i = 5) sits at offset (0.395, -0.09).
        Vector3 ab_pos = info.transform.FindChild("ABILITY.POINT").transform.localPosition;
        for (int i = 0; i < pi.STATS.ABILITIES.Count; i++)
        {
            //Instantiates ability tags
            GameObject c_button = Instantiate(Engine.instance.RandomPrefabs[9]) as GameObject;
            c_button.transform.parent = info.transform;
            c_button.transform.localPosition = ab_pos + new Vector3(count_y * 0.395f, -count_x * 0.09f, -0f);
            c_button.name = "ability_" + pi.STATS.ABILITIES[i];

            m = c_button.GetComponentsInChildren<UIButtonMessage>();
            for (int j = 0; j < m.Length; j++)
            {
                m[j].target = Engine.instance.gameObject;
            }

            c_button.transform.FindChild("NAME").GetComponent<UILabel>().text = Language.GetTranslation(pi.STATS.ABILITIES[i]);
            c_button.transform.FindChild("RANK").GetComponent<UILabel>().text = "[ffffaa]L[-]" + pi.STATS.ABILITIES_LV[i];

            // The ability XP bar is 5 × XP / ((LV + 1) × 350) units wide and is capped at 5 just
            // below. At level 2 with 700 XP it is 700 / 1050 × 5 ≈ 3.33.
            c_button.transform.FindChild("xp").transform.localScale = new Vector3(5f * ((float)pi.STATS.ABILITIES_XP[i] / ((float)(pi.STATS.ABILITIES_LV[i] + 1) * 350f)), c_button.transform.FindChild("xp").transform.localScale.y, c_button.transform.FindChild("xp").transform.localScale.z);
            Vector3 scale = c_button.transform.FindChild("xp").transform.localScale;
            if (scale.x > 5)
            {
                c_button.transform.FindChild("xp").transform.localScale = new Vector3(5, scale.y, scale.z);
            }

            // Level 99 keeps the ultimate decoration and drops the XP bar, its back and its skin.
            // Every other level drops the ultimate decoration.
            if (pi.STATS.ABILITIES_LV[i] != 99) { Destroy(c_button.transform.FindChild("ultimate").gameObject); }
            else{ 
                Destroy(c_button.transform.FindChild("xp").gameObject); 
                Destroy(c_button.transform.FindChild("back").gameObject); 
                Destroy(c_button.transform.FindChild("skin").gameObject);
            }
            //Unlearn gray tag
            bool perk = false;
            // An ability counts as a perk when it equals any non-empty entry of the ship's PERKS
            // list. SAILING and SHIP REPAIR never count. Perks and BASIC ATTACK lose their unlearn
            // button.
            foreach (var singleperk in Engine.instance.OurShipDATA.PERKS)
            {
                if (singleperk != string.Empty && pi.STATS.ABILITIES[i] == singleperk && pi.STATS.ABILITIES[i] != "SAILING" && pi.STATS.ABILITIES[i] != "SHIP REPAIR")
                {
                    perk = true;
                    break;
                }
            }
            if (pi.STATS.ABILITIES[i] == "BASIC ATTACK" || perk)
            {
                Destroy(c_button.transform.FindChild("UnlearnButton").gameObject);
            }
            else
            {
                // The unlearn button sends the ability name as a string parameter to Engine's
                // OnUnlearnSkill.
                MyButtonMessage mm = c_button.transform.Find("UnlearnButton").GetComponent<MyButtonMessage>() as MyButtonMessage;
                mm.target = Engine.instance.gameObject;
                mm.SendParameter = MyButtonMessage.SendParameters.String;
                mm.MessageString = pi.STATS.ABILITIES[i];
                mm.functionName = "OnUnlearnSkill";
            }
            count_x++;
            if (count_x > 3)
            {
                count_x = 0;
                count_y++;
            }
        }

        //Stats coloring
        List<int> crewarray = Engine.instance.OurShipDATA.SIM_LOGIC.GetCrewIndexesIncCaptain(0);
        // For each attribute, colo counts crew, captain included, whose value is at most this
        // pirate's. When the pirate is in crewarray, a count equal to the crew size means highest
        // or tied for highest, shown full yellow. One short means exactly one member is higher,
        // shown half yellow. With AGI 3, 5, 7, 7, a pirate at 7 turns yellow and one at 5 keeps
        // the default colour.
        int colo = 0;
        for (int i = 0; i < crewarray.Count; i++)
        {
            if (Engine.instance.OurShipDATA.Crew[crewarray[i]].STATS.ACTUAL_AGI <= pi.STATS.ACTUAL_AGI) { colo++; }
        }
        if (colo == crewarray.Count)
        {
            info.transform.FindChild("stat_AGI").FindChild("txt_value").GetComponent<UILabel>().color = Color.Lerp(Color.white, Color.yellow, 1f);
        }
        else if ((colo + 1) == crewarray.Count)
        {
            info.transform.FindChild("stat_AGI").FindChild("txt_value").GetComponent<UILabel>().color = Color.Lerp(Color.white, Color.yellow, 0.5f);
        }
        colo = 0;
        for (int i = 0; i < crewarray.Count; i++)
        {
            if (Engine.instance.OurShipDATA.Crew[crewarray[i]].STATS.ACTUAL_STR <= pi.STATS.ACTUAL_STR) { colo++; }
        }
        if (colo == crewarray.Count)
        {
            info.transform.FindChild("stat_STR").FindChild("txt_value").GetComponent<UILabel>().color = Color.Lerp(Color.white, Color.yellow, 1f);
        }
        else if ((colo + 1) == crewarray.Count)
        {
            info.transform.FindChild("stat_STR").FindChild("txt_value").GetComponent<UILabel>().color = Color.Lerp(Color.white, Color.yellow, 0.5f);
        }
        colo = 0;
        for (int i = 0; i < crewarray.Count; i++)
        {
            if (Engine.instance.OurShipDATA.Crew[crewarray[i]].STATS.ACTUAL_DEX <= pi.STATS.ACTUAL_DEX) { colo++; }
        }
        if (colo == crewarray.Count)
        {
            info.transform.FindChild("stat_DEX").FindChild("txt_value").GetComponent<UILabel>().color = Color.Lerp(Color.white, Color.yellow, 1f);
        }
        else if ((colo + 1) == crewarray.Count)
        {
            info.transform.FindChild("stat_DEX").FindChild("txt_value").GetComponent<UILabel>().color = Color.Lerp(Color.white, Color.yellow, 0.5f);
        }
        colo = 0;
        for (int i = 0; i < crewarray.Count; i++)
        {
            if (Engine.instance.OurShipDATA.Crew[crewarray[i]].STATS.ACTUAL_INT <= pi.STATS.ACTUAL_INT) { colo++; }
        }
        if (colo == crewarray.Count)
        {
            info.transform.FindChild("stat_INT").FindChild("txt_value").GetComponent<UILabel>().color = Color.Lerp(Color.white, Color.yellow, 1f);
        }
        else if ((colo + 1) == crewarray.Count)
        {
            info.transform.FindChild("stat_INT").FindChild("txt_value").GetComponent<UILabel>().color = Color.Lerp(Color.white, Color.yellow, 0.5f);
        }
        colo = 0;
        for (int i = 0; i < crewarray.Count; i++)
        {
            if (Engine.instance.OurShipDATA.Crew[crewarray[i]].STATS.ACTUAL_LUCK <= pi.STATS.ACTUAL_LUCK) { colo++; }
        }
        if (colo == crewarray.Count)
        {
            info.transform.FindChild("stat_LUCK").FindChild("txt_value").GetComponent<UILabel>().color = Color.Lerp(Color.white, Color.yellow, 1f);
        }
        else if ((colo + 1) == crewarray.Count)
        {
            info.transform.FindChild("stat_LUCK").FindChild("txt_value").GetComponent<UILabel>().color = Color.Lerp(Color.white, Color.yellow, 0.5f);
        }
        colo = 0;
        for (int i = 0; i < crewarray.Count; i++)
        {
            if (Engine.instance.OurShipDATA.Crew[crewarray[i]].STATS.ACTUAL_VIT <= pi.STATS.ACTUAL_VIT) { colo++; }
        }
        if (colo == crewarray.Count)
        {
            info.transform.FindChild("stat_VIT").FindChild("txt_value").GetComponent<UILabel>().color = Color.Lerp(Color.white, Color.yellow, 1f);
        }
        else if ((colo + 1) == crewarray.Count)
        {
            info.transform.FindChild("stat_VIT").FindChild("txt_value").GetComponent<UILabel>().color = Color.Lerp(Color.white, Color.yellow, 0.5f);
        }

        //AI CONFIG
        m = info.transform.FindChild("ai.grapple").GetComponentsInChildren<UIButtonMessage>();
        // Each AI toggle's buttons send to Engine. The INFO label shows a green YES when the flag
        // is exactly 1 and a red NO for any other value.
        for (int i = 0; i < m.Length; i++)
        {
            m[i].target = Engine.instance.gameObject;
        }
        UILabel uit = info.transform.FindChild("ai.grapple").FindChild("INFO").GetComponent<UILabel>() as UILabel;
        if (pi.STATS.AI_GRAPPLE == 1)
        {
            uit.text = string.Format("[55FF55]{0}", Language.GetTranslation("YES"));
        }
        else
        {
            uit.text = string.Format("[FF5555]{0}", Language.GetTranslation("NO"));
        }

        m = info.transform.FindChild("ai.cannon").GetComponentsInChildren<UIButtonMessage>();
        for (int i = 0; i < m.Length; i++)
        {
            m[i].target = Engine.instance.gameObject;
        }
        uit = info.transform.FindChild("ai.cannon").FindChild("INFO").GetComponent<UILabel>() as UILabel;
        if (pi.STATS.AI_CANNON == 1)
        {
            uit.text = string.Format("[55FF55]{0}", Language.GetTranslation("YES"));
        }
        else
        {
            uit.text = string.Format("[FF5555]{0}", Language.GetTranslation("NO"));
        }

        m = info.transform.FindChild("ai.retreat").GetComponentsInChildren<UIButtonMessage>();
        for (int i = 0; i < m.Length; i++)
        {
            m[i].target = Engine.instance.gameObject;
        }
        uit = info.transform.FindChild("ai.retreat").FindChild("INFO").GetComponent<UILabel>() as UILabel;
        if (pi.STATS.AI_RETREAT == 1)
        {
            uit.text = string.Format("[55FF55]{0}", Language.GetTranslation("YES"));
        }
        else
        {
            uit.text = string.Format("[FF5555]{0}", Language.GetTranslation("NO"));
        }
        m = info.transform.FindChild("ai.group").GetComponentsInChildren<UIButtonMessage>();
        for (int i = 0; i < m.Length; i++)
        {
            m[i].target = Engine.instance.gameObject;
        }
        uit = info.transform.FindChild("ai.group").FindChild("INFO").GetComponent<UILabel>() as UILabel;
        // AI_GROUP values 0 to 5 get a coloured, translated group name. Any other value leaves the
        // prefab's INFO text unchanged.
        if (pi.STATS.AI_GROUP == 0)
        {
            uit.text = string.Format("[55FF55]{0}", Language.GetTranslation("BOARDER"));
        }
        else if (pi.STATS.AI_GROUP == 1)
        {
            uit.text = string.Format("[FF5555]{0}", Language.GetTranslation("GUNNER"));
        }
        else if (pi.STATS.AI_GROUP == 2)
        {
            uit.text = string.Format("[5555FF]{0}", Language.GetTranslation("SHIP CREW"));
        }
        else if (pi.STATS.AI_GROUP == 3)
        {
            uit.text = string.Format("[FFFF55]{0}", Language.GetTranslation("TRAINING"));
        }
        else if (pi.STATS.AI_GROUP == 4)
        {
            uit.text = string.Format("[FF55FF]{0}", Language.GetTranslation("CUSTOM 1"));
        }
        else if (pi.STATS.AI_GROUP == 5)
        {
            uit.text = string.Format("[FF55FF]{0}", Language.GetTranslation("CUSTOM 2"));
        }

        //BIO SIDEBAR
        string BIO_PAST = Language.GetTranslation(Engine.instance.LIBRARY.bio_attitude[pi.STATS.BIO_ATTITUDE]).Trim();
        // BIO_PAST holds the bio_attitude text and BIO_ATTITUDE the bio_past text. The label below
        // shows them in declaration order: first line green, second red, third blue.
        string BIO_BUILD = Language.GetTranslation(Engine.instance.LIBRARY.bio_build[pi.STATS.BIO_BUILD]).Trim();
        string BIO_ATTITUDE = Language.GetTranslation(Engine.instance.LIBRARY.bio_past[pi.STATS.BIO_PAST]).Trim();

        // For prefab_index 12 the text switches to feminine pronouns. Replace is case-sensitive
        // and runs before ToUpper, so only "HE " and "HIS " already in upper case change.
        if (pi.prefab_index == 12)
        {
            BIO_PAST = BIO_PAST.Replace("HE ", "SHE ");
            BIO_BUILD = BIO_BUILD.Replace("HE ", "SHE ");
            BIO_ATTITUDE = BIO_ATTITUDE.Replace("HE ", "SHE ");

            BIO_PAST = BIO_PAST.Replace("HIS ", "HER ");
            BIO_BUILD = BIO_BUILD.Replace("HIS ", "HER ");
            BIO_ATTITUDE = BIO_ATTITUDE.Replace("HIS ", "HER ");
        }
        info.transform.FindChild("BIO").FindChild("past").GetComponent<UILabel>().text = "[77ff77]" + BIO_PAST.ToUpper();
        info.transform.FindChild("BIO").FindChild("past").GetComponent<UILabel>().text += ("\n[ff8888]" + BIO_BUILD.ToUpper());
        info.transform.FindChild("BIO").FindChild("past").GetComponent<UILabel>().text += ("\n[9999ff]" + BIO_ATTITUDE.ToUpper());

        UILabel uil = info.transform.FindChild("Information").GetComponent<UILabel>() as UILabel;
        UILabel uil2 = info.transform.FindChild("Information2").GetComponent<UILabel>() as UILabel;
        // The melee and ranged bonuses come from STATS helpers with any '%' removed, because the
        // label adds its own. Hit chance is DEX × 2 + 90, so DEX 3 shows 96 %. Armor is VIT / 10
        // truncated, and passive XP is INT × 2.
        uil.text = "Bonus Damage +[ffff55]" + pi.STATS.GetMeleeDamageBonusDisplay().ToString().Replace("%", string.Empty) + "[-]%\n";
        uil.text += "Hp Regen +" + pi.STATS.VIT_DISPLAY_STRING + "\n";
        uil.text += "Armor [ffff55]+" + ((int)(pi.STATS.ACTUAL_VIT / 10)).ToString() + "[-]\n";
        uil.text += "Passive XP [ffff55]+" + ((int)(pi.STATS.ACTUAL_INT * 2)).ToString() + "[-]\n";
        uil.text += "Bonus Ranged Damage +[ffff55]" + pi.STATS.GetRangedDamageBonusDisplay().ToString().Replace("%", string.Empty) + "[-]%\n";
        uil.text += "Hit Chance [ffff55]" + ((int)((pi.STATS.ACTUAL_DEX * 2) + 90)).ToString() + "[-]%\n";
        uil.text += "Dodge Chance [ffff55]" + ((int)(pi.STATS.CalculateDodgeChance())).ToString() + "[-]%\n";
        uil.text += "Critical Chance +" + pi.STATS.LUCK_DISPLAY_STRING + "%\n";

        // Equipment slots start as "-". EQUIP1 and EQUIP2 index Equips.ITEMS for the name and
        // weapon skin, and EQUIP3 indexes PassiveItems for the TAG and passive skin. A value of -1
        // means empty and hides the slot's icon.
        uil2.text = string.Empty;
        info.transform.FindChild("eq1").FindChild("NAME").GetComponent<UILabel>().text = "-";
        info.transform.FindChild("eq2").FindChild("NAME").GetComponent<UILabel>().text = "-";
        info.transform.FindChild("eq3").FindChild("NAME").GetComponent<UILabel>().text = "-";
        if (pi.STATS.EQUIP1 != -1)
        {
            info.transform.FindChild("eq1").FindChild("NAME").GetComponent<UILabel>().text = Language.GetTranslation(Engine.instance.Equips.ITEMS[pi.STATS.EQUIP1].WEAPON_NAME).ToUpper();
            int skin = Engine.instance.Equips.ITEMS[pi.STATS.EQUIP1].SKIN;
            info.transform.FindChild("eq1").FindChild("weapon").renderer.enabled = true;
            info.transform.FindChild("eq1").FindChild("weapon").renderer.material.SetTexture("_MainTex", Engine.instance.Equips.WeaponSkins[skin]);
        }
        else
        {
            info.transform.FindChild("eq1").FindChild("weapon").renderer.enabled = false;
        }
        if (pi.STATS.EQUIP2 != -1)
        {
            int skin = Engine.instance.Equips.ITEMS[pi.STATS.EQUIP2].SKIN;
            info.transform.FindChild("eq2").FindChild("weapon").renderer.enabled = true;
            info.transform.FindChild("eq2").FindChild("weapon").renderer.material.SetTexture("_MainTex", Engine.instance.Equips.WeaponSkins[skin]);
            info.transform.FindChild("eq2").FindChild("NAME").GetComponent<UILabel>().text = Language.GetTranslation(Engine.instance.Equips.ITEMS[pi.STATS.EQUIP2].WEAPON_NAME).ToUpper();
        }
        else
        {
            info.transform.FindChild("eq2").FindChild("weapon").renderer.enabled = false;
        }
        if (pi.STATS.EQUIP3 != -1)
        {
            int skin = skin = Engine.instance.Equips.PassiveItems[pi.STATS.EQUIP3].texture;
            info.transform.FindChild("eq3").FindChild("weapon").renderer.enabled = true;
            info.transform.FindChild("eq3").FindChild("weapon").renderer.material.SetTexture("_MainTex", Engine.instance.Equips.PassiveItemSkins[skin]);
            info.transform.FindChild("eq3").FindChild("NAME").GetComponent<UILabel>().text = Language.GetTranslation(Engine.instance.Equips.PassiveItems[pi.STATS.EQUIP3].TAG).ToUpper();
        }
        else
        {
            info.transform.FindChild("eq3").FindChild("weapon").renderer.enabled = false;
        }

        //UI SENDER MESSAGE
        m = info.transform.FindChild("eq1").GetComponentsInChildren<UIButtonMessage>();
        // Equipment buttons are renamed "<index>_<slot>" with slot 1 to 3, so a click carries both
        // the crew index and the slot.
        for (int i = 0; i < m.Length; i++)
        {
            m[i].target = Engine.instance.gameObject;
            m[i].name = index.ToString() + "_" + 1;
        }
        m = info.transform.FindChild("eq2").GetComponentsInChildren<UIButtonMessage>();
        for (int i = 0; i < m.Length; i++)
        {
            m[i].target = Engine.instance.gameObject;
            m[i].name = index.ToString() + "_" + 2;
        }
        m = info.transform.FindChild("eq3").GetComponentsInChildren<UIButtonMessage>();
        for (int i = 0; i < m.Length; i++)
        {
            m[i].target = Engine.instance.gameObject;
            m[i].name = index.ToString() + "_" + 3;
        }

    }
    /// <summary>
    /// Builds the animal detail card under POINT and returns at once for -1 or an index past the
    /// crew list. It reuses the pirate card's XP, level, TP and HP bar rules. Instead of the
    /// animal's own abilities it lists the skills of the Engine.Pirates template for its
    /// prefab_index.
    /// </summary>
    public void ShowAnimalCard(int index)
    {
        if(index == -1 || index >= Engine.instance.OurShipDATA.Crew.size) { return; }
        ShowingAnimalCard = true;
        lastindex = index;
        Pirate pi = Engine.instance.OurShipDATA.Crew[index];

        GameObject info = Instantiate(AnimalCardPrefab) as GameObject;
        info.transform.parent = POINT.transform;

        //Allows control over it's position and number
        info.name = index.ToString();
        info.transform.localPosition = new Vector3(-0.1f, 0.059f, -7f);

        float max_xp = pi.STATS.BASE_XP + pi.STATS.AGE * 500f;
        info.transform.FindChild("stat_XP").FindChild("txt_value").GetComponent<UILabel>().text = ((int)pi.STATS.XP).ToString();
        info.transform.FindChild("stat_XP").FindChild("value").transform.localScale = new Vector3(((4f * pi.STATS.XP) / max_xp), info.transform.FindChild("stat_XP").FindChild("value").transform.localScale.y, info.transform.FindChild("stat_XP").FindChild("value").transform.localScale.z);
     
        info.transform.FindChild("name").GetComponent<UILabel>().text = pi.name.ToUpper();
        info.transform.FindChild("name").GetComponent<UIInput>().eventReceiver = Engine.instance.gameObject;
        info.transform.FindChild("stat_LV").FindChild("value").transform.localScale = new Vector3((pi.STATS.AGE / 99f) * 4f, 0.1f, 1f);
        info.transform.FindChild("stat_LV").FindChild("txt_value").GetComponent<UILabel>().text = ((int)pi.STATS.AGE).ToString();
        if (pi.STATS.TP > pi.STATS.AGE * 3)
        {
            info.transform.FindChild("stat_TP").FindChild("value").transform.localScale = new Vector3(4f, 0.1f, 1f);
        }
        else
        {
            info.transform.FindChild("stat_TP").FindChild("value").transform.localScale = new Vector3((pi.STATS.TP / (pi.STATS.AGE * 3)) * 4f, 0.1f, 1f);
        }

        info.transform.FindChild("stat_TP").FindChild("txt_value").GetComponent<UILabel>().text = (pi.STATS.TP).ToString();
        info.transform.FindChild("stat_HP").FindChild("value").transform.localScale = new Vector3((pi.STATS.LIFE / pi.STATS.LIFE_MAX) * 4f, 0.1f, 1f);
        info.transform.FindChild("stat_HP").FindChild("txt_value").GetComponent<UILabel>().text = ((int)pi.STATS.LIFE).ToString() + "[aaaaaa]/[-]" + ((int)pi.STATS.LIFE_MAX).ToString();

        //Always should be there, label to send event to
        UIButtonMessage[] m = info.transform.FindChild("exit").gameObject.GetComponentsInChildren<UIButtonMessage>();
        for (int i = 0; i < m.Length; i++)
        {
            m[i].target = instance.gameObject;
        }


        int count_x = 0;
        int count_y = 0;
        Vector3 ab_pos = info.transform.FindChild("ABILITY.POINT").transform.localPosition;
        // A template without a SKILLS array gives no tags. Each tag is named
        // "ability_<SKILL>_<index>", so unlike the pirate card's tags it carries the crew index.
        // It reads LEARNED when the animal's level in that skill is above zero and LEARN
        // otherwise.
        if (Engine.instance.Pirates[pi.prefab_index].SKILLS != null)
        {
            for (int i = 0; i < Engine.instance.Pirates[pi.prefab_index].SKILLS.Length; i++)
            {
                //Instantiates ability tags
                GameObject c_button = Instantiate(Engine.instance.RandomPrefabs[16]) as GameObject;
                c_button.transform.parent = info.transform;
                c_button.transform.localPosition = ab_pos + new Vector3(count_y * 0.395f, -count_x * 0.09f, -0f);
                c_button.name = "ability_" + Engine.instance.Pirates[pi.prefab_index].SKILLS[i] + "_" + index.ToString();

                m = c_button.GetComponentsInChildren<UIButtonMessage>();
                for (int j = 0; j < m.Length; j++)
                {
                    m[j].target = Engine.instance.gameObject;
                }
                
                if (pi.STATS.GetSkillLV(Engine.instance.Pirates[pi.prefab_index].SKILLS[i]) > 0)
                {
                    c_button.transform.FindChild("NAME").GetComponent<UILabel>().text = Engine.instance.Pirates[pi.prefab_index].SKILLS[i];
                    c_button.transform.FindChild("RANK").GetComponent<UILabel>().text = "[77FF77]LEARNED! [-]";
                }
                else
                {
                    c_button.transform.FindChild("NAME").GetComponent<UILabel>().text = Engine.instance.Pirates[pi.prefab_index].SKILLS[i];
                    c_button.transform.FindChild("RANK").GetComponent<UILabel>().text = "[FFff77]LEARN! [-]";
                }

                
                count_x++;
                if (count_x > 3)
                {
                    count_x = 0;
                    count_y++;
                }
            }
        } 
    }
    /// <summary>
    /// DateTime tick stamp of the last travel dot. A new dot spawns once 300000 ticks (30 ms) have
    /// passed.
    /// </summary>
    long delayer_ins = 0;
    /// <summary>
    /// Opens the crew menu. It closes any card and clears POINT and POINT2. If the melee equip
    /// panel is away from its start position it is tweened back, and its ITEM_POINTER contents are
    /// emptied before the grid is built.
    /// </summary>
    public void ShowCrew()
    {
        ShowingPirateCard = false;
        ClearPoint();
        
        Transform tr2 = STATE.instance.MeleeEquip.transform.FindChild("ITEM_POINTER") as Transform;
        if(STATE.instance.MeleeEquip.transform.localPosition != STATE.instance.MeleeEquip.from)
        {
            STATE.instance.MeleeEquip.Reset();
            STATE.instance.MeleeEquip.Play(false);
        }
        // Destroy takes effect at the end of the frame, so childCount stays the same during this
        // loop and every child is reached.
        for (int i = 0; i < tr2.childCount; i++)
        {
            if (i < tr2.childCount)
            {
                Destroy(tr2.GetChild(i).gameObject);
            }
        }
        
        ShowCrewNew();
    }
    /// <summary>
    /// Animal counterpart of ShowCrewNew, but it clears POINT itself. It lays out the same 36-slot,
    /// six-column grid from GetCrewIndexesAnimal, using RandomPrefabs[14] for slots and [13] for
    /// placeholders. Each portrait copies the sprite's scale as well as its material.
    /// </summary>
    public void ShowParrots()
    {
        ShowingAnimalCard = false;
        ClearPoint();

        GameObject flah = Instantiate(MAP_BACK) as GameObject;
        flah.renderer.enabled = true;
        corepo = new Vector3(1.899214f, -1.897987f, -.9f);
        flah.transform.parent = POINT.transform;
        flah.transform.localPosition = corepo;
        flah.name = "popo";
        corepo2 = flah.transform.position;
        flah.renderer.material.SetFloat("_Loc", -1000f);
        flah.transform.GetChild(0).renderer.material.SetFloat("_Loc", flah.transform.position.x);
        mapbackinstance = flah;
        locc = flah.transform.position.x;


        int skillpointlimit = 1 + (int)(Engine.instance.OurShipDATA.SIM_LOGIC.GetCaptainLevel()/2);
        List<int> crewarray = Engine.instance.OurShipDATA.SIM_LOGIC.GetCrewIndexesAnimal(0);
        int count_x = 0;
        int count_y = 0;
        for (int k = 0; k < 36; k++)
        {
            GameObject obj = Instantiate(Engine.instance.RandomPrefabs[14]) as GameObject;
            obj.transform.parent = POINT.transform;
            obj.name = "none";
            obj.transform.localPosition = new Vector3(0.052f + (count_x * 0.31f), (-count_y * 0.31f) - 0.054f, -1f);

            // Only animal entries fill a slot. Any other entry, or a k past the list, gets a
            // placeholder.
            if (crewarray.Count > k && Engine.instance.Pirates[Engine.instance.OurShipDATA.Crew[crewarray[k]].prefab_index].animal)
            {
                obj.name = crewarray[k].ToString();
                obj.GetComponent<UIButtonMessage>().target = Engine.instance.gameObject;
                obj.transform.FindChild("SPRITE").renderer.enabled = true;
                obj.transform.FindChild("SPRITE").renderer.material = Engine.instance.OurShipDATA.Crew[crewarray[k]].prefab.transform.FindChild("Sprite").transform.renderer.material;
                obj.transform.FindChild("SPRITE").transform.localScale = Engine.instance.OurShipDATA.Crew[crewarray[k]].prefab.transform.FindChild("Sprite").transform.localScale;

                obj.transform.FindChild("NAME").GetComponent<UILabel>().text = Engine.instance.OurShipDATA.Crew[crewarray[k]].name.Replace(" ", "\n").ToUpper();
                obj.transform.FindChild("LEVEL").GetComponent<UILabel>().text = Engine.instance.OurShipDATA.Crew[crewarray[k]].STATS.AGE.ToString();
                if (Engine.instance.OurShipDATA.Crew[crewarray[k]].STATS.GROUP == 10)
                {
                    obj.transform.FindChild("NAME").GetComponent<UILabel>().color = Color.yellow;
                }
                obj.transform.FindChild("HP").GetComponent<UILabel>().text = "" + string.Format("{0:00}", (Engine.instance.OurShipDATA.Crew[crewarray[k]].STATS.LIFE / Engine.instance.OurShipDATA.Crew[crewarray[k]].STATS.LIFE_MAX) * 100) + "%";
                obj.transform.FindChild("HP").GetComponent<UILabel>().color = Color.Lerp(Color.red, Color.green, (Engine.instance.OurShipDATA.Crew[crewarray[k]].STATS.LIFE / Engine.instance.OurShipDATA.Crew[crewarray[k]].STATS.LIFE_MAX));

                // The hunger icon (sprite 4) is set only while hunger is below half of HUNGER_MAX.
                // Otherwise it keeps its prefab state.
                if (Engine.instance.OurShipDATA.Crew[crewarray[k]].STATS.HUNGER_MAX * 0.5 > Engine.instance.OurShipDATA.Crew[crewarray[k]].STATS.HUNGER)
                {
                    obj.transform.FindChild("hunger").GetComponent<AnimateTiledTexture>().enabled = true;
                    obj.transform.FindChild("hunger").GetComponent<AnimateTiledTexture>()._sprite = 4;
                    obj.transform.FindChild("hunger").GetComponent<AnimateTiledTexture>().ApplyOffset();
                }
                if (Engine.instance.OurShipDATA.Crew[crewarray[k]].STATS.MORALE_MAX * 0.6 < Engine.instance.OurShipDATA.Crew[crewarray[k]].STATS.MORALE)
                {
                    obj.transform.FindChild("morale").GetComponent<AnimateTiledTexture>().enabled = true;
                    obj.transform.FindChild("morale").GetComponent<AnimateTiledTexture>()._sprite = 2;
                    obj.transform.FindChild("morale").GetComponent<AnimateTiledTexture>().ApplyOffset();
                }
                else if (Engine.instance.OurShipDATA.Crew[crewarray[k]].STATS.MORALE_MAX * 0.3 < Engine.instance.OurShipDATA.Crew[crewarray[k]].STATS.MORALE)
                {
                    obj.transform.FindChild("morale").GetComponent<AnimateTiledTexture>().enabled = true;
                    obj.transform.FindChild("morale").GetComponent<AnimateTiledTexture>()._sprite = 3;
                    obj.transform.FindChild("morale").GetComponent<AnimateTiledTexture>().ApplyOffset();
                }
                else
                {
                    obj.transform.FindChild("morale").GetComponent<AnimateTiledTexture>().enabled = true;
                    obj.transform.FindChild("morale").GetComponent<AnimateTiledTexture>()._sprite = 1;
                    obj.transform.FindChild("morale").GetComponent<AnimateTiledTexture>().ApplyOffset();
                }
            }
            else
            {
                obj.collider.enabled = false;
                obj = Instantiate(Engine.instance.RandomPrefabs[13]) as GameObject;
                obj.transform.parent = POINT.transform;
                obj.transform.localPosition = new Vector3(0.056f + (count_x * 0.31f), (-count_y * 0.31f) - 0.012f, -1.1f);
            }

            count_x++;
            if (count_x > 5)
            {
                count_x = 0;
                count_y++;
            }
        }
    }
    /// <summary>
    /// Closes the open pause menu and puts shared objects back at rest: the world map stats panel,
    /// the hit zone, travel dots, info panels, both anchors, the melee equip panel and the sail
    /// panel. The ship system needs extra teardown, handled in the branch below.
    /// </summary>
    public void ClearMenu()
    {
        ShowingPirateCard = false;
        ShowingAnimalCard = false;
        GameObject.Find("WORLDMAP_STATS").GetComponent<TweenPosition>().Play(false);
        // Sets the hit zone's z back to 29. ShipSystem moves it to -100 while the ship editor is
        // open.
        Engine.instance.HITZONE.transform.position = new Vector3(Engine.instance.HITZONE.transform.position.x, Engine.instance.HITZONE.transform.position.y, 29f);

        // Leaving the ship editor toggles it off and tweens the camera holder from where it is now
        // back to Engine.old_camera_holder_pos. It then clears the allowed build areas and parks
        // the ship build label at (1000, 1000, 1000).
        if (instance.menu == "SHIP SYSTEM")
        {
            STATE.instance.ShipSystem.Toggle();
            Engine.instance.CAMERA_HOLDER.from = Engine.instance.CAMERA_HOLDER.transform.localPosition;
            Engine.instance.CAMERA_HOLDER.to = Engine.instance.old_camera_holder_pos;
            Engine.instance.CAMERA_HOLDER.Reset();
            Engine.instance.CAMERA_HOLDER.enabled = true;
            Engine.instance.CAMERA_HOLDER.Play(true);
            Engine.instance.ClearAllowedAreas();
            instance.SHIPBUILD_INFOLABEL.transform.parent.transform.position = new Vector3(1000f, 1000f, 1000f);
        }
        // Removes the world map travel dots.
        for (int i = 0; i < instance.objs.Count; i++)
        {
            Destroy(instance.objs[i]);
        }
        instance.objs.Clear();
        HideInfo(null);

        instance.menu = string.Empty;
        instance.ClearPoint();
        STATE.instance.MeleeEquip.Play(false);
        TweenPosition t = GameObject.Find("MAP.SAIL").GetComponent<TweenPosition>() as TweenPosition;
        t.Play(false);
    }
    public void ShowSettings()
    {
        // Added under POINT without clearing it, so ClearPoint and ClearMenu remove it with the
        // rest.
        var window = Instantiate(SettingsMenuWindowPrefab) as GameObject;
        window.transform.parent = POINT.transform;
        window.transform.localPosition = new Vector3(-0.3f, 0.65f, -7f);
    }
    /// <summary>
    /// Used for explored islands, and for unexplored ones within map-reading range, in the XML
    /// branch of ShowWorldMap.
    /// </summary>
    private int GetIslandTileSprite(IslandData.IslandTypes islandType)
    {
        switch (islandType)
        {
            case IslandData.IslandTypes.Jungle:
            case IslandData.IslandTypes.RandomWild:
                return 3; // Jungle island map icon
            case IslandData.IslandTypes.StartingTown:
            case IslandData.IslandTypes.Town:
                return 2; // Default town island map icon
            case IslandData.IslandTypes.PandaIsland:
                return 20;
            case IslandData.IslandTypes.HoboIsland:
                return 32;
            case IslandData.IslandTypes.SnowIsland:
                return 31;
            case IslandData.IslandTypes.OrientalIsland:
                return 26;
            case IslandData.IslandTypes.VikingIsland:
                return 24;
            case IslandData.IslandTypes.ThickJungleIsland:
                return 30;
            case IslandData.IslandTypes.VolcanoIsland:
                return 35;
            default:
                return 3; // Default to jungle island
        }
    }
    /// <summary>
    /// Rebuilds the world map. It resets the sail target, shows renown and legendary kills, clears
    /// both anchors, and creates the background followed by markers for sea points, islands, the
    /// captain and ships under POINT2. Awareness (awar) limits how far, measured on each axis,
    /// islands and ships appear at full size. Range limits how far, measured as the sum of both
    /// axis gaps, their type is shown instead of the unknown sprite 22.
    /// </summary>
    public void ShowWorldMap()
    {
        // Zeroing SAIL_x and SAIL_y clears the destination. ResetTrail and the destination marker
        // treat (0, 0) as no target.
        Simulation.instance.SAIL_x = 0;
        Simulation.instance.SAIL_y = 0;

        GameObject flah2 = GameObject.Find("WORLDMAP_STATS");
        flah2.GetComponent<TweenPosition>().Play(true);
        flah2.transform.FindChild("RENOWN").GetComponent<UILabel>().text = STATE.instance.Renown.ToString();

        // The legendary total shown in the label is fixed at 4.
        var legendaries_total = 4;
        int legendaries_killed = Engine.instance.GetKilledLegendaries();

        var legendary_label_text = string.Format("{0} / {1}", legendaries_killed, legendaries_total);
        LegendaryPiratesKilledLabel.text = legendary_label_text;
        if (LegendaryPiratesKilledLabel == null)
        {
            Debug.Log("Stuff was null!");
        }

        ClearPoint();
        // Base awareness is 35 and base range 20. The cheat flag adds 1000 to both, which reveals
        // everything.
        float awar = 35f;
        float range = 20f;
        if (CheatsHandler.EndlessMapVisibility)
        {
            awar += 1000f;
            range += 1000f;
        }
        // Chances to detect enemy ships using MAP AWARENESS
        List<int> crewarray = Engine.instance.OurShipDATA.SIM_LOGIC.GetCrewIndexesIncCaptain(0);
        // Each crew member's MAP AWARENESS level adds 5. Two members at levels 2 and 1 give 35 +
        // 10 + 5 = 50.
        for (int i = 0; i < crewarray.Count; i++)
        {
            float awarebonus = (float)Engine.instance.OurShipDATA.Crew[crewarray[i]].STATS.GetSkillLV("MAP AWARENESS");
            awar += 5f * awarebonus;
        }
        // Increased visibility around explored islands using MAP READING
        for (int i = 0; i < crewarray.Count; i++)
        {
            // Each MAP READING level adds 30 to range. One member at level 1 raises it from 20 to
            // 50.
            float rangebonus = (float)Engine.instance.OurShipDATA.Crew[crewarray[i]].STATS.GetSkillLV("MAP READING");
            range += rangebonus * 30f;
        }

        Debug.Log("" + awar + " awar " + crewarray.Count);

        GameObject obj;
        GameObject flah = Instantiate(MAP_BACK) as GameObject;
        flah.renderer.enabled = true;
        // The map texture is copied and switched to point filtering, so scaled pixels keep hard
        // edges.
        Texture2D texxo = Instantiate(Engine.instance.MAP_LINUX_TEX) as Texture2D;
        texxo.filterMode = FilterMode.Point;

        corepo = new Vector3(1.899214f, -1.897987f, -.9f);
        flah.renderer.material.SetTexture("_MainTex", texxo);
        flah.transform.parent = POINT.transform;
        flah.transform.localPosition = corepo;
        corepo2 = flah.transform.position;
        // Here the background's own material receives its real x as _Loc, unlike on the crew
        // screens.
        flah.renderer.material.SetFloat("_Loc", flah.transform.position.x);
        flah.transform.GetChild(0).renderer.material.SetFloat("_Loc", flah.transform.position.x);
        mapbackinstance = flah;
        locc = flah.transform.position.x;

        // A copy of the background, with backmat and without its first child, is placed about 0.44
        // units nearer on z as a second layer.
        GameObject TMPMAP = Instantiate(flah) as GameObject;
        TMPMAP.transform.parent = POINT.transform;
        TMPMAP.transform.position = flah.transform.position + new Vector3(0f, 0f, -0.4408677f);
        TMPMAP.renderer.material = this.backmat;
        Destroy(TMPMAP.transform.GetChild(0).gameObject);

        // Both lists are rebuilt from scratch; ClearPoint already destroyed their old objects.
        MapLocations.Clear();
        MapLocationsPoints.Clear();

        for (int a = 0; a < STATE.instance.SeaPoints.size; a++)
        {
            obj = new GameObject("sea_point");
            obj.tag = "water_point";
            obj.transform.parent = POINT2.transform;
            // Grid-to-map transform shared by every marker: x × 0.00777 − 0.08348244 and −y ×
            // 0.00777 + 0.084683, so grid y grows downwards on screen. Grid (160, 32) lands at
            // about (1.1597, −0.1640).
            obj.transform.localPosition = new Vector3(STATE.instance.SeaPoints[a].x * 0.00777f - 0.08348244f, -STATE.instance.SeaPoints[a].y * 0.00777f + 0.084683f, -1f);
            int x1 = (int)STATE.instance.SeaPoints[a].x;
            int y1 = (int)STATE.instance.SeaPoints[a].y;
            string sn = string.Format("{0}_{1}", x1, y1);
            obj.name = sn;
            MapLocationsPoints.Add(obj);
        }

        // ARCHIPELAGO_SYSTEM_UPDATE_SUBFUNCTION
        if (Engine.instance.UseXmlSaves)
        {
            for (int iIsland = 0; iIsland < IslandGenerator.instance.Islands.Count; iIsland++)
            {
                var island = IslandGenerator.instance.Islands[iIsland];

                bool islandIsVisible = false;

                // Check island's visibility
                if (Mathf.Abs(Simulation.instance.X - island.X) >= awar || Mathf.Abs(Simulation.instance.Y - island.Y) >= awar)
                {
                    islandIsVisible = false;

                    // An island outside the awareness square (either axis gap at least awar) is
                    // skipped entirely if unexplored and adds nothing to MapLocations. Explored
                    // islands stay on the map at any distance.
                    if (!island.Explored)
                    {
                        // The island is too far away from ship,
                        // and it has not yet been explored, so
                        // give up generating sprites for it
                        continue;
                    }
                }

                // An island at the ship's exact position gets only an empty placeholder named
                // "0_0", so the captain marker is the only icon there.
                if (Mathf.Abs(Simulation.instance.X - island.X) != 0 || Mathf.Abs(Simulation.instance.Y - island.Y) != 0)
                {
                    // The base tile starts with sprite 3 at scale 0.085 and z -2. Its "X_Y" name
                    // is what hovering and clicking parse.
                    obj = Instantiate(WorldMapTiles[0]) as GameObject;
                    obj.GetComponentInChildren<AnimateTiledTexture>()._sprite = 3;
                    obj.GetComponentInChildren<AnimateTiledTexture>().ApplyOffset();
                    obj.transform.parent = POINT2.transform;
                    obj.transform.localPosition = new Vector3(island.X * 0.00777f - 0.08348244f, -(float)island.Y * 0.00777f + 0.084683f, -2f);
                    obj.transform.localScale = new Vector3(0.085f, 0.085f, 0.05f);
                    obj.GetComponentInChildren<AnimateTiledTexture>().renderer.material.SetFloat("_Loc", locc);
                    obj.name = string.Format("{0}_{1}", island.X, island.Y);

                    // Check any special treasure or wanted marker overlaps
                    bool overlapsTreasure = false;
                    // A treasure on this island switches on the tile's third child. The try block
                    // logs an error if the tile lacks that child.
                    foreach (var treasure in STATE.instance.TreasureLocations)
                    {
                        if (island.X == treasure.IslandX && island.Y == treasure.IslandY)
                        {
                            overlapsTreasure = true;
                            try
                            {
                                obj.transform.GetChild(2).gameObject.SetActive(true);
                            }
                            catch
                            {
                                Debug.LogError("Failed to set treasure marker");
                            }
                        }
                    }

                    bool overlapsSpecial = false;
                    // Quests use the tile's second child. A completed quest marks its origin
                    // island with sprite 29, and an open quest marks its bounty island with the
                    // prefab's own sprite.
                    foreach (var quest in STATE.instance.Quests)
                    {
                        if (quest.Completed)
                        {
                            if (island.X == quest.QuestOriginMapPosition.x && island.Y == quest.QuestOriginMapPosition.y)
                            {
                                overlapsSpecial = true;
                                try
                                {
                                    obj.transform.GetChild(1).gameObject.SetActive(true);
                                    obj.transform.GetChild(1).gameObject.GetComponentInChildren<AnimateTiledTexture>()._sprite = 29;
                                    obj.transform.GetChild(1).gameObject.GetComponentInChildren<AnimateTiledTexture>().ApplyOffset();
                                }
                                catch
                                {
                                    Debug.LogError("Failed to set bounty marker");
                                }
                            }
                        }
                        else
                        {
                            if (island.X == quest.BountyMapPosition.x && island.Y == quest.BountyMapPosition.y)
                            {
                                overlapsSpecial = true;
                                try
                                {
                                    obj.transform.GetChild(1).gameObject.SetActive(true);
                                }
                                catch
                                {
                                    Debug.LogError("Failed to set bounty marker");
                                }
                            }
                        }
                    }


                    // Explored islands stop rotating and show their type sprite at alpha 0.7. They
                    // get a pulsing RADIUS ring and a second tile on top.
                    if (island.Explored)
                    {
                        obj.GetComponent<TweenRotation>().enabled = false;

                        var islandTileSprite = GetIslandTileSprite(island.IslandType);
                        obj.GetComponentInChildren<AnimateTiledTexture>()._sprite = islandTileSprite;
                        obj.GetComponentInChildren<AnimateTiledTexture>().ApplyOffset();

                        obj.GetComponentInChildren<AnimateTiledTexture>().gameObject.renderer.material.SetFloat("_Alpa", 0.7f);

                        // zonesize 8 gives a ring scale of 1.6, tweening between about 1.569 (8 /
                        // 5.1) and 1.633 (8 / 4.9).
                        float zonesize = 8f;
                        // The ring is copied from the scene object named RADIUS and parented to
                        // the island tile, 7 units back on local z.
                        GameObject fomo = Instantiate(GameObject.Find("RADIUS")) as GameObject;
                        fomo.transform.parent = obj.transform;
                        fomo.transform.localPosition = Vector3.zero + new Vector3(0f, 0f, 7f);
                        fomo.transform.localScale = new Vector3(zonesize / 5f, zonesize / 5f, 1f);
                        fomo.GetComponent<TweenScale>().from = new Vector3(zonesize / 5.1f, zonesize / 5.1f, 1f);
                        fomo.GetComponent<TweenScale>().to = new Vector3(zonesize / 4.9f, zonesize / 4.9f, 1f);
                        Destroy(fomo.gameObject.transform.GetChild(0).gameObject);
                        fomo.transform.GetChild(0).renderer.material.SetFloat("_Loc", locc);
                        fomo.renderer.materials[0].SetFloat("_Loc", locc);

                        // obj now refers to the overlay tile (sprite 16, z -1.99, scale 0.07), so
                        // MapLocations receives the overlay rather than the base tile. The overlay
                        // gets the same "X_Y" name for hovering and clicks.
                        obj = Instantiate(WorldMapTiles[0]) as GameObject;
                        obj.name = string.Format("{0}_{1}", island.X, island.Y);
                        obj.transform.parent = POINT2.transform;
                        obj.transform.localPosition = new Vector3(float.Parse(island.X.ToString()) * 0.00777f - 0.08348244f, -(float.Parse(island.Y.ToString())) * 0.00777f + 0.084683f, -1.99f);
                        obj.transform.localScale = new Vector3(0.07f, 0.07f, 0.05f);
                        obj.GetComponentInChildren<AnimateTiledTexture>().renderer.material.SetFloat("_Loc", locc);
                        obj.GetComponentInChildren<AnimateTiledTexture>()._sprite = 16;
                        obj.GetComponentInChildren<AnimateTiledTexture>().ApplyOffset();
                    }
                    else
                    {
                        // Unexplored islands farther than range, measured as the sum of both axis
                        // gaps, show the unknown sprite 22 without rotation; nearer ones show
                        // their type. With the ship at (100, 100), an island at (130, 110), awar
                        // 35 and range 20: gaps of 30 and 10 keep it full size, but 40 > 20 gives
                        // sprite 22.
                        if (Mathf.Abs(Simulation.instance.X - island.X) + Mathf.Abs(Simulation.instance.Y - island.Y) > range)
                        {
                            obj.GetComponentInChildren<AnimateTiledTexture>()._sprite = 22;
                            obj.GetComponentInChildren<AnimateTiledTexture>().ApplyOffset();
                            obj.GetComponent<TweenRotation>().enabled = false;
                        }
                        else
                        {
                            var islandTileSprite = GetIslandTileSprite(island.IslandType);
                            obj.GetComponentInChildren<AnimateTiledTexture>()._sprite = islandTileSprite;
                            obj.GetComponentInChildren<AnimateTiledTexture>().ApplyOffset();
                        }

                        // hide maps if far away
                        if (Mathf.Abs(Simulation.instance.X - island.X) >= awar || Mathf.Abs(Simulation.instance.Y - island.Y) >= awar)
                        {
                            // Outside the awareness square the tile shrinks to 0.007, which the
                            // hover code treats as hidden. A treasure or quest marker keeps it at
                            // full size.
                            if (!overlapsTreasure && !overlapsSpecial)
                                obj.transform.localScale = new Vector3(0.007f, 0.007f, 0.05f);
                        }
                    }

                    MapLocations.Add(obj);
                }
                else
                {
                    // Placeholder for the ship's own position, named "0_0".
                    MapLocations.Add(new GameObject("0_0"));
                }
            }
        }
        else
        {
            // Raw save format. Each RawIslandData row is a list of string fields: [0] the name,
            // [1] "x_y" coordinates, [4] "explored" or "unexplored", [5] a type code and [6] a
            // comma list. Every row adds exactly one MapLocations entry, so indices match rows.
            for (int i = 0; i < IslandGenerator.instance.RawIslandData.size; i++)
            {
                string[] cor = IslandGenerator.instance.RawIslandData[i][1].Split('_');

                if (Mathf.Abs(Simulation.instance.X - int.Parse(cor[0])) != 0 || Mathf.Abs(Simulation.instance.Y - int.Parse(cor[1])) != 0)
                {
                    obj = Instantiate(WorldMapTiles[0]) as GameObject;
                    obj.GetComponentInChildren<AnimateTiledTexture>()._sprite = 3;
                    obj.GetComponentInChildren<AnimateTiledTexture>().ApplyOffset();
                    obj.transform.parent = POINT2.transform;
                    obj.transform.localPosition = new Vector3(float.Parse(cor[0]) * 0.00777f - 0.08348244f, -float.Parse(cor[1]) * 0.00777f + 0.084683f, -2f);
                    obj.transform.localScale = new Vector3(0.085f, 0.085f, 0.05f);
                    obj.GetComponentInChildren<AnimateTiledTexture>().renderer.material.SetFloat("_Loc", locc);
                    // Built from parsed floats; whole-number coordinates give "x_y".
                    obj.name = "" + (float.Parse(cor[0])) + "_" + (float.Parse(cor[1]));

                    if (IslandGenerator.instance.RawIslandData[i][4] == "explored")
                    {
                        obj.GetComponent<TweenRotation>().enabled = false;
                        string tf = IslandGenerator.instance.RawIslandData[i][0];
                        // On explored islands, the bounty marker shows when this row's name equals
                        // STATE.bounty_island and bounty_killed is 0. A row whose field [6]
                        // contains "wanted" gets marker sprite 29 once bounty_killed is 1.
                        if (STATE.instance.bounty_island.Equals(tf) && STATE.instance.bounty_killed == 0)
                        {
                            try
                            {
                                obj.transform.GetChild(1).gameObject.SetActive(true);
                            }
                            catch { Debug.LogError("Failed to set bounty marker"); }
                        }
                        else if (IslandGenerator.instance.RawIslandData[i][6].Contains("wanted") && STATE.instance.bounty_killed == 1)
                        {
                            try
                            {
                                obj.transform.GetChild(1).gameObject.SetActive(true);
                                obj.transform.GetChild(1).gameObject.GetComponentInChildren<AnimateTiledTexture>()._sprite = 29;
                                obj.transform.GetChild(1).gameObject.GetComponentInChildren<AnimateTiledTexture>().ApplyOffset();
                            }
                            catch { Debug.LogError("Failed to set wanted reward marker"); }
                        }
                        // Type code "0" selects sprite 3, "1" and "999" select sprite 2, and "3"
                        // selects sprite 21. Any other code keeps the starting sprite 3.
                        if (IslandGenerator.instance.RawIslandData[i][5] == "0")
                        {
                            obj.GetComponentInChildren<AnimateTiledTexture>()._sprite = 3;
                            obj.GetComponentInChildren<AnimateTiledTexture>().ApplyOffset();
                        }
                        else if (IslandGenerator.instance.RawIslandData[i][5] == "1")
                        {
                            obj.GetComponentInChildren<AnimateTiledTexture>()._sprite = 2;
                            obj.GetComponentInChildren<AnimateTiledTexture>().ApplyOffset();
                        }
                        else if (IslandGenerator.instance.RawIslandData[i][5] == "3")
                        {
                            obj.GetComponentInChildren<AnimateTiledTexture>()._sprite = 21;
                            obj.GetComponentInChildren<AnimateTiledTexture>().ApplyOffset();
                        }
                        else if (IslandGenerator.instance.RawIslandData[i][5] == "999")
                        {
                            obj.GetComponentInChildren<AnimateTiledTexture>()._sprite = 2;
                            obj.GetComponentInChildren<AnimateTiledTexture>().ApplyOffset();
                        }

                        obj.GetComponentInChildren<AnimateTiledTexture>().gameObject.renderer.material.SetFloat("_Alpa", 0.7f);

                        float zonesize = 8f;
                        GameObject fomo = Instantiate(GameObject.Find("RADIUS")) as GameObject;
                        fomo.transform.parent = obj.transform;
                        fomo.transform.localPosition = Vector3.zero + new Vector3(0f, 0f, 7f);
                        fomo.transform.localScale = new Vector3(zonesize / 5f, zonesize / 5f, 1f);
                        fomo.GetComponent<TweenScale>().from = new Vector3(zonesize / 5.1f, zonesize / 5.1f, 1f);
                        fomo.GetComponent<TweenScale>().to = new Vector3(zonesize / 4.9f, zonesize / 4.9f, 1f);
                        Destroy(fomo.gameObject.transform.GetChild(0).gameObject);
                        fomo.transform.GetChild(0).renderer.material.SetFloat("_Loc", locc);
                        fomo.renderer.materials[0].SetFloat("_Loc", locc);

                        // The overlay tile replaces obj, so it is the object MapLocations receives
                        // for this row.
                        obj = Instantiate(WorldMapTiles[0]) as GameObject;
                        obj.transform.parent = POINT2.transform;
                        obj.transform.localPosition = new Vector3(float.Parse(cor[0]) * 0.00777f - 0.08348244f, -(float.Parse(cor[1])) * 0.00777f + 0.084683f, -1.99f);
                        obj.transform.localScale = new Vector3(0.07f, 0.07f, 0.05f);
                        obj.GetComponentInChildren<AnimateTiledTexture>().renderer.material.SetFloat("_Loc", locc);
                        obj.GetComponentInChildren<AnimateTiledTexture>()._sprite = 16;
                        obj.GetComponentInChildren<AnimateTiledTexture>().ApplyOffset();
                    }
                    if (IslandGenerator.instance.RawIslandData[i][4] == "unexplored")
                    {
                        if (Mathf.Abs(Simulation.instance.X - int.Parse(cor[0])) + Mathf.Abs(Simulation.instance.Y - int.Parse(cor[1])) > range)
                        {
                            obj.GetComponentInChildren<AnimateTiledTexture>()._sprite = 22;
                            obj.GetComponentInChildren<AnimateTiledTexture>().ApplyOffset();
                            obj.GetComponent<TweenRotation>().enabled = false;
                        }
                        else
                        {
                            if (IslandGenerator.instance.RawIslandData[i][5] == "0")
                            {
                                obj.GetComponentInChildren<AnimateTiledTexture>()._sprite = 3;
                                obj.GetComponentInChildren<AnimateTiledTexture>().ApplyOffset();
                            }
                            else if (IslandGenerator.instance.RawIslandData[i][5] == "1")
                            {
                                obj.GetComponentInChildren<AnimateTiledTexture>()._sprite = 2;
                                obj.GetComponentInChildren<AnimateTiledTexture>().ApplyOffset();
                            }
                            else if (IslandGenerator.instance.RawIslandData[i][5] == "3")
                            {
                                obj.GetComponentInChildren<AnimateTiledTexture>()._sprite = 21;
                                obj.GetComponentInChildren<AnimateTiledTexture>().ApplyOffset();
                            }
                            else if (IslandGenerator.instance.RawIslandData[i][5] == "999")
                            {
                                obj.GetComponentInChildren<AnimateTiledTexture>()._sprite = 2;
                                obj.GetComponentInChildren<AnimateTiledTexture>().ApplyOffset();
                            }
                        }
                        // In this branch no treasure or quest check keeps far unexplored tiles at
                        // full size.
                        if (Mathf.Abs(Simulation.instance.X - int.Parse(cor[0])) >= awar || Mathf.Abs(Simulation.instance.Y - int.Parse(cor[1])) >= awar)
                        {
                            obj.transform.localScale = new Vector3(0.007f, 0.007f, 0.05f);
                        }

                    }

                    MapLocations.Add(obj);
                }
                else
                {
                    MapLocations.Add(new GameObject("0_0"));
                }
            }
        }

        // Add captain marker
        Vector3 captainPosition = new Vector3();
        // The captain marker sits at the ship's grid position with sprite 0, no rotation and z
        // -2.1, in front of island tiles at -2. It is kept in captain for the travel point's Lerp.
        captainPosition = new Vector3(Simulation.instance.X * 0.00777f - 0.08348244f, -Simulation.instance.Y * 0.00777f + 0.084683f, -2.1f);
        obj = Instantiate(WorldMapTiles[0]) as GameObject;
        obj.transform.parent = POINT2.transform;
        obj.transform.localPosition = captainPosition;
        obj.transform.localScale = new Vector3(0.085f, 0.085f, 0.05f);
        obj.GetComponentInChildren<AnimateTiledTexture>().renderer.material.SetFloat("_Loc", locc);
        obj.GetComponentInChildren<AnimateTiledTexture>()._sprite = 0;
        obj.GetComponentInChildren<AnimateTiledTexture>().ApplyOffset();
        obj.GetComponent<TweenRotation>().enabled = false;
        captain = obj;
        // ClearPoint reset POINT2 to the origin, so jumpto equals the captain's local position.
        // Delayer then shifts the map by half of it: a captain at (0.5, −0.2) moves the map by
        // (−0.25, 0.1).
        captainPosition = obj.transform.localPosition;
        //jump to
        jumpto = new Vector3(captainPosition.x - POINT2.transform.localPosition.x, captainPosition.y - POINT2.transform.localPosition.y, 0f);

        //Add the blue ring thingy
        GameObject sh_radius = Instantiate(GameObject.Find("RADIUS")) as GameObject;
        sh_radius.transform.parent = obj.transform;
        sh_radius.transform.localPosition = Vector3.zero + new Vector3(0f, 0f, 11f);
        sh_radius.transform.localScale = new Vector3(awar / 5f, awar / 5f, 1f);
        sh_radius.GetComponent<TweenScale>().from = new Vector3(awar / 6.4f, awar / 6.4f, 1f);
        sh_radius.GetComponent<TweenScale>().to = new Vector3(awar / 6f, awar / 6f, 1f);
        sh_radius.transform.GetChild(0).renderer.material.SetFloat("_Loc", locc);
        sh_radius.renderer.materials[0].SetFloat("_Loc", locc);

        // Add other ships and kraken
        for (int i = 0; i < STATE.instance.SHIPS.size; i++)
        {
            // A ship is drawn when both axis gaps are below awar, and always when its difficulty
            // is above 999.
            if ((Mathf.Abs(Simulation.instance.X - STATE.instance.SHIPS[i].location.x) < awar && Mathf.Abs(Simulation.instance.Y - STATE.instance.SHIPS[i].location.y) < awar) || STATE.instance.SHIPS[i].dificulty > 999)
            {
                float[] cor = { STATE.instance.SHIPS[i].location.x, STATE.instance.SHIPS[i].location.y };
                
                obj = Instantiate(WorldMapTiles[0]) as GameObject;
                obj.transform.parent = POINT2.transform;
                obj.transform.localPosition = new Vector3(cor[0] * 0.00777f - 0.08348244f, -cor[1] * 0.00777f + 0.084683f, -2f);
                obj.transform.localScale = new Vector3(0.085f, 0.085f, 0.05f);
                
                // Sprite 1 is the default. Beyond range the unknown sprite 22 takes over;
                // otherwise crew_name picks a faction sprite.
                obj.GetComponentInChildren<AnimateTiledTexture>()._sprite = 1;

                if (Mathf.Abs(Simulation.instance.X - cor[0]) + Mathf.Abs(Simulation.instance.Y - cor[1]) > range)
                {
                    obj.GetComponent<TweenRotation>().enabled = false;
                    obj.GetComponentInChildren<AnimateTiledTexture>()._sprite = 22;
                } // Enemy Ship Placement!
                else if (STATE.instance.SHIPS[i].crew_name == "Sunland")
                {
                    obj.GetComponentInChildren<AnimateTiledTexture>()._sprite = 6;
                }
                else if (STATE.instance.SHIPS[i].crew_name == "Viking")
                {
                    obj.GetComponentInChildren<AnimateTiledTexture>()._sprite = 7;
                }
                else if (STATE.instance.SHIPS[i].crew_name == "Imperial")
                {
                    obj.GetComponentInChildren<AnimateTiledTexture>()._sprite = 8;
                }
                else if (STATE.instance.SHIPS[i].crew_name == "Colonial")
                {
                    obj.GetComponentInChildren<AnimateTiledTexture>()._sprite = 9;
                }
                else if (STATE.instance.SHIPS[i].crew_name == "Neutral")
                {
                    obj.GetComponentInChildren<AnimateTiledTexture>()._sprite = 10;
                }
                else if (STATE.instance.SHIPS[i].crew_name == "Event")
                {
                    obj.GetComponentInChildren<AnimateTiledTexture>()._sprite = 23;
                }


                string danger = Language.GetTranslation("DANGER");
                // The name packs "x_y_" followed by NGUI-coloured text with crew_name, the
                // translated DANGER word and the difficulty. Hover code recognises these markers
                // by that word or by "Event" and displays the third '_' field, so a crew_name must
                // not contain '_'.
                string fname = ((int)cor[0]) + "_" + ((int)cor[1]) + "_[FF9999]" + STATE.instance.SHIPS[i].crew_name + string.Format("[-]\n[FFFFFF]{0} [-][FF5544]", danger) + STATE.instance.SHIPS[i].dificulty.ToString() + "[-]";
                if (STATE.instance.SHIPS[i].crew_name == "Event")
                {
                    fname = ((int)cor[0]) + "_" + ((int)cor[1]) + "_[FF9999]" + STATE.instance.SHIPS[i].crew_name + "[-]" + "\n[FFFFFF]Something might\nhappen!";
                }
                //KRAKEN
                if (STATE.instance.SHIPS[i].dificulty > 999)
                {
                    // Difficulty above 999 overrides sprite and name: sprite 17, rotating,
                    // labelled as a legendary enemy with fixed danger text.
                    obj.GetComponentInChildren<AnimateTiledTexture>()._sprite = 17;
                    obj.GetComponent<TweenRotation>().enabled = true;
                    float zonesize = 8;
                    string lname = Language.GetTranslation("Legendary Enemy");
                    fname = ((int)cor[0]) + "_" + ((int)cor[1]) + string.Format("_[FF9999]{0}[-]\n[FFFFFF]{1} [-][FF5544]10.000[-]", lname, danger);
                } 
                
                obj.GetComponentInChildren<AnimateTiledTexture>().ApplyOffset();
                obj.GetComponentInChildren<AnimateTiledTexture>().renderer.material.SetFloat("_Loc", locc);
                obj.name = fname;

                MapLocations.Add(obj);
            }
        }
        currentDate = DateTime.Now.ToBinary();
    }
    /// <summary>
    /// Applies a pending jumpto once. It moves POINT2 and the background back by half the offset
    /// together, keeping markers on the background, then clears jumpto.
    /// </summary>
    private void Delayer()
    {
        if (jumpto != Vector3.zero)
        {
            POINT2.transform.localPosition -= jumpto / 2;
            mapbackinstance.transform.localPosition -= jumpto / 2;
            jumpto = Vector3.zero;
        }
    }
    private void UpdateGraph()
    {
    }
    /// <summary>
    /// Frame counter that limits hover checks in UpdateWorldMapLogic to every third frame.
    /// </summary>
    private float del2;
    /// <summary>
    /// Runs every frame. While Engine.Opens() is positive nothing else runs and the click timer is
    /// cleared. Unpaused play removes travel dots and handles crew hovering and orders. Paused play
    /// handles the open menu: pirate hovering when no menu is open, and the world map only while
    /// SAILING is not positive.
    /// </summary>
    void Update()
    {
        if (Engine.instance.Opens() > 0)
        {
            pressed = 0;
            return;
        }

        if (!Simulation.instance.pause)
        {
            for (int i = 0; i < objs.Count; i++)
            {
                Destroy(objs[i]);
            }
            objs.Clear();
            UpdateSelectPirate();
        }
        else
        {
            if (menu == string.Empty)
            {   
                // The character sheet is redrawn each paused frame while it is enabled.
                if (Engine.instance.CharSheet.enabled) { Engine.instance.CharSheet.DrawUpdate(); }
                UpdateSelectPirate();
            }
            if ("PIRATE CREW" == menu) { UpdateCrewMenu(); }
            if (menu == "WORLD MAP" && Simulation.instance.SAILING <= 0)
            {
                UpdateWorldMapLogic();
            }
        }
    }
    public void UpdateCrewMenu()
    {
        return;
    }
    /// <summary>
    /// Handles crew hovering and commands in the scene. A crew member counts as hovered when its
    /// prefab is within 0.6 of the mouse on both x and y. Team 0 members in GROUP 10 that are not
    /// already selected gain _Hit highlight alpha by 0.05 per frame, up to 0.4, while hovered. All
    /// other team 0 members lose 0.05 per frame down to 0. Clicks then issue actions for the
    /// selected pirate or move orders for the selected groups.
    /// </summary>
    public void UpdateSelectPirate()
    {
        bool mouseover = false;
        float radiusX = .6f;
        for (int i = 0; i < Engine.instance.OurShipDATA.Crew.size; i++)
        {
            if (Engine.instance.OurShipDATA.Crew[i] != null && Engine.instance.OurShipDATA.Crew[i].prefab != null)
            {
                if (Mathf.Abs(Engine.instance.OurShipDATA.Crew[i].prefab.transform.position.x - Engine.instance.mouseposition.x) < radiusX)
                {
                    if (Mathf.Abs(Engine.instance.OurShipDATA.Crew[i].prefab.transform.position.y - Engine.instance.mouseposition.y) < radiusX)
                    {
                        mouseover = true;
                    }
                }
                if (Engine.instance.OurShipDATA.Crew[i].STATS.TEAM == 0)
                {
                    Color col2 = Engine.instance.OurShipDATA.Crew[i].SPRITE_SLICE.renderer.material.GetColor("_Hit");
                    // The GROUP 10 member being hovered. While paused, CharOverlay2 is drawn at
                    // offset (4, -0.5) from the mouse, with a life bar of life fraction × 2.5 and
                    // the name. Its Morale label is given the life value.
                    if (Engine.instance.OurShipDATA.Crew[i].STATS.GROUP == 10 && Engine.instance.selected_pirate != i)
                    {
                        if (Mathf.Abs(Engine.instance.OurShipDATA.Crew[i].prefab.transform.position.x - Engine.instance.mouseposition.x) < radiusX)
                        {
                            if (Mathf.Abs(Engine.instance.OurShipDATA.Crew[i].prefab.transform.position.y - Engine.instance.mouseposition.y) < radiusX)
                            {
                                Debug.Log("We have captain");
                                if (Simulation.instance.pause)
                                {
                                    Debug.Log("Should draw char overlay");
                                    Engine.instance.CharOverlay2.enabled = true;
                                    Engine.instance.CharOverlay2.transform.position = new Vector3(Engine.instance.mouseposition.x, Engine.instance.mouseposition.y, -190f) + new Vector3(4.0f, -0.5f, 0f);
                                    Overlay fome = (Overlay)Engine.instance.CharOverlay2.GetComponent<Overlay>() as Overlay;
                                    fome.Life.transform.localScale = new Vector3((Engine.instance.OurShipDATA.Crew[i].STATS.LIFE / Engine.instance.OurShipDATA.Crew[i].STATS.LIFE_MAX) * 2.5f, fome.Life.transform.localScale.y, fome.Life.transform.localScale.z);
                                    fome.Nimi.text = Engine.instance.OurShipDATA.Crew[i].name;
                                    fome.Morale.GetComponent<UILabel>().text = ((int)Engine.instance.OurShipDATA.Crew[i].STATS.LIFE).ToString();
                                    Engine.instance.CharOverlay2.DrawUpdate();
                                }
                                // Holding the right button while hovering opens the full character
                                // sheet and makes this member the selected pirate, but only while
                                // selected_pi is -1.
                                if (Input.GetMouseButton(1) && selected_pi == -1)
                                {
                                    Debug.Log("CharSheet tween activated");
                                    Engine.instance.CharSheet.GetComponent<TweenPosition>().enabled = true;
                                    Engine.instance.CharSheet.GetComponent<TweenPosition>().Play(true);
                                    Engine.instance.selected_pirate = i;
                                    Engine.instance.OurShipDATA.ShowFullCharCard(i);
                                }
                                col2.a += 0.05f;
                                if (col2.a > 0.4f) { col2.a = 0.4f; }

                                Engine.instance.OurShipDATA.Crew[i].SPRITE_SLICE.renderer.material.SetColor("_Hit", col2);
                                // continue skips the fade below, so a hovered member only
                                // brightens.
                                continue;
                            }
                        }
                    }
                    col2.a -= 0.05f;
                    if (col2.a < 0f) { col2.a = 0.0f; }
                    Engine.instance.OurShipDATA.Crew[i].SPRITE_SLICE.renderer.material.SetColor("_Hit", col2);
                }
            }
        }
        // With nobody hovered, the overlay is parked at (1000, 1000, 1000) and redrawn.
        if (!mouseover)
        {
            Engine.instance.CharOverlay2.transform.position = new Vector3(1000f, 1000f, 1000f);
            Engine.instance.CharOverlay2.DrawUpdate();
        }
        if (!IslandGenerator.instance.menu && Engine.instance.selected_pirate != -1)
        {
            // && binds tighter than ||, so this means: either button released while unpaused with
            // no release recorded yet. pressed then holds the release time.
            if (Input.GetMouseButtonUp(0) && !Simulation.instance.pause && (pressed == 0) || Input.GetMouseButtonUp(1) && !Simulation.instance.pause && (pressed == 0))
            {
                pressed = Time.time;
            }
            // A left click outside the world map layer runs PirataAction for the selected pirate,
            // but only when the radial overlay is parked, within 10 units of its park point. The
            // overlay is parked again and the timer cleared afterwards. A click on the world map
            // layer only clears the timer.
            if (Input.GetMouseButtonDown(0) && !Simulation.instance.pause)
            {
                if (Engine.instance.collidedobject.layer != LayerMask.NameToLayer("worldmap") && Engine.instance.selected_pirate != -1)
                {
                    if (Vector3.Distance(Engine.instance.RadialOverlay.transform.position, new Vector3(10000f, 10000f, 10000f)) < 10f)
                    {
                        PirataAction(Engine.instance.OurShipDATA.Crew[Engine.instance.selected_pirate], Engine.instance.selected_pirate, Engine.instance.mouseposition);
                    }
                    Engine.instance.RadialOverlay.transform.position = new Vector3(10000f, 10000f, 10000f);
                    pressed = 0;
                }
                else
                {
                    pressed = 0;
                }
            }
            else if (Input.GetMouseButtonDown(1) && !Simulation.instance.pause && (delayright < Time.time) && (SelectedGroups.Count > 0) && Engine.instance.PlayerInputEnabled)
            {
                if (Vector3.Distance(Engine.instance.RadialOverlay.transform.position, new Vector3(10000, 10000, 10000)) < 1.0f)
                {
                    if (Engine.instance.collidedobject.layer != LayerMask.NameToLayer("worldmap"))
                    {
                        delayright = Time.time + 1f;
                        Debug.Log("Moving");
                        Engine.instance.RadialOverlay.GetComponent<RadialController>().grappled = false;
                        Engine.instance.OtherEffect(Engine.instance.mouseposition + new Vector3(0f, 0, -17f), 18);
                        Engine.instance.RadialOverlay.GetComponent<RadialController>().COMMAND_GRAPPLE(Engine.instance.mouseposition, -1);
                        Engine.instance.RadialOverlay.GetComponent<RadialController>().COMMAND_MOVE(Engine.instance.mouseposition);
                        Engine.instance.RadialOverlay.GetComponent<RadialController>().grappled = false;
                    }
                    pressed = 0;
                }
                else
                {
                    Engine.instance.RadialOverlay.transform.position = new Vector3(10000f, 10000f, 10000f);
                    pressed = 0;
                }
            }
            else if (Input.GetMouseButtonDown(1) && !Simulation.instance.pause && (delayright < Time.time) && (SelectedGroups.Count == 0))
            {
                Simulation.instance.AddAccuire(Language.GetTranslation("You don't have any pirate group selected!"));
            }
        }
        else
        {
            // With an island menu open or no pirate selected, the radial overlay is parked and the
            // timer cleared every frame.
            Engine.instance.RadialOverlay.transform.position = new Vector3(10000f, 10000f, 10000f);
            pressed = 0;
        }
    }

    /// <summary>
    /// delayright is the Time.time before which right-click move orders are ignored. pressed is the
    /// Time.time of the last button release and is cleared to 0 after each action.
    /// </summary>
    internal float delayright, pressed = 0f;
    /// <summary>
    /// Time.time before which another order for a non-captain pirate is ignored.
    /// </summary>
    private float pirateactiondelay = 0f;
    /// <summary>
    /// Opens the ship item editor. It closes tactical HP and moves the hit zone to z -100, which
    /// ClearMenu sets back to 29. It also turns off the main panel collider, returns the ship's
    /// parent to the origin with no rotation, and lists the hull category.
    /// </summary>
    public void ShipSystem()
    {
        Simulation.instance.CloseTacticalHP();
        Engine.instance.HITZONE.transform.position = new Vector3(Engine.instance.HITZONE.transform.position.x, Engine.instance.HITZONE.transform.position.y, -100f);
        MAIN_PANEL.collider.enabled = false;
        Engine.instance.OurShipDATA.parent.transform.position = Vector3.zero;
        Engine.instance.OurShipDATA.parent.transform.localPosition = Vector3.zero;
        Engine.instance.OurShipDATA.parent.transform.eulerAngles = Vector3.zero;
        STATE.instance.SHIPITEMS_category = "hull";
        DisplayCategory();
    }

    /// <summary>
    /// Rebuilds the item buttons for STATE.SHIPITEMS_category under SHIPITEMPOINTER, after
    /// destroying the previous ones. For hull, decor, food and special, a single message is shown
    /// instead while the ship is not docked. The same happens while both ships still have hp above
    /// zero outside the arena.
    /// </summary>
    internal void DisplayCategory()
    {
        int count_x = 0;
        int count_y = 0;

        for (int i = 0; i < STATE.instance.ShipItemsList.Count; i++)
        {
            Destroy(STATE.instance.ShipItemsList[i]);
        }
        STATE.instance.ShipItemsList.Clear();

        //YOU CANT DISPLAY HULLS AND FOOD IF :
        if (STATE.instance.SHIPITEMS_category == "hull" || STATE.instance.SHIPITEMS_category == "decor" || STATE.instance.SHIPITEMS_category == "food" || STATE.instance.SHIPITEMS_category == "special")
        {
            //YOU SHOULD WAIT UNTIL YOUR SHIP IS LOADED AND RELOCATED.
            if (!IslandGenerator.instance.HasIsland)
            {
                // The message item has its collider, mesh and sprite turned off, so only its label
                // shows and it cannot be clicked.
                GameObject item = Instantiate(STATE.instance.SHIPITEM_PREFAB) as GameObject;
                item.transform.parent = STATE.instance.SHIPITEMPOINTER.transform;
                item.transform.localPosition = new Vector3(12 / 2f, (float)(-count_y * 2f), 0f);
                item.transform.localScale = new Vector3(14.28571f, 14.28571f, 14.28571f);
                item.name = "block";
                item.GetComponentInChildren<BoxCollider>().enabled = false;
                item.GetComponentInChildren<MeshRenderer>().enabled = false;
                item.GetComponentInChildren<UISprite>().enabled = false;
                item.GetComponentInChildren<UILabel>().text = "Dock your ship!";

                STATE.instance.ShipItemsList.Add(item);
                return;
            }
            //AND YOU CANNOT USE SHIP UI IF ANYTHING IS ALIVE FROM  SHIPS
            if (Engine.instance.OurShipDATA.enhp > 0 && Engine.instance.OurShipDATA.ourhp > 0 && STATE.instance.HOST_ADRESS != "arena")
            {
                GameObject item = Instantiate(STATE.instance.SHIPITEM_PREFAB) as GameObject;
                item.transform.parent = STATE.instance.SHIPITEMPOINTER.transform;
                item.transform.localPosition = new Vector3(12 / 2f, (float)(-count_y * 2f), 0f);
                item.transform.localScale = new Vector3(14.28571f, 14.28571f, 14.28571f);
                item.name = "block";
                item.GetComponentInChildren<BoxCollider>().enabled = false;
                item.GetComponentInChildren<MeshRenderer>().enabled = false;
                item.GetComponentInChildren<UISprite>().enabled = false;
                item.GetComponentInChildren<UILabel>().text = "There are hostiles around!";

                STATE.instance.ShipItemsList.Add(item);
                return;
            }
        }


        //MATCH CATEGORY WITH CURRENT ITEMS
        for (int i = 0; i < Engine.instance.OurShipDATA.ITEMS.size; i++)
        {
            // Only items of category "tiles" whose tile definition matches the current category
            // are listed, four per row, 2 units apart. Each is named, and its sprite chosen, by
            // tile index and labelled with its amount.
            if (Engine.instance.OurShipDATA.ITEMS[i].category == "tiles")
            {
                if (Engine.instance.Tiles[Engine.instance.OurShipDATA.ITEMS[i].index].CATEGORY == STATE.instance.SHIPITEMS_category)
                {
                    GameObject item = Instantiate(STATE.instance.SHIPITEM_PREFAB) as GameObject;
                    item.transform.parent = STATE.instance.SHIPITEMPOINTER.transform;
                    item.transform.localPosition = new Vector3(count_x * 2f, (float)(-count_y * 2f), 0f);
                    item.transform.localScale = new Vector3(14.28571f, 14.28571f, 14.28571f);
                    item.name = Engine.instance.OurShipDATA.ITEMS[i].index.ToString();
                    
                    //NGUI SENDER MESSAGE
                    UIButtonMessage[] m = item.GetComponentsInChildren<UIButtonMessage>();
                    for (int j = 0; j < m.Length; j++)
                    {
                        // Item clicks go to Engine, which reads the tile index from the object
                        // name.
                        m[j].target = Engine.instance.gameObject;
                    }

                    item.GetComponentInChildren<AnimateTiledTexture>()._sprite = Engine.instance.OurShipDATA.ITEMS[i].index;
                    item.GetComponentInChildren<AnimateTiledTexture>().ApplyOffset();


                    item.GetComponentInChildren<UILabel>().text = Engine.instance.OurShipDATA.ITEMS[i].amount.ToString();
                    STATE.instance.ShipItemsList.Add(item);
                    count_x++;
                    if (count_x > 3)
                    {
                        count_x = 0;
                        count_y++;
                    }
                }
            }
        }
    }

    /// <summary>
    /// Issues a left-click order for the selected pirate at pos. Nothing happens when nothing is
    /// selected, the index is out of range, input is off, pos.y is outside (-7, 15), a non-captain
    /// is still within the 0.3 s throttle, or story text or the fader is active. An enemy near the
    /// mouse becomes the target. Otherwise the click either moves the pirate within its current
    /// location or starts a grapple to another one.
    /// </summary>
    public void PirataAction(Pirate pi, int index, Vector3 pos)
    {
        if (Engine.instance.selected_pirate == -1)
        {
            return;
        }

        if (Engine.instance.selected_pirate >= Engine.instance.OurShipDATA.Crew.size)
        {
            return;
        }

        if (!Engine.instance.PlayerInputEnabled)
        {
            return;
        }

        Vector3 OriginalPos = pos;
        
        if (pos.y <= -7f || pos.y >= 15f) { return; }
        
        if(Engine.instance.OurShipDATA.Captain != pi)
        {
            // Only non-captain pirates are throttled; the captain can be ordered on every click.
            if (pirateactiondelay > Time.time) { return; }
            pirateactiondelay = Time.time + 0.3f;
        }

        if ((STATE.instance.story.writing || STATE.instance.FaderTweener.enabled || STATE.instance.FaderTweener.alpha != 0f))
        {
            // While story text or the fader is active, the radial overlay is parked and the click
            // is dropped.
            Engine.instance.RadialOverlay.transform.position = new Vector3(10000f, 10000f, 10000f);
            return;
        }

        // Enemies are other members on team 2, or team 1 members whose template is an animal,
        // within 0.6 on x and 0.9 on y of the mouse.
        for (int i = 0; i < Engine.instance.OurShipDATA.Crew.size; i++)
        {
            if(i != index && (Engine.instance.OurShipDATA.Crew[i].STATS.TEAM == 2 || (Engine.instance.OurShipDATA.Crew[i].STATS.TEAM == 1 && Engine.instance.Pirates[Engine.instance.OurShipDATA.Crew[i].prefab_index].animal)))
            {
                if (Mathf.Abs(Engine.instance.OurShipDATA.Crew[i].prefab.transform.position.x - Engine.instance.mouseposition.x) < .6f)
                {
                    if (Mathf.Abs(Engine.instance.OurShipDATA.Crew[i].prefab.transform.position.y - Engine.instance.mouseposition.y) < .90f)
                    {
                        Debug.Log("Enemy in range!");
                        Engine.instance.OtherEffect(OriginalPos + new Vector3(0f, 0, -3f), 16);
                        // A new target clears the pirate's path and simulation target and blocks
                        // the simulation for 2 s. If the target is in another location and the
                        // pirate is not in Other, a grapple starts: from the player ship to land,
                        // or from an island or enemy ship back to the player ship. Clicking the
                        // current target again only replays the effect.
                        if (pi.STATS.TARGET != Engine.instance.OurShipDATA.Crew[i])
                        {
                            Debug.Log("TARGET SELECTED!");
                            pi.SimulationTarget = null;
                            pi.blocksimulation = Time.time + 2;
                            pi.pathdelay = 0f;
                            pi.path = null;
                            pi.STATS.TARGET = Engine.instance.OurShipDATA.Crew[i];
                            Engine.instance.OurShipDATA.Crew[i].SPRITE_SLICE.gameObject.GetComponent<TweenScale>().Reset();
                            Engine.instance.OurShipDATA.Crew[i].SPRITE_SLICE.gameObject.GetComponent<TweenScale>().Play(true);

                            if (pi.CurrentLocation != pi.STATS.TARGET.CurrentLocation && pi.CurrentLocation != Engine.Locations.Other)
                            {
                                if (pi.CurrentLocation == Engine.Locations.PlayerShip)
                                {
                                    Engine.instance.OurShipDATA.GrappleToLand(Engine.instance.selected_pirate);
                                }
                                else if (pi.CurrentLocation == Engine.Locations.Island || pi.CurrentLocation == Engine.Locations.EnemyShip)
                                {
                                    Engine.instance.OurShipDATA.GrappleToPlayerShip(Engine.instance.selected_pirate);
                                }
                            }
                        }
                        Destroy(ActivePauseText);
                        return;
                    }
                }

            }
        }
        // Past here no enemy was clicked, and the pirate's attacks are held off for 5 s.
        Engine.instance.OurShipDATA.Crew[Engine.instance.selected_pirate].dontattack = Time.time + 5f;

        RaycastHit hit; hit = new RaycastHit();

        // Casts straight down (−y) from the click onto the Block, VillageBlock and destroyed
        // layers to find ground. Without a hit the order is dropped.
        int mask = LayerMaskHelper.OnlyIncluding(
            LayerMask.NameToLayer("Block"),
            LayerMask.NameToLayer("VillageBlock"),
            LayerMask.NameToLayer("destroyed"));
        if(Physics.Raycast(pos + new Vector3(0f, 0f, 0f), -Vector3.up, out hit, Mathf.Infinity, mask))
        {
            pos = hit.point;
        } else
        {
            Debug.Log("Captain movement - no collider under clicked position");
            return;
        }
        
        Engine.Locations pirateLocation = pi.CurrentLocation;
        // The location is sampled 100 units above the original click point.
        Engine.Locations clickLocation = Engine.GetLocationAt(OriginalPos + new Vector3(0f, 100f, 0f));
        if (pirateLocation != clickLocation)
        {
            // A different location goes through BeginGrapple, and effect 15 plays only when it
            // accepts.
            bool didGrapple = BeginGrapple(pi, pirateLocation, clickLocation);
            if (didGrapple)
            {
                Engine.instance.OtherEffect(OriginalPos + new Vector3(0f, 0, -3f), 15);
            }
            return;
        }

        if (hit.collider != null)
        {
            // Tries up to ten nearby points for a walkable A* node. i = 0 to 5 moves the target up
            // by i / 4 (0 to 1.25), and i = 6 to 9 moves it down by (i − 5) / 4 (0.25 to 1); i = 7
            // gives −0.5. The first walkable point wins, and none is accepted while the pirate is
            // taking damage.
            for(int i = 0; i < 10; i++)
            {
                int my_offset = i;
                if(i > 5) { my_offset = -(i - 5); }
                if (AstarPath.active.GetNearest(pos + new Vector3(0f, my_offset / 4f, 0f)).node.walkable && !pi.STATS.TakingDamage)
                {
                    Debug.Log("PirataAction 11");
                    Engine.instance.OtherEffect(OriginalPos + new Vector3(0f, 0, -3f), 15);
                    Engine.instance.OurShipDATA.Crew[Engine.instance.selected_pirate].SimulationTarget = null;
                    pi.blocksimulation = Time.time + 2;
                    pi.block_randompath = true;
                    pi.path = null;
                    pi.STATS.TARGET = null;
                    // GOTO receives the shifted point. Random pathing and the simulation are
                    // blocked so the order is not overridden right away.
                    pi.GOTO(pos + new Vector3(0, my_offset / 4f, 0));

                    // A trail-end effect at the mouse, tinted blue while keeping each trail's own
                    // alpha, marks the destination.
                    GameObject flo = Instantiate(ActionTrailEnd) as GameObject;
                    flo.transform.position = Engine.instance.mouseposition - new Vector3(0f, 0f, 30f);
                    TrailEnd comp = flo.GetComponent<TrailEnd>();
                    comp.Trail1.material.SetColor("_TintColor", new Color(0f, 0f, 1f, comp.Trail1.material.GetColor("_TintColor").a));
                    comp.Trail2.material.SetColor("_TintColor", new Color(0f, 0f, 1f, comp.Trail2.material.GetColor("_TintColor").a));
                    Destroy(ActivePauseText);

                    Debug.Log("Moving captain within a location");
                    return;
                }
            }
        }
        Destroy(ActivePauseText);
    }

    /// <summary>
    /// Sends the pirate to the outside edge of its current location and records where to shoot the
    /// grapple and which location to reach. It returns false for the same location, for
    /// player-to-enemy-ship boarding while the hook block time runs or after that ship is plundered
    /// or sunk, and when any edge lookup returns Vector3.zero, which counts as unknown. Otherwise
    /// it returns true, including when CanTravelTo refuses and no pirate state changes.
    /// </summary>
    public bool BeginGrapple(Pirate pi, Engine.Locations startLocation, Engine.Locations targetLocation)
    {
        if (startLocation == targetLocation)
            return false;

        Vector3 startEdge = Engine.instance.GetLocationEdgePosition(startLocation, false);
        Vector3 startOutsideEdge = Engine.instance.GetLocationEdgePosition(startLocation, true);

        Vector3 targetEdge = Engine.instance.GetLocationEdgePosition(targetLocation, false);
        Vector3 targetOutsideEdge = Engine.instance.GetLocationEdgePosition(targetLocation, true);

        if(startLocation == Engine.Locations.PlayerShip && targetLocation == Engine.Locations.EnemyShip)
        {
            if (ShipLibrary.instance.GrappleHookBlockTimeEnd > Time.time)
            {
                Simulation.instance.AddAccuire(Language.GetTranslation("You are not in boarding range yet!"));
                return false;
            }
            if (ShipLibrary.instance.EnemyShipPlunderedOrSunk)
            {
                Simulation.instance.AddAccuire(Language.GetTranslation("Grappling there is a bad idea!"));
                return false;
            }
        }

        if (startEdge == Vector3.zero || startOutsideEdge == Vector3.zero || targetEdge == Vector3.zero || targetOutsideEdge == Vector3.zero)
        {
            Debug.Log("Could not determine edges of grapple locations");
            return false;
        }

        if (Engine.instance.OurShipDATA.CanTravelTo(pi.prefab.transform.position, startOutsideEdge))
        {
            // The grapple window lasts 60 s, the path delay 6 s and the simulation block 2 s from
            // now.
            pi.idleanimationtimer = Time.time + 1;
            pi.GOTO(startOutsideEdge);
            pi.goingto = startOutsideEdge;
            pi.GRAPPLESHOOTLOCATION = startEdge;
            pi.GrappleTargetLocation = targetLocation;
            pi.GrappleToIsland = Time.time + 60f;
            pi.pathdelay = Time.time + 6;
            pi.blocksimulation = Time.time + 2;
        }
        return true;
    }

    /// <summary>
    /// Re-creates the travel point at the first SAIL_PATH entry. It does nothing with an empty
    /// route, or with SAIL_x and SAIL_y both 0, which means no destination.
    /// </summary>
    private void ResetTrail()
    {
        if (Simulation.instance.SAIL_PATH.Count <= 0 || (Simulation.instance.SAIL_x == 0 && Simulation.instance.SAIL_y == 0))
            return;

        if (insTravelPoint != null)
        {
            Destroy(insTravelPoint.gameObject);
        }
        insTravelPoint = (Instantiate(TravelPoint.gameObject) as GameObject).GetComponent<TrailRenderer>();
        string[] cor = Simulation.instance.SAIL_PATH[0].Split('_');
        // The position is set before parenting, and assigning a parent keeps the world position,
        // so the grid transform is used as a world position here.
        insTravelPoint.transform.position = new Vector3(float.Parse(cor[0]) * 0.00777f - 0.08348244f, -float.Parse(cor[1]) * 0.00777f + 0.084683f, -1.99f);
        insTravelPoint.transform.parent = POINT2.transform;
    }
    /// <summary>
    /// Builds an L-shaped route in grid steps of 16: first along x on the start row, then along y
    /// on the target column, starting point included. Step counts are truncated. From (32, 48) to
    /// (80, 16) it gives (32,48), (48,48), (64,48), (80,48), (80,32), (80,16).
    /// </summary>
    private List<Vector3> PathResult(Vector3 s, Vector3 f)
    {
        s /= 16;
        f /= 16;
        List<Vector3> p = new List<Vector3>();
        p.Add(new Vector3(s.x * 16, s.y * 16, 0f));
        for (int h = 1; h < (int)System.Math.Abs(f.x - s.x) + 1; h++)
        {
            if (s.x > f.x)
            {
                p.Add(new Vector3((s.x - h) * 16, s.y * 16, 0f));
            }
            else
            {
                p.Add(new Vector3((s.x + h) * 16, s.y * 16, 0f));
            }
        }
        for (int z = 1; z < (int)System.Math.Abs(f.y - s.y) + 1; z++)
        {
            if (s.y > f.y)
            {
                p.Add(new Vector3(f.x * 16, (s.y - z) * 16, 0f));
            }
            else
            {
                p.Add(new Vector3(f.x * 16, (s.y + z) * 16, 0f));
            }
        }
        return p;
    }
    /// <summary>
    /// Turns route points into SAIL_PATH names by matching truncated coordinates, first against sea
    /// points and then against map markers; a point matching neither is left out. The last name
    /// becomes SAIL_x and SAIL_y. It restarts the travel point sweep and opens the SAIL radial menu
    /// when the same target is chosen twice within 0.3 s.
    /// </summary>
    public void OnPathComplete(List<Vector3> p)
    {
        Simulation.instance.SAIL_PATH.Clear();
        for (int a = 0; a < p.Count; a++)
        {
            bool islandfound = false;
            Vector3 loco = p[a];
            for (int j = 0; j < MapLocationsPoints.Count; j++)
            {
                string[] cors = MapLocationsPoints[j].name.Split('_');
                if (int.Parse(cors[0]) == (int)loco.x && int.Parse(cors[1]) == (int)loco.y)
                {
                    islandfound = true;
                    Simulation.instance.SAIL_PATH.Add(MapLocationsPoints[j].name);
                    break;
                }
            }
            if (!islandfound)
            {
                for (int j = 0; j < MapLocations.Count; j++)
                {
                    string[] cors = MapLocations[j].name.Split('_');
                    if (int.Parse(cors[0]) == (int)loco.x && int.Parse(cors[1]) == (int)loco.y)
                    {
                        Simulation.instance.SAIL_PATH.Add(MapLocations[j].name);
                        break;
                    }
                }
            }
        }
        string[] cor = Simulation.instance.SAIL_PATH[Simulation.instance.SAIL_PATH.Count - 1].Split('_');
        int _test = int.Parse(cor[0]);
        int _test2 = int.Parse(cor[1]);
        // A different destination resets the double-click stamp, so only a repeated click on the
        // same target can open the menu.
        if (Simulation.instance.SAIL_x != _test || Simulation.instance.SAIL_y != _test2)
        {
            doubleclick = 0;
        }
        Simulation.instance.SAIL_x = _test;
        Simulation.instance.SAIL_y = _test2;

        ResetTrail();
        currentWaypoint = 100;
        forward = false;
        Debug.Log("LOCATION SELECTED -> Double Click Treshold:" + Mathf.Abs((float)(doubleclick - DateTime.Now.ToBinary())));
        // DateTime.ToBinary values of the same kind differ by elapsed 100 ns ticks, so 3000000 is
        // 0.3 seconds.
        if (Mathf.Abs((float)(doubleclick - DateTime.Now.ToBinary())) < 3000000)
        {
            RadialController.instance.OPEN(GameObject.Find("MAP.SAIL").transform.FindChild("SideMenu").FindChild("SAIL"));
        }
        else
        {
            doubleclick = DateTime.Now.ToBinary();
        }

    }
    //WORLD MAP ACTION!
    long doubleclick = 0;
    float delayer2 = 0f;
    float pathdelay = 0f;

    /// <summary>
    /// Runs on paused frames while the world map is open and not sailing. It applies the pending
    /// jump and animates the route with its fading dots. It turns left clicks on the hovered marker
    /// into routes, keeps the destination marker in step, pans the map on drag, and every third
    /// frame updates the hover overlay and map_id.
    /// </summary>
    public void UpdateWorldMapLogic()
    {
        Delayer();

        bool sheip = false;

        if (insTravelPoint != null && Simulation.instance.SAIL_PATH.Count > 0)
        {
            if (Simulation.instance.SAIL_x == Simulation.instance.X && Simulation.instance.SAIL_y == Simulation.instance.Y)
            {
                // sheip becomes true once the ship already stands on the destination.
                sheip = true;
            }
            // && binds tighter than ||. The sail panel shows with a viable ship design when the
            // ship is not at the target and either a route exists, the ship is not sailing, a
            // captain exists and SIM_LOGIC reports no enemy for him, or the ship is at an island.
            if ((!sheip && Simulation.instance.SAIL_PATH.Count > 0 && Simulation.instance.SAILING == 0 && Engine.instance.OurShipDATA.Captain != null && !Engine.instance.OurShipDATA.SIM_LOGIC.AnyEnemy(Engine.instance.OurShipDATA.Captain)) && Engine.instance.ViableShipDesign() || (IslandGenerator.instance.HasIsland && !sheip)&& Engine.instance.ViableShipDesign())
            {
                // A pending ship encounter is cancelled once sailing becomes possible.
                if (ShipLibrary.instance.SHIP_ENCOUNTER_ID >= 0)
                {
                    Simulation.instance.ClearSailingEncounter();
                    ShipLibrary.instance.SHIP_ENCOUNTER_ID = -1;
                }

                TweenPosition t = GameObject.Find("MAP.SAIL").GetComponent<TweenPosition>() as TweenPosition;
                t.Play(true);
                string dist = Language.GetTranslation("DISTANCE");
                // The distance shown is the number of route points.
                GameObject.Find("MAP.SAIL").transform.FindChild("DISTANCE").GetComponent<UILabel>().text = string.Format("{0} [FFFF55]", dist) + Simulation.instance.SAIL_PATH.Count;

                delayer2 = Time.time + 0.05f;

                // currentWaypoint sweeps back and forth: from 100 it counts down to 0, then up to
                // 98, then down again. The travel point sits at currentWaypoint / 100 of the way
                // from the destination (0) to the captain (1).
                if (currentWaypoint < 100 && forward)
                {
                    if (currentWaypoint >= 98)
                    {
                        forward = false;
                    }
                    else
                    {
                        currentWaypoint += 1;
                        forward = true;
                    }
                }
                else if (currentWaypoint <= 0)
                {
                    forward = true;
                }
                else
                {
                    currentWaypoint -= 1;
                    forward = false;
                }

                // ResetTrail re-creates the travel point every frame before the Lerp places it.
                ResetTrail();
                if (insTravelPoint != null && captain != null && instanceDestination != null)
                {
                    insTravelPoint.transform.position = Vector3.Lerp(instanceDestination.transform.position, captain.transform.position, (float)currentWaypoint / 100);
                }
            }
            else
            {
                TweenPosition t = GameObject.Find("MAP.SAIL").GetComponent<TweenPosition>() as TweenPosition;
                t.Play(false);
            }
            // Spawns a travel dot every 300000 ticks (30 ms) at the travel point, named with its
            // spawn tick.
            if (delayer_ins + 300000 < DateTime.Now.ToBinary())
            {
                delayer_ins = DateTime.Now.ToBinary();
                GameObject flo = Instantiate(TravelDot, insTravelPoint.transform.position + new Vector3(0f, 0f, -.9f), Quaternion.identity) as GameObject;
                flo.name = delayer_ins.ToString();
                objs.Add(flo);
            }
            for (int i = 0; i < objs.Count; i++)
            {
                // Each dot's _Alpa moves 6 % of the way to 0 per frame, and the dot is destroyed
                // 30000000 ticks (3 s) after it spawned.
                objs[i].renderer.material.SetFloat("_Alpa", Mathf.Lerp(objs[i].renderer.material.GetFloat("_Alpa"), 0f, 0.06f));
                if (long.Parse(objs[i].name) + 30000000 < DateTime.Now.ToBinary())
                {
                    Destroy(objs[i]);
                    objs.RemoveAt(i);
                }
            }
        }

        // Map clicks are ignored while the SAIL button is the selected UI object, or while a
        // notification is showing.
        if (Engine.instance.UICAMERA.selectedObject2() == null || (Engine.instance.UICAMERA.selectedObject2() != null && Engine.instance.UICAMERA.selectedObject2().name != "SAIL" && !NotificationSystem.instance.IsShowingMessage))
        {
            #region Setting Sail and generating path stuff
            // A left click on a hovered marker (map_id ≥ 0) counts when there is no destination
            // yet, when not sailing, or when IslandGenerator.index is not 0.
            if (Input.GetMouseButtonDown(0) && map_id >= 0 && Simulation.instance.SAIL_x <= 0 && Simulation.instance.SAIL_y <= 0 || (Input.GetMouseButtonDown(0) && map_id >= 0 && Simulation.instance.SAILING == 0) || (Input.GetMouseButtonDown(0) && map_id >= 0 && IslandGenerator.instance.index != 0))
            {
                // Ship and event markers use the coordinates stored when they were hovered.
                if (map_id > 10000)
                {
                    string[] cor = { enc_x.ToString(), enc_y.ToString() };
                    Simulation.instance.SAIL_x = float.Parse(cor[0]);
                    Simulation.instance.SAIL_y = float.Parse(cor[1]);
                    TravelPoint.time = 0f;
                    Seeker s = GetComponent<Seeker>() as Seeker;
                    Vector3 pos = new Vector3(Simulation.instance.X, Simulation.instance.Y, 0f);
                    Vector3 tar = new Vector3(Simulation.instance.SAIL_x, Simulation.instance.SAIL_y, 0f);
                    OnPathComplete(PathResult(pos, tar));
                }
                else if (Engine.instance.UseXmlSaves)
                {
                    // In XML saves map_id indexes MapLocations and the coordinates come from the
                    // marker's name. Clicking the ship's own position does nothing.
                    string[] t = MapLocations[map_id].name.Split('_');
                    int x1 = int.Parse(t[0]);
                    int y1 = int.Parse(t[1]);
                    IslandData island = IslandGenerator.instance.GetIsland(x1, y1);

                    if (float.Parse(x1.ToString()) != Simulation.instance.X || float.Parse(y1.ToString()) != Simulation.instance.Y)
                    {
                        Simulation.instance.SAIL_x = (float)x1;
                        Simulation.instance.SAIL_y = (float)y1;
                        TravelPoint.time = 0f;

                        //Also sets path for ship travel when it is not already following a path or if it has reached it's destination.
                        Seeker s = GetComponent<Seeker>() as Seeker;
                        Vector3 pos = new Vector3(Simulation.instance.X, Simulation.instance.Y, 0f);
                        Vector3 tar = new Vector3(Simulation.instance.SAIL_x, Simulation.instance.SAIL_y, 0f);
                        //GENERATE PATH HERE.
                        OnPathComplete(PathResult(pos, tar));
                    }
                }
                else
                {
                    // In raw saves map_id is also the RawIslandData row, whose field [1] holds
                    // "x_y".
                    string[] cor = IslandGenerator.instance.RawIslandData[map_id][1].Split('_');
                    if (float.Parse(cor[0]) != Simulation.instance.X || float.Parse(cor[1]) != Simulation.instance.Y)
                    {
                        Simulation.instance.SAIL_x = float.Parse(cor[0]);
                        Simulation.instance.SAIL_y = float.Parse(cor[1]);
                        TravelPoint.time = 0f;

                        //Also sets path for ship travel when it is not already following a path or if it has reached it's destination.
                        Seeker s = GetComponent<Seeker>() as Seeker;
                        Vector3 pos = new Vector3(Simulation.instance.X, Simulation.instance.Y, 0f);
                        Vector3 tar = new Vector3(Simulation.instance.SAIL_x, Simulation.instance.SAIL_y, 0f);
                        //GENERATE PATH HERE.
                        OnPathComplete(PathResult(pos, tar));
                    }
                }
            }
            #endregion

        }
        //Creates the red dot that shows Destination.
        if (Simulation.instance.SAIL_x > 0 && Simulation.instance.SAIL_y > 0 && !sheip && Simulation.instance.SAIL_PATH.Count > 1)
        {
            // The destination marker (sprite 5, z -3) exists while a target above (0, 0) is set
            // and not yet reached and the route has more than one point. Otherwise it is
            // destroyed.
            if (instanceDestination == null)
            {
                Debug.Log("Set instance destination");
                instanceDestination = Instantiate(WorldMapTiles[0]) as GameObject;
            }
            instanceDestination.transform.parent = POINT2.transform;
            instanceDestination.transform.localScale = new Vector3(0.07f, 0.07f, 0.07f);
            instanceDestination.GetComponentInChildren<AnimateTiledTexture>().renderer.material.SetFloat("_Loc", locc);
            instanceDestination.GetComponentInChildren<AnimateTiledTexture>()._sprite = 5;
            instanceDestination.GetComponentInChildren<AnimateTiledTexture>().ApplyOffset();
            instanceDestination.transform.localPosition = new Vector3(Simulation.instance.SAIL_x * 0.00777f - 0.08348244f, -Simulation.instance.SAIL_y * 0.00777f + 0.084683f, -3f);
        }
        else if (instanceDestination != null)
        {
            Debug.Log("Clear instance destination");

            Destroy(instanceDestination);
            instanceDestination = null;
            path_destionation = null;
        }


        // The main panel collider is enabled so the drag ray can hit it. While the left button is
        // held over the world map, POINT2 and the background move by the cursor's world movement
        // since the last frame.
        MAIN_PANEL.collider.enabled = true;
        Ray ray = Engine.instance.NGUICamera.camera.ScreenPointToRay(Input.mousePosition);
        RaycastHit hitX;
        if (Physics.Raycast(ray, out hitX, 1000))
        {
            if (hitX.collider.gameObject.tag == "world_map")
            {
                if (Input.GetMouseButton(0))
                {
                    // firsted marks that first holds a valid previous point. It resets when the
                    // button is released over the map.
                    if (!firsted) { first = hitX.point; firsted = true; }
                    if (!seconded)
                    {
                        POINT2.transform.localPosition += new Vector3(hitX.point.x - first.x, hitX.point.y - first.y, 0);
                        mapbackinstance.transform.localPosition += new Vector3(hitX.point.x - first.x, hitX.point.y - first.y, 0);
                    }
                    seconded = false;
                    first = hitX.point;
                }
                else
                {
                    firsted = false;
                }
            }
            else
            {
                // seconded is set whenever the ray is off the map. The first frame back on the map
                // then only records first, so the map does not jump by the distance the cursor
                // moved outside it.
                if (Input.GetMouseButton(0) && !seconded)
                {
                    POINT2.transform.localPosition += new Vector3(hitX.point.x - first.x, hitX.point.y - first.y, 0);
                    mapbackinstance.transform.localPosition += new Vector3(hitX.point.x - first.x, hitX.point.y - first.y, 0);
                }
                seconded = true;
                first = hitX.point;
            }
        }
        else { seconded = true; }

        bool anyones = false;
        // del2 counts 1, 2, 3 and then resets, so the hover code runs every third frame.
        del2 = del2 + 1f;
        if (del2 > 2f)
        {
            del2 = 0f;
            for (int i = 0; i < MapLocations.Count; i++)
            {
                // A marker is hovered within 0.03 world units on x and y. Tiles shrunk to 0.007
                // count as hidden and are skipped, and nothing is hovered while a notification
                // shows.
                if (Mathf.Abs(MapLocations[i].transform.position.x - hitX.point.x) < .03f)
                {
                    if (Mathf.Abs(MapLocations[i].transform.position.y - hitX.point.y) < .03f && MapLocations[i].transform.localScale != new Vector3(0.007f, 0.007f, 0.05f) && !NotificationSystem.instance.IsShowingMessage)
                    {
                        anyones = true;
                        float flo = 0.04f;
                        float flo2 = 0.00f;
                        // The overlay sits 0.04 to the right of the marker, or 0.46 to the left
                        // when the mouse is on the right half of the screen.
                        if (Screen.width / 2 < Input.mousePosition.x)
                        {
                            flo = -0.46f;
                        }
                        if (Screen.height / 2 > Input.mousePosition.y)
                        {
                            
                        }
                        Engine.instance.MapOverlay.transform.position = MapLocations[i].transform.position + new Vector3(flo, -0.01f + flo2, -2.0f);
                        if (MapLocations[i].GetComponentInChildren<AnimateTiledTexture>() != null)
                        {
                            // Dangerous sea/shipwreck marker
                            bool markerInfo = MapLocations[i].name.Contains(Language.GetTranslation("DANGER")) || MapLocations[i].name.Contains("Event");
                            // For ship and event markers, map_id becomes 10000 + i and enc_x,
                            // enc_y hold the coordinates. The text is the third '_' field with
                            // "Pirate" translated, or a no-information notice for sprite 22.
                            if (markerInfo)
                            {
                                string[] cor = MapLocations[i].name.Split('_');
                                enc_x = int.Parse(cor[0]);
                                enc_y = int.Parse(cor[1]);
                                map_id = 10000 + i;
                                if (MapLocations[i].GetComponentInChildren<AnimateTiledTexture>()._sprite == 22)
                                {
                                    string r = Language.GetTranslation("No Information");
                                    string p = Language.GetTranslation("Bad Map Reading");
                                    Engine.instance.MapOverlay.GetComponent<Overlay>().Nimi.text = string.Format("[FFFF66]{0}\n[aaaaaa]{1}", r, p);
                                }
                                else
                                {
                                    string p = cor[2];
                                    p = p.Replace("Pirate", Language.GetTranslation("Pirate"));
                                    Engine.instance.MapOverlay.GetComponent<Overlay>().Nimi.text = "" + p + "";
                                }
                            }
                            // Harbour icon
                            else
                            {
                                if (Engine.instance.UseXmlSaves)
                                {
                                    string[] t = MapLocations[i].name.Split('_');
                                    int x1 = int.Parse(t[0]);
                                    int y1 = int.Parse(t[1]);
                                    IslandData island = IslandGenerator.instance.GetIsland(x1, y1);

                                    string islandTypeString = Language.GetTranslation("ISLAND");
                                    string townTypeString = Language.GetTranslation("TOWN");

                                    // With the cheat flag on, grid-cell coordinates x / 16 and y /
                                    // 16 prefix the type; (160, 48) shows "(10, 3)".
                                    if (CheatsHandler.EndlessMapVisibility)
                                    {
                                        islandTypeString = string.Format("({0}, {1}) {2}", x1 / 16, y1 / 16, islandTypeString);
                                        townTypeString = string.Format("({0}, {1}) {2}", x1 / 16, y1 / 16, townTypeString);
                                    }

                                    // Difficulty is shown in magenta. Towns and starting towns use
                                    // the TOWN label instead of ISLAND.
                                    string typetoshow = string.Format("{0} ([ff55ff]{1}[-])", islandTypeString, (island == null ? 0 : island.Difficulty));

                                    if (island.IslandType == IslandData.IslandTypes.Town || island.IslandType == IslandData.IslandTypes.StartingTown)
                                    {
                                        typetoshow = string.Format("{0} ([ff55ff]{1}[-])", townTypeString, island.Difficulty);
                                    }

                                    if (MapLocations[i].GetComponentInChildren<AnimateTiledTexture>()._sprite == 22)
                                    {
                                        string r = Language.GetTranslation("No Information");
                                        string p = Language.GetTranslation("Bad Map Reading");
                                        Engine.instance.MapOverlay.GetComponent<Overlay>().Nimi.text = string.Format("[FFFF66]{0}\n[aaaaaa]{1}", r, p);
                                    }
                                    else if (island.Explored)
                                    {
                                        // Explored islands show their name, population and each
                                        // building's display name.
                                        string exploredString = Language.GetTranslation("EXPLORED");
                                        string populationString = Language.GetTranslation("Population");
                                        Engine.instance.MapOverlay.GetComponent<Overlay>().Nimi.text = "[FFFF66]" + typetoshow + string.Format("[-] [66FF66]({0})[-]\n", exploredString) + island.Name;
                                        Engine.instance.MapOverlay.GetComponent<Overlay>().Nimi.text += string.Format("\n[bbbbbb]{0} : [ffff88] ", populationString) + island.GetPopulation();
                                        foreach (BuildingData building in island.IslandBuildings)
                                        {
                                            Engine.instance.MapOverlay.GetComponent<Overlay>().Nimi.text += "\n[777777]" + building.DisplayName;
                                        }
                                    } 
                                    else
                                    {
                                        Engine.instance.MapOverlay.GetComponent<Overlay>().Nimi.text = "[FFFF66]" + typetoshow + "[-]\n" + island.Name;
                                    }
                                } 
                                else
                                {
                                    // In raw rows field [7] is the difficulty shown, and type
                                    // codes "1" and "999" switch the label to TOWN.
                                    string typetoshow = "ISLAND ([ff55ff]" + IslandGenerator.instance.RawIslandData[i][7] + "[-])";
                                    if (IslandGenerator.instance.RawIslandData[i][5] == "1" || IslandGenerator.instance.RawIslandData[i][5] == "999")
                                    {
                                        typetoshow = "TOWN  ([ff55ff]" + IslandGenerator.instance.RawIslandData[i][7] + "[-])";
                                    }

                                    if (MapLocations[i].GetComponentInChildren<AnimateTiledTexture>()._sprite == 22)
                                    {
                                        string r = Language.GetTranslation("No Information");
                                        string p = Language.GetTranslation("Bad Map Reading");
                                        Engine.instance.MapOverlay.GetComponent<Overlay>().Nimi.text = string.Format("[FFFF66]{0}\n[aaaaaa]{1}", r, p);
                                    }
                                    else if (IslandGenerator.instance.RawIslandData[i][4] == "explored")
                                    {
                                        Engine.instance.MapOverlay.GetComponent<Overlay>().Nimi.text = "[FFFF66]" + typetoshow + "[-] [66FF66](EXPLORED)[-]\n" + IslandGenerator.instance.RawIslandData[i][0];
                                        // Rows with more than 9 fields show population as the
                                        // number of non-empty '?' pieces in field [3], so "a?b?"
                                        // gives 2. Field [6] is listed with "empty," removed,
                                        // "mayor" shown as "skills", and any remaining "empty"
                                        // blanked.
                                        if (IslandGenerator.instance.RawIslandData[i].size > 9)
                                        {
                                            string[] popu = IslandGenerator.instance.RawIslandData[i][3].Split(new string[] { "?" }, StringSplitOptions.RemoveEmptyEntries);
                                            string[] works = IslandGenerator.instance.RawIslandData[i][6].Replace("empty,", string.Empty).Split(',');
                                            Engine.instance.MapOverlay.GetComponent<Overlay>().Nimi.text += "\n[bbbbbb]Population : [ffff88] " + popu.Length;
                                            for (int a = 0; a < works.Length; a++)
                                            {
                                                Engine.instance.MapOverlay.GetComponent<Overlay>().Nimi.text += "\n[777777]" + works[a].Replace("mayor", "skills").Replace("empty", string.Empty);

                                            }
                                        }
                                    }
                                    else
                                    {
                                        Engine.instance.MapOverlay.GetComponent<Overlay>().Nimi.text = "[FFFF66]" + typetoshow + "[-]\n" + IslandGenerator.instance.RawIslandData[i][0];
                                    }
                                }

                                // map_id is the hovered marker's index, which is also its
                                // RawIslandData row in raw saves.
                                map_id = i;
                            }
                        }
                        // A later match overwrites an earlier one, so the last hovered marker in
                        // the list wins.
                        continue;
                    }
                }
                // Until a marker matches, each miss parks the overlay at (1000, 1000, 1000) and
                // clears map_id. After a match, later misses leave them alone.
                if (!anyones)
                {
                    Engine.instance.MapOverlay.transform.position = new Vector3(1000f, 1000f, 1000f);
                    map_id = -1;
                }
            }
            Engine.instance.MapOverlay.DrawUpdate();
        }
    }

    /// <summary>
    /// Sets the map overlay's icons from a raw island row. With more than 9 fields, every icon
    /// resets to "map_empty", then entry i of field [6] (with "empty," removed) sets icon i to
    /// "map_&lt;entry&gt;", skipping blank entries and entries beyond the icon count; "empty,a,,b"
    /// gives map_a, map_empty, map_b. Shorter rows show question marks on all icons.
    /// </summary>
    public void SetMapIcons(int index)
    {
        Overlay f = Engine.instance.MapOverlay.GetComponent<Overlay>();
        if (IslandGenerator.instance.RawIslandData[index].size > 9)
        {
            for (int i = 0; i < f.Icons.Count; i++)
            {
                f.Icons[i].spriteName = "map_empty"; 
            }
            string[] works = IslandGenerator.instance.RawIslandData[index][6].Replace("empty,", string.Empty).Split(',');
            for (int i = 0; i < works.Length; i++)
            {
                if(f.Icons.Count > i)
                {
                    if (works[i] != string.Empty)
                    {
                        f.Icons[i].spriteName = "map_" + works[i];
                    }
                }
            }
        }
        else
        {
            for (int i = 0; i < f.Icons.Count; i++)
            {
                f.Icons[i].spriteName = "question_mark";
            }
        }
    }
    /// <summary>
    /// Destroys the game object of each TrailRenderer found under POINT and leaves the other menu
    /// content in place.
    /// </summary>
    public void ClearTrailsOnly()
    {
        TrailRenderer[] remove = POINT.GetComponentsInChildren<TrailRenderer>();
        for (int a = 0; a < remove.Length; a++)
        {
            Destroy(remove[a].gameObject);
        }
    }
    /// <summary>
    /// Empties both anchors, undoes POINT2 panning and clears crew highlights. Destroy takes effect
    /// at the end of the frame, so the child count stays fixed while looping and every child is
    /// reached.
    /// </summary>
    public void ClearPoint()
    {
        for (int i = 0; i < POINT.transform.GetChildCount(); i++)
        {
            Destroy(POINT.transform.GetChild(i).gameObject);
        }
        for (int i = 0; i < POINT2.transform.GetChildCount(); i++)
        {
            Destroy(POINT2.transform.GetChild(i).gameObject);
        }
        POINT2.transform.localPosition = new Vector3(0f, 0f, 0f);
        ClearPirateColor();
    }
    /// <summary>
    /// Sets the _Hit alpha of every team 0 crew sprite to zero and re-arms the right-click
    /// character sheet guard.
    /// </summary>
    public void ClearPirateColor()
    {
        selected_pi = -1;
        for (int i = 0; i < Engine.instance.OurShipDATA.Crew.size; i++)
        {
            if (Engine.instance.OurShipDATA.Crew[i].STATS.TEAM == 0)
            {
                Color col2 = Engine.instance.OurShipDATA.Crew[i].SPRITE_SLICE.renderer.material.GetColor("_Hit");
                col2.a = 0f;
                Engine.instance.OurShipDATA.Crew[i].SPRITE_SLICE.renderer.material.SetColor("_Hit", col2);
            }
        }
    }
}
