using System.Collections.Generic;
using UnityEngine;
using Zenletia.Support;

namespace Zenletia.Game
{
    /// <summary>
    /// Mole blocks: of the moles still on the board, as many as the phase's popup count show
    /// their heads at a time; ShowMoles picks them anew (after a flip or a change of board).
    /// </summary>
    public class BlockMoleController : SingletonGameobject<BlockMoleController>
    {
        BlockMole[] moles;

        public void Initialize(TimeManager timeManager, GameManager gameManager, GameLogic logicManager, BlockMole[] moles)
        {
            this.moles = moles;
        }

        public void ShowMoles()
        {
            if (moles == null)
            {
                return;
            }

            var onBoard = new List<BlockMole>();
            foreach (BlockMole mole in moles)
            {
                if (mole.gameObject.activeSelf && mole.IsOnBoard)
                {
                    onBoard.Add(mole);
                }
            }

            int popup = MapData.instance.MolePopupCount;
            for (int i = 0; i < onBoard.Count; i++)
            {
                int j = Random.Range(i, onBoard.Count);
                BlockMole picked = onBoard[j];
                onBoard[j] = onBoard[i];
                onBoard[i] = picked;
                picked.ShowHead(i < popup);
            }
        }
    }
}
