/*
 * Checks that SettingsRules.Apply treats a JSON patch as one batch: a single refused field leaves
 * everything unchanged and reports a code built from that field's name, while a patch with only
 * valid fields applies all of them.
 */
using System.Text.Json.Nodes;
using BrareRio.Linux.Engine;

namespace BrareRio.Tests.Engine;

public class SettingsRulesTests
{
    [Fact]
    public void A_refused_field_returns_the_current_settings_with_its_code()
    {
        var current = new ClientSettings();
        var patch = JsonNode.Parse("""{"notifications": false, "upload_limit_kbps": 10}""");

        var change = SettingsRules.Apply(current, patch);

        Assert.Equal("invalid_upload_limit_kbps", change.Error);
        // Assert.Same shows that the same instance comes back, so the valid notifications field
        // was not applied either.
        Assert.Same(current, change.Settings);
    }

    [Fact]
    public void A_valid_batch_applies_every_field()
    {
        var patch = JsonNode.Parse("""{"language": "en", "download_limit_kbps": 64, "start_on_login": true}""");

        var change = SettingsRules.Apply(new ClientSettings(), patch);

        Assert.Null(change.Error);
        Assert.Equal("en", change.Settings.Language);
        Assert.Equal(64, change.Settings.DownloadLimitKbps);
        Assert.True(change.StartOnLogin);
    }
}
