using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Zenletia.Model;
using Zenletia.Support;

namespace Zenletia.Game
{
    /// <summary>
    /// Gear cells turn the blocks around them: after each removal every gear moves the blocks on
    /// its eight neighbouring cells one step clockwise. A gear cell has no block object; its
    /// figure is drawn on the floor.
    /// </summary>
    public class BlockGearController : SingletonGameobject<BlockGearController>
    {
        const float RotateTime = 0.25f;
        /// <summary>
        /// Clockwise from top-left, with y growing downward (CellPosition negates y). The order
        /// here is the turning direction.
        /// </summary>
        static readonly int[][] Ring =
        {
            new[] { -1, -1 }, new[] { 0, -1 }, new[] { 1, -1 }, new[] { 1, 0 },
            new[] { 1, 1 }, new[] { 0, 1 }, new[] { -1, 1 }, new[] { -1, 0 }
        };

        GameLogic logicManager;
        GridItem gridManager;
        GameObject floor;
        List<int[]> gears = new List<int[]>();
        List<GameObject> gearObjects = new List<GameObject>();
        List<List<int[]>> groups = new List<List<int[]>>();
        bool isOnRotate;

        public void Initialize()
        {
            logicManager = BoardController.instance.LogicManager;
            gridManager = BoardController.instance.GridManager;
            floor = SceneManager.instance.FindGameObject("BlockGrid/Floor1");
        }

        public void AddBlock(int x, int y, int shape)
        {
            // A second gear on the same cell is ignored.
            if (gears.Exists(g => g[0] == x && g[1] == y))
            {
                return;
            }
            gears.Add(new[] { x, y });
            GameObject gear = NGUITools.AddChild(floor, AssetBundleManager.instance.LoadFrom<GameObject>("ingame", "BlockGear"));
            gear.transform.localPosition = CellPosition(x, y);
            gear.SetActive(true);
            gearObjects.Add(gear);
        }

        public void SetBlocks()
        {
            SetBlockGroup();
            SetBlockPosition();
        }

        /// <summary>The cells each gear turns: its neighbours that hold a block that can move.</summary>
        public void SetBlockGroup()
        {
            groups.Clear();
            foreach (int[] gear in gears)
            {
                var group = new List<int[]>();
                foreach (int[] d in Ring)
                {
                    int x = gear[0] + d[0], y = gear[1] + d[1];
                    // Neighbours off the board are skipped.
                    if (x < 0 || y < 0 || x >= MapData.instance.NUM_COL || y >= MapData.instance.NUM_ROW)
                    {
                        continue;
                    }
                    int shape = logicManager.GetBlockShape(x, y, 0);
                    // Cells with no object, and blank, obstacle, border and ice cells, stay put
                    // and are left out, so the remaining blocks close the ring without them.
                    if (gridManager.GetGameObjectByPos(x, y, 0) != null && !logicManager.IsBlank(shape) && !logicManager.IsObstacleBlock(shape)
                        && !logicManager.IsObstacleBorder(shape) && !logicManager.IsIceBlock(shape))
                    {
                        group.Add(new[] { x, y });
                    }
                }
                groups.Add(group);
            }
        }

        /// <summary>Puts every turning block object on the cell it now belongs to.</summary>
        public void SetBlockPosition()
        {
            foreach (List<int[]> group in groups)
            {
                foreach (int[] cell in group)
                {
                    gridManager.GetGameObjectByPos(cell[0], cell[1], 0).transform.localPosition = CellPosition(cell[0], cell[1]);
                }
            }
        }

        public bool IsExistGearBlock()
        {
            return gears.Count > 0;
        }

        public bool IsOnRotate()
        {
            return isOnRotate;
        }

        public void Rotate()
        {
            if (gears.Count == 0)
            {
                return;
            }

            // Groups are rebuilt on every turn, because removals change which neighbours hold
            // movable blocks.
            SetBlockGroup();
            foreach (List<int[]> group in groups)
            {
                // With fewer than two movable cells there is nothing to turn.
                if (group.Count < 2)
                {
                    continue;
                }
                // Each object steps to the next cell before GridItem re-reads its screen position.
                for (int i = 0; i < group.Count; i++)
                {
                    // Each block goes to the next cell of its group and the last wraps to the
                    // first: with cells a, b, c, a moves to b, b to c, and c to a.
                    int[] to = group[(i + 1) % group.Count];
                    gridManager.GetGameObjectByPos(group[i][0], group[i][1], 0).transform.localPosition = CellPosition(to[0], to[1]);
                }
                // The positions are set before the swaps, while GetGameObjectByPos still returns
                // the objects at their old cells.
                logicManager.SwapBlocks(group);
                gridManager.SwapBlocks(group);
            }
            logicManager.UpdateRemovableBlock();
            // The coroutine runs up to its first yield at once, so IsOnRotate is already true when
            // Rotate returns, and stays true for RotateTime.
            StartCoroutine(WaitRotate());
        }

        IEnumerator WaitRotate()
        {
            isOnRotate = true;
            yield return new WaitForSeconds(RotateTime);
            isOnRotate = false;
        }

        public void SetGray(bool isGray)
        {
            foreach (GameObject gear in gearObjects)
            {
                UISprite sprite = gear.GetComponent<UISprite>();
                if (sprite != null)
                {
                    sprite.GrayScale(isGray);
                }
            }
        }

        static Vector3 CellPosition(int x, int y)
        {
            // Rows go down the screen: cell (2, 3) is at (2 × BLOCK_WIDTH, −3 × BLOCK_HEIGHT).
            return new Vector3(MapData.instance.BLOCK_WIDTH * x, -MapData.instance.BLOCK_HEIGHT * y, 0);
        }
    }
}
