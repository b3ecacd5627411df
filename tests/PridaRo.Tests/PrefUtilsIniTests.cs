using PridaRo.Utils;

namespace PridaRo.Tests;

[Collection(ProcessWideState.Name)]
public class PrefUtilsIniTests
{
    [Fact]
    public void Settings_are_written_to_the_ini_file_and_read_back()
    {
        var prefs = new PrefUtilsIni();
        PrefUtilsIni.SettingsFile = Path.Combine(Directory.CreateTempSubdirectory("pr-ini-").FullName, "settings.ini");
        prefs.ApplicationLanguage = "it-IT";
        prefs.DeleteDbsOnStartup = true;

        Assert.Contains("ApplicationLanguage = it-IT", File.ReadAllText(PrefUtilsIni.SettingsFile));
        Assert.Equal("it-IT", prefs.ApplicationLanguage);
        Assert.True(prefs.DeleteDbsOnStartup);
        prefs.ApplicationLanguage = "fr-FR";   // only it-IT and en-US are kept
        Assert.Equal("", prefs.ApplicationLanguage);
    }

    [Fact]
    public void An_enforced_admin_policy_wins_over_the_file_and_blocks_writes()
    {
        string policy = Path.Combine(AppContext.BaseDirectory, "admin-policy.json");
        File.WriteAllText(policy, """{ "schemaVersion": 1, "settings": { "ShowInstallerWarning": { "mode": "enforced", "value": false } } }""");
        try
        {
            var prefs = new PrefUtilsIni();
            PrefUtilsIni.SettingsFile = Path.Combine(Directory.CreateTempSubdirectory("pr-ini-").FullName, "settings.ini");
            prefs.ShowInstallerWarning = true;
            Assert.False(File.Exists(PrefUtilsIni.SettingsFile));
            Assert.False(prefs.ShowInstallerWarning);
            Assert.Equal(policy, AdminPolicyService.ActivePolicyPath);
        }
        finally
        {
            File.Delete(policy);
            AdminPolicyService.Refresh();
        }
    }
}

/// <summary>Tests that change process-wide state (PrefUtilsIni.SettingsFile, the policy file, XDG_CONFIG_HOME) run alone.</summary>
[CollectionDefinition(Name, DisableParallelization = true)]
public class ProcessWideState
{
    public const string Name = "process-wide state";
}
