/*
 * Enemy tests cover the spawner placing movers on the 320-tile grid and the static Tilemap index
 * arithmetic. The expected lists show a grid 16 tiles wide and 20 high, with index = row * 16 +
 * column, so row 19 starts at 304. Spawner tests run time and read tile ownership through
 * TileManager.Singleton.Tiles, while Tilemap tests call the static methods directly.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class EnemyTests : SceneTest
{
    /// <summary>
    /// Lists, in ascending order, every tile index whose owner is the mover's object.
    /// </summary>
    static int[] TilesOf(Mover mover) =>
        Enumerable.Range(0, 320).Where(i => TileManager.Singleton.Tiles[i] == mover.gameObject).ToArray();

    [Fact]
    public void SpawnerSendsEnemiesOntoFreeTiles()
    {
        var tiles = Add<TileManager>("TileManager");
        var spawner = Add<Spawner>("Spawner", 0, 12);
        spawner.transform.parent = tiles.transform;
        spawner.InitialDelay = 1;
        spawner.IntervalMin = 1;
        spawner.IntervalMax = 1.2f;
        var enemy = Prefab("Enemy");
        var prefabMover = enemy.AddComponent<Mover>();
        prefabMover.Size = new Vector2Int(2, 2);
        prefabMover.MinMinTime = 100;
        prefabMover.MaxStationTime = 100;
        spawner.Prefab = enemy;

        // With a 1 s initial delay and a 1 to 1.2 s interval, no enemy is expected by 1.9 s and
        // one by 2.2 s.
        Run(1.9f);
        Assert.Empty(spawner.GetComponentsInChildren<Mover>());

        Run(0.3f);
        var first = Assert.Single(spawner.GetComponentsInChildren<Mover>());
        // 136 is column 8, row 8; a 2×2 mover covers it, its right neighbour 137 and the two tiles
        // below, 152 and 153.
        Assert.Equal(new[] { 136, 137, 152, 153 }, TilesOf(first));
        Assert.Equal(TilesOf(first), tiles.Occupied);
        var start = first.transform.position.y;
        Run(0.5f);
        // The mover is expected to have moved at least one unit down without passing y -2.
        Assert.InRange(first.transform.position.y, -2f, start - 1);

        Run(1.5f);
        var second = spawner.GetComponentsInChildren<Mover>()[1];
        Assert.NotEqual(first, second);
        Assert.Equal(4, TilesOf(first).Length);
        Assert.Equal(4, TilesOf(second).Length);
    }

    [Fact]
    public void SpawnerStartsAgainOnAnEmptyGrid()
    {
        var tiles = Add<TileManager>("TileManager");
        var spawner = Add<Spawner>("Spawner");
        spawner.transform.parent = tiles.transform;
        spawner.InitialDelay = 0;
        spawner.IntervalMin = 0.5f;
        spawner.IntervalMax = 0.5f;
        spawner.Prefab = Prefab("Enemy");
        spawner.Prefab.AddComponent<Mover>();

        Run(0.6f);
        // Destroying the only enemy empties the grid; a new one is expected within the next 0.5 s
        // interval.
        Object.Destroy(spawner.GetComponentInChildren<Mover>().gameObject);
        Run(0.5f);
        Assert.Single(spawner.GetComponentsInChildren<Mover>());
    }

    [Fact]
    public void TilemapRules()
    {
        // Areas are clipped at the grid's right and bottom edges.
        Assert.Equal(new[] { 14, 15, 30, 31 }, Tilemap.GetArea(14, 3, 2));
        // Starting on row 19, the last row, three rows clip to one, leaving 304 and 305.
        Assert.Equal(new[] { 304, 305 }, Tilemap.GetArea(0, 19, 2, 3));
        Assert.Equal(0, Tilemap.GetIdx(16, 0));

        var frame = Tilemap.GetInsideFrame(17, 3, 3);
        // The frame of the 3×3 block at 17 (rows 1 to 3, columns 1 to 3), without its centre 34.
        Assert.Equal(new[] { 17, 18, 19, 33, 35, 49, 50, 51 }, frame);
        Assert.Equal(frame, Tilemap.GetOutsideFrame(34, 1, 1));
        Assert.Equal(new[] { 16, 17, 32, 33, 48, 49 }, Tilemap.GetOutsideFrame(32, 1, 1));
        Assert.Equal(new[] { 4, 5, 6, 20, 21, 22 }, Tilemap.GetOutsideFrame(5, 1, 1));

        Assert.Equal(new[] { 1, 16 }, Tilemap.GetOrthoNeighbours(0));
        Assert.Equal(new[] { 17 }, Tilemap.GetDiagonalNeighbours(0));
        // 319 is the bottom-right corner, so only three neighbours exist.
        Assert.Equal(new[] { 318, 303, 302 }, Tilemap.GetAllNeighbours(319));

        // 35 and 37 lie on row 2 and 67 on row 4; the corners of their box are 35, 37, 67 and 69.
        Assert.Equal(new[] { 35, 37, 67, 69 }, Tilemap.GetAABB(new[] { 67, 37, 35 }.ToList()));
        Assert.Equal(frame, Tilemap.GetInsideBoundary(Tilemap.GetArea(17, 3, 3)));
        // The outside boundary of 34 is its four orthogonal neighbours; the result is sorted
        // because its order is not asserted.
        Assert.Equal(new[] { 18, 33, 35, 50 }, Tilemap.GetOutsideBoundary(new[] { 34 }.ToList()).OrderBy(i => i));
    }

    [Fact]
    public void AttachBoxTouchesNoBodyTile()
    {
        var body = Tilemap.GetArea(136, 2, 2);
        // AttachBox is tried twenty times because its choice may vary; a negative result means no
        // place was found and is skipped.
        for (var i = 0; i < 20; i++)
        {
            var box = Tilemap.AttachBox(body, 136, 2, 2);
            if (box < 0) continue;
            Assert.Empty(Tilemap.GetArea(box, 2, 2).Intersect(body));
        }

        // Empty input is expected to give -1 from both overloads.
        Assert.Equal(-1, Tilemap.AttachBox(new System.Collections.Generic.List<int>(), 136, 1, 1));
        Assert.Equal(-1, Tilemap.AttachBox(new System.Collections.Generic.List<int>(), 1, 1));
    }
}
