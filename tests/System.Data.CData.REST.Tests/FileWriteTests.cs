using System.Collections.Generic;
using System.IO;
using System.Reflection;
using MelmeTro;
using OAuthClient;
using Xunit;

namespace System.Data.CData.REST.Tests;

// The script operations file:write (FileWriteOperation) and file:create (FileCreateOperation) through a context whose
// file service opens local files.
public class FileWriteTests
{
    // Answers the calls that file:write makes on its context and file service.
    public class Appels : DispatchProxy
    {
        public Dictionary<string, string> Entrees = new Dictionary<string, string>();
        public Dictionary<string, string> Sorties = new Dictionary<string, string>();
        public object Service;

        protected override object Invoke(MethodInfo m, object[] a)
        {
            switch (m.Name)
            {
                case "GetInput": return Entrees.TryGetValue((string)a[0], out var v) ? v : null;
                case "MapPath": return a[0];
                case "GetService": return Service;
                case "SetOutput": Sorties[(string)a[0]] = (string)a[1]; return null;
                case "PushItem": return null;
                case "GetFileName": return Path.GetFileName((string)a[0]);
                case "OpenWrite": return File.Open((string)a[0], FileMode.OpenOrCreate, FileAccess.Write);
                default: throw new NotSupportedException(m.Name);
            }
        }
    }

    private static (MIRORELContext, Appels) Contexte(string fichier, string donnees, string encodage)
    {
        MIRORELContext contexte = DispatchProxy.Create<MIRORELContext, Appels>();
        Appels appels = (Appels)(object)contexte;
        appels.Service = DispatchProxy.Create<MIRORELFileService, Appels>();
        appels.Entrees["file"] = fichier;
        appels.Entrees["data"] = donnees;
        appels.Entrees["encoding"] = encodage;
        return (contexte, appels);
    }

    [Fact]
    public void FileWrite_ecrit_les_octets_d_un_texte_hexadecimal()
    {
        string dossier = Directory.CreateTempSubdirectory("rest-filewrite").FullName;
        try
        {
            string fichier = Path.Combine(dossier, "sortie.bin");
            var (contexte, appels) = Contexte(fichier, "0x48656C6C6F", "hex");
            new FileWriteOperation().Exec(contexte);
            Assert.Equal("Hello", File.ReadAllText(fichier));
            Assert.Equal(fichier, appels.Sorties["file"]);
        }
        finally
        {
            Directory.Delete(dossier, true);
        }
    }

    [Fact]
    public void FileWrite_sans_encodage_ecrit_en_utf8_par_defaut()
    {
        string dossier = Directory.CreateTempSubdirectory("rest-filewrite").FullName;
        try
        {
            string fichier = Path.Combine(dossier, "note.txt");
            var (contexte, _) = Contexte(fichier, "été", null);
            new FileWriteOperation().Exec(contexte);
            Assert.Equal("été", File.ReadAllText(fichier));
        }
        finally
        {
            Directory.Delete(dossier, true);
        }
    }

    [Fact]
    public void FileWrite_refuse_un_nom_de_fichier_point()
    {
        var (contexte, _) = Contexte(".", "abc", "utf-8");
        var e = Assert.Throws<MIRORELException>(() => new FileWriteOperation().Exec(contexte));
        Assert.Contains("is not a valid file name", e.Message);
    }

    [Fact]
    public void FileCreate_sans_encodage_ecrit_en_utf8_par_defaut()
    {
        string dossier = Directory.CreateTempSubdirectory("rest-filecreate").FullName;
        try
        {
            string fichier = Path.Combine(dossier, "note.txt");
            var (contexte, appels) = Contexte(fichier, "été", null);
            appels.Service = new LocalFileService(null);
            new FileCreateOperation().Exec(contexte);
            Assert.Equal("été", File.ReadAllText(fichier));
        }
        finally
        {
            Directory.Delete(dossier, true);
        }
    }
}
