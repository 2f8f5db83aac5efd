using System.Diagnostics;
using System.Reflection;
using System.Runtime.ExceptionServices;
using BrareRio.Linux.App;
using BrareRio.Linux.Engine;

namespace BrareRio.Tests.Bindings;

[Collection("Native bindings")]
public class WebViewTests
{
    /// The page's own policy runs only scripts from its folder.
    private const string Script = """
        Promise.all(['missing.txt', '..%2f..%2fetc%2fpasswd'].map(path => fetch('miritia://app/' + path))).then(answers => {
          chrome.webview.postMessage({ statuses: answers.map(answer => answer.status) });
          document.getElementById('out').click();
        });
        """;

    /// The page scheme serves a page from the folder, which posts through the window's polyfill
    /// what the scheme answered for a missing file and an escaping path; a link the page follows
    /// reaches decide-policy as a navigation decision, which is what lets the window hand links
    /// to the browser.
    [Fact]
    public void The_scheme_serves_the_page_which_posts_through_the_polyfill_and_links_come_as_navigations()
    {
        string web = Directory.CreateTempSubdirectory().FullName;
        File.WriteAllText(Path.Combine(web, "index.html"), """<a id="out" href="https://example.invalid/out">out</a><script src="page.js"></script>""");
        File.WriteAllText(Path.Combine(web, "page.js"), Script);
        (string? Message, string? Link) seen = default;
        ExceptionDispatchInfo? failure = null;
        using (Desktop.Start())
        {
            // GTK and the view live on one thread, which runs their main loop for the rest of the
            // run: WebKit's objects are released there, never on the finalizer's thread.
            using ManualResetEventSlim shown = new();
            Thread ui = new(() =>
            {
                try { seen = Show(web); }
                catch (Exception caught) { failure = ExceptionDispatchInfo.Capture(caught); }
                shown.Set();
                GLib.MainLoop.New(null, false).Run();
            }) { IsBackground = true };
            ui.Start();
            shown.Wait();
        }
        failure?.Throw();

        Assert.Equal("""{"statuses":[404,400]}""", seen.Message);
        Assert.Equal("https://example.invalid/out", seen.Link);
    }

    /// Serves the folder through the scheme, shows the page, and returns what the page posted and
    /// the link it followed.
    private static (string? Message, string? Link) Show(string web)
    {
        string? message = null, link = null;
        WebKit.Module.Initialize();
        Gtk.Functions.Init();
        GLib.MainLoop loop = GLib.MainLoop.New(null, false);
        PageScheme.Register();
        string state = Directory.CreateTempSubdirectory().FullName;
        using SyncService service = new(new SyncSettings
        {
            Issuer = new Uri("http://127.0.0.1:9/id"), Drive = new Uri("http://127.0.0.1:9/"),
            StateFolder = state, SettingsFile = Path.Combine(state, "config.json"),
            SignInFolder = Path.Combine(state, "sign-in"), RootFolder = Path.Combine(state, "root"),
        });
        using PageScheme page = new(service, web);
        page.Attach();
        WebKit.WebView view = WebKit.WebView.New();
        WebKit.UserContentManager content = view.GetUserContentManager();
        content.AddScript(WebKit.UserScript.New(Window("Polyfill"), WebKit.UserContentInjectedFrames.TopFrame, WebKit.UserScriptInjectionTime.Start, ["miritia://app/*"], null));
        content.RegisterScriptMessageHandler(Window("MessageHandler"), null);
        content.OnScriptMessageReceived += (_, args) => message = args.Value.ToString();
        view.OnDecidePolicy += (_, args) =>
        {
            if (args.DecisionType != WebKit.PolicyDecisionType.NavigationAction || args.Decision is not WebKit.NavigationPolicyDecision navigation) return false;
            string address = navigation.GetNavigationAction().GetRequest().GetUri();
            if (address.StartsWith("miritia:", StringComparison.Ordinal)) return false;
            link = address;
            args.Decision.Ignore();
            loop.Quit();
            return true;
        };
        Gtk.Window window = Gtk.Window.New();
        window.SetChild(view);
        window.Present();
        view.LoadUri("miritia://app/index.html");
        GLib.Functions.TimeoutAdd(0, 30000, () => { loop.Quit(); return false; });
        loop.Run();
        window.Destroy();
        return (message, link);
    }

    private static string Window(string constant) =>
        (string)typeof(MainWindow).GetField(constant, BindingFlags.NonPublic | BindingFlags.Static)!.GetRawConstantValue()!;

    /// An X display and a session bus for WebKit: the ones the run has, else a private Xvfb and
    /// dbus-daemon. Caches go to a throwaway folder.
    private sealed class Desktop : IDisposable
    {
        private readonly List<Process> _started = [];

        public static Desktop Start()
        {
            Desktop desktop = new();
            GLib.Module.Initialize();
            string scratch = Directory.CreateTempSubdirectory().FullName;
            GLib.Functions.Setenv("XDG_CACHE_HOME", Path.Combine(scratch, "cache"), true);
            GLib.Functions.Setenv("XDG_DATA_HOME", Path.Combine(scratch, "data"), true);
            if (Environment.GetEnvironmentVariable("DISPLAY") is not { Length: > 0 })
                GLib.Functions.Setenv("DISPLAY", ":" + desktop.Run("Xvfb", "-displayfd 1 -screen 0 1280x800x24 -nolisten tcp"), true);
            if (Environment.GetEnvironmentVariable("DBUS_SESSION_BUS_ADDRESS") is not { Length: > 0 })
                GLib.Functions.Setenv("DBUS_SESSION_BUS_ADDRESS", desktop.Run("dbus-daemon", "--session --nofork --print-address=1"), true);
            return desktop;
        }

        /// Starts a server and returns the first line it prints once it is ready. The server is
        /// killed with the test run even when the run itself is killed.
        private string Run(string program, string arguments)
        {
            Process process = Process.Start(new ProcessStartInfo("setpriv", $"--pdeathsig KILL -- {program} {arguments}") { RedirectStandardOutput = true })!;
            _started.Add(process);
            return process.StandardOutput.ReadLine() ?? throw new InvalidOperationException(program + " did not start");
        }

        /// GTK keeps its display and bus for the rest of the process, and leaves the process when
        /// they go: the servers stop with the test run.
        public void Dispose() => AppDomain.CurrentDomain.ProcessExit += (_, _) =>
        {
            foreach (Process process in _started)
            {
                process.Kill();
                process.Dispose();
            }
        };
    }
}
