namespace Moonfrost.PlayerData.Goals
{
    /// <summary>What a goal asks the player to do; callers spell the collection goal two ways.</summary>
    public enum GoalType
    {
        Collect,
        /// <summary>
        /// CollectionQuest shares Collect's value (0), so both names compare and serialize the
        /// same; Craft still follows at 1.
        /// </summary>
        CollectionQuest = Collect,
        Craft,
        Sell,
        Plant,
        Water,
        Till,
        Use,
        Destroy,
        Build,
        Demolish,
        PlaceItem,
        RemoveItem,
        Converse
    }
}
