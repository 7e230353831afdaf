using MyUpdater.FW.Helper;
using Xunit;

/// <summary>
/// The helper runs the program MyUpdateManagerCLI found on PATH; each test puts a small script of
/// that name in a temp folder at the head of PATH.
/// </summary>
public class UpdaterManagerCLIHelperTests : IDisposable
{
    private readonly string _dossier = Directory.CreateTempSubdirectory("updater").FullName;
    private readonly string _path = Environment.GetEnvironmentVariable("PATH");

    public UpdaterManagerCLIHelperTests()
    {
        Environment.SetEnvironmentVariable("PATH", _dossier + Path.PathSeparator + _path);
    }

    public void Dispose()
    {
        Environment.SetEnvironmentVariable("PATH", _path);
        Directory.Delete(_dossier, true);
    }

    private void EcrireUpdater(string corps)
    {
        var chemin = Path.Combine(_dossier, "MyUpdateManagerCLI");
        File.WriteAllText(chemin, "#!/bin/sh\n" + corps + "\n");
        File.SetUnixFileMode(chemin, UnixFileMode.UserRead | UnixFileMode.UserWrite | UnixFileMode.UserExecute);
    }

    [Fact]
    public void GetLastVersion_lit_la_version_en_JSON()
    {
        EcrireUpdater("echo '{\"Version\":\"7.1.0\"}'");

        var retour = UpdaterManagerCLIHelper.GetLastVersion("Builder");

        Assert.True(retour.IsOperationReussie);
        Assert.Equal("7.1.0", retour.Retour.Version);
    }

    [Fact]
    public void GetLastVersion_code_de_retour_non_nul_est_une_erreur()
    {
        EcrireUpdater("exit 3");

        var retour = UpdaterManagerCLIHelper.GetLastVersion("Builder");

        Assert.False(retour.IsOperationReussie);
        Assert.Contains("Code de retour : 3", retour.MessageErreur);
        Assert.Contains("-z Builder", retour.MessageErreur);
    }
}
