using Zenletia.Model;

namespace Zenletia.Battle
{
    /// <summary>
    /// Sprite names of the battle screens' team marks and ranking marks.
    /// </summary>
    public static class ImagePath
    {
        /// <summary>
        /// Mark of team number teamId (1 to 4) in the set of the given team type.
        /// </summary>
        public static string GetTeamMarkImage(BattleTeamType battleTeamType, int teamId)
        {
            return string.Format("battle_team_mark_{0}_{1}", battleTeamType.ToString().ToLower(), teamId);
        }

        /// <summary>
        /// Medal for ranks 1 to 3; from rank 4 the plain mark under the number label.
        /// </summary>
        public static string GetRankingMarkImage(int ranking)
        {
            if (1 <= ranking && ranking <= 3)
                return "medal_" + ranking;
            return "medal_etc";
        }
    }
}
