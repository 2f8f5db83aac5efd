/*
 * Checks ApiProxy's rules for the app page. Only URIs with exactly the page's origin and a path
 * under /api/ map to the drive address, keeping the query and dropping the fragment. Only listed
 * headers pass in each direction.
 */
using BrareRio.Linux.Engine;

namespace BrareRio.Tests.Desktop;

public class ApiProxyTests
{
    private const string Origin = "miritia://app";
    private static readonly Uri Drive = new("http://127.0.0.1:5080/");

    [Fact]
    public void An_api_path_of_the_page_goes_to_the_drive_with_its_query()
    {
        Assert.True(ApiProxy.TryTarget("miritia://app/api/v1/links?limit=20#top", Origin, Drive, out var target));
        // The drive path "/" is joined with the page's /api path, and the fragment is left behind.
        Assert.Equal("http://127.0.0.1:5080/api/v1/links?limit=20", target!.AbsoluteUri);
    }

    /// <summary>
    /// Refused: a non-API path, an "apis" prefix, another host, another scheme, escaped dot
    /// segments, and text that is not a URI.
    /// </summary>
    [Theory]
    [InlineData("miritia://app/index.html")]
    [InlineData("miritia://app/apis/v1")]
    [InlineData("miritia://other/api/v1/links")]
    [InlineData("https://app/api/v1/links")]
    [InlineData("miritia://app/api/%2E%2E/secret")]
    [InlineData("not a uri")]
    public void Anything_else_stays_with_the_page(string uri)
    {
        Assert.False(ApiProxy.TryTarget(uri, Origin, Drive, out var target));
        Assert.Null(target);
    }

    [Fact]
    public void Only_listed_headers_pass_either_way()
    {
        Assert.True(ApiProxy.ForwardsRequestHeader("content-type"));
        // Credential and cookie headers never reach the drive, and Set-Cookie and Location are not
        // passed back.
        Assert.False(ApiProxy.ForwardsRequestHeader("Authorization"));
        Assert.False(ApiProxy.ForwardsRequestHeader("Cookie"));
        Assert.True(ApiProxy.ReturnsResponseHeader("ETag"));
        Assert.False(ApiProxy.ReturnsResponseHeader("Set-Cookie"));
        Assert.False(ApiProxy.ReturnsResponseHeader("Location"));
    }
}
