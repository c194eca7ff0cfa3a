/*
 * Holds a player's grand prix standing: rank, total clear time as a double, a text record,
 * per-stage clear records and total seconds played as an int.
 */
using System.Collections.Generic;

namespace Zenletia.Model
{
    public class UserGrandPrix
    {
        /** ユーザーのランキング */
        public int ranking;
        /** ユーザーの総クリアタイム */
        public double totalClearSeconds;
        /** ステージ&クリアタイム記録 */
        public string totalClearRecord;
        /** クリア記録 */
        public List<GrandPrixClearRecord> clearRecords;
        /** 遊んだ時間（秒） */
        public int totalSeconds;
    }

    public class GrandPrixClearRecord
    {
        /** ステージ番号 */
        public int stageNum;
        /** 順位（0の場合は表示しない） */
        public int rank;
        /** レートタイム */
        public double clearSeconds;
    }
}
