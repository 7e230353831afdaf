using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Linq;
using App.Views;
using GalroVik.FW.Classe;
using GalroVik.FW.MyEnum;
using MyBuilder.BI.BI.Classe;
using MyKernel.BI.BI.Classe;
using MyKernel.RUI.VueModele;
using MyTranslation.FW;

internal sealed partial class ReportFilterVM
{
    /// <summary>
    /// A value checked in the list joins the chosen values, an unchecked one leaves them.
    /// </summary>
    private void OnNoneSelecteurValeursChanged(object sender, SelectionEventArgs e)
    {
        if (e.Element is not ValeurTexteVM valeur)
        {
            return;
        }
        PersistableValue? choisie = ValeursSelected.FirstOrDefault(v => v.GetValeurPersistance == valeur.Nom);
        if (e.IsAjoutSelection && choisie == null && ControlOperateurConditionnelAvantInsertion())
        {
            ValeursSelected.Add(CreerValeurTexte(valeur.Nom));
        }
        else if (!e.IsAjoutSelection && choisie != null)
        {
            ValeursSelected.Remove(choisie);
        }
        UpdateScriptParametrage();
        UpdateLabelValeurBase();
    }

    /// <summary>
    /// With a single choice, the checked value replaces the chosen one.
    /// </summary>
    private void SelectionChangedNoneSelector(object sender, SelectionEventArgs e)
    {
        if (e.IsAjoutSelection && e.Element is ValeurTexteVM valeur)
        {
            ValeursSelected.Clear();
            ValeursSelected.Add(CreerValeurTexte(valeur.Nom));
            UpdateScriptParametrage();
            UpdateLabelValeurBase();
        }
    }

    private PersistableValue CreerValeurTexte(string texte) => new PersistableValue(texte);

    /// <summary>
    /// The chosen values are the prompt's answer, kept in the report's list properties, separated by ';'.
    /// </summary>
    private void UpdateScriptParametrage() => Valeur.ProprieteListe.SelectedValues = string.Join(";", ValeursSelected.Select(v => v.GetValeurPersistance));

    private void UpdateLabelValeurBase() => HasValeurSelected = ValeursSelected.Count > 0;

    /// <summary>
    /// One more value may be chosen only within the list's limit (one without multiple choice); past it, the list's
    /// error message is shown.
    /// </summary>
    private bool ControlOperateurConditionnelAvantInsertion()
    {
        int maximum = IsSelectionMultiple() ? Valeur.ProprieteListe.NbValeursSelectionnable : 1;
        if (maximum <= 0 || ValeursSelected.Count < maximum)
        {
            return true;
        }
        if (!string.IsNullOrEmpty(Valeur.ProprieteListe.MessageErreur))
        {
            Prompt.ShowMessage(Valeur.ProprieteListe.MessageErreur, EnumCustomDialogIcons.Warning, EnumBoutonsDialog.Ok, Valeur.ProprieteListe.TitreMessageErreur);
        }
        return false;
    }

    /// <summary>
    /// The field's values are read once, then the list shows those holding the searched text.
    /// </summary>
    private void RechercherValeur()
    {
        if (!_isInitialized)
        {
            ValeursAAfficher.AddRange(LireValeursChamp().Select(nom => new ValeurTexteVM(nom, _noneSelecteur)));
            _isInitialized = true;
        }
        CollectionValeursRecherche!.Filter = valeur => IsRecherche(((ValeurTexteVM)valeur).Nom, ValeurRecherche);
        CollectionValeursRecherche.Refresh();
    }

    private static bool IsRecherche(string nom, string recherche) => string.IsNullOrWhiteSpace(recherche) || nom.Contains(recherche.Trim(), StringComparison.CurrentCultureIgnoreCase);

    private bool CanExecuteRechercherCommand() => !IsLoading;

    private void Deselectionner()
    {
        _noneSelecteur.Deselectionner(false);
        ValeursSelected.Clear();
        UpdateScriptParametrage();
        UpdateLabelValeurBase();
    }

    private bool CanExecuteDeselection() => ValeursSelected.Count > 0;

    /// <summary>
    /// A chosen value is taken out, and unchecked in the list.
    /// </summary>
    private void SupprimerValeurNouvelValeur(PersistableValue valeur)
    {
        ValeursSelected.Remove(valeur);
        foreach (var valeurTexte in ValeursAAfficher.Where(v => v.Nom == valeur.GetValeurPersistance && v.IsSelected))
        {
            valeurTexte.IsSelected = false;
        }
        UpdateScriptParametrage();
        UpdateLabelValeurBase();
    }

    /// <summary>
    /// The date and time picked join the chosen values.
    /// </summary>
    private void AjoutValeurEnCours()
    {
        if (ControlOperateurConditionnelAvantInsertion())
        {
            DateTime valeur = (DateSelected ?? DateTime.MinValue).Date + (TimeSelected ?? TimeSpan.Zero);
            ValeursSelected.Add(new PersistableValue(valeur, v => IsAfficherDatePicker ? ((DateTime)v).ToString(CultureInfo.CurrentCulture) : ((DateTime)v).ToLongTimeString()));
            UpdateScriptParametrage();
            UpdateLabelValeurBase();
        }
        IsAjoutValeurDateHeureEnCours = false;
    }

    private bool CanExecuteAddValeurEnCoursCommand() => DateSelected != null || TimeSelected != null;

    /// <summary>
    /// A value typed by the user joins the chosen values once.
    /// </summary>
    private void AjouterValeurPerso()
    {
        if (ValeursSelected.All(v => v.GetValeurPersistance != ValeurAjouted) && ControlOperateurConditionnelAvantInsertion())
        {
            ValeursSelected.Add(CreerValeurTexte(ValeurAjouted));
            UpdateScriptParametrage();
            UpdateLabelValeurBase();
        }
        ValeurAjouted = string.Empty;
    }

    private bool CanExecuteAddValeurPersoCommand() => !string.IsNullOrWhiteSpace(ValeurAjouted);

    /// <summary>
    /// The suggestion chosen in the search box is checked in the list.
    /// </summary>
    private void OnValidationRechercher()
    {
        var valeur = SelectedAutoCompletBox == null ? null : ValeursAAfficher.FirstOrDefault(v => v.Nom == SelectedAutoCompletBox.Nom);
        if (valeur != null)
        {
            valeur.IsSelected = true;
        }
    }

    private void RechercherValeurAutoSuggestBox() => UpdateListValeursFiltredAsync();

    private bool CanExecuteRechercherAutoCompletBoxCommand() => !IsLoading && !string.IsNullOrWhiteSpace(ValeurRecherche);

    /// <summary>
    /// The suggestions: the field's values holding the searched text.
    /// </summary>
    private ObservableCollection<ValeurTexteVM>? GetListValeursFiltreesService()
    {
        var valeurs = _isInitialized ? ValeursAAfficher.Select(v => v.Nom).ToList() : LireValeursChamp();
        return new ObservableCollection<ValeurTexteVM>(valeurs.Where(nom => IsRecherche(nom, ValeurRecherche)).Select(nom => new ValeurTexteVM(nom, null)));
    }

    /// <summary>
    /// The prompted field's distinct values, under the report's where filter as in a preview.
    /// </summary>
    private List<string> LireValeursChamp()
    {
        if (!Valeur.ChampInvites.Any())
        {
            return new List<string>();
        }
        IsLoading = true;
        try
        {
            return ValeursChampReport.Lire(Valeur, Valeur.ChampInvites.First(), true, _window.Report.BuilderDC.Preference.MaxAllowedMemory);
        }
        finally
        {
            IsLoading = false;
        }
    }
}
