using System;

/// <summary>
/// Contains data for events associated with room data structures.
/// </summary>
public class RoomEventArgs : EventArgs
{
  /// <summary>
  /// The room associated with the event.
  /// </summary>
  public Room Room;

  /// <summary>
  /// Primary constructor
  /// </summary>
  /// <param name="r">the room to be transmitted</param>
  public RoomEventArgs(Room r)
  {
    // Null is accepted.
    Room = r;
  }
}
