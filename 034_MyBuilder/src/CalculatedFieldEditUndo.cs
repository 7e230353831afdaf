/*
 * Undo-redo step for an edit of a calculated field's properties. The constructor takes one set of
 * values from the properties view model (liaison) and another from the field object. Both sets are
 * kept read-only for the step's lifetime. InternalDo writes the view-model set back and
 * InternalUnDo writes the field set, each through the field's view model (_champReport) and onto
 * the field object. Which members apply depends on IsChampCalculedModele: qualification for a
 * calculated model, active flag and rule checks for a report field. InternalIsUtile compares the
 * two sets so an edit that changed nothing can be told apart.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using MyBuilder.RUI.VueModele;
using MyCore.FW.Helper;
using MyKernel.BI.BI.Classe;
using MyKernel.BI.BI.Interface;
using MyKernel.BI.BI.MyEnum;
using MyKernel.RUI.UndoRedo;
using MyTranslation.FW;

internal sealed class CalculatedFieldEditUndo : UndoRedoBase
{
    //Construction
    private readonly ChampPropertiesVM _liaison;
    /// <summary>
    /// Model or report view model of the field. IsChampCalculedModele chooses between its
    /// ChampCalculedVM and ChampReportVM casts.
    /// </summary>
    private readonly IChampCalculeModele _champReport;
    /// <summary>
    /// Field object written directly for link, width, formula and display flags. It is cast to
    /// Champ or ChampReport where those members live.
    /// </summary>
    private readonly MyBuilder.BI.BI.Classe.ChampCalculed _champCalculed;

    //ChampBase builder
    private readonly string _previousNom;
    private readonly string _newNom;
    //LienHypertexte
    private readonly string _previousLienHypertexte;
    private readonly string _newLienHypertexte;
    //LargeurColonne
    private readonly int? _previousLargeurColonne;
    private readonly int? _newLargeurColonne;
    //Agrégation
    private readonly EnumAgregation _previousAgregation;
    private readonly EnumAgregation _newEnumAgregation;
    //Formule
    private readonly string _previousFormule;
    private readonly string _newFormule;
    // IsActif
    private readonly bool _previousIsActif;
    private readonly bool _newIsActif;
    //IsAfficherVide
    private readonly bool _previousIsAfficherVide;
    private readonly bool _newIsAfficherVide;
    //IsAfficherZero
    private readonly bool _previousIsAfficherZero;
    private readonly bool _newIsAfficherZero;
    //IsLibelleDynamique
    private readonly bool _previousIsLibelleDynamique;
    private readonly bool _newIsLibelleDynamique;
    //Masque
    private readonly MasqueAffichage _previousMasque;
    private readonly MasqueAffichage _newMasque;
    //Qualification
    private readonly EnumQualification _previousQualification;
    private readonly EnumQualification _newQualification;
    //Traductions
    private readonly Dictionary<string, string> _previousDictionaryTraduction;
    private readonly Dictionary<string, string> _newDictionaryTraduction;
    /// <summary>
    /// Captured once so that both directions touch zone-listing values only when the view model
    /// showed them at construction.
    /// </summary>
    private readonly bool _isZoneListingVisible;

    private readonly bool _previousIsZoneListing;
    private readonly bool _newIsZoneListing;
    private readonly string _previousNomZoneListing;
    private readonly string _newNomZoneListing;

    /// <summary>
    /// Each "previous" value is read from liaison and each "new" one from champCalculed at this
    /// moment. The edit state at construction therefore fixes both directions.
    /// </summary>
    public CalculatedFieldEditUndo(ChampPropertiesVM liaison, IChampCalculeModele champReport, MyBuilder.BI.BI.Classe.ChampCalculed champCalculed)
    {
        this._liaison = liaison;
        this._champReport = champReport;
        this._champCalculed = champCalculed;
        this._previousNom = liaison.Nom;
        // The link is stored after replacing rs_ValeurAccolade with
        // ViewerVM.SeparateurIntituleValeur, ignoring case, so it is comparable with the field's
        // LienHypertexte.
        this._previousLienHypertexte = StringHelper.Remplacer(liaison.LienHypertexte, Traduction.rs_ValeurAccolade, ViewerVM.SeparateurIntituleValeur, StringComparison.OrdinalIgnoreCase);
        // An empty or null width becomes null; any other text must parse as an int, or int.Parse
        // throws and no step is built.
        if (string.IsNullOrEmpty(liaison.LargeurColonne))
        {
            this._previousLargeurColonne = null;
        }
        else
        {
            this._previousLargeurColonne = int.Parse(liaison.LargeurColonne);
        }
        this._previousAgregation = liaison.Agregation.Valeur;
        this._previousFormule = liaison.FormulePersonnalised.Formule;
        this._previousIsAfficherVide = liaison.IsAfficherVide;
        this._previousIsAfficherZero = liaison.IsAfficherZero;
        this._previousIsLibelleDynamique = liaison.IsLibelleDynamique;
        this._previousMasque = liaison.GetMasqueAffichage();
        // Keyed by IdLangue; a duplicate language id would make ToDictionary throw.
        this._previousDictionaryTraduction = liaison.Langues.ToDictionary(x => x.IdLangue, x => x.Traduction);
        // Only one of qualification and active flag is captured; the other keeps its default and
        // is never applied or compared.
        if (_champReport.IsChampCalculedModele)
        {
            this._previousQualification = liaison.SelectedQualification.Item;
        }
        else
        {
            this._previousIsActif = liaison.IsActif;
        }
        // The name is taken untranslated, so the view model can set it again together with the
        // translation dictionary.
        this._newNom = TraduisibleHelper.GetNomOriginal((INomTraduisible)this._champCalculed);
        this._newLienHypertexte = this._champCalculed.LienHypertexte;
        this._newLargeurColonne = this._champCalculed.LargeurColonne;
        this._newEnumAgregation = ((Champ)this._champCalculed).Agregation;
        this._newFormule = this._champCalculed.LibelleCalculed.TexteOrigine;
        this._newIsAfficherVide = this._champCalculed.IsAfficherVide;
        this._newIsAfficherZero = this._champCalculed.IsAfficherZero;
        this._newIsLibelleDynamique = this._champCalculed.IsLibelleDynamique;
        this._newMasque = ((Champ)this._champCalculed).Masque;
        this._newDictionaryTraduction = this._champCalculed.GetTraductions();
        if (_champReport.IsChampCalculedModele)
        {
            this._newQualification = ((Champ)this._champCalculed).Qualification;
        }
        else
        {
            this._newIsActif = ((MyBuilder.BI.BI.Classe.ChampReport)this._champCalculed).IsActif;
        }
        //Gérer les zones des zones de listing (facultatif)
        this._isZoneListingVisible = liaison.IsZoneListingVisible;
        // When the zone listing is hidden, all four zone-listing fields stay at their defaults.
        if (_isZoneListingVisible)
        {
            this._newIsZoneListing = ((MyBuilder.BI.BI.Classe.ChampReport)this._champCalculed).IsZoneListing;
            this._newNomZoneListing = ((MyBuilder.BI.BI.Classe.ChampReport)this._champCalculed).NomZoneListing;
            this._previousIsZoneListing = liaison.IsZoneListing;
            this._previousNomZoneListing = liaison.NomZoneListing;
        }
    }

    /// <summary>
    /// Writes the view-model values onto the field. View-model setters run first, then direct field
    /// assignments. The formula is reset with the field's current language and owner.
    /// </summary>
    protected override void InternalDo()
    {
        this._champReport.MetreAJourNomEtTraductions(this._previousNom, this._previousDictionaryTraduction);
        this._champReport.SetAgregation(this._previousAgregation);
        _champReport.SetMasque(this._previousMasque);
        if (_champReport.IsChampCalculedModele)
        {
            ((ChampCalculedVM)_champReport).SetQualification(this._previousQualification);
        }
        else
        {
            ((ChampReportVM)_champReport).SetIsActif(_previousIsActif);
        }
        // Link, width and display flags bypass _champReport and go straight onto the field object.
        this._champCalculed.LienHypertexte = this._previousLienHypertexte;
        this._champCalculed.LargeurColonne = this._previousLargeurColonne;
        this._champCalculed.LibelleCalculed.SetTexte(this._previousFormule, this._champCalculed.LibelleCalculed.Langue, this._champCalculed.Owner);
        this._champCalculed.IsAfficherVide = this._previousIsAfficherVide;
        this._champCalculed.IsAfficherZero = this._previousIsAfficherZero;
        this._champCalculed.IsLibelleDynamique = this._previousIsLibelleDynamique;
        // After both zone-listing values are set, the report's zone-name rule is checked again, if
        // the report has one.
        if (_isZoneListingVisible)
        {
            ((MyBuilder.BI.BI.Classe.ChampReport)this._champCalculed).IsZoneListing = this._previousIsZoneListing;
            ((MyBuilder.BI.BI.Classe.ChampReport)this._champCalculed).NomZoneListing = this._previousNomZoneListing;
            ((ChampReportVM)_champReport).Report.RegleNomZone?.Verifier();
        }
    }

    /// <summary>
    /// For report fields only, the formula rule check runs asynchronously, sorting and aggregation
    /// views are rebuilt, and the report's rules are checked again. Total usage is then notified.
    /// </summary>
    protected override void InternalPostDo()
    {
        base.InternalPostDo();
        if (!_champReport.IsChampCalculedModele)
        {
            var champReport = (ChampReportVM)_champReport;
            champReport.GetRegleFormule().VerifierAsync();
            champReport.InitialiserTriVM();
            champReport.InitialiserAgregations();
            champReport.Report.GetReportKwRules().Verifier();
            champReport.Report.RegleVM.Verifier();
            champReport.NotifierTotalUtilise();
        }
    }

    /// <summary>
    /// Mirror of InternalDo using the values read from the field object at construction, in the
    /// same order.
    /// </summary>
    protected override void InternalUnDo()
    {
        this._champReport.MetreAJourNomEtTraductions(this._newNom, this._newDictionaryTraduction);
        this._champReport.SetAgregation(this._newEnumAgregation);
        this._champReport.SetMasque(this._newMasque);
        if (this._champReport.IsChampCalculedModele)
        {
            ((ChampCalculedVM)this._champReport).SetQualification(this._newQualification);
        }
        else
        {
            ((ChampReportVM)this._champReport).SetIsActif(this._newIsActif);
        }
        this._champCalculed.LienHypertexte = this._newLienHypertexte;
        this._champCalculed.LargeurColonne = this._newLargeurColonne;
        this._champCalculed.LibelleCalculed.SetTexte(this._newFormule, this._champCalculed.LibelleCalculed.Langue, this._champCalculed.Owner);
        this._champCalculed.IsAfficherVide = this._newIsAfficherVide;
        this._champCalculed.IsAfficherZero = this._newIsAfficherZero;
        this._champCalculed.IsLibelleDynamique = this._newIsLibelleDynamique;
        if (_isZoneListingVisible)
        {
            ((MyBuilder.BI.BI.Classe.ChampReport)this._champCalculed).IsZoneListing = this._newIsZoneListing;
            ((MyBuilder.BI.BI.Classe.ChampReport)this._champCalculed).NomZoneListing = this._newNomZoneListing;
            ((ChampReportVM)_champReport).Report.RegleNomZone?.Verifier();
        }
    }

    /// <summary>
    /// Same re-check and rebuild chain as InternalPostDo, so undoing and redoing leave the report
    /// in the same checked state.
    /// </summary>
    protected override void InternalPostUnDo()
    {
        base.InternalPostUnDo();
        if (!_champReport.IsChampCalculedModele)
        {
            var champReport = (ChampReportVM)_champReport;
            champReport.GetRegleFormule().VerifierAsync();
            champReport.InitialiserTriVM();
            champReport.InitialiserAgregations();
            champReport.Report.GetReportKwRules().Verifier();
            champReport.Report.RegleVM.Verifier();
            champReport.NotifierTotalUtilise();
        }
    }

    /// <summary>
    /// Returns true at the first pair that differs. Active flag and qualification are compared only
    /// for the field kind that captured them, so the default of the other never counts as a change.
    /// </summary>
    protected override bool InternalIsUtile()
    {
        if (_previousNom != _newNom)
        {
            return true;
        }
        if (this._previousLienHypertexte != this._newLienHypertexte)
        {
            return true;
        }
        if (this._previousLargeurColonne != this._newLargeurColonne)
        {
            return true;
        }
        if (this._previousAgregation != this._newEnumAgregation)
        {
            return true;
        }
        if (this._previousFormule != this._newFormule)
        {
            return true;
        }
        if (!_champReport.IsChampCalculedModele && this._previousIsActif != this._newIsActif)
        {
            return true;
        }
        if (this._previousIsAfficherVide != this._newIsAfficherVide)
        {
            return true;
        }
        if (this._previousIsAfficherZero != this._newIsAfficherZero)
        {
            return true;
        }
        if (this._previousIsLibelleDynamique != this._newIsLibelleDynamique)
        {
            return true;
        }
        // Masks are compared with the != operator of MasqueAffichage, not through a custom
        // comparer.
        if (this._previousMasque != this._newMasque)
        {
            return true;
        }
        if (_champReport.IsChampCalculedModele && this._previousQualification != this._newQualification)
        {
            return true;
        }
        // Example: previous {fr:"A"} and new {fr:"A", en:""} give keys fr and en. For en, null
        // becomes "" and equals "", so no difference is found.
        if (TraductionsDifferentes(this._previousDictionaryTraduction, this._newDictionaryTraduction))
        {
            return true;
        }
        // Zone-listing values count only when they were captured; otherwise both sides hold
        // defaults.
        if (this._isZoneListingVisible)
        {
            if (this._previousIsZoneListing != this._newIsZoneListing)
            {
                return true;
            }
            if (this._previousNomZoneListing != this._newNomZoneListing)
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Compares over the union of both key sets, so a language present in only one dictionary is
    /// still checked.
    /// </summary>
    private static bool TraductionsDifferentes(Dictionary<string, string> a, Dictionary<string, string> b)
    {
        // A language the field holds no entry for counts as one with an empty translation.
        return a.Keys.Union(b.Keys).Any(cle => (a.GetValueOrDefault(cle) ?? string.Empty) != (b.GetValueOrDefault(cle) ?? string.Empty));
    }

    /// <summary>
    /// Label shown for this step, built from the current name in the properties view model.
    /// </summary>
    public override string GetLibelle()
    {
        return string.Format(Traduction.rs_ProprieteDuChamp, this._liaison.Nom);
    }
}
