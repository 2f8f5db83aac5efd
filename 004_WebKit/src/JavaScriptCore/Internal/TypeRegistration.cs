using System;
using System.Diagnostics;
using System.Runtime.InteropServices;

namespace JavaScriptCore.Internal;

/// <summary>
/// Registers the bound classes with GObject, so a native value is wrapped as its own class and
/// not as a plain GObject.Object.
/// </summary>
internal static class TypeRegistration
{
    internal static void RegisterTypes()
    {
        Register<JavaScriptCore.Value>(OSPlatform.Linux);
    }

    private static void Register<T>(params OSPlatform[] supportedPlatforms) where T : GObject.InstanceFactory, GObject.GTypeProvider
    {
        try
        {
            if (Array.Exists(supportedPlatforms, RuntimeInformation.IsOSPlatform))
                GObject.Internal.DynamicInstanceFactory.Register(T.GetGType(), T.Create);
        }
        catch (Exception e)
        {
            Debug.WriteLine($"Could not register type '{typeof(T).Name}': {e.Message}");
        }
    }
}
