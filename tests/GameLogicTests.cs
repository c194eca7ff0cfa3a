using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Xunit;
using Zenletia.Game;
using Zenletia.Support;

// The rules of the board, through GameLogic as GameManager drives it: MapData holds the stage's
// map, Init deals it, IsMatch/RemoveBlocks play a pair, GetHint and Shuffle help the player.
// Map cells: 0 empty, 1 a dealt block, 2 an obstacle; 5001 and 5002 are fixed blocks of two shapes.
[Collection("engine")]
public class GameLogicTests : System.IDisposable
{
    const int O = 2, A = 5001, B = 5002;

    // The objects a test made go, so the next test's Player starts on an empty engine.
    public void Dispose()
    {
        EngineLoop.Reset();
    }

    static GameLogic Deal(params int[][] rows)
    {
        // Made only when absent, so a second Deal in the same test reuses them.
        if (MapData.instance == null)
        {
            new GameObject("MapData").AddComponent<MapData>();
        }
        if (SharedData.instance == null)
        {
            new GameObject("SharedData").AddComponent<SharedData>();
        }
        var phase = new StagePhase { map = rows, pairs = 2 };
        MapData.instance.SetMapData(new PlayMap { blocks = new[] { 1 }, phases = new List<StagePhase> { phase } });
        GameLogic logic = new GameObject("GameManager").AddComponent<GameLogic>();
        Run(logic.Init(null));
        return logic;
    }

    static void Run(IEnumerator routine)
    {
        while (routine.MoveNext())
        {
            // A yielded IEnumerator runs to its end before the outer one goes on, as a nested
            // coroutine would; any other yielded value, such as a wait, is passed over at once.
            if (routine.Current is IEnumerator inner) Run(inner);
        }
    }

    [Fact]
    public void AWalledInBlockCannotBeJoined()
    {
        GameLogic logic = Deal(
            new[] { 0, 0, 0, 0, 0, 0 },
            new[] { 0, O, O, O, 0, 0 },
            new[] { 0, O, A, O, A, 0 },
            new[] { 0, O, O, O, 0, 0 },
            new[] { 0, 0, 0, 0, 0, 0 });
        // Arguments are x, y, layer of each block, with x the column and y the row: the A blocks
        // sit at columns 2 and 4 of row 2.
        Assert.False(logic.IsMatch(2, 2, 0, 4, 2, 0));
        Assert.Equal(0, logic.removableBlock);
    }

    [Fact]
    public void OneOpenSideJoinsInAStraightLine()
    {
        GameLogic logic = Deal(
            new[] { 0, 0, 0, 0, 0, 0 },
            new[] { 0, O, O, O, 0, 0 },
            new[] { 0, O, A, 0, A, 0 },
            new[] { 0, O, O, O, 0, 0 },
            new[] { 0, 0, 0, 0, 0, 0 });
        Assert.True(logic.IsMatch(2, 2, 0, 4, 2, 0));
        // A straight join has no folds, so foldingPoint stays null rather than empty.
        Assert.Null(logic.foldingPoint);
    }

    [Fact]
    public void BothSidesWalledIsJoinedRoundTheTopWithTwoFolds()
    {
        GameLogic logic = Deal(
            new[] { 0, 0, 0, 0, 0, 0 },
            new[] { 0, O, A, O, A, 0 },
            new[] { 0, O, O, O, O, 0 },
            new[] { 0, 0, 0, 0, 0, 0 });
        // O sits between the blocks and a full row of O lies below, so the only route runs up
        // through the empty top row.
        Assert.True(logic.IsMatch(2, 1, 0, 4, 1, 0));
        Assert.Equal(2, logic.foldingPoint.Count);
        // The first fold's y is 0, the top row, so the border of empty cells serves as path space.
        Assert.Equal(0, logic.foldingPoint[0][1]);
    }

    [Fact]
    public void ALineNeedingThreeFoldsIsRefused()
    {
        GameLogic logic = Deal(
            new[] { O, O, O, O, O, O },
            new[] { O, A, 0, 0, O, O },
            new[] { O, O, O, 0, O, O },
            new[] { O, 0, 0, 0, O, O },
            new[] { O, 0, O, O, O, O },
            new[] { O, A, O, O, O, O });
        // The route right to (3,1), down to (3,3), left to (1,3) and down to (1,5) folds three
        // times, one more than allowed.
        Assert.False(logic.IsMatch(1, 1, 0, 1, 5, 0));
    }

    [Fact]
    public void ARemovedPairEmptiesItsCellsAndUpdatesTheCounts()
    {
        GameLogic logic = Deal(
            new[] { 0, 0, 0, 0, 0 },
            new[] { 0, A, A, B, 0 },
            new[] { 0, 0, 0, B, 0 },
            new[] { 0, 0, 0, 0, 0 });
        // Only the 6 cells inside the outer ring are counted: 4 blocks and 2 blank; both the A
        // pair and the B pair touch.
        Assert.Equal(4, logic.remainBlock);
        Assert.Equal(2, logic.blankBlockCount);
        Assert.Equal(2, logic.removableBlock);

        Assert.True(logic.IsMatch(1, 1, 0, 2, 1, 0));
        logic.RemoveBlocks(1, 1, 0, 2, 1, 0, false, false, true, false);

        Assert.True(logic.IsBlank(logic.GetBlockShape(1, 1, 0)));
        Assert.True(logic.IsBlank(logic.GetBlockShape(2, 1, 0)));
        Assert.Equal(2, logic.remainBlock);
        Assert.Equal(4, logic.blankBlockCount);
        // Removing A leaves 2 blocks, 4 blanks and only the B pair.
        Assert.Equal(1, logic.removableBlock);
    }

    [Fact]
    public void BlocksOfDifferentShapesAreNoPair()
    {
        GameLogic logic = Deal(
            new[] { 0, 0, 0, 0 },
            new[] { 0, A, B, 0 },
            new[] { 0, 0, 0, 0 });
        Assert.False(logic.IsMatch(1, 1, 0, 2, 1, 0));
        Assert.Equal(0, logic.removableBlock);
        Assert.Null(logic.GetHint());
    }

    [Fact]
    public void TheHintShowsAJoinablePair()
    {
        GameLogic logic = Deal(
            new[] { 0, 0, 0, 0, 0, 0 },
            new[] { 0, O, O, O, 0, 0 },
            new[] { 0, O, A, O, B, 0 },
            new[] { 0, O, O, O, 0, 0 },
            new[] { 0, A, 0, 0, B, 0 },
            new[] { 0, 0, 0, 0, 0, 0 });
        int[,] hint = logic.GetHint();
        Assert.NotNull(hint);
        // Each hint row holds x, y of one block; the walled-in A cannot be joined, so the hint is
        // the B pair at (4,2) and (4,4).
        Assert.Equal(new[] { 4, 2, 4, 4 }, new[] { hint[0, 0], hint[0, 1], hint[1, 0], hint[1, 1] });
    }

    [Fact]
    public void AShuffleLeavesAJoinablePair()
    {
        GameLogic logic = Deal(
            new[] { 0, 0, 0, 0, 0, 0 },
            new[] { 0, 1, O, 1, O, 0 },
            new[] { 0, O, 1, O, 1, 0 },
            new[] { 0, 1, O, 1, O, 0 },
            new[] { 0, O, 1, O, 1, 0 },
            new[] { 0, 0, 0, 0, 0, 0 });
        // Repeated because a shuffle is random; every deal must keep all 8 blocks and leave a
        // pair.
        for (int i = 0; i < 5; i++)
        {
            Run(logic.Shuffle(GameLogic.ShuffleType.PAID));
            Assert.NotNull(logic.GetHint());
            Assert.True(logic.removableBlock > 0);
            Assert.Equal(8, logic.remainBlock);
        }
    }

    [Fact]
    public void ADealFillsEveryBlockCellOfTheMapWithPairs()
    {
        var rows = new int[7][];
        for (int y = 0; y < rows.Length; y++)
        {
            rows[y] = new int[7];
            // Inside the ring x and y run 1..5, 25 cells; the 9 with x + y of 3, 6 or 9 stay
            // empty, leaving 16 block cells.
            for (int x = 1; x < 6 && y > 0 && y < 6; x++) rows[y][x] = (x + y) % 3 == 0 ? 0 : 1;
        }
        GameLogic logic = Deal(rows);

        var count = new Dictionary<int, int>();
        int cells = 0;
        for (int y = 0; y < 7; y++)
            for (int x = 0; x < 7; x++)
            {
                int shape = logic.GetBlockShape(x, y, 0);
                Assert.Equal(rows[y][x] == 1, logic.IsNormalBlock(shape));
                if (rows[y][x] == 1) cells++;
                if (logic.IsNormalBlock(shape)) count[shape] = count.TryGetValue(shape, out int n) ? n + 1 : 1;
            }
        // Every shape appears an even number of times, so the whole board can be cleared in pairs.
        Assert.All(count.Values, n => Assert.Equal(0, n % 2));
        Assert.Equal(cells, logic.remainBlock);
        Assert.Equal(25 - cells, logic.blankBlockCount);
    }
}
