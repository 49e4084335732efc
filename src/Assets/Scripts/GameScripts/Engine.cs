/*
 * Acts as the game's central scene controller, kept on one object that other scripts reach through
 * the static instance set in Start. It holds prefabs, layer masks, UI panels and effect lists.
 * Each frame it runs the boarding countdown, grid graph rebuilds, the dig cooldown, player input,
 * battle tracking, achievement checks and the holiday gift timer. Ship building snaps the cursor
 * to a grid, checks neighbouring tiles by looking up ship children named "x_y_z" (the name
 * ConstructTile gives them), then places, rotates or deletes tiles and updates the inventory.
 * Other systems call the public On* hooks to react to sailing, battles, loading and digging. These
 * methods share state through mouseposition, selected_command, the camera target point and
 * tile_index.
 */
using Pathfinding;
using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using UnityEngine;

public class Engine : MonoBehaviour
{
    /// <summary>
    /// Result of GetLocationAt, classifying what lies directly below a world position; Other covers
    /// empty space and unrecognised hits.
    /// </summary>
    public enum Locations
    {
        PlayerShip,
        EnemyShip,
        Island,
        Other
    }

    /// <summary>
    /// Beta changes the Version text and is the only state in which F8 can switch cheats on;
    /// Christmas enables the gift timer in Update and is required by SpawnChristmasGift.
    /// </summary>
    public static bool Beta;
    public static bool Christmas;

    public enum Rulesets
    {
        Classic,
        Balanced
    }

    public static Rulesets CurrentRuleset = Rulesets.Balanced;

    /// <summary>
    /// When false, UpdateEvents returns after battle tracking, so none of the achievement checks
    /// run.
    /// </summary>
    public static bool UseSteam = true;

    private static string PublicVersionString = "1.1.20";
    private static string BetaVersionString = "1.1.20";
    /// <summary>
    /// Beta builds get a "Beta " prefix in front of the beta string; other builds return the public
    /// string unchanged.
    /// </summary>
    public static string Version
    {
        get
        {
            if(Beta)
            {
                return string.Format("Beta {0}", BetaVersionString);
            }
            return PublicVersionString;
        }
    }

    /// <summary>
    /// UpdateEvents treats a battle that ends while this is set as lost, even if the player ship
    /// still has hull points.
    /// </summary>
    public bool GameOver;
    public bool CheatsEnabled;
    /// <summary>
    /// Chooses between two code paths: island or encounter difficulty in GetCurrentDangerLevel,
    /// NewInteract instead of chest opening in OnInteractCommand, and island-type achievements in
    /// OnSailingEnded.
    /// </summary>
    public bool UseXmlSaves;
    public ResourceManager resourceManager;
    public GameObject BuriedTreasureIndicatorPrefab;
    public GameObject InGameTutorialObject;
    public Water2D water2d;
    public Seeker seeker;
    /// <summary>
    /// Time.time before which DisplayText and DisplayText2 refuse to spawn a message; each shown
    /// message pushes it 1 second ahead, and the ship builder sets it to 0 after a warning so the
    /// next warning is not swallowed.
    /// </summary>
    internal float chatbubbledelay;
    public Texture2D PirateFlagSymbolTexture;
    internal FriendSystem FRIEND;
    public ParticleSystem SailParticle;
    public GameObject prefab_WalkableTop;
    public Material rope_material;
    public GameObject SAILPREFAB;
    public GameObject PirateFlagPrefab;
    internal GameObject SailButton;
    public LayerMask piratelayermask;   
    public LayerMask blocklayermask;
    public LayerMask villagelayermask;
    public LayerMask saillayermask;
    public LayerMask blockandvillagemask;
    public LayerMask destroymask;
    public GameObject HITZONE;
    public CC_PhotoFilter MAINCAMERA_PHOTOFILTER;
    public TweenPosition CAMERA_HOLDER;
    internal Vector3 old_camera_holder_pos = new Vector3();
    /// <summary>
    /// Assigned in Start rather than Awake, so code that runs before this object's Start sees null
    /// here.
    /// </summary>
    public static Engine instance;
    public TextLibrary LIBRARY;

    public GameObject OurShip;
    /// <summary>
    /// Looked up in Start from the children of OurShip; most methods below dereference it without a
    /// null check.
    /// </summary>
    internal ShipData OurShipDATA;
    public GameObject MAP;
    public GameObject MAP_LINUX;
    public Texture2D MAP_LINUX_TEX;

    public List<string> ClassNames = new List<string>();
    public List<int> TavernClass = new List<int>();
    public List<TemplateSkills> SKILLS = new List<TemplateSkills>();
    public Equips Equips;

    public Material TileMaterial;
    public Material TileMaterialNonBlock;
    public Material TargetLineMaterial;
    public GameObject PaintTile;
    public GameObject TilePrefab;
    public GameObject BloodCube;
    public GameObject DamageText;
    public GameObject MessageText;
    public GameObject MessageText2;
    public GameObject MeterText;
    public GameObject Graple;
    public GameObject Coin;
    public GameObject Emblem;
    public GameObject AllowArea;
    public List<GameObject> InnerShopActons = new List<GameObject>();
    public bool UseAutosave = true;
    public bool DEPTH = true;

    public UIPanel BarrelOverlay;
    public UIPanel CannonGunOverlay;
    public UIPanel CharOverlay;
    public UIPanel CharOverlay2;
    public UIPanel HullOverlay;
    public UIPanel FoodOverlay;
    public UIPanel CannonOverlay;
    public UIPanel ShopOverlay;
    public UIPanel MapOverlay;
    public UIPanel RadialOverlay;
    public UIPanel ShipBuildTooltipOverlay;
    public UIPanel CharSheet;
    public UILabel InfoLabelCharSheet;

    public Camera NGUICamera;
    public UICamera UICAMERA;
    public Camera MainCamera;
    public Camera MainCameraSail;
    public Camera PauseCamera;
    public TweenPosition MainCameraTweener;

    internal AnimalData ANIMNAL_DATA;

    public List<PirateTemplate> Pirates = new List<PirateTemplate>();
    /// <summary>
    /// Index into Tiles of the tile currently painted in the ship builder; 0 means nothing is
    /// selected, and ConstructTile refuses indices of 0 or below.
    /// </summary>
    internal int tile_index;
    /// <summary>
    /// World point under the cursor from the latest raycast; MouseController zeroes z, while
    /// ShipBuilder later stores the full hit point, so the value read depends on which ran last.
    /// </summary>
    internal Vector3 mouseposition = new Vector3();
    /// <summary>
    /// Name of the pending command, such as "move" or "attack"; empty means none, and
    /// MouseController clears it once the command has run or been dropped.
    /// </summary>
    internal string selected_command = string.Empty;

    /// <summary>
    /// Cache of every object tagged "shop_action", rebuilt at most once per second by ShopActions
    /// and read by Opens.
    /// </summary>
    internal List<ShopActivator> shop_activators = new List<ShopActivator>();

    /// <summary>
    /// Set by tile placement and consumed in Update, which runs one player-ship graph rebuild and
    /// clears the flag.
    /// </summary>
    internal bool RecalculatePlayerShipGridGraph;
    /// <summary>
    /// Set after a tile is deleted or rotated; Update clears it and rebuilds the player ship grid
    /// graph.
    /// </summary>
    private bool DeletedTile;
    /// <summary>
    /// Camera holder local position captured in Start; MouseController uses its y as the lowest
    /// height the camera target may reach.
    /// </summary>
    public Vector3 originalholderpos;
    public GameObject Tutorial;

    bool SettingsValuesInitialized;

    public UISprite boarding_sprite;
    public UILabel boarding_text;

    internal List<GameObject> DroppedItems = new List<GameObject>();
    internal List<float> DroppedItemsCD = new List<float>();
    /// <summary>
    /// Grapples are checked by DeleteAllTiles so a block holding a grappling hook cannot be
    /// removed.
    /// </summary>
    internal List<Grapple> Grapples = new List<Grapple>();

    /// <summary>
    /// The effect lists are read by index; OtherEffects in particular is addressed with fixed
    /// numbers such as 18, 55, 56 and 62 and with the EffectType values.
    /// </summary>
    public List<Effects> HitEffects = new List<Effects>();
    public List<Effects> DeathEffects = new List<Effects>();
    public List<Effects> BloodEffects = new List<Effects>();
    public List<Effects> OtherEffects = new List<Effects>();
    public List<Effects> Guts = new List<Effects>();
    public List<GameObject> Cannons = new List<GameObject>();
    public List<GameObject> RandomPrefabs = new List<GameObject>();

    public List<Tile> Tiles = new List<Tile>();

    public bool OnGoingBattle;
    public bool ShowEndCredits;

    //Christmas stuff
    public bool CanSpawnChristmasGift;
    public Material sailmat;

    [HideInInspector]
    public WeatherController WeatherSystem;

    //ship_editor stuff
    internal int selected_pirate = -1;

    /// <summary>
    /// Preview copy of the move or attack icon that follows the cursor while the left button is
    /// held; dropping it issues the command.
    /// </summary>
    internal GameObject commandpre;
    public List<string> Abilities = new List<string>();
    internal float max_skillpoints = 500f;

    //Treasure digging stuff
    public bool CanDigForTreasure = true;
    /// <summary>
    /// Ticked in Update; when it fires, CanDigForTreasure becomes true again. OnShovelCommand
    /// restarts it after each dig.
    /// </summary>
    public Timer DiggingCooldown = new Timer(30f);

    public bool UseTestingDebugLogs = false;

    internal float captain_chair;
    internal Vector3 lastps;
    /// <summary>
    /// Whole seconds last shown by the boarding countdown, so the tick sound plays once per second
    /// rather than every frame.
    /// </summary>
    private int oldsecs;
    public bool CaptainIsCloseToTavern;
    /// <summary>
    /// Time.time after which ShopActions may rescan the scene for shop activators.
    /// </summary>
    private float shop_del;
    internal Vector3 oldmousepos;
    internal Vector3 olddragposcamera;
    internal bool dragging;
    internal float pressed;
    internal bool cameramove;
    private float cameramovedelay;
    /// <summary>
    /// Count of ShipItemData children when the allowed build areas were last rebuilt; ShipBuilder
    /// rebuilds them when the count changes.
    /// </summary>
    private int last;
    private float delaytest;

    /// <summary>
    /// Possible outcomes of a random dig in HandleTreasureDigging, each given a weight there.
    /// </summary>
    private enum LootTypes
    {
        BuriedTreasure,
        Rum,
        Coconut,
        LittleGold,
        Nada
    }

    public AdvancedLootTable GeneralLootTable = new AdvancedLootTable();
    public AdvancedLootTable RegularChestLootTable;
    public AdvancedLootTable EpicChestLootTable;
    public AdvancedLootTable TreasureMapChestLootTable;

    /// <summary>
    /// Can the player interact wit the game interface
    /// </summary>
    public bool PlayerInputEnabled = true;

    public List<ShopProgressionData> ShopProgression = new List<ShopProgressionData>();
    public List<IslandSpawnData> IslandSpawns = new List<IslandSpawnData>();
    public List<GameObject> RangedBullets = new List<GameObject>();

    private Timer ChristmasGiftSpawnTimer = new Timer(900f, true);

    private long delayer = 100L;

    /// <summary>
    /// Casts a ray 200 units straight down, first against the Block, VillageBlock and destroyed
    /// layers, and classifies the hit by its parent transform. Only when that ray hits nothing is
    /// the Ladder layer tried, and a ladder can only report a ship. A first-ray hit that matches
    /// none of the cases returns Other without trying the ladder cast.
    /// </summary>
    public static Locations GetLocationAt(Vector3 position)
    {
        int mask = LayerMaskHelper.OnlyIncluding(new int[] { LayerMask.NameToLayer("Block"), LayerMask.NameToLayer("VillageBlock"), LayerMask.NameToLayer("destroyed") });
        RaycastHit hit = new RaycastHit();
        if (Physics.Raycast(position, -Vector3.up, out hit, 200f, mask))
        {
            Transform parent = hit.collider.transform.parent;
            // Children of the island generator, or grandchildren whose parent is not an enemy ship
            // core, count as island; the name check keeps an enemy ship that sits under the
            // generator from being reported as island.
            if (parent == IslandGenerator.instance.transform ||
                (parent != null && parent.parent == IslandGenerator.instance.transform && parent.gameObject.name != "ShipCore(Clone)"))
            {
                return Locations.Island;
            }
            if (parent == instance.OurShipDATA.transform)
            {
                return Locations.PlayerShip;
            }
            // Enemy ships are recognised purely by their parent object's name "ShipCore(Clone)",
            // so renaming that prefab would change the result.
            if (parent != null && parent.gameObject.name == "ShipCore(Clone)")
            {
                return Locations.EnemyShip;
            }
        }
        else
        if (Physics.Raycast(position, -Vector3.up, out hit, 200f, 1 << LayerMask.NameToLayer("Ladder")))
        {
            Transform parent = hit.collider.transform.parent;
            if (parent == instance.OurShipDATA.transform)
            {
                return Locations.PlayerShip;
            }
            if (parent != null && parent.gameObject.name == "ShipCore(Clone)")
            {
                return Locations.EnemyShip;
            }
        }
        return Locations.Other;
    }

    /// <summary>
    /// Gives a reference point for a location: the right edge block of the player ship, the left
    /// edge block of the enemy ship, or a point on the island. With walkablePosition the point is
    /// raised by 1 in y, one tile above the block. It returns Vector3.zero for Other or when the
    /// needed edge transform is not set.
    /// </summary>
    public Vector3 GetLocationEdgePosition(Locations location, bool walkablePosition)
    {
        if (location == Locations.PlayerShip && GridGraphManager.instance.PlayerShipRightEdgeBlockTransform != null)
        {
            Vector3 pos = GridGraphManager.instance.PlayerShipRightEdgeBlockTransform.position;
            if (walkablePosition)
            {
                pos += new Vector3(0f, 1f, 0f);
            }
            return pos;
        }
        if (location == Locations.EnemyShip && GridGraphManager.instance.EnemyShipLeftEdgeBlockTransform != null)
        {
            Vector3 pos = GridGraphManager.instance.EnemyShipLeftEdgeBlockTransform.position;
            if (walkablePosition)
            {
                pos += new Vector3(0f, 1f, 0f);
            }
            return pos;
        }
        if (location == Locations.Island)
        {
            Vector3 pos = instance.OurShipDATA.GetPositionOnIsland(0f);
            if (walkablePosition)
            {
                pos += new Vector3(0f, 1f, 0f);
            }
            return pos;
        }
        return Vector3.zero;
    }

    /// <summary>
    /// Island difficulty wins over the ship encounter when both exist; the result is 1 when neither
    /// is present or when XML saves are off.
    /// </summary>
    public static int GetCurrentDangerLevel()
    {
        if (instance.UseXmlSaves)
        {
            if (IslandGenerator.instance.CurrentIsland != null)
            {
                return IslandGenerator.instance.CurrentIsland.Difficulty;
            }
            if (ShipLibrary.instance.HasEncounter)
            {
                return ShipLibrary.instance.Difficulty;
            }
        }
        return 1;
    }

    /// <summary>
    /// Language tables are static, so they are loaded only the first time any Engine wakes; later
    /// scene loads find a non-zero count and skip the reload.
    /// </summary>
    void Awake()
    {
        if (Language.AllLanguages.Count == 0) { Language.LoadStringFiles(); Language.LoadExternalStringFiles(); }
    }

    /// <summary>
    /// Runs the startup steps in this order, because later steps and other scripts depend on
    /// earlier ones: it hides the shop point and tutorial, finds the ship data, records the camera
    /// holder origin, publishes the instance, fixes the camera, loads resources and fetches the
    /// weather controller.
    /// </summary>
    void Start()
    {

        // Scaling to 0.001 leaves the shop point in the scene but effectively invisible.
        GameObject.Find("SHOP.POINT").transform.localScale = new Vector3(0.001f, 0.001f, 0.001f);
        // The tutorial is shown by moving it to the local origin and hidden by parking it at 10000
        // on every axis; the F1 key and the "tutorial" command both toggle between these two
        // positions.
        Tutorial.gameObject.transform.localPosition = new Vector3(10000f, 10000f, 10000f);

        FRIEND = new FriendSystem();
        OurShipDATA = OurShip.GetComponentInChildren<ShipData>();
        // Must be read before any panning, because MouseController clamps the camera target's y
        // against this starting value.
        originalholderpos = CAMERA_HOLDER.transform.localPosition;
        instance = this;

        MainCamera.orthographicSize = 6.6f;
        MainCamera.transform.localPosition = new Vector3(MainCamera.transform.localPosition.x, -6.18f, MainCamera.transform.localPosition.z);

        InitExtraContent();

        ANIMNAL_DATA = new AnimalData();

        resourceManager.LoadInternalResourceFiles();
        resourceManager.LoadExternalResourceFiles();
        
        WeatherSystem = base.GetComponent<WeatherController>();
    }

    void InitExtraContent()
    {
    }

    /// <summary>
    /// Renames the crew member at PauseMenu's lastindex; an empty name is ignored, so a cleared
    /// text field leaves the old name in place.
    /// </summary>
    void OnChangeName(string pirate)
    {
        if (pirate == string.Empty)
        {
            return;
        }

        Engine.instance.OurShipDATA.Crew[PauseMenu.instance.lastindex].name = pirate;
    }

    /// <summary>
    /// Per-frame driver. The boarding countdown and grid rebuild run before input. Input runs only
    /// while PlayerInputEnabled is true, and MouseController must run before ShipItemInfoController
    /// because it sets collidedobject. Battle tracking and achievements follow in UpdateEvents, and
    /// the gift timer comes last.
    /// </summary>
    void Update()
    {
        // Requires a DepthOfField34 component on whichever camera is tagged main; if it is
        // missing, GetComponent returns null and setting enabled throws.
        if (Camera.main != null)
        {
            Camera.main.GetComponent<DepthOfField34>().enabled = DEPTH;
        }

        #region Boarding
        // Whole seconds left, rounded up: 2.3 seconds left gives (int)2.3 + 1 = 3, so the final
        // partial second shows as 1 rather than 0.
        if (ShipLibrary.instance.GrappleHookBlockTimeEnd > Time.time)
        {
            var secs = (int)(ShipLibrary.instance.GrappleHookBlockTimeEnd - Time.time) + 1;
            boarding_text.text = "Boarding phase in [ffff55]" + secs + "[-] seconds.";
            boarding_sprite.alpha = 0.4f;

            if (secs != oldsecs)
            {
                SFX.instance.PlaySound2("dead1", false, Vector3.zero, 1.5f);
                oldsecs = secs;
            }
        }
        else
        {
            // Once the countdown has expired, the end time is reset to 0 so the quieter end sound
            // plays only once instead of every frame.
            if (ShipLibrary.instance.GrappleHookBlockTimeEnd != 0f)
            {
                ShipLibrary.instance.GrappleHookBlockTimeEnd = 0f;
                SFX.instance.PlaySound2("dead1", false, Vector3.zero, 0.5f);
            }
            boarding_text.text = string.Empty;
            boarding_sprite.alpha = 0f;
        }
        #endregion

        if (DeletedTile)
        {
            DeletedTile = false;
            GridGraphManager.instance.RecalculatePlayerShipGridGraph(false);
        }

        if (DiggingCooldown.Tick(Time.deltaTime))
        {
            CanDigForTreasure = true;
        }

        if (PlayerInputEnabled)
        {
            MouseController();
            SelectGroupController();
            ShipBuilder();
            ShipItemInfoController();
            ShopActions();
            // While the left button is held, the tactical marker follows the cursor at z -10; on
            // release, MoveTactical commands the pirate whose index was parsed in
            // SelectTacticalCommand, and the reference is cleared.
            if (tacticalcurrent != null && Input.GetMouseButton(0))
            {
                tacticalcurrent.transform.position = new Vector3(mouseposition.x, mouseposition.y, -10f);
            }
            else
            {
                if (tacticalcurrent != null)
                {
                    MoveTactical(tactical_id);
                }
                tacticalcurrent = null;
            }
        }

        // The flag batches placement changes into a single rebuild per frame.
        if (RecalculatePlayerShipGridGraph)
        {
            RecalculatePlayerShipGridGraph = false;
            GridGraphManager.instance.RecalculatePlayerShipGridGraph(false);
        }

        UpdateEvents();

        // The timer only arms the gift by setting CanSpawnChristmasGift; the gift itself is
        // spawned when sailing ends.
        if(Christmas)
        {
            if(ChristmasGiftSpawnTimer.Tick(Time.deltaTime))
            {
                Debug.Log("CHRISTMAS TIME");
                CanSpawnChristmasGift = true;
            }
        }
    }

    /// <summary>
    /// Spawns one gift only when an island is loaded, a gift is armed and the holiday flag is on.
    /// The gift is a random prefab from island tile group 14, placed at a walkable x chosen from a
    /// 0.1 to 0.2 fraction, at fixed y -6.85 and z -2. It then disarms the gift and restarts the
    /// timer, so the next one needs a full timer period.
    /// </summary>
    public void SpawnChristmasGift()
    {
        if(IslandGenerator.instance.CurrentIsland == null)
        {
            return;
        }

        if(!CanSpawnChristmasGift)
        {
            return;
        }

        if(!Christmas)
        {
            return;
        }

        Vector3 gift_position = IslandGenerator.instance.CurrentIsland.GetWalkablePosition(UnityEngine.Random.Range(0.1f, 0.2f));
        float scale = 2.5f;
        GameObject tile;
        int index = UnityEngine.Random.Range(0, IslandGenerator.instance.IslandTile[14].Prefab.Count);
        tile = Instantiate(IslandGenerator.instance.IslandTile[14].Prefab[index]) as GameObject;
        tile.transform.parent = IslandGenerator.instance.gameObject.transform;
        tile.transform.localScale = new Vector3(scale, scale, UnityEngine.Random.Range(1f, 2f));
        tile.transform.position = new Vector3(gift_position.x, -6.85f, -2f);
        tile.tag = "christmasGift";

        CanSpawnChristmasGift = false;
        ChristmasGiftSpawnTimer.Restart();
    }

    /// <summary>
    /// Handles passive events that occur as result of game progression or other omen variables.
    /// </summary>
    private void UpdateEvents()
    {
        #region ongoingbattle
        // A battle is in progress while both ships have hull points above zero, outside the
        // "arena" host. OnBattleBegun and OnBattleEnded fire only when this state changes, not
        // every frame. When the enemy's points reach zero first, the battle ends as a win unless
        // the player's ship is also at zero or the game is over.
        if (Engine.instance.OurShipDATA.enhp > 0f && Engine.instance.OurShipDATA.ourhp > 0f && STATE.instance.HOST_ADRESS != "arena")
        {
            if(!OnGoingBattle)
            {
                OnBattleBegun();
                OnGoingBattle = true;
            }
        }
        else
        {
            if(OnGoingBattle)
            {
                bool wonBattle = true;

                if(instance.OurShipDATA.ourhp <= 0f)
                {
                    wonBattle = false;
                }

                if(instance.GameOver)
                {
                    wonBattle = false;
                }

                OnBattleEnded(wonBattle);
                OnGoingBattle = false;
            }
        }
        #endregion

        #region Achievements
        if(!Engine.UseSteam)
        {
            return;
        }

        // The tavern achievement fires once each time the captain comes near a tavern; the flag
        // resets only after the captain has moved away.
        if(instance.OurShipDATA.Captain != null)
        {
            if(instance.OurShipDATA.Captain.IsCloseToTavern && !CaptainIsCloseToTavern)
            {
                CaptainIsCloseToTavern = true;
                AchievementTracker.instance.OnTavernEntered();
            }
            else if(!instance.OurShipDATA.Captain.IsCloseToTavern) //Reset
            {
                CaptainIsCloseToTavern = false;
            }
        }

        bool HasFirstMetaPirate = false;
        bool HasSecondMetaPirate = false;
        int DiapersWorn = 0;
        int ShipCrewCount = 0;

        bool ChristmasSetWorn = false;

        // Makes a single pass over the crew to gather everything the checks below need; null
        // entries and pirates without a spawned prefab are skipped.
        foreach(Pirate cr in OurShipDATA.Crew)
        {
            if(cr == null)
            {
                continue;
            }
            
            if(cr.prefab == null)
            {
                continue;
            }
            
            if(cr.Team == Pirate.Teams.Crew || cr.Team == Pirate.Teams.Captain)
            {
                // Carriage returns are stripped and the name is lowercased, so a stored name with
                // a trailing carriage return or different casing still matches the two names
                // checked below.
                var lowerName = cr.name.Replace("\r", string.Empty).ToLower();
                if(lowerName == "sample sailor")
                {
                    HasFirstMetaPirate = true;
                }
                if(lowerName == "example mate")
                {
                    HasSecondMetaPirate = true;
                }
                if(cr.STATS.EQUIP3 == 4)
                {
                    DiapersWorn++;
                }

                // The three slot indices are checked for being at least 0 first, because the next
                // conditions use EQUIP1 and EQUIP2 to index Equips.ITEMS. Only the captain can
                // satisfy this check, and also needs passive 132 and the two named items.
                if(cr.STATS.EQUIP1 >= 0 &&
                   cr.STATS.EQUIP2 >= 0 &&
                   cr.STATS.EQUIP3 >= 0 &&
                   cr.STATS.PassiveID() == 132 &&
                   instance.Equips.ITEMS[cr.STATS.EQUIP1].WEAPON_NAME.Equals("Candy Cane") &&
                   instance.Equips.ITEMS[cr.STATS.EQUIP2].WEAPON_NAME.Equals("Christmas Tart") &&
                   cr.Team == Pirate.Teams.Captain)
                {
                    ChristmasSetWorn = true;
                }
            }

            // This count covers regular crew only: the captain, pets and pirates marked for
            // removal are left out, so ten regular crewmates are needed below.
            if(cr.Team == Pirate.Teams.Crew && !cr._remove)
            {
                ShipCrewCount++;
            }
        }

        // Both names must be present on the ship at the same time.
        if(HasFirstMetaPirate && HasSecondMetaPirate)
        {
            AchievementTracker.instance.MetaAchieved = true;
        }

        if(DiapersWorn > 0)
        {
            // Five or more crew with item 4 in the third equipment slot set the flag, and only if
            // it is not set yet.
            if(DiapersWorn >= 5 && !AchievementTracker.instance.DiapersWorn)
            {
                Debug.Log("DIAPER BROTHERHOOD ACHIEVEMENT TRIGGERED");
                AchievementTracker.instance.DiapersWorn = true;
            }
        }

        if(ShipCrewCount >= 10 && !AchievementTracker.instance.MightyPirate)
        {
            // The crew-size achievement is not granted while the island generator's menu is
            // active.
            if(!IslandGenerator.instance.menu)
            {
                Debug.LogWarning("Might Pirate Achievement: have 10 or more crewmates!");
                AchievementTracker.instance.MightyPirate = true;
            }
        }

        if(ChristmasSetWorn && !AchievementTracker.instance.ChristmasSet)
        {
            Debug.Log("CHRISTMAS SET WORN BY CAPTAIN");
        }
        #endregion
    }

    /// <summary>
    /// Number keys 1 to 6 select groups 0 to 5; several keys pressed in the same frame each select
    /// in turn, so the last one wins.
    /// </summary>
    void SelectGroupController() //Select "groups" of ships
    {
        if (Input.GetKeyDown(KeyCode.Alpha1)) { PauseMenu.instance.SelectGroup(0); }
        if (Input.GetKeyDown(KeyCode.Alpha2)) { PauseMenu.instance.SelectGroup(1); }
        if (Input.GetKeyDown(KeyCode.Alpha3)) { PauseMenu.instance.SelectGroup(2); }
        if (Input.GetKeyDown(KeyCode.Alpha4)) { PauseMenu.instance.SelectGroup(3); }
        if (Input.GetKeyDown(KeyCode.Alpha5)) { PauseMenu.instance.SelectGroup(4); }
        if (Input.GetKeyDown(KeyCode.Alpha6)) { PauseMenu.instance.SelectGroup(5); }
    }

    /// <summary>
    /// Builds a landing point from the cursor: it casts down from 0.5 above, first on village
    /// blocks and then on ship blocks, and stands 1 unit above the hit. It then looks for a
    /// walkable pathfinding node near that point. The point only places effect 56; the grapple and
    /// move commands use mouseposition directly.
    /// </summary>
    void MoveTactical(int tac)
    {
        Debug.Log("MoveTactical");
        RaycastHit hit = new RaycastHit();
        Vector3 targ = new Vector3(mouseposition.x, mouseposition.y, 0f);
        if (Physics.Raycast(targ + new Vector3(0f, 0.5f, 0f), -Vector3.up, out hit, 200f, (int)instance.villagelayermask))
        {
            targ = hit.point + new Vector3(0f, 1f, 0f);
        }
        else
        if (Physics.Raycast(targ + new Vector3(0f, 0.5f, 0f), -Vector3.up, out hit, 200f, (int)instance.blocklayermask))
        {
            targ = hit.point + new Vector3(0f, 1f, 0f);
        }
        targ = new Vector3(targ.x, targ.y, 0f);

        // Offsets run from -5/4 = -1.25 to 4/4 = 1.0 in steps of 0.25, taking the first walkable
        // node found; nothing is adjusted while the commanded pirate is taking damage.
        for (int i = -5; i < 5; i++)
        {
            if (AstarPath.active.GetNearest(targ + new Vector3(0f, i / 4f, 0f)).node.walkable && !instance.OurShipDATA.Crew[tac].STATS.TakingDamage)
            {
                targ = targ + new Vector3(0f, i / 4f, 0f);
                break;
            }
        }

        instance.OtherEffect(targ + new Vector3(0f, 0f, -10f), 56);

        instance.RadialOverlay.GetComponent<RadialController>().grappled = false;
        instance.RadialOverlay.GetComponent<RadialController>().COMMAND_GRAPPLE_ALONE(instance.mouseposition, tac);
        instance.RadialOverlay.GetComponent<RadialController>().COMMAND_MOVE(instance.mouseposition, tac);
        // Moving the marker to the cursor before Update clears the reference leaves it in the
        // scene at the drop point.
        tacticalcurrent.transform.position = instance.mouseposition;
    }

    int tactical_id;
    GameObject tacticalcurrent;
    /// <summary>
    /// The crew index comes from the button name's part before the first underscore, so "3_move"
    /// selects crew 3; a name without a leading number makes int.Parse throw. The marker is a copy
    /// of OtherEffects entry 55, placed at the cursor.
    /// </summary>
    void SelectTacticalCommand(Transform caller)
    {
        tactical_id = int.Parse(caller.name.Split('_')[0]);
        tacticalcurrent = Instantiate(instance.OtherEffects[55].Effect, new Vector3(mouseposition.x, mouseposition.y, -10f), Quaternion.identity) as GameObject;
    }

    /// <summary>
    /// Opens an external page chosen by the clicked button's name; any other name does nothing.
    /// </summary>
    public void socialmedia(Transform soc)
    {
        if (soc.transform.name == "twitter")
        {
            Application.OpenURL("https://social.sample-game.example/twitter");
        }
        else
        if (soc.transform.name == "fb")
        {
            Application.OpenURL("https://social.sample-game.example/facebook");
        }
        else
        if (soc.transform.name == "iki")
        {
            Application.OpenURL("http://wiki.sample-game.example/wiki/Main_Page");
        }
        else
        if (soc.transform.name == "reportBug")
        {
            Application.OpenURL("http://bugs.sample-game.example/mantis/");
        }
        else
        if (soc.transform.name == "quadro")
        {
            Application.OpenURL("http://forum.sample-studio.example/");
        }
        else
        if (soc.transform.name == "relogic")
        {
            Application.OpenURL("http://www.sample-publisher.example/");
        }
    }

    /// <summary>
    /// Counts open shops in the cached activator list, which can be up to a second old.
    /// </summary>
    public int Opens()
    {
        int opens = 0;
        for (int i = 0; i < shop_activators.Count; i++)
        {
            if (shop_activators[i].open)
            {
                opens++;
            }
        }
        return opens;
    }

    public float dampTime = 0.15f;

    /// <summary>
    /// Rescans the scene once per second rather than every frame, which keeps the tag search out of
    /// the per-frame cost; shops created in between are not seen until the next rescan.
    /// </summary>
    void ShopActions()
    {
        if(shop_del < Time.time)
        {
            var actions = GameObject.FindGameObjectsWithTag("shop_action");
            shop_activators.Clear();
            for(int i = 0 ; i < actions.Length;i++)
            {
                shop_activators.Add(actions[i].GetComponent<ShopActivator>());
            }
            shop_del = Time.time + 1f;
        }
    }

    /// <summary>
    /// Shows hover tooltips for the ship item under the cursor, matched against collidedobject from
    /// MouseController earlier in the frame, and only while the ship overlay status is off. Each
    /// flag records whether its panel was placed this call; unplaced panels are parked at 1000. The
    /// y and y2 flags are not set here, so FoodOverlay and BarrelOverlay are parked on every call.
    /// </summary>
    void ShipItemInfoController()
    {
        if (OurShipDATA == null)
        {
            return;
        }
        var x = false;
        var y = false;
        var z = false;
        var raerasjfs = false;
        var y2 = false;
        for (int i = -3; i < 3; i++)
        {
            Vector3 forwardspot = new Vector3(mouseposition.x, mouseposition.y, 0f);
            forwardspot.x = Mathf.Round((forwardspot.x) / 1f) * 1f;
            forwardspot.y = Mathf.Round((forwardspot.y) / 1f) * 1f;
            forwardspot.z = Mathf.Round((forwardspot.z) / 1f) * 1f + i;
            var searchfromname = forwardspot.x.ToString() + "_" + forwardspot.y.ToString() + "_" + forwardspot.z.ToString();

            if (OurShipDATA.ShipItems == null)
            {
                return;
            }
            for (int a = 0; a < OurShipDATA.ShipItems.Length; a++)
            {
                if (OurShipDATA.ShipItems[a] != null && !OurShipDATA.overlaystatus && OurShipDATA.ShipItems[a].gameObject == collidedobject)
                {
                    // Block tiles other than index 48 get a hull bar: current DATA1 over the
                    // template's DATA1, times 2.5, clamped to 0.005..2.5001. For example 30 of 60
                    // gives 0.5 * 2.5 + 0.0001 = 1.2501.
                    if (OurShipDATA.ShipItems[a].collider != null && OurShipDATA.ShipItems[a].TYPE == Tile.TileTypes.Block && OurShipDATA.ShipItems[a].TILE_INDEX != 48)
                    {
                        var ui = HullOverlay.GetComponent<Overlay>();
                        var prc = ((float)(OurShipDATA.ShipItems[a].DATA1) / (float)(instance.Tiles[OurShipDATA.ShipItems[a].TILE_INDEX].DATA1)) * 2.5f + 0.0001f;
                        if (prc < 0.005f) { prc = 0.005f; } else if (prc > 2.5001f) { prc = 2.5001f; }

                        ui.Life.transform.localScale = new Vector3(prc, ui.Life.transform.localScale.y, ui.Life.transform.localScale.z);
                        // When the character overlay is showing, the panel drops one unit lower
                        // (-1.5 instead of -0.5) so the two panels do not cover each other.
                        if (CharOverlay.enabled == false)
                        {
                            HullOverlay.transform.position = mouseposition + new Vector3(3.5f, -0.5f, -390f);
                        }
                        else
                        {
                            HullOverlay.transform.position = mouseposition + new Vector3(3.5f, -1.5f, -390f);
                        }
                        x = true;
                    }
                    // Food and drinks use the same bar formula without the clamp, label the tile
                    // with its template name, and mark it as ready to consume.
                    if (OurShipDATA.ShipItems[a].TYPE == Tile.TileTypes.Food ||
                        OurShipDATA.ShipItems[a].TYPE == Tile.TileTypes.DrinkBottle ||
                        OurShipDATA.ShipItems[a].TYPE == Tile.TileTypes.DrinkMedicineBottle)
                    {
                        var ui = CannonOverlay.GetComponent<Overlay>();

                        var prc = ((float)(OurShipDATA.ShipItems[a].DATA1) / (float)(Tiles[OurShipDATA.ShipItems[a].TILE_INDEX].DATA1)) * 2.5f + 0.0001f;
                        ui.Life.transform.localScale = new Vector3(prc, ui.Life.transform.localScale.y, ui.Life.transform.localScale.z);
                        ui.Nimi.text = Tiles[OurShipDATA.ShipItems[a].TILE_INDEX].NAME;
                        ui.Nimi2.text = "READY TO CONSUME";
                        if (CharOverlay.enabled == false)
                        {
                            CannonOverlay.transform.position = mouseposition + new Vector3(3.5f, -0.5f, -390f);
                        }
                        else
                        {
                            CannonOverlay.transform.position = mouseposition + new Vector3(3.5f, -1.5f, -390f);
                        }
                        z = true;
                    }
                    else
                    if (OurShipDATA.ShipItems[a].TYPE == Tile.TileTypes.RawFood)
                    {
                        var ui = CannonOverlay.GetComponent<Overlay>();

                        var prc = ((float)(OurShipDATA.ShipItems[a].DATA1) / (float)(Tiles[OurShipDATA.ShipItems[a].TILE_INDEX].DATA1)) * 2.5f + 0.0001f;
                        ui.Life.transform.localScale = new Vector3(prc, ui.Life.transform.localScale.y, ui.Life.transform.localScale.z);
                        ui.Nimi.text = Tiles[OurShipDATA.ShipItems[a].TILE_INDEX].NAME;
                        ui.Nimi2.text = "NEEDS PREPARATION";
                        if (CharOverlay.enabled == false)
                        {
                            CannonOverlay.transform.position = mouseposition + new Vector3(3.5f, -0.5f, -390f);
                        }
                        else
                        {
                            CannonOverlay.transform.position = mouseposition + new Vector3(3.5f, -1.5f, -390f);
                        }
                        z = true;
                    }
                    else
                    if (OurShipDATA.ShipItems[a].TYPE == Tile.TileTypes.ToiletPaper)
                    {
                        var ui = CannonOverlay.GetComponent<Overlay>();

                        var prc = ((float)(OurShipDATA.ShipItems[a].DATA1) / (float)(Tiles[OurShipDATA.ShipItems[a].TILE_INDEX].DATA1)) * 2.5f + 0.0001f;
                        ui.Life.transform.localScale = new Vector3(prc, ui.Life.transform.localScale.y, ui.Life.transform.localScale.z);
                        ui.Nimi.text = Tiles[OurShipDATA.ShipItems[a].TILE_INDEX].NAME;
                        ui.Nimi2.text = "STACKS";
                        if (CharOverlay.enabled == false)
                        {
                            CannonOverlay.transform.position = mouseposition + new Vector3(3.5f, -0.5f, -390f);
                        }
                        else
                        {
                            CannonOverlay.transform.position = mouseposition + new Vector3(3.5f, -1.5f, -390f);
                        }
                        z = true;
                    }
                    else
                    if (OurShipDATA.ShipItems[a].TYPE == Tile.TileTypes.ToiletBowl)
                    {
                        var ui = CannonOverlay.GetComponent<Overlay>();

                        // Toilet bowls and cow buckets measure DATA1 against the template's DATA2
                        // rather than DATA1, so the bar fills toward a different capacity field.
                        var prc = ((float)(OurShipDATA.ShipItems[a].DATA1) / (float)(Tiles[OurShipDATA.ShipItems[a].TILE_INDEX].DATA2)) * 2.5f + 0.0001f;
                        ui.Life.transform.localScale = new Vector3(prc, ui.Life.transform.localScale.y, ui.Life.transform.localScale.z);
                        ui.Nimi.text = Tiles[OurShipDATA.ShipItems[a].TILE_INDEX].NAME;
                        ui.Nimi2.text = "POOPS";
                        if (CharOverlay.enabled == false)
                        {
                            CannonOverlay.transform.position = mouseposition + new Vector3(3.5f, -0.5f, -390f);
                        }
                        else
                        {
                            CannonOverlay.transform.position = mouseposition + new Vector3(3.5f, -1.5f, -390f);
                        }
                        z = true;
                    }
                    else
                    if (OurShipDATA.ShipItems[a].TYPE == Tile.TileTypes.CowBucket)
                    {
                        var ui = CannonOverlay.GetComponent<Overlay>();

                        var prc = ((float)(OurShipDATA.ShipItems[a].DATA1) / (float)(Tiles[OurShipDATA.ShipItems[a].TILE_INDEX].DATA2)) * 2.5f + 0.0001f;
                        ui.Life.transform.localScale = new Vector3(prc, ui.Life.transform.localScale.y, ui.Life.transform.localScale.z);
                        ui.Nimi.text = Tiles[OurShipDATA.ShipItems[a].TILE_INDEX].NAME;
                        ui.Nimi2.text = "MILK";
                        if (CharOverlay.enabled == false)
                        {
                            CannonOverlay.transform.position = mouseposition + new Vector3(3.5f, -0.5f, -390f);
                        }
                        else
                        {
                            CannonOverlay.transform.position = mouseposition + new Vector3(3.5f, -1.5f, -390f);
                        }
                        z = true;
                    }
                    else
                    {
                        // Anything not matched above reaches this branch, including blocks;
                        // structural and decorative types leave through continue and get no info
                        // panel.
                        if (OurShipDATA.ShipItems[a].TYPE == Tile.TileTypes.Door ||
                            OurShipDATA.ShipItems[a].TYPE == Tile.TileTypes.DoorOpen ||
                            OurShipDATA.ShipItems[a].TYPE == Tile.TileTypes.Ladder ||
                            OurShipDATA.ShipItems[a].TYPE == Tile.TileTypes.Decoration ||
                            OurShipDATA.ShipItems[a].TYPE == Tile.TileTypes.Wall ||
                            OurShipDATA.ShipItems[a].TYPE == Tile.TileTypes.Mast ||
                            OurShipDATA.ShipItems[a].TYPE == Tile.TileTypes.Flag ||
                            OurShipDATA.ShipItems[a].TYPE == Tile.TileTypes.Sail)
                        {
                            continue;
                        }

                        // Tile index 48 always gets the fixed "Destroyed Hull" caption instead of
                        // the template's info text.
                        if (OurShipDATA.ShipItems[a].TILE_INDEX == 48)
                        {
                            var ui = CannonGunOverlay.GetComponent<Overlay>();
                            ui.Nimi.text = "Destroyed Hull";
                            CannonGunOverlay.transform.position = mouseposition + new Vector3(3.5f, -0.5f, -390f);
                            raerasjfs = true;
                        }
                        else
                        {
                            // If a hull bar was already placed in this pass, the info panel is
                            // skipped, so a healthy block shows only its hull bar.
                            if (x)
                            {
                            }
                            else
                            {

                                var ui = CannonGunOverlay.GetComponent<Overlay>();
                                ui.Nimi.text = Tiles[OurShipDATA.ShipItems[a].TILE_INDEX].INFO;
                                CannonGunOverlay.transform.position = mouseposition + new Vector3(3.5f, -0.5f, -390f);
                                raerasjfs = true;
                            }
                        }
                    }
                }
            }
        }
        // Moving a panel to 1000 on every axis hides it without disabling it, so the next hover
        // only needs to move it back.
        if (!z)
        {
            CannonOverlay.transform.position = new Vector3(1000f, 1000f, 1000f);
        }
        if (!x)
        {
            HullOverlay.transform.position = new Vector3(1000f, 1000f, 1000f);
        }
        if (!y)
        {
            FoodOverlay.transform.position = new Vector3(1000f, 1000f, 1000f);
        }
        if (!raerasjfs)
        {
            CannonGunOverlay.transform.position = new Vector3(1000f, 1000f, 1000f);
        }
        if (!y2)
        {
            BarrelOverlay.transform.position = new Vector3(1000f, 1000f, 1000f);
        }
    }

    /// <summary>
    /// Takes the part after the first underscore, so a button named "command_move" yields "move";
    /// MouseController rebuilds "command_" plus this value to find the icon to copy. A name without
    /// an underscore makes the index throw.
    /// </summary>
    internal void SelectGeneralCommand(Transform caller)
    {
        var n = caller.gameObject.name.Split('_');
        selected_command = n[1];
    }

    /// <summary>
    /// True as soon as one direct child of the player ship sits on the Block layer and is tagged
    /// "tile"; other tiles such as walls do not count.
    /// </summary>
    public bool PlayerHasShip
    {
        get
        {
            foreach (Transform c in OurShipDATA.gameObject.transform)
            {
                if (c.gameObject.layer == LayerMask.NameToLayer("Block") && c.gameObject.tag.Equals("tile"))
                {
                    return true;
                }
            }
            return false;
        }
    }

    /// <summary>
    /// Throttle time shared by command handling: a move or attack preview can appear at most once a
    /// second, and other commands run at most every half second.
    /// </summary>
    float raddelay = 0f;

    /// <summary>
    /// Cleared at the start of every MouseController call and set only when the cursor ray hits
    /// something, so ShipItemInfoController sees null when nothing is under the cursor.
    /// </summary>
    internal GameObject collidedobject;

    /// <summary>
    /// Casts a ray from the cursor and does everything inside a hit. Command previews and
    /// execution, the interact key, camera hotkeys, cheats, the tutorial toggle, camera panning,
    /// menu keys and camera smoothing all require a hit. When the cursor is over nothing, none of
    /// these run that frame. The method also returns early while a notification is showing.
    /// </summary>
    void MouseController()
    {
        if (NotificationSystem.instance.IsShowingMessage || !PlayerInputEnabled)
        {
            return;
        }

        collidedobject = null;

        Ray ray = MainCamera.ScreenPointToRay(Input.mousePosition);
        RaycastHit hit = new RaycastHit();

        //ATTACK,MOVE
        if (Physics.Raycast(ray, out hit))
        {
            // z is zeroed so the stored cursor point lies on the gameplay plane.
            mouseposition = new Vector3(hit.point.x, hit.point.y, 0f);

            if (!Simulation.instance.menu)
            {
                // Commands are handled only when the screen fader is fully transparent, so nothing
                // can be issued during a fade.
                if (STATE.instance.FaderTweener.alpha == 0f)
                {
                    if (selected_command != string.Empty && Input.GetMouseButton(0))
                    {
                        // Move and attack are drag commands: the first held frame copies the
                        // command's icon at half scale as a preview, and later frames move it to
                        // the cursor at z -17 until the button is released.
                        if (selected_command == "move")
                        {
                            if (commandpre == null && raddelay < Time.time)
                            {
                                raddelay = Time.time + 1f;
                                var asd = Instantiate(UnityEngine.GameObject.Find("command_" + selected_command).gameObject) as GameObject;
                                asd.collider.enabled = false;
                                asd.GetComponent<TweenScale>().enabled = false;
                                asd.transform.localScale = new Vector3(0.5f, 0.5f, 0.5f);
                                commandpre = asd;
                            }
                            else
                            {
                                if (commandpre != null)
                                {
                                    commandpre.transform.position = instance.mouseposition + new Vector3(0f, 0f, -17f);
                                }
                            }
                        }
                        else
                        if (selected_command == "attack")
                        {
                            if (commandpre == null && raddelay < Time.time)
                            {
                                raddelay = Time.time + 1f;
                                var asd = Instantiate(UnityEngine.GameObject.Find("command_" + selected_command).gameObject) as GameObject;
                                asd.collider.enabled = false;
                                asd.GetComponent<TweenScale>().enabled = false;
                                asd.transform.localScale = new Vector3(0.5f, 0.5f, 0.5f);
                                commandpre = asd;
                            }
                            else
                            {
                                if (commandpre != null)
                                {
                                    commandpre.transform.position = instance.mouseposition + new Vector3(0f, 0f, -17f);
                                }
                            }
                        }
                        else
                        {
                            // Any other command runs on the first held frame; a preview left over
                            // from an earlier move or attack is removed first with effect 18.
                            if (commandpre != null)
                            {
                                instance.OtherEffect(mouseposition + new Vector3(0f, 0f, -17f), 18);
                                Destroy(commandpre);
                                commandpre = null;
                            }


                            if (raddelay < Time.time)
                            {
                                // With no pirate selected, the command is not run, and it is still
                                // cleared below, so the player must pick it again.
                                if (instance.selected_pirate != -1)
                                {
                                    raddelay = Time.time + 0.5f;
                                    SFX.instance.PlaySound2("click", false, Vector3.zero, UnityEngine.Random.Range(0.8f, 1.2f));

                                    var dat = instance.OurShipDATA.Crew[instance.selected_pirate];

                                    // Interact uses the selected pirate, while plunder, capture
                                    // and mount go to the radial controller without a pirate
                                    // argument.
                                    if (selected_command == "interact" && dat != null)
                                    {
                                        OnInteractCommand(dat);
                                    }
                                    else
                                    {
                                        Debug.Log("Didn't interact!");
                                    }


                                    if (selected_command == "plunder")
                                    {
                                        instance.RadialOverlay.GetComponent<RadialController>().COMMAND_PLUNDER();
                                    }

                                    if (selected_command == "capture")
                                    {
                                        instance.RadialOverlay.GetComponent<RadialController>().COMMAND_CAPTURE();
                                    }

                                    if (selected_command == "mount")
                                    {
                                        instance.RadialOverlay.GetComponent<RadialController>().COMMAND_MOUNT();
                                    }

                                    if (selected_command == "tutorial")
                                    {
                                        Debug.Log("Open or Close tutorial!");
                                        // The same toggle as F1; opening it also calls PauseManual
                                        // when the simulation is paused.
                                        if (Tutorial.gameObject.transform.localPosition == Vector3.zero)
                                        {
                                            Tutorial.gameObject.transform.localPosition = new Vector3(10000f, 10000f, 10000f);
                                            Tutorial.gameObject.GetComponent<TutorialWindow>().CloseContentPage();
                                        }
                                        else
                                        {
                                            Tutorial.gameObject.transform.localPosition = Vector3.zero;
                                            if (Simulation.instance.pause == true)
                                            {
                                                Simulation.instance.PauseManual();
                                            }
                                        }
                                    }
                                    if (selected_command == "shovel")
                                    {
                                        Debug.Log("Shovel that stuff!");
                                        OnShovelCommand();
                                    }
                                }
                            }
                            // Clearing here means a non-drag command runs at most once per
                            // selection, even though this branch is entered on every held frame.
                            selected_command = string.Empty;
                        }
                    }
                    else
                    {
                        // Reached once the button is released, or when no command is pending; a
                        // live preview means a move or attack drag has just been dropped.
                        if (commandpre != null)
                        {
                            instance.OtherEffect(mouseposition + new Vector3(0f, 0f, -17f), 18);
                            Destroy(commandpre);
                            commandpre = null;
                            if (selected_command == "move" && PauseMenu.instance.SelectedGroups.Count > 0)//0 selected = same as 10 selected.
                            {
                                Debug.Log("Move command");
                                instance.RadialOverlay.GetComponent<RadialController>().grappled = false;
                                // A move drop runs grapple, move and attack in that order for the
                                // selected groups, with the grapple flag reset before and after.
                                instance.RadialOverlay.GetComponent<RadialController>().COMMAND_GRAPPLE(instance.mouseposition, -1);
                                instance.RadialOverlay.GetComponent<RadialController>().COMMAND_MOVE(instance.mouseposition);
                                instance.RadialOverlay.GetComponent<RadialController>().COMMAND_ATTACK();
                                instance.RadialOverlay.GetComponent<RadialController>().grappled = false;
                            }
                            else if (PauseMenu.instance.SelectedGroups.Count == 0)
                            {
                                Simulation.instance.AddAccuire(Language.GetTranslation("You don't have any pirate group selected!"));
                            }
                            // Attack is issued on release whether or not a group is selected,
                            // unlike move.
                            if (selected_command == "attack")
                            {
                                instance.RadialOverlay.GetComponent<RadialController>().COMMAND_ATTACK();
                            }
                            selected_command = string.Empty;
                        }
                    }
                }
            }

            // Stored after command handling; ShipItemInfoController reads it later in the same
            // Update.
            collidedobject = hit.collider.gameObject;

            // Hotkeys are ignored in the island generator's menu and while a UI text field has
            // focus, so typing a name does not trigger them.
            if (!IslandGenerator.instance.menu && !UICamera.inputHasFocus)
            {
                if(Input.GetButtonDown("Interact"))
                {
                    OnInteractCommand(instance.OurShipDATA.Captain);
                }

                // Checked with GetKey, so holding C re-centres every frame.
                if (Input.GetKey(KeyCode.C))
                {
                    CenterCameraOnCaptain();
                }

                if (Input.GetKeyDown(KeyCode.F8))
                {
                    if (Beta)
                    {
                        // F8 toggles cheats only in beta builds; elsewhere it forces them off and
                        // shows a refusal message.
                        if (!CheatsEnabled)
                        {
                            Simulation.instance.AddAccuire(Language.GetTranslation("[ffff77]Cheats enabled! New keyboard commands available"));
                            instance.CheatsEnabled = true;
                        }
                        else
                        {
                            Simulation.instance.AddAccuire(Language.GetTranslation("[ffff77]Cheats disabled."));
                            instance.CheatsEnabled = false;
                        }
                    }
                    else
                    {
                        instance.CheatsEnabled = false;
                        Simulation.instance.AddAccuire(Language.GetTranslation("[ffff77]I\'m sorry Captain Dave, I\'m afraid I can\'t do that..."));
                    }
                }

                if (Input.GetKeyDown(KeyCode.F1))
                {
                    if (Tutorial.gameObject.transform.localPosition == Vector3.zero)
                    {
                        Tutorial.gameObject.transform.localPosition = new Vector3(10000f, 10000f, 10000f);
                        Tutorial.gameObject.GetComponent<TutorialWindow>().CloseContentPage();
                    }
                    else
                    {
                        Tutorial.gameObject.transform.localPosition = Vector3.zero;
                    }
                }

                if (CheatsEnabled)
                {
                    // The cheat handler is optional: without a CheatsHandler component on this
                    // object, enabled cheats have no effect.
                    CheatsHandler cheats = base.GetComponent<CheatsHandler>();
                    if (cheats != null)
                    {
                        cheats.HandleCheatsInput();
                    }
                }

                // Horizontal pan speed is 60000 units per second, or 15000 with Shift. While the
                // simulation is paused, a fixed step of 0.01 replaces the frame time, giving 600
                // (or 150) units per frame.
                var speeds = 60000f;
                if (Input.GetKey(KeyCode.LeftShift) || Input.GetKey(KeyCode.RightShift))
                {
                    speeds /= 4f;
                }

                var moveupt = new Vector3(speeds, 0f, 0f) * Time.deltaTime;
                if (Simulation.instance.pause)
                {
                    moveupt = new Vector3(speeds, 0f, 0f) * 0.01f;
                }

                // Only one pan direction applies per frame, in the order right, left, up, down.
                bool panned = false;

                if (Input.GetButton("PanCameraRight") && PauseMenu.instance.menu != "WORLD MAP")
                {
                    // The x limits of 700000 and 1040000 are checked against the holder's current
                    // position, not the target, so the target can move one step past a limit
                    // before further panning stops.
                    if (CAMERA_HOLDER.transform.localPosition.x < 1040000f)
                    {
                        // Vector3.zero in point means there is no target yet, so the first pan
                        // starts from the holder's own position and later pans build on the
                        // pending target.
                        if (point != Vector3.zero)
                        {
                            point = point + moveupt;
                        }
                        else
                        {
                            point = CAMERA_HOLDER.transform.localPosition + moveupt;
                        }
                        cameramove = true;
                        panned = true;
                    }


                }

                if (!panned && Input.GetButton("PanCameraLeft") && PauseMenu.instance.menu != "WORLD MAP")
                {
                    if (CAMERA_HOLDER.transform.localPosition.x > 700000f)
                    {
                        if (point != Vector3.zero)
                        {
                            point = point - moveupt;
                        }
                        else
                        {
                            point = CAMERA_HOLDER.transform.localPosition - moveupt;
                        }
                        cameramove = true;
                        panned = true;
                    }
                }

                if (!panned && Input.GetButton("PanCameraUp"))
                {
                    // Vertical steps are 5000 when starting from the holder and 3000 when
                    // extending a pending target; only upward motion has a fixed limit, because
                    // downward motion is clamped later by the original height.
                    if (CAMERA_HOLDER.transform.localPosition.y < 25000f && PauseMenu.instance.menu != "WORLD MAP")
                    {
                        if (point != Vector3.zero)
                        {
                            point = point + new Vector3(0f, 3000f, 0f);
                        }
                        else
                        {
                            point = CAMERA_HOLDER.transform.localPosition + new Vector3(0f, 5000f, 0f);
                        }

                        cameramovedelay = Time.time + 0.1f;
                        cameramove = true;
                        panned = true;
                    }
                }

                if (!panned)
                {
                    if (Input.GetButton("PanCameraDown") && PauseMenu.instance.menu != "WORLD MAP")
                    {
                        if (point != Vector3.zero)
                        {
                            point = point - new Vector3(0f, 3000f, 0f);
                        }
                        else
                        {
                            point = CAMERA_HOLDER.transform.localPosition - new Vector3(0f, 5000f, 0f);
                        }

                        cameramovedelay = Time.time + 0.1f;
                        cameramove = true;
                    }
                    else
                    {
                        // With no pan key held, the move and drag flags are cleared, but a pending
                        // target is still smoothed toward below.
                        cameramove = false;
                        dragging = false;
                    }
                }
            }

            // Arrow keys and the scroll wheel page through the menu cards only while some pause
            // menu is open.
            if (!PauseMenu.instance.menu.Equals(string.Empty))
            {
                HandleMenuKeyboardInput();
            }

            if (point != Vector3.zero)
            {
                // The target is clamped so the camera never goes below its starting height. While
                // paused it snaps and the target is dropped; otherwise SmoothDamp eases over about
                // 0.05 seconds using the velocity field, and the target is kept for the next
                // frame.
                var po = point;

                if (Simulation.instance.pause)
                {
                    if (originalholderpos.y > po.y)
                    {
                        po = new Vector3(po.x, originalholderpos.y, po.z);
                    }
                    CAMERA_HOLDER.transform.localPosition = po;
                    point = Vector3.zero;
                }
                else
                {
                    if (originalholderpos.y > po.y)
                    {
                        po = new Vector3(po.x, originalholderpos.y, po.z);
                    }
                    CAMERA_HOLDER.transform.localPosition = Vector3.SmoothDamp(CAMERA_HOLDER.transform.localPosition, po, ref velocity, 0.05f);
                    point = po;
                }
            }
            // The water shader's reflection offset is the starting local height minus the holder's
            // current world height, so it changes as the camera moves vertically.
            water2d.renderer.material.SetFloat("_ReflectionY", (instance.originalholderpos.y - instance.CAMERA_HOLDER.transform.position.y) * 1f);
        }
    }

    /// <summary>
    /// Keyboard controls navigation of the pirate menu
    /// </summary>
    void HandleMenuKeyboardInput()
    {
        // Up or wheel-up goes to the previous card and down or wheel-down to the next, wrapping at
        // either end; after each step the list and card are redrawn and a click plays at a random
        // pitch.
        if (PauseMenu.instance.ShowingPirateCard)
        {
            if (Input.GetKeyDown((KeyCode.UpArrow)) || Input.GetAxis("Mouse ScrollWheel") > 0f)
            {
                PauseMenu.instance.lastindex = ScrollPirateCardIndices(PauseMenu.instance.lastindex, true);
                PauseMenu.instance.ShowCrew();
                PauseMenu.instance.ShowPirateCard(PauseMenu.instance.lastindex);
                SFX.instance.PlaySound2("click", false, Vector3.zero, UnityEngine.Random.Range(0.7f, 1.3f));
            }
            if (Input.GetKeyDown((KeyCode.DownArrow)) || Input.GetAxis("Mouse ScrollWheel") < 0f)
            {
                PauseMenu.instance.lastindex = ScrollPirateCardIndices(PauseMenu.instance.lastindex, false);
                PauseMenu.instance.ShowCrew();
                PauseMenu.instance.ShowPirateCard(PauseMenu.instance.lastindex);
                SFX.instance.PlaySound2("click", false, Vector3.zero, UnityEngine.Random.Range(0.7f, 1.3f));
            }
        }

        if (PauseMenu.instance.ShowingAnimalCard)
        {
            if (Input.GetKeyDown((KeyCode.UpArrow)) || Input.GetAxis("Mouse ScrollWheel") > 0f)
            {
                PauseMenu.instance.lastindex = ScrollAnimalCardIndices(PauseMenu.instance.lastindex, true);
                PauseMenu.instance.ShowParrots();
                PauseMenu.instance.ShowAnimalCard(PauseMenu.instance.lastindex);
                SFX.instance.PlaySound2("click", false, Vector3.zero, UnityEngine.Random.Range(0.7f, 1.3f));
            }
            if (Input.GetKeyDown((KeyCode.DownArrow)) || Input.GetAxis("Mouse ScrollWheel") < 0f)
            {
                PauseMenu.instance.lastindex = ScrollAnimalCardIndices(PauseMenu.instance.lastindex, false);
                PauseMenu.instance.ShowParrots();
                PauseMenu.instance.ShowAnimalCard(PauseMenu.instance.lastindex);
                SFX.instance.PlaySound2("click", false, Vector3.zero, UnityEngine.Random.Range(0.7f, 1.3f));
            }
        }
    }

    /// <summary>
    /// Moves the holder's world x to the first crew member on the captain team, keeping its height
    /// and depth. It then copies the holder position into point so the smoothing in MouseController
    /// does not pull the camera back. It also clears the camera-centre tutorial hint if that hint
    /// is showing.
    /// </summary>
    public void CenterCameraOnCaptain()
    {
        foreach (Pirate p in OurShipDATA.Crew)
        {
            if (p.Team == Pirate.Teams.Captain)
            {
                Vector3 pos = p.prefab.transform.position;
                Vector3 _pos = CAMERA_HOLDER.transform.position;
                _pos.x = pos.x;
                CAMERA_HOLDER.transform.position = _pos;
                point = CAMERA_HOLDER.transform.localPosition;

                if (TutorialMarker.instance.CurrentTutSet == TutorialMarker.TutSet.CameraCenter)
                {
                    TutorialMarker.instance.SetTutorialText(Vector3.zero, TutorialMarker.TutSet.Empty);
                }

                break;
            }
        }
    }

	/// <summary>
	/// Takes the point 80% of the way from the player ship's right edge to en: edge x 0 and en x 10
	/// give x 8. Like CenterCameraOnCaptain, it syncs point so the move sticks.
	/// </summary>
	public void CenterCameraOnMiddleOfShips(Vector3 en)
	{
		Vector3 _playerShipPos = instance.OurShipDATA.shipRightEdge;
		
		Vector3 pos = Vector3.Lerp(_playerShipPos,en,0.8f); 
		Vector3 _pos = CAMERA_HOLDER.transform.position;
		_pos.x = pos.x;
		CAMERA_HOLDER.transform.position = _pos;
		point = CAMERA_HOLDER.transform.localPosition;
	}

    #region List Generator

    /// <summary>
    /// Running velocity kept between frames by Vector3.SmoothDamp in MouseController.
    /// </summary>
    Vector3 velocity = Vector3.zero;

    /// <summary>
    /// Pending camera holder target in local space; Vector3.zero means there is none.
    /// </summary>
    internal Vector3 point = Vector3.zero;

    /// <summary>
    /// Collects the indices of crew and captain entries, keeping only animal templates in the
    /// PARROTS menu and only non-animals elsewhere. It finds currentIndex in that list and steps
    /// one place with wrap-around. With indices [0,2,5] and current 5, forward returns 0 and
    /// reverse returns 2. If currentIndex is not in the list, the position starts at 0, so forward
    /// returns the second entry. An empty list makes the final index access throw.
    /// </summary>
    public int ScrollPirateCardIndices(int currentIndex, bool reverse)
    {
        List<int> indices = new List<int>();

        int indiceslocation = 0;
        for (int i = 0; i < OurShipDATA.Crew.size; i++)
        {
            var pi = OurShipDATA.Crew[i];

            if (pi.Team == Pirate.Teams.Crew || pi.Team == Pirate.Teams.Captain)
            {
                if (PauseMenu.instance.menu == "PARROTS")
                {
                    if (Pirates[pi.prefab_index].animal == false)
                    {
                        continue;
                    }
                }
                else
                {
                    if (Pirates[pi.prefab_index].animal)
                    {
                        continue;
                    }
                }
                indices.Add(i);

                if (currentIndex == i)
                {
                    indiceslocation = indices.Count - 1;
                }
            }
        }

        if (reverse)
        {
            indiceslocation--;
            if (indiceslocation < 0)
            {
                indiceslocation = indices.Count - 1;
            }
        }
        else
        {
            indiceslocation++;
            if (indiceslocation >= indices.Count)
            {
                indiceslocation = 0;
            }
        }

        return indices[indiceslocation];
    }

    /// <summary>
    /// Same stepping as ScrollPirateCardIndices, but over entries on the pet team only, with no
    /// animal-template filter. With pets at [3,7], forward from 7 wraps to 3; with no pets the
    /// final access throws.
    /// </summary>
    public int ScrollAnimalCardIndices(int currentIndex, bool reverse)
    {
        List<int> indices = new List<int>();

        int indiceslocation = 0;
        for (int i = 0; i < OurShipDATA.Crew.size; i++)
        {
            var pi = OurShipDATA.Crew[i];

            if (pi.Team == Pirate.Teams.Pet)
            {
                indices.Add(i);

                if (currentIndex == i)
                {
                    indiceslocation = indices.Count - 1;
                }
            }
        }

        if (reverse)
        {
            indiceslocation--;
            if (indiceslocation < 0)
            {
                indiceslocation = indices.Count - 1;
            }
        }
        else
        {
            indiceslocation++;
            if (indiceslocation >= indices.Count)
            {
                indiceslocation = 0;
            }
        }

        return indices[indiceslocation];
    }

    #endregion

    #region Allow Area's

    /// <summary>
    /// Marker objects for cells where a tile may be placed; AllowBuildHere compares their positions
    /// with the cursor cell.
    /// </summary>
    internal List<GameObject> AllowedAreas = new List<GameObject>();

    /// <summary>
    /// Destroys every marker before clearing the list, so no orphan markers stay in the scene.
    /// </summary>
    public void ClearAllowedAreas()
    {
        for (int i = 0; i < AllowedAreas.Count; i++)
        {
            Destroy(AllowedAreas[i]);
        }
        AllowedAreas.Clear();
    }

    /// <summary>
    /// A candidate is rejected if a marker already stands at that position or a block tile occupies
    /// the cell. Candidates use z 11, so the -11 offset checks block tiles around z 0, where
    /// HasBlockTileOnSpot scans z -5 to 4.
    /// </summary>
    public bool HasAllowedLocation(Vector3 position)
    {
        for (int i = 0; i < AllowedAreas.Count; i++)
        {
            if (position == AllowedAreas[i].transform.position)
            {
                return true;
            }
        }

        if (HasBlockTileOnSpot(position + new Vector3(0f, 0f, -11f)))
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// Rebuilds the build markers from the current ship items, caching them in ShipItems. Around
    /// every block, wall or mast it adds markers above and below when the template allows tops, and
    /// left and right when it allows sides. Positions come from each item's ORIGINAL_POS, at z 11,
    /// skipping duplicates and occupied block cells. If no marker was added, one marker at (-17,-7)
    /// marks the first build spot and the info label moves there. Finally every marker with x above
    /// -13 is removed.
    /// </summary>
    public void SetAllowedAreas()
    {
        PauseMenu.instance.SHIPBUILD_INFOLABEL.transform.parent.transform.position = new Vector3(1000f, 1000f, 1000f);

        instance.OurShipDATA.ShipItems = instance.OurShipDATA.GetComponentsInChildren<ShipItemData>();
        GameObject newobj = null;

        var amount = 0;
        for (int i = 0; i < instance.OurShipDATA.ShipItems.Length; i++)
        {
            var shipitem = instance.OurShipDATA.ShipItems[i];
            var tile = Engine.instance.Tiles[shipitem.TILE_INDEX];
            if (shipitem != null)
            {
                if (tile.TYPE == Tile.TileTypes.Block || tile.TYPE == Tile.TileTypes.Wall || tile.TYPE == Tile.TileTypes.Mast)
                {
                    var pos = instance.OurShipDATA.ShipItems[i].ORIGINAL_POS;
                    if (tile.EDITOR_TOPS)
                    {
                        if (!HasAllowedLocation(new Vector3(pos.x, pos.y - 1f, 11f)))
                        {
                            newobj = Instantiate(AllowArea) as GameObject;
                            newobj.transform.localPosition = new Vector3(pos.x, pos.y - 1f, 11f);
                            amount++;
                            AllowedAreas.Add(newobj);
                        }
                        if (!HasAllowedLocation(new Vector3(pos.x, pos.y + 1f, 11f)))
                        {
                            newobj = Instantiate(AllowArea) as GameObject;
                            newobj.transform.localPosition = new Vector3(pos.x, pos.y + 1f, 11f);
                            amount++;
                            AllowedAreas.Add(newobj);
                        }
                    }

                    if (tile.EDITOR_SIDES)
                    {
                        if (!HasAllowedLocation(new Vector3(pos.x - 1f, pos.y, 11f)))
                        {
                            newobj = Instantiate(AllowArea) as GameObject;
                            newobj.transform.localPosition = new Vector3(pos.x - 1f, pos.y, 11f);
                            amount++;
                            AllowedAreas.Add(newobj);
                        }
                        if (!HasAllowedLocation(new Vector3(pos.x + 1f, pos.y, 11f)))
                        {
                            newobj = Instantiate(AllowArea) as GameObject;
                            newobj.transform.localPosition = new Vector3(pos.x + 1f, pos.y, 11f);
                            amount++;
                            AllowedAreas.Add(newobj);
                        }
                    }

                }
            }
        }

        Debug.Log("SetAllowedAreas -> " + instance.OurShipDATA.ShipItems.Length + " " + amount);

        // An empty ship produces no neighbours, so this single starting marker is the only place
        // the first tile can go.
        if (amount == 0)
        {
            newobj = Instantiate(AllowArea) as GameObject;
            newobj.transform.localPosition = new Vector3(-17f, -7f, 11f);
            AllowedAreas.Add(newobj);
            PauseMenu.instance.SHIPBUILD_INFOLABEL.transform.parent.transform.position = new Vector3(newobj.transform.localPosition.x, newobj.transform.localPosition.y, -60f);
        }


        //Remove unused current position areas
        for (int i = 0; i < AllowedAreas.Count; i++)
        {
            // The build area ends at x -13: a side marker at -12 next to a block at -13 is
            // removed, while one at -13 stays. i is decremented after RemoveAt so the element that
            // moved into slot i is not skipped.
            if (AllowedAreas[i].transform.localPosition.x > -13f)
            {
                Destroy(AllowedAreas[i]);
                AllowedAreas.RemoveAt(i);
                i--;
            }
        }
    }

    /// <summary>
    /// Marker coordinates are truncated to int and compared with the snapped cell; because markers
    /// sit on whole numbers, the truncation does not shift them.
    /// </summary>
    bool AllowBuildHere(int x, int y, Tile tile)
    {
        for (int i = 0; i < AllowedAreas.Count; i++)
        {
            if ((int)AllowedAreas[i].transform.localPosition.x == x)
            {
                if ((int)AllowedAreas[i].transform.localPosition.y == y)
                {
                    return true;
                }
            }
        }
        return false;
    }

    #endregion

    #region Ship builder

    /// <summary>
    /// If a tile with this exact "x_y_z" name exists, it is rotated instead of a new one being
    /// placed: solid tiles turn 90 degrees about z, trigger tiles flip 180 degrees about y.
    /// Otherwise the tile must pass gravity support, the build markers and the flag or sail mast
    /// rules before it is built. A successful build animates the drop-in, rebuilds the markers,
    /// queues a graph rebuild and takes one tile from the inventory.
    /// </summary>
    void ShipBuilderPlaceTile(Tile tile, Vector3 newPosition)
    {
        var special = OurShip.transform.FindChild(newPosition.x.ToString() + "_" + newPosition.y.ToString() + "_" + newPosition.z.ToString());
        if (special != null)
        {
            if (special.collider.isTrigger == false)
            {
                Debug.Log("rotate block");
                special.transform.Rotate(new Vector3(0f, 0f, 1f), 90f, Space.Self);
            }
            else
            {
                special.transform.Rotate(new Vector3(0f, 1f, 0f), 180f, Space.Self);
            }
            // Rotating a block changes its shape, so the player ship graph is rebuilt next frame
            // just as after a delete.
            DeletedTile = true;
        }
        else
        {
            if (tile.INDEX > 0)
            {
                // Gravity tiles need a table or a block directly below (y - 1); otherwise the
                // placement is refused with a message.
                if (tile.GRAVITY && !HasTableOnSpot(new Vector3(newPosition.x, newPosition.y - 1f, newPosition.z)) && !HasBlockTileOnSpot(new Vector3(newPosition.x, newPosition.y - 1f, newPosition.z)))
                {
                    DisplayText(Color.white, "This ship item cant float!", 1f, mouseposition + new Vector3(0f, 0f, -100f), new Vector3(0f, 0f, 0f));
                    // DisplayText has just pushed the message throttle one second ahead; resetting
                    // it to 0 lets the next warning appear at once.
                    chatbubbledelay = 0f;
                    return;
                }

                if (special == null)
                {
                    //checks if area is viable build area
                    if (!AllowBuildHere((int)newPosition.x, (int)newPosition.y, tile))
                    {
                        return;
                    }

                    // A flag needs mast tiles, and nothing but mast tiles, in five cells: its own
                    // row, the two rows above and the two rows below.
                    if (tile.TYPE == Tile.TileTypes.Flag)
                    {
                        if (!HasOnlyTileOnSpot(new Vector3(newPosition.x, newPosition.y, newPosition.z), Tile.TileTypes.Mast))
                        {
                            DisplayText(Color.white, "Place on a mast with good visibility (height 3 blocks)!", 1f, mouseposition + new Vector3(0f, 0f, -100f), new Vector3(0f, 0f, 0f));
                            chatbubbledelay = 0f;
                            return;
                        }
                        if (!HasOnlyTileOnSpot(new Vector3(newPosition.x, newPosition.y + 1f, newPosition.z), Tile.TileTypes.Mast))
                        {
                            DisplayText(Color.white, "Place on a mast with good visibility (height 3 blocks)!", 1f, mouseposition + new Vector3(0f, 0f, -100f), new Vector3(0f, 0f, 0f));
                            chatbubbledelay = 0f;
                            return;
                        }
                        if (!HasOnlyTileOnSpot(new Vector3(newPosition.x, newPosition.y + 2f, newPosition.z), Tile.TileTypes.Mast))
                        {
                            DisplayText(Color.white, "Place on a mast with good visibility (height 3 blocks)!", 1f, mouseposition + new Vector3(0f, 0f, -100f), new Vector3(0f, 0f, 0f));
                            chatbubbledelay = 0f;
                            return;
                        }

                        if (!HasOnlyTileOnSpot(new Vector3(newPosition.x, newPosition.y - 1f, newPosition.z), Tile.TileTypes.Mast))
                        {
                            DisplayText(Color.white, "Place on a mast with good visibility (height 3 blocks)!", 1f, mouseposition + new Vector3(0f, 0f, -100f), new Vector3(0f, 0f, 0f));
                            chatbubbledelay = 0f;
                            return;
                        }
                        if (!HasOnlyTileOnSpot(new Vector3(newPosition.x, newPosition.y - 2f, newPosition.z), Tile.TileTypes.Mast))
                        {
                            DisplayText(Color.white, "Place on a mast with good visibility (height 3 blocks)!", 1f, mouseposition + new Vector3(0f, 0f, -100f), new Vector3(0f, 0f, 0f));
                            chatbubbledelay = 0f;
                            return;
                        }
                    }

                    // A sail needs mast-only cells from one row above down to six rows below,
                    // eight cells in all, counting its own row.
                    if (tile.TYPE == Tile.TileTypes.Sail)
                    {
                        if (!HasOnlyTileOnSpot(new Vector3(newPosition.x, newPosition.y, newPosition.z), Tile.TileTypes.Mast))
                        {
                            DisplayText(Color.white, "Place on a mast with good visibility (height 8 blocks)!", 1f, mouseposition + new Vector3(0f, 0f, -100f), new Vector3(0f, 0f, 0f));
                            chatbubbledelay = 0f;
                            return;
                        }
                        if (!HasOnlyTileOnSpot(new Vector3(newPosition.x, newPosition.y + 1f, newPosition.z), Tile.TileTypes.Mast))
                        {
                            DisplayText(Color.white, "Place on a mast with good visibility (height 8 blocks)!", 1f, mouseposition + new Vector3(0f, 0f, -100f), new Vector3(0f, 0f, 0f));
                            chatbubbledelay = 0f;
                            return;
                        }

                        if (!HasOnlyTileOnSpot(new Vector3(newPosition.x, newPosition.y - 1f, newPosition.z), Tile.TileTypes.Mast))
                        {
                            DisplayText(Color.white, "Place on a mast with good visibility (height 8 blocks)!", 1f, mouseposition + new Vector3(0f, 0f, -100f), new Vector3(0f, 0f, 0f));
                            chatbubbledelay = 0f;
                            return;
                        }
                        if (!HasOnlyTileOnSpot(new Vector3(newPosition.x, newPosition.y - 2f, newPosition.z), Tile.TileTypes.Mast))
                        {
                            DisplayText(Color.white, "Place on a mast with good visibility (height 8 blocks)!", 1f, mouseposition + new Vector3(0f, 0f, -100f), new Vector3(0f, 0f, 0f));
                            chatbubbledelay = 0f;
                            return;
                        }
                        if (!HasOnlyTileOnSpot(new Vector3(newPosition.x, newPosition.y - 3f, newPosition.z), Tile.TileTypes.Mast))
                        {
                            DisplayText(Color.white, "Place on a mast with good visibility (height 8 blocks)!", 1f, mouseposition + new Vector3(0f, 0f, -100f), new Vector3(0f, 0f, 0f));
                            chatbubbledelay = 0f;
                            return;
                        }
                        if (!HasOnlyTileOnSpot(new Vector3(newPosition.x, newPosition.y - 4f, newPosition.z), Tile.TileTypes.Mast))
                        {
                            DisplayText(Color.white, "Place on a mast with good visibility (height 8 blocks)!", 1f, mouseposition + new Vector3(0f, 0f, -100f), new Vector3(0f, 0f, 0f));
                            chatbubbledelay = 0f;
                            return;
                        }
                        if (!HasOnlyTileOnSpot(new Vector3(newPosition.x, newPosition.y - 5f, newPosition.z), Tile.TileTypes.Mast))
                        {
                            DisplayText(Color.white, "Place on a mast with good visibility (height 8 blocks)!", 1f, mouseposition + new Vector3(0f, 0f, -100f), new Vector3(0f, 0f, 0f));
                            chatbubbledelay = 0f;
                            return;
                        }
                        if (!HasOnlyTileOnSpot(new Vector3(newPosition.x, newPosition.y - 6f, newPosition.z), Tile.TileTypes.Mast))
                        {
                            DisplayText(Color.white, "Place on a mast with good visibility (height 8 blocks)!", 1f, mouseposition + new Vector3(0f, 0f, -100f), new Vector3(0f, 0f, 0f));
                            chatbubbledelay = 0f;
                            return;
                        }


                        // No other sail may sit within x - 5 to x + 4 and y - 7 to y + 6 of the
                        // new one.
                        for (int i = -5; i < 5; i++)
                        {
                            for (int b = -7; b < 7; b++)
                            {
                                if (HasTileOnSpot(new Vector3(newPosition.x + i, newPosition.y + b, newPosition.z), Tile.TileTypes.Sail))
                                {
                                    DisplayText(Color.white, "Sails are too close!", 1f, mouseposition + new Vector3(0f, 0f, -100f), new Vector3(0f, 0f, 0f));
                                    chatbubbledelay = 0f;
                                    return;
                                }
                            }
                        }
                    }


                    var ob = ConstructTile(newPosition, tile.INDEX, true, false);

                    //Animation
                    Vector3 old = ob.transform.localPosition;
                    // The new tile drops 30 units into place over half a second.
                    TweenPosition tw = ob.AddComponent<TweenPosition>();
                    tw.from = old + new Vector3(0f, 30f, 0f);
                    tw.to = old;
                    tw.duration = 0.50f;
                    tw.Play(true);
                    tw.enabled = true;

                    ClearAllowedAreas();
                    SetAllowedAreas();

                    RecalculatePlayerShipGridGraph = true;

                    // Plays the click sound configured on the first ship item button rather than a
                    // sound of its own.
                    STATE.instance.ShipItemsList[0].GetComponentInChildren<UIButtonSound>().OnClick();

                    bool lastitem = DeleteCurrentTileFromInventory(tile.INDEX, 1);

                    // When that was the last tile of this kind in the inventory, painting switches
                    // back to tile 0 so the empty selection cannot be placed again.
                    if (lastitem)
                    {
                        tile_index = 0;
                        PaintTile.GetComponent<AnimateTiledTexture>()._sprite = Tiles[tile_index].INDEX;
                        PaintTile.GetComponent<AnimateTiledTexture>().ApplyOffset();
                    }
                    PauseMenu.instance.DisplayCategory();
                }
            }
        }
    }

    /// <summary>
    /// Refreshes the ship's cached positions, then checks every wall: a wall standing on a walkable
    /// node that cannot reach the spot above the ship's right edge fails the design. A ship with no
    /// walls also fails. The seeker object is moved next to the right edge as a visible marker on
    /// failure and parked at 10000 otherwise. With no island loaded the design passes.
    /// </summary>
    internal bool ViableShipDesign()
    {
        OurShipDATA.RefreshShipCachedPositions();

        if (!IslandGenerator.instance.HasIsland)
        {
            seeker.transform.position = new Vector3(10000f, 10000f, 10000f);
            return true;
        }

        int walls = 0;
        foreach (ShipItemData item in OurShipDATA.ShipItems)
        {
            if (item.TYPE == Tile.TileTypes.Wall)
            {
                walls++;
                Vector3 itempos = new Vector3(item.transform.position.x, item.transform.position.y, OurShipDATA.shipRightEdge.z);
                if (AstarPath.active.GetNearest(itempos).node.Walkable && !OurShipDATA.CanTravelTo(itempos, OurShipDATA.shipRightEdge + new Vector3(0f, 1f, 0f)))
                {
                    seeker.transform.position = OurShipDATA.shipRightEdge + new Vector3(0.13f, 0.5f, -20f);
                    return false;
                }
            }
        }

        if (walls == 0)
        {
            seeker.transform.position = OurShipDATA.shipRightEdge + new Vector3(0.13f, 0.5f, -20f);
            return false;
        }

        seeker.transform.position = new Vector3(10000f, 10000f, 10000f);
        return true;
    }

    /// <summary>
    /// Runs only in the SHIP SYSTEM menu while paused on an island; anywhere else it hides the
    /// paint tile and resets the selection to 0. It snaps the cursor hit to whole x and y, with z
    /// set to the tile's LAYER, so a hit at (-14.6, -5.4) becomes cell (-15, -5, LAYER). On
    /// surfaces tagged "mask", left click places or rotates and right click deletes. The design
    /// check runs every frame so its marker stays current.
    /// </summary>
    void ShipBuilder()
    {
        if (PauseMenu.instance.menu != "SHIP SYSTEM" || !Simulation.instance.pause || !IslandGenerator.instance.HasIsland)
        {
            PaintTile.transform.position = new Vector3(10000f, 10000f, 10000f);
            if (tile_index != 0)
            {
                tile_index = 0;
                PaintTile.GetComponent<AnimateTiledTexture>()._sprite = Tiles[tile_index].INDEX;
                PaintTile.GetComponent<AnimateTiledTexture>().ApplyOffset();
            }
            return;
        }

        // Clicks that land on UI, other than the inventory's drag panel, must not reach the
        // builder.
        if (UICAMERA.selectedObject2() != null && UICAMERA.selectedObject2().name != "dragPanelContents")
        {
            return;
        }

        // Comparing child counts is a cheap way to notice tiles added or removed by any path, so
        // the markers are rebuilt only when the ship changes.
        if (last != instance.OurShipDATA.GetComponentsInChildren<ShipItemData>().Length)
        {
            last = instance.OurShipDATA.GetComponentsInChildren<ShipItemData>().Length;
            ClearAllowedAreas();
            SetAllowedAreas();
        }

        bool deleted = false;
        Ray ray = MainCamera.ScreenPointToRay(Input.mousePosition);
        RaycastHit hit = new RaycastHit();
        if (Physics.Raycast(ray, out hit))
        {
            Tile tile = Tiles[tile_index];
            mouseposition = hit.point;

            Vector3 newPosition = new Vector3(hit.point.x, hit.point.y, 0f);
            newPosition.x = Mathf.Round((newPosition.x) / 1f) * 1f;
            newPosition.y = Mathf.Round((newPosition.y) / 1f) * 1f;
            newPosition.z = Mathf.Round((newPosition.z) / 1f) * 1f + tile.LAYER;

            if (hit.collider.tag == "mask")
            {
                if (tile_index > 0)
                {
                    float lerp = 0.2f;
                    // On the first frame after being parked at 10000, the preview snaps to the
                    // cell; afterwards it eases 20% of the way per frame.
                    if (PaintTile.transform.position == new Vector3(10000f, 10000f, 10000f))
                    {
                        lerp = 1f;
                    }
                    PaintTile.transform.position = Vector3.Lerp(PaintTile.transform.position, new Vector3(newPosition.x, newPosition.y, newPosition.z - 10f), lerp);
                    PaintTile.transform.localScale = new Vector3(0.4f, 0.4f, 0.4f);
                }

                if (Input.GetMouseButtonDown(0))
                {
                    // Both placing and deleting are refused when a Crap tile is within 1 unit of
                    // the cell below the cursor.
                    if (HasTileOnRadius(new Vector3(newPosition.x, newPosition.y - 1f, newPosition.z), Tile.TileTypes.Crap, 1f))
                    {
                        DisplayText(Color.white, "You cant place or delete tiles near poop!", 1f, mouseposition + new Vector3(0f, 0f, -100f), new Vector3(0f, 0f, 0f));
                        chatbubbledelay = 0f;
                        return;
                    }
                    // Cells below y -7 are refused.
                    if (newPosition.y < -7f)
                    {
                        DisplayText(Color.white, "You cant place tiles above the water!", 1f, mouseposition + new Vector3(0f, 0f, -100f), new Vector3(0f, 0f, 0f));
                        chatbubbledelay = 0f;
                        return;
                    }
                    ShipBuilderPlaceTile(tile, newPosition);
                }
                else
                if (Input.GetMouseButtonDown(1))
                {
                    if (HasTileOnRadius(new Vector3(newPosition.x, newPosition.y - 1f, newPosition.z), Tile.TileTypes.Crap, 1f))
                    {
                        DisplayText(Color.white, "You cant place or delete tiles near poop!", 1f, mouseposition + new Vector3(0f, 0f, -100f), new Vector3(0f, 0f, 0f));
                        chatbubbledelay = 0f;
                        return;
                    }
                    // When nothing was found to delete, the right click instead drops the painted
                    // tile; the graph rebuild flag is set either way.
                    deleted = DeleteAllTiles(newPosition);
                    if (!deleted)
                    {
                        DeselectShipTile();
                    }
                    DeletedTile = true;
                    PauseMenu.instance.DisplayCategory();
                }
            }
        }

        ViableShipDesign();
    }

    /// <summary>
    /// Parks the paint preview and resets the selection to tile 0, updating the preview sprite only
    /// when the selection actually changed.
    /// </summary>
    public void DeselectShipTile()
    {
        Debug.Log("Deselect tile");
        PaintTile.transform.position = new Vector3(10000f, 10000f, 10000f);
        if (tile_index != 0)
        {
            tile_index = 0;
            PaintTile.GetComponent<AnimateTiledTexture>()._sprite = Tiles[tile_index].INDEX;
            PaintTile.GetComponent<AnimateTiledTexture>().ApplyOffset();
        }
    }

    /// <summary>
    /// Takes amount from the first "tiles" entry with this index. It removes the entry and returns
    /// true when the count reaches 0 or below, which tells the caller the last tile was used. A
    /// missing entry changes nothing and returns false.
    /// </summary>
    internal bool DeleteCurrentTileFromInventory(int index, int amount)
    {
        for (int i = 0; i < OurShipDATA.ITEMS.size; i++)
        {
            if (OurShipDATA.ITEMS[i].index == index && OurShipDATA.ITEMS[i].category == "tiles")
            {
                OurShipDATA.ITEMS[i].amount -= amount;
                if (OurShipDATA.ITEMS[i].amount <= 0)
                {
                    OurShipDATA.ITEMS.RemoveAt(i);
                    return true;
                }
                return false;
            }
        }
        return false;
    }

    /// <summary>
    /// Adds to the first "tiles" entry with this index and returns true; when none exists, it
    /// appends a new entry and returns false, so the result says whether an entry already existed.
    /// </summary>
    internal bool AddTileFromInventory(int index, int amount)
    {
        for (int i = 0; i < OurShipDATA.ITEMS.size; i++)
        {
            if (OurShipDATA.ITEMS[i].index == index && OurShipDATA.ITEMS[i].category == "tiles")
            {
                OurShipDATA.ITEMS[i].amount += amount;
                return true;
            }
        }

        Item item = new Item();
        item.index = index;
        item.category = "tiles";
        item.amount = amount;
        OurShipDATA.ITEMS.Add(item);
        return false;
    }

    /// <summary>
    /// Sails are counted by a case-sensitive "SAIL" in the template name, not by tile type, and the
    /// count reads the cached ShipItems array.
    /// </summary>
    public int SailsAmount()
    {
        int sails = 0;
        for (int i = 0; i < OurShipDATA.ShipItems.Length; i++)
        {
            if (instance.Tiles[OurShipDATA.ShipItems[i].TILE_INDEX].NAME.Contains("SAIL"))
            {
                sails++;
            }
        }
        return sails;
    }

    /// <summary>
    /// Builds a ship tile under OurShip from template Tiles[tile_index]. It names it "x_y_z" from
    /// the position, which is the key every FindChild lookup in this class uses. It copies the
    /// template data fields into ShipItemData, then sets layer, collider and extras by type. Index
    /// 0 or below returns null with nothing created.
    /// </summary>
    public GameObject ConstructTile(Vector3 newPosition, int tile_index, bool scan, bool force)
    {
        if (tile_index <= 0)
        {
            return null;
        }

        var data = Tiles[tile_index];
        GameObject ob = Instantiate(TilePrefab) as GameObject;
        ob.transform.parent = OurShip.transform;

        ob.transform.position = newPosition;
        ob.name = newPosition.x.ToString() + "_" + newPosition.y.ToString() + "_" + newPosition.z.ToString();


        var anim = ob.GetComponent<AnimateTiledTexture>();
        anim._sprite = data.INDEX;
        anim.enabled = true;

        var shipitemtile = ob.GetComponent<ShipItemData>();
        shipitemtile.TILE_INDEX = tile_index;
        shipitemtile.ORIGINAL_POS = newPosition;
        shipitemtile.TYPE = data.TYPE;
        shipitemtile.DATA1 = data.DATA1;
        shipitemtile.DATA2 = data.DATA2;
        shipitemtile.DATA3 = data.DATA3;
        shipitemtile.DATA4 = data.DATA4;

        BoxCollider b = ob.collider as BoxCollider;

        // Blocks go on layer 11 with solid colliders, a walkable top and full hit points; walls
        // and all other types default to layer 10 as triggers.
        if (data.TYPE == Tile.TileTypes.Block)
        {
            ob.layer = 11;
            AttachWalkableTop(ob);
            shipitemtile.HP = data.DATA1;
            shipitemtile.MAXHP = data.DATA1;

        }
        else
        if (data.TYPE == Tile.TileTypes.Wall)
        {
            ob.layer = 10;
            ob.collider.isTrigger = true;
        }
        else
        {
            ob.layer = 10;
            ob.collider.isTrigger = true;

            if (data.TYPE == Tile.TileTypes.Ladder)
            {
                ob.layer = 12; //"ladder"

                //attach walkable point
                GameObject wtop2 = Instantiate(prefab_WalkableTop) as GameObject;
                wtop2.transform.parent = ob.transform;
                wtop2.transform.localPosition = Vector3.zero;

            }
            else
            if (data.TYPE == Tile.TileTypes.Food)
            {
                shipitemtile.HP = data.DATA1;
            }
            else
            if (data.TYPE == Tile.TileTypes.Door || data.TYPE == Tile.TileTypes.DoorOpen)
            {
                // Doors are stretched by one unit in height, making them two cells tall.
                ob.transform.localScale = ob.transform.localScale + new Vector3(0f, 1f, 0f);
            }
            else
            if (data.TYPE == Tile.TileTypes.Crap)
            {
                // Crap and meals get a rigidbody that can only move along y, because x and z
                // position and z rotation are frozen, so they fall straight down. They are given a
                // half-size solid collider.
                ob.layer = 13;
                ob.AddComponent<Rigidbody>();
                ob.rigidbody.constraints = RigidbodyConstraints.FreezeRotationZ | RigidbodyConstraints.FreezePositionZ | RigidbodyConstraints.FreezePositionX;
                b.size = new Vector3(0.5f, 0.5f, 0.5f);
                ob.collider.isTrigger = false;
                ob.AddComponent<IfAboveThenSlow>();
                var lol = Instantiate(instance.RandomPrefabs[1]) as GameObject;
                lol.transform.parent = ob.transform;
                lol.transform.localPosition = Vector3.zero;

                // Renaming breaks the "x_y_z" key, so FindChild lookups such as DeleteAllTiles no
                // longer find this tile by position.
                ob.name = "crap";
            }
            else
            if (data.TYPE == Tile.TileTypes.Meal || data.TYPE == Tile.TileTypes.MealDrink)
            {
                ob.layer = 13;
                ob.AddComponent<Rigidbody>();
                ob.rigidbody.constraints = RigidbodyConstraints.FreezeRotationZ | RigidbodyConstraints.FreezePositionZ | RigidbodyConstraints.FreezePositionX;
                b.size = new Vector3(0.5f, 0.5f, 0.5f);
                ob.collider.isTrigger = false;
                ob.AddComponent<IfAboveThenSlow>();
            }
        }

        // Tile 91 hides its own sprite behind the pirate flag prefab and reports the flag
        // placement to the achievement tracker.
        if (tile_index == 91)
        {
            var ps = Instantiate(instance.PirateFlagPrefab, newPosition, Quaternion.identity) as GameObject;
            ob.renderer.enabled = false;
            ps.transform.position = newPosition;
            ps.transform.parent = ob.transform;

            AchievementTracker.instance.OnPirateFlagPlaced();
        }

        if (tile_index == 16)//sail
        {
            var ps = Instantiate(instance.SAILPREFAB, newPosition, Quaternion.identity) as GameObject;
            // Subtracting (0,-0.7,0) raises the sail prefab 0.7 above the cell, and the tile
            // itself moves to z -15.
            ps.transform.position = newPosition - new Vector3(0f, -0.7f, 0f);
            ps.transform.parent = ob.transform;

            ob.transform.position = new Vector3(newPosition.x, newPosition.y, -15f);
        }

        GetMaterial(ob, tile_index);
        // Every construction calls OnShipTileConstructed, which triggers a shop purchase whenever
        // a shop item is selected.
        OnShipTileConstructed();
        return ob;
    }

    void AttachWalkableTop(GameObject ob)
    {
        GameObject wtop = Instantiate(prefab_WalkableTop) as GameObject;
        wtop.transform.parent = ob.transform;
        wtop.transform.localPosition = Vector3.zero;
    }

    List<Material> instancedMaterials = new List<Material>();
    /// <summary>
    /// Tiles with the same index share one material, created from TileMaterialNonBlock and named
    /// after the index, so later tiles of that index reuse the cached instance instead of making a
    /// new one.
    /// </summary>
    public void GetMaterial(GameObject ob, int _tile_index)
    {
        var shipitemtile = ob.GetComponent<ShipItemData>();
        bool foundmaterial = false;
        //caching, not really neccesary but cant hurt.
        for (int i = 0; i < instancedMaterials.Count; i++)
        {
            if (instancedMaterials[i].name == _tile_index.ToString())
            {
                ob.renderer.material = instancedMaterials[i];
                foundmaterial = true;
                break;
            }
        }
        if (!foundmaterial)
        {
            ob.renderer.material = new Material(TileMaterialNonBlock);
            ob.renderer.material.name = _tile_index.ToString();
            instancedMaterials.Add(ob.renderer.material);
        }
    }

    /// <summary>
    /// Destroys every cached ship item. Items whose type and DATA1 still match their template are
    /// returned to the inventory first; damaged or changed ones are lost. ShipItems must be
    /// current, since tiles built after the last refresh are not in the cache.
    /// </summary>
    public void ClearAllShipTiles()
    {
        var tr = instance.OurShipDATA.transform;
        if (tr != null)
        {
            foreach (ShipItemData ind in OurShipDATA.ShipItems)
            {
                if (ind != null)
                {
                    if (ind.TYPE == instance.Tiles[ind.TILE_INDEX].TYPE && ind.DATA1 == instance.Tiles[ind.TILE_INDEX].DATA1)
                    {
                        RecoverShipItem(ind);
                    }
                    Destroy(ind.gameObject);
                }
            }
        }
    }

    /// <summary>
    /// Scans z from z - 5 to z + 4 at the cell and acts on the first tile found, returning true. It
    /// refuses if a grappling hook hangs from that tile. Unchanged tiles and index 48 are removed
    /// at once; anything else asks for confirmation, and pressing yes destroys it without returning
    /// it to the inventory. The method returns true even while that question is still open.
    /// </summary>
    bool DeleteAllTiles(Vector3 newPosition)
    {
        for (int i = -5; i < 5; i++)
        {
            var ob = OurShip.transform.FindChild(newPosition.x.ToString() + "_" + newPosition.y.ToString() + "_" + (newPosition.z + i).ToString());
            if (ob != null)
            {
                foreach (Grapple g in instance.Grapples)
                {
                    if (g != null && g.dragwith != null && g.transform.parent == ob.transform)
                    {
                        Debug.Log("Don't destroy block, there is a grappling hook attached!");
                        return false;
                    }
                }

                ShipItemData item = ob.gameObject.GetComponent<ShipItemData>();
                bool can = false;
                bool recover = false;
                if (item != null)
                {
                    if (item.TYPE == instance.Tiles[item.TILE_INDEX].TYPE && item.DATA1 == instance.Tiles[item.TILE_INDEX].DATA1)
                    {
                        can = true;
                        recover = true;
                    }
                }

                // Index 48 can always be removed, and the index check below keeps it out of the
                // inventory.
                if (item.TILE_INDEX == 48)
                {
                    can = true;
                    recover = true;
                }

                if (!can)
                {
                    YesNoMessage.YesButtonDelegate choice = new YesNoMessage.YesButtonDelegate(
                        () => 
                        {
                            can = true; 
                            Destroy(ob.gameObject); 
                        }
                    );

                    string title = Language.GetTranslation("Confirm Action");
                    string text = Language.GetTranslation("This item has already been used, this action will completly delete this item");

                    NotificationSystem.instance.ShowYesNoMessage(title, text, choice);
                }

                if (can)
                {
                    if (recover && item != null && item.TILE_INDEX != 48)//48 normal wall
                    {
                        RecoverShipItem(item);
                    }
                    Destroy(ob.gameObject);
                }


                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Releases any crew movement aimed at the tile's original position, then adds one tile of this
    /// index back to the inventory.
    /// </summary>
    public void RecoverShipItem(ShipItemData shipItem)
    {
        var tile = instance.Tiles[shipItem.TILE_INDEX];

        #region Revert ship cached positions
        instance.OurShipDATA.ResetGoingTo(shipItem.ORIGINAL_POS);
        #endregion

        AddTileFromInventory(shipItem.TILE_INDEX, 1);
    }

    /// <summary>
    /// Scans ten depths, z - 5 to z + 4, by child name: for z 0 that means "x_y_-5" through
    /// "x_y_4". It returns true when any of them uses a template flagged BLOCK.
    /// </summary>
    internal bool HasBlockTileOnSpot(Vector3 newPosition)
    {
        for (int i = -5; i < 5; i++)
        {
            var ob = OurShip.transform.FindChild(newPosition.x.ToString() + "_" + newPosition.y.ToString() + "_" + (newPosition.z + i).ToString());
            if (ob != null)
            {
                var tile = instance.Tiles[ob.GetComponent<ShipItemData>().TILE_INDEX];
                if (tile.BLOCK)
                {
                    return true;
                }
            }
        }
        return false;
    }
    /// <summary>
    /// Same depth scan as HasBlockTileOnSpot, matching the Wall type instead of the BLOCK flag.
    /// </summary>
    internal bool HasWallTileOnSpot(Vector3 newPosition)
    {
        for (int i = -5; i < 5; i++)
        {
            var ob = OurShip.transform.FindChild(newPosition.x.ToString() + "_" + newPosition.y.ToString() + "_" + (newPosition.z + i).ToString());
            if (ob != null)
            {
                var tile = instance.Tiles[ob.GetComponent<ShipItemData>().TILE_INDEX];
                if (tile.TYPE == Tile.TileTypes.Wall)
                {
                    return true;
                }
            }
        }
        return false;
    }
    /// <summary>
    /// Same depth scan, matching the template type given by the caller.
    /// </summary>
    internal bool HasTileOnSpot(Vector3 newPosition, Tile.TileTypes type)
    {
        for (int i = -5; i < 5; i++)
        {
            var ob = OurShip.transform.FindChild(newPosition.x.ToString() + "_" + newPosition.y.ToString() + "_" + (newPosition.z + i).ToString());
            if (ob != null)
            {
                var tile = instance.Tiles[ob.GetComponent<ShipItemData>().TILE_INDEX];
                if (tile.TYPE == type)
                {
                    return true;
                }
            }
        }
        return false;
    }
    /// <summary>
    /// Uses the cached ShipItems and each item's own TYPE; it measures x/y distance only, because
    /// the item's z is replaced by the query's, and needs a distance strictly below radius.
    /// </summary>
    internal bool HasTileOnRadius(Vector3 newPosition, Tile.TileTypes type, float radius)
    {
        foreach (ShipItemData sid in instance.OurShipDATA.ShipItems)
        {
            if (sid.TYPE == type)
            {
                if (Vector3.Distance(new Vector3(sid.transform.position.x, sid.transform.position.y, newPosition.z), newPosition) < radius)
                {
                    return true;
                }
            }
        }

        return false;
    }
    /// <summary>
    /// Counts cached items by their own TYPE, so tiles built after the last ShipItems refresh are
    /// missed.
    /// </summary>
    internal int TileAmountOnShip(Tile.TileTypes type)
    {
        int count = 0;

        foreach (ShipItemData sid in instance.OurShipDATA.ShipItems)
        {
            if (sid.TYPE == type)
            {
                count++;
            }
        }
        return count;
    }

    /// <summary>
    /// The given spot must not be empty, and all the tiles must be of the specified type.
    /// </summary>
    /// <param name="newPosition"></param>
    /// <param name="type"></param>
    /// <returns></returns>
    internal bool HasOnlyTileOnSpot(Vector3 newPosition, Tile.TileTypes type)
    {
        // Any tile of another type in the depth range fails at once, and an empty cell fails too:
        // a mast at z 0 with decoration at z 1 returns false.
        bool notempty = false;
        for (int i = -5; i < 5; i++)
        {
            var ob = OurShip.transform.FindChild(newPosition.x.ToString() + "_" + newPosition.y.ToString() + "_" + (newPosition.z + i).ToString());
            if (ob != null)
            {
                var tile = instance.Tiles[ob.GetComponent<ShipItemData>().TILE_INDEX];
                if (tile.TYPE == type)
                {
                    notempty = true;
                }
                else
                {
                    return false;
                }
            }
        }
        return notempty;
    }

    /// <summary>
    /// True when an object named "web" is within 1 unit in both x and y, or when any light-emitting
    /// tile is within 1 unit in x and 3 units in y.
    /// </summary>
    internal bool HasWebsNear(Vector3 newPosition)
    {
        for (int i = 0; i < instance.OurShipDATA.ShipItems.Length; i++)
        {
            if (instance.OurShipDATA.ShipItems[i] != null)
            {
                if (instance.OurShipDATA.ShipItems[i].gameObject.name == "web")
                {
                    if (Mathf.Abs(newPosition.x - instance.OurShipDATA.ShipItems[i].transform.position.x) < 1f)
                    {
                        if (Mathf.Abs(newPosition.y - instance.OurShipDATA.ShipItems[i].transform.position.y) < 1f)
                        {
                            return true;
                        }
                    }
                }

                if (instance.Tiles[instance.OurShipDATA.ShipItems[i].TILE_INDEX].LightEmit != null)
                {
                    if (Mathf.Abs(newPosition.x - instance.OurShipDATA.ShipItems[i].transform.position.x) < 1f)
                    {
                        if (Mathf.Abs(newPosition.y - instance.OurShipDATA.ShipItems[i].transform.position.y) < 3f)
                        {
                            return true;
                        }
                    }
                }
            }
        }
        return false;
    }

    /// <summary>
    /// Returns the position of the first cached item with a trigger collider within 0.7 units in
    /// both x and y, or Vector3.zero when none matches.
    /// </summary>
    internal Vector3 GetPostionOfWall(Vector3 newPosition)
    {
        for (int i = 0; i < instance.OurShipDATA.ShipItems.Length; i++)
        {
            if (instance.OurShipDATA.ShipItems[i] != null)
            {
                if (instance.OurShipDATA.ShipItems[i].collider != null)
                {
                    if (instance.OurShipDATA.ShipItems[i].collider.isTrigger)
                    {
                        if (Mathf.Abs(newPosition.x - instance.OurShipDATA.ShipItems[i].transform.position.x) < 0.7f)
                        {
                            if (Mathf.Abs(newPosition.y - instance.OurShipDATA.ShipItems[i].transform.position.y) < 0.7f)
                            {
                                return instance.OurShipDATA.ShipItems[i].transform.position;
                            }
                        }
                    }
                }
            }
        }
        return Vector3.zero;
    }

    bool HasBlocksNear(Vector3 _newPosition)
    {
        return false;
    }

    bool HasBAnyTileOnSpot(Vector3 newPosition)
    {
        return false;
    }

    bool HasTileOnSpot(Vector3 newPosition, int _tileindex)
    {
        return false;
    }

    ShipItemData GetBarrelOnSpot(Vector3 newPosition)
    {
        return null;
    }

    /// <summary>
    /// Scans a wider depth range than the other checks, z - 8 to z + 7, and finds the template
    /// through the sprite index that ConstructTile copied from the template's INDEX.
    /// </summary>
    bool HasTableOnSpot(Vector3 newPosition)
    {
        for (int i = -8; i < 8; i++)
        {
            var ob = OurShip.transform.FindChild(newPosition.x.ToString() + "_" + newPosition.y.ToString() + "_" + (newPosition.z + i).ToString());
            if (ob != null)
            {
                var tile = instance.Tiles[ob.GetComponent<AnimateTiledTexture>()._sprite];
                if (tile.TYPE == Tile.TileTypes.Table)
                {
                    return true;
                }
            }
        }
        return false;
    }

    #endregion

    #region Effects
    internal void HitEffect(Vector3 pos)
    {
        // Each spawn picks a random entry from its list; an empty list spawns nothing.
        if (instance.HitEffects.Count > 0)
        {
            var gameObject = Instantiate(instance.HitEffects[UnityEngine.Random.Range(0, instance.HitEffects.Count)].Effect, pos, new Quaternion(0f, 0f, 0f, 0f)) as GameObject;
        }
    }

    internal void DeathEffect(Vector3 pos)
    {
        if (instance.DeathEffects.Count > 0)
        {
            var gameObject = Instantiate(instance.DeathEffects[UnityEngine.Random.Range(0, instance.DeathEffects.Count)].Effect, pos, new Quaternion(0f, 0f, 0f, 0f)) as GameObject;
        }
    }

    /// <summary>
    /// Each value is an index into OtherEffects.
    /// </summary>
    public enum EffectType { Splash = 6, DustAura = 21, FishBite = 71, OrangeAura = 78, OrangeShatter = 79 }

    internal GameObject OtherEffect(Vector3 pos, EffectType type)
    {
        return OtherEffect(pos, (int)type);
    }

    /// <summary>
    /// Returns null only when OtherEffects is empty; an index past the end throws.
    /// </summary>
    internal GameObject OtherEffect(Vector3 pos, int index)
    {
        if (instance.OtherEffects.Count > 0)
        {
            var og = Instantiate(instance.OtherEffects[index].Effect, pos, new Quaternion(0f, 0f, 0f, 0f)) as GameObject;
            return og;
        }
        return null;
    }

    /// <summary>
    /// Spawn a new effect with optional parent for facing correct sides.
    /// </summary>
    /// <param name="index"></param>
    /// <param name="parent"></param>
    /// <returns></returns>
    public GameObject OtherEffect(int index, Transform parent, Vector3 offset)
    {
        // Spawns at the parent's position, or the origin without a parent. The effect's scale is
        // captured before parenting and restored after, so the parent's scale does not resize it.
        // The world offset is applied only when a parent is given.
        if (instance.OtherEffects.Count >= index - 1)
        {
            Vector3 pos = Vector3.zero;
            if (parent != null)
            {
                pos = parent.transform.position;
            }
            var og = Instantiate(instance.OtherEffects[index].Effect, pos, new Quaternion(0f, 0f, 0f, 0f)) as GameObject;
            if (parent != null)
            {
                Vector3 scale = og.transform.localScale;
                og.transform.parent = parent;

                og.transform.localScale = scale;
                og.transform.position += offset;
            }
            return og;
        }
        return null;
    }

    internal void BloodEffect(Vector3 pos)
    {
        if (instance.BloodEffects.Count > 0)
        {
            var gameObject = Instantiate(instance.BloodEffects[UnityEngine.Random.Range(0, instance.BloodEffects.Count)].Effect, pos, new Quaternion(0f, 0f, 0f, 0f)) as GameObject;
        }
    }

    internal void GutsEffect(Vector3 pos, Vector3 expldirection, ShipData ship)
    {
        // Guts and blood cubes are parented to the ship so they travel with it, and need a
        // rigidbody on the prefab for the push.
        if (instance.Guts.Count > 0)
        {
            var gameObject = Instantiate(instance.Guts[UnityEngine.Random.Range(0, instance.Guts.Count)].Effect) as GameObject;
            gameObject.transform.position = pos;
            gameObject.transform.parent = ship.transform;
            gameObject.rigidbody.AddForce(expldirection, ForceMode.Force);
        }
    }

    internal void SpawnBloodCube(Vector3 pos, Vector3 expldirection, ShipData ship)
    {
        var gameObject = Instantiate(BloodCube, pos, new Quaternion(0f, 0f, 0f, 0f)) as GameObject;
        gameObject.transform.parent = ship.transform;
        gameObject.rigidbody.AddForce(expldirection, ForceMode.Force);
    }

    internal void DisplayDamage(Color vari, int damage, Vector3 pos, Vector3 expldirection)
    {
        // Nothing is shown in the menu scene. The number is parented under the UI camera's
        // "CenterAnochor/GameObject" node and pushed by a physics force.
        if (Simulation.instance.menu)
        {
            return;
        }

        var gameObject = Instantiate(DamageText, pos, new Quaternion(0f, 0f, 0f, 0f)) as GameObject;
        gameObject.transform.parent = NGUICamera.transform.FindChild("CenterAnochor").FindChild("GameObject");
        gameObject.GetComponentInChildren<UILabel>().color = vari;
        gameObject.transform.localScale = new Vector3(0.5f, 0.5f, 0.5f);
        gameObject.GetComponentInChildren<UILabel>().text = damage.ToString();
        gameObject.rigidbody.AddForce(expldirection, ForceMode.Force);
    }

    /// <summary>
    /// Same placement as DisplayDamage but without the push, at a flat 1.1 scale.
    /// </summary>
    internal void DisplayMeters(Color vari, string damage, Vector3 pos, Vector3 expldirection)
    {
        if (Simulation.instance.menu)
        {
            return;
        }

        var gameObject = Instantiate(MeterText, pos, new Quaternion(0f, 0f, 0f, 0f)) as GameObject;
        gameObject.transform.parent = NGUICamera.transform.FindChild("CenterAnochor").FindChild("GameObject");
        gameObject.GetComponentInChildren<UILabel>().color = vari;

        gameObject.transform.localScale = new Vector3(1.1f, 1.1f, 0.1f);
        gameObject.GetComponentInChildren<UILabel>().text = damage.ToString();
    }
    /// <summary>
    /// Reuses the damage text prefab for arbitrary text and starts its scale tween from half size.
    /// </summary>
    internal void DisplayCombatMessage(Color vari, string damage, Vector3 pos, Vector3 expldirection)
    {
        if (Simulation.instance.menu)
        {
            return;
        }

        var gameObject = Instantiate(DamageText, pos, new Quaternion(0f, 0f, 0f, 0f)) as GameObject;
        gameObject.transform.parent = NGUICamera.transform.FindChild("CenterAnochor").FindChild("GameObject");
        gameObject.GetComponentInChildren<UILabel>().color = vari;
        gameObject.GetComponent<TweenScale>().from = new Vector3(0.5f, 0.5f, 0.5f);
        gameObject.GetComponentInChildren<UILabel>().text = damage.ToString();
        gameObject.rigidbody.AddForce(expldirection, ForceMode.Force);
    }

    /// <summary>
    /// Shares the one-second throttle with DisplayText2 and returns null while it is active. time
    /// sets both the scale tween and the self-destruct moment. At 99 or more the text has no drift
    /// and its destroy component is removed, so it stays until someone destroys it.
    /// </summary>
    internal GameObject DisplayText(Color vari, string _text, float time, Vector3 pos, Vector3 expldirection)
    {
        if (chatbubbledelay > Time.time)
        {
            return null;
        }
        chatbubbledelay = Time.time + 1f;
        var gameObject = Instantiate(MessageText, pos, new Quaternion(0f, 0f, 0f, 0f)) as GameObject;
        gameObject.transform.parent = NGUICamera.transform.FindChild("CenterAnochor").FindChild("GameObject");
        gameObject.transform.localScale = new Vector3(0.5f, 0.5f, 0.5f);

        var lb = gameObject.GetComponentInChildren<UILabel>();
        lb.text = _text.ToString();

        var th = lb.GetComponent<TweenScale>();
        th.duration = time;
        th.Play(true);

        lb.color = vari;
        gameObject.GetComponent<DestroyAfterSomeTime>().manual = true;
        gameObject.GetComponent<DestroyAfterSomeTime>().del2 = Time.time + time;
        if (time < 99f)
        {
            var to = gameObject.GetComponentInChildren<TweenPosition>();//THIS DOESNT WORK WITH TIME 99f
            to.duration = time;
            to.Reset();
            to.to = to.to + expldirection;
            to.enabled = true;
            to.Play(true);
        }
        else
        {
            Destroy(gameObject.GetComponent<DestroyAfterSomeTime>());
        }
        return gameObject;
    }

    /// <summary>
    /// Speech-bubble variant with a captain line. It prunes destroyed bubbles from spawnedmessages,
    /// then pushes nearby ones (within 0.5 in y and 1.2 in x) aside and up. Each new bubble is
    /// placed one unit further along -z per bubble still tracked, and is named after its spawn
    /// time.
    /// </summary>
    internal GameObject DisplayText2(Color vari, string cap, string _text, float time, Vector3 pos, Vector3 expldirection)
    {
        if (chatbubbledelay > Time.time)
        {
            return null;
        }

        chatbubbledelay = Time.time + 1f;

        for (int i = 0; i < spawnedmessages.Count; i++)
        {
            if (spawnedmessages[i] == null)
            {
                spawnedmessages.RemoveAt(i);
                i--;
            }
            else
            {
                if (Mathf.Abs(pos.y - spawnedmessages[i].transform.position.y) < 0.5f)
                {
                    if (Mathf.Abs(pos.x - spawnedmessages[i].transform.position.x) < 1.2f)
                    {
                        var dst = spawnedmessages[i].GetComponentInChildren<TweenPosition>();
                        dst.enabled = false;
                        // The pushed bubble's remaining time is the new bubble's time minus that
                        // bubble's age, read from its name: time 4 and age 1.5 leave 2.5.
                        dst.duration = time - (Time.time - float.Parse(spawnedmessages[i].name));
                        dst.from = dst.transform.localPosition + new Vector3(0f, 0f, 0f);
                        // The push is twice the horizontal gap, away from the new bubble, plus 2
                        // up: an old bubble at x 1 with the new one at 0.5 gains (1, 2, 0).
                        dst.to = dst.to + new Vector3(-(pos.x - spawnedmessages[i].transform.position.x) * 2f, 2f, 0f);
                        dst.Reset();
                        dst.Play(true);
                    }
                }
            }
        }

        pos = pos + new Vector3(0f, 0f, -spawnedmessages.Count);
        var gameObject = Instantiate(MessageText2, pos, new Quaternion(0f, 0f, 0f, 0f)) as GameObject;
        gameObject.name = Time.time.ToString();
        gameObject.transform.parent = NGUICamera.transform.FindChild("CenterAnochor").FindChild("GameObject");
        gameObject.transform.localScale = new Vector3(0.5f, 0.5f, 0.5f);


        var lb = gameObject.transform.FindChild("Label").transform.FindChild("message").GetComponent<UILabel>();
        lb.text = _text.ToString();

        var th = lb.GetComponent<TweenScale>();
        th.duration = time;
        th.Play(true);

        lb.color = vari;


        lb = gameObject.transform.FindChild("Label").transform.FindChild("captain").GetComponent<UILabel>();
        lb.text = cap.ToString();

        th = lb.GetComponent<TweenScale>();
        th.duration = time;
        th.Play(true);


        gameObject.GetComponent<DestroyAfterSomeTime>().manual = true;
        gameObject.GetComponent<DestroyAfterSomeTime>().del2 = Time.time + time;
        if (time < 99f)
        {
            var to = gameObject.GetComponentInChildren<TweenPosition>();//THIS DOESNT WORK WITH TIME 99f
            to.duration = time;
            to.Reset();
            to.to = to.to + expldirection;
            to.enabled = true;
            to.Play(true);
        }
        else
        {
            Debug.Log("Time was over 99");
            Destroy(gameObject.GetComponent<DestroyAfterSomeTime>());
        }

        spawnedmessages.Add(gameObject);
        return gameObject;
    }

    /// <summary>
    /// Bubbles spawned by DisplayText2, used for stacking and pushing; destroyed entries stay until
    /// the next call prunes them.
    /// </summary>
    internal List<GameObject> spawnedmessages = new List<GameObject>();

    internal void ShakeMainCamera(Vector3 pos)
    {
    }
    #endregion

    #region Events invoked from Engine using various math solutions

    /// <summary>
    /// For the crew and captain, adds 20% of maximum morale (no cap is applied here), attaches
    /// effect 62 keeping its scale, and grants a 120-second SeaBlessing status.
    /// </summary>
    public void OnShantyPlayed()
    {
        // Play shanty event has actively occured, not yet done anything to differentiate it from a passive event.
        Debug.Log("OnShantyPlayed()");

        foreach(Pirate pirate in OurShipDATA.Crew)
        {
            if(pirate.Team == Pirate.Teams.Crew || pirate.Team == Pirate.Teams.Captain)
            {
                pirate.STATS.MORALE += (pirate.STATS.MORALE_MAX * 0.2f);
                var effectobj = instance.OtherEffect(pirate.prefab.transform.position + new Vector3(0f, 0f, 0.5f), 62);
                Vector3 scale = effectobj.transform.localScale;

                effectobj.transform.parent = pirate.prefab.transform;
                effectobj.transform.localScale = scale;
                pirate.AddStatusEffect(new SE_SeaBlessing(120f));
            }
        }
    }

    /// <summary>
    /// Puts crew back aboard, disables the island grid, rebuilds the ship graph, stops the looping
    /// music and counts the sail for achievements. Grapples and ropes are each removed inside their
    /// own try block, so one failure does not stop the others from being cleaned up.
    /// </summary>
    public void OnSailingBegun()
    {
        TeleportCrewToShip(false);

        GridGraphManager.instance.DisableIslandGrid();
        GridGraphManager.instance.RecalculatePlayerShipGridGraph(false);
        MusicPlayer.instance.StopClipLoop();

        var grapples = UnityEngine.Object.FindObjectsOfType<Grapple>();
        foreach (Grapple gr in grapples)
        {
            try
            {
                Destroy(gr.rope.ropeEnd);
                Destroy(gr.rope.gameObject);
                Destroy(gr.gameObject);
            }
            catch
            {
                Debug.Log("Error removing grapple from scene!");
            }
        }

        var quickropes = UnityEngine.Object.FindObjectsOfType<QuickRope2>();
        foreach (QuickRope2 qr in quickropes)
        {
            try
            {
                if (qr.ropeEnd != null)
                {
                    Destroy(qr.ropeEnd);
                }
                Destroy(qr.gameObject);
            }
            catch
            {
                Debug.Log("Error removing quickropes from the scene!");
            }
        }


        //Done sailing count to achievements
        AchievementTracker.instance.SailedCount++;
        AchievementTracker.instance.StoreStatsNow();
    }

    /// <summary>
    /// Crew, pets and the captain are teleported when they are away from the player ship; force
    /// teleports them even when already aboard.
    /// </summary>
    public void TeleportCrewToShip(bool force)
    {
        foreach (Pirate p in OurShipDATA.Crew)
        {
            if (p.Team == Pirate.Teams.Crew || p.Team == Pirate.Teams.Pet || p.Team == Pirate.Teams.Captain)
            {
                if (p.CurrentLocation != Locations.PlayerShip || force)
                {
                    p.TeleportToShip();
                }
            }
        }
    }

    /// <summary>
    /// Counts completed voyages and refreshes the random map ship when the count reaches
    /// MapShipRefreshInterval, then resets it. On arrival at an island it rebuilds the island graph
    /// and, with XML saves on, records island-type achievements. A gift armed during the voyage
    /// spawns here.
    /// </summary>
    public void OnSailingEnded()
    {
        Debug.Log("Engine.cs -> OnSailingEnded()");

        STATE.instance.TimesSailed++;

        if (STATE.instance.TimesSailed >= STATE.instance.MapShipRefreshInterval)
        {
            STATE.instance.TimesSailed = 0;
            STATE.instance.RefreshRandomMapShip();
        }

        if (IslandGenerator.instance.HasIsland)
        {
            GridGraphManager.instance.RecalculateIslandGridGraph();

            if (UseXmlSaves)
            {
                if (IslandGenerator.instance.CurrentIsland.IslandType != IslandData.IslandTypes.Town &&
                    IslandGenerator.instance.CurrentIsland.IslandType != IslandData.IslandTypes.StartingTown)
                {
                    AchievementTracker.instance.OnArrivedToWildIsland();
                }
                if (IslandGenerator.instance.CurrentIsland.IslandType == IslandData.IslandTypes.PandaIsland)
                {
                    AchievementTracker.instance.PandariaFound = true;
                }
                if (IslandGenerator.instance.CurrentIsland.IslandType == IslandData.IslandTypes.HoboIsland)
                {
                    AchievementTracker.instance.HoboIslandFound = true;
                }
            }
        }
        RadialController.instance.sail_delay = Time.time;

        if(CanSpawnChristmasGift)
        {
            SpawnChristmasGift();
        }
    }

    public void OnEncounterShipCreated()
    {
        Debug.Log("Engine.cs -> OnEncounterShipCreated()");
        // The true argument asks for a different rebuild than the false used everywhere else; the
        // sailing counters are zeroed so the next voyage starts fresh.
        GridGraphManager.instance.RecalculatePlayerShipGridGraph(true);
        OurShipDATA.RefreshCachedPositionsNow = true;

        //Reset Sailing
        Simulation.instance.SAILING = 0;
        Simulation.instance.SAIL_x = 0f;
        Simulation.instance.SAIL_y = 0f;
    }

    /// <summary>
    /// Rebuilds the graph of each ship that exists: the enemy graph when there is an enemy ship,
    /// and the player graph only when the player has a block tile.
    /// </summary>
    public void OnEnemyShipCaptured()
    {
        Debug.Log("Engine.cs -> OnEnemyShipCaptured()");
        if (IslandGenerator.instance.HasEnemyShip)
        {
            GridGraphManager.instance.RecalculateEnemyShipGridGraph();
        }
        if (PlayerHasShip)
        {
            GridGraphManager.instance.RecalculatePlayerShipGridGraph(false);
        }
        AchievementTracker.instance.OnEnemyShipCaptured();
    }

    /// <summary>
    /// Rebuilds every graph for the loaded world, turns automatic music back on and clears the
    /// new-game tutorial flag.
    /// </summary>
    public void OnGameLoaded()
    {
        Debug.Log("Engine.cs -> OnGameLoaded()");

        PatchNotesWindow.instance.Hide(); // In case the alert window is open, hide it when game is loaded.

        GridGraphManager.instance.RecalculateIslandGridGraph();
        if (IslandGenerator.instance.HasEnemyShip)
        {
            GridGraphManager.instance.RecalculateEnemyShipGridGraph();
        }
        if (instance.PlayerHasShip)
        {
            GridGraphManager.instance.RecalculatePlayerShipGridGraph(false);
        }
        MusicPlayer.instance.AutoUpdateMusic = true;
        TutorialMarker.instance.newgame = false;
    }

    public void OnGameOver()
    {
        Debug.Log("OnGameOver()");

        AchievementTracker.instance.OnCaptainDeath();
    }

    public void OnPauseMenuClosed()
    {
        Debug.Log("On pause menu closed!");

        // Walkable areas are refreshed only when the new grid system is in use.
        if (GridGraphManager.instance.UseNewGridSystem)
        {
            GridGraphManager.instance.UpdateWalkableAreas(0.1f);
        }
    }

    public void OnNewGameStarted()
    {
        Debug.Log("New game started!");
        TutorialMarker.instance.newgame = true;
    }

    public void SetSelectedCommand(string command)
    {
        selected_command = command;
    }

    /// <summary>
    /// The int overload of Random.Range excludes its maximum, so this yields 0 or 1, true half the
    /// time.
    /// </summary>
    public bool CoinFlip()
    {
        return(UnityEngine.Random.Range(0, 2) == 1) ? true : false;
    }

    /// <summary>
    /// True when a uniform value in 0..1 is below successPrc: 0.3 gives about 30%, 0 or less is
    /// never true, and values above 1 always are.
    /// </summary>
    public bool CoinFlip(float successPrc)
    {
        return(UnityEngine.Random.Range(0f, 1f) < successPrc) ? true : false;
    }

    /// <summary>
    /// Pick a random element from the array
    /// </summary>
    public static int PickAtRandom(params int[] values)
    {
        // The int range excludes values.Length, so any element can be picked; an empty array
        // throws.
        return values[UnityEngine.Random.Range(0, values.Length)];
    }

    /// <summary>
    /// The captain can dig only with a Shovel in the first equipment slot and while standing on an
    /// island. A dig then starts the 30-second cooldown. During cooldown the shovel tries a normal
    /// interaction instead, and only if that returns false does the captain complain with a random
    /// line.
    /// </summary>
    public void OnShovelCommand()
    {
        Pirate pi = instance.OurShipDATA.Captain;

        if (instance.OurShipDATA.Captain.STATS.EQUIP1 < 0 || !instance.Equips.ITEMS[instance.OurShipDATA.Captain.STATS.EQUIP1].WEAPON_NAME.Equals("Shovel"))
        {
            pi.Talk("Can't dig with me bare hands matey!", 15f, 30f);
            return;
        }

        if (pi.CurrentLocation != Locations.Island)
        {
            pi.Talk("Arr, cannot dig here!", 15f, 30f);
            return;
        }

        if(CanDigForTreasure)
        {
            HandleTreasureDigging(pi);
            CanDigForTreasure = false;
            DiggingCooldown.Restart();
        }
        else
        {
            if(!IslandGenerator.instance.NewInteract(pi))
            {
                List<string> texts = new List<string>();
                texts.Add("I be tired of digging!");
                texts.Add("Yo Ho NOPE!");
                texts.Add("Won't dig right now, no sir!");
                texts.Add("Can't lift me shovelin' arm ONE BIT!");
                texts.Add("Need ta rest before diggin' again!");

                var text = texts[UnityEngine.Random.Range(0, texts.Count)];
                pi.Talk(text, 15f, 30f);
            }
        }
    }

    /// <summary>
    /// With XML saves the generator's NewInteract decides what happens; otherwise the pirate's
    /// position is passed to both the chest opener and the general interact.
    /// </summary>
    public void OnInteractCommand(Pirate pi)
    {
        if (instance.UseXmlSaves)
        {
            IslandGenerator.instance.NewInteract(pi);
        }
        else
        {
            IslandGenerator.instance.OpenChest(pi.prefab.transform.position);
            IslandGenerator.instance.Interact(pi.prefab.transform.position);
        }
    }

    /// <summary>
    /// Distance on the x/y plane; z differences are ignored.
    /// </summary>
    public float XYDistance(Vector3 pos1, Vector3 pos2)
    {
        return Vector2.Distance(new Vector2(pos1.x, pos1.y), new Vector2(pos2.x, pos2.y));
    }

    /// <summary>
    /// A marked buried treasure within 3 units of the digger (z ignored) spawns a treasure map
    /// chest at the captain's feet and removes that island's map entry and marker. Otherwise a
    /// weighted roll decides the find. Only the roll path grants skill XP, because the
    /// marked-treasure path returns first.
    /// </summary>
    public void HandleTreasureDigging(Pirate pi)
    {
        if (IslandGenerator.instance.CurrentIsland.HasBuriedTreasure)
        {
            Vector3 treasurepos = IslandGenerator.instance.CurrentIsland.BuriedTreasureLocation;
            Vector3 captpos = pi.prefab.transform.position;

            treasurepos.z = captpos.z;

            if (Vector3.Distance(treasurepos, captpos) < 3f)
            {
                Debug.Log("yay, found hidden treasure");

                Vector3 captpos2 = instance.OurShipDATA.Captain.prefab.transform.position;
                var scale = 2.5f;

                GameObject tile;
                var ind = UnityEngine.Random.Range(0, IslandGenerator.instance.IslandTile[9].Prefab.Count);
                tile = Instantiate(IslandGenerator.instance.IslandTile[9].Prefab[ind]) as GameObject;
                tile.transform.parent = IslandGenerator.instance.gameObject.transform;
                tile.transform.localScale = new Vector3(scale, scale, UnityEngine.Random.Range(1f, 2f));
                tile.transform.position = new Vector3(captpos2.x, captpos2.y - 0.85f, -2f);
                tile.tag = "treasureMapChest";

                AchievementTracker.instance.OnBuriedTreasureFound();

                foreach (TreasureLocation tl in STATE.instance.TreasureLocations)
                {
                    if (tl.IslandX == IslandGenerator.instance.CurrentIsland.X && tl.IslandY == IslandGenerator.instance.CurrentIsland.Y)
                    {
                        // break right after Remove avoids continuing the foreach over a list that
                        // was just changed, which would throw.
                        STATE.instance.TreasureLocations.Remove(tl);

                        if (IslandGenerator.instance.CurrentIsland.BuriedTreasureIndicator != null)
                        {
                            Destroy(IslandGenerator.instance.CurrentIsland.BuriedTreasureIndicator);
                        }
                        break;
                    }
                }
                return;
            }
        }

        // Each level of the TREASURE HUNT skill adds 0.02 to the weights of buried treasure and a
        // little gold.
        int negativeLuck = pi.STATS.GetSkillLV("TREASURE HUNT");
        float nluckprc = (0.02f * (float)negativeLuck);

        //Get random success
        WeightedList<LootTypes> lootTypes = new WeightedList<LootTypes>();
        // At level 0 the weights are 0.01, 0.15, 0.19, 0.05 and 0.6, summing to 1.0; each skill
        // level raises the total by 0.04, so level 5 gives 0.11 treasure and 0.15 gold.
        lootTypes.Add(LootTypes.BuriedTreasure, 0.01f + nluckprc);
        lootTypes.Add(LootTypes.Rum, 0.15f);
        lootTypes.Add(LootTypes.Coconut, 0.19f);
        lootTypes.Add(LootTypes.LittleGold, 0.05f + nluckprc);
        lootTypes.Add(LootTypes.Nada, 0.6f);
        LootTypes loot = lootTypes.GetRandomWeighted();

        switch (loot)
        {
            case LootTypes.BuriedTreasure:
                pi.Talk("Ho, forgotten buried [21A823]BOOTY! ", 15f, 30f);	

                Vector3 captpos2 = instance.OurShipDATA.Captain.prefab.transform.position;
                var scale = 2.5f;

                GameObject tile;
                int index = UnityEngine.Random.Range(0, IslandGenerator.instance.IslandTile[9].Prefab.Count);
                tile = Instantiate(IslandGenerator.instance.IslandTile[9].Prefab[index]) as GameObject;
                tile.transform.parent = IslandGenerator.instance.gameObject.transform;
                tile.transform.localScale = new Vector3(scale, scale, UnityEngine.Random.Range(1f, 2f));
                tile.transform.position = new Vector3(captpos2.x, captpos2.y - 0.85f, -2f);
                tile.tag = "buriedChest";

                AchievementTracker.instance.OnBuriedTreasureFound();

                IslandGenerator.instance.treasure_found = true;
                break;
            case LootTypes.Coconut:
                pi.Talk("Dug me up a coconut.", 15f, 30f);	

                Vector3 captpos3 = instance.OurShipDATA.Captain.prefab.transform.position;

                IslandGenerator.instance.SpawnItem(19, captpos3, true, "[66FF66]");

                IslandGenerator.instance.treasure_found = true;
                break;
            case LootTypes.LittleGold:
                pi.Talk("Aye, wee bit of gold I dug up.", 15f, 30f);

                Vector3 captpos4 = instance.OurShipDATA.Captain.prefab.transform.position;

                // Gold drops with a random first argument of 1 to 3, since the int range excludes
                // 4, and fixed amount 1 and type 7.
                int dm = UnityEngine.Random.Range(1, 4);
                int amt = 1;
                int ty = 7;

                IslandGenerator.instance.SpawnGold(captpos4, dm, amt, ty);

                IslandGenerator.instance.treasure_found = true;
                break;
            case LootTypes.Rum:
                pi.Talk("Rum be mine now!", 15f, 30f);
                Vector3 captpos5 = instance.OurShipDATA.Captain.prefab.transform.position;

                IslandGenerator.instance.SpawnItem(13, captpos5, true, "[66FF66]"); //rum!

                IslandGenerator.instance.treasure_found = true;
                break;
            case LootTypes.Nada:
                pi.Talk("Arr, there be [4A6AD3]NO TREASURE HERE...", 15f, 30f);

                // An empty dig costs 10% of maximum morale.
                pi.STATS.MORALE -= (pi.STATS.MORALE_MAX * 0.1f);
                break;
        }
        // XP is 1 plus luck/20 plus dexterity/20: luck 10 and dexterity 20 give 1 + 0.5 + 1 = 2.5.
        pi.STATS.AddSkillXP("TREASURE HUNT", 1f + pi.STATS.ACTUAL_LUCK / 20f + pi.STATS.ACTUAL_DEX / 20f);
    }

    /// <summary>
    /// The crewmate is resolved from PauseMenu's lastindex only when yes is pressed, so changing
    /// cards while the question is open changes who forgets the skill.
    /// </summary>
    public void OnUnlearnSkill(string skillName)
    {
        Debug.Log(skillName);

        YesNoMessage.YesButtonDelegate choice = new YesNoMessage.YesButtonDelegate(
            () => 
            { 
                var crewmate = Engine.instance.OurShipDATA.Crew[PauseMenu.instance.lastindex];

                crewmate.STATS.RemoveSkill(skillName);

                PauseMenu.instance.ShowCrew();
                PauseMenu.instance.ShowPirateCard(PauseMenu.instance.lastindex);
            }
        );

        string title = Language.GetTranslation("Confirm Action");
        string text = Language.GetTranslation("Are you sure you want to forget this skill?");
        
        NotificationSystem.instance.ShowYesNoMessage(title, text, choice);
    }

    public void OnShipTileConstructed()
    {
        // When a shop item is selected, each constructed tile completes the purchase through
        // ShopBuy.
        if (Simulation.instance.selected_shop != string.Empty)
        {
            Simulation.instance.ShopBuy();
        }
    }

    public void OnEnemyShipSunk()
    {
        Debug.Log("Enemy ship sunk!");
        GridGraphManager.instance.DisableIslandGrid();
    }

    public void OnPlayerShipSunk()
    {
        Debug.Log("Player ship sunk!");
    }

    public void OnEnemyShipPlundered()
    {
        // Plundering, like sinking, disables the island grid.
        GridGraphManager.instance.DisableIslandGrid();

        AchievementTracker.instance.OnEnemyShipPlundered();
    }

    public void OnBattleBegun()
    {
        Debug.Log("OnBattleBegun");
        AchievementTracker.instance.OnCombatBegun();

        // Encounters with a difficulty of 1000 or more count as legendary.
        if(IslandGenerator.instance.HasEnemyShip && ShipLibrary.instance.SHIP_ENCOUNTER_ID != -1)
        {
            MapShip encounter = STATE.instance.SHIPS[ShipLibrary.instance.SHIP_ENCOUNTER_ID];
            if(encounter.dificulty >= 1000)
            {
                AchievementTracker.instance.OnLegendaryEncounterBegun();
            }
        }
    }

    public void OnBattleEnded(bool PlayerWonBattle)
    {
        Debug.Log("OnBattleEnded");
        AchievementTracker.instance.OnCombatEnded(PlayerWonBattle);

        // The sailing encounter is cleared whether the battle was won or lost; only a legendary
        // win triggers the further checks.
        if(IslandGenerator.instance.HasEnemyShip && ShipLibrary.instance.SHIP_ENCOUNTER_ID != -1)
        {
            MapShip encounter = STATE.instance.SHIPS[ShipLibrary.instance.SHIP_ENCOUNTER_ID];

            Simulation.instance.ClearSailingEncounter();

            if(encounter.dificulty >= 1000 && PlayerWonBattle)
            {
                Debug.Log("Legendary encounter won!");
                AchievementTracker.instance.OnLegendaryEncounterWon();

                int killedLegendaries = GetKilledLegendaries();
                Debug.Log(killedLegendaries);
                // All legendaries count as killed only when GetKilledLegendaries returns exactly
                // 4.
                if(killedLegendaries == 4)
                {
                    OnAllLegendariesKilled();
                }
            }
        }
    }

    /// <summary>
    /// Counts map ships with a difficulty above 999, stopping at 4, and returns 4 minus that count:
    /// one remaining gives 3 and none gives 4.
    /// </summary>
    public int GetKilledLegendaries()
    {
        int legendaryCount = 4;

        int legendariesLeft = 0;
        foreach(MapShip ship in STATE.instance.SHIPS)
        {
            if(ship.dificulty > 999)
            {
                legendariesLeft ++;
                if(legendariesLeft >= legendaryCount)
                {
                    break;
                }
            }
        }

        int killedLegendaries = legendaryCount - legendariesLeft;
        return killedLegendaries;
    }

    /// <summary>
    /// Sets the end-credits flag and the achievement flag.
    /// </summary>
    public void OnAllLegendariesKilled()
    {
        Debug.Log("All legendary encounters won, toggle show end credits!");
        ShowEndCredits = true;
        AchievementTracker.instance.AllLegendariesKilled = true;
    }

    #endregion
}
