/*
 * View model over one DiffusionLocal, taken from the DiffusionVM it wraps, exposing its sending
 * type, sender, recipients, language, schedules, conditions and email options to WPF bindings and
 * commands. The constructor builds exactly one type-specific sub-view-model from TypeDiffusion,
 * then the email, condition, recipient, language, frequency and programmation pieces, and finally
 * the validation rules. User edits go through the *UndoRedo properties and commands, which wrap
 * the private or plain setters in actions handed to the shared UndoRedoManager; those setters
 * write to ObjetBinded, raise change notifications and re-verify rules. The summary text in Resume
 * and the rule lists are refreshed by MettreAJourResume and RafraichirRegles whenever recipients,
 * files or frequencies change.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Linq.Expressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using App.Search;
using MyCore.FW.Helper;
using MyException.FW.Classe;
using MyException.FW.Interface;
using GalroVik.FW.Classe;
using GalroVik.FW.MyEnum;
using GalroVik.RUI.Helper;
using GalroVik.RUI.Vue;
using GalroVik.RUI.VueModele;
using GalroVik.RUI.VueModele.Interface;
using MyKernel.BI.BI.Classe;
using MyKernel.BI.BI.Helper;
using MyKernel.BI.BI.Interface;
using MyKernel.BI.BI.MyEnum;
using MyKernel.BI.Classe;
using MyKernel.BI.Securite.Classe;
using MyKernel.RUI.Commun;
using MyKernel.RUI.UndoRedo;
using MyKernel.RUI.Vue.Fenetres;
using MyKernel.RUI.VueModele;
using MyKernel.RUI.VueModele.MyEnum;
using MyKernel.RUI.VueModele.Stylet;
using MyMessenger.BI.BI.Classe;
using MyMessenger.BI.BI.MyEnum;
using MyMessenger.BI.Persistance.Classe;
using MyMessenger.BI.Service;
using MyMessenger.RUI.Helper;
using MyMessenger.RUI.Vue.Pages;
using MyMessenger.RUI.VueModele.Interface;
using MyMessenger.RUI.VueModele.UndoRedo;
using MyPersistanceCenter.Interface;
using MyPersistanceCenter.Interface.Classes.DTO;
using MyTranslation.FW;

namespace MyMessenger.RUI.VueModele
{
    /// <summary>
    /// Sealed view model bound to a DiffusionLocal; Regles, Avertissements, ObjetBinded and
    /// OnPropertyChanged come from VueModeleBase, and the rules in Regles gate EnvoyerCommand.
    /// </summary>
    public sealed class ConstructionDiffusionVM : VueModeleBase<DiffusionLocal>
    {
        #region Fields

        /// <summary>
        /// Persistence reader handed to programmation toggle actions and programmation view models
        /// so that they can read and write scheduling data.
        /// </summary>
        private readonly PersistanceMySystemClientLectureMessenger _PersistanceMySystemClientLectureMessenger;
        /// <summary>
        /// Center persistence used to load the version history shown by OuvrirHistoriqueCenterBE.
        /// </summary>
        private readonly IPersistanceCenter _PersistanceCenter;

        /// <summary>
        /// Shared undo/redo manager through which every undoable edit in this view model is
        /// applied, reached via GetUndoRedoManager.
        /// </summary>
        private readonly UndoRedoManager _UndoRedoManager;
        private readonly ServiceExpeditionClient _ServiceExpeditionClient;
        private readonly ProjetMessengerDC _Projet;
        /// <summary>
        /// Parent view model of the diffusion; its ObjetBinded is the same object passed to the
        /// base constructor, and its rules are re-verified after several edits here.
        /// </summary>
        private readonly MyDiffusionVM.DiffusionVM _DiffusionVM;
        /// <summary>
        /// Of the six type-specific sub-view-models below, the constructor's switch assigns only
        /// the one matching TypeDiffusion; the other five stay null for the lifetime of the
        /// instance because they are readonly.
        /// </summary>
        private readonly DiffusionReseauLocalVM _DiffusionReseauLocalVM;
        /// <summary>
        /// Center diffusions reuse the DiffusionReseauLocalVM type rather than a dedicated one.
        /// </summary>
        private readonly DiffusionReseauLocalVM _DiffusionCenterVM;
        private readonly DiffusionServeurFTPVM _DiffusionServeurFTPVM;
        private readonly DiffusionEmailVM _DiffusionEmailVM;
        private readonly DiffusionDriveVM _DiffusionDriveVM;
        private readonly DiffusionCenterBEVM _DiffusionCenterBEVM;
        /// <summary>
        /// Not created for Email or Cloud diffusions (IsDiffusionEmail), so EmailInformation
        /// returns null for those types.
        /// </summary>
        private readonly EmailInformationVM _EmailInformationVM;
        /// <summary>
        /// Created for every diffusion type, unlike the information email view model.
        /// </summary>
        private readonly EmailInformationVM _EmailErreurVM;

        /// <summary>
        /// Frequency editor built from the programmation that contains this diffusion; its
        /// DemandeResume event triggers a summary refresh.
        /// </summary>
        private readonly FrequencesVM _Frequences;

        /// <summary>
        /// Property-name strings are computed once by ReflexionHelper from the member expressions
        /// and passed to OnPropertyChanged, so renaming a property keeps notifications in step.
        /// </summary>
        private static readonly string IsRedactionMailAccessiblePropName = ReflexionHelper<ConstructionDiffusionVM>.GetNomMembreAvecAjout(_ => _.IsRedactionMailAccessible);

        private static readonly string LibelleRedactionMailInaccessiblePropName = ReflexionHelper<ConstructionDiffusionVM>.GetNomMembreAvecAjout(_ => _.LibelleRedactionMailInaccessible);

        private ObservableCollection<IDestinataireDiffusion> _Destinataires;
        private static readonly string DestinatairesPropName = ReflexionHelper<ConstructionDiffusionVM>.GetNomMembreAvecAjout(_ => _.Destinataires);

        private ObservableCollection<ProgrammationDiffusionVM> _Programmations;
        private static readonly string ProgrammationsPropName = ReflexionHelper<ConstructionDiffusionVM>.GetNomMembreAvecAjout(_ => _.Programmations);

        private ExpediteurDestinaireVM _Expediteur;
        private static readonly string ExpediteurPropName = ReflexionHelper<ConstructionDiffusionVM>.GetNomMembreAvecAjout(_ => _.Expediteur);

        /// <summary>
        /// The first entry always holds a null value and stands for "no language"; project
        /// languages follow it.
        /// </summary>
        private readonly ObservableCollection<NommableValeurVM<Tuple<string, string>>> _Langues;
        /// <summary>
        /// Names SelectedLangueUndoRedo, so SetSelectedLangueVM notifies the bound undoable
        /// property rather than the private field.
        /// </summary>
        private static readonly string SelectedLanguePropName = ReflexionHelper<ConstructionDiffusionVM>.GetNomMembreAvecAjout(_ => _.SelectedLangueUndoRedo);
        /// <summary>
        /// Backing value shared by GetSelectedLangue, SetSelectedLangueVM and
        /// SelectedLangueUndoRedo; never null after construction.
        /// </summary>
        private NommableValeurVM<Tuple<string, string>> _SelectedLangue;

        private bool _IsListeLanguesOuverte;
        private static readonly string IsListeLanguesOuvertePropName = ReflexionHelper<ConstructionDiffusionVM>.GetNomMembreAvecAjout(_ => _.IsListeLanguesOuverte);

        private int _SelectedIndex;
        private static readonly string SelectedIndexPropName = ReflexionHelper<ConstructionDiffusionVM>.GetNomMembreAvecAjout(_ => _.SelectedIndex);

        private int _SelectedIndexCenterBE;
        private static readonly string SelectedIndexCenterBEPropName = ReflexionHelper<ConstructionDiffusionVM>.GetNomMembreAvecAjout(_ => _.SelectedIndexCenterBE);

        private static readonly string IsDiffusionPublicUndoRedoPropName = ReflexionHelper<ConstructionDiffusionVM>.GetNomMembreAvecAjout(_ => _.IsDiffusionPublicUndoRedo);

        private static readonly string IsJoindreFichiersDiffusedUndoRedoPropName = ReflexionHelper<ConstructionDiffusionVM>.GetNomMembreAvecAjout(_ => _.IsJoindreFichiersDiffusedUndoRedo);

        private static readonly string IsEnvoyerEmailInformationPropName = ReflexionHelper<ConstructionDiffusionVM>.GetNomMembreAvecAjout(_ => _.IsEnvoyerEmailInformation);

        private static readonly string IsEnvoyerEmailInformationUndoRedoPropName = ReflexionHelper<ConstructionDiffusionVM>.GetNomMembreAvecAjout(_ => _.IsEnvoyerEmailInformationUndoRedo);

        private static readonly string IsEnvoyerEmailErreurPropName = ReflexionHelper<ConstructionDiffusionVM>.GetNomMembreAvecAjout(_ => _.IsEnvoyerEmailErreur);

        private static readonly string IsEnvoyerEmailErreurUndoRedoPropName = ReflexionHelper<ConstructionDiffusionVM>.GetNomMembreAvecAjout(_ => _.IsEnvoyerEmailErreurUndoRedo);
        /// <summary>
        /// Unlike the other name fields this one is public, so code outside the class can refer to
        /// the DestinataireEmailErreur property name.
        /// </summary>
        public static readonly string _DestinataireEmailErreurName = ReflexionHelper<ConstructionDiffusionVM>.GetNomMembreAvecAjout(_ => _.DestinataireEmailErreur);

        private string _Résumé;
        private static readonly string ResumePropName = ReflexionHelper<ConstructionDiffusionVM>.GetNomMembreAvecAjout(_ => _.Resume);

        private static readonly string DescriptionUndoRedoPropName = ReflexionHelper<ConstructionDiffusionVM>.GetNomMembreAvecAjout(_ => _.DescriptionUndoRedo);

        /// <summary>
        /// Held only in this view model, not on ObjetBinded; ChargerProgrammations derives it from
        /// the project's public programmations.
        /// </summary>
        private bool _IsPlannifierEnvoiDansProgrammation;
        private static readonly string IsPlannifierEnvoiDansProgrammationUndoRedoPropName = ReflexionHelper<ConstructionDiffusionVM>.GetNomMembreAvecAjout(_ => _.IsPlannifierEnvoiDansProgrammationUndoRedo);

        private static readonly string HeaderConditionDiffusionPropName = ReflexionHelper<ConstructionDiffusionVM>.GetNomMembreAvecAjout(_ => _.HeaderConditionDiffusion);

        /// <summary>
        /// Lambda rule wrapping VerifierConditionsDiffusion, added to Regles so that an invalid
        /// condition blocks sending.
        /// </summary>
        private readonly RegleBase _RegleConditionDiffusion;

        /// <summary>
        /// Created late in the constructor; IsDiffusionPublic's setter calls it without a null
        /// check, which is why that setter runs last there.
        /// </summary>
        private readonly DiffusionValidationRule _RegleDiffusion;

        /// <summary>
        /// Command fields start null and are created once on first read of their property, then
        /// reused.
        /// </summary>
        private ICommand _AjouterDestinataireCommand;

        private ICommand _SupprimerDestinaireCommand;

        private ICommand _ChangerExpediteurCommand;

        private ICommand _TesterEnvoiCommand;

        private ICommand _EnvoyerCommand;

        private ICommand _TesterConnexionFtpCommand;

        private ICommand _OuvrirHistoriqueCommand;

        /// <summary>
        /// Wraps each condition of ObjetBinded.Conditions in a ConditionMessengerVM; changes to it
        /// come through the condition undo actions.
        /// </summary>
        private readonly ObservableCollection<ConditionMessengerVM> _ConditionsVM;
        private ICommand _AjouterConditionCommand;

        private ICommand _SupprimerConditionCommand;

        private ICommand _ModifierConditionCommand;

        #endregion Fields

        #region Constructors

        /// <summary>
        /// The editor of a job of the project, over the project's history, persistences and
        /// sending service.
        /// </summary>
        internal ConstructionDiffusionVM(MyDiffusionVM.DiffusionVM diffusionVM, ProjetMessengerDC projet)
            : this(diffusionVM, projet, projet.UndoRedoManager, projet.GetPersistance(), projet.GetPersistanceCenter(),
                new ServiceExpeditionClient(new ServiceExpeditionCallBackBouchon(), projet.Source.Configuration,
                    new Jeton(projet.Nom, projet.MessengerDC.NomUtilisateurLogged, EditeurRUI.Produit), false))
        {
        }

        /// <summary>
        /// Full constructor receiving every collaborator explicitly; the shorter constructor fills
        /// them from the project. The order of the steps below matters, as later steps read state
        /// set by earlier ones.
        /// </summary>
        internal ConstructionDiffusionVM(MyDiffusionVM.DiffusionVM diffusionVM, ProjetMessengerDC projet,
            UndoRedoManager undoRedoManager,
            PersistanceMySystemClientLectureMessenger persistanceMySystemClientLectureMessenger,
            IPersistanceCenter persistanceCenter,
            ServiceExpeditionClient serviceExpeditionClient)
            : base(diffusionVM.ObjetBinded)
        {
            // Collaborators are stored first because the Projet property used just below simply
            // returns _Projet.
            _Projet = projet;
            _UndoRedoManager = undoRedoManager;
            _DiffusionVM = diffusionVM;
            _PersistanceMySystemClientLectureMessenger = persistanceMySystemClientLectureMessenger;
            _PersistanceCenter = persistanceCenter;
            _ServiceExpeditionClient = serviceExpeditionClient;

            SourceProjetClient sourceProjetClient = Projet.Source;

            //Expediteur
            if (diffusionVM.ObjetBinded.Expediteur != null)
            {
                // A diffusion without a sender leaves Expediteur null; TesterEnvoi and
                // ChangerExpediteur handle that case.
                Expediteur = new ExpediteurDestinaireVM(diffusionVM.ObjetBinded.Expediteur);
            }

            //Diffusion
            switch (TypeDiffusion)
            {
                // TypeDiffusion reads ObjetBinded.Type, already set by the base constructor; each
                // case creates the one matching sub-view-model and passes this so that it can call
                // back.
                case EnumTypeDiffusion.ReseauLocal:
                    _DiffusionReseauLocalVM =
                        new DiffusionReseauLocalVM(diffusionVM, sourceProjetClient, this);
                    break;

                case EnumTypeDiffusion.ServeurFTP:
                    _DiffusionServeurFTPVM = new DiffusionServeurFTPVM(Projet, diffusionVM, sourceProjetClient, this);
                    break;

                case EnumTypeDiffusion.Email:
                    _DiffusionEmailVM =
                        new DiffusionEmailVM(diffusionVM, sourceProjetClient,
                            this);
                    break;

                case EnumTypeDiffusion.Cloud:
                    _DiffusionDriveVM = new DiffusionDriveVM(diffusionVM, sourceProjetClient, this);
                    break;

                case EnumTypeDiffusion.Center:
                    _DiffusionCenterVM =
                        new DiffusionReseauLocalVM(diffusionVM,
                            sourceProjetClient, this);
                    break;

                case EnumTypeDiffusion.CenterBE:
                    _DiffusionCenterBEVM = new DiffusionCenterBEVM(diffusionVM, sourceProjetClient, this);
                    break;

                default:
                    // An unknown type stops construction here, before any other state is built.
                    throw new ArgumentOutOfRangeException();
            }

            // Runs after the switch; for CenterBE it reads the email flags through
            // IsEnvoyerEmailInformation, which depends only on ObjetBinded, so it is valid at this
            // point.
            MettreAJourSelectedIndex();

            //EmailInformation
            EnumTypeVariables emailInformationMessageType = IsDiffusionCenterBE ? EnumTypeVariables.CenterBE : EnumTypeVariables.EmailMessenger;
            // Email and Cloud diffusions get no information email editor; CenterBE uses CenterBE
            // variables, every other type EmailMessenger variables.
            if (!IsDiffusionEmail)
            {
                _EmailInformationVM = new EmailInformationVM(diffusionVM.ObjetBinded.EmailInformation, emailInformationMessageType, false,
                    Projet.ObjetBinded.EmailErreurParDefaut, GetUndoRedoManager());
            }

            // The error email editor is always built, with the flag set to true where the
            // information editor passes false, and both get the project's default error email.
            _EmailErreurVM = new EmailInformationVM(diffusionVM.ObjetBinded.EmailErreur, emailInformationMessageType, true,
                Projet.ObjetBinded.EmailErreurParDefaut, GetUndoRedoManager());

            //Conditions
            _ConditionsVM = new ObservableCollection<ConditionMessengerVM>(ObjetBinded.Conditions.Select(ConditionToConditionVM));

            //Destinataires
            Destinataires = new ObservableCollection<IDestinataireDiffusion>();
            // Each stored recipient becomes a user row when its base is a Utilisateur, otherwise a
            // group row; both implement IDestinataireDiffusion.
            foreach (UtilisateurBaseHeritage destinataire in diffusionVM.ObjetBinded.Destinataires)
            {
                if (destinataire.UtilisateurBase is Utilisateur)
                {
                    Destinataires.Add(new UserDiffusionRecipientVM(destinataire));
                }
                else
                {
                    Destinataires.Add(new HeritedGroupVM(destinataire));
                }
            }

            //Langue
            _Langues = new ObservableCollection<NommableValeurVM<Tuple<string, string>>>
                       {
                           new NommableValeurVM<Tuple<string, string>>(null, _ => _?.Item2)
                       };
            // Project languages are appended after the null entry, each displayed through its
            // tuple's Item2 and identified by Item1.
            _Langues.AddRange(Projet.ObjetBinded.Projet.InternationalisationProjet.GetLangues()
                                    .Select(_ => new NommableValeurVM<Tuple<string, string>>(_.GetAsTuple(),
                                        tuple => tuple?.Item2)));
            // A stored language identifier is matched against Item1 of the candidates; an empty
            // identifier skips the lookup entirely.
            if (!string.IsNullOrEmpty(diffusionVM.ObjetBinded.IdentifiantLangue))
            {
                // SetSelectedLangueVM also writes the identifier back to ObjetBinded, so the
                // stored value stays in step with the selection.
                SetSelectedLangueVM(_Langues.Where(_ => _ != null).GetByNomOrDefault(diffusionVM.ObjetBinded.IdentifiantLangue, _ => _?.Valeur?.Item1));
            }

            // When no match was set, the null entry is selected, and SetSelectedLangueVM then
            // writes null into ObjetBinded.IdentifiantLangue, clearing an identifier that no
            // longer matches a project language.
            if (GetSelectedLangue() == null)
            {
                SetSelectedLangueVM(_Langues.First());
            }

            //Programmations
            Programmation programmeDansProgrammation = Projet.ObjetBinded.Projet.GetProgrammationContenant(ObjetBinded);
            // A diffusion not contained in any programmation starts with a fresh Frequence.
            Frequence frequence = programmeDansProgrammation != null ? programmeDansProgrammation.Frequence : new Frequence();
            _Frequences = new FrequencesVM(frequence, null, undoRedoManager);
            // Subscribed before the first summary so that later frequency requests refresh Resume
            // through FrequenceOnDemandeResume.
            _Frequences.DemandeResume += FrequenceOnDemandeResume;
            // Needs the type sub-view-model (for its file list) and Destinataires, both built
            // above.
            MettreAJourResume();
            ChargerProgrammations();

            if (TypeDiffusion == EnumTypeDiffusion.CenterBE)
            {
                // CenterBE adds the automatic task-handling rule as a warning and checks it at
                // once; First throws InvalidOperationException if the rule returned by diffusionVM
                // does not carry ReglePriseEnChargeTacheParCenter.
                Avertissements.Add(diffusionVM.GetReglePriseEnChargeAutomatiqueDesTaches());
                Avertissements.First(_ => _.RegleID == DiffusionValidationRule.ReglePriseEnChargeTacheParCenter).Verifier();
            }

            // The recipient URL rule is only considered when recipients exist; for CenterBE and
            // local network it is only a warning, for other types it goes into Regles and so
            // blocks sending.
            if (Destinataires.Count > 0)
            {
                if (TypeDiffusion == EnumTypeDiffusion.CenterBE ||
                    TypeDiffusion == EnumTypeDiffusion.ReseauLocal)
                {
                    Avertissements.Add(diffusionVM.GetReglePriseEnChargeAutomatiqueDesTachesDestinataireUrlIsFilled());
                    Avertissements.First(_ => _.RegleID == DiffusionValidationRule.ReglePriseEnChargeTacheParDestinataire).Verifier();
                }
                else
                {
                    Regles.Add(diffusionVM.GetReglePriseEnChargeAutomatiqueDesTachesDestinataireUrlIsFilled());
                }
            }
            // The diffusion rule must exist before IsDiffusionPublic is assigned below, because
            // that setter verifies it.
            _RegleDiffusion = new DiffusionValidationRule(this);
            Regles.Add(GetRegleDiffusion());
            _RegleConditionDiffusion = new RegleLambda(VerifierConditionsDiffusion, EnumRegleIcone.Error);
            Regles.Add(RegleConditionDiffusion);
            // Runs every rule once so that IsRespected reflects the initial state before the view
            // reads it.
            RegleHelper.Verifier(Regles);

            // Assigns the value the model already holds, so the visible effect is the setter's
            // side work: syncing the parent's IsDiffusionPublique, verifying rules and raising
            // notifications.
            IsDiffusionPublic = diffusionVM.ObjetBinded.IsDiffusionPublic;
        }

        #endregion Constructors

        #region Methods

        /// <summary>
        /// Re-verifies every condition's rule and collects the failures; with two failures
        /// described "A" and "B" the result is false with the invalid-condition header, a line
        /// break, then "A" and "B" joined through Concatener with "\n". No conditions, or all
        /// respected, gives OperationReussie.
        /// </summary>
        private IRetourAvecErreur VerifierConditionsDiffusion()
        {
            List<RegleBase> reglesNonRespectees = new List<RegleBase>();
            foreach (ConditionMessengerVM conditionMessengerVM in ConditionsVM)
            {
                conditionMessengerVM.RegleCondition.Verifier();
                if (!conditionMessengerVM.RegleCondition.IsRespected)
                {
                    reglesNonRespectees.Add(conditionMessengerVM.RegleCondition);
                }
            }

            if (reglesNonRespectees.Any())
            {
                return new RetourAvecErreur(false, Traduction.rs_ConditionInvalideMessenger + "\n" + reglesNonRespectees.Select(_ => _.Description).Concatener("\n"));
            }

            return RetourAvecErreur.OperationReussie;
        }

        internal UndoRedoManager GetUndoRedoManager()
        {
            return _UndoRedoManager;
        }

        /// <summary>
        /// Queries the center persistence with the parent's identifier; handed as a delegate to the
        /// history window so that it can reload.
        /// </summary>
        internal RetourAvecErreur<List<VersionsHistoryCenterDTO>> GetHistoriqueVersionsCenter()
        {
            return _PersistanceCenter.GetHistoriqueVersionsCenter(DiffusionVM.Identifiant);
        }

        public ServiceExpeditionClient ServiceExpeditionClient
        {
            get { return _ServiceExpeditionClient; }
        }

        public ProjetMessengerDC Projet
        {
            get { return _Projet; }
        }

        public MyDiffusionVM.DiffusionVM DiffusionVM
        {
            get { return _DiffusionVM; }
        }

        /// <summary>
        /// Read from the bound model on every access; the whole class relies on it not changing
        /// after construction.
        /// </summary>
        public EnumTypeDiffusion TypeDiffusion
        {
            get { return ObjetBinded.Type; }
        }

        public DiffusionReseauLocalVM DiffusionReseauLocal
        {
            get { return _DiffusionReseauLocalVM; }
        }

        public DiffusionReseauLocalVM DiffusionCenter
        {
            get { return _DiffusionCenterVM; }
        }

        public DiffusionServeurFTPVM DiffusionServeurFTP
        {
            get { return _DiffusionServeurFTPVM; }
        }

        public DiffusionEmailVM DiffusionEmail
        {
            get { return _DiffusionEmailVM; }
        }

        public DiffusionDriveVM DiffusionOneDrive
        {
            get { return _DiffusionDriveVM; }
        }

        public DiffusionCenterBEVM DiffusionCenterBE
        {
            get { return _DiffusionCenterBEVM; }
        }

        public EmailInformationVM EmailInformation
        {
            get { return _EmailInformationVM; }
        }

        public EmailInformationVM EmailErreur
        {
            get { return _EmailErreurVM; }
        }

        internal FrequencesVM GetFrequencesVM()
        {
            return _Frequences;
        }

        /// <summary>
        /// Only Cloud diffusions can be refused: each check returns true for every other type. For
        /// Cloud, at least one drive must exist, one must be selected, and the selected one must
        /// not need authentication.
        /// </summary>
        public bool IsRedactionMailAccessible
        {
            get { return IsAccessibleAdresseExpeditionOneDrive() && IsAccessibleOneDriveSelected() && IsAccessibleOwnerOneDrive(); }
        }

        private bool IsAccessibleAdresseExpeditionOneDrive()
        {
            return TypeDiffusion != EnumTypeDiffusion.Cloud ||
                   (DiffusionOneDrive != null &&
                    DiffusionOneDrive.SelectionOneDrive.ListeDrive.Count > 0);
        }

        private bool IsAccessibleOneDriveSelected()
        {
            if (TypeDiffusion == EnumTypeDiffusion.Cloud)
            {
                // The null-conditional covers a missing sub-view-model, but SelectionOneDrive
                // itself is assumed present.
                return DiffusionOneDrive?.SelectionOneDrive.SelectedDrive != null;
            }
            return true;
        }

        private bool IsAccessibleOwnerOneDrive()
        {
            if (TypeDiffusion == EnumTypeDiffusion.Cloud)
            {
                return DiffusionOneDrive?.SelectionOneDrive.SelectedDrive != null &&
                       !DiffusionOneDrive.SelectionOneDrive.IsCanAuthentifierDrive;
            }
            return true;
        }

        /// <summary>
        /// Reports the first failing check in the same order as IsRedactionMailAccessible, or null
        /// when mail writing is allowed.
        /// </summary>
        public string LibelleRedactionMailInaccessible
        {
            get
            {
                if (!IsAccessibleAdresseExpeditionOneDrive())
                {
                    return Traduction.rs_VeuillezContacterAdminAutoriserComptesOneDrive;
                }

                if (!IsAccessibleOneDriveSelected())
                {
                    return Traduction.rs_VeuillezSelectionnerCompteOneDrive;
                }

                if (!IsAccessibleOwnerOneDrive())
                {
                    return Traduction.rs_VousEtesDeconnectedCompteOneDriveSelected;
                }

                return null;
            }
        }

        /// <summary>
        /// Both properties are computed on each read and hold no field, so callers must raise their
        /// notifications after drive data changes.
        /// </summary>
        internal void NotifierLibellesRedaction()
        {
            OnPropertyChanged(IsRedactionMailAccessiblePropName);
            OnPropertyChanged(LibelleRedactionMailInaccessiblePropName);
        }

        public ObservableCollection<IDestinataireDiffusion> Destinataires
        {
            // Replaced only in the constructor; later changes come through the recipient undo
            // actions on the same collection.
            get { return _Destinataires; }
            private set
            {
                _Destinataires = value;
                OnPropertyChanged(DestinatairesPropName);
            }
        }

        public ObservableCollection<ProgrammationDiffusionVM> Programmations
        {
            get { return _Programmations; }
            private set
            {
                _Programmations = value;
                OnPropertyChanged(ProgrammationsPropName);
            }
        }

        /// <summary>
        /// Il est possible de changer l'expediteur d'une diffusion
        /// </summary>
        public ExpediteurDestinaireVM Expediteur
        {
            get { return _Expediteur; }
            // Internal setter so that the sender undo action can swap it in and out.
            internal set
            {
                _Expediteur = value;
                OnPropertyChanged(ExpediteurPropName);
            }
        }

        /// <summary>
        /// The language chooser is shown only when the project's internationalisation has a
        /// language.
        /// </summary>
        public bool IsAfficherChoixLangue
        {
            get { return Projet.ObjetBinded.Projet.InternationalisationProjet.HasLangue; }
        }

        public ObservableCollection<NommableValeurVM<Tuple<string, string>>> Langues
        {
            get { return _Langues; }
        }

        private NommableValeurVM<Tuple<string, string>> GetSelectedLangue()
        {
            return _SelectedLangue;
        }

        /// <summary>
        /// Non-undoable path used by the constructor and by the undo action; it updates the field,
        /// the model identifier (null for the first entry) and the bound property.
        /// </summary>
        private void SetSelectedLangueVM(NommableValeurVM<Tuple<string, string>> value)
        {
            _SelectedLangue = value;
            ObjetBinded.IdentifiantLangue = value?.Valeur?.Item1;
            OnPropertyChanged(SelectedLanguePropName);
        }

        public NommableValeurVM<Tuple<string, string>> SelectedLangueUndoRedo
        {
            get { return _SelectedLangue; }
            // The setter itself stores nothing: it builds an action with the old and new
            // selections and the SetSelectedLangueVM delegate, and the value changes only when the
            // manager runs that action.
            set
            {
                ChangerPropriete<ConstructionDiffusionVM, NommableValeurVM<Tuple<string, string>>> undoRedo =
                    new ChangerPropriete<ConstructionDiffusionVM, NommableValeurVM<Tuple<string, string>>>(this, (vm, v) => vm.SetSelectedLangueVM(v),
                        GetSelectedLangue(),
                        value,
                        string.Format(Traduction.rs_ModificationLangueDiffusion0,ObjetBinded.Nom), true);
                GetUndoRedoManager().AjouterEtDo(undoRedo);
            }
        }

        public bool IsListeLanguesOuverte
        {
            get { return _IsListeLanguesOuverte; }
            set
            {
                _IsListeLanguesOuverte = value;
                OnPropertyChanged(IsListeLanguesOuvertePropName);
            }
        }

        public int SelectedIndex
        {
            get { return _SelectedIndex; }
            set
            {
                _SelectedIndex = value;
                OnPropertyChanged(SelectedIndexPropName);
            }
        }

        /// <summary>
        /// Translates the CenterBE sub-selection into SelectedIndex: 0 gives 5, 1 gives 7, and any
        /// other value, including -1 from MettreAJourSelectedIndex, gives 8.
        /// </summary>
        public int SelectedIndexCenterBE
        {
            get { return _SelectedIndexCenterBE; }
            set
            {
                _SelectedIndexCenterBE = value;
                OnPropertyChanged(SelectedIndexCenterBEPropName);
                switch (value)
                {
                    case 0:
                        SelectedIndex = 5;
                        break;

                    case 1:
                        SelectedIndex = 7;
                        break;

                    default:
                        SelectedIndex = 8;
                        break;
                }
            }
        }

        /// <summary>
        /// Cloud counts as an email diffusion here, which is why Cloud diffusions also get no
        /// information email editor.
        /// </summary>
        public bool IsDiffusionEmail
        {
            get { return TypeDiffusion.IsIn(EnumTypeDiffusion.Email, EnumTypeDiffusion.Cloud); }
        }

        public bool IsDiffusionCenterBE
        {
            get { return TypeDiffusion.IsIn(EnumTypeDiffusion.CenterBE); }
        }

        public bool IsDiffusionPublic
        {
            get { return ObjetBinded.IsDiffusionPublic; }
            // Non-undoable path: keeps the model and the parent view model in step, re-checks the
            // diffusion rule and each parent rule, and notifies IsEnvoyerEmailInformation, whose
            // getter depends on this value.
            private set
            {
                ObjetBinded.IsDiffusionPublic = value;
                _DiffusionVM.IsDiffusionPublique = value;
                _RegleDiffusion.Verifier();
                DiffusionVM.Regles.ForEach(_ => _.Verifier());
                OnPropertyChanged(IsDiffusionPublicUndoRedoPropName);
                OnPropertyChanged(IsEnvoyerEmailInformationPropName);
                OnPropertyChanged(IsEnvoyerEmailErreurPropName);
            }
        }

        public bool IsDiffusionPublicUndoRedo
        {
            get { return IsDiffusionPublic; }
            set
            {
                // A single composite so that one undo restores both the scope and the cleared
                // recipient list.
                UndoRedoComposite undoredo = new UndoRedoComposite(null, Traduction.rs_ModifierPorteeDiffusion, null);
                undoredo.AddSousAction(new ChangerPropriete<ConstructionDiffusionVM, bool>(this, (vm, v) => vm.IsDiffusionPublic = v, IsDiffusionPublic, value, string.Empty, false));
                // The recipient list is copied with ToList before clearing, so the action keeps
                // the previous recipients for undo.
                undoredo.AddSousAction(new ClearDestinatairesUndoRedo(this, Destinataires.ToList()));

                GetUndoRedoManager().AjouterEtDo(undoredo);

                // Changing the scope can flip IsEnvoyerEmailInformation, which decides the
                // CenterBE index, so the index is recomputed after the action runs.
                MettreAJourSelectedIndex();
            }
        }

        private bool GetIsJoindreFichiersDiffused()
        {
            return ObjetBinded.IsJoindreFichiersDiffused;
        }

        private void SetIsJoindreFichiersDiffused(bool value)
        {
            ObjetBinded.IsJoindreFichiersDiffused = value;
            OnPropertyChanged(IsJoindreFichiersDiffusedUndoRedoPropName);
        }

        public bool IsJoindreFichiersDiffusedUndoRedo
        {
            get { return GetIsJoindreFichiersDiffused(); }
            set
            {
                ChangerPropriete<ConstructionDiffusionVM, bool> undoredo = new ChangerPropriete<ConstructionDiffusionVM, bool>(this, (vm, v) => vm.SetIsJoindreFichiersDiffused(v),
                    GetIsJoindreFichiersDiffused(), value, Traduction.rs_JoindreFichiersDiffused, false);
                GetUndoRedoManager().AjouterEtDo(undoredo);
            }
        }

        /// <summary>
        /// Always false for a public diffusion, whatever the model flag holds.
        /// </summary>
        public bool IsEnvoyerEmailInformation
        {
            get
            {
                return !IsDiffusionPublicUndoRedo && ObjetBinded.EmailInformation.IsEmailAEnvoyer;
            }
            // Each change re-verifies the parent's recipient URL rule, this diffusion rule
            // (null-checked) and the parent's validity rule, and recomputes the index because
            // CenterBE chooses it from these flags.
            set
            {
                ObjetBinded.EmailInformation.IsEmailAEnvoyer = value;
                MettreAJourSelectedIndex();
                OnPropertyChanged(IsEnvoyerEmailInformationUndoRedoPropName);
                OnPropertyChanged(IsEnvoyerEmailInformationPropName);
                _DiffusionVM.GetReglePriseEnChargeAutomatiqueDesTachesDestinataireUrlIsFilled().Verifier();
                GetRegleDiffusion()?.Verifier();
                _DiffusionVM.RegleDiffusionValide.Verifier();
            }
        }

        public bool IsEnvoyerEmailInformationUndoRedo
        {
            get { return IsEnvoyerEmailInformation; }
            set
            {
                ChangerPropriete<ConstructionDiffusionVM, bool> undoRedo =
                    new ChangerPropriete<ConstructionDiffusionVM, bool>(this, (vm, v) => vm.IsEnvoyerEmailInformation = v, IsEnvoyerEmailInformation, value,
                        Traduction.rs_ModifierEnvoiEmailInfo, false);
                GetUndoRedoManager().AjouterEtDo(undoRedo);
            }
        }

        /// <summary>
        /// Not masked by the public scope, unlike the information email flag.
        /// </summary>
        public bool IsEnvoyerEmailErreur
        {
            get
            {
                return ObjetBinded.EmailErreur.IsEmailAEnvoyer;
            }
            set
            {
                ObjetBinded.EmailErreur.IsEmailAEnvoyer = value;
                MettreAJourSelectedIndex();
                OnPropertyChanged(IsEnvoyerEmailErreurUndoRedoPropName);
                OnPropertyChanged(IsEnvoyerEmailErreurPropName);
                _DiffusionVM.GetReglePriseEnChargeAutomatiqueDesTachesDestinataireUrlIsFilled().Verifier();
                GetRegleDiffusion()?.Verifier();
                _DiffusionVM.RegleDiffusionValide.Verifier();
            }
        }

        public bool IsEnvoyerEmailErreurUndoRedo
        {
            get { return IsEnvoyerEmailErreur; }
            set
            {
                ChangerPropriete<ConstructionDiffusionVM, bool> undoRedo =
                    new ChangerPropriete<ConstructionDiffusionVM, bool>(this, (vm, v) => vm.IsEnvoyerEmailErreur = v, IsEnvoyerEmailErreur, value,
                        Traduction.rs_ModifierEnvoiEmailErreur, false);
                GetUndoRedoManager().AjouterEtDo(undoRedo);
            }
        }

        public string DestinataireEmailErreur
        {
            get { return ObjetBinded.EmailErreur.Destinataire; }
            // Re-verifies the error email recipient rule first, then the diffusion and parent
            // rules that may depend on it.
            set
            {
                ObjetBinded.EmailErreur.Destinataire = value;
                OnPropertyChanged(_DestinataireEmailErreurName);
                EmailErreur.RegleEmailDestinataire.Verifier();
                GetRegleDiffusion()?.Verifier();
                _DiffusionVM.RegleDiffusionValide.Verifier();
            }
        }

        public string Resume
        {
            get { return _Résumé; }
            private set
            {
                _Résumé = value;
                OnPropertyChanged(ResumePropName);
            }
        }

        private string GetDescription()
        {
            return ObjetBinded.Description;
        }

        private void SetDescription(string value)
        {
            ObjetBinded.Description = value;
            OnPropertyChanged(DescriptionUndoRedoPropName);
        }

        /// <summary>
        /// The final true argument matches the language action and differs from the false used by
        /// most flag actions; its meaning lies in ChangerPropriete.
        /// </summary>
        public string DescriptionUndoRedo
        {
            get { return GetDescription(); }
            set
            {
                ChangerPropriete<ConstructionDiffusionVM, string> undoRedo =
                    new ChangerPropriete<ConstructionDiffusionVM, string>(this, (vm, v) => vm.SetDescription(v), GetDescription(), value,
                        Traduction.rs_ModifierDescription, true);
                GetUndoRedoManager().AjouterEtDo(undoRedo);
            }
        }

        private void SetIsPlannifierEnvoiDansProgrammation(bool value)
        {
            _IsPlannifierEnvoiDansProgrammation = value;
            OnPropertyChanged(IsPlannifierEnvoiDansProgrammationUndoRedoPropName);
        }

        public bool IsPlannifierEnvoiDansProgrammationUndoRedo
        {
            get
            {
                return _IsPlannifierEnvoiDansProgrammation;
            }
            // The undo description names the diffusion and says whether scheduling is enabled or
            // disabled.
            set
            {
                ChangerPropriete<ConstructionDiffusionVM, bool> undoRedo =
                    new ChangerPropriete<ConstructionDiffusionVM, bool>(this, (vm, v) => vm.SetIsPlannifierEnvoiDansProgrammation(v),
                        _IsPlannifierEnvoiDansProgrammation, value,
                        value
                            ? string.Format(Traduction.rs_PlannifierEnvoiDiffusionXDansProgrammation, _DiffusionVM.Nom)
                            : string.Format(Traduction.rs_DesactiverEnvoiDiffusionXDansProgrammation, _DiffusionVM.Nom), false);

                //On déclenche le undoredo sur chaque sous programme
                if (value == false)
                {
                    foreach (ProgrammationDiffusionVM programmationDiffusionListe in Programmations.Where(_ => _.IsActif))
                    {
                        undoRedo.AddSousAction(new ProgrammationToggleAction(_DiffusionVM.ObjetBinded, programmationDiffusionListe, false,
                            _PersistanceMySystemClientLectureMessenger));
                    }
                }

                GetUndoRedoManager().AjouterEtDo(undoRedo);
            }
        }

        /// <summary>
        /// True only for an inherited diffusion that appears in at least one programmation locked
        /// by inheritance.
        /// </summary>
        public bool IsDiffusionVerrouilledAndIsInProgrammationVerrouilled
        {
            get
            {
                if (DiffusionVM.IsHerited)
                {
                    return Programmations.Any(_ => _.IsHeriteVerrouillee);
                }
                return false;
            }
        }

        public string CreeePar
        {
            get
            {
                // A missing creator gives null first and user names, which string.Format renders
                // as empty text.
                return string.Format(Traduction.rs_CreeeParXYLeZ, ObjetBinded.Createur?.Prenom, ObjetBinded.Createur?.NomUtilisateur,
                    ObjetBinded.DateCreation.ToShortDateString());
            }
        }

        public string Dossier
        {
            get { return string.Format(Traduction.rs_DossierX, ObjetBinded.GetNomDossierDiffusionUnique()); }
        }

        public string HeaderConditionDiffusion
        {
            get
            {
                // With three conditions the header reads as the conditions label followed by "
                // (3)"; with none, only the label.
                if (ConditionsVM.Count > 0)
                {
                    return string.Format(Traduction.rs_ConditionsSurDiffusion + " ({0})", ConditionsVM.Count);
                }

                return Traduction.rs_ConditionsSurDiffusion;
            }
        }

        /// <summary>
        /// The header is computed from ConditionsVM, so condition actions call this after adding or
        /// removing a condition.
        /// </summary>
        internal void NotifierHeaderCondition()
        {
            OnPropertyChanged(HeaderConditionDiffusionPropName);
        }

        internal DiffusionValidationRule GetRegleDiffusion()
        {
            return _RegleDiffusion;
        }

        public RegleBase RegleConditionDiffusion
        {
            get { return _RegleConditionDiffusion; }
        }

        public ICommand AjouterDestinataireCommand
        {
            get
            {
                return _AjouterDestinataireCommand
                    ?? (_AjouterDestinataireCommand = new DelegateCommand(AjouterDestinataire));
            }
        }

        /// <summary>
        /// Opens the user picker with the current recipients excluded; only a confirmed dialog
        /// creates an undoable change, built from the whole selection.
        /// </summary>
        private void AjouterDestinataire()
        {
            ChoixUtilisateursDC choixUtilisateursDC = new ChoixUtilisateursDC(Projet.Source.PersistanceProjet,
                Traduction.rs_AjouterUnDesDestinataires, Traduction.rs_RechercherUnDesDestinataires, Traduction.rs_DestinatairesDiffusion, true, false, true, Destinataires.Select(_ => _.UtilisateurBaseHeritage),
                null, true, EnumModeRechercheUtilisateur.UtilisateursProjet);
            if (WindowManager.ShowWindow(new FormChoixUtilisateurs(choixUtilisateursDC), choixUtilisateursDC))
            {
                ModifierDestinatairesUndoRedo ajouterDestinataireUndoRedo =
                    new ModifierDestinatairesUndoRedo(this, choixUtilisateursDC.Destinataires.ToList(), Projet.ObjetBinded.Projet);
                GetUndoRedoManager().AjouterEtDo(ajouterDestinataireUndoRedo);
            }
        }

        public ICommand SupprimerDestinaireCommand
        {
            get
            {
                return _SupprimerDestinaireCommand
                    ?? (_SupprimerDestinaireCommand = new DelegateCommand<IDestinataireDiffusion>(SupprimerDestinataire));
            }
        }

        private void SupprimerDestinataire(IDestinataireDiffusion destinataire)
        {
            // A null command parameter is ignored.
            if (destinataire != null)
            {
                SupprimerDestinataireUndoRedo supprimerDestinataireUndoRedo =
                    new SupprimerDestinataireUndoRedo(this, destinataire);
                GetUndoRedoManager().AjouterEtDo(supprimerDestinataireUndoRedo);
            }
        }

        public ICommand ChangerExpediteurCommand
        {
            get
            {
                return _ChangerExpediteurCommand
                    ?? (_ChangerExpediteurCommand =
                        new DelegateCommand(ChangerExpediteur, IsChangerExpediteurEnabled));
            }
        }

        /// <summary>
        /// Only an administrator user logged into the project source can change the sender.
        /// </summary>
        private bool IsChangerExpediteurEnabled()
        {
            return Projet.Source.IsUtilisateurLoggedAdmin;
        }

        /// <summary>
        /// Excludes the current sender from the picker and keeps the first user chosen; an empty
        /// selection or a cancelled dialog changes nothing.
        /// </summary>
        private void ChangerExpediteur()
        {
            List<UtilisateurBaseHeritage> utilisateurExclus = new List<UtilisateurBaseHeritage>();
            if (Expediteur != null)
            {
                utilisateurExclus.Add(new UtilisateurBaseHeritage(Expediteur.UtilisateurDeBase));
            }

            ChoixUtilisateursDC choixUtilisateursDC = new ChoixUtilisateursDC(Projet.Source.PersistanceProjet,
                Traduction.rs_MajModifierExpediteur, Traduction.rs_RechercherExpediteur, Traduction.rs_ExpediteurDiffusion, false, false, true, utilisateurExclus,
                null, false, EnumModeRechercheUtilisateur.UtilisateursProjet);
            if (WindowManager.ShowWindow(new FormChoixUtilisateurs(choixUtilisateursDC), choixUtilisateursDC))
            {
                SelectedUtilisateurBaseVM expediteurSelected = choixUtilisateursDC.Destinataires.FirstOrDefault();
                if (expediteurSelected != null)
                {
                    ChangeSenderAction changerExpediteurUndoRedo =
                        new ChangeSenderAction(this, expediteurSelected as SelectedUtilisateurVM, Projet.ObjetBinded.Projet);
                    GetUndoRedoManager().AjouterEtDo(changerExpediteurUndoRedo);
                }
            }
        }

        public ICommand TesterEnvoiCommand
        {
            get { return _TesterEnvoiCommand ?? (_TesterEnvoiCommand = new DelegateCommand(TesterEnvoi)); }
        }

        /// <summary>
        /// When the test sends a mail (Email type or information email on), the sender must have an
        /// address; without one an information prompt is shown and nothing runs. Cloud diffusions
        /// take the other branches here.
        /// </summary>
        private void TesterEnvoi()
        {
            if (DiffusionVM.Type == EnumTypeDiffusion.Email || IsEnvoyerEmailInformation)
            {
                if (string.IsNullOrEmpty(Expediteur?.ObjetBinded.Email))
                {
                    Prompt.ShowInformation(Traduction.rs_LeTestDiffusionEnvoieMessagesExpéditeur);
                    return;
                }
            }

            EnumDialogResult dialogResult;
            // The confirmation text depends on what the test will send: the mail with files,
            // destination plus mail, or destination only.
            if (DiffusionVM.Type == EnumTypeDiffusion.Email)
            {
                dialogResult = Prompt.ShowQuestion(Traduction.rs_MessageTestEnvoiDiffusionTestMailAvecFichier);
            }
            else if (IsEnvoyerEmailInformation)
            {
                dialogResult = Prompt.ShowQuestion(Traduction.rs_MessageTestEnvoiDiffusionTestDestinationEtMail);
            }
            else
            {
                dialogResult = Prompt.ShowQuestion(Traduction.rs_MessageTestEnvoiDiffusionTestDestination);
            }

            if (dialogResult == EnumDialogResult.Yes)
            {
                // Same execution window as Envoyer; the two calls differ only in the first
                // boolean, true here and false there.
                ExecutionExpeditionDC executionExpeditionDC = new ExecutionExpeditionDC(Projet, DiffusionVM.ObjetBinded, Projet.Source, true, true, Projet.Source.PersistanceProjet.InfoCompte.Edition);
                WindowManager.ShowWindow(new ExecutionExpeditionWindow(executionExpeditionDC), executionExpeditionDC);
            }
        }

        public ICommand EnvoyerCommand
        {
            get { return _EnvoyerCommand ?? (_EnvoyerCommand = new DelegateCommand(Envoyer, IsEnvoyerAccessible)); }
        }

        private void Envoyer()
        {
            ExecutionExpeditionDC executionExpeditionDC = new ExecutionExpeditionDC(Projet, DiffusionVM.ObjetBinded, Projet.Source, false, true, Projet.Source.PersistanceProjet.InfoCompte.Edition);
            WindowManager.ShowWindow(new ExecutionExpeditionWindow(executionExpeditionDC), executionExpeditionDC);
        }

        /// <summary>
        /// CenterBE also requires the automatic task-handling rule, which sits among the warnings
        /// and so is not covered by Regles.
        /// </summary>
        private bool IsEnvoyerAccessible()
        {
            if (TypeDiffusion == EnumTypeDiffusion.CenterBE)
            {
                return Regles.All(_ => _.IsRespected) && DiffusionVM.GetReglePriseEnChargeAutomatiqueDesTaches().IsRespected;
            }
            return Regles.All(_ => _.IsRespected);
        }

        public ICommand TesterConnexionFtpCommand
        {
            get
            {
                return _TesterConnexionFtpCommand
                    ?? (_TesterConnexionFtpCommand = new DelegateCommand(TesterConnexionFtp, IsTesterConnexionFtpEnabled));
            }
        }

        private bool IsTesterConnexionFtpEnabled()
        {
            return DiffusionServeurFTP?.SelectedServeurFTPUndoRedo != null;
        }

        /// <summary>
        /// Uses its own short-lived sending client rather than the shared one; the inner finally
        /// disposes it and the outer one restores the cursor even when the test throws.
        /// </summary>
        private void TesterConnexionFtp()
        {
            NommableValeurVM<ServeurFTP> selectedServeurFTP = DiffusionServeurFTP.SelectedServeurFTPUndoRedo;
            if (selectedServeurFTP != null)
            {
                try
                {
                    WindowHelper.SetCursorWait();
                    Jeton jeton = new Jeton(Projet.ObjetBinded.Projet.Nom, Projet.MessengerDC.NomUtilisateurLogged, EditeurRUI.Produit);
                    ServiceExpeditionClient serviceExpeditionClient = new ServiceExpeditionClient(new ServiceExpeditionCallBackBouchon(),
                        Projet.Source.Configuration, jeton, false);

                    try
                    {
                        RetourWelcomeFTP r = serviceExpeditionClient.TesterConnexion(selectedServeurFTP.Valeur);
                        switch (r.Result)
                        {
                            case EnumConnexionFTP.Reussie:
                                Prompt.ShowMessage(r.Message, EnumCustomDialogIcons.Information,
                                    EnumBoutonsDialog.Ok, null, r.Detail);
                                break;

                            // If the user accepts the certificate it is marked Accepted on the
                            // server settings and the test runs again recursively, showing the
                            // certificate once more if the server still reports a problem;
                            // declining ends the test.
                            case EnumConnexionFTP.ProblemeCertificat:
                                if (CertificatFTPHelper.ShowCertificat(r.Certificat) == EnumDialogResult.Ok)
                                {
                                    selectedServeurFTP.Valeur.ValidationCertificat = EnumValidationCertificat.Accepted;
                                    TesterConnexionFtp();
                                }
                                break;

                            default:
                                Prompt.ShowMessage(r.Message, EnumCustomDialogIcons.Erreur, EnumBoutonsDialog.Ok, null, r.Detail);
                                break;
                        }
                    }
                    finally
                    {
                        serviceExpeditionClient.Dispose();
                    }
                }
                finally
                {
                    WindowHelper.SetCursorNull();
                }
            }
        }

        public ICommand OuvrirHistoriqueCommand
        {
            get
            {
                return _OuvrirHistoriqueCommand ?? (_OuvrirHistoriqueCommand = new DelegateCommand(OuvrirHistoriqueCenterBE));
            }
        }

        /// <summary>
        /// Reads the CenterBE sub-view-model, which exists only for CenterBE diffusions, and passes
        /// GetHistoriqueVersionsCenter so that the window can query history itself.
        /// </summary>
        private void OuvrirHistoriqueCenterBE()
        {
            var fenetre = new VersionsHistoryWindowVM(_PersistanceCenter, DiffusionCenterBE.ObjetBinded.Identifiant, GetHistoriqueVersionsCenter);
            WindowManager.ShowWindow(fenetre,fenetre);
        }

        #endregion Methods

        #region Question

        /// <summary>
        /// Retourne true si le destinataire du mail 
        /// Peut être avec la propriété EmailDestinataire ou InformationMail
        /// </summary>
        /// <returns></returns>
        internal bool HasEnvoiEmail()
        {
            // True for Email and Cloud types, or when either email flag is on; the information
            // flag is false for public diffusions.
            return TypeDiffusion.IsIn(EnumTypeDiffusion.Email, EnumTypeDiffusion.Cloud)
                   || IsEnvoyerEmailInformation
                   || IsEnvoyerEmailErreur;
        }

        #endregion Question

        #region CONDITION

        public ObservableCollection<ConditionMessengerVM> ConditionsVM
        {
            get { return _ConditionsVM; }
        }

        public ICommand AjouterConditionCommand
        {
            get
            {
                return _AjouterConditionCommand
                       ?? (_AjouterConditionCommand = new DelegateCommand(AjouterCondition));
            }
        }

        private void AjouterCondition()
        {
            // Proposes a fresh name from the existing conditions, counting from their number plus
            // one.
            string nouveauNomCondition = ObjetBinded.Conditions.NouveauNom(Traduction.rs_ConditionNumero, true, false, ObjetBinded.Conditions.Count + 1);
            ConditionMessenger conditionMessengerSource = new ConditionMessenger() { Nom = nouveauNomCondition};
            // The new condition is not in ObjetBinded.Conditions yet; a cancelled dialog discards
            // it and only the confirmed path adds it through AddConditionAction.
            ConditionMessengerVM conditionMessengerVMModifier = new ConditionMessengerVM(this, conditionMessengerSource, true);
            ConditionMessengerWindow formGestionConditionNouvelleExpedition =
                new ConditionMessengerWindow(conditionMessengerVMModifier);
            if (WindowManager.ShowWindow(formGestionConditionNouvelleExpedition, conditionMessengerVMModifier))
            {
                AddConditionAction conditionUndoRedo = new AddConditionAction(this, conditionMessengerVMModifier);
                GetUndoRedoManager().AjouterEtDo(conditionUndoRedo);
            }
        }

        public ICommand SupprimerConditionCommand
        {
            get
            {
                return _SupprimerConditionCommand
                       ?? (_SupprimerConditionCommand = new DelegateCommand<ConditionMessengerVM>(SupprimerCondition));
            }
        }

        /// <summary>
        /// Removal goes through an undo action, so undo restores the condition.
        /// </summary>
        private void SupprimerCondition(ConditionMessengerVM conditionMessengerVM)
        {
            SupprimerConditionUndoRedo supprimerConditionUndoRedo = new SupprimerConditionUndoRedo(this, conditionMessengerVM);
            GetUndoRedoManager().AjouterEtDo(supprimerConditionUndoRedo);
        }
        public ICommand ModifierConditionCommand
        {
            get
            {
                return _ModifierConditionCommand
                       ?? (_ModifierConditionCommand =
                           new DelegateCommand<ConditionMessengerVM>(ModifierCondition));
            }
        }

        private void ModifierCondition(ConditionMessengerVM conditionMessengerVM)
        {
            // Edits a separate view model over the same bound condition, so the edit action
            // receives both the original and the edited view models.
            ConditionMessengerVM conditionMessengerVMModifier = new ConditionMessengerVM(this, conditionMessengerVM.ObjetBinded, false);
            ConditionMessengerWindow formGestionConditionNouvelleExpedition =
                new ConditionMessengerWindow(conditionMessengerVMModifier);
            if (WindowManager.ShowWindow(formGestionConditionNouvelleExpedition, conditionMessengerVMModifier))
            {
                ConditionMessengerEditAction conditionUndoRedo = new ConditionMessengerEditAction(this, conditionMessengerVM, conditionMessengerVMModifier);
                GetUndoRedoManager().AjouterEtDo(conditionUndoRedo);
            }
        }

        /// <summary>
        /// Wraps an existing condition with the flag false, the same as the edit path; only
        /// AjouterCondition passes true.
        /// </summary>
        private ConditionMessengerVM ConditionToConditionVM(ConditionMessenger arg1)
        {
            return new ConditionMessengerVM(this, arg1, false);
        }

        #endregion

        /// <summary>
        /// Rebuilds the list with one entry per public programmation of the project; non-public
        /// programmations are left out. The scheduling flag is then set directly, without undo, to
        /// whether any listed programmation contains this diffusion.
        /// </summary>
        internal void ChargerProgrammations()
        {
            Programmations = new ObservableCollection<ProgrammationDiffusionVM>();
            foreach (Programmation programmeParRaport in Projet.ObjetBinded.Projet.Programmations.Where(_ => _.IsPublic))
            {
                Programmations.Add(new ProgrammationDiffusionVM(programmeParRaport, DiffusionVM, GetUndoRedoManager(), _PersistanceMySystemClientLectureMessenger));
            }

            SetIsPlannifierEnvoiDansProgrammation(Programmations.Any(ProgrammeSelected));
        }

        /// <summary>
        /// Raising the Destinataires notification makes bindings re-read the same collection after
        /// recipient actions; the summary and the rule lists of this view model and its parent are
        /// then re-checked.
        /// </summary>
        internal void RafraichirRegles()
        {
            OnPropertyChanged(DestinatairesPropName);
            MettreAJourResume();
            RegleHelper.Verifier(Regles);
            RegleHelper.Verifier(DiffusionVM.Regles);
            RegleHelper.Verifier(DiffusionVM.Avertissements);
        }

        /// <summary>
        /// Checks in order and stops at the first match: no files (unless CenterBE), no recipients
        /// for a non-local private diffusion, no recipients for local network while a file diffuses
        /// with recipient rights, then FTP without a server; otherwise it builds the send text with
        /// the destination.
        /// </summary>
        internal void MettreAJourResume()
        {
            if (!GetFichiersDiffused().Any() && DiffusionCenterBE == null)
            {
                Resume = Traduction.rs_AucunFichierDansDiffusion;
                return;
            }

            // A public diffusion passes without recipients, and local network is handled by the
            // next check instead.
            if (TypeDiffusion != EnumTypeDiffusion.ReseauLocal && !IsDiffusionPublicUndoRedo && !Destinataires.Any())
            {
                Resume = Traduction.rs_AucunDestinataire;
                return;
            }

            if (TypeDiffusion == EnumTypeDiffusion.ReseauLocal && !Destinataires.Any())
            {
                // For local network without recipients the message appears only when a file relies
                // on recipient rights; otherwise the checks continue.
                if (GetFichiersDiffused().Any(_ => _.IsDiffusionAvecDroitDestinataires))
                {
                    Resume = Traduction.rs_AucunDestinataireMaisDiffusionAvecDroitDestinataires;
                    return;
                }
            }

            // DiffusionServeurFTP is non-null here because the type is ServeurFTP.
            if (TypeDiffusion == EnumTypeDiffusion.ServeurFTP && DiffusionServeurFTP.SelectedServeurFTPUndoRedo == null)
            {
                Resume = Traduction.rs_AucunServeurFtpChoisi;
                return;
            }

            // Example: an FTP diffusion with files, recipients and a selected server gets the send
            // text built around the server-name text from GetNomLieu.
            string nomLieu = GetNomLieu();
            string envoyerSur = string.Format(Traduction.rs_EnvoiXY, nomLieu);
            Resume = envoyerSur;
        }

        /// <summary>
        /// Returns the one sub-view-model the constructor built for this type, typed as
        /// DiffusionReseauLocalVM, which every sub-view-model type converts to.
        /// </summary>
        internal DiffusionReseauLocalVM GetDiffusionSelectionnee()
        {
            switch (TypeDiffusion)
            {
                case EnumTypeDiffusion.ReseauLocal:
                    return DiffusionReseauLocal;

                case EnumTypeDiffusion.Email:
                    return DiffusionEmail;

                case EnumTypeDiffusion.ServeurFTP:
                    return DiffusionServeurFTP;

                case EnumTypeDiffusion.Cloud:
                    return DiffusionOneDrive;

                case EnumTypeDiffusion.Center:
                    return DiffusionCenter;

                case EnumTypeDiffusion.CenterBE:
                    return DiffusionCenterBE;

                default:
                    throw new ArgumentOutOfRangeException();
            }
        }

        internal IEnumerable<FichierDiffusedVM> GetFichiersDiffused()
        {
            // Depends on GetDiffusionSelectionnee, so an unknown type throws here as well.
            return GetDiffusionSelectionnee().ListeFichierDiffused;
        }

        private string GetNomLieu()
        {
            switch (TypeDiffusion)
            {
                case EnumTypeDiffusion.ReseauLocal:
                    return Traduction.rs_SurLeReseauLocal;

                case EnumTypeDiffusion.Email:
                    return Traduction.rs_ParEmail;

                case EnumTypeDiffusion.ServeurFTP:
                    // When reached from MettreAJourResume a server is known to be selected, since
                    // the null case returned earlier.
                    return string.Format(Traduction.rs_SurLeserveurX, DiffusionServeurFTP.SelectedServeurFTPUndoRedo.Nom);

                case EnumTypeDiffusion.Center:
                    return Traduction.rs_VersCenter;

                case EnumTypeDiffusion.CenterBE:
                    return Traduction.rs_parCenterBE;

                case EnumTypeDiffusion.Cloud:
                    // The selected drive's name is compared with the personal Google Drive label;
                    // any other drive name gives the OneDrive text.
                    if (DiffusionOneDrive.SelectionOneDrive.SelectedDrive.Nom == Traduction.rs_CompteGoogleDrivePerso)
                    {
                        return Traduction.rs_ParGoogleDrive;
                    }
                    return Traduction.rs_ParOneDrive;

                default:
                    throw new ArgumentOutOfRangeException();
            }
        }

        /// <summary>
        /// Maps each type to a fixed index from 0 to 4; CenterBE instead sets SelectedIndexCenterBE
        /// to 0, 1 or -1 from the email flags, with information taking priority, which in turn sets
        /// SelectedIndex to 5, 7 or 8.
        /// </summary>
        internal void MettreAJourSelectedIndex()
        {
            switch (TypeDiffusion)
            {
                case EnumTypeDiffusion.ReseauLocal:
                    SelectedIndex = 0;
                    break;

                case EnumTypeDiffusion.ServeurFTP:
                    SelectedIndex = 1;
                    break;

                case EnumTypeDiffusion.Email:
                    SelectedIndex = 2;
                    break;

                case EnumTypeDiffusion.Cloud:
                    SelectedIndex = 3;
                    break;

                case EnumTypeDiffusion.Center:
                    SelectedIndex = 4;
                    break;

                case EnumTypeDiffusion.CenterBE:
                    if (IsEnvoyerEmailInformation)
                    {
                        SelectedIndexCenterBE = 0;
                    }
                    else if (IsEnvoyerEmailErreur)
                    {
                        SelectedIndexCenterBE = 1;
                    }
                    else
                    {
                        SelectedIndexCenterBE = -1;
                    }
                    break;

                default:
                    throw new ArgumentOutOfRangeException();
            }
        }

        /// <summary>
        /// Each case copies its sub-view-model's files with ToList before checking them, so the
        /// check iterates over a snapshot.
        /// </summary>
        internal void MettreAJourFichiers()
        {
            switch (TypeDiffusion)
            {
                case EnumTypeDiffusion.ReseauLocal:
                    VerifierClasseurContientElementObsoleteDesFiles(DiffusionReseauLocal.ListeFichierDiffused.ToList());
                    break;

                case EnumTypeDiffusion.ServeurFTP:
                    VerifierClasseurContientElementObsoleteDesFiles(DiffusionServeurFTP.ListeFichierDiffused.ToList());
                    break;

                case EnumTypeDiffusion.Email:
                    VerifierClasseurContientElementObsoleteDesFiles(DiffusionEmail.ListeFichierDiffused.ToList());
                    break;

                case EnumTypeDiffusion.Cloud:
                    VerifierClasseurContientElementObsoleteDesFiles(DiffusionOneDrive.ListeFichierDiffused.ToList());
                    break;

                case EnumTypeDiffusion.Center:
                    VerifierClasseurContientElementObsoleteDesFiles(DiffusionCenter.ListeFichierDiffused.ToList());
                    break;

                case EnumTypeDiffusion.CenterBE:
                    VerifierClasseurContientElementObsoleteDesFiles(DiffusionCenterBE.ListeFichierDiffused.ToList());
                    break;

                default:
                    throw new ArgumentOutOfRangeException();
            }
        }

        private void VerifierClasseurContientElementObsoleteDesFiles(List<FichierDiffusedVM> fichierDiffuseds)
        {
            // Only files that cannot be removed have their obsolete-element rule re-verified.
            foreach (FichierDiffusedVM fichierDiffuseVM in fichierDiffuseds.Where(_ => !_.IsFichierSuppressionPossible))
            {
                fichierDiffuseVM.RegleClasseurContientElementObsolete.Verifier();
            }
        }

        /// <summary>
        /// Subscribed in the constructor to the frequency editor's DemandeResume event.
        /// </summary>
        private void FrequenceOnDemandeResume(object sender, EventArgs eventArgs)
        {
            MettreAJourResume();
        }

        private bool ProgrammeSelected(ProgrammationDiffusionVM arg)
        {
            // A programmation counts as selected when its Programmes collection contains this
            // diffusion's bound model.
            return arg.ObjetBinded.Programmes.Contains(_DiffusionVM.ObjetBinded);
        }
    }
}
