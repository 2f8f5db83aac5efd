/*
 * Covers three checks the engine applies at the disk boundary: whether a single name can be
 * stored, whether a path given from outside stays under the root, and whether a file's identity
 * survives a rename. The identity test works in its own temp folder, deleted in the finally block.
 */
using System.Text;
using BrareRio.Linux.Engine;

namespace BrareRio.Tests.Engine;

public class NamesAndPathsTests
{
    [Fact]
    public void The_disk_refuses_names_linux_cannot_hold_or_the_engine_cannot_carry()
    {
        Assert.Equal(NameProblem.None, WindowsNames.Check("Relevé (été).pdf"));
        // A name of .. is reserved, and either kind of slash inside a name is a bad character.
        Assert.Equal(NameProblem.Reserved, WindowsNames.Check(".."));
        Assert.Equal(NameProblem.Character, WindowsNames.Check("a\\b"));
        Assert.Equal(NameProblem.Character, WindowsNames.Check("a/b"));
        // 255 bytes is the limit, counted in UTF-8: 128 "é" are 256 bytes.
        Assert.Equal(NameProblem.None, WindowsNames.Check(new string('a', 255)));
        Assert.Equal(NameProblem.TooLong, WindowsNames.Check(new string('é', 128)));
        Assert.Equal("name_too_long", WindowsNames.ErrorCode(NameProblem.TooLong));
        Assert.Equal("name_unsupported", WindowsNames.ErrorCode(NameProblem.Character));
        Assert.Null(WindowsNames.ErrorCode(NameProblem.None));
    }

    [Fact]
    public void A_path_asked_from_outside_resolves_only_under_the_root()
    {
        var root = Path.Combine(Path.GetTempPath(), "root");

        // Backslashes are taken as separators, and the result is the joined full path under the
        // root.
        Assert.True(RootPaths.TryResolve(root, "a\\b.txt", out var full));
        Assert.Equal(Path.Combine(root, "a", "b.txt"), full);
        // a/../../rootx/c climbs out of the root and into a sibling whose name only starts with
        // root, and an absolute path is refused. a/.. lands on the root itself, which is refused
        // too.
        Assert.False(RootPaths.TryResolve(root, "a/../../rootx/c", out _));
        Assert.False(RootPaths.TryResolve(root, "/etc/passwd", out _));
        Assert.False(RootPaths.TryResolve(root, "a/..", out _));
    }

    [Fact]
    public void A_file_keeps_its_identity_through_a_rename_and_another_file_has_its_own()
    {
        var folder = Directory.CreateTempSubdirectory().FullName;
        try
        {
            File.WriteAllText(Path.Combine(folder, "a"), "a");
            File.WriteAllText(Path.Combine(folder, "b"), "b");
            var before = WindowsFileId.Read(Path.Combine(folder, "a"));
            File.Move(Path.Combine(folder, "a"), Path.Combine(folder, "c"));

            // The identity is 32 lowercase hex digits. It is kept through a rename in the same
            // folder, differs for another file, and is null once nothing exists at the path.
            Assert.Matches("^[0-9a-f]{32}$", before);
            Assert.Equal(before, WindowsFileId.Read(Path.Combine(folder, "c")));
            Assert.NotEqual(before, WindowsFileId.Read(Path.Combine(folder, "b")));
            Assert.Null(WindowsFileId.Read(Path.Combine(folder, "a")));
        }
        finally { Directory.Delete(folder, true); }
    }
}
