using System;
using System.Linq;
using MyCore.FW.Helper;
using MyData.BI.Classe;
using MyData.BI.Persistance.Classe;
using IxbeRix.RUI.VueModele;
using IxbeRix.RUI.VueModele.Interface;
using MyException.FW.Classe;
using GalroVik.FW.Classe;
using GalroVik.FW.Helper;
using GalroVik.RUI.Helper;
using GalroVik.RUI.VueModele;
using GalroVik.RUI.VueModele.Interface;
using MyIdentity.BI.MyEnum;
using MyKernel.BI.BI.Classe;
using MyKernel.BI.Moteur.MyEnum;
using MyKernel.RUI.VueModele;
using MyKernel.RUI.VueModele.Interface;
using MyTranslation.FW;

namespace IxbeRix.RUI.VueModele
{
    /// <summary>
    /// Vue modèle pour les programmes d'ETL
    /// </summary>
    public sealed class ProgrammeEtlRunVM : ProgrammeEtlBaseVM, IVueModeleBaseDC, IRecherchable
    {
        #region Field

        /// <summary>
        /// Fournisseur de notre fonctionnalité
        /// </summary>
        private readonly EnumEditionProduit _fournisseur;

        private bool _isInitialized;

        #endregion

        #region Initialisation

        /// <summary>
        /// Initialise une instance de <see cref="ProgrammeEtlRunVM"/>
        /// </summary>
        /// <param name="fournisseur"> Le fournisseur de notre fonctionnalité </param>
        /// <param name="item"> Programme d'ETL </param>
        /// <param name="gestionnaireVm"> Vue modèle du gestionnaire d'ETL</param>
        /// <param name="source"> Source du projet </param>
        internal ProgrammeEtlRunVM(EnumEditionProduit fournisseur, ProgrammeEtl item, GestionEtlBaseVM<ProgrammeEtlRunVM> gestionnaireVm, SourceProjetClient source)
            : base(item, gestionnaireVm, source, false)
        {
            _fournisseur = fournisseur;
        }

        /// <summary>
        /// Initialiser les données du programme d'ETL
        /// </summary>
        public void Initialiser()
        {
            // Initialiser runs only once. Later calls do nothing, so models and history are not
            // loaded twice.
            if (_isInitialized)
            {
                return;
            }

            _isInitialized = true;

            // Models are loaded here because the base constructor received false.
            InitialiserModelesSelected();

            // The execution receives the same ModelesACharger collection, so checked models are
            // shared with it.
            ExecutionETL = new ExecutionETLDC(_Projet, ModelesACharger, _Source, false, false, string.Empty, ObjetBinded.TypeExecution, -1, ObjetBinded, null, false, false);

            // The history loads in the background. IsErreur and DateActualisation are raised once
            // it completes.
            ActualiserHistoriqueLancements();
        }

        #endregion

        #region Interface

        /// <summary>
        /// Récupère la vue d'exécution d'un modèle sélectionnable
        /// </summary>
        /// <param name="modele"> Modèle qui a besoin d'une vue modèle </param>
        protected override ModeleExecutionETLVM GetItemModeleVM(Modele modele)
        {
            return new ModeleExecutionETLVM(_Source.PersistanceProjet.GetPersistance(), modele, null, _fournisseur);
        }

        /// <summary>
        /// Obtient ou définit la phrase "Actualiser le ..."
        /// </summary>
        public string DateActualisation
        {
            get
            {
                // The text is empty when no run date is known.
                if (DateDerniereExecution == null)
                {
                    return String.Empty;
                }

                // Only the short date is shown; the time of day is dropped.
                return string.Format(Traduction.rs_ActualiserleX, DateDerniereExecution.Value.ToShortDateString());
            }
        }

        /// <summary>
        /// Obtient ou définit une valeur indiquant si le programme d'ETL a eu une erreur
        /// </summary>
        public bool IsErreur => HistoriqueLancements.Any() && HistoriqueLancements.First().ResultBrut.IsIn(EnumResultatLog.Error, EnumResultatLog.Problem);

        /// <summary>
        /// Obtient ou définit l'ETL du programme
        /// </summary>
        public ExecutionETLDC ExecutionETL
        {
            get => _executionETL;
            private set
            {
                _executionETL = value;
                OnPropertyChanged(nameof(ExecutionETL));
            }
        }
        private ExecutionETLDC _executionETL;

        #endregion

        #region Historique

        /// <summary>
        /// Call après l'actualisation des historiques
        /// </summary>
        protected override void FinActualiserHistorique()
        {
            // Both values are computed from the history and the date, so bindings must be told
            // after each reload.
            OnPropertyChanged(nameof(IsErreur));
            OnPropertyChanged(nameof(DateActualisation));
        }

        #endregion

        #region Interface IVueModeleBase

        /// <summary>
        /// Fermer la vue
        /// </summary>
        public void OnFermer()
        {
        }

        #endregion

        #region Interface IRecherchable

        /// <summary>
        /// Retourne si l'objet recherché match par rapport à la valeur de recherche
        /// </summary>
        /// <param name="recherche"> Texte de recherche. Si la recherche est vide, on considère que ça match </param>
        /// <param name="isRechercherGroupe"> Valeur indiquant s'il s'agit d'une recherche de groupe ou d'une recherche normal </param>
        public bool IsMatchRecherche(string recherche, bool isRechercherGroupe = false)
        {
            // The match is a case-insensitive substring of the name. An empty search text is
            // contained in every name, so it matches all programs.
            return Nom.Contains(recherche, StringComparison.OrdinalIgnoreCase);
        }

        #endregion
    }
}
