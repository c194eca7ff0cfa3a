using UnityEngine;

namespace Zenletia.Game
{
    /// <summary>
    /// The mission block figure: one child per kind ("1" to "6"), each with Enable and Disable
    /// looks; only the given kind is shown.
    /// </summary>
    public class BlockMission : MonoBehaviour
    {
        int kind;

        public void Initialize(int kind)
        {
            this.kind = kind;
            for (int i = 0; i < transform.childCount; i++)
            {
                Transform child = transform.GetChild(i);
                child.gameObject.SetActive(child.name == kind.ToString());
            }
            transform.Find(kind + "/Enable").gameObject.SetActive(true);
            transform.Find(kind + "/Disable").gameObject.SetActive(false);
        }

        /// <summary>Greys the figure out once every block of its kind is gone.</summary>
        public void Disable()
        {
            transform.Find(kind + "/Enable").gameObject.SetActive(false);
            transform.Find(kind + "/Disable").gameObject.SetActive(true);
        }
    }
}
