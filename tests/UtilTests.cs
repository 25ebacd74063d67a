/*
 * Exercises the hex-grid helpers in Util, the PathFinderFast search over six per-direction weight
 * grids, and the save-file round trip through StringCipher and DialogSave. The geometry test
 * temporarily shrinks the static map size and blocks one axis grid cell, then restores both in a
 * finally block so later tests see the game's values. The path tests build their own grids with
 * OpenGrids and SetHex and pass them to the finder through Finder, so each test controls every
 * weight it relies on.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using AStar;
using HexMap;
using UnityEngine;
using Xunit;
using PathFinderNode = AStar.PathFinderFast.PathFinderNode;

namespace Tests
{
    /// <summary>
    /// The rules the jobs rest on: hex geometry, path finding and the save file's encryption.
    /// </summary>
    public class UtilTests
    {
        [Fact]
        public void DistanceAndAdjacencyOnBothRowParitiesAndAtTheMapEdge()
        {
            // Neighbours in directions 1..6 (NE, E, SE, SW, W, NW); odd rows sit half a hex to the right.
            int[,] even = { { 4, 5 }, { 5, 4 }, { 4, 3 }, { 3, 3 }, { 3, 4 }, { 3, 5 } };
            // Odd rows shift the north and south neighbours one column east. For example, NE from
            // (4,4) is (4,5), but NE from (4,5) is (5,6).
            int[,] odd = { { 5, 6 }, { 5, 5 }, { 5, 4 }, { 4, 4 }, { 3, 5 }, { 4, 6 } };
            foreach ((HexCoordinates hex, int[,] expected) in new[] { (Hex(4, 4), even), (Hex(4, 5), odd) })
            {
                for (int d = 1; d <= 6; d++)
                {
                    HexCoordinates next = Util.GetAdjacentHex(hex, d);
                    Assert.Equal((expected[d - 1, 0], expected[d - 1, 1]), (next.Col, next.Row));
                    // Each neighbour must be at distance 1, report back the direction used, and
                    // lead back to the start through the opposite direction.
                    Assert.Equal(1f, Util.HexOffsetDistance(hex, next));
                    Assert.Equal(d, Util.GetHexDirectionAdjacent(hex, next));
                    Assert.True(Util.GetAdjacentHex(next, Util.OppositeDirection(d)).Equals(hex));
                }
                // Callers step round with d + 1 and d - 1.
                Assert.True(Util.GetAdjacentHex(hex, 7).Equals(Util.GetAdjacentHex(hex, 1)));
                Assert.True(Util.GetAdjacentHex(hex, 0).Equals(Util.GetAdjacentHex(hex, 6)));
                // Indices 1 to 12 must give twelve distinct hexes, all at distance 2, which is the
                // whole radius-2 ring.
                List<HexCoordinates> ring = Enumerable.Range(1, 12).Select(i => Util.GetAdjacentHex_Radius2(hex, i)).ToList();
                Assert.All(ring, h => Assert.Equal(2f, Util.HexOffsetDistance(hex, h)));
                Assert.Equal(12, ring.Select(h => (h.Col, h.Row)).Distinct().Count());
            }
            Assert.Equal(3f, Util.HexOffsetDistance(4, 4, 6, 5));
            Assert.Equal(6f, Util.HexOffsetDistance(2, 1, 2, 7));
            Assert.False(Util.IsHexAdjacent(Hex(4, 4), Hex(5, 5)));
            Assert.True(Util.IsHexAdjacent(Hex(4, 5), Hex(5, 6)));
            // A hex is not adjacent to itself unless the third argument is true.
            Assert.False(Util.IsHexAdjacent(Hex(4, 4), Hex(4, 4)));
            Assert.True(Util.IsHexAdjacent(Hex(4, 4), Hex(4, 4), true));

            // The map size and this cell are shared static state, so their values are saved here
            // and put back in the finally block.
            int cols = MapManager.MapCols;
            int rows = MapManager.MapRows;
            int cell = GameGlobal.GridLocation(1, 0);
            byte weight = GameGlobal.GridClearAX2[cell];
            try
            {
                MapManager.MapCols = 8;
                MapManager.MapRows = 6;
                // The axis cannot enter (1,0) moving east.
                GameGlobal.GridClearAX2[cell] = (byte)MovementWeight.Impassable;
                // With the third argument true, steps that leave the 8 by 6 map give null: west or
                // NW from column 0, and east or NE off the last column or row.
                Assert.Null(Util.GetAdjacentHex(Hex(0, 0), 4, true));
                Assert.Null(Util.GetAdjacentHex(Hex(0, 1), 5, true));
                Assert.Null(Util.GetAdjacentHex(Hex(7, 5), 2, true));
                Assert.Null(Util.GetAdjacentHex(Hex(6, 5), 1, true));
                // (7,4) is an even row, so NE stays in column 7 and reaches row 5, which is still
                // on the map.
                Assert.Equal(5, Util.GetAdjacentHex(Hex(7, 4), 1, true).Value.Row);
                // Moving east into the blocked (1,0) gives null only when the check is on; with
                // false the same step returns column 1.
                Assert.Null(Util.GetAdjacentHex(Hex(0, 0), 2, true));
                Assert.Equal(1, Util.GetAdjacentHex(Hex(0, 0), 2, false).Value.Col);
                // Each count is one more than the on-map neighbours: (0,0) has 2, (7,4) has 5 and
                // (7,5) has 2.
                Assert.Equal(3, Util.GetHexCircle(Hex(0, 0), 1).Count);
                Assert.Equal(6, Util.GetHexCircle(Hex(7, 4), 1).Count);
                Assert.Equal(3, Util.GetHexCircle(Hex(7, 5), 1).Count);
            }
            finally
            {
                MapManager.MapCols = cols;
                MapManager.MapRows = rows;
                GameGlobal.GridClearAX2[cell] = weight;
            }
        }

        [Fact]
        public void PathGoesAroundImpassableHexesAndThereIsNoneToACutOffGoal()
        {
            byte[][] grids = OpenGrids();
            for (int row = 0; row <= 4; row++)
            {
                // The wall runs through rows 0 to 4, so row 5 is the nearest gap.
                SetHex(grids, 4, row, MovementWeight.Impassable);
            }
            // (3,7) cannot be entered moving east (grid 2), only from its other sides.
            grids[1][GameGlobal.GridLocation(3, 7)] = (byte)MovementWeight.Impassable;
            PathFinderFast finder = Finder(grids);

            // The wall in column 4 is passed at row 5: 7 steps of 30, goal first, start last.
            List<PathFinderNode> path = finder.FindPath(Hex(2, 2), Hex(6, 2));
            // Eight nodes means seven steps plus the start.
            Assert.Equal(8, path.Count);
            // G sums the step costs, 30 for each clear hex entered.
            Assert.Equal(7 * 30, path[0].G);
            Assert.Equal((6, 2), (path[0].X, path[0].Y));
            Assert.Equal((2, 2), (path[7].X, path[7].Y));
            for (int i = 0; i < path.Count - 1; i++)
            {
                Assert.True(Util.IsHexAdjacent(Hex(path[i].X, path[i].Y), Hex(path[i + 1].X, path[i + 1].Y)));
                // Each node's PX and PY point to the following list entry, which is how the list
                // runs back from goal to start.
                Assert.Equal((path[i + 1].X, path[i + 1].Y), (path[i].PX, path[i].PY));
                Assert.False(path[i].X == 4 && path[i].Y <= 4);
            }

            // The direct east step into (3,7) is blocked, so the path from (2,7) takes two steps,
            // giving 3 nodes. From (4,7) the westward step is allowed, giving 2 nodes.
            Assert.Equal(3, finder.FindPath(Hex(2, 7), Hex(3, 7)).Count);
            Assert.Equal(2, finder.FindPath(Hex(4, 7), Hex(3, 7)).Count);

            // The finder reads the grids it was given, so walling the goal in takes effect at once.
            for (int d = 1; d <= 6; d++)
            {
                HexCoordinates next = Util.GetAdjacentHex(Hex(6, 2), d);
                // SetHex blocks each ring hex in all six grids, so no direction can reach the
                // goal.
                SetHex(grids, next.Col, next.Row, MovementWeight.Impassable);
            }
            Assert.Empty(finder.FindPath(Hex(2, 2), Hex(6, 2)));
            // (6,5) is still reachable in six steps, so the failure above comes from the blocked
            // goal ring alone.
            Assert.Equal(7, finder.FindPath(Hex(2, 2), Hex(6, 5)).Count);
        }

        [Fact]
        public void MinefieldIsCrossedWhenCheapestAndAvoidedWhenAsked()
        {
            byte[][] grids = OpenGrids();
            for (int row = 0; row <= 9; row++)
            {
                SetHex(grids, 4, row, MovementWeight.Minefield);
            }
            PathFinderFast finder = Finder(grids);

            List<PathFinderNode> through = finder.FindPath(Hex(2, 2), Hex(6, 2));
            Assert.Equal(5, through.Count);
            // The route through the field is three clear steps at 30 and one minefield hex at 120,
            // 210 in total. The detour costs 510.
            Assert.Equal(3 * 30 + 120, through[0].G);
            Assert.Contains(through, n => n.X == 4);

            // Around the field's end by (3,9), (4,10), (5,10): 17 steps.
            List<PathFinderNode> around = finder.FindPath(Hex(2, 2), Hex(6, 2), true);
            Assert.Equal(18, around.Count);
            Assert.Equal(17 * 30, around[0].G);
            Assert.DoesNotContain(around, n => n.X == 4 && n.Y <= 9);
        }

        [Fact]
        public void EncryptedAndPlainJsonSavesBothLoadThroughDialogSave()
        {
            ScenarioSave save = new ScenarioSave { ScenarioName = "Gazala – 1942", ScenarioMap = 2, OddsAX = 70, BorderHex1 = new HexSave(3, 5) };
            // Written as SaveScenario writes it.
            string json = Util.JsonRemoveEmpty(JsonUtility.ToJson(save, true));
            string encrypted = StringCipher.Encrypt(json, GameGlobal.EncryptKey);
            // The cipher text must not contain the plain name.
            Assert.DoesNotContain("Gazala", encrypted);
            Assert.Equal(json, StringCipher.Decrypt(encrypted, GameGlobal.EncryptKey));

            foreach (string text in new[] { json, encrypted })
            {
                // The same loader takes both the plain JSON and the encrypted text.
                ScenarioSave loaded = DialogSave.GetScenarioSave(text);
                Assert.Equal("Gazala – 1942", loaded.ScenarioName);
                Assert.Equal(2, loaded.ScenarioMap);
                Assert.Equal(70, loaded.OddsAX);
                Assert.Equal((3, 5), (loaded.BorderHex1.Col, loaded.BorderHex1.Row));
                // Empty lists come back empty, not null.
                Assert.Empty(loaded.Units);
            }
        }

        private static HexCoordinates Hex(int col, int row)
        {
            return HexCoordinates.FromOffsetCoordinates(col, row);
        }

        // Six direction grids of the game's size, every hex clear.
        private static byte[][] OpenGrids()
        {
            byte[][] grids = new byte[6][];
            for (int d = 0; d < 6; d++)
            {
                grids[d] = new byte[GameGlobal.GridCols * GameGlobal.GridRows];
                Array.Fill(grids[d], (byte)MovementWeight.Clear);
            }
            return grids;
        }

        /// <summary>
        /// Writing the weight into all six direction grids makes the cost apply whichever side the
        /// hex is entered from.
        /// </summary>
        private static void SetHex(byte[][] grids, int col, int row, MovementWeight weight)
        {
            foreach (byte[] grid in grids)
            {
                grid[GameGlobal.GridLocation(col, row)] = (byte)weight;
            }
        }

        private static PathFinderFast Finder(byte[][] grids)
        {
            // The grids are passed in index order, so grids[1] is read as the east-moving grid.
            return new PathFinderFast(grids[0], grids[1], grids[2], grids[3], grids[4], grids[5]);
        }
    }
}
