namespace JavaScriptCore;

/// <summary>
/// JavaScriptCore shares its assembly with WebKit, and an assembly has a single import resolver:
/// WebKit.Module installs the one that resolves both libraries.
/// </summary>
public static class Module
{
    private static bool IsInitialized;

    public static void Initialize()
    {
        if (IsInitialized)
            return;

        GObject.Module.Initialize();
        Internal.TypeRegistration.RegisterTypes();

        IsInitialized = true;
    }
}
