/*
 * Fills an IslandData's IslandCharacters list with NPCs, animals and props while an island is
 * being generated. GenerateCharacters is the entry point. It reads the island's type, difficulty,
 * width and HasParrots flag, draws random rolls and coin flips, and calls the per-kind Generate
 * helpers with a count. Each helper builds PirateData records and places them at a random x
 * between two walkable positions, at a fixed y of -4 and a depth taken from the player's crew
 * size. It then appends them to island.IslandCharacters; no scene objects are created in this
 * code. Town islands get building-bound merchants and citizens through GenerateIslandPirates.
 */
using UnityEngine;
using System;

public partial class IslandGenerator : MonoBehaviour {

    /// <summary>
    /// Chooses what lives on the island. Five wild island types get exactly one hostile group from
    /// a single weighted roll, plus independent extra props. Towns get building NPCs. Every island
    /// type then gets independent animal flips. All results accumulate in island.IslandCharacters,
    /// so calling this twice on the same island adds a second set.
    /// </summary>
    private void GenerateCharacters(IslandData island)
    {
        // Only these five types take the weighted hostile roll and the crate, rat, keg, hobo and
        // bush extras; other types skip straight to the town and animal sections below.
        if (island.IslandType == IslandData.IslandTypes.Jungle || 
            island.IslandType == IslandData.IslandTypes.VolcanoIsland || 
            island.IslandType == IslandData.IslandTypes.OrientalIsland || 
            island.IslandType == IslandData.IslandTypes.ThickJungleIsland ||
            island.IslandType == IslandData.IslandTypes.VikingIsland)
        {

            // The integer overload of Random.Range excludes its max, so roll is a whole number
            // from 0 to 1000 (1001 values) held in a float. The thresholds below are cumulative:
            // for example, Klamath only see rolls 60 to 99, which is 40 of 1001.
            float roll = UnityEngine.Random.Range(0, 1001);

            // Skeletons take rolls 0 to 59. The count grows by two per difficulty step: difficulty
            // 1 gives 1 and difficulty 3 gives 5. A difficulty of 0 would give -1, and the loop
            // would add nothing.
            if (roll < 60)
            {
                int amount = 1 + (island.Difficulty - 1) * 2;

                GenerateSkeletons(island, amount);
            }
            else
            {
                // Reached for rolls 60 and up; Klamath use the same count formula as skeletons.
                if (roll < 100)
                {
                    int amount = 1 + (island.Difficulty - 1) * 2;
                    GenerateKlamath(island, amount);
                }
                else
                {
                    // Viking islands skip tribals, so their rolls 100 to 449 fall through to the
                    // later tests. They land on spiders at difficulty 4 and above, or on dogs
                    // otherwise.
                    if (roll < 450 && island.IslandType != IslandData.IslandTypes.VikingIsland)
                    {
                        int amount = 1 + (island.Difficulty - 1) * 2;
                        GenerateTribals(island, amount);
                    }
                    else
                    {
                        // Spiders need difficulty 4 or more and use a steeper multiplier, so
                        // difficulty 4 gives 1 + 3*3 = 10. At lower difficulty, rolls 450 to 499
                        // fall through to the next tests.
                        if (roll < 500 && island.Difficulty >= 4)
                        {
                            int amount = 1 + (island.Difficulty - 1) * 3;
                            GenerateSpiders(island, amount);
                        }
                        else
                        {
                            // Any difficulty-4+ roll below 500 has already taken the spider
                            // branch, so boars only get rolls 500 to 549, and only on Viking
                            // islands.
                            if (roll < 550 && island.Difficulty >= 4 && island.IslandType == IslandData.IslandTypes.VikingIsland)
                            {
                                int amount = 1 + (island.Difficulty - 1) * 2;
                                GenerateWildBoars(island, amount);
                            }
                            else
                            {
                                // Monkeys appear only on ThickJungleIsland, with rolls 450 to 599
                                // when difficulty is below 4 or 500 to 599 otherwise. Their count
                                // comes from Range(2, 7), so 2 to 6 regardless of difficulty.
                                if (roll < 600 && island.IslandType == IslandData.IslandTypes.ThickJungleIsland)
                                {
                                    GenerateWildMonkeys(island, UnityEngine.Random.Range(2, 7));
                                }
                                else
                                {
                                    // Dogs take whatever roll below 650 no earlier branch claimed,
                                    // including a Viking island's 100 to 449 at low difficulty.
                                    if (roll < 650)
                                    {
                                        int amount = 1 + (island.Difficulty - 1) * 2;
                                        GenerateDogs(island, amount);
                                    }
                                    else
                                    {
                                        // Rolls 650 to 1000 reach this test and all of them pass
                                        // it, so wild pirates take the remaining 351 of 1001
                                        // values.
                                        if (roll<1001)
                                        {
                                            int amount = 1 + (island.Difficulty - 1) * 2;
                                            GenerateWildPirates(island, amount);
                                        }
                                        
                                    }
                                }
                            }
                        }
                    }




                }
            }

            // These flips are independent of the roll and of each other, so one island can get
            // crates, rats and kegs together. Crates number 2 to 4 because the integer Range
            // excludes its max.
            if (Engine.instance.CoinFlip(1/6f))
            {
                GenerateCrates(island, UnityEngine.Random.Range(2, 5));
            }
            // Rats get a 1/6 chance with 1 or 2 rats.
            if (Engine.instance.CoinFlip(1 / 6f))
            {
                GenerateRats(island, UnityEngine.Random.Range(1, 3));
            }
            // Kegs get a 1/12 chance with 2 or 3 kegs.
            if (Engine.instance.CoinFlip(1 / 12f))
            {
                GenerateExplosiveKegs(island, UnityEngine.Random.Range(2, 4));
            }
            if (Engine.instance.CoinFlip(1 / 12f))
            {
            }
            // Hobos (4 to 7) and the spiky bush are mutually exclusive: the bush is only tried
            // when the hobo flip fails.
            if (Engine.instance.CoinFlip(1 / 14f))
            {
                GenerateHobos(island, UnityEngine.Random.Range(4, 8));
            }
            else
            {
                // The bush needs both a 1/3 flip and the captain's SIM_LOGIC.AnyEnemy check to
                // return false. The flip is evaluated first, so AnyEnemy is only called when the
                // flip succeeds.
                if (Engine.instance.CoinFlip(1 / 3f) && (!Engine.instance.OurShipDATA.SIM_LOGIC.AnyEnemy(Engine.instance.OurShipDATA.Captain)))
                {
                    GenerateSpikyBushes(island, 1);
                }
            }

 
        }

        // Town and StartingTown islands are not in the wild list above, so they get building NPCs
        // here instead of a hostile group.
        if (island.IslandType == IslandData.IslandTypes.Town || island.IslandType == IslandData.IslandTypes.StartingTown)
        {
            GenerateIslandPirates(island);
            // A 0.33 flip adds 3 to 5 chickens on top of the building NPCs.
            if (Engine.instance.CoinFlip(0.33f))
                GenerateChickens(island, UnityEngine.Random.Range(3, 6));
        }

        // Parrots depend only on the island's HasParrots flag, not on its type, and number 3 to 8.
        if (island.HasParrots)
        {
            GenerateParrots(island, UnityEngine.Random.Range(3, 9));
        }

        // The animal flips from here down run for every island type, including towns, each with
        // its own independent chance.
        if (Engine.instance.CoinFlip(0.33f))
        {
            GenerateCrabs(island, UnityEngine.Random.Range(1, 5));
        }

        if (Engine.instance.CoinFlip(0.33f))
        {
            GenerateOysters(island, UnityEngine.Random.Range(1, 4));
        }

        // Tortoises get a 0.20 chance with 1 to 3 of them.
        if (Engine.instance.CoinFlip(0.20f))
        {
            GenerateTortoises(island, UnityEngine.Random.Range(1, 4));
        }

        // The cat needs both the flip and an island Width of at least 60. The flip runs first, so
        // it consumes a random draw even on narrow islands.
        if (Engine.instance.CoinFlip(0.33f) && island.Width>=60)
        {
            GenerateCats(island, 1);
        }
    }

    /// <summary>
    /// Adds amount skeletons spread across the island. It calls the constructor overload without a
    /// level argument, unlike most animal helpers.
    /// </summary>
    private void GenerateSkeletons(IslandData island, int amount)
    {

        for (int i = 0; i < amount; i++)
        {

            // Lb and Rb bound the spawn band. Only their x values are used: the new x is
            // interpolated between them, and y is fixed below.
            UnityEngine.Vector3 Lb = island.GetWalkablePosition(0.1f);
            UnityEngine.Vector3 Rb = island.GetWalkablePosition(0.9f);
            // The depth grows with the ship's crew size; a crew of 20 gives -2 + 0.02 = -1.98. It
            // is recomputed per iteration but is the same for the whole call.
            float z = -2 + (float)((Engine.instance.OurShipDATA.Crew.size) / 1000.00f);

            // Random.Range(0f, 1f) picks a point along the band, so the x lands anywhere between
            // Lb.x and Rb.x inclusive. The y of -4 is used by every roaming spawner in this file.
            UnityEngine.Vector3 pos = new UnityEngine.Vector3(UnityEngine.Mathf.Lerp(Lb.x, Rb.x, UnityEngine.Random.Range(0f, 1f)), -4f, z);
            string s = string.Format("Skeleton {0}", Engine.instance.LIBRARY.GenerateRandomSingleName());
            PirateData pd = new PirateData(PirateData.PirateTypes.Skeleton, s, 2, island.Difficulty);
            pd.Position = pos;


            island.IslandCharacters.Add(pd);

        }

    }

    /// <summary>
    /// Adds the NPCs tied to each town building: a merchant per shop-like building, a crowd at
    /// taverns, a few citizens at weapon shops and one citizen at wanted boards. Each NPC is bound
    /// to the building's BottomCenter through BOUNDTO.
    /// </summary>
    private void GenerateIslandPirates(IslandData island)
    {

        // When the host address is "arena", no building NPCs at all are added.
        if (STATE.instance.HOST_ADRESS == "arena")
        {
            return;
        }

        foreach (BuildingData bd in island.IslandBuildings)
        {

            float z = -2 + (float)((Engine.instance.OurShipDATA.Crew.size) / 1000.00f);

            // Every building except Wanted gets a merchant, including taverns and weapon shops.
            // Those therefore also receive the extra citizens below.
            if (bd.BuildingType != BuildingData.BuildingTypes.Wanted)
            {
                UnityEngine.Vector3 _pos = bd.BottomCenter;
                UnityEngine.Vector3 pos = new UnityEngine.Vector3(_pos.x, _pos.y, z);
                string pirateName = Engine.instance.LIBRARY.GenerateRandomName();
                PirateData merchant = new PirateData(PirateData.PirateTypes.PirateMale, pirateName, 1, island.Difficulty, island.GetNPCLevelByDifficulty());

                // A BOUNDTO_RANGE of 0.5 keeps the merchant tight to the building's bottom center,
                // unlike the wider citizen ranges below.
                merchant.BOUNDTO = pos;
                merchant.BOUNDTO_RANGE = 0.5f;

                merchant.ABILITY1 = "Merchant";
                // ABILITY2 carries the enum member's name as a string, so renaming a BuildingTypes
                // member changes the text stored here.
                merchant.ABILITY2 = bd.BuildingType.ToString();

                merchant.Position = pos;
                island.IslandCharacters.Add(merchant);

            }

            if (bd.BuildingType == BuildingData.BuildingTypes.Tavern)
            {

                // A tavern gets 8 to 14 citizens, because the integer Range excludes 15.
                int Civilians = UnityEngine.Random.Range(8, 15);

                for (int i = 0; i < Civilians; i++)
                {

                    // About nine in ten citizens are male. The name generator is chosen to match
                    // the type drawn.
                    PirateData.PirateTypes pt = Engine.instance.CoinFlip(0.9f) ? PirateData.PirateTypes.PirateMale : PirateData.PirateTypes.PirateFemale;
                    string pirateName = pt == PirateData.PirateTypes.PirateMale ? Engine.instance.LIBRARY.GenerateRandomName() : Engine.instance.LIBRARY.GenerateRandomNameFemale();
                    PirateData citizen = new PirateData(pt, pirateName, 3, island.Difficulty, island.GetNPCLevelByDifficulty());
                    UnityEngine.Vector3 _pos = bd.BottomCenter;
                    UnityEngine.Vector3 pos = new UnityEngine.Vector3(_pos.x, _pos.y, z);


                    // Each citizen starts up to 7 units left or right of the tavern's bottom
                    // center, on the same y and depth.
                    citizen.Position = pos + new UnityEngine.Vector3(UnityEngine.Random.Range(-1f, 1f) * 7f, 0, 0);
                    // Tavern citizens may roam 15 units around the tavern, while shop and wanted
                    // citizens are held to 1.
                    citizen.BOUNDTO_RANGE = 15f;
                    citizen.BOUNDTO = pos;
                    citizen.BASE_GROUP = 2;
                    // Salary is 10 times a draw of 2 to 4, plus AGE*10, plus 20 per ability. For
                    // example, a draw of 3, AGE 25 and 2 abilities give 30 + 250 + 40 = 320. AGE
                    // and ABILITIES are read after construction, so they come from the PirateData
                    // constructor.
                    citizen.SALARY = (int)((10 * UnityEngine.Random.Range(2, 5)) + (citizen.AGE * 10)) + (citizen.ABILITIES.Count * 20);

                    island.IslandCharacters.Add(citizen);

                }
            }


            if (bd.BuildingType == BuildingData.BuildingTypes.WeaponsShop)
            {

                // Range(0, 3) yields 0, 1 or 2, so a weapon shop may get no citizens at all.
                int Civilians = UnityEngine.Random.Range(0, 3);

                for (int i = 0; i < Civilians; i++)
                {

                    PirateData.PirateTypes pt = Engine.instance.CoinFlip(0.9f) ? PirateData.PirateTypes.PirateMale : PirateData.PirateTypes.PirateFemale;
                    string pirateName = pt == PirateData.PirateTypes.PirateMale ? Engine.instance.LIBRARY.GenerateRandomName() : Engine.instance.LIBRARY.GenerateRandomNameFemale();
                    PirateData citizen = new PirateData(pt, pirateName, 1, island.Difficulty, island.GetNPCLevelByDifficulty());
                    UnityEngine.Vector3 _pos = bd.BottomCenter;
                    UnityEngine.Vector3 pos = new UnityEngine.Vector3(_pos.x, _pos.y, z);


                    citizen.Position = pos + new UnityEngine.Vector3(UnityEngine.Random.Range(-1f, 1f) * 7f, 0, 0);
                    citizen.BOUNDTO_RANGE = 1f;
                    citizen.BOUNDTO = pos;
                    citizen.BASE_GROUP = 2;
                    citizen.ABILITY1 = "Citizen";
                    citizen.ABILITY2 = "Weapon";
                    island.IslandCharacters.Add(citizen);

                }
            }

            // A Wanted building gets exactly one citizen tagged MissionWanted and no merchant,
            // because of the exclusion above.
            if (bd.BuildingType == BuildingData.BuildingTypes.Wanted)
            {

                
                PirateData.PirateTypes pt = Engine.instance.CoinFlip(0.9f) ? PirateData.PirateTypes.PirateMale : PirateData.PirateTypes.PirateFemale;
                string pirateName = pt == PirateData.PirateTypes.PirateMale ? Engine.instance.LIBRARY.GenerateRandomName() : Engine.instance.LIBRARY.GenerateRandomNameFemale();
                PirateData citizen = new PirateData(pt, pirateName, 1, island.Difficulty, island.GetNPCLevelByDifficulty());
                UnityEngine.Vector3 _pos = bd.BottomCenter;
                UnityEngine.Vector3 pos = new UnityEngine.Vector3(_pos.x, _pos.y, z);


                citizen.Position = pos + new UnityEngine.Vector3(UnityEngine.Random.Range(-1f, 1f) * 7f, 0, 0);
                citizen.BOUNDTO_RANGE = 1f;
                citizen.BOUNDTO = pos;
                citizen.BASE_GROUP = 2;
                citizen.ABILITY1 = "Citizen";
                citizen.ABILITY2 = "MissionWanted";
                island.IslandCharacters.Add(citizen);

            }
        }





    }

    /// <summary>
    /// Adds amount chickens across the island. When levelByDifficulty is true, the level argument
    /// is ignored and replaced per chicken with the island's NPC level. The caller's level is used
    /// only when levelByDifficulty is false.
    /// </summary>
    private void GenerateChickens(IslandData island, int amount, bool levelByDifficulty = true, int level = 1)
    {

        for (int i = 0; i < amount; i++)
        {

            UnityEngine.Vector3 Lb = island.GetWalkablePosition(0.1f);
            UnityEngine.Vector3 Rb = island.GetWalkablePosition(0.9f);
            float z = -2 + (float)((Engine.instance.OurShipDATA.Crew.size) / 1000.00f);

            if (levelByDifficulty)
                level = island.GetNPCLevelByDifficulty();

            UnityEngine.Vector3 pos = new UnityEngine.Vector3(UnityEngine.Mathf.Lerp(Lb.x, Rb.x, UnityEngine.Random.Range(0f, 1f)), -4f, z);
            string s = string.Format("Chicken {0}", Engine.instance.LIBRARY.GenerateRandomSingleName());
            PirateData pd = new PirateData(PirateData.PirateTypes.Chicken, s, 2, island.Difficulty, level);
            // GROUP 17 is shared by chickens, cats, tortoises, parrots and rats. The other animals
            // and props in this file use 13, and the humanoid spawners leave GROUP as the
            // constructor sets it.
            pd.GROUP = 17;
            pd.ANIMAL = 2;
            pd.Position = pos;


            island.IslandCharacters.Add(pd);

        }

    }

    /// <summary>
    /// Cats spawn in a narrow band between the walkable positions for 0.85 and 0.97, rather than
    /// the broad 0.1 to 0.9 band most helpers use.
    /// </summary>
    private void GenerateCats(IslandData island, int amount, bool levelByDifficulty = true, int level = 1)
    {

        for (int i = 0; i < amount; i++)
        {

            UnityEngine.Vector3 Lb = island.GetWalkablePosition(0.85f);
            UnityEngine.Vector3 Rb = island.GetWalkablePosition(0.97f);
            float z = -2 + (float)((Engine.instance.OurShipDATA.Crew.size) / 1000.00f);

            if (levelByDifficulty)
                level = island.GetNPCLevelByDifficulty();

            UnityEngine.Vector3 pos = new UnityEngine.Vector3(UnityEngine.Mathf.Lerp(Lb.x, Rb.x, UnityEngine.Random.Range(0f, 1f)), -4f, z);
            string s = string.Format("Cat {0}", Engine.instance.LIBRARY.GenerateRandomSingleName());
            PirateData pd = new PirateData(PirateData.PirateTypes.Cat, s, 2, island.Difficulty, level);
            pd.GROUP = 17;
            pd.ANIMAL = 2;
            pd.Position = pos;


            island.IslandCharacters.Add(pd);

        }

    }

    /// <summary>
    /// Adds amount pandas across the broad 0.1 to 0.9 band, in group 13, using the same level rule
    /// as the other animal helpers.
    /// </summary>
    private void GeneratePandas(IslandData island, int amount, bool levelByDifficulty = true, int level = 1)
    {

        for (int i = 0; i < amount; i++)
        {

            UnityEngine.Vector3 Lb = island.GetWalkablePosition(0.1f);
            UnityEngine.Vector3 Rb = island.GetWalkablePosition(0.9f);
            float z = -2 + (float)((Engine.instance.OurShipDATA.Crew.size) / 1000.00f);

            if (levelByDifficulty)
                level = island.GetNPCLevelByDifficulty();

            UnityEngine.Vector3 pos = new UnityEngine.Vector3(UnityEngine.Mathf.Lerp(Lb.x, Rb.x, UnityEngine.Random.Range(0f, 1f)), -4f, z);
            string s = string.Format("Panda {0}", Engine.instance.LIBRARY.GenerateRandomSingleName());
            PirateData pd = new PirateData(PirateData.PirateTypes.Panda, s, 2, island.Difficulty, level);
            pd.GROUP = 13;
            pd.ANIMAL = 2;
            pd.Position = pos;


            island.IslandCharacters.Add(pd);

        }

    }

    /// <summary>
    /// Adds amount penguins with the same placement, group and level rules as pandas.
    /// </summary>
    private void GeneratePenguins(IslandData island, int amount, bool levelByDifficulty = true, int level = 1)
    {

        for (int i = 0; i < amount; i++)
        {

            UnityEngine.Vector3 Lb = island.GetWalkablePosition(0.1f);
            UnityEngine.Vector3 Rb = island.GetWalkablePosition(0.9f);
            float z = -2 + (float)((Engine.instance.OurShipDATA.Crew.size) / 1000.00f);

            if (levelByDifficulty)
                level = island.GetNPCLevelByDifficulty();

            UnityEngine.Vector3 pos = new UnityEngine.Vector3(UnityEngine.Mathf.Lerp(Lb.x, Rb.x, UnityEngine.Random.Range(0f, 1f)), -4f, z);
            string s = string.Format("Penguin {0}", Engine.instance.LIBRARY.GenerateRandomSingleName());
            PirateData pd = new PirateData(PirateData.PirateTypes.Penguin, s, 2, island.Difficulty, level);
            pd.GROUP = 13;
            pd.ANIMAL = 2;
            pd.Position = pos;


            island.IslandCharacters.Add(pd);

        }

    }

    /// <summary>
    /// Tortoises use the band between the walkable positions for 0.15 and 0.37, in group 17.
    /// </summary>
    private void GenerateTortoises(IslandData island, int amount, bool levelByDifficulty = true, int level = 1)
    {

        for (int i = 0; i < amount; i++)
        {

            UnityEngine.Vector3 Lb = island.GetWalkablePosition(0.15f);
            UnityEngine.Vector3 Rb = island.GetWalkablePosition(0.37f);
            float z = -2 + (float)((Engine.instance.OurShipDATA.Crew.size) / 1000.00f);

            if (levelByDifficulty)
                level = island.GetNPCLevelByDifficulty();

            UnityEngine.Vector3 pos = new UnityEngine.Vector3(UnityEngine.Mathf.Lerp(Lb.x, Rb.x, UnityEngine.Random.Range(0f, 1f)), -4f, z);
            string s = string.Format("Tortoise {0}", Engine.instance.LIBRARY.GenerateRandomSingleName());
            PirateData pd = new PirateData(PirateData.PirateTypes.Tortoise, s, 2, island.Difficulty, level);
            pd.GROUP = 17;
            pd.ANIMAL = 2;
            pd.Position = pos;


            island.IslandCharacters.Add(pd);

        }

    }

    /// <summary>
    /// Oysters use the band between 0.85 and 0.99, in group 13.
    /// </summary>
    private void GenerateOysters(IslandData island, int amount, bool levelByDifficulty = true, int level = 1)
    {

        for (int i = 0; i < amount; i++)
        {

            UnityEngine.Vector3 Lb = island.GetWalkablePosition(0.85f);
            UnityEngine.Vector3 Rb = island.GetWalkablePosition(0.99f);
            float z = -2 + (float)((Engine.instance.OurShipDATA.Crew.size) / 1000.00f);

            if (levelByDifficulty)
                level = island.GetNPCLevelByDifficulty();

            UnityEngine.Vector3 pos = new UnityEngine.Vector3(UnityEngine.Mathf.Lerp(Lb.x, Rb.x, UnityEngine.Random.Range(0f, 1f)), -4f, z);
            string s = string.Format("Oyster {0}", Engine.instance.LIBRARY.GenerateRandomSingleName());
            PirateData pd = new PirateData(PirateData.PirateTypes.Oyster, s, 2, island.Difficulty, level);
            pd.GROUP = 13;
            pd.ANIMAL = 2;
            pd.Position = pos;


            island.IslandCharacters.Add(pd);

        }

    }

    /// <summary>
    /// Adds amount crabs across the broad band, in group 13.
    /// </summary>
    private void GenerateCrabs(IslandData island, int amount, bool levelByDifficulty = true, int level = 1)
    {

        for (int i = 0; i < amount; i++)
        {
            UnityEngine.Vector3 Lb = island.GetWalkablePosition(0.1f);
            UnityEngine.Vector3 Rb = island.GetWalkablePosition(0.9f);
            float z = -2 + (float)((Engine.instance.OurShipDATA.Crew.size) / 1000.00f);

            if (levelByDifficulty)
                level = island.GetNPCLevelByDifficulty();

            UnityEngine.Vector3 pos = new UnityEngine.Vector3(UnityEngine.Mathf.Lerp(Lb.x, Rb.x, UnityEngine.Random.Range(0f, 1f)), -4f, z);
            string s = string.Format("Crab {0}", Engine.instance.LIBRARY.GenerateRandomSingleName());
            PirateData pd = new PirateData(PirateData.PirateTypes.Crab, s, 2, island.Difficulty, level);
            pd.GROUP = 13;
            pd.ANIMAL = 2;
            pd.Position = pos;


            island.IslandCharacters.Add(pd);

        }

    }

    /// <summary>
    /// Adds amount spiky bushes in the 0.15 to 0.35 band. They are named by index ("Spiky Bush 1",
    /// ...) rather than with a random name, and are built without a level.
    /// </summary>
    private void GenerateSpikyBushes(IslandData island, int amount)
    {

        for (int i = 0; i < amount; i++)
        {

            UnityEngine.Vector3 Lb = island.GetWalkablePosition(0.15f);
            UnityEngine.Vector3 Rb = island.GetWalkablePosition(0.35f);
            float z = -2 + (float)((Engine.instance.OurShipDATA.Crew.size) / 1000.00f);

            UnityEngine.Vector3 pos = new UnityEngine.Vector3(UnityEngine.Mathf.Lerp(Lb.x, Rb.x, UnityEngine.Random.Range(0f, 1f)), -4f, z);
            string s = string.Format("Spiky Bush {0}", (i + 1));
            PirateData pd = new PirateData(PirateData.PirateTypes.SpikyBush, s, 2, island.Difficulty);
            pd.GROUP = 13;
            pd.ANIMAL = 2;
            pd.Position = pos;


            island.IslandCharacters.Add(pd);

        }

    }

    /// <summary>
    /// Adds amount hobos in the 0.2 to 0.8 band, named by index. On a HoboIsland each one is
    /// renamed as a castaway with a random name.
    /// </summary>
    private void GenerateHobos(IslandData island, int amount, bool levelByDifficulty = true, int level = 1)
    {

        for (int i = 0; i < amount; i++)
        {
            UnityEngine.Vector3 Lb = island.GetWalkablePosition(0.2f);
            UnityEngine.Vector3 Rb = island.GetWalkablePosition(0.8f);
            float z = -2 + (float)((Engine.instance.OurShipDATA.Crew.size) / 1000.00f);

            if (levelByDifficulty)
                level = island.GetNPCLevelByDifficulty();

            UnityEngine.Vector3 pos = new UnityEngine.Vector3(UnityEngine.Mathf.Lerp(Lb.x, Rb.x, UnityEngine.Random.Range(0f, 1f)), -4f, z);
            string s = string.Format("Hobo {0}", (i + 1));

            if (island.IslandType == IslandData.IslandTypes.HoboIsland)
                s = string.Format("Castaway {0}", Engine.instance.LIBRARY.GenerateRandomSingleName());

            PirateData pd = new PirateData(PirateData.PirateTypes.Hobo, s, 2, island.Difficulty,level);
            pd.GROUP = 13;
            pd.ANIMAL = 2;
            pd.Position = pos;


            island.IslandCharacters.Add(pd);
        }

    }

    /// <summary>
    /// Adds amount berry bushes in the 0.1 to 0.25 band. One coin flip picks raspberry or blueberry
    /// for the whole batch, so a single call never mixes the two kinds.
    /// </summary>
    private void GenerateBerryBushes(IslandData island, int amount)
    {
        PirateData.PirateTypes bushType = PirateData.PirateTypes.RaspberryBush;
        if (Engine.instance.CoinFlip())
            bushType = PirateData.PirateTypes.BlueberryBush;

        for (int i = 0; i < amount; i++)
        {

            UnityEngine.Vector3 Lb = island.GetWalkablePosition(0.1f);
            UnityEngine.Vector3 Rb = island.GetWalkablePosition(0.25f);
            float z = -2 + (float)((Engine.instance.OurShipDATA.Crew.size) / 1000.00f);

            UnityEngine.Vector3 pos = new UnityEngine.Vector3(UnityEngine.Mathf.Lerp(Lb.x, Rb.x, UnityEngine.Random.Range(0f, 1f)), -4f, z);
            // The label follows the chosen type and is numbered from 1, for example "Blueberry
            // Bush 2".
            string s = string.Format("{0} {1}", bushType == PirateData.PirateTypes.RaspberryBush ? "Raspberry Bush" : "Blueberry Bush", (i + 1));
            PirateData pd = new PirateData(bushType, s, 2, island.Difficulty);
            pd.GROUP = 13;
            pd.ANIMAL = 2;
            pd.Position = pos;


            island.IslandCharacters.Add(pd);

        }

    }

    /// <summary>
    /// Adds amount kegs in the central 0.3 to 0.7 band, using the ExplosiveCrate type and
    /// index-based names.
    /// </summary>
    private void GenerateExplosiveKegs(IslandData island, int amount)
    {

        for (int i = 0; i < amount; i++)
        {

            UnityEngine.Vector3 Lb = island.GetWalkablePosition(0.3f);
            UnityEngine.Vector3 Rb = island.GetWalkablePosition(0.7f);
            float z = -2 + (float)((Engine.instance.OurShipDATA.Crew.size) / 1000.00f);

            UnityEngine.Vector3 pos = new UnityEngine.Vector3(UnityEngine.Mathf.Lerp(Lb.x, Rb.x, UnityEngine.Random.Range(0f, 1f)), -4f, z);
            string s = string.Format("Explosive Keg {0}", (i + 1));
            PirateData pd = new PirateData(PirateData.PirateTypes.ExplosiveCrate, s, 2, island.Difficulty);
            pd.GROUP = 13;
            pd.ANIMAL = 2;
            pd.Position = pos;


            island.IslandCharacters.Add(pd);

        }

    }

    /// <summary>
    /// Adds amount parrots across the broad band, in group 17, with the usual level rule.
    /// </summary>
    private void GenerateParrots(IslandData island, int amount, bool levelByDifficulty = true, int level = 1)
    {

        for (int i = 0; i < amount; i++)
        {

            UnityEngine.Vector3 Lb = island.GetWalkablePosition(0.1f);
            UnityEngine.Vector3 Rb = island.GetWalkablePosition(0.9f);
            float z = -2 + (float)((Engine.instance.OurShipDATA.Crew.size) / 1000.00f);

            if (levelByDifficulty)
                level = island.GetNPCLevelByDifficulty();

            UnityEngine.Vector3 pos = new UnityEngine.Vector3(UnityEngine.Mathf.Lerp(Lb.x, Rb.x, UnityEngine.Random.Range(0f, 1f)), -4f, z);
            string s = string.Format("Parrot {0}", Engine.instance.LIBRARY.GenerateRandomSingleName());
            PirateData pd = new PirateData(PirateData.PirateTypes.Parrot, s, 2, island.Difficulty, level);
            pd.GROUP = 17;
            pd.ANIMAL = 2;
            pd.Position = pos;


            island.IslandCharacters.Add(pd);

        }

    }

    /// <summary>
    /// Adds amount rats in the 0.2 to 0.8 band, in group 17.
    /// </summary>
    private void GenerateRats(IslandData island, int amount, bool levelByDifficulty = true, int level = 1)
    {

        for (int i = 0; i < amount; i++)
        {

            UnityEngine.Vector3 Lb = island.GetWalkablePosition(0.2f);
            UnityEngine.Vector3 Rb = island.GetWalkablePosition(0.8f);
            float z = -2 + (float)((Engine.instance.OurShipDATA.Crew.size) / 1000.00f);

            if (levelByDifficulty)
                level = island.GetNPCLevelByDifficulty();

            UnityEngine.Vector3 pos = new UnityEngine.Vector3(UnityEngine.Mathf.Lerp(Lb.x, Rb.x, UnityEngine.Random.Range(0f, 1f)), -4f, z);
            string s = string.Format("Rat {0}", Engine.instance.LIBRARY.GenerateRandomSingleName());
            PirateData pd = new PirateData(PirateData.PirateTypes.Rat, s, 2, island.Difficulty, level);
            pd.GROUP = 17;
            pd.ANIMAL = 2;
            pd.Position = pos;


            island.IslandCharacters.Add(pd);

        }

    }

    /// <summary>
    /// Adds amount humanoid wild pirates in the 0.2 to 0.8 band. The island type picks the name
    /// prefix and PirateData type, and GROUP and ANIMAL are not set here.
    /// </summary>
    private void GenerateWildPirates(IslandData island, int amount, bool levelByDifficulty = true, int level = 1)
    {

        for (int i = 0; i < amount; i++)
        {

            UnityEngine.Vector3 Lb = island.GetWalkablePosition(0.2f);
            UnityEngine.Vector3 Rb = island.GetWalkablePosition(0.8f);
            float z = -2 + (float)((Engine.instance.OurShipDATA.Crew.size) / 1000.00f);

            if (levelByDifficulty)
                level = island.GetNPCLevelByDifficulty();

            UnityEngine.Vector3 pos = new UnityEngine.Vector3(UnityEngine.Mathf.Lerp(Lb.x, Rb.x, UnityEngine.Random.Range(0f, 1f)), -4f, z);
            string s = string.Format("Wild Pirate {0}", Engine.instance.LIBRARY.GenerateRandomSingleName());
            // This default male pirate is kept only when none of the island-type checks below
            // match; a match builds a new record that replaces it.
            PirateData pd = new PirateData(PirateData.PirateTypes.PirateMale, s, 2, island.Difficulty, level);

            if (island.IslandType == IslandData.IslandTypes.OrientalIsland)
            {
                s = string.Format("Sunland {0}", Engine.instance.LIBRARY.GenerateRandomSingleName());
                pd = new PirateData(PirateData.PirateTypes.Chinese, s, 2, island.Difficulty, level);
            }

            if (island.IslandType == IslandData.IslandTypes.VikingIsland)
            {
                s = string.Format("Viking {0}", Engine.instance.LIBRARY.GenerateRandomSingleName());
                pd = new PirateData(PirateData.PirateTypes.Viking, s, 2, island.Difficulty, level);
            }

            if (island.IslandType == IslandData.IslandTypes.ThickJungleIsland)
            {
                s = string.Format("Imperial {0}", Engine.instance.LIBRARY.GenerateRandomSingleName());
                pd = new PirateData(PirateData.PirateTypes.Imperial, s, 2, island.Difficulty, level);
            }

            // VolcanoIsland pairs the "Colonial" prefix with the Chinese type, so name and type
            // differ for this case.
            if (island.IslandType == IslandData.IslandTypes.VolcanoIsland)
            {
                s = string.Format("Colonial {0}", Engine.instance.LIBRARY.GenerateRandomSingleName());
                pd = new PirateData(PirateData.PirateTypes.Chinese, s, 2, island.Difficulty, level);
            }

            // The position is set on whichever record survived the type checks, after all
            // replacements, so it is never lost.
            pd.Position = pos;


            island.IslandCharacters.Add(pd);

        }

    }

    /// <summary>
    /// Adds amount dogs in the 0.2 to 0.8 band, in group 13.
    /// </summary>
    private void GenerateDogs(IslandData island, int amount, bool levelByDifficulty = true, int level = 1)
    {

        for (int i = 0; i < amount; i++)
        {

            UnityEngine.Vector3 Lb = island.GetWalkablePosition(0.2f);
            UnityEngine.Vector3 Rb = island.GetWalkablePosition(0.8f);
            float z = -2 + (float)((Engine.instance.OurShipDATA.Crew.size) / 1000.00f);

            if (levelByDifficulty)
                level = island.GetNPCLevelByDifficulty();

            UnityEngine.Vector3 pos = new UnityEngine.Vector3(UnityEngine.Mathf.Lerp(Lb.x, Rb.x, UnityEngine.Random.Range(0f, 1f)), -4f, z);
            string s = string.Format("Dog {0}", Engine.instance.LIBRARY.GenerateRandomSingleName());
            PirateData pd = new PirateData(PirateData.PirateTypes.Dog, s, 2, island.Difficulty, level);
            pd.GROUP = 13;
            pd.ANIMAL = 2;
            pd.Position = pos;


            island.IslandCharacters.Add(pd);

        }

    }

    /// <summary>
    /// Adds amount monkeys in the 0.2 to 0.8 band, in group 13. The caller passes a 2 to 6 count
    /// rather than a difficulty-based one.
    /// </summary>
    private void GenerateWildMonkeys(IslandData island, int amount, bool levelByDifficulty = true, int level = 1)
    {

        for (int i = 0; i < amount; i++)
        {

            UnityEngine.Vector3 Lb = island.GetWalkablePosition(0.2f);
            UnityEngine.Vector3 Rb = island.GetWalkablePosition(0.8f);
            float z = -2 + (float)((Engine.instance.OurShipDATA.Crew.size) / 1000.00f);

            if (levelByDifficulty)
                level = island.GetNPCLevelByDifficulty();

            UnityEngine.Vector3 pos = new UnityEngine.Vector3(UnityEngine.Mathf.Lerp(Lb.x, Rb.x, UnityEngine.Random.Range(0f, 1f)), -4f, z);
            string s = string.Format("Monkey {0}", Engine.instance.LIBRARY.GenerateRandomSingleName());
            PirateData pd = new PirateData(PirateData.PirateTypes.Monkey, s, 2, island.Difficulty, level);
            pd.GROUP = 13;
            pd.ANIMAL = 2;
            pd.Position = pos;


            island.IslandCharacters.Add(pd);

        }

    }

    /// <summary>
    /// Adds amount boars in the 0.2 to 0.8 band, in group 13.
    /// </summary>
    private void GenerateWildBoars(IslandData island, int amount, bool levelByDifficulty = true, int level = 1)
    {

        for (int i = 0; i < amount; i++)
        {

            UnityEngine.Vector3 Lb = island.GetWalkablePosition(0.2f);
            UnityEngine.Vector3 Rb = island.GetWalkablePosition(0.8f);
            float z = -2 + (float)((Engine.instance.OurShipDATA.Crew.size) / 1000.00f);

            if (levelByDifficulty)
                level = island.GetNPCLevelByDifficulty();

            UnityEngine.Vector3 pos = new UnityEngine.Vector3(UnityEngine.Mathf.Lerp(Lb.x, Rb.x, UnityEngine.Random.Range(0f, 1f)), -4f, z);
            string s = string.Format("Boar {0}", Engine.instance.LIBRARY.GenerateRandomSingleName());
            PirateData pd = new PirateData(PirateData.PirateTypes.Boar, s, 2, island.Difficulty, level);
            pd.GROUP = 13;
            pd.ANIMAL = 2;
            pd.Position = pos;


            island.IslandCharacters.Add(pd);

        }

    }

    /// <summary>
    /// Adds amount spiders packed into the central 0.4 to 0.6 band. Each spider independently
    /// becomes a big or a regular spider.
    /// </summary>
    private void GenerateSpiders(IslandData island, int amount, bool levelByDifficulty = true, int level = 1)
    {

        for (int i = 0; i < amount; i++)
        {

            UnityEngine.Vector3 Lb = island.GetWalkablePosition(.4f);
            UnityEngine.Vector3 Rb = island.GetWalkablePosition(0.6f);
            float z = -2 + (float)((Engine.instance.OurShipDATA.Crew.size) / 1000.00f);

            if (levelByDifficulty)
                level = island.GetNPCLevelByDifficulty();

            // Roughly a third of spiders are big. With 10 spiders at difficulty 4, about three are
            // expected to be big, but any mix from 0 to 10 can occur.
            if (Engine.instance.CoinFlip(0.33f))
            {
                UnityEngine.Vector3 pos = new UnityEngine.Vector3(UnityEngine.Mathf.Lerp(Lb.x, Rb.x, UnityEngine.Random.Range(0f, 1f)), -4f, z);
                string s = string.Format("Big Spider {0}", Engine.instance.LIBRARY.GenerateRandomSingleName());
                PirateData pd = new PirateData(PirateData.PirateTypes.BigSpider, s, 2, island.Difficulty, level);
                pd.GROUP = 13;
                pd.ANIMAL = 2;
                pd.Position = pos;


                island.IslandCharacters.Add(pd);
            }
            else
            {
                UnityEngine.Vector3 pos = new UnityEngine.Vector3(UnityEngine.Mathf.Lerp(Lb.x, Rb.x, UnityEngine.Random.Range(0f, 1f)), -4f, z);
                string s = string.Format("Spider {0}", Engine.instance.LIBRARY.GenerateRandomSingleName());
                PirateData pd = new PirateData(PirateData.PirateTypes.Spider, s, 2, island.Difficulty, level);
                pd.GROUP = 13;
                pd.ANIMAL = 2;
                pd.Position = pos;


                island.IslandCharacters.Add(pd);
            }

        }

    }

    /// <summary>
    /// Adds amount tribals across the broad band. GROUP and ANIMAL are left as the constructor sets
    /// them, like skeletons and wild pirates.
    /// </summary>
    private void GenerateTribals(IslandData island, int amount, bool levelByDifficulty = true, int level = 1)
    {

        for (int i = 0; i < amount; i++)
        {

            UnityEngine.Vector3 Lb = island.GetWalkablePosition(0.1f);
            UnityEngine.Vector3 Rb = island.GetWalkablePosition(0.9f);
            float z = -2 + (float)((Engine.instance.OurShipDATA.Crew.size) / 1000.00f);

            if (levelByDifficulty)
                level = island.GetNPCLevelByDifficulty();

            UnityEngine.Vector3 pos = new UnityEngine.Vector3(UnityEngine.Mathf.Lerp(Lb.x, Rb.x, UnityEngine.Random.Range(0f, 1f)), -4f, z);
            string s = string.Format("Tribal {0}", Engine.instance.LIBRARY.GenerateRandomSingleName());
            PirateData pd = new PirateData(PirateData.PirateTypes.Tribal, s, 2, island.Difficulty, level);
            pd.Position = pos;


            island.IslandCharacters.Add(pd);

        }

    }

    /// <summary>
    /// Adds amount Klamath tribe members across the broad 0.1 to 0.9 band, with the same level rule
    /// and no GROUP or ANIMAL override.
    /// </summary>
    private void GenerateKlamath(IslandData island, int amount, bool levelByDifficulty = true, int level = 1)
    {

        for (int i = 0; i < amount; i++)
        {

            UnityEngine.Vector3 Lb = island.GetWalkablePosition(0.1f);
            UnityEngine.Vector3 Rb = island.GetWalkablePosition(0.9f);
            float z = -2 + (float)((Engine.instance.OurShipDATA.Crew.size) / 1000.00f);

            if (levelByDifficulty)
                level = island.GetNPCLevelByDifficulty();

            UnityEngine.Vector3 pos = new UnityEngine.Vector3(UnityEngine.Mathf.Lerp(Lb.x, Rb.x, UnityEngine.Random.Range(0f, 1f)), -4f, z);
            string s = string.Format("Klamath Tribe {0}", Engine.instance.LIBRARY.GenerateRandomSingleName());
            PirateData pd = new PirateData(PirateData.PirateTypes.Klamath, s, 2, island.Difficulty, level);
            pd.Position = pos;


            island.IslandCharacters.Add(pd);

        }

    }

}
