using GalroVik.FW.BinarySerialisable;
using GalroVik.FW.BinarySerialisable.Helper;
using GalroVik.FW.BinarySerialisable.Interface;
using GalroVik.FW.Classe;
using GalroVik.FW.Helper;
using System.Text;
using Xunit;

namespace GalroVik.FW.Tests;

public class GalroVikFWTests
{
    private sealed class Ligne : IBinarySerialisable
    {
        public Ligne(List<object> valeurs, string[] colonnes)
        {
            Valeurs = valeurs;
            Colonnes = colonnes;
        }

        public Ligne(MyBinaryReader reader) : this(reader.ReadList(), reader.ReadStringArray()) { }

        public List<object> Valeurs { get; }

        public string[] Colonnes { get; }

        public void ToBinaire(MyBinaryWriter writer)
        {
            writer.WriteList(Valeurs);
            writer.WriteStringArray(Colonnes);
        }
    }

    [Fact]
    public void ConvertirPuisConvertirBack_RendLesValeurs_EtLesEnumsEnEntiers()
    {
        var date = new DateTime(2024, 2, 29, 13, 45, 0);
        var ligne = new Ligne(new List<object> { "Paris", 42, 3.5m, true, date, null, DayOfWeek.Friday }, new[] { "Ville", "Total" });

        string binaire = BinaryConvertisseur.Convertir(ligne);
        Ligne relue = BinaryConvertisseur.ConvertirBack(binaire, reader => new Ligne(reader));

        Assert.Equal(new object[] { "Paris", 42, 3.5m, true, date, null, (int)DayOfWeek.Friday }, relue.Valeurs);
        Assert.Equal(new[] { "Ville", "Total" }, relue.Colonnes);
    }

    [Fact]
    public void AddOrReplaceParametre_GardeLesSeparateursDansLesValeurs_EtRemplaceLaCle()
    {
        var parametres = new List<(string cle, string valeur)> { ("Server", "ancien") };

        parametres.AddOrReplaceParametre("Server=hote;Password=a;b;Timeout=30");

        Assert.Equal(new List<(string, string)> { ("Server", "hote"), ("Password", "a;b"), ("Timeout", "30") }, parametres);
        Assert.Equal("Password='a;b'", ("Password", "a;b").ToConnexionString());
    }

    [Fact]
    public void ZipHelper_RelitLeFichierRacineDeLArchive()
    {
        string dossier = Directory.CreateTempSubdirectory().FullName;
        try
        {
            string fichier = Path.Combine(dossier, "projet.mkd");
            File.WriteAllText(fichier, "contenu du projet");
            string archive = Path.Combine(dossier, "projet.zip");
            using (var zip = new ZipHelper())
            {
                zip.AddFile(fichier, string.Empty);
                zip.Save(archive);
            }

            using var relu = new ZipHelper(archive);
            var element = relu.GetFichierRacine();
            using var contenu = new StreamReader(element.ToStream(), Encoding.UTF8);
            Assert.Equal("projet.mkd", element.FileName);
            Assert.Equal("contenu du projet", contenu.ReadToEnd());
        }
        finally
        {
            Directory.Delete(dossier, true);
        }
    }

    [Fact]
    public void ToConnexionString_SeRelitEnLesMemesParametres()
    {
        var parametres = new List<(string cle, string valeur)> { ("Server", "hote"), ("Database", "ventes"), ("Timeout", "30") };

        string chaine = parametres.ToConnexionString();
        var relus = new List<(string cle, string valeur)>();
        relus.AddOrReplaceParametre(chaine);

        Assert.Equal("Server=hote;Database=ventes;Timeout=30", chaine);
        Assert.Equal(parametres, relus);
    }

    [Fact]
    public void DelimitedText_RelitUneValeurQuiContientLeGuillemet()
    {
        var liste = new StringList { "12\"", "Nord", "Sud" };

        var relue = new StringList { DelimitedText = liste.DelimitedText };

        Assert.Equal(new[] { "12\"", "Nord", "Sud" }, relue);
    }

    [Fact]
    public void ZipHelper_TrouveLesFichiersDUnExportParLeurExtension()
    {
        string dossier = Directory.CreateTempSubdirectory().FullName;
        try
        {
            string projet = Directory.CreateDirectory(Path.Combine(dossier, "ventes")).FullName;
            File.WriteAllText(Path.Combine(projet, "ventes.mpk"), "<Groupe />");
            File.WriteAllText(Path.Combine(projet, "filtre.cmkd"), "<Groupe />");
            File.WriteAllText(Path.Combine(projet, "notes.txt"), "notes");
            string archive = Path.Combine(dossier, "ventes.mh");
            using (var zip = new ZipHelper())
            {
                zip.AddDirectory(projet, "ventes");
                zip.Save(archive);
            }

            using var relu = new ZipHelper(archive);
            Assert.Equal("ventes/ventes.mpk", relu.GetElementByExtension(".mpk").FileName);
            Assert.Equal(new[] { "ventes/filtre.cmkd" }, relu.GetElementsByExtension(".cmkd").Select(e => e.FileName));
        }
        finally
        {
            Directory.Delete(dossier, true);
        }
    }

    [Fact]
    public void IsNomSQLValide_AccepteUnNomAlphanumerique_EtRefuseUnEspace()
    {
        Assert.True(RegexHelper.IsNomSQLValide("CLIENT_NOM1"));
        Assert.False(RegexHelper.IsNomSQLValide("CLIENT NOM"));
    }
}
