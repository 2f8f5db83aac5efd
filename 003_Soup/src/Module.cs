using System.Runtime.InteropServices;

namespace Soup;

/// <summary>
/// Loads libsoup for this assembly's imports and registers the bound types with GObject, after
/// Gio. Calling it again does nothing.
/// </summary>
public static class Module
{
    private static bool IsInitialized;

    public static void Initialize()
    {
        if (IsInitialized)
            return;

        Gio.Module.Initialize();
        NativeLibrary.SetDllImportResolver(typeof(Module).Assembly, Internal.ImportResolver.Resolve);
        Internal.TypeRegistration.RegisterTypes();
        IsInitialized = true;
    }
}
