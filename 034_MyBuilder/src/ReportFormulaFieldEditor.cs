/*
 * Specializes a calculated-field formula editor for fields of a report. Double-clicking a report
 * field inserts its bracketed name, a calculated field inserts its generated formula, and any
 * other field falls back to the base behavior. A collapsed group of link fields from the
 * multi-report properties is added to the available fields before the base fills the rest.
 * Validation runs in stages and stops at the first failure: base checks, interpreting the formula,
 * checking that every referenced field can be found, then checking spreadsheet-style sub-formulas
 * against the report's fields.
 */
using System.Collections.Generic;
using System.Linq;
using MyBuilder.BI.BI.Classe;
using MyBuilder.BI.BI.MyEnum;
using MyBuilder.Engine.MyEnum;
using MyBuilder.RUI.VueModele;
using MyCore.FW.Helper;
using MyException.FW.Classe;
using MyException.FW.Interface;
using GalroVik.FW.Helper;
using MyKernel.BI.BI.Classe;
using MyKernel.BI.BI.Interface;
using MyKernel.BI.Execution;
using MyKernel.BI.Execution.Formule;
using MyKernel.BI.Execution.Helper;
using MyKernel.BI.Moteur;
using MyKernel.RUI.VueModele;
using MyKernel.RUI.VueModele.MyEnum;
using MyKernel.RUI.VueModele.Helper;
using MyTranslation.FW;

internal sealed partial class ReportFormulaFieldEditor
    : CalculatedFieldInterpreter
{
    #region Fields

    /// <summary>
    /// Report view model, used to show field values and to list report field names during
    /// validation.
    /// </summary>
    private readonly ReportVM _ReportVM;
    /// <summary>
    /// Executable report that supplies link fields, generated formulas, the project, the file
    /// model's formats, the report type and its row and column fields.
    /// </summary>
    private readonly ReportExecutableBase _ReportExecutable;
    private readonly CalculatedFieldRule _CalculatedFieldRule;

    #endregion Fields

    #region Methods

    #region HandlingStandardFormuleViewModele

    protected override void ChampDoubleCliqueExecute(SelectedChampVM pSelectedChampVM)
    {
        // Ignores a null selection and a selection with the same identifier as the field being
        // edited, so a field is never inserted into its own formula.
        if (pSelectedChampVM != null
            && !Equals(_ChampVM.Identifiant, pSelectedChampVM.Identifiant))
        {
            if (pSelectedChampVM.ObjetBinded is ChampReport)
            {
                InsererFormule(StringHelper.AjouterCrochet(MoteurTraductionChampFormule.TraduireIdentifiantChampEnNom(pSelectedChampVM.Identifiant, GenerateurIdentifiantChamp)));
            }
            else if (pSelectedChampVM.ObjetBinded is ChampCalculed)
            {
                string formuleCC = _ReportExecutable.GenererFormuleChampcalculed(pSelectedChampVM.ObjetBinded);
                // The generated formula is translated from names to identifiers, keeping the
                // language of the bound field's own formula text.
                InsererFormule(MoteurTraductionChampFormule.TraduireIdentifiantEtNom(new TexteFormule(formuleCC, pSelectedChampVM.ObjetBinded.TexteFormule.Langue), GenerateurIdentifiantChamp, EnumSensTraductionChamp.NomVersIdentifiant, _TableCorrespondanceOwner));
            }
            else
            {
                base.ChampDoubleCliqueExecute(pSelectedChampVM);
            }
        }
    }

    protected override void VoirValeursChamps1Execute()
    {
        // First needs at least one report field in the tree; with none it throws
        // InvalidOperationException.
        var first = Champs1.EnumererArbre().OfType<SelectedChampVM>().First(c => c.ObjetBinded is ChampReport);
        _ReportVM.VoirValeurChamp(first.ObjetBinded);
    }
    protected override void VoirValeursChamps2Execute()
    {
        var first = Champs2.EnumererArbre().OfType<SelectedChampVM>().First(c => c.ObjetBinded is ChampReport);
        // Multi-reports show the field's values directly; other reports go through
        // IsClickDetailValeur.
        if (_ReportVM.ObjetBinded.IsMultiReport)
        {
            _ReportVM.VoirValeurChamp(first.ObjetBinded);
        }
        else
        {
            _ReportVM.IsClickDetailValeur(first.ObjetBinded);
        }
    }

    protected override IEnumerable<EnumThemeFormule> ListeFormules()
    {
        return EnumThemeFormuleHelper.EnumererThemesFormules();
    }

    protected override void RemplirChampsModele(bool pRemplirFormatConditionnel, List<ChampBase> pChampsDisponible, bool pRemplirVariableReportSeulement)
    {
        var champGroupe = new ChampGroupe(Traduction.rs_ChampsDeLiaison, Traduction.rs_ChampsDeLiaison, null, _Modele)
        {
            IsOuvert = false
        };
        champGroupe.Liste.AddRange(_ReportExecutable.ProprieteMultiReport.Liaisons.Select(p => p.GetChamp()));
        // The group is added only when the report has at least one link, so an empty group never
        // appears.
        if (champGroupe.Any())
        {
            pChampsDisponible.Add(champGroupe);
        }

        base.RemplirChampsModele(pRemplirFormatConditionnel, pChampsDisponible, pRemplirVariableReportSeulement);
    }

    protected override ProprieteFormuleDC GetProprieteFormuleDC()
    {
        var result = new FormuleWrapper(_ChampVM, GenerateurIdentifiantChamp, _ReportExecutable.GetProjet(), GetDescriptionNommed(), _ReportExecutable.GetChampsReport(true, true, true));
        // The handler is attached to each new wrapper this method returns.
        result.MiseAJourChamp += Result_MiseAJourChamp;
        return result;
    }

    #endregion HandlingStandardFormuleViewModele

    #region ViewModele

    public override IRetourAvecErreur<FormuleBase> GetFormule()
    {
        var modeleFichier = _ReportExecutable.Modele as ModeleFichier;
        // The edited text is translated from identifiers to names before interpretation; number
        // and date formats come from the model only when it is a ModeleFichier, otherwise null is
        // passed.
        return Interpreteur.Interpreter(MoteurTraductionChampFormule.TraduireIdentifiantEtNom(new TexteFormule(FormuleColorised.Formule, Langue), GenerateurIdentifiantChamp, EnumSensTraductionChamp.IdentifiantVersNom, _TableCorrespondanceOwner), Langue, false, GenerateurIdentifiantChamp, null, null, modeleFichier?.GetNumberFormatInfo(), modeleFichier?.GetDateTimeFormatInfo());
    }

    public override void FiltrerChampsRecherche()
    {
        // The filtered list is rebuilt on every call; an empty search text leaves it empty.
        ChampsFiltred1.Clear();
        if (!string.IsNullOrEmpty(TexteRecherche))
        {
            ChampsFiltred1.AddRange(Champs1.EnumererArbre().Where(Champ1_MiseAJourExpand));
        }

        base.FiltrerChampsRecherche();
    }

    public override RetourAvecErreur IsValide()
    {
        var resultat = base.IsValide();
        if (!resultat.IsOperationReussie)
        {
            return resultat;
        }

        var testFormule = GetFormule();
        if (!testFormule.IsOperationReussie)
        {
            return testFormule.ToRetourAvecErreur();
        }

        // Takes the first referenced field for which IsChampIntrouvable is true; null means every
        // field was found.
        var failedChamp = testFormule.Retour.EnumererFormulesChamp().Select(p => p.Champ).FirstOrDefault(IsChampIntrouvable);
        if (failedChamp != null)
        {
            return new RetourAvecErreur(false, string.Format(Traduction.rs_ChpIntrouvable, failedChamp.Nom), null);
        }

        // Report field names, later compared by exact string equality with names pulled from
        // spreadsheet-style formula text.
        List<string> champReport = _ReportVM.GetChampsReport(true, false, true).Select(p => p.Nom).ToList();
        foreach (var item in testFormule.Retour.EnumererFormuleUniquementExcel().OfType<FormuleExcel>())
        {
            List<string> listChamp = RegexHelper.GetChampPourTableur(item.TexteFormuleExcel).ToList();
            foreach (string champ in listChamp)
            {
                // A name that matches no report field name rejects the whole formula, reporting
                // the edited field's name.
                if (champReport.All(p => p != champ))
                {
                    return new RetourAvecErreur(false, string.Format(Traduction.rs_FormuleExcelInvalideTousChampsFormuleDoiventEtrPresentsDansReport, _ChampVM.Nom), null);
                }

                // In crosstab reports a referenced name is also rejected when it matches a row
                // field name, a column field's source name or a row field's source name; the lists
                // are rebuilt for each name checked.
                if (_ReportExecutable.TypeReport == EnumTypeReport.TableauCroise)
                {
                    List<string> listVariable = _ReportExecutable.ChampLignes.Select(p => p.Nom).ToList();
                    List<string> listVariableCol = _ReportExecutable.ChampColonnes.Select(p => p.ChampSource.Nom).ToList();
                    List<string> listMesureReference = _ReportExecutable.ChampLignes.Select(p => p.ChampSource.Nom).ToList();
                    if (listVariable.Any(p => p == champ) || listVariableCol.Any(p => p == champ) || listMesureReference.Any(p => p == champ))
                    {
                        return new RetourAvecErreur(false, Traduction.rs_FormuleExcelIndicateurs, _ChampVM.Nom);
                    }
                }
            }
        }

        // Reached only when no field is missing and every spreadsheet-style reference passed the
        // checks above.
        return RetourAvecErreur.OperationReussie;
    }

    #endregion ViewModele

    #endregion Methods
}
