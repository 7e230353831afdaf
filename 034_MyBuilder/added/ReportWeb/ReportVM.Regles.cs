using MyBuilder.BI.BI.Classe;
using MyException.FW.Classe;
using MyKernel.BI.BI.Classe;
using MyKernel.RUI.VueModele;
using MyTableur.FW.FW.MyEnum;

namespace MyBuilder.RUI.VueModele
{
    /// <summary>
    /// The tests and steps that the report's checks and its source change hand to its lists.
    /// </summary>
    public partial class ReportVM
    {
        /// <summary>A field that the edited source's formula still finds.</summary>
        private static bool RetourChampFilter(RetourAvecErreur<Champ> retour) => retour.IsOperationReussie;

        /// <summary>A sub-report's check that fails.</summary>
        private static bool RetourErreurFilter(RetourAvecErreur retour) => !retour.IsOperationReussie;

        /// <summary>A filter whose field was remapped shows its header again and checks its rules.</summary>
        private static void FiltreAction(FiltreVM filtre)
        {
            filtre.MettreAJoutEntete();
            filtre.VerifierReglesEtAvertissements();
        }

        /// <inheritdoc cref="FiltreAction" />
        private static void FiltreActionB(FiltreVM filtre) => FiltreAction(filtre);

        private static EnumTypeGraphique SurchargeSerieTypeGetter(SurchargeSerie surcharge) => surcharge.Type;

        /// <summary>A chart type that a series sets for itself (not the automatic one).</summary>
        private static bool TypeGraphiqueFilter(EnumTypeGraphique type) => type != EnumTypeGraphique.Automatique;

        /// <summary>A relief chart type, which combines with no other.</summary>
        private static bool TypeGraphiqueFilterB(EnumTypeGraphique type) => type.IsTypeEn3D();
    }
}
