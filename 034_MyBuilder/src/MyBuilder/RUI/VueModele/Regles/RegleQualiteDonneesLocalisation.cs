/*
 * Checks that the values of a geolocated field resolve to known places when the report is a map.
 * Values are retrieved from the report object returned by Cloner(), with the report's filters and
 * the logged-in user applied. Each value is then tested against the LocalisationHelper lookup that
 * matches the field's referential. Unresolved values and retrieval errors are reported as separate
 * blocks in Description and Detail, and either one makes the rule fail. The constructor does not
 * run a check.
 */
using MyBuilder.BI.BI.Classe;
using MyKernel.Engine.Moteur.Classe;
using MyBuilder.RUI.VueModele.MyEnum;
using MyException.FW.Classe;
using MyKernel.BI.BI.Classe;
using MyKernel.BI.BI.Helper;
using MyKernel.BI.BI.MyEnum;
using MyKernel.BI.Execution.Helper;
using MyKernel.RUI.VueModele;
using MyTableur.FW.FW.MyEnum;
using MyTranslation.FW;

namespace MyBuilder.RUI.VueModele.Regles;

/// <summary>
/// Décrit la règle de qualité des données de géolocalisation d'un champ.
/// </summary>
public sealed class RegleQualiteDonneesLocalisation : RegleBase
{
    private readonly ChampReport _champReport;
    private readonly ReportVM _reportVM;
    internal RegleQualiteDonneesLocalisation(ChampReport champReport, ReportVM reportVM)
    {
        _champReport = champReport;
        _reportVM = reportVM;
    }

    protected override void InternalVerifier()
    {
        // IsRespected and Description are reset first, so a skipped check reports success.
        IsRespected = true;
        Description = string.Empty;

        // Only single map reports whose field has a localisation referential are evaluated.
        if (_reportVM.SelectedTypeReportVM != EnumTypeReportVM.Carte || _champReport.ReferentielLocalisation == EnumGeolocalisation.Aucun || _reportVM.IsMultiReportOuSousReport)
        {
            return;
        }

        EvaluerChamp();
    }

    private void EvaluerChamp()
    {
        // The filters and the file manager are prepared on the object returned by Cloner(), not on
        // ObjetBinded directly.
        var reportBackup = _reportVM.ObjetBinded.Cloner();
        var gestionUtilisateur = reportBackup.Source.GetGestionUtilisateurs();
        var util = reportBackup.Source.GetUtilisateurLogged();
        // For an ObjetReferencedType referential, the values come from the referenced localisation
        // field; when that field is null, nothing is checked.
        var champEvaluation = _champReport.ReferentielLocalisation == EnumGeolocalisation.ObjetReferencedType ? _champReport.GetChampReferenceLocalisation() : _champReport;
        if (champEvaluation is null)
        {
            return;
        }

        var filtreGroupe = new FiltreGroupe(Keys.Key_FiltreGroupe, null);
        // The filter group filled here, and the file manager generated on the same clone, are both
        // in place before values are retrieved below.
        reportBackup.RemplirFiltreWherePourExecution(filtreGroupe, true, gestionUtilisateur, util);
        reportBackup.GenererGestionnaireFichier();
        var retGet = MyBuilder.Engine.Moteur.GenerateurRafraichirValeurChampBuilder.RafraichirValeursChamp(new RecuperateurValeurs(), reportBackup, champEvaluation, filtreGroupe, true, (reportBackup.Source as SourceReportProjetBase)?.GetConfigurationServeur(), gestionUtilisateur, util, _reportVM.BuilderDC.Preference.MaxAllowedMemory);
        // A failed retrieval ends the check with the retrieval's own message and detail, and no
        // value is tested.
        if (retGet.IsOperationReussie == false)
        {
            IsRespected = false;
            Description = retGet.MessageErreur;
            Detail = retGet.DetailErreur;
            return;
        }

        var retourAvecErreurs = new List<RetourAvecErreur>();
        var errors = new List<RetourAvecErreur>();
        // valCpt counts every returned record, failed ones included; it is the second format
        // argument, after the number of unresolved values.
        var valCpt = 0;
        foreach (var retourAvecListEnregistrement in retGet.Retour)
        {
            valCpt++;
            if (retourAvecListEnregistrement.IsOperationReussie == false)
            {
                retourAvecErreurs.Add(retourAvecListEnregistrement.ToRetourAvecErreur());
                continue;
            }

            // Only the first column of each record is tested; a null value becomes an empty string
            // and is looked up like any other value.
            var val = retourAvecListEnregistrement.Retour[0]?.ToString() ?? string.Empty;

            // The switch reads the evaluated field's referential, which for a referenced type is
            // the referenced field's; a referential with no case here adds no error.
            switch (champEvaluation.ReferentielLocalisation)
            {
                case EnumGeolocalisation.Monde:
                    if (LocalisationHelper.MondeExiste(val) == false)
                    {
                        errors.Add(new RetourAvecErreur(false, val, null, false, null));
                    }

                    break;
                case EnumGeolocalisation.Region:
                    if (LocalisationHelper.RegionExiste(val, champEvaluation.PaysReferenceLocalisation) == false)
                    {
                        errors.Add(new RetourAvecErreur(false, val, null, false, null));
                    }

                    break;
                case EnumGeolocalisation.NomDepartement:
                    if (LocalisationHelper.NomDepartementExiste(val, champEvaluation.PaysReferenceLocalisation) == false)
                    {
                        errors.Add(new RetourAvecErreur(false, val, null, false, null));
                    }

                    break;
                case EnumGeolocalisation.NumeroDepartement:
                    if (LocalisationHelper.NumeroDepartementExiste(val, champEvaluation.PaysReferenceLocalisation) == false)
                    {
                        errors.Add(new RetourAvecErreur(false, val, null, false, null));
                    }

                    break;
                case EnumGeolocalisation.Commune:
                    if (LocalisationHelper.CommuneExiste(val, champEvaluation.PaysReferenceLocalisation) == false)
                    {
                        errors.Add(new RetourAvecErreur(false, val, null, false, null));
                    }

                    break;
            }
        }

        if (errors.Any())
        {
            IsRespected = false;
            Description = Traduction.rs_ToutesDonneesLocalisationPasResolues;
            Detail = string.Format(Traduction.rs_DonneesNonLocaliseesXSurY, errors.Count, valCpt);
            Detail += Environment.NewLine;
            // Messages are de-duplicated with ordinal comparison; for values "X", "X" and "Y", the
            // count is 3 but only two lines are listed.
            Detail += string.Join(Environment.NewLine, errors.Select(c => c.MessageErreur).Distinct(StringComparer.Ordinal));
        }

        if (retourAvecErreurs.Any())
        {
            IsRespected = false;
            
            if (errors.Any())
            {
                Description += Environment.NewLine;
                // When both kinds of error exist, a blank line separates the two blocks in Detail.
                Detail += (Environment.NewLine + Environment.NewLine); // new line au debut nécessaire
            }

            Description += Traduction.rs_ErreursEvaluationDonneesLocalisation;
            // When no value is unresolved, Detail restarts from empty, dropping any text left from
            // an earlier run; retrieval errors then list their DetailErreur.
            Detail = (errors.Any() ? Detail : string.Empty) + Traduction.rs_ErreursSurvenuesLorsEvaluationDonneesLocalisation;
            Detail += Environment.NewLine;
            Detail += string.Join(Environment.NewLine, retourAvecErreurs.Select(c => c.DetailErreur));
        }
    }
}
