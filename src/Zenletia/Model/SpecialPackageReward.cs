/*
 * Holds three separate lists of Goods; nothing here relates them or fills them.
 */
using System.Collections.Generic;
namespace Zenletia.Model
{
    public class SpecialPackageReward
    {
        public List<Goods> rewards1;
        public List<Goods> rewards2;
        public List<Goods> rewards3;       
    }
}
