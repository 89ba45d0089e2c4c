using UnityEngine;

/// <summary>
/// Something that lives in a room and may travel through portals. Tells its own listeners when it
/// has entered or left a room.
/// </summary>
public class Entity : MonoBehaviour
{
  public bool CanTravelThroughPortals = true;

  public EntityEventHandler Entered;
  public EntityEventHandler Exited;

  /// <summary>
  /// Called by the portal that brought this entity into its room.
  /// </summary>
  public void OnEnter()
  {
    var e = new EntityEventArgs(this);

    if (Entered != null) Entered(this, e);
  }

  /// <summary>
  /// Called by the portal this entity leaves its room through.
  /// </summary>
  public void OnExit()
  {
    var e = new EntityEventArgs(this);

    if (Exited != null) Exited(this, e);
  }
}
