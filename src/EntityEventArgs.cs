using System;
using JetBrains.Annotations;

/// <summary>
/// Handler signature for events that carry EntityEventArgs.
/// </summary>
public delegate void EntityEventHandler([NotNull] object sender, [NotNull] EntityEventArgs e);

/// <summary>
/// Event argument class to be used with entity events.
/// </summary>
public class EntityEventArgs : EventArgs
{
  /// <summary>
  /// Entity that entered or left a room.
  /// </summary>
  [NotNull]
  public Entity Entity;

  public EntityEventArgs([NotNull] Entity entity)
  {
    Entity = entity;
  }
}
