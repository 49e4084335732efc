/*
 * Describes one placed island tile: which prefab from IslandGenerator's tile list to create, its
 * transform, flags, tint and five free string slots. Instantiate creates the object under the
 * generator's transform, tints it, randomizes any rotation tween, and records it both in the
 * caller's list and in InstantiatedTile. It then calls SetInteractableFunction, which picks an
 * OnInteract handler by testing substrings of the new object's name. A handler does its work only
 * once per instantiation, guarded by InteractedWith: it removes child "InteractableFlash" objects,
 * plays effects and sounds, and then adds crew, spawns items or raises crew stats. Despawn
 * destroys the object and clears the reference.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Class for storing what happens when you interact with a IslandTileData in the Island.
/// </summary>
public class IslandTileData {

    /// <summary>
    /// TileIndex picks an entry in IslandGenerator.instance.IslandTile and PrefabIndex a prefab in
    /// that entry's Prefab list; an out-of-range value throws inside Instantiate's try block, so
    /// the tile is logged as an error and not created.
    /// </summary>
    public int TileIndex;
    public int PrefabIndex;
    public delegate void InteractFunction();

    /// <summary>
    /// Position is applied as a world position, while rotation and scale are applied as local
    /// values under the generator's transform.
    /// </summary>
    public Vector3 Position;
    public Vector3 RotationEuler;
    public Vector3 Scale;

    /// <summary>
    /// Five free string slots, each set to empty by the default constructor; this class does not
    /// read them.
    /// </summary>
    public string Data1;
    public string Data2;
    public string Data3;
    public string Data4;
    public string Data5;

    /// <summary>
    /// The constructors only store Chest and Interactable; neither constructor sets Ground, so it
    /// keeps the C# default of false.
    /// </summary>
    public bool Chest;
    public bool Interactable;
    public bool Ground;

    public Color TintColor;//Can be used for a variety of things. Things that will use this will tint your tile.

    /// <summary>
    /// Set by SetInteractableFunction from the instantiated object's name, and left unchanged when
    /// no name pattern matches.
    /// </summary>
    public InteractFunction OnInteract;

    #region RUNTIME
    // Runtime members. Editor will ignore this.
    [RuntimeField]
    public bool InteractedWith = false;

    /// <summary>
    /// Holds the object from the most recent Instantiate; Despawn destroys it and sets it back to
    /// null.
    /// </summary>
    [RuntimeField]
    public GameObject InstantiatedTile = null;
    #endregion



	/// <summary>
	/// Defaults are an identity rotation, zero position, scale one, empty strings and a white tint;
	/// white makes Instantiate skip tinting.
	/// </summary>
	public IslandTileData()  {
        TileIndex = 0;
        PrefabIndex = 0;

        Position       = Vector3.zero;
        RotationEuler  = Vector3.zero;
        Scale          = Vector3.one;

        Data1 = string.Empty;
        Data2 = string.Empty;
        Data3 = string.Empty;
        Data4 = string.Empty;
        Data5 = string.Empty;

        Chest = false;
        Interactable = false;
        InstantiatedTile = null;
        TintColor = Color.white;
	}

    /// <summary>
    /// Chains to the default constructor first so that the Data strings and the tint get their
    /// defaults, then overwrites the indices, transform and flags.
    /// </summary>
    public IslandTileData(int tileIndex, int prefabIndex, Vector3 position, Vector3 rotationEuler, Vector3 scale, bool chest = false, bool interactable = false) : this() {
        TileIndex = tileIndex;
        PrefabIndex = prefabIndex;

        Position = position;
        RotationEuler = rotationEuler;
        Scale = scale;

        Chest = chest;
        Interactable = interactable;
    }

    /// <summary>
    /// InstantiatedTiles is the caller's list, and the new object is appended to it so the caller
    /// can reset and destroy it later. Any exception in the body, such as a bad index or a tinted
    /// prefab with no Renderer, is caught and only logged, so the caller keeps going.
    /// </summary>
    public void Instantiate(List<GameObject> InstantiatedTiles) {

        try {
            List<IslandTile> IslandTiles = IslandGenerator.instance.IslandTile;
            Transform root = IslandGenerator.instance.transform;
            GameObject j = Object.Instantiate(IslandTiles[TileIndex].Prefab[PrefabIndex]) as GameObject;
            // Parenting comes before the transform is set so that the local angles and scale apply
            // relative to the generator; position is set in world space either way.
            j.transform.parent = root;
            j.transform.position = Position;
            j.transform.localEulerAngles = RotationEuler;
            j.transform.localScale = Scale;

            #region SPECIAL

            if(TileIndex == 10 || TileIndex == 9) { //special chest, or.... plane spawn...
                // The effect is parented to the tile so it moves with the tile and is destroyed
                // along with it.
                Engine.instance.OtherEffect(Position, 74).transform.parent = j.transform;
            }

            #endregion

            #region TINT

            // Any colour other than white is written to _Color on the first Renderer found in the
            // object or its children; Renderer.material gives this renderer its own material
            // instance, so the shared material is left unchanged.
            if(TintColor != Color.white) {
                j.GetComponentInChildren<Renderer>().material.SetColor("_Color", TintColor);
            }

            #endregion

            // The object is tracked before the tween and interaction steps, so it is still
            // recorded if one of those later steps throws.
            InstantiatedTiles.Add(j); //Save the GO so we can reset+destroy!

            #region TWEEN

            TweenRotation tw = j.GetComponent<TweenRotation>();
            if(tw != null) {
                // On a coin flip, both ends of the rotation tween are shifted 180 degrees about Y.
                // For example, from (0,0,0) to (0,360,0) becomes (0,180,0) to (0,540,0). The
                // duration is then drawn from 3 to 15 seconds.
                if(Engine.instance.CoinFlip()) {
                    tw.from = tw.from + new Vector3(0,180f,0);
                    tw.to = tw.to + new Vector3(0, 180f, 0);
                }
                tw.duration = Random.Range(3f, 15f);
            }

            #endregion

            // InstantiatedTile must be set first, because SetInteractableFunction reads its name.
            InstantiatedTile = j;
            SetInteractableFunction();
        } catch(System.Exception) {
            Debug.Log("error!");
        }
    }

    /// <summary>
    /// Removes the indicator flash on an object's children.
    /// </summary>
    /// <param name="ob">The root parent object.</param>
    public void RemoveFlash(GameObject ob) {
        // Only direct children are checked, so a flash object nested deeper stays. Object.Destroy
        // takes effect later in the frame, so destroying while iterating the transform does not
        // disturb the loop.
        foreach(Transform o in ob.transform) {
            if(o.name.Contains("InteractableFlash")) {
                Object.Destroy(o.gameObject);
            }
        }
    }

    private void SetInteractableFunction() {
        // The once-only guard is reset for the new object. The tests below are independent ifs, so
        // a name containing several patterns gets the handler of the last match.
        this.InteractedWith = false;

        // A Unity clone is named after its prefab with "(Clone)" appended, which is why a
        // substring test is used.
        if(InstantiatedTile.name.Contains("BONES")) {
            OnInteract = delegate {
                // The flag is set before any effect runs, so every later call returns at once
                // until the next Instantiate.
                if(InteractedWith == true) return;
                InteractedWith = true;
                RemoveFlash(InstantiatedTile);

                // The effects and the first spawn start 2 units above the tile.
                var position = InstantiatedTile.transform.position + new Vector3(0,2f,0);

                Engine.instance.OtherEffect(position + new Vector3(0, 0, -1), 13);

                SFX.instance.PlaySound2("chest", false, Vector3.zero, Random.Range(2.4f, 2.7f));

                // The integer Random.Range excludes its upper bound, and the bound is drawn again
                // at every loop test. Because i values 0, 1 and 2 are always below 3, at least 3
                // crew are added; at most 5 are added. A fourth needs a draw of 4 or 5, and a
                // fifth then needs a draw of 5.
                for(var i = 0; i < Random.Range(3, 6); i++) {
                    // Depth shifts with crew size, for example 12 crew gives -2 + 0.012 = -1.988,
                    // so each new member sits at a slightly different z.
                    var z = -2f + Engine.instance.OurShipDATA.Crew.size / 1000f;
                    // y rises 0.5 per spawn, and the x offset passed to AddCrew spreads members
                    // across plus or minus 6 units.
                    position = new Vector3(position.x, position.y + 0.5f, z);

                    Pirate p = Engine.instance.OurShipDATA.AddCrew("Skeleton " + i, 4, 2, position + new Vector3(Random.Range(-3f, 3f) * 2f, 0, 0), true);
                    Engine.instance.OtherEffect(p.prefab.transform.position + new Vector3(0, 0, -1), 54);
                }
            };
        }
        if(InstantiatedTile.name.Contains("NEST")) {
            OnInteract = delegate {
                if(InteractedWith == true) return;
                InteractedWith = true;
                RemoveFlash(InstantiatedTile);

                var position = InstantiatedTile.transform.position + new Vector3(0, 2f, 0);

                Engine.instance.OtherEffect(position + new Vector3(0, 0, -1), 13);

                SFX.instance.PlaySound2("chest", false, Vector3.zero, Random.Range(2.4f, 2.7f));

                // Same sequence as the bones handler, with a different crew name and a different
                // value passed to AddCrew.
                for(var i = 0; i < Random.Range(3, 6); i++) {
                    var z = -2f + Engine.instance.OurShipDATA.Crew.size / 1000f;
                    position = new Vector3(position.x, position.y + 0.5f, z);

                    Pirate p = Engine.instance.OurShipDATA.AddCrew("Chicken " + i, 15, 2, position + new Vector3(Random.Range(-3f, 3f) * 2f, 0, 0), true);
                    Engine.instance.OtherEffect(p.prefab.transform.position + new Vector3(0, 0, -1), 54);
                }
            };
        }
        if(InstantiatedTile.name.Contains("BANANA_TREE")) {
            OnInteract = delegate {
                if(InteractedWith == true) return;
                InteractedWith = true;
                RemoveFlash(InstantiatedTile);

                var position = InstantiatedTile.transform.position + new Vector3(0, 2f, 0);

                Engine.instance.OtherEffect(position + new Vector3(0, 0, -1), 13);

                SFX.instance.PlaySound2("chest", false, Vector3.zero, Random.Range(2.4f, 2.7f));

                // The upper bound is re-drawn at every test as well, giving 1 to 3 items, all
                // spawned at the same point.
                for(var i = 0; i < Random.Range(1, 4); i++) {
                    IslandGenerator.instance.SpawnItem(18, position, true, "[FFFFFF]");
                }
            };
        }
        if(InstantiatedTile.name.Contains("COCONUT_TREE")) {
            OnInteract = delegate {
                if(InteractedWith == true) return;
                InteractedWith = true;
                RemoveFlash(InstantiatedTile);

                var position = InstantiatedTile.transform.position + new Vector3(0, 2f, 0);

                Engine.instance.OtherEffect(position + new Vector3(0, 0, -1), 13);

                SFX.instance.PlaySound2("chest", false, Vector3.zero, Random.Range(2.4f, 2.7f));

                for(var i = 0; i < Random.Range(1, 4); i++) {
                    IslandGenerator.instance.SpawnItem(19, position, true, "[FFFFFF]");
                }
            };
        }
        if(InstantiatedTile.name.Contains("BERRY_BUSH")) {
            OnInteract = delegate {
                if(InteractedWith == true) return;
                InteractedWith = true;
                RemoveFlash(InstantiatedTile);

                // The berry bush uses an upward offset of 1 instead of 2.
                var position = InstantiatedTile.transform.position + new Vector3(0, 1f, 0);

                Engine.instance.OtherEffect(position + new Vector3(0, 0, -1), 13);

                SFX.instance.PlaySound2("chest", false, Vector3.zero, Random.Range(2.4f, 2.7f));

                for(var i = 0; i < Random.Range(1, 4); i++) {
                    IslandGenerator.instance.SpawnItem(15, position, true, "[FFFFFF]");
                }
            };
        }

        if(InstantiatedTile.name.Contains("TRIBAL_STATUE2")) {
            OnInteract = delegate {
                if(InteractedWith == true) return;
                InteractedWith = true;
                RemoveFlash(InstantiatedTile);

                // The statue and hook handlers start at the tile's own position, with no upward
                // offset.
                var position = InstantiatedTile.transform.position;

                SFX.instance.PlaySound2("fantasy", false, Vector3.zero, Random.Range(1.4f, 1.7f));

                Simulation.instance.AddAccuire(Language.GetTranslation("+Tribal XP Blessing!"));
                // Only crew whose STATS.TEAM is 0 receive the 300 XP and the effect.
                for(int a = 0; a < Engine.instance.OurShipDATA.Crew.size; a++) {
                    if(Engine.instance.OurShipDATA.Crew[a].STATS.TEAM == 0) {
                        Engine.instance.OurShipDATA.Crew[a].STATS.XP += 300f;
                        Engine.instance.OtherEffect(Engine.instance.OurShipDATA.Crew[a].prefab.transform.position + new Vector3(0, 0, -1), 53);
                    }
                }

                // Then 1 to 3 tribe members are added, stacked and scattered as in the bones
                // handler.
                for(var i = 0; i < Random.Range(1, 4); i++) {
                    var z = -2f + Engine.instance.OurShipDATA.Crew.size / 1000f;
                    position = new Vector3(position.x, position.y + 0.5f, z);

                    Pirate p = Engine.instance.OurShipDATA.AddCrew("Klamath Tribe " + i, 14, 2, position + new Vector3(Random.Range(-3f, 3f) * 2f, 0, 0), true);
                    Engine.instance.OtherEffect(p.prefab.transform.position + new Vector3(0, 0, -1), 54);
                }
            };
        }

        if(InstantiatedTile.name.Contains("TRIBAL_HOOK")) {
            OnInteract = delegate {
                if(InteractedWith == true) return;
                InteractedWith = true;
                RemoveFlash(InstantiatedTile);

                var position = InstantiatedTile.transform.position;

                SFX.instance.PlaySound2("fantasy", false, Vector3.zero, Random.Range(1.4f, 1.7f));

                // With bounds 2 and 7, between 2 and 6 members are added.
                for(var i = 0; i < Random.Range(2, 7); i++) {
                    var z = -2f + Engine.instance.OurShipDATA.Crew.size / 1000f;
                    position = new Vector3(position.x, position.y + 0.5f, z);

                    Pirate p = Engine.instance.OurShipDATA.AddCrew("Butchers Tribe " + i, 21, 2, position + new Vector3(Random.Range(-3f, 3f) * 2f, 0, 0), true);
                    Engine.instance.OtherEffect(p.prefab.transform.position + new Vector3(0, 0, -1), 54);
                }
            };
        }

        if(InstantiatedTile.name.Contains("TRIBAL_STATUE1")) {
            OnInteract = delegate {
                if(InteractedWith == true) return;
                InteractedWith = true;
                RemoveFlash(InstantiatedTile);

                var position = InstantiatedTile.transform.position;

                SFX.instance.PlaySound2("fantasy", false, Vector3.zero, Random.Range(1.4f, 1.7f));

                Simulation.instance.AddAccuire(Language.GetTranslation("+Tribal TP Blessing!"));
                for(int a = 0; a < Engine.instance.OurShipDATA.Crew.size; a++) {
                    if(Engine.instance.OurShipDATA.Crew[a].STATS.TEAM == 0) {
                        // Each team-0 crew member gains exactly one TP.
                        Engine.instance.OurShipDATA.Crew[a].STATS.TP++;
                        Engine.instance.OtherEffect(Engine.instance.OurShipDATA.Crew[a].prefab.transform.position + new Vector3(0, 0, -1), 53);
                    }
                }
            };
        }

        if(InstantiatedTile.name.Contains("CAMPFIRE")) {
            OnInteract = delegate {
                if(InteractedWith == true) return;
                InteractedWith = true;
                RemoveFlash(InstantiatedTile);

                var position = InstantiatedTile.transform.position;

                SFX.instance.PlaySound2("fantasy", false, Vector3.zero, Random.Range(1.4f, 1.7f));
                // Unlike the statues, this handler selects members by Team, Captain or Crew. Each
                // selected member gains a tenth of MORALE_MAX, so a member at 40 with a maximum of
                // 100 goes to 50.
                foreach(var pirate in Engine.instance.OurShipDATA.Crew) {
                    if(pirate.Team == Pirate.Teams.Captain || pirate.Team == Pirate.Teams.Crew) {
                        pirate.STATS.MORALE += pirate.STATS.MORALE_MAX * 0.1f;
                    }
                }
                SFX.instance.PlaySound2("burn", false, Vector3.zero, Random.Range(0.8f, 1.1f));

                Simulation.instance.AddAccuire(Language.GetTranslation("+ 10% Hero and Crew Morale Restored!"));
            };
        }
    }

    /// <summary>
    /// The reference is cleared, so a second call does nothing; the destroyed object is not removed
    /// from the list that was passed to Instantiate.
    /// </summary>
    public void Despawn() {
        if(InstantiatedTile != null) {
            Object.Destroy(InstantiatedTile);
            InstantiatedTile = null;
        }
    }
}
