/// <summary>
/// Treasure box tiers and treasure stage kinds, each with NONE as zero.
/// </summary>
public enum TreasureBoxType
{
    NONE = 0,
    GOLD,
    SILVER,
    BRONZE
}

public enum TreasureStageType
{
    NONE = 0,
    MAGIC_STAGE,
    MAGIC_MATCH,
    REWARD,
    EXPLORE
}
