using System.Collections.Generic;
using System.Linq;
using MyBuilder.BI.BI.Classe;
using MyKernel.BI.BI.Classe;
using MyKernel.BI.BI.Interface;

namespace VelmeRex.BI.Classe
{
    /// <summary>
    /// The report's fields that its type does not show, the fields its filters use, and its links carried to a
    /// dashboard, which the evaluation of its conditions and its cloning read.
    /// </summary>
    public partial class ReportCenter
    {
        /// <summary>
        /// The fields that the report keeps in the role lists that its type does not show (GetChamps leaves them
        /// out), in the lists' order; with isOnlyIsActif, only the active ones.
        /// </summary>
        public IEnumerable<Champ> GetChampsReportCacher(bool isOnlyIsActif)
        {
            HashSet<ChampReport> affiches = new HashSet<ChampReport>(GetChamps());
            IEnumerable<ChampReport> caches = new[] { ChampLignes, ChampColonnes, ChampIndicateurs, ChampListings, ChampCellules, ChampSeuilBas,
                    ChampSeuilHaut, ChampListeDeroulantes, ChampInvites, ChampSegments }
                .SelectMany(x => x).Where(x => !affiches.Contains(x)).Distinct();
            return isOnlyIsActif ? caches.GetActifs() : caches;
        }

        /// <summary>Whether a filter of the report (where or having) uses the field or the model field it comes from.</summary>
        public bool FiltreContientChamp(Champ champ)
        {
            return new[] { FiltreWhere, FiltreHaving }.Where(x => x != null)
                .SelectMany(x => x.Enumerer().OfType<Filtre>().SelectMany(f => f.GetChampsUtilised()))
                .Any(x => x == champ || (champ.ChampSource != null && x == champ.ChampSource));
        }

        /// <summary>
        /// Carries the links that the report holds as identifiers (a copy keeps its source's links so) to the reports
        /// of the given dashboard; without a dashboard they stay as identifiers.
        /// </summary>
        internal void RepportBidirectionnelToPropriete(Dashboard dashboard)
        {
            if (dashboard != null)
            {
                OwnerChargementFini(dashboard);
            }
        }
    }
}

namespace VelmeRex.BI.Helper
{
    public static class ChampConstanteHelper
    {
        extension(MyKernel.BI.BI.Classe.Champ champ)
        {
            /// <summary>Whether the field's value is a constant: it has no source and its formula reads no field.</summary>
            public bool IsConstant
            {
                get
                {
                    List<MyKernel.BI.BI.Classe.Champ> utilises = new List<MyKernel.BI.BI.Classe.Champ>();
                    return champ.ChampSource == null && champ.RemplirChampUtilise(utilises, champ.Owner, false).IsOperationReussie && utilises.Count == 0;
                }
            }
        }
    }
}
