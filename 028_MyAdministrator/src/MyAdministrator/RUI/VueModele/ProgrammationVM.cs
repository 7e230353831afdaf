using System;
using System.Collections.Generic;
using MyIdentity.BI.DTO;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.ServiceModel;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Data;
using System.Windows.Input;
using App.Views;
using MyAdministrator.BI.Classe;
using MyCore.FW.Helper;
using MyData.BI.Helper;
using MyData.BI.Persistance.Classe;
using IxbeRix.RUI.VueModele.Interface;
using MyFile.Data.Helper;
using GalroVik.FW.Classe;
using GalroVik.FW.Helper;
using GalroVik.RUI.Helper;
using GalroVik.RUI.Vue;
using GalroVik.RUI.VueModele;
using MyKernel.BI.BI.Classe;
using MyKernel.BI.BI.Interface;
using MyKernel.BI.BI.MyEnum;
using MyKernel.BI.Classe;
using MyKernel.BI.Helper;
using MyKernel.BI.Moteur.MyEnum;
using MyKernel.BI.Persistance.Classe;
using MyKernel.BI.Securite.Classe;
using MyKernel.BI.Service.Interface;
using MyKernel.RUI.UndoRedo;
using MyKernel.RUI.Vue.Fenetres;
using MyKernel.RUI.VueModele;
using MyKernel.RUI.VueModele.Interface;
using MyKernel.RUI.VueModele.Regle;
using MyMessenger.BI.Service.Interface;
using MyTranslation.FW;
using PathHelper = MyFile.Data.Helper.PathHelper;

namespace MyAdministrator.RUI.VueModele
{
    /// <summary>
    /// VueModele d'une programmation
    /// </summary>
    [CallbackBehavior(UseSynchronizationContext = false)]
    public sealed class ProgrammationVM : VueModeleBase<Programmation>, IProgrammationVM, IItemExtensionVM, IJournalOwnerDC,
        IServiceProgrammationCallBack, IServiceETLCallBack, IServiceExpeditionCallBack, IServiceCommandeCallBack, INom
    {
        #region Variables

        // Globales
        /// <summary>
        /// Objet de gestion des appels au Service
        /// </summary>
        private readonly ProjetAdministrator _administratorWCF;
        
        /// <summary>
        ///     Projet DC associé au projet classe métier
        /// </summary>
        private readonly ProjetAdministratorDC _projetDc;

        /// <summary>
        /// VueModele de gestion des programmations
        /// </summary>
        private readonly GestionProgrammationVM _gestionProgrammationVm;

        /// <summary>
        /// Controleur des actions undo/redo
        /// </summary>
        private readonly UndoRedoManager _undoRedoManager;

        /// <summary>
        /// Utilisateur ayant demandé le lancement de la programmation
        /// </summary>
        private readonly Utilisateur _utilisateurEnCours;

        /// <summary>
        /// Permet la gestion de l'affichage des programmations par l'utilisateur
        /// </summary>
        private readonly ICollectionView _collectionView;

        /// <summary>
        /// Nnombre de ligne ajouté lors d'une exécution
        /// </summary>
        private int _nbLigneAjoute;

        /// <summary>
        /// Nombre de ligne modifié lors d'exécution
        /// </summary>
        private int _nbLigneModifie;

        /// <summary>
        /// Nombre de ligne supprimé lors de l'exécution
        /// </summary>
        private int _nbLigneSupprime;

        /// <summary>
        /// Sélecteur de détails de progression de l'élément sélectionné
        /// </summary>
        private readonly SelecteurUnique<LogDetailVM> _selecteurDetailJournal;

        /// <summary>
        /// Exécuteur de programme
        /// </summary>
        private ProgrammationRunner? _executeur;

        /// <summary>
        /// Items programmables
        /// </summary>
        private readonly SelecteurUnique<NommableValeurArbreProgrammeVM> _selecteurProgramme;

        /// <summary>
        ///     VueModel d'information d'email
        /// </summary>
        private readonly EmailInformationVM _emailInfoErreur;

        /// <summary>
        /// Collection des nommables concernés par la programmation (ETL, commande...)
        /// </summary>
        private ObservableCollectionAddRange<NommableValeurArbreProgrammeVM> _programmes;

        /// <summary>
        /// Régle - Serveur SMTP valide
        /// </summary>
        private readonly RegleSMTPValide _regleServeurSMTPValide;

        /// <summary>
        /// Objet de vérrou pour accès multithread
        /// </summary>
        private readonly object _lock = new();

        // Propriétés
        /// <summary>
        /// Nom de la propriété
        /// </summary>
        internal static readonly string NomPropertyName = ReflexionHelper<ProgrammationVM>.GetNomMembreAvecAjout(x => x.Nom);

        /// <summary>
        /// Est en cours de renommage
        /// </summary>
        private bool _isInEdition;

        /// <summary>
        /// Nom de la propriété
        /// </summary>
        private static readonly string NomProprieteIsInEdition = ReflexionHelper<ProgrammationVM>.GetNomMembreAvecAjout(x => x.IsInEdition);

        /// <summary>
        /// Nom de l'item en cours de renommage
        /// </summary>
        private string? _nomEnCoursRenommage;

        /// <summary>
        /// Nom de la propriété
        /// </summary>
        private static readonly string NomProprieteNomEnCoursRenommage = ReflexionHelper<ProgrammationVM>.GetNomMembreAvecAjout(x => x.NomEnCoursRenommage);

        /// <summary>
        /// Nom de la propriété
        /// </summary>
        private static readonly string NomProprieteStatus = ReflexionHelper<ProgrammationVM>.GetNomMembreAvecAjout(x => x.Status);

        /// <summary>
        /// Nom de la propriété
        /// </summary>
        private static readonly string NomProprieteDateDerniereExecution = ReflexionHelper<ProgrammationVM>.GetNomMembreAvecAjout(x => x.DateDerniereExecution);

        /// <summary>
        /// Fréquence de la programmation
        /// </summary>
        private FrequencesVM _frequences;

        /// <summary>
        /// Nom de la propriété
        /// </summary>
        private static readonly string NomProprieteFrequences = ReflexionHelper<ProgrammationVM>.GetNomMembreAvecAjout(x => x.Frequences);

        /// <summary>
        /// Résumé de la programmation
        /// </summary>
        private string _resume;

        /// <summary>
        /// Nom de la propriété
        /// </summary>
        private static readonly string NomProprieteResume = ReflexionHelper<ProgrammationVM>.GetNomMembreAvecAjout(x => x.Resume);

        /// <summary>
        /// Pourcentage de progression
        /// </summary>
        private int _progression;

        /// <summary>
        /// Nom de la propriété
        /// </summary>
        private static readonly string NomProprieteProgression = ReflexionHelper<ProgrammationVM>.GetNomMembreAvecAjout(x => x.Progression);

        /// <summary>
        /// Etat de la programmation
        /// </summary>
        private EnumEtatProgression _etatProgression;

        /// <summary>
        /// Nom de la propriété
        /// </summary>
        private static readonly string NomProprieteEtatProgression =
            ReflexionHelper<ProgrammationVM>.GetNomMembreAvecAjout(x => x.EtatProgression);

        /// <summary>
        /// Tâche en cours de progression
        /// </summary>
        private string? _etapeProgression;

        /// <summary>
        /// Nom de la propriété
        /// </summary>
        private static readonly string NomProprieteEtapeProgression =
            ReflexionHelper<ProgrammationVM>.GetNomMembreAvecAjout(x => x.EtapeProgression);

        /// <summary>
        /// Historique de la programmation
        /// </summary>
        private string? _historiqueProgression;

        /// <summary>
        /// Nom de la propriété
        /// </summary>
        private static readonly string NomProprieteHistoriqueProgression =
            ReflexionHelper<ProgrammationVM>.GetNomMembreAvecAjout(x => x.HistoriqueProgression);

        /// <summary>
        /// Etat modifié de la programmation
        /// </summary>
        private bool _isModified;

        /// <summary>
        /// Vrai si la programmation est visible pour l'utilisateur
        /// </summary>
        private bool _isVisible = true;

        /// <summary>
        /// Un sélecteur d'un historique de la programmation
        /// </summary>
        private readonly SelecteurUnique<LogHistoriqueLancementVM> _selecteurHistorique;

        /// <summary>
        /// Liste des historiqes de la programmation
        /// </summary>
        private readonly ObservableCollection<LogHistoriqueLancementVM> _historiqueLancements;

        /// <summary>
        /// Etat de chargement des historiques de la programmation
        /// </summary>
        private bool _isHistoriqueLancementChargementEnCours;

        /// <summary>
        /// Nom de la propriété
        /// </summary>
        private static readonly string NomProprieteIsHistoriqueLancementChargementEnCours =
            ReflexionHelper<ProgrammationVM>.GetNomMembreAvecAjout(x => x.IsHistoriqueLancementChargementEnCours);

        /// <summary>
        /// Nom de la propriété
        /// </summary>
        private static readonly string NomProprieteHasNoHistoriqueLancement =
            ReflexionHelper<ProgrammationVM>.GetNomMembreAvecAjout(x => x.HasNoHistoriqueLancement);

        /// <summary>
        /// Vrai si la programmation est en cous d'exécution
        /// </summary>
        private bool _isProgrammationEnCours;

        /// <summary>
        /// Nom de la propriété
        /// </summary>
        private static readonly string NomProprieteIsProgrammationEnCours =
            ReflexionHelper<ProgrammationVM>.GetNomMembreAvecAjout(x => x.IsProgrammationEnCours);

        /// <summary>
        /// Nom de la propriété
        /// </summary>
        private static readonly string NomProprieteIsArretSiErreurUndoRedo =
            ReflexionHelper<ProgrammationVM>.GetNomMembreAvecAjout(x => x.IsArretSiErreurUndoRedo);

        /// <summary>
        /// Nom de la propriété
        /// </summary>
        private static readonly string NomProprieteIsPublico =
            ReflexionHelper<ProgrammationVM>.GetNomMembreAvecAjout(x => x.IsPublic);

        /// <summary>
        /// Nom de la propriété
        /// </summary>
        private static readonly string NomProprieteIsVisible =
            ReflexionHelper<ProgrammationVM>.GetNomMembreAvecAjout(x => x.IsVisible);

        /// <summary>
        /// Nom de la propriété
        /// </summary>
        private static readonly string NomProprieteIsEnvoyerEmailErreurUndoRedo =
            ReflexionHelper<ProgrammationVM>.GetNomMembreAvecAjout(x => x.IsEnvoyerEmailErreurUndoRedo);
        
        /// <summary>
        /// Nom de la propriété
        /// </summary>
        private static readonly string NomProprieteIsVerrouilled =
            ReflexionHelper<ProgrammationVM>.GetNomMembreAvecAjout(x => x.IsVerrouilled);

        /// <summary>
        /// Extension de l'item
        /// </summary>
        private readonly ItemExtensionVM _extensionVM;

        //Commandes
        /// <summary>
        /// Commande - Lancer exécuter
        /// </summary>
        private ICommand _commandLancerExecution;

        /// <summary>
        /// Commande - Ajouter un élément
        /// </summary>
        private ICommand _commandAjouterElement;

        /// <summary>
        /// Commande - Supprimer un élément
        /// </summary>
        private ICommand _commandSupprimerElement;

        /// <summary>
        /// Commande - Monter un élément
        /// </summary>
        private ICommand _commandMonterElement;

        /// <summary>
        /// Commande - Descendre un élément
        /// </summary>
        private ICommand _commandDescendreElement;

        /// <summary>
        /// Commande - Renommer un élément
        /// </summary>
        private ICommand _commandRenommerElement;

        /// <summary>
        /// Commande - Vider le journal
        /// </summary>
        private ICommand _commandViderJournalBord;

        /// <summary>
        /// Commande - Vider le journal des erreurs
        /// </summary>
        private ICommand _commandViderJournalErreur;

        /// <summary>
        /// Commande - Editer une programmation
        /// </summary>
        private ICommand _commandEditer;

        /// <summary>
        /// Commande - Serveur SMTP
        /// </summary>
        private ICommand _commandServeurSMTP;

        /// <summary>
        /// Commande - Email par défaut
        /// </summary>
        private ICommand _commandEmailParDefaut;
        #endregion

        #region Constructeurs

        /// <summary>
        ///     Constructeur
        /// </summary>
        /// <param name="projetDc"> </param>
        /// <param name="programmationVm"> </param>
        /// <param name="gestionProgrammationVm"> Gestionnaire de programmations </param>
        /// <param name="undoRedoManager"> Gestion des actions undo et redo </param>
        /// <param name="utilisateurEnCours"> Utilisateur ayant programmé l'exécution</param>
        internal ProgrammationVM(ProjetAdministratorDC projetDc, GestionProgrammationVM gestionProgrammationVm,Programmation programmationVm, UndoRedoManager undoRedoManager,Utilisateur utilisateurEnCours) : base(programmationVm)
        {
            _administratorWCF = projetDc.ObjetBinded;
            _projetDc = projetDc;
            _gestionProgrammationVm = gestionProgrammationVm;
            _undoRedoManager = undoRedoManager;
            _utilisateurEnCours = utilisateurEnCours;

            _extensionVM = new ItemExtensionVM(programmationVm.InfoExtension, () => Nom);
            Frequences = new FrequencesVM(programmationVm.Frequence, null, _undoRedoManager);
            Frequences.DemandeResume += EventResumeFrequenceDemandee;
            //Verrouille la fréquence en cas d'élément de type commande
            if(programmationVm.Programmes.Any(p => p is LigneCommande))
            {
                // A chain containing a command line gets its recurrence locked at construction.
                // Later additions are not re-checked here.
                Frequences.IsRecurrenceVerouilled = true;
            }
            _selecteurProgramme= new SelecteurUnique<NommableValeurArbreProgrammeVM>(string.Empty);
            Programmes = new ObservableCollectionAddRange<NommableValeurArbreProgrammeVM>(programmationVm.Programmes.Select(x => CreerConteneurNommable(x)));
            // Default view shared by every binding on Programmes. RafraichirVue refreshes this
            // view after in-place changes that the collection does not signal.
            _collectionView = CollectionViewSource.GetDefaultView(Programmes);

            // Historique des lancements
            _selecteurHistorique = new SelecteurUnique<LogHistoriqueLancementVM>(string.Empty);
            // When another launch is selected, its detail selection is cleared so that no detail
            // from a previous browse stays selected.
            _selecteurHistorique.SelectionChanged += (_, _) =>
            {
                if (_selecteurHistorique.SelectedItem != null)
                {
                    _selecteurHistorique.SelectedItem.SelecteurDetail.Deselectionner(true);
                } 
            };
            _historiqueLancements = new ObservableCollection<LogHistoriqueLancementVM>();

            _selecteurDetailJournal = new SelecteurUnique<LogDetailVM>(string.Empty);
            // The error e-mail view model falls back on the project's default error e-mail.
            _emailInfoErreur = new EmailInformationVM(programmationVm.EmailErreur, EnumTypeVariables.EmailMessengerMailErreur, true, _administratorWCF.EmailErreurParDefaut, _undoRedoManager);

            // Régle - Email valide
            _regleServeurSMTPValide = new RegleSMTPValide(_administratorWCF.ServeurSMTP, () => true);
            // The SMTP rule is checked once here so its state is known before any binding reads
            // it.
            RegleSMTPValide.Verifier();
        }

        #endregion

        #region Proprietes

        public EmailInformationVM EmailErreur => _emailInfoErreur;

        /// <summary>
        ///     Retourne faux
        /// </summary>
        public bool IsLogEtl => false;

        /// <summary>
        /// Collection de nommables concernés par la programmation (ETL, commande...)
        /// </summary>
        public ObservableCollectionAddRange<NommableValeurArbreProgrammeVM> Programmes
        {
            get => _programmes;
            internal set => _programmes = value;
        }

        /// <summary>
        /// Sélecteur des éléments de la programmation
        /// </summary>
        internal SelecteurUnique<NommableValeurArbreProgrammeVM> GetSelecteurProgrammes()
        {
            return _selecteurProgramme;
        }

        /// <summary>
        ///     Force la mise à jour de la propriété bindée de type input graphique
        /// </summary>
        internal void NotifierPropertiesChanged()
        {
            // nameof yields only the member name "InfosModele", which is raised on this view
            // model.
            OnPropertyChanged("InfosModele");
        }

        /// <summary>
        /// Force la mise à jour des éléments de la programmation
        /// </summary>
        internal void RafraichirVue()
        {
            _collectionView.Refresh();
        }

        /// <summary>
        /// Nom de la programmation
        /// </summary>
        public string Nom
        {
            get => ObjetBinded.Nom;
            set
            {
                ObjetBinded.Nom = value;
                SetIsModified(true);
                OnPropertyChanged(NomPropertyName);
            }
        }

        /// <summary>
        /// Indique si le nom est en cours de renommage
        /// </summary>
        public bool IsInEdition
        {
            get => _isInEdition;

            set
            {
                _isInEdition = value;
                OnPropertyChanged(NomProprieteIsInEdition);
            }
        }

        /// <summary>
        /// Nom en cours de renommage
        /// </summary>
        public string? NomEnCoursRenommage
        {
            get
            {
                // Si c'est vide, c'est qu'on vient de lancer le renommage, on prend le Nom actuel du point
                if (string.IsNullOrWhiteSpace(_nomEnCoursRenommage))
                {
                    // A blank or whitespace-only value is replaced by the current name. Each new
                    // rename therefore starts from the existing name, and clearing the box
                    // restores it on the next read.
                    _nomEnCoursRenommage = Nom;
                }
                return _nomEnCoursRenommage;
            }
            set
            {
                // Notifies only on a real change to avoid redundant binding updates.
                if (_nomEnCoursRenommage != value)
                {
                    _nomEnCoursRenommage = value;
                    OnPropertyChanged(NomProprieteNomEnCoursRenommage);
                }
            }
        }

        /// <summary>
        /// Status de la programmation
        /// </summary>
        public string? Status
        {
            get => _status;
            private set
            {
                _status = value;
                OnPropertyChanged(NomProprieteStatus);
            }
        }
        private string? _status = string.Empty;

        /// <summary>
        /// Date fin de la programmation
        /// </summary>
        public DateTime? DateDerniereExecution
        {
            get => ObjetBinded.DateDerniereExecution;
            private set
            {
                ObjetBinded.DateDerniereExecution = value;
                OnPropertyChanged(NomProprieteDateDerniereExecution);
                SetIsModified(true);
            }
        }

        /// <summary>
        /// Fréquences de la programmation
        /// </summary>
        public FrequencesVM? Frequences
        {
            get => _frequences;
            private set
            {
                _frequences = value;
                OnPropertyChanged(NomProprieteFrequences);
            }
        }

        /// <summary>
        /// Résume de la programmation
        /// </summary>
        public string? Resume
        {
            get => _resume;
            private set
            {
                _resume = value;
                OnPropertyChanged(NomProprieteResume);
            }
        }

        /// <summary>
        /// Pourcentage de progression
        /// </summary>
        public int Progression
        {
            get => _progression;
            set
            {
                _progression = value;
                OnPropertyChanged(NomProprieteProgression);
            }
        }

        /// <summary>
        /// Etat de la progression
        /// </summary>
        public EnumEtatProgression EtatProgression
        {
            get => _etatProgression;
            private set
            {
                _etatProgression = value;
                OnPropertyChanged(NomProprieteEtatProgression);
            }
        }

        /// <summary>
        /// Tâche en cours de progression
        /// </summary>
        public string? EtapeProgression
        {
            get => _etapeProgression;
            private set
            {
                _etapeProgression = value;
                OnPropertyChanged(NomProprieteEtapeProgression);
            }
        }

        /// <summary>
        /// Historique de la progression
        /// </summary>
        public string? HistoriqueProgression
        {
            // Empty history is exposed as null so bindings treat it as absent. Appends with +=
            // still work from null.
            get => string.IsNullOrEmpty(_historiqueProgression) ? null : _historiqueProgression;
            private set
            {
                _historiqueProgression = value;
                OnPropertyChanged(NomProprieteHistoriqueProgression);
            }
        }

        #region Etat modifie

        /// <summary>
        ///     Etat modifie
        /// </summary>
        internal bool IsModifiedProgrammation()
        {
            // The item counts as modified when it, its frequencies or its error e-mail changed.
            return _isModified || Frequences.IsModified || EmailErreur.IsModified;
        }

        /// <summary>
        ///     Etat modifie
        /// </summary>
        internal void SetIsModified(bool isModified)
        {
            _isModified = isModified;
            // Clearing cascades to the child view models. Setting true leaves their own flags
            // unchanged.
            if (!isModified)
            {
                Frequences.IsModified = false;
                EmailErreur.IsModified = false;
            }
        }

        #endregion

        #region ArretSiErreur

        /// <summary>
        /// Renvoie la valeur du flage
        /// </summary>
        /// <returns>Valeur du flag</returns>
        private bool CallBack_IsArretSiErreurUndoRedo()
        {
            return ObjetBinded.IsArretSiErreur;
        }

        /// <summary>
        /// Change la valeur du flag
        /// </summary>
        /// <param name="valeur">valeur du flag</param>
        private void CallBack_IsArretSiErreurUndoRedo(bool valeur)
        {
            ObjetBinded.IsArretSiErreur = valeur;
            SetIsModified(true);
            OnPropertyChanged(NomProprieteIsArretSiErreurUndoRedo);
        }

        /// <summary>
        /// Sauvegarder l'état Un script qui se lance en cas d'erreur pendant l'execution ?
        /// </summary>
        public bool IsArretSiErreurUndoRedo
        {
            get => CallBack_IsArretSiErreurUndoRedo();
            set
            {
                // ChangerPropriete captures the current value and the new one. AjouterEtDo applies
                // it immediately and records it for undo. The callback setter is what undo and
                // redo replay, so it, not this setter, marks the item modified and notifies.
                var c = new ChangerPropriete<ProgrammationVM, bool>(this, (v, b) => v.CallBack_IsArretSiErreurUndoRedo(b),
                    CallBack_IsArretSiErreurUndoRedo(), value, Traduction.rs_ModificationArretErreur, true);
                _undoRedoManager.AjouterEtDo(c);
            }
        }

        #endregion

        #region IsPublic

        /// <summary>
        /// Renvoi la valeur du flag
        /// </summary>
        /// <returns>Valeur du flag</returns>
        private bool CallBack_IsPublic()
        {
            return ObjetBinded.IsPublic;
        }

        /// <summary>
        /// Change la valeur du flag
        /// </summary>
        /// <param name="valeur">valeur du flag</param>
        private void CallBack_IsPublic(bool valeur)
        {
            ObjetBinded.IsPublic = valeur;
            SetIsModified(true);
            OnPropertyChanged(NomProprieteIsPublico);
        }

        /// <summary>
        /// Sauvegarder l'état programmation publique pour les utilisateurs
        /// </summary>
        public bool IsPublic
        {
            get => CallBack_IsPublic();
            set
            {
                // Same undo pattern as IsArretSiErreurUndoRedo. The final flag differs, and its
                // meaning lives in ChangerPropriete.
                var c = new ChangerPropriete<ProgrammationVM, bool>(this, (v, b) => v.CallBack_IsPublic(b),
                    CallBack_IsPublic(), value, Traduction.rs_ModificationIsPublicProgrammation, false);
                _undoRedoManager.AjouterEtDo(c);
            }
        }

        /// <summary>
        /// Indique si l'utilisateur ne peut pas modifier l'item à l'exception des fréquences
        /// </summary>
        public bool IsReadOnlyExceptFrequence => IsHerited || Programmes.Any(x => x.Valeur is LigneCommande);
        
        #endregion

        #region IsVisible

        /// <summary>
        /// Vrai si la programmation est visible pour l'utilisateur
        /// </summary>
        public bool IsVisible
        {
            get => _isVisible;
            set
            {
                _isVisible = value;
                OnPropertyChanged(NomProprieteIsVisible);
            }
        }

        /// <summary>
        /// Shows the programmation only when its extension's licence is active.
        /// </summary>
        internal void ActualiserIsVisible(IEnumerable<ExtensionDTO> extensions) => IsVisible = MyKernel.BI.BI.Helper.LicenceCommercialeHelper.HasExtensionValide(ObjetBinded, extensions).IsOperationReussie;
        #endregion

        #region Extension

        /// <inheritdoc />
        public bool IsHerited => ItemExtensionVM.IsExtension;

        /// <summary>
        /// Selecteur d'un historique pour la programmation
        /// </summary>
        public SelecteurUnique<LogHistoriqueLancementVM> SelecteurHistorique => _selecteurHistorique;


        /// <summary>
        /// La liste des hisroques de la proggrammation
        /// </summary>
        public ObservableCollection<LogHistoriqueLancementVM> HistoriqueLancements => _historiqueLancements;

        /// <summary>
        /// Etat de chargement des hisroques de la proggrammation
        /// </summary>
        public bool IsHistoriqueLancementChargementEnCours
        {
            get => _isHistoriqueLancementChargementEnCours;
            set
            {
                _isHistoriqueLancementChargementEnCours = value;
                OnPropertyChanged(NomProprieteIsHistoriqueLancementChargementEnCours);
                // HasNoHistoriqueLancement is derived from this flag, so it must be notified too.
                OnPropertyChanged(NomProprieteHasNoHistoriqueLancement);
            }
        }

        /// <summary>
        /// Vrai si la programmation n'a pas encore d'historique
        /// </summary>
        public bool HasNoHistoriqueLancement => !IsHistoriqueLancementChargementEnCours && HistoriqueLancements.Count == 0;

        /// <summary>
        /// Vrai si la programmmation est en cours de lancement
        /// </summary>
        public bool IsProgrammationEnCours
        {
            get => _isProgrammationEnCours;
            set
            {
                _isProgrammationEnCours = value;
                // IsVerrouilled and most CanExecute rules read this flag, so commands are
                // re-queried and both properties are notified.
                CommandHelper.MettreAJourCanExecute();
                OnPropertyChanged(NomProprieteIsProgrammationEnCours);
                OnPropertyChanged(NomProprieteIsVerrouilled);
            }
        }
        #endregion

        #region Email

        /// <summary>
        /// Renvoi la valeur du flag d'envoi d'email
        /// </summary>
        /// <returns>Valeur du flag</returns>
        private bool CallBack_IsEnvoyerEmailErreurUndoRedo()
        {
            return ObjetBinded.EmailErreur.IsEmailAEnvoyer;
        }

        /// <summary>
        /// Change la valeur du flag d'envoi d'email
        /// </summary>
        /// <param name="valeur">valeur du flag</param>
        private void CallBack_IsEnvoyerEmailErreurUndoRedo(bool valeur)
        {
            ObjetBinded.EmailErreur.IsEmailAEnvoyer = valeur;
            SetIsModified(true);
            OnPropertyChanged(NomProprieteIsEnvoyerEmailErreurUndoRedo);
        }

        /// <summary>
        /// Sauvegarder l'état Un email en cas d'erreur pendant l'execution ?
        /// </summary>
        public bool IsEnvoyerEmailErreurUndoRedo
        {
            get => CallBack_IsEnvoyerEmailErreurUndoRedo();
            set
            {
                // Toggles the send flag on the bound error e-mail through the undo manager, like
                // the other flags.
                var c = new ChangerPropriete<ProgrammationVM, bool>(this, (v, b) => v.CallBack_IsEnvoyerEmailErreurUndoRedo(b),
                    CallBack_IsEnvoyerEmailErreurUndoRedo(), value, Traduction.rs_ModifierEnvoiEmailInfo, false);
                _undoRedoManager.AjouterEtDo(c);
            }
        }

        #endregion
        #region Verrouillage

        /// <summary>
        /// Extension
        /// </summary>
        public ItemExtensionVM ItemExtensionVM => _extensionVM;

        /// <summary>
        /// Indique si l'utilisateur ne peut pas modifier l'item
        /// </summary>
        public bool IsVerrouilled => _isProgrammationEnCours || ItemExtensionVM.IsLicenceCommercialeInvalide;

        #endregion

        /// <summary>
        /// Régle SMTPValide
        /// </summary>
        public RegleSMTPValide RegleSMTPValide => _regleServeurSMTPValide;
        #endregion

        #region Commandes

        /// <summary>
        /// Renvoi la commande Lancer exécution
        /// </summary>
        public ICommand LancerExecutionCommand => _commandLancerExecution ??= new DelegateCommand(LancerProgramation, CanLancerProgrammation);
        /// <summary>
        /// Launching is blocked while a run is in progress or the commercial licence is invalid.
        /// </summary>
        private bool CanLancerProgrammation() => !IsVerrouilled;

        /// <summary>
        /// Lancer l'exécution
        /// </summary>
        private void LancerProgramation()
        {
            LancerProgrammationAsync();
        }

        /// <summary>
        /// Lance la programmation
        /// </summary>
        public void LancerProgrammationAsync()
        {
            // Re-entry guard: a second request during a run is ignored. The flag is set before the
            // runner starts so the commands turn disabled at once.
            if(IsProgrammationEnCours==true)return;

            IsProgrammationEnCours = true;
            // The runner is reused while it exists. It is released in
            // CallBack_ProgrammationTermined.
            _executeur ??= new ProgrammationRunner(this, _gestionProgrammationVm.GetSourceProjet().Configuration);
            _executeur.LancerExecution(_administratorWCF.Nom, ObjetBinded, _utilisateurEnCours.Identifiant, GestionUtilisateursHelper.GetNomAffiched(_utilisateurEnCours));
        }

        /// <summary>
        /// Renvoi la commande d'ajout d'un élément
        /// </summary>
        public ICommand AjouterElementCommand => _commandAjouterElement ??= new DelegateCommand(AjouterElement, CanAjouterElement);
        private bool CanAjouterElement() => !IsProgrammationEnCours;

        /// <summary>
        /// Ajouter un élément
        /// </summary>
        private void AjouterElement()
        {
            ProgrammesArbreVM vm = new(_administratorWCF, ObjetBinded);

            // Only an explicit OK (true) adds items. A false or null result cancels.
            bool? isOkSelected = WindowManager.ShowWindow(new AjouterElementWindow(vm), vm, true, true);

            // Si validation
            if (isOkSelected == true)
            {
                // On ajoute les nouveaux éléments à la liste des éléments de la programmation
                var c = new AjouterProgrammesUndo(vm.SelecteurProgramme.SelectedItems.Select(x=>x.Valeur).ToList(), this);
                _undoRedoManager.AjouterEtDo(c);

                // Ouvre la ligne de commande
                if (vm.IsDemandeLigneCommande)
                {
                    // When the dialog asked for a command line, its editor opens after the add, as
                    // a separate action.
                    AjouterLigneCommande();
                }
            }
        }

        /// <summary>
        /// Renvoi la commande de suppression d'un élément
        /// </summary>
        public ICommand SupprimerCommand => _commandSupprimerElement ??= new DelegateCommand(SupprimerElement, CanSupprimerElement);
        /// <summary>
        /// Deletion needs a selected item, no run in progress and a non-inherited programmation.
        /// </summary>
        private bool CanSupprimerElement() => _selecteurProgramme.SelectedItem != null && !IsProgrammationEnCours && !IsHerited;

        /// <summary>
        /// Supprime l'élément sélectionné
        /// </summary>
        private void SupprimerElement()
        {
            var c = new SupprimerElementUndo(this, _selecteurProgramme.SelectedItem);
            _undoRedoManager.AjouterEtDo(c);
        }

        /// <summary>
        /// Renvoi la commande Monter un élément
        /// </summary>
        public ICommand MonterCommand => _commandMonterElement ??= new DelegateCommand(MonterElement, CanMonterElement);

        /// <summary>
        /// The first item cannot move up, which keeps index - 1 in MonterElement at zero or more.
        /// </summary>
        private bool CanMonterElement() => _selecteurProgramme.SelectedItem != null && _programmes.First() != _selecteurProgramme.SelectedItem && !IsProgrammationEnCours;
        private void MonterElement()
        {
            int index = _programmes.IndexOf(_selecteurProgramme.SelectedItem);

            // Déplace de -1
            var c = new ProgrammeMoveUndoRedo(this, _selecteurProgramme.SelectedItem, index - 1, index);
            _undoRedoManager.AjouterEtDo(c);
        }

        /// <summary>
        /// Renvoi la commande Descendre un élément
        /// </summary>
        public ICommand DescendreCommand => _commandDescendreElement ??= new DelegateCommand(DescendreElement, CanDescendreElement);
        /// <summary>
        /// The last item cannot move down, which keeps index + 1 in DescendreElement inside the
        /// list.
        /// </summary>
        private bool CanDescendreElement() => _selecteurProgramme.SelectedItem != null && _programmes.Last() != _selecteurProgramme.SelectedItem && !IsProgrammationEnCours;
        private void DescendreElement()
        {
            int index = _programmes.IndexOf(_selecteurProgramme.SelectedItem);

            // Déplace de +1
            var c = new ProgrammeMoveUndoRedo(this, _selecteurProgramme.SelectedItem, index + 1, index);
            _undoRedoManager.AjouterEtDo(c);
        }

        /// <summary>
        /// Commande pour renommer un élément
        /// </summary>
        public ICommand RenommerCommand => _commandRenommerElement ??= new DelegateCommand(RenommerElement, CanRenommerElement);
        /// <summary>
        /// Enabled only when the pending name differs, ignoring case, from every programmation's
        /// name including this one. This blocks duplicates and case-only renames. Inherited items
        /// can never be renamed.
        /// </summary>
        private bool CanRenommerElement() => _gestionProgrammationVm.Programmations.All(x => RenommerElement(x)) && !IsHerited;

        private bool RenommerElement(ProgrammationVM vm)
        {
            bool boolean = !String.Equals(vm.Nom, NomEnCoursRenommage, StringComparison.OrdinalIgnoreCase);

            return boolean;
        }

        /// <summary>
        /// Renommer un élément
        /// </summary>
        private void RenommerElement()
        {
            var persistance = (PersistanceMySystemClientProgramation)_gestionProgrammationVm.GetSourceProjet().PersistanceProjet.GetPersistance();
            var c = new RenommerProgrammationUndo(_gestionProgrammationVm, this, NomEnCoursRenommage, persistance);
            _undoRedoManager.AjouterEtDo(c);
        }

        /// <summary>
        /// Renvoi la commande de vidage du journal
        /// </summary>
        public ICommand ViderJournalBordCommand
        {
            get
            {
                _commandViderJournalBord ??= new DelegateCommand(ViderJournalBord);
                return _commandViderJournalBord;
            }
        }

        /// <summary>
        /// Vider le contenu du journal de bord
        /// </summary>
        private void ViderJournalBord()
        {
        }

        /// <summary>
        /// Renvoi la commande de vidage du journal des erreurs
        /// </summary>
        public ICommand ViderJournalErreurCommand
        {
            get
            {
                _commandViderJournalErreur ??= new DelegateCommand(ViderJournalErreur);
                return _commandViderJournalErreur;
            }
        }

        /// <summary>
        /// Vider le contenu du journal des erreurs
        /// </summary>
        private void ViderJournalErreur()
        {
        }

        /// <summary>
        /// Renvoi la commande Editer une programmation
        /// </summary>
        public ICommand EditerCommand => _commandEditer ??= new DelegateCommand<NommableValeurArbreProgrammeVM>(Editer,CanEditer, false);
        private bool CanEditer(NommableValeurArbreProgrammeVM item) => !IsProgrammationEnCours;
        private void Editer(NommableValeurArbreProgrammeVM element)
        {
            // The editor receives this view model and the shared undo manager, so its changes join
            // the same undo history.
            EditerNommableVM vm = new(element, this,false,_undoRedoManager);
            WindowManager.ShowWindow(new EditerElementWindow(vm), vm, true, true);
        }

        /// <summary>
        /// Renvoi la commande Serveur SMTP
        /// </summary>
        public ICommand ServeurSMTPCommand => _commandServeurSMTP ??= new DelegateCommand(ServeurSMTP);

        /// <summary>
        /// Afficher la fenêtre de saisie des paramètres du serveur SMTP
        /// </summary>
        private void ServeurSMTP()
        {
            // SMTP settings are edited at project level through this view model and the shared
            // undo manager.
            ServeurSmtpUndoRedoVM vm = new (this, _projetDc, _undoRedoManager);
            WindowManager.ShowWindow(new ServeurSMTPWindow(vm), vm, true, true);
        }

        /// <summary>
        /// Renvoi la commande Email par défaut
        /// </summary>
        public ICommand EmailParDefautCommand => _commandEmailParDefaut ??= new DelegateCommand(EmailParDefaut);
        private void EmailParDefaut()
        {
            // The default error e-mail dialog edits the project default and the item's error
            // e-mail through the same undo manager.
            EmailErreurParDefautDC vm = new EmailErreurParDefautDC(_administratorWCF.EmailErreurParDefaut, EmailErreur, _undoRedoManager, getPersistanceMyAdministratorClient());
            WindowManager.ShowWindow(new FormEmailErreurParDefaut(vm), vm, true, true);
        }

        #endregion

        #region Methodes

        /// <summary>
        /// Permet de générer le résumé de la programmation
        /// </summary>
        internal void ActualiserResume()
        {
            string msg = string.Format(Traduction.rs_LeLancementProgrammationXAuraLieu, Nom);

            Frequences.Resume = Frequences.GenererResume();
            // The frequency summary is lower-cased to read as the end of the sentence built from
            // the programmation name. It is also stored on Frequences for its own display.
            Resume = msg + Frequences.Resume.ToLower();
        }

        /// <summary>
        /// Charge l'historique des lancements de programmation
        /// </summary>
        internal async Task ChargerHistoriqueAsync()
        {
            IsHistoriqueLancementChargementEnCours = true;
            try
            {
                // Selections are cleared before the list is emptied so the selectors never point
                // at removed entries.
                _selecteurHistorique.Deselectionner(true);
                _selecteurDetailJournal.Deselectionner(true);
                HistoriqueLancements.Clear();

                PersistanceMySystemClientLectureEcriture persistance = (PersistanceMySystemClientLectureEcriture)_gestionProgrammationVm.GetSourceProjet().PersistanceProjet.GetPersistance();
                var r = await ((PersistanceMySystemClientProgramation)persistance).GethistoriqueLancementProgrammationFromLogAsync(ObjetBinded.Identifiant);

                // On a failed read the list stays empty and the status falls back to the ready
                // text.
                if (r.IsOperationReussie)
                {
                    HistoriqueLancements.AddRange(r.Retour.Select(log => new LogHistoriqueLancementVM(log, _selecteurHistorique, EnumTypeLog.Tout, ObjetBinded.Identifiant, (PersistanceMySystemClientProgramation)persistance, true, _administratorWCF.IsCSVBOM, _selecteurDetailJournal)));
                }

                // Status mirrors the result of the first entry, taken as the most recent launch.
                Status = HistoriqueLancements.Any() ? HistoriqueLancements.First().ResultTraduit : Traduction.rs_Pret;

            }
            catch (CommunicationException ex)
            {
                Journal.EcrireException(ex);
                Prompt.ShowException(ex, true);
                _gestionProgrammationVm.GetSourceProjet().PersistanceProjet.Invalidate();
            }
            finally
            {
                // Reset even on failure so HasNoHistoriqueLancement and the loading indicator stay
                // consistent.
                IsHistoriqueLancementChargementEnCours = false;
            }
        }

        #region Evènements

        /// <summary>
        /// Lancement du calcul du résumé de la fréquence demandée
        /// </summary>
        private void EventResumeFrequenceDemandee(object sender, EventArgs e)
        {
            ActualiserResume();
        }
        #endregion

        /// <summary>
        /// Créé un conteneur nommable 
        /// </summary>
        /// <param name="projetBase">Item</param>
        /// <returns>NommableValeurVM</returns>
        private NommableValeurArbreProgrammeVM CreerConteneurNommable(IProgrammable projetBase)
        {
            // Every wrapper shares this view model's program selector, so selection is single
            // across the list.
            return new NommableValeurArbreProgrammeVM(projetBase, element => element.Nom, _selecteurProgramme, false);
        }

        #region Methodes executeur

        public event EventHandler<Tuple<EnumEtatProgression, string>>? ProgressionEvent;

        /// <summary>
        /// Raise the <see cref="ProgrammationVM.ProgressionEvent"/>
        /// </summary>
        /// <param name="e"></param>
        private void MAJProgression(Tuple<EnumEtatProgression, string> e)
        {
            if (ProgressionEvent != null)
            {
                // Raised from the callback thread that reports progress. Handlers that touch the
                // UI must dispatch themselves.
                ProgressionEvent(this, e);
            }
        }

        /// <summary>
        /// MAJ la progression de l'état de l'exécution de la programmation après l'élément identifié (Pour le ProgressionBar la progression)
        /// </summary>
        ///  <param name="idProgrammable">Id du programmable en cours</param>

        private void MAJProgressionApresEtl(string? idProgrammable)
        {
            // Callbacks that pass a null or empty identifier (expedition, diffusion and command
            // callbacks) leave Progression unchanged here. Command progress is set directly in
            // CallBack_CommandeTermined.
            if (string.IsNullOrEmpty(idProgrammable)) 
                return;

            NommableValeurArbreProgrammeVM etlVm = this.Programmes.FirstOrDefault(p => p.Valeur.Identifiant == idProgrammable);
            if (etlVm != null)
            {
                // IndexOf is zero-based, so adding 1 makes the item's own completion count. The
                // first item therefore already yields a non-zero percentage.
                int indexEtlVm = Programmes.IndexOf(etlVm) + 1; //index zero base

                // Integer percentage of the chain done once this item is reached. With 4 items,
                // the 2nd gives (1+1)*100/4 = 50. With 3 items, the 1st gives 100/3 = 33 because
                // the division truncates.
                this.Progression = (indexEtlVm) * 100 / Programmes.Count;
            }
        }

        /// <summary>
        /// [CallBACK_ProgrammationVM]
        /// Callback sur lancement de la programmation
        /// </summary>
        public void CallBack_LancerProgrammation(string idProgrammation, Jeton jeton, DateTime lancement, string nomProgrammation)
        {
            try
            {
                // The class is a callback target with UseSynchronizationContext = false, so
                // callbacks arrive on service threads. This lock serialises them so that
                // HistoriqueProgression appends and progress updates from concurrent callbacks do
                // not interleave.
                lock (_lock)
                {
                    // On vérifie que c'est bien le projet qui est en cours d'édition
                    if (jeton.NomProjet.Equals(_administratorWCF.Nom, StringComparison.OrdinalIgnoreCase))
                    {
                        // Goes through the property setter, so the programmation is also flagged
                        // as modified.
                        DateDerniereExecution = DateTime.Now;

                        // Status du dernier lancement
                        HistoriqueProgression = String.Format(Traduction.rs_LancementDeX, Nom);
                        EtapeProgression = String.Format(Traduction.rs_TacheXSurY, "Initialisation ...", Programmes.Count);
                        Progression = 0;
                        Status = Traduction.rs_EnCours;
                        IsProgrammationEnCours = true;
                        EtatProgression = EnumEtatProgression.EnCours;

                        MAJProgressionApresEtl(null);
                        MAJProgression(Tuple.Create(EnumEtatProgression.EnCours, String.Format(Traduction.rs_Programmation0EnCours, Nom)));
                    }
                }
            }
            catch (Exception ex)
            {
                Journal.EcrireException(ex);
                Prompt.ShowException(ex, true);
            }
        }

        /// <summary>
        /// [CallBACK_ProgrammationVM]
        /// Callback sur fin de la programmation
        /// </summary>
        public void CallBack_ProgrammationTermined(string idProgrammation, Jeton jeton)
        {
            try
            {
                lock (_lock)
                {
                    // On vérifie que c'est bien le projet qui est en cours d'édition
                    if (!jeton.NomProjet.Equals(_administratorWCF.Nom, StringComparison.OrdinalIgnoreCase))
                    {
                        return;
                    }

                    // Ajoute la date de dernière exécution
                    ((PersistanceMySystemClientProgramation)(PersistanceMySystemClientLectureEcriture)_gestionProgrammationVm.GetSourceProjet().PersistanceProjet.GetPersistance()).EnregistrerProgrammationExecution(ObjetBinded);

                    // Rechargement de l'historique des lancements
                    if (Application.Current != null)
                    {
                        // Reloads the launch history synchronously on the UI thread before the
                        // next lines read HistoriqueLancements.First(). Without the wait, the
                        // result below would be computed from an empty or stale list. No
                        // Application means no dispatcher, so the load runs directly.
                        AsyncHelper.CallAndWait(() => Application.Current?.Dispatcher.Invoke<Task>(() => ChargerHistoriqueAsync()));
                    }
                    else
                    {
                        AsyncHelper.CallAndWait(() => ChargerHistoriqueAsync());
                    }

                    // Cleared only after the history reload. Resetting the flag re-evaluates every
                    // command's CanExecute and unlocks the item.
                    IsProgrammationEnCours = false;

                    // Status du dernier lancement
                    string suffixe = " - " + Traduction.rs_Succes + "!";
                    // Default when the history is empty or the last result maps to no case: the
                    // run is reported as successful with the generic success suffix.
                    EtatProgression = EnumEtatProgression.Termine;
                    if (HistoriqueLancements.Any())
                    {
                        LogHistoriqueLancementVM lastLog=HistoriqueLancements.First();

                        // The first history entry is read as the latest launch, and its raw result
                        // drives the final state shown and sent with ProgressionEvent.
                        switch (lastLog.ResultBrut)
                        {
                            case EnumResultatLog.OK:
                                EtatProgression = EnumEtatProgression.Termine;
                                break;

                            case EnumResultatLog.Problem:
                                EtatProgression = EnumEtatProgression.TermineAvecProbleme;
                                break;

                            case EnumResultatLog.Error:
                                EtatProgression = EnumEtatProgression.TermineAvecErreur;
                                break;
                        }
                        suffixe = " - " + lastLog.LibelleResult + "!";
                    }

                    MAJProgression(Tuple.Create(EtatProgression, String.Format(Traduction.rs_Programmation0Termined, ObjetBinded.Nom) + suffixe));
                    
                    // Forced to 100 whatever the outcome. The runner is disposed and cleared so
                    // the next launch builds a new one with the current configuration.
                    Progression = 100;
                    _executeur?.Dispose();
                    _executeur = null;
                }
            }
            catch (Exception ex)
            {
                Journal.EcrireException(ex);
                Prompt.ShowException(ex, true);
            }
        }

        /// <summary>
        /// [CallBACK_ProgrammationVM_Log]
        /// Callback sur état d'un ETL
        /// </summary>
        public void CallBack_EtatETL(int idETL, string programId, string? idModele, EnumEtatProgression etat,
            int nbModeleTotal, int nbModeleFini, int nbModeleEnCours, Jeton jeton, string idProgrammation, LogDetailErreur? logDetailErreur)
        {
            try
            {
                lock (_lock)
                {
                    // On vérifie que c'est bien le projet qui est en cours d'édition et que le modèle est nul
                    if (_administratorWCF.Nom.Equals(jeton.NomProjet, StringComparison.OrdinalIgnoreCase) && StringHelper.IsStringNullOrEmpty(idModele))
                    {
                        MAJProgressionApresEtl(programId);
                        // Mise à jour de l'état de l'ETL
                        var ctx = Programmes.FirstOrDefault(ctx => ctx.Valeur.Identifiant == programId);
                        if (ctx != null)
                            ((ProgrammeEtl)ctx.Valeur).Etat = etat;
                    }
                }
            }
            catch (Exception ex)
            {
                Journal.EcrireException(ex);
                Prompt.ShowException(ex, true);
            }
        }

        /// <summary>
        /// [CallBackIpc_Log]
        /// Callback qui permet à l'ETL de mettre à jour le nombre de lignes
        /// </summary>
        public void CallBack_MettreAJourNombreLigne(int idETL, string programId, string? idModele, MessageRessource message,
            int nbAjouted, int nbModified, int nbSupprimed, int nbtErreur, int nbWarning, string idProgrammation, Jeton jeton)
        {
            // Kept outside the lock. Each call overwrites the previous counts, and
            // CallBack_ModeleTermined passes the last received values when it records a model's
            // end.
            _nbLigneAjoute = nbAjouted;
            _nbLigneModifie = nbModified;
            _nbLigneSupprime = nbSupprimed;
        }

        /// <summary>
        /// [CallBACK_ProgrammationVM]
        /// Callback sur lancement d'un ETL
        /// </summary>
        public void CallBack_LancerETL(int idETL,  string programId, Jeton jeton, string idProgrammation, DateTime lancement, string nomETL)
        {
            try
            {
                lock (_lock)
                {
                    // On vérifie que c'est bien le projet qui est en cours d'édition
                    if (_administratorWCF.Nom.Equals(jeton.NomProjet, StringComparison.OrdinalIgnoreCase))
                    {
                        MAJProgressionApresEtl(programId);
                        NommableValeurArbreProgrammeVM ctx = Programmes.FirstOrDefault(ctx => ctx.Valeur.Identifiant == programId);
                        if (ctx != null)
                        {
                            // Status du dernier lancement
                            HistoriqueProgression += Environment.NewLine;
                            HistoriqueProgression += String.Format(Traduction.rs_LancementDeX, ctx.Nom);
                            EtapeProgression = String.Format(Traduction.rs_TacheXSurY, Programmes.IndexOf(ctx) + 1, Programmes.Count);

                            ((ProgrammeEtl)ctx.Valeur).DateDerniereExecution = DateTime.Now;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Journal.EcrireException(ex);
                Prompt.ShowException(ex, true);
            }
        }

        /// <summary>
        /// [CallBACK_ProgrammationVM_Log]
        /// Callback sur fin d'un ETL
        /// </summary>
        public void CallBack_ETLTermined(int idETL, string programId, Jeton jeton, string idProgrammation, EnumEtatProgression etatProgressionEtl)
        {
            try
            {
                lock (_lock)
                {
                    // On vérifie que c'est bien le projet qui est en cours d'édition
                    if (_administratorWCF.Nom.Equals(jeton.NomProjet, StringComparison.OrdinalIgnoreCase))
                    {
                        MAJProgressionApresEtl(programId);
                        NommableValeurArbreProgrammeVM ctx = Programmes.FirstOrDefault(ctx => ctx.Valeur.Identifiant == programId);
                        if (ctx != null)
                        {
                            // Status du dernier lancement
                            HistoriqueProgression += Environment.NewLine;
                            HistoriqueProgression += String.Format(Traduction.rs_XTermine, ctx.Nom);

                            // Project persistence is reached again per callback rather than
                            // cached, so an invalidated persistence is picked up.
                            PersistanceMySystemClientLectureEcriture persistanceProjet =
                                (PersistanceMySystemClientLectureEcriture)_gestionProgrammationVm.GetSourceProjet()
                                    .PersistanceProjet.GetPersistance();

                            // Mise à jour de l'état de l'ETL
                            persistanceProjet.EnregistrerETLExecution((ProgrammeEtl)ctx.Valeur);

                            // Runs synchronously on the UI thread while _lock is held. UI-thread
                            // code reached from here must not wait on _lock.
                            Application.Current?.Dispatcher.Invoke(() => MAJProgressionApresEtl(programId));

                            persistanceProjet.ViderCacheProjetAsync();
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Journal.EcrireException(ex);
                Prompt.ShowException(ex, true);
            }
        }

        /// <summary>
        /// [CallBACK_ProgrammationVM]
        /// Callback sur lancement d'un Modèle
        /// </summary>
        public void CallBack_LancerModele(int idETL, string programId, string? idModele, DateTime lancement, string idProgrammation, string? nomModele, Jeton? jeton)
        {
            try
            {
                lock (_lock)
                {
                    // On vérifie que c'est bien le projet qui est en cours d'édition
                    if (_administratorWCF.Nom.Equals(jeton.NomProjet, StringComparison.OrdinalIgnoreCase))
                    {
                        MAJProgressionApresEtl(programId);

                        Modele? modele = _administratorWCF.GetByIdentifiant(idModele, (Modele)null);

                        // An identifier not found in the project ends the callback without logging
                        // the model line.
                        if (modele == null)
                            return;
                        HistoriqueProgression += Environment.NewLine;
                        HistoriqueProgression += $"{String.Format(Traduction.rs_LancementDeX, modele.NomComplet)}";

                        // Records the launch time reported by the server as the model's last ETL
                        // date.
                        modele.DetailsDernierETL.DateDernierETL=lancement;
                    }
                }
            }
            catch (Exception ex)
            {
                Journal.EcrireException(ex);
                Prompt.ShowException(ex, true);
            }
        }

        /// <summary>
        /// [CallBACK_ProgrammationVM_Log]
        /// Callback sur fin d'un Modèle
        /// </summary>
        public void CallBack_ModeleTermined(int idETL, string programId, string? idModele, EnumEtatProgression etat, string idProgrammation, Jeton? jeton)
        {
            try
            {
                lock (_lock)
                {
                    // On vérifie que c'est bien le projet qui est en cours d'édition
                    if (_administratorWCF.Nom.Equals(jeton.NomProjet, StringComparison.OrdinalIgnoreCase))
                    {
                        Modele? modele = _administratorWCF.GetByIdentifiant(idModele, (Modele)null);
                        PersistanceMySystemClientLectureEcriture persistanceProjet = (PersistanceMySystemClientLectureEcriture)_gestionProgrammationVm.GetSourceProjet().PersistanceProjet.GetPersistance();

                        if (modele == null)
                            return;

                        HistoriqueProgression += Environment.NewLine;
                        HistoriqueProgression += $"{String.Format(Traduction.rs_XTermine, modele.NomComplet)}";
                        // Uses the row counts last stored by CallBack_MettreAJourNombreLigne for
                        // this model's termination.
                        ModeleHelper.CallbackModeleTermined(modele, _administratorWCF, persistanceProjet, etat, _nbLigneAjoute, _nbLigneModifie, _nbLigneSupprime);
                        persistanceProjet.ViderCacheProjetAsync();
                    }
                }
            }
            catch (Exception ex)
            {
                Journal.EcrireException(ex);
                Prompt.ShowException(ex, true);
            }
        }

        /// <summary>
        /// [CallBACK_ProgrammationVM_Log]
        /// Callback sur lancement de la mise à jour d'index
        /// </summary>
        public void CallBack_LancerMiseAJourIndex(int idETL, string programId, string? idModele, string idProgrammation)
        {
            // Nothing to do
        }
        
        /// <summary>
        /// [CallBACK_ProgrammationVM_Log]
        /// Callback sur fin de la mise à jour d'index
        /// </summary>
        public void CallBack_MiseAJourIndexTermined(int idETL, string programId, string? idModele, EnumEtatProgression etat,string idProgrammation, string message, string detail)
        {
        }

        /// <summary>
        ///     CallbackAdminQueue: Permet de mettre à jour un indicateur de l'état des services d'expedition après traitement
        /// </summary>
        /// <param name="idExpedition"> </param>
        /// <param name="idDiffusion"> </param>
        /// <param name="etat"> </param>
        /// <param name="nbDiffusionTotal"> Nombre total de la diffusion </param>
        /// <param name="nbDiffusionFini"> Nombre de la diffusion terminée </param>
        /// <param name="nbDiffusionEnCours"> Nombre de diffusion en cours </param>
        /// <param name="destinataires">Destinataires de la diffusion (mail ou Dsms)</param>
        /// <param name="erreur"> Message d'erreur de la diffusion </param>
        /// <param name="progression"> </param>
        /// <param name="idProgrammation"></param>
        /// <param name="jeton"></param>
        public void CallBack_EtatExpedition(int idExpedition, string idDiffusion, EnumEtatProgression etat, int nbDiffusionTotal, int nbDiffusionFini, int nbDiffusionEnCours,
         string destinataires, string erreur,
            int? progression,
         string idProgrammation, Jeton jeton)
        {
            try
            {
                lock (_lock)
                {
                    // On vérifie que c'est bien le projet qui est en cours d'édition
                    if (_administratorWCF.Nom.Equals(jeton.NomProjet, StringComparison.OrdinalIgnoreCase))
                    {
                        MAJProgressionApresEtl(idDiffusion);
                    }
                }
            }
            catch (Exception ex)
            {
                Journal.EcrireException(ex);
                Prompt.ShowException(ex, true);
            }
        }

        /// <summary>
        /// [CallBack gestion de l'expedition]
        /// CallbackAdminQueue sur lancement d'une Expedition
        /// </summary>
        public void CallBack_LancerExpedition(int idExpedition, string idProgrammation, Jeton jeton, DateTime lancement, string nomExpedition)
        {
            try
            {
                lock (_lock)
                {
                    // On vérifie que c'est bien le projet qui est en cours d'édition
                    if (_administratorWCF.Nom.Equals(jeton.NomProjet, StringComparison.OrdinalIgnoreCase))
                    {
                        MAJProgressionApresEtl(string.Empty);
                    }
                }
            }
            catch (Exception ex)
            {
                Journal.EcrireException(ex);
                Prompt.ShowException(ex, true);
            }
        }

        /// <summary>
        /// [CallBack gestion de l'expedition]
        /// CallbackAdminQueue sur fin d'une Expedition
        /// </summary>
        public void CallBack_ExpeditionTermined(int idExpedition, string idProgrammation, Jeton jeton)
        {
            try
            {
                lock (_lock)
                {
                    // On vérifie que c'est bien le projet qui est en cours d'édition
                    if (_administratorWCF.Nom.Equals(jeton.NomProjet, StringComparison.OrdinalIgnoreCase))
                    {
                        MAJProgressionApresEtl(string.Empty);

                        // Lets the project refresh its programmation logs on the UI thread once a
                        // mailing ends.
                        Application.Current?.Dispatcher.Invoke(() => _gestionProgrammationVm.ProjetAdministratorDC.ActualiserModeleProjetEvent(EnumTypeLog.Tout));
                    }
                }
            }
            catch (Exception ex)
            {
                Journal.EcrireException(ex);
                Prompt.ShowException(ex, true);
            }
        }

        /// <summary>
        /// [CallBack gestion du diffusion]
        /// CallbackAdminQueue sur lancement d'une Diffusion
        /// </summary>
        public void CallBack_LancerDiffusion(int idExpedition, string idDiffusion, DateTime lancement, string idProgrammation, Jeton jeton, string nomDiffusion)
        {
            try
            {
                lock (_lock)
                {
                    // On vérifie que c'est bien le projet qui est en cours d'édition
                    if (_administratorWCF.Nom.Equals(jeton.NomProjet, StringComparison.OrdinalIgnoreCase))
                    {
                        MAJProgressionApresEtl(string.Empty);
                        // Diffusion callbacks expect the identifier to be one of this chain's
                        // items.
                        NommableValeurArbreProgrammeVM diffusion = Programmes.First(p => p.Valeur.Identifiant == idDiffusion);
                        HistoriqueProgression += Environment.NewLine;
                        HistoriqueProgression += String.Format(Traduction.rs_LancementDeX, diffusion.Nom);
                        EtapeProgression = String.Format(Traduction.rs_TacheXSurY, Programmes.IndexOf(diffusion) + 1, Programmes.Count);
                    }
                }
            }
            catch (Exception ex)
            {
                Journal.EcrireException(ex);
                Prompt.ShowException(ex, true);
            }
        }

        /// <summary>
        /// [CallBack gestion du diffusion]
        /// CallbackAdminQueue sur fin d'un diffusion
        /// </summary>
        public void CallBack_DiffusionTermined(int idExpedition, string idDiffusion, EnumEtatProgression etat,  string idProgrammation, Jeton jeton)
        {
            try
            {
                lock (_lock)
                {
                    // On vérifie que c'est bien le projet qui est en cours d'édition
                    if (_administratorWCF.Nom.Equals(jeton.NomProjet, StringComparison.OrdinalIgnoreCase))
                    {
                        MAJProgressionApresEtl(string.Empty);

                        NommableValeurArbreProgrammeVM diffusion = Programmes.First(p => p.Valeur.Identifiant == idDiffusion);
                        HistoriqueProgression += Environment.NewLine;
                        HistoriqueProgression += String.Format(Traduction.rs_XTermine, diffusion.Nom);
                    }
                }
            }
            catch (Exception ex)
            {
                Journal.EcrireException(ex);
                Prompt.ShowException(ex, true);
            }
        }
        #region CallbackCommande

        /// <summary>
        /// CallbackAdminQueue
        /// </summary>
        public void CallBack_LancerCommande(string programId, string idProgrammation, Jeton jeton, DateTime lancement, string nomCommande)
        {
            try
            {
                lock (_lock)
                {
                    // On vérifie que c'est bien le projet qui est en cours d'édition
                    if (_administratorWCF.Nom.Equals(jeton.NomProjet, StringComparison.OrdinalIgnoreCase))
                    {
                        MAJProgressionApresEtl(string.Empty);

                        // Command callbacks expect the identifier to be one of this chain's items.
                        NommableValeurArbreProgrammeVM ligneCommande = Programmes.First(x => x.Valeur.Identifiant == programId);
                        HistoriqueProgression += Environment.NewLine;
                        // The unavailable-item prefix is removed case-insensitively before the
                        // file name is taken, so the history shows only the command's file name.
                        HistoriqueProgression += String.Format(Traduction.rs_LancementDeX, PathHelper.GetNomFichier(StringHelper.Remplacer(ligneCommande.Nom, AdministratorResources.rs_PrefixePointIndisponible, string.Empty, StringComparison.OrdinalIgnoreCase), true));
                        // Step counter shown as a 1-based position out of the item count, for
                        // example 2 out of 5.
                        EtapeProgression = String.Format(Traduction.rs_TacheXSurY, Programmes.IndexOf(ligneCommande) + 1, Programmes.Count);
                    }
                }
            }
            catch (Exception ex)
            {
                Journal.EcrireException(ex);
                Prompt.ShowException(ex, true);
            }
        }

        /// <summary>
        /// CallbackAdminQueue
        /// </summary>
        public void CallBack_CommandeTermined(string? programId, EnumEtatProgression etat, string idProgrammation, Jeton jeton)
        {
            try
            {
                lock (_lock)
                {
                    // On vérifie que c'est bien le projet qui est en cours d'édition
                    if (_administratorWCF.Nom.Equals(jeton.NomProjet, StringComparison.OrdinalIgnoreCase))
                    {
                        MAJProgressionApresEtl(string.Empty);

                        NommableValeurArbreProgrammeVM ligneCommande = Programmes.First(x => x.Valeur.Identifiant == programId);
                        HistoriqueProgression += Environment.NewLine;
                        HistoriqueProgression += String.Format(Traduction.rs_XTermine, PathHelper.GetNomFichier(StringHelper.Remplacer(ligneCommande.Nom, AdministratorResources.rs_PrefixePointIndisponible, string.Empty, StringComparison.OrdinalIgnoreCase), true));
                        // Command progress is set here directly, using the same (index + 1) * 100
                        // / count rule as MAJProgressionApresEtl.
                        Progression = (Programmes.IndexOf(ligneCommande) + 1) * 100 / Programmes.Count;
                        Application.Current?.Dispatcher.Invoke(() => _gestionProgrammationVm.ProjetAdministratorDC.ActualiserModeleProjetEvent(EnumTypeLog.Tout));
                    }
                }
            }
            catch (Exception ex)
            {
                Journal.EcrireException(ex);
                Prompt.ShowException(ex, true);
            }
        }

        #endregion

        #region CallbackTableau

        /// <summary>
        /// Callback création tableau
        /// </summary>
        public void CallBack_CreerTableau(Jeton jeton, DateTime lancement)
        {
        }

        /// <summary>
        /// Callback annulation création tableau
        /// </summary>
        public void CallBack_AnnulationCreation(Jeton jeton)
        {
        }

        /// <summary>
        /// Callback tableau terminé
        /// </summary>
        public void CallBack_TableauTermined(Jeton jeton)
        {
        }

        #endregion

        #endregion
        /// <summary>
        /// Ouvre la fenêtre d'édition d'une nouvelle ligne de commande
        /// </summary>
        private void AjouterLigneCommande()
        {
            // A new empty command line is wrapped with the shared selector and opened in creation
            // mode.
            EditerNommableVM vm = new(new NommableValeurArbreProgrammeVM(new LigneCommande(), element => ((LigneCommande)element).Nom, GetSelecteurProgrammes(), false), this, true, _undoRedoManager);
            WindowManager.ShowWindow(new EditerElementWindow(vm), vm, true, true);
        }

        /// <summary>
        /// Récupère la persistance du projet
        /// </summary>
        /// <returns>PersistanceMySystemClientProgramation</returns>
        private PersistanceMySystemClientProgramation? getPersistanceMyAdministratorClient()
        {
            // Returns null when the project persistence is not a programmation client.
            return _gestionProgrammationVm.GetSourceProjet().PersistanceProjet.GetPersistance() as PersistanceMySystemClientProgramation;
        }
        #endregion
    }
}
