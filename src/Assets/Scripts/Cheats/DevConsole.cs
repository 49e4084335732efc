/*
 * A developer console that turns typed lines into cheat and test actions on the running game:
 * spawning, giving items and tiles, changing stats, weather and status effects, dumping game data
 * to XML on the desktop, and editing pathfinding nodes. Start registers every command once.
 * OnCommandEntered records the line in the history and hands it to ProcessCommand. ProcessCommand
 * splits it on spaces and runs the first registered command whose keyword matches, passing the
 * remaining tokens. Every result or error goes through AddLogEntry into the Log label, and Update
 * handles focus and arrow-key history browsing only while the console is enabled.
 */
using System.Collections.Generic;
using System;
using System.IO;
using System.Text.RegularExpressions;
using System.Xml;
using Pathfinding;
using Path = System.IO.Path;
using UnityEngine;

//Simple command processing class, primarily for cheats and testing stuff
public class DevConsole : MonoBehaviour
{
    
    /// <summary>
    /// Text field the command is typed into; Update sets its focus and text, and OnCommandEntered
    /// reads it.
    /// </summary>
    public UIInput input;
    public UILabel InputLabel;
    public UILabel Log;
    /// <summary>
    /// Deferred request, handled by the next Update while enabled, to focus the input and empty it;
    /// it is set after each command and on Enable.
    /// </summary>
    private bool selectInput = false;
    /// <summary>
    /// Deferred request to focus the input without clearing it, so a line recalled from history
    /// stays in the field.
    /// </summary>
    private bool selectInputNoClear = false;
    public bool IsEnabled = false;
    public GameObject ConsoleWindow;
    public static DevConsole instance;
    /// <summary>
    /// Distance the window is shifted to hide it; Disable adds it and Enable subtracts it, so with
    /// the default the window sits 1000 units along x from its shown spot while disabled.
    /// </summary>
    public Vector3 offset = new Vector3(1000, 0, 0);
    /// <summary>
    /// Position in InputHistory that the next arrow key shows; OnCommandEntered resets it to the
    /// newest entry.
    /// </summary>
    private int browseCommandIndex = 0;
    
    private string LogContent = string.Empty;
    /// <summary>
    /// Every entry ever logged, in order; the clear command empties only the label text, so this
    /// list keeps growing.
    /// </summary>
    private List<string> LogEntries = new List<string>();
    /// <summary>
    /// Every submitted line, including empty ones and ones that failed, oldest first.
    /// </summary>
    private List<string> InputHistory = new List<string>();
    /// <summary>
    /// Registration order matters: ProcessCommand and list walk it front to back, and the first
    /// command that matches a keyword wins.
    /// </summary>
    private List<ConsoleCommand> AvailableCommands = new List<ConsoleCommand>();


    /// <summary>
    /// Shows the window by undoing the offset added in Disable and asks Update to focus a cleared
    /// input; the position is shifted without checking IsEnabled, so Enable and Disable must
    /// alternate or the window drifts by one offset per extra call.
    /// </summary>
    public void Enable()
    {
        IsEnabled = true;
        ConsoleWindow.transform.position -= offset;
        selectInput = true;
    }

    /// <summary>
    /// Hides the window by moving it away by offset and drops input focus; Update then ignores keys
    /// until Enable is called.
    /// </summary>
    public void Disable()
    {
        ConsoleWindow.transform.position += offset;
        IsEnabled = false;
        input.selected = false;
    }

    /// <summary>
    /// Publishes the static instance used by other scripts and by the give helpers, then starts
    /// hidden; Disable here is what puts the window at its hidden position.
    /// </summary>
    void Start()
    {
        instance = this;
        Disable();


        // Commands must be registered before the first OnCommandEntered, since ProcessCommand only
        // searches AvailableCommands.
        InitializeCommands();
    }

    /// <summary>
    /// Builds each ConsoleCommand with its keyword, aliases, help text and an Execute handler that
    /// receives only the tokens after the keyword, then appends it to AvailableCommands; "give" and
    /// "set" also delegate to the private helpers further down.
    /// </summary>
    private void InitializeCommands()
    {
        //SPAWN command
        ConsoleCommand spawn = new ConsoleCommand("spawn", new string[] { "sp" });
        spawn.Description = "Spawns things at mouse position.";
        spawn.Examples = string.Format("sp a cat - spawns a cat at mouse position.{0}spawn animal hobo - spawns a hobo at mouse position", Environment.NewLine);
        spawn.AddParameters(new string[] { "animal [animaltype]" });
        // input[0] selects the spawn kind; with no tokens the first lookup throws, and
        // ProcessCommand logs that as an error.
        spawn.Execute += (string[] input) =>
                {
                    if ((input[0].ToLower() == "animal") || (input[0].ToLower() == "a"))
                    {
                        // Converts the mouse to world space at a depth of 10 units from the
                        // camera, then moves the point onto the captain's z plane so the spawn
                        // shares the ship's depth.
                        Vector3 pos = Input.mousePosition;
                        pos.z = 10f;
                        pos = Camera.main.ScreenToWorldPoint(pos);
                        Vector3 ship_position = Engine.instance.OurShipDATA.Captain.prefab.transform.position;
                        pos.z = ship_position.z;
                        // input[1] is the animal type passed through as typed; "sp a" with no type
                        // throws on the index and is logged, and the result's name is read for the
                        // log line.
                        Pirate aill = CheatsHandler.instance.SpawnAnimal(input[1], pos);
                        
                        AddLogEntry(string.Format("Spawned animal '{0}' at mouse position", aill.name));


                    }
                    // The gift branch ignores the mouse: it picks a random walkable spot on the
                    // current island and keeps only its x, placing the object at fixed y and z
                    // values.
                    if ((input[0].ToLower() == "gift") || (input[0].ToLower() == "g"))
                    {
                        Simulation.instance.AddAccuire("[ffff77]Spawn gift!");
                        Vector3 ship_position = Engine.instance.OurShipDATA.Captain.prefab.transform.position;
                        Vector3 pos = IslandGenerator.instance.CurrentIsland.GetWalkablePosition(UnityEngine.Random.Range(0.1f, 0.2f));
                        float SCALE = 2.5f;
                        GameObject loot = null;
                        // Random.Range with int bounds excludes the upper bound, so loot_id is
                        // always a valid index into that tile's prefab list when the list is not
                        // empty.
                        int loot_id = UnityEngine.Random.Range(0, IslandGenerator.instance.IslandTile[14].Prefab.Count);
                        loot = Instantiate(IslandGenerator.instance.IslandTile[14].Prefab[loot_id]) as GameObject;
                        loot.transform.parent = IslandGenerator.instance.transform;
                        loot.transform.localScale = new Vector3(SCALE, SCALE, UnityEngine.Random.Range(1f, 2f));
                        // Parented under the island generator and tagged, so the object belongs to
                        // the island scene and can be found by its tag.
                        loot.transform.position = new Vector3(pos.x, -6.85f, -2f);
                        loot.tag = "christmasGift";

                    }
                    if ((input[0].ToLower() == "urn") || (input[0].ToLower() == "u"))
                    {
                        Vector3 pos = Input.mousePosition;
                        pos.z = 10f;
                        pos = Camera.main.ScreenToWorldPoint(pos);
                        Vector3 ship_position = Engine.instance.OurShipDATA.Captain.prefab.transform.position;
                        pos.z = ship_position.z;
                        // The crew member is created at the captain's position, then both the data
                        // object and its scene object are renamed so the log and the hierarchy
                        // agree.
                        Pirate aill = Engine.instance.OurShipDATA.AddCrew("Urn", 30, 2, ship_position, true, 1);
                        aill.name = "Urn";
                        aill.prefab.name = "Urn";
                        aill.SetGroup(26);
                        
                    }
                };
        AvailableCommands.Add(spawn);

        //HELP
        ConsoleCommand helpCommand = new ConsoleCommand("help", new string[] { "?" });
        helpCommand.Description = "Displays help information for commands";
        helpCommand.Examples = string.Format("help - this view {0}help [command] - help about specific commands{0}list - Lists available commands", Environment.NewLine);
        // Without arguments it prints its own help text; with one it prints the help of every
        // command whose Matches accepts input[0], which can be more than one.
        helpCommand.Execute += (string[] input) =>
        {
            // Only input[0] is looked up; any further tokens are ignored.
            if (input.Length == 0)
            {
                AddLogEntry(helpCommand.GetHelp());
            }
            else
            {
                bool foundOne = false;
                foreach (ConsoleCommand com in AvailableCommands)
                {
                    if (com.Matches(input[0]))
                    {
                        AddLogEntry(com.GetHelp());
                        foundOne = true;
                    }
                }
                if (!foundOne)
                {
                    AddLogEntry(string.Format("Help: Command '{0}' not found!", input[0]));
                }
            }
        };
        AvailableCommands.Add(helpCommand);

        //LIST
        ConsoleCommand listCommand = new ConsoleCommand("list", new string[] { "ls" });
        listCommand.Description = "Displays a list of all available commands";
        // Builds one string with a header and one coloured line per registered keyword in
        // registration order, so the whole list lands in a single log entry; aliases are not
        // shown.
        listCommand.Execute += (string[] input) =>
                {
                    string list = string.Empty;

                    list += string.Format("Available commands:{0}", Environment.NewLine);
                    foreach (ConsoleCommand com in AvailableCommands)
                    {
                        // The bracketed hex code and [-] are label colour markup: they tint the
                        // keyword and then restore the previous colour.
                        list += string.Format("[FFD800]{0}[-]{1}", com.Keyword, Environment.NewLine);
                    }
                    AddLogEntry(list);
                };
        AvailableCommands.Add(listCommand);
        
        //CLEAR CONSOLE
        ConsoleCommand clearCommand = new ConsoleCommand("clear", new string[] { "cl" });
        clearCommand.Description = "Clears the console history";
        clearCommand.Execute += (string[] input) =>
                {
                    // Empties only the visible label; LogEntries is untouched, and because
                    // AddLogEntry checks for empty text, the next entry starts without a leading
                    // newline.
                    Log.text = string.Empty;
                };
        AvailableCommands.Add(clearCommand);

        
        

        //GIVE
        ConsoleCommand giveCommand = new ConsoleCommand("give", new string[] { "g" });
        giveCommand.Description = "Gives the player things (items, ship tiles, gold, exp...) depending on parameters";
        giveCommand.Examples = string.Format("give tile wood block 10 - Gives 10x wood block{0}give sho* 5 - Gives 5 each of any passive, ranged or melee weapon matching 'sho*'{0}give shovel - Gives one shovel{0}give gold 500 - Gives 500 gold{0}give shippack - Gives enough common blocks to build a nice ship", Environment.NewLine);
        giveCommand.AddParameters(new string[] { "allskills", "all","bossweapons", "tp [amount]", "gold [amount]", "tile [name (wildcards work)] [amount]", "shippack" });
        // Each keyword check returns on success, so the first match wins; anything left over falls
        // through to the item lookup at the end. The comparisons lower-case only input[0].
        giveCommand.Execute += (string[] input) =>
                {

                    // This exception does not reach the caller; ProcessCommand catches it and logs
                    // its message.
                    if (input.Length == 0)
                    {
                        throw new Exception("Give: no parameters!");
                    }

                    if (input[0].ToLower() == "allskills")
                    {
                        CheatsHandler.instance.GiveAllSkillbooks();
                        return;
                    }

                    // "all" and "allitems" are the same action: one copy of every passive, weapon
                    // and ranged weapon template.
                    if ((input[0].ToLower() == "all") || (input[0].ToLower() == "allitems"))
                    {
                        GiveAllItems();
                        return;
                    }

                    // A fixed starter kit granted by exact tile name; a name with no tile in
                    // Engine.instance.Tiles is skipped without any log line.
                    if (input[0].ToLower() == "shippack")
                    {
                        GiveShipTile("wood block", 1000);
                        GiveShipTile("wood wall", 1000);
                        GiveShipTile("sail", 10);
                        GiveShipTile("wood ladder", 100);
                        GiveShipTile("wood wheel", 10);
                        GiveShipTile("half wood block", 500);
                        GiveShipTile("wood deck wall", 50);
                        GiveShipTile("mast", 100);
                        GiveShipTile("top mast", 10);
                        GiveShipTile("lamp", 50);
                        GiveShipTile("watermelon", 10);
                        GiveShipTile("rum", 10);
                        GiveShipTile("swivel gun", 5);
                        GiveShipTile("basic cannon", 5);
                        GiveShipTile("bombs", 10);
                        GiveShipTile("pirate flag", 5);
                        return;
                    }

                    if ((input[0].ToLower() == "new") ||  (input[0].ToLower() == "bossweapons"))
                    {
                        GiveBossWeapons();
                        return;
                    }

                    // "give tp 50" parses 50 and adds it to the captain's TP; a missing or
                    // non-numeric amount makes int.Parse throw, and that error is logged.
                    if (input[0].ToLower() == "tp")
                    {
                        int amount = int.Parse(input[1]);
                        
                        Engine.instance.OurShipDATA.Captain.STATS.TP += amount;
                        AddLogEntry(string.Format("Gave {0} TP to captain", amount));
                        return;
                    }


                    if (input[0].ToLower() == "gold")
                    {
                        int amount = int.Parse(input[1]);
                        Engine.instance.OurShipDATA.GOLD += amount;
                        AddLogEntry(string.Format("Gave {0} Gold", amount));
                        return;
                    }


                    // The whole token array is passed on, including the "tile" token, which
                    // ProcessGiveTileCommand skips while building its search string.
                    if (input[0].ToLower() == "tile")
                    {
                        ProcessGiveTileCommand(input);
                        
                        return;
                    }

                    // Fallback for any first token not handled above, such as "give shovel" or
                    // "give item sho* 5".
                    ProcessGiveItemCommand(input);

                    
                };
        AvailableCommands.Add(giveCommand);

        //SHOW
        giveCommand = new ConsoleCommand("show");
        giveCommand.Description = "Shows game data (variables and such)";
        giveCommand.AddParameters(new string[] { "shipdimensions (or sd)"});
        // Parameters here are matched case-sensitively because ProcessCommand lower-cases only the
        // keyword, so "crewStats" must be typed exactly as written; an empty parameter list does
        // nothing.
        giveCommand.Execute += (string[] input) =>
                {
                    if (input.Length > 0)
                    {
                        if ((input[0] == "shipdimensions") || (input[0] == "sd"))
                        {
                            
                            // Width and height come back as a Rect in block units and are
                            // truncated to int for display.
                            Rect shipRect = GridGraphManager.instance.GetShipDimensionsInBlocks(Engine.instance.OurShipDATA.gameObject.transform);
                            AddLogEntry(string.Format("Ship dimensions in blocks: {0}, {1}", (int)shipRect.width, (int)shipRect.height));
                        }

                        // Lists only Captain and Crew team members, and colours each of health,
                        // hunger and morale by percentage: above 60 green, above 30 yellow,
                        // otherwise red.
                        if ((input [0] == "crewStats") || (input[0] == "cs"))
                        {
                            string newLine = Environment.NewLine;

                            string displayText = string.Format("Crew stats: {0}{0}", newLine);
                            foreach (Pirate pir in Engine.instance.OurShipDATA.Crew)
                            {
                                if ((pir.Team == Pirate.Teams.Captain) || (pir.Team == Pirate.Teams.Crew))
                                {
                                    string health, hunger, morale;
                                    
                                    // A ratio of 0.45 gives 45, which fails the first test and
                                    // passes the second, so it is shown yellow; exactly 60 also
                                    // falls into yellow because the tests are strict.
                                    float hInPer = (pir.STATS.LIFE / pir.STATS.LIFE_MAX)*100f;
                                    if (hInPer > 60)
                                    {
                                        health = string.Format("[00FF00]{0}[-]",hInPer);
                                    }
                                    else if (hInPer > 30)
                                    {
                                        health = string.Format("[FFFF00]{0}[-]", hInPer);
                                    }
                                    else
                                    {
                                        health = string.Format("[FF0000]{0}[-]", hInPer);
                                    }

                                    // Hunger uses the same thresholds as health, so a full hunger
                                    // value shows green.
                                    float hungerInPer = (pir.STATS.HUNGER / pir.STATS.HUNGER_MAX) * 100f;
                                    if (hungerInPer > 60)
                                    {
                                        hunger = string.Format("[00FF00]{0}[-]", hungerInPer);
                                    }
                                    else if (hungerInPer > 30)
                                    {
                                        hunger = string.Format("[FFFF00]{0}[-]", hungerInPer);
                                    }
                                    else
                                    {
                                        hunger = string.Format("[FF0000]{0}[-]", hungerInPer);
                                    }

                                    // Morale uses the same three-band scheme; the three blocks
                                    // differ only in which stat pair they read.
                                    float moraleInPer = (pir.STATS.MORALE / pir.STATS.MORALE_MAX) * 100f;
                                    if (moraleInPer > 60)
                                    {
                                        morale = string.Format("[00FF00]{0}[-]", moraleInPer);
                                    }
                                    else if (moraleInPer > 30)
                                    {
                                        morale = string.Format("[FFFF00]{0}[-]", moraleInPer);
                                    }
                                    else
                                    {
                                        morale = string.Format("[FF0000]{0}[-]", moraleInPer);
                                    }

                                    // The trailing newline argument puts each pirate on its own
                                    // line inside the single log entry.
                                    displayText += string.Format("Name: {0}, Health: {1}, Hunger: {2}, Morale: {3} {4}", pir.name, health, hunger, morale, newLine);
                                }

                            }

                            AddLogEntry(displayText);

                        }

                    }
                };
        AvailableCommands.Add(giveCommand);

        //TEST
        giveCommand = new ConsoleCommand("test");
        giveCommand.Description = "Handler for various test stuff (not supposed to be documented)";
        // Numbered test actions chosen by input[0]; an unknown number or no parameter does nothing
        // and logs nothing.
        giveCommand.Execute += (string[] input) =>
                {
                    if (input.Length > 0)
                    {
                        if (input[0] == "1")
                        {
                            // Rebuilds the player ship grid from its blocks before updating its
                            // walkable areas; the second call needs the grid created by the first.
                            GridGraphManager.instance.PlayerShipGrid = GridGraphManager.instance.CreateGridOfShipBlocks(Engine.instance.OurShipDATA.gameObject.transform);
                            GridGraphManager.instance.UpdateWalkableAreas(GridGraphManager.instance.PlayerShipGrid, Engine.instance.OurShipDATA.gameObject.transform);

                            // A second ship is looked up by its clone name under the island
                            // generator; when no such child exists, only the player grid is
                            // updated.
                            Transform capTr = IslandGenerator.instance.gameObject.transform.Find("ShipCore(Clone)");

                            if (capTr != null)
                            {
                                GridGraphManager.instance.OtherGrid = GridGraphManager.instance.CreateGridOfShipBlocks(capTr);
                                
                                GridGraphManager.instance.UpdateWalkableAreas(GridGraphManager.instance.OtherGrid, capTr);
                                
                            }
                            
                            AddLogEntry("Updated player ship walkable areas");
                        }

                        if (input[0] == "2")
                        {
                            // Serialises the game state into a Save.xml on the current user's
                            // desktop, replacing any file already there; "test 3" reads the same
                            // path back.
                            XmlDocument saveDoc = STATE.instance.XmlDocumentFromGameData();
                            string dirPath = Environment.GetFolderPath(Environment.SpecialFolder.Desktop);
                            string filename = "Save.xml";
                            string path = Path.Combine(dirPath, filename);
                            saveDoc.Save(path);
                            AddLogEntry(string.Format("Saved {0}", path));
                        }

                        if (input[0] == "3")
                        {
                            XmlDocument loadDoc = new XmlDocument();
                            // With no resolver, loading resolves no external resources named in
                            // the file; a missing file makes Load throw, and that error is logged.
                            loadDoc.XmlResolver = null;
                            string dirPath = Environment.GetFolderPath(Environment.SpecialFolder.Desktop);
                            string filename = "Save.xml";
                            string path = Path.Combine(dirPath, filename);
                            loadDoc.Load(path);
                            STATE.instance.GameDataFromXmlDocument(loadDoc);
                            
                            AddLogEntry(string.Format("Loaded {0}", path));
                        }

                        if (input[0] == "4")
                        {
                            STATE.instance.GenerateIslandsNew();
                            AddLogEntry("Generated islands in memory using new system!");
                        }

                        if (input[0] == "5")
                        {
                            //Save all resources to file
                            XmlDocument saveDoc = new XmlDocument();
                            // Writes one element per passive template under a single Data root,
                            // the same layout SaveListToFile produces for other lists.
                            XmlElement data = saveDoc.CreateElement("Data");
                            saveDoc.AppendChild(data);

                            int i = 0;
                            foreach (PassiveTemplate passive in Engine.instance.Equips.PassiveItems)
                            {
                                XmlElement xmlPassive = QDUtilities.ToXmlElement(passive, saveDoc);
                                i++;
                                data.AppendChild(xmlPassive);
                            }

                            string dirPath = Environment.GetFolderPath(Environment.SpecialFolder.Desktop);
                            string filename = "Data.xml";
                            string path = Path.Combine(dirPath, filename);
                            saveDoc.Save(path);
                            AddLogEntry(string.Format("Saved {0}", path));

                            
                        }

                        if (input[0] == "6")
                        {
                            // Value 0 gets weight 1 and value 1 gets weight 2; if
                            // GetRandomWeighted picks in proportion to weight, 1000 draws should
                            // give roughly 333 zeroes and 667 ones.
                            WeightedList<int> testList = new WeightedList<int>();
                            testList.Add(0, 1f);
                            testList.Add(1, 2f);

                            int ones = 0;
                            int zeroes = 0;
                            for (int i=0;i<1000;i++)
                            {
                                int result = testList.GetRandomWeighted();
                                if (result == 0)
                                {
                                    zeroes++;
                                }
                                else
                                {
                                    ones++;
                                }
                            }
                            AddLogEntry(string.Format("Ones: {0}, Zeroes: {1}", ones, zeroes));
                        }

                        if (input[0] == "7")
                        {
                            
                            SE_HealingOverTime se = new SE_HealingOverTime(60f, 60, 0.02f);
                            Engine.instance.OurShipDATA.Captain.AddStatusEffect(se);
                        }
                        
                    }

                };
        AvailableCommands.Add(giveCommand);

        //PRINT
        giveCommand = new ConsoleCommand("print");
        giveCommand.Description = "For item and tile list printouts (don't worry about it :))";
        // Writes four template lists to four separate XML files on the desktop, but only when the
        // first parameter is exactly "all".
        giveCommand.Execute += (string[] input) =>
                {
                    if ((input.Length > 0) && (input[0] == "all"))
                    {
                        SaveListToFile<WeaponTemplate>(Engine.instance.Equips.Weapons, "WeaponTemplates.xml");
                        SaveListToFile<WeaponTemplate>(Engine.instance.Equips.RangedWeapons, "RangedWeaponTemplates.xml");
                        SaveListToFile<PassiveTemplate>(Engine.instance.Equips.PassiveItems, "PassiveItemTemplates.xml");
                        SaveListToFile<Tile>(Engine.instance.Tiles, "Tiles.xml");
                    }
                };
        AvailableCommands.Add(giveCommand);

        //GRID
        giveCommand = new ConsoleCommand("grid");
        giveCommand.Description = "For testing pathfinding stuff (don't ask for details!)";
        // Two forms: "grid con w h x z [flatten]" adds a node connection, and "grid x z walkable
        // [penalty]" edits one node; both act on the graph named "IslandGraph".
        giveCommand.Execute += (string[] input) =>
                {
                    // Fewer than two tokens does nothing; with two the node form still reads
                    // input[2], so the index error is logged.
                    if (input.Length > 1)
                    {
                        if (input[0] == "con")
                        {
                            int width = int.Parse(input[1]);
                            int height = int.Parse(input[2]);
                            int nodeX = int.Parse(input[3]);
                            int nodeZ = int.Parse(input[4]);

                            bool flatten = false;
                            // The flatten flag is optional: a missing sixth token or one
                            // bool.TryParse rejects leaves it false, and only a parsed value is
                            // echoed to the Unity log.
                            if ((input.Length > 5) && (bool.TryParse(input[5], out flatten)))
                            {
                                Debug.Log(flatten);
                            }
                            GridGraphManager.instance.AddNodeConnection("IslandGraph", width, height, nodeX, nodeZ, flatten);
                        }
                        else
                        {
                            int nodeX = int.Parse(input[0]);
                            int nodeZ = int.Parse(input[1]);

                            // bool.Parse accepts "true" or "false" in any case; anything else
                            // throws and is logged.
                            bool walkable = bool.Parse(input[2]);

                            int penalty = 0;
                            // The penalty is optional; when it fails to parse, TryParse leaves it
                            // 0.
                            if (input.Length > 3)
                            {
                                int.TryParse(input[3], out penalty);
                            }

                            GridGraphManager.instance.SetGridNodeAttributes("IslandGraph", nodeX, nodeZ, walkable, penalty);
                        }
                    }
                };
        AvailableCommands.Add(giveCommand);

        //VARIABLE
        giveCommand = new ConsoleCommand("variable", new string[] { "var" });
        giveCommand.Description = "Set values for variables in the game. See list of parameters for what's exposed.";
        giveCommand.AddParameters(new string[] { "newpathfinding (true / false, crewmorale (percentage), crewhunger (percentage)" });
        // Needs a name and a value; with fewer than two tokens nothing happens, and names are
        // matched case-sensitively.
        giveCommand.Execute += (string[] input) =>
                {
                    if (input.Length > 1)
                    {
                        if ((input[0] == "newpathfinding") || (input[0] == "npf"))
                        {
                            bool newState = bool.Parse(input[1]);
                            GridGraphManager.instance.UseNewGridSystem = newState;
                            AddLogEntry(string.Format("Set variable 'newpathfinding' to {0}", newState ? "TRUE" : "FALSE"));
                        }

                        if ((input[0] == "crewmorale") || (input[0] == "cm"))
                        {
                            // The value is a fraction of each member's maximum: 0.5 with
                            // MORALE_MAX 100 sets 50, and 1.5 would give 150, which Clamp cuts to
                            // 100.
                            float newMorale = float.Parse(input[1]);
                            foreach (Pirate pir in Engine.instance.OurShipDATA.Crew)
                            {
                                if ((pir.Team == Pirate.Teams.Captain) || (pir.Team == Pirate.Teams.Crew))
                                {
                                    // The clamp keeps the result between 0 and the member's own
                                    // maximum, so a negative fraction gives 0.
                                    float clampMor = Mathf.Clamp(pir.STATS.MORALE_MAX * newMorale, 0f, pir.STATS.MORALE_MAX );
                                    pir.STATS.MORALE = clampMor;
                                }
                            }
                        }
                        if ((input[0] == "crewhunger") || (input[0] == "ch"))
                        {
                            float newHunger = float.Parse(input[1]);
                            foreach (Pirate pir in Engine.instance.OurShipDATA.Crew)
                            {
                                if ((pir.Team == Pirate.Teams.Captain) || (pir.Team == Pirate.Teams.Crew))
                                {
                                    float clampHunger = Mathf.Clamp(pir.STATS.HUNGER_MAX * newHunger, 0f, pir.STATS.HUNGER_MAX);
                                    pir.STATS.HUNGER = clampHunger;
                                }
                            }

                        }
                        if (input[0] == "xp")
                        {
                            // Adds to the captain's XP rather than replacing it; float.Parse
                            // follows the current culture's number format.
                            float xp = float.Parse(input[1]);
                            Engine.instance.OurShipDATA.Captain.STATS.XP += xp;
                        }
                    }

                };
        AvailableCommands.Add(giveCommand);


        //SET ( like VAR but for different stuff )
        giveCommand = new ConsoleCommand("set");
        giveCommand.Description = "Set different stuff, kind of like var";
        giveCommand.AddParameters(new string[] { "bleed, credits, agi, life" });
        // input[0] is read without a length check, so a bare "set" throws and is logged; "set
        // epicloot" never arrives here because ProcessCommand handles it first.
        giveCommand.Execute += (string[] input) =>
        {
            if (input[0] == "bleed")
            {
                Debug.Log("testets2");
                foreach (Pirate pir in Engine.instance.OurShipDATA.Crew)
                {
                    if ((pir.Team == Pirate.Teams.Crew) || (pir.Team == Pirate.Teams.Captain))
                    {
                        pir.AddStatusEffect(new SE_Bleed(1f));
                        // This line runs inside the loop, so one identical entry is logged per
                        // Captain or Crew member that receives the effect.
                        AddLogEntry(string.Format("Set bleed to all crew!"));
                    }
                }

            }
            if (input[0] == "credits")
            {
                Debug.Log("show credits");
                EndCredits.instance.ShowCredits();
            }
            if (input[0] == "agi")
            {
                float x = float.Parse(input[1]);
                Engine.instance.OurShipDATA.Captain.STATS.AGI = x;
            }
            if (input[0] == "life")
            {
                float p = float.Parse(input[1]);
                // p is a fraction of LIFE_MAX with no clamp: 0.5 with LIFE_MAX 200 sets 100, and
                // values above 1 exceed the maximum.
                Engine.instance.OurShipDATA.Captain.STATS.LIFE = Engine.instance.OurShipDATA.Captain.STATS.LIFE_MAX * p;
            }
            if ((input[0] == "clearStatusEffects") || (input[0] == "clearAll"))
            {
                // Empties the captain's status effect list directly rather than going through
                // AddStatusEffect.
                Engine.instance.OurShipDATA.Captain.STATS.StatusEffects.Clear();
            }
            if ((input[0] == "healOverTime") || (input[0] == "hot"))
            {
                SE_HealingOverTime se = new SE_HealingOverTime(60f, 60, 0.02f);
                Engine.instance.OurShipDATA.Captain.AddStatusEffect(se);
            }
            if (input[0] == "poison")
            {
                Engine.instance.OurShipDATA.Captain.AddStatusEffect(new SE_Poison());
            }
            if (input[0] == "drunk")
            {
                Engine.instance.OurShipDATA.Captain.AddStatusEffect(new SE_Drunk());
            }
            if (input[0] == "stun")
            {
                Engine.instance.OurShipDATA.Captain.AddStatusEffect(new SE_Stun());
            }
            if (input[0] == "burn")
            {
                Engine.instance.OurShipDATA.Captain.AddStatusEffect(new SE_Burn());
            }
            if (input[0] == "godlike")
            {
                Engine.instance.OurShipDATA.Captain.AddStatusEffect(new SE_GodLike(600f));
            }
            if (input[0] == "seablessing")
            {
                Engine.instance.OurShipDATA.Captain.AddStatusEffect(new SE_SeaBlessing(60f));
            }
            if (input[0] == "scurvy")
            {
                Engine.instance.OurShipDATA.Captain.AddStatusEffect(new SE_Scurvy());
            }
            // The captain always gets the effect; adding "all" also affects every member whose
            // team is exactly Crew, so the captain is not given a second one.
            if (input[0] == "poop")
            {
                Engine.instance.OurShipDATA.Captain.AddStatusEffect(new SE_Diarrhea(15f));

                if (input.Length == 2 && input[1] == "all")
                {
                    foreach (Pirate pir in Engine.instance.OurShipDATA.Crew)
                    {
                        if (pir.Team == Pirate.Teams.Crew)
                        {
                            pir.AddStatusEffect(new SE_Diarrhea(15f));
                        }
                    }
                }
            }
            if (input[0] == "allStatus")
            {
                Engine.instance.OurShipDATA.Captain.AddStatusEffect(new SE_Stun());
                Engine.instance.OurShipDATA.Captain.AddStatusEffect(new SE_Burn());
                Engine.instance.OurShipDATA.Captain.AddStatusEffect(new SE_Drunk());
                Engine.instance.OurShipDATA.Captain.AddStatusEffect(new SE_Poison());
                Engine.instance.OurShipDATA.Captain.AddStatusEffect(new SE_Bleed(1f));
            }

            if (input[0] == "mapReading")
            {
                // A toggle stored statically on CheatsHandler; each "set mapReading" flips it and
                // logs the new value.
                CheatsHandler.EndlessMapVisibility = !CheatsHandler.EndlessMapVisibility;

                AddLogEntry(string.Format("Worldmap reading cheat: {0}", CheatsHandler.EndlessMapVisibility));
            }
            if (input[0] == "rain")
            {
                Engine.instance.WeatherSystem.SetWeather(Weather.WeatherTypes.Rain, 30f);
                AddLogEntry(string.Format("Set Current Weather to Rain"));
            }

            if (input[0] == "clear")
            {
                Engine.instance.WeatherSystem.SetWeather(Weather.WeatherTypes.Clear, 60f);
                AddLogEntry(string.Format("Set Current Weather to Clear"));
            }

            if (input[0] == "refreshAllShips")
            {
                STATE.instance.RefreshMapShips();
                AddLogEntry(string.Format("ALL MapShips have been refreshed"));
            }
            if (input[0] == "refreshShip")
            {
                STATE.instance.RefreshRandomMapShip();
                AddLogEntry(string.Format("One random mapship has been refreshed"));
            }
            // Teleports to a world-map cell. It resets island state and begins sailing, sets the
            // simulation position, then either starts a ship encounter or arrives at the area
            // there and ends sailing.
            if (input[0] == "worldPosition")
            {
                int x = int.Parse(input[1]);
                int y = int.Parse(input[2]);
                Debug.Log(string.Format("{0}, {1}",x,y));
                IslandGenerator.instance.ResetFriendTalk();
                Engine.instance.OnSailingBegun();
                IslandGenerator.instance.ClearSceneFromEnemies();
                
                // Map coordinates are cell indices scaled by 16, so "set worldPosition 3 5" sets X
                // to 48 and Y to 80.
                Simulation.instance.X = x * 16;
                Simulation.instance.Y = y * 16;
                int SHIP_ID = -1;
                // Looks for a ship on the map within 0.4 of the new position on both axes; the
                // first one found becomes the encounter.
                for (int i = 0; i < STATE.instance.SHIPS.size; i++)
                {
                    if (Mathf.Abs(STATE.instance.SHIPS[i].location.x - Simulation.instance.X) < 0.4f && Mathf.Abs(STATE.instance.SHIPS[i].location.y - Simulation.instance.Y) < 0.4f)
                    {
                        ShipLibrary.instance.temp_ship_encounter_id = SHIP_ID = i;
                        Debug.Log("Sailing ship encounter");
                        STATE.instance.PirateStory(1000);



                        // Returning here skips the arrival steps below, so the sailing state set
                        // by OnSailingBegun stays in place for the encounter.
                        return;
                    }

                }
                Debug.Log("End sailing");
                // No ship was found, so the ship is placed at the target area; the coordinates are
                // truncated to int for SailToArea.
                IslandGenerator.instance.SailToArea((int)Simulation.instance.X, (int)Simulation.instance.Y);

                // Clears any pending encounter and the sailing fields so the simulation no longer
                // considers the ship underway.
                ShipLibrary.instance.SHIP_ENCOUNTER_ID = -1;
                Simulation.instance.SAILING = 0;
                Simulation.instance.SAIL_x = 0;
                Simulation.instance.SAIL_y = 0;

                string arrive1 = Language.GetTranslation("ARRIVED TO");
                string arrive2 = Language.GetTranslation("INFO");
                string landingText = string.Format("{0} [ffff66]{1}[-]", arrive1, IslandGenerator.instance.CurrentIsland.Name);

                // Set before OnSailingEnded, which may depend on the ship using cached positions
                // when it settles.
                Engine.instance.OurShipDATA.UsePositionCaching = true;

                Engine.instance.OnSailingEnded();
            }


        };
        AvailableCommands.Add(giveCommand);

        


    }

    /// <summary>
    /// Serialises each entry of listToSave with QDUtilities.ToXmlElement under one Data root and
    /// writes it to the desktop under fileName, replacing an existing file of that name; an empty
    /// list gives a file with only an empty root.
    /// </summary>
    private void SaveListToFile<T>(List<T> listToSave, string fileName)
    {
        //Save all resources to file
        XmlDocument saveDoc = new XmlDocument();
        XmlElement data = saveDoc.CreateElement("Data");
        saveDoc.AppendChild(data);

        int i = 0;
        foreach (T temp in listToSave)
        {
            XmlElement xmlFile = QDUtilities.ToXmlElement(temp, saveDoc);
            i++;
            data.AppendChild(xmlFile);
        }

        string dirPath = Environment.GetFolderPath(Environment.SpecialFolder.Desktop);
        string path = Path.Combine(dirPath, fileName);
        saveDoc.Save(path);
    }

    /// <summary>
    /// Runs every frame but acts only while enabled. It applies focus requests made during the
    /// previous frame, then lets the arrow keys walk through InputHistory, wrapping at both ends.
    /// </summary>
    void Update()
    {
        if (!IsEnabled) return;
        // Handled here rather than in OnCommandEntered so the field is emptied and refocused on
        // the frame after submission.
        if (selectInput)
        {
            input.selected = true;
            input.text = string.Empty;
            selectInput = false;
        }
        if (selectInputNoClear)
        {
            input.selected = true;
            selectInputNoClear = false;
        }

        // Shows the entry at the current index, then steps back with wrap. With history a, b, c
        // and the index at 2, pressing Up three times shows c, b and a, and the index returns to
        // 2.
        if (Input.GetKeyDown(KeyCode.UpArrow))
        {
            if (InputHistory.Count > 0)
            {
                input.text = InputHistory[browseCommandIndex];
            }
            // With an empty history the index goes to -1 and is set to Count - 1, which is also
            // -1; the Count check above keeps it from being used.
            browseCommandIndex--;
            if (browseCommandIndex < 0)
            {
                browseCommandIndex = InputHistory.Count - 1;
            }
            selectInputNoClear = true;
        }

        // Shows the entry at the current index, then steps forward, wrapping to 0 past the newest
        // entry.
        if (Input.GetKeyDown(KeyCode.DownArrow))
        {
            if (InputHistory.Count > 0)
            {
                input.text = InputHistory[browseCommandIndex];
            }
            browseCommandIndex++;
            if (browseCommandIndex >= InputHistory.Count)
            {
                browseCommandIndex = 0;
            }
            selectInputNoClear = true;
        }
        
        
    }

    /// <summary>
    /// Records the line and runs it. The field is cleared only on the next frame through
    /// selectInput, so the text is read here before that happens.
    /// </summary>
    public void OnCommandEntered()
    {
        UnityEngine.Debug.Log("OnCommandEntered()");
        InputHistory.Add(input.text);
        // Points browsing at the newest entry, so the next Up shows the line just entered.
        browseCommandIndex = InputHistory.Count-1;
        ProcessCommand(input.text);
        selectInput = true;
    }

    /// <summary>
    /// Builds a search string from every non-numeric token except "item" and takes the count from
    /// the numeric token. It then gives every passive, melee and ranged template whose lower-cased
    /// tag matches, by wildcard when the search holds * or ? and by exact equality otherwise.
    /// </summary>
    private void ProcessGiveItemCommand(string[] inputs)
    {
        List<PassiveTemplate> passives = new List<PassiveTemplate>();
        List<WeaponTemplate> weapons = new List<WeaponTemplate>();

        //process wildcards or itemnames
        int amount = 1;
        int numInd = -1;
        string searchString = string.Empty;
        // Each TryParse writes amount, and a failed parse writes 0, so only a number in the last
        // token survives: "give shovel 5" gives 5, while "give 5 shovel" ends with 0 and becomes 1
        // below.
        for (int i = 0; i < inputs.Length; i++)
        {
            if (int.TryParse(inputs[i], out amount))
            {
                numInd = i;
                continue;
            }
            else
            {
                if (inputs[i] == "item")
                {
                    continue;
                }
                // Words are rejoined with single spaces, so "give wooden shovel" searches for
                // "wooden shovel".
                searchString += searchString == string.Empty ? inputs[i] : " " + inputs[i];
            }
        }

        // A count of 0, whether typed or left by a failed parse, becomes 1.
        if (amount == 0)
        {
            amount = 1;
        }

        string itemsGiveString = string.Empty;
        int numItemsGiven = 0;
        //PASSIVES
        int passiveIndex = 0;
        foreach (PassiveTemplate pas in Engine.instance.Equips.PassiveItems)
        {
            bool shouldSpawn = false;
            string tag = pas.TAG.ToLower();
            // Tags are lower-cased but the search string is not, so exact matches need lower-case
            // input, while wildcard matches go through IsLike, which ignores case by default.
            if ((searchString.Contains("*")) || (searchString.Contains("?")))
            {
                if (IsLike(searchString, tag))
                {
                    shouldSpawn = true;
                }
            }
            else if (searchString.Equals(tag))
            {
                shouldSpawn = true;
            }
            if (shouldSpawn)
            {
                                        
                //add passive
                if (pas.TAG.ToLower().Contains(tag.ToLower()))
                {
                    // A passive is stored as one inventory entry carrying the full amount, with
                    // its index in PassiveItems as the reference.
                    Item item = new Item();
                    item.index = passiveIndex;
                    item.category = "passive";
                    item.amount = amount;
                    Engine.instance.OurShipDATA.ITEMS.Add(item);
                }
                itemsGiveString += itemsGiveString == string.Empty ? string.Empty : ", ";
                itemsGiveString += string.Format("{0} {1}", pas.TAG, amount == 1 ? string.Empty : "x" + amount);
                numItemsGiven++;
            }
                
            passiveIndex++;
        }

        //WEAPONS
        passiveIndex = 0;
        foreach (WeaponTemplate we in Engine.instance.Equips.Weapons)
        {
            bool shouldSpawn = false;
            string tag = we.TAG.ToLower();
            
            if ((searchString.Contains("*")) || (searchString.Contains("?")))
            {
                if (IsLike(searchString, tag))
                {
                    shouldSpawn = true;
                }
            }
            else if (searchString.Equals(tag))
            {
                shouldSpawn = true;
            }
            
            if (shouldSpawn)
            {
                
                // Unlike passives, each weapon copy gets its own entry with amount 1, pointing at
                // a new PirateEquip that CreateWeaponFromTemplate appended.
                for (int i = 0; i < amount; i++)
                {
                    // The returned index refers to Equips.ITEMS, not to the template list, which
                    // is why the loop counter is not used as the index.
                    int index = CreateWeaponFromTemplate(we);

                    //add weapon

                    Item item = new Item();
                    item.index = index;
                    item.category = "wep";
                    item.amount = 1;
                    Engine.instance.OurShipDATA.ITEMS.Add(item);
                }
                itemsGiveString += itemsGiveString == string.Empty ? string.Empty : ", ";
                itemsGiveString += string.Format("{0} {1}", we.TAG, amount == 1 ? string.Empty : "x" + amount);
                numItemsGiven++;

            }
            passiveIndex++;
        }

        //RANGED WEAPONS
        passiveIndex = 0;
        foreach (WeaponTemplate wer in Engine.instance.Equips.RangedWeapons)
        {
            bool shouldSpawn = false;
            string tag = wer.TAG.ToLower();
            if ((searchString.Contains("*")) || (searchString.Contains("?")))
            {
                if (IsLike(searchString, tag))
                {
                    shouldSpawn = true;
                }
            }
            else if (searchString.Equals(tag))
            {
                shouldSpawn = true;
            }
            if (shouldSpawn)
            {
                for (int i = 0; i < amount; i++)
                {
                    int index = CreateWeaponFromTemplate(wer);



                    //add weapon
                    Item item = new Item();
                    item.index = index;
                    item.category = "r wep";
                    item.amount = 1;
                    Engine.instance.OurShipDATA.ITEMS.Add(item);
                }
                itemsGiveString += itemsGiveString == string.Empty ? string.Empty : ", ";
                itemsGiveString += string.Format("{0} {1}", wer.TAG, amount == 1 ? string.Empty : "x" + amount);
                numItemsGiven++;

            }
            passiveIndex++;
        }

        if (numItemsGiven > 0)
        {
            AddLogEntry(string.Format("Gave item(s) {0}", itemsGiveString));
        }
        else
        {
            AddLogEntry(string.Format("Found no items containing '{0}'", searchString));
        }
    }

    /// <summary>
    /// Turns a simple wildcard pattern into a regular expression and tests it against text,
    /// ignoring case unless caseSensitive is true. IsMatch succeeds when the pattern is found
    /// anywhere in text.
    /// </summary>
    public static bool IsLike(string pattern, string text, bool caseSensitive = false)
    {
        // Turn the pattern into regex pattern, and match the whole string with ^$

        //Need to exclude the . so we can replace it to \. out we don't exclude this replace in the next phase
        pattern = pattern.Replace(".", "\\.");
        // ? stands for exactly one character.
        pattern = pattern.Replace("?", ".");
        // * becomes a lazy "any run of characters", so "sho*" matches "shovel" and "short sword".
        pattern = pattern.Replace("*", ".*?");
        pattern = pattern.Replace("\\", "\\\\");
        // A space in the pattern matches any single whitespace character.
        pattern = pattern.Replace(" ", "\\s");

        Regex regex = new Regex(pattern, caseSensitive ? RegexOptions.None : RegexOptions.IgnoreCase);
        return regex.IsMatch(text);
    }

    /// <summary>
    /// Parses tokens the same way as ProcessGiveItemCommand, skipping "tile", then gives every tile
    /// whose name matches, with a wildcard or an exact case-insensitive comparison. "give tile
    /// wood* 10" adds one entry of amount 10 per matching tile and logs each one.
    /// </summary>
    private void ProcessGiveTileCommand(string[] input)
    {
        int amount = 1;
        int numInd = -1;
        string searchString = string.Empty;
        int numGiven = 0;
        for (int i = 0; i < input.Length; i++)
        {
            if (int.TryParse(input[i], out amount))
            {
                numInd = i;
                continue;
            }
            else
            {
                if (input[i] == "tile")
                { 
                    continue; 
                }
                searchString += searchString == string.Empty ? input[i] : " " + input[i];
            }
        }

        if (amount == 0)
        {
            amount = 1;
        }

        // Tiles are referenced by their position in Engine.instance.Tiles, so the loop index is
        // stored directly as item.index.
        for (int i=0;i<Engine.instance.Tiles.Count;i++)
        {
            string tileName = Engine.instance.Tiles[i].NAME.ToLower();
            if ((searchString.Contains("*")) || (searchString.Contains("?")))
            {
                if (IsLike(searchString, tileName))
                {
                    Item item = new Item();
                    item.index = i;
                    item.category = "tiles";
                    item.amount = amount;
                    Engine.instance.OurShipDATA.ITEMS.Add(item);
                    numGiven++;
                    instance.AddLogEntry(string.Format("Gave {0} x {1} Tile", item.amount, Engine.instance.Tiles[i].NAME));
                }
            }
            else if (searchString.ToLower() == tileName.ToLower())
            {
                Item item = new Item();
                item.index = i;
                item.category = "tiles";
                item.amount = amount;
                Engine.instance.OurShipDATA.ITEMS.Add(item);
                numGiven++;
                instance.AddLogEntry(string.Format("Gave {0} x {1} Tile", item.amount, Engine.instance.Tiles[i].NAME));
            }
        }

        if (numGiven == 0)
        {
            AddLogEntry(string.Format("No Tiles by the name '{0}' found!", searchString));
        }
    }

    /// <summary>
    /// Gives amount of every tile whose name equals name, ignoring case; used by the shippack kit,
    /// so duplicate names in the tile list each receive an entry and an unknown name adds nothing.
    /// </summary>
    private void GiveShipTile(string name, int amount)
    {
        for (int i = 0; i < Engine.instance.Tiles.Count; i++)
        {
            string tileName = Engine.instance.Tiles[i].NAME.ToLower();

            if (name.ToLower() == tileName.ToLower())
            {
                Item item = new Item();
                item.index = i;
                item.category = "tiles";
                item.amount = amount;
                Engine.instance.OurShipDATA.ITEMS.Add(item);
                instance.AddLogEntry(string.Format("Gave {0} x {1} Tile", item.amount, Engine.instance.Tiles[i].NAME));
            }
        }
    }

    /// <summary>
    /// One copy of every template: passives by their template index, and melee and ranged weapons
    /// through newly created PirateEquip entries. It finishes with a single summary line rather
    /// than one per item.
    /// </summary>
    private void GiveAllItems()
    {
        //Passives

        int ind = 0;
        int numGiven = 0;
        string added = string.Empty;
        foreach (PassiveTemplate pas in Engine.instance.Equips.PassiveItems)
        {
            Item item = new Item();
            item.index = ind;
            item.category = "passive";
            item.amount = 1;
            Engine.instance.OurShipDATA.ITEMS.Add(item);

            added += added == string.Empty ? pas.TAG : ", " + pas.TAG;
            numGiven++;
            ind++;
        }

        ind = 0;
        //Weapons
        foreach (WeaponTemplate we in Engine.instance.Equips.Weapons)
        {
            int weaponId = CreateWeaponFromTemplate(we);
            Item item = new Item();
            item.index = weaponId;
            item.category = "wep";
            item.amount = 1;
            Engine.instance.OurShipDATA.ITEMS.Add(item);

            added += added == string.Empty ? we.TAG : ", " + we.TAG;
            numGiven++;
            ind++;
        }

        //Ranged Weapons
        foreach (WeaponTemplate wer in Engine.instance.Equips.RangedWeapons)
        {
            int weaponId = CreateWeaponFromTemplate(wer);
            Item item = new Item();
            item.index = weaponId;
            item.category = "r wep";
            item.amount = 1;
            Engine.instance.OurShipDATA.ITEMS.Add(item);

            added += added == string.Empty ? wer.TAG : ", " + wer.TAG;
            numGiven++;
            ind++;
        }

        if (numGiven > 0)
        {
            instance.AddLogEntry(string.Format("Gave ALL Passives, Weapons and Ranged Weapons", added));
        }
    }

    /// <summary>
    /// Copies the template's combat values into a new PirateEquip with a randomly chosen skin,
    /// appends it to Equips.ITEMS and returns its position there, which callers store as item.index
    /// for "wep" and "r wep" entries.
    /// </summary>
    private int CreateWeaponFromTemplate(WeaponTemplate template)
    {
        PirateEquip item = new PirateEquip();
        // Random.Range with int bounds excludes the upper bound, so any texture in the array can
        // be picked and the index stays in range.
        item.SKIN = template.textures[UnityEngine.Random.Range(0, template.textures.Length)];
        item.WEAPON_NAME = template.TAG;
        item.DELAY = template.DELAY;
        item.DAMAGE = template.DAMAGE;
        item.KNOK = template.KNOK;
        item.DELAY_DAMAGE = template.DELAY_DAMAGE;
        item.RANGE = template.RANGE;
        foreach (WeaponBoost boost in template.Boost)
        {
            item.Boost.Add(boost);
        }
        // The index below is valid only because this append is the last change to Equips.ITEMS
        // before Count is read.
        Engine.instance.Equips.ITEMS.Add(item);

        int ind = Engine.instance.Equips.ITEMS.Count-1;

        return ind;
    }

    /// <summary>
    /// Gives one new copy of each weapon template at the listed positions in Equips.Weapons and
    /// logs each by tag; if the list is shorter than the highest index, the lookup throws and
    /// ProcessCommand logs it.
    /// </summary>
    private void GiveBossWeapons()
    {//53, 54, 55, 56, 57, 58, 59, 60, 61, 62, 63, 64, 65
        int[] weaponIds = new int[] {53,54,55,56,57,58,59,60,61,62,63,64,65};

        foreach(int wepId in weaponIds)
        {
            Debug.Log("Giving boss weapon! "+wepId);
            WeaponTemplate wep = Engine.instance.Equips.Weapons[wepId];
            int weaponId = CreateWeaponFromTemplate(wep);
            Item item = new Item();
            item.index = weaponId;
            item.category = "wep";
            item.amount = 1;
            Engine.instance.OurShipDATA.ITEMS.Add(item);
            AddLogEntry(string.Format("Gave weapon {0}", wep.TAG));
        }

        AddLogEntry("Gave ALL new boss weapons (13)");
            
    }

    /// <summary>
    /// Splits the line on single spaces, lower-cases only the keyword, and dispatches it. One
    /// special case comes before the registered commands, two fallbacks come after, and anything
    /// else becomes a "Command not found!" error. Errors are caught here and logged, not thrown.
    /// </summary>
    private void ProcessCommand(string input)
    {
        if (input == string.Empty)
        {
            return;
        }
        try
        {

            // Repeated spaces produce empty tokens, so "give  gold 5" passes an empty string as
            // the first parameter.
            string[] comTokens = input.Split(' ');

            string mainCommand = comTokens[0].ToLower();

            List<string> paramTokens = new List<string>();
            // Collects every token after the keyword; with only a keyword the list stays empty and
            // an empty array is passed.
            if (comTokens.Length > 1)
            {
                for (int i = 0; i < comTokens.Length; i++)
                {
                    if (i != 0)
                    {
                        paramTokens.Add(comTokens[i]);
                    }
                }
            }

            // Checked before the registered commands because "set" is also registered and would
            // otherwise take this line.
            if ((mainCommand == "set") && comTokens.Length > 1 && (comTokens[1].ToLower() == "epicloot"))
            {

                CheatsHandler.instance.FindEpicLootWhenDigging = !CheatsHandler.instance.FindEpicLootWhenDigging;

                AddLogEntry(string.Format("Toggled 100% find epic loot when digging {0}", CheatsHandler.instance.FindEpicLootWhenDigging ? "ON" : "OFF"));
                return;
            }

            // Matches decides keyword and alias hits; the first command in registration order that
            // matches runs, and the method returns whether or not it succeeded.
            foreach (ConsoleCommand com in AvailableCommands)
            {
                if (com.Matches(mainCommand))
                {
                    Debug.Log(string.Format("Executing command {0}", com.Keyword));
                    if (paramTokens.Count > 0)
                    {
                        Debug.Log("command with arguments");
                        com.ExecuteCommand(paramTokens.ToArray());
                    }
                    else
                    {
                        com.ExecuteCommand(new string[] { });
                    }
                    return;
                }
            }



            // Reached only when no registered command matched.
            if ((mainCommand == "ss") || (mainCommand == "screenshot"))
            {
                SaveScreenshot();
                return;
            }

            // comTokens[1] is read without a length check, so a bare "rg" throws and is logged.
            if ((mainCommand == "rg") && (comTokens[1].ToLower() == "island"))
            {
                GridGraphManager.instance.RecalculateIslandGridGraph();
                AddLogEntry(string.Format("Recalculated Island grid graph")); 
                return;
            }


            throw new System.Exception("Command not found!");
        }
        catch (Exception ex)
        {
            // Logs the message, a newline, then the stack trace, so any failure in parsing or in a
            // command shows up in the console.
            AddLogEntry(string.Format("Error: {0}{2}{1}", ex.Message, ex.StackTrace, Environment.NewLine));
        }
    }

    /// <summary>
    /// Saves a PNG into a screenshot folder on the desktop, creating the folder first if needed.
    /// The name is built from the current UTC day, month, year, hour, minute and second.
    /// </summary>
    public void SaveScreenshot()
    {
        string dirPath = Environment.GetFolderPath(Environment.SpecialFolder.Desktop);
        string filename = "PixelPiracyScreenshots";
        string path = Path.Combine(dirPath, filename);

        // The folder is created only when missing, so later screenshots reuse it.
        if (!Directory.Exists(path))
        {
            Directory.CreateDirectory(path);
        }
        
        DateTime myDateTime = DateTime.UtcNow;
        int day, month, year, hour, min, sec;
        day = myDateTime.Day;
        month = myDateTime.Month;
        year = myDateTime.Year;
        hour = myDateTime.Hour;
        min = myDateTime.Minute;
        sec = myDateTime.Second;
        
        // D2 and D4 zero-pad each part, so day 7 is written 07. Two captures within the same
        // second get the same name.
        string randomFileName = string.Format("{0:D2}-{1:D2}-{2:D4}_{3:D2}-{4:D2}-{5:D2}.png", day, month, year, hour, min, sec);
        Application.CaptureScreenshot(Path.Combine(path, randomFileName));
        AddLogEntry(string.Format("Saved screenshot to {0}", path));
    }

    /// <summary>
    /// Appends the entry to LogEntries and to the visible label, adding a newline only when the
    /// label already has text, so the first entry after a clear has no blank line above it.
    /// </summary>
    public void AddLogEntry(string entry)
    {
            LogEntries.Add(entry);
            int partialIndex = 0;

            
            Log.text += Log.text == string.Empty ? entry : (Environment.NewLine + entry);
       
    }
}
