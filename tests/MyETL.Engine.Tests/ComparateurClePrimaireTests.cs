using GalroVik.FW.Interface;
using MyETL.Engine.Processus;
using MyKernel.BI.BI.MyEnum;
using MyKernel.BI.Execution.Classe;
using Xunit;

namespace MyETL.Engine.Tests;

public class ComparateurClePrimaireTests
{
    private static ComparateurClePrimaire CreerComparateur()
    {
        // Clé primaire : colonne 2 (texte) puis colonne 0 (entier).
        return new ComparateurClePrimaire(new[] { EnumChamp.Texte.ToMyIndex(2), EnumChamp.Entier.ToMyIndex(0) });
    }

    [Fact]
    public void TrieLesEnregistrementsSurLesChampsDeLaClePrimaireDansLeurOrdre()
    {
        var enregistrements = new List<Enregistrement>
        {
            new(new object[] { 2, "ignoré", "b" }),
            new(new object[] { 9, "ignoré", "a" }),
            new(new object[] { 1, "ignoré", "b" }),
        };

        enregistrements.Sort(CreerComparateur());

        Assert.Equal(new[] { 9, 1, 2 }, enregistrements.Select(x => (int)x[0]));
        Assert.Equal(0, CreerComparateur().Compare(new Enregistrement(new object[] { 1, "x", "a" }), new Enregistrement(new object[] { 1, "y", "a" })));
    }

    [Fact]
    public void UneValeurNulleDeLaClePasseDevant()
    {
        var comparateur = CreerComparateur();
        var avecNull = new Enregistrement(new object[] { 1, "", null });
        var avecValeur = new Enregistrement(new object[] { 1, "", "a" });

        Assert.Equal(-1, comparateur.Compare(avecNull, avecValeur));
        Assert.Equal(1, comparateur.Compare(avecValeur, avecNull));
        // Deux clés nulles sont égales : le champ suivant de la clé décide.
        Assert.Equal(0, comparateur.Compare(avecNull, avecNull));
    }
}
