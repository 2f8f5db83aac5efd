using System;

namespace JavaScriptCore;

/// <summary>
/// A JavaScript value, such as a message a page posted or what a script returned.
/// </summary>
[global::System.Runtime.Versioning.UnsupportedOSPlatform("OSX")]
[global::System.Runtime.Versioning.UnsupportedOSPlatform("Windows")]
[GObject.Handle<JavaScriptCore.Internal.ValueHandle>]
public sealed class Value : GObject.Object, GObject.GTypeProvider, GObject.InstanceFactory
{
    protected internal Value(JavaScriptCore.Internal.ValueHandle handle) : base(handle)
    {
    }
    public static new GObject.Type GetGType()
    {
        return (GObject.Type) JavaScriptCore.Internal.Value.GetGType();
    }
    /// <summary>
    /// Adds a toggle reference and drops none.
    /// </summary>
    static object GObject.InstanceFactory.Create(System.IntPtr ptr, bool ownsHandle)
    {
        var handle = new JavaScriptCore.Internal.ValueHandle(ptr);
        JavaScriptCore.Value instance = new JavaScriptCore.Value(handle);
        GObject.Internal.InstanceCache.AddToggleRef(instance);
        return instance;
    }
    /// <summary>
    /// Convert @value to a string, as JavaScript's String() does: a string gives itself, so a
    /// posted JSON text comes back unchanged. It hides object.ToString, which would give the
    /// type's name.
    /// </summary>
    /// <returns>a null-terminated string result of @value.</returns>
    public new string ToString()
    {
        using var __result = JavaScriptCore.Internal.Value.ToString(this.Handle.DangerousGetHandle());
        return __result.ConvertToString();
    }
}
