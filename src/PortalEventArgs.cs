using System;
using JetBrains.Annotations;

/// <summary>
/// Event argument class to be used with portal events.
/// </summary>
public class PortalEventArgs : EventArgs
{
  /// <summary>
  /// Game object that is transitioned through the portal.
  /// </summary>
  [NotNull]
  public Entity Entity;

  /// <summary>
  /// Portal used for transimition.
  /// </summary>
  [NotNull]
  public Portal Portal;

  /// <summary>
  /// Powerful and versatile constructor.
  /// </summary>
  /// <param name="entity">
  /// Entity to be transitioned through a specified portal.
  /// </param>
  /// <param name="portal">
  /// Portal to be used for transition.
  /// </param>
  public PortalEventArgs([NotNull] Entity   entity,
                         [NotNull] Portal   portal)
  {
    // Set entity transitioning through the portal
    Entity   = entity;

    // Set portal used for transition 
    Portal   = portal;
  }
}
