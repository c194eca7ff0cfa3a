/*
 * Holds a list of LineUser friends along with start, count and total values.
 */
using System.Collections.Generic;

namespace Zenletia.Model
{
    public class LineFriendContainer
    {
        public int start { get; set; }

        public int count { get; set; }

        public int total { get; set; }

        public List<LineUser> lineFriends { get; set; }
    }
}
