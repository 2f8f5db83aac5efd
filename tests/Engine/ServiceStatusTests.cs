/*
 * Checks that PublicServiceStatus.Parse turns a UTF-8 JSON status document into an optional banner
 * and a page address, and returns null for the whole document when any part of it is off. It also
 * checks the rule for plain http page addresses, in Parse and in PageAddress: they pass only for a
 * loopback host or when the development flag is set.
 */
using System.Text;
using BrareRio.Linux.Engine;

namespace BrareRio.Tests.Engine;

public class ServiceStatusTests
{
    /// <summary>
    /// The services are listed as mail, then drive; the first test expects drive, then mail, so
    /// Parse reorders them rather than keeping document order.
    /// </summary>
    private const string Banner = """
        {"id":"inc-7","kind":"incident","level":"degraded","phase":"ongoing","tone":"warning",
         "services":["mail","drive"],"starts_at":"2026-12-01T10:00:00Z","ends_at":null,"key":"inc-7:3:ongoing"}
        """;

    /// <summary>
    /// Parse takes bytes, so the text is encoded as UTF-8 here; development defaults to false so
    /// the strict http rule applies.
    /// </summary>
    private static PublicServiceStatus? Parse(string json, bool development = false)
        => PublicServiceStatus.Parse(Encoding.UTF8.GetBytes(json), development);

    [Fact]
    public void A_valid_document_gives_its_banner_in_catalogue_order_and_its_page()
    {
        var status = Parse($$"""{"banner":{{Banner}},"page_url":"https://status.example.org/inc-7"}""");

        Assert.Equal(["drive", "mail"], status!.Banner!.Services);
        Assert.Equal(new Uri("https://status.example.org/inc-7"), PublicServiceStatus.PageAddress(status.PageUrl, false));
        Assert.Null(Parse("""{"banner":null}""")!.Banner);
    }

    [Fact]
    public void A_document_with_anything_off_is_refused_whole()
    {
        Assert.Null(Parse("""{"banner":{"id":"x","kind":"incident","level":"loud"}}"""));
        // The banner is valid here, so only the user name and password in the page URL cause the
        // refusal.
        Assert.Null(Parse($$"""{"banner":{{Banner}},"page_url":"https://user:pw@status.example.org/"}"""));
        Assert.Null(Parse("""{"banner":"""));
        Assert.Null(Parse("null"));
    }

    [Fact]
    public void Plain_http_pages_are_taken_on_this_machine_or_by_a_development_build()
    {
        const string away = """{"page_url":"http://status.example.org/"}""";

        Assert.Null(Parse(away));
        Assert.Equal("http://status.example.org/", Parse(away, development: true)!.PageUrl);
        // A loopback address over http is taken without the development flag.
        Assert.NotNull(Parse("""{"page_url":"http://127.0.0.1:5080/status"}"""));
        Assert.Null(PublicServiceStatus.PageAddress("http://status.example.org/", false));
    }
}
