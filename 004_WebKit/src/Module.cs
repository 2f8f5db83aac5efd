using System;
using System.Reflection;
using System.Runtime.InteropServices;

namespace WebKit;

/// <summary>
/// Must run before the first WebKit call: it initialises the libraries WebKit builds on, installs
/// the import resolvers and registers the bound classes.
/// </summary>
public static class Module
{
    private static bool IsInitialized;

    public static void Initialize()
    {
        if (IsInitialized)
            return;

        Gtk.Module.Initialize();
        Soup.Module.Initialize();

        // One resolver for the assembly, which holds both WebKit and JavaScriptCore. It comes first:
        // registering a type already calls into the library.
        NativeLibrary.SetDllImportResolver(typeof(Module).Assembly, Resolve);
        JavaScriptCore.Module.Initialize();
        Internal.TypeRegistration.RegisterTypes();

        IsInitialized = true;
    }

    private static IntPtr Resolve(string libraryName, Assembly assembly, DllImportSearchPath? searchPath)
    {
        var library = Internal.ImportResolver.Resolve(libraryName, assembly, searchPath);
        return library != IntPtr.Zero ? library : JavaScriptCore.Internal.ImportResolver.Resolve(libraryName, assembly, searchPath);
    }
}
