/*
 * Pairs a TutorialType with a stage number; the stage reads zero if unset.
 */
using Zenletia.Game;
namespace Zenletia.Model
{
    public class TutorialInfo
    {
        public TutorialType tutorialType;
        public int stage;
    }
}
