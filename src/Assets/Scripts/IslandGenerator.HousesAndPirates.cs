/*
 * Builds the village part of a generated island: house walls, at most one of each shop or notice
 * building per island, and the merchants, recruits and citizens that stand at them. GenerateHouse
 * adds one entry per call to the HouseType, Location_A and Location_B lists of househelper.
 * SpawnIslandPirates later walks those lists to place characters, so all houses must be generated
 * before a fresh spawn. Per-island state lives in RawIslandData: slot 6 holds comma tags of
 * buildings already placed, and slot 3 holds '?'-separated character blueprints.
 * SpawnIslandPirates appends to slot 3 or reloads from it, and RemovePirateFromIslandRegistery
 * prunes it. CleanGameStateForNewGame clears this state and the spawned objects.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;

public partial class IslandGenerator : MonoBehaviour
{
    /// <summary>
    /// Member order sets the underlying int values, from Regular as 0 to ChristmasGift as 3, so any
    /// numeric form shifts if members are inserted or reordered.
    /// </summary>
    public enum LootTypes
    {
        Regular,
        BuriedEpic,
        TreasureMapLoot,
        ChristmasGift
    }

    /// <summary>
    /// Values run from Sand as 0 to JungleGrass as 6 in declaration order.
    /// </summary>
    private enum TerrainTypes
    {
        Sand,
        Grass,
        Lavastone,
        Snow,
        Moss,
        Oriental,
        JungleGrass
    }

    /// <summary>
    /// Builds one house whose left edge is at column i, w tiles wide and h tall, and returns the
    /// width actually used, which the caller should take in place of w. A tavern adds 7. Notice
    /// boards, garrisons and a roll that lands on an already-built building return 0. Types 1 and
    /// 999 build walls and may add a shop, and 999 first fills whichever core shop the island
    /// lacks. Type 2 builds walls with no shop, and any other type draws no tiles. Each call adds
    /// exactly one entry to HouseType, Location_A and Location_B, which keeps the three lists
    /// index-aligned.
    /// </summary>
    internal int GenerateHouse(int i, int w, int h, int type, int _index)
    {
        // origType keeps the caller's value because type is rewritten into a prefab offset below,
        // while the shop and wall branches test the original.
        int origType = type;
        int header = 0;

        // 999 and 1 both map to offset 0, and any other type maps to (type - 1) * 3. So type 2
        // gets offset 3, and its wall tiles are village Prefab[3], [4] and [5]. Each wall style
        // owns three consecutive prefabs, used at offset + 0, + 1 and + 2 for different cell
        // positions.
        if (type == 999)
        {
            type = 0;
        }
        else
        {
            type = (type - 1) * 3;
        }

        GameObject newObj;

        // Placeholder entry that a shop branch overwrites later. Houses without a shop stay
        // "Basic", and SpawnIslandPirates still places a merchant at them.
        househelper.HouseType.Add("Basic");

        // Upper bound of the placement loop below. In arena mode it is 0, so the loop never runs
        // and no shop or notice is built, even though a header is still rolled.
        int minHouses = 10;
        if (STATE.instance.HOST_ADRESS == "arena")
        {
            minHouses = 0;
        }
        if (origType == 1 || origType == 999)
        {
            // Random.Range with ints excludes the upper bound, so header is 8 to 16, each handled
            // by one branch below. For 999 and 1 the roll is then replaced by the first required
            // building still missing, so the random pick only matters once those all exist.
            header = Random.Range(8, 17);
            if (origType == 999)
            {                
                // Slot 6 is the island's building tag list. The check order sets the build
                // priority for type 999: tavern, food, mayor, ships, then weapons. For example,
                // with "tavern,food" already present, header becomes 13 (mayor).
                if (!RawIslandData[_index][6].Contains("tavern"))
                {
                    header = 9;
                }
                else if (!RawIslandData[_index][6].Contains("food"))
                {
                    header = 10;
                }
                else if (!RawIslandData[_index][6].Contains("mayor"))
                {
                    header = 13;
                }
                else if (!RawIslandData[_index][6].Contains("ships"))
                {
                    header = 11;
                }
                else if (!RawIslandData[_index][6].Contains("weapons"))
                {
                    header = 8;
                }            
            }
            else
            {
                // Type 1 only guarantees food, then weapons; once both exist, the random header
                // stands.
                if (!RawIslandData[_index][6].Contains("food"))
                {
                    header = 10;
                }
                else if (!RawIslandData[_index][6].Contains("weapons"))
                {
                    header = 8;
                }               
            }
           

            // header never changes inside the loop, and each building branch sets r to 50 to leave
            // after one placement. If the chosen building is already tagged, the final else runs
            // on every pass, so w ends at 0 and the house gets no walls. Contains is substring
            // matching, so a tag is found whether it was stored with a leading or a trailing
            // comma.
            for (int r = 0; r < minHouses; r++)
            {
                // Each building branch follows the same steps. It tags the island first so later
                // calls skip this building. It then places the building prefab one unit left of
                // the house at depth 4.5, a type-specific decor prefab centred on the house at z
                // 0, decor prefab 0 at z -10, and an action prefab above the house whose
                // ShopActivator gets generated data.
                if(header == 8 && !RawIslandData[_index][6].Contains("weapons"))
                {
                    RawIslandData[_index][6]+= ",weapons";
                    newObj = Instantiate(IslandTile[village].Prefab[header]) as GameObject;
                    newObj.transform.parent = transform;
                    // y = -he + (h - 1) - 0.37 matches the height of wall row h - 2 from the loop
                    // below. For example, h = 4 gives -he + 2.63.
                    newObj.transform.position = new Vector3((float)(1 * i - 1), -he + (h - 1) - 0.37f, 4.5f);
                    AddToRawData(village, header, newObj.transform.position, newObj.transform.localScale, newObj, string.Empty, string.Empty, string.Empty,
                                          string.Empty, string.Empty);

                    newObj = Instantiate(IslandTile[decor].Prefab[1]) as GameObject;
                    newObj.transform.parent = transform;
                    // Centring uses w / 2f, so an odd width lands on a half unit. With i = 10 and
                    // w = 5, this decor sits at x 12.0 and decor prefab 0 at x 12.5.
                    newObj.transform.position = new Vector3((float)(1 * i + w / 2f - 0.5f), -he + (0.57000005f) - 0.37f, 0);
                    AddToRawData(decor, 1, newObj.transform.position, newObj.transform.localScale, newObj, string.Empty, string.Empty, string.Empty,
                                          string.Empty, string.Empty);

                    newObj = Instantiate(IslandTile[decor].Prefab[0]) as GameObject;
                    newObj.transform.parent = transform;
                    newObj.transform.position = new Vector3((float)(1 * i + w / 2f), -he + (0.57000005f) - 0.37f, -10);
                    AddToRawData(decor, 0, newObj.transform.position, newObj.transform.localScale, newObj, string.Empty, string.Empty, string.Empty,
                                          string.Empty, string.Empty);

                    newObj = Instantiate(IslandTile[actions].Prefab[0]) as GameObject;
                    newObj.transform.parent = transform;
                    newObj.transform.position = new Vector3((float)(1 * i + w / 2f), -he + 3.8200002f + 0.17f, -10);
                    // The data is generated once and given both to the live ShopActivator and to
                    // AddToRawData, so the scene object and the island record hold the same
                    // string.
                    string shopData = GenerateWeaponShopData();
                    newObj.GetComponent<ShopActivator>().data = shopData;
                    AddToRawData(actions, 0, newObj.transform.position, newObj.transform.localScale, newObj, shopData, string.Empty, string.Empty,
                                          string.Empty, string.Empty);
                    // The last index is this call's own entry, because exactly one entry was added
                    // at the top of the call.
                    househelper.HouseType[househelper.HouseType.Count - 1] = "Weapon";
                    r = 50;
                }              
                else if (header == 9 && !RawIslandData[_index][6].Contains("tavern"))
                {
                    // The tavern widens the house by 7 before anything is placed, so the decor,
                    // Location_B, the wall loop and the returned width all use the wider value.
                    // For example, w = 6 becomes 13, and the decor sits at i + 6.0.
                    w = w + 7; 
                    RawIslandData[_index][6] += ",tavern";
                    newObj = Instantiate(IslandTile[village].Prefab[header]) as GameObject;
                    newObj.transform.parent = transform;
                    newObj.transform.position = new Vector3((float)(1 * i - 1), -he + (h - 1) - 0.37f, 4.5f);
                    AddToRawData(village, header, newObj.transform.position, newObj.transform.localScale, newObj, string.Empty, string.Empty, string.Empty,
                                          string.Empty, string.Empty);

                    newObj = Instantiate(IslandTile[decor].Prefab[4]) as GameObject;
                    newObj.transform.parent = transform;
                    newObj.transform.position = new Vector3((float)(1 * i + w / 2f - 0.5f), -he + (0.57000005f) - 0.37f, 0);
                    AddToRawData(decor, 4, newObj.transform.position, newObj.transform.localScale, newObj, string.Empty, string.Empty, string.Empty,
                                          string.Empty, string.Empty);

                    newObj = Instantiate(IslandTile[decor].Prefab[0]) as GameObject;
                    newObj.transform.parent = transform;
                    newObj.transform.position = new Vector3((float)(1 * i + w / 2f), -he + (0.57000005f) - 0.37f, -10);
                    AddToRawData(decor, 0, newObj.transform.position, newObj.transform.localScale, newObj, string.Empty, string.Empty, string.Empty,
                                          string.Empty, string.Empty);

                    // Taverns use action prefab 1, where the other shops use action prefab 0.
                    newObj = Instantiate(IslandTile[actions].Prefab[1]) as GameObject;
                    newObj.transform.parent = transform;
                    newObj.transform.position = new Vector3((float)(1 * i + w / 2f), -he + 3.8200002f + 0.17f, -10);                   
                    string tavernData = GenerateTavernData();                    
                    newObj.GetComponent<ShopActivator>().data = tavernData;
                    AddToRawData(actions, 1, newObj.transform.position, newObj.transform.localScale, newObj, tavernData, string.Empty, string.Empty,
                                          string.Empty, string.Empty);
                    // SpawnIslandPirates matches this exact "Tavern" string to add recruits.
                    househelper.HouseType[househelper.HouseType.Count - 1] = "Tavern";
                    r = 50;
                }               
                else if (header == 10 && !RawIslandData[_index][6].Contains("food"))
                {                  
                    RawIslandData[_index][6] += ",food";
                    newObj = Instantiate(IslandTile[village].Prefab[header]) as GameObject;
                    newObj.transform.parent = transform;
                    newObj.transform.position = new Vector3((float)(1 * i - 1), -he + (h - 1) - 0.37f, 4.5f);
                    AddToRawData(village, header, newObj.transform.position, newObj.transform.localScale, newObj, string.Empty, string.Empty, string.Empty,
                                          string.Empty, string.Empty);

                    newObj = Instantiate(IslandTile[decor].Prefab[8]) as GameObject;
                    newObj.transform.parent = transform;
                    newObj.transform.position = new Vector3((float)(1 * i + w / 2f - 0.5f), -he + (0.57000005f) - 0.37f, 0);
                    AddToRawData(decor, 8, newObj.transform.position, newObj.transform.localScale, newObj, string.Empty, string.Empty, string.Empty,
                                          string.Empty, string.Empty);

                    newObj = Instantiate(IslandTile[decor].Prefab[0]) as GameObject;
                    newObj.transform.parent = transform;
                    newObj.transform.position = new Vector3((float)(1 * i + w / 2f), -he + (0.57000005f) - 0.37f, -10);
                    AddToRawData(decor, 0, newObj.transform.position, newObj.transform.localScale, newObj, string.Empty, string.Empty, string.Empty,
                                          string.Empty, string.Empty);

                    newObj = Instantiate(IslandTile[actions].Prefab[0]) as GameObject;
                    newObj.transform.parent = transform;
                    newObj.transform.position = new Vector3((float)(1 * i + w / 2f), -he + 3.8200002f + 0.17f, -10);
                    string shopData = GenerateFoodShopData();
                    newObj.GetComponent<ShopActivator>().data = shopData;
                    AddToRawData(actions, 0, newObj.transform.position, newObj.transform.localScale, newObj, shopData, string.Empty, string.Empty,
                                          string.Empty, string.Empty);
                    // These type strings become the merchant's ABILITY2 in SpawnIslandPirates.
                    // Only "Tavern", "Weapon" and "Wanted" also add extra characters there.
                    househelper.HouseType[househelper.HouseType.Count - 1] = "Food";
                    r = 50;
                }
                else if (header == 11 && !RawIslandData[_index][6].Contains("ships"))
                {
                    RawIslandData[_index][6] += ",ships";
                    newObj = Instantiate(IslandTile[village].Prefab[header]) as GameObject;
                    newObj.transform.parent = transform;
                    newObj.transform.position = new Vector3((float)(1 * i - 1), -he + (h - 1) - 0.37f, 4.5f);
                    AddToRawData(village, header, newObj.transform.position, newObj.transform.localScale, newObj, string.Empty, string.Empty, string.Empty,
                                          string.Empty, string.Empty);

                    newObj = Instantiate(IslandTile[decor].Prefab[3]) as GameObject;
                    newObj.transform.parent = transform;
                    newObj.transform.position = new Vector3((float)(1 * i + w / 2f - 0.5f), -he + (0.57000005f) - 0.37f, 0);
                    AddToRawData(decor, 3, newObj.transform.position, newObj.transform.localScale, newObj, string.Empty, string.Empty, string.Empty,
                                          string.Empty, string.Empty);

                    newObj = Instantiate(IslandTile[decor].Prefab[0]) as GameObject;
                    newObj.transform.parent = transform;
                    newObj.transform.position = new Vector3((float)(1 * i + w / 2f), -he + (0.57000005f) - 0.37f, -10);
                    AddToRawData(decor, 0, newObj.transform.position, newObj.transform.localScale, newObj, string.Empty, string.Empty, string.Empty,
                                          string.Empty, string.Empty);

                    newObj = Instantiate(IslandTile[actions].Prefab[0]) as GameObject;
                    newObj.transform.parent = transform;
                    newObj.transform.position = new Vector3((float)(1 * i + w / 2f), -he + 3.8200002f + 0.17f, -10);
                    string shopData = GenerateShipShopData();
                    newObj.GetComponent<ShopActivator>().data = shopData;
                    AddToRawData(actions, 0, newObj.transform.position, newObj.transform.localScale, newObj, shopData, string.Empty, string.Empty,
                                          string.Empty, string.Empty);
                    househelper.HouseType[househelper.HouseType.Count - 1] = "Ship";
                    r = 50;
                }             
                else if (header == 12 && !RawIslandData[_index][6].Contains("goods"))
                {
                    // Goods is not in either priority list, so it is built only when the random
                    // roll gives 12.
                    RawIslandData[_index][6] += ",goods";
                    newObj = Instantiate(IslandTile[village].Prefab[header]) as GameObject;
                    newObj.transform.parent = transform;
                    newObj.transform.position = new Vector3((float)(1 * i - 1), -he + (h - 1) - 0.37f, 4.5f);
                    AddToRawData(village, header, newObj.transform.position, newObj.transform.localScale, newObj, string.Empty, string.Empty, string.Empty,
                                          string.Empty, string.Empty);

                    newObj = Instantiate(IslandTile[decor].Prefab[2]) as GameObject;
                    newObj.transform.parent = transform;
                    newObj.transform.position = new Vector3((float)(1 * i + w / 2f - 0.5f), -he + (0.57000005f) - 0.37f, 0);
                    AddToRawData(decor, 2, newObj.transform.position, newObj.transform.localScale, newObj, string.Empty, string.Empty, string.Empty,
                                          string.Empty, string.Empty);

                    newObj = Instantiate(IslandTile[decor].Prefab[0]) as GameObject;
                    newObj.transform.parent = transform;
                    newObj.transform.position = new Vector3((float)(1 * i + w / 2f), -he + (0.57000005f) - 0.37f, -10);
                    AddToRawData(decor, 0, newObj.transform.position, newObj.transform.localScale, newObj, string.Empty, string.Empty, string.Empty,
                                          string.Empty, string.Empty);

                    newObj = Instantiate(IslandTile[actions].Prefab[0]) as GameObject;
                    newObj.transform.parent = transform;
                    newObj.transform.position = new Vector3((float)(1 * i + w / 2f), -he + 3.8200002f + 0.17f, -10);                   
                    string shopData = GenerateGoodsShopData();
                    newObj.GetComponent<ShopActivator>().data = shopData;
                  
                    AddToRawData(actions, 0, newObj.transform.position, newObj.transform.localScale, newObj, shopData, string.Empty, string.Empty,
                                          string.Empty, string.Empty);
                    househelper.HouseType[househelper.HouseType.Count - 1] = "Goods";
                    r = 50;
                }             
                else if (header == 13 && !RawIslandData[_index][6].Contains("mayor"))
                {
                    RawIslandData[_index][6] += ",mayor";
                    newObj = Instantiate(IslandTile[village].Prefab[header]) as GameObject;
                    newObj.transform.parent = transform;
                    newObj.transform.position = new Vector3((float)(1 * i - 1), -he + (h - 1) - 0.37f, 4.5f);
                    AddToRawData(village, header, newObj.transform.position, newObj.transform.localScale, newObj, string.Empty, string.Empty, string.Empty,
                                          string.Empty, string.Empty);

                    newObj = Instantiate(IslandTile[decor].Prefab[5]) as GameObject;
                    newObj.transform.parent = transform;
                    newObj.transform.position = new Vector3((float)(1 * i + w / 2f - 0.5f), -he + (0.57000005f) - 0.37f, 0);
                    AddToRawData(decor, 5, newObj.transform.position, newObj.transform.localScale, newObj, string.Empty, string.Empty, string.Empty,
                                          string.Empty, string.Empty);

                    newObj = Instantiate(IslandTile[decor].Prefab[0]) as GameObject;
                    newObj.transform.parent = transform;
                    newObj.transform.position = new Vector3((float)(1 * i + w / 2f), -he + (0.57000005f) - 0.37f, -10);
                    AddToRawData(decor, 0, newObj.transform.position, newObj.transform.localScale, newObj, string.Empty, string.Empty, string.Empty,
                                          string.Empty, string.Empty);

                    newObj = Instantiate(IslandTile[actions].Prefab[0]) as GameObject;
                    newObj.transform.parent = transform;
                    newObj.transform.position = new Vector3((float)(1 * i + w / 2f), -he + 3.8200002f + 0.17f, -10);                 
                    string shopData = GeneratePassivesShopData();                  
                    newObj.GetComponent<ShopActivator>().data = shopData;
                    AddToRawData(actions, 0, newObj.transform.position, newObj.transform.localScale, newObj, shopData, string.Empty, string.Empty,
                                          string.Empty, string.Empty);
                    househelper.HouseType[househelper.HouseType.Count - 1] = "Mayor";
                    r = 50;
                }                
                else if (header == 15 && !RawIslandData[_index][6].Contains("wanted"))
                {
                    // Wanted places only a decor board, with no building or action object. w is
                    // zeroed after the decor has used it, so Location_B equals Location_A and
                    // SpawnIslandPirates puts the single citizen at x = i.
                    RawIslandData[_index][6] += "wanted,";
                    newObj = Instantiate(IslandTile[decor].Prefab[7]) as GameObject;
                    newObj.transform.parent = transform;
                    newObj.transform.position = new Vector3((float)(1 * i + w / 2f - 0.5f), -he + (0.57000005f) - 0.37f, 0);
                    AddToRawData(decor, 7, newObj.transform.position, newObj.transform.localScale, newObj, string.Empty, string.Empty, string.Empty,
                                          string.Empty, string.Empty);
                    househelper.HouseType[househelper.HouseType.Count - 1] = "Wanted";
                    w = 0;
                    r = 50;
                }               
                else if (header == 16 && !RawIslandData[_index][6].Contains("garrison"))
                {
                    RawIslandData[_index][6] += ",garrison";
                    // Garrison uses village prefab 14 and leaves HouseType as "Basic", so
                    // SpawnIslandPirates gives it a plain merchant.
                    newObj = Instantiate(IslandTile[village].Prefab[14]) as GameObject;
                    newObj.transform.parent = transform;
                    newObj.transform.position = new Vector3((float)(1 * i - 1), -he + (h - 1) - 0.37f, 4.5f);
                    AddToRawData(village, 14, newObj.transform.position, newObj.transform.localScale, newObj, string.Empty, string.Empty, string.Empty,
                                          string.Empty, string.Empty);

                    newObj = Instantiate(IslandTile[decor].Prefab[9]) as GameObject;
                    newObj.transform.parent = transform;
                    newObj.transform.position = new Vector3((float)(1 * i + w / 2f - 0.5f), -he + (0.57000005f) - 0.37f, 0);
                    AddToRawData(decor, 9, newObj.transform.position, newObj.transform.localScale, newObj, string.Empty, string.Empty, string.Empty,
                                          string.Empty, string.Empty);                    
                    // r = 5 keeps the loop going, since r becomes 6, still below 10. The next pass
                    // finds "garrison" tagged and takes the final else, so w becomes 0 and no
                    // walls are drawn for this house.
                    r = 5;
                }              
                else if (header == 14 && !RawIslandData[_index][6].Contains("papers"))
                {
                    // Papers behaves like Wanted: decor only, zero width, and no merchant or
                    // citizen from SpawnIslandPirates.
                    RawIslandData[_index][6] += "papers,";
                    newObj = Instantiate(IslandTile[decor].Prefab[6]) as GameObject;
                    newObj.transform.parent = transform;
                    newObj.transform.position = new Vector3((float)(1 * i + w / 2f - 0.5f), -he + (0.57000005f) - 0.37f, 0);
                    AddToRawData(decor, 6, newObj.transform.position, newObj.transform.localScale, newObj, string.Empty, string.Empty, string.Empty,
                                          string.Empty, string.Empty);
                    househelper.HouseType[househelper.HouseType.Count - 1] = "Papers";
                    w = 0;
                    r = 50;
                }               
                else
                {
                    // Reached when the rolled building already exists. Zero width skips the wall
                    // loop and makes the house's two location points the same.
                    w = 0;
                }
            }            
        }

        // These are the ground endpoints of the house, stored before the wall loop.
        // SpawnIslandPirates uses their midpoint, one unit higher, as the character anchor. For
        // example, i = 10 and w = 6 give x 10 and 16, so the anchor x is 13.
        househelper.Location_A.Add(new Vector3( (float)(1 * i), -he + (1f) - 0.37f, 0));
        househelper.Location_B.Add(new Vector3((float)(1 * i + w), -he + (1f) - 0.37f, 0));

        // Fills a w × h grid of one-unit cells, column by column. Each cell's position picks which
        // of the three prefabs at the type offset it uses.
        for (int width = 0; width < w; width++)
        {
            for (int height = 0; height < h; height++)
            {
                if (origType == 1 || origType == 999)
                {
                    // && binds tighter than ||, so this selects interior columns on every row
                    // except the top. For w = 4 and h = 3: columns 1 and 2 on rows 0 and 1 use
                    // 1+type; columns 0 and 3 on rows 0 and 1 take the next branch; everything
                    // else uses 0+type.
                    if (height == 0 && width != 0 && width + 1 != w || width !=0 && width + 1 != w && height + 1 != h)
                    {
                        newObj = Instantiate(IslandTile[village].Prefab[1 + type]) as GameObject;
                        newObj.transform.parent = transform;
                        newObj.transform.position = new Vector3((float)(1 * i + width), -he + (height + 1) - 0.37f, 4.5f);
                        newObj.transform.localScale = new Vector3(0.5f, 0.5f, 0.5f);

                        AddToRawData(village, 1 + type, newObj.transform.position, newObj.transform.localScale, newObj, string.Empty, string.Empty, string.Empty,
                                          string.Empty, string.Empty);                      
                    }
                    else if (width == 0 && height == 1 || width + 1 == w && height == 1 || width == 0 && height == 0 || width + 1 == w && height == 0)
                    {
                        // Edge columns on the bottom two rows get a narrower 0.25 x scale and are
                        // shifted a quarter unit inward. The left edge is also turned 180° about
                        // world Y, so the same prefab faces the other way.
                        newObj = Instantiate(IslandTile[village].Prefab[2 + type]) as GameObject;
                        newObj.transform.parent = transform;
                        newObj.transform.position = new Vector3((float)(1 * i + width), -he + (height + 1) - 0.37f, 4.5f);
                        if (width == 0)
                        {
                            newObj.transform.Rotate(new Vector3(0f, 1f, 0f), 180f, Space.World);
                            newObj.transform.position = newObj.transform.position + new Vector3(0.25f, 0f, 0);
                        }
                        else
                        {
                            newObj.transform.position = newObj.transform.position - new Vector3(0.25f, 0f, 0);
                        }
                        newObj.transform.localScale = new Vector3(0.25f, 0.5f, 0.5f);

                        AddToRawData(village, 2 + type, newObj.transform.position, newObj.transform.localScale, newObj, string.Empty, string.Empty, string.Empty,
                                          string.Empty, string.Empty);                       
                    }                  
                    else
                    {
                        // Covers the top row and the edge cells from row 2 upward.
                        newObj = Instantiate(IslandTile[village].Prefab[0 + type]) as GameObject;
                        newObj.transform.parent = transform;
                        newObj.transform.position = new Vector3((float)(1 * i + width), -he + (height + 1) - 0.37f, 4.5f);
                        newObj.transform.localScale = new Vector3(0.5f, 0.5f, 0.5f);

                        AddToRawData(village, 0 + type, newObj.transform.position, newObj.transform.localScale, newObj, string.Empty, string.Empty, string.Empty,
                                          string.Empty, string.Empty);                       
                    }                   
                }
                else if (origType == 2)
                {
                    // Same interior and edge rules as types 1 and 999.
                    if (height == 0 && width != 0 && width + 1 != w || width != 0 && width + 1 != w && height + 1 != h)
                    {
                        newObj = Instantiate(IslandTile[village].Prefab[1 + type]) as GameObject;
                        newObj.transform.parent = transform;
                        newObj.transform.position = new Vector3((float)(1 * i + width), -he + (height + 1) - 0.37f, 4.5f);
                        newObj.transform.localScale = new Vector3(0.5f, 0.5f, 0.5f);

                        AddToRawData(village, 1 + type, newObj.transform.position, newObj.transform.localScale, newObj, string.Empty, string.Empty, string.Empty,
                                          string.Empty, string.Empty);
                    }
                    else if (width == 0 && height == 1 || width + 1 == w && height == 1 || width == 0 && height == 0 || width + 1 == w && height == 0)
                    {
                        newObj = Instantiate(IslandTile[village].Prefab[2 + type]) as GameObject;
                        newObj.transform.parent = transform;
                        newObj.transform.position = new Vector3((float)(1 * i + width), -he + (height + 1) - 0.37f, 4.5f);
                        if (width == 0)
                        {
                            newObj.transform.Rotate(new Vector3(0f, 1f, 0f), 180f, Space.World);
                            newObj.transform.position = newObj.transform.position + new Vector3(0.25f, 0f, 0);
                        }
                        else
                        {
                            newObj.transform.position = newObj.transform.position - new Vector3(0.25f, 0f, 0);
                        }
                        newObj.transform.localScale = new Vector3(0.25f, 0.5f, 0.5f);

                        AddToRawData(village, 2 + type, newObj.transform.position, newObj.transform.localScale, newObj, string.Empty, string.Empty, string.Empty,
                                          string.Empty, string.Empty);                        
                    }
                    else if (height + 1 != h && width != 0 || height + 1 != h && width + 1 != w || width != 0 && width + 1 != w)
                    {
                        newObj = Instantiate(IslandTile[village].Prefab[0 + type]) as GameObject;
                        newObj.transform.parent = transform;
                        newObj.transform.position = new Vector3((float)(1 * i + width), -he + (height + 1) - 0.37f, 4.5f);
                        newObj.transform.localScale = new Vector3(0.5f, 0.5f, 0.5f);

                        AddToRawData(village, 0 + type, newObj.transform.position, newObj.transform.localScale, newObj, string.Empty, string.Empty, string.Empty,
                                          string.Empty, string.Empty);
                    }
                    // This check is independent of the chain above. On the row just below the top,
                    // columns 1 and w-2 get a second 0+type tile at z 4.4, just in front of the
                    // 4.5 wall layer. For w = 6 and h = 4, that is cells (1, 2) and (4, 2).
                    if (height + 1 != h && width == 1 && height + 2 == h || height + 1 != h && height + 2 == h && width == w - 2)
                    {
                        newObj = Instantiate(IslandTile[village].Prefab[0 + type]) as GameObject;
                        newObj.transform.parent = transform;
                        newObj.transform.position = new Vector3((float)(1 * i + width), -he + (height + 1) - 0.37f, 4.4f);
                        newObj.transform.localScale = new Vector3(0.5f, 0.5f, 0.5f);

                        AddToRawData(village, 0 + type, newObj.transform.position, newObj.transform.localScale, newObj, string.Empty, string.Empty, string.Empty,
                                          string.Empty, string.Empty);
                    }
                }               
            }         
        }

        // The caller should advance by this width, not its own w, since the tavern, notices,
        // garrison and repeat picks change it.
        return w;
    }

    /// <summary>
    /// Removes a named character from the current island's record, in one of two storage modes
    /// chosen by UseXmlSaves. XML mode edits CurrentIsland.IslandCharacters and completes a bounty
    /// quest if the character was its target. Raw mode filters the '?'-separated blueprints in slot
    /// 3 of the island picked by the index field.
    /// </summary>
    internal void RemovePirateFromIslandRegistery(string _name)
    {
        Debug.Log("Removed from island characters: " + _name);
        if (Engine.instance.UseXmlSaves)
        {
            // With no island loaded there is nothing to remove; the XML path never touches raw
            // data.
            if (CurrentIsland == null)
            {
                return;
            }

            // Only the first entry with a matching name is removed.
            foreach (PirateData c in CurrentIsland.IslandCharacters)
            {
                if (c != null && c.Name == _name)
                {
                    if (c.BountyTarget)
                    {
                        Simulation.instance.AddAccuire(Language.GetTranslation("You killed your bounty target."));

                        // The quest is looked up by the simulation's current X and Y, not by the
                        // character. A quest that is found is completed only when its BountyName
                        // matches, and no quest at all is logged as an error.
                        Quest q = Simulation.instance.GetQuestByTargetLocation(Simulation.instance.X, Simulation.instance.Y);
                        if (q != null)
                        {
                            if (q.BountyName == _name)
                            {
                                q.Completed = true;
                            }
                        }
                        else
                        {
                            Debug.LogError("Error setting current quest as completed");
                        }
                    }
                    // The break must follow Remove, because advancing a foreach over a collection
                    // changed mid-loop throws for standard .NET collections.
                    CurrentIsland.IslandCharacters.Remove(c);
                    break;
                }
            }
        }
        else
        {
            string d = string.Empty;
            // RemoveEmptyEntries drops the blank piece left after the trailing '?'.
            string[] p = RawIslandData[index][3].Split(new char[] { '?' }, System.StringSplitOptions.RemoveEmptyEntries);
            for (int width = 0; width < p.Length; width++)
            {
                // This is a substring test on the whole blueprint text, so every entry that
                // contains _name anywhere is dropped, not only the one whose name equals it.
                if (!p[width].Contains(_name))
                {
                    d += p[width] + "?";
                }
            }
            // Each kept entry adds at least two characters (its text plus '?'), so this fires only
            // when nothing was kept. The slot then holds the literal "empty".
            if (d.Length < 2) { d = "empty"; }
            RawIslandData[index][3] = d;
        }
    }

    /// <summary>
    /// With memory true, rebuilds the island's characters from the blueprints stored in slot 3.
    /// Otherwise it creates new characters at the houses recorded by GenerateHouse and appends
    /// their blueprints to that slot, so a later memory call can reproduce them. A fresh spawn
    /// needs the househelper lists already filled, and arena mode spawns nothing new.
    /// </summary>
    internal void SpawnIslandPirates(bool memory)
    {
        string spawns = string.Empty;
        Pirate item;
        if (memory)
        {
            // Each piece is one blueprint whose fields are separated by '&', the same separator
            // passed to GeneratePirateBlueprint below.
            string[] list = RawIslandData[index][3].Split(new char[] { '?' }, System.StringSplitOptions.RemoveEmptyEntries);

            for (int i = 0; i < list.Length; i++)
            {
                STATE.instance.LoadPirate(list[i], "&");
            }
        }
        else
        {
            if (STATE.instance.HOST_ADRESS == "arena")
            {
                return;
            }

            // One pass per recorded house; indexing all three househelper lists by width works
            // because GenerateHouse adds to each once per call.
            for (int width = 0; width < househelper.HouseType.Count; width++)
            {
                // Depth for the characters at this house, read from the crew count when the house
                // is reached. For example, a count of 250 gives z = -1.75.
                float npcPosition = -2f + Engine.instance.OurShipDATA.Crew.size / 1000f;

                // x is the midpoint of the house's two ground points, and y is one unit above
                // them. For a zero-width house both points are the same, so x is its left edge.
                Vector3 npcPos = new Vector3((househelper.Location_B[width].x - househelper.Location_A[width].x) / 
                                              2f + househelper.Location_A[width].x, 
                                              househelper.Location_A[width].y + 1, npcPosition);

                // Every house except Wanted and Papers gets a merchant, "Basic" ones included. The
                // merchant has gravity off, is held within 0.5 of the anchor, and its ABILITY2
                // names the house type it serves.
                if (househelper.HouseType[width] != "Wanted" && househelper.HouseType[width] != "Papers")
                {
                    item = Engine.instance.OurShipDATA.AddCrew(Engine.instance.LIBRARY.GenerateRandomName(), 0, 1, npcPos, true);
                    item.prefab.rigidbody.useGravity = false;
                    item.STATS.BOUNDTO = npcPos;
                    item.STATS.BOUNDTO_RANGE = 0.5f;
                    item.STATS.ABILITY1 = "Merchant";
                    item.STATS.ABILITY2 = househelper.HouseType[width];
                    // Each blueprint ends with '?', matching the split used when loading and
                    // removing.
                    spawns += STATE.instance.GeneratePirateBlueprint(item, "&") + "?";
                }
                if (househelper.HouseType[width] == "Tavern")
                {
                    // Taverns hold 8 to 14 recruits, since the int upper bound is excluded.
                    int p = Random.Range(8, 15);
                    for (int i = 0; i < p; i++)
                    {
                        int groupType = 0;
                        // The first recruits take TavernClass entries in order, so each listed
                        // class appears once when p is large enough; later ones draw a random
                        // class. TavernClass needs at least one entry, since the fallback indexes
                        // into it.
                        if (i < Engine.instance.TavernClass.Count)
                        {
                            groupType = Engine.instance.TavernClass[i];
                        }
                        else
                        {
                            groupType = Engine.instance.TavernClass[Random.Range(0, Engine.instance.TavernClass.Count)];
                        }
                        // Random.Range(0, 10) gives 0 to 9, so about one recruit in ten is created
                        // with a female name and different AddCrew arguments.
                        if (Random.Range(0, 10) == 1)
                        {
                            item = Engine.instance.OurShipDATA.AddCrew(Engine.instance.LIBRARY.GenerateRandomNameFemale(), 12, 3, npcPos + new Vector3(Random.Range(-1f, 1f) * 7, 0, 0), true);
                        }
                        else
                        {
                            // Recruits start up to 7 units either side of the anchor and are bound
                            // within 15 of it, far looser than the merchant's 0.5.
                            item = Engine.instance.OurShipDATA.AddCrew(Engine.instance.LIBRARY.GenerateRandomName(), 0, 3, npcPos + new Vector3(Random.Range(-1f, 1f) * 7, 0, 0), true);
                        }

                        item.prefab.rigidbody.useGravity = false;
                        item.STATS.BOUNDTO_RANGE = 15f;
                        item.STATS.BOUNDTO = npcPos;
                        item.STATS.BASE_GROUP = groupType;
                        // Salary is 10 × a roll of 2 to 4, plus AGE × 10 truncated to int, plus 20
                        // per ability. For example, a roll of 3, AGE 2 and one ability give 30 +
                        // 20 + 20 = 70.
                        item.STATS.SALARY = (int)(10 * Random.Range(2, 5) + item.STATS.AGE * 10f) + item.STATS.ABILITIES.Count * 20;
                        spawns += STATE.instance.GeneratePirateBlueprint(item, "&") + "?";
                    }
                }
                else if (househelper.HouseType[width] == "Weapon")
                {
                    // Between 0 and 2 citizens, so a weapon shop may have only its merchant.
                    int p = Random.Range(0, 3);
                    for (int i = 0; i < p; i++)
                    {
                        int groupType = 2;
                        item = Engine.instance.OurShipDATA.AddCrew(Engine.instance.LIBRARY.GenerateRandomName(), 0, 1, npcPos + new Vector3(Random.Range(-1f, 1f) * 7, 0, 0), true);
                        item.prefab.rigidbody.useGravity = false;
                        item.STATS.BOUNDTO_RANGE = 1f;
                        item.STATS.BOUNDTO = npcPos;
                        item.STATS.BASE_GROUP = groupType;
                        item.STATS.ABILITY1 = "Citizen";
                        item.STATS.ABILITY2 = "Weapon";
                        spawns += STATE.instance.GeneratePirateBlueprint(item, "&") + "?";
                    }
                }
                else if (househelper.HouseType[width] == "Wanted")
                {
                    // Always exactly one citizen, tagged MissionWanted, at the board; this house
                    // type got no merchant above.
                    int p = 1;
                    for (int i = 0; i < p; i++)
                    {
                        int groupType = 2;
                        item = Engine.instance.OurShipDATA.AddCrew(Engine.instance.LIBRARY.GenerateRandomName(), 0, 1, npcPos + new Vector3(Random.Range(-1f, 1f) * 7, 0, 0), true);
                        item.prefab.rigidbody.useGravity = false;
                        item.STATS.BOUNDTO_RANGE = 1f;
                        item.STATS.BOUNDTO = npcPos;
                        item.STATS.BASE_GROUP = groupType;
                        item.STATS.ABILITY1 = "Citizen";
                        item.STATS.ABILITY2 = "MissionWanted";
                        spawns += STATE.instance.GeneratePirateBlueprint(item, "&") + "?";
                    }
                }
            }
            // Appended after all houses are processed, so the slot keeps any earlier content and
            // gains this batch at the end.
            RawIslandData[index][3] += spawns;
        }
    }

    /// <summary>
    /// Resets state before a new game: the event log, raw island data, the island list, spawned
    /// children, loaded tiles, equipment items and the selected pirate index.
    /// </summary>
    public void CleanGameStateForNewGame()
    {
        STATE.instance.eventsOccured.Clear();
        RawIslandData.Clear();
        Islands.Clear();

        // Unity's Destroy takes effect at the end of the frame, so destroying children while
        // iterating the transform does not disturb the loop; the objects still exist until then.
        foreach (Transform child in this.transform)
        {
            Destroy(child.gameObject);
        }

        // LoadedTiles entries are destroyed separately from the children above, then the list is
        // emptied so it holds no references to destroyed objects.
        for (int i = 0; i < LoadedTiles.size; i++)
        {
            Destroy(LoadedTiles[i]);
        }

        LoadedTiles.Clear();
        Engine.instance.Equips.ITEMS.Clear();
        Engine.instance.selected_pirate = -1;
    }
}

/// <summary>
/// Serializable, so Unity shows and saves it as a nested field. GenerateHouse reads tiles as
/// Prefab[n], so list order matters and each list must reach the highest index used: village up to
/// 14, decor up to 9, and actions up to 1.
/// </summary>
[System.Serializable]
public class IslandTile
{
    public string TAG;
    public List<GameObject> Prefab;
}
