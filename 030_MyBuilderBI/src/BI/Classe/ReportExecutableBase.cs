using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.Globalization;
using System.Linq;
using MyBuilder.BI.BI.Helper;
using MyBuilder.BI.BI.MyEnum;
using MyKernel.BI.Execution.Formule;
using MyBuilder.BI.BI.Interface;
using MyBuilder.Engine;
using MyBuilder.Engine.Execution;
using MyBuilder.Engine.Interface;
using MyBuilder.Engine.MyEnum;
using MyCore.FW.Classe;
using MyCore.FW.Helper;
using MyException.FW.Classe;
using MyException.FW.Interface;
using GalroVik.FW.Diagnostics;
using GalroVik.FW.Helper;
using MyKernel.BI.Attribut;
using MyKernel.BI.BI.Classe;
using MyKernel.BI.BI.Helper;
using MyKernel.BI.BI.Interface;
using MyKernel.BI.BI.MyEnum;
using MyKernel.BI.Execution.Helper;
using MyKernel.BI.Execution.Interface;
using MyKernel.BI.Moteur;
using MyKernel.BI.Moteur.MyEnum;
using MyKernel.BI.Securite.Classe;
using MyPersistance.FW.Persistance.Classe;
using MyPersistance.FW.Persistance.Interface;
using MyTranslation.FW;

namespace MyBuilder.BI.BI.Classe
{
    /// <summary>
    /// Base report executable.
    /// </summary>
    [ClasseAutomatized(Cle = "Report", HasPreEnregistrer = true, HasPostEnregistrer = true, HasPostCharger = true,
        HasPreCharger = true, HasPostCopy = true, InitialiserAuCharger = false)]
    [DebuggerDisplay("{TypeReport} - {ProprieteGenerale.TitreReport.TexteOrigine} - Id:{Identifiant}")]
    public abstract partial class ReportExecutableBase : ReportBase, IGestionnaireChamp, IChampOwner, IReportMiseEnForme,
        IReportDataSourceTableau, IReportTotal, IReadOnlyReportRupture, IFiltreOwner, IEnregistrable, INom,
        IGenerateurIdentifiant<IChampBase>, IGenerateurIdentifiant<FiltreBase>, IGenerateurIdentifiant<ReportExecutableBase>
    {
        private readonly EspionGC _espionGC;
        private string _identifiantTblCroiseDynamique;
        private ProprieteGenerale _proprieteGenerale;
        private List<ChampReport> _champSegments;
        private string _identifiantGraphique;
        private string _identifiantReelGraphique;
        private EnumTypeReport _typeReport;
        private IManagerReport _managerReport;
        private string _IdentifiantLangueProjetEnCours;
        private List<ChampReport> _champLignes = new List<ChampReport>();
        private List<ChampReport> _champColonnes = new List<ChampReport>();
        private List<ChampReport> _champListings = new List<ChampReport>();
        private List<ChampReport> _champCellules = new List<ChampReport>();
        private List<ChampReport> _champSeuilBas;
        private List<ChampReport> _champSeuilHaut;
        private List<ChampReport> _champRuptures;
        private List<ChampReport> _champListeDeroulantes;
        private List<ChampReport> _champInvites;
        private List<ChampReport> _champIndicateurs;
        private List<ChampReport> _champMaitre;
        private List<ReportExecutableBase> _sousReportList;
        private FiltreGroupe _filtreWhere;
        private FiltreGroupe _filtreHaving;
        private ProprieteListing _proprieteListing;
        private ProprieteGraphique _proprieteGraphique;
        private ProprieteJauge _proprieteJauge;
        private ProprieteTableauCroise _proprieteTableauCroise;
        private ProprieteListe _proprieteListe;
        private bool _isMultiReport;
        private ProprieteMultiReport _proprieteMultiReport;
        private EnumDispositionEnteteTableau _dispositionEntete;
        private bool _isSousReport;
        private IDossierPublied _dossierPublied;
        private IModeleSource _modele;
        private SourceReportBase _source;
        private GestionnaireFichierSource _gestionnaire;
        private string _nom;
        private bool _isConsolidation;
        private string _dossierPublishedBase;

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="managerReport">manager gérant le report.</param>
        /// <param name="idLangue">Identifiant langue du projet.</param>
        protected ReportExecutableBase(IManagerReport managerReport, string idLangue)
        {
            // The GC watcher is created before anything else, so the report is tracked from
            // construction.
            _espionGC = EspionGC.Creer(this);
            ManagerReport = managerReport;
            IdentifiantLangueProjetEnCours = idLangue;
        }

        /// <summary>
        /// Gets a value indicating whether is execute avec jauge.
        /// </summary>
        [ProprieteAutomatized(
            IsCopyable = false,
            IsInitialiser = false,
            ConditionCharger = "false",
            Cle = "IsExecuteWithGauge",
            ValeurParDefaut = false,
            OrdrePersistance = 1
            )]
        bool IsExecuteAvecJauge
        {
            // This value is persisted only, never loaded back (ConditionCharger is false). It
            // mirrors the gauge setting when the report is saved.
            get { return ProprieteJauge.IsExecuterAvecGraphe; }
        }

        /// <summary>
        /// Gets a value indicating whether is execute avec graph.
        /// </summary>
        [ProprieteAutomatized(
            IsCopyable = false,
            IsInitialiser = false,
            ConditionCharger = "false",
            Cle = "IsExecuteWithGraph",
            ValeurParDefaut = false,
            OrdrePersistance = 1
            )]
        bool IsExecuteAvecGraphe
        {
            get { return ProprieteGraphique.IsExecuterAvecGraphe; }
        }

        /// <summary>
        /// Gets o sets the identifiant tbl croise dynamique.
        /// </summary>
        [ProprieteAutomatized(
            Cle = "TcdId",
            ValeurParDefaut = "",
            ConditionEnregistrer = "ProprieteGenerale.IsTcd",
            OrdrePersistance = 1
            )]
        public string IdentifiantTblCroiseDynamique
        {
            get { return _identifiantTblCroiseDynamique; }
            set { _identifiantTblCroiseDynamique = value; }
        }

        /// <summary>
        /// Gets the proprietes generale.
        /// </summary>
        [ProprieteAutomatized(
            Cle = "",
            ValeurParDefaut = "$new ProprieteGenerale(this)$",
            TypeDeCopie = EnumCasDeCopie.TypeDObjet)]
        public ProprieteGenerale ProprieteGenerale
        {
            get { return _proprieteGenerale; }
            private set { _proprieteGenerale = value; }
        }

        /// <summary>
        /// Gets a value indicating whether is horodate.
        /// </summary>
        public bool IsHorodate
        {
            get { return ProprieteGenerale.IsHorodate; }
        }

        /// <summary>
        /// Gets a value indicating whether is tcd.
        /// </summary>
        public bool IsTcd
        {
            get { return ProprieteGenerale.IsTcd; }
        }

        /// <summary>
        /// Gets a value indicating whether is generer sans donnees.
        /// </summary>
        public bool IsGenererSansDonnees
        {
            get { return ProprieteGenerale.IsGenererSansDonnees; }
        }

        /// <summary>
        /// Gets the report alignement indicateur.
        /// </summary>
        public EnumAlignementIndicateur AlignementIndicateur
        {
            get { return ProprieteGenerale.AlignementIndicateur; }
        }

        /// <summary>
        /// Gets o sets the champ segments.
        /// </summary>
        [ProprieteAutomatized(ConditionCopy = "copyArgs.IsAvecChamp", Cle = "FieldSlicers", ValeurParDefaut = "$_ => FabriqueChampReport.Fabriquer<ChampReport>(this)$", TypeDeCopie = EnumCasDeCopie.ListeDObjet)]
        public List<ChampReport> ChampSegments
        {
            get { return _champSegments; }
            private set { _champSegments = value; }
        }

        /// <summary>
        /// Gets a value indicating whether has rupture.
        /// </summary>
        [ProprieteAutomatized(
            Cle = "HasRupture",
            ValeurParDefaut = false,
            ConditionCharger = "false",
            IsCopyable = false,
            IsInitialiser = false,
            OrdrePersistance = 1
            )]
        public bool HasRupture
        {
            // Only plain Rupture fields count here. Line, column and sheet variants are reported
            // by the properties below.
            get { return ChampRuptures.Any(x => x.Fonction == EnumFonction.Rupture); }
        }

        /// <summary>
        /// Gets a value indicating whether has rupture ligne.
        /// </summary>
        [ProprieteAutomatized(
            Cle = "HasRuptureLigne",
            ValeurParDefaut = false,
            ConditionCharger = "false",
            IsCopyable = false,
            IsInitialiser = false,
            OrdrePersistance = 1
            )]
        bool HasRuptureLigne
        {
            get { return ChampRuptures.Any(x => x.Fonction == EnumFonction.Rupture && x.Rupture == EnumRupture.Ligne); }
        }

        /// <summary>
        /// Gets a value indicating whether has rupture colonne.
        /// </summary>
        [ProprieteAutomatized(
            Cle = "HasRuptureColonne",
            ValeurParDefaut = false,
            ConditionCharger = "false",
            IsCopyable = false,
            IsInitialiser = false,
            OrdrePersistance = 1
            )]
        bool HasRuptureColonne
        {
            get { return ChampRuptures.Any(x => x.Fonction == EnumFonction.Rupture && x.Rupture == EnumRupture.Colonne); }
        }

        /// <summary>
        /// Gets a value indicating whether has rupture feuille.
        /// </summary>
        [ProprieteAutomatized(
            Cle = "HasRuptureFeuille",
            ValeurParDefaut = false,
            ConditionCharger = "false",
            IsCopyable = false,
            IsInitialiser = false,
            OrdrePersistance = 1
            )]
        bool HasRuptureFeuille
        {
            get { return ChampRuptures.Any(x => x.Fonction == EnumFonction.Rupture && x.Rupture == EnumRupture.Feuille); }
        }

        /// <summary>
        /// Gets o sets the identifiant graphique.
        /// </summary>
        /// <remarks> Pour la persistance du nom d'un graphique : info sup pour un listing. Info principale pour un tcd</remarks>
        [ProprieteAutomatized(Cle = "GraphicName", ValeurParDefaut = "", ConditionCharger = "false", IsCopyable = false, IsInitialiser = false, OrdrePersistance = 1)]
        [ProprieteAutomatized(Cle = "GraphicID", CleGray = "NomGraphe", ValeurParDefaut = "", OrdrePersistance = 1)]
        public string IdentifiantGraphique
        {
            get { return _identifiantGraphique; }
            set { _identifiantGraphique = value; }
        }

        /// <summary>
        /// Gets o sets the identifiant reel graphique.
        /// </summary>
        /// <remarks> Pour la persistance du nom réel d'un graphique </remarks>
        [ProprieteAutomatized(Cle = "RealGraphicName", ValeurParDefaut = "", OrdrePersistance = 1)]
        public string IdentifiantReelGraphique
        {
            get { return _identifiantReelGraphique; }
            set { _identifiantReelGraphique = value; }
        }

        /// <summary>
        ///  Gets the nom zone report.
        /// </summary>
        [ProprieteAutomatized(
            Cle = "NameReportZone",
            ValeurParDefaut = "",
            IsCopyable = false,
            IsInitialiser = false,
            ConditionCharger = "false",
            OrdrePersistance = 1
            )]
        string NomZoneReportPersistance
        {
            get
            {
                // The zone name is persisted only when the report has a zone. Otherwise an empty
                // name is written.
                if (!ProprieteGenerale.HasZoneReport)
                {
                    return string.Empty;
                }
                return ProprieteGenerale.NomZoneReport;
            }
        }

        /// <summary>
        /// Gets the nom zone report.
        /// </summary>
        public string NomZoneReport
        {
            get { return ProprieteGenerale.NomZoneReport; }
        }

        /// <summary>
        /// Gets o sets the type report.
        /// </summary>
        [ProprieteAutomatized(Cle = "TypeReport",
            CleGray = "EtatType",
            NomFonctionConvertionGrayPink = "StructureTableau.ConvertEnumTypeReportGrey",
            OrdrePersistance = 1,
            ValeurParDefaut = default(EnumTypeReport),
            IsToujoursEnregistrer = true,
            IsChargerSiPropExiste = true)]
        public override EnumTypeReport TypeReport
        {
            get { return _typeReport; }
            set { _typeReport = value; }
        }

        /// <summary>
        /// Gets o sets the manager report.
        /// </summary>
        [ProprieteAutomatized(IsPersistant = false, IsInitialiser = false)]
        public IManagerReport ManagerReport
        {
            get { return _managerReport; }
            private set { _managerReport = value; }
        }

        /// <summary>
        /// Gets o sets the identifiant langue projet en cours.
        /// </summary>
        public string IdentifiantLangueProjetEnCours
        {
            get
            {
                if (IsMultiReport)
                {
                    // A multi-report has no language of its own. It takes the language of the
                    // first sub-report that is not itself a multi-report, or null if there is
                    // none.
                    return SousReportList.FirstOrDefault(x => !x.IsMultiReport)?.IdentifiantLangueProjetEnCours;
                }
                return _IdentifiantLangueProjetEnCours;
            }
            set { _IdentifiantLangueProjetEnCours = value; }
        }

        /// <summary>
        /// Gets o sets the champ lignes.
        /// </summary>
        [ProprieteAutomatized(ConditionCopy = "copyArgs.IsAvecChamp", Cle = "FieldRows", CleGray = "ChampLigneList", ValeurParDefaut = "$_ => FabriqueChampReport.Fabriquer<ChampReport>(this)$", TypeDeCopie = EnumCasDeCopie.ListeDObjet)]
        public List<ChampReport> ChampLignes
        {
            get { return _champLignes; }
            private set { _champLignes = value; }
        }

        /// <summary>
        /// Gets the i sous total mise en forme.
        /// </summary>
        IReadOnlyList<IChampSousTotal> IReportTotal.GetChampLignes()
        {
            return ChampLignes;
        }

        /// <summary>
        /// Gets the i champ mise en forme.
        /// </summary>
        IReadOnlyList<IChampMiseEnForme> IReportMiseEnForme.GetChampLignes()
        {
            return ChampLignes.GetListActifs();
        }


        /// <summary>
        /// Gets o sets the champ colonnes.
        /// </summary>
        [ProprieteAutomatized(ConditionCopy = "copyArgs.IsAvecChamp", Cle = "FieldColumns", CleGray = "ChampColonneList", ValeurParDefaut = "$_ => FabriqueChampReport.Fabriquer<ChampReport>(this)$", TypeDeCopie = EnumCasDeCopie.ListeDObjet)]
        public List<ChampReport> ChampColonnes
        {
            get { return _champColonnes; }
            private set { _champColonnes = value; }
        }


        /// <summary>
        /// Gets the i sous total mise en forme.
        /// </summary>
        IReadOnlyList<IChampSousTotal> IReportTotal.GetChampColonnes()
        {
            return ChampColonnes;
        }

        /// <summary>
        /// Gets the i champ mise en forme.
        /// </summary>
        IReadOnlyList<IChampMiseEnForme> IReportMiseEnForme.GetChampColonnes()
        {
            return ChampColonnes.GetListActifs();
        }

        /// <summary>
        /// Gets o sets the champ listings.
        /// </summary>
        [ProprieteAutomatized(ConditionCopy = "copyArgs.IsAvecChamp", Cle = "FieldListings", CleGray = "ChampListingList", ValeurParDefaut = "$_ => FabriqueChampReport.Fabriquer<ChampReport>(this)$", TypeDeCopie = EnumCasDeCopie.ListeDObjet)]
        public List<ChampReport> ChampListings
        {
            get { return _champListings; }
            private set { _champListings = value; }
        }

        /// <summary>
        /// i sous total listing mise en forme
        /// </summary>
        IReadOnlyList<IChampListingSousTotal> IReportTotal.GetChampListings()
        {
            return ChampListings;
        }

        /// <summary>
        /// Gets the i champ mise en forme.
        /// </summary>
        IReadOnlyList<IChampMiseEnForme> IReportMiseEnForme.GetChampListings()
        {
            return ChampListings.GetListActifs();
        }

        /// <summary>
        /// Gets o sets the champ cellules.
        /// </summary>
        [ProprieteAutomatized(ConditionCopy = "copyArgs.IsAvecChamp", Cle = "FieldCells", CleGray = "ChampCelluleList", ValeurParDefaut = "$_ => FabriqueChampReport.Fabriquer<ChampReport>(this)$", TypeDeCopie = EnumCasDeCopie.ListeDObjet)]
        public List<ChampReport> ChampCellules
        {
            get { return _champCellules; }
            private set { _champCellules = value; }
        }

        /// <summary>
        /// Gets the i champ mise en forme.
        /// </summary>
        IReadOnlyList<IChampMiseEnForme> IReportMiseEnForme.GetChampCellules()
        {
            return ChampCellules.GetListActifs();
        }

        /// <summary>
        /// Gets o sets the champ seuil bas.
        /// </summary>
        [ProprieteAutomatized(ConditionCopy = "copyArgs.IsAvecChamp", Cle = "FieldLowLimit", ValeurParDefaut = "$_ => FabriqueChampReport.Fabriquer<ChampReport>(this)$", TypeDeCopie = EnumCasDeCopie.ListeDObjet)]
        public List<ChampReport> ChampSeuilBas
        {
            get { return _champSeuilBas; }
            private set { _champSeuilBas = value; }
        }

        /// <summary>
        /// Gets o sets the champ seuil haut.
        /// </summary>
        [ProprieteAutomatized(ConditionCopy = "copyArgs.IsAvecChamp", Cle = "FieldHightLimit", ValeurParDefaut = "$_ => FabriqueChampReport.Fabriquer<ChampReport>(this)$", TypeDeCopie = EnumCasDeCopie.ListeDObjet)]
        public List<ChampReport> ChampSeuilHaut
        {
            get { return _champSeuilHaut; }
            private set { _champSeuilHaut = value; }
        }

        /// <summary>
        /// Gets o sets the champ ruptures.
        /// </summary>
        [ProprieteAutomatized(ConditionCopy = "copyArgs.IsAvecChamp", Cle = "FieldBreakings", CleGray = "ChampRuptureList", ValeurParDefaut = "$_ => FabriqueChampReport.Fabriquer<ChampReport>(this)$", TypeDeCopie = EnumCasDeCopie.ListeDObjet)]
        public List<ChampReport> ChampRuptures
        {
            get { return _champRuptures; }
            private set { _champRuptures = value; }
        }

        /// <summary>
        /// Gets the i champ mise en forme.
        /// </summary>
        IReadOnlyList<IChampMiseEnForme> IReportMiseEnForme.GetChampRuptures()
        {
            return ChampRuptures.GetListActifs();
        }

        /// <summary>
        /// Gets o sets the champ listes deroulantes.
        /// </summary>
        [ProprieteAutomatized(ConditionCopy = "copyArgs.IsAvecChamp", Cle = "FieldComboLists", CleGray = "ChampComboList", ValeurParDefaut = "$_ => FabriqueChampReport.Fabriquer<ChampReport>(this)$", TypeDeCopie = EnumCasDeCopie.ListeDObjet)]
        public List<ChampReport> ChampListeDeroulantes
        {
            get { return _champListeDeroulantes; }
            private set { _champListeDeroulantes = value; }
        }

        /// <summary>
        /// Gets the i champ mise en forme.
        /// </summary>
        IReadOnlyList<IChampMiseEnForme> IReportMiseEnForme.GetChampListeDeroulantes()
        {
            return ChampListeDeroulantes.GetListActifs();
        }



        /// <summary>
        /// Gets o sets the champ invites.
        /// </summary>
        [ProprieteAutomatized(ConditionCopy = "copyArgs.IsAvecChamp", Cle = "FieldPrompts", CleGray = "ChampPromptList", ValeurParDefaut = "$_ => FabriqueChampReport.Fabriquer<ChampReport>(this)$", TypeDeCopie = EnumCasDeCopie.ListeDObjet)]
        public List<ChampReport> ChampInvites
        {
            get { return _champInvites; }
            private set { _champInvites = value; }
        }

        /// <summary>
        /// Gets the i champ mise en forme.
        /// </summary>
        IReadOnlyList<IChampMiseEnForme> IReportMiseEnForme.GetChampInvites()
        {
            return ChampInvites.GetListActifs();
        }

        /// <summary>
        /// Gets o sets the champ indicateurs.
        /// </summary>
        [ProprieteAutomatized(ConditionCopy = "copyArgs.IsAvecChamp", Cle = "FieldIndicators", CleGray = "ChampIndicateurList", ValeurParDefaut = "$_ => FabriqueChampReport.Fabriquer<ChampReport>(this)$", TypeDeCopie = EnumCasDeCopie.ListeDObjet)]
        public List<ChampReport> ChampIndicateurs
        {
            get { return _champIndicateurs; }
            private set { _champIndicateurs = value; }
        }


        /// <summary>
        /// Gets i sous total indicatgeur mise en forme
        /// </summary>
        IReadOnlyList<IChampIndicateurSousTotal> IReportTotal.GetChampIndicateurs()
        {
            return ChampIndicateurs;
        }

        /// <summary>
        /// Gets the i champ mise en forme.
        /// </summary>
        IReadOnlyList<IChampMiseEnForme> IReportMiseEnForme.GetChampIndicateurs()
        {
            return ChampIndicateurs.GetListActifs();
        }

        /// <summary>
        /// Gets o sets the champ maitre.
        /// </summary>
        [ProprieteAutomatized(ConditionEnregistrer = "args == EnumEnregistrerArgs.ExecutionTCPIP", ConditionCopy = "copyArgs.IsAvecChamp", Cle = "FieldMaster", ValeurParDefaut = "$_ => FabriqueChampReport.Fabriquer<ChampReport>(this)$", TypeDeCopie = EnumCasDeCopie.ListeDObjet)]
        public List<ChampReport> ChampMaitre
        {
            get { return _champMaitre; }
            private set { _champMaitre = value; }
        }

        /// <summary>
        /// Gets o sets the sous report list.
        /// </summary>
        [ProprieteAutomatized(IsPersistant = false, Cle = "", TypeDeCopie = EnumCasDeCopie.ListeDObjet, OrdrePersistance = 3)]
        public List<ReportExecutableBase> SousReportList
        {
            get { return _sousReportList; }
            private set { _sousReportList = value; }
        }

        /// <summary>
        /// Gets the sous report list.
        /// </summary>
        public IReadOnlyList<IReportMiseEnForme> GetSousReportList
        {
            get { return SousReportList; }
        }

        /// <summary>
        /// Modifie le filtre where
        /// </summary>
        /// <param name="where"> filtre where</param>
        public void SetFiltreWhere(FiltreGroupe where)
        {
            FiltreWhere = where;
        }

        /// <summary>
        /// Modifie le filtre having
        /// </summary>
        /// <param name="having">filtre having</param>
        public void SetFiltreHaving(FiltreGroupe having)
        {
            FiltreHaving = having;
        }

        /// <summary>
        /// Gets o sets the filtre where.
        /// </summary>
        [ProprieteAutomatized(IsPersistant = false, Cle = "", ValeurParDefaut = "$new FiltreGroupe(ConstantePersistance.CLE_RACINE, null)$", TypeDeCopie = EnumCasDeCopie.TypeDObjet)]
        public FiltreGroupe FiltreWhere
        {
            get { return _filtreWhere; }
            private set { _filtreWhere = value; }
        }

        /// <summary>
        /// Gets o sets the filtre having.
        /// </summary>
        [ProprieteAutomatized(IsPersistant = false, Cle = "", ValeurParDefaut = "$new FiltreGroupe(ConstantePersistance.CLE_RACINE, null)$", TypeDeCopie = EnumCasDeCopie.TypeDObjet)]
        public FiltreGroupe FiltreHaving
        {
            get { return _filtreHaving; }
            private set { _filtreHaving = value; }
        }

        /// <summary>
        /// Gets the i filtre'groupe'execution.
        /// </summary>
        public IFiltreGroupeExecution GetFiltreWhere
        {
            get { return FiltreWhere; }
        }

        /// <summary>
        /// Gets the i filtre'groupe'execution.
        /// </summary>
        public IFiltreGroupeExecution GetFiltreHaving
        {
            get { return FiltreHaving; }
        }

        /// <summary>
        /// Gets o sets the propriete listing.
        /// </summary>
        [ProprieteAutomatized(Cle = "", ValeurParDefaut = "$new ProprieteListing()$", ConditionCharger = "TypeReport.IsIn(EnumTypeReport.Listing, EnumTypeReport.ListingTcd)", ConditionEnregistrer = "TypeReport.IsIn(EnumTypeReport.Listing, EnumTypeReport.ListingTcd)", TypeDeCopie = EnumCasDeCopie.TypeDObjet)]
        public ProprieteListing ProprieteListing
        {
            get { return _proprieteListing; }
            private set { _proprieteListing = value; }
        }

        /// <summary>
        /// Gets a value indicating whether is afficher libelle listing.
        /// </summary>
        public bool IsAfficheLibelleListing
        {
            get { return ProprieteListing.IsAfficheLibelleListing; }
        }

        /// <summary>
        /// Gets a value indicating whether is distinct.
        /// </summary>
        public bool IsDistinct
        {
            get { return TypeReport.IsListing() && ProprieteListing.IsDistinct; }
        }

        /// <summary>
        /// Gets o sets the propriete graphique.
        /// </summary>
        [ProprieteAutomatized(Cle = "", ValeurParDefaut = "$new ProprieteGraphique()$", ConditionCharger = "TypeReport.IsIn(EnumTypeReport.TableauCroise, EnumTypeReport.TableauCroiseTcd, EnumTypeReport.Waterfall)", ConditionEnregistrer = "TypeReport.IsIn(EnumTypeReport.TableauCroise, EnumTypeReport.TableauCroiseTcd, EnumTypeReport.Waterfall)", TypeDeCopie = EnumCasDeCopie.TypeDObjet)]
        public ProprieteGraphique ProprieteGraphique
        {
            get { return _proprieteGraphique; }
            private set { _proprieteGraphique = value; }
        }

        /// <summary>
        /// Gets a value indicating whether is execute avec graphe.
        /// </summary>
        public bool IsExecuterAvecGraphe
        {
            get { return ProprieteGraphique.IsExecuterAvecGraphe; }
        }

        /// <summary>
        /// Gets a value indicating whether is abscisse colonne graphe.
        /// </summary>
        public bool IsAbscisseColonneGraphe
        {
            get { return ProprieteGraphique.IsAbscisseColonneGraphe; }
        }

        /// <summary>
        /// Are there totals on the new listing.
        /// </summary>
        /// <param name="identifiant">identifiant</param>
        /// <returns></returns>
        public bool ContientTotalListing(Guid identifiant)
        {
            return GetTotauxListing().Any(tot => tot.Identifiant == identifiant);
        }

        /// <summary>
        /// Gets the lib total ligne.
        /// </summary>
        /// <param name="index">valeur index.</param>
        /// <returns>libelle.</returns>
        public string GetLibelleTotalLigne(int index)
        {
            return ProprieteTableauCroise.ProprieteTotalEnLigne.Totaux[index].Libelle;
        }

        /// <summary>
        /// Gets the lib total colonne.
        /// </summary>
        /// <param name="index">valeur index.</param>
        /// <returns>libelle.</returns>
        public string GetLibelleTotalColonne(int index)
        {
            return ProprieteTableauCroise.ProprieteTotalEnColonne.Totaux[index].Libelle;
        }

        /// <summary>
        /// Gets o sets the propriete jauge.
        /// </summary>
        [ProprieteAutomatized(Cle = "", ValeurParDefaut = "$new ProprieteJauge()$", ConditionCharger = "EnumTypeReport.Cellule == TypeReport", ConditionEnregistrer = "EnumTypeReport.Cellule == TypeReport", TypeDeCopie = EnumCasDeCopie.TypeDObjet)]
        public ProprieteJauge ProprieteJauge
        {
            get { return _proprieteJauge; }
            private set { _proprieteJauge = value; }
        }


        /// <summary>
        /// Gets o sets the propriete pivot.
        /// </summary>
        [ProprieteAutomatized(Cle = "", ValeurParDefaut = "$new ProprieteTableauCroise()$", ConditionCharger = "TypeReport.IsIn(EnumTypeReport.TableauCroise, EnumTypeReport.TableauCroiseTcd)", ConditionEnregistrer = "TypeReport.IsIn(EnumTypeReport.TableauCroise, EnumTypeReport.TableauCroiseTcd)", TypeDeCopie = EnumCasDeCopie.TypeDObjet)]
        public ProprieteTableauCroise ProprieteTableauCroise
        {
            get { return _proprieteTableauCroise; }
            private set { _proprieteTableauCroise = value; }
        }

        /// <summary>
        /// Gets a value indicating whether is afficher libelle ligne.
        /// </summary>
        public bool IsAfficheLibelleLigne
        {
            get { return ProprieteTableauCroise.IsAfficheLibelleLigne; }
        }

        /// <summary>
        /// Gets a value indicating whether is afficher libelle colonne.
        /// </summary>
        public bool IsAfficheLibelleColonne
        {
            get { return ProprieteTableauCroise.IsAfficheLibelleColonne; }
        }

        /// <summary>
        /// Gets a value indicating whether is afficher libelle indicateur.
        /// </summary>
        public bool IsAfficheLibelleIndicateur
        {
            get { return ProprieteTableauCroise.IsAfficheLibelleIndicateur; }
        }

        /// <summary>
        /// Gets a value indicating whether is position indicateur amont.
        /// </summary>
        public bool IsPositionIndicateurAmont
        {
            get { return ProprieteTableauCroise.IsPositionIndicateurAmont; }
        }

        /// <summary>
        /// Gets the sparkline ligne.
        /// </summary>
        public EnumPositionElement SparklineLigne
        {
            get { return ProprieteTableauCroise.SparklineLigne; }
        }

        /// <summary>
        /// Gets the sparkline colonne.
        /// </summary>
        public EnumPositionElement SparklineColonne
        {
            get { return ProprieteTableauCroise.SparklineColonne; }
        }

        /// <summary>
        /// Gets a value indicating whether is fusion.
        /// </summary>
        public bool IsFusion
        {
            get { return ProprieteTableauCroise.IsFusion; }
        }

        /// <summary>
        /// Gets o sets the propriete liste.
        /// </summary>
        [ProprieteAutomatized(Cle = "", ValeurParDefaut = "$new ProprieteListe()$", ConditionCharger = "TypeReport.IsIn(EnumTypeReport.ListeDeroulante, EnumTypeReport.Invite, EnumTypeReport.Liste, EnumTypeReport.SaisieLibre)", ConditionEnregistrer = "TypeReport.IsIn(EnumTypeReport.ListeDeroulante, EnumTypeReport.Invite, EnumTypeReport.Liste, EnumTypeReport.SaisieLibre)", TypeDeCopie = EnumCasDeCopie.TypeDObjet)]
        public ProprieteListe ProprieteListe
        {
            get { return _proprieteListe; }
            private set { _proprieteListe = value; }
        }

        /// <summary>
        /// Gets the i propriete liste mise en forme.
        /// </summary>
        public IReadOnlyProprieteListeMiseEnForme GetProprieteListe
        {
            get { return ProprieteListe; }
        }

        /// <summary>
        /// Gets a value indicating whether is report detail.
        /// </summary>
        public bool IsReportDetail
        {
            get { return ProprieteGenerale.IsDetail; }
        }

        /// <summary>
        /// Gets o sets a value indicating whether is multi report.
        /// </summary>
        [ProprieteAutomatized(
            Cle = "IsMultiReports",
            CleGray = "IsMultiReport",
            ValeurParDefaut = false,
            OrdrePersistance = 2)]
        public bool IsMultiReport
        {
            get { return _isMultiReport; }
            set { _isMultiReport = value; }
        }

        /// <summary>
        /// Gets o sets the propriete multi report.
        /// </summary>
        [ProprieteAutomatized(Cle = "", ValeurParDefaut = "$new ProprieteMultiReport(this)$", ConditionCharger = "false", ConditionEnregistrer = "IsMultiReport", TypeDeCopie = EnumCasDeCopie.TypeDObjet)]
        public ProprieteMultiReport ProprieteMultiReport
        {
            get { return _proprieteMultiReport; }
            set { _proprieteMultiReport = value; }
        }

        /// <summary>
        /// Retour enum dispositiion entete tableau
        /// </summary>
        /// <param name="valeur">valeur string</param>
        /// <returns>valeur persistée</returns>
        internal static EnumDispositionEnteteTableau ConvertEnumDispositionEnteteTableauGrey(string valeur)
        {
            EnumDispositionEnteteTableau @enum;
            if (Enum.TryParse(valeur, out @enum))
            {
                return @enum;
            }
            // This is the fallback for the gray format. It drops the first three characters and
            // parses the rest. A value shorter than three characters makes Substring throw. If
            // both parses fail, the enum's default value is returned.
            Enum.TryParse(valeur.Substring(3), out @enum);
            return @enum;
        }

        /// <summary>
        /// Gets o sets the disposition entete.
        /// </summary>
        [ProprieteAutomatized(Cle = "DispositionHeader", CleGray = "DispositionFiltreRupture", NomFonctionConvertionGrayPink = "ConvertEnumDispositionEnteteTableauGrey", ValeurParDefaut = EnumDispositionEnteteTableau.Aucun, OrdrePersistance = 1)]
        public EnumDispositionEnteteTableau DispositionEntete
        {
            get { return _dispositionEntete; }
            set { _dispositionEntete = value; }
        }

        /// <summary>
        /// Gets o sets a value indicating whether is sous report.
        /// </summary>
        [ProprieteAutomatized(Cle = "IsSubReport", CleGray = "IsSousReport", ValeurParDefaut = false, OrdrePersistance = 1)]
        public bool IsSousReport
        {
            get { return _isSousReport; }
            set { _isSousReport = value; }
        }

        /// <summary>
        /// Gets a value indicating whether is format zebre.
        /// </summary>
        public virtual bool IsFormatZebre
        {
            get { return false; }
        }

        /// <summary>
        /// Gets o sets the dossier publied.
        /// </summary>
        [ProprieteAutomatized(IsPersistant = false)]
        public IDossierPublied DossierPublied
        {
            get { return _dossierPublied; }
            set { _dossierPublied = value; }
        }

        /// <summary>
        /// Gets o sets the modele.
        /// </summary>
        [ProprieteAutomatized(IsPersistant = false)]
        public IModeleSource Modele
        {
            get { return _modele; }
            set { _modele = value; }
        }

        /// <summary>
        /// Gets o sets the source.
        /// </summary>
        [ProprieteAutomatized(IsPersistant = false, IsInitialiser = false)]
        public SourceReportBase Source
        {
            get { return _source; }
            private set { _source = value; }
        }

        /// <summary>
        /// Retour source report
        /// utilisé pour AffecterSource
        /// </summary>
        /// <param name="source">source base</param>
        /// <returns></returns>
        internal static SourceReportBase CreerSourceReport(SourceBase source)
        {
            // The source types are tested in this order. An unrecognised source type throws.
#if SOURCE_LOCALE_AUTRE_STRUCTURE
            var sl = source as SourceLocale;
            if (sl != null)
            {
                return new SourceReportLocale(sl);
            }
#endif

            var spb = source as SourceProjetBuilder;
            if (spb != null)
            {
                return new SourceReportProjetBuilder(spb);
            }

            var spc = source as SourceProjetClient;
            if (spc != null)
            {
                return new SourceReportProjetClient(spc);
            }

            var sps = source as SourceProjetServeur;
            if (sps != null)
            {
                return new SourceReportProjetServeur(sps);
            }
            throw new InterneException("Source non gérée");
        }


        /// <summary>
        /// Affecte la source
        /// </summary>
        /// <param name="source">Source a affecter</param>
        public void AffecterSource(SourceBase source)
        {
            Source = CreerSourceReport(source);
        }

        /// <summary>
        /// Affecte la source report
        /// </summary>
        /// <param name="source">source report</param>
        public void AffecterSource(SourceReportBase source)
        {
            Source = source;
        }

        /// <summary>
        /// Retour toutes les sources
        /// </summary>
        /// <returns>Toutes les sources</returns>
        public IEnumerable<SourceReportBase> GetSources()
        {
            // The first source can be null. Multi-report sub-reports are walked recursively, so
            // nested multi-reports contribute all of their sources.
            yield return Source;
            if (IsMultiReport)
            {
                foreach (ReportExecutableBase report in SousReportList)
                {
                    foreach (var s in report.GetSources())
                    {
                        yield return s;
                    }
                }
            }
        }

        /// <summary>
        /// Gets o sets the gestionnaire.
        /// </summary>
        [ProprieteAutomatized(IsPersistant = false, IsInitialiser = false)]
        public GestionnaireFichierSource Gestionnaire
        {
            get { return _gestionnaire; }
            private set { _gestionnaire = value; }
        }

        /// <summary>
        /// Génère le gestionnaire de fichier si pas déjà fait
        /// Récupère les modifications faites via les fichiers pour les appliquer dans le Modele et la structure.
        /// </summary>
        public IRetourAvecErreur GenererGestionnaireFichier()
        {
            // The file manager is built only once. A manager that already exists is returned as
            // success without refreshing it.
            if (Gestionnaire != null)
            {
                return RetourAvecErreur.OperationReussie;
            }

            Gestionnaire = Source?.GetGestionnaireFichier();

            // For a MySystem file model, the manager created from the project and the file model
            // replaces the one from the source. If that creation fails, the source's manager stays
            // assigned and the error is returned.
            if (Modele?.IsModeleMySystem == true)
            {
                var modeleFichier = Modele as ModeleFichier;
                if (modeleFichier != null)
                {
                    var retour = GestionnaireFichierSource.Creer(GetProjet(), modeleFichier);

                    if (!retour.IsOperationReussie)
                    {
                        return retour;
                    }

                    Gestionnaire = retour.Retour;
                }
            }

            return RetourAvecErreur.OperationReussie;
        }

        /// <summary>
        /// Gets o sets the nom.
        /// </summary>
        [ProprieteAutomatized(CleGray = "Nom", Cle = "Name",
            OrdrePersistance = 1, IsChargerSiPropExiste = true)]
        public string Nom
        {
            get { return _nom; }
            set { _nom = value; }
        }

        /// <summary>
        /// Gets o sets a value indicating whether is consolidation.
        /// </summary>
        [ProprieteAutomatized(Cle = "IsConsolidation", ValeurParDefaut = false,
            OrdrePersistance = 1)]
        public bool IsConsolidation
        {
            get { return _isConsolidation; }
            set { _isConsolidation = value; }
        }

        /// <summary>
        /// Retourne la liste des champs du report
        /// </summary>
        /// <param name="isIntegrerChampTableur">Integrer montant amont/aval colonne</param>
        /// <param name="isIntegrerRupture">Integrer rupture</param>
        /// <param name="isOnlyIsActif">Liste qui ne contient que les actifs</param>
        /// <returns>Champs du report</returns>
        public List<ChampReport> GetChampsReport(bool isIntegrerChampTableur, bool isIntegrerRupture,
            bool isOnlyIsActif)
        {
            var lstChamp = GetChamps();
            if (!isIntegrerRupture)
            {
                // Filtering uses list membership in ChampRuptures, so a break field is excluded
                // even if it also sits in another role list.
                lstChamp = lstChamp.Where(champ => ChampRuptures.Contains(champ) == false);
            }
            if (isOnlyIsActif)
            {
                lstChamp = lstChamp.GetActifs();
            }
            var retour = new List<ChampReport>();
            if (!isIntegrerChampTableur)
            {
                // When spreadsheet fields are excluded, a field is kept only if its formula
                // generates successfully and does not compute a measure. A field whose formula
                // fails is dropped silently.
                bool isTraductionSQLPossible = Modele?.IsTraductionSQLPossible(EnumTypeExecution.Report) ?? false;
                var projet = GetProjet();
                foreach (ChampReport champ in lstChamp)
                {
                    var retourFormule =
                        ExecutionHelper.GenererFormule(champ, IsAutoriseChampTableur, true, false, projet,
                            isTraductionSQLPossible, EnumTypeExecution.Report);
                    if (retourFormule.IsOperationReussie && retourFormule.Retour.Calcul != EnumCalcul.Tableur)
                    {
                        retour.Add(champ);
                    }
                }
            }
            else
            {
                retour = lstChamp.ToList();
            }
            return retour;
        }

        /// <summary>
        /// Gets a value indicating whether is autorise champ tableur.
        /// </summary>
        protected virtual bool IsAutoriseChampTableur
        {
            get { return true; }
        }

        /// <summary>
        /// Retourne la liste des champs du report
        /// </summary>
        /// <param name="isIntegrerChampTableur">Integrer montant amont/aval colonne</param>
        /// <param name="isIntegrerRupture">Integrer rupture</param>
        /// <returns>Champs du report</returns>
        public IEnumerable<IChampMiseEnForme> GetChampsReportMiseEnForme(bool isIntegrerChampTableur,
            bool isIntegrerRupture)
        {
            return GetChampsReport(isIntegrerChampTableur, isIntegrerRupture, true);
        }

        /// <summary>
        /// Gets the champ ruptures.
        /// </summary>
        IReadOnlyList<IReadOnlyChampRupture> IReadOnlyReportRupture.ChampRuptures
        {
            get { return ChampRuptures; }
        }

        /// <summary>
        /// Affecte les masques des champs lignes, colonnes et ruptures
        /// </summary>
        /// <param name="groupeDico">Groupe dico chargé</param>
        private void AffecterMasques(GroupePersistantDico groupeDico)
        {
            AffecterMasques(groupeDico, ConstantePersistance.CLE_COLUMN_ROWS, ChampLignes);
            AffecterMasques(groupeDico, ConstantePersistance.CLE_COLUMN_COLONNE, ChampColonnes);
            AffecterMasques(groupeDico, ConstantePersistance.CLE_COLUMN_BREAKINGS, ChampRuptures);
        }

        /// <summary>
        /// Affecte les masques d'une liste de champs
        /// </summary>
        /// <param name="groupeDico">Groupe dico chargé</param>
        /// <param name="nomFonction">Fonction utilisé par le champ</param>
        /// <param name="champs">Liste de champs</param>
        private static void AffecterMasques(GroupePersistantDico groupeDico, string nomFonction, IEnumerable<ChampReport> champs)
        {
            GroupePersistantDico groupeDicoFonction = groupeDico.GetDonnee<GroupePersistantDico>(nomFonction);
            foreach (ChampReport champ in champs)
            {
                // Exploded fields keep their mask. Date and time fields with a source get a clone
                // of the source mask, so later edits do not affect the source. Other fields use
                // the persisted mask for their role, or the default mask when none was saved.
#if AUTRE_VERSION_REPORT
                if (!champ.EstEclate())
#endif
                {
                    if (MyKernel.BI.BI.MyEnum.EnumChampHelper.IsDateOuHeure(champ.Type) && champ.ChampSource != null)
                    {
                        champ.Masque = Cloneur.Cloner(champ.ChampSource.Masque);
                    }
                    else if (groupeDicoFonction != null)
                    {
                        champ.AffecterMasque(groupeDicoFonction);
                    }
                    else
                    {
                        champ.Masque = FabriqueMasqueAffichage.CreerMasque(EnumMasqueAffichage.MasqueStandard);
                    }
                }
            }
        }

        /// <summary>
        /// Remplace les champs tableur par les champs report auto generes
        /// </summary>
        /// <param name="champ">Le champ contenant la formule</param>
        /// <param name="stringFormule">La formule</param>
        private void RemplacerChampsTableur(ChampReport champ, FormuleBase stringFormule)
        {
            // Each spreadsheet field in the formula is matched, by IdentifiantAvecOwner of its
            // source, to a report field in the same role list. A missing one is created hidden in
            // that list with the formula field's aggregation. Its identifier then replaces the old
            // one in the formula text.
            var lstChampTableur = stringFormule.EnumererFormulesChamp().Select(x => x.Champ);
            var lstChampAjouter = GetListeChamps(champ.Fonction);
            var formuleCopie = champ.TexteFormule.TexteOrigine;
            foreach (Champ formuleChamp in lstChampTableur)
            {
                ChampReport dansReport =
                    lstChampAjouter.FirstOrDefault(c => c.ChampSource?.IdentifiantAvecOwner == formuleChamp.IdentifiantAvecOwner);
                if (dansReport == null)
                {
                    // On le crée
                    dansReport = CreerChampReport(formuleChamp, champ.Fonction);
                    dansReport.Agregation = champ.Agregation;
                    dansReport.IsVisible = false;
                    lstChampAjouter.Add(dansReport);
                }
                formuleCopie = formuleCopie.Remplacer(formuleChamp.Identifiant, dansReport.Identifiant, StringComparison.OrdinalIgnoreCase);
            }
            champ.TexteFormule.SetTexte(formuleCopie, champ.TexteFormule.Langue, this);
        }

        /// <summary>
        /// Retourne la liste des champs du report
        /// </summary>
        /// <param name="isIntegrerChampTableur">Integrer montant amont/aval colonne</param>
        /// <param name="isIntegrerRupture">Integrer rupture</param>
        /// <param name="isOnlyIsActif">Liste qui ne contient que les actifs</param>
        /// <returns>Champs du report</returns>
        IReadOnlyList<IChampSousTotal> IReportTotal.GetChampsReport(bool isIntegrerChampTableur,
            bool isIntegrerRupture, bool isOnlyIsActif)
        {
            var retour = GetChampsReport(isIntegrerChampTableur, isIntegrerRupture, isOnlyIsActif);
            return retour.ToList();
        }

        /// <summary>
        /// Retourne tous les champs du report
        /// </summary>
        /// <returns>Liste de tous les champs du report</returns>
        public IEnumerable<ChampReport> GetChamps()
        {
            // The field roles returned depend on the report type. Termometre and FiltreReport
            // contribute no role fields. Break fields are appended for every type.
            switch (TypeReport)
            {
                case EnumTypeReport.TableauCroise:
                case EnumTypeReport.Waterfall:
                    foreach (ChampReport champ in ChampLignes)
                    {
                        yield return champ;
                    }

                    foreach (ChampReport champ in ChampColonnes)
                    {
                        yield return champ;
                    }

                    foreach (ChampReport champ in ChampIndicateurs)
                    {
                        yield return champ;
                    }
                    break;
                case EnumTypeReport.Listing:
                    foreach (var champ in ChampListings)
                    {
                        yield return champ;
                    }
                    break;
                case EnumTypeReport.Cellule:
                    foreach (ChampReport champ in ChampCellules)
                    {
                        yield return champ;
                    }

                    foreach (ChampReport champ in ChampSeuilBas)
                    {
                        yield return champ;
                    }

                    foreach (ChampReport champ in ChampSeuilHaut)
                    {
                        yield return champ;
                    }
                    break;
                case EnumTypeReport.ListeDeroulante:
                case EnumTypeReport.SaisieLibre:
                    foreach (ChampReport champ in ChampListeDeroulantes)
                    {
                        yield return champ;
                    }
                    break;
                case EnumTypeReport.Invite:
                    foreach (ChampReport champ in ChampInvites)
                    {
                        yield return champ;
                    }
                    break;
                case EnumTypeReport.Liste:
                case EnumTypeReport.Carte:
                    foreach (ChampReport champ in ChampLignes)
                    {
                        yield return champ;
                    }

                    foreach (ChampReport champ in ChampIndicateurs)
                    {
                        yield return champ;
                    }
                    break;
                case EnumTypeReport.TableauCroiseTcd:
                    foreach (ChampReport champ in ChampLignes)
                    {
                        yield return champ;
                    }

                    foreach (ChampReport champ in ChampColonnes)
                    {
                        yield return champ;
                    }

                    foreach (ChampReport champ in ChampIndicateurs)
                    {
                        yield return champ;
                    }

                    foreach (ChampReport champ in ChampSegments)
                    {
                        yield return champ;
                    }
                    break;
                case EnumTypeReport.ListingTcd:
                    foreach (ChampReport champ in ChampListings)
                    {
                        yield return champ;
                    }

                    foreach (ChampReport champ in ChampSegments)
                    {
                        yield return champ;
                    }
                    break;
            }

            // On prend les ruptures etages 1-4
            foreach (ChampReport champ in ChampRuptures)
            {
                yield return champ;
            }
        }

        /// <summary>
        /// Retourne la liste des champs du modele utilisés par le report
        /// </summary>
        /// <param name="gestionUtilisateurs">La gestion des utilisateurs</param>
        /// <param name="utilisateur">L'utilisateur</param>
        /// <returns>Liste des champs du modele</returns>
        public List<Champ> GetChampsModeleUtilised(GestionUtilisateurs gestionUtilisateurs, Utilisateur utilisateur)
        {
            List<Champ> retour = new List<Champ>();

            // A top-level multi-report uses no model fields of its own and returns an empty list.
            // Its sub-reports answer for their own models.
            if (IsMultiReport && IsSousReport == false)
            {
                return retour;
            }

            var lstChampRep = GetChampUtilised(gestionUtilisateurs, utilisateur);

            foreach (Champ champ in lstChampRep)
            {
                champ.RemplirChampSourceUtilise(retour, true);
            }
            return retour;
        }

        /// <summary>
        /// Retourne la liste des champs utilisés par le report
        /// </summary>
        /// <param name="gestionUtilisateurs">La gestion des utilisateurs</param>
        /// <param name="utilisateur">L'utilisateur</param>
        /// <returns>Liste des champs du report</returns>
        public List<Champ> GetChampUtilised(GestionUtilisateurs gestionUtilisateurs, Utilisateur utilisateur)
        {
            // The used fields include active fields with breaks, plus every non-null field
            // referenced by the flattened WHERE filters and by the HAVING filters.
            var retour = GetChampsReport(true, true, true).Cast<Champ>().ToList();
            var filtreAExecuter = GetFiltreWherePourExecutionAPlat(true, gestionUtilisateurs, utilisateur);
            RemplirFiltreHavingPourExecution(filtreAExecuter, true);
            var lstChampFiltre =
                filtreAExecuter.Enumerer().OfType<Filtre>().Select(filtre => filtre.Champ).Where(champ => champ != null);
            retour.AddRange(lstChampFiltre);
            return retour;
        }

        /// <summary>
        /// Teste s'il y a un titre a afficher sur le report.
        /// </summary>
        /// <returns>true s'il y a affichage de titre.</returns>
        public bool HasTitre()
        {
            return HasTitre(TypeReport, ProprieteGenerale.TitreReport.TexteOrigine) && !IsGraphiqueAutonome();
        }

        /// <summary>
        /// Est on Autorise a calculer en SQL
        /// </summary>
        /// <param name="execution">Methode d'execution</param>
        /// <returns>Retourne si oui on non on est autorisé a calculer en SQL</returns>
        public bool IsAutoriserCalculSQL(EnumTypeExecution execution)
        {
            return Modele != null && Modele.IsModeleMySystem && Modele.IsAutoriserCalculSQL(execution);
        }

        /// <summary>
        /// Retourne si le report est sur un modele fichier sans chargement
        /// </summary>
        /// <returns>Retourne si le report est sur un modele fichier sans chargement</returns>
        public bool GetIsModeleFichierSansChargement()
        {
            return Modele.IsModeleFichierSansChargement;
        }

        /// <summary>
        /// Remplit le groupe parent avec les filtres where pour l'execution
        /// </summary>
        /// <param name="parent">Groupe de filtres a remplir</param>
        /// <param name="isPrendreEnCompteFiltreReport">Filtres du report en compte</param>
        /// <param name="gestionUtilisateurs">La gestion des utilisateurs</param>
        /// <param name="utilisateur">L'utilisateur</param>
        public virtual void RemplirFiltreWherePourExecution(FiltreGroupe parent, bool isPrendreEnCompteFiltreReport, GestionUtilisateurs gestionUtilisateurs, Utilisateur utilisateur)
        {
            Modele.RemplirFiltreWherePourSelect(parent, gestionUtilisateurs, utilisateur);

            // The report's WHERE group is added as a single child, and only when it has an active
            // filter. The model's filters are added first.
            if (isPrendreEnCompteFiltreReport && FiltreWhere.HasFiltreActif())
            {
                parent.Liste.Add(FiltreWhere);
            }
        }

        public FiltreGroupe GetFiltreWherePourExecutionAPlat(bool isPrendreEnCompteFiltreReport,
            GestionUtilisateurs gestionUtilisateurs, Utilisateur utilisateur)
        {
            // The flattened result gets a new GUID identifier, so each call returns an independent
            // group. Only active report filters are copied, without their grouping.
            FiltreGroupe filtreAExecuter = new FiltreGroupe(Guid.NewGuid().ToString(), null);
            filtreAExecuter.Liste.AddRange(Modele.GetFiltreWherePourSelectAPlat(gestionUtilisateurs, utilisateur));
            if (isPrendreEnCompteFiltreReport)
            {
                filtreAExecuter.Liste.AddRange(FiltreWhere.Enumerer().OfType<Filtre>().Where(x => x.IsActif));
            }
            return filtreAExecuter;
        }

        /// <summary>
        /// Remplit le groupe parent avec les filtres having pour l'execution
        /// </summary>
        /// <param name="parent">Groupe de filtres a remplir</param>
        /// <param name="isPrendreEnCompteFiltreReport">Filtres du report en compte</param>
        public virtual void RemplirFiltreHavingPourExecution(FiltreGroupe parent, bool isPrendreEnCompteFiltreReport)
        {
            Modele.RemplirFiltreHavingPourSelect(parent);

            if (isPrendreEnCompteFiltreReport && FiltreHaving.HasFiltreActif())
            {
                parent.Liste.Add(FiltreHaving);
            }
        }

        /// <summary>
        /// Gets the report et sous reports.
        /// </summary>
        /// <returns>report et sous reports.</returns>
        public virtual IEnumerable<ReportExecutableBase> GetReportEtSousReports()
        {
            // This report always comes first. Only direct sub-reports follow, with no recursion
            // into nested multi-reports.
            yield return this;
            if (IsMultiReport)
            {
                foreach (var sousReport in SousReportList)
                {
                    yield return sousReport;
                }
            }
        }

        /// <summary>
        /// Gets the filtre where pour zoom.
        /// </summary>
        /// <returns>filtre where pour zoom.</returns>
        public Dictionary<ReportExecutableBase, FiltreGroupe> GetFiltreWherePourZoom()
        {
            Dictionary<ReportExecutableBase, FiltreGroupe> retour = new Dictionary<ReportExecutableBase, FiltreGroupe>();
            var lstReport = GetReportEtSousReports().ToList();
            // The first element of GetReportEtSousReports is always this report, so this
            // re-enumeration yields the same list.
#if AUTRE_VERSION_REPORT
            if (TypeReport.IsIn(EnumTypeReport.ZoneNommee) && lstReport[0] != null)
            {
                lstReport = lstReport[0].GetReportEtSousReports().ToList();
            }
#endif
            foreach (ReportExecutableBase report in lstReport.Distinct())
            {

                // Each report and sub-report gets its own root group for zooming. Its identifier
                // is the model identifier plus four random characters, so two reports on the same
                // model get distinct group names. Distinct() keeps Dictionary.Add from throwing on
                // a report listed twice.
                retour.Add(report, new FiltreGroupe($"OR-{report.Modele.Identifiant}{StringHelper.GenererChaineAleatoire(4)}", null));
            }
            foreach (ReportExecutableBase report in lstReport.Where(x => x.Source != null))
            {
                var filtreGroup = retour[report];

                // When several reports share the same source (same IdentifiantUnique), this
                // report's group receives a nested OR group holding the WHERE filters of all of
                // them. A report alone on its source contributes only its own WHERE filter.
                if (retour.Keys.Count(x => x.Source != null && x.Source.IdentifiantUnique == report.Source.IdentifiantUnique) > 1)
                {
                    var filtreGroupSousReport = new FiltreGroupe($"{report.Modele.Identifiant}{StringHelper.GenererChaineAleatoire(4)}", filtreGroup) { Operateur = EnumOperateurLogique.Or };
                    var sousReportMemeSource = retour.Keys.Where(x => x.Source != null ? string.CompareOrdinal(x.Source.IdentifiantUnique, report.Source.IdentifiantUnique) == 0 : false);
                    foreach (var sousReport in sousReportMemeSource)
                    {
                        filtreGroupSousReport.Liste.Add(sousReport.FiltreWhere);
                    }
                    filtreGroup.Liste.Add(filtreGroupSousReport);
                }
                else
                {
                    filtreGroup.Liste.Add(report.FiltreWhere);
                }
            }

            return retour;
        }

        /// <summary>
        /// Gets the filtre having pour zoom.
        /// </summary>
        /// <returns>Dictionnaire qui fait une correspondance entre le report et son filtre</returns>
        public Dictionary<ReportExecutableBase, FiltreGroupe> GetFiltreHavingPourZoom()
        {
            Dictionary<ReportExecutableBase, FiltreGroupe> filtres = new Dictionary<ReportExecutableBase, FiltreGroupe>();
            var lstReport = GetReportEtSousReports().ToList();

            foreach (ReportExecutableBase report in lstReport.Distinct())
            {
                filtres.Add(report,
                    new FiltreGroupe($"OR-{report.Modele.Identifiant}{StringHelper.GenererChaineAleatoire(4)}", null));
            }

            // The report's own HAVING filters are excluded (false is passed). Only the model's
            // HAVING filters fill each zoom group.
            foreach (ReportExecutableBase report in lstReport)
            {
                var filtreGroup = filtres[report];
                report.RemplirFiltreHavingPourExecution(filtreGroup, false);
            }
            return filtres;
        }

        /// <summary>
        /// Methode qui permet de créér un ChampReport avec un champs
        /// </summary>
        /// <param name="champ">Champs.</param>
        /// <param name="fonction">Fonction du nouveau champ.</param>
        /// <returns>nouveau chapm report</returns>
        public ChampReport CreerChampReport(Champ champ, EnumFonction fonction)
        {
            ChampReport nouveauChampReport;
            // Fields from a model, a multi-report model or another report are built by the factory
            // from the field itself. Other fields are rebuilt property by property, with
            // calculated fields getting their formula inlined.
            if (champ.Owner is Modele || champ.Owner is ModeleMultiReport || champ.Owner is ReportExecutableBase)
            {
                nouveauChampReport = FabriqueChampReport.Fabriquer<ChampReport>(champ, this);
            }
            else
            {
                nouveauChampReport = FabriqueChampReport.Fabriquer<ChampReport>(this);
                nouveauChampReport.Nom = champ.Nom;
                nouveauChampReport.Type = champ.Type;
                nouveauChampReport.Qualification = champ.Qualification;
                if (!string.IsNullOrEmpty(champ.NomAvantTraduction))
                {
                    nouveauChampReport.NomAvantTraduction = champ.NomAvantTraduction;
                    nouveauChampReport.SetTraduction(IdentifiantLangueProjetEnCours, nouveauChampReport.Nom);
                }

                ChampCalculed champCalcule = champ as ChampCalculed;
                if (champCalcule != null)
                {
                    nouveauChampReport.Agregation = champCalcule.Agregation;
                    nouveauChampReport.Masque = champCalcule.Masque;
                    nouveauChampReport.IsLibelleDynamique = champCalcule.IsLibelleDynamique;
                    nouveauChampReport.LibelleCalculed.Copy(champCalcule.LibelleCalculed, CopyArgs.Defaut);

                    if (TypeReport.IsIn(EnumTypeReport.TableauCroise, EnumTypeReport.TableauCroiseTcd, EnumTypeReport.Cellule))
                    {
                        nouveauChampReport.IsAfficherVide = champCalcule.IsAfficherVide;
                        nouveauChampReport.IsAfficherZero = champCalcule.IsAfficherZero;
                    }
                    string formule = GenererFormuleChampcalculed(champ);
                    nouveauChampReport.TexteFormule.SetTexteOrigine(formule, champ.TexteFormule.Langue);
                }
                else
                {
                    nouveauChampReport.TexteFormule.SetTexteOrigine(champ.TexteFormule.TexteOrigine, champ.TexteFormule.Langue);
                }
            }

            nouveauChampReport.Fonction = fonction;
            if (!string.IsNullOrEmpty(champ.NomAvantTraduction))
            {
                nouveauChampReport.NomAvantTraduction = champ.NomAvantTraduction;
                nouveauChampReport.SetTraduction(IdentifiantLangueProjetEnCours, nouveauChampReport.Nom);
            }

            // Blank and Liste reports never inherit the source field's sort.
            if (champ.TriPourBuilder != null &&
                !TypeReport.IsIn(EnumTypeReport.Liste))
            {
                nouveauChampReport.Tri = nouveauChampReport.InstancierEtCopierTri(champ.TriPourBuilder);
            }

            // The aggregation is recomputed here from the role, qualification and type. This
            // replaces any aggregation copied from a calculated field above.
            nouveauChampReport.Agregation = ChampReportHelper.GetAgregation(fonction, nouveauChampReport.Qualification, nouveauChampReport.Type, EnumAgregation.Aucune);
            // The name is made unique against this report's destination fields, so adding the same
            // source field twice yields two distinct names.
            nouveauChampReport.Nom = NomHelper.NouveauNom<ChampReport>(EnumererChampDest<ChampReport>(), nouveauChampReport.Nom, false);
            return nouveauChampReport;
        }

        /// <summary>
        /// Génére la formule du champs calculé en replaçant les sous champs par des chapm report
        /// </summary>
        /// <param name="champ">Champs calclé</param>
        /// <returns>Formule complet avec sousChamps en champ report</returns>
        public string GenererFormuleChampcalculed(Champ champ)
        {
            ModeleFichier modeleFichier = Modele as ModeleFichier;
            ComplementModele complementModele = Source.GetComplementModele(Modele);
            // The formula is interpreted against the source's model complement. Number and date
            // formats come from the file model's regional options when the model is a
            // ModeleFichier.
            var retourInterpreter = MyKernel.BI.Execution.Interpreteur.Interpreter(champ.TexteFormule, true, new ContainerGenerateurIdentifiantChamp(complementModele), null, null, modeleFichier != null ? OptionRegionaleHelper.GetNumberFormatInfo(modeleFichier) : null, modeleFichier != null ? OptionRegionaleHelper.GetDateTimeFormatInfo(modeleFichier) : null);
            var retour = champ.TexteFormule.TexteOrigine;
            foreach (FormuleChamp champFormule in retourInterpreter.Retour.EnumererFormulesChamp())
            {
                var champCalculed = (champFormule.Champ as ChampCalculed);
                if (champCalculed != null)
                {
                    var sousFormule = GenererFormuleChampcalculed(champCalculed);
                    // Each calculated sub-field, written in brackets, is replaced by its own
                    // formula, expanded recursively. The result contains no calculated-field
                    // references.
                    retour = retour.Remplacer(champCalculed.Identifiant.AjouterCrochet(), sousFormule, StringComparison.OrdinalIgnoreCase);
                }
            }

            return retour;
        }

        /// <summary>
        /// Gets the liste champs.
        /// </summary>
        /// <param name="function">valeur function.</param>
        /// <returns>liste champs.</returns>
        public List<ChampReport> GetListeChamps(EnumFonction function)
        {
            switch (function)
            {
                case EnumFonction.Colonne:
                    return ChampColonnes;
                case EnumFonction.Indicateur:
                    return ChampIndicateurs;
                case EnumFonction.Ligne:
                    return ChampLignes;
                case EnumFonction.Listing:
                    return ChampListings;
                case EnumFonction.Rupture:
                    return ChampRuptures;
                case EnumFonction.Cellule:
                    return ChampCellules;
                case EnumFonction.SeuilBas:
                    return ChampSeuilBas;
                case EnumFonction.SeuilHaut:
                    return ChampSeuilHaut;
                case EnumFonction.Liste:
                    return ChampListeDeroulantes;
                case EnumFonction.Invite:
                    return ChampInvites;
                case EnumFonction.Segment:
                    return ChampSegments;
            }
            // Roles without a list here return null, so callers must check before adding.
            return null;
        }

        /// <summary>
        /// Retour si c'est un report multi report
        /// </summary>
        /// <param name="groupe">Persistance</param>
        /// <returns></returns>
        public static bool IsGroupeMultiReport(GroupePersistantDico groupe)
        {
            // A persisted boolean is used directly. Otherwise the mere presence of the property,
            // whatever its value, marks the group as a multi-report.
            ProprietePersistante<bool> isMultiReports = groupe.GetDonnee(ConstantePersistance.CLE_MULTI_REPORTS, ConstantePersistance.CLE_IS_MULTI_REPORTS) as ProprietePersistante<bool>;
            if (isMultiReports != null)
            {
                return isMultiReports.Valeur;
            }

            return groupe.GetPropriete(ConstantePersistance.CLE_MULTI_REPORTS, ConstantePersistance.CLE_IS_MULTI_REPORTS, ConstantePersistance.CLE_NON_VALUE) != ConstantePersistance.CLE_NON_VALUE;
        }

        /// <summary>
        /// Enregistre les filtres
        /// </summary>
        /// <param name="filtres">Container qui contient les filtres</param>
        /// <param name="groupeDico">Groupe dico qui va servir pour enregistrer</param>
        /// <param name="nomGroupe">Le nom du groupe</param>
        /// <param name="args">args de persistance</param>
        private static void EnregistrerFiltres(FiltreGroupe filtres, GroupePersistantDico groupeDico, string nomGroupe,
            EnumEnregistrerArgs args)
        {
            // Enumerer flattens the whole tree. Each filter is saved in a flat list, and the
            // parent links are restored on load through GroupeParent.
            List<FiltreBase> lstFiltre = filtres.Enumerer().ToList();
            GroupePersistantList groupeList = groupeDico.AjouterGroupeList(nomGroupe, lstFiltre.Count);
            foreach (FiltreBase filtre in lstFiltre)
            {
                filtre.Enregistrer(groupeList.AjouterGroupe(nomGroupe), args);
            }
        }

        /// <summary>
        /// Charge les filtres
        /// </summary>
        /// <param name="donneeDico">donneeDico</param>
        /// <param name="nomGroupe">nomGroupe</param>
        /// <param name="groupEnfantParent">groupEnfantParent</param>
        /// <param name="filtre">filtre</param>
        /// <param name="args">args</param>
        /// <param name="isGuiFenetreEncours">isGuiFenetreEncours</param>
        /// <returns>ok</returns>
        private RetourAvecListErreur ChargerFiltres(GroupePersistantDico donneeDico, string nomGroupe, string groupEnfantParent, out FiltreGroupe filtre, EnumEnregistrerArgs args, bool isGuiFenetreEncours)
        {
            RetourAvecListErreur retourAvecListErreur = new RetourAvecListErreur();
            List<FiltreBase> lstFiltreBase = new List<FiltreBase>();
            var erreurListe = donneeDico.GetListAndRemove(lstFiltreBase, isGuiFenetreEncours, args, nomGroupe,
                groupEnfantParent, FabriquerFiltre);
            if (!erreurListe.IsOperationReussie)
            {
                retourAvecListErreur.AddRange(erreurListe);
            }

            filtre = null;
            foreach (FiltreBase filtreBase in lstFiltreBase)
            {
                // The first group whose identifier is root, OR or AND becomes the root of the
                // result. Filters whose GroupeParent is root or OR attach to it. Any other filter
                // attaches to the group whose identifier equals its GroupeParent. The root must
                // come before its children in the persisted list: a child read before it gets a
                // null parent. Filters with a null parent are not added to any group.
                if (filtre == null && filtreBase is FiltreGroupe && filtreBase.Identifiant.IsIn(ConstantePersistance.CLE_RACINE, ConstantePersistance.CLE_OR, ConstantePersistance.CLE_AND))
                {
                    filtre = (FiltreGroupe)filtreBase;
                    continue;
                }
                if (filtreBase.GroupeParent.IsIn(ConstantePersistance.CLE_RACINE, ConstantePersistance.CLE_OR))
                {
                    filtreBase.Parent = filtre;
                }
                else
                {
                    filtreBase.Parent =
                        lstFiltreBase.OfType<FiltreGroupe>().FirstOrDefault(
                            x => string.CompareOrdinal(x.Identifiant, filtreBase.GroupeParent) == 0);
                }
                filtreBase.Parent?.Liste.Add(filtreBase);
            }
            return retourAvecListErreur;
        }

        /// <summary>
        /// Fabrique un filtre a partir du group persistance
        /// </summary>
        /// <param name="donneeDico">donneeDico</param>
        /// <returns>un filtre</returns>
        private FiltreBase FabriquerFiltre(GroupePersistantDico donneeDico)
        {
            string type = string.Empty;
            if (donneeDico.Contains(ConstantePersistance.CLE_FIELD_TYPE))
            {
                type = donneeDico.GetProprieteAndRemove(ConstantePersistance.CLE_FIELD_TYPE);
            }
            else if (donneeDico.Count > 0)
            {
                // Without an explicit type key, the first entry's value is taken as the type. That
                // entry must be a ProprieteString, or the cast throws.
                type = ((ProprieteString)donneeDico[0]).Valeur;
            }

            // OR and AND entries become groups. Every other type becomes a FiltreReport owned by
            // this report. Identifiers are generated here, so persisted identifiers are not
            // reused.
            if (type.IsIn(ConstantePersistance.CLE_OR, ConstantePersistance.CLE_AND))
            {
                var identifiantOperateur = GenerateurIdentifiant.GenererIdentifiant<FiltreBase>(this, false, FiltreGroupe.IdentifiantParDefaut);
                return new FiltreGroupe(identifiantOperateur, null);
            }
            else
            {
                var identifiantFiltre = GenerateurIdentifiant.GenererIdentifiant<FiltreBase>(this, false,
                                Filtre.IdentifiantParDefaut);
                return new FiltreReport(this, identifiantFiltre, null);
            }
        }

        /// <summary>
        /// Regenere l'identifiant des champs du report
        /// </summary>
        private void ModifierIdentifiantsChamps()
        {
            // Break fields are included, and so are inactive ones. Each identifier is regenerated
            // from the field's name.
            foreach (ChampReport champ in GetChampsReport(true, true, false))
            {
                GenerateurIdentifiant.GenererEtModifierId<IChampBase>(this, champ, true, champ.Nom);
            }
        }

        /// <summary>
        /// Retour enumeration de champs
        /// </summary>
        /// <returns>champs</returns>
        internal IEnumerable<Champ> EnumererChampsSourceReport()
        {
            // A multi-report exposes its sub-reports' non-break fields that are not spreadsheet
            // fields. A plain report exposes its model's fields, and a report with no model
            // exposes an empty list.
            if (IsMultiReport)
            {
                return SousReportList.SelectMany(x => x.GetChampsReport(false, false, false));
            }
            if (Modele != null)
            {
                return Modele.EnumererChampDest<Champ>();
            }
            return new List<Champ>();
        }

        /// <summary>
        /// Retourne les champs d'un SousReport a partir du nom
        /// ou null
        /// </summary>
        /// <param name="nom">Nom</param>
        /// <returns>Les champs du SousReport ou null</returns>
        internal IEnumerable<Champ> GetChampsSousReport(string nom)
        {
            var res = NomHelper.GetByNomOrDefault(SousReportList, nom);
            return res?.GetChamps();
        }

        /// <summary>
        /// Gets the by identifiant.
        /// </summary>
        /// <param name="id">identifiant report.</param>
        /// <param name="type">type.</param>
        /// <returns>resultat.</returns>
        public ReportExecutableBase GetByIdentifiant(string id, ReportExecutableBase type)
        {
            return SousReportList.GetByIdentifiant(id);
        }

        /// <summary>
        /// Gets the prefixe identifiant.
        /// </summary>
        /// <param name="type">type report.</param>
        /// <returns>type string.</returns>
        public string GetPrefixeIdentifiant(ReportExecutableBase type)
        {
            return ConstantePersistance.CLE_SUB_REPORT;
        }

        /// <summary>
        /// Gets the by identifiant.
        /// </summary>
        /// <param name="id">identifiant.</param>
        /// <param name="type">type.</param>
        /// <returns>resultat.</returns>
        public IChampBase GetByIdentifiant(string id, IChampBase type)
        {
            return GetChampByIdentifiant<IChampBase>(id);
        }


        /// <summary>
        /// Enumererer Les champs source
        /// </summary>
        /// <typeparam name="T">Type de champ a enumerer</typeparam>
        /// <returns>Enumeration de champs</returns>
        public IEnumerable<T> EnumererChampSource<T>(string table) where T : class, IChampBase
        {
            foreach (var champ in EnumererChampsSourceReport().OfType<T>())
            {
                yield return champ;
            }
            // The fields of multi-report links are added after the sub-report fields.
            if (IsMultiReport)
            {
                foreach (var champ in ProprieteMultiReport.Liaisons.Select(x => x.GetChamp()).OfType<T>())
                {
                    yield return champ;
                }
            }
        }

        /// <summary>
        /// Modifie l'identifiant du champ et le remplace dans les formules.
        /// </summary>
        /// <param name="champ">Champ a modifier</param>
        /// <param name="identifiant">Nouvel identifiant ou null pour en generer un</param>
        public void ModifierIdentifiantChampEtFormules(ChampReport champ, string identifiant = null)
        {
            // With no identifier given, a new one is generated. The old identifier is replaced as
            // a case-insensitive substring in every formula, calculated label, filter formula and,
            // if shown, the title.
            string identifiantAncien = champ.Identifiant;
            string identifiantNouveau = identifiant ?? GenerateurIdentifiant.GenererIdentifiant<IChampBase>(this, true, Champ.IdentifiantParDefaut);

            // modifier l'identifiant du champ
            GenerateurIdentifiant.ModifierId<IChampBase>(this, champ, identifiantNouveau);

            foreach (ChampReport champReport in GetChamps())
            {
                champReport.TexteFormule.SetTexteOrigine(
                    champReport.TexteFormule.TexteOrigine.Remplacer(identifiantAncien,
                        identifiantNouveau, StringComparison.OrdinalIgnoreCase), champReport.TexteFormule.Langue);
                champReport.LibelleCalculed.SetTexteOrigine(
                    champReport.LibelleCalculed.TexteOrigine.Remplacer(identifiantAncien,
                        identifiantNouveau, StringComparison.OrdinalIgnoreCase),
                    champReport.LibelleCalculed.Langue);
            }

            foreach (Filtre filtre in FiltreWhere.Enumerer().OfType<Filtre>())
            {
                filtre.TexteFormuleTelbeZa.SetTexteOrigine(
                    filtre.TexteFormuleTelbeZa.TexteOrigine.Remplacer(identifiantAncien,
                        identifiantNouveau, StringComparison.OrdinalIgnoreCase), filtre.TexteFormuleTelbeZa.Langue);
            }

            foreach (Filtre filtre in FiltreHaving.Enumerer().OfType<Filtre>())
            {
                filtre.TexteFormuleTelbeZa.SetTexteOrigine(
                    filtre.TexteFormuleTelbeZa.TexteOrigine.Remplacer(identifiantAncien,
                        identifiantNouveau, StringComparison.OrdinalIgnoreCase), filtre.TexteFormuleTelbeZa.Langue);
            }

            if (HasTitre())
            {
                ProprieteGenerale.TitreReport.SetTexteOrigine(
                    ProprieteGenerale.TitreReport.TexteOrigine.Remplacer(identifiantAncien,
                        identifiantNouveau, StringComparison.OrdinalIgnoreCase), ProprieteGenerale.TitreReport.Langue);
            }
        }

        /// <summary>
        /// Gets the champ by identifiant.
        /// </summary>
        /// <param name="id">identifiant.</param>
        /// <typeparam name="T">Type de champ</typeparam>
        /// <returns>resultat</returns>
        public T GetChampByIdentifiant<T>(string id) where T : class, IChampBase
        {
            // Destination fields are searched first, so a report field hides a source field with
            // the same identifier.
            T resultat = GetChampDestByIdentifiant<T>(id);
            if (resultat == null)
            {
                resultat = GestionnaireChampHelper.GetChampSourceByIdentifiant<T>(this, id);
            }
            return resultat;
        }

        /// <summary>
        /// Gets the champ dest by identifiant.
        /// </summary>
        /// <param name="id">identifiant.</param>
        /// <typeparam name="T">Type de champ</typeparam>
        /// <returns>resultat</returns>
        public T GetChampDestByIdentifiant<T>(string id) where T : class, IChampBase
        {
            return EnumererChampDest<T>().GetByIdentifiant(id);
        }

        /// <summary>
        /// Enumererer Les champs destination
        /// </summary>
        /// <typeparam name="T">Type de champ a enumerer</typeparam>
        /// <returns>Enumeration de champs</returns>
        public IEnumerable<T> EnumererChampDest<T>() where T : class, IChampBase
        {
            // Validation des champs auto generes
            foreach (ChampReport champ in GetChampsReport(true, true, false))
            {
#if AUTRE_VERSION_REPORT
                if (champ.EstEclate())
                {
                    foreach (var natif in champ.EnumererSurchages())
                    {
                        // The "as T" casts can yield null when the item is not a T. Break fields
                        // come back twice, once through GetChampsReport and once below, so callers
                        // must tolerate nulls and duplicates.
                        yield return natif as T;
                    }
                }
                else
#endif
                {
                    yield return champ as T;
                }
#if AUTRE_VERSION_REPORT
                foreach (FormuleChampUtilise formuleChampUtilise in champ.EnumererChampUtilise())
                {
                    if (formuleChampUtilise.Champ is T && !formuleChampUtilise.EstLocale)
                    {
                        yield return formuleChampUtilise.Champ as T;
                    }
                }
#endif
            }

            // Validation des filtres auto generes
            if (FiltreWhere != null)
            {
                // Fields referenced by WHERE and HAVING formula filters count as destination
                // fields. This lets identifier generation and lookup see them.
                foreach (Filtre filtre in FiltreWhere.Enumerer().OfType<Filtre>())
                {
                    foreach (var champReport in filtre.GetChampsUtilised())
                    {
                        if (champReport != null)
                        {
                            yield return champReport as T;
                        }
                    }
                    if (filtre.Champ != null)
                    {
                        yield return filtre.Champ as T;
                    }
                    if (filtre.ChampDest1 != null)
                    {
                        yield return filtre.ChampDest1 as T;
                    }
                    if (filtre.ChampDest2 != null)
                    {
                        yield return filtre.ChampDest2 as T;
                    }
                }
            }
            if (FiltreHaving != null)
            {
                foreach (Filtre filtre in FiltreHaving.Enumerer().OfType<Filtre>())
                {
                    foreach (var champReport in filtre.GetChampsUtilised())
                    {
                        if (champReport != null)
                        {
                            yield return champReport as T;
                        }
                    }
                    if (filtre.Champ != null)
                    {
                        yield return filtre.Champ as T;
                    }
                    if (filtre.ChampDest1 != null)
                    {
                        yield return filtre.ChampDest1 as T;
                    }
                    if (filtre.ChampDest2 != null)
                    {
                        yield return filtre.ChampDest2 as T;
                    }
                }
            }

            // Validation titre (peut contenir des champs reports)
#if AUTRE_VERSION_REPORT
            if (HasTitre())
            {
                foreach (FormuleChampUtilise formuleChampUtilise in ProprieteGenerale.TitreReport.EnumererChampUtilise())
                {
                    if (formuleChampUtilise.Champ is T && !formuleChampUtilise.EstLocale)
                    {
                        yield return formuleChampUtilise.Champ as T;
                    }
                }
            }
#endif

            // On prend les ruptures etages 1-4
            foreach (ChampReport champ in ChampRuptures)
            {
                yield return champ as T;
            }


            foreach (ChampReport champ in ChampSegments)
            {
                yield return champ as T;
            }


        }

        /// <summary>
        /// Gets the prefixe identifiant.
        /// </summary>
        /// <param name="type">type champ base.</param>
        /// <returns>type string.</returns>
        public string GetPrefixeIdentifiant(IChampBase type)
        {
            // A sub-report prefixes its field identifiers with the sub-report key plus its own
            // identifier. This keeps fields from different sub-reports apart. A multi-report uses
            // the unset prefix.
            if (!IsMultiReport)
            {
                if (IsSousReport)
                {
                    return ConstantePersistance.CLE_SUB_REPORT + Identifiant;
                }

                return ConstantePersistance.CLE_CHAMP_REPORT;
            }
            return ConstantePersistance.CLE_UNSET;
        }

        /// <summary>
        /// Gets a value indicating whether is utilised double crochet.
        /// </summary>
        public bool IsUtiliseDoubleCrochet
        {
            get { return true; }
        }

        /// <summary>
        /// Gets a value indicating whether est ajouter double crochet.
        /// </summary>
        /// <param name="champ">valeur champ.</param>
        /// <returns>resultat.</returns>
        public bool IsAjouterDoubleCrochet(IChampBase champ)
        {
            ChampReport champReport = champ as ChampReport;
            // Double brackets apply only to report fields owned by this very report.
            return champReport != null && champReport.Owner == this;
        }

        /// <summary>
        /// Gets a value indicating whether is source multi requete.
        /// </summary>
        public bool IsSourceMultiRequete
        {
            get { return Modele?.IsSourceMultiRequete ?? false; }
        }

        /// <summary>
        /// Gets a value indicating whether is champs requetes differentes.
        /// </summary>
        /// <param name="champs">valeur champs.</param>
        /// <returns>resultat.</returns>
        public bool IsChampsRequetesDifferentes(IEnumerable<Champ> champs)
        {
            return Modele.IsChampsRequetesDifferentes(champs);
        }

        /// <summary>
        /// Gets the connexion name.
        /// </summary>
        /// <returns>connexion name.</returns>
        public string GetConnexionName()
        {
            return Modele.GetConnexionName();
        }

        /// <summary>
        /// Gets the model name.
        /// </summary>
        /// <returns>model name.</returns>
        public string GetModelName()
        {
            return Modele.GetModelName();
        }

        /// <summary>
        /// Gets the model full name.
        /// </summary>
        /// <returns>model full name.</returns>
        public string GetModelFullName()
        {
            return Modele.GetModelFullName();
        }

        /// <summary>
        /// Gets the etl date.
        /// </summary>
        /// <returns>etl date.</returns>
        public DateTime? GetETLDate()
        {
            return Modele.GetETLDate();
        }

        /// <summary>
        /// Gets the etlok date.
        /// </summary>
        /// <returns>etlok date.</returns>
        public DateTime? GetETLDateOK()
        {
            return Modele.GetETLDateOK();
        }

        /// <summary>
        /// Gets a value indicating whether is model charged.
        /// </summary>
        /// <returns>resultat.</returns>
        public bool IsModeleCharged()
        {
            return false;
        }

        /// <summary>
        /// Gets the by identifiant.
        /// </summary>
        /// <param name="id">identifiant.</param>
        /// <param name="type">type.</param>
        /// <returns>resultat.</returns>
        public FiltreBase GetByIdentifiant(string id, FiltreBase type)
        {
            return FiltreWhere.Enumerer().GetByIdentifiant(id) ?? FiltreHaving.Enumerer().GetByIdentifiant(id);
        }

        /// <summary>
        /// Gets the prefixe identifiant.
        /// </summary>
        /// <param name="type">type filtre.</param>
        /// <returns>type string.</returns>
        public string GetPrefixeIdentifiant(FiltreBase type)
        {
            return ConstantePersistance.CLE_FILTRE;
        }

        /// <summary>
        /// Gets o sets the message avertissement.
        /// </summary>
        [ProprieteAutomatized(IsPersistant = false, ValeurParDefaut = "")]
        public string MessageAvertissement { get; private set; }

        /// <summary>
        /// Gets the count totaux ligne.
        /// </summary>
        /// <returns>count totaux ligne.</returns>
        public int CountTotauxLigne()
        {
            // Line totals count only when at least one line field is active. Otherwise totals
            // configured on the cross table are ignored and 0 is returned.
            if (ChampLignes.HasActif() == false)
            {
                return 0;
            }
            return ProprieteTableauCroise.ProprieteTotalEnLigne.Totaux.Count;
        }

        /// <summary>
        /// Gets the position total ligne.
        /// </summary>
        /// <returns>position total ligne.</returns>
        public EnumPositionElement GetPositionTotalLigne()
        {
            return ProprieteTableauCroise.ProprieteTotalEnLigne.PositionTotal;
        }

        /// <summary>
        /// Gets the totaux ligne.
        /// </summary>
        /// <returns>totaux ligne.</returns>
        public IReadOnlyList<IReadOnlyTotal> GetTotauxLigne()
        {
            // This returns an empty list, not the configured totals, when no line field is active.
            // The column and listing variants below follow the same rule.
            if (ChampLignes.HasActif() == false)
            {
                return new List<IReadOnlyTotal>();
            }
            return ProprieteTableauCroise.ProprieteTotalEnLigne.Totaux;
        }

        /// <summary>
        /// Gets the count totaux colonne.
        /// </summary>
        /// <returns>count totaux colonne.</returns>
        public int CountTotauxColonne()
        {
            if (ChampColonnes.HasActif() == false)
            {
                return 0;
            }
            return ProprieteTableauCroise.ProprieteTotalEnColonne.Totaux.Count;
        }

        /// <summary>
        /// Gets the position total colonne.
        /// </summary>
        /// <returns>position total colonne.</returns>
        public EnumPositionElement GetPositionTotalColonne()
        {
            return ProprieteTableauCroise.ProprieteTotalEnColonne.PositionTotal;
        }

        /// <summary>
        /// Gets the totaux colonne.
        /// </summary>
        /// <returns>totaux colonne.</returns>
        public IReadOnlyList<IReadOnlyTotal> GetTotauxColonne()
        {
            if (ChampColonnes.HasActif() == false)
            {
                return new List<IReadOnlyTotal>();
            }
            return ProprieteTableauCroise.ProprieteTotalEnColonne.Totaux;
        }

        /// <summary>
        /// Gets the count totaux listing.
        /// </summary>
        /// <returns>count totaux listing.</returns>
        public int CountTotauxListing()
        {
            if (ChampListings.HasActif() == false)
            {
                return 0;
            }
            return ProprieteListing.ProprieteTotalListing.Totaux.Count;
        }

        /// <summary>
        /// Gets the position total listing.
        /// </summary>
        /// <returns>position total listing.</returns>
        public EnumPositionElement GetPositionTotalListing()
        {
            return ProprieteListing.ProprieteTotalListing.PositionTotal;
        }

        /// <summary>
        /// Gets the totaux listing.
        /// </summary>
        /// <returns>totaux listing.</returns>
        public IReadOnlyList<IReadOnlyTotal> GetTotauxListing()
        {
            if (ChampListings.HasActif() == false)
            {
                return new List<IReadOnlyTotal>();
            }
            return ProprieteListing.ProprieteTotalListing.Totaux;
        }

        /// <summary>
        /// Gets the projet.
        /// </summary>
        /// <returns>projet.</returns>
        public Projet GetProjet() => (Source as SourceReportProjetBase)?.GetProjet();

        /// <summary>
        /// Gets the internationalisation projet.
        /// </summary>
        /// <returns>internationalisation projet.</returns>
        public InternationalisationProjet GetInternationalisationProjet()
        {
            ReportExecutableBase reportExecutableBase;

            if (!IsMultiReport)
            {
                reportExecutableBase = this;
            }
            else
            {
                reportExecutableBase = SousReportList.FirstOrDefault(x => !x.IsMultiReport);
            }

            // A multi-report reads its internationalisation from the first sub-report that is not
            // a multi-report. The result is null if there is none or it has no project.
            return reportExecutableBase?.GetProjet()?.InternationalisationProjet;
        }

#if AUTRE_VERSION_REPORT
        /// <summary>
        /// Supprime les espaces autour des noms de zone dans la formule.
        /// </summary>
        private static string SupprimerEspacesZones(string formule)
        {
            // For each zone found in the formula, the prefixed zone forms, both pink and gray, are
            // replaced by the bare trimmed zone name.
            foreach (var zoneType in GalroVik.FW.Helper.RegexHelper.RecupererNomZoneEtType(formule))
            {
                var nomZone = zoneType.Key;

                var champTrimer = nomZone.Trim();
                // Supprime tous les espaces devant le champ pour les formules finissant par []
                var nomZoneEspace = EnumChampFormulePreFixe.ChampPreFixe.GetPinkAsText() + nomZone +
                                    EnumChampFormulePreFixeFin.Fin.GetPinkAsText();

                formule = formule.Remplacer(nomZoneEspace, champTrimer,
                    StringComparison.OrdinalIgnoreCase);

                // Supprime tous les espaces devant le champ pour les grey
                nomZoneEspace = EnumChampFormulePreFixe.FormulePreFixe.GetPinkAsText() +
                                zoneType.Value + EnumChampFormulePreFixe.ChampPreFixeType.GetPinkAsText() + nomZone +
                                EnumChampFormulePreFixeFin.Fin.GetPinkAsText();
                formule = formule.Remplacer(nomZoneEspace, champTrimer,
                    StringComparison.OrdinalIgnoreCase);
            }

            return formule;
        }
#endif

        /// <summary>
        /// Indique si un champ est un axe secondaires sur un grpahique.
        /// </summary>
        /// <param name="champ"></param>
        /// <returns></returns>
        public bool IsAxeSecondairePourGraphique(ChampReport champ)
        {
            string nomDansFormule = champ.Nom.AjouterCrochet();
            // The series is matched by the field name in brackets. When duplicates exist, the last
            // one wins, and an unset flag reads as false.
            SurchargeSerie surchargeSerie = ProprieteGraphique.SurchargeSerie.LastOrDefault(x => x.Nom == nomDansFormule);
            if (surchargeSerie != null)
            {
                bool? result = surchargeSerie.IsAxeSecondaire;
                if (result.HasValue)
                {
                    return result.Value;
                }
            }
            return false;
        }

        /// <summary>
        /// Défnit un champ est un axe secondaires sur un grpahique.
        /// </summary>
        /// <param name="champ"></param>
        /// <param name="value"></param>
        /// <returns></returns>
        public void SetIsAxeSecondairePourGraphique(ChampReport champ, bool value)
        {
            string nomDansFormule = champ.Nom.AjouterCrochet();
            List<SurchargeSerie> lstSurchargeSerie = ProprieteGraphique.SurchargeSerie;
            // A missing series override is created and appended, so later lookups with
            // LastOrDefault find it.
            SurchargeSerie surchargeSerie = lstSurchargeSerie.LastOrDefault(x => x.Nom == nomDansFormule);
            if (surchargeSerie == null)
            {
                surchargeSerie = new SurchargeSerie { IsAxeSecondaire = true, Nom = nomDansFormule };
                lstSurchargeSerie.Add(surchargeSerie);
            }
            surchargeSerie.IsAxeSecondaire = value;
        }

        /// <summary>
        /// Teste si le report est un graphe autonome.
        /// </summary>
        /// <returns>true si le report est un graphe autonome.</returns>
        public bool IsGraphiqueAutonome()
        {
            switch (TypeReport)
            {
                case EnumTypeReport.Cellule:
                    {
                        return ProprieteJauge.IsExecuterAvecGraphe && ProprieteJauge.IsGraphiqueAutonome;
                    }
                case EnumTypeReport.TableauCroise:
                case EnumTypeReport.Waterfall:
                    {
                        return ProprieteGraphique.IsExecuterAvecGraphe && ProprieteGraphique.IsGraphiqueAutonome;
                    }
                default:
                    break;
            }
            return false;
        }

        /// <summary>
        /// Indique si le report contient un graphique ou une jauge.
        /// </summary>
        /// <returns>true s'il y a un graphique ou une jauge.</returns>
        public bool HasGraphiqueOuJauge()
        {
            switch (TypeReport)
            {
                case EnumTypeReport.Cellule:
                    {
                        return ProprieteJauge.IsExecuterAvecGraphe;
                    }
                case EnumTypeReport.TableauCroise:
                case EnumTypeReport.Waterfall:
                    {
                        return ProprieteGraphique.IsExecuterAvecGraphe;
                    }
                default:
                    break;
            }
            return false;
        }

        /// <summary>
        /// Modifie les formules des champs et des filtres suite a un changement de modele
        /// </summary>
        public void ModifierFormuleChampsFiltres(IModeleSource ancienModeleSource)
        {
            var nouveauToAncienContainer = new ContainerGenerateurIdentifiantChamp(Modele);
            var ancienToNouveauContainer = new ContainerGenerateurIdentifiantChamp(ancienModeleSource);
            // Formule des champ
            foreach (ChampReport champ in GetChamps())
            {
                // This is a two-pass translation when the model changes. First the formula is
                // translated with a container built on the previous model, in the
                // AvantToutTraduction direction. Then that result is translated back with a
                // container built on the current Modele, in the ApresToutTraduction direction. The
                // stored text is the output of the second pass.
                var formuleNouveauModele = new TexteFormule(MoteurTraductionChampFormule.TraduireIdentifiantEtNom(champ.TexteFormule, ancienToNouveauContainer, EnumSensTraductionChamp.IdentifiantVersNom, Modele.GetProjet()),
                    champ.TexteFormule.Langue);
                var formuleAncienModele = MoteurTraductionChampFormule.TraduireIdentifiantEtNom(formuleNouveauModele, nouveauToAncienContainer, EnumSensTraductionChamp.NomVersIdentifiant, Modele.GetProjet());
                champ.TexteFormule.SetTexteOrigine(formuleAncienModele, champ.TexteFormule.Langue);

                // ChampSource
                if (champ.ChampSource != null)
                {
                    // ChampSource is rebound only when exactly one field of the rewritten formula
                    // resolves. Formulas that mention several fields, or none, keep their previous
                    // source.
                    var identifiants = MoteurTraductionChampFormule.RetrouverChampsDansFormuleParIdentifiant(formuleAncienModele, nouveauToAncienContainer, true).Where(x => x.Retour != null).ToList();
                    if (identifiants.Count == 1)
                    {
                        champ.ChampSource = identifiants[0].Retour;
                    }
                }
            }

            // Formule des filtres
            foreach (Filtre filtre in FiltreWhere.Enumerer().Concat(FiltreHaving.Enumerer()).OfType<Filtre>())
            {
                var formuleNouveauModele = new TexteFormule(MoteurTraductionChampFormule.TraduireIdentifiantEtNom(filtre.TexteFormuleTelbeZa, ancienToNouveauContainer, EnumSensTraductionChamp.IdentifiantVersNom, Modele.GetProjet()),
                    filtre.TexteFormuleTelbeZa.Langue);
                var formuleAncienModele = MoteurTraductionChampFormule.TraduireIdentifiantEtNom(formuleNouveauModele, nouveauToAncienContainer, EnumSensTraductionChamp.NomVersIdentifiant, Modele.GetProjet());
                filtre.TexteFormuleTelbeZa.SetTexteOrigine(formuleAncienModele, filtre.TexteFormuleTelbeZa.Langue);

                // ChampSource
                if (filtre.Champ?.Owner is Modele)
                {
                    // Filter fields owned by a Modele are looked up again by name in the current
                    // model. If no field of that name exists, the reference becomes null.
                    filtre.Champ = NomHelper.GetByNomOrDefault(Modele.EnumererChampDest<Champ>(),
                        filtre.Champ.Nom);
                }

                // Cas ou ce sont des filtres champs
                if (filtre.FiltreType == EnumFiltre.Champ)
                {
                    // ChampDest1
                    if (filtre.ChampDest1?.Owner is Modele)
                    {
                        filtre.ChampDest1 = NomHelper.GetByNomOrDefault(Modele.EnumererChampDest<Champ>(),
                            filtre.ChampDest1.Nom);
                    }
                    // ChampDest2
                    if (filtre.ChampDest2?.Owner is Modele)
                    {
                        filtre.ChampDest2 = NomHelper.GetByNomOrDefault(Modele.EnumererChampDest<Champ>(),
                            filtre.ChampDest2.Nom);
                    }
                }
            }
        }

        /// <summary>
        /// Modifie les champs.
        /// </summary>
        private void MettreAJourChampsFiltre(Filtre filtre)
        {
            // Each referenced field is looked up again by identifier through this report. A field
            // that is not found becomes null.
            if (filtre.Champ != null)
            {
                filtre.Champ = GetChampByIdentifiant<Champ>(filtre.Champ.Identifiant);
            }
            if (filtre.ChampDest1 != null)
            {
                filtre.ChampDest1 = GetChampByIdentifiant<Champ>(filtre.ChampDest1.Identifiant);
            }
            if (filtre.ChampDest2 != null)
            {
                filtre.ChampDest2 = GetChampByIdentifiant<Champ>(filtre.ChampDest2.Identifiant);
            }
        }

        /// <summary>
        /// Gets a value indicating whether is report center.
        /// </summary>
        public virtual bool IsReportCenter
        {
            get { return false; }
        }


        /// <summary>
        /// Les 2 totaux sont elle le meme nom d'affichage ...
        /// </summary>
        /// <param name="td1">Total 1</param>
        /// <param name="td2">Total 2</param>
        /// <returns></returns>
        private static bool IsMemeTotal(IReadOnlyTotal td1, IReadOnlyTotal td2)
        {

            var tdBase1 = td1;
            var tdBase2 = td2;

            // Two totals match only when aggregation, source basis, dimension naming, label and
            // grouping are all equal.
            if (tdBase1.AgregationGenerale != tdBase2.AgregationGenerale)
            {
                return false;
            }

            if (tdBase1.IsBaseSurSource != tdBase2.IsBaseSurSource)
            {
                return false;
            }

            if (tdBase1.IsAffecteNomDimension != tdBase2.IsAffecteNomDimension)
            {
                return false;
            }

            if (tdBase1.Libelle != tdBase2.Libelle)
            {
                return false;
            }

            if (tdBase1.RegroupementSur != tdBase2.RegroupementSur)
            {
                return false;
            }
            return true;
        }


        /// <summary>
        /// Retour le nombre d'elements obsoletes
        /// </summary>
        /// <returns>Le nombre d'elements obsoletes</returns>
        public int NombreElementsObsoletes()
        {
            // Distinct removes elements reported more than once, since a field can be reached
            // through several reports, formulas and filters.
            return GetAllElementsObsoletes().Distinct().Count();
        }

        /// <summary>
        /// Retour tous les elements Obsoletes
        /// </summary>
        /// <returns>les elements Obsoletes</returns>
        public IEnumerable<IElementObsolete> GetAllElementsObsoletes()
        {
            foreach (var report in GetReportEtSousReports())
            {
                // Break fields are left out. Fields that are used by a formula and have an owner
                // are yielded without checking whether they are obsolete themselves.
                var lstChampUtilise = report.GetChampsReport(true, false, true).OfType<Champ>().ToList();
                foreach (var champReport in lstChampUtilise)
                {
                    if (champReport.Obsolescence.IsObsolete)
                    {
                        yield return champReport;
                    }
                    List<Champ> lstChampUtiliseParChampFormule = new List<Champ>();
                    champReport.RemplirChampSourceUtilise(lstChampUtiliseParChampFormule, true);
                    foreach (Champ champFormule in lstChampUtiliseParChampFormule.Where(x => x.Owner != null))
                    {
                        yield return champFormule;
                    }
                }
                var lstFiltre = report.GetFiltreWhere.Enumerer().OfType<Filtre>().Concat(report.GetFiltreHaving.Enumerer().OfType<Filtre>()).Where(x => x.Champ != null);
                foreach (Filtre filtre in lstFiltre)
                {
                    if (filtre.Champ.Obsolescence.IsObsolete)
                    {
                        yield return filtre.Champ;
                    }
                    TexteFormule formule = filtre.TexteFormuleTelbeZa;
                    // Filter formulas are interpreted against the filter's owner. Only successful
                    // interpretations contribute their obsolete fields.
                    var retour = MyKernel.BI.Execution.Interpreteur.Interpreter(formule, false, new ContainerGenerateurIdentifiantChamp(filtre.Owner), filtre.Owner, null, null, null);
                    if (retour.IsOperationReussie)
                    {
                        var listObsoletIdentifiants = retour.Retour.EnumererFormulesChamp().Where(x => x.Champ.Obsolescence.IsObsolete);
                        foreach (FormuleChamp formuleChamp in listObsoletIdentifiants)
                        {
                            yield return formuleChamp.Champ;
                        }
                    }
                }
                Modele obsoletModele = report.Modele as Modele;
                if (obsoletModele?.Obsolescence.IsObsolete == true)
                {
                    yield return obsoletModele;

                }
            }
        }

        /// <summary>
        /// Recup the nom reportcategory
        /// </summary>
        /// <returns>nom reportcategory</returns>
        public virtual EnumCategorieChampReport GetCategorieChampReport()
        {
            return EnumCategorieChampReport.ChampReport;
        }

        /// <summary>
        /// Retourne la date d'horadatage
        /// </summary>
        /// <returns>la date ou null</returns>
        public DateTime? GetHorodatage()
        {
            // A multi-report takes the latest or earliest of its sub-reports' dates according to
            // IsHorodateMax. It falls back to the current time when it has no sub-reports.
            if (ProprieteGenerale.IsHorodate == false)
            {
                return null;
            }
            if (IsMultiReport)
            {
                var lstDateTime = SousReportList.Select(x => GetHorodatageModele(x.Modele, x.ProprieteGenerale.IsHorodateMax)).ToList();
                if (lstDateTime.Count > 0)
                {
                    return ProprieteGenerale.IsHorodateMax ? lstDateTime.Max() : lstDateTime.Min();
                }
                return DateTime.Now;
            }

            return GetHorodatageModele(Modele, ProprieteGenerale.IsHorodateMax);
        }

        /// <summary>
        /// Retour la date d'horadatage
        /// </summary>
        /// <param name="modele">modele</param>
        /// <param name="isHorodateMax">Max</param>
        /// <returns>la date</returns>
        private static DateTime GetHorodatageModele(IModeleSource modele, bool isHorodateMax)
        {
            // The model is cast to Modele, so any other model type throws here.
            var modeleSource = (Modele)modele;
            // A model queried on the data warehouse uses its last successful ETL date. Otherwise,
            // a data warehouse connection uses the ETL dates of the tables that use timestamping.
            // The current time is returned when no date is found.
            if (modele.IsRequeteSurDW(EnumTypeExecution.Report))
            {
                if (modeleSource.DetailsDernierETL.DateDernierETLOk != null)
                {
                    return modeleSource.DetailsDernierETL.DateDernierETLOk.Value;
                }
            }
            else
            {
                var connex = modeleSource.GetConnexionBaseDeDonneeParent();
                if (connex != null && connex.IsDatawarehouse)
                {
                    var lstDateTime = modeleSource.Tables.OfType<TableDW>().Where(x => x.DateDernierETLOk != null).Select(x => x.DateDernierETLOk.Value).ToList();
                    if (lstDateTime.Count > 0)
                    {
                        return isHorodateMax ? lstDateTime.Max() : lstDateTime.Min();
                    }
                }
            }
            return DateTime.Now;
        }

        /// <summary>
        /// Charge la source, le modele et les sous reports avant le chargement.
        /// </summary>
        /// <param name="groupeDico">Le groupe dico à charger</param>
        /// <param name="args">Argument de chargement</param>
        /// <param name="isGuiFenetreEncours">Si c'est dans la fenetre en cours </param>
        private MyException.FW.Classe.RetourAvecErreur PreCharger(MyPersistance.FW.Persistance.Classe.GroupePersistantDico groupeDico, EnumEnregistrerArgs args, bool isGuiFenetreEncours)
        {
            // Loading needs the manager to resolve the source and to create sub-reports, so a
            // missing manager is an internal error.
            if (ManagerReport == null)
            {
                throw new InterneException("ManagerReport ne peut pas être null sur un report b.");
            }

            var retourErreur = ReportHelper.GererChargementSource(groupeDico, ManagerReport, isGuiFenetreEncours, this);
            if (retourErreur.IsOperationReussie == false)
            {
                return retourErreur.ToRetourAvecErreur();
            }
            _dossierPublishedBase = groupeDico.GetPropriete(ConstantePersistance.CLE_DOSSIER_PUBLIED_BASE,
                string.Empty);
            Source = retourErreur.Retour.Item3;
            DossierPublied = retourErreur.Retour.Item2;
            Modele = retourErreur.Retour.Item1;
            if (groupeDico.Contains(ConstantePersistance.CLE_REFERENCE_DB_VERSION))
            {
                var value = groupeDico.GetProprieteAndRemove(ConstantePersistance.CLE_REFERENCE_DB_VERSION, string.Empty);
                // The stored reference-version value is removed and re-added under the key named
                // after EnumTypeDbVersion.V6_2_0.
                groupeDico.AjouterValeur(value, MyBuilder.Engine.MyEnum.EnumTypeDbVersion.V6_2_0.ToString());
            }

            var sp = Source as SourceReportProjetBase;
            if (sp != null)
            {
                // A project source overrides the language given to the constructor. Sub-reports
                // created below then inherit this language.
                _IdentifiantLangueProjetEnCours = sp.GetIdLangue();
            }

            foreach (GroupePersistantDico dico in ReportHelper.EnumererGroupChargerSousReport(groupeDico, isGuiFenetreEncours))
            {
                // Each sub-report is created with this report's language and uses its persistence
                // key as identifier. In the GUI it shares this report's Source and is then renamed
                // to its Nom. The first sub-report that fails stops the load and returns an error.
                // Sub-reports already added stay in the list.
                var report = FabriqueReportAndCo.Fabriquer<ReportExecutableBase>(ManagerReport, _IdentifiantLangueProjetEnCours, dico.Cle);
                report.IsSousReport = true;
                if (isGuiFenetreEncours)
                {
                    report.Source = Source;
                }

                var retour = report.Charger(dico, args, isGuiFenetreEncours);
                if (retour.IsOperationReussie)
                {
                    if (isGuiFenetreEncours)
                    {
                        report.Identifiant = report.Nom;
                    }
                    SousReportList.Add(report);
                }
                else
                {
                    return new MyException.FW.Classe.RetourAvecErreur(false, string.Format(Traduction.rs_EchecChargementSousReport, retour.MessageErreur));
                }
            }
            return RetourAvecErreur.OperationReussie;
        }

        /// <summary>
        /// Termine le chargement de l'element
        /// </summary>
        /// <param name="groupeDico">Le groupe dico chargé</param>
        /// <param name="args">Argument de chargement</param>
        /// <param name="isGuiFenetreEncours">Si c'est dans la fenetre en cours </param>
        private RetourAvecListErreur PostCharger(GroupePersistantDico groupeDico, EnumEnregistrerArgs args, bool isGuiFenetreEncours)
        {
            RetourAvecListErreur retourAvecListErreur = new RetourAvecListErreur();

            // Reports flagged as TCD are promoted to their TCD variant. This must run before the
            // type-based steps below, which test ListingTcd and TableauCroiseTcd.
            if (ProprieteGenerale.IsTcd)
            {
                switch (TypeReport)
                {
                    case EnumTypeReport.Listing:
                        TypeReport = EnumTypeReport.ListingTcd;
                        break;
                    case EnumTypeReport.TableauCroise:
                        TypeReport = EnumTypeReport.TableauCroiseTcd;
                        break;
                }
            }

            // Field identifiers are regenerated before the masks are applied. This step and the
            // other GUI-only migrations below run only when loading into the open window.
            if (isGuiFenetreEncours)
            {
                ModifierIdentifiantsChamps();
            }
            if (isGuiFenetreEncours)
            {
                AffecterMasques(groupeDico);
            }

            if (IsMultiReport)
            {
                var modele = (ModeleMultiReport)Modele;
                if (Source == null || !Source.IsMultiReport)
                {
                    Source = new SourceMultiReport(this, modele);
                }

                // A multi-report discards any WHERE filter built so far. The persisted filters
                // loaded just below are therefore the only ones kept.
                FiltreWhere = new FiltreGroupe(ConstantePersistance.CLE_RACINE, null);
                ProprieteMultiReport.Charger(groupeDico, args, isGuiFenetreEncours);
                // IsConsolidation is set only when the persisted key is present and holds false.
                // An absent key reads as true and leaves the flag unchanged.
                if (isGuiFenetreEncours && !groupeDico.GetProprieteAndRemove(ConstantePersistance.CLE_IS_CONSOLIDATION, true))
                {
                    IsConsolidation = true;
                }
            }

            {
                var retourFiltre = ChargerFiltres(groupeDico, ConstantePersistance.CLE_GROUP_FILTERS, ConstantePersistance.CLE_OR, out FiltreGroupe filtre, args, isGuiFenetreEncours);
                if (!retourFiltre.IsOperationReussie)
                {
                    retourAvecListErreur.AddRange(retourFiltre);
                }

                if (filtre != null)
                {
                    // An empty WHERE root is replaced by the loaded group. Otherwise the loaded
                    // children are appended to the existing root, and the loaded root object
                    // itself is dropped.
                    if (FiltreWhere.Count == 0)
                    {
                        FiltreWhere = filtre;
                    }
                    else
                    {
                        FiltreWhere.Liste.AddRange(filtre.Liste);
                    }
                }
            }
            {
                var retourFiltre = ChargerFiltres(groupeDico, ConstantePersistance.CLE_GROUP_FILTERS_HAVING, ConstantePersistance.CLE_OR_HAVING, out FiltreGroupe filtreHaving, args, isGuiFenetreEncours);
                if (!retourFiltre.IsOperationReussie)
                {
                    retourAvecListErreur.AddRange(retourFiltre);
                }

                // Invite reports never take the persisted HAVING filters. They keep the default
                // empty group.
                if (filtreHaving != null && TypeReport != EnumTypeReport.Invite)
                {
                    FiltreHaving = filtreHaving;
                }
            }

            if (isGuiFenetreEncours)
            {
#if AUTRE_VERSION_REPORT
                if (ChampListings.Any(x => x.HasTotal))
                {
                    foreach (var champ in ChampListings)
                    {
                        champ.GetTotaux().ForEach(x => x.Corriger());
                    }
                    ProprieteListing.ProprieteTotalListing.Totaux.ForEach(x => x.Corriger());
                }

                if (ChampLignes.Any(x => x.HasTotal))
                {
                    foreach (var champ in ChampLignes)
                    {
                        champ.GetTotaux().ForEach(x => x.Corriger());
                    }
                    ProprieteTableauCroise.ProprieteTotalEnLigne.Totaux.ForEach(x => x.Corriger());
                }

                if (ChampColonnes.Any(x => x.HasTotal))
                {
                    foreach (var champ in ChampColonnes)
                    {
                        champ.GetTotaux().ForEach(x => x.Corriger());
                    }
                    ProprieteTableauCroise.ProprieteTotalEnColonne.Totaux.ForEach(x => x.Corriger());
                }
#endif

                // A Cellule report loaded in the GUI always starts with its gauge graph turned
                // off. Only the thermometer migration just below turns it back on.
                if (this.TypeReport == EnumTypeReport.Cellule && ProprieteJauge.IsExecuterAvecGraphe)
                {
                    ProprieteJauge.IsExecuterAvecGraphe = false;
                }
#if AUTRE_VERSION_REPORT
                // This migrates a thermometer report into a Cellule report with a gauge. The
                // indicators move to the cells, and the persisted graduations become the low and
                // high threshold fields plus gauge tranches.
                if (this.TypeReport == EnumTypeReport.Termometre)
                {
                    TypeReport = EnumTypeReport.Cellule;
                    ProprieteJauge.IsExecuterAvecGraphe = true;

                    ChampCellules.AddRange(ChampIndicateurs.ToList());
                    ChampIndicateurs.Clear();

                    // The chained assignment also replaces ChampListings with the graduation list.
                    // From here on the listing role holds the old gauge graduations, not the
                    // previous listing fields.
                    var champsGraduations = ChampListings = groupeDico.GetListAndRemove(true, args, string.Empty, ConstantePersistance.CLE_GRADUATIONS, FabriquerChampReport);
                    // The first graduation is the low limit and the last one is the high limit.
                    // With a single graduation, both refer to the same ChampReport, which then
                    // sits in both threshold lists.
                    var champSeuilBas = champsGraduations[0];
                    champSeuilBas.Fonction = EnumFonction.SeuilBas;
                    // The gray zone formula is converted from the name before the name is trimmed.
                    // The formula is therefore built from the untrimmed name.
                    var pinkText = Champ.RemplacerFormulesZoneGray(champSeuilBas.Nom, champSeuilBas.TexteFormule.Langue);
                    champSeuilBas.Nom = SupprimerEspacesZones(champSeuilBas.Nom);
                    champSeuilBas.TexteFormule.SetTexteOrigine(pinkText, champSeuilBas.TexteFormule.Langue);
                    ChampSeuilBas.Add(champSeuilBas);

                    var champSeuilHaut = champsGraduations.Last();
                    champSeuilHaut.Fonction = EnumFonction.SeuilHaut;
                    pinkText = Champ.RemplacerFormulesZoneGray(champSeuilHaut.Nom, champSeuilHaut.TexteFormule.Langue);
                    champSeuilHaut.Nom = SupprimerEspacesZones(champSeuilHaut.Nom);
                    champSeuilHaut.TexteFormule.SetTexteOrigine(pinkText, champSeuilHaut.TexteFormule.Langue);
                    ChampSeuilHaut.Add(champSeuilHaut);
                    // If any graduation carries a threshold format, the bounds are spaced evenly
                    // and a warning message is kept for the user. Otherwise the bounds come from
                    // the numeric graduation names.
                    if (champsGraduations.Any(x => x.HasFormatSeuil))
                    {
                        MessageAvertissement = Traduction.rs_MigrationJaugeZoneExcel;
                        this.ProprieteJauge.Tranches.Clear();
                        for (var i = 0; i < champsGraduations.Count; i++)
                        {
                            // Each tranche takes the colour of the next graduation. The last
                            // tranche has no next graduation, so it gets a null colour.
                            Color? nextColor = null;
                            if (i + 1 != champsGraduations.Count)
                            {
                                nextColor = champsGraduations[i + 1].Format;
                            }
                            // Each graduation becomes a tranche spread evenly from 0 to 100 by its
                            // position, using integer division. With 4 graduations the bounds are
                            // 0, 100/3 = 33, 200/3 = 66 and 300/3 = 100. The divisor is the number
                            // of graduations minus one, so this assumes more than one graduation.
                            var value = i * 100 / (champsGraduations.Count - 1);
                            this.ProprieteJauge.Tranches.Add(new Tranche(Convert.ToInt32(value), nextColor));
                        }
                    }
                    else
                    {
                        this.ProprieteJauge.Tranches.Clear();
                        for (var i = 0; i < champsGraduations.Count; i++)
                        {
                            ChampReport champ = champsGraduations[i];

                            Color? nextColor = null;
                            if (i + 1 != champsGraduations.Count)
                            {
                                nextColor = champsGraduations[i + 1].Format;
                            }
                            // Each bound is the graduation's name as an integer, divided by the
                            // high limit's name and scaled to a percentage. For example, 25 / 200
                            // * 100 = 12.5. Convert.ToInt32 then rounds half to even, which gives
                            // 12. Both names must parse as numbers, or Parse throws.
                            double value = int.Parse(champ.Nom) / double.Parse(champSeuilHaut.Nom) * 100;
                            this.ProprieteJauge.Tranches.Add(new Tranche(Convert.ToInt32(value), nextColor));
                        }
                    }
                }
#endif
            }
            // Owners are told loading is finished only after the type migration and role changes
            // above. This way every field is notified in its final list.
            foreach (ChampReport champ in GetChamps())
            {
                champ.OwnerChargementFini(isGuiFenetreEncours);
            }

            if (isGuiFenetreEncours)
            {
#if AUTRE_VERSION_REPORT
                // Upgrade des champs on segment vers les ChampSlicer
                foreach (ChampReport champReport in ChampListings.Where(x => x.AsChampSegment))
                {
                    // This migrates listing fields that were marked as slicers. Each gets a copy
                    // in the segment list with Fonction Segment, and the listing original loses
                    // its slicer marks.
                    ChampReport fabriqueChampReport = FabriqueChampReport.Fabriquer<ChampReport>(GetCategorieChampReport());
                    fabriqueChampReport.Copy(champReport, CopyArgs.Defaut);
                    fabriqueChampReport.IdentifiantSlicer = fabriqueChampReport.ChampsSlicerEnregistres;
                    fabriqueChampReport.Fonction = EnumFonction.Segment;
                    ChampSegments.Add(fabriqueChampReport);
                    champReport.AsChampSegment = false;
                    champReport.ChampsSlicerEnregistres = string.Empty;
                }

                // Listing sub-totals are moved into the report-level listing totals, with their
                // labels regenerated. A total is skipped when IsMemeTotal matches one already
                // present. The field's own sub-totals are then cleared.
                foreach (var champReport in ChampListings.Where(x => x.SousTotal.HasActif && x.TypeChampReport.IsAutoriserSousTotal))
                {
                    foreach (Total tot in champReport.SousTotal.Totaux)
                    {
                        tot.Libelle = ProprieteTotal.GetLibelle(tot.AgregationGenerale, false);
                        if (this.ProprieteListing.ProprieteTotalListing.Totaux.All(x => !IsMemeTotal(x, tot)))
                        {
                            this.ProprieteListing.ProprieteTotalListing.Totaux.Add(tot);
                        }
                    }
                    champReport.SousTotal.Totaux.Clear();
                }
#endif

                // Fields without a source and without an aggregation formula have the spreadsheet
                // fields in their formula replaced by report fields. A formula that fails to
                // interpret is left as it is.
                foreach (var champ in GetChampsReport(true, true, false).Where(x => x.ChampSource == null && x.AgregationFormule == EnumAgregationFormule.Aucune))
                {
                    var modeleFichier = Modele as ModeleFichier;
                    var retour = MyKernel.BI.Execution.Interpreteur.Interpreter(champ.TexteFormule, false, new ContainerGenerateurIdentifiantChamp(this), this, GetProjet(), modeleFichier != null ? OptionRegionaleHelper.GetNumberFormatInfo(modeleFichier) : null, modeleFichier != null ? OptionRegionaleHelper.GetDateTimeFormatInfo(modeleFichier) : null);
                    if (retour.IsOperationReussie)
                    {
                        RemplacerChampsTableur(champ, retour.Retour);
                    }
                }
            }

#if AUTRE_VERSION_REPORT
            if (TypeReport.IsIn(EnumTypeReport.Listing, EnumTypeReport.ListingTcd) && groupeDico.Contains(ConstantePersistance.CLE_COLUMN_CUBE))
            {
                // Legacy listing totals are stored under the column-cube key. They are appended to
                // the listing totals, with the position read separately. The position defaults to
                // Falsch when it is absent.
                retourAvecListErreur.AddRange(groupeDico.GetListAndRemove(ProprieteListing.ProprieteTotalListing.Totaux, false, args, ConstantePersistance.CLE_COLUMN_CUBE, null, x => new Total(GroupePersistantDicoExtentions.GetPropriete(x, ConstantePersistance.CLE_FIELD_IDENTIFIANT, null), false, EnumAgregation.Aucune)));
                ProprieteListing.ProprieteTotalListing.PositionTotal = groupeDico.GetProprieteAndRemove<EnumPositionElement>(ConstantePersistance.CLE_FIELD_POSITION, EnumPositionElement.Falsch);
            }
#endif

            // When the forced-hyperlink flag is set, every non-break field gets the sheet-name
            // hyperlink.
            if (groupeDico.GetProprieteAndRemove(ConstantePersistance.CLE_SUB_REPORT_FORCE_LIEN_HYPER_TEXTE, ConstantePersistance.CLE_SUB_REPORT_FORCE_LIEN_HYPER_TEXTE_NON, false))
            {
                foreach (ChampReport champ in GetChampsReport(true, false, false))
                {
                    champ.LienHypertexte = ConstantePersistance.CLE_SHEET_NAME;
                }
            }
#if AUTRE_VERSION_REPORT
            ProprieteTableauCroise.MettreADateFiltre(this);
            ProprieteListing.Corriger(this);
#endif
            // On TCP/IP execution, the file manager is rebuilt from its persisted group instead of
            // being generated from the source.
            if (args == EnumEnregistrerArgs.ExecutionTCPIP)
            {
                Gestionnaire = new GestionnaireFichierSource();

                var groupeGestionnaire = groupeDico.GetGroupeDicoAndRemove(Gestionnaire.Cle);
                if (groupeGestionnaire != null)
                {
                    Gestionnaire.Charger(groupeGestionnaire, args, isGuiFenetreEncours);
                }

            }
            // Translations run last, after all fields exist in their final lists. The calculated
            // fields of the source's model complement are translated too.
            if (!string.IsNullOrEmpty(IdentifiantLangueProjetEnCours))
            {
                foreach (ChampReport champ in GetChamps())
                {
                    champ.SetTraduction(IdentifiantLangueProjetEnCours, GetInternationalisationProjet());
                }
                if (Modele != null && Source != null)
                {
                    var complement = Source.GetComplementModele(Modele);
                    if (complement != null)
                    {
                        foreach (ChampCalculed champ in complement.MesChampsCalculed.ChampsCalculed)
                        {

                            champ.SetTraduction(IdentifiantLangueProjetEnCours, GetInternationalisationProjet());
                        }
                    }
                }
            }

            return retourAvecListErreur;
        }

        /// <summary>
        /// Enregistre la source et le modele avant l'enregistrement
        /// </summary>
        /// <param name="groupeDico">Le groupe dico à enregistrer</param>
        /// <param name="args">Argument d'enregistrement</param>
        private void PreEnregistrer(GroupePersistantDico groupeDico, EnumEnregistrerArgs args)
        {
            if (Source != null)
            {
                // The source name is written first. For a local source it is written again under
                // the same key below.
                groupeDico.AjouterValeur(Source.Nom, ConstantePersistance.CLE_DOSSIER_PUBLIED);

                // For a MySystem source outside report center, the published base comes from the
                // parent server configuration when there is one. Otherwise the value read at load
                // time is written back, so it survives a round trip.
                if (Source.IsMySystem == true && IsReportCenter == false)
                {
                    var sp = Source as SourceReportProjetBase;
                    if (sp != null)
                    {
                        var configurationServeurParent = sp.GetConfigurationServeur();
                        if (configurationServeurParent != null)
                        {
                            groupeDico.AjouterValeur(configurationServeurParent.Serveur
                                , ConstantePersistance.CLE_DOSSIER_PUBLIED_BASE);
                        }
                        else
                        {
                            groupeDico.AjouterValeur(_dossierPublishedBase,
                                ConstantePersistance.CLE_DOSSIER_PUBLIED_BASE);
                        }
                    }
                }

                if (Source.IsMySystem == true)
                {
                    if (DossierPublied != null)
                    {
                        groupeDico.AjouterValeur(DossierPublied.GetNomOriginal()
                            , ConstantePersistance.CLE_LIST_DOSSIER_PARENT);
                    }
                    if (Modele != null)
                    {
                        groupeDico.AjouterValeur(Modele.Identifiant, ConstantePersistance.CLE_IDENTIFIANT_MODELE);
                        groupeDico.AjouterValeur(Modele.GetModelName()
                            , ConstantePersistance.CLE_NOM_ORIGNAL_MODELE);
                    }
                }
            }

#if SOURCE_LOCALE_AUTRE_STRUCTURE
            if (Source != null)
            {
                var ss = Source as SourceReportLocale;
                if (ss != null)
                {
                    // For a local source, the model identifier is written when it is non-empty.
                    // Otherwise the source name stands in under the model identifier key.
                    groupeDico.AjouterValeur(ss.Nom, ConstantePersistance.CLE_DOSSIER_PUBLIED);
                    if (!string.IsNullOrEmpty(Modele.Identifiant))
                    {
                        groupeDico.AjouterValeur(Modele.Identifiant, ConstantePersistance.CLE_IDENTIFIANT_MODELE);
                    }
                    else
                    {
                        groupeDico.AjouterValeur(ss.Nom, ConstantePersistance.CLE_IDENTIFIANT_MODELE);
                    }
                }
            }
#endif


            // On TCP/IP execution, the model identifier is written for any source type, possibly a
            // second time.
            if (args == EnumEnregistrerArgs.ExecutionTCPIP && Modele != null)
            {
                groupeDico.AjouterValeur(Modele.Identifiant, ConstantePersistance.CLE_IDENTIFIANT_MODELE);
            }
        }

        /// <summary>
        /// Enregistre les filtres, les sous reports et le gestionnaire de fichier
        /// </summary>
        /// <param name="groupeDico">Le groupe dico à enregistrer</param>
        /// <param name="args">Argument d'enregistrement</param>
        private void PostEnregistrer(GroupePersistantDico groupeDico, EnumEnregistrerArgs args)
        {
            EnregistrerFiltres(FiltreWhere, groupeDico, ConstantePersistance.CLE_GROUP_FILTERS, args);
            EnregistrerFiltres(FiltreHaving, groupeDico, ConstantePersistance.CLE_GROUP_FILTERS_HAVING, args);
            // Sub-reports are keyed by their index in invariant culture, so the keys end in 0, 1,
            // 2 and so on. Reordering SousReportList changes the keys they are saved under.
            for (var i = 0; i < SousReportList.Count; i++)
            {
                groupeDico.AjouterIEnregistrable(args, SousReportList[i], false,
                    ConstantePersistance.CLE_SUB_REPORT + i.ToString(CultureInfo.InvariantCulture));
            }

            if (args == EnumEnregistrerArgs.ExecutionTCPIP)
            {
                // This is where the file manager is lazily generated and then saved as its own
                // group. The returned error result is not checked; only a null manager skips the
                // save.
                GenererGestionnaireFichier();
                if (Gestionnaire != null)
                {
                    var dicoGestionnaire = new GroupePersistantDico(Gestionnaire.Cle);
                    Gestionnaire.Enregistrer(dicoGestionnaire, args);
                    groupeDico.Add(dicoGestionnaire);
                }
            }
        }

        /// <summary>
        /// Cette methode est appelée apres une copie pour rattacher les champs, filtres et totaux a ce report.
        /// </summary>
        private void PostCopy()
        {
            // Field owners are switched to this report first. MettreAJourChampsFiltre then looks
            // fields up through this report, so it finds the copied fields rather than those of
            // the source report.
            foreach (ChampReport champ in GetChamps())
            {
                champ.ChangeOwner(this, false);
            }

            if (FiltreWhere != null)
            {
                foreach (Filtre filtre in FiltreWhere.Enumerer().OfType<Filtre>())
                {
                    filtre.ChangerOwner(this);
                    MettreAJourChampsFiltre(filtre);
                }
            }

            if (FiltreHaving != null)
            {
                foreach (Filtre filtre in FiltreHaving.Enumerer().OfType<Filtre>())
                {
                    filtre.ChangerOwner(this);
                    MettreAJourChampsFiltre(filtre);
                }
            }


            ProprieteListing.ProprieteTotalListing.Totaux.ForEach(AffecterOwnerTotalListing);
            this.ProprieteTableauCroise.ProprieteTotalEnColonne.Totaux.ForEach(AffecterOwnerTotalColonne);
            this.ProprieteTableauCroise.ProprieteTotalEnLigne.Totaux.ForEach(AffecterOwnerTotalLigne);


            if (IsMultiReport && ((ModeleMultiReport)Modele) != null)
            {
                // The multi-report model is cloned and re-attached to this report so the copy does
                // not share it with the original. Field sources are then rebound by identifier to
                // the clone's fields. Fields whose source is not found keep the old reference.
                var newModele = Cloneur.Cloner<ModeleMultiReport>((ModeleMultiReport)Modele);
                Modele = newModele;
                ((ModeleMultiReport)Modele).SetReport(this);

                var lstChampDestination = EnumererChampSource<Champ>(string.Empty).ToList();
                // Mettre a jour les champs source de chaque sous report
                foreach (ChampReport champReport in GetChampsReport(false, true, false).Where(x => x.ChampSource != null))
                {
                    Champ newChampSource = lstChampDestination.GetByIdentifiant(champReport.ChampSource.Identifiant);
                    if (newChampSource != null)
                    {
                        champReport.ChampSource = newChampSource;
                    }
                }

                // Only a SourceMultiReport is rebuilt on the cloned model. Other source types stay
                // shared with the original.
                if (Source is SourceMultiReport)
                {
                    Source = new SourceMultiReport(this, newModele);
                }
            }

        }

        /// <summary>
        /// Permet de copier les données d'un élément.
        /// </summary>
        /// <param name="elementACopier">L'élément à partir du quelle on doit copier.</param>
        /// <param name="copyArgs">Les paramètres pour la copie.</param>
        public override void Copy(ICopyable elementACopier, CopyArgs copyArgs)
        {
            base.Copy(elementACopier, copyArgs);
            ReportExecutableBase copierDepuis = elementACopier as ReportExecutableBase;
            if (copierDepuis == null)
            {
                throw new InterneException("Il est impossible de copier le type " + elementACopier.GetType() + " dans le type " + GetType());
            }
            IdentifiantTblCroiseDynamique = copierDepuis.IdentifiantTblCroiseDynamique;
            ProprieteGenerale.Copy(copierDepuis.ProprieteGenerale, copyArgs);
            if (copyArgs.IsAvecChamp)
            {
                Cloneur.CopyList(ChampSegments, copierDepuis.ChampSegments, copyArgs);
            }

            IdentifiantGraphique = copierDepuis.IdentifiantGraphique;
            IdentifiantReelGraphique = copierDepuis.IdentifiantReelGraphique;
            TypeReport = copierDepuis.TypeReport;
            ManagerReport = copierDepuis.ManagerReport;
            // The backing field is copied directly, because the property getter on a multi-report
            // reads from sub-reports instead.
            _IdentifiantLangueProjetEnCours = copierDepuis._IdentifiantLangueProjetEnCours;
            if (copyArgs.IsAvecChamp)
            {
                Cloneur.CopyList(ChampLignes, copierDepuis.ChampLignes, copyArgs);
            }

            if (copyArgs.IsAvecChamp)
            {
                Cloneur.CopyList(ChampColonnes, copierDepuis.ChampColonnes, copyArgs);
            }

            if (copyArgs.IsAvecChamp)
            {
                Cloneur.CopyList(ChampListings, copierDepuis.ChampListings, copyArgs);
            }

            if (copyArgs.IsAvecChamp)
            {
                Cloneur.CopyList(ChampCellules, copierDepuis.ChampCellules, copyArgs);
            }

            if (copyArgs.IsAvecChamp)
            {
                Cloneur.CopyList(ChampSeuilBas, copierDepuis.ChampSeuilBas, copyArgs);
            }

            if (copyArgs.IsAvecChamp)
            {
                Cloneur.CopyList(ChampSeuilHaut, copierDepuis.ChampSeuilHaut, copyArgs);
            }

            if (copyArgs.IsAvecChamp)
            {
                Cloneur.CopyList(ChampRuptures, copierDepuis.ChampRuptures, copyArgs);
            }

            if (copyArgs.IsAvecChamp)
            {
                Cloneur.CopyList(ChampListeDeroulantes, copierDepuis.ChampListeDeroulantes, copyArgs);
            }

            if (copyArgs.IsAvecChamp)
            {
                Cloneur.CopyList(ChampInvites, copierDepuis.ChampInvites, copyArgs);
            }

            if (copyArgs.IsAvecChamp)
            {
                Cloneur.CopyList(ChampIndicateurs, copierDepuis.ChampIndicateurs, copyArgs);
            }

            if (copyArgs.IsAvecChamp)
            {
                Cloneur.CopyList(ChampMaitre, copierDepuis.ChampMaitre, copyArgs);
            }

            // Sub-reports are copied whatever copyArgs.IsAvecChamp says. Field lists are copied
            // only when it is true.
            Cloneur.CopyList(SousReportList, copierDepuis.SousReportList, copyArgs);
            FiltreWhere.Copy(copierDepuis.FiltreWhere, copyArgs);
            FiltreHaving.Copy(copierDepuis.FiltreHaving, copyArgs);
            ProprieteListing.Copy(copierDepuis.ProprieteListing, copyArgs);
            ProprieteGraphique.Copy(copierDepuis.ProprieteGraphique, copyArgs);
            ProprieteJauge.Copy(copierDepuis.ProprieteJauge, copyArgs);
            ProprieteTableauCroise.Copy(copierDepuis.ProprieteTableauCroise, copyArgs);
            ProprieteListe.Copy(copierDepuis.ProprieteListe, copyArgs);
            IsMultiReport = copierDepuis.IsMultiReport;
            ProprieteMultiReport.Copy(copierDepuis.ProprieteMultiReport, copyArgs);
            DispositionEntete = copierDepuis.DispositionEntete;
            IsSousReport = copierDepuis.IsSousReport;
            // These assignments copy references, so the copy and the original use the same
            // DossierPublied, Modele, Source and Gestionnaire. PostCopy replaces the model only
            // for multi-reports.
            DossierPublied = copierDepuis.DossierPublied;
            Modele = copierDepuis.Modele;
            Source = copierDepuis.Source;
            Gestionnaire = copierDepuis.Gestionnaire;
            Nom = copierDepuis.Nom;
            IsConsolidation = copierDepuis.IsConsolidation;
            MessageAvertissement = copierDepuis.MessageAvertissement;
            // PostCopy must run after every list and filter has been copied, since it re-owns and
            // rebinds all of them.
            PostCopy();
        }

        /// <summary>
        /// Méthode qui réinitialise les propriétés automatisées.
        /// </summary>
        protected override void Initialiser()
        {
            base.Initialiser();
            IdentifiantTblCroiseDynamique = string.Empty;
            ProprieteGenerale = new ProprieteGenerale(this);
            ChampSegments = new List<ChampReport>();
            IdentifiantGraphique = string.Empty;
            IdentifiantReelGraphique = string.Empty;
            // A freshly initialised report is a cross table. Every field list and both filter
            // roots start empty, never null.
            TypeReport = EnumTypeReport.TableauCroise;
            _IdentifiantLangueProjetEnCours = null;
            ChampLignes = new List<ChampReport>();
            ChampColonnes = new List<ChampReport>();
            ChampListings = new List<ChampReport>();
            ChampCellules = new List<ChampReport>();
            ChampSeuilBas = new List<ChampReport>();
            ChampSeuilHaut = new List<ChampReport>();
            ChampRuptures = new List<ChampReport>();
            ChampListeDeroulantes = new List<ChampReport>();
            ChampInvites = new List<ChampReport>();
            ChampIndicateurs = new List<ChampReport>();
            ChampMaitre = new List<ChampReport>();
            SousReportList = new List<ReportExecutableBase>();
            FiltreWhere = new FiltreGroupe(ConstantePersistance.CLE_RACINE, null);
            FiltreHaving = new FiltreGroupe(ConstantePersistance.CLE_RACINE, null);
            ProprieteListing = new ProprieteListing();
            ProprieteGraphique = new ProprieteGraphique();
            ProprieteJauge = new ProprieteJauge();
            ProprieteTableauCroise = new ProprieteTableauCroise();
            ProprieteListe = new ProprieteListe();
            IsMultiReport = false;
            ProprieteMultiReport = new ProprieteMultiReport(this);
            DispositionEntete = EnumDispositionEnteteTableau.Aucun;
            IsSousReport = false;
            DossierPublied = null;
            Modele = null;
            Nom = null;
            IsConsolidation = false;
            MessageAvertissement = string.Empty;
        }

        /// <summary>
        /// Identifiant de classe
        /// </summary>
        public override string Cle
        {
            get { return ConstantePersistance.CLE_STRUCTURE_REPORT; }
        }

        private ChampReport FabriquerChampReport(GroupePersistantDico groupePersistantDico)
        {
            return FabriqueChampReport.Fabriquer<ChampReport>(this);
        }

        private void AffecterOwnerTotalListing(Total total)
        {
            total.Owner = this;
        }

        private void AffecterOwnerTotalColonne(Total total)
        {
            total.Owner = this;
        }

        private void AffecterOwnerTotalLigne(Total total)
        {
            total.Owner = this;
        }
    }
}
