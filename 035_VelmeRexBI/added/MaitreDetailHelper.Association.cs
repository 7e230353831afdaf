using System.Collections.Generic;
using System.Linq;
using MyException.FW.Classe;
using MyTranslation.FW;
using VelmeRex.BI.Classe;

namespace VelmeRex.BI.Helper
{
    /// <summary>The checks run before a report is linked as the detail of another (a master or a condition).</summary>
    public static partial class MaitreDetailHelper
    {
        /// <summary>
        /// Every reason why the detail cannot be linked to the master (none without a master): a RetourSourceCommune
        /// when one of the two is the other or one of its sub-reports, then the rules of IsMaitreDetailOk.
        /// </summary>
        public static IEnumerable<RetourAvecErreur> EvaluerPossibilitesAssociation(ReportCenter detail, ReportCenter maitre)
        {
            if (maitre == null)
            {
                yield break;
            }
            if (maitre.GetReportEtSousReports().Contains(detail) || detail.GetReportEtSousReports().Contains(maitre))
            {
                yield return new RetourSourceCommune(Traduction.rs_RapportMaitreRapportSelectionnedNePeutEtreDetail);
            }
            foreach (RetourAvecErreur retour in IsMaitreDetailOk(maitre, detail))
            {
                yield return retour;
            }
        }

        /// <summary>Whether the report may be a detail of the master: the master is not reached from it through its links.</summary>
        private static bool EstDetailDe(ReportCenter detail, ReportCenter maitre)
        {
            return detail != maitre && !GetReportAssociesRecursif(detail).Contains(maitre);
        }

        /// <summary>The links of the report and its sub-reports, then theirs, each report once.</summary>
        private static IEnumerable<ReportCenter> GetReportAssociesRecursif(ReportCenter report)
        {
            HashSet<ReportCenter> vus = new HashSet<ReportCenter>();
            Queue<ReportCenter> aVoir = new Queue<ReportCenter>(new[] { report });
            while (aVoir.Count > 0)
            {
                foreach (ReportCenter associe in aVoir.Dequeue().GetReportEtSousReports().OfType<ReportCenter>().SelectMany(x => x.GetReportsAssocies()))
                {
                    if (vus.Add(associe))
                    {
                        yield return associe;
                        aVoir.Enqueue(associe);
                    }
                }
            }
        }

        extension(RetourAvecErreurBase retour)
        {
            /// <summary>Whether the check passed.</summary>
            public bool Success => retour.IsOperationReussie;
        }
    }

    /// <summary>The refusal of a link between two reports that are one report (one is the other or its sub-report).</summary>
    public sealed class RetourSourceCommune : RetourAvecErreur
    {
        public RetourSourceCommune(string message) : base(false, message)
        {
        }
    }
}
