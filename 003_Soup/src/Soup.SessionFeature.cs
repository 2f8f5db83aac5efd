namespace Soup;

/// <summary>
/// Marks a class as a feature that a session can use; the interface has no methods of its own.
/// </summary>
[global::System.Runtime.Versioning.UnsupportedOSPlatform("OSX")]
[global::System.Runtime.Versioning.UnsupportedOSPlatform("Windows")]
public interface SessionFeature : GObject.NativeObject, GObject.GTypeProvider, System.IDisposable
{
}
