using System.Collections.Generic;
using GalroVik.FW.Interface;
using MyKernel.BI.BI.MyEnum;
using MyKernel.BI.Execution.Classe;
using MyKernel.BI.Execution.Interface;
using MyKernel.BI.Moteur;
using Xunit;

namespace MyKernel.BI.Tests
{
    /// <summary>
    /// La somme des valeurs distinctes d'un champ agrégé en mémoire.
    /// </summary>
    public sealed class MoteurAgregationTests
    {
        [Fact]
        public void SommeDistinct_AjouteChaqueValeurUneFois()
        {
            var enregistrements = new List<object?[]> { new object?[] { 5m }, new object?[] { 5m }, new object?[] { 2m }, new object?[] { null } };
            var indicateurs = new[] { ((ICalculExecution)new CalculExecution(EnumCalcul.SQL, EnumChamp.Decimal, EnumAgregation.SommeDistinct)).ToMyIndex(0) };

            var retour = MoteurAgregation.AgregerGeneric(enregistrements, indicateurs, 1, false, e => new[] { e }, (e, i) => (false, 0));

            Assert.Equal(7m, retour[0]);
        }

        [Fact]
        public void Somme_CompteUneFoisUneLigneDupliqueeDeCle0MalgreUneLigneNormale()
        {
            var enregistrements = new List<Enregistrement>
            {
                new Enregistrement(new object[] { 1m }),
                new Enregistrement(new object[] { 5m }, new[] { true }, new[] { 0 }, null),
                new Enregistrement(new object[] { 5m }, new[] { true }, new[] { 0 }, null),
            };
            var indicateurs = new[] { ((ICalculExecution)new CalculExecution(EnumCalcul.SQL, EnumChamp.Decimal, EnumAgregation.Somme)).ToMyIndex(0) };

            var retour = MoteurAgregation.AgregerGeneric(enregistrements, indicateurs, 1, false, e => e.GetEnregistrementsEnfants(), (e, i) => e.GetIsDupliqued(i));

            Assert.Equal(6m, retour[0]);
        }
    }
}
