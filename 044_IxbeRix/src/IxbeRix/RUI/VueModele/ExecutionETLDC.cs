/*
 * Runs and monitors an ETL execution for one project from the user interface. Construction loads
 * each model and its connection, builds a checkable model tree, and fills the list of models to
 * run, which the sorted CollectionView displays. Play, pause and cancel go through one lazily
 * created ServiceETLClient, while LanceurETL prepares and starts the run and returns its id. The
 * service then reports progress through the CallBack_ methods, which keep only notices whose token
 * names this project, then match on _idEtl to tell this run from other queued executions. _idEtl,
 * _idEtlAnnule and EtatTraitement are the shared state that every command and callback reads to
 * decide what it may do.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.ServiceModel;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Threading;
using MyCore.FW.Helper;
using MyData.BI.Classe;
using MyData.BI.Helper;
using MyData.BI.Persistance.Classe;
using IxbeRix.RUI.Service;
using IxbeRix.RUI.Vue;
using IxbeRix.RUI.VueModele.Helper;
using IxbeRix.RUI.VueModele.Interface;
using MyETL.Engine.Moteur;
using MyETL.Engine.Processus;
using MyException.FW.Classe;
using MyException.FW.Interface;
using GalroVik.FW.Classe;
using GalroVik.FW.Helper;
using GalroVik.FW.Interface;
using GalroVik.FW.MyEnum;
using GalroVik.RUI.Helper;
using GalroVik.RUI.Vue;
using GalroVik.RUI.VueModele;
using MyKernel.BI.BI;
using MyKernel.BI.BI.Classe;
using MyKernel.BI.BI.Helper;
using MyKernel.BI.BI.Interface;
using MyKernel.BI.BI.MyEnum;
using MyKernel.BI.Classe;
using MyKernel.BI.Helper;
using MyKernel.BI.Moteur;
using MyKernel.BI.Moteur.MyEnum;
using MyKernel.BI.Securite.Classe;
using MyKernel.BI.Service;
using MyKernel.BI.Service.Interface;
using MyKernel.Engine.Moteur.Classe;
using MyKernel.RUI.Commun;
using MyKernel.RUI.Interface;
using MyKernel.RUI.VueModele;
using MyPersistance.FW.Persistance.Classe;
using MyTranslation.FW;
using Arbre = ModelTreeBuilder;

namespace IxbeRix.RUI.VueModele
{
    [CallbackBehavior(UseSynchronizationContext = false)]
    public sealed partial class ExecutionETLDC : VueModeleBaseDC, IServiceETLCallBack, ISimulateur, ISpinner
    {
        /// <summary>
        /// Project the run belongs to; callbacks compare its Nom, ignoring case, with the token's
        /// project name to drop notices for other projects.
        /// </summary>
        private readonly ProjetData _projet;
        /// <summary>
        /// Supplies configuration, the logged user, persistence and model loading;
        /// SelectionnerModeles, CheckedModele and the public AjouterModele return early when it is
        /// null.
        /// </summary>
        private readonly SourceProjetClient _source;
        /// <summary>
        /// Optional scheduled program: when set it gives the launch id and name, the models to
        /// leave out of the tree, and receives state and last execution date.
        /// </summary>
        private readonly ProgrammeEtl _programmeEtl;
        /// <summary>
        /// Queue window, kept so AfficherFileAttente can bring an open one forward instead of
        /// opening another.
        /// </summary>
        private FileAttenteTraitement _fenetreFileAttente;
        /// <summary>
        /// Created on the first launch and reused for pause, resume and cancel; set back to null
        /// when a launch throws so the next launch builds a new client, and disposed in Fermer.
        /// </summary>
        private ServiceETLClient _serviceEtl;
        /// <summary>
        /// Id of the tracked run; -1 means none. Set from the Preparer result, reset to -1 when
        /// this run ends, and any callback with another id is treated as a different execution.
        /// </summary>
        private int _idEtl = -1;
        /// <summary>
        /// Models selected for the run, at most one per Identifiant; backs CollectionView, and
        /// ModelePourETLLancable filters it down to the valid ones.
        /// </summary>
        private ObservableCollection<ModeleETLVM> _modelesETL;
        private IEnumerable<ModeleExecutionETLVM> _items;
        /// <summary>
        /// Each model added is registered here first; every ModeleETLVM shares it and
        /// ModeleSortComparer orders by the rank it gives.
        /// </summary>
        internal CalculateurRangModele CalculateurRang;
        /// <summary>
        /// Execution items kept only if IsCheckableForEtl; AjouterModele looks them up by Nom to
        /// get a model's rules.
        /// </summary>
        private List<ModeleExecutionETLVM> _modelesExecution;
        /// <summary>
        /// Invoked before each fresh launch, not before a resume.
        /// </summary>
        private readonly Action _enregistrerProjet;
        private readonly bool _isCreerTablesAVide;
        /// <summary>
        /// Guards the blocks in CallBack_ETLTermined and CallBack_ModeleTermined, which can run on
        /// service threads because callbacks skip the synchronization context.
        /// </summary>
        private readonly object _verrou = new object();
        /// <summary>
        /// Executions ahead of this one, filled from the Preparer result; Fermer waits while any of
        /// them is still executable.
        /// </summary>
        private readonly ObservableCollection<JetonFileAttenteVM> _fileAttente;
        private readonly string _nomExecution;
        /// <summary>
        /// Id of a run cancelled here; while not -1, CanPlayPause stays false until
        /// CallBack_ETLTermined for that id clears it.
        /// </summary>
        private int _idEtlAnnule = -1;

        #region Constructeurs
        /// <summary>
        /// Initialise une nouvelle instance de la classe <see cref="ExecutionETLDC"/>.
        /// </summary>
        /// <param name="projet"> Le projet en cours </param>
        /// <param name="items"> Les modèles ETL à lancer </param>
        /// <param name="source"> La source </param>
        /// <param name="isModelesVisible"> True si les modèles sont visibles, false sinon </param>
        /// <param name="isSimulation"> True si doit être lancée en mode simulation </param>
        /// <param name="nom"> Nom de l'exécution en cours </param>
        /// <param name="parallelisation"> Type de parallèlisation des opérations(0 normal, 1 tous les réducteurs et transformateur, 2 tous les modèles)</param>
        /// <param name="nbLigneALire">Nombre de lignes à lire.</param>
        /// <param name="etl">Etl lié à l'exécution.</param>
        /// <param name="enregistrerProjet">Action pour enregistrer le projet.</param>
        /// <param name="isCreerTablesAVide">la table cree sans contenu</param>
        /// <param name="areModelesLoading">Un booléen indiquant si les modèles sont en cours de chargement.</param>
        public ExecutionETLDC(ProjetData projet, IEnumerable<ModeleExecutionETLVM> items, SourceProjetClient source,
            bool isModelesVisible, bool isSimulation, string nom, EnumParallelisation parallelisation, int nbLigneALire = -1,
            ProgrammeEtl etl = null, Action enregistrerProjet = null, bool isCreerTablesAVide = false,
            bool areModelesLoading = false)
        {
            _projet = projet;
            _items = items;
            // Stays false until PreparerNouveauLancement marks a first launch.
            IsPremierETL = false;
            _source = source;
            _isSimulation = isSimulation;
            _nomExecution = nom;
            // Passed unchanged to LanceurETL.Preparer; the default is -1.
            _nbLigneALire = nbLigneALire;
            _programmeEtl = etl;
            TempsEcoule = new GalroVik.RUI.VueModele.ChronometreRUI();
            _fileAttente = new ObservableCollection<JetonFileAttenteVM>();
            _isModelesVisible = isModelesVisible;
            _parallelisation = parallelisation;
            if (enregistrerProjet != null)
                _enregistrerProjet = enregistrerProjet;
            _isCreerTablesAVide = isCreerTablesAVide;
            _modelesETL = new ObservableCollection<ModeleETLVM>();
            _modelesExecution = new List<ModeleExecutionETLVM>();
            // Starts with no models; AjouterModele registers each selected model through
            // AddModele.
            CalculateurRang = new CalculateurRangModele((IEnumerable<IModeleRang>)null);
            // Gives Arbre an empty tree so ArbreModeles has roots before InitialiserModeles builds
            // the real tree.
            Arbre = new Arbre(new HashSet<ArbreModele>(), this);
            AreModelesLoading = areModelesLoading;
            // Must run after every field above is set, because it reads _items, _source and
            // _programmeEtl and fills _modelesETL.
            InitialiserModeles();
        }

        private void InitialiserModeles()
        {
            // Materialised once so the license helper and the filter below work on the same
            // instances.
            var modelesExecution = _items.ToList();
            CalculItemProjetSansLicenceHelper.InitialiserElementsSansLicence(_projet, _source.Configuration, modelesExecution);
            this._modelesExecution = modelesExecution.Where(item => item.IsCheckableForEtl).ToList();

            var modelesCharges = new HashSet<IModeleETL>();
            // Walks the model tree reached from the checkable items' bound objects, casting each
            // entry to Modele.
            var modeles = ItemProjetHelper.EnumererArbreModele(_modelesExecution.Select(item => item.ObjetBinded).Cast<ItemProjetBase>())
                .Cast<Modele>();
            foreach (var modele in modeles)
            {
                // A model whose load fails is reported and skipped, so it never reaches the tree
                // or the run list.
                var retour = _source.ChargerModeleEtConnexion(modele);
                if (!retour.IsOperationReussie)
                {
                    Prompt.ShowRetourAvecErreur(retour);
                    continue;
                }

                // A transversal model also loads each model it uses; a failure there is reported,
                // but the transversal model itself is still kept.
                if (modele.GetTypeModele() == EnumTypeModele.ModeleTransversal)
                    foreach (Modele modeleUtilise in modele.ModelesUtilised)
                    {
                        var retourUtilise = _source.ChargerModeleEtConnexion(modeleUtilise);
                        if (!retourUtilise.IsOperationReussie)
                        {
                            Prompt.ShowRetourAvecErreur(retourUtilise);
                            continue;
                        }
                    }

                modelesCharges.Add(modele);
            }

            // Identifiers listed by the program that match no project model are ignored.
            var modelesAEnlever = new HashSet<IModeleETL>();
            if (_programmeEtl != null)
            {
                foreach (var identifiant in _programmeEtl.ModelesAEnlever)
                {
                    var modele = ((Projet)_projet).GetModeles().
                             GetByIdentifiant(identifiant);
                    if (modele != null) modelesAEnlever.Add(modele);
                }
            }

            // Tree built from the loaded models minus the ones the program removes;
            // SelectionnerModeles then fills _modelesETL from its checked nodes.
            var arborescence = SelectionModeleETL.GetArborescenceItemProjets(modelesCharges, modelesAEnlever, (IProjet<IModeleETL>)_projet);
            Arbre = new Arbre(arborescence, this);
            SelectionnerModeles(arborescence);
            // Sorted by ModeleSortComparer: rank first, then name.
            CollectionView = new ListCollectionView((IList)_modelesETL)
            {
                CustomSort = new ModeleSortComparer()
            };
        }
        #endregion

        /// <summary>
        /// Gets the file d'attente.
        /// </summary>
        public ObservableCollection<JetonFileAttenteVM> FileAttente
        {
            get
            {
                return _fileAttente;
            }
        }

        /// <summary>
        /// Obtient le nom de l'exécution en cours.
        /// </summary>
        public string NomExecution
        {
            get
            {
                return _nomExecution;
            }
        }

        /// <summary>
        /// Updates the modele loading state.
        /// </summary>
        /// <param name="value">If set to <c>true</c> [value].</param>
        public void UpdateModeleLoadingState(bool value)
        {
            AreModelesLoading = value;
        }
        #region Properties

        private bool _areModelesLoading;
        /// <summary>
        /// Gets or sets a value indicating whether [are modeles loading].
        /// </summary>
        public bool AreModelesLoading
        {
            get { return _areModelesLoading; }
            set
            {
                _areModelesLoading = value;
                // IsChargementEnCours returns this same value, so both notifications are raised.
                OnPropertyChanged(() => AreModelesLoading);
                OnPropertyChanged(() => IsChargementEnCours);
            }
        }
        
        private bool _isSimulation;
        /// <summary>
        /// True si l'ETL doit être lancé en mode simulation, false sinon.
        /// </summary>
        public bool IsSimulation
        {
            get
            {
                return _isSimulation;
            }
            set
            {
                _isSimulation = value;
                OnPropertyChanged(() => IsSimulation);
            }
        }

        private readonly bool _isModelesVisible;
        /// <summary>
        /// True si les modèles sont visibles, false sinon.
        /// </summary>
        public bool IsModelesVisible
        {
            get
            {
                return _isModelesVisible;
            }
        }

        private int _nbLigneALire;
        /// <summary>
        /// Le nombre de ligne à lire.
        /// </summary>
        public int NbLigneALire
        {
            get
            {
                return _nbLigneALire;
            }
            set
            {
                _nbLigneALire = value;
                OnPropertyChanged(() => NbLigneALire);
            }
        }

        private Arbre _arbre;
        private Arbre Arbre
        {
            get
            {
                return _arbre;
            }
            set
            {
                _arbre = value;
                // ArbreModeles is computed from Arbre, so replacing the tree has to refresh the
                // view.
                OnPropertyChanged(() => ArbreModeles);
            }
        }

        public ObservableCollection<ArbreModeleVM> ArbreModeles
        {
            get
            {
                return Arbre.GetRacines();
            }
        }

        private ListCollectionView _collectionView;
        public ListCollectionView CollectionView
        {
            get
            {
                return _collectionView;
            }
            set
            {
                _collectionView = value;
                OnPropertyChanged(() => CollectionView);
            }
        }

        private List<ModeleETLVM> ModelePourETLLancable
        {
            get
            {
                // A new list on every read: only models whose validation holds count, so counts,
                // labels and callbacks all ignore models that failed validation.
                return _modelesETL.Where(modele => modele.ModeleETLValide.IsRespected).ToList();
            }
        }

        /// <summary>
        /// Obtient le nb modele pour etl lancable.
        /// </summary>
        public int NbModelePourETLLancable
        {
            get
            {
                return ModelePourETLLancable.Count;
            }
        }

        private bool _isPremierETL;
        /// <summary>
        /// L'ETL est exécutable si est le premier ETL.
        /// </summary>
        public bool IsPremierETL
        {
            get
            {
                return _isPremierETL;
            }
            private set
            {
                _isPremierETL = value;
                OnPropertyChanged(() => IsPremierETL);
            }
        }

        private EnumEtatTraitement _etatTraitement;
        /// <summary>
        /// Le type d'action en cour.
        /// </summary>
        public EnumEtatTraitement EtatTraitement
        {
            get
            {
                return _etatTraitement;
            }
            set
            {
                _etatTraitement = value;
                // IsLanced and IsPlayed depend on this state, and the command refresh lets Play,
                // Stop and queue buttons re-evaluate CanExecute.
                OnPropertyChanged(() => this.EtatTraitement);
                OnPropertyChanged(() => this.IsLanced);
                OnPropertyChanged(() => this.IsPlayed);
                CommandHelper.MettreAJourCanExecute();
            }
        }

        /// <summary>
        /// True si on est dans l'action play.
        /// </summary>
        public bool IsPlayed
        {
            get
            {
                return EtatTraitement == EnumEtatTraitement.EnCours;
            }
        }

        /// <summary>
        /// Le libellé du modèle en cours.
        /// </summary>
        public string LibelleModeleEnCours
        {
            get
            {
                // The last runnable model not cancelled; with 5 runnable models and 2 finished
                // this gives "<rs_Modele> 2/5 : <model name>", and an empty string when none is
                // left.
                ModeleETLVM modeleEnCours = this.ModelePourETLLancable.LastOrDefault(modele => modele.EtatProgression != EnumEtatProgression.Annule);
                if (modeleEnCours == null)
                    return string.Empty;

                return MyTranslation.FW.Traduction.rs_Modele + " " + ProgressionGlobale + "/" + ModelePourETLLancable.Count + " : " + ((ItemProjetBase)modeleEnCours.ObjetBinded).Nom;
            }
        }

        /// <summary>
        /// Gets the progression globale.
        /// </summary>
        public int ProgressionGlobale
        {
            get
            {
                // Counts only models in the Termine state.
                return ModelePourETLLancable.Count(modele => modele.EtatProgression == EnumEtatProgression.Termine);
            }
        }

        private ChronometreRUI _tempsEcoule;
        /// <summary>
        /// Le temps écoulé.
        /// </summary>
        public ChronometreRUI TempsEcoule
        {
            get
            {
                return _tempsEcoule;
            }
            private set
            {
                _tempsEcoule = value;
                OnPropertyChanged(() => TempsEcoule);
            }
        }

        private EnumEtatProgression _etatProgressionETL;
        /// <summary>
        /// Gets or sets the etat progression et l.
        /// </summary>
        public EnumEtatProgression EtatProgressionETL
        {
            get
            {
                return _etatProgressionETL;
            }
            set
            {
                // Skips equal values so StatusETL is raised only on a real change.
                if (_etatProgressionETL == value)
                    return;
                _etatProgressionETL = value;
                OnPropertyChanged(() => StatusETL);
            }
        }

        /// <summary>
        /// Gets the status et l.
        /// </summary>
        public string StatusETL
        {
            get
            {
                return EtatETLHelper.GetStatusETL(_etatProgressionETL) + " ...";
            }
        }

        private EnumParallelisation _parallelisation;
        /// <summary>
        /// True si l'ETL doit être lancé en parallèle.
        /// </summary>
        public bool IsExecutionParallele
        {
            get
            {
                // Only Task counts as parallel; setting this property stores either Task or
                // Sequentiel, so any other mode given to the constructor is replaced.
                return _parallelisation == EnumParallelisation.Task;
            }
            set
            {
                _parallelisation = value ? EnumParallelisation.Task : EnumParallelisation.Sequentiel;
                OnPropertyChanged(() => IsExecutionParallele);
            }
        }

        private string _texteRechercheModele;
        /// <summary>
        /// Gets or sets the nom du modele recherche.
        /// </summary>
        public string TexteRechercheModele
        {
            get
            {
                return _texteRechercheModele;
            }
            set
            {
                _texteRechercheModele = value;
                // The filter runs before visibility changes: blank text shows the full tree, any
                // other text shows the filtered list.
                FiltrerArbreModeles();
                IsAfficherArbreModeles = string.IsNullOrWhiteSpace(value);
                OnPropertyChanged(() => this.TexteRechercheModele);
            }
        }

        private void FiltrerArbreModeles()
        {
            _arbreModelesFiltred.Clear();
            if (!string.IsNullOrEmpty(TexteRechercheModele))
            {
                // Every node of the tree, roots and descendants, is tested, and a model appearing
                // under several parents is listed once.
                _arbreModelesFiltred.AddRange(EnumererArbreModelesVM(ArbreModeles).Where(IsMatchRecherche).DistinctBy(arbre => arbre.ObjetBinded));
            }
        }

        private bool _isAfficherArbreModeles = true;
        /// <summary>
        /// True si l'arbre des modèles est visible, false sinon.
        /// </summary>
        public bool IsAfficherArbreModeles
        {
            get
            {
                return _isAfficherArbreModeles;
            }
            set
            {
                _isAfficherArbreModeles = value;
                OnPropertyChanged(() => IsAfficherArbreModeles);
            }
        }

        private readonly ObservableCollection<ArbreModeleVM> _arbreModelesFiltred = new ObservableCollection<ArbreModeleVM>();

        /// <summary>
        /// Les modèles correspondant à la recherche.
        /// </summary>
        public ObservableCollection<ArbreModeleVM> ArbreModelesFiltred
        {
            get
            {
                return _arbreModelesFiltred;
            }
        }

        #endregion

        #region Command
        private ICommand _reinitialiserCommand;
        /// <summary>
        /// Gets the on reinitialiser command.
        /// </summary>
        /// <value>
        /// The on reinitialiser command.
        /// </value>
        public ICommand ReinitialiserCommand
        {
            get
            {
                if (_reinitialiserCommand == null)
                    _reinitialiserCommand = new DelegateCommand(Reinitialiser);
                return _reinitialiserCommand;
            }
        }

        /// <summary>
        /// Resets the check marks from the roots down, then rebuilds _modelesETL from the nodes
        /// still checked afterwards.
        /// </summary>
        private void Reinitialiser()
        {
            // Dé-cochage des cases à cocher.
            foreach (ArbreModeleVM arbre in ArbreModeles)
                arbre.ResetCoche();

            // Cochage des cases à cocher.
            SelectionnerModeles(EnumererArbreModelesVM(ArbreModeles).Where(arbre => arbre.IsChecked).Select(arbre => arbre.ObjetBinded));
        }

        private ICommand _deSelectionnerTousCommand;
        /// <summary>
        /// Gets the on deselectionner tous command.
        /// </summary>
        /// <value>
        /// The on deselectionner tous command.
        /// </value>
        public ICommand DeSelectionnerTousCommand
        {
            get
            {
                if (_deSelectionnerTousCommand == null)
                    _deSelectionnerTousCommand = new DelegateCommand(DeSelectionnerTous);
                return _deSelectionnerTousCommand;
            }
        }
        /// <summary>
        /// Unchecks every node and runs CheckedModele on each, which removes its model from
        /// _modelesETL one by one.
        /// </summary>
        private void DeSelectionnerTous()
        {
            WindowHelper.SetCursorWait();
            foreach (var arbre in EnumererArbreModelesVM(ArbreModeles))
            {
                arbre.IsChecked = false;
                CheckedModele(arbre);
            }

            WindowHelper.SetCursorNull();
        }

        private ICommand _selectionnerTousCommand;
        /// <summary>
        /// Gets the on selectionner tous command.
        /// </summary>
        /// <value>
        /// The on selectionner tous command.
        /// </value>
        public ICommand SelectionnerTousCommand
        {
            get
            {
                if (_selectionnerTousCommand == null)
                    _selectionnerTousCommand = new DelegateCommand(SelectionnerTous);
                return _selectionnerTousCommand;
            }
        }

        private void SelectionnerTous()
        {
            WindowHelper.SetCursorWait();
            List<ArbreModeleVM> arbres = EnumererArbreModelesVM(ArbreModeles).ToList();

            // Checks every node's bound object in the project model; the loop below then refreshes
            // each view model from it before the selection is rebuilt.
            SelectionModeleETL.CocherArbreModele(arbres.Select(arbre => arbre.ObjetBinded).ToList(),
                new List<ArbreModele>(), (IProjet<IModeleETL>)_projet, true);
            foreach (var arbre in arbres)
                arbre.RaffraichirEstCoche();

            SelectionnerModeles(arbres.Where(arbre => arbre.IsChecked).Select(arbre => arbre.ObjetBinded));
            WindowHelper.SetCursorNull();
        }

        private ICommand _checkedModeleCommand;

        /// <summary>
        /// Gets the on checked modele command.
        /// </summary>
        public ICommand CheckedModeleCommand
        {
            get
            {
                return _checkedModeleCommand ?? (_checkedModeleCommand = new DelegateCommand<ArbreModeleVM>(CheckedModele));
            }
        }

        /// <summary>
        /// Keeps _modelesETL in step with one node's check mark.
        /// </summary>
        private void CheckedModele(ArbreModeleVM e)
        {
            var m = e.ObjetBinded.ModeleETL as Modele;

            // Nodes whose ModeleETL is not a Modele change nothing.
            if (m == null)
                return;

            if (_source == null)
                return;

            // Refreshes the node first so IsChecked below reads the current mark.
            e.RaffraichirEstCoche();
            if (e.IsChecked)
                AjouterModele(m, _source);
            else
            {
                // Removal matches on Identifiant, the same key AjouterModele uses to avoid
                // duplicates.
                var modeleETL = _modelesETL.FirstOrDefault(a => a.ObjetBinded.Identifiant == m.Identifiant);
                if (modeleETL != null)
                    _modelesETL.Remove(modeleETL);
            }
            OnPropertyChanged(() => this.NbModelePourETLLancable);
        }

        private ICommand _playPauseCommand;
        /// <summary>
        /// Gets the command : play or pauses of the etl.
        /// </summary>
        /// <value>
        /// The play pause command.
        /// </value>
        public ICommand PlayPauseCommand
        {
            get
            {
                return _playPauseCommand ?? (_playPauseCommand = new DelegateCommand(PlayPause, CanPlayPause));
            }
        }

        /// <summary>
        /// While running it pauses; otherwise it launches, and a run left in EnPause is resumed
        /// rather than restarted.
        /// </summary>
        private void PlayPause()
        {
            var isEnAttente = EtatTraitement == EnumEtatTraitement.EnAttente;

            if (EtatTraitement == EnumEtatTraitement.EnCours)
                PauseExecute();
            else
                LancerExecute(isEnAttente);
        }

        private bool CanPlayPause()
        {
            // Needs at least one valid model, no waiting state, and no cancelled run still waiting
            // for its end notice.
            return ModelePourETLLancable.Any() && EtatTraitement != EnumEtatTraitement.EnAttente && _idEtlAnnule == -1;
        }

        /// <summary>
        /// isReprendreEnAttente only matters when resuming a paused run: true puts it back in the
        /// waiting state, false back to running.
        /// </summary>
        public void LancerExecute(bool isReprendreEnAttente)
        {
            // Kept so a failed launch can restore the state it started from.
            var currentState = EtatTraitement;
            try
            {
                WindowHelper.SetCursorWait();
                MyKernel.BI.Securite.Classe.Utilisateur utilisateur = _source.UtilisateurLogged;
                Jeton jeton = new Jeton(_source.Nom, GestionUtilisateursHelper.GetNomAffiched(utilisateur), EditeurRUI.Produit);

                // Built on the first call only, with this object as callback target.
                _serviceEtl ??= new ServiceETLClient(this, _source.Configuration, jeton);

                if (EtatTraitement == EnumEtatTraitement.EnPause)
                {
                    EtatTraitement = isReprendreEnAttente ? EnumEtatTraitement.EnAttente : EnumEtatTraitement.EnCours;
                    EtatProgressionETL = isReprendreEnAttente ? EnumEtatProgression.EnAttente : EnumEtatProgression.EnCours;
                    // Resumes the existing run by its id; no preparation is repeated.
                    _serviceEtl.ReprendreETL(_idEtl);
                }
                else
                {
                    if (_enregistrerProjet != null)
                        _enregistrerProjet();

                    // Marks the first launch and clears the previous errors before the run list is
                    // read.
                    PreparerNouveauLancement();

                    List<Modele> mods = ModelePourETLLancable.Select(e=>e.ObjetBinded).ToList();

                    ConnexionBaseDeDonnee dw = ((Projet)_projet).GetDatawarehouse();
                    string id = string.Empty;
                    // Without a program, the id stays empty and the run takes the translated
                    // on-demand name.
                    string nom = MyTranslation.FW.Traduction.rs_ETLSurOrdre;
                    if (_programmeEtl != null)
                    {
                        id = _programmeEtl.Identifiant;
                        nom = _programmeEtl.Nom;
                    }

                    // Listening starts before the launch; CallBack_ETLTermined undoes it with
                    // Desabonner.
                    _serviceEtl.AbonnerEcouteur();

                    var re = LanceurETL.Preparer((Projet)_projet, mods, _source,
                        _serviceEtl, _isSimulation, _nbLigneALire, _parallelisation, dw, utilisateur.Identifiant, id, nom, string.Empty, string.Empty, (DateTime?)null, string.Empty, jeton,
                        () => default((int, GroupePersistantBinaire)), _isCreerTablesAVide);

                    // On failure the error is shown and the method returns with the state
                    // unchanged; the finally block still resets the cursor.
                    if (!re.TryGetRetour(out var rp))
                    {
                        Prompt.ShowRetourAvecErreur(re);
                        return;
                    }

                    // This id is what every later callback is matched against.
                    _idEtl = rp.Item1;
                    var jetonsEnAttente = rp.Item2;

                    // Other executions are ahead: the queue is replaced, every runnable model is
                    // marked waiting, and the state becomes EnAttente, which disables Play.
                    if (jetonsEnAttente.Any())
                    {
                        FileAttente.Clear();
                        FileAttente.AddRange(jetonsEnAttente.Select(jetonEnAttente => new JetonFileAttenteVM(jetonEnAttente)));

                        foreach (var modele in ModelePourETLLancable)
                            modele.EtatProgression = EnumEtatProgression.EnAttente;

                        EtatTraitement = EnumEtatTraitement.EnAttente;
                        // With a window the queue is shown; from the command line each waiting
                        // project name is printed instead.
                        if (!MyApplication.IsLigneDeCommande)
                            AfficherFileAttente();
                        else
                        {
                            Prompt.ShowInformation(MyTranslation.FW.Traduction.rs_EtlEnAttente);
                            foreach (JetonEtatTraitement jetonEnAttente in jetonsEnAttente)
                                Prompt.ShowInformation(jetonEnAttente.Jeton.NomProjet);
                        }
                    }

                    // Requested in both the queued and the direct case.
                    LanceurETL.LancerAsync(_serviceEtl, _idEtl);
                }
            }
            catch (Exception exception)
            {
                // Restores the earlier state and drops the client so the next attempt builds a new
                // one.
                EtatTraitement = currentState;
                Journal.EcrireException(exception);
                Prompt.ShowException(exception);
                _serviceEtl = null;
            }
            finally
            {
                WindowHelper.SetCursorNull();
            }
        }

        public void PauseExecute()
        {
            try
            {
                // Both states switch to pause before the service call; if the call throws, the
                // error is logged and shown but the states stay at pause.
                EtatProgressionETL = EnumEtatProgression.EnPause;
                EtatTraitement = EnumEtatTraitement.EnPause;
                _serviceEtl.PauseETL(_idEtl);
            }
            catch (Exception e)
            {
                Journal.EcrireException(e);
                Prompt.ShowException(e);
            }
        }

        private ICommand _arreterCommand;

        /// <summary>
        /// Gets the on annuler command.
        /// </summary>
        /// <value>
        /// The on annuler command.
        /// </value>
        public ICommand ArreterCommand
        {
            get
            {
                return _arreterCommand ?? (_arreterCommand = new DelegateCommand(Arreter, CanArreter));
            }
        }

        /// <summary>
        /// Pauses first so the run holds while the user answers; declining resumes it, and the
        /// state saved before the pause lets a queued run go back to waiting.
        /// </summary>
        private async void Arreter()
        {
            try
            {
                var isEnAttente = EtatTraitement == EnumEtatTraitement.EnAttente;
                PauseExecute();

                if (Prompt.ShowQuestion(MyTranslation.FW.Traduction.rs_VoulezVousAnnulerTraitement) !=
                    EnumDialogResult.Oui)
                {
                    LancerExecute(isEnAttente);
                    return;
                }

                // async void, so every failure is caught here instead of reaching the caller.
                await AnnulerETL();
            }
            catch (Exception e)
            {
                Journal.EcrireException(e);
                Prompt.ShowException(e);
            }
        }

        public async Task AnnulerETL()
        {
            EtatProgressionETL = EnumEtatProgression.Annule;
            // Recorded before the call so CanPlayPause blocks a new launch until this run's end
            // notice arrives.
            _idEtlAnnule = _idEtl;
            // The state drops to not launched immediately, without waiting for the service.
            EtatTraitement = EnumEtatTraitement.PasLanced;
            await _serviceEtl.AnnulerETL(_idEtl);
        }

        private ICommand _voirFileAttenteCommand;

        public ICommand VoirFileAttenteCommand
        {
            get
            {
                return _voirFileAttenteCommand ?? (_voirFileAttenteCommand = new DelegateCommand(VoirFileAttente, CanVoirFileAttente));
            }
        }
        private void VoirFileAttente()
        {
            AfficherFileAttente();
        }

        private bool CanVoirFileAttente()
        {
            // The queue window can be opened only while waiting.
            return _etatTraitement == EnumEtatTraitement.EnAttente;
        }

        /// <summary>
        /// Permet de demander la fermeture de la form
        /// </summary>
        public async void Fermer()
        {
            try
            {
                // Polls every 100 ms until no queued token is executable, then releases the
                // client; being async void, the caller does not wait for this.
                while (FileAttente.Any(jF => jF.IsJetonExecutable))
                {
                    await Task.Delay(100);
                }

                _serviceEtl?.Dispose();
            }
            catch (Exception e)
            {
                Journal.EcrireException(e);
                Prompt.ShowException(e);
            }
        }

        /// <summary>
        /// Enregistre le projet.
        /// </summary>
        private void SauvegarderProjet()
        {
            try
            {
                // Saving happens only when the persistence is the read-write client; any other
                // kind leaves the project unsaved without a message.
                var data = _source.PersistanceProjet.GetPersistance() as PersistanceMySystemClientLectureEcriture;
                if (data != null)
                {
                    IRetourAvecErreur retour = data.EnregistrerProjet((Projet)_projet, false, false);
                    if (!retour.IsOperationReussie)
                        Prompt.ShowRetourAvecErreur(retour);
                }
            }
            catch (Exception e)
            {
                Journal.EcrireException(e);
                Prompt.ShowException(e);
            }
        }
        #endregion

        /// <summary>
        /// Réinitialise les modèles et les options de lancement avant un nouveau lancement.
        /// </summary>
        private void PreparerNouveauLancement()
        {
            // Marks that a first launch happened, clears each runnable model's errors, and
            // refreshes the progress counter and label for the new run.
            IsPremierETL = true;
            foreach (var modele in ModelePourETLLancable)
                modele.ViderLesErreurs();
            OnPropertyChanged(() => ProgressionGlobale);
            OnPropertyChanged(() => this.LibelleModeleEnCours);
        }

        private void SelectionnerModeles(IEnumerable<ArbreModele> arbres)
        {
            WindowHelper.SetCursorWait();

            if (_source == null)
                return;

            // Every node below the given ones is visited; only checked ones count, each taken
            // once.
            IEnumerable<Modele> mods =
                ArbreModeleHelper.EnumererArbreModele(arbres).Where(arbre => arbre.IsCoched).Distinct().
                    Select(o => o.ModeleETL as Modele);

            // Rebuilt from scratch, so models no longer checked drop out.
            _modelesETL.Clear();

            foreach (var modele in mods)
                AjouterModele(modele, _source);

            WindowHelper.SetCursorNull();
        }

        /// <summary>
        /// Adds the node's model to the run list, casting its ModeleETL straight to Modele.
        /// </summary>
        internal void AjouterModele(ArbreModeleVM arbre)
        {
            WindowHelper.SetCursorWait();
            if (_source == null)
                return;
            AjouterModele((Modele)arbre.ObjetBinded.ModeleETL, _source);
            WindowHelper.SetCursorNull();
        }

        private void AjouterModele(Modele m, SourceProjetClient source)
        {
            // A model already listed, by Identifiant, is not added again.
            if (_modelesETL.FirstOrDefault(f => f.ObjetBinded.Identifiant == m.Identifiant) != null)
                return;

            List<RegleBase> regles = new List<RegleBase>();
            // Rules come from the execution item with the same Nom, after
            // CreerConstructionModele(false); with no match the model runs with an empty rule
            // list.
            var modeleExecution = _modelesExecution.FirstOrDefault(f => f.ObjetBinded.Nom == m.Nom);
            if (modeleExecution != null)
            {
                modeleExecution.CreerConstructionModele(false);

                regles = modeleExecution.Regles.ToList();
            }

            MyKernel.BI.Securite.Classe.Utilisateur userConnected = _source.UtilisateurLogged;

            // Registered before the view model is built, since the view model gets this
            // calculator.
            CalculateurRang.AddModele(m);
            var modeleETL = new ModeleETLVM(m, source, regles, CalculateurRang, this, userConnected.Identifiant, GestionUtilisateursHelper.GetNomAffiched(userConnected));

            // An invalid model is still added, but ModelePourETLLancable leaves it out; its
            // validation result is copied onto the matching root node so the tree can show it.
            if (!modeleETL.ModeleETLValide.IsRespected)
            {
                var v = ArbreModeles.FirstOrDefault(a => a.ObjetBinded.ModeleETL.Identifiant == m.Identifiant);
                if (v != null)
                    v.ModeleETLValide = modeleETL.ModeleETLValide;
            }
            
            _modelesETL.Add(modeleETL);

            // The runnable count may change, because only models whose validation holds are
            // counted.
            OnPropertyChanged(() => this.NbModelePourETLLancable);
        }

        #region Call Back
        /// <summary>
        /// Updates the queue entry of another execution from a service thread.
        /// </summary>
        private void MettreAJourFileAttente(Jeton jeton, EnumEtatTraitement etatTraitement)
        {
            // Callbacks arrive without the UI synchronization context, so the queue is changed
            // through the dispatcher at Send priority; a token matching no entry is ignored.
            MyAppDispatcherHelper.BeginInvoquer(() =>
            {
                var comparer = new JetonComparer(jeton);
                var file = FileAttente.FirstOrDefault(jF => jF.IsMemeExecution(comparer));
                if (file != null)
                    file.MettreAJourEtat(etatTraitement, MyTranslation.FW.Traduction.rs_EtlEnFileAttente + etatTraitement);
            },
                DispatcherPriority.Send);
        }

        private void AfficherFileAttente()
        {
            // An open window is only activated; otherwise a new one is created and shown.
            if (_fenetreFileAttente != null && _fenetreFileAttente.IsVisible)
                _fenetreFileAttente.Activate();
            else
            {
                _fenetreFileAttente = new FileAttenteTraitement(this);
                WindowManager.ShowWindow(_fenetreFileAttente, this, true, false);
            }
        }

        /// <summary>
        /// Handles state changes for the run as a whole, for one of its models, and for other
        /// queued executions.
        /// </summary>
        public void CallBack_EtatETL(int idETL, string programId, string idModele, EnumEtatProgression etat, int nbModeleTotal,
            int nbModeleFini, int nbModeleEnCours, Jeton jeton, string idProgrammation, MyKernel.BI.BI.Classe.LogDetailErreur? logDetailErreur)
        {
            try
            {
                if (!_projet.Nom.Equals(jeton.NomProjet, StringComparison.OrdinalIgnoreCase))
                    return;
                // Another run with no model id is a queued execution: Annule maps to PasLanced,
                // EnPause and EnAttente keep their names, anything else to EnCours.
                if (_idEtl != idETL && StringHelper.IsStringNullOrEmpty(idModele))
                {
                    var etatTraitement = EnumEtatTraitement.EnCours;
                    switch (etat)
                    {
                        case EnumEtatProgression.Annule:
                            etatTraitement = EnumEtatTraitement.PasLanced;
                            break;
                        case EnumEtatProgression.EnPause:
                            etatTraitement = EnumEtatTraitement.EnPause;
                            break;
                        case EnumEtatProgression.EnAttente:
                            etatTraitement = EnumEtatTraitement.EnAttente;
                            break;
                    }

                    MettreAJourFileAttente(jeton, etatTraitement);
                    return;
                }

                // A model notice for this run sets that model's state and appends any error
                // detail; a model not in the runnable list is ignored.
                if (_idEtl == idETL && !StringHelper.IsStringNullOrEmpty(idModele))
                {
                    var m = ModelePourETLLancable.FirstOrDefault(modele => modele.ObjetBinded.Identifiant == idModele);
                    if (m == null)
                        return;
                    m.EtatProgression = etat;
                    if (logDetailErreur.HasValue)
                        m.AjouterLogDetailErreur(logDetailErreur.Value);

                    // Pause and resume stop or restart both the global and the model's
                    // chronometer.
                    if (etat == EnumEtatProgression.EnPause)
                    {
                        TempsEcoule.Pause();
                        m.Duree.Pause();
                    }

                    if (etat == EnumEtatProgression.EnCours)
                    {
                        TempsEcoule.UnPause();
                        m.Duree.UnPause();
                    }

                    // Finishing is also routed through CallBack_ModeleTermined, with an empty
                    // schedule id.
                    if (etat == EnumEtatProgression.Termine)
                        CallBack_ModeleTermined(idETL, programId, idModele, etat, string.Empty, jeton);

                    return;
                }

                // A model notice for another run ends up here and is ignored.
                if (_idEtl != idETL)
                    return;

                // A run-wide notice for this run sets the status and, when there is a program, its
                // state.
                EtatProgressionETL = etat;
                if (_programmeEtl == null)
                    return;
                _programmeEtl.Etat = etat;
            }
            catch (Exception e)
            {
                Journal.EcrireException(e);
                Prompt.ShowException(e);
            }
        }

        /// <summary>
        /// Updates a running model's translated message and row counters for this run only.
        /// </summary>
        public void CallBack_MettreAJourNombreLigne(int idETL, string programId, string idModele, MessageRessource message,
            int nbAjouted, int nbModified, int nbSupprimed, int nbErreur, int nbWarning, string idProgrammation, Jeton jeton)
        {
            try
            {
                if (_projet.Nom.Equals(jeton.NomProjet, StringComparison.OrdinalIgnoreCase) && _idEtl == idETL)
                {
                    var modele = ModelePourETLLancable.FirstOrDefault(mN => mN.ObjetBinded.Identifiant == idModele);
                    if (modele != null)
                    {
                        modele.AssignerMessageErreurRUI(((MessageRessource)message).Traduire());
                        modele.ModifierCompteur(nbAjouted, nbSupprimed, nbModified, nbErreur, nbWarning);
                        // Lets pending UI messages be processed so counters redraw while the run
                        // continues.
                        ThreadingHelper.DoEvents();
                    }
                }
            }
            catch (Exception e)
            {
                Journal.EcrireException(e);
                Prompt.ShowException(e);
            }
        }

        /// <summary>
        /// Start of this run resets and starts the elapsed time, marks running and raises
        /// Progression; any other execution's start only updates its queue entry.
        /// </summary>
        public void CallBack_LancerETL(int idETL, string programId, Jeton jeton, string idProgrammation, DateTime lancement,
            string nomETL)
        {
            try
            {
                if (_projet.Nom.Equals(jeton.NomProjet, StringComparison.OrdinalIgnoreCase) && _idEtl == idETL)
                {
                    TempsEcoule.Reset();
                    TempsEcoule.Start();
                    EtatTraitement = EnumEtatTraitement.EnCours;
                    if (_programmeEtl != null)
                    {
                        // The program records the local launch time and the running state.
                        _programmeEtl.DateDerniereExecution = DateTime.Now;
                        _programmeEtl.Etat = EnumEtatProgression.EnCours;
                    }

                    EtatProgressionETL = EnumEtatProgression.EnCours;
                    OnProgression(Tuple.Create(EnumEtatProgression.EnCours,
                        string.Format(MyTranslation.FW.Traduction.rs_ETL0EnCours, nomETL)));
                }
                else
                    MettreAJourFileAttente(jeton, EnumEtatTraitement.EnCours);
            }
            catch (Exception e)
            {
                Journal.EcrireException(e);
                Prompt.ShowException(e);
            }
        }

        /// <summary>
        /// End of this run: final status, optional save, timer stop, program persistence,
        /// Progression, unsubscribe and reset of _idEtl.
        /// </summary>
        public void CallBack_ETLTermined(int idETL, string programId, Jeton jeton, string idProgrammation, EnumEtatProgression etatProgressionEtl)
        {
            try
            {
                // Checked before the project filter, so any end notice for the cancelled id
                // enables Play again.
                if (_idEtlAnnule == idETL)
                    _idEtlAnnule = -1;

                if (_projet.Nom.Equals(jeton.NomProjet, StringComparison.OrdinalIgnoreCase) && _idEtl == idETL)
                {
                    EtatProgressionETL = etatProgressionEtl;
                    lock (_verrou)
                    {
                        // Saves the project only when no runnable model is in the Termine state.
                        if (ModelePourETLLancable.All(modele => modele.EtatProgression != EnumEtatProgression.Termine))
                            SauvegarderProjet();
                    }

                    TempsEcoule.Stop();
                    EtatTraitement = EnumEtatTraitement.PasLanced;
                    if (_programmeEtl != null)
                    {
                        // The program's final state is written through the read-write persistence.
                        _programmeEtl.Etat = etatProgressionEtl;
                        ((PersistanceMySystemClientLectureEcriture)_source.PersistanceProjet.GetPersistance())
                            .EnregistrerETLExecution(_programmeEtl);
                    }

                    OnProgression(Tuple.Create(EnumEtatProgression.Termine, MyTranslation.FW.Traduction.rs_ETLTermined));
                    _serviceEtl.Desabonner();

                    // Clears the run id so later notices for this run are treated as another
                    // execution.
                    _idEtl = -1;
                }
                else
                    MettreAJourFileAttente(jeton, EnumEtatTraitement.PasLanced);
            }
            catch (Exception e)
            {
                Journal.EcrireException(e);
                Prompt.ShowException(e);
            }
        }

        /// <summary>
        /// Starts the model's duration and records the launch time in its last ETL details.
        /// </summary>
        public void CallBack_LancerModele(int idETL, string programId, string idModele, DateTime lancement,
            string idProgrammation, string nomModele, Jeton jeton)
        {
            try
            {
                if (_projet.Nom.Equals(jeton.NomProjet, StringComparison.OrdinalIgnoreCase) && _idEtl == idETL)
                {
                    // First throws when the model is not runnable; the catch below logs and shows
                    // that.
                    var i = ModelePourETLLancable.First(modele => modele.ObjetBinded.Identifiant == idModele);
                    i.Demarrer();
                    i.ObjetBinded.DetailsDernierETL.DateDernierETL = lancement;
                }
            }
            catch (Exception e)
            {
                Journal.EcrireException(e);
                Prompt.ShowException(e);
            }
        }

        /// <summary>
        /// Stops the model with its final state and refreshes the global progress.
        /// </summary>
        public void CallBack_ModeleTermined(int idETL, string programId, string idModele, EnumEtatProgression etat, string idProgrammation, Jeton jeton)
        {
            try
            {
                if (_projet.Nom.Equals(jeton.NomProjet, StringComparison.OrdinalIgnoreCase) && _idEtl == idETL)
                {
                    lock (_verrou)
                    {
                        var m = ModelePourETLLancable.First(modele => modele.ObjetBinded.Identifiant == idModele);
                        m.Arreter(etat);
                        // Outside simulation, the model's added, changed and deleted row counts
                        // are written and the project cache is cleared; a simulation writes
                        // nothing.
                        if (!_isSimulation)
                        {
                            var modele = m.ObjetBinded;
                            var service = (PersistanceMySystemClientLectureEcriture)_source.PersistanceProjet.GetPersistance();
                            ModeleHelper.CallbackModeleTermined(modele, (Projet)_projet, service, etat, m._nbLigneAjoutee, m._nbLigneModifiee, m._nbLigneSupprimee);
                            service.ViderCacheProjetAsync();
                        }

                        OnPropertyChanged(() => this.ProgressionGlobale);
                        OnPropertyChanged(() => this.LibelleModeleEnCours);
                    }
                }
            }
            catch (Exception e)
            {
                Journal.EcrireException(e);
                Prompt.ShowException(e);
            }
        }

        /// <summary>
        /// Index update notifications are accepted and need no action here.
        /// </summary>
        public void CallBack_LancerMiseAJourIndex(int idETL, string programId, string idModele, string idProgrammation)
        {
        }

        public void CallBack_MiseAJourIndexTermined(int idETL, string programId, string idModele, EnumEtatProgression etat,
            string idProgrammation, string message, string detail)
        {
        }

        #endregion Call Back

        #region ISpinner
        public event EventHandler<Tuple<EnumEtatProgression, string>> Progression;

        /// <summary>
        /// The spinner's loading flag is AreModelesLoading under another name.
        /// </summary>
        public bool IsChargementEnCours
        {
            get
            {
                return AreModelesLoading;
            }
            set
            {
                AreModelesLoading = value;
            }
        }


        public string LibelleChargementEnCours
        {
            get
            {
                // Loaded and total counts come from UpdateNombreModeles; the setter does nothing.
                return string.Format(MyTranslation.FW.Traduction.rs_ChargementModelesEnCours, _nbModelesCharges, _nbModelesACharger);
            }
            set
            {
            }
        }

        private void OnProgression(Tuple<EnumEtatProgression, string> o)
        {
            // Raised only when at least one handler is attached.
            Progression?.Invoke(this, o);
        }

        private int _nbModelesACharger;
        private int _nbModelesCharges;

        /// <summary>
        /// Stores both counts and refreshes the loading label that shows them.
        /// </summary>
        public void UpdateNombreModeles(int aCharger, int charges)
        {
            _nbModelesACharger = aCharger;
            _nbModelesCharges = charges;
            OnPropertyChanged(() => LibelleChargementEnCours);
        }

        #endregion

        #region Privates fields

        private bool IsMatchRecherche(ArbreModeleVM m)
        {
            // Delegates the match to the node with the current search text.
            return m.IsMatchRecherche(TexteRechercheModele, false);
        }


        private bool CanArreter()
        {
            // Stop is available whenever IsLanced is true.
            return IsLanced;
        }


        #endregion

        /// <summary>
        /// Orders run list entries by ascending rank, then by ETL name with ordinal comparison.
        /// </summary>
        private sealed class ModeleSortComparer : IComparer
        {
            public int Compare(object x, object y)
            {
                var premier = (ModeleETLVM)x;
                var second = (ModeleETLVM)y;
                if (premier.GetRang() != second.GetRang())
                    return premier.GetRang().CompareTo(second.GetRang());

                // Ordinal order compares raw character codes, so "B" (66) comes before "a" (97)
                // when the ranks are equal.
                return string.Compare(premier.ObjetBinded.GetNomPourETL(false), second.ObjetBinded.GetNomPourETL(false), StringComparison.Ordinal);
            }
        }
    }
}
