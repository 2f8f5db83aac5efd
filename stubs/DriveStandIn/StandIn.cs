// Stand-in for the drive and its sign-in service (not the real servers): the host, bound to
// 127.0.0.1. Settings (command line or environment): --urls, --Email, --Name, --QuotaBytes,
// --BlockSize, --TokenSeconds,
// --BannerFile (a JSON file whose banner the status answers, read at each call; absent = no banner).
using System.Text.Json;
using Microsoft.AspNetCore.Hosting.Server;
using Microsoft.AspNetCore.Hosting.Server.Features;

public static class StandIn
{
    public static WebApplication Build(string[] args)
    {
        var builder = WebApplication.CreateSlimBuilder(args);
        builder.Logging.SetMinimumLevel(LogLevel.Warning);
        builder.WebHost.UseKestrel(kestrel => kestrel.Limits.MaxRequestBodySize = null);
        var urls = builder.Configuration["urls"] ?? "http://127.0.0.1:5080";
        if (urls.Split(';').Any(u => !Uri.TryCreate(u, UriKind.Absolute, out var address) || !address.IsLoopback))
            throw new InvalidOperationException("the stand-in listens on 127.0.0.1 only");
        builder.WebHost.UseUrls(urls);
        builder.Services.ConfigureHttpJsonOptions(json => json.SerializerOptions.PropertyNamingPolicy = JsonNamingPolicy.SnakeCaseLower);
        var settings = builder.Configuration;
        var store = new Store(
            settings["Email"] ?? "ada@example.test",
            settings["Name"] ?? "Ada Lovelace",
            settings.GetValue("QuotaBytes", 10L << 30),
            settings.GetValue("BlockSize", 4 << 20),
            TimeSpan.FromSeconds(settings.GetValue("TokenSeconds", 3600)));
        var app = builder.Build();
        Issuer.Map(app, store);
        Drive.Map(app, store);
        return app;
    }

    /// <summary>Where a started stand-in listens (the port it was given or got).</summary>
    public static Uri Address(WebApplication app)
        => new(app.Services.GetRequiredService<IServer>().Features.Get<IServerAddressesFeature>()!.Addresses.First() + "/");
}
