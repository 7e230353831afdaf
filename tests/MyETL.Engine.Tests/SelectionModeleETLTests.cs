using MyETL.Engine.Moteur;
using MyETL.Engine.Processus;
using MyKernel.BI.BI.Interface;
using MyKernel.BI.BI.MyEnum;
using Xunit;

namespace MyETL.Engine.Tests;

public class SelectionModeleETLTests
{
    private sealed class ModeleEtl(string nom, EnumChargementETL chargement, params IModeleETL[] utilises) : IModeleETL
    {
        public string Nom => nom;
        public string Identifiant => nom;
        public void SetIdentifiant(string newId) { }
        public IEnumerable<IModeleETL> ModelesUtilised => utilises;
        public bool IsInclureSourceETL => true;
        public EnumChargementETL ChargementETL => chargement;
        public bool IsCocheModeleSourceAutomatique => false;
    }

    private sealed class ProjetEtl(params ModeleEtl[] modeles) : IProjet<IModeleETL>
    {
        public IEnumerable<IModeleETL> GetModelesUtlisant(IModeleETL modele) => modeles.Where(m => m.ModelesUtilised.Contains(modele));
    }

    private static ArbreModele Noeud(IModeleETL modele, params ArbreModele[] enfants) => new(modele, enfants.ToList(), false);

    [Fact]
    public void CocheLesModelesQuUnRunETLCharge()
    {
        // A (always loaded) uses B (automatic), C (never loaded) and E (automatic); E uses D (automatic).
        var d = new ModeleEtl("D", EnumChargementETL.Automatique);
        var e = new ModeleEtl("E", EnumChargementETL.Automatique, d);
        var b = new ModeleEtl("B", EnumChargementETL.Automatique);
        var c = new ModeleEtl("C", EnumChargementETL.SansETL);
        var a = new ModeleEtl("A", EnumChargementETL.AvecETL, b, c, e);
        var noeudD = Noeud(d);
        var noeudE = Noeud(e, noeudD);
        var noeudB = Noeud(b);
        var noeudC = Noeud(c);
        var noeudA = Noeud(a, noeudB, noeudC, noeudE);

        SelectionModeleETL.CocherArbreModele(new HashSet<ArbreModele> { noeudA }, new HashSet<ArbreModele>(), new ProjetEtl(a, b, c, d, e), false);

        // An automatic model is loaded when a model that is not itself automatic uses it: B and E (used by A), not D (used
        // only by E); a never-loaded model is not even visited.
        Assert.True(noeudA.IsCoched);
        Assert.True(noeudB.IsCoched);
        Assert.True(noeudE.IsCoched);
        Assert.False(noeudD.IsCoched);
        Assert.False(noeudC.IsCoched);
    }

    [Fact]
    public void UnModeleANePasCocherNEstNiCocheNiParcouru()
    {
        var b = new ModeleEtl("B", EnumChargementETL.AvecETL);
        var a = new ModeleEtl("A", EnumChargementETL.AvecETL, b);
        var noeudB = Noeud(b);
        var noeudA = Noeud(a, noeudB);

        SelectionModeleETL.CocherArbreModele(new HashSet<ArbreModele> { noeudA }, new HashSet<ArbreModele> { noeudA }, new ProjetEtl(a, b), false);

        Assert.False(noeudA.IsCoched);
        Assert.False(noeudB.IsCoched);
    }

    [Fact]
    public void UnRunCocheLesModelesChargesMemeEnCycleSaufCeuxADecocher()
    {
        // A uses B and C, and B uses A back: the memoised tree holds the cycle. C is to be left unticked.
        var utilisesParB = new IModeleETL[1];
        var b = new ModeleEtl("B", EnumChargementETL.AvecETL, utilisesParB);
        var c = new ModeleEtl("C", EnumChargementETL.AvecETL);
        var a = new ModeleEtl("A", EnumChargementETL.AvecETL, b, c);
        utilisesParB[0] = a;

        var arbres = SelectionModeleETL.GetArborescenceItemProjets(new HashSet<IModeleETL> { a }, new HashSet<IModeleETL> { c }, new ProjetEtl(a, b, c));

        var coches = arbres.EnumererDistinctArbreModele().Where(n => n.IsCoched).Select(n => n.ModeleETL.Nom);
        Assert.Equal(new[] { "A", "B" }, coches.Order());
    }
}
