/*
 * Exploration slot metadata. The slot type is stored as a string and parsed into an
 * ExploreSlotType enum on each read.
 */
using System.Collections.Generic;
using Zenletia.Extensions;

namespace Zenletia.Model
{
    public class ExploreMeta
    {
        public string exploreSlotType;
        public int minute;

        public ExploreSlotType exploreSlotEnumType
        {
            get
            {
                // Enum.Parse throws when the string is null or names no member.
                return (ExploreSlotType)System.Enum.Parse(typeof(ExploreSlotType), exploreSlotType);
            }
        }

        public List<ExplorePetSlotPrice> explorePetSlotPrice;

        public List<PET_GRADE> petGrade;
    }
}
