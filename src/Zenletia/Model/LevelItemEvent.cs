using System.Collections.Generic;

namespace Zenletia.Model
{
    /// <summary>
    /// 레벨 아이템에 관한 정보
    /// </summary>
    public class LevelItemEvent
    {
        public List<LevelItemResult> levelItemDetails;
        /// <summary>
        /// Parsed from the server, but the client does not read it.
        /// </summary>
        public int allowStage;//클라에서는 사용 안함함
    }
}
