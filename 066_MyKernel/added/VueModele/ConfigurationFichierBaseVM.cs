using System.Threading;
using GalroVik.RUI.VueModele;
using MyException.FW.Classe;
using MyException.FW.Interface;
using MyKernel.BI.BI.Classe;
using MyKernel.BI.Persistance.Classe;
using MyKernel.BI.Service.Requeteur;
using MyKernel.RUI.Commun;
using MyKernel.RUI.Helper;
using MyKernel.RUI.VueModele.Interface;
using MyKernel.BI.BI.MyEnum;
using MyKernel.BI.Moteur.MyEnum;
using GalroVik.FW.MyEnum;
using MyKernel.RUI.VueModele.MyEnum;
using MyTranslation.FW.MyEnum;

namespace MyKernel.RUI.VueModele
{
    /// <summary>
    /// Base of the view models that configure a file model's source (Excel, text, web service):
    /// the wizard's steps, the preview read through the source's requester, the source columns and
    /// the destination fields shown in the tree, and the modified flag.
    /// </summary>
    public abstract partial class ConfigurationFichierBaseVM : ProprieteVueModeleIsValideBase
    {
        private readonly ModeleFichier _modeleFichier;
        protected readonly SelecteurMultiple<ChampBaseLocalBaseVM> _SelecteurChampDestination;
        protected readonly SelecteurMultiple<ChampSourceVM> _SelecteurChampSource;
        protected readonly EnumLangue _LangueParDefaut;
        protected readonly ConfigurationServeur _ConfigurationMySystem;
        protected readonly Projet _Projet;
        protected readonly bool _IsCreation;
        private readonly bool _isVerrouilled;
        protected RequeteurClientBase _Requeteur;
        private MyObservableChampLocalCollection _champsDestinations;
        private bool _hasModifications;
        private bool _isApercuAJour;
        private bool _isTravailEnCours;
        private string _libelleTravauxEnCours = string.Empty;
        private System.Collections.ObjectModel.ObservableCollection<System.Collections.Generic.List<object>> _visualisation;
        private System.Collections.ObjectModel.ObservableCollection<ChampSourceVM> _champsSource = new();
        private readonly RegleBase _regleConfigurationFichier;

        /// <summary>Number of rows read from the source for the preview.</summary>
        protected int _NbRowsToDisplay = 100;

        /// <summary>The rows read from the source, before they are shown in the preview.</summary>
        protected List<List<object>> Donnees { get; set; }

        protected ConfigurationFichierBaseVM(ModeleFichier modeleFichier, SelecteurMultiple<ChampBaseLocalBaseVM> selecteurChampDestination,
            SelecteurMultiple<ChampSourceVM> selecteurChampSource, EnumLangue langueParDefaut, ConfigurationServeur configurationMySystem,
            Projet projet, bool isCreation, bool isVerrouilled)
        {
            _modeleFichier = modeleFichier;
            _SelecteurChampDestination = selecteurChampDestination;
            _SelecteurChampSource = selecteurChampSource;
            _LangueParDefaut = langueParDefaut;
            _ConfigurationMySystem = configurationMySystem;
            _Projet = projet;
            _IsCreation = isCreation;
            _isVerrouilled = isVerrouilled;
            _regleConfigurationFichier = new RegleLambda(() => _modeleFichier.Configuration?.StructureFichier != null && _modeleFichier.Configuration.AccesFichier != null
                ? RetourAvecErreur.OperationReussie
                : new RetourAvecErreur(false, MyTranslation.FW.Traduction.rs_ConfigurationIncorrectOuIncomplete));
            _regleConfigurationFichier.Verifier();
            Regles.Add(_regleConfigurationFichier);
        }

        public ModeleFichier ModeleFichier => _modeleFichier;

        /// <summary>Whether the wizard runs in the data-model editor (MyData) rather than in a report's source.</summary>
        public bool IsZalralinData => EditeurRUI.Produit == MyIdentity.BI.MyEditeur.MyEnum.EnumProduit.Data;

        /// <summary>
        /// The prepared-base type the model is read from: a file source has none, so going back in
        /// the wizard reads the data again.
        /// </summary>
        public object TypeBasePreparee => null;

        /// <summary>The source's columns, one per source field of the model.</summary>
        public System.Collections.ObjectModel.ObservableCollection<ChampSourceVM> ChampsSource
        {
            get => _champsSource;
            private set
            {
                _champsSource = value;
                OnPropertyChanged(nameof(ChampsSource));
            }
        }

        protected List<List<object>> GetData() => Donnees;

        protected void SetData(List<List<object>> donnees) => Donnees = donnees;

        protected List<List<object>> GetDonnees() => Donnees;

        protected void SetDonnees(List<List<object>> donnees) => Donnees = donnees;

        protected void SetVisualisationNew(System.Collections.ObjectModel.ObservableCollection<List<object>> visualisation) => Visualisation = visualisation;

        protected RegleBase GetRegleExistanceFichier() => ((ConfigurationFichierLocalBaseVM)this).RegleFichierExiste;

        protected RegleBase GetRegleCheminFichier() => ((ConfigurationFichierLocalBaseVM)this).RegleFichierExiste;

        /// <summary>The rule that the source's settings let its requester read it.</summary>
        protected RegleBase MyVerifierConfigurationFichier() => _regleConfigurationFichier;

        /// <summary>Drops the requester; the source builds a new one when it reads again.</summary>
        protected void CreateRequeteur()
        {
            _Requeteur?.Dispose();
            _Requeteur = null;
        }

        /// <summary>Local sources are read where they stand: nothing is fetched before the comparison.</summary>
        protected IRetourAvecErreur TelechargerSourceEtFichiersDecroisement() => RetourAvecErreur.OperationReussie;

        /// <summary>Rebuilds the source columns from the model's source fields.</summary>
        protected void MettreAJourChampSource()
        {
            ChampsSource = new System.Collections.ObjectModel.ObservableCollection<ChampSourceVM>();
            foreach (Champ champ in _modeleFichier.ChampsSource.OfType<Champ>())
                ChampsSource.Add(new ChampSourceVM(champ, _SelecteurChampSource, this));
        }

        /// <summary>Rebuilds the destination tree from the model's fields.</summary>
        protected void MettreAJourChampsDestination()
        {
            ChampsDestinations = new MyObservableChampLocalCollection(_modeleFichier.Champs.Cast<ChampBase>().ToList(), false, _modeleFichier.GetProjet(), this, _SelecteurChampDestination, EnumTypeExecution.Source, null);
        }

        /// <summary>Gives each source column without a name the name of its column letter.</summary>
        protected void GenererNomsChampVariables()
        {
            int i = 0;
            foreach (Champ champ in _modeleFichier.ChampsSource.OfType<Champ>())
            {
                i++;
                if (string.IsNullOrEmpty(champ.Nom))
                    champ.Nom = MyTableur.FW.FW.Helper.TableurHelper.GetLettreDuNumero(i);
            }
        }

        /// <summary>Puts the source columns back as the model held them when the wizard opened.</summary>
        internal void RestaurerChampsInitialementSource()
        {
            MettreAJourChampSource();
        }

        public EnumStructure TypeStructure => _modeleFichier.Configuration.TypeStructure;

        public bool IsVerrouilled => _isVerrouilled;

        public MyObservableChampLocalCollection ChampsDestinations
        {
            get => _champsDestinations;
            protected set
            {
                _champsDestinations = value;
                OnPropertyChanged(nameof(ChampsDestinations));
            }
        }

        /// <summary>
        /// The rows read from the file for the preview; the destination fields' types are worked
        /// out from them.
        /// </summary>
        public System.Collections.ObjectModel.ObservableCollection<System.Collections.Generic.List<object>> Visualisation
        {
            get => _visualisation;
            protected set
            {
                _visualisation = value;
                OnPropertyChanged(nameof(Visualisation));
            }
        }

        public bool HasModifications
        {
            get => _hasModifications;
            set
            {
                _hasModifications = value;
                OnPropertyChanged(nameof(HasModifications));
            }
        }

        public bool IsApercuAJour
        {
            get => _isApercuAJour;
            set
            {
                _isApercuAJour = value;
                OnPropertyChanged(nameof(IsApercuAJour));
            }
        }

        public bool IsTravailEnCours
        {
            get => _isTravailEnCours;
            set
            {
                _isTravailEnCours = value;
                OnPropertyChanged(nameof(IsTravailEnCours));
            }
        }

        public string LibelleTravauxEnCours
        {
            get => _libelleTravauxEnCours;
            set
            {
                _libelleTravauxEnCours = value;
                OnPropertyChanged(nameof(LibelleTravauxEnCours));
            }
        }

        /// <summary>Whether the first row of the source holds the column names.</summary>
        public abstract bool IsEntete { get; set; }

        /// <summary>Reads the source's rows into the preview.</summary>
        public abstract IRetourAvecErreur GenererDonnees(CancellationTokenSource cancellationToken = null);

        /// <summary>Rebuilds the source columns and the destination fields from the rows read.</summary>
        public abstract void ActualiserEnFonctionDeDonnees(bool isReinitialiser);

        /// <summary>Empties the previews of the source.</summary>
        protected abstract void ViderLesApercus();

        /// <summary>The Excel source's refresh of its preview.</summary>
        internal virtual void ActualiserAsync(bool isReinitialiser)
        {
        }

        /// <summary>The text source's refresh of its preview.</summary>
        internal virtual void ActualiserApercuAsync(bool isReinitialiser)
        {
        }

        /// <summary>The web service's refresh of its preview.</summary>
        internal virtual void ReinitialiserAsync(bool isReinitialiser)
        {
        }

        /// <summary>
        /// Reads the source again: each kind of source refreshes its preview under its own name.
        /// </summary>
        internal void ActualiserDonnees(bool isReinitialiser)
        {
            ActualiserAsync(isReinitialiser);
            ActualiserApercuAsync(isReinitialiser);
            ReinitialiserAsync(isReinitialiser);
        }

        /// <summary>
        /// Builds the source's requester and checks that the configuration can be read.
        /// </summary>
        internal virtual IRetourAvecErreur InitialiserRequete()
        {
            CreateRequeteur();
            RegleBase regle = MyVerifierConfigurationFichier();
            regle.Verifier();
            return regle.IsRespected ? RetourAvecErreur.OperationReussie : new RetourAvecErreur(false, regle.Description);
        }

        internal virtual IRetourAvecErreur InitialiserRequeteConfiguration() => InitialiserRequete();

        internal virtual IRetourAvecErreur InitialiserConnexion() => InitialiserRequete();

        internal virtual bool VerifierFichierSourceIdentique() => false;

        /// <summary>
        /// A step is done when the rules of the configuration hold: the source's settings for the
        /// first step; the other steps have nothing more to check here.
        /// </summary>
        internal virtual bool IsEtapeTerminee(EnumEtapeConfigurationFichier etape)
        {
            return etape != EnumEtapeConfigurationFichier.ParametresFichier || IsValide().IsOperationReussie;
        }

        public virtual void AjouterChampDestinationsManquants()
        {
        }

        /// <summary>
        /// After a destination field is renamed: the formulas shown with field names are read
        /// again and the configuration counts as modified.
        /// </summary>
        public void MettreAJourApresRenommageChamp()
        {
            if (ChampsDestinations != null)
                foreach (ChampLocalVM champ in ChampVMHelper.EnumererArbreChamp<ChampBaseLocalBaseVM>(ChampsDestinations).OfType<ChampLocalVM>())
                    champ.MettreAJourTexteFormuleAvecNomChamp();
            HasModifications = true;
        }
    }
}
