using System.IO.Compression;
using BrareRio.Linux.App;

namespace BrareRio.Tests.Desktop;

public class DebugExportTests
{
    [Fact]
    public void The_archive_goes_into_a_given_folder_and_its_path_is_printed()
    {
        var folder = Directory.CreateTempSubdirectory().FullName;
        var output = new StringWriter();

        var code = DebugExport.Run(folder, output);

        Assert.Equal(DebugExport.Written, code);
        var path = output.ToString().Trim();
        Assert.Equal(folder, Path.GetDirectoryName(path));
        using var zip = ZipFile.OpenRead(path);
        Assert.NotNull(zip.GetEntry("etat.json"));
    }

    [Fact]
    public void An_archive_that_cannot_be_written_fails_with_its_code()
    {
        var output = new StringWriter();

        var code = DebugExport.Run(Path.Combine(Path.GetTempPath(), "no-such-folder-" + Guid.NewGuid(), "out.zip"), output);

        Assert.Equal(DebugExport.Failed, code);
        Assert.Contains("out.zip", output.ToString());
    }
}
