using System.Reflection;
using System.Runtime.CompilerServices;
using BrareRio.Linux.Engine;
using BrareRio.Linux.Tray;

namespace BrareRio.Linux.App;

/// <summary>
/// Compiles, on a low-priority thread, the code the first window and the first beats run
/// through, so opening the window does not wait for the JIT.
/// </summary>
internal static class CodePreload
{
    private static readonly Type[] Hot =
    [
        typeof(MainWindow), typeof(PageScheme), typeof(WebBridge),
        typeof(TrayMenu), typeof(TrayPresence), typeof(StatusNotifier), typeof(Notifier), typeof(Alerts),
    ];

    public static void Start()
    {
        new Thread(Prepare) { IsBackground = true, Priority = ThreadPriority.Lowest, Name = "preload" }.Start();
    }

    private static void Prepare()
    {
        const BindingFlags All = BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Static | BindingFlags.DeclaredOnly;
        foreach (var type in Hot)
        {
            foreach (var method in type.GetMethods(All).Cast<MethodBase>().Concat(type.GetConstructors(All)))
            {
                if (method.IsAbstract || method.ContainsGenericParameters) continue;
                try
                {
                    RuntimeHelpers.PrepareMethod(method.MethodHandle);
                }
                catch (Exception exception) when (exception is not OutOfMemoryException)
                {
                    // A method the JIT cannot take ahead of time is compiled at first call, as usual.
                }
            }
        }
    }
}
