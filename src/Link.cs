using JetBrains.Annotations;

/// <summary>
/// A link from one portal to another: From becomes an exit whose target is To.
/// </summary>
public class Link
{
  [NotNull]
  public Portal From;

  [NotNull]
  public Portal To;

  public Link([NotNull] Portal from,
              [NotNull] Portal to)
  {
    From = from;
    To   = to;

    // The portal's own Init connects an exit to its target.
    from.IsExit = true;
    from.Target = to;
  }
}
