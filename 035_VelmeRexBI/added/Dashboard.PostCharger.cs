using System.Collections.Generic;
using System.Linq;
using MyException.FW.Classe;
using MyPersistance.FW.Persistance.Classe;

namespace VelmeRex.BI.Classe
{
    /// <summary>
    /// The dashboard's steps after its load (ApresChargement) and its copy (ApresCopie): its reports keep their links as identifiers
    /// (saved, or carried by a copy), which are resolved on this dashboard, and each report then takes the
    /// conditions that hold it; after a load the theme also finds its selected palette again.
    /// </summary>
    public sealed partial class Dashboard
    {
        private RetourAvecListErreur ApresChargement(GroupePersistantDico groupe)
        {
            Theme.OwnerChargementFini(PalettesManager, _ThemeProjet);
            LierReports();
            return new RetourAvecListErreur();
        }

        private void ApresCopie()
        {
            LierReports();
        }

        private void LierReports()
        {
            List<ReportCenter> reports = EnumererReportsEtConditions().SelectMany(x => x.GetReportEtSousReports().OfType<ReportCenter>()).ToList();
            reports.ForEach(x => x.OwnerChargementFini(this));
            reports.ForEach(x => x.SetConditionsDuReport(this));
        }
    }
}
