/*
 * Gathers the correspondence tables used by the reports of a dashboard, and rebuilds report DTOs
 * from a persisted group. Loading keeps going past reports that fail to load and returns their
 * errors together.
 */
using MyBuilder.BI.BI.Classe;
using VelmeRex.BI.Classe;
using VelmeRex.BI.Classe.DTO;
using VelmeRex.BI.Enumeration;
using VelmeRex.BI.Helper;
using MyCore.FW.Helper;
using MyException.FW.Classe;
using MyKernel.BI.BI.Classe;
using MyKernel.BI.BI.Helper;
using MyKernel.BI.BI.Interface;
using MyKernel.BI.Moteur.MyEnum;
using MyPersistance.FW.Helper;
using MyPersistance.FW.Persistance.Classe;
using MyPersistance.FW.Persistance.Interface;
using System.Collections.Generic;
using System.Linq;

namespace VelmeRex.BI.Helper
{
    public static partial class DashboardHelper
    {
        /// <summary>
        /// Results go into a HashSet, so a table used by several reports is returned once.
        /// </summary>
        public static IEnumerable<TableCorrespondance> GetTableDeCorrespondanceUtilised(Dashboard dashboard, IReadOnlyTableCorrespondanceOwner projet)
        {
            HashSet<TableCorrespondance> returnValue = new();
            foreach (ReportCenter report in dashboard.EnumererReports().ToList())
            {
                // Fields of the report and all its sub-reports are pooled, so tables used only by
                // a sub-report are still found.
                List<ChampBase> allChamps = report.GetReportEtSousReports().SelectMany(r => r.GetChamps()).ToList<ChampBase>();
                // A report without a model counts as not translatable to SQL.
                bool isTranslatedInSQL = report.Modele?.IsTraductionSQLPossible(EnumTypeExecution.Report) ?? false;
                IEnumerable<TableCorrespondance> reportUtilisedTableCorresponandance = MyKernel.BI.BI.Helper.TableDeCorrespondanceHelper.GetTableDeCorrespondanceUtilised(report, allChamps, isTranslatedInSQL, projet);
                returnValue.AddRange(reportUtilisedTableCorresponandance);
            }

            return returnValue;
        }

        /// <summary>
        /// Successfully loaded DTOs are appended to the caller's reportsDto list, while the
        /// returned object holds only load errors.
        /// </summary>
        internal static RetourAvecListErreur GetReportFromTabPersistantError(this List<CenterReportBaseDTO> reportsDto, GroupePersistantDico reportPersistantTab, string nomTablePersist, EnumEnregistrerArgs args)
        {
            RetourAvecListErreur retour = new();

            GroupePersistantList persistantReports = reportPersistantTab.GetGroupeListAndRemove(nomTablePersist, null);
            // If there is no group under that name, reportsDto is left unchanged and no errors are
            // returned.
            if (persistantReports is null) {return retour;}

            // Elements that are not GroupePersistantDico are skipped silently.
            foreach (GroupePersistantDico reportPersist in persistantReports.OfType<GroupePersistantDico>())
            {
                RetourAvecErreur<CenterReportBaseDTO> reportDtoLoadResult = CenterReportBaseDTO.TryChargerCenterReportBase(reportPersist, args);
                if (MyException.FW.Classe.RetourAvecErreurHelper.TryGetRetour(reportDtoLoadResult, out CenterReportBaseDTO reportDto))
                {
                    reportsDto.Add(reportDto);
                }
                else
                {
                    // A failed report adds its error and the loop carries on.
                    retour.Add(reportDtoLoadResult);
                }
            }

            return retour;
        }
    }
}
