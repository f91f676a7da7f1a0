/*
 * Builds a 5×5 navigation grid crossed by one wall, lets it fill a passibility table, then runs
 * the path search as a coroutine and pumps frames until its callback returns a path or ten seconds
 * pass. The path must get from (0,0) to (4,0) through the wall's one gap and touch no unwalkable
 * cell.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    public class PathFinderTests : World
    {
        [Fact]
        public void FindsAPathAroundABlockedCell()
        {
            NavGrid grid = new GameObject("NavGrid").AddComponent<NavGrid>();
            grid.width = 5;
            grid.height = 5;
            grid.spacingHor = 1f;
            grid.spacingVer = 1f;
            // a wall above the middle row's cells 0..3 (x = -2.5..0.5 at z = -0.5): only cell 4 is free
            BoxCollider wall = new GameObject("Wall").AddComponent<BoxCollider>();
            wall.transform.position = new Vector3(-1f, 1f, -0.5f);
            wall.size = new Vector3(3.8f, 0.5f, 0.5f);
            List<List<PositionAndPassibility>> points = new List<List<PositionAndPassibility>>();
            NavGrid.GetPassibilityList(points);
            // The row 2 asserts come only after three frames, the time the grid is given to fill
            // points.
            Engine.RunFrames(3);
            Assert.Equal(PassibilityPower.notWalkable, points[2][0].passibility);
            Assert.Equal(PassibilityPower.walkable, points[2][4].passibility);

            List<NavPos> path = null;
            // Only the callback sets path, so null means the search is still running.
            grid.StartCoroutine(PathFinder.FindPath(new NavPos(0, 0), new NavPos(4, 0), points, grid, grid.gameObject, (mover, found) => path = found));
            System.DateTime deadline = System.DateTime.Now.AddSeconds(10);
            while (path == null && System.DateTime.Now < deadline)
            {
                Engine.Frame();
                System.Threading.Thread.Sleep(1);
            }

            Assert.Empty(Engine.Errors);
            Assert.NotNull(path);
            Assert.Equal(new NavPos(0, 0), path.First());
            Assert.Equal(new NavPos(4, 0), path.Last());
            // Row 2 is blocked in cells 0 to 3, so every route from row 0 to row 4 has to cross it
            // at cell 4.
            Assert.Contains(new NavPos(2, 4), path);
            Assert.DoesNotContain(path, p => points[p.iIndex][p.jIndex].passibility == PassibilityPower.notWalkable);
        }
    }
}
