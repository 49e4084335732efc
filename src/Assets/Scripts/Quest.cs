/*
 * Plain data record for a bounty quest: the bounty's name, where the bounty is on the map, where
 * the quest was given, and a completion flag.
 */
using UnityEngine;

public class Quest
{
    public string BountyName;
    public Vector2 BountyMapPosition;
    public Vector2 QuestOriginMapPosition;
    public bool Completed;

    public Quest()
    {
    }

    public Quest(string BountyName, Vector2 BountyMapPosition, Vector2 QuestOriginMapPosition)
    {
        this.BountyName = BountyName;
        this.BountyMapPosition = BountyMapPosition;
        this.QuestOriginMapPosition = QuestOriginMapPosition;
    }
}
