using System.IO;
using OAuthClient;
using Xunit;

namespace System.Data.CData.REST.Tests;

// The provider's log file (Logfile, Verbosity, MaxLogFileSize): LogWriter over a LogChannel that writes a file.
public class LogWriterTests
{
    [Fact]
    public void LogWriter_ecrit_le_message_dans_le_fichier_du_journal()
    {
        string dossier = Directory.CreateTempSubdirectory("rest-log").FullName;
        try
        {
            string fichier = Path.Combine(dossier, "journal.log");
            LogWriter journal = LogWriter.Open(null, fichier, 3, "10 MB", 2);
            journal.Write(1, "connexion ouverte");
            LogWriter.Release(fichier.ToUpper());
            Assert.Contains("connexion ouverte", File.ReadAllText(fichier));
        }
        finally
        {
            Directory.Delete(dossier, true);
        }
    }
}
