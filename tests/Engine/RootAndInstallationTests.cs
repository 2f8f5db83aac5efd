/*
 * Covers the claim file that binds the root folder to one account, and the marks that tell how a
 * data folder is used. Each test works in a fresh temp folder removed in Dispose.
 */
using BrareRio.Linux.Engine;

namespace BrareRio.Tests.Engine;

public sealed class RootAndInstallationTests : IDisposable
{
    private readonly string _folder = Directory.CreateTempSubdirectory().FullName;

    public void Dispose() => Directory.Delete(_folder, true);

    [Fact]
    public void The_root_is_claimed_by_one_account_which_may_move_it()
    {
        var owner = new RootOwner(Path.Combine(_folder, "root.json"));
        var first = Guid.NewGuid();

        Assert.Null(owner.Read());
        // Claim succeeds for the first account, fails for another, and lets the owner move the
        // root, so Read returns the latest root with its owner.
        Assert.True(owner.Claim(first, "/home/a/Drive"));
        Assert.False(owner.Claim(Guid.NewGuid(), "/home/b/Drive"));
        Assert.True(owner.Claim(first, "/home/a/Other"));
        Assert.Equal(new RootClaim { Root = "/home/a/Other", Tenant = first }, owner.Read());
    }

    [Fact]
    public void Only_account_folders_holding_an_index_count_as_indexed()
    {
        var tenant = Guid.NewGuid().ToString("N");
        Directory.CreateDirectory(Path.Combine(_folder, tenant));
        File.WriteAllText(Path.Combine(_folder, tenant, "index.db"), "");
        Directory.CreateDirectory(Path.Combine(_folder, Guid.NewGuid().ToString("N")));
        Directory.CreateDirectory(Path.Combine(_folder, "logs"));

        // Only the account folder holding index.db counts, not the empty account folder or logs.
        // Empty is false for the folder holding an account and true for the empty logs folder.
        Assert.Equal([tenant], RootOwner.Indexed(_folder));
        Assert.False(RootOwner.Empty(_folder));
        Assert.True(RootOwner.Empty(Path.Combine(_folder, "logs")));
    }

    [Fact]
    public void The_data_folder_mark_names_its_channel_or_whether_it_is_taken()
    {
        Directory.CreateDirectory(Path.Combine(_folder, "logs"));
        // A folder holding only a logs folder reads as empty, and adding config.json makes it
        // occupied.
        Assert.Equal(FolderMark.Empty, Installation.Read(_folder));

        File.WriteAllText(Path.Combine(_folder, "config.json"), "{}");
        Assert.Equal(FolderMark.Occupied, Installation.Read(_folder));

        // Once claimed, the folder resolved for production is marked production. The same word
        // capitalized resolves to the development channel, so the match is case-sensitive.
        var production = Installation.Resolve("production", _folder, _folder) with { DataFolder = _folder };
        production.Claim();
        Assert.Equal(ClientChannel.Production, production.Channel);
        Assert.Equal(FolderMark.Production, Installation.Read(_folder));
        Assert.Equal(ClientChannel.Development, Installation.Resolve("Production", _folder, _folder).Channel);
    }
}
