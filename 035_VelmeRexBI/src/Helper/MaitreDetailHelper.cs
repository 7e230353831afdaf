using MyBuilder.Engine.MyEnum;
using VelmeRex.BI.Classe;
using MyException.FW.Classe;
using MyTranslation.FW;

namespace VelmeRex.BI.Helper
{
    public static partial class MaitreDetailHelper
    {
        #region Methode public
        /// <summary>
        /// Lazily yields one failed result per broken rule; an empty sequence means the link is
        /// allowed, so callers must enumerate it fully to see every reason.
        /// </summary>
        public static IEnumerable<RetourAvecErreur> IsMaitreDetailOk(ReportCenter maitre, ReportCenter detail)
        {
            bool isCondition = maitre.TypeReport.IsCondition();

            // A multi-report detail is refused outright, so the model checks below are skipped for
            // it.
            if (detail.IsMultiReport)
                yield return new RetourAvecErreur(false, isCondition ? Traduction.rs_ImpossibleAppliquerConditionSurMultiReport : Traduction.rs_MultiReportPeutPasEtreDetail);
            else if (maitre.IsMultiReport && maitre.SousReportList.All(y => y.Modele != detail.Modele))
                yield return new RetourAvecErreur(false, Traduction.rs_AssociationImpossibleCarModelesDifferentsMultiReport);

            // With a multi-report master, the match was checked against its sub-reports above;
            // this compares models only for two plain reports.
            if (!detail.IsMultiReport && !maitre.IsMultiReport && detail.Modele != maitre.Modele)
                yield return new RetourAvecErreur(false, isCondition ? Traduction.rs_FiltreImpossibleModelesReportConditionDifferents : Traduction.rs_AssociationImpossibleCarModelesDifferents);
            
            // The detail-of check applies only to ordinary associations; a condition master is
            // instead checked for a source field below.
            if (!isCondition && !EstDetailDe(detail, maitre))
                yield return new RetourAvecErreur(false, Traduction.rs_RapportMaitreRapportSelectionnedNePeutEtreDetail);
            
            // A missing condition field and a field without a source, such as a computed one, both
            // fail here.
            if (isCondition && maitre.GetChampCondition()?.ChampSource == null)
                yield return new RetourAvecErreur(false, Traduction.rs_ImpossibleAppliquerConditionBaseeChampCalculed);
        }

        /// <summary>
        /// Pairs each associated report with the report or sub-report that holds it; associations
        /// of those details are not followed.
        /// </summary>
        public static IEnumerable<(ReportCenter, ReportCenter)> GetAllMaitreDetail(ReportCenter maitre)
        {
            foreach (ReportCenter maitreSub in maitre.GetReportEtSousReports().OfType<ReportCenter>())
            {
                foreach (ReportCenter detail in maitreSub.GetReportsAssocies())
                    yield return (maitreSub, detail);
            }
        }
        
        /// <summary>
        /// Retourne toutes les associations des report et sous reports
        /// </summary>
        public static IEnumerable<ReportCenter> GetReportAssocies(ReportCenter maitre)
        {
            // Each detail comes before its own nested associations, giving a depth-first order.
            foreach (ReportCenter maitreSub in maitre.GetReportEtSousReports().OfType<ReportCenter>())
            {   
                foreach (ReportCenter detail in maitreSub.GetReportsAssocies())
                {
                    yield return detail;

                    foreach (ReportCenter sousDetail in GetReportAssociesRecursif(detail))
                        yield return sousDetail;
                }
            }
        }

#if AUTRE_VERSION_DASHBOARD
        /// <summary>
        /// Retourne le report en entrée si il est report en association d'un autre
        /// </summary>
        public static IEnumerable<(ReportCenter maitre, ReportCenter detail)> IsReportAssocie(ReportCenter associationSearch, ReportCenter report)
        {
            // Only condition blocks whose source is this report or one of its sub-reports are
            // searched.
            foreach (ReportCenter detail in report.GetReportEtSousReports().OfType<ReportCenter>())
            {
                foreach (ReportCenter condition in associationSearch.Blocs.Where(y => y.BlocCondition != null && y.BlocSource == detail)
                             .Select(y => y.BlocCondition).OfType<ReportCenter>())
                {
                    foreach (ReportCenter maitre in condition.GetReportEtSousReports().OfType<ReportCenter>())
                    {
                        if (maitre.IsReportAssocie(detail))
                            yield return (maitre, detail);
                    }
                }
            }
        }

        /// <summary>
        /// Blocks with no condition, or a condition that is not a ReportCenter, are skipped by the
        /// type filter.
        /// </summary>
        public static IEnumerable<(ReportCenter maitre, ReportCenter detail)> GetAllMaitreDetailCondition(ReportCenter report)
        {
            foreach (ReportCenter condition in report.Blocs.Select(y => y.BlocCondition).OfType<ReportCenter>())
            {
                foreach (ReportCenter maitreSub in condition.GetReportEtSousReports().OfType<ReportCenter>())
                {
                    foreach (ReportCenter detail in maitreSub.GetReportsAssocies())
                        yield return (maitreSub, detail);
                }
            }
        }

        public static IEnumerable<(ReportCenter maitre, ReportCenter detail)> IsReportOfAssociation(ReportCenter associationSearch, ReportCenter report, ReportCenter conditionSearch)
        {
            foreach (ReportCenter detail in report.GetReportEtSousReports().OfType<ReportCenter>())
            {
                // Adds the conditions of conditionSearch to those found in blocks, so a pair can
                // appear twice when both lists hold it.
                foreach (ReportCenter condition in associationSearch.Blocs.Where(y => y.BlocCondition != null && y.BlocSource == detail).Select(y => y.BlocCondition)
                             .Concat(conditionSearch.Conditions).OfType<ReportCenter>())
                {
                    foreach (ReportCenter maitre in condition.GetReportEtSousReports().OfType<ReportCenter>())
                    {
                        if (maitre.IsReportAssocie(detail))
                            yield return (maitre, detail);
                    }
                }
            }
        }
#endif
        #endregion
    }
}
