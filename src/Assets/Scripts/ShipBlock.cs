/*
 * Pairs an instantiated block object with its kind; the constructor sets both, replacing the Empty
 * default.
 */
using UnityEngine;

public class ShipBlock
{
    public GameObject Prefab;
    public  enum ShipBlockTypes { Block, Walkable, Ladder, Empty};
    public ShipBlockTypes BlockType = ShipBlockTypes.Empty;

    public ShipBlock(ShipBlockTypes blockType, GameObject instantiatedBlock)
    {
        BlockType = blockType;
        Prefab = instantiatedBlock;
    }


}
