using System.Collections.Generic;
using JetBrains.Annotations;
using UnityEngine;

[ExecuteInEditMode]
/// <summary>
/// An two dimensional room that is - if configured correctly - enterable and exitable using portals. Objects can 
/// move between different rooms by walking through portals. Collisions on playability level are limited to being 
/// in the same room.
/// </summary>
public class Room : MonoBehaviour
{
  public int Id;

  public List<Portal> Portals;

  /// <summary>
  /// List is created in Awake so portals can register before Start.
  /// </summary>
  public void Awake()
  {
    Portals = new List<Portal>();
  }

  // Use this for initialization
  public void Start()
  {
    Init();
  }

  public void Init()
  {
    // Every room is reparented under the RoomManager.
    transform.parent = RoomManager.Singleton.transform;

    var portals = GetComponentsInChildren<Portal>();
    if (portals != null)
    {
      // Rebuilt from children each Init, dropping portals registered elsewhere.
      Portals.Clear();
      foreach (var portal in portals)
      {
        Portals.Add(portal);
        if (portal.ValidateConfiguration())
        {
          portal.Init();
        }
      }
    }
  }

  public Portal AddPortal([NotNull] Rect box)
  {
    var portalGameObject = new GameObject();
    portalGameObject.name = "Portal";

    var boxCollider2D = portalGameObject.AddComponent<BoxCollider2D>();

    var portal = portalGameObject.AddComponent<Portal>();

    boxCollider2D.size  = box.size;

    // Position is set before parenting, so the box position is treated as world space.
    portalGameObject.transform.localPosition = box.position;
    portalGameObject.transform.parent        = transform;

    Portals.Add(portal);

    portal.Room = this;

    return portal;
  }

  /// <summary>
  /// Determines whether another room is reachable from this one.
  /// </summary>
  /// <param name="other">
  /// Target room to verify a path from `this` room to.
  /// </param>
  /// <returns>
  /// True if a sequence of portals connects starting and target rooms.
  /// </returns>
  public bool IsReachable(Room other)
  {
    // Breadth-first search over portal links; each visited room is expanded again when it was
    // queued more than once.
    var q = new Queue<Room>();
    var v = new HashSet<Room>();

    // Mark start room as open
    foreach (var portal in Portals)
    {
      // Every portal's Room is this room, so the start room is queued once per portal.
      q.Enqueue(portal.Room);
    }

    while (q.Count > 0)
    {
      var r = q.Dequeue();
      v.Add(r);

      // Null rooms and rooms without portals end the branch.
      if (r == null || r.Portals == null || r.Portals.Count == 0) continue;

      foreach (var portal in r.Portals)
      {
        // Skip closed portals
        if (portal.Target == null) continue;

        // If target room is reachable
        if (portal.Target.Room.Equals(other)) return true;

        // Skip adding visited rooms
        if (v.Contains(portal.Target.Room)) continue;

        // Mark as open
        q.Enqueue(portal.Target.Room);
      }
    }
    return false;
  }

  /// <summary>
  /// Determines whether this room has an open portal to another room.
  /// </summary>
  /// <param name="other">
  /// Target to test.
  /// </param>
  /// <returns>
  /// True if at least one portal connects this and the other room.
  /// </returns>
  public bool IsConnectedTo(Room other)
  {
    // Only direct links count; use IsReachable for multi-step paths.
    foreach (var portal in Portals)
    {
      // Skip closed portals
      if (portal.Target == null) continue;

      // If target room is reachable
      if (portal.Target.Room.Equals(other)) return true;
    }
    return false;
  }
}
