using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Linq.Expressions;
using System.ServiceModel;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Threading;
using MyCore.FW.Helper;
using MyData.BI.Classe;
using MyData.BI.Persistance.Classe;
using IxbeRix.RUI.VueModele.Interface;
using MyException.FW.Classe;
using GalroVik.FW.Classe;
using GalroVik.FW.Helper;
using GalroVik.RUI.Helper;
using GalroVik.RUI.VueModele;
using MyKernel.BI.BI.Classe;
using MyKernel.BI.BI.Helper;
using MyKernel.BI.BI.Interface;
using MyKernel.BI.Moteur.MyEnum;
using MyKernel.BI.Persistance.Classe;
using MyKernel.RUI.VueModele;
using MyKernel.RUI.VueModele.Interface;
using MyTranslation.FW;

namespace IxbeRix.RUI.VueModele
{
    /// <summary>
    /// Vue modèle pour les programmes d'ETL
    /// </summary>
    public abstract class ProgrammeEtlBaseVM : SelectedBaseVM<ProgrammeEtl>, IJournalOwnerDC, INom
    {
        /// <summary>
        /// Vue modèle du gestionnaire d'ETL
        /// </summary>
        protected readonly IGestionEtlBaseVM _GestionETLVM;

        /// <summary>
        /// Source du projet liée
        /// </summary>
        protected readonly SourceProjetClient _Source;

        /// <summary>
        /// Projet client
        /// </summary>
        protected readonly ProjetData _Projet;

        /// <summary>
        /// Obtient les modèles à charger dans l'exécution d'ETL
        /// </summary>
        public ObservableCollection<ModeleExecutionETLVM> ModelesACharger => _ModelesACharger;
        private readonly ObservableCollection<ModeleExecutionETLVM> _ModelesACharger = [];

        /// <summary>
        /// Initialise une instance de <see cref="ProgrammeEtlBaseVM"/>
        /// </summary>
        /// <param name="item"> Programme d'ETL </param>
        /// <param name="gestionETLVM"> Vue modèle du gestionnaire d'ETL</param>
        /// <param name="source"> Source du projet </param>
        /// <param name="isCreerModelesSelected"> Valeur indiquant si les modèles du flux doivent être sélectionnés </param>
        protected ProgrammeEtlBaseVM(ProgrammeEtl item, IGestionEtlBaseVM gestionETLVM, SourceProjetClient source, bool isCreerModelesSelected)
            : base(item, null)
        {
            _GestionETLVM = gestionETLVM;
            _Source = source;
            _Projet = (ProjetData)source.PersistanceProjet.Projet;
            ((ListCollectionView)CollectionViewSource.GetDefaultView(ModelesACharger)).CustomSort = new MyComparerModele();
            // The name is copied once from the program. Setting Nom later changes only this field
            // and never writes back to ObjetBinded.
            _nom = ObjetBinded.Nom;

            // ProgrammeEtlRunVM passes false here and fills the models later in Initialiser.
            if (isCreerModelesSelected)
            {
                InitialiserModelesSelected();
            }
        }

        /// <summary>
        /// Initialiser les modèles à charger dans l'exécution
        /// </summary>
        protected void InitialiserModelesSelected()
        {
            // Each stored model id is looked up in the whole model tree, so the tree is enumerated
            // once per id. The result follows the order of the stored ids, and a repeated id gives
            // a repeated entry.
            foreach (Modele modele in ObjetBinded.ModelesACharger.Select(t => _Projet.Liste.EnumererArbreModele().FirstOrDefault(m => m.Identifiant == t)))
            {
                // An id with no matching model in the project is skipped rather than failing.
                if (modele == null)
                {
                    continue;
                }

                ModeleExecutionETLVM modeleVM = GetItemModeleVM(modele);
                // A null view model or one not checkable for ETL is left out of the list.
                if (modeleVM is { IsCheckableForEtl: true })
                {
                    ModelesACharger.Add(modeleVM);
                }
            }
        }

        /// <summary>
        /// Récupère la vue d'exécution d'un modèle sélectionnable
        /// </summary>
        /// <param name="modele"> Modèle qui a besoin d'une vue modèle </param>
        protected abstract ModeleExecutionETLVM GetItemModeleVM(Modele modele);

        /// <summary>
        /// Obtient une valeur indiquant si cette ETL est un log d'ETL
        /// </summary>
        public bool IsLogEtl => true;

        #region Interface INom

        /// <summary>
        /// Obtient ou définit le nom
        /// </summary>
        public string Nom
        {
            get => _nom;
            set
            {
                _nom = value;
                OnPropertyChanged(nameof(Nom));
            }
        }
        private string _nom;

        #endregion

        #region Historique (réel et simulé)

        /// <summary>
        /// Obtient le sélecteur d'historique
        /// </summary>
        public SelecteurUnique<LogHistoriqueLancementVM> SelecteurHistorique { get; }
            = new SelecteurUnique<LogHistoriqueLancementVM>(string.Empty);

        /// <summary>
        /// Obtient ou définit la liste des historiques de lancement
        /// </summary>
        public ObservableCollection<LogHistoriqueLancementVM> HistoriqueLancements { get; } = [];

        /// <summary>
        /// Obtient ou définit une valeur indiquant si le chargement des historique de lancement est en cours
        /// </summary>
        public bool IsHistoriqueLancementChargementEnCours
        {
            get => _isHistoriqueLancementChargementEnCours;
            set
            {
                _isHistoriqueLancementChargementEnCours = value;
                OnPropertyChanged(nameof(IsHistoriqueLancementChargementEnCours));
                // HasNoHistoriqueLancement depends on this flag, so it is raised as well.
                OnPropertyChanged(nameof(HasNoHistoriqueLancement));
            }
        }
        private bool _isHistoriqueLancementChargementEnCours;

        /// <summary>
        /// Obtient une valeur indiquant si c'est vide
        /// </summary>
        public bool HasNoHistoriqueLancement => !IsHistoriqueLancementChargementEnCours && HistoriqueLancements.Count == 0;

        #endregion

        #region Propriétés

        /// <summary>
        /// Obtient le status du programme d'ETL
        /// </summary>
        public string Status => _Status;
        private string _Status;

        /// <summary>
        /// Actualise la valeur du status du programme d'ETL
        /// </summary>
        public void RefreshStatus()
        {
            // Status is computed only here. The Etat setter does not refresh it.
            _Status = EtatETLHelper.GetStatusETL(ObjetBinded.Etat);
            OnPropertyChanged(nameof(Status));
        }

        /// <summary>
        /// Obtient ou définit l'état du programme d'ETL
        /// </summary>
        public EnumEtatProgression Etat
        {
            get => ObjetBinded.Etat;
            set
            {
                ObjetBinded.Etat = value;
                OnPropertyChanged(nameof(Etat));
            }
        }

        /// <summary>
        /// Obtient ou définit la date de la dernière execution
        /// </summary>
        public DateTime? DateDerniereExecution
        {
            get => _dateDerniereExecution;
            set
            {
                _dateDerniereExecution = value;
                OnPropertyChanged(nameof(DateDerniereExecution));
            }
        }
        private DateTime? _dateDerniereExecution;

        /// <summary>
        /// Obtient ou définit une valeur indiquant si une programmation est en cours
        /// </summary>
        public bool IsProgrammationEnCours
        {
            get => _isProgrammationEnCours;
            set
            {
                _isProgrammationEnCours = value;
                OnPropertyChanged(nameof(IsProgrammationEnCours));
            }
        }
        private bool _isProgrammationEnCours;

        #endregion

        #region Commands

        /// <summary>
        /// Action à effectuer pour vider le journal de bord
        /// </summary>
        public ICommand ViderJournalBordCommand => _viderJournalBordCommand ??= new DelegateCommand(OnViderJournalBord);
        private ICommand _viderJournalBordCommand;

        private void OnViderJournalBord()
        {
        }

        /// <summary>
        /// Action à effectuer pour vider le journal des erreurs
        /// </summary>
        public ICommand ViderJournalErreurCommand => _viderJournalErreurCommand ??= new DelegateCommand(OnViderJournalErreur);
        private ICommand _viderJournalErreurCommand;

        private void OnViderJournalErreur()
        {
        }

        #endregion

        #region Methodes

        /// <summary>
        /// Actualise la  liste d'historique
        /// </summary>
        public void ActualiserHistoriqueLancements()
        {
            // In command-line mode no history is loaded.
            if (MyApplication.IsLigneDeCommande)
            {
                return;
            }

            // The load is posted to the dispatcher at Send priority, so the collection changes run
            // on the UI thread.
            MyAppDispatcherHelper.BeginInvoquer(ActualiserHistoriqueAsync, DispatcherPriority.Send);
        }

        /// <summary>
        /// Only CommunicationException is caught here. The loading flag is reset on every path by
        /// the finally block.
        /// </summary>
        private async void ActualiserHistoriqueAsync()
        {
            IsHistoriqueLancementChargementEnCours = true;
            try
            {
                // The list is cleared before the fetch, so stale entries are gone even when the
                // fetch fails.
                HistoriqueLancements.Clear();

                PersistanceMySystemClientLectureEcriture persistanceSystem = (PersistanceMySystemClientLectureEcriture)_Source.PersistanceProjet.GetPersistance();
                RetourAvecErreur<List<LogHistoriqueLancement>> retour = await persistanceSystem.GetHistoriqueLancementsFromLogAsync(EnumTypeLog.ETL, ObjetBinded.Identifiant);
                // On a failed result the error is shown and FinActualiserHistorique is not called.
                // The finally block still resets the flag.
                if (!retour.IsOperationReussie)
                {
                    Prompt.ShowRetourAvecErreur(retour, string.Empty);
                    return;
                }

                // Each entry reports its own selection to SelecteurHistorique, so selection is
                // shared across the history list.
                HistoriqueLancements.AddRange(from h in retour.Retour
                                              select new LogHistoriqueLancementVM(h, SelecteurHistorique, EnumTypeLog.ETL, ObjetBinded.Identifiant, persistanceSystem, false, false));

                FinActualiserHistorique();
            }
            catch (CommunicationException e)
            {
                Journal.EcrireException(e);
                Prompt.ShowException(e);
                // After a communication failure the project persistence is invalidated and the ETL
                // service is marked to be closed.
                _Source.PersistanceProjet.Invalidate();
                _GestionETLVM.Service.IsAFermer = true;
            }
            finally
            {
                IsHistoriqueLancementChargementEnCours = false;
            }
        }

        /// <summary>
        /// Call après l'actualisation des historiques
        /// </summary>
        protected virtual void FinActualiserHistorique()
        {
        }

        #endregion

        /// <summary>
        /// Trie les modèles : modèles datawarehouse en premier, puis par nom complet
        /// </summary>
        private sealed class MyComparerModele : IComparer
        {
            public int Compare(object x, object y)
            {
                ModeleExecutionETLVM modeleX = (ModeleExecutionETLVM)x;
                ModeleExecutionETLVM modeleY = (ModeleExecutionETLVM)y;
                // Warehouse models come before other models. Within the same kind, names are
                // compared ordinally and case-sensitively. For example, warehouse "b" sorts before
                // non-warehouse "a", and "B" sorts before "a".
                if (modeleX.IsModeleDatawarehouse && !modeleY.IsModeleDatawarehouse)
                {
                    return -1;
                }

                if (!modeleX.IsModeleDatawarehouse && modeleY.IsModeleDatawarehouse)
                {
                    return 1;
                }

                return string.CompareOrdinal(modeleX.NomComplet, modeleY.NomComplet);
            }
        }
    }
}
