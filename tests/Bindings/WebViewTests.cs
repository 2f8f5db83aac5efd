using System.Diagnostics;
using System.Runtime.ExceptionServices;

namespace BrareRio.Tests.Bindings;

[Collection("Native bindings")]
public class WebViewTests
{
    private const string Page = """
        <a id="out" href="https://example.invalid/out">out</a>
        <script>
          fetch('miritia://app/missing.txt').then(r => {
            window.webkit.messageHandlers.miritia.postMessage(JSON.stringify({ injected: window.injected, status: r.status }));
            document.getElementById('out').click();
          });
        </script>
        """;

    /// A page served through the scheme runs the injected script, posts its message, and a link
    /// it follows reaches decide-policy as a navigation decision, which is what lets the window
    /// hand links to the browser.
    [Fact]
    public void A_page_from_the_scheme_posts_its_message_and_its_link_comes_as_a_navigation()
    {
        string web = Directory.CreateTempSubdirectory().FullName;
        File.WriteAllText(Path.Combine(web, "index.html"), Page);
        (string? Message, string? Link) seen = default;
        ExceptionDispatchInfo? failure = null;
        using (Desktop.Start())
        {
            // GTK and the view live on one thread, which runs their main loop.
            Thread ui = new(() =>
            {
                try { seen = Show(web); }
                catch (Exception caught) { failure = ExceptionDispatchInfo.Capture(caught); }
            });
            ui.Start();
            ui.Join();
        }
        failure?.Throw();

        Assert.Equal("""{"injected":"yes","status":404}""", seen.Message);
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
        WebKit.WebContext.GetDefault().RegisterUriScheme("miritia", request =>
        {
            string path = Path.Combine(web, request.GetUri()["miritia://app/".Length..]);
            bool found = File.Exists(path);
            byte[] body = found ? File.ReadAllBytes(path) : [];
            Gio.InputStream stream = found ? Gio.MemoryInputStream.NewFromBytes(GLib.Bytes.New(body)) : Gio.MemoryInputStream.New();
            WebKit.URISchemeResponse response = WebKit.URISchemeResponse.New(stream, body.Length);
            response.SetStatus(found ? 200u : 404u, null);
            response.SetContentType(path.EndsWith(".html") ? "text/html" : "text/plain");
            Soup.MessageHeaders headers = Soup.MessageHeaders.New(Soup.MessageHeadersType.Response);
            headers.Append("Cache-Control", "no-store");
            response.SetHttpHeaders(headers);
            request.FinishWithResponse(response);
        });
        WebKit.WebView view = WebKit.WebView.New();
        WebKit.UserContentManager content = view.GetUserContentManager();
        content.AddScript(WebKit.UserScript.New("window.injected = 'yes';", WebKit.UserContentInjectedFrames.TopFrame, WebKit.UserScriptInjectionTime.Start, ["miritia://app/*"], null));
        content.RegisterScriptMessageHandler("miritia", null);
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

        /// Starts a server and returns the first line it prints once it is ready.
        private string Run(string program, string arguments)
        {
            Process process = Process.Start(new ProcessStartInfo(program, arguments) { RedirectStandardOutput = true })!;
            _started.Add(process);
            return process.StandardOutput.ReadLine() ?? throw new InvalidOperationException(program + " did not start");
        }

        public void Dispose()
        {
            foreach (Process process in _started)
            {
                process.Kill();
                process.Dispose();
            }
        }
    }
}
