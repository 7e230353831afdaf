/*
 * Writes range values held in a read-only recuperateur into a report's filters and fields.
 * AffecterValeursZonesReport handles the WHERE group, then the HAVING group, skipping either when
 * null, then every field. Each filter group gets its own formulas filled and then the label
 * formulas of its FiltreReport entries. Each field gets its calculated formula filled, then its
 * label formula when it is a ChampReport, then its custom sort values when it is a fixed-sort
 * dimension.
 */
using MyBuilder.BI.BI.Classe;
using MyBuilder.Engine.Interface;
using MyCore.FW.Helper;
using MyKernel.BI.BI.Interface;
using MyKernel.BI.BI.MyEnum;
using MyKernel.BI.Execution.Formule;
using MyKernel.Engine.Moteur.Helper;
using MyKernel.Engine.Moteur.Interface;
using MyKernel.FW;
using System.Linq;
using System.Collections.Generic;
using GalroVik.FW.Interface;

namespace MyBuilder.Engine.Moteur.Helper
{
    public static class RecuperateurValeursZoneBuilderUtilisationHelper
    {
        public static void AffecterValeursZonesReport(this IReadOnlyRecuperateurValeursUtilisation recuperateur, IFiltreGroupeExecution filtreWhere, IFiltreGroupeExecution filtreHaving, IEnumerable<IFormuleBI> champs, bool isZoneVideDonneAll, bool isFromCenter)
        {
            if (filtreWhere != null)
                recuperateur.AffecterValeursZonesToFiltresReport( filtreWhere, isZoneVideDonneAll);
            if (filtreHaving != null)
                recuperateur.AffecterValeursZonesToFiltresReport( filtreHaving, isZoneVideDonneAll);
            recuperateur.AffecterValeursZonesPourChampsReport(champs, isZoneVideDonneAll, isFromCenter);
        }

        public static void AffecterValeursZonesToFiltresReport(this IReadOnlyRecuperateurValeursUtilisation recuperateur, IFiltreGroupeExecution filtres, bool isZoneVideDonneAll)
        {
            recuperateur.AffecterValeursZonesToFiltres(filtres, isZoneVideDonneAll);
            foreach (var filtreLigneColonne in filtres.Enumerer().OfType<FiltreReport>().Where(x => x.LibelleFormule != null))
            {
                recuperateur.AffecterValeursZonesToFormuleZone(filtreLigneColonne.LibelleFormule, isZoneVideDonneAll, false);
            }
        }

        private static void AffecterValeursZonesPourChampsReport(this IReadOnlyRecuperateurValeursUtilisation recuperateur, IEnumerable<IFormuleBI> champs, bool isZoneVideDonneAll, bool isFromCenter)
        {
            foreach (var champReport in champs)
            {
                recuperateur.AffecterValeursZonesToUnChampCalcule(champReport, isZoneVideDonneAll, isFromCenter);
                // The as-cast yields null for fields that are not ChampReport, and the
                // null-conditional then skips the label step.
                var champChiffreReport = champReport as ChampReport;
                if (champChiffreReport?.LibelleFormule.FormuleTelbeZa != null)
                {
                    recuperateur.AffecterValeursZonesToFormuleZone(champChiffreReport.LibelleFormule.FormuleTelbeZa, isZoneVideDonneAll, false);
                }
                // Fields that do not implement IChampDimensionSimple, or that use another sort
                // type, keep their sort values untouched.
                if (champReport is IChampDimensionSimple champTriFixer && champTriFixer.TypeTri == EnumTri.FixerZone)
                {
                    var triFixe = champTriFixer.GetTriFixerZone();
                    // Clearing before AddRange replaces the list, so calling this again does not
                    // append the same values twice.
                    triFixe.ValeursTriPersonnalise.Clear();
                    triFixe.ValeursTriPersonnalise.AddRange(recuperateur.GetZoneStringMultiple(triFixe.SelectedZone));
                }
            }
        }
    }
}
