/*
 * Spawns groups of island creatures and characters as crew entries of OurShipDATA, and builds the
 * stock strings for island shops. Each Spawn method takes x positions between two IslandCenter
 * points and creates each spawn through AddCrew. It then appends that spawn's STATE blueprint,
 * closed by "?", to field 3 of the island row at this.index. Several spawn counts scale with
 * OurShipDATA.allies and the average level, but a numeric field 7 in the island row read through
 * instance replaces them. The Generate...ShopData methods filter Equips progression lists by
 * GetCombinedLevels and return a header followed by "<"-terminated IDs.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public partial class IslandGenerator : MonoBehaviour {

    /// <summary>
    /// Spawns one or two rats between 20% and 80% of the island span.
    /// </summary>
    internal void SpawnRats() {
        string str = string.Empty;
        Pirate pirate;
        UnityEngine.Vector3 vector3 = UnityEngine.Vector3.zero;
        UnityEngine.Vector3 vector31 = UnityEngine.Vector3.zero;
        // Only the x of each IslandCenter point is used below, as the two ends of the range each
        // spawn's x is lerped across.
        vector3 = Engine.instance.OurShipDATA.IslandCenter(0.2f);
        vector31 = Engine.instance.OurShipDATA.IslandCenter(0.8f);
        // The bound Random.Range(1, 3) is drawn again on every pass and yields 1 or 2, because the
        // integer max is exclusive. Pass 0 always runs, and pass 1 runs only when its fresh draw
        // is 2, so no third rat can spawn.
        for (int i = 0; i < UnityEngine.Random.Range(1, 3); i++) {
            // Depth comes from the crew count, read fresh on each pass; for example, a Crew.size
            // of 30 gives -2 + 0.03 = -1.97.
            float spawnY = -2f + (Engine.instance.OurShipDATA.Crew.size / 1000f);
            // The y is fixed at -4 for every spawn, and only x is random.
            UnityEngine.Vector3 v3 = new UnityEngine.Vector3(Mathf.Lerp(vector3.x, vector31.x, UnityEngine.Random.Range(0f, 1f)), -4f, spawnY);
            // The second AddCrew argument differs per creature kind (25 here, 19 for hobos, 11 for
            // crates), while the third argument 2 and the final true are the same in every spawn
            // method here.
            pirate = Engine.instance.OurShipDATA.AddCrew("Rat " + Engine.instance.LIBRARY.GenerateRandomSingleName(), 25, 2, v3, true);
            // Group 17 is used only for rats in this class, and the other grouped spawns use 13.
            pirate.STATS.GROUP = 17;
            pirate.SetGroup(17);
            // With useGravity off, the spawned rigidbody is not pulled down from its y of -4.
            pirate.prefab.rigidbody.useGravity = false;
            pirate.STATS.ANIMAL = 2;
            // Each blueprint is built with "&" passed to GeneratePirateBlueprint and is closed by
            // "?", so the accumulated string is a "?"-terminated list.
            str = str + STATE.instance.GeneratePirateBlueprint(pirate, "&") + "?";
        }
        // New entries are appended after whatever field 3 already holds, so several Spawn calls
        // for one island add up.
        this.RawIslandData[this.index][3] = this.RawIslandData[this.index][3] + str;
    }

    /// <summary>
    /// Hobos are named by loop index (Hobo 0, Hobo 1, ...) rather than by a random name.
    /// </summary>
    internal void SpawnHobo() {
        string str = string.Empty;
        Pirate pirate;
        UnityEngine.Vector3 vector3 = UnityEngine.Vector3.zero;
        UnityEngine.Vector3 vector31 = UnityEngine.Vector3.zero;
        vector3 = Engine.instance.OurShipDATA.IslandCenter(0.2f);
        vector31 = Engine.instance.OurShipDATA.IslandCenter(0.8f);
        // The bound is redrawn on each pass from 4 to 7, so passes 0 to 3 always run and each
        // later pass i needs a fresh draw above i. That gives four to seven hobos.
        for (int i = 0; i < UnityEngine.Random.Range(4, 8); i++) {
            float spawnY = -2f + (Engine.instance.OurShipDATA.Crew.size / 1000f);
            UnityEngine.Vector3 v3 = new UnityEngine.Vector3(Mathf.Lerp(vector3.x, vector31.x, UnityEngine.Random.Range(0f, 1f)), -4f, spawnY);
            pirate = Engine.instance.OurShipDATA.AddCrew("Hobo " + i, 19, 2, v3, true);
            pirate.STATS.GROUP = 13;
            pirate.SetGroup(13);
            pirate.prefab.rigidbody.useGravity = false;
            pirate.STATS.ANIMAL = 2;
            str = str + STATE.instance.GeneratePirateBlueprint(pirate, "&") + "?";
        }
        this.RawIslandData[this.index][3] = this.RawIslandData[this.index][3] + str;
    }

    internal void SpawnCrates() {
        string str = string.Empty;
        Pirate pirate;
        UnityEngine.Vector3 vector3 = UnityEngine.Vector3.zero;
        UnityEngine.Vector3 vector31 = UnityEngine.Vector3.zero;
        // Crates use a narrower span, from 75% to 89% of the island.
        vector3 = Engine.instance.OurShipDATA.IslandCenter(0.75f);
        vector31 = Engine.instance.OurShipDATA.IslandCenter(0.89f);
        // The bound is redrawn from 2 to 4, so two crates always spawn. A third spawns when pass 2
        // draws 3 or 4, and a fourth when pass 3 draws 4.
        for (int i = 0; i < UnityEngine.Random.Range(2, 5); i++) {
            float spawnY = -2f + (Engine.instance.OurShipDATA.Crew.size / 1000f);
            UnityEngine.Vector3 v3 = new UnityEngine.Vector3(Mathf.Lerp(vector3.x, vector31.x, UnityEngine.Random.Range(0f, 1f)), -4f, spawnY);
            pirate = Engine.instance.OurShipDATA.AddCrew("Crate", 11, 2, v3, true);
            pirate.STATS.GROUP = 13;
            pirate.SetGroup(13);
            pirate.prefab.rigidbody.useGravity = false;
            pirate.STATS.ANIMAL = 2;
            str = str + STATE.instance.GeneratePirateBlueprint(pirate, "&") + "?";
        }
        this.RawIslandData[this.index][3] = this.RawIslandData[this.index][3] + str;
    }

    internal void SpawnWildBoars() {
        string str = string.Empty;
        Pirate pirate;
        UnityEngine.Vector3 vector3 = Engine.instance.OurShipDATA.IslandCenter(0.4f);
        UnityEngine.Vector3 vector31 = Engine.instance.OurShipDATA.IslandCenter(0.6f);
        // The default boar count equals allies, with no random term.
        int boars = Engine.instance.OurShipDATA.allies;
        // Any value other than "empty" in field 7 overrides the default, and it must parse as an
        // integer or int.Parse throws. Here 1 + (n - 1) * 1 is just n, so a field 7 of 3 spawns
        // three boars.
        if (instance.RawIslandData[instance.index][7] != "empty") {
            boars = 1 + (((int.Parse(instance.RawIslandData[instance.index][7])) - 1) * 1);
        }
        for (int i = 0; i < boars; i++) {
            float spawnY = -2f + (Engine.instance.OurShipDATA.Crew.size / 1000f);
            UnityEngine.Vector3 v3 = new UnityEngine.Vector3(Mathf.Lerp(vector3.x, vector31.x, UnityEngine.Random.Range(0f, 1f)), -4f, spawnY);
            pirate = Engine.instance.OurShipDATA.AddCrew("Wild Boar", 8, 2, v3, true);
            pirate.STATS.GROUP = 13;
            pirate.SetGroup(13);
            pirate.prefab.rigidbody.useGravity = false;
            pirate.STATS.ANIMAL = 2;
            // EQUIP2 is set to -1 after AddCrew, replacing whatever AddCrew left there.
            pirate.STATS.EQUIP2 = -1;
            str = str + STATE.instance.GeneratePirateBlueprint(pirate, "&") + "?";
        }
        this.RawIslandData[this.index][3] = this.RawIslandData[this.index][3] + str;
    }

    internal void SpawnWildMonkeys() {
        string str = string.Empty;
        Pirate pirate;
        UnityEngine.Vector3 vector3 = Engine.instance.OurShipDATA.IslandCenter(0.4f);
        UnityEngine.Vector3 vector31 = Engine.instance.OurShipDATA.IslandCenter(0.6f);
        // The bound is redrawn from 2 to 6, giving at least two monkeys and at most six.
        for (int i = 0; i < UnityEngine.Random.Range(2, 7); i++) {
            float spawnY = -2f + (Engine.instance.OurShipDATA.Crew.size / 1000f);
            UnityEngine.Vector3 v3 = new UnityEngine.Vector3(Mathf.Lerp(vector3.x, vector31.x, UnityEngine.Random.Range(0f, 1f)), -4f, spawnY);
            pirate = Engine.instance.OurShipDATA.AddCrew("Monkey " + Engine.instance.LIBRARY.GenerateRandomSingleName(), 20, 2, v3, true);
            // Each monkey gets a weapon from GenerateWeapon in EQUIP2, and SwitchToPistol is
            // called only after that assignment.
            pirate.STATS.EQUIP2 = Engine.instance.Equips.GenerateWeapon(false, 0, 20, 11);
            Engine.instance.OurShipDATA.SwitchToPistol(pirate);
            pirate.STATS.GROUP = 13;
            pirate.SetGroup(13);
            pirate.prefab.rigidbody.useGravity = false;
            pirate.STATS.ANIMAL = 2;
            str = str + STATE.instance.GeneratePirateBlueprint(pirate, "&") + "?";
        }
        this.RawIslandData[this.index][3] = this.RawIslandData[this.index][3] + str;
    }

    internal void SpawnSpiders() {
        string str = string.Empty;
        Pirate pirate;
        UnityEngine.Vector3 vector3 = Engine.instance.OurShipDATA.IslandCenter(0.4f);
        UnityEngine.Vector3 vector31 = Engine.instance.OurShipDATA.IslandCenter(0.6f);
        // Range(-1, 1) yields -1 or 0, so the base is allies or one fewer. A count of zero or less
        // skips the loop and appends nothing.
        int spiders = Engine.instance.OurShipDATA.allies + UnityEngine.Random.Range(-1, 1);
        // Above an average level of 10, zero to three extra spiders are added.
        if (Engine.instance.OurShipDATA.SIM_LOGIC.OurAvgLevels() > 10) {
            spiders = spiders + UnityEngine.Random.Range(0, 4);
        }
        // A field 7 override discards the random count and uses 1 + (n - 1) * 3, so n = 3 gives 7
        // spiders and n = 1 gives 1.
        if (instance.RawIslandData[instance.index][7] != "empty") {
            spiders = 1 + (((int.Parse(instance.RawIslandData[instance.index][7])) - 1) * 3);
        }
        for (int i = 0; i < spiders; i++) {
            float spawnY = -2f + (Engine.instance.OurShipDATA.Crew.size / 1000f);
            UnityEngine.Vector3 v3 = new UnityEngine.Vector3(Mathf.Lerp(vector3.x, vector31.x, UnityEngine.Random.Range(0f, 1f)), -4f, spawnY);
            // Range(1, 4) yields 1, 2 or 3, so about one spider in three is the big kind (type 7)
            // and the rest are type 6.
            if (UnityEngine.Random.Range(1, 4) == 1) {
                pirate = Engine.instance.OurShipDATA.AddCrew("Big Spider " + Engine.instance.LIBRARY.GenerateRandomSingleName(), 7, 2, v3, true);
                pirate.STATS.GROUP = 13;
                pirate.SetGroup(13);
                pirate.STATS.EQUIP2 = -1;
                pirate.prefab.rigidbody.useGravity = false;
                pirate.STATS.ANIMAL = 2;
            }
            else {
                pirate = Engine.instance.OurShipDATA.AddCrew("Spider " + Engine.instance.LIBRARY.GenerateRandomSingleName(), 6, 2, v3, true);
                pirate.STATS.GROUP = 13;
                pirate.SetGroup(13);
                pirate.STATS.EQUIP2 = -1;
                pirate.prefab.rigidbody.useGravity = false;
                pirate.STATS.ANIMAL = 2;
            }
            str = str + STATE.instance.GeneratePirateBlueprint(pirate, "&") + "?";
        }
        this.RawIslandData[this.index][3] = this.RawIslandData[this.index][3] + str;
    }

    /// <summary>
    /// Skeletons get no group, gravity or ANIMAL settings, unlike the animal spawns above.
    /// </summary>
    internal void SpawnSkeletons() {
        string str = string.Empty;
        Pirate pirate;
        UnityEngine.Vector3 vector3 = Engine.instance.OurShipDATA.IslandCenter(0.1f);
        UnityEngine.Vector3 vector31 = Engine.instance.OurShipDATA.IslandCenter(0.9f);
        // The bound allies + Range(-1, 4) is redrawn on each pass. With allies = 2, each pass
        // draws a bound from 1 to 5, and the loop ends at the first pass i whose draw is not above
        // i.
        for (int i = 0; i < Engine.instance.OurShipDATA.allies + UnityEngine.Random.Range(-1, 4); i++) {
            float spawnY = -2f + (Engine.instance.OurShipDATA.Crew.size / 1000f);
            UnityEngine.Vector3 v3 = new UnityEngine.Vector3(Mathf.Lerp(vector3.x, vector31.x, UnityEngine.Random.Range(0f, 1f)), -4f, spawnY);
            pirate = Engine.instance.OurShipDATA.AddCrew("Skeleton " + Engine.instance.LIBRARY.GenerateRandomSingleName(), 4, 2, v3, true);
            str = str + STATE.instance.GeneratePirateBlueprint(pirate, "&") + "?";
        }
        this.RawIslandData[this.index][3] = this.RawIslandData[this.index][3] + str;
    }

    internal void SpawnChinese() {
        string str = string.Empty;
        Pirate pirate;
        UnityEngine.Vector3 vector3 = Engine.instance.OurShipDATA.IslandCenter(0.1f);
        UnityEngine.Vector3 vector31 = Engine.instance.OurShipDATA.IslandCenter(0.9f);
        // Range(-2, 4) gives -2 to 3, so with allies = 3 the base count is 1 to 6.
        int chinese = Engine.instance.OurShipDATA.allies + UnityEngine.Random.Range(-2, 4);
        if (Engine.instance.OurShipDATA.SIM_LOGIC.OurAvgLevels() > 10) {
            chinese = chinese + UnityEngine.Random.Range(0, 6);
        }
        // With field 7 set, the count becomes 1 + (n - 1) * 2, so n = 3 gives 5 no matter the
        // allies or levels.
        if (instance.RawIslandData[instance.index][7] != "empty") {
            chinese = 1 + (((int.Parse(instance.RawIslandData[instance.index][7])) - 1) * 2);
        }
        for (int i = 0; i < chinese; i++) {
            float spawnY = -2f + (Engine.instance.OurShipDATA.Crew.size / 1000f);
            UnityEngine.Vector3 v3 = new UnityEngine.Vector3(Mathf.Lerp(vector3.x, vector31.x, UnityEngine.Random.Range(0f, 1f)), -4f, spawnY);
            pirate = Engine.instance.OurShipDATA.AddCrew("Chinese " + Engine.instance.LIBRARY.GenerateRandomSingleName(), 22, 2, v3, true);
            str = str + STATE.instance.GeneratePirateBlueprint(pirate, "&") + "?";
        }
        this.RawIslandData[this.index][3] = this.RawIslandData[this.index][3] + str;
    }

    internal void SpawnVikings() {
        string str = string.Empty;
        Pirate pirate;
        UnityEngine.Vector3 vector3 = Engine.instance.OurShipDATA.IslandCenter(0.1f);
        UnityEngine.Vector3 vector31 = Engine.instance.OurShipDATA.IslandCenter(0.9f);
        // Range(-2, 2) yields -2 to 1, so the base is from allies - 2 to allies + 1, and the
        // override uses the same doubling as SpawnChinese.
        int vikings = Engine.instance.OurShipDATA.allies + UnityEngine.Random.Range(-2, 2);
        if (Engine.instance.OurShipDATA.SIM_LOGIC.OurAvgLevels() > 10) {
            vikings = vikings + UnityEngine.Random.Range(0, 4);
        }
        if (instance.RawIslandData[instance.index][7] != "empty") {
            vikings = 1 + (((int.Parse(instance.RawIslandData[instance.index][7])) - 1) * 2);
        }
        for (int i = 0; i < vikings; i++) {
            float spawnY = -2f + (Engine.instance.OurShipDATA.Crew.size / 1000f);
            UnityEngine.Vector3 v3 = new UnityEngine.Vector3(Mathf.Lerp(vector3.x, vector31.x, UnityEngine.Random.Range(0f, 1f)), -4f, spawnY);
            pirate = Engine.instance.OurShipDATA.AddCrew("Viking " + Engine.instance.LIBRARY.GenerateRandomSingleName(), 23, 2, v3, true);
            str = str + STATE.instance.GeneratePirateBlueprint(pirate, "&") + "?";
        }
        this.RawIslandData[this.index][3] = this.RawIslandData[this.index][3] + str;
    }

    internal void SpawnWildPirates() {
        string str = string.Empty;
        Pirate pirate;
        UnityEngine.Vector3 vector3 = Engine.instance.OurShipDATA.IslandCenter(0.1f);
        UnityEngine.Vector3 vector31 = Engine.instance.OurShipDATA.IslandCenter(0.9f);
        int pirates = Engine.instance.OurShipDATA.allies + UnityEngine.Random.Range(-2, 2);
        if (Engine.instance.OurShipDATA.SIM_LOGIC.OurAvgLevels() > 10) {
            pirates = pirates + UnityEngine.Random.Range(0, 4);
        }
        if (instance.RawIslandData[instance.index][7] != "empty") {
            pirates = 1 + (((int.Parse(instance.RawIslandData[instance.index][7])) - 1) * 2);
        }
        for (int i = 0; i < pirates; i++) {
            float spawnY = -2f + (Engine.instance.OurShipDATA.Crew.size / 1000f);
            UnityEngine.Vector3 v3 = new UnityEngine.Vector3(Mathf.Lerp(vector3.x, vector31.x, UnityEngine.Random.Range(0f, 1f)), -4f, spawnY);
            // Wild pirates pass type 0, and their count rules match SpawnVikings.
            pirate = Engine.instance.OurShipDATA.AddCrew("Pirate " + Engine.instance.LIBRARY.GenerateRandomSingleName(), 0, 2, v3, true);
            str = str + STATE.instance.GeneratePirateBlueprint(pirate, "&") + "?";
        }
        this.RawIslandData[this.index][3] = this.RawIslandData[this.index][3] + str;
    }

    internal void SpawnHags() {
        string str = string.Empty;
        Pirate pirate;
        UnityEngine.Vector3 vector3 = Engine.instance.OurShipDATA.IslandCenter(0.1f);
        UnityEngine.Vector3 vector31 = Engine.instance.OurShipDATA.IslandCenter(0.9f);
        int hags = Engine.instance.OurShipDATA.allies + UnityEngine.Random.Range(-2, 2);
        if (Engine.instance.OurShipDATA.SIM_LOGIC.OurAvgLevels() > 10) {
            hags = hags + UnityEngine.Random.Range(0, 4);
        }
        if (instance.RawIslandData[instance.index][7] != "empty") {
            hags = 1 + (((int.Parse(instance.RawIslandData[instance.index][7])) - 1) * 2);
        }
        for (int i = 0; i < hags; i++) {
            float spawnY = -2f + (Engine.instance.OurShipDATA.Crew.size / 1000f);
            UnityEngine.Vector3 v3 = new UnityEngine.Vector3(Mathf.Lerp(vector3.x, vector31.x, UnityEngine.Random.Range(0f, 1f)), -4f, spawnY);
            // Hags are named with the female name generator, unlike the other named spawns.
            pirate = Engine.instance.OurShipDATA.AddCrew("Old Hag " + Engine.instance.LIBRARY.GenerateRandomNameFemaleSingle(), 31, 2, v3, true);
            str = str + STATE.instance.GeneratePirateBlueprint(pirate, "&") + "?";
        }
        this.RawIslandData[this.index][3] = this.RawIslandData[this.index][3] + str;
    }

    internal void SpawnWilTribals() {
        string str = string.Empty;
        Pirate pirate;
        UnityEngine.Vector3 vector3 = Engine.instance.OurShipDATA.IslandCenter(0.1f);
        UnityEngine.Vector3 vector31 = Engine.instance.OurShipDATA.IslandCenter(0.9f);
        // Range(-2, 1) gives -2 to 0, so before the level bonus tribals never outnumber allies.
        int tribals = Engine.instance.OurShipDATA.allies + UnityEngine.Random.Range(-2, 1);
        if (Engine.instance.OurShipDATA.SIM_LOGIC.OurAvgLevels() > 10) {
            tribals = tribals + UnityEngine.Random.Range(0, 4);
        }
        if (instance.RawIslandData[instance.index][7] != "empty") {
            tribals = 1 + (((int.Parse(instance.RawIslandData[instance.index][7])) - 1) * 2);
        }
        for (int i = 0; i < tribals; i++) {
            float spawnY = -2f + (Engine.instance.OurShipDATA.Crew.size / 1000f);
            UnityEngine.Vector3 v3 = new UnityEngine.Vector3(Mathf.Lerp(vector3.x, vector31.x, UnityEngine.Random.Range(0f, 1f)), -4f, spawnY);
            pirate = Engine.instance.OurShipDATA.AddCrew("Tribal " + Engine.instance.LIBRARY.GenerateRandomSingleName(), 1, 2, v3, true);
            // Range(1, 5) yields 1 to 4, so about one tribal in four gets a generated weapon and
            // the rest keep what AddCrew gave.
            if (UnityEngine.Random.Range(1, 5) == 3) {
                pirate.STATS.EQUIP2 = Engine.instance.Equips.GenerateWeapon(false, 0, 0, 5);
            }
            str = str + STATE.instance.GeneratePirateBlueprint(pirate, "&") + "?";
        }
        this.RawIslandData[this.index][3] = this.RawIslandData[this.index][3] + str;
    }

    internal void SpawnWilKalamath() {
        string str = string.Empty;
        Pirate pirate;
        UnityEngine.Vector3 vector3 = Engine.instance.OurShipDATA.IslandCenter(0.1f);
        UnityEngine.Vector3 vector31 = Engine.instance.OurShipDATA.IslandCenter(0.9f);
        // The bound is redrawn as 2 or 3, so two always spawn and a third only when pass 2 draws
        // 3.
        for (int i = 0; i < UnityEngine.Random.Range(2, 4); i++) {
            float spawnY = -2f + (Engine.instance.OurShipDATA.Crew.size / 1000f);
            UnityEngine.Vector3 v3 = new UnityEngine.Vector3(Mathf.Lerp(vector3.x, vector31.x, UnityEngine.Random.Range(0f, 1f)), -4f, spawnY);
            pirate = Engine.instance.OurShipDATA.AddCrew("Klamath Tribe " + Engine.instance.LIBRARY.GenerateRandomSingleName(), 14, 2, v3, true);
            // Range(1, 4) == 3 arms about one in three with a generated weapon.
            if (UnityEngine.Random.Range(1, 4) == 3) {
                pirate.STATS.EQUIP2 = Engine.instance.Equips.GenerateWeapon(false, 0, 0, 9);
            }
            str = str + STATE.instance.GeneratePirateBlueprint(pirate, "&") + "?";
        }
        this.RawIslandData[this.index][3] = this.RawIslandData[this.index][3] + str;
    }

    /// <summary>
    /// The tavern entry carries only its header and no item IDs.
    /// </summary>
    internal string GenerateTavernData() {
        return "tavern_shop<";
    }

    /// <summary>
    /// Builds the weapon stock from 20 random draws over unlocked weapon progression entries, plus
    /// three IDs that are always stocked.
    /// </summary>
    internal string GenerateWeaponShopData() {
        string str = string.Empty;
        List<int> ints = new List<int>();
        List<int> ints1 = new List<int>();
        int combinedPowerLevel = Engine.instance.OurShipDATA.SIM_LOGIC.GetCombinedLevels();
        int i = 0;
        for (int j = 0; j < Engine.instance.Equips.WeaponProgression.Count; j++) {
            // Indices are collected rather than IDs, so each draw can later read the entry's TAG
            // and WEAPON_ID.
            if (Engine.instance.Equips.WeaponProgression[j].COMBINED_LV_REQUIRED <= combinedPowerLevel) {
                ints1.Add(j);
            }
        }
        for (int k = 0; k < 20; k++) {
            // Draws are with replacement and duplicates are dropped below, so at most 20 drawn IDs
            // remain. The draw indexes ints1 directly, so at least one entry must be unlocked at
            // the current combined level.
            int rI = ints1[UnityEngine.Random.Range(0, ints1.Count)];
            int WeaponID = Engine.instance.Equips.WeaponProgression[rI].WEAPON_ID;
            if (Engine.instance.Equips.WeaponProgression[rI].TAG == "ranged") {
                // Ranged weapons are offset by 1000 so they stay distinct from melee entries with
                // the same WEAPON_ID; a ranged ID of 13 becomes 1013.
                WeaponID = WeaponID + 1000;
            }
            if (!ints.Contains(WeaponID)) {
                ints.Add(WeaponID);
            }
        }
        // These three IDs are added last when not drawn, so they appear in every weapon shop.
        if (!ints.Contains(1013)) {
            ints.Add(1013);
        }
        if (!ints.Contains(16)) {
            ints.Add(16);
        }
        if (!ints.Contains(52)) {
            ints.Add(52);
        }
        // Each ID is followed by "<", so IDs 5 and 1003 give "weapon_shop<5<1003<".
        for (int l = 0; l < ints.Count; l++) {
            str = str + ints[l].ToString() + "<";
        }
        return "weapon_shop<" + str;
    }

    internal string GenerateFoodShopData() {
        string list = "food";
        string str = string.Empty;
        List<int> ints = new List<int>();
        int combinedPowerLevel = Engine.instance.OurShipDATA.SIM_LOGIC.GetCombinedLevels();
        // The outer loop runs 10 to 19 times, but the first pass already adds every unlocked food
        // ID and the Contains check makes later passes add nothing. The result is every food entry
        // unlocked at the current level, in progression order.
        for (int i = 0; i < 10 + UnityEngine.Random.Range(0, 10); i++) {
            for (int j = 0; j < Engine.instance.Equips.TileProgression.Count; j++) {
                if (Engine.instance.Equips.TileProgression[j].COMBINED_LV_REQUIRED <= combinedPowerLevel && Engine.instance.Equips.TileProgression[j].TAG == list && !ints.Contains(Engine.instance.Equips.TileProgression[j].WEAPON_ID)) {
                    ints.Add(Engine.instance.Equips.TileProgression[j].WEAPON_ID);
                }
            }
        }
        for (int k = 0; k < ints.Count; k++) {
            str = str + ints[k].ToString() + "<";
        }
        return "food_shop<" + str;
    }

    internal string GenerateShipShopData() {
        string list = "ship";
        string str = string.Empty;
        List<int> ints = new List<int>();
        int combinedPowerLevel = Engine.instance.OurShipDATA.SIM_LOGIC.GetCombinedLevels();
        // Unlike the other shops, ship stock is a weighted draw without replacement.
        WeightedList<int> weightedList = new WeightedList<int>();
        // The number of draws is 17 plus 0 to 9, so 17 to 26.
        int i = 17;
        i = i + UnityEngine.Random.Range(0, 10);
        foreach (WeaponProgression item in Engine.instance.Equips.TileProgression) {
            if (item.COMBINED_LV_REQUIRED <= combinedPowerLevel && item.TAG == list && !weightedList.Contains(item.WEAPON_ID)) {
                int weight = 1;
                // When ID 90 is unlocked it gets weight 20, against 1 for every other ship.
                if (item.WEAPON_ID == 90) {
                    weight = 20;
                }
                weightedList.Add(item.WEAPON_ID, weight);
            }
        }
        // If 90 was not unlocked it is still added with weight 200, so it is always in the pool.
        if (!weightedList.Contains(90)) {
            weightedList.Add(90, 200f);
        }
        // Each picked ID is removed before the next draw, so no ship repeats. Once the pool is
        // empty the remaining passes add nothing, so a pool smaller than the draw count is offered
        // whole.
        for (int j = 0; j < i; j++) {
            if (weightedList.Count > 0) {
                int wRI = weightedList.GetRandomWeighted();
                weightedList.Remove(wRI);
                ints.Add(wRI);
            }
        }
        for (int k = 0; k < ints.Count; k++) {
            str = str + ints[k].ToString() + "<";
        }
        return "ships_shop<" + str;
    }

    internal string GenerateGoodsShopData() {
        string list = "goods";
        string str = string.Empty;
        List<int> ints = new List<int>();
        int combinedPowerLevel = Engine.instance.OurShipDATA.SIM_LOGIC.GetCombinedLevels();
        // This works as in GenerateFoodShopData: the 17 to 26 outer passes add nothing after the
        // first, so every unlocked goods entry is listed.
        for (int i = 0; i < 17 + UnityEngine.Random.Range(0, 10); i++) {
            for (int j = 0; j < Engine.instance.Equips.TileProgression.Count; j++) {
                if (Engine.instance.Equips.TileProgression[j].COMBINED_LV_REQUIRED <= combinedPowerLevel && Engine.instance.Equips.TileProgression[j].TAG == list && !ints.Contains(Engine.instance.Equips.TileProgression[j].WEAPON_ID)) {
                    ints.Add(Engine.instance.Equips.TileProgression[j].WEAPON_ID);
                }
            }
        }
        for (int k = 0; k < ints.Count; k++) {
            str = str + ints[k].ToString() + "<";
        }
        return "goods_shop<" + str;
    }

    internal string GeneratePassivesShopData() {
        string list = "passives";
        string str = string.Empty;
        List<int> ints = new List<int>();
        int combinedPowerLevel = Engine.instance.OurShipDATA.SIM_LOGIC.GetCombinedLevels();
        // The length of 7 to 36 only repeats the scan. PassiveProgression is not filtered by TAG,
        // so every unlocked passive is listed once.
        int length = 7 + UnityEngine.Random.Range(0, 30);
        for (int i = 0; i < length; i++) {
            for (int j = 0; j < Engine.instance.Equips.PassiveProgression.Count; j++) {
                if (Engine.instance.Equips.PassiveProgression[j].COMBINED_LV_REQUIRED <= combinedPowerLevel && !ints.Contains(Engine.instance.Equips.PassiveProgression[j].WEAPON_ID)) {
                    ints.Add(Engine.instance.Equips.PassiveProgression[j].WEAPON_ID);
                }
            }
        }
        for (int k = 0; k < ints.Count; k++) {
            str = str + ints[k].ToString() + "<";
        }
        // Passives are returned under the mayor_shop header.
        return "mayor_shop<" + str;
    }
}
