using ICSharpCode.SharpZipLib.Zip;
using PridaRo.Utils;

namespace PridaRo.Tests;

public class CompressionPathTests
{
    private static (string Root, string File) Source()
    {
        string root = Directory.CreateTempSubdirectory("pr-zip-").FullName, file = Path.Combine(root, "docs", "notes.txt");
        Directory.CreateDirectory(Path.GetDirectoryName(file)!);
        File.WriteAllText(file, "line one\nline two\n");
        return (root, file);
    }

    [Theory]
    [InlineData(PathStorageMode.Relative)]
    [InlineData(PathStorageMode.None)]
    [InlineData(PathStorageMode.FullWithoutDrive)]
    public void ZipHelper_stores_each_entry_under_the_chosen_path_mode(PathStorageMode mode)
    {
        var (root, file) = Source();
        string zipPath = Path.Combine(root, "out.zip");
        CompressionHelper.ZipHelper.CreateNewZip([file], zipPath, 6, mode, root);

        string expected = mode switch
        {
            PathStorageMode.Relative => "docs/notes.txt",
            PathStorageMode.None => "notes.txt",
            _ => Path.GetFullPath(file).Substring(Path.GetPathRoot(Path.GetFullPath(file))!.Length).Replace('\\', '/'),
        };
        using var zip = new ZipFile(zipPath);
        ZipEntry entry = Assert.Single(zip.Cast<ZipEntry>());
        Assert.Equal(expected, entry.Name);
        using var reader = new StreamReader(zip.GetInputStream(entry));
        Assert.Equal("line one\nline two\n", reader.ReadToEnd());
    }

    [Fact]
    public void Absolute_path_mode_keeps_the_file_folder_but_drag_and_drop_stores_no_path()
    {
        var (_, file) = Source();
        string baseFolder = ArchivePathStorageHelper.GetSingleFileRelativeBaseFolder(file, ComprEnums.zipPathStorage.AbsolutePath);
        Assert.Equal(Path.Combine("docs", "notes.txt"), ArchivePathStorageHelper.GetStoredPath(file, baseFolder, ComprEnums.zipPathStorage.AbsolutePath));
        Assert.Equal(ComprEnums.zipPathStorage.NoPath, ArchivePathStorageHelper.GetDragDropFilePathMode(ComprEnums.zipPathStorage.AbsolutePath, true));
    }

    [Fact]
    public void Iso_build_plan_places_folders_and_reports_names_claimed_twice()
    {
        var (first, _) = Source();
        var (second, _) = Source();
        var parcel = new IsoCreationParcel { FolderPaths = [first, second], StoreFolderContentsAtRoot = true, PathStorage = ComprEnums.zipPathStorage.Relative };

        IsoBuildPlan plan = IsoCreationHelper.CreateBuildPlan(parcel, out var duplicates);

        Assert.Equal("docs/notes.txt", Assert.Single(plan.Files).IsoPath);
        Assert.Equal(["docs"], plan.Directories);
        Assert.StartsWith("docs/notes.txt: ", Assert.Single(duplicates));
    }
}
