/*
 * Holds the object's edge colliders and, through ToGrid, rewrites their points with the pixel and
 * grid settings; runs in edit mode too.
 */
using UnityEngine;

[RequireComponent(typeof(EdgeCollider2D))]
[ExecuteInEditMode]
public class Ground : MonoBehaviour
{
  public EdgeCollider2D[] EdgeColliders;

  public int PixelsPerUnit = 32;
  public int GridSize = 8;

  public bool IsOneWay = true;

	// Use this for initialization
	void Start ()
	{
	  EdgeColliders = GetComponents<EdgeCollider2D>();
	}
	
	// Update is called once per frame
	void Update ()
	{
	}

  public void ToGrid()
  {
    // Re-read so colliders added since Start are also snapped.
    EdgeColliders = GetComponents<EdgeCollider2D>();
    if (EdgeColliders == null) return;
    foreach (var edgeCollider2D in EdgeColliders)
    {
      edgeCollider2D.points = edgeCollider2D.points.ToGrid( PixelsPerUnit, GridSize );
    }
  }
 }
