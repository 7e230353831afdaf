using System.Collections.Generic;
using System.Net;
using System.Threading.Tasks;
using MelmeTro;
using OAuthClient;
using Xunit;

namespace System.Data.CData.REST.Tests;

// The S3 operations of the driver over its S3 client (ConnectionBase): a presigned link of an object, made offline, and
// the deletion of an object sent to an S3-compatible endpoint (a loopback listener), whose refusal is the operation's
// error.
public class S3OperationTests
{
    private sealed class Sortie : ICompilable
    {
        public readonly List<Item> Lignes = new();

        public void fz(ExecutionContext2 contexte, Item ligne) { Lignes.Add(Item.Duplicate(ligne, true)); }
    }

    private static ScriptContext Contexte(RESTConnection connexion, Sortie sortie, params (string nom, string valeur)[] entrees)
    {
        var entree = new Item("_input");
        foreach (var (nom, valeur) in entrees)
        {
            entree.SetAttribute(nom, valeur);
        }
        var contexte = new ScriptContext(new ExecutionContext2(sortie, entree));
        contexte.SetObject("connection", connexion.DataConnection);
        return contexte;
    }

    [Fact]
    public void Le_lien_d_un_objet_est_signe_pour_sa_duree_avec_le_type_de_reponse_demande()
    {
        using RESTConnection connexion = new RESTConnection("URI=/tmp/rest8-s3.csv;Format=CSV");
        var sortie = new Sortie();
        ScriptContext contexte = Contexte(connexion, sortie, ("Bucket", "seau"), ("Object", "rapports/mai.csv"), ("Expires", "600"),
            ("accesskey", "AKIDEXAMPLE"), ("secretkey", "secret"), ("Region", "eu-west-3"), ("responsecontenttype", "text/csv"));

        new GetObjectUrlOperation().Exec(contexte);

        string lien = Assert.Single(sortie.Lignes).GetValue("url");
        Assert.StartsWith("https://seau.s3.eu-west-3.amazonaws.com/rapports/mai.csv?", lien);
        // The SDK counts the duration from its own signing time: a slow machine may give a second less.
        Assert.Matches("X-Amz-Expires=(599|600)&", lien);
        Assert.Contains("response-content-type=text%2Fcsv", lien);
        Assert.Contains("X-Amz-Credential=AKIDEXAMPLE%2F", lien);
        Assert.Contains("X-Amz-Signature=", lien);
    }

    [Fact]
    public void La_suppression_d_un_objet_refusee_par_le_service_est_l_erreur_de_l_operation()
    {
        HttpListener ecoute = Ecoute.Ouvrir("/", out string url);
        string requete = null;
        Task reponse = Task.Run(() =>
        {
            HttpListenerContext appel = ecoute.GetContext();
            requete = appel.Request.HttpMethod + " " + appel.Request.Url.AbsolutePath;
            byte[] octets = Text.Encoding.UTF8.GetBytes("<?xml version=\"1.0\" encoding=\"UTF-8\"?><Error><Code>AccessDenied</Code><Message>Access Denied</Message></Error>");
            appel.Response.StatusCode = 403;
            appel.Response.ContentType = "application/xml";
            appel.Response.OutputStream.Write(octets, 0, octets.Length);
            appel.Response.Close();
        });
        try
        {
            using RESTConnection connexion = new RESTConnection("URI=/tmp/rest8-s3.csv;Format=CSV");
            ScriptContext contexte = Contexte(connexion, new Sortie(), ("Bucket", "seau"), ("Object", "rapports/mai.csv"),
                ("accesskey", "AKIDEXAMPLE"), ("secretkey", "secret"), ("Region", "us-east-1"), ("ServiceProvider", "255"), ("url", url), ("usevirtualhosting", "false"));

            MIRORELException erreur = Assert.Throws<MIRORELException>(() => new S3DeleteObjectOperation().Exec(contexte));

            reponse.Wait(5000);
            Assert.Equal("DELETE /seau/rapports/mai.csv", requete);
            Assert.Contains("403", erreur.Message);
        }
        finally
        {
            ecoute.Close();
        }
    }
}
