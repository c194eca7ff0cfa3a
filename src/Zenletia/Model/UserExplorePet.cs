/*
 * Describes a pet in an explore slot, storing the slot type as text.
 */
using System;
namespace Zenletia.Model
{
    public class UserExplorePet
    {
        public string exploreSlotType;
        /// <summary>
        /// Parsed again on every read; text that names no ExploreSlotType member makes Enum.Parse
        /// throw.
        /// </summary>
        public ExploreSlotType exploreSlotEnumType
        {
            get
            {
                return (ExploreSlotType)Enum.Parse(typeof(ExploreSlotType), this.exploreSlotType);
            }
        }
        public int no;
        public int pet;
        public bool purchased;
    }
}
