/*
 * Drives source selection and recent-model bookkeeping for the builder page. Selecting a source
 * first checks the account, then asks the report view model to validate it. Builder sources are
 * then finalized, which selects them in the report, and checked for product access. The window
 * title suffix follows the report's visualisation state and selected source. Recent models live in
 * the builder preferences, newest first and capped at six, and are saved and rebuilt after every
 * change. Several virtual no-op or constant members are hooks for derived pages.
 */
using System;
using System.Linq;
using MyBuilder.RUI.Resources;
using MyBuilder.BI.BI.Classe;
using MyBuilder.BI.MyPreference.Classe;
using MyBuilder.BI.Persistance;
using MyBuilder.RUI.Vue;
using MyBuilder.RUI.VueModele.MyEnum;
using GalroVik.FW.Classe;
using GalroVik.RUI.Helper;
using MyIdentity.BI.MyEnum;
using MyKernel.BI.BI.Classe;
using MyKernel.BI.BI.MyEnum;
using MyKernel.BI.BI.Report;
using MyKernel.BI.MyManager.Classe;
using MyKernel.BI.Service.Persistance.Interface;
using MyKernel.RUI.UndoRedo;
using MyKernel.RUI.VueModele;
using MyKernel.RUI.VueModele.Interface;
using MyException.FW.Interface;
using GalroVik.FW;
using MyTranslation.FW;
using Prompt = GalroVik.FW.Classe.Prompt;
using System.Collections.ObjectModel;
using MyException.FW.Classe;
using System.Collections.Generic;

namespace MyBuilder.RUI.VueModele;

/// <summary>
/// Représente le manager des configurations.
/// </summary>
public partial class ManagerConfigurationBuilderPageVM : ManagerConfigurationBaseVM
{
    #region Fields

    /// <summary>
    /// Shared builder context that gives access to the report view model, its undo manager and the
    /// local sources.
    /// </summary>
    private readonly BuilderBaseDC _builderBaseDC;
    /// <summary>
    /// The flag is read through `GetBuilderLocked` and written only through `SetBuilderLocked`.
    /// </summary>
    private bool _isAutoriseAToucheSourceUsedElsewhereCallback;

    #endregion

    #region Constructors

    public ManagerConfigurationBuilderPageVM(BuilderBaseDC builderBaseDC, ManagerProjetClient manager, UndoRedoManager undoRedoManager)
        : base(manager, undoRedoManager)
    {
        _builderBaseDC = builderBaseDC;
    }

    #endregion

    #region Properties

    public BuilderBaseDC BuilderBaseDC => _builderBaseDC;

    internal bool GetBuilderLocked()
    {
        return _isAutoriseAToucheSourceUsedElsewhereCallback;
    }

    private protected void SetBuilderLocked(bool value)
    {
        _isAutoriseAToucheSourceUsedElsewhereCallback = value;
    }
    #endregion

    #region Source

    /// <summary>True when some server or local source is known.</summary>
    public virtual bool HasSource => AllSources.Any();

    /// <summary>
    /// Returns false at the first failing step. The `finally` block always clears the loading flag
    /// and cursor and refreshes the title, whether the method returns early or throws.
    /// </summary>
    public override bool SelectionnerSourceProjet(SourceProjetClientVM sourceProjet, bool isAuthorizedForViewer, Action actionAvantOuvertureFenetre = null)
    {
        WindowHelper.SetCursorWait();
        IsChargementEnCours = true;
        try
        {
            #region Demande à se connecter

            var retour = GetInfoCompte(sourceProjet);
            // An account lookup failure stops selection before the report is asked to validate the
            // source.
            if (retour.Resultat == EnumRetour.EchecOperation)
            {
                Prompt.ShowRetourAvecErreurEtWarning(retour);
                return false;
            }

            #endregion

            #region Vérifier si la source est utilisée par les autres éléments en cours

            // When validation fails, the report's selected source is cleared and the method
            // returns false.
            var isAuthorized = _builderBaseDC.ReportVM.ValidateSource(sourceProjet);
            if (isAuthorized)
            {
                // Only builder source view models go through finalization and the access check;
                // other authorized sources return true directly.
                if (sourceProjet is SourceProjetBuilderVM sourceProjetVM)
                {
                    var retourErreur = FinaliserSelectionner(sourceProjetVM, sourceProjet.ObjetBinded);
                    if (!retourErreur.IsOperationReussie)
                    {
                        Prompt.ShowRetourAvecErreur(retourErreur);
                        // The source is disconnected only when finalization fails; a failed access
                        // check below leaves it connected.
                        sourceProjet.ObjetBinded.Deconnecter();
                        return false;
                    }

                    var retourAccess = VerifierAccessProduitStarter(sourceProjet);
                    if (!retourAccess.IsOperationReussie)
                    {
                        Prompt.ShowRetourAvecErreur(retourAccess);
                        return false;
                    }
                }
            }
            else _builderBaseDC.ReportVM.SelectedSourceBaseVM = null;

            #endregion

            return isAuthorized;
        }
        finally
        {
            IsChargementEnCours = false;
            WindowHelper.SetCursorNull();
            OnTitreChanged();
        }
    }

    protected override IRetourAvecErreur FinaliserSelectionner(IAuthentificationPersistanceMySystemCallback projetDC, SourceProjetClient sourceProjet)
    {
        // The source is selected in the report and its dependent properties are raised before base
        // finalization runs. The view model lookup is by `Id` and may yield null.
        _builderBaseDC.ReportVM.SelectionnerSource(GetSourceVM(sourceProjet));
        _builderBaseDC.ReportVM.RaiseSourceRelatedPropertiesChanged();
        return base.FinaliserSelectionner(projetDC, sourceProjet);
    }

    protected override void RaiseSourcesListsLibelles()
    {
        base.RaiseSourcesListsLibelles();
        // `AllSources` is notified in addition to the base lists, which keeps `HasSource` and any
        // binding on it in step.
        OnPropertyChanged(_AllSourcesName);
    }

    public override ServeurProjetVM FabriquerServeurProjetVM(ServeurProjet serveurProjet)
    {
        return new ProjectServerBindingVM(serveurProjet, this, SelecteurSource);
    }

    public override SourceProjetClientVM FabriquerSourceProjetClientVM(SourceProjetClient sourceProjet)
    {
        // The cast throws `InvalidCastException` for any source that is not a
        // `SourceProjetBuilder`.
        return new SourceProjetBuilderVM((SourceProjetBuilder)sourceProjet, this, SelecteurSource);
    }

    protected override void SelecteurSourceOnSelectionChanged(object sender, SelectionEventArgs e)
    {
        // Adding a local source goes through an undoable action built by the report. Removals and
        // other source types fall back to base handling.
        if (e.IsAjoutSelection && e.Element is SourceLocaleVM sv)
        {
            var action = _builderBaseDC.ReportVM.CreateSourceSelectionUndo(sv);
            _builderBaseDC.UndoRedoManager.AjouterEtDo(action);
        }
        else base.SelecteurSourceOnSelectionChanged(sender, e);
    }

    protected override string GetSuffixeTitre()
    {
        // For example, in `VueChamp` with source "Sales" on server "S1", this gives `" <rs_Projet>
        // 'Sales' (S1)"`. If no source is selected the suffix is empty, and any unlisted state
        // throws.
        switch (_builderBaseDC.ReportVM.EtatVisualisationBuilder)
        {
            case EnumEtatVisualisationBuilder.VueAccueil:
                return string.Empty;
            case EnumEtatVisualisationBuilder.VueSources:
            case EnumEtatVisualisationBuilder.VueChamp:
                var source = _builderBaseDC.ReportVM.SelectedSourceBaseVM;
                if (source == null) return string.Empty;
                return " " + Traduction.rs_Projet + @" '" + source.Nom + @"' (" + source.NomServeur + @")";
            case EnumEtatVisualisationBuilder.VueReportFinal:
                return @" " + Traduction.rs_ReportFinal;
            default:
                throw new ArgumentOutOfRangeException();
        }
    }
    protected override string GetLibelleEditionProduit()
    {
        // A label is produced only for the unlimited edition; every other case, including a
        // missing context, returns null.
        if (_builderBaseDC?.ReportVM?.SelectedSourceBaseVM is SourceProjetClientVM sourceProjetClientVM
            && sourceProjetClientVM.ObjetBinded.PersistanceProjet?.InfoCompte?.Edition == EnumEditionProduit.AucuneLimiteEdition)
            return EnumEditionProduitHelper.GetLibelle(EnumEditionProduit.AucuneLimiteEdition);
        return null;
    }
    /// <summary>
    /// No items are added, so this page offers no add-source menu entries.
    /// </summary>
    protected override void RemplirItemsMenuAjoutSource(ObservableCollection<ItemMenuAjouterVM> items)
    {
    }

    protected virtual void AffecterSourcesLocale(bool isUniquementInstanceEnCours)
    {
        // Reloads the local sources, then raises the list and `AllSources` notifications.
        _builderBaseDC.AffecterSourcesLocale();
        RaiseSourcesListsLibelles();
    }



    public ISourceVM<SourceBase> GetSourceVM(SourceBase s)
    {
        // Matches by `Id` rather than by reference, so a freshly loaded `SourceBase` still finds
        // its view model. It returns null when nothing matches.
        return AllSources.FirstOrDefault(s1 => ((SourceBase)s1.ObjetBinded).Id == s.Id);
    }



    #endregion

    /// <summary>
    /// Hook with no default behaviour.
    /// </summary>
    internal virtual void OnRecentModelAdded(ModeleRecent modeleRecent) { /* Empty  */ }

    /// <summary>
    /// Called after each recent-model change; by default it does nothing.
    /// </summary>
    protected virtual void ConstruireListeModelesRecents()        { /* Empty  */ }

    /// <summary>
    /// An entry with the same name is removed first, then the list is trimmed to five so the insert
    /// leaves at most six. For example, six entries plus a new name drop the last entry and insert
    /// the new one at the front, giving six. The preferences are saved before the list is rebuilt.
    /// </summary>
    internal void InsertRecentModel(ModeleRecent modeleRecent)
    {
        var configurations = ((PreferenceBuilder)ManagerConfigurationProjet.Preference).ModelesRecents;
        configurations.RemoveAll(x => x.Nom == modeleRecent.Nom);

        while (configurations.Count >= 6)
            configurations.Remove(configurations.Last());

        configurations.Insert(0, modeleRecent);

        ManagerConfigurationProjet.EnregistrerPreference();
        ConstruireListeModelesRecents();
    }

    internal void AddRecentModel(string libelle, string nomConfiguration, string path, string licence, EnumConfigurationModeleRecent configuration)
    {
        InsertRecentModel(new ModeleRecent(libelle, nomConfiguration, path, licence, configuration));
    }

    internal void RenameRecentModel(string path, string nomConfiguration)
    {
        // Renames the first match, if any; the preferences are saved and the list rebuilt even
        // when nothing matched.
        var modeleRecent = ((PreferenceBuilder)ManagerConfigurationProjet.Preference).ModelesRecents.FirstOrDefault(x => x.NomConfiguration == path);
        modeleRecent?.SetNomConfiguration(nomConfiguration);

        ManagerConfigurationProjet.EnregistrerPreference();
        ConstruireListeModelesRecents();
    }

    /// <summary>
    /// By default every source is selectable, whatever the viewer flag.
    /// </summary>
    internal virtual bool IsSourceSelectable(SourceBase source, bool isAuthorizedForViewer)
    {
        return true;
    }

    /// <summary>
    /// Defaults to the Builder product options.
    /// </summary>
    internal virtual EnumProduitsOptions GetProduitsOptions()
    {
        return EnumProduitsOptions.Builder;
    }
}
