/*
 * Drives a step-by-step window that lets the user pick an existing CenterBE diffusion, or create a
 * new one, then configure its diffused file, save the project and optionally send it at once.
 * Initialiser must run first. It builds the diffusion collection, sets up the selection and the
 * naming rules, and stores the file path that EnsureConfigurationFichier later reads. Each forward
 * step calls EnsureConfigurationFichier, which builds the file configuration once per selection
 * and adds its rules to the shared Regles collection. Each backward step takes those rules out
 * again. Sending starts a ServiceExpeditionClient, and the IServiceExpeditionCallBack methods feed
 * its progress back into the bound properties, filtered by project name and by the stored
 * idExpedition.
 */
#region

using App.Search;
using MyKernel.RUI.VueModele;
using MyMessenger.RUI.VueModele.MyDiffusionVM;
using MyPersistanceCenter.Interface.Classes.DTO;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Input;
using MyCore.FW.Helper;
using MyException.FW.Classe;
using MyException.FW.Interface;
using GalroVik.FW.Classe;
using GalroVik.FW.Helper;
using GalroVik.RUI.Helper;
using GalroVik.RUI.Vue;
using GalroVik.RUI.VueModele;
using MyKernel.BI.BI.Classe;
using MyKernel.BI.BI.Helper;
using MyKernel.BI.BI.MyEnum;
using MyKernel.BI.Classe;
using MyKernel.BI.Helper;
using MyKernel.BI.Moteur.MyEnum;
using MyKernel.RUI.Commun.Regle;
using MyMessenger.BI.BI.Classe;
using MyMessenger.BI.Service;
using MyMessenger.BI.Service.Interface;
using MyMessenger.RUI.VueModele.Interface;
using MyMessenger.RUI.VueModele.MyEnum;
using MyTranslation.FW;
using MyKernel.RUI.Commun;
using MyMessenger.RUI.Vue;
using MyFile.Data.Helper;

#endregion

namespace MyMessenger.RUI.VueModele;

public sealed partial class AssistantDiffusionCenterDC : AssistantBaseDC<EnumEtapeAssistantDiffusionCenter>, IServiceExpeditionCallBack
{
    #region Méthodes privées

    /// <summary>
    /// Gives a diffusion only when the selector's current item is a DiffusionVM. No selection, or
    /// an item of another IDiffusionBaseVM type, gives null, yet most callers apply ! and so assume
    /// a diffusion is selected.
    /// </summary>
    private DiffusionVM? SelectedDiffusion()
    {
        return diffusionSelector!.SelectedItem as DiffusionVM;
    }

    /// <summary>
    /// Reads the project through MessengerDC on each call, so it always reflects the messenger's
    /// current selection; the ! only silences the nullable warning.
    /// </summary>
    private ProjetMessengerDC SelectedProjet()
    {
        return MessengerDC.SelectedProjet!;
    }

    /// <summary>
    /// The source supplies the persistence, configuration, name and logged user that are used to
    /// build the file configuration and the expedition token.
    /// </summary>
    private SourceProjetClient SelectedSource()
    {
        return MessengerDC.SelectedProjet!.Source;
    }

    #endregion

    #region Constructeur

    /// <summary>
    /// Each property name is resolved once from a lambda that points at the property. The setters
    /// then raise change notifications with these stored strings.
    /// </summary>
    static AssistantDiffusionCenterDC()
    {
        configurationFichierPropertyName = ReflexionHelper<AssistantDiffusionCenterDC>.GetNomMembreAvecAjout(o => o.ConfigurationFichierDiffusedCenterBEVM);
        isChargementEnCoursPropertyName = ReflexionHelper<AssistantDiffusionCenterDC>.GetNomMembreAvecAjout(o => o.IsChargementEnCours);
        tempsEcoulePropertyName = ReflexionHelper<AssistantDiffusionCenterDC>.GetNomMembreAvecAjout(o => o.TempsEcoule);
        etatProgressionPropertyName = ReflexionHelper<AssistantDiffusionCenterDC>.GetNomMembreAvecAjout(o => o.EtatProgression);
        progressionPropertyName = ReflexionHelper<AssistantDiffusionCenterDC>.GetNomMembreAvecAjout(o => o.Progression);
        informationAutreExpeditionPropertyName = ReflexionHelper<AssistantDiffusionCenterDC>.GetNomMembreAvecAjout(o => o.InformationAutreExpedition);
        etatProgressionLibellePropertyName = ReflexionHelper<AssistantDiffusionCenterDC>.GetNomMembreAvecAjout(o => o.EtatProgressionLibelle);
        erreurDiffusionPropertyName = ReflexionHelper<AssistantDiffusionCenterDC>.GetNomMembreAvecAjout(o => o.ErreurDiffusion);
        diffusionsCenterBEPropertyName = ReflexionHelper<AssistantDiffusionCenterDC>.GetNomMembreAvecAjout(o => o.DiffusionsCenterBE);
        nomDiffusionPropertyName = ReflexionHelper<AssistantDiffusionCenterDC>.GetNomMembreAvecAjout(o => o.NomDiffusion);
    }

    #endregion

    protected override string GetLibelleEtape(EnumEtapeAssistantDiffusionCenter etape)
    {
        return etape.GetLibelle();
    }

    private static readonly string configurationFichierPropertyName;

    #region ConfigurationFichierDiffusedCenterBEVM

    /// <summary>
    /// OnDiffusionSelectionChanged sets this back to null, which makes EnsureConfigurationFichier
    /// build a new configuration for the newly chosen diffusion.
    /// </summary>
    public ConfigurationFichierDiffusedCenterBEVM? ConfigurationFichierDiffusedCenterBEVM
    {
        get => configurationFichier;
        private set
        {
            configurationFichier = value;
            OnPropertyChanged(configurationFichierPropertyName);
        }
    }

    /// <summary>
    /// Gates SelectionnerCommand. It is checked again on every selection change and at the end of
    /// the non-existing branch of Initialiser.
    /// </summary>
    private readonly RegleBase? regleSaisie;
    /// <summary>
    /// Chooses the path through Initialiser. When false, the existing diffusions are listed and one
    /// is preselected by workbook source. When true, a new CenterBE diffusion is added, with a
    /// generated name and naming rules. EnsureConfigurationFichier and AnnulerExecute also branch
    /// on it.
    /// </summary>
    private readonly bool isExisting;
    /// <summary>
    /// Set by Initialiser. When not null, EnsureConfigurationFichier uses it in place of the name
    /// taken from the diffusion's first uploaded file.
    /// </summary>
    private string? cheminFichier;
    /// <summary>
    /// Created lazily by StartExpedition and reused until CallBack_ExpeditionTermined disposes it.
    /// It is also cleared after an exception in StartExpedition, so the next send builds a fresh
    /// client.
    /// </summary>
    private ServiceExpeditionClient? expeditionService;
    /// <summary>
    /// Holds the id returned by InitialiserExpedition. Callbacks carrying a different id are
    /// ignored, and the value goes back to -1 once the expedition ends.
    /// </summary>
    private int idExpedition;
    /// <summary>
    /// The same selector instance is handed to DiffusionsCenterBE, so a choice made in the list is
    /// what SelectedDiffusion returns.
    /// </summary>
    private readonly SelecteurUnique<IDiffusionBaseVM<DiffusionBase>>? diffusionSelector;
    private ConfigurationFichierDiffusedCenterBEVM? configurationFichier;
    #endregion

    private readonly MessengerDC messenger;

    public MessengerDC MessengerDC
    {
        get => messenger;
    }

    /// <summary>
    /// The NomDiffusion setter calls Verifier on both naming rules with !, so both must be assigned
    /// before NomDiffusion is set. Initialiser creates them first for exactly this reason.
    /// </summary>
    private NomFichierValide? nomFichierRegle;

    private NomUniqueDansListe? nomUniqueRegle;

    internal NomFichierValide? GetNomFichierRegle()
    {
        return nomFichierRegle;
    }

    private void SetNomFichierRegle(NomFichierValide regle)
    {
        nomFichierRegle = regle;
    }

    internal NomUniqueDansListe? GetNomUniqueRegle()
    {
        return nomUniqueRegle;
    }

    internal void SetNomUniqueRegle(NomUniqueDansListe regle)
    {
        nomUniqueRegle = regle;
    }

    /// <summary>
    /// The name check is ordinal, so case matters: "Diffusion 1" against "diffusion 1" counts as a
    /// rename and sets DoApplyProprietesPersistance. The configuration is then built or reused, and
    /// its rules are added.
    /// </summary>
    protected override void EtapeSuivanteExecute()
    {
        base.EtapeSuivante();
        if (!string.Equals(SelectedDiffusion()!.Nom, NomDiffusion, StringComparison.Ordinal))
        {
            SelectedProjet().DoApplyProprietesPersistance = true;
        }
        EnsureConfigurationFichier();
    }

    /// <summary>
    /// The configuration object itself is kept here, so the next forward step reuses it and only
    /// adds its rules again.
    /// </summary>
    protected override void EtapePrecedenteExecute()
    {
        base.EtapePrecedente();
        // Going back removes the configuration rules, because EnsureConfigurationFichier adds them again on each
        // forward step. Without this, the same rules would be added twice.
        if (ConfigurationFichierDiffusedCenterBEVM is not null)
        {
            foreach (var regle in ConfigurationFichierDiffusedCenterBEVM.Regles)
            {
                Regles.Remove(regle);
            }
        }
    }

    #region SelectionnerCommand

    private ICommand? selectionnerCommand;

    public ICommand SelectionnerCommand
    {
        get { return selectionnerCommand ??= new DelegateCommand(ExecuteSelection, CanExecuteSelection); }
    }

    /// <summary>
    /// Moves forward like EtapeSuivanteExecute but skips the name comparison, so this path never
    /// sets DoApplyProprietesPersistance.
    /// </summary>
    private void ExecuteSelection()
    {
        base.EtapeSuivante();
        EnsureConfigurationFichier();
    }

    private bool CanExecuteSelection()
    {
        // The pattern also yields false when regleSaisie is null, which disables the command.
        return regleSaisie is { IsRespected: true };
    }

    #endregion

    #region OkCommand

    private ICommand? enregistrerCommand;

    public ICommand EnregistrerCommand
    {
        get { return enregistrerCommand ??= new DelegateCommand(SaveProjet, CanSaveProjet); }
    }

    /// <summary>
    /// The configuration's OK command runs before the project save, and the construction view model
    /// refreshes its selected index after the save. The window then closes without undoing
    /// anything.
    /// </summary>
    private void SaveProjet()
    {
        ConfigurationFichierDiffusedCenterBEVM!.OkCommand.Execute(null);
        MessengerDC.EnregistrerProjet.Execute(null);
        SelectedDiffusion()!.ConstructionDiffusionVM.MettreAJourSelectedIndex();
        CloseAssistant();
    }

    private bool CanSaveProjet()
    {
        // True only once a configuration exists, that is after a forward step or a selection, and
        // both inner commands can execute. EnvoyerCommand reuses this same condition.
        return ConfigurationFichierDiffusedCenterBEVM != null
               && ConfigurationFichierDiffusedCenterBEVM.OkCommand.CanExecute(null)
               && MessengerDC.EnregistrerProjet.CanExecute(null);
    }

    #endregion

    #region EnvoyerCommand

    private ICommand? envoyerCommand;

    public ICommand EnvoyerCommand
    {
        get { return envoyerCommand ??= new DelegateCommand(SendExpedition, CanSaveProjet); }
    }

    private void SendExpedition()
    {
        // The diffusion's own rules are checked before anything is committed; when they fail, a
        // warning shows their description and the step stays unchanged.
        if (!SelectedDiffusion()!.ReglesDiffusion.IsRespected)
        {
            Prompt.ShowWarning(SelectedDiffusion()!.ReglesDiffusion.Description);
            return;
        }

        base.EtapeSuivante();
        ConfigurationFichierDiffusedCenterBEVM!.OkCommand.Execute(null);
        MessengerDC.EnregistrerProjet.Execute(null);

        // Saving happens on any step reached, but the expedition starts only when the new step is
        // UploadEtFin.
        if (EnumEtapeEnCours == EnumEtapeAssistantDiffusionCenter.UploadEtFin)
        {
            StartExpedition();
        }
    }

    #endregion

    #region FermerCommand

    private ICommand? fermerCommand;

    public ICommand FermerCommand
    {
        get { return fermerCommand ??= new DelegateCommand(CloseAssistant); }
    }

    private void CloseAssistant()
    {
        // Shared by SaveProjet and FermerCommand. Unlike AnnulerExecute, it does not call
        // UndoModificationDiffusion.
        WindowManager.CloseWindow(this, true, true);
    }

    #endregion

    #region Propriétés

    private static readonly string isChargementEnCoursPropertyName;

    #region IsChargementEnCours

    public bool IsChargementEnCours
    {
        get => isChargementEnCours;
        set
        {
            isChargementEnCours = value;
            OnPropertyChanged(isChargementEnCoursPropertyName);
        }
    }

    private bool isChargementEnCours;

    #endregion

    private static readonly string tempsEcoulePropertyName;

    #region TempsEcoule

    /// <summary>
    /// The stopwatch starts in StartExpedition and stops in CallBack_ExpeditionTermined.
    /// </summary>
    public ChronometreRUI TempsEcoule
    {
        get => chronometre;
        private set
        {
            chronometre = value;
            OnPropertyChanged(tempsEcoulePropertyName);
        }
    }

    private ChronometreRUI chronometre;

    #endregion

    private static readonly string etatProgressionPropertyName;

    #region EtatProgression

    public EnumEtatProgression EtatProgression
    {
        get => etatProgression;
        set
        {
            etatProgression = value;
            OnPropertyChanged(etatProgressionPropertyName);
            // EtatProgressionLibelle has no setter and is computed from etatProgression, so its
            // change is raised here together with the state.
            OnPropertyChanged(etatProgressionLibellePropertyName);
        }
    }

    private EnumEtatProgression etatProgression;

    #endregion

    private static readonly string progressionPropertyName;

    #region Progression

    /// <summary>
    /// Fed by the progression argument of CallBack_EtatExpedition and reset to 0 by
    /// ResetProgression.
    /// </summary>
    public int Progression
    {
        get => progression;
        set
        {
            progression = value;
            OnPropertyChanged(progressionPropertyName);
        }
    }

    private int progression;

    #endregion

    private static readonly string informationAutreExpeditionPropertyName;

    #region InformationAutreExpedition

    /// <summary>
    /// Shows a sending message before the server call. Callbacks that are neither errors nor
    /// Termine replace it with their erreur text, and it is cleared when the expedition ends.
    /// </summary>
    public string InformationAutreExpedition
    {
        get => informationAutreExpedition;
        private set
        {
            informationAutreExpedition = value;
            OnPropertyChanged(informationAutreExpeditionPropertyName);
        }
    }

    private string? informationAutreExpedition;

    #endregion

    private static readonly string etatProgressionLibellePropertyName;

    #region EtatProgressionLibelle

    public string EtatProgressionLibelle
    {
        get
        {
            return EtatETLHelper.GetLibelle(etatProgression);
        }
    }

    #endregion

    private static readonly string erreurDiffusionPropertyName;

    #region ErreurDiffusion

    /// <summary>
    /// Error states append lines to this text, Termine replaces it, and ResetProgression clears it
    /// before each run.
    /// </summary>
    public string ErreurDiffusion
    {
        get => erreurDiffusion;
        set
        {
            erreurDiffusion = value;
            OnPropertyChanged(erreurDiffusionPropertyName);
        }
    }

    private string erreurDiffusion;

    #endregion

    private static readonly string diffusionsCenterBEPropertyName;

    #region DiffusionsCenterBE

    /// <summary>
    /// Built and filled in Initialiser from the selected project's diffusions.
    /// CheckDiffusionModifiable searches it by identifier.
    /// </summary>
    public MyObservableDiffusionCollection? DiffusionsCenterBE
    {
        get => diffusionsCenter;
        set
        {
            diffusionsCenter = value;
            OnPropertyChanged(diffusionsCenterBEPropertyName);
        }
    }

    private MyObservableDiffusionCollection? diffusionsCenter;

    #endregion

    private static readonly string nomDiffusionPropertyName;

    #region NomDiffusion

    public string? NomDiffusion
    {
        get => nomDiffusion;
        set
        {
            // The field is written before the rules are checked, because both rules read
            // NomDiffusion through their lambdas. The name is also pushed into the selected
            // diffusion's NomEnCoursRenommage.
            nomDiffusion = value;
            if (SelectedDiffusion() is not null)
            {
                SelectedDiffusion()!.NomEnCoursRenommage = value!;
            }
            GetNomFichierRegle()!.Verifier();
            GetNomUniqueRegle()!.Verifier();
            OnPropertyChanged(nomDiffusionPropertyName);
        }
    }

    private string? nomDiffusion;

    #endregion

    /// <summary>
    /// Fills the email subject and body with the translated new-version texts and turns on file
    /// attachment, all through the undo/redo properties. Only the new-diffusion branch of
    /// Initialiser calls it, right after the diffusion is added.
    /// </summary>
    private void InitEmailNouvelleVersion()
    {
        ConstructionDiffusionVM constructionDiffusionVM = SelectedDiffusion()!.ConstructionDiffusionVM;

        constructionDiffusionVM.EmailInformation.ObjetUndoRedo = Traduction.rs_NouvelleVersionDeVotreDocument;
        constructionDiffusionVM.EmailInformation.CorpsUndoRedo = Traduction.rs_VeuillezTrouverLaNouvelleVersionDeVotreDocumentAccessibleDepuisLeLien;
        constructionDiffusionVM.IsJoindreFichiersDiffusedUndoRedo = true;
    }

    /// <summary>
    /// Passed by value when the file configuration is built, so changing it afterwards does not
    /// reach a configuration that already exists.
    /// </summary>
    public bool IsAssistantCenterBE
    {
        get => isAssistantCenter;
        set => isAssistantCenter = value;
    }

    private bool isAssistantCenter;

    #region DestinataireEmailErreur

    public string DestinataireEmailErreur
    {
        // Gives an empty string when no diffusion is selected or the selected one is not
        // automatic. Otherwise it reads through to the construction view model.
        get => SelectedDiffusion()?.IsDiffusionAuto() ?? false ? SelectedDiffusion()!.ConstructionDiffusionVM.DestinataireEmailErreur : string.Empty;
        set
        {
            // Ignores the value for non-automatic diffusions. The notification uses
            // ConstructionDiffusionVM's constant for the property name.
            if (!SelectedDiffusion()!.IsDiffusionAuto())
            {
                return;
            }

            SelectedDiffusion()!.ConstructionDiffusionVM.DestinataireEmailErreur = value;
            OnPropertyChanged(ConstructionDiffusionVM._DestinataireEmailErreurName);
        }
    }

    #endregion

    #endregion

    protected override void AnnulerExecute()
    {
        // Only the isExisting path asks the project to undo the diffusion change; the base cancel
        // runs in every case afterwards.
        if (isExisting)
        {
            if (SelectedProjet() == null)
            {
                Prompt.ShowWarning(string.Format(Traduction.rs_Diffusion0PasSupprimeCarServeurPasDisponible, NomDiffusion));
            }
            else
            {
                SelectedProjet().UndoModificationDiffusion(true);
            }
        }

        base.AnnulerExecute();
    }

    #region Méthodes publiques

    /// <summary>
    /// Initialisation.
    /// </summary>
    /// <param name="cheminFichier"></param>
    /// <param name="nomClasseur"></param>
    public void Initialiser(string? cheminFichier, string nomClasseur)
    {
        // The collection receives the shared selector and the account edition, and
        // PeuplerCollection fills it before any lookup below.
        DiffusionsCenterBE = new MyObservableDiffusionCollection(SelectedProjet().ObjetBinded.Diffusions,
                                                                 SelectedProjet().Source.PersistanceProjet!.InfoCompte.Edition,
                                                                 SelectedProjet(),
                                                                 diffusionSelector,
                                                                 true);
        DiffusionsCenterBE.PeuplerCollection();

        this.cheminFichier = cheminFichier;

        if (!isExisting)
        {
            // The selection handler is subscribed only in this branch, so in the other branch a
            // selection change does not rebuild the configuration.
            diffusionSelector!.SelectionChanged += OnDiffusionSelectionChanged;

            foreach (DiffusionVM diffusionVM in DiffusionHelper.Aplatir(DiffusionsCenterBE).OfType<DiffusionVM>())
            {
                if (diffusionVM.ObjetBinded is not DiffusionCenterBE diffusionCenterBE)
                {
                    continue;
                }

                // Loads the instruction list only for diffusions not yet loaded, so
                // ListeFichierDiffused is filled before the match below.
                if (!diffusionCenterBE.IsCharged)
                {
                    SelectedProjet().ChargerListeInstructionDiffusion(diffusionCenterBE);
                }

                // Matches when any file's Source equals nomClasseur under the invariant culture,
                // which is case-sensitive: "Budget.xlsx" matches "Budget.xlsx" but not
                // "budget.xlsx". The first match found wins.
                if (!isExisting && diffusionCenterBE.ListeFichierDiffused.Any(o => string.Equals(o.Source, nomClasseur, StringComparison.InvariantCulture)))
                {
                    diffusionSelector.SelectedItem = diffusionVM;
                    // This return skips the regleSaisie check and the CanExecute refresh at the
                    // end of the method.
                    return;
                }
            }

            regleSaisie!.Verifier();
        }
        else
        {
            // Collects the names from all levels of the project's tree. The generated default name
            // and the uniqueness rule both work against this same list.
            List<string> listeNomDiffusionExistante = [..DiffusionHelper.Aplatir(SelectedProjet().Diffusions).OfType<DiffusionVM>().Select(diffusion => diffusion.Nom)];
            SetNomUniqueRegle(new NomUniqueDansListe(() => NomDiffusion!, listeNomDiffusionExistante));
            Regles.Add(GetNomUniqueRegle()!);
            SetNomFichierRegle(new NomFichierValide(() => NomDiffusion!, false));
            Regles.Add(GetNomFichierRegle()!);
            // The rules already exist at this point, so the setter's Verifier calls run on the
            // generated name.
            NomDiffusion = NomHelper.NouveauNom(listeNomDiffusionExistante, Traduction.rs_Diffusion, false, false, 1);

            // Adds a new CenterBE diffusion, opened at once, and selects it, so every
            // SelectedDiffusion call that follows refers to it.
            diffusionSelector!.SelectedItem = SelectedProjet().AjouterDiffusionCenterBE(forceOuvrir: true);
            InitEmailNouvelleVersion();
			
            // The construction view model's rules and warnings are merged into the window's own
            // collections and checked, so the navigation commands reflect them from the start.
            Regles.AddRange(SelectedDiffusion()!.ConstructionDiffusionVM.Regles);
            Regles.Verifier();

            Avertissements.AddRange(SelectedDiffusion()!.ConstructionDiffusionVM.Avertissements);
            Avertissements.Verifier();
        }

        // Rule states may have changed above, so the commands' CanExecute values are refreshed.
        CommandHelper.MettreAJourCanExecute();
    }

    private void OnDiffusionSelectionChanged(object? sender, SelectionEventArgs e)
    {
        // Runs on every change, removals included. The rest of the handler only handles a
        // DiffusionVM that was just added to the selection.
        regleSaisie!.Verifier();
        if (!e.IsAjoutSelection)
        {
            return;
        }

        if (diffusionSelector!.SelectedItem is not DiffusionVM)
        {
            return;
        }

        // Finds the project-level view model whose bound object is the same instance as the
        // selected one. First throws InvalidOperationException if none matches.
        DiffusionVM diffusionVM = DiffusionHelper.Aplatir(SelectedProjet().Diffusions).OfType<DiffusionVM>().First(IsSameDiffusion);

        SelectedProjet().DiffusionsSelecteur.SelectedItem = diffusionVM;

        SelectedDiffusion()!.InitialiserConstructionDiffusion(diffusionVM.ConstructionDiffusionVM);
        // Drops the previous configuration so that the next forward step builds one for this
        // diffusion.
        ConfigurationFichierDiffusedCenterBEVM = null;
    }

    private void EnsureConfigurationFichier()
    {
        if (ConfigurationFichierDiffusedCenterBEVM == null)
        {
            // This local shadows the field and starts empty. It takes just the file name of the
            // first diffused file when that file was uploaded into the project: for example, a
            // Source of "C:\Docs\Plan.xlsx" gives "Plan.xlsx".
            string? cheminFichier = string.Empty;
            DiffusionCenterBEVM diffusionCenterBEVM = SelectedDiffusion()!.ConstructionDiffusionVM.DiffusionCenterBE;

            // The isExisting path starts from a fresh file object. The other path takes the first
            // listed file, where First throws on an empty list and the cast throws on another
            // type.
            FichierDiffusedCenterBE diffusedCenterBE = isExisting ? new FichierDiffusedCenterBE() : (FichierDiffusedCenterBE)diffusionCenterBEVM.ListeFichierDiffused.First().ObjetBinded;

            if (diffusionCenterBEVM.ListeFichierDiffused.Any() && diffusionCenterBEVM.ObjetBinded.ListeFichierDiffused is not null
                                                               && diffusionCenterBEVM.ObjetBinded.ListeFichierDiffused.First().IsUploadDansProjet())
            {
                cheminFichier = Path.GetFileName(diffusionCenterBEVM.ObjetBinded.ListeFichierDiffused.First().Source);
            }

            bool? isCheminAbsolu = null;

            // A stored path overrides the name found above. isCheminAbsolu is set only here and
            // otherwise stays null.
            if (this.cheminFichier is not null)
            {
                cheminFichier = this.cheminFichier;
                isCheminAbsolu = MyFile.Data.Helper.PathHelper.IsCheminAbsolu(this.cheminFichier);
            }

            DiffusedFileVM diffusedFileVM = new(SelectedDiffusion()!, diffusedCenterBE, SelectedSource().PersistanceProjet!, SelectedDiffusion()!.ConstructionDiffusionVM.ServiceExpeditionClient!);
            ConfigurationFichierDiffusedCenterBEVM = new ConfigurationFichierDiffusedCenterBEVM(diffusedFileVM, SelectedProjet().ObjetBinded.Projet!, EnumTypeDiffusion.CenterBE, isExisting, diffusionCenterBEVM, MessengerDC.UndoRedoManager!, this.SelectedSource(), IsAssistantCenterBE,
                                                                                               SelectedDiffusion()!.ConstructionDiffusionVM.GetHistoriqueVersionsCenter, cheminFichier,
                                                                                               isCheminAbsolu);
        }

        if (isExisting)
        {
            // Runs on every call, even when the configuration is reused, so the origin file data
            // follows the current public flag.
            ConfigurationFichierDiffusedCenterBEVM!.ConfigurationFichierOrigine.MettreAJourDonneesFichier(SelectedDiffusion()!.ConstructionDiffusionVM.IsDiffusionPublicUndoRedo);
        }

        // The configuration rules are added on every call. EtapePrecedenteExecute removes them,
        // which keeps them from being counted twice.
        Regles.AddRange(ConfigurationFichierDiffusedCenterBEVM!.Regles);
        Regles.Verifier();
    }

    #endregion

    #region Méthodes privées

    private void ResetProgression()
    {
        // Clears the counters, state and error text before each run, so nothing carries over from
        // an earlier send.
        Progression = 0;
        EtatProgression = EnumEtatProgression.EnAttente;
        ErreurDiffusion = string.Empty;
    }

    private void StartExpedition()
    {
        try
        {
            // The finally block restores the cursor on every path, including the early return
            // after a failed initialisation.
            WindowHelper.SetCursorWait();

            if (expeditionService == null)
            {
                // The token carries the source name, the displayed user name and the product.
                // Callbacks compare its NomProjet with the selected project's name.
                Jeton jeton = new(SelectedSource().Nom, GestionUtilisateursHelper.GetNomAffiched(SelectedSource().UtilisateurLogged!), EditeurRUI.Produit);
                expeditionService = new ServiceExpeditionClient(this, SelectedSource().Configuration!, jeton, true);
            }

            ResetProgression();
            EtatProgression = EnumEtatProgression.EnCours;

            TempsEcoule.Start();

            InformationAutreExpedition = Traduction.rs_EnvoiDesInformationsAuServeur;

            // Initialisation sends the project's SMTP server, connection id, Center path, user id
            // and CSV BOM flag, and returns the expedition id on success.
            RetourAvecErreur<int> retour = expeditionService.InitialiserExpedition(EnumParallelisation.Sequentiel, SelectedProjet().ObjetBinded.Projet!.ServeurSMTP,
                                                                                   SelectedProjet().ObjetBinded.Projet!.IdentifiantConnexion,
                                                                                   SelectedProjet().ObjetBinded.CheminCenter,
                                                                                   SelectedSource().UtilisateurLogged!.Identifiant, string.Empty, Traduction.rs_ExpeditionSurOrdre,
                                                                                   SelectedSource().PersistanceProjet!.Projet.IsCSVBOM);
            if (!retour.IsOperationReussie)
            {
                Prompt.ShowRetourAvecErreur(retour, string.Empty);
                return;
            }

            // Stored before the launch, because callbacks for this expedition are filtered on it.
            idExpedition = retour.Retour;

            DiffusionLocal diffusionLocal = SelectedDiffusion()!.ObjetBinded;

            // The diffusion's parents become the destination directories passed to
            // AjouterDiffusion.
            List<string> listeDirectoriesDestination = [..diffusionLocal.GetParents()];

            _ = expeditionService.AjouterDiffusion(diffusionLocal.Nom, diffusionLocal, listeDirectoriesDestination, false);

            // The listener is subscribed before Lancer is called.
            expeditionService.AbonnerEcouteur();

            expeditionService.Lancer(idExpedition);
        }
        catch (Exception ex)
        {
            // On any exception the state becomes Inconnu, the error is logged and shown, and the
            // client is dropped, so the next attempt creates a new one.
            EtatProgression = EnumEtatProgression.Inconnu;
            Journal.EcrireException(ex);
            Prompt.ShowException(ex);
            expeditionService = null;
        }
        finally
        {
            WindowHelper.SetCursorNull();
        }
    }

    private IRetourAvecErreur CheckDiffusionModifiable()
    {
        // Fails with a message when the selection is empty or not a CenterBE diffusion.
        if (diffusionSelector!.SelectedItem?.ObjetBinded is not DiffusionCenterBE diffusionCenterBE)
        {
            return new RetourAvecErreur(false, Traduction.rs_VeuillezSelectionnerDiffusionAModifier);
        }

        DiffusionVM diffusionVM = DiffusionHelper.Aplatir(DiffusionsCenterBE!).OfType<DiffusionVM>().GetByIdentifiant(diffusionCenterBE.Identifiant)!;

        // Succeeds when the diffusion is not locked. The lock tooltip is carried as the message
        // either way.
        return new RetourAvecErreur(!diffusionVM.IsVerrouilled, diffusionVM.Collaboratif!.ToolTipCadenat);
    }

    #region IServiceExpeditionCallBack Membre

    /// <summary>
    /// Etat de l'expedition
    /// </summary>
    /// <param name="idExpedition"></param>
    /// <param name="idDiffusion"></param>
    /// <param name="etat"></param>
    /// <param name="nbDiffusionTotal"></param>
    /// <param name="nbDiffusionFini"></param>
    /// <param name="nbDiffusionEnCours"></param>
    /// <param name="destinataires"></param>
    /// <param name="erreur"></param>
    /// <param name="progression"></param>
    /// <param name="idProgrammation"></param>
    /// <param name="jeton"></param>
    public void CallBack_EtatExpedition(int idExpedition, string idDiffusion, EnumEtatProgression etat, int nbDiffusionTotal, int nbDiffusionFini, int nbDiffusionEnCours, string? destinataires,
                                        string? erreur, int? progression, string? idProgrammation, Jeton? jeton)
    {
        // Ignores events for another project, compared case-insensitively, or for another
        // expedition id. Several windows can therefore share the callback interface.
        if (!SelectedProjet().ObjetBinded.Projet!.Nom.Equals(jeton!.NomProjet, StringComparison.OrdinalIgnoreCase) || this.idExpedition != idExpedition)
        {
            return;
        }

        // Inconnu never overwrites the displayed state, so the last known state stays visible.
        if (etat != EnumEtatProgression.Inconnu)
        {
            EtatProgression = etat;
        }

        // Error states append lines to the text. For example, recipients "a; b" followed by erreur
        // "timeout" add "a; b" and "timeout" as two separate lines.
        if (etat.IsIn(EnumEtatProgression.Erreur, EnumEtatProgression.TermineAvecErreur))
        {
            if (!string.IsNullOrEmpty(destinataires))
            {
                // <summary>Affichage des destinataires de l'expedition avec erreurs provenant du thread utilisateur : pas de threadsafe</summary> 
                ErreurDiffusion += destinataires + Environment.NewLine;
            }


            if (!string.IsNullOrEmpty(erreur))
            {
                // <summary>Affichage des erreurs provenant du thread utilisateur : pas de threadsafe</summary> 
                ErreurDiffusion += erreur + Environment.NewLine;
            }
        }
        else if (etat == EnumEtatProgression.Termine) //pour l'état termine dans le cas ou il y a eu un problème durant upload d'un fichier
        {
            // Termine replaces any earlier text rather than appending to it: recipients come first
            // and the error after, or the error alone when there are no recipients.
            if (!string.IsNullOrEmpty(destinataires))
            {
                // <summary>Affichage des destinataires de l'expedition avec erreurs provenant du thread utilisateur : pas de threadsafe</summary> 
                ErreurDiffusion = destinataires + Environment.NewLine;

                if (!string.IsNullOrEmpty(erreur))
                {
                    // <summary>Affichage des erreurs provenant du thread utilisateur : pas de threadsafe</summary> 
                    ErreurDiffusion += erreur;
                }
            }
            else if (!string.IsNullOrEmpty(erreur))
            {
                // <summary>Affichage des erreurs provenant du thread utilisateur : pas de threadsafe</summary> 
                ErreurDiffusion = erreur;
            }

            // Passes the event on, which sets the state again under the same project and id
            // checks.
            CallBack_DiffusionTermined(idExpedition, idDiffusion, etat, idProgrammation, jeton);
        }
        else
        {
            // <summary>Affichage de la description de l'expedition provenant du thread utilisateur : pas de threadsafe</summary> 
            InformationAutreExpedition = erreur;

            // Any other state shows the erreur text as plain information, and the progress bar
            // moves only when a value is given.
            if (progression != null)
            {
                // <summary>Affichage de la barre de progression provenant du thread utilisateur : pas de threadsafe</summary> 
                Progression = progression.Value;
            }
        }
    }

    /// <summary>
    /// Lancement de l'expedition
    /// </summary>
    /// <param name="idExpedition"></param>
    /// <param name="idProgrammation"></param>
    /// <param name="jeton"></param>
    /// <param name="lancement"></param>
    /// <param name="nomExpedition"></param>
    public void CallBack_LancerExpedition(int idExpedition, string idProgrammation, Jeton jeton, DateTime lancement, string nomExpedition)
    {
        // Only the project name is checked here, not the expedition id.
        if (SelectedProjet().ObjetBinded.Projet!.Nom.Equals(jeton.NomProjet, StringComparison.OrdinalIgnoreCase))
        {
            EtatProgression = EnumEtatProgression.EnCours;
        }
    }

    /// <summary>
    /// Expedition terminée
    /// </summary>
    /// <param name="idExpedition"></param>
    /// <param name="idProgrammation"></param>
    /// <param name="jeton"></param>
    public void CallBack_ExpeditionTermined(int idExpedition, string idProgrammation, Jeton jeton)
    {
        try
        {
            // A failed check only skips stopping the timer, clearing the text and unsubscribing.
            // The finally block below still runs.
            if (!SelectedProjet().ObjetBinded.Projet!.Nom.Equals(jeton.NomProjet, StringComparison.OrdinalIgnoreCase) || this.idExpedition != idExpedition)
            {
                return;
            }

            TempsEcoule.Stop();
            InformationAutreExpedition = string.Empty;
            expeditionService?.Desabonner();
        }
        finally
        {
            // Cleanup depends on the id alone, so a matching id disposes the client even when the
            // project name differed or an exception was thrown. The id goes back to -1 so late
            // callbacks are ignored.
            if (this.idExpedition == idExpedition)
            {
                expeditionService?.Dispose();
                expeditionService = null;
                this.idExpedition = -1;
            }
        }
    }

    /// <summary>
    /// Lancement d'une diffusion
    /// </summary>
    /// <param name="idExpedition"></param>
    /// <param name="idDiffusion"></param>
    /// <param name="lancement"></param>
    /// <param name="idProgrammation"></param>
    /// <param name="jeton"></param>
    /// <param name="nomDiffusion"></param>
    public void CallBack_LancerDiffusion(int idExpedition, string idDiffusion, DateTime lancement, string idProgrammation, Jeton jeton, string nomDiffusion)
    {
    }

    /// <summary>
    /// Diffusion terminée
    /// </summary>
    /// <param name="idExpedition"></param>
    /// <param name="idDiffusion"></param>
    /// <param name="etat"></param>
    /// <param name="idProgrammation"></param>
    /// <param name="jeton"></param>
    public void CallBack_DiffusionTermined(int idExpedition, string idDiffusion, EnumEtatProgression etat, string? idProgrammation, Jeton jeton)
    {
        // Applies the final state only for this project and this expedition id.
        if (SelectedProjet().ObjetBinded.Projet!.Nom.Equals(jeton.NomProjet, StringComparison.OrdinalIgnoreCase) && this.idExpedition == idExpedition)
        {
            EtatProgression = etat;
        }
    }

    #endregion

    #endregion

    private bool IsSameDiffusion(DiffusionVM diffusionVM)
    {
        // Compares bound objects by reference. Two view models that wrap the same model instance
        // match, while separate but equal models do not.
        return ReferenceEquals(diffusionVM.ObjetBinded, SelectedDiffusion()!.ObjetBinded);
    }
}
