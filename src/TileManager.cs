/*
 * Tracks which of the 320 slots in Tiles hold a GameObject; a slot's index follows Tilemap's
 * 16-by-20 layout. Each Update rebuilds the Free and Occupied index lists from Tiles. When DebugUI
 * is set, Update also draws the grid as 20 rows of 16 characters. The one instance is reached
 * through Singleton, which finds or creates it on first use.
 */
using System.Collections.Generic;
using JetBrains.Annotations;
using UnityEngine;
using UnityEngine.UI;

public class TileManager : MonoBehaviour
{
    #region Singleton
    private static TileManager _instance;

    [NotNull]
    public static TileManager Singleton
    {
        get
        {
            if (_instance == null)
            {
                _instance = FindObjectOfType<TileManager>();

                if (_instance == null)
                {
                    var member = new GameObject("TileManager");
                    _instance = member.AddComponent<TileManager>();
                }
            }

            return _instance;
        }
    }
    #endregion
    [NotNull]
    public GameObject[] Tiles;

    public Text DebugUI;

    [NotNull]
    private List<int> _free;
    [NotNull]
    private List<int> _occupied;

    [NotNull]
    public List<int> Occupied { get { return _occupied; } }

    [NotNull]
    public List<int> Free {  get { return _free; }  }

    public void Start()
    {
        // Tiles is replaced with an empty array of Width × Height slots, so every index starts
        // free.
        Tiles = new GameObject[320];
        _free = new List<int>();
        _occupied = new List<int>();

        UpdateFreeAndOccupied();
    }

    public void Update()
    {
        UpdateFreeAndOccupied();

        string tiles = string.Empty;
        for (int i = 0; i < 20; i++)
        {
            for (int j = 0; j < 16; j++)
            {
                // '_' marks an occupied slot and '*' a free one; i is the row and j the column.
                char ch = (Tiles[Tilemap.GetIdx(j, i)] != null) ? '_' : '*';
                tiles = $"{tiles}{ch}";
            }
            tiles = $"{tiles}\n";
        }

        if (DebugUI != null)
        {
            DebugUI.text = tiles;
        }
    }

    private void UpdateFreeAndOccupied()
    {
        _free.Clear();
        // Both lists are emptied and refilled in ascending index order, so each index from 0 to
        // 319 lands in exactly one of them.
        _occupied.Clear();

        for (int i = 0; i < Tiles.Length; i++)
        {
            if (Tiles[i] == null) { _free.Add(i); } else { _occupied.Add(i); }
        }
    }

    [NotNull]
    public List<int> GetOccupiedTiles()
    {
        // Builds a new list on each call instead of handing out the shared one.
        var tmp = new List<int>();
        for (int i = 0; i < Tiles.Length; i++)
        {
            if (Tiles[i] != null) { tmp.Add(i); }
        }
        return tmp;
    }

    [NotNull]
    public List<int> GetFreeTiles()
    {
        var tmp = new List<int>();
        for (int i = 0; i < Tiles.Length; i++)
        {
            if (Tiles[i] == null) { tmp.Add(i); }
        }
        return tmp;
    }
}
