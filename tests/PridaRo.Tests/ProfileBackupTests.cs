using PridaRo.Utils;

namespace PridaRo.Tests;

[Collection(ProcessWideState.Name)]
public class ProfileBackupTests
{
    [Fact]
    public async Task Firefox_profile_is_found_backed_up_and_restored()
    {
        // Firefox's root is the per-user ApplicationData folder, which on Linux follows XDG_CONFIG_HOME.
        string home = Directory.CreateTempSubdirectory("pr-backup-").FullName, previous = Environment.GetEnvironmentVariable("XDG_CONFIG_HOME");
        Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", home);
        try
        {
            string root = Path.Combine(home, "Mozilla", "Firefox"), profileFolder = Path.Combine(root, "Profiles", "abcd.default");
            Directory.CreateDirectory(Path.Combine(profileFolder, "chrome"));
            File.WriteAllText(Path.Combine(root, "profiles.ini"), "[Profile0]\nName=Test\nIsRelative=1\nPath=Profiles/abcd.default\nDefault=1\n");
            File.WriteAllText(Path.Combine(profileFolder, "prefs.js"), "user_pref(\"a\", 1);\n");
            File.WriteAllText(Path.Combine(profileFolder, "chrome", "userChrome.css"), "/* css */\n");

            var profile = Assert.Single(FirefoxBackupService.FindProfiles());
            Assert.Equal("Test", profile.Name);
            string archive = Path.Combine(home, "backup.zip");
            // A backup that cannot be written fails instead of finishing as if it had worked.
            await Assert.ThrowsAsync<DirectoryNotFoundException>(() => FirefoxBackupService.CreateBackupAsync(profile, Path.Combine(home, "missing", "backup.zip"), BackupRestoreScript.None));
            await FirefoxBackupService.CreateBackupAsync(profile, archive, BackupRestoreScript.None);
            var manifest = await FirefoxBackupService.TryReadManifestAsync(archive);
            Assert.NotNull(manifest);

            Directory.Delete(profileFolder, true);
            await FirefoxBackupService.RestoreFirefoxBackupAsync(archive, manifest);
            Assert.Equal("/* css */\n", File.ReadAllText(Path.Combine(profileFolder, "chrome", "userChrome.css")));
            Assert.Equal("Test", Assert.Single(FirefoxBackupService.FindProfiles()).Name);
        }
        finally
        {
            Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", previous);
        }
    }

    [Fact]
    public async Task A_zip_without_the_backup_manifest_is_not_a_backup()
    {
        string archive = Path.Combine(Directory.CreateTempSubdirectory("pr-backup-").FullName, "plain.zip");
        using (var zip = System.IO.Compression.ZipFile.Open(archive, System.IO.Compression.ZipArchiveMode.Create))
            zip.CreateEntry("readme.txt");
        Assert.Null(await FirefoxBackupService.TryReadManifestAsync(archive));
    }
}
