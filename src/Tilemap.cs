/*
 * Index arithmetic for a grid of 16 columns and 20 rows stored row by row, where index = row × 16
 * + column and row 0 is the north edge. It offers neighbour lookups, rectangular areas and frames
 * clipped to the grid, and bounding boxes and boundaries of index sets. AttachBox random-walks
 * from a tile to find a spot where a width × height box touches none of a body's tiles. All
 * members are static and work on plain int indices and List<int> sets.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using JetBrains.Annotations;
using UnityEngine;

public static class Tilemap
{
    public const int Width = 16;
    public const int Height = 20;

    /// <summary>
    /// Also used as the last column index and as the step limit of the AttachBox walk.
    /// </summary>
    public const int SearchDepth = 15;

    public const int Middle = 168;
    public const int LowThird = 104;
    public const int LowTwoFifth = 136;

    public static int LastRow => (Height - 1);
    public static int FirstRow => 0;
    public static int FirstCol => 0;
    /// <summary>
    /// Equal to SearchDepth, 15, which is also Width - 1.
    /// </summary>
    public static int LastCol => SearchDepth;

    #region Simple methods
    /// <summary>
    /// No bounds checks: GetNorth of a top-row tile is negative; the collection methods below do
    /// the clipping.
    /// </summary>
    public static int GetNorth(int idx) => (idx - Width);

    public static int GetSouth(int idx) => (idx + Width);

    public static int GetWest(int idx) => (idx - 1);

    public static int GetEast(int idx) => (idx + 1);

    public static int GetNorthWest(int idx) => GetNorth(idx) - 1;

    public static int GetSouthWest(int idx) => GetSouth(idx) - 1;

    public static int GetNorthEast(int idx) => GetNorth(idx) + 1;

    public static int GetSouthEast(int idx) => GetSouth(idx) + 1;

    /// <summary>
    /// x is the column and y the row; index 37 gives (5, 2).
    /// </summary>
    public static Vector2 GetVector(int idx) => new Vector2(idx % Width, idx / Width);
    /// <summary>
    /// x is wrapped modulo Width but y is not, so GetIdx(17, 0) is 1, while a y past the last row
    /// gives 320 or more.
    /// </summary>
    public static int GetIdx(Vector2Int v) => v.y * Width + (v.x % Width);
    public static int GetIdx(int x, int y) => y * Width + (x % Width);

    public static int GetRow(int idx) => idx / Width;
    public static int GetCol(int idx) => idx % Width;

    #endregion

    #region Collection methods
    [NotNull]
    public static List<int> GetArea(int idx, int width, int height)
    {
        var lst = new List<int>();

        int col = GetCol(idx);
        int row = GetRow(idx);

        // Rows past the bottom and columns past the right edge end their loop, so the area is
        // clipped to the grid. Example: index 14 (column 14) with width 4 keeps only columns 14
        // and 15.
        for (var i = 0; i < height; i++)
        {
            int r = row + i;
            if (r > LastRow) { break; }
            if (r < FirstRow) { continue; }

            for (var j = 0; j < width; j++)
            {
                int c = col + j;
                if (c > LastCol) { break; }
                if (c < FirstCol) { continue; }

                lst.Add(GetIdx(c, r));
            }
        }

        return lst;
    }

    [NotNull]
    public static List<int> GetArea(int x, int y, int width, int height) => GetArea(GetIdx(x, y), width, height);

    /// <summary>
    /// A box on the top row or left column has no tile beyond that edge, so its frame starts on the
    /// box's own row or column; GetInsideFrame counts those grid-edge tiles as frame.
    /// </summary>
    [NotNull]
    public static List<int> GetOutsideFrame(int idx, int width, int height) => GetInsideFrame(
        GetIdx(Math.Max(GetCol(idx) - 1, FirstCol), Math.Max(GetRow(idx) - 1, FirstRow)),
        width + 1 + Math.Min(GetCol(idx), 1), height + 1 + Math.Min(GetRow(idx), 1));

    [NotNull]
    public static List<int> GetInsideFrame(int idx, int width, int height)
    {
        var lst = new List<int>();

        var col = GetCol(idx);
        var row = GetRow(idx);

        for (var i = 0; i < height; i++)
        {
            int r = row + i;
            if (r > LastRow) { break; }
            if (r < FirstRow) { continue; }

            for (var j = 0; j < width; j++)
            {
                int c = col + j;

                if (c > LastCol) { break; }
                if (c < FirstCol) { continue; }

                // A cell is frame if it lies on the box's first or last column or row, or on the
                // grid's edge; the four branches add the same index and differ only in the reason.
                // Example: a 3×3 box at column 0, row 0 yields 8 tiles, all but the centre.
                if (j == 0 || c == FirstCol)
                {
                    lst.Add(GetIdx(c, r));
                }
                else if (j == width - 1 || c == LastCol)
                {
                    lst.Add(GetIdx(c, r));
                }
                else if (i == 0 || r == FirstRow)
                {
                    lst.Add(GetIdx(c, r));
                }
                else if (i == height - 1 || r == LastRow)
                {
                    lst.Add(GetIdx(c, r));
                }
            }
        }

        return lst;
    }

    [NotNull]
    public static List<int> GetOrthoNeighbours(int idx)
    {
        var lst = new List<int>();

        var col = GetCol(idx);
        var row = GetRow(idx);

        // The order is west, east, north, south; a corner tile yields two neighbours and an
        // interior tile four.
        if (col != FirstCol) { lst.Add(GetWest(idx)); }
        if (col != LastCol) { lst.Add(GetEast(idx)); }
        if (row != FirstRow) { lst.Add(GetNorth(idx)); }
        if (row != LastRow) { lst.Add(GetSouth(idx)); }

        return lst;
    }

    [NotNull]
    public static List<int> GetDiagonalNeighbours(int idx)
    {
        var lst = new List<int>();

        var col = GetCol(idx);
        var row = GetRow(idx);

        // A diagonal is added only when the tile is off both the matching column edge and row
        // edge, so a corner tile gets one.
        if (col != FirstCol)
        {
            if (row != FirstRow) { lst.Add(GetNorthWest(idx)); }
            if (row != LastRow) { lst.Add(GetSouthWest(idx)); }
        }

        if (col != LastCol)
        {
            if (row != FirstRow) { lst.Add(GetNorthEast(idx)); }
            if (row != LastRow) { lst.Add(GetSouthEast(idx)); }
        }

        return lst;
    }
    
    [NotNull]
    public static List<int> GetAllNeighbours(int idx)
    {
        var dst = new List<int>();
        var lst = GetOrthoNeighbours(idx);
        var lst2 = GetDiagonalNeighbours(idx);

        // Orthogonal neighbours come first, then diagonal ones, up to eight in all.
        dst.AddRange(lst);
        dst.AddRange(lst2);

        return dst;
    }
    #endregion

    #region Multi element methods
    [NotNull]
    public static List<int> GetAABB([NotNull] List<int> lst)
    {
        // Sorts the caller's list in place; the order does not affect the result.
        lst.Sort();

        var tmpX0 = Width;
        var tmpX1 = 0;
        var tmpY0 = Height;
        var tmpY1 = 0;

        foreach (int idx in lst)
        {
            var col = GetCol(idx);
            var row = GetRow(idx);

            // Negative indices give a negative column or row and are skipped, as are rows past the
            // bottom.
            if (col > LastCol || col < FirstCol) { continue; }
            if (row > LastRow || row < FirstRow) { continue; }

            if (tmpX0 > col) { tmpX0 = col; }
            if (tmpY0 > row) { tmpY0 = row; }
            if (tmpX1 < col) { tmpX1 = col; }
            if (tmpY1 < row) { tmpY1 = row; }
        }

        var dst = new List<int>();

        // Corners come in the order top-left, top-right, bottom-left, bottom-right. With no
        // in-grid index the start values remain, and the result is 320, 320, 0, 0.
        dst.Add(GetIdx(tmpX0, tmpY0));
        dst.Add(GetIdx(tmpX1, tmpY0));
        dst.Add(GetIdx(tmpX0, tmpY1));
        dst.Add(GetIdx(tmpX1, tmpY1));

        return dst;
    }

    [NotNull]
    public static List<int> GetInsideBoundary([NotNull] List<int> lst)
    {
        // Again sorts the caller's list in place; the result follows that ascending order.
        lst.Sort();

        var dst = new List<int>();

        var set = new HashSet<int>(lst);

        foreach (int idx in lst)
        {
            var neighbours = GetOrthoNeighbours(idx);

            bool HasBoundary(int nidx)
            {
                return (!set.Contains(nidx));
            }

            // A tile counts when any orthogonal neighbour is outside the set. The grid edge itself
            // does not count, since off-grid neighbours are never listed. Example: in a full 3×3
            // block only the centre is left out.
            bool bBoundary = neighbours.Any(HasBoundary);

            if (bBoundary) { dst.Add(idx); }
        }

        return dst;
    }

    [NotNull]
    public static List<int> GetOutsideBoundary([NotNull] List<int> lst)
    {
        lst.Sort();
        var dst = new HashSet<int>();

        var set = new HashSet<int>(lst);

        foreach (int idx in lst)
        {
            var neighbours = GetOrthoNeighbours(idx);

            bool HasBoundary(int nidx)
            {
                return (!set.Contains(nidx));
            }

            // The HashSet drops tiles shared by several members, so each outside tile appears
            // once; the returned order is that of the set, not sorted.
            dst.UnionWith(neighbours.Where(HasBoundary));
        }

        return dst.ToList();
    }
    #endregion

    public static int AttachBox([NotNull] List<int> body, int width, int height)
    {
        // An empty body offers no start tile, so -1 is returned.
        if (body.Count == 0) { return -1; }

        System.Random rnd = new System.Random();
        // The start tile is drawn at random from the body.
        var start = body[rnd.Next(0, body.Count)];
        return AttachBox(body, start, width, height);
    }

    public static int AttachBox([NotNull] List<int> body, int start, int width, int height)
    {
        if (body.Count == 0) { return -1; }

        var bodySet = new HashSet<int>(body);
        System.Random rnd = new System.Random();

        var result = start;
        int loop = 0;

        while (true)
        {
            // The walk makes at most 16 steps, with loop running from 0 to 15, before giving up
            // with -1.
            if (loop++ > SearchDepth) { Debug.Log($"Search depth exceeded"); break; }

            var n = GetOrthoNeighbours(result);
            if (n.Count > 0)
            {
                // Each step moves to a random orthogonal neighbour, so the walk can wander away
                // from the body as well as across it.
                result = n[rnd.Next(0, n.Count)];
            }
            else
            {
                continue;
            }

            // Tiles of the body are stepped over, not accepted.
            if (bodySet.Contains(result)) { continue; }

            // The box extends right and down from the candidate, clipped to the grid, and must
            // share no tile with the body; it need not sit beside the body.
            var insideFrame = GetArea(result, width, height);
            if (insideFrame.Any(elem => bodySet.Contains(elem))) { continue; }

            return result;
        }

        return -1;
    }

    public static bool IsInside(int needle, [NotNull] List<int> haystack)
    {
        // A linear scan; an empty haystack gives false.
        foreach (int item in haystack)
        {
            if (needle == item) { return true; }
        }

        return false;
    }
}
