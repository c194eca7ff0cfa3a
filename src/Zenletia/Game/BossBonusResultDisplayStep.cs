namespace Zenletia.Game
{
    /// <summary>How far the boss bonus result has been shown, so a returning screen resumes there.</summary>
    public enum BossBonusResultDisplayStep
    {
        NONE,
        PIECE,
        REWARD2,
        EVENT_REWARD,
        END
    }
}
