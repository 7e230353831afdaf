using ODataProvider;
using Xunit;

namespace System.Data.CData.OData.Tests;

// The HTTPTest block of a recorded HTTP test file (ResponseValidation.Create, ToString): the checks named in the
// options and the line separator of the request file; without options, the request and response lines are checked.
public class ResponseValidationTests : IDisposable
{
    private readonly string dossier = Path.Combine(Path.GetTempPath(), "odata-httptest-" + Guid.NewGuid().ToString("N"));

    public ResponseValidationTests() => Directory.CreateDirectory(dossier);

    public void Dispose() => Directory.Delete(dossier, true);

    [Fact]
    public void LesOptionsEtLeSeparateurDuFichierDonnentLeBloc()
    {
        string requete = Path.Combine(dossier, "requete.txt");
        File.WriteAllText(requete, "GET /odata/Produits HTTP/1.1\nHost: localhost\n");

        var bloc = ResponseValidation.Create(requete, Path.Combine(dossier, "reponse.txt"), "StatusCode,SkipHeaders=Date");

        Assert.Equal("StatusCode,LineSeparator=\n,HttpTestFile=" + requete + ",SkipHeaders=Date", bloc.ToString());
    }

    [Fact]
    public void SansOptionsLesLignesSontVerifiees()
    {
        var bloc = ResponseValidation.Create(Path.Combine(dossier, "absent.txt"), null, null);

        Assert.StartsWith("RequestLines,ResponseLines,LineSeparator=\r\n", bloc.ToString());
    }
}
