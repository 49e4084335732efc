using UnityEngine;

/// <summary>
/// This class will store the island and island tile and the actual coordinates within the tile of the given treasure
/// </summary>
public class TreasureLocation
{
    public int IslandX;
    public int IslandY;
    public Vector3 LocationOnIsland;

    /// <summary>
    /// Parameter order is islandX, islandY, then the position within that island tile.
    /// </summary>
    public TreasureLocation(int islandX, int islandY, Vector3 LocationOnIsland)
    {
        this.LocationOnIsland = LocationOnIsland;
        this.IslandX = islandX;
        this.IslandY = islandY;
    }
}
