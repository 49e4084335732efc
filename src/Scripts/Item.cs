/*
 * Refers to an item by category and index, with an amount. IsFood is true only for a "tiles" item
 * whose index is within Engine's tile list and names a food, raw food, drink or medicine-bottle
 * tile.
 */
using UnityEngine;

public class Item {

    #region Public Is...
    public bool IsFood {
        get {
            if(category == "tiles" && index >= 0 && index < Engine.instance.Tiles.Count) {
                var t = Engine.instance.Tiles[index];
                if(t.TYPE == Tile.TileTypes.Food || t.TYPE == Tile.TileTypes.RawFood || t.TYPE == Tile.TileTypes.DrinkBottle || t.TYPE == Tile.TileTypes.DrinkMedicineBottle) {
                    return true;
                }
            }
            return false;
        }
    }
    #endregion

    internal int index;
    internal string category;
    internal int amount;
}
