using System.Linq;
using MyKernel.BI.BI.Interface;

namespace MyBuilder.BI.BI.Classe
{
    public sealed partial class ProprieteMultiReport
    {
        /// <summary>
        /// The published folder whose model holds the field: in a multi-report, the folder of the sub-report that holds a
        /// field of the same identifier; otherwise, or when no sub-report holds it, the report's own folder.
        /// </summary>
        public IDossierPublied GetDossier(ChampReport champ)
            => m_Report.SousReportList.FirstOrDefault(r => r.GetChamps().Any(c => c.Identifiant == champ.Identifiant))?.DossierPublied ?? m_Report.DossierPublied;
    }

    public partial class ChampReport
    {
        /// <summary>The published folder of the model that the field is read from (set when a KPI's cells become a report's fields).</summary>
        public IDossierPublied DossierModele { get; set; }
    }
}
