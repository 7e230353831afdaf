using System;
using System.Linq;
using MyKernel.BI.BI.MyEnum;
using MyKernel.BI.Execution.Helper;
using Xunit;

namespace MyKernel.BI.Tests
{
    public class ChampTypeHelperTests
    {
        [Fact]
        public void LeTotalMaxEtMinDUnChampHeureDonneLaPlusTardiveEtLaPlusTot()
        {
            // Comme les totaux de MoteurCalculTotal : la borne du type, puis Max (ou Min) valeur par valeur.
            var heures = new object[] { TimeSpan.FromHours(8), TimeSpan.FromHours(17), TimeSpan.FromHours(9) };

            Assert.Equal(TimeSpan.FromHours(17), heures.Aggregate(EnumChamp.Heure.MinValue(), (courant, valeur) => EnumChamp.Heure.Max(valeur, courant)));
            Assert.Equal(TimeSpan.FromHours(8), heures.Aggregate(EnumChamp.Heure.MaxValue(), (courant, valeur) => EnumChamp.Heure.Min(valeur, courant)));
        }
    }
}
