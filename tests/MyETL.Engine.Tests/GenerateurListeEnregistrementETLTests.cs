using MyETL.Engine.Moteur;
using MyException.FW.Classe;
using MyKernel.BI.Execution.Classe;
using Xunit;

namespace MyETL.Engine.Tests;

public class GenerateurListeEnregistrementETLTests
{
    private static List<RetourAvecListErreur<Enregistrement>> Lus() => new()
    {
        new RetourAvecListErreur<Enregistrement>(new Enregistrement(new object[] { 10, 0, "a", 1.5m })),
        new RetourAvecListErreur<Enregistrement>(new RetourAvecErreur("lecture impossible")),
    };

    [Fact]
    public void RetireLaCleTechniqueEtGardeLesErreursDeLecture()
    {
        var resultat = GenerateurListeEnregistrementETL.ObtenirEnregistrement(1, Lus(), false).ToList();

        Assert.Equal(new object[] { 0, "a", 1.5m }, resultat[0].Retour.ToArray());
        Assert.False(resultat[1].IsOperationReussie);
        Assert.Equal("lecture impossible", resultat[1].MessageErreur);
    }

    [Fact]
    public void RetireAussiLIndexMaxTechniqueSurDemande()
    {
        var resultat = GenerateurListeEnregistrementETL.ObtenirEnregistrement(1, Lus(), true).First();

        Assert.Equal(new object[] { "a", 1.5m }, resultat.Retour.ToArray());
    }
}
