/*
 * Abstract view model for configuring one file sent by a diffusion: where it goes, how an existing
 * file at the target is handled, and which old file is moved aside. The constructor sets the
 * explorer flags from the diffusion type, builds the path and variable rules, and creates a
 * ConfigurationFichierOrigineVM whose rules join this model's own. Each text property is paired
 * with a MyPath: setting the path re-derives the text, and setting the text parses it back into
 * the path and re-checks the rules. Derived classes supply file selection and may override the
 * attachment name and version hooks, which the origin model calls back.
 */
using System;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Windows.Input;
using MyCore.FW.Helper;
using MyException.FW.Classe;
using GalroVik.FW.Helper;
using GalroVik.RUI.VueModele;
using MyKernel.BI.BI.Classe;
using MyKernel.BI.BI.MyEnum;
using MyKernel.RUI.UndoRedo;
using MyKernel.RUI.VueModele;
using MyKernel.RUI.VueModele.MyEnum;
using MyKernel.RUI.VueModele.Regle;
using MyMessenger.BI.BI.MyEnum;
using MyMessenger.BI.Service;
using MyMessenger.RUI.VueModele.Regles;
using MyTranslation.FW;

namespace MyMessenger.RUI.VueModele;

public abstract class ConfigurationFichierDiffusedBaseVM : ProprieteVueModeleDCBase
{
    #region Déclarations

    /// <summary>
    /// Parent local-network diffusion model; supplies the shared file list, the diffusion model and
    /// the unique folder name, and is passed to the undo/redo actions.
    /// </summary>
    private readonly DiffusionReseauLocalVM _AdjRl;

    protected readonly SourceProjetClient _Source;
    protected readonly ConfigurationServeur _Configuration;
    protected readonly Projet _Projet;

    /// <summary>
    /// Both explorer flags are fixed in the constructor from the diffusion type and never change
    /// afterwards.
    /// </summary>
    private readonly bool _IsAfficherExplorateurServeur;
    private readonly bool _IsAfficherExplorateurClient;
    private readonly RegleLambda _RegleChoixDossierServeur;

    private readonly EnumTypeDiffusion _TypeDiffusion;
    private readonly FichierDiffusedVM _FichierDiffused;
    private readonly ConfigurationFichierOrigineVM _ConfigurationFichierOrigine;

    private string _DestinationAAfficher;
    private static readonly string _NomDestinationAAfficher = ReflexionHelper<ConfigurationFichierDiffusedBaseVM>.GetNomMembreAvecAjout(p => p.DestinationAAfficher);
    private MyPath _PathDestination;
    private static readonly string _NomPathDestination = ReflexionHelper<ConfigurationFichierDiffusedBaseVM>.GetNomMembreAvecAjout(p => p.Destination);
    private NommableValeurTraduisibleVM<EnumFichierExistant> _SelectedGestionFichierExistant;
    private static readonly string _NomSelectedGestionFichierExistant = ReflexionHelper<ConfigurationFichierDiffusedBaseVM>.GetNomMembreAvecAjout(p => p.SelectedGestionFichierExistant);
    private static readonly string _NomIsDeplacerFichierExistant = ReflexionHelper<ConfigurationFichierDiffusedBaseVM>.GetNomMembreAvecAjout(p => p.IsDeplacerFichierExistant);
    private string _AncienFichierAAfficher;
    private static readonly string _NomAncienFichierAAfficher = ReflexionHelper<ConfigurationFichierDiffusedBaseVM>.GetNomMembreAvecAjout(p => p.AncienFichierAAfficher);
    private MyPath _AncienFichier;
    private static readonly string _NomAncienFichier = ReflexionHelper<ConfigurationFichierDiffusedBaseVM>.GetNomMembreAvecAjout(p => p.AncienFichier);
    private readonly ObservableCollection<NommableValeurTraduisibleVM<EnumFichierExistant>> _ListeGestionFichier;
    private bool _IsUploadEnCours;
    private static readonly string _NomIsUploadEnCours = ReflexionHelper<ConfigurationFichierDiffusedBaseVM>.GetNomMembreAvecAjout(p => p.IsUploadEnCours);

    private readonly ReglePathValide _RegleDestination;
    private readonly ReglePathValide _RegleAncien;
    private readonly RegleLambda _RegleDestinataire;

    private ICommand? _SelectionneFichierCommand;

    #endregion

    #region Initialisation

    /// <summary>
    /// The optional pNomDefaut, pIsUpload and pIsPublie let a caller preset the source name, the
    /// upload choice and the publish mode of the destination rule.
    /// </summary>
    internal ConfigurationFichierDiffusedBaseVM(FichierDiffusedVM pFichierDiffused, Projet pProjet, EnumTypeDiffusion pType, bool pIsAvecValidation, DiffusionReseauLocalVM pAdjRl, UndoRedoManager pManager, SourceProjetClient pSource, bool pIsPublie = false, string pNomDefaut = "", bool? pIsUpload = null) : base(pIsAvecValidation, pManager, false)
    {
        // The default name replaces the source when the current file name already equals it, or
        // whenever validation is off. A null source gives a null file name, so with validation on
        // it is handled by the next check instead.
        if (string.IsNullOrEmpty(pNomDefaut) == false)
            if (Path.GetFileName(pFichierDiffused.Source) == pNomDefaut || pIsAvecValidation == false)
                pFichierDiffused.Source = pNomDefaut;

        if (string.IsNullOrEmpty(pNomDefaut) == false && pFichierDiffused.Source == null && pIsAvecValidation)
            pFichierDiffused.Source = pNomDefaut;

        _FichierDiffused = pFichierDiffused;
        _TypeDiffusion = pType;
        _AdjRl = pAdjRl;

        _Projet = pProjet;
        _Source = pSource;
        _Configuration = pSource.Configuration;

        // Set this early so the old-file path exists before the rules are built. The display
        // setter tolerates the still-null RegleAncien, and the value is set again at the end.
        AncienFichier = pFichierDiffused.ObjetBinded.PathAncienFichier;
        // Center shows no explorer. ReseauLocal shows the client explorer for a localhost
        // configuration, or else the server explorer only when the project has a server
        // destination folder. Every other type shows only the server explorer.
        if (ObtenirTypeDiffusion() == EnumTypeDiffusion.Center)
        {
            _IsAfficherExplorateurClient = false;
            _IsAfficherExplorateurServeur = false;
        }
        else if (ObtenirTypeDiffusion() == EnumTypeDiffusion.ReseauLocal)
        {
            _IsAfficherExplorateurClient = _Configuration.IsConfigurationLocalhost();
            _IsAfficherExplorateurServeur = _IsAfficherExplorateurClient == false && !string.IsNullOrEmpty(pProjet.DossierDestinationServeur);
        }
        else
        {
            _IsAfficherExplorateurClient = false;
            _IsAfficherExplorateurServeur = true;
        }

        // Warning rule: always respected unless "move existing file" is selected, in which case
        // the destination path must contain the User variable label.
        _RegleChoixDossierServeur = new RegleLambda(() =>
                                                    {
                                                        if (SelectedGestionFichierExistant.Valeur != EnumFichierExistant.Deplacer)
                                                            return new RetourAvecErreur(true, Traduction.rs_DestinationVariableUserNecessaire);
                                                        return new RetourAvecErreur(Destination.GetPath(false).Contains(EnumVariablesHelper.GetLibelle(EnumVariables.User), StringComparison.Ordinal), Traduction.rs_DestinationVariableUserNecessaire);
                                                    },
                                                    EnumRegleIcone.Warning);
        RegleChoixDossierServeur.Verifier();

        // The destination rule reads the display text lazily and uses the server/client explorer
        // flags; pIsPublie is passed in both trailing slots.
        _RegleDestination = new ReglePathValide(pSource.PersistanceProjet.GetPersistance(),
                                                pSource.PersistanceProjet.Projet.IdentifiantConnexion,
                                                () => DestinationAAfficher,
                                                () => IsAfficherExplorateurServeur,
                                                () => IsAfficherExplorateurClient,
                                                Traduction.rs_LeCheminFichierDestDoitPasEtreVide,
                                                pIsPublie,
                                                pIsPublie);
        Regles.Add(RegleDestination);

        // The old-file rule follows the same pattern but reads IsDeplacerFichierExistant in place
        // of the server flag, so it follows the selected handling mode.
        _RegleAncien = new ReglePathValide(pSource.PersistanceProjet.GetPersistance(),
                                           pSource.PersistanceProjet.Projet.IdentifiantConnexion,
                                           () => AncienFichierAAfficher,
                                           () => IsDeplacerFichierExistant,
                                           () => IsAfficherExplorateurClient,
                                           Traduction.rs_LeCheminAncienFichierDoitPasEtreVide,
                                           false,
                                           false);
        Regles.Add(RegleAncien);

        _RegleDestinataire = new RegleLambda(RegleDestinataireCall, EnumRegleIcone.Information);
        Regles.Add(RegleDestinataire);

        // The shipping service is looked up only when the diffusion uses Center; otherwise the
        // origin model receives null.
        ServiceExpeditionClient? lServiceExpedition = null;
        if (pAdjRl.GetDiffusionVM().IsUsingCenter())
            lServiceExpedition = pAdjRl.GetDiffusionVM().ObtenirUploadCenter().ServiceExpeditionClient;

        // The origin model receives the other files of the diffusion, to check name uniqueness,
        // and the two virtual hooks as callbacks.
        _ConfigurationFichierOrigine = new ConfigurationFichierOrigineVM(ObtenirTypeDiffusion(),
                                                                         pFichierDiffused.ObjetBinded,
                                                                         pAdjRl.ObjetBinded.GetNomDossierDiffusionUnique(),
                                                                         pAdjRl.ListeFichierDiffused.Select(p => p.ObjetBinded),
                                                                         pSource.PersistanceProjet,
                                                                         pAdjRl.GetDiffusionVM(),
                                                                         lServiceExpedition,
                                                                         ValiderNomFichierJoint,
                                                                         IncrementerNumeroVersion);

        // The origin model's rules are added here so that validating this model also validates the
        // source file.
        Regles.Add(ConfigurationFichierOrigine.RegleFichierExiste);
        Regles.Add(ConfigurationFichierOrigine.RegleFichierDiffusedUniqueSurServeur);
        Regles.Add(ConfigurationFichierOrigine.RegleFichierEdionProduit);

        // The graphic-type rule is only a warning, so it does not block validation.
        Avertissements.Add(GetFichierDiffused().RegleFichierGraphique);

        // Without pIsUpload, the origin model keeps its own upload setting.
        if (pIsUpload.HasValue)
            ConfigurationFichierOrigine.IsUploadServeur = pIsUpload.Value;

        // Changing the file data choice re-checks the recipient rule and may append the
        // element-name variable.
        ConfigurationFichierOrigine.SelectedDonneeFichierChanged += IsDoitValiderDestinataire;

        // Gestion fichier a deplacer

        _ListeGestionFichier = new ObservableCollection<NommableValeurTraduisibleVM<EnumFichierExistant>>();
        // One entry per EnumFichierExistant value, labelled by its translated name.
        foreach (var lEnum in EnumHelper.GetValeurs<EnumFichierExistant>())
            ListeGestionFichier.Add(new NommableValeurTraduisibleVM<EnumFichierExistant>(lEnum, Enum => Enum.GetLibelle()));

        // Chargement précédente configuration
        Destination = pFichierDiffused.ObjetBinded.Destination;
        // Set through the field, so neither RegleAncien nor change notification runs for this
        // default. First cannot fail because the list holds every enum value.
        _SelectedGestionFichierExistant = ListeGestionFichier.First(p => p.Valeur == EnumFichierExistant.Ecraser);
        AncienFichier = pFichierDiffused.ObjetBinded.PathAncienFichier;

    }

    #endregion

    #region Gestion des paramètres

    /// <summary>
    /// True when the server explorer is offered; only this class assigns it, and derived classes
    /// may read it.
    /// </summary>
    protected bool IsAfficherExplorateurServeur => _IsAfficherExplorateurServeur;

    protected bool IsAfficherExplorateurClient => _IsAfficherExplorateurClient;

    public bool IsAfficherExplorateur => IsAfficherExplorateurServeur || IsAfficherExplorateurClient;

    /// <summary>
    /// Read live from the diffusion model on each access.
    /// </summary>
    public bool IsHerited => _AdjRl.GetDiffusionVM().IsHerited;

    public RegleLambda RegleChoixDossierServeur => _RegleChoixDossierServeur;

    public RegleFichierContientTypeGrapheIndiffusable RegleFichierGraphique => GetFichierDiffused().RegleFichierGraphique;

    private EnumTypeDiffusion ObtenirTypeDiffusion() => _TypeDiffusion;

    /// <summary>
    /// Always respected unless the file data is Destinataire. Then CenterBE needs the element-name
    /// variable in the attachment name, and every other type needs it in a non-empty destination
    /// path.
    /// </summary>
    private RetourAvecErreur RegleDestinataireCall()
    {
        if (ConfigurationFichierOrigine.SelectedDonneeFichier.Valeur != EnumDonneeFichier.Destinataire)
            return new RetourAvecErreur(true, Traduction.rs_DestinationVariableUserNecessaire);

        bool lCondition;
        if (ObtenirTypeDiffusion() == EnumTypeDiffusion.CenterBE)
            lCondition = ConfigurationFichierOrigine.NomFichierJoint.Contains(EnumVariablesHelper.GetLibelle(EnumVariables.ElementName), StringComparison.Ordinal);
        else
            lCondition = Destination.IsVide() == false && Destination.GetPath(false).Contains(EnumVariablesHelper.GetLibelle(EnumVariables.ElementName), StringComparison.Ordinal);

        return new RetourAvecErreur(lCondition, Traduction.rs_DestinationVariableUserNecessaire);
    }

    /// <summary>
    /// When the recipient rule fails, the element-name variable label is added to satisfy it. It is
    /// appended after a space to the existing text, or used alone when the text is empty. For
    /// example, a CenterBE attachment named "Rapport" becomes "Rapport" plus a space plus the
    /// label.
    /// </summary>
    private void IsDoitValiderDestinataire(object? sender, EventArgs e)
    {
        RegleDestinataire.Verifier();
        if (RegleDestinataire.IsRespected == false)
        {
            if (ObtenirTypeDiffusion() == EnumTypeDiffusion.CenterBE)
            {
                if (string.IsNullOrEmpty(_ConfigurationFichierOrigine.NomFichierJoint))
                    _ConfigurationFichierOrigine.NomFichierJoint = EnumVariablesHelper.GetLibelle(EnumVariables.ElementName);
                else
                    _ConfigurationFichierOrigine.NomFichierJoint = _ConfigurationFichierOrigine.NomFichierJoint + " " + EnumVariablesHelper.GetLibelle(EnumVariables.ElementName);
            }
            else
            {
                // Assigning DestinationAAfficher reparses Destination and re-checks both
                // destination rules.
                if (string.IsNullOrEmpty(DestinationAAfficher))
                    DestinationAAfficher = EnumVariablesHelper.GetLibelle(EnumVariables.ElementName);
                else
                    DestinationAAfficher = DestinationAAfficher + " " + EnumVariablesHelper.GetLibelle(EnumVariables.ElementName);
            }
        }
    }

    /// <summary>
    /// Hook called back by ConfigurationFichierOrigineVM; empty by default.
    /// </summary>
    protected virtual void ValiderNomFichierJoint() { }

    /// <summary>
    /// Hook called back by ConfigurationFichierOrigineVM with a force flag; empty by default.
    /// </summary>
    protected virtual void IncrementerNumeroVersion(bool isForcerIncrementation) { }

    #endregion

    #region Gestion des méthodes

    /// <summary>
    /// Joins the folder and file with no separator, so the folder must already end with one. An
    /// empty file name makes the destination use the FileName variable label, but the old file gets
    /// no such substitution.
    /// </summary>
    protected void AffecterChemin(bool isDestination, string dossier, string fichier)
    {
        if (isDestination)
        {
            if (string.IsNullOrEmpty(fichier))
            {
                var lLibelleNomFichier = EnumVariablesHelper.GetLibelle(EnumVariables.FileName);
                DestinationAAfficher = dossier + lLibelleNomFichier;
            }
            else
                DestinationAAfficher = dossier + fichier;
        }
        else
            AncienFichierAAfficher = dossier + fichier;
    }

    internal FichierDiffusedVM GetFichierDiffused() => _FichierDiffused;

    #endregion

    #region Gestion des propriétés

    /// <summary>
    /// Throws for any diffusion type without a translated title.
    /// </summary>
    public string Titre => ObtenirTypeDiffusion() switch
    {
        EnumTypeDiffusion.ReseauLocal => Traduction.rs_FichierEnvoyerSurReseauLocal,
        EnumTypeDiffusion.ServeurFTP => Traduction.rs_FichierEnvoyerSurFTP,
        EnumTypeDiffusion.Cloud => Traduction.rs_FichierEnvoyerSurOneDrive,
        EnumTypeDiffusion.Center => Traduction.rs_FichierEnvoyerSurCenter,
        EnumTypeDiffusion.CenterBE => Traduction.rs_FichierEnvoyerSurCenterBE,
        _ => throw new ArgumentOutOfRangeException()
    };

    public ConfigurationFichierOrigineVM ConfigurationFichierOrigine => _ConfigurationFichierOrigine;

    /// <summary>
    /// Text shown and edited for the destination; Destination is the parsed form of this text.
    /// </summary>
    public string DestinationAAfficher
    {
        get => _DestinationAAfficher;
        set
        {
            _DestinationAAfficher = value;
            // For Cloud, a leading "!" is kept in the shown text but removed before parsing. For
            // other types it is parsed as part of the path.
            if (DestinationAAfficher.StartsWith("!", StringComparison.CurrentCultureIgnoreCase) && ObtenirTypeDiffusion() == EnumTypeDiffusion.Cloud)
                Destination.StringToPath(_DestinationAAfficher.Remove(0, 1));
            else
                Destination.StringToPath(_DestinationAAfficher);
            // Null-conditional so that the setter can run before the rules are assigned.
            RegleDestination?.Verifier();
            RegleDestinataire?.Verifier();
            OnPropertyChanged(_NomDestinationAAfficher);
        }
    }

    /// <summary>
    /// Assigning a new path object re-derives the display text, which is then parsed back into that
    /// same object through the text setter.
    /// </summary>
    public MyPath Destination
    {
        get => _PathDestination;
        private set
        {
            _PathDestination = value;
            DestinationAAfficher = _PathDestination.GetPath(false);
            OnPropertyChanged(_NomPathDestination);
        }
    }

    /// <summary>
    /// The old-file rule depends on this choice, so it is re-checked, and the derived
    /// IsDeplacerFichierExistant is notified too.
    /// </summary>
    public NommableValeurTraduisibleVM<EnumFichierExistant> SelectedGestionFichierExistant
    {
        get => _SelectedGestionFichierExistant;
        set
        {
            _SelectedGestionFichierExistant = value;
            RegleAncien.Verifier();
            OnPropertyChanged(_NomSelectedGestionFichierExistant);
            OnPropertyChanged(_NomIsDeplacerFichierExistant);
        }
    }

    public bool IsDeplacerFichierExistant => SelectedGestionFichierExistant.Valeur == EnumFichierExistant.Deplacer;

    /// <summary>
    /// Text form of AncienFichier; each edit reparses the path and re-checks the old-file rule.
    /// </summary>
    public string AncienFichierAAfficher
    {
        get => _AncienFichierAAfficher;
        set
        {
            _AncienFichierAAfficher = value;
            AncienFichier.StringToPath(_AncienFichierAAfficher);
            // Null-conditional because the constructor sets AncienFichier before RegleAncien
            // exists.
            RegleAncien?.Verifier();
            OnPropertyChanged(_NomAncienFichierAAfficher);
        }
    }

    /// <summary>
    /// Same pattern as Destination: the new path object is written back as text, which then
    /// reparses into it.
    /// </summary>
    public MyPath AncienFichier
    {
        get => _AncienFichier;
        private set
        {
            _AncienFichier = value;
            AncienFichierAAfficher = _AncienFichier.GetPath(false);
            OnPropertyChanged(_NomAncienFichier);
        }
    }

    public ObservableCollection<NommableValeurTraduisibleVM<EnumFichierExistant>> ListeGestionFichier => _ListeGestionFichier;

    /// <summary>
    /// Set only around Appliquer when an upload is forced, and notified for the view.
    /// </summary>
    public bool IsUploadEnCours
    {
        get => _IsUploadEnCours;
        set
        {
            _IsUploadEnCours = value;
            OnPropertyChanged(_NomIsUploadEnCours);
        }
    }

    public ReglePathValide RegleDestination => _RegleDestination;

    public ReglePathValide RegleAncien => _RegleAncien;

    public RegleLambda RegleDestinataire => _RegleDestinataire;

    /// <summary>
    /// Created once on first use. Its bool argument tells the derived implementation whether the
    /// destination (true) or the old file (false) is being chosen.
    /// </summary>
    public ICommand SelectionneFichierCommand => _SelectionneFichierCommand ??= new DelegateCommand<bool>(SelectionneFichierExecute);

    protected abstract void SelectionneFichierExecute(bool isDestination);

    #endregion

    #region Gestion de la validation

    /// <summary>
    /// Marks an upload as running for the duration of the base apply when the origin model forces
    /// one. IsForcerUpload is read again afterwards to decide whether to clear the flag.
    /// </summary>
    protected override void Appliquer()
    {
        if (ConfigurationFichierOrigine.IsForcerUpload)
            IsUploadEnCours = true;
        base.Appliquer();
        if (ConfigurationFichierOrigine.IsForcerUpload)
            IsUploadEnCours = false;
    }

    #endregion

    #region Gestion de l'UndoRedo

    /// <summary>
    /// Creation is one undo step: adding the file to the shared list, with the modification of its
    /// settings as a sub-action.
    /// </summary>
    public override UndoRedoBase CreerUndoRedoPourCreation()
    {
        var lUndoRedo = new AjouterFichierDiffusedUndoRedo(GetFichierDiffused(), _AdjRl.ListeFichierDiffused, _AdjRl);
        lUndoRedo.AddSousAction(CreerUndoRedoPourModification());
        return lUndoRedo;
    }

    /// <summary>
    /// Modification action that keeps this model, the server configuration, the parent diffusion
    /// and the source name.
    /// </summary>
    public override UndoRedoBase CreerUndoRedoPourModification() => new ModifyFichierDiffusedAction(this, _Configuration, _AdjRl, _Source.Nom);

    #endregion
}
