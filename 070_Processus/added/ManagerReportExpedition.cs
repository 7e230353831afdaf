using MyBuilder.BI.BI.Classe;
using MyBuilder.BI.BI.Interface;
using MyBuilder.BI.BI.MyEnum;
using MyException.FW.Classe;
using MyException.FW.Interface;
using MyKernel.BI.BI.Classe;
using MyTableur.FW.FW.Classe;

namespace MyMessenger.Engine.Processus
{
    /// <summary>
    /// The report manager of an expedition on the server: every report of a diffused workbook runs on the served project's source.
    /// Its callers are ScanneurClasseur and 082's alert checks.
    /// </summary>
    public sealed class ManagerReportExpedition : IManagerReport
    {
        private readonly SourceProjetServeur _source;

        public ManagerReportExpedition(SourceProjetServeur source)
        {
            _source = source;
        }

        public SourceBase GetSource(string nomProjet, string nomServeur, bool isUniquementMySystem) => _source;

        /// <summary>A served project keeps no Builder complement: there is nothing to load.</summary>
        public IRetourAvecErreur ChargerComplementModele(ComplementModele complement, SourceBase source)
        {
            complement.IsCharged = true;
            return RetourAvecErreur.OperationReussie;
        }

        public EnumCategorieReport GetEnumCategorieReport(string cle) => EnumCategorieReport.ReportBuilder;

        /// <summary>
        /// Refreshes the workbook's pivot tables (its dynamic sections) before its report comments are read.
        /// </summary>
        public IRetourAvecErreur vg(TableurBase classeur)
        {
            try
            {
                classeur.RafraichirTcd();
                return RetourAvecErreur.OperationReussie;
            }
            catch (System.Exception ex)
            {
                return new RetourAvecErreur(ex);
            }
        }
    }
}
