using System.Collections.Generic;
using Zenletia.Model;

namespace Zenletia.Game
{
    /// <summary>
    /// The block design groups: group seq holds the normal shapes startNum .. startNum + count - 1
    /// (shape n is drawn with "oj_blockImage_" + n). A stage names the groups it deals from.
    /// </summary>
    public class BlockGroupData
    {
        const int GroupCount = 40;
        const int ShapesPerGroup = 10;

        public List<BlockGroup> GetBlockGroupData()
        {
            var groups = new List<BlockGroup>();
            for (int seq = 1; seq <= GroupCount; seq++)
            {
                groups.Add(new BlockGroup { seq = seq, type = "BLOCK", startNum = (seq - 1) * ShapesPerGroup + 1, count = ShapesPerGroup });
            }
            return groups;
        }
    }
}
