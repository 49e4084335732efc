/*
 * Map ship record: a 2D location, difficulty defaulting to 1, and a crew name.
 */
using UnityEngine;

public class MapShip {
    internal Vector2 location;
    internal int dificulty = 1;
    internal string crew_name = string.Empty;
}
