namespace MyBuilder.BI.BI.Classe
{
    using MyBuilder.Engine.Execution;
    using MyBuilder.Engine.Interface;
    using MyBuilder.Engine.MyEnum;
    using MyCore.FW.Classe;
    using MyCore.FW.Helper;
    using MyException.FW.Classe;
    using MyKernel.BI.Attribut;
    using MyKernel.BI.BI.Classe;
    using MyKernel.BI.BI.Helper;
    using MyKernel.BI.BI.Interface;
    using MyKernel.BI.BI.MyEnum;
    using MyKernel.BI.Execution.Classe;
    using MyKernel.BI.Execution.Formule.Helper;
    using MyKernel.BI.Execution.Interface;
    using MyKernel.BI.Helper;
    using MyKernel.BI.Moteur;
    using MyKernel.BI.Moteur.MyEnum;
    using MyPersistance.FW.Persistance.Classe;
    using MyPersistance.FW.Persistance.Interface;
    using MyTableur.FW.FW.Interface;
    using MyTableur.FW.FW.MyEnum;
    using MyTranslation.FW;
    using MyTranslation.FW.MyEnum;
    using MyBuilder.BI.BI.MyEnum;
    using System;
    using System.Collections.Generic;
    using System.Drawing;
    using System.Globalization;
    using System.Linq;
    using System.Text;

    /// <summary>
    /// Représente les champs calculés d'un <see cref="ReportExecutableBase"/>.
    /// </summary>
    public partial class ChampReport : ChampCalculed, IReadOnlyChampRupture, IChampDimensionSimple, IChampPodium, IChampSousTotal, IChampTriAvecCalcul, IChampMiseEnForme, IChampListingSousTotal, IChampIndicateurSousTotal, IChampIndicateur, IChampDifferenceVariation, IChampKPI, IChampMaitreDetail
    {
        #region Champs

        private String _NomChampSource;
        private Boolean _IsActif;
        private Boolean _IsActifPourGraphique;
        private EnumFonction _Fonction;
        private readonly ProprieteTotal _SousTotal;
        private Boolean _IsPodium;
        private Podium _Podium;
        private Boolean _IsInsertRow;
        private Boolean _IsPourcentage;
        private Boolean _IsCumul;
        private Boolean _IsDifference;
        private Boolean _IsVariation;
        private Boolean _IsRang;
        private Boolean _IsRangParLeBas;
        private OperationIndicateur _Rang;
        private OperationIndicateur _Pourcentage;
        private OperationIndicateur _Cumul;
        private OperationIndicateur _VariationDifference;
        private List<Alerte> _Alertes;
        private Boolean _IsAfficherValeurAlertes;
        private Boolean _IsModePlan;
        private Boolean _IsZoneListing;
        private String _NomZoneListing;
        private Boolean _IsAddSlicer;
        private String _NomSlicer;
        private String _IdentifiantSlicer;
        private Boolean _IsInGraph;
        private Color _Color;
        private Int32 _WidthChamp;
        private Int32 _HeightChamp;

        private EnumRupture _TypeRupture;
        private Boolean _IsFormatInclutTotal;
        [ProprieteAutomatized("CustomFieldFormat", ValeurParDefaut = "$new Format()$", TypeDeCopie = EnumCasDeCopie.TypeDObjet)]
        private Format _Format;

        private String _MessageAvertissement;
        private Boolean _IsSegmentALaLigne;
        private LibelleFormule _LibelleFormule;

        private Boolean _IsUseFormatPersonnalisation;
        #endregion Champs

        #region Constructors

        /// <summary>
        /// Initialise une nouvelle instance de la classe <see cref="ChampReport"/>.
        /// </summary>
        protected ChampReport()
            : base(Guid.NewGuid().ToString(), String.Empty, String.Empty, null, null)
        {
            _SousTotal = new ProprieteTotal(EnumTypeTotal.SousTotal);
        }

        /// <summary>
        /// Initialise une nouvelle instance de la classe <see cref="ChampReport"/>.
        /// </summary>
        /// <param name="report">Le report propriétaire.</param>
        protected ChampReport(ReportExecutableBase report)
            : base(GenerateurIdentifiant.GenererIdentifiant<IChampBase>(report, true, String.Empty), String.Empty, String.Empty, null, report)
        {
            this._ReportOwner = report;
            this._SousTotal = new ProprieteTotal(EnumTypeTotal.SousTotal);
        }

        /// <summary>
        /// Initialise une nouvelle instance de la classe <see cref="ChampReport"/> basé sur un champ existant.
        /// </summary>
        /// <param name="champSource">Le champ source.</param>
        /// <param name="report">Le report propriétaire.</param>
        protected ChampReport(Champ champSource, ReportExecutableBase report)
            : this(champSource, report, champSource.TexteFormule.Langue)
        {
        }

        /// <summary>
        /// Initialise une nouvelle instance de la classe <see cref="ChampReport"/> basé sur un champ existant.
        /// </summary>
        /// <param name="champSource">Le champ source.</param>
        /// <param name="report">Le report propriétaire.</param>
        /// <param name="langue">Le langue d'initialisation de la formule.</param>
        private ChampReport(Champ champSource, ReportExecutableBase report, EnumLangue langue)
            : base(GenerateurIdentifiant.GenererIdentifiant<IChampBase>(report, true, Champ.IdentifiantParDefaut), String.Empty, champSource.Nom, null, report)
        {
            _ReportOwner = report;
            _SousTotal = new ProprieteTotal(EnumTypeTotal.SousTotal);

            ChampSource = champSource;
            Masque = ChampSource.Masque;
            Type = ChampSource.Type;
            TexteFormule.SetTexte(InterpreteurChampHelper.InterpreterChamp(champSource), langue, Owner);
            Tri = Cloneur.Cloner(ChampSource.Tri);
            Qualification = ChampSource.Qualification;
            Agregation = ChampSource.Agregation;

            var reportProxy = ChampSource as ChampReport;
            if (reportProxy != null)
            {
                Type = reportProxy.TypeAvecAgregation;
                if (ChampSource.Agregation.IsAgreged())
                {
                    Qualification = EnumQualification.Indicateur;
                    Agregation = EnumAgregation.Somme;
                }
            }
        }

        /// <summary>
        /// Initialise une nouvelle instance de la classe <see cref="ChampReport"/>.
        /// </summary>
        /// <param name="report">Le report propriétaire.</param>
        /// <param name="qualification">La qualification du champ.</param>
        protected ChampReport(ReportExecutableBase report, EnumQualification qualification)
            : base(GenerateurIdentifiant.GenererIdentifiant<IChampBase>(report, true, Champ.IdentifiantParDefaut), String.Empty, NomHelper.NouveauNom(report.GetChampsReport(true, true, false), Traduction.rs_Champ, false), null, report)
        {
            _ReportOwner = report;
            ChampSource = null;
            EnumChamp type = qualification == EnumQualification.Indicateur
                                ? EnumChamp.Decimal
                                : EnumChamp.Texte;
            this.Masque = FabriqueMasqueAffichage.ParDefaut(type);
            Type = type;
            Qualification = qualification;
            _SousTotal = new ProprieteTotal(EnumTypeTotal.SousTotal);
        }
        #endregion Constructors

        #region Méthodes support

        /// <summary>
        /// Fabrique un champ report de type champ report.
        /// </summary>
        public static void InitialiserFabrique()
        {
            EnumCategorieChampReport cat = EnumCategorieChampReport.ChampReport;
            FabriqueChampReport.Initialiser(cat, () => new ChampReport());
            FabriqueChampReport.Initialiser(cat, (report) => new ChampReport(report));
            FabriqueChampReport.Initialiser(cat, (Champ champSource, ReportExecutableBase report) => new ChampReport(champSource, report));
            FabriqueChampReport.Initialiser(cat, (ReportExecutableBase report, EnumQualification qualification) => new ChampReport(report, qualification));
            FabriqueChampReport.Initialiser(cat, (champSource, report, langue) => new ChampReport(champSource, report, langue));
            Alerte.InitialiseFabrique();
        }

        public override string LibellePourFormule(IChampOwner gestionnaire)
        {
            if (gestionnaire.IsAjouterDoubleCrochet(this))
            {
                return base.LibellePourFormule(gestionnaire);
            }

            // In a sub-report, the label for a formula is followed by the report name in parentheses,
            // unless the owner asks for double brackets.
            if (_ReportOwner.IsSousReport)
            {
                return base.LibellePourFormule(gestionnaire) + "(" + _ReportOwner.Nom + ")";
            }
            return base.LibellePourFormule(gestionnaire);
        }
        #endregion Méthodes support

        #region Propriétés automatisées

        [ProprieteAutomatized("IsActif", CleGray = "IsChecked", ValeurParDefaut = true)]
        public Boolean IsActif
        {
            get
            {
                return _IsActif;
            }
            set
            {
                _IsActif = value;
            }
        }

        [ProprieteAutomatized("IsActifForGraph", ValeurParDefaut = true)]
        public Boolean IsActifPourGraphique
        {
            get
            {
                return _IsActifPourGraphique;
            }
            set
            {
                _IsActifPourGraphique = value;
            }
        }

        [ProprieteAutomatized("Function", CleGray = "Fonction", NomFonctionConvertionGrayPink = "ConvertEnumFonctionGrey", ValeurParDefaut = EnumFonction.Listing)]
        public EnumFonction Fonction
        {
            get
            {
                return _Fonction;
            }
            set
            {
                _Fonction = value;
            }
        }

        #region SousTotaux

        [ProprieteAutomatized("",
                                ValeurParDefaut = "",
                                TypeDeCopie = EnumCasDeCopie.TypeDObjet,
                                IsInitialiser = false)]
        public ProprieteTotal SousTotal
        {
            get
            {
                return _SousTotal;
            }
        }

        /// <summary>
        /// Obtient une valeur indiquant s'il y a une propriété de sous total.
        /// </summary>
        public Boolean HasSousTotal
        {
            get
            {
                return this.SousTotal.Totaux.Any();
            }
        }

        /// <summary>
        /// Retourne la position du sous total.
        /// </summary>
        /// <returns></returns>
        public EnumPositionElement GetPositionSousTotal()
        {
            return this.SousTotal.PositionTotal;
        }

        #endregion SousTotaux

        #region Podium

        [ProprieteAutomatized("IsPodium", ValeurParDefaut = false)]
        public Boolean IsPodium
        {
            get
            {
                return _IsPodium;
            }
            set
            {
                _IsPodium = value;
            }
        }

        [ProprieteAutomatized("", ValeurParDefaut = "$CreerPodium()$", TypeDeCopie = EnumCasDeCopie.TypeDObjet)]
        public Podium Podium
        {
            get
            {
                return _Podium;
            }
            private set
            {
                _Podium = value;
            }
        }

        public IReadOnlyPodium GetPodium()
        {
            return this.Podium;
        }
        #endregion Podium

        [ProprieteAutomatized("IsInsertRow", CleGray = "IsInsererLigne", ValeurParDefaut = false)]
        private Boolean IsInsertRow
        {
            get
            {
                return this._IsInsertRow;
            }
            set
            {
                this._IsInsertRow = value;
            }
        }

        #region Indicateur

        [ProprieteAutomatized("IsPourcent", CleGray = "IsPourcentage", ValeurParDefaut = false)]
        public Boolean IsPourcentage
        {
            get
            {
                return _IsPourcentage;
            }
            set
            {
                _IsPourcentage = value;
            }
        }

        [ProprieteAutomatized("IsCumul", ValeurParDefaut = false)]
        public Boolean IsCumul
        {
            get
            {
                return _IsCumul;
            }
            set
            {
                _IsCumul = value;
            }
        }

        [ProprieteAutomatized("IsDifference", ValeurParDefaut = false)]
        public Boolean IsDifference
        {
            get
            {
                return _IsDifference;
            }
            set
            {
                _IsDifference = value;
            }
        }

        [ProprieteAutomatized("IsVariation", ValeurParDefaut = false)]
        public Boolean IsVariation
        {
            get
            {
                return _IsVariation;
            }
            set
            {
                _IsVariation = value;
            }
        }

        [ProprieteAutomatized("IsRank", ValeurParDefaut = false)]
        public Boolean IsRang
        {
            get
            {
                return _IsRang;
            }
            set
            {
                _IsRang = value;
            }
        }

        [ProprieteAutomatized("IsByTheBottomRank", ValeurParDefaut = false)]
        public Boolean IsRangParLeBas
        {
            get
            {
                return _IsRangParLeBas;
            }
            set
            {
                _IsRangParLeBas = value;
            }
        }

        [ProprieteAutomatized(ValeurParDefaut = "$new OperationIndicateur(() => EnumOperation.Rang)$",
                                TypeDeCopie = EnumCasDeCopie.TypeDObjet,
                                ConditionCharger = "IsRang",
                                ConditionEnregistrer = "IsRang")]
        public OperationIndicateur Rang
        {
            get
            {
                return _Rang;
            }
            private set
            {
                _Rang = value;
            }
        }

        public IReadOnlyOperationIndicateur GetRang()
        {
            return Rang;
        }

        [ProprieteAutomatized(ValeurParDefaut = "$new OperationIndicateur(() => EnumOperation.Pourcentage)$",
                                TypeDeCopie = EnumCasDeCopie.TypeDObjet,
                                ConditionCharger = "IsPourcentage || IsGroupePourcentage(groupe)",
                                ConditionEnregistrer = "IsPourcentage")]
        public OperationIndicateur Pourcentage
        {
            get
            {
                return _Pourcentage;
            }
            private set
            {
                _Pourcentage = value;
            }
        }

        public IReadOnlyOperationIndicateur GetPourcentage()
        {
            return Pourcentage;
        }

        [ProprieteAutomatized(ValeurParDefaut = "$new OperationIndicateur(() => EnumOperation.Cumul)$",
            TypeDeCopie = EnumCasDeCopie.TypeDObjet,
            ConditionCharger = "IsCumul || IsGroupeCumul(groupe)",
            ConditionEnregistrer = "IsCumul")]
        public OperationIndicateur Cumul
        {
            get
            {
                return _Cumul;
            }
            private set
            {
                _Cumul = value;
            }
        }

        public IReadOnlyOperationIndicateur GetCumul()
        {
            return Cumul;
        }

        [ProprieteAutomatized(ValeurParDefaut = "$new OperationIndicateur(() => IsVariation ? EnumOperation.Variation : EnumOperation.Difference)$",
                                TypeDeCopie = EnumCasDeCopie.TypeDObjet,
                                ConditionCharger = "IsDifference || IsVariation || IsGroupeDifVar(groupe)",
                                ConditionEnregistrer = "IsDifference || IsVariation")]
        public OperationIndicateur VariationDifference
        {
            get
            {
                return _VariationDifference;
            }
            private set
            {
                _VariationDifference = value;
            }
        }

        public IReadOnlyOperationIndicateur GetVariationDifference()
        {
            return VariationDifference;
        }
        #endregion Indicateur

        #region Alert

        [ProprieteAutomatized("Alerts", CleGray = "Alertes", ValeurParDefaut = "$d => FabriqueAlerte.Fabriquer<Alerte>(this)$", TypeDeCopie = EnumCasDeCopie.ListeDObjet)]
        public List<Alerte> Alertes
        {
            get
            {
                return _Alertes;
            }
            private set
            {
                _Alertes = value;
            }
        }

        public IReadOnlyCollection<IAlerte> GetAlertes()
        {
            return Alertes;
        }

        [ProprieteAutomatized("IsShowValue", ValeurParDefaut = true)]
        public Boolean IsAfficherValeurAlertes
        {
            get
            {
                return _IsAfficherValeurAlertes;
            }
            set
            {
                _IsAfficherValeurAlertes = value;
            }
        }
        #endregion Alert

        [ProprieteAutomatized("HasDrillUpDown", ValeurParDefaut = false)]
        public Boolean IsModePlan
        {
            get
            {
                return _IsModePlan;
            }
            set
            {
                _IsModePlan = value;
            }
        }

        [ProprieteAutomatized("HasListingZone", CleGray = "HasZoneListing", ValeurParDefaut = false)]
        public Boolean IsZoneListing
        {
            get
            {
                return _IsZoneListing;
            }
            set
            {
                _IsZoneListing = value;
            }
        }

        [ProprieteAutomatized("NameListingZone", CleGray = "NomZoneListing", ValeurParDefaut = "")]
        public String NomZoneListing
        {
            get
            {
                return _NomZoneListing;
            }
            set
            {
                _NomZoneListing = value;
            }
        }

        [ProprieteAutomatized("IsAddSlicer", CleGray = "IsAjouterSlicer", ValeurParDefaut = false)]
        internal Boolean IsAddSlicer
        {
            get
            {
                return this._IsAddSlicer;
            }
            set
            {
                this._IsAddSlicer = value;
            }
        }

        [ProprieteAutomatized("NameSlicer", CleGray = "NomSlicer", ValeurParDefaut = "")]
        internal String NomSlicer
        {
            get
            {
                return _NomSlicer;
            }
            set
            {
                _NomSlicer = value;
            }
        }

        [ProprieteAutomatized("IdSlicer", ValeurParDefaut = "")]
        public String IdentifiantSlicer
        {
            internal get
            {
                return _IdentifiantSlicer;
            }
            set
            {
                _IdentifiantSlicer = value;
            }
        }

        [ProprieteAutomatized("IsInGraph", CleGray = "IsDansLeGraphe", ValeurParDefaut = true)]
        private Boolean IsInGraph
        {
            get
            {
                return _IsInGraph;
            }
            set
            {
                _IsInGraph = value;
            }
        }

        [ProprieteAutomatized("Color", CleGray = "Couleur", NomFonctionConvertionGrayPink = "ConvertisseurGrayHelper.ConvertColorGrey", ValeurParDefaut = "$Color.Black$")]
        internal Color Color
        {
            get
            {
                return _Color;
            }
            private set
            {
                _Color = value;
            }
        }

        [ProprieteAutomatized("WidthField", CleGray = "LargeurChamp", ValeurParDefaut = 0)]
        private Int32 WidthChamp
        {
            get
            {
                return _WidthChamp;
            }
            set
            {
                _WidthChamp = value;
            }
        }

        [ProprieteAutomatized("HeightField", CleGray = "HauteurChamp", ValeurParDefaut = 0)]
        private Int32 HeightChamp
        {
            get
            {
                return _HeightChamp;
            }
            set
            {
                _HeightChamp = value;
            }
        }

        [ProprieteAutomatized("BreakingType", CleGray = "Type",
                                NomFonctionConvertionGrayPink = "ConvertEnumRuptureGrey",
                                ValeurParDefaut = EnumRupture.None)]
        public EnumRupture Rupture
        {
            get
            {
                return _TypeRupture;
            }
            set
            {
                _TypeRupture = value;
            }
        }

        public String NomChampPourTitreRupture
        {
            get
            {
                return '[' + Nom + ']';
            }
        }

        internal IReadOnlyList<Total> GetTotaux()
        {
            return SousTotal.Totaux;
        }

        public IEnumerable<IReadOnlyTotal> ReadOnlyTotaux
        {
            get
            {
                return GetTotaux();
            }
        }

        IEnumerable<IReadOnlyTotal> IChampSousTotal.ReadOnlyTotauxMoteur
        {
            get
            {
                return ReadOnlyTotaux;
            }
        }

        Boolean IChampSousTotal.IsSousTotalMoteur
        {
            get
            {
                // The engine also treats the field as subtotalled when it is sorted on an
                // indicator, even with no total defined.
                return SousTotal.Totaux.Any() || Tri.TypeTri == EnumTri.Indicateur;
            }
        }

        [ProprieteAutomatized("IsFormatTotal", ValeurParDefaut = false)]
        public Boolean IsFormatInclutTotal
        {
            get
            {
                return _IsFormatInclutTotal;
            }
            set
            {
                _IsFormatInclutTotal = value;
            }
        }

        public IReadOnlyFormat FormatPersonnalised
        {
            get
            {
                return _Format;
            }
        }

        #endregion Propriétés

        #region Propriétés et méthodes dérivées

        public override Boolean IsChampReport
        {
            get
            {
                return true;
            }
        }

        public override EnumChamp Type
        {
            get
            {
                // A linked source field decides the type. Without one, the compiled formula
                // decides it, and only after that the stored type.
                if (ChampSource != null)
                {
                    return ChampSource.TypeAvecAgregation;
                }
                if (this.FormuleTelbeZa != null)
                {
                    return this.FormuleTelbeZa.TypeRetour;
                }
                return base.Type;
            }
        }

        public override EnumChamp TypeAvecAgregation
        {
            get
            {
                // A rank always returns an integer, whatever the type of the source.
                if (IsRang)
                {
                    return EnumChamp.Entier;
                }
                return base.TypeAvecAgregation;
            }
        }

        public override EnumChamp GetTypeRetourCalculateur()
        {
            return TypeAvecAgregation;
        }

        [ProprieteAutomatized(IsPersistant = false, ValeurParDefaut = "")]
        public String MessageAvertissement
        {
            get
            {
                return _MessageAvertissement;
            }
            set
            {
                _MessageAvertissement = value;
            }
        }

        [ProprieteAutomatized("IsSlicerToLine", ValeurParDefaut = false)]
        public Boolean IsSegmentALaLigne
        {
            get
            {
                return _IsSegmentALaLigne;
            }
            set
            {
                _IsSegmentALaLigne = value;
            }
        }

        [ProprieteAutomatized(IsPersistant = false, IsCopyable = false, ValeurParDefaut = "$new LibelleFormule(this)$")]
        public LibelleFormule LibelleFormule
        {
            get
            {
                return this._LibelleFormule;
            }
            private set
            {
                this._LibelleFormule = value;
            }
        }

        public override EnumGeolocalisation ReferentielLocalisation
        {
            get
            {
                return ChampSource?.ReferentielLocalisation ?? EnumGeolocalisation.Aucune;
            }
            set
            {
                if (ChampSource != null)
                {
                    ChampSource.ReferentielLocalisation = value;
                }
            }
        }

        public override EnumPays PaysReferenceLocalisation
        {
            get
            {
                return ChampSource?.PaysReferenceLocalisation ?? EnumPays.FR;
            }
            set
            {
                if (ChampSource != null)
                {
                    ChampSource.PaysReferenceLocalisation = value;
                }
            }
        }

        public override Champ ChampReferenceLocalisation
        {
            get
            {
                return ChampSource?.ChampReferenceLocalisation;
            }
            set
            {
                if (this.ChampSource != null)
                {
                    this.ChampSource.ChampReferenceLocalisation = value;
                }
            }
        }

        /// <summary>
        /// Crée un podium simple.
        /// </summary>
        /// <returns></returns>
        protected virtual Podium CreerPodium()
        {
            return new Podium(this);
        }

        public override ITriBase InstancierTri(EnumTri typeTri)
        {
            switch (typeTri)
            {
                case EnumTri.Indicateur:
                    return new TriSurIndicateur();

                case EnumTri.FixerZone:
                    return new TriFixerZone();

                default:
                    return base.InstancierTri(typeTri);
            }
        }

        public ITriSurIndicateur GetTriSurIndicateur()
        {
            return this.Tri as TriSurIndicateur;
        }

        public ITriFixerZone GetTriFixerZone()
        {
            return this.Tri as TriFixerZone;
        }

        /// <summary>
        /// Remplace les nom gray par l'identifiant du champ
        /// </summary>
        /// <param name="texteOrigine"></param>
        /// <returns></returns>
        protected override string RemplacerNomChampGrayParIdentifiant(String texteOrigine, EnumLangue langue)
        {
            var nomsChamps = TexteFormuleHelper.RechercherChampsDansFormule(texteOrigine, false).Select(tC => tC.Item1).ToList();
            var champsUtilises = nomsChamps.Select(nom => Owner.GetChampDestByNom<Champ>(nom)).ToList();
            // Field names are replaced by the destination identifiers only if every referenced
            // field resolves and the formula is not aggregated. Otherwise each name is looked up
            // among the source fields, and names that are not found stay as they are.
            if (champsUtilises.All(c => c != null) && AgregationFormule == EnumAgregationFormule.Aucune)
            {
                foreach (var champs in champsUtilises)
                {
                    texteOrigine = StringHelper.Remplacer(texteOrigine,
                                                          StringHelper.AjouterCrochet(champs.Nom),
                                                          StringHelper.AjouterCrochet(champs.Identifiant),
                                                          StringComparison.OrdinalIgnoreCase);
                }
                return texteOrigine;
            }

            foreach (var nomsChamp in nomsChamps)
            {
                var champ = Owner.GetChampSourceByNom<Champ>(String.Empty, nomsChamp);
                if (champ != null)
                {
                    texteOrigine = StringHelper.Remplacer(texteOrigine,
                                                          StringHelper.AjouterCrochet(champ.Nom),
                                                          StringHelper.AjouterCrochet(champ.Identifiant),
                                                          StringComparison.OrdinalIgnoreCase);
                }
            }
            return texteOrigine;
        }

        Boolean ChargerOperation(GroupePersistantDico groupe)
        {
            if (groupe.Contains("IsRatioRatio"))
            {
                this.IsPourcentage = ((ProprieteString)groupe["IsRatioRatio"]).GetValeurString().Equals("Ratio", StringComparison.OrdinalIgnoreCase);
            }
            else if (groupe.Contains("IsFunctionRatio"))
            {
                this.IsPourcentage = ((ProprieteString)groupe["IsFunctionRatio"]).GetValeurString().Equals("Ratio", StringComparison.OrdinalIgnoreCase);
            }
            else
            {
                this.IsPourcentage = false;
            }

            return this.IsPourcentage;
        }

        Boolean ChargerCumul(GroupePersistantDico groupe)
        {
            this.IsCumul =
                (groupe.Contains("IsFunctionCalculCumul") && ((ProprieteString)groupe["IsFunctionCalculCumul"]).GetValeurString().Equals("Cumul", StringComparison.OrdinalIgnoreCase))
                || (groupe.Contains("IsTypeCalculRetourne") && ((ProprieteString)groupe["IsTypeCalculRetourne"]).GetValeurString().Equals("Cumul", StringComparison.OrdinalIgnoreCase));

            return this.IsCumul;
        }

        Boolean ChargerDifVar(GroupePersistantDico groupe)
        {
            this.IsVariation =
                (groupe.Contains("IsFunctionCalculCumul") && ((ProprieteString)groupe["IsFunctionCalculCumul"]).GetValeurString().Equals("Variation", StringComparison.OrdinalIgnoreCase))
                || (groupe.Contains("IsTypeCalculRetourne") && ((ProprieteString)groupe["IsTypeCalculRetourne"]).GetValeurString().Equals("Variation", StringComparison.OrdinalIgnoreCase));
            this.IsDifference =
                (groupe.Contains("IsFunctionCalculCumul") && ((ProprieteString)groupe["IsFunctionCalculCumul"]).GetValeurString().Equals("Difference", StringComparison.OrdinalIgnoreCase))
                || (groupe.Contains("IsTypeCalculRetourne") && ((ProprieteString)groupe["IsTypeCalculRetourne"]).GetValeurString().Equals("Difference", StringComparison.OrdinalIgnoreCase));

            return this.IsVariation || this.IsDifference;
        }

        #region Tri

        public override Boolean GetIsTriCroissant()
        {
            Boolean isTriCroissant = base.GetIsTriCroissant();
            if (!isTriCroissant && EnumTri.Indicateur == Tri.TypeTri)
            {
                // For a descending base sort on an indicator, the first indicator entry decides
                // the direction. With no entry, the base result is kept.
                var triIndicateur = ((TriSurIndicateur)Tri).Indicateurs.FirstOrDefault();
                if (triIndicateur != null)
                {
                    return triIndicateur.TypeTri == EnumTri.Croissant;
                }
            }
            return isTriCroissant;
        }

        #endregion Tri

        /// <summary>
        /// Permet de savoir si le champ est un champ de sous report.
        /// <remarks>Ne pas utiliser directement cette méthode, privilégier le IsChampDeSousReport du gestionnaire.</remarks>
        /// </summary>
        /// <remarks> Ne pas utiliser cette méthode directement, passer plutot par le gestionnaire afin d'être le plus performant possible.</remarks>
        /// <returns></returns>
        public override Boolean IsChampDeSousReport
        {
            get
            {
                return _ReportOwner.IsSousReport;
            }
        }

        public ICalculExecution ToCalculExecution()
        {
            return new CalculExecution(Calcul, Type, Agregation);
        }

        /// <summary>
        /// Permet de savoir si le champ est un champ de report multi source.
        /// </summary>
        public override Boolean IsChampDeReportFinal
        {
            get
            {
                return this._ReportOwner.IsMultiReport;
            }
        }

        public override Boolean IsOperation
        {
            get
            {
                return IsCumul || IsDifference || IsVariation || IsRang || IsPourcentage;
            }
        }

        #region Type et calcul

        /// <summary>
        /// Permet de savoir si le type du champ est une date ou une heure.
        /// </summary>
        /// <returns></returns>
        public Boolean IsDateOuHeure()
        {
            return Type.IsDateOuHeure();
        }
        #endregion Type et calcul

        protected override Boolean IsChampSeuil()
        {
            return Fonction.IsIn(EnumFonction.SeuilHaut, EnumFonction.SeuilBas);
        }

        private static EnumOperateur ConvertirOperateur(String valeur)
        {
            return OperateurHelper.ConvertirOperateurGray(valeur);
        }

        private static EnumAlerteAvanced ConvertirEnumAlerteAvanced(String valeur)
        {
            switch (valeur)
            {
                case "Ranks":
                    return EnumAlerteAvanced.Rangs;

                case "Values":
                    return EnumAlerteAvanced.Valeurs;

                case "FiveTopFiveBottom":
                    return EnumAlerteAvanced.ValeursRang;

                default:
                    return EnumAlerteAvanced.Valeurs;
            }
        }

        private static EnumOperateurTableur ConvertirOperateurGrayEnOperateurTableur(String valeur)
        {
            switch (valeur)
            {
                case "equalTo":
                    return EnumOperateurTableur.ELE;

                case "notEqualto":
                    return EnumOperateurTableur.EDIFF;

                case "Greater":
                    return EnumOperateurTableur.SUP;

                case "Sup_Equal":
                    return EnumOperateurTableur.SUPEGAL;

                case "Less":
                    return EnumOperateurTableur.INF;

                case "Inf_Equal":
                    return EnumOperateurTableur.INFEGAL;

                case "IsWithinIntervalOpen":
                    return EnumOperateurTableur.BETWEENEXCULSIVE;

                case "IsOutsideIntervalClosed":
                    return EnumOperateurTableur.BETWEENINCULSIVE;

                default:
                    // Unknown legacy operators default to greater-or-equal.
                    return EnumOperateurTableur.SUPEGAL;
            }
        }

        #region Lecture persistance

        String ChargerFormatConditionnel(GroupePersistantDico groupe)
        {
            this.TexteFormule.SetTexte("[" + groupe.GetProprieteAndRemove("NomChampCondition", null) + "]", this.TexteFormule.Langue, this.Owner);

            String message = String.Empty;

            Alerte alerte;
            EnumOperateurTableur operateur1 = ConvertirOperateurGrayEnOperateurTableur(groupe.GetProprieteAndRemove("ValeurCondition1", null));
            EnumOperateurTableur operateur2 = ConvertirOperateurGrayEnOperateurTableur(groupe.GetProprieteAndRemove("ValeurCondition2", null));
            String valeur1 = groupe.GetProprieteAndRemove("ValeursConditionFormelle1", null);
            String valeur2 = groupe.GetProprieteAndRemove("ValeursConditionFormelle2", null);
            String versusValeur1 = groupe.GetProprieteAndRemove("ValeursConditionFormelleVers1", null);
            String versusValeur2 = groupe.GetProprieteAndRemove("ValeursConditionFormelleVers2", null);

            // Only a range of the form "above the first value and below the second" converts to an
            // alert. Any other pair of operators yields a warning message that spells out both
            // conditions, and no alert is created.
            if (!operateur1.IsIn(EnumOperateurTableur.SUP, EnumOperateurTableur.SUPEGAL) || !operateur2.IsIn(EnumOperateurTableur.INF, EnumOperateurTableur.INFEGAL))
            {
                message = String.Format(Traduction.rs_AlerteGrayIncompatible, MyIdentity.BI.MyEditeur.Editeur.GetNomProduit(MyIdentity.BI.MyEditeur.MyEnum.EnumProduit.Builder, true)) + "\n";

                var texteFormule = MoteurTraductionChampFormule.TraduireIdentifiantEtNom(this.TexteFormule, new ContainerGenerateurIdentifiantChamp(this.Owner), EnumSensTraductionChamp.IdentifiantVersNom, null);
                message += Traduction.rs_Si + " " + texteFormule + " " + operateur1 + " " + valeur1;

                if (!String.IsNullOrEmpty(versusValeur1))
                {
                    message += " " + versusValeur1;
                }

                message += "\n";

                message += Traduction.rs_Si + " " + texteFormule + " " + operateur2 + " " + valeur2;

                if (!String.IsNullOrEmpty(versusValeur2))
                {
                    message += " " + versusValeur2;
                }

                message += "\n";

                return message;
            }

            this.IsAfficherValeurAlertes = false;
            alerte = FabriqueAlerte.Fabriquer<Alerte>(this);
            alerte.TypeAlerteAvancee = ConvertirEnumAlerteAvanced(groupe.GetProprieteAndRemove("TypefAlertValues", null));
            alerte.AppliqueA = EnumAlerteAppliqueA.Valeur;
            alerte.IsFormatAutomatique = false;
            alerte.IsAfficherEntete = false;

            alerte.Propriete1.Type = EnumTypeProprieteJeuIcone.Nombre;
            alerte.Propriete1.Valeur = valeur1;
            alerte.Propriete1.Operateur = operateur1;

            alerte.Propriete2.Type = EnumTypeProprieteJeuIcone.Nombre;
            alerte.Propriete2.Valeur = valeur2;
            // The upper bound is stored as its complement: a strict upper bound (INF) becomes
            // SUPEGAL, and an inclusive one becomes SUP.
            alerte.Propriete2.Operateur = operateur2 == EnumOperateurTableur.INF ? EnumOperateurTableur.SUPEGAL : EnumOperateurTableur.SUP;
            this.Alertes.Add(alerte);
            return String.Empty;
        }

        void ChargerAlerte(GroupePersistantDico groupe, EnumEnregistrerArgs args)
        {
            Alerte alerte;
            // Up to three legacy alert levels are read (keys Alert1..Alert3). Each present primary
            // key adds one alert. In single-value mode it also adds two clones applied to ranks
            // and to ranks versus.
            Boolean isVisuMonoValeur = groupe.GetProprieteAndRemove("", null, false);
            for (int i = 1; i <= 3; i++)
            {
                //Propriétés primaires--------------------------------------------------------------------------------
                String keyPrimaire = "Alert" + i + "Primary";
                if (groupe.Contains(keyPrimaire))
                {
                    alerte = FabriqueAlerte.Fabriquer<Alerte>(this);
                    this.Alertes.Add(alerte);

                    switch (ConvertirOperateur(groupe.GetProprieteAndRemove(keyPrimaire, null)))
                    {
                        case EnumOperateur.EgalA:
                            alerte.TypeAlerteAvancee = EnumAlerteAvanced.EgalValeur;
                            break;

                        case EnumOperateur.DifferentDe:
                            alerte.TypeAlerteAvancee = EnumAlerteAvanced.DifferentValeur;
                            break;

                        case EnumOperateur.SuperieurStrictA:
                            alerte.TypeAlerteAvancee = EnumAlerteAvanced.PlusGrandQue;
                            break;

                        case EnumOperateur.SuperieurEgalA:
                            alerte.TypeAlerteAvancee = EnumAlerteAvanced.PlusGrandOuEgalQue;
                            break;

                        case EnumOperateur.InferieurStrictA:
                            alerte.TypeAlerteAvancee = EnumAlerteAvanced.PlusPetitQue;
                            break;

                        case EnumOperateur.InferieurEgalA:
                            alerte.TypeAlerteAvancee = EnumAlerteAvanced.PlusPetitOuEgalQue;
                            break;

                        case EnumOperateur.ComprisEntre:
                            alerte.TypeAlerteAvancee = EnumAlerteAvanced.CompriseIntervalle;
                            break;

                        case EnumOperateur.NonComprisEntre:
                            alerte.TypeAlerteAvancee = EnumAlerteAvanced.SortiIntervalle;
                            break;

                        default:
                            alerte.TypeAlerteAvancee = EnumAlerteAvanced.EgalValeur;
                            break;
                    }

                    alerte.Detail1 = groupe.GetPropriete("Alert" + i + "PrimaryDetail1", null);
                    // A detail stored as a nested group instead of a plain string is read from
                    // that group and prefixed with '#'.
                    if (String.IsNullOrEmpty(alerte.Detail1))
                    {
                        var g = groupe.GetGroupeListAndRemove("Alert" + i + "PrimaryDetail1").FirstOrDefault() as GroupePersistantDico;
                        if (g != null)
                        {
                            alerte.Detail1 = "#" + g.GetProprieteAndRemove(String.Empty, String.Empty);
                        }
                    }

                    if (groupe.Contains("Alert" + i + "PrimaryDetail2"))
                    {
                        alerte.Detail2 = groupe.GetPropriete("Alert" + i + "PrimaryDetail2", null);
                        if (String.IsNullOrEmpty(alerte.Detail2))
                        {
                            var g = groupe.GetGroupeListAndRemove("Alert" + i + "PrimaryDetail2").FirstOrDefault() as GroupePersistantDico;
                            if (g != null)
                            {
                                alerte.Detail2 = "#" + g.GetProprieteAndRemove(String.Empty, String.Empty);
                            }
                        }
                    }

                    alerte.IsAfficherEntete = groupe.GetProprieteAndRemove("AlertShowHeader" + i, null, false);

                    alerte.IsFormatAutomatique = false;
                    alerte.AppliqueA = EnumAlerteAppliqueA.Valeur;

                    var gFormat = groupe.GetDonneeAndRemove("Alert" + i + "Format") as GroupePersistantDico;
                    if (gFormat != null)
                    {
#if AUTRE_VERSION_REPORT
                        alerte.FormatAvanced = (Int32)EnumTypeFormat.FormatAlerte;
#endif
                        alerte.FormatAlerte.Charger(gFormat, args, true);
                    }
                    if (isVisuMonoValeur)
                    {
                        // The clones are taken after the format is loaded, so they carry the same
                        // operator, details and format as the value alert.
                        Alerte alerte1 = Cloneur.Cloner(alerte);
                        alerte1.AppliqueA = EnumAlerteAppliqueA.Rangs;
                        Alerte alerte2 = Cloneur.Cloner(alerte);
                        alerte2.AppliqueA = EnumAlerteAppliqueA.RangsVersus;
                        this.Alertes.Add(alerte1);
                        this.Alertes.Add(alerte2);
                    }
                }
            }

            if (groupe.Contains("AlertURL"))
            {
                alerte = FabriqueAlerte.Fabriquer<Alerte>(this);
                alerte.Charger(groupe, args, true);
                this.Alertes.Add(alerte);
            }
        }

        private RetourAvecListErreur ChargerProprietesGray(GroupePersistantDico groupe, EnumEnregistrerArgs args, Boolean isChargerDepuisGray)
        {
            var retour = new RetourAvecListErreur();

            if (isChargerDepuisGray)
            {
                GenerateurIdentifiant.GenererEtModifierId<IChampBase>(_ReportOwner, this, true, Nom, true, null);
                _NomChampSource = groupe.GetPropriete("", null);
                // A null source name means the legacy field came from this report's own fields;
                // any other value names the sub-report whose fields are searched by SQL name.
                ChampSource = _NomChampSource == null
                                  ? _ReportOwner.GetChampsReport(true, true, false).GetByNomSQL<Champ>(NomSQL)
                                  : _ReportOwner.GetChampsSousReport(_NomChampSource).GetByNomSQL<Champ>(NomSQL);

                if (ChampSource != null)
                {
                    Type = ChampSource.Type;
                    if (String.IsNullOrEmpty(TexteFormule.TexteOrigine))
                    {
                        TexteFormule.SetTexte(InterpreteurChampHelper.InterpreterChamp(ChampSource), TexteFormule.Langue, Owner);
                    }
                }
                else if (String.IsNullOrEmpty(TexteFormule.TexteOrigine))
                {
                    TexteFormule.SetTexte(StringHelper.AjouterCrochet(NomSQL), TexteFormule.Langue, Owner);
                }

                if (groupe.Contains(""))
                {
                    var groupeFormule = groupe[""] as GroupePersistantDico;
                    if (groupeFormule != null)
                    {
                        Func<EnumChamp, EnumFormule> getTypeFormule;
                        if (_IsCalculTableur)
                        {
                            getTypeFormule = FormuleBIHelper.GetTypeFormuleExcel;
                        }
                        else
                        {
                            getTypeFormule = FormuleBIHelper.GetTypeFormuleSQL;
                        }

                        // A numeric field used only as a plain listing column is turned into text
                        // before the multi-branch formula is built, so every branch gets a text
                        // formula type.
                        if (Type == EnumChamp.Decimal && Fonction.IsIn(EnumFonction.Listing))
                        {
                            Type = EnumChamp.Texte;
                        }

                        // Builds one multi-branch conditional formula: each stored condition adds
                        // a Boolean test followed by its result, and the last value is the
                        // fallback. Example: two conditions give SiMultiple(c1 r1 c2 r2 fallback).
                        var formule = new StringBuilder();
                        formule.Append(FormuleBIHelper.GetNomFormule(EnumFormule.CaseWhen, TexteFormule.Langue));
                        formule.Append('(');
                        foreach (GroupePersistantDico condition in ((GroupePersistantList)groupeFormule[""]).OfType<GroupePersistantDico>())
                        {
                            formule.Append(Champ.GetTexteFormuleChampCalculed(getTypeFormule(EnumChamp.Booleen), ((ProprieteString)condition[0]).Valeur, TexteFormule.Langue));
                            formule.Append(" ");
                            formule.Append(Champ.GetTexteFormuleChampCalculed(getTypeFormule(Type), ((ProprieteString)condition[1]).Valeur, TexteFormule.Langue));
                            formule.Append(" ");
                        }
                        formule.Append(Champ.GetTexteFormuleChampCalculed(getTypeFormule(Type), ((ProprieteString)groupeFormule[""]).Valeur, TexteFormule.Langue));
                        formule.Append(')');
                        TexteFormule.SetTexte(formule.ToString(), TexteFormule.Langue, Owner);

                        // The return type is read back from the generated formula, so Type follows
                        // what the conditional actually returns instead of the guess made above.
                        var retourFormule = GenererFormule(true);
                        if (retourFormule.IsOperationReussie)
                        {
                            Type = retourFormule.Retour.FormuleTelbeZa.TypeRetour;
                        }
                    }
                }

                if (_IsChampReportCalculGray)
                {
                    String texte = groupe.GetProprieteAndRemove("", String.Empty);
                    texte = StringHelper.OterDiese(texte);
                    _IsCalculTableur = groupe.GetProprieteAndRemove("", null, false);
                    if (_IsCalculTableur)
                    {
                        Calcul = EnumCalcul.Tableur;
                        texte = Champ.GetTexteFormuleChampCalculed(FormuleBIHelper.GetTypeFormuleExcel(Type), texte, EnumLangue.Francais);
                    }
                    else
                    {
                        Calcul = EnumCalcul.SQL;
                        texte = Champ.GetTexteFormuleChampCalculed(AgregationFormule != EnumAgregationFormule.Formule
                                                                       ? FormuleBIHelper.GetTypeFormuleSQLAgreged(Type)
                                                                       : FormuleBIHelper.GetTypeFormuleSQL(Type),
                                                                   texte,
                                                                   EnumLangue.Francais);
                    }
                    TexteFormule.SetTexteOrigine(texte, EnumLangue.Francais);
                }
            }
            else if (_ReportOwner?.Modele != null && !String.IsNullOrEmpty(ChampSourceId))
            {
                if (_ReportOwner.IsMultiReport)
                {
                    ChampSource = ((IChampOwner)_ReportOwner.Modele).GetChampDestByIdentifiant<Champ>(ChampSourceId);
                }
                else
                {
                    ChampSource = ((IGenerateurIdentifiant<IChampBase>)_ReportOwner.Modele).GetByIdentifiant(ChampSourceId, null) as Champ;
                }
            }

            if (ChampSource != null)
            {
                Qualification = ChampSource.Qualification;
            }
            if (ChampSource is ChampReport && ChampSource.Agregation.IsAgreged())
            {
                Qualification = EnumQualification.Indicateur;
            }

            // A coefficient other than 1 (beyond a 0.0001 tolerance) turns the field into a SQL
            // calculation on its formula and cuts the link to the source field. A value of "1" or
            // "1,0" leaves the field unchanged.
            String coefficient = groupe.GetProprieteAndRemove("", null);
            if (!String.IsNullOrEmpty(coefficient))
            {
                // The decimal comma is replaced so that parsing with the invariant culture accepts
                // both "1,5" and "1.5".
                coefficient = coefficient.Replace(',', '.');
                Double valeurCoefficient;
                if (Double.TryParse(coefficient, NumberStyles.Any, CultureInfo.InvariantCulture, out valeurCoefficient) && Math.Abs(valeurCoefficient - 1d) > 0.0001)
                {
                    Calcul = EnumCalcul.SQL;
                    TexteFormule.SetTexte(valeurCoefficient.ToString() + "" + TexteFormule.TexteOrigine + "", TexteFormule.Langue, Owner);
                    ChampSource = null;
                }
            }

            String nomIndicateurTri = groupe.GetProprieteAndRemove("", String.Empty);
            if (!String.IsNullOrEmpty(nomIndicateurTri))
            {
                Tri = InstancierTri(EnumTri.Indicateur);
                // A leading 't' is stripped so that the rest can parse as an EnumTri name.
                // Enum.Parse throws on any other unknown text, and an empty string fails on the
                // index.
                String ordreTri = groupe.GetProprieteAndRemove("", "", "");
                if (ordreTri[0] == 't')
                {
                    ordreTri = ordreTri.Remove(0, 1);
                }
                var itemTri = new ItemTriIndicateur(nomIndicateurTri, (EnumTri)Enum.Parse(typeof(EnumTri), ordreTri));
                itemTri.Valeurs.Add(Traduction.rs_Tout);
                ((TriSurIndicateur)Tri).Indicateurs.Add(itemTri);
            }

            // The legacy conditional-format form and the per-level alerts are alternatives: only
            // one of the two loaders runs.
            if (groupe.Contains(""))
            {
                MessageAvertissement += ChargerFormatConditionnel(groupe);
                _IsChampReportCalculGray = true;
            }
            else
            {
                ChargerAlerte(groupe, args);
            }

            if (groupe.Contains(""))
            {
                SetIsUtiliserFormatPersonnalisation(true);
                AffecterMasque(groupe.GetDonnee<GroupePersistantDico>(""));
                // The custom format is loaded only after the display mask has been applied from
                // the same group.
                groupe.ChargerIEnregistrable(isChargerDepuisGray, args, _Format, "", null);
            }

            if (groupe.Contains(""))
            {
                IsVisible = groupe.GetProprieteAndRemove("", null, false);
            }

            // With no source field found, totals cannot be based on the source, so that flag is
            // cleared on every total.
            if (isChargerDepuisGray && ChampSource == null)
            {
                foreach (Total total in SousTotal.Totaux.Where(t => t.IsBaseSurSource))
                {
                    total.IsBaseSurSource = false;
                }
            }

            if (ChampSource == null && String.IsNullOrEmpty(TexteFormule.TexteOrigine))
            {
                retour.Add(new RetourAvecErreur(false, String.Format(Traduction.rs_LeChampSourceChampXPasEteRetrouve, Nom)));
            }

#if AUTRE_VERSION_REPORT
            // A recurrent field cannot keep an indicator-based sort, so it falls back to no sort.
            if (EnumFonction.Recurrent == Fonction && EnumTri.Indicateur == Tri.TypeTri)
            {
                Tri = InstancierTri(EnumTri.Aucun);
            }
#endif

            if (ChampSource != null)
            {
                // While the name still follows its origin, it is kept in sync with the source
                // name. A field whose name matches again is marked as following its origin.
                if (ChampSource.Nom != Nom && IsNomOrigine)
                {
                    Nom = ChampSource.Nom;
                }
                else if (ChampSource.Nom == Nom && !IsNomOrigine)
                {
                    IsNomOrigine = true;
                }
            }

            return retour;
        }

        internal Boolean GetIsUtiliserFormatPersonnalisation()
        {
            return this._IsUseFormatPersonnalisation;
        }

        private void SetIsUtiliserFormatPersonnalisation(Boolean valeur)
        {
            this._IsUseFormatPersonnalisation = valeur;
        }
        #endregion Lecture persistance

        /// <summary>
        /// Change le owner du champ.
        /// </summary>
        /// <param name="owner">le nouveau owner pour le gestionnaire.</param>
        /// <param name="isChargerDepuisGray"></param>
        public override void ChangeOwner(IChampOwner owner, Boolean isChargerDepuisGray)
        {
            base.ChangeOwner(owner, isChargerDepuisGray);
            _ReportOwner = (ReportExecutableBase)owner;
            // Every sub-object that holds an owner is re-pointed to the new report: totals,
            // podium, sort and the four operations.
            SousTotal.Totaux.ForEach(t => t.ChangeOwner(owner));

            if (Podium != null)
            {
                Podium.ChangeOwner(owner, isChargerDepuisGray);
            }

            var tri = Tri as TriSurIndicateur;
            if (tri != null)
            {
                tri.ChangeOwner(owner);
                tri.Indicateurs.ForEach(t => t.ChangeOwner(owner));
                // When loading a legacy file, the indicator sort gets one entry for each report
                // indicator it does not yet name, matched by field name.
                if (isChargerDepuisGray && tri.Indicateurs.Count < _ReportOwner.ChampIndicateurs.Count)
                {
                    foreach (ChampReport champ in _ReportOwner.ChampIndicateurs)
                    {
                        if (tri.Indicateurs.All(t => t.NomChamp != champ.Nom))
                        {
                            tri.Indicateurs.Add(new ItemTriIndicateur(champ));
                        }
                    }
                }
            }

            if (Rang != null)
            {
                Rang.ChangeOwner(owner, isChargerDepuisGray);
            }
            if (Pourcentage != null)
            {
                Pourcentage.ChangeOwner(owner, isChargerDepuisGray);
            }
            if (Cumul != null)
            {
                Cumul.ChangeOwner(owner, isChargerDepuisGray);
            }
            if (VariationDifference != null)
            {
                VariationDifference.ChangeOwner(owner, isChargerDepuisGray);
            }
        }

        public override void OwnerChargementFini(Boolean isChargerDepuisGray)
        {
            // Multi-source reports resolve the source field lazily, once loading is done: first by
            // SQL name, then by name compared with the SQL name, in the named sub-report.
            if (ChampSource == null && _ReportOwner.IsMultiReport && !String.IsNullOrEmpty(_NomChampSource))
            {
                var listeChamp = _ReportOwner.SousReportList.GetByNomOrDefault(_NomChampSource).GetChampsReport(true, true, false).ToList();
                Champ champSource = listeChamp.GetByNomSQL(NomSQL) ?? listeChamp.GetByNomOrDefault(NomSQL, x => x.NomSQL);
                ChampSource = champSource;
            }

            if (ChampSource == null && !String.IsNullOrEmpty(this.ChampSourceId) && !_ReportOwner.IsMultiReport)
            {
                IModeleSource modele = this._ReportOwner.Modele;

                ChampSource = modele != null ? GestionnaireChampHelper.GetChampDestByNom<Champ>((IChampOwner)modele, Nom) : null;
            }
            // The base completion runs after the source is resolved, then the sub-objects are
            // re-attached to the final Owner.
            base.OwnerChargementFini(isChargerDepuisGray);

            SousTotal.Totaux.ForEach(t => t.ChangeOwner(Owner));
            if (VariationDifference != null)
            {
                VariationDifference.ChangeOwner(Owner, isChargerDepuisGray);
            }
            if (Cumul != null)
            {
                Cumul.ChangeOwner(Owner, isChargerDepuisGray);
            }
            if (Pourcentage != null)
            {
                Pourcentage.ChangeOwner(Owner, isChargerDepuisGray);
            }
            if (Rang != null)
            {
                Rang.ChangeOwner(Owner, isChargerDepuisGray);
            }
            if (Podium != null)
            {
                Podium.ChangeOwner(Owner, isChargerDepuisGray);
            }

            var tri = Tri as TriSurIndicateur;
            if (tri != null)
            {
                tri.ChangeOwner(Owner);
                tri.Indicateurs.ForEach(t => t.ChangeOwner(Owner));
                if (isChargerDepuisGray && tri.Indicateurs.Count < _ReportOwner.ChampIndicateurs.Count)
                {
                    foreach (ChampReport champ in _ReportOwner.ChampIndicateurs)
                    {
                        if (tri.Indicateurs.All(t => t.NomChamp != champ.Nom))
                        {
                            tri.Indicateurs.Add(new ItemTriIndicateur(champ));
                        }
                    }
                }
            }
        }

        public override Boolean IsCompatibleSQL(EnumTypeExecution execution, Boolean isTraductionSQLPossible)
        {
            // A field of a multi-source report is never computed in SQL. An unaggregated measure
            // is not computed in SQL either.
            if (_ReportOwner.IsMultiReport)
            {
                return false;
            }
            if (!Agregation.IsAgreged() && Fonction == EnumFonction.Indicateur)
            {
                return false;
            }

            return base.IsCompatibleSQL(execution, isTraductionSQLPossible);
        }

        public override bool IsAutoriseCalculTableurSurChampEnAmont()
        {
            return Fonction.IsIn(EnumFonction.Listing);
        }

        public void SetVariationDifference(OperationIndicateur variationDifference)
        {
            this.VariationDifference = variationDifference;
        }

        /// <summary>
        /// Retourne la catégorie d'alerte du champ.
        /// </summary>
        /// <returns></returns>
        public virtual EnumCategorieTypeAlerte GetCategorieTypeAlerte()
        {
            return EnumCategorieTypeAlerte.AlerteReport;
        }
        #endregion Methodes support

        #region ILoadSaveObject

        public override RetourAvecListErreur Charger(GroupePersistantDico groupe, EnumEnregistrerArgs args, Boolean isChargerDepuisGray)
        {
            var retourOk = new RetourAvecListErreur();

            var retour = base.Charger(groupe, args, isChargerDepuisGray);

            if (retour.IsOperationReussie == false)
            {
                return retour;
            }

            this.IsActif = groupe.GetProprieteAndRemove("IsVisible1", "IsChecked", true);
            this.IsActifPourGraphique = groupe.GetProprieteAndRemove("IsVisible2", null, true);

            this.Fonction = groupe.GetProprieteAndRemove("Function", "Fonction", EnumFonction.Listing, ConvertirEnumFonction);
            groupe.ChargerIEnregistrable(isChargerDepuisGray, args, this.SousTotal, String.Empty, null);

            this.IsPodium = groupe.GetProprieteAndRemove("IsPodium", null, false);
            groupe.ChargerIEnregistrable(isChargerDepuisGray, args, this.Podium, String.Empty, null);

            _IsInsertRow = groupe.GetProprieteAndRemove("IsInsertRow", "IsInsererLigne", false);

            this.IsPourcentage = groupe.GetProprieteAndRemove("IsPourcent", "IsPourcentage", false);
            this.IsCumul = groupe.GetProprieteAndRemove("IsCumul", null, false);
            this.IsDifference = groupe.GetProprieteAndRemove("IsDifference", null, false);
            this.IsVariation = groupe.GetProprieteAndRemove("IsVariation", null, false);
            this.IsRang = groupe.GetProprieteAndRemove("IsRank", null, false);
            this.IsRangParLeBas = groupe.GetProprieteAndRemove("IsByTheBottomRank", null, false);

            if (this.IsRang)
            {
                groupe.ChargerIEnregistrable(isChargerDepuisGray, args, this.Rang, null, null);
            }

            // When the current flag is off, the legacy keys are tried. ChargerOperation and its
            // siblings set the flag as a side effect, so the operation settings are loaded for old
            // files too.
            if (this.IsPourcentage || this.ChargerOperation(groupe))
            {
                groupe.ChargerIEnregistrable(isChargerDepuisGray, args, this.Pourcentage, null, null);
            }

            if (this.IsCumul || this.ChargerCumul(groupe))
            {
                groupe.ChargerIEnregistrable(isChargerDepuisGray, args, this.Cumul, null, null);
            }

            if (this.IsDifference || this.IsVariation || this.ChargerDifVar(groupe))
            {
                groupe.ChargerIEnregistrable(isChargerDepuisGray, args, this.VariationDifference, null, null);
            }

            retourOk.AddRange(groupe.GetListAndRemove(this.Alertes, isChargerDepuisGray, args, "Alerts", "Alerte", d =>
                {
                    return FabriqueAlerte.Fabriquer<Alerte>(this);
                }));

            this.IsAfficherValeurAlertes = groupe.GetProprieteAndRemove("IsShowValue", null, true);
            this.IsModePlan = groupe.GetProprieteAndRemove("HasDrillUpDown", null, false);

            this.IsZoneListing = groupe.GetProprieteAndRemove("HasListingZone", "HasZoneListing", false);
            this.NomZoneListing = groupe.GetProprieteAndRemove("NameListingZone", "NomZoneListing", String.Empty);

            this.IsAddSlicer = groupe.GetProprieteAndRemove("IsSetSlicer", "IsAjouterSlicer", false);
            this.NomSlicer = groupe.GetProprieteAndRemove("NameSlicer", "NomSlicer", String.Empty);
            this.IdentifiantSlicer = groupe.GetProprieteAndRemove("ID_Slicer", null, String.Empty);

            this.IsInGraph = groupe.GetProprieteAndRemove("InGraph", "IsDansLeGraphe", true);
            this.Color = groupe.GetProprieteAndRemove("Color", "Couleur", Color.Black, ConvertisseurGrayHelper.ConvertColorGrey);
            this.WidthChamp = groupe.GetProprieteAndRemove("WidthField", "LargeurChamp", 0);
            this.HeightChamp = groupe.GetProprieteAndRemove("HeightField", "HauteurChamp", 0);

            this.Rupture = groupe.GetProprieteAndRemove("BreakingType", "Type", EnumRupture.None, ConvertirEnumRupture);
            this.IsFormatInclutTotal = groupe.GetProprieteAndRemove("IsFormatTotal", null, false);
            groupe.ChargerIEnregistrable(isChargerDepuisGray, args, this._Format, "CustomFiltersFormat", null);
            this._IsSegmentALaLigne = groupe.GetProprieteAndRemove("IsSlicerToLine", null, false);

            // The legacy load runs last because it reads the flags, the sort and the source link
            // set above and may override them.
            var retourChargementGray = this.ChargerProprietesGray(groupe, args, isChargerDepuisGray);
            if (!retourChargementGray.IsOperationReussie)
            {
                retourOk.AddRange(retourChargementGray);
            }

            return retourOk;
        }

        /// <summary>
        /// Traduire la fonction
        /// </summary>
        /// <param name="valeur"></param>
        /// <returns></returns>
        private static EnumFonction ConvertirEnumFonction(String valeur)
        {
            switch (valeur)
            {
                case "Measure":
                case "Mesure":
                    return EnumFonction.Indicateur;

                case "Listing":
                    return EnumFonction.Listing;

#if AUTRE_VERSION_REPORT
                case "Threshold":
                    return EnumFonction.Threshold;

                case "ValueGlobal":
                    return EnumFonction.ValueGlobal;

                case "Repeat":
                    return EnumFonction.Recurrent;
#endif

                default:
                    // An unknown function name maps to NONE.
                    return EnumFonction.NONE;
            }
        }

        /// <summary>
        /// Traduire le type de rupture
        /// </summary>
        /// <param name="valeur"></param>
        /// <returns></returns>
        private static EnumRupture ConvertirEnumRupture(String valeur)
        {
            EnumRupture rupture;
            // The legacy value is first converted to an enum name. If that fails, the raw text is
            // parsed. When both fail, the result is the default enum value.
            if (!Enum.TryParse(ConvertisseurGrayHelper.ConvertStringEnum(valeur), out rupture))
            {
                Enum.TryParse(valeur, out rupture);
            }
            return rupture;
        }

        public override void Enregistrer(GroupePersistantDico groupe, EnumEnregistrerArgs args)
        {
            base.Enregistrer(groupe, args);

            groupe.AjouterValeur(this.IsActif, "IsVisible1", true);
            groupe.AjouterValeur(this.IsActifPourGraphique, "IsVisible2", true);

            groupe.AjouterValeur(Fonction, "Function", EnumFonction.Listing);
            groupe.AjouterIEnregistrable(args, this.SousTotal, false, String.Empty);

            groupe.AjouterValeur(this.IsPodium, "IsPodium", false);
            groupe.AjouterIEnregistrable(args, this.Podium, false, String.Empty);

            groupe.AjouterValeur(this._IsInsertRow, "IsInsertRow", false);

            groupe.AjouterValeur(this.IsPourcentage, "IsPourcent", false);
            groupe.AjouterValeur(this.IsCumul, "IsCumul", false);
            groupe.AjouterValeur(this.IsDifference, "IsDifference", false);
            groupe.AjouterValeur(this.IsVariation, "IsVariation", false);
            groupe.AjouterValeur(this.IsRang, "IsRank", false);
            groupe.AjouterValeur(this.IsRangParLeBas, "IsByTheBottomRank", false);

            if (this.IsRang)
            {
                groupe.AjouterIEnregistrable(args, this.Rang, false, null);
            }

            if (this.IsPourcentage)
            {
                groupe.AjouterIEnregistrable(args, this.Pourcentage, false, null);
            }

            if (this.IsCumul)
            {
                groupe.AjouterIEnregistrable(args, this.Cumul, false, null);
            }

            if (this.IsDifference || this.IsVariation)
            {
                groupe.AjouterIEnregistrable(args, this.VariationDifference, false, null);
            }

            groupe.AjouterFromList(args, this.Alertes, "Alerts");

            groupe.AjouterValeur(this.IsAfficherValeurAlertes, "IsShowValue", true);
            groupe.AjouterValeur(this.IsModePlan, "HasDrillUpDown", false);
            groupe.AjouterValeur(this.IsZoneListing, "HasListingZone", false);
            groupe.AjouterValeur(this.NomZoneListing, "NameListingZone", String.Empty);

            groupe.AjouterValeur(this.IsAddSlicer, "IsSetSlicer", false);
            groupe.AjouterValeur(this.NomSlicer, "NameSlicer", String.Empty);
            groupe.AjouterValeur(this.IdentifiantSlicer, "ID_Slicer", String.Empty);

            groupe.AjouterValeur(this.IsInGraph, "InGraph", true);
            groupe.AjouterValeur(this.Color, "Color", Color.Black);
            groupe.AjouterValeur(this.WidthChamp, "WidthField", 0);
            groupe.AjouterValeur(this.HeightChamp, "HeightField", 0);

            groupe.AjouterValeur(this.Rupture, "BreakingType", EnumRupture.None);

            groupe.AjouterValeur(this.IsFormatInclutTotal, "IsFormatTotal", false);
            groupe.AjouterIEnregistrable(args, this._Format, false, "CustomFiltersFormat");
            groupe.AjouterValeur(this._IsSegmentALaLigne, "IsSlicerToLine", false);

            this.EnregistrerFormatConditionnel(groupe);
        }

        private void EnregistrerFormatConditionnel(GroupePersistantDico groupe)
        {
            // The legacy condition key is dropped when a source field exists, so the old
            // conditional form is not read back over it.
            if (this.ChampSource != null)
            {
                groupe.Remove("NomChampCondition");
            }
        }

        #endregion ILoadSaveObject

        #region Methodes support Copy

        /// <summary>
        /// Retourne une nouvelle instance de champreport vide.
        /// </summary>
        /// <returns></returns>
        public override ICopyable CreerInstance()
        {
            return new ChampReport();
        }
        #region Méthodes support Copy

        /// <summary>
        /// Copie les valeurs d'un report proxy dans un report
        /// </summary>
        /// <param name="elementACopier"></param>
        /// <param name="copyArgs"></param>
        public override void Copy(ICopyable elementACopier, CopyArgs copyArgs)
        {
            base.Copy(elementACopier, copyArgs);

            ChampReport autreChamp = elementACopier as ChampReport;

            if (autreChamp == null)
            {
                throw new InterneException("Type incompatible. Vous avez passé un " + elementACopier.GetType()
                                            + ", seul un objet peut être copié : " + GetType());
            }

            //Report
            this._ReportOwner = autreChamp._ReportOwner;

            this.IsActif = autreChamp.IsActif;
            this.IsActifPourGraphique = autreChamp.IsActifPourGraphique;

            this.Fonction = autreChamp.Fonction;
            this.SousTotal.Copy(autreChamp.SousTotal, copyArgs);
            this.IsPodium = autreChamp.IsPodium;
            // Copy assumes that Podium and the four operations were created by Initialiser.
            // Copying onto an instance that was not initialised would throw on null.
            this.Podium.Copy(autreChamp.Podium, copyArgs);

            this._IsInsertRow = autreChamp._IsInsertRow;

            this.IsPourcentage = autreChamp.IsPourcentage;
            this.IsCumul = autreChamp.IsCumul;
            this.IsDifference = autreChamp.IsDifference;
            this.IsVariation = autreChamp.IsVariation;
            this.IsRang = autreChamp.IsRang;
            this.IsRangParLeBas = autreChamp.IsRangParLeBas;
            this.Rang.Copy(autreChamp.Rang, copyArgs);
            this.Pourcentage.Copy(autreChamp.Pourcentage, copyArgs);
            this.Cumul.Copy(autreChamp.Cumul, copyArgs);
            this.VariationDifference.Copy(autreChamp.VariationDifference, copyArgs);

            Cloneur.CopyList(this.Alertes, autreChamp.Alertes, copyArgs, null);
            this.IsAfficherValeurAlertes = autreChamp.IsAfficherValeurAlertes;
            this.IsModePlan = autreChamp.IsModePlan;
            this.IsZoneListing = autreChamp.IsZoneListing;
            this.NomZoneListing = autreChamp.NomZoneListing;

            this.IsAddSlicer = autreChamp.IsAddSlicer;
            this.NomSlicer = autreChamp.NomSlicer;
            this.IdentifiantSlicer = autreChamp.IdentifiantSlicer;

            this.IsInGraph = autreChamp.IsInGraph;
            this.Color = autreChamp.Color;
            this.WidthChamp = autreChamp.WidthChamp;
            this.HeightChamp = autreChamp.HeightChamp;

            this.Rupture = autreChamp.Rupture;

            this.IsFormatInclutTotal = autreChamp.IsFormatInclutTotal;
            this._Format.Copy(autreChamp._Format, copyArgs);

            this.MessageAvertissement = autreChamp.MessageAvertissement;
            this._IsSegmentALaLigne = autreChamp._IsSegmentALaLigne;

            // The copied alerts still point at the source field, so they are re-attached to this
            // one.
            ChangeOwnerAlertes();
        }

        /// <summary>
        /// Rattache les alertes au champ.
        /// </summary>
        private void ChangeOwnerAlertes()
        {
            foreach (Alerte alerte in Alertes)
            {
                alerte.ChangeOwner(this);
            }
        }
        #endregion Methodes support Copy

        protected override void Initialiser()
        {
            base.Initialiser();

            this.IsActif = true;
            this.IsActifPourGraphique = true;

            this.Fonction = EnumFonction.Listing;
            this.IsPodium = false;

            this.Podium = CreerPodium();

            this._IsInsertRow = false;

            this.IsPourcentage = false;
            this.IsCumul = false;
            this.IsDifference = false;
            this.IsVariation = false;
            this.IsRang = false;
            this.IsRangParLeBas = false;
            this.Rang = new OperationIndicateur(() => EnumOperation.Rang);
            this.Pourcentage = new OperationIndicateur(() => EnumOperation.Pourcentage);
            this.Cumul = new OperationIndicateur(() => EnumOperation.Cumul);
            this.VariationDifference = new OperationIndicateur(() => this.IsVariation ? EnumOperation.Variation : EnumOperation.Difference);

            Alertes = new List<Alerte>();
            IsAfficherValeurAlertes = true;
            IsModePlan = false;
            IsZoneListing = false;
            NomZoneListing = String.Empty;

            IsAddSlicer = false;
            NomSlicer = String.Empty;
            IdentifiantSlicer = String.Empty;

            IsInGraph = true;
            Color = Color.Black;
            WidthChamp = 0;
            HeightChamp = 0;

            Rupture = EnumRupture.None;

            IsFormatInclutTotal = false;
            _Format = new Format();
            MessageAvertissement = String.Empty;
            this._IsSegmentALaLigne = false;

            this.LibelleFormule = new LibelleFormule(this);
        }

        /// <summary>
        /// Clé de l'item.
        /// </summary>
        public override String Cle
        {
            get
            {
                return "Field";
            }
        }
        #endregion ILoadSaveObject

        #region Interface champ moteur

        Int32 IChampMiseEnForme.IndexTri
        {
            get
            {
                return this.IndexTri;
            }
        }

        EnumAgregation IChampMiseEnForme.Agregation
        {
            get
            {
                return Agregation;
            }
        }

        ITriBase IChampMiseEnForme.Tri
        {
            get
            {
                return Tri;
            }
        }

        MasqueAffichage IChampMiseEnForme.Masque
        {
            get
            {
                return Masque;
            }
        }

        Int32 IChampListingSousTotal.IndexTri
        {
            get
            {
                return this.IndexTri;
            }
        }

        void IChampIndicateurSousTotal.SetAgregation(EnumAgregation value)
        {
            SetAgregation(value);
        }

        Boolean IChampSousTotal.IsAgrege
        {
            get
            {
                return IsAgrege;
            }
        }

        EnumAgregation IChampIndicateur.Agregation
        {
            get
            {
                return Agregation;
            }
        }
        #endregion Interface champ moteur
    }
}
