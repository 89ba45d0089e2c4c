/*
 * Declares the handler signature for portal events: the sender and a PortalEventArgs.
 */
using JetBrains.Annotations;

public delegate void PortalEventHandler([NotNull] object sender, [NotNull] PortalEventArgs e);
