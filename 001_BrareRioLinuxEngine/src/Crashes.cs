namespace BrareRio.Linux.Engine;

using System.Threading.Tasks;

/// <summary>
/// Records every exception that would otherwise vanish into a closed
/// console — both the ones that kill the process outright and the ones a
/// task drops on nobody's behalf.
/// </summary>
public static class Crashes
{
    private static int _watching;

    /// <summary>
    /// Watches both kinds of uncaught exception for the life of the process.
    /// </summary>
    /// <remarks>
    /// Idempotent: only the first call installs the handlers.
    /// </remarks>
    public static void Watch()
    {
        if (Interlocked.Exchange(ref _watching, 1) != 0)
        {
            return;
        }

        // Marks the start of the process before anything can fail.
        DebugTrace.Note("démarrage", LinuxFacts.StartLine());

        AppDomain.CurrentDomain.UnhandledException += (_, e) =>
        {
            var text = Unhandled(e.ExceptionObject, e.IsTerminating);
            Journal.Note("plantage", text);
            DebugTrace.Note("plantage", text);
            // The handler may be the last code to run before the process ends, so the trace is
            // flushed here.
            DebugTrace.Flush();
        };

        TaskScheduler.UnobservedTaskException += (_, e) =>
        {
            Journal.Note("tâche", e.Exception);
            // Marks the exception observed once logged, so the runtime takes it as handled.
            e.SetObserved();
        };
    }

    /// <summary>
    /// Renders an exception the runtime handed us — which is not always an
    /// exception at all.
    /// </summary>
    internal static string Unhandled(object? thrown, bool terminating)
    {
        var prefix = terminating ? "fin du processus : " : string.Empty;
        // A thrown object that is not an Exception reaches Describe as null.
        return prefix + Journal.Describe(thrown as Exception);
    }
}
