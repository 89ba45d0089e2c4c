/*
 * Instantiates Prefab at SpawnPoint as a child of this object at random intervals, up to
 * MaxCurrenltyAlive children at once, and hands each a tile index through its Mover. The index
 * comes from Tilemap.AttachBox, checked against the tiles TileManager marks occupied and sized by
 * the prefab's Mover.Size. AttachBox returns a tile whose box overlaps none of the occupied tiles.
 */
using System;
using UnityEngine;

public class Spawner : MonoBehaviour
{
    private float nextSpawnTime;
    public float IntervalMin = 3f;
    public float IntervalMax = 5f;
    public float MaxCurrenltyAlive = 30f;

    public float InitialDelay = 10;

    public GameObject Prefab;
    public Transform SpawnPoint;

    private Mover _prefabMover;

    public int LastSpawn;

    void Start()
    {
        if (SpawnPoint == null)
        {
            SpawnPoint = transform;
        }

        // -1 marks that nothing has spawned yet, which forces the first spawn onto LowTwoFifth.
        LastSpawn = -1;

        if (Prefab != null)
        {
            // The prefab's Mover is read only for its Size; Update spawns nothing without it.
            _prefabMover = Prefab.GetComponent<Mover>();
        }

        // With the defaults, the first spawn comes 13 s after Start: 10 s of delay plus
        // IntervalMin of 3 s.
        nextSpawnTime = Time.time + InitialDelay + IntervalMin;
    }

    // Update is called once per frame
    void Update()
    {        
        if (Prefab == null) { return; }
        if (_prefabMover == null) { return; }
        
        // childCount counts every direct child, which includes each spawned object still alive.
        if (Time.time > nextSpawnTime && transform.childCount < MaxCurrenltyAlive)
        {            
            int pos;

            // AttachBox needs a body to attach to, so an empty grid starts again at LowTwoFifth.
            if (LastSpawn < 0 || TileManager.Singleton.Occupied.Count == 0)
            {
                pos = Tilemap.LowTwoFifth;
                Debug.Log($"First Spawn at {pos}");
            }
            else
            {
                pos = Tilemap.AttachBox(TileManager.Singleton.Occupied, Tilemap.LowTwoFifth + (Tilemap.Width * UnityEngine.Random.Range(0, 1)) + UnityEngine.Random.Range(0, 1), _prefabMover.Size.x, _prefabMover.Size.y);

                if (pos < 0)
                {
                    // When AttachBox finds no spot, nextSpawnTime is left unchanged, so the
                    // attempt repeats next frame.
                    return;
                }
            }

            LastSpawn = pos;

            // The next interval is drawn between IntervalMin and IntervalMax.
            nextSpawnTime = Time.time + UnityEngine.Random.Range(IntervalMin, IntervalMax);

            var member = Instantiate(Prefab);
            member.transform.position = SpawnPoint.position;
            member.transform.rotation = SpawnPoint.rotation;
            member.transform.parent = transform;

            // The tile index goes to the new object's own Mover, not to the cached prefab one.
            member.GetComponent<Mover>().SetPosition(pos);
        }        
    }
}
