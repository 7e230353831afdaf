/*
 * Validates map reports built on commune or department fields. The first France-map field among
 * the report's active line fields located by commune or department must either be first in that
 * list or follow a region field. When it is first, every master report found for it through the
 * bound dashboard must also have a map field. When it is the last of those fields, no associated
 * report may have a map field.
 */
using MyBuilder.BI.BI.Classe;
using MyBuilder.Engine.MyEnum;
using VelmeRex.BI.Classe;
using VelmeRex.BI.Helper;
using MyCore.FW.Helper;
using MyKernel.BI.BI.Interface;
using MyKernel.BI.BI.MyEnum;
using MyKernel.RUI.VueModele;
using MyTranslation.FW;
using System.Collections.Generic;
using System.Linq;
using MyBuilder.RUI.VueModele.Regles;
using MyPage.RUI;
namespace MyPage.RUI.VueModele.Regles
{
    public sealed class RegleReportCarte : RegleBase
    {
        /// <summary>
        /// Evaluated on every check, so the rule reads the report current at that time. It may
        /// return null.
        /// </summary>
        private readonly System.Func<ReportCenter?> reportQueryFunc;
        private readonly Dashboard dashboardBinded;
        internal RegleReportCarte(System.Func<ReportCenter?> reportQueryFunc, Dashboard dashboardBinded)
        {
            this.reportQueryFunc = reportQueryFunc;
            this.dashboardBinded = dashboardBinded;
        }
        protected override void InternalVerifier()
        {
            IsRespected = true;
            Description = string.Empty;
            ReportCenter? report = reportQueryFunc();
            // A missing report, or one that is not of map type, passes with no further checks.
            if (report == null || report.TypeReport != EnumTypeReport.Carte) return;
            // Only fields located by commune or department are kept, so the positions used below
            // refer to this filtered list.
            List<ChampReport> Champs = report.ChampLignes.GetActifs().Where(c => (c.ReferentielLocalisation == EnumGeolocalisation.FranceCommune || c.ReferentielLocalisation == EnumGeolocalisation.Departement)).ToList();
            ChampReport? ChampCarte = Champs.FirstOrDefault(c => c.IsCarteFrance);
            if (ChampCarte != null)
            {
                List<ReportCenter> maitres;
                int indexChampCarte = Champs.IndexOf(ChampCarte);
                // A map field after the first position fails unless the field before it in the
                // filtered list is a region or region-to-department field.
                if (indexChampCarte > 0 && !Champs[Champs.IndexOf(ChampCarte) - 1].ReferentielLocalisation.IsIn(EnumGeolocalisation.Region, EnumGeolocalisation.RegionADepartement))
                {
                    IsRespected = false;
                    Description = Traduction.rs_RegleErreurCarteCommuneDepartement;
                }
                if (indexChampCarte == 0 && IsRespected)
                {
                    // The tab is the one with a block whose report is this report. Without such a
                    // tab, the master list stays empty and the rule fails.
                    Onglet? onglet = dashboardBinded.Onglets.FirstOrDefault(o => o.Blocs.Select(b => b.Report).Contains(report));
                    //Get Liste de maitre
                    maitres = new List<ReportCenter>();
                    if (onglet != null)
                    {
                        // Item1 of each tuple from the helper is taken as the master report; the
                        // rest of the tuple is not used here.
                        maitres = MaitreDetailHelper.GetMaitresEtConditionsDuReport(onglet, report, dashboardBinded).Select(c => c.Item1).ToList();
                    }
                    // An empty master list must fail here, since the All check below passes on an
                    // empty list.
                    if (!maitres.Any())
                    {
                        IsRespected = false;
                        Description = Traduction.rs_RegleErreurCarteCommuneDepartement;
                    }
                    // Fails when any master has no France-map field among its GetChamps.
                    if (!maitres.All(c => c.GetChamps().Any(c => c.IsCarteFrance)))
                    {
                        IsRespected = false;
                        Description = Traduction.rs_RegleErreurCarteCommuneDepartement;
                    }
                }
                // Champs cannot be empty here, since it contains ChampCarte. For example, with a
                // single department map field, index 0 is also the last, so both the master check
                // and this one run.
                if (IsRespected && Champs.Last() == ChampCarte)
                {
                    //Si il existe des rapports associées 
                    if (report.GetReportsAssocies().Any(p => p.GetChamps().Any(c => c.IsCarteFrance)))
                    {
                        IsRespected = false;
                        Description = ConfigStore.zt(1897961105);
                    }
                }
            }
        }    
    }
}
