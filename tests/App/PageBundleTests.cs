using System.Text;
using System.Text.RegularExpressions;
using BrareRio.Linux.App;
using BrareRio.Linux.Engine;

namespace BrareRio.Tests.App;

public class PageBundleTests
{
    [Fact]
    public void Every_file_the_page_references_is_in_the_bundle_the_scheme_serves()
    {
        PageScheme.Register();
        var root = Path.Combine(AppContext.BaseDirectory, "web");
        var files = PageScheme.Snapshot(root);

        // The window opens the origin itself: the default file is the page.
        Assert.True(PageFiles.TryResolve(PageScheme.Origin + "/", PageScheme.Origin, root, out var index));
        var html = Encoding.UTF8.GetString(files[index!]);

        var page = new Uri(PageScheme.Origin + "/index.html");
        var references = Regex.Matches(html, "(?:src|href)=\"([^\"]+)\"").Select(m => m.Groups[1].Value).ToList();
        Assert.Contains(references, r => r.EndsWith(".js", StringComparison.Ordinal));
        Assert.Contains(references, r => r.EndsWith(".css", StringComparison.Ordinal));
        foreach (var reference in references)
        {
            Assert.True(PageFiles.TryResolve(new Uri(page, reference).AbsoluteUri, PageScheme.Origin, root, out var file), reference);
            Assert.True(files.ContainsKey(file!), reference);
        }
    }
}
