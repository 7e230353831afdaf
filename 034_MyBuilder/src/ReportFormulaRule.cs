/*
 * Validates the formulas of a report's active used fields and records why any of them cannot be
 * calculated. The constructor sets the regeneration flag and then calls Verifier. InternalVerifier
 * can first regenerate the model field formulas, then regenerates the report's calculation
 * formulas using its where and having filters. It then checks each field by its calculation mode
 * against SQL and spreadsheet availability, aggregated references, hyperlinks and internally
 * calculated fields. The rule is respected only when no message was collected, and the messages
 * joined by new lines form its Description.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using MyException.FW;
using MyException.FW.Interface;
using MyKernel.BI.BI.Classe;
using MyKernel.BI.BI.Interface;
using MyKernel.BI.BI.MyEnum;
using MyKernel.BI.Execution.Formule;
using MyTranslation.FW;
using MyKernel.RUI.VueModele;
using MyBuilder.RUI.VueModele;
using MyBuilder.BI.BI.Classe;
using MyBuilder.Engine.Moteur.Helper;

internal sealed class ReportFormulaRule : RegleBase
{

	/// <summary>
	/// Report view model whose bound object supplies the fields, filters and model examined by
	/// InternalVerifier.
	/// </summary>
	private readonly ReportVM _reportVM;
	// 6.2.0.0
	private bool _isRegenerationFormulesChampsModele = false;

	internal ReportFormulaRule(ReportVM report)
	{
		_reportVM = report;
		// 6.2.0.0
		isRegenerationFormulesChampsModele = true;
		Verifier();
	}

	// 6.2.0.0
	public bool isRegenerationFormulesChampsModele { get => _isRegenerationFormulesChampsModele; set => _isRegenerationFormulesChampsModele = value; }

	protected override void InternalVerifier()
	{
		// Gathers one translated message per problem found; its count alone decides IsRespected at
		// the end.
		List<String> lstDesciptions = new List<String>();

		// Vérifie les formules.
		IList<ChampReportVM> lstChamps = _reportVM.GetChampsUtilised().GetListActifs();
		// With no active used field, nothing is regenerated or checked, the list stays empty and
		// the rule is respected.
		if (lstChamps.Count > 0)
		{
			// 5.1.0.0
			IRetourAvecErreur retourFormulesModeles;
			if (isRegenerationFormulesChampsModele)
			{
				retourFormulesModeles = GenerateurFormuleReportHelper.GenererToutesLesFormulesChampsModeles(null, false, _reportVM.ObjetBinded);
				// A regeneration failure is recorded but does not stop the report formula
				// regeneration or the per-field checks.
				if (!retourFormulesModeles.IsOperationReussie)
				{
					lstDesciptions.Add(retourFormulesModeles.MessageErreur);
				}
			}
			IRetourAvecErreur retourFormules = GenerateurFormuleReportHelper.GenererToutesLesFormules_JusteCalcul(_reportVM.ObjetBinded, _reportVM.ObjetBinded.FiltreWhere, _reportVM.ObjetBinded.FiltreHaving, !_reportVM.IsPage);

			// 3.3.0.9
			if (!retourFormules.IsOperationReussie)
			{
				// As with the model formulas, a failure here only adds its message.
				lstDesciptions.Add(retourFormules.MessageErreur);
			}
			EnumCalcul calcul;
			foreach (ChampReportVM champVM in lstChamps)
			{
				// 5.1.0.0
				FormuleBase formule = champVM.ObjetBinded.FormuleTelbeZa;
				// Fields without a formula are skipped whatever their calculation mode.
				if (formule == null) continue;
				calcul = champVM.ObjetBinded.Calcul;
				switch (calcul)
				{
					// Each failing check in this branch adds one message and continues with the
					// next field, so a field reports only its first problem.
					case EnumCalcul.AgregeSqlThenExcel:
						// Ok dès lors que la traduction SQL est accessible.
						if (!_reportVM.ObjetBinded.Modele.IsAutoriserCalculSQL(MyKernel.BI.Moteur.MyEnum.EnumTypeExecution.Serveur_SQL))
						{
							if (formule.EnumererFormuleUniquementSQL().Any())
							{
								lstDesciptions.Add(String.Format(Traduction.rs_Champ0IncompatibleSQLFormuleSQLX, champVM.Nom)); continue;
							}
						}
						// When spreadsheet calculation is not allowed for the field, any
						// spreadsheet-only function in its formula is an error.
						if (!champVM.ObjetBinded.IsCalculTableurAutorised)
						{
							// Ok si formule SQL (permet comparaison sur date).
							if (formule.EnumererFormuleUniquementExcel().Any())
							{
								lstDesciptions.Add(String.Format(Traduction.rs_Champ0IncompatibleExcelFormuleExcelX, champVM.Nom)); continue;
							}
						}
						// A formula that refers to an aggregated field conflicts with any used
						// field calculated internally; the message lists the descriptions of the
						// report's internal fields, one per line.
						if (formule.EnumererFormulesChamp().Any(f => f.Champ.IsAgrege))
						{
							if (lstChamps.Any(c => c.Calcul == EnumCalcul.Interne))
							{
								String msg = String.Join(Environment.NewLine, _reportVM.ObjetBinded.GetChampsReport(true, true, true).Where(c => c.Calcul == EnumCalcul.Interne).Select(c => c.Description));
								lstDesciptions.Add(String.Format(Traduction.rs_ChampAgregeSQLNonCalculableSQL2, champVM.Nom, msg)); continue;
							}
						}
						// Interdiction de mettre un lien hypertext sur le champ en Excel.
						if (!String.IsNullOrEmpty(((ChampCalculed)champVM.ObjetBinded).LienHypertexte) && formule.EnumererFormuleUniquementExcel().Any())
						{
							lstDesciptions.Add(String.Format(Traduction.rs_ErreurLienHyperTextEtFormuleExcel, champVM.Nom)); continue;
						}
						// report importé qui n'est pas en SQL
						bool isTraductionSQLPossible = _reportVM.ObjetBinded.Modele.IsTraductionSQLPossible(MyKernel.BI.Moteur.MyEnum.EnumTypeExecution.Serveur_SQL);
						// 4.3.1.0
						if (champVM.ObjetBinded.IsAgrege && formule.IsFormuleEntierementCompatibleSQL(MyKernel.BI.Moteur.MyEnum.EnumTypeExecution.Serveur_SQL, isTraductionSQLPossible))
						{
							// Reached when the aggregated field's formula is fully SQL-compatible;
							// the message lists both the internal fields and the headers of
							// internal having filters.
							IEnumerable<String> calculLignes = _reportVM.ObjetBinded.GetChampsReport(true, true, true).Where(c => c.Calcul == EnumCalcul.Interne).Select(c => c.Description);
							IEnumerable<String> havingLignes = _reportVM.ObjetBinded.FiltreHaving.Enumerer().OfType<Filtre>().Where(c => c.Calcul == EnumCalcul.Interne).Select(c => c.CalculerEnteteLibelle());
							String msg = String.Join(Environment.NewLine, calculLignes.Concat(havingLignes));
							lstDesciptions.Add(String.Format(Traduction.rs_ChampAgregeSQLNonCalculableSQL, champVM.Nom, msg)); continue;
						}
						// Reaching this line means no specific cause was found, so the field is
						// calculable.
						break;
					// Matches the zero value of EnumCalcul. An aggregated field is reported with
					// the same message when its source belongs to the report's model and is
					// calculated AgregeSqlThenExcel.
					case default(EnumCalcul):
						// Champ calculé
						if (champVM.ObjetBinded.IsAgrege && champVM.ObjetBinded.ChampSource != null && champVM.ObjetBinded.ChampSource.Owner == _reportVM.ObjetBinded.Modele && champVM.ObjetBinded.ChampSource.Calcul == EnumCalcul.AgregeSqlThenExcel)
						{
							IEnumerable<String> calculLignes = _reportVM.ObjetBinded.GetChampsReport(true, true, true).Where(c => c.Calcul == EnumCalcul.Interne).Select(c => c.Description);
							IEnumerable<String> lignes = _reportVM.ObjetBinded.FiltreHaving.Enumerer().OfType<Filtre>().Where(c => c.Calcul == EnumCalcul.Interne).Select(c => c.CalculerEnteteLibelle());
							String msg = String.Join(Environment.NewLine, calculLignes.Concat(lignes));
							lstDesciptions.Add(String.Format(Traduction.rs_ChampAgregeSQLNonCalculableSQL, champVM.Nom, msg));
						}
						// Ok si pas de formule et que la traduction SQL est accessible.
						break;
					// An internally calculated field may not reference any field calculated
					// AgregeSqlThenExcel.
					case EnumCalcul.Interne:
						// Plus exactement, formule.IsCalculIntegral
						if (formule.EnumererFormulesChamp().Any(f => f.Champ.Calcul == EnumCalcul.AgregeSqlThenExcel)) { lstDesciptions.Add(String.Format(Traduction.rs_ChampSQL0UtiliseChampIncompatible, champVM.Nom)); }
						break;
					case EnumCalcul.AgregeExcelThenSql:
						// A reference to an internal field ends the checks for this field.
						// Otherwise an aggregated field whose formula references aggregated fields
						// is reported below.
						if (formule.EnumererFormulesChamp().Any(f => f.Champ.Calcul == EnumCalcul.Interne)) { lstDesciptions.Add(String.Format(Traduction.rs_ChampInterne0UtiliseChampExcel, champVM.Nom)); continue; }
						// 4.5.4.2 Optimisation du calcul en Excel lorsque les sources de données sont sur la même base. Le Having n'est pas opérationnel, s'il y a un champ calculé en SQL dans le Having, le calcul total des champs calculé en SQL se fera quand même.
						if (champVM.ObjetBinded.IsAgrege)
						{
							if (champVM.ObjetBinded.FormuleTelbeZa.EnumererFormulesChamp().Any(f => f.Champ.IsAgrege))
							{
								IEnumerable<String> lignes = _reportVM.ObjetBinded.GetChampsReport(true, true, true).Where(c => c.Calcul == EnumCalcul.Interne).Select(c => c.Description);
								IEnumerable<String> having = _reportVM.ObjetBinded.FiltreHaving.Enumerer().OfType<Filtre>().Where(c => c.Calcul == EnumCalcul.Interne).Select(c => c.CalculerEnteteLibelle());
								String msg = String.Join(Environment.NewLine, lignes.Concat(having));lstDesciptions.Add(String.Format(Traduction.rs_ChampAgregeSQLNonCalculableSQL, champVM.Nom, msg));
							}
						}
						break;
				}
			}
		}

		// Example: if two fields fail, IsRespected is false and Description holds their two
		// messages on separate lines. With no failure, Description is empty.
		IsRespected = lstDesciptions.Count == 0;
		Description = IsRespected ? String.Empty : String.Join(Environment.NewLine, lstDesciptions);
	}

}
