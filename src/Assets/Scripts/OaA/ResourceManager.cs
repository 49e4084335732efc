/*
 * Loads game data definitions from XML and stores them on Engine.instance: melee, ranged and
 * passive items, pirates, loot tables, shop progression, tiles, chest loot and island spawns.
 * LoadInternalResourceFiles reads bundled TextAssets under Resources/Mods.
 * LoadExternalResourceFiles looks for files with the same names in a Mods folder beside the
 * executable and runs each one it finds through the same parser. When it runs after the internal
 * load, those files replace the bundled data. Each Load...Resource parser turns the root's child
 * elements into objects with QDUtilities.FromXmlElement, then either replaces an Engine list or
 * refills it in place.
 */
using System.Collections.Generic;
using System.Xml;
using UnityEngine;
using System.IO;
using System;
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Linq;

public class ResourceManager : MonoBehaviour
{
    // load external files from this folder
    public static string ResourceFolderName = "Mods";
    /// <summary>
    /// External files are matched against these names with an exact, case-sensitive comparison. For
    /// bundled loading only the part before the first dot is used, so "Tiles.xml" becomes the
    /// resource path "Mods/Tiles".
    /// </summary>
    public static string MeleeWeaponTemplatesFilename = "MeleeWeaponTemplates.xml";
    public static string RangedWeaponTemplatesFilename = "RangedWeaponTemplates.xml";
    public static string PassiveItemTemplatesFilename = "PassiveItemTemplates.xml";
    public static string PirateTemplatesFilename = "PirateTemplates.xml";
    public static string GeneralLootTableFilename = "GeneralLootTable.xml";
    public static string ShopProgressionFilename = "ShopProgression.xml";
    public static string TilesFilename = "Tiles.xml";
    public static string TreasureChestLootFilename = "TreasureChestLoot.xml";
    public static string IslandSpawnsFilename = "IslandSpawns.xml";

    /// <summary>
    /// Must be assigned in the scene: LoadExternalResourceFiles writes to it before it checks
    /// whether the folder exists.
    /// </summary>
    public UILabel ModsActiveLabel;

    #region Public Methods

    /// <summary>
    /// Parses the nine bundled documents in a fixed order. A missing resource comes back as null,
    /// and each parser ignores null, so the Engine data for that file stays unchanged. Malformed
    /// XML throws from LoadXml and stops the files after it from loading.
    /// </summary>
    public void LoadInternalResourceFiles()
    {
        // Load in files from internal resource folder

        // MeleeWeaponTemplates.xml
        XmlDocument meleeWeaponTemplatesDoc = LoadXmlDocumentFromResources(MeleeWeaponTemplatesFilename);
        LoadMeleeWeaponResource(meleeWeaponTemplatesDoc);

        // RangedWeaponTemplates.xml
        XmlDocument rangedWeaponTemplatesDoc = LoadXmlDocumentFromResources(RangedWeaponTemplatesFilename);
        LoadRangedWeaponResource(rangedWeaponTemplatesDoc);
        
        // PassiveItemTemplates.xml
        XmlDocument passiveItemTemplatesDoc = LoadXmlDocumentFromResources(PassiveItemTemplatesFilename);
        LoadPassiveItemsResource(passiveItemTemplatesDoc);

        // PirateTemplates.xml
        XmlDocument pirateTemplatesDoc = LoadXmlDocumentFromResources(PirateTemplatesFilename);
        LoadPirateTemplateResource(pirateTemplatesDoc);

        // GeneralLootTable.xml
        XmlDocument generalLootTableDoc = LoadXmlDocumentFromResources(GeneralLootTableFilename);
        LoadGeneralLootTableResource(generalLootTableDoc);

        // ShopProgression.xml
        XmlDocument shopProgressionDoc = LoadXmlDocumentFromResources(ShopProgressionFilename);
        LoadShopProgressionResource(shopProgressionDoc);

        // Tiles.xml
        XmlDocument tilesDoc = LoadXmlDocumentFromResources(TilesFilename);
        LoadTilesResource(tilesDoc);

        // TreasureChestLoot.xml
        XmlDocument treasureChestLootDoc = LoadXmlDocumentFromResources(TreasureChestLootFilename);
        LoadTreasureChestLootResource(treasureChestLootDoc);

        // IslandSpawns.xml
        XmlDocument islandSpawnsDoc = LoadXmlDocumentFromResources(IslandSpawnsFilename);
        LoadIslandSpawnsResource(islandSpawnsDoc);
    }

    /// <summary>
    /// Any file in the Mods folder whose name matches one of the known names is parsed with the
    /// matching loader. The result overwrites whatever the earlier load placed on Engine.instance.
    /// Files with other names are ignored, and so are subfolders.
    /// </summary>
    public void LoadExternalResourceFiles()
    {
        // Load external files from the Mods folder if it exists

        Debug.Log("Trying to load external resource files");
        string executableDirectory = QDUtilities.GetExecutableDirectory();
        Debug.Log(string.Format("Application directory resolves to: '{0}'", executableDirectory));
        // For example, an executable directory of "Game" gives "Game/Mods" on platforms that use
        // '/' as the separator.
        string externalResourceFolder = Path.Combine(executableDirectory, ResourceFolderName);

        // keep track of how many files were loaded
        int externalResourcesLoaded = 0;
        
        // Set this in case there were no mods loaded
        ModsActiveLabel.text = string.Format(Language.GetTranslation("No external resource files found"));

        // A DirectoryInfo for a folder that does not exist is still valid; only the Exists check
        // below tells whether the folder is there.
        DirectoryInfo info = new DirectoryInfo(externalResourceFolder);

        if(info.Exists)
        {

            try
            {
                // Enumerate through all files in the directory and Load them if they exist
                Debug.Log("Scanning for external resource xml files...");

                // GetFiles lists only the folder's top level, in no guaranteed order. Each file
                // name can match at most one of the nine names, so each document is applied at
                // most once.
                FileInfo[] fileInfos = info.GetFiles();
                foreach(FileInfo fileInfo in fileInfos)
                {
                    // Equals compares by ordinal, so a file named "meleeweapontemplates.xml" is
                    // skipped even on a file system that ignores case.
                    if (fileInfo.Name.Equals(MeleeWeaponTemplatesFilename))
                    {
                        Debug.Log(string.Format("Found {0}, attempting to load data into memory...", MeleeWeaponTemplatesFilename));

                        // Load this doc
                        XmlDocument meleeWeaponTemplatesDoc = LoadXmlDocumentFromFile(fileInfo);
                        LoadMeleeWeaponResource(meleeWeaponTemplatesDoc);
                        // The count goes up for each matched file, even when the document's root
                        // has no children and the loader changes nothing.
                        externalResourcesLoaded++;
                        Debug.Log("Success!");
                    }

                    if (fileInfo.Name.Equals(RangedWeaponTemplatesFilename))
                    {
                        Debug.Log(string.Format("Found {0}, attempting to load data into memory...", RangedWeaponTemplatesFilename));

                        // Load this doc
                        XmlDocument rangedWeaponTemplatesDoc = LoadXmlDocumentFromFile(fileInfo);
                        LoadRangedWeaponResource(rangedWeaponTemplatesDoc);
                        externalResourcesLoaded++;
                        Debug.Log("Success!");
                    }

                    if (fileInfo.Name.Equals(PassiveItemTemplatesFilename))
                    {
                        Debug.Log(string.Format("Found {0}, attempting to load data into memory...", PassiveItemTemplatesFilename));

                        // Load this doc
                        XmlDocument passiveItemTemplatesDoc = LoadXmlDocumentFromFile(fileInfo);
                        LoadPassiveItemsResource(passiveItemTemplatesDoc);
                        externalResourcesLoaded++;
                        Debug.Log("Success!");
                    }

                    if (fileInfo.Name.Equals(PirateTemplatesFilename))
                    {
                        Debug.Log(string.Format("Found {0}, attempting to load data into memory...", PirateTemplatesFilename));

                        // Load this doc
                        XmlDocument pirateTemplatesDoc = LoadXmlDocumentFromFile(fileInfo);
                        LoadPirateTemplateResource(pirateTemplatesDoc);
                        externalResourcesLoaded++;
                        Debug.Log("Success!");
                    }

                    if (fileInfo.Name.Equals(GeneralLootTableFilename))
                    {
                        Debug.Log(string.Format("Found {0}, attempting to load data into memory...", GeneralLootTableFilename));

                        // Load this doc
                        XmlDocument generalLootTableDoc = LoadXmlDocumentFromFile(fileInfo);
                        LoadGeneralLootTableResource(generalLootTableDoc);
                        externalResourcesLoaded++;
                        Debug.Log("Success!");
                    }

                    if (fileInfo.Name.Equals(ShopProgressionFilename))
                    {
                        Debug.Log(string.Format("Found {0}, attempting to load data into memory...", ShopProgressionFilename));

                        // Load this doc
                        XmlDocument shopProgressionDoc = LoadXmlDocumentFromFile(fileInfo);
                        LoadShopProgressionResource(shopProgressionDoc);
                        externalResourcesLoaded++;
                        Debug.Log("Success!");
                    }

                    if (fileInfo.Name.Equals(TilesFilename))
                    {
                        Debug.Log(string.Format("Found {0}, attempting to load data into memory...", TilesFilename));

                        // Load this doc
                        XmlDocument tilesDoc = LoadXmlDocumentFromFile(fileInfo);
                        LoadTilesResource(tilesDoc);
                        externalResourcesLoaded++;
                        Debug.Log("Success!");
                    }

                    if (fileInfo.Name.Equals(TreasureChestLootFilename))
                    {
                        Debug.Log(string.Format("Found {0}, attempting to load data into memory...", TreasureChestLootFilename));

                        // Load this doc
                        XmlDocument treasureChestLootDoc = LoadXmlDocumentFromFile(fileInfo);
                        LoadTreasureChestLootResource(treasureChestLootDoc);
                        externalResourcesLoaded++;
                        Debug.Log("Success!");
                    }

                    if (fileInfo.Name.Equals(IslandSpawnsFilename))
                    {
                        Debug.Log(string.Format("Found {0}, attempting to load data into memory...", IslandSpawnsFilename));

                        // Load this doc
                        XmlDocument islandSpawnsDoc = LoadXmlDocumentFromFile(fileInfo);
                        LoadIslandSpawnsResource(islandSpawnsDoc);
                        externalResourcesLoaded++;
                        Debug.Log("Success!");
                    }
                }

                Debug.Log("Done scanning for external resource xml files...");

            }
            catch (Exception ex)
            {
                Debug.LogWarning(string.Format("Error in loading external resource files: {0}", ex.Message));
                // The exception goes on to the caller. Files later in the enumeration are not
                // loaded, but files already parsed stay applied. The label keeps its "none found"
                // text, because the count is never shown.
                throw ex;
            }

            // The label switches to the count only when at least one file matched. For example,
            // with Tiles.xml and IslandSpawns.xml present the text reads "External resource files
            // loaded: 2", provided the translated string still contains {0}.
            if(externalResourcesLoaded > 0)
            {
                ModsActiveLabel.text = string.Format(Language.GetTranslation("External resource files loaded: {0}"), externalResourcesLoaded);
            }

        }
        else
        {
            // else just skip this whole routine if we don't have a folder to load from
            Debug.Log("Skipping external resource loading; folder not found");
        }
    }

    #endregion

    #region Private Methods
    /// <summary>
    /// Resources paths leave out the extension, so everything after the first dot is dropped. A
    /// name with extra dots, such as "A.B.xml", loads "Mods/A". Setting XmlResolver to null keeps
    /// the parser from fetching external DTDs or entities.
    /// </summary>
    private XmlDocument LoadXmlDocumentFromResources(string fileName)
    {
        //LOAD XML RESOURCE
        string[] files = fileName.Split('.');
        var file = Resources.Load<TextAsset>(string.Format("{0}/{1}", ResourceFolderName, files[0]));
        if (file != null)
        {
            XmlDocument doc = new XmlDocument();
            doc.XmlResolver = null;
            doc.LoadXml(file.text);
            return doc;
        }
        return null;
    }

    /// <summary>
    /// Returns null if the file no longer exists at load time. Malformed XML throws from Load, and
    /// the caller's catch block logs it and passes it on.
    /// </summary>
    private XmlDocument LoadXmlDocumentFromFile(FileInfo file)
    {
        if(!file.Exists)
        {
            return null;
        }

        XmlDocument doc = new XmlDocument();
        doc.XmlResolver = null;
        doc.Load(file.FullName);
        return doc;
    }

    /// <summary>
    /// Only the first child element of the root becomes the general loot table; any sibling
    /// elements are ignored. A root with no child elements makes First() throw
    /// InvalidOperationException.
    /// </summary>
    private void LoadGeneralLootTableResource(XmlDocument doc)
    {
        if (doc == null)
        {
            return;
        }

        //Parse it..
        XmlElement rootElement = doc.DocumentElement;
        if (rootElement != null)
        {
            AdvancedLootTable advancedLootTable = new AdvancedLootTable();
            QDUtilities.FromXmlElement(advancedLootTable, rootElement.ChildNodes.OfType<XmlElement>().First());
            Engine.instance.GeneralLootTable = advancedLootTable;
        }
    }

    /// <summary>
    /// Each child element becomes one PirateTemplate. The list replaces Engine.instance.Pirates as
    /// a whole, so an external file must list every pirate, not only the changed ones.
    /// </summary>
    private void LoadPirateTemplateResource(XmlDocument doc)
    {
        if (doc == null)
        {
            return;
        }

        //Parse it..
        XmlElement rootElement = doc.DocumentElement;
        if (rootElement != null)
        {
            List<PirateTemplate> pirates = new List<PirateTemplate>();
            foreach (XmlElement child in rootElement.ChildNodes.OfType<XmlElement>())
            {
                PirateTemplate p = new PirateTemplate();
                QDUtilities.FromXmlElement(p, child);

                // The texture and prefab attributes hold asset names. These are resolved under
                // Resources/PirateTextures and Resources/PiratePrefabs after the generic field
                // copy has run.
                string texture = child.GetAttribute("_TEXTURE");
                string prefab = child.GetAttribute("PREFAB");
                try
                {
                    // Resources.Load returns null for a name it cannot find. The empty catch block
                    // means that any error here still adds the pirate, without its assets.
                    p._TEXTURE = Resources.Load<Texture2D>(string.Format("PirateTextures/{0}", texture));
                    p.PREFAB = Resources.Load<GameObject>(string.Format("PiratePrefabs/{0}", prefab));
                }
                catch { }
                pirates.Add(p);
            }
            Engine.instance.Pirates = pirates;
        }
    }

    private void LoadMeleeWeaponResource(XmlDocument doc)
    {
        if (doc == null)
        {
            return;
        }

        //Parse it..
        XmlElement rootElement = doc.DocumentElement;
        if (rootElement != null)
        {
            // The shared list is cleared in place and not swapped for a new one. Code holding a
            // reference to it sees the new weapons, and a root with no children leaves the list
            // empty.
            Engine.instance.Equips.Weapons.Clear();
            
            foreach (XmlElement child in rootElement.ChildNodes.OfType<XmlElement>())
            {
                WeaponTemplate w = new WeaponTemplate();
                QDUtilities.FromXmlElement(w, child);
                Engine.instance.Equips.Weapons.Add(w);
            }
        }
    }

    private void LoadRangedWeaponResource(XmlDocument doc)
    {
        if (doc == null)
        {
            return;
        }

        //Parse it..
        XmlElement rootElement = doc.DocumentElement;
        if (rootElement != null)
        {
            // Cleared in place like the melee list, so a ranged file replaces the earlier entries
            // and does not add to them.
            Engine.instance.Equips.RangedWeapons.Clear();
            
            foreach (XmlElement child in rootElement.ChildNodes.OfType<XmlElement>())
            {
                WeaponTemplate w = new WeaponTemplate();
                QDUtilities.FromXmlElement(w, child);
                Engine.instance.Equips.RangedWeapons.Add(w);
            }
        }
    }

    private void LoadPassiveItemsResource(XmlDocument doc)
    {
        if (doc == null)
        {
            return;
        }

        //Parse it..
        XmlElement rootElement = doc.DocumentElement;
        if (rootElement != null)
        {
            // Cleared in place, so the passive items from this document replace any that were
            // loaded before.
            Engine.instance.Equips.PassiveItems.Clear();
            foreach (XmlElement child in rootElement.ChildNodes.OfType<XmlElement>())
            {
                PassiveTemplate p = new PassiveTemplate();
                QDUtilities.FromXmlElement(p, child);
                Engine.instance.Equips.PassiveItems.Add(p);
            }
        }
    }

    private void LoadShopProgressionResource(XmlDocument doc)
    {
        if (doc == null)
        {
            return;
        }

        //Parse it..
        XmlElement rootElement = doc.DocumentElement;
        if (rootElement != null)
        {
            // Built in a fresh list and assigned at the end, so a root with no child elements sets
            // the shop progression to an empty list.
            List<ShopProgressionData> shopProgressionDatas = new List<ShopProgressionData>();
            foreach (XmlElement child in rootElement.ChildNodes.OfType<XmlElement>())
            {
                ShopProgressionData s = new ShopProgressionData();
                QDUtilities.FromXmlElement(s, child);
                shopProgressionDatas.Add(s);
            }
            Engine.instance.ShopProgression = shopProgressionDatas;
        }
    }

    private void LoadTilesResource(XmlDocument doc)
    {
        if (doc == null)
        {
            return;
        }

        //Parse it..
        XmlElement rootElement = doc.DocumentElement;
        if (rootElement != null)
        {
            // The new list replaces Engine.instance.Tiles; tiles from an earlier load are not
            // merged in.
            List<Tile> tiles = new List<Tile>();
            foreach (XmlElement child in rootElement.ChildNodes.OfType<XmlElement>())
            {
                Tile t = new Tile();
                QDUtilities.FromXmlElement(t, child);
                tiles.Add(t);
            }
            Engine.instance.Tiles = tiles;
        }
    }

    private void LoadTreasureChestLootResource(XmlDocument doc)
    {
        if (doc == null)
        {
            return;
        }

        //Parse it..
        XmlElement rootElement = doc.DocumentElement;
        if (rootElement != null)
        {
            // Only children named Regular, Epic and TreasureMap are read, and any other names are
            // ignored. A chest left out of the file keeps its previous table. If a chest name
            // appears twice, the later element wins.
            foreach (XmlElement child in rootElement.ChildNodes.OfType<XmlElement>())
            {
                // The basic structure of this file is each chest has an element with its name.
                if (child.Name == "Regular")
                {
                    AdvancedLootTable advancedLootTable = new AdvancedLootTable();
                    // Only the first child node is used. If that node is a comment rather than an
                    // element, the cast yields null and FromXmlElement receives null.
                    QDUtilities.FromXmlElement(advancedLootTable, child.ChildNodes[0] as XmlElement);
                    Engine.instance.RegularChestLootTable = advancedLootTable;
                }
                if (child.Name == "Epic")
                {
                    AdvancedLootTable advancedLootTable = new AdvancedLootTable();
                    QDUtilities.FromXmlElement(advancedLootTable, child.ChildNodes[0] as XmlElement);
                    Engine.instance.EpicChestLootTable = advancedLootTable;
                }
                if (child.Name == "TreasureMap")
                {
                    AdvancedLootTable advancedLootTable = new AdvancedLootTable();
                    QDUtilities.FromXmlElement(advancedLootTable, child.ChildNodes[0] as XmlElement);
                    Engine.instance.TreasureMapChestLootTable = advancedLootTable;
                }
            }
        }
    }

    private void LoadIslandSpawnsResource(XmlDocument doc)
    {
        if (doc == null)
        {
            return;
        }

        //Parse it..
        XmlElement rootElement = doc.DocumentElement;
        if (rootElement != null)
        {
            // Assigned as a whole new list, so island spawns from an earlier load are discarded
            // even when this file lists fewer entries.
            List<IslandSpawnData> islandSpawns = new List<IslandSpawnData>();
            foreach (XmlElement child in rootElement.ChildNodes.OfType<XmlElement>())
            {
                IslandSpawnData isd = new IslandSpawnData();
                QDUtilities.FromXmlElement(isd, child);
                islandSpawns.Add(isd);
            }
            Engine.instance.IslandSpawns = islandSpawns;
        }
    }

    #endregion
}
