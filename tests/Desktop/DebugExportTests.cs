/*
 * Tests DebugExport.Run. The first test builds a state folder with a claimed root and a tenant
 * index holding one activity and a sync timestamp, then exports it. It checks the printed archive
 * path and the JSON entries inside the zip. The second test expects the failure code when the
 * target folder is missing.
 */
using System.IO.Compression;
using System.Text.Json;
using BrareRio.Core.Index;
using BrareRio.Linux.App;
using BrareRio.Linux.Engine;

namespace BrareRio.Tests.Desktop;

public class DebugExportTests
{
    [Fact]
    public void The_archive_goes_into_a_given_folder_and_describes_the_index_left_on_disk()
    {
        var folder = Directory.CreateTempSubdirectory().FullName;
        var output = new StringWriter();
        var state = Places.New("export");
        var (tenant, entry) = (Guid.NewGuid(), Guid.NewGuid());
        new RootOwner(Path.Combine(state, "root.json")).Claim(tenant, Path.Combine(state, "root"));
        // The index lives under a subfolder named by the tenant id in "N" form, and it is disposed
        // before the export runs so that the export reads what was left on disk.
        using (var index = LocalIndex.Open(Path.Combine(Directory.CreateDirectory(Path.Combine(state, tenant.ToString("N"))).FullName, "index.db")))
        {
            index.Record(new ActivityRecord { At = DateTimeOffset.UtcNow, EntryId = entry, Name = "a.txt", Path = "a.txt" });
            index.SetState("last_synced_at", "1765000000000");
        }

        var code = DebugExport.Run(folder, output, new SyncSettings
        {
            Issuer = new Uri("http://127.0.0.1:9/id"), Drive = new Uri("http://127.0.0.1:9/"), StateFolder = state,
            SettingsFile = Path.Combine(state, "config.json"), SignInFolder = Path.Combine(state, "sign-in"),
        });

        Assert.Equal(DebugExport.Written, code);
        // Run prints the archive path, and Trim drops the surrounding whitespace before the path
        // is compared.
        var path = output.ToString().Trim();
        Assert.Equal(folder, Path.GetDirectoryName(path));
        using var zip = ZipFile.OpenRead(path);
        using var status = JsonDocument.Parse(zip.GetEntry("etat.json")!.Open());
        using var engine = JsonDocument.Parse(zip.GetEntry("moteur.json")!.Open());
        using var activity = JsonDocument.Parse(zip.GetEntry("activite.json")!.Open());
        Assert.Equal(tenant, engine.RootElement.GetProperty("account_id").GetGuid());
        Assert.Equal(entry, activity.RootElement[0].GetProperty("entry_id").GetGuid());
        // The raw stored state value is expected back as a UTC timestamp string in etat.json.
        Assert.Equal("2025-12-06T05:46:40Z", status.RootElement.GetProperty("last_synced_at").GetString());
    }

    [Fact]
    public void An_archive_that_cannot_be_written_fails_with_its_code()
    {
        var output = new StringWriter();

        // The parent folder never exists, so the zip cannot be created.
        var code = DebugExport.Run(Path.Combine(Path.GetTempPath(), "no-such-folder-" + Guid.NewGuid(), "out.zip"), output);

        Assert.Equal(DebugExport.Failed, code);
        Assert.Contains("out.zip", output.ToString());
    }
}
