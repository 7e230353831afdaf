/*
 * Generates report formulas through entry points that forward to the shared
 * GenererToutesLesFormules with fixed flag combinations, each setting the pivot-table flag from
 * the report's TypeReport. GenererToutesLesFormulesChampsModeles works on reports plus their
 * sub-reports instead. It can first load project correspondence tables into the value retriever,
 * then generates calculated-field formulas for every eligible model. The private predicates read
 * visible report fields and filter groups (link fields, aggregated fields and the fields
 * referenced inside formulas) to decide whether calculation is needed outside the query.
 * IsCalculHorsRequeteNecessaire relies on several of the smaller helpers below it.
 */
using MyBuilder.BI.BI.Classe;
using MyBuilder.BI.Builder.Interface;
using MyBuilder.BI.Conception.Helper;
using MyBuilder.BI.Securite.Executable.Filtre;
using MyBuilder.BI.Securite.Executable.Global;
using MyBuilder.Engine.MyEnum;
using MyBuilder.Engine.MyModele;
using MyCore.BI.Helper;
using MyCore.FW.Helper;
using MyException.FW;
using MyException.FW.Classe;
using MyException.FW.Enum;
using MyException.FW.Helper;
using MyException.FW.Interface;
using GalroVik.FW.Classe;
using GalroVik.FW.Enumerable.Dic;
using GalroVik.FW.Enumerable.Liste;
using GalroVik.FW.Report.Enum;
using MyKernel.BI.BI.Classe;
using MyKernel.BI.BI.Enum;
using MyKernel.BI.BI.Helper.Filtre;
using MyKernel.BI.BI.Interface;
using MyKernel.BI.BI.MyEnum;
using MyKernel.BI.Aide.Helper;
using MyKernel.BI.Execution.Classe;
using MyKernel.BI.Execution.Enum;
using MyKernel.BI.Execution.Formule;
using MyKernel.BI.Execution.Helper;
using MyKernel.BI.Execution.Interface;
using MyKernel.BI.Execution.Source;
using MyKernel.BI.Moteur.MyEnum;
using MyKernel.BI.Securite.Classe;
using MyKernel.BI.Securite.Executable;
using MyKernel.BI.Securite.Executable.Search;
using MyKernel.BI.Source.Interface;
using MyKernel.BI.SyncSF.Classe;
using MyKernel.Engine.Moteur.Base;
using MyKernel.Engine.Moteur.Client;
using MyKernel.Engine.Moteur.Classe;
using MyKernel.Engine.MyMessage;
using MyTableur.FW.FW.Classe;
using MyTableur.FW.FW.Helper;
using MyTableur.FW.FW.Interface;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace MyBuilder.Engine.Moteur.Helper
{
    public static partial class GenerateurFormuleReportHelper
    {
        /// <summary>
        /// Calculation-only variant: passes no retriever, user context, spreadsheet or cell, and
        /// false for both leading booleans and the last three flags.
        /// </summary>
        public static IRetourAvecErreur GenererToutesLesFormules_JusteCalcul(this ReportExecutableBase report, FiltreGroupe filtreWherePourExecution, FiltreGroupe filtreHavingPourExecution, bool isAutoriserTableur)
        {
            IRetourAvecErreur
                result = GenererToutesLesFormules(report, null, false, false, null, null, filtreWherePourExecution,
                    filtreHavingPourExecution, isAutoriserTableur, null,
                    null, report.TypeReport == EnumTypeReport.TableauCroiseTcd,
                    false, false, false);

            return result;
        }

        /// <summary>
        /// Differs from the calculation-only variant by a true second boolean and by forwarding the
        /// retriever, user context, zone flag and the two optional flags; the first boolean stays
        /// false, which separates it from the Avec variant.
        /// </summary>
        public static IRetourAvecErreur GenererToutesLesFormules_SansRemplirRecuperateur(this ReportExecutableBase report, RecuperateurValeurs recuperateur, GestionUtilisateurs gestionUtilisateurs, Utilisateur utilisateur, FiltreGroupe filtreWherePourExecution, FiltreGroupe filtreHavingPourExecution, bool isAutoriserTableur, bool isZoneVideDonneAll, bool isFromCenter = false, bool forcerUtilisationChampsInactifs = false)
	    {
            IRetourAvecErreur result = GenererToutesLesFormules(report, recuperateur, false, true, gestionUtilisateurs, utilisateur, filtreWherePourExecution, filtreHavingPourExecution, isAutoriserTableur, null, null,
				report.TypeReport == EnumTypeReport.TableauCroiseTcd, isZoneVideDonneAll, isFromCenter, forcerUtilisationChampsInactifs);

            return result;
        }

        /// <summary>
        /// Sets both leading booleans to true and forwards the optional spreadsheet and cell, while
        /// the last two flags are always false whatever the caller wants.
        /// </summary>
        public static IRetourAvecErreur GenererToutesLesFormules_AvecRemplirRecuperateur(this ReportExecutableBase report, RecuperateurValeurs recuperateur, GestionUtilisateurs gestionUtilisateurs, Utilisateur utilisateur, FiltreGroupe filtreWherePourExecution, FiltreGroupe filtreHavingPourExecution, bool isAutoriserTableur, TableurBase tableur = null, IMyRange cellule = null, bool isZoneVideDonneAll = false)
        {
            IRetourAvecErreur result = GenererToutesLesFormules(report, recuperateur, true, true, gestionUtilisateurs, utilisateur, filtreWherePourExecution, filtreHavingPourExecution, isAutoriserTableur, tableur, cellule,
				report.TypeReport == EnumTypeReport.TableauCroiseTcd, isZoneVideDonneAll, false, false);

            return result;
        }

        public static IRetourAvecErreur GenererToutesLesFormulesChampsModeles(RecuperateurValeurs recuperateur, bool isRemplirRecuperateurValeur, params ReportExecutableBase[] reports)
		{
			// An empty array returns success without touching the retriever.
			if (reports.Length == 0)
			{
				return RetourAvecErreur.OperationReussie;
			}

			// Sub-reports are flattened in, so their models and projects are processed as well.
			List<ReportExecutableBase> list = reports.SelectMany((ReportExecutableBase x) => x.GetReportEtSousReports()).ToList();

			if (recuperateur != null && isRemplirRecuperateurValeur)
			{
				// The HashSet appends each project's tables only once when several reports share a
				// project; reports without a project are skipped.
				foreach (Projet item in (from x in new HashSet<Projet>(list.Select((ReportExecutableBase x) => x.GetProjet())) where x != null select x).ToList())
				{
					recuperateur.TablesCorrespondance.AddRange(item.TablesCorrespondance);
				}
			}

			// Only models translatable to SQL or querying the data warehouse are kept,
			// deduplicated so a model shared by two reports is processed once.
			foreach (IModeleSource item2 in (from x in list where x.Modele != null && (x.Modele.IsTraductionSQLPossible(EnumTypeExecution.Normal) || x.Modele.IsRequeteSurDW(EnumTypeExecution.Normal)) select x.Modele).ToReadOnlyList().ToHashSet())
			{
				foreach (Champ item3 in item2.EnumererChampDest<Champ>().ToReadOnlyList())
				{
					IRetourAvecErreur<IFormuleExecutionBI<IFormuleBI>> retourAvecErreur = ExecutionHelper.GenererFormulesChampsCalculed(item3, false, true, false, recuperateur, item2.IsTraductionSQLPossible(EnumTypeExecution.Normal), EnumTypeExecution.Normal);
					if (!retourAvecErreur.IsOperationReussie)
					{
						// Stops at the first failing field; correspondence tables already appended
						// stay in the retriever.
						return retourAvecErreur;
					}
				}
			}

			return RetourAvecErreur.OperationReussie;
        }

		/// <summary>
		/// True when any active filter formula references a field equal (by ==) to one of the
		/// aggregated report fields; non-aggregated report fields never match.
		/// </summary>
		private static bool IsChampReportUtiliseDansFiltres(IEnumerable<ChampReport> champReports, FiltreGroupe filtreGroupe)
		{
			List<ChampReport> list = champReports.Where((ChampReport xx) => xx.IsAgrege).ToList();

			return ActivableHelper.GetActifs(filtreGroupe.Enumerer().OfType<IFiltreExecution>())
				.Where((IFiltreExecution xx) => xx.FormuleTelbeZa != null)
				.SelectMany((IFiltreExecution xx) => xx.FormuleTelbeZa.EnumererFormulesChamp())
				.Select((FormuleChamp xx) => xx.Champ)
				.Any((Champ champ) => list.Any((ChampReport champReport) => champReport == champ));
		}

		/// <summary>
		/// True only for a Formule calculation whose formula references at least one non-null field
		/// and has a parametrised sub-formula with a FormuleVariable among its parameters; for
		/// example a plain field formula without variables gives false.
		/// </summary>
		private static bool IsFormuleAvecParametre(ChampReport x)
		{
			if (x.Calcul == EnumCalcul.Formule && x.FormuleTelbeZa != null)
			{
				if (x.FormuleTelbeZa.EnumererFormulesChamp().Any((FormuleChamp xx) => xx.Champ != null))
				{
					return x.FormuleTelbeZa.EnumererToutesFormules().OfType<FormuleXParametre>().Any((FormuleXParametre xx) => xx.Parametres.Any((FormuleBase p) => p is FormuleVariable));
				}
			}

			return false;
		}

		/// <summary>
		/// Scans visible fields, then the field filters, then the calculation filters, returning
		/// true at the first reason found; false means everything can stay in the query.
		/// </summary>
		private static bool IsCalculHorsRequeteNecessaire(this ReportExecutableBase report, IReadOnlyCollection<ChampReport> champReports, FiltreGroupe filtreGroupeCalcul, FiltreGroupe filtreGroupeChamps)
		{
			foreach (ChampReport item in champReports.Where((ChampReport xx) => xx.IsVisible))
			{
				if (item.IsChampLiaison)
				{
					// A link field passes only when its first referenced field is missing or is an
					// aggregate owned by this report.
					if (IsNullOuAgregeDuReport(item.FormuleTelbeZa.EnumererFormulesChamp().FirstOrDefault()?.Champ, report))
					{
						continue;
					}

					return true;
				}

				// Non-calculated fields of the report's own model are settled here and never reach
				// the aggregate checks below.
				if (item.Calcul == EnumCalcul.NonCalcule && item.ChampSource != null && item.ChampSource.Owner == report.Modele)
				{
					if (!item.ChampSource.IsLiaisonHorsDataWarehouse(report))
					{
						continue;
					}

					return true;
				}

				// Evaluated over the whole collection, so one aggregated field makes every later
				// visible field subject to these checks.
				if (champReports.Any((ChampReport xx) => xx.IsAgrege))
				{
					if (item.Calcul == EnumCalcul.NonCalcule && item.ChampSource != null && item.ChampSource.IsAgrege)
					{
						return true;
					}

					if (item.FormuleTelbeZa?.EnumererFormulesChamp().Any((FormuleChamp xx) => xx.Champ != null && xx.Champ.IsAgrege) == true)
					{
						return true;
					}
				}
			}

			if (filtreGroupeChamps != null)
			{
				// Unlike the calculation filters, these filters are not narrowed to active ones.
				foreach (Filtre item2 in filtreGroupeChamps.Enumerer().OfType<Filtre>().Where((Filtre xx) => xx.FormuleTelbeZa != null))
				{
					if (!IsNullOuAgregeDuReport(item2.FormuleTelbeZa.EnumererFormulesChamp().FirstOrDefault()?.Champ, report))
					{
						return true;
					}
				}
			}

			if (filtreGroupeCalcul != null)
			{
				// Calculation filters only matter when some field aggregates a field or formula;
				// then a link field or field-based formula, or any active Formule filter, forces
				// outside calculation.
				if (champReports.Any(IsAgregationCalculee))
				{
					if (champReports.Any(IsLiaisonOuFormuleAvecChamp))
					{
						return true;
					}

					if (ActivableHelper.GetActifs(filtreGroupeCalcul.Enumerer().OfType<Filtre>()).Any((Filtre xx) => xx.Calcul == EnumCalcul.Formule))
					{
						return true;
					}
				}
			}

			return false;
		}

		/// <summary>
		/// A null field counts as satisfied, so a formula with no field reference is treated like
		/// an aggregate of the report.
		/// </summary>
		private static bool IsNullOuAgregeDuReport(this Champ x, ReportExecutableBase y)
		{
			if (x == null)
			{
				return true;
			}
			return x.Owner == y && x.IsAgrege;
		}

		/// <summary>
		/// On a data-warehouse model link fields never count as outside links; otherwise the
		/// field's own link flag decides.
		/// </summary>
		private static bool IsLiaisonHorsDataWarehouse(this Champ x, ReportExecutableBase y)
		{
			if (y.Modele.IsRequeteSurDW(EnumTypeExecution.Normal))
			{
				return false;
			}

			return x.IsChampLiaison;
		}

		private static bool IsAgregationCalculee(this ChampReport x)
        {
            // Both conditions must hold: aggregation of Champ or Formule kind and a NonCalcule or
            // Formule calculation.
            return x.AgregationFormule.IsIn(EnumAgregationFormule.Champ, EnumAgregationFormule.Formule) && x.Calcul.IsIn(EnumCalcul.NonCalcule, EnumCalcul.Formule);
        }

        /// <summary>
        /// Aggregated fields are excluded first, even when they are link fields.
        /// </summary>
        private static bool IsLiaisonOuFormuleAvecChamp(this ChampReport x)
        {
            if (x.IsAgrege)
            {
                return false;
            }
            if (!x.IsChampLiaison)
            {
                // A null formula yields false because of the == true comparison.
                return x.FormuleTelbeZa?.EnumererFormulesChamp().Any((FormuleChamp xx) => xx.IsTieuChampOuLiaison()) == true;
            }
            return true;
        }

        private static bool IsFiltreLiaisonOuFormuleAvecChamp(this Filtre x)
		{
			// A null Champ falls through to the formula check instead of throwing.
			if (x.Champ?.IsChampLiaison != true)
			{
				return x.FormuleTelbeZa?.EnumererFormulesChamp().Any((FormuleChamp xx) => xx.IsTieuChampOuLiaison()) == true;
			}
			return true;
		}
	}
}
