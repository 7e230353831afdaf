using MyETL.Engine.Moteur;
using Xunit;

namespace MyETL.Engine.Tests;

public class ArbreModeleHelperTests
{
    [Fact]
    public void ParcourtLArbreDesModelesEnSautantLesBranchesIgnorees()
    {
        // A -> (B, C), B -> D, C -> D : D est partagé par deux branches.
        var d = new ArbreModele(null, new List<ArbreModele>(), false);
        var b = new ArbreModele(null, new List<ArbreModele> { d }, false);
        var c = new ArbreModele(null, new List<ArbreModele> { d }, false);
        var a = new ArbreModele(null, new List<ArbreModele> { b, c }, false);

        Assert.Equal(new[] { a, b, d, c, d }, new[] { a }.EnumererArbreModele());
        Assert.Equal(new HashSet<ArbreModele> { a, b, c, d }, new HashSet<ArbreModele> { a }.EnumererDistinctArbreModele());
        Assert.Equal(new HashSet<ArbreModele> { a, b, d }, new HashSet<ArbreModele> { a }.EnumererDistinctArbreModele(new HashSet<ArbreModele> { c }));
    }
}
