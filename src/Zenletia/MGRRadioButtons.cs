using System.Collections.Generic;
using Zenletia.Common;

namespace Zenletia
{
    /// <summary>
    /// The groups of RadioButtons by name: in a group one button at most is on.
    /// </summary>
    public static class MGRRadioButtons
    {
        private static Dictionary<string, RadioButton[]> groups = new Dictionary<string, RadioButton[]>();

        /// <summary>
        /// Makes the buttons one group (replacing a group of that name); each gets its place in
        /// the array as its index.
        /// </summary>
        public static void SetGroup(string name, RadioButton[] buttons)
        {
            for (int i = 0; i < buttons.Length; i++)
                buttons[i].index = i;
            groups[name] = buttons;
        }

        /// <summary>
        /// Turns the button on and the other buttons of its group off.
        /// </summary>
        public static void Select(RadioButton button)
        {
            foreach (RadioButton[] group in groups.Values)
            {
                if (System.Array.IndexOf(group, button) < 0)
                    continue;
                foreach (RadioButton other in group)
                {
                    if (other == null)
                        continue;
                    if (other == button)
                        other.On();
                    else
                        other.Off();
                }
                return;
            }
            button.On();
        }

        /// <summary>
        /// Forgets every group (their screens are gone).
        /// </summary>
        public static void Reset()
        {
            groups.Clear();
        }
    }
}
