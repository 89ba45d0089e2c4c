using JetBrains.Annotations;

/// <summary>
/// Handler signature for events that carry EntityEventArgs.
/// </summary>
public delegate void EntityEventHandler([NotNull] object sender, [NotNull] EntityEventArgs e);
