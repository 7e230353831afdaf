using System.Collections.Generic;
using System.Formats.Tar;
using System.IO.Compression;
using MelmeTro;
using OAuthClient;
using Xunit;

namespace System.Data.CData.REST.Tests;

// The archive operations as a script calls them by class (api:call): ArchiveListOperation gives a row per entry of a zip
// made here, ArchiveExtractOperation writes its entries under the extractto folder (a tar's bare folder entry as a folder);
// an entry leading outside it is refused.
public class ArchiveOperationTests : IDisposable
{
    private sealed class Recueil : MIRORELCallback
    {
        public List<Dictionary<string, string>> Items = new List<Dictionary<string, string>>();
        public void FireItem(MIRORELItem item)
        {
            Dictionary<string, string> valeurs = new Dictionary<string, string>();
            foreach (string nom in item.ListAttrs()) { valeurs[nom] = item.GetAttr(nom); }
            Items.Add(valeurs);
        }
    }

    private readonly string dossier = IO.Directory.CreateTempSubdirectory("rest-archive").FullName;

    public void Dispose() { IO.Directory.Delete(dossier, true); }

    private string Archive(params string[] noms)
    {
        string fichier = IO.Path.Combine(dossier, "lot.zip");
        using (ZipArchive zip = ZipFile.Open(fichier, ZipArchiveMode.Create))
        {
            foreach (string nom in noms)
            {
                using (IO.StreamWriter ecrivain = new IO.StreamWriter(zip.CreateEntry(nom).Open())) { ecrivain.Write("contenu de " + nom); }
            }
        }
        return fichier;
    }

    private List<Dictionary<string, string>> Executer(string operation, string archive, string type = "ZIP")
    {
        Recueil recueil = new Recueil();
        ScriptContext contexte = (ScriptContext)new FeedUrls(dossier, null).F(new ResultSink(recueil), null, null, null, 8);
        MirorelScriptRunner runner = new MirorelScriptRunner(null, "test.mirorel");
        runner.ParseSource("test.mirorel", null, "<mirorel:set item=\"_input\" attr=\"archive\" value=\"" + archive + "\"/><mirorel:set item=\"_input\" attr=\"extractto\" value=\""
            + IO.Path.Combine(dossier, "sortie") + "\"/><mirorel:set item=\"_input\" attr=\"type\" value=\"" + type + "\"/><mirorel:call op=\"OAuthClient." + operation + "\"><mirorel:push/></mirorel:call>", null, null);
        runner.Execute(contexte.GetExecution());
        return recueil.Items;
    }

    [Fact]
    public void Une_archive_zip_est_listee_puis_extraite()
    {
        string archive = Archive("a.txt", "sous/b.txt", "sous/c.txt");
        List<Dictionary<string, string>> liste = Executer("ArchiveListOperation", archive);
        Assert.Equal(new[] { "a.txt", "sous/b.txt", "sous/c.txt" }, liste.ConvertAll(i => i["filename"]));
        Assert.Equal("21", liste[1]["decompressedsize"]); // "contenu de sous/b.txt"

        Executer("ArchiveExtractOperation", archive);
        Assert.Equal("contenu de sous/b.txt", IO.File.ReadAllText(IO.Path.Combine(dossier, "sortie", "sous", "b.txt")));
        Assert.Equal("contenu de sous/c.txt", IO.File.ReadAllText(IO.Path.Combine(dossier, "sortie", "sous", "c.txt"))); // its folder stood already
    }

    [Fact]
    public void Un_dossier_tar_sans_barre_finale_est_extrait_comme_dossier()
    {
        string archive = IO.Path.Combine(dossier, "lot.tar");
        using (IO.FileStream flux = IO.File.Create(archive))
        using (TarWriter tar = new TarWriter(flux))
        {
            tar.WriteEntry(new PaxTarEntry(TarEntryType.Directory, "dir"));
            PaxTarEntry fichier = new PaxTarEntry(TarEntryType.RegularFile, "dir/x.txt");
            fichier.DataStream = new IO.MemoryStream(Text.Encoding.UTF8.GetBytes("x"));
            tar.WriteEntry(fichier);
        }
        Executer("ArchiveExtractOperation", archive, "TAR");
        Assert.Equal("x", IO.File.ReadAllText(IO.Path.Combine(dossier, "sortie", "dir", "x.txt")));
    }

    [Fact]
    public void Une_entree_hors_du_dossier_d_extraction_est_refusee()
    {
        MIRORELException erreur = Assert.ThrowsAny<MIRORELException>(() => Executer("ArchiveExtractOperation", Archive("../evade.txt")));
        Assert.Contains("outside of the extract folder", erreur.Message);
        Assert.False(IO.File.Exists(IO.Path.Combine(dossier, "evade.txt")));
    }
}
