namespace Zenletia.Game
{
    /// <summary>What a stage asks beyond clearing the board: a mission-block stage is cleared by its mission blocks.</summary>
    public enum StageDetailType
    {
        NONE,
        MISSION_BLOCK
    }
}
