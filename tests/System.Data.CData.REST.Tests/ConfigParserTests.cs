using System.Collections.Generic;
using System.IO;
using OAuthClient;
using Xunit;

namespace System.Data.CData.REST.Tests;

// The sectioned settings files of the driver (ConfigParser): sections, name = value lines, comments and includes.
public class ConfigParserTests
{
    private sealed class Journal : IRecordSink
    {
        public readonly List<string> Lignes = new List<string>();
        public void SinkRecordName(string name) { Lignes.Add("[" + name + "]"); }
        public void ClearRecords() { Lignes.Add("fin"); }
        public void SinkRecordText(string text) { Lignes.Add(text); }
        public void SinkRecordKey(string key) { Lignes.Add("=" + key); }
    }

    // Writes base.ini and the root file (its text made from base.ini's path) in a temporary folder, parses the root
    // file and returns the recorded lines; the folder is deleted afterwards.
    private static List<string> Lire(string nomRacine, Func<string, string> texteRacine)
    {
        string dossier = Path.Combine(Path.GetTempPath(), "rest-config-" + Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(dossier);
        try
        {
            string inclus = Path.Combine(dossier, "base.ini");
            File.WriteAllText(inclus, "[base]\nnom=ventes\n");
            string racine = Path.Combine(dossier, nomRacine);
            File.WriteAllText(racine, texteRacine(inclus));
            var journal = new Journal();

            new ConfigParser(journal).ParseRootFile(racine);

            return journal.Lignes;
        }
        finally
        {
            Directory.Delete(dossier, true);
        }
    }

    [Fact]
    public void Un_fichier_inclus_est_lu_avant_la_suite_du_fichier()
    {
        List<string> lignes = Lire("serveur.ini", inclus => "include " + inclus + "\n# commentaire\n[serveur]\nhote = localhost\nport=9089\n");

        Assert.Equal(new[] { "[base]", "nom", "=ventes", "fin", "[serveur]", "hote", "=localhost", "port", "=9089", "fin" }, lignes);
    }

    [Fact]
    public void Une_commande_inconnue_laisse_lire_l_include_qui_suit()
    {
        List<string> lignes = Lire("krb5.conf", inclus => "module greffon.so\ninclude " + inclus + "\n");

        Assert.Equal(new[] { "[base]", "nom", "=ventes", "fin" }, lignes);
    }

    [Fact]
    public void Un_fichier_absent_est_refuse()
    {
        var e = Assert.Throws<Exception>(() => new ConfigParser(new Journal()).ParseRootFile(Path.Combine(Path.GetTempPath(), "absent-" + Guid.NewGuid().ToString("N") + ".ini")));

        Assert.StartsWith("Unable to open the file", e.Message);
    }
}
