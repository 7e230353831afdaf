using System.Data;
using System.Data.CData.REST;
using EvdeFen.Sql;
using MelmeTro;
using OAuthClient;
using System.Formats.Tar;
using System.IO.Compression;
using Xunit;
using IO = System.IO;

namespace System.Data.CData.REST.Tests;

// The CSV SELECT: a local CSV file read through the REST connection's data access chain (IConnection.Uf, where
// RESTCommand runs a statement past the licence check): the .rsd's GET script calls the driver's CSV read operation
// (HDR: the file's first line names the columns), which opens the file through ConnectionContext and the storage
// ConnectionFactory makes for a local path; a .gz file is read decompressed (FileReader), a file inside a .tar.gz
// archive by its path in the archive (ArchiveAwareOperation), and an ftp:// URI through the FTP storage (FtpStorage).
public class CsvSelectTests : IDisposable
{
    private readonly string dossier = IO.Path.Combine(IO.Path.GetTempPath(), "rest8-csv-" + Guid.NewGuid().ToString("N"));

    private readonly string fichier;

    public CsvSelectTests()
    {
        IO.Directory.CreateDirectory(dossier);
        fichier = IO.Path.Combine(dossier, "ventes.csv");
        IO.File.WriteAllText(fichier, "id,region,montant\r\n1,Nord,10.5\r\n2,Sud,4\r\n3,Nord,7.5\r\n4,Est,20\r\n");
    }

    // The table's .rsd: its GET reads the CSV file at the URI (HDR: the first line names the columns).
    private void EcrireRsd(string uri, string reglages)
    {
        IO.File.WriteAllText(IO.Path.Combine(dossier, "ventes.rsd"),
            "<api:script xmlns:api=\"http://www.melmetro.com/ns?MirorelOps/v2/\" xmlns:other=\"http://www.melmetro.com/ns?MirorelOps/v2/other\" xmlns:xs=\"http://www.w3.org/2001/XMLSchema\">\r\n"
            + "  <api:info title=\"ventes\" desc=\"Les ventes du fichier.\" other:version=\"20\">\r\n"
            + "    <attr name=\"id\" xs:type=\"integer\" key=\"true\" />\r\n"
            + "    <attr name=\"region\" xs:type=\"string\" />\r\n"
            + "    <attr name=\"montant\" xs:type=\"double\" />\r\n"
            + "  </api:info>\r\n"
            + "  <api:set item=\"_input\" attr=\"uri\" value=\"" + uri + "\" />\r\n"
            + "  <api:set item=\"_input\" attr=\"HDR\" value=\"true\" />\r\n" + reglages
            + "  <api:script method=\"GET\">\r\n"
            + "    <api:call op=\"OAuthClient.CsvReadOperation\">\r\n"
            + "      <api:push/>\r\n"
            + "    </api:call>\r\n"
            + "  </api:script>\r\n"
            + "</api:script>\r\n");
    }

    public void Dispose()
    {
        IO.Directory.Delete(dossier, true);
    }

    // A query run on the connection's data access chain, as RESTCommand runs it past the licence check.
    private List<string> Executer(string sql, string uri = null, string reglages = "")
    {
        uri ??= fichier;
        EcrireRsd(uri, reglages);
        using RESTConnection connexion = new RESTConnection("URI=" + uri + ";Format=CSV;Location=" + dossier);
        connexion.Open();
        IDataAccess chaine = connexion.B().Uf();
        IResultSet lignes = chaine.ExecuteQuery(chaine.CreateStatement(new SQLQuery(SqlParser.Parse(sql), 1)), new QueryParameterCollection(), 0);
        List<string> vues = new List<string>();
        while (lignes.Next())
        {
            vues.Add(lignes.GetValue(0) + ":" + lignes.GetValue(1));
        }
        lignes.Close();
        return vues;
    }

    [Fact]
    public void Un_case_ecrit_en_sql_classe_les_lignes_du_fichier()
    {
        Assert.Equal(new[] { "1:gros", "2:petit", "3:moyen", "4:gros" }, Executer(
            "SELECT id, CASE WHEN montant > 9 THEN 'gros' WHEN montant > 5 THEN 'moyen' ELSE 'petit' END AS taille FROM ventes ORDER BY id"));
    }

    [Fact]
    public void Un_case_sur_un_agregat_sans_group_by_donne_une_ligne()
    {
        Assert.Equal(new[] { "lignes:plusieurs" }, Executer("SELECT 'lignes', CASE WHEN NOT (1 > 2 OR 1 >= COUNT(*)) THEN 'plusieurs' ELSE 'une' END FROM ventes"));
    }

    [Fact]
    public void Derriere_la_licence_un_select_filtre_les_lignes_d_un_fichier_csv()
    {
        Assert.Equal(new[] { "1:Nord", "3:Nord", "4:Est" }, Executer("SELECT id, region FROM ventes WHERE montant > 5 ORDER BY id"));
    }

    [Fact]
    public void Un_top_suivi_de_l_etoile_rend_la_premiere_ligne()
    {
        Assert.Equal(new[] { "4:Est" }, Executer("SELECT TOP 1 * FROM ventes ORDER BY montant DESC"));
    }

    // A row without its montant cell reads it as NULL, which makes montant > 5 UNKNOWN, and NOT UNKNOWN is UNKNOWN: the row stays out.
    [Fact]
    public void Un_not_sur_un_montant_null_ne_garde_pas_la_ligne()
    {
        IO.File.AppendAllText(fichier, "5,Ouest\r\n");
        Assert.Equal(new[] { "2:Sud" }, Executer("SELECT id, region FROM ventes WHERE NOT (montant > 5) ORDER BY id"));
    }

    // Row 5's list (1, NULL) holds no 5 but a NULL: NOT IN is UNKNOWN, the row stays out.
    [Fact]
    public void Un_not_in_avec_un_null_dans_la_liste_ne_garde_pas_la_ligne()
    {
        IO.File.AppendAllText(fichier, "5,Ouest\r\n");
        Assert.Equal(new[] { "2:Sud", "3:Nord", "4:Est" }, Executer("SELECT id, region FROM ventes WHERE id NOT IN (1, montant) ORDER BY id"));
    }

    // Row 5's montant is NULL: an id the sub-query's rows do not hold is neither IN nor NOT IN them (UNKNOWN).
    [Fact]
    public void Un_in_select_dont_les_lignes_tiennent_un_null_est_inconnu_sans_egalite()
    {
        IO.File.AppendAllText(fichier, "5,Ouest\r\n");
        Assert.Equal(new[] { "3:inconnu", "4:dans", "5:inconnu" }, Executer("SELECT id, CASE WHEN id NOT IN (SELECT montant FROM ventes) THEN 'hors' "
            + "WHEN id IN (SELECT montant FROM ventes) THEN 'dans' ELSE 'inconnu' END FROM ventes WHERE id > 2 ORDER BY id"));
        // Over no rows, NOT IN is TRUE even for row 5's NULL montant.
        Assert.Equal(new[] { "4:Est", "5:Ouest" }, Executer("SELECT id, region FROM ventes WHERE montant NOT IN (SELECT id FROM ventes WHERE id > 9) AND id > 3 ORDER BY id"));
    }

    // A file without a header line: the input names its columns, montant as a decimal.
    private const string SansEntete = "  <api:set item=\"_input\" attr=\"HDR\" value=\"false\" />\r\n"
        + "  <api:set item=\"_input\" attr=\"colname#\" value=\"id\" />\r\n  <api:set item=\"_input\" attr=\"datatype#\" value=\"integer\" />\r\n"
        + "  <api:set item=\"_input\" attr=\"colname#\" value=\"region\" />\r\n  <api:set item=\"_input\" attr=\"datatype#\" value=\"string\" />\r\n"
        + "  <api:set item=\"_input\" attr=\"colname#\" value=\"montant\" />\r\n  <api:set item=\"_input\" attr=\"datatype#\" value=\"decimal\" />\r\n";

    [Fact]
    public void Sans_entete_les_montants_decimaux_se_lisent_nettoyes_des_la_premiere_ligne()
    {
        IO.File.WriteAllText(fichier, "1,Nord,$10.50\r\n2,Sud,$4.00\r\n");

        Assert.Equal(new[] { "1:10.5", "2:4" }, Executer("SELECT id, montant FROM ventes ORDER BY id", null, SansEntete));
    }

    [Fact]
    public void Sans_entete_un_fichier_se_lit_avec_les_numeros_de_ligne()
    {
        IO.File.WriteAllText(fichier, "1,Nord,10.5\r\n2,Sud,4\r\n");

        Assert.Equal(new[] { "1:Nord", "2:Sud" }, Executer("SELECT id, region FROM ventes ORDER BY id", null,
            SansEntete + "  <api:set item=\"_input\" attr=\"userownumbers\" value=\"true\" />\r\n"));
    }

    [Fact]
    public void Derriere_la_licence_un_fichier_csv_absent_est_une_erreur()
    {
        IO.File.Delete(IO.Path.Combine(dossier, "ventes.csv"));

        MIRORELException erreur = Assert.Throws<MIRORELException>(() => Executer("SELECT id, region FROM ventes"));

        Assert.Contains("ventes.csv", erreur.Message);
    }

    [Fact]
    public void Un_fichier_csv_gz_se_lit_decompresse()
    {
        string gz = fichier + ".gz";
        using (IO.FileStream f = IO.File.Create(gz))
        using (GZipStream g = new GZipStream(f, CompressionMode.Compress))
        {
            IO.File.OpenRead(fichier).CopyTo(g);
        }

        Assert.Equal(new[] { "2:Sud" }, Executer("SELECT id, region FROM ventes WHERE montant < 5", gz));
    }

    [Fact]
    public void Un_fichier_csv_d_une_archive_tar_gz_se_lit_par_son_chemin_dans_l_archive()
    {
        string tgz = IO.Path.Combine(dossier, "ventes.tar.gz");
        using (IO.FileStream f = IO.File.Create(tgz))
        using (GZipStream g = new GZipStream(f, CompressionMode.Compress))
        using (TarWriter t = new TarWriter(g))
        {
            t.WriteEntry(fichier, "ventes.csv");
        }

        Assert.Equal(new[] { "2:Sud" }, Executer("SELECT id, region FROM ventes WHERE montant < 5", IO.Path.Combine(tgz, "ventes.csv")));
    }

    [Fact]
    public void Un_csv_ftp_sur_un_port_ferme_est_une_erreur_de_connexion()
    {
        Net.Sockets.TcpListener ecoute = new Net.Sockets.TcpListener(Net.IPAddress.Loopback, 0);
        ecoute.Start();
        int port = ((Net.IPEndPoint)ecoute.LocalEndpoint).Port;
        ecoute.Stop();

        MIRORELException erreur = Assert.Throws<MIRORELException>(() => Executer("SELECT id, region FROM ventes", "ftp://127.0.0.1:" + port + "/ventes.csv",
            "  <api:set item=\"_input\" attr=\"user\" value=\"moi\" />\r\n  <api:set item=\"_input\" attr=\"password\" value=\"secret\" />\r\n"));

        Assert.Contains("Failed to connect to host", erreur.Message);
    }

    // FileOperation run from a table's GET on the connection's folder (paths from "/" are in that folder): its Success.
    private object OperationFichier(string operation, string chemins)
    {
        IO.File.WriteAllText(IO.Path.Combine(dossier, "fichiers.rsd"),
            "<api:script xmlns:api=\"http://www.melmetro.com/ns?MirorelOps/v2/\" xmlns:other=\"http://www.melmetro.com/ns?MirorelOps/v2/other\" xmlns:xs=\"http://www.w3.org/2001/XMLSchema\">\r\n"
            + "  <api:info title=\"fichiers\" desc=\"Les fichiers du dossier.\" other:version=\"20\">\r\n"
            + "    <attr name=\"Success\" xs:type=\"string\" />\r\n"
            + "  </api:info>\r\n"
            + "  <api:set item=\"_input\" attr=\"operation\" value=\"" + operation + "\" />\r\n" + chemins
            + "  <api:script method=\"GET\">\r\n"
            + "    <api:call op=\"OAuthClient.FileOperation\">\r\n"
            + "      <api:push/>\r\n"
            + "    </api:call>\r\n"
            + "  </api:script>\r\n"
            + "</api:script>\r\n");
        using RESTConnection connexion = new RESTConnection("URI=" + dossier + ";Format=CSV;Location=" + dossier);
        connexion.Open();
        IDataAccess chaine = connexion.B().Uf();
        IResultSet lignes = chaine.ExecuteQuery(chaine.CreateStatement(new SQLQuery(SqlParser.Parse("SELECT Success FROM fichiers"), 1)), new QueryParameterCollection(), 0);
        Assert.True(lignes.Next());
        object succes = lignes.GetValue(0);
        lignes.Close();
        return succes;
    }

    [Fact]
    public void Un_moveFile_deplace_le_fichier_par_le_stockage_local()
    {
        object succes = OperationFichier("MoveFile", "  <api:set item=\"_input\" attr=\"SourcePath\" value=\"/ventes.csv\" />\r\n"
            + "  <api:set item=\"_input\" attr=\"DestinationPath\" value=\"/archive.csv\" />\r\n");

        Assert.Equal("true", succes);
        Assert.False(IO.File.Exists(fichier));
        Assert.True(IO.File.Exists(IO.Path.Combine(dossier, "archive.csv")));
    }

    [Fact]
    public void Un_deleteFile_rend_le_succes_de_la_suppression_du_stockage()
    {
        Assert.Equal("true", OperationFichier("DeleteFile", "  <api:set item=\"_input\" attr=\"Path\" value=\"/ventes.csv\" />\r\n"));
        Assert.False(IO.File.Exists(fichier));
    }
}
