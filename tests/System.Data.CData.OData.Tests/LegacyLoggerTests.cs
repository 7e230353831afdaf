using ODataProvider;
using Xunit;

namespace System.Data.CData.OData.Tests;

// The driver's logger over its trace file: the verbosity filter and the byte dumps.
public class LegacyLoggerTests
{
    [Fact]
    public void LeJournalEcritSousSaVerbositeEtVideLesOctetsEnHexadecimal()
    {
        var dossier = IO.Directory.CreateTempSubdirectory("odata-log");
        try
        {
            var fichier = IO.Path.Combine(dossier.FullName, "trace.log");
            var journal = new LegacyLogger(LogWriter.C("", fichier, 2, "1KB", 2), "c1");

#pragma warning disable CS0618
            journal.Log(3, "trop bavard", "");
            journal.Log(2, "octets", new byte[] { 0x41, 0x0F, 0xFF });
            journal.LogException(0, "échec ", new InvalidOperationException("boum"));
#pragma warning restore CS0618

            var texte = IO.File.ReadAllText(fichier);
            Assert.DoesNotContain("trop bavard", texte);
            Assert.Contains("41 0F FF", texte);
            Assert.Contains("System.InvalidOperationException", texte);
        }
        finally
        {
            dossier.Delete(true);
        }
    }
}
