using MyKernel.BI.BI.Classe;
using MyKernel.BI.BI.MyEnum;
using MyKernel.BI.Moteur.MyEnum;
using MyTranslation.FW.MyEnum;
using Xunit;

namespace MyKernel.BI.Tests
{
    public sealed class FiltreGroupeTests
    {
        private static Filtre Creer(string formule)
        {
            var filtre = new Filtre();
            filtre.TexteFormuleTelbeZa.SetTexte(formule, EnumLangue.Sql);
            return filtre;
        }

        [Fact]
        public void UnGroupeEtAvecUnFiltreHorsSQLNeSExecuteQueHorsSQL()
        {
            var groupe = new FiltreGroupe();
            groupe.Add(Creer("3 > 5"));
            groupe.Add(Creer("Length(\"abc\") = 3"));

            Assert.Equal(EnumCompatibiliteExecutionFiltre.ExecutableUniquementTelbeZa, groupe.GetCompatibilite(EnumTypeExecution.ModeMixte, false, false));
        }
    }
}
