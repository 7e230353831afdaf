using MyBuilder.BI.BI.Classe;
using MyCore.FW.Helper;
using MyException.FW.Classe;
using MyKernel.BI.BI.Interface;
using MyKernel.BI.BI.MyEnum;
using MyKernel.BI.Execution.BiFormule;
using MyKernel.BI.Execution.Formule;
using MyKernel.Engine.Moteur.Interface;
using MyKernel.FW;
using MyTableur.FW.FW.Classe;
using MyTableur.FW.FW.Interface;
using MyTranslation.FW;
using System;
using System.Collections.Generic;
using System.Linq;
using static MyException.FW.Classe.RetourAvecErreurHelper;

namespace MyBuilder.Engine.Moteur.Helper
{
    /// <summary>
    /// Reads, before a report runs, the values of every named range its filters, fields, fixed sort
    /// orders and thresholds refer to, and stores each range once in the recuperateur.
    /// </summary>
    public static class RecuperateurValeursZoneBuilderInitialisationHelper
    {
        /// <summary>
        /// Order is WHERE filters, then HAVING filters, then fields. The first failure is returned
        /// at once and the later parts are not read. A null filter group is skipped.
        /// </summary>
        public static RetourAvecErreur RemplirRecuperateurValeursZonesReport( this IRecuperateurValeursInitialisation recuperateur, Func<RetourAvecErreurDisposable<TableurBase>> tableur, IMyRange cellule, bool isReportCellule, IFiltreGroupeExecution filtreWhere, IFiltreGroupeExecution filtreHaving, IEnumerable<FormuleExecutionValeursZone> champs )
        {
            if (filtreWhere != null)
            {
                var retourWhere = recuperateur.RemplirRecuperateurValeursZonesFromFiltresReport(tableur, cellule, filtreWhere, isReportCellule);
                if (!retourWhere.IsOperationReussie)
                {
                    return retourWhere;
                }
            }
            if (filtreHaving != null)
            {
                var retourHaving = recuperateur.RemplirRecuperateurValeursZonesFromFiltresReport( tableur, cellule, filtreHaving, isReportCellule);
                if (!retourHaving.IsOperationReussie)
                {
                    return retourHaving;
                }
            }
            return recuperateur.RemplirRecuperateurValeursZonesFromChampReport( tableur, cellule, champs, isReportCellule);
        }

        /// <summary>
        /// Covers the formulas of the row and column filters first, then the label formulas of
        /// FiltreReport entries. Only filters whose LibelleFormule is non-null are visited.
        /// </summary>
        public static RetourAvecErreur RemplirRecuperateurValeursZonesFromFiltresReport(this IRecuperateurValeursInitialisation recuperateur, Func<RetourAvecErreurDisposable<TableurBase>> tableur, IMyRange cellule, IFiltreGroupeExecution filtres, bool isReportCellule)
        {
            var resFiltreRow = recuperateur.RemplirRecuperateurValeursZonesFromFiltres(tableur, cellule, filtres, isReportCellule);
            if (!resFiltreRow.IsOperationReussie)
            {
                return resFiltreRow;
            }
            foreach (var filtreReport in filtres.Enumerer().OfType<FiltreReport>().Where(x => x.LibelleFormule != null))
            {
                var resFormule = recuperateur.RemplirRecuperateurValeursZonesFromFormuleTelbeZa(tableur, cellule, filtreReport.LibelleFormule, isReportCellule);
                if (resFormule.IsOperationReussie == false)
                {
                    return resFormule;
                }
            }
            return RetourAvecErreur.OperationReussie;
        }

        private static RetourAvecErreur RemplirRecuperateurValeursZonesFromFiltres(this IRecuperateurValeursInitialisation recuperateur, Func<RetourAvecErreurDisposable<TableurBase>> tableur, IMyRange cellule, IFiltreGroupeExecution filtres, bool isReportCellule)
        {
            // The cast to IFormuleOnlyBI is unchecked, so every IFiltreExecution in the group must
            // also implement that interface or this throws InvalidCastException.
            foreach (var rowHierarchique in filtres.Enumerer().OfType<IFiltreExecution>().Where(x => ((IFormuleOnlyBI)x).FormuleTelbeZa  != null))
            {
                var filtreLigneColonine = rowHierarchique;
                var resFormule = recuperateur.RemplirRecuperateurValeursZonesFromFormuleTelbeZa(tableur, cellule, ((IFormuleOnlyBI)filtreLigneColonine).FormuleTelbeZa, isReportCellule);
                if (resFormule.IsOperationReussie == false)
                {
                    return resFormule;
                }
            }
            return RetourAvecErreur.OperationReussie;
        }

        private static RetourAvecErreur RemplirRecuperateurValeursZonesFromChampReport(this IRecuperateurValeursInitialisation recuperateur, Func<RetourAvecErreurDisposable<TableurBase>> tableur, IMyRange cellule, IEnumerable<FormuleExecutionValeursZone> champs, bool isReportCellule)
        {
            foreach (var champReport in champs)
            {
                // Only AVG and STDDEV_SAMP fields have their main formula scanned here. Other
                // calculation types contribute only their label, fixed sort or threshold ranges.
#if AUTRE_VERSION_REPORT
                if (champReport.Calcul.IsIn( EnumCalcul.AVG, EnumCalcul.STDDEV_SAMP))
                {
                    var resFormule = recuperateur.RemplirRecuperateurValeursZonesFromFormuleTelbeZa(tableur, cellule, champReport.FormuleTelbeZa, isReportCellule);
                    if (resFormule.IsOperationReussie == false)
                    {
                        return resFormule;
                    }
                }
#endif
                if (champReport.GetFormuleLibelle() != null)
                {
                    var resFormule = recuperateur.RemplirRecuperateurValeursZonesFromFormuleTelbeZa(tableur, cellule, champReport.GetFormuleLibelle(), isReportCellule);
                    if (resFormule.IsOperationReussie == false)
                    {
                        return resFormule;
                    }
                }
                if (champReport.GetTriType() == EnumTri.FixerZone)
                {
                    // A fixed sort with no SelectedZone passes a null range name through the
                    // null-conditional. Its values are read as text where empty cells are kept
                    // (false).
                    var resFormule = recuperateur.RemplirRecuperateurValeursZonesInitialisation(tableur, cellule, isReportCellule, champReport.GetTriFixerZone()?.SelectedZone, false);
                    if (resFormule.IsOperationReussie == false)
                    {
                        return resFormule;
                    }
                }
                if (champReport.IsPodiumEnabled())
                {
                    // A threshold value starting with PrefixeZone names a range rather than a
                    // literal. Substring(1) drops exactly one character, so the prefix is assumed
                    // to be one character long. For example, a one-character prefix followed by
                    // "Seuil" reads the range "Seuil".
                    if (champReport.GetPodium().IsParLeBas && champReport.GetPodium().ValeurBasse.StartsWith(MyKernel.WV.Classe.ConstanteGenerique.StringSigneParam, StringComparison.OrdinalIgnoreCase))
                    {
                        // La valeur est la zone
                        var valeurBasse = champReport.GetPodium().ValeurBasse.Substring(1);
                        var resFormule = recuperateur.RemplirRecuperateurValeursZonesInitialisation(tableur, cellule, isReportCellule, valeurBasse, false);
                        if (resFormule.IsOperationReussie == false)
                        {
                            return resFormule;
                        }
                    }
                    if (champReport.GetPodium().IsParLeHaut && champReport.GetPodium().ValeurHaut.StartsWith(MyKernel.WV.Classe.ConstanteGenerique.StringSigneParam, StringComparison.OrdinalIgnoreCase))
                    {
                        // La valeur est la zone
                        var valeurHaute = champReport.GetPodium().ValeurHaut.Substring(1);
                        var resFormule = recuperateur.RemplirRecuperateurValeursZonesInitialisation(tableur, cellule, isReportCellule, valeurHaute, false);
                        if (resFormule.IsOperationReussie == false)
                        {
                            return resFormule;
                        }
                    }
                }
            }
            return RetourAvecErreur.OperationReussie;
        }

        /// <summary>
        /// A null formula is treated as having no ranges and counts as success.
        /// </summary>
        private static RetourAvecErreur RemplirRecuperateurValeursZonesFromFormuleTelbeZa(this IRecuperateurValeursInitialisation recuperateur, Func<RetourAvecErreurDisposable<TableurBase>> tableur, IMyRange cellule, FormuleBase formule, bool isReportCellule)
        {
            if (formule != null)
            {
                foreach (var formuleZone in formule.EnumererFormulesZone())
                {
                    // This check skips ranges already read, so a range shared by several formulas
                    // is fetched from the spreadsheet once.
                    if (!recuperateur.HasZone(formuleZone.NomZone))
                    {
                        // Only sub-formulas whose return type is ZONE are read with empty text
                        // values dropped (isTexteSansEmpty).
                        var resZone = recuperateur.RemplirRecuperateurValeursZonesInitialisation(tableur, cellule, isReportCellule, formuleZone.NomZone,
#if AUTRE_VERSION_REPORT
                            ((FormuleBase)formuleZone).TypeRetour.IsIn(EnumChamp.ZONE));
#else
                            false);
#endif
                        if (resZone.IsOperationReussie == false)
                        {
                            return resZone;
                        }
                    }
                }
            }
            return RetourAvecErreur.OperationReussie;
        }

        /// <summary>
        /// The spreadsheet is only requested when the range is not yet stored, so a report whose
        /// ranges are all known never opens it.
        /// </summary>
        private static RetourAvecErreur RemplirRecuperateurValeursZonesInitialisation(this IRecuperateurValeursInitialisation recuperateur, Func<RetourAvecErreurDisposable<TableurBase>> tableur, IMyRange cellule, bool isReportCellule, string nomZone, bool isTexteSansEmpty)
        {
            if (!recuperateur.HasZone(nomZone))
            {
                // The factory is invoked up to three times here. Each call must hand back the same
                // already-opened spreadsheet, or a new one would be created for every call.
                if (!tableur().IsOperationReussie)
                {
                    return tableur().ToRetourAvecErreur();
                }
                var tableurCourant = tableur().Retour;
                IMyRange rangeFormule = null;
                // With no cell there is no sheet to resolve against, so rangeFormule stays null
                // and GetListValeurZone receives null. A missing range is an error only when a
                // cell is given.
                if (cellule != null)
                {
                    // Report cells resolve the range relative to the cell itself. Otherwise the
                    // range is looked up by name on the cell's sheet.
                    rangeFormule = isReportCellule ? tableurCourant.GetZoneDeCellule(nomZone, cellule) : tableurCourant.GetRangeByZone(nomZone, cellule.NomFeuille);
                    if (rangeFormule == null)
                    {
                        return new RetourAvecErreur(false, string.Format(Traduction.rs_LaZoneXExistePasDansClasseur, nomZone), null, false, null);
                    }
                }
                var donneFormule = tableurCourant.GetListValeurZone(rangeFormule, isTexteSansEmpty);
                recuperateur.AjouterZone(nomZone, donneFormule);
            }
            return RetourAvecErreur.OperationReussie;
        }
    }
}
