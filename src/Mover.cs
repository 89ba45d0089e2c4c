/*
 * Moves an object between board tiles: at random intervals ChoosePosition picks an area from
 * TileManager's occupied tiles, releases the tiles held before, claims the new ones and sets a
 * world target, and Update walks toward it with a Perlin-noise sideways drift.
 */
using System.Collections.Generic;
using JetBrains.Annotations;
using UnityEngine;

public class Mover : MonoBehaviour
{
  private Rigidbody2D _rigid;
  private GameObject _player;

  public float Speed = 5;
  private Vector2 _targetPosition;
  private float _nextPosChange = 0f;

  public float MinMinTime = 1;
  public float MaxStationTime = 2;

  public float Noise = 5;

  public Vector2Int Size = new Vector2Int(1, 1);

  [NotNull] private List<int> _occupiedTiles;



  // Use this for initialization
  void Awake()
  {
    _occupiedTiles = new List<int>();
  }

  // Use this for initialization
  void Start()
  {
    _rigid = GetComponent<Rigidbody2D>();
  }

  void OnEnable()
  {
  }

  public void SetPosition(int idx)
  {
    _targetPosition = Tilemap.GetVector(idx) + (Vector2.left*8f) + (Vector2.down * 10f) + (Vector2)TileManager.Singleton.transform.position;
  }

  public void ChoosePosition()
  {
    var b = -1; // Board index of chosen field
    var occupied = TileManager.Singleton.GetOccupiedTiles();
    if (occupied.Count == 0)
    {
      b = 136;
    }
    else
    {
      // The int upper bound of Random.Range is excluded, so the hint is one of 136, 137, 152 and 153.
      b = Tilemap.AttachBox(occupied, 136 + (Random.Range(0, 2) * 16) + Random.Range(0, 2), Size.x, Size.y);
      // A negative index means no fit; returning before _nextPosChange is reset makes Update retry
      // on the next frame.
      if (b < 0)
      {
        Debug.Log("Could not find new position, staying in place.");

          return;
        }
    }

    _nextPosChange = Time.time + Random.Range(MinMinTime, MaxStationTime);

    // Freeing before occupying keeps tiles shared by the old and new areas owned by this object.
    Free(_occupiedTiles);

    _occupiedTiles = Tilemap.GetArea(b, Size.x, Size.y);

    Occupy(_occupiedTiles);

    SetPosition(b);
  }

  private void Occupy([NotNull] IEnumerable<int> tiles)
  {
    foreach (var tile in tiles)
    {
      TileManager.Singleton.Tiles[tile] = gameObject;
    }
  }

  private void Free([NotNull] IEnumerable<int> tiles)
  {
    foreach (var tile in tiles)
    {
      TileManager.Singleton.Tiles[tile] = null;
    }
  }

  // Update is called once per frame
  void Update()
  {
    if (Time.time > _nextPosChange)
    {
      ChoosePosition();
    }

    var dir = _targetPosition - (Vector2)transform.position;
    var dist = dir.magnitude;
    dir.Normalize();
    // The sideways term is the unit perpendicular times noise, so noise 0.5 makes the step about
    // 1.12 times Speed.
    var dNoise = dir +
                 (Vector2.Perpendicular(dir) *
                  Mathf.PerlinNoise(transform.position.x * 0.4f, transform.position.y * 0.4f));
    var delta = ((Vector3)dNoise * Time.deltaTime * Speed);

    // Snaps onto the target when the step would pass it, so it stops there.
    if (delta.magnitude > dist)
    {
      transform.position = _targetPosition;
    }

    else transform.position = transform.position + delta;
  }
}
