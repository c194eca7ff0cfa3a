using UnityEngine;

namespace Zenletia.Game
{
    /// <summary>
    /// The mole drawn over a mole block: its head pops out of a hole, looks pressed while the
    /// block is held, and the hole closes when the block is removed.
    /// </summary>
    public class BlockMole : MonoBehaviour
    {
        GameObject block;

        public bool IsOnBoard
        {
            get { return block != null && block.activeSelf; }
        }

        public void SetBlock(Vector3 pos, GameObject block)
        {
            this.block = block;
            transform.localPosition = pos;
            gameObject.SetActive(true);
            transform.Find("Hole").gameObject.SetActive(true);
            ShowHead(true);
            PressBlock(false);
        }

        public void ShowHead(bool show)
        {
            transform.Find("Head").gameObject.SetActive(show);
        }

        public void PressBlock(bool pressed)
        {
            transform.Find("Press").gameObject.SetActive(pressed);
        }

        public void Deselect()
        {
            PressBlock(false);
        }

        /// <summary>Closes the hole; the mole leaves the board a moment later.</summary>
        public void DestroyHole(bool first)
        {
            ShowHead(false);
            PressBlock(false);
            transform.Find("Hole").gameObject.SetActive(false);
            block = null;
            Invoke("Hide", 0.5f);
        }

        void Hide()
        {
            gameObject.SetActive(false);
        }
    }
}
