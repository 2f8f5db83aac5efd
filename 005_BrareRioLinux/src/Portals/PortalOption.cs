namespace BrareRio.Linux.Portals;

/// <summary>One vardict entry without the variant.</summary>
public readonly record struct PortalOption(string Name, object Value);
