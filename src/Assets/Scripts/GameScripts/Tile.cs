using UnityEngine;

//A kind of ship tile, read from Resources/Mods/Tiles.xml; INDEX is its place in Engine.Tiles.
public class Tile
{
	public enum TileTypes
	{
		Block, Barrel, Bed, Book, Cannon, CannonAmmo, CaptainChair, ChickenNest, CowBucket, Crap, Decoration, Door, DoorOpen,
		DrinkBottle, DrinkMedicineBottle, Dumbell, Flag, Food, GuardPost, Hull, Ladder, Mast, Meal, MealDrink, PlayingCards,
		RawFood, Rudder, Sail, Table, Telescope, ToiletBowl, ToiletPaper, Toys, TrainingSwords, Wall
	}

	public TileTypes TYPE;
	public int INDEX;
	public string NAME = string.Empty;
	public string INFO = string.Empty;
	public string FUNNY = string.Empty;
	public string CATEGORY = string.Empty; //"hull", "decor", "food" or "special": the ship builder's tabs
	public int LAYER; //z offset of the tile on the ship
	public int COST;
	public int DATA1; //max HP of blocks, portions of food and drink, the other door's index for doors...
	public int DATA2;
	public int DATA3;
	public string DATA4 = string.Empty; //flags: "update", "captain_only", "crew_only", "vitamin", "healing"
	public bool BLOCK;
	public bool LADDER;
	public bool GRAVITY;
	public bool WALKABLE;
	public bool EDITOR_TOPS;
	public bool EDITOR_SIDES;
	public GameObject LightEmit;
}
