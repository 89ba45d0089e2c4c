using UnityEngine;

public static class GridExtensions
{
  /// <summary>
  /// Returns the points rounded to the nearest multiple of gridSize / pixelsPerUnit units on both
  /// axes. Example: with 8 and 32 that is a quarter unit, so (1.1, -0.3) becomes (1.0, -0.25).
  /// </summary>
  public static Vector2[] ToGrid(this Vector2[] points, int pixelsPerUnit, int gridSize)
  {
    var step = (float) gridSize / pixelsPerUnit;
    var snapped = new Vector2[points.Length];
    for (var i = 0; i < points.Length; i++)
    {
      snapped[i] = new Vector2(Mathf.Round(points[i].x / step) * step, Mathf.Round(points[i].y / step) * step);
    }

    return snapped;
  }
}
