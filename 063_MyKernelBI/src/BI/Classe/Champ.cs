using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.Linq;
using MyCore.FW.Classe;
using MyCore.FW.Helper;
using MyDatabase.Interface;
using MyDatabase.Interface.MyEnum;
using MyException.FW.Classe;
using MyException.FW.Interface;
using GalroVik.FW;
using GalroVik.FW.Diagnostics;
using GalroVik.FW.Helper;
using GalroVik.FW.Interface;
using MyKernel.BI.Attribut;
using MyKernel.BI.BI.Helper;
using MyKernel.BI.BI.Interface;
using MyKernel.BI.BI.MyEnum;
using MyKernel.BI.Execution;
using MyKernel.BI.Execution.Classe;
using MyKernel.BI.Execution.Formule;
using MyKernel.BI.Execution.Formule.Helper;
using MyKernel.BI.Execution.Helper;
using MyKernel.BI.Helper;
using MyKernel.BI.Moteur;
using MyKernel.BI.Moteur.MyEnum;
using MyPersistance.FW.Persistance.Classe;
using MyPersistance.FW.Persistance.Interface;
using MyTranslation.FW;
using MyTranslation.FW.MyEnum;
using MyKernel.BI.Persistance;

namespace MyKernel.BI.BI.Classe
{
    /// <summary> Contient une image de champ de données</summary>
    [DebuggerDisplay("Nom = {Nom}, NomSQL = {NomSQL}, Id = {Identifiant}, FormuleTelbeZa = {FormuleTelbeZa}")]
    [ClasseAutomatized(Cle = "Field",
        HasPostCopy = true,
        HasPreCharger = true,
        HasPostCharger = true,
        HasPreEnregistrer = true,
        HasPostEnregistrer = true)]
    public partial class Champ : ChampBase, IChampSQL, IChampFormule, IElementObsolete
    {
        #region Constantes

        /// <summary> propriété spécifique du champ formule de base , issu du format gray </summary>
        public const string FORMULA_TEXT = "FormulaText";

        /// <summary> Clé pour la propriété spécifique du champ Qualification de base , issu du format gray </summary>
        public const string CLE_QUALIFICATION_GRAY = "Qualification";

        /// <summary> Clé pour la propriété spécifique du champ Qualif de base , issu du format pink </summary>
        public const string CLE_QUALIFICATION_PINK = "Qualif";

        /// <summary> propriété spécifique du champ Qualité et type de base , issu du format gray </summary>
        protected const string _INDIC_TRI_GRAY = "IndicTri";

        /// <summary> Clé de l'identifiant du champ source </summary>
        protected const string _SOURCE_FIELD_ID = "SourceFieldId";

        /// <summary> Clé de l'alias de la table source </summary>
        protected const string _SOURCE_TABLE_ALIAS = "SourceTableAlias";

        #endregion

        #region Champ private

        private readonly EspionGC _espionGC;

        /// <summary> Propriété si applicable du champ [Qualification] </summary>
        private EnumQualification _qualification;

        /// <summary> Propriété si applicable du champ [Agregation] </summary>
        private EnumAgregation _agregation;

        /// <summary> Propriété si applicable du champ numéro du tri </summary>
        private int _indexTri;

        /// <summary> champ [Masque] </summary>
        private MasqueAffichage _masque = FabriqueMasqueAffichage.CreerMasque(EnumMasqueAffichage.MasqueStandard);

        /// <summary> Contient le nom réel du champ de s'il est renommé dans le modèle , un alias de la bdd
        /// champ [NomSQL] </summary>
        private string _nomSQL;

        /// <summary> si applicable: champ [Type] </summary>
        private EnumChamp _type;

        /// <summary> champ [ReferentielLocalisation] </summary>
        private EnumGeolocalisation _referentielLocalisation;

        /// <summary> ID du ChampReferenceLocalisation a garder juste pour la désérialitation</summary>
        [ProprieteAutomatized(Cle = "IdCustomFieldLocation",
            ValeurParDefaut = "")]
        private string _idChampReferenceLocalisation;

        /// <summary> champ [PaysReferenceLocalisation] </summary>
        private EnumPays _paysReferenceLocalisation;

        /// <summary> Champ de référence qui sert à la localisation </summary>
        private Champ _champReferenceLocalisation;

        /// <summary> champ [IsBlob] </summary>
        private bool _isBlob;

        /// <summary> champ [Taille] </summary>
        private ValeurHeritable<int> _taille;

        /// <summary> champ [Description], qui peut contenir une traduction </summary>
        private string _description;

        /// <summary> champ [DescriptionAvantTraduction] </summary>
        private string _descriptionAvantTraduction;

        /// <summary> champ [TexteFormule] </summary>
        private TexteFormule _texteFormule;

        /// <summary> champ [Qualite]: régle de qualité </summary>
        private TexteFormule _qualiteTexteFormuleValidation;

        /// <summary> champ [ActionNonConforme]: Action a entreprendre en cas de donnée non conforme </summary>
        private EnumActionNonConforme _qualiteActionNonConforme;

        /// <summary> champ [IsUnique]: Vérifie si les valeurs du champ n'occurent qu'une seule fois dans la table utilisée </summary>
        private bool _qualiteIsUnique;

        /// <summary> champ [IsDansPlage]: Vérifie si les valeurs du champ existe dans une plage de valeur d'un champ </summary>
        private bool _qualiteIsDansPlage;

        /// <summary> champ [PlageModeleId]: Vérifie si les valeurs du champ existe dans une plage de valeur d'un champ </summary>
        private string _qualitePlageModeleId;

        /// <summary> champ [PlageChampId]: Vérifie si les valeurs du champ existe dans une plage de valeur d'un champ </summary>
        private string _qualitePlageChampId;

        /// <summary> champ [ValeurParDefautSiNonConforme]: Vérifie si les valeurs du champ existe dans une plage de valeur d'un champ </summary>
        private string _valeurParDefautSiNonConforme;

        /// <summary> champ [EnumQualiteSourcePlage]: Vérifie si les valeurs du champ existe dans une plage de valeur d'un champ </summary>
        private EnumQualiteSourcePlage _qualiteSourcePlage;

        /// <summary> champ [IsIndex] </summary>
        private bool _isIndex;

        /// <summary> champ [NomIndex] </summary>
        private string _nomIndex;

        /// <summary> champ [IsClePrimaire] </summary>
        private bool _isClePrimaire;

        /// <summary> champ [IsTypePersonnalised] </summary>
        private bool _isTypePersonnalised;

        /// <summary> champ [TypePersonnalised] </summary>
        private string _typePersonnalised;

        /// <summary> champ [Calcul] </summary>
        private EnumCalcul _calcul;

        /// <summary> champ [ChampSource] </summary>
        private Champ _champSource;

        /// <summary> champ [NiveauHeritageAEnregistrer] </summary>
        private int _niveauHeritageAEnregistrer = -1;

        /// <summary> champ [TableSourceAlias] </summary>
        private string _TableSourceAlias;

        /// <summary> champ [ChampSourceId] </summary>
        private string _champSourceId;

        /// <summary> champ optionel [RequeteSQLVoirValeurChamp], on conserve la dernière reqête SQL utilisée dans le schéma par les IHM, pour pouvoir afficher les valeurs </summary>
        private string _requeteSQLVoirValeurChamp;

        /// <summary> champ [Is DataBaseName] </summary>
        private bool _isDataBaseName;

        /// <summary> Champ [Tri] </summary>
        private ITriBase _tri;

        /// <summary> Champ [TriPourBuilder] </summary>
        private ITriBase _triPourBuilder;

        /// <summary> champ [IsFavori] </summary>
        private bool _isFavori;

        /// <summary>Propriété si applicable du champ [IsChampLiaison] </summary>
        private bool _isChampLiaison;

        /// <summary> champ [AgregationFormule] </summary>
        private EnumAgregationFormule _agregationFormule;

        /// <summary> champ [BaseDeDonnesSansMoi] </summary>
        private List<string> _baseDeDonnesSansMoi;

        /// <summary> champ [Obsolescence]  </summary>
        private Obsolescence _obsolescence;

        /// <summary> champ [IsNomOrigine]  </summary>
        private bool _isNomOrigine;

        /// <summary> champ [FormuleTelbeZa] </summary>
        private FormuleBase _formuleTelbeZa;

        /// <summary> champ [DernierFormuleCreer] </summary>
        private string _dernierFormuleCreer;

        /// <summary> champ [_IsChampReportCalculGray] </summary>
        protected bool _IsChampReportCalculGray;

        /// <summary> champ [_IsCalculTableurGray] </summary>
        private bool _isCalculTableurGray;

        /// <summary> champ [_IsCalculTableur] </summary>
        protected bool _IsCalculTableur;

        #endregion

        #region Constructeur

        /// <summary> Constructeur d'instanciation par persistance (ICopyable et IPersistant) </summary>
        /// <remarks>
        /// Le constructeur d'instanciation doit être obligatoirement défini
        /// pour tout ICopyable et IPersistant.
        /// Ce n'est pas idéal car permet l'instanciation de cet objet alors qu'il est incomplet.
        /// </remarks>
        internal Champ()
        {
            // The instance is registered with the GC spy from every constructor path, including
            // the persistence one.
            _espionGC = EspionGC.Creer(this);
        }

        /// <summary> Constructeur </summary>
        public Champ(MyKernel.BI.BI.Interface.IChampOwner owner)
            : this()
        {
            // Registers the owner.
            ChangeOwner(owner, false);
        }

        /// <summary> Constructeur </summary>
        /// <param name="id"> id du champ </param>
        /// <param name="nomSQL"> Nom SQL du champ </param>
        /// <param name="nom"> nom du champ </param>
        /// <param name="owner"> modèle ou table gestionnaire du champ </param>
        public Champ(string id, string nomSQL, string nom, ChampGroupe parent, MyKernel.BI.BI.Interface.IChampOwner owner)
            : base(id, nom, parent, owner)
        {
            _espionGC = EspionGC.Creer(this);
            // Set after the base constructor, which may already have initialised the other fields
            // to their defaults.
            NomSQL = nomSQL;
        }

        /// <summary> Constructeur, le nom SQL étant l'identifiant </summary>
        /// <param name="id"> id et nom SQL du champ </param>
        /// <param name="nom"> nom du champ </param>
        /// <param name="owner"> modèle ou table gestionnaire du champ </param>
        /// <param name="qualification"> qualification du champ </param>
        internal Champ(string id, string nom,
            ChampGroupe parent,
            MyKernel.BI.BI.Interface.IChampOwner owner, EnumQualification qualification)
            : this(id, id, nom, parent, owner)
        {
            // These constructors default to text. The qualification overrides the default from
            // initialisation.
            Type = EnumChamp.Texte;
            Qualification = qualification;
        }

        /// <summary> Constructeur </summary>
        /// <param name="id"> id du champ </param>
        /// <param name="nomSQL"> Nom SQL du champ </param>
        /// <param name="nom"> nom du champ </param>
        /// <param name="owner"> modèle ou table gestionnaire du champ </param>
        /// <param name="qualification"> qualification du champ </param>
        public Champ(string id, string nomSQL, string nom,
            ChampGroupe parent,
            MyKernel.BI.BI.Interface.IChampOwner owner, EnumQualification qualification)
            : this(id, nomSQL, nom, parent, owner)
        {
            Type = EnumChamp.Texte;
            Qualification = qualification;
        }

        /// <summary> Constructeur </summary>
        /// <param name="id"> id du champ </param>
        /// <param name="metaChamp"> champ par défaut auquel sera rapatrié le type , la taille ... </param>
        /// <param name="owner"> modèle ou table gestionnaire du champ </param>
        public Champ(string id, MetaChamp metaChamp,
            ChampGroupe parent,
            MyKernel.BI.BI.Interface.IChampOwner owner)
            : this(id,
                metaChamp.Nom,
                metaChamp.Nom,
                parent,
                owner)
        {
            // Mapped type.
            Type = ConvertToEnumChamp(metaChamp.Type);
            IsBlob = metaChamp.IsBlob;
            // A database decimal becomes a measure, and every other type becomes an indicator.
            Qualification = Type == EnumChamp.Decimal ? EnumQualification.Mesure : EnumQualification.Indicateur;
            IsIndex = metaChamp.IsIndex;
            IsClePrimaire = metaChamp.IsPrimaryKey;
            // This writes into the Taille instance made during initialisation instead of replacing
            // it, so the inheritance level it carries is kept.
            Taille.Valeur = metaChamp.Taille;
            Description = metaChamp.Description;
        }

        #endregion

        #region Method Static

        /// <summary> convertit le type pour en faire un type de champ utilisable par TelbeZa </summary>
        /// <param name="type"> type de base </param>
        /// <returns> type de champ utilisable par TelbeZa </returns>
        public static EnumChamp ConvertToEnumChamp(EnumChampDatabase type)
        {
            // Database types with no equivalent here fall back to Texte.
            switch (type)
            {
                // Text.
                case EnumChampDatabase.Texte:
                    return EnumChamp.Texte;

                // Integer.
                case EnumChampDatabase.Entier:
                    return EnumChamp.Entier;

                // Decimal.
                case EnumChampDatabase.Decimal:
                    return EnumChamp.Decimal;

                // Date.
                case EnumChampDatabase.Date:
                    return EnumChamp.Date;

                // Time.
                case EnumChampDatabase.Heure:
                    return EnumChamp.Heure;

                // Date and time.
                case EnumChampDatabase.DateHeure:
                    return EnumChamp.DateHeure;

                // Boolean.
                case EnumChampDatabase.Booleen:
                    return EnumChamp.Booleen;

                // Other.
                default:
                    // Fallback.
                    return EnumChamp.Texte;
            }
        }

        #endregion

        #region Parametre static

        /// <summary> Identifiant par défaut </summary>
        public static string IdentifiantParDefaut => Traduction.rs_Champ.ToUpper();

        /// <summary> Nom par défaut </summary>
        public static string NomParDefaut => Traduction.rs_Champ;

        #endregion

        #region Method static

        /// <summary> Convertit l'enumeration en fonction de string de propriete donné par gray</summary>
        /// <param name="value"> valeur a convertir</param>
        /// <returns> EnumQualification </returns>
        public static EnumQualification ConvertEnumQualificationGrey(string value)
        {
            // A null or empty value means Indicateur. A value that matches neither the converted
            // legacy form nor the raw name yields the enum's default value, because TryParse
            // leaves qual at default.
            if (string.IsNullOrEmpty(value))
            {
                // Default.
                return EnumQualification.Indicateur;
            }

            // The converted legacy name is tried first, then the raw value, so both old and
            // current spellings load.
            if (!Enum.TryParse(ConvertisseurGrayHelper.ConvertStringEnum(value), out EnumQualification qual))
            {
                // Raw name.
                Enum.TryParse(value, out qual);
            }

            // Parsed or default.
            return qual;
        }

        #endregion

        #region MyDatabase

        /// <summary> Qualification du champ (Categorie, Indicateur ou Mesure) </summary>
        [ProprieteAutomatized(Cle = "Qualif", CleGray = CLE_QUALIFICATION_GRAY,
            NomFonctionConvertionGrayPink = nameof(ConvertEnumQualificationGrey),
            ValeurParDefaut = EnumQualification.Indicateur)]
        public EnumQualification Qualification
        {
            get => _qualification;
            set => _qualification = value;
        }

        /// <summary>
        /// Same two-step parse as the qualification. An unparseable value gives the enum default.
        /// </summary>
        private static EnumAgregation ConvertEnumAgregationGrey(string value)
        {
            if (!Enum.TryParse(ConvertisseurGrayHelper.ConvertStringEnum(value), out EnumAgregation agregationGray))
            {
                // Raw name.
                Enum.TryParse(value, out agregationGray);
            }

            // Parsed or default.
            return agregationGray;
        }

        /// <summary> Agrégation si applicable (Somme, Moyenne ou Maximum) </summary>
        [ProprieteAutomatized(Cle = "Aggregation",
            CleGray = "Agregation", NomFonctionConvertionGrayPink = nameof(ConvertEnumAgregationGrey),
            ValeurParDefaut = EnumAgregation.Aucune)]
        public EnumAgregation Agregation
        {
            get => _agregation;
            set => _agregation = value;
        }

        /// <summary> Méthode à utiliser par les IHM pour changer l'agrégation </summary>
        /// <param name="agregation"> nouvelle agrégation </param>
        public void SetAgregation(EnumAgregation agregation)
        {
            // Entry point for the UI.
            Agregation = agregation;
        }

        /// <summary> Numéro du tri du champ dans la table </summary>
        [ProprieteAutomatized(Cle = "IndexSort", CleGray = "NoOrdre",
            ValeurParDefaut = 0)]
        public int IndexTri
        {
            get => _indexTri;
            set => _indexTri = value;
        }

        /// <summary> Masque d'affichage du champ </summary>
        [ProprieteAutomatized(Cle = "FieldMask",
            ValeurParDefaut = "$FabriqueMasqueAffichage.CreerMasque(EnumMasqueAffichage.MasqueStandard)$", TypeDeCopie = EnumCasDeCopie.TypeDObjet)]
        public MasqueAffichage Masque
        {
            get => _masque;
            set => _masque = value;
        }

        /// <summary> Nom SQL du champ (différent de Nom que s'il est renommé dans le modèle, Nom affiché dans l'IHM) </summary>
        [ProprieteAutomatized(Cle = "SQLName", CleGray = "NomSQL", ValeurParDefaut = "")]
        public string NomSQL
        {
            get => _nomSQL;
            set => _nomSQL = value;
        }

        /// <summary> Type du champ si applicable (Texte, Entier, Décimal, Date, DateHeure, Heure, Booléen) </summary>
        [ProprieteAutomatized(
            Cle = "FieldType",
            CleGray = "TypeChamp",
            NomFonctionConvertionGrayPink = "EnumChampHelper.ConvertirStringChampTypeGray",
            ValeurParDefaut = EnumChamp.Entier, OrdreEnregistrer = 1, OrdreCharger = 1)]
        public virtual EnumChamp Type
        {
            get => _type;
            set => _type = value;
        }

        /// <summary>
        /// Référentiel de localisation géographique du champ
        /// </summary>
        [ProprieteAutomatized(Cle = "FieldGeolocation", ValeurParDefaut = EnumGeolocalisation.Aucune)]
        public virtual EnumGeolocalisation ReferentielLocalisation
        {
            get => _referentielLocalisation;
            set => _referentielLocalisation = value;
        }

        /// <summary>
        /// Le pays de référence du champ Localisation (EnumGeolocalisation)
        /// </summary>
        [ProprieteAutomatized(Cle = "FieldCountryLocation", ValeurParDefaut = EnumPays.FR)]
        public virtual EnumPays PaysReferenceLocalisation
        {
            get => _paysReferenceLocalisation;
            set => _paysReferenceLocalisation = value;
        }

        /// <summary>
        /// le champ de référence pour l'image de la localisation
        /// </summary>
        [ProprieteAutomatized(IsPersistant = false, TypeDeCopie = EnumCasDeCopie.TypeDeBase)]
        public virtual Champ ChampReferenceLocalisation
        {
            get => _champReferenceLocalisation;
            set => _champReferenceLocalisation = value;
        }

        /// <summary> si applicable, le champ contient des données multi-lignes sans size (type memo) </summary>
        [ProprieteAutomatized(Cle = "IsBlob", ValeurParDefaut = false,
            OrdreEnregistrer = 1, OrdreCharger = 1)]
        public bool IsBlob
        {
            get => _isBlob;
            private set => _isBlob = value;
        }

        /// <summary>
        /// Count and distinct count always return integers, and average always returns a decimal,
        /// whatever the field type. Every other aggregation keeps the type. For example, the
        /// average of an integer field is a decimal.
        /// </summary>
        public static EnumChamp StaticTypeAvecAgregation(EnumAgregation agregation, EnumChamp type)
        {
            // Aggregation.
            switch (agregation)
            {
                // Count.
                case EnumAgregation.NombreDe:
                    // Integer count.
                    return EnumChamp.Entier;

                // Average.
                case EnumAgregation.Moyenne:
                    // Decimal average.
                    return EnumChamp.Decimal;

                // Distinct count.
                case EnumAgregation.NombreDeSansDoublon:
                    // Integer distinct count.
                    return EnumChamp.Entier;

                // Other.
                default:
                    // Unchanged.
                    return type;
            }
        }

        /// <summary> Le type retourné par l'agragation normalement </summary>
        public virtual EnumChamp TypeAvecAgregation => StaticTypeAvecAgregation(Agregation, Type);

        /// <summary>
        /// Return type.
        /// </summary>
        public virtual EnumChamp GetTypeRetourCalculateur() => Type;

        /// <summary> Taille du champ si applicable </summary>
        [ProprieteAutomatized(IsPersistant = false, ValeurParDefaut = "$new ValeurHeritable<int>(ConstantePersistance.Champ.SIZE_DEFAULT, -1)$")]
        public ValeurHeritable<int> Taille
        {
            get => _taille;
            set => _taille = value;
        }

        /// <summary>
        /// The SQL view sees only the current value of the inheritable size.
        /// </summary>
        int IChampSQL.Taille => Taille.Valeur;

        /// <summary>
        /// Niveau hérité ou est enregistré le champ ?
        /// </summary>
        public int NiveauHeritageAEnregistrer
        {
            get => _niveauHeritageAEnregistrer;
            set => _niveauHeritageAEnregistrer = value;
        }

        /// <summary> permet de changer le niveau d'héritage a enregistrer </summary>
        /// <param name="niveau"> niveau a enregistrer </param>
        public void SetNiveauAEnregistrer(int niveau)
        {
            // Entry point for changing the save level.
            NiveauHeritageAEnregistrer = niveau;
        }

        /// <summary> Rajoute un test sur le niveau a enregistrer </summary>
        public override bool IsChampDestAEnregistrer(int niveauAEnregistrer)
        {
            // Besides the base rule, the field is saved at a level when its size is inherited at
            // that level, or when it is obsolete and its obsolescence is set at that level.
            return base.IsChampDestAEnregistrer(niveauAEnregistrer)
                   || Taille.Heritage.IsNiveauAEnregistrer(niveauAEnregistrer)
                   || (Obsolescence.Heritage.IsNiveauAEnregistrer(niveauAEnregistrer)
                       && Obsolescence.IsObsolete);
        }

        /// <summary> Description du champ (utile pour les utilisateurs) </summary>
        [ProprieteAutomatized(Cle = "Description", ValeurParDefaut = "",
            IsAvecRetourChariot = true,
            IsChargerSiPropExiste = true,
            ConditionEnregistrer = "args == EnumEnregistrerArgs.ExecutionTCPIP || String.IsNullOrEmpty(DescriptionAvantTraduction)")]
        public string Description
        {
            get => _description;
            set => _description = value;
        }

        /// <summary> Description du champ avant traduction </summary>
        [ProprieteAutomatized(Cle = "DescriptionOrigin", ValeurParDefaut = "",
            IsAvecRetourChariot = true,
            IsChargerSiPropExiste = true,
            ConditionCharger = "args == EnumEnregistrerArgs.ExecutionTCPIP",
            ConditionEnregistrer = "args == EnumEnregistrerArgs.ExecutionTCPIP")]
        [ProprieteAutomatized(Cle = "Description", ValeurParDefaut = "",
            IsAvecRetourChariot = true,
            ConditionCharger = "false",
            ConditionEnregistrer = "args == EnumEnregistrerArgs.Persistance && !String.IsNullOrEmpty(DescriptionAvantTraduction)")]
        public string DescriptionAvantTraduction
        {
            get => _descriptionAvantTraduction;
            set => _descriptionAvantTraduction = value;
        }

        /// <summary>
        /// propriété de formule du champ
        /// </summary>
        [ProprieteAutomatized(Cle = FORMULA_TEXT, ConditionEnregistrer = "!TexteFormule.IsFormuleVide()", TypeDeCopie = EnumCasDeCopie.TypeDObjet,
            ValeurParDefaut = "$new TexteFormule()$")]
        public TexteFormule TexteFormule
        {
            get => _texteFormule;
            // Replacing the whole formula object invalidates the cached interpreted formula, so
            // the next use interprets it again.
            set
            {
                _texteFormule = value;
                FormuleTelbeZa = null;
            }
        }

        /// <summary> Méthode a utilisé par les IHM pour affecter le texte </summary>
        /// <param name="formule"> Texte d'origine </param>
        /// <param name="langue"> langue du texte </param>
        public void SetTexteFormule(string formule, EnumLangue langue)
        {
            // The text is stored first and interpreted afterwards. If the formula is exactly one
            // field reference, that field becomes the source. Any other result, including a
            // failure, clears the source.
            TexteFormule.SetTexte(formule, langue, Owner);
            IRetourAvecErreur<FormuleBase> interpreterchamp;
            ModeleFichier modeleFichier = Owner as ModeleFichier;
            // Uses the owner's formats.
            interpreterchamp = Interpreteur.Interpreter(TexteFormule, true, new ContainerGenerateurIdentifiantChamp(Owner), null, null,
                modeleFichier?.GetNumberFormatInfo(),
                modeleFichier?.GetDateTimeFormatInfo());

            if (interpreterchamp.IsOperationReussie && interpreterchamp.Retour is FormuleChamp champ)
            {
                ChampSource = champ.Champ;
            }
            else
            {
                // Clearing the source makes the field count as transformed.
                ChampSource = null;
            }
        }

        /// <summary>
        /// propriété de formule du champ
        /// </summary>
        [ProprieteAutomatized(Cle = "QualityFormulaTextValidation", ConditionEnregistrer = "!QualiteTexteFormuleValidation.IsFormuleVide()",
            TypeDeCopie = EnumCasDeCopie.TypeDObjet, ValeurParDefaut = "$new TexteFormule()$")]
        public TexteFormule QualiteTexteFormuleValidation { get => _qualiteTexteFormuleValidation; private set => _qualiteTexteFormuleValidation = value; }

        /// <summary>
        /// propriété Action a entreprendre en cas de donnée non conforme
        /// </summary>
        [ProprieteAutomatized(Cle = "QualityNotCompliantAction", ValeurParDefaut = EnumActionNonConforme.MiseDefaut)]
        public EnumActionNonConforme QualiteActionNonConforme { get => _qualiteActionNonConforme; set => _qualiteActionNonConforme = value; }

        /// <summary>
        /// Vérifie si les valeurs du champ n'occurent qu'une seule fois dans la table utilisée
        /// </summary>
        [ProprieteAutomatized(Cle = "QualityIsSingle", ValeurParDefaut = false)]
        public bool QualiteIsUnique { get => _qualiteIsUnique; set => _qualiteIsUnique = value; }

        /// <summary>
        /// Vérifie si les valeurs du champ existe dans une plage de valeur d'un champ
        /// </summary>
        [ProprieteAutomatized(Cle = "QualityIsInRange", ValeurParDefaut = false)]
        public bool QualiteIsDansPlage { get => _qualiteIsDansPlage; set => _qualiteIsDansPlage = value; }

        /// <summary>
        /// Le modèle qui est utilisé pour la source de la vérificaton d'appartenance
        /// </summary>
        [ProprieteAutomatized(Cle = "QualityRangeModelID", ValeurParDefaut = "")]
        public string QualitePlageModeleId { get => _qualitePlageModeleId; set => _qualitePlageModeleId = value; }

        /// <summary>
        /// La propriété Id qui est utilisé pour la source de la vérificaton d'appartenance
        /// </summary>
        [ProprieteAutomatized(Cle = "QualityRangeFieldID", ValeurParDefaut = "")]
        public string QualitePlageChampId { get => _qualitePlageChampId; set => _qualitePlageChampId = value; }

        /// <summary>
        /// Valeur par défaut si la valeur du champ est incorecte
        /// </summary>
        [ProprieteAutomatized(Cle = "QualityNotCompliantDefaultValue", ValeurParDefaut = "")]
        public string ValeurParDefautSiNonConforme { get => _valeurParDefautSiNonConforme; set => _valeurParDefautSiNonConforme = value; }

        /// <summary>
        /// La source des données du champ de la plage sur lequel effectuer les tests d'appartenance
        /// </summary>
        [ProprieteAutomatized(Cle = "QualitySourceRange", ValeurParDefaut = EnumQualiteSourcePlage.Source)]
        public EnumQualiteSourcePlage QualiteSourcePlage { get => _qualiteSourcePlage; set => _qualiteSourcePlage = value; }

        /// <summary>
        /// retourne si une ou plusieurs régles de qualité sont appliquées sur le champ
        /// </summary>
        /// <returns>Si la régle de qualité est active</returns>
        public bool HasElementQualite()
        {
            // A range rule counts only when both the model identifier and the field identifier are
            // set. A formula rule counts only when its text is not blank.
            return QualiteIsUnique
                   || (QualiteIsDansPlage && !string.IsNullOrEmpty(QualitePlageModeleId) && !string.IsNullOrEmpty(QualitePlageChampId))
                   || !string.IsNullOrWhiteSpace(QualiteTexteFormuleValidation.TexteOrigine);
        }

        /// <summary> propriété si champ fait partie d'un index </summary>
        [ProprieteAutomatized(Cle = "IsIndex", ValeurParDefaut = false)]
        public bool IsIndex
        {
            get => _isIndex;
            set => _isIndex = value;
        }

        /// <summary> Propriété Nom de l'index de partitionnement </summary>
        [ProprieteAutomatized(Cle = "IndexName", CleGray = "NomIndex", ValeurParDefaut = "")]
        public string NomIndex { get => _nomIndex; set => _nomIndex = value; }

        /// <summary> propriété si champ fait partie de la clé primaire </summary>
        [ProprieteAutomatized(Cle = "IsPrimaryKey", CleGray = "IsClePrimaire", ValeurParDefaut = false)]
        public bool IsClePrimaire { get => _isClePrimaire; set => _isClePrimaire = value; }

        /// <summary> Si Type de source </summary>
        [ProprieteAutomatized(Cle = "IsTypePersonnalised", CleGray = "IsTypePerso",
            ValeurParDefaut = false)]
        public bool IsTypePersonnalised { get => _isTypePersonnalised; set => _isTypePersonnalised = value; }

        /// <summary> Type personnalisé </summary>
        [ProprieteAutomatized(Cle = "TypePersonnalised", CleGray = "TypePerso",
            ValeurParDefaut = "")]
        public string TypePersonnalised { get => _typePersonnalised; set => _typePersonnalised = value; }

        private static EnumCalcul ConvertEnumCalculGrey(string value)
        {
            // The current enum names are tried first, then the legacy constants. Any other value
            // throws and stops loading the field.
            if (Enum.TryParse(value, out EnumCalcul enumCalcul))
            {
                return enumCalcul;
            }

            // Legacy.
            switch (value)
            {
                // No calculation.
                case ConstantePersistance.Champ.NO_CALCUL:
                    // Legacy value for no calculation.
                    return EnumCalcul.Aucun;

                // Internal.
                case ConstantePersistance.Champ.TYPE_CALCUL_CALCUL_INTERNE:
                    return EnumCalcul.Interne;

                // SQL.
                case ConstantePersistance.Champ.TYPE_CALCUL_CALCUL_SQL_GRAY:
                    return EnumCalcul.SQL;

                // Spreadsheet.
                case ConstantePersistance.Champ.TYPE_CALCUL_CALCUL_TABLEUR:
                    return EnumCalcul.Tableur;

                // Other.
                default:
                    // Unexpected value.
                    throw new InterneException(Traduction.rs_CasNonPrevu + "EnumCalcul : " + value);
            }
        }

        /// <summary> propriété de calcul si applicable du champ </summary>
        [ProprieteAutomatized(Cle = "FieldCalcul", CleGray = "Calcul",
            NomFonctionConvertionGrayPink = nameof(ConvertEnumCalculGrey), ValeurParDefaut = EnumCalcul.Aucun)]
        public EnumCalcul Calcul
        {
            get => _calcul;
            set => _calcul = value;
        }

        /// <summary> Pointeur vers le champ source (ou la valeur de l'enum source) </summary>
        [ProprieteAutomatized(IsPersistant = false, IsInitialiser = false, Cle = "", ValeurParDefaut = "")]
        public Champ ChampSource
        {
            get => _champSource;
            set => _champSource = value;
        }

        /// <summary>
        /// l'alias de la table du champ source sauvegardé pour la persistance
        /// </summary>
        [ProprieteAutomatized(IsCopyable = false, IsInitialiser = false, Cle = "mrTableSource", IsChargerSiPropExiste = true,
            ConditionEnregistrer = "false")]
        [ProprieteAutomatized(IsCopyable = false,
            IsInitialiser = false,
            Cle = _SOURCE_TABLE_ALIAS,
            IsChargerSiPropExiste = true,
            ConditionEnregistrer = "!String.IsNullOrEmpty(_TableSourceAlias)")]
        private string TableSourceAlias
        {
            get => _TableSourceAlias;
            set => _TableSourceAlias = value;
        }

        /// <summary>
        /// le champ 'ChampSource' sauvegardé pour la persistance
        /// </summary>
        [ProprieteAutomatized(IsCopyable = false, IsInitialiser = false, Cle = "mrChampSource", IsChargerSiPropExiste = true,
            ConditionEnregistrer = "false")]
        [ProprieteAutomatized(IsCopyable = false, IsInitialiser = false, Cle = "ChampSource", IsChargerSiPropExiste = true, ConditionEnregistrer = "false")]
        [ProprieteAutomatized(IsCopyable = false,
            IsInitialiser = false,
            Cle = _SOURCE_FIELD_ID,
            IsChargerSiPropExiste = true,
            ConditionEnregistrer = "!String.IsNullOrEmpty(ChampSourceId)")]
        protected string ChampSourceId
        {
            get => _champSourceId;
            private set => _champSourceId = value;
        }

        /// <summary> champ optionel [RequeteSQLVoirValeurChamp], on conserve la dernière reqête SQL utilisée dans le schéma par les IHM, pour pouvoir afficher les valeurs </summary>
        public string RequeteSQLVoirValeurChamp
        {
            get => _requeteSQLVoirValeurChamp;
            set => _requeteSQLVoirValeurChamp = value;
        }

        /// <summary> Etat du champ agrégé </summary>
        public bool IsAgrege => Agregation.IsAgreged();

        /// <summary>
        /// propriété si le champ est le nom d'une base de données
        /// </summary>
        [ProprieteAutomatized(Cle = "IsDataBaseName", ValeurParDefaut = false)]
        public bool IsDataBaseName { get => _isDataBaseName; set => _isDataBaseName = value; }

        /// <summary> Méthode Tri (attention seul les champs des tables (champ de base) peuvent être triés) </summary>
        [ObviousAttribute]
        [ProprieteAutomatized(IsCopyable = false, IsPersistant = false, Cle = "", ValeurParDefaut = "$new TriAucun()$",
            TypeDeCopie = EnumCasDeCopie.TypeDObjet)]
        public ITriBase Tri { get => _tri; set => _tri = value; }

        /// <summary> Méthode Tri pour les builder (attention seul les champs des tables (champ de base) peuvent être triés) </summary>
        [ProprieteAutomatized(IsCopyable = false, IsPersistant = false, Cle = "", ValeurParDefaut = "$new TriAucun()$",
            TypeDeCopie = EnumCasDeCopie.TypeDObjet)]
        public ITriBase TriPourBuilder { get => _triPourBuilder; set => _triPourBuilder = value; }

        /// <summary> propriété spécifique si le champ est trié </summary>
        public bool IsTri => Tri.TypeTri != EnumTri.Aucun;

        /// <summary> Propriété IsFavori dans le cas d'un menu standard </summary>
        [ProprieteAutomatized(IsCopyable = false, IsPersistant = false, Cle = "", ValeurParDefaut = false)]
        public bool IsFavori
        {
            get => _isFavori;
            set => _isFavori = value;
        }

        /// <summary> propriété si le champ est un champ de report </summary>
        public virtual bool IsChampReport => false;

        /// <summary> est-ce que le calcul tableur est autorisé sur le champ </summary>
        public virtual bool IsCalculTableurAutorised => false;

        /// <summary>
        /// Is seuil value field
        /// </summary>
        public bool IsSeuilValeur => IsChampSeuil() && Nom == TexteFormule.TexteOrigine;

        /// <summary>
        /// False by default.
        /// </summary>
        protected virtual bool IsChampSeuil()
        {
            // Not a threshold.
            return false;
        }

        /// <summary> Propriété optionnel : [IsChampLiaison] </summary>
        [ProprieteAutomatized(Cle = "IsLinkField", ValeurParDefaut = false)]
        public bool IsChampLiaison
        {
            get => _isChampLiaison;
            set => _isChampLiaison = value;
        }

        /// <summary> Champ AgregationFormule </summary>
        public EnumAgregationFormule AgregationFormule => _agregationFormule;

        private void SetAgregationFormule(EnumAgregationFormule newValue)
        {
            // Set.
            _agregationFormule = newValue;
        }

        /// <summary> Champ BaseDeDonnesSansMoi </summary>
        [ProprieteAutomatized(Cle = "DataBasesWithoutMe", TypeDeCopie = EnumCasDeCopie.ListeDeTypeDeBase,
            ConditionEnregistrer = "BaseDeDonnesSansMoi.Count > 0")]
        public List<string> BaseDeDonnesSansMoi
        {
            get => _baseDeDonnesSansMoi;
            private set => _baseDeDonnesSansMoi = value;
        }

        /// <summary> retourne une version en lecture seule </summary>
        public IReadOnlyList<string> ReadOnlyBaseDeDonnesSansMoi => BaseDeDonnesSansMoi;

        /// <summary>
        /// Any field without a direct source counts as transformed.
        /// </summary>
        public virtual bool IsTransformed => ChampSource == null;

        /// <summary>
        /// le champ 'Obsolescence' sauvegardé pour la persistance
        /// </summary>
        [ProprieteAutomatized(Cle = "Obsolescence", ValeurParDefaut = "$new Obsolescence()$",
            ConditionEnregistrer = "this.Owner is Modele modele && Obsolescence.Heritage.IsNiveauAEnregistrer(modele.NiveauHeritageAEnregistrer)",
            TypeDeCopie = EnumCasDeCopie.TypeDObjet)]
        public Obsolescence Obsolescence
        {
            get => _obsolescence;
            set => _obsolescence = value;
        }

        /// <summary> Propriété optionnel : [IsNomOrigine] </summary>
        [ProprieteAutomatized(Cle = "IsOriginName", ValeurParDefaut = false)]
        public bool IsNomOrigine
        {
            get => _isNomOrigine;
            set => _isNomOrigine = value;
        }

        #endregion

        #region Methode

        /// <summary> Instancie un tri par rapport a ce champs, a overrider si besoin (ex. hierarchie personnalisé) </summary>
        /// <param name="typeTri"> tri que l'on souhaite instancier</param>
        /// <returns> instance d'un tri</returns>
        public virtual ITriBase InstancierTri(EnumTri typeTri)
        {
            // Unknown sort types fall back to no sort rather than throwing.
            switch (typeTri)
            {
                // Ascending.
                case EnumTri.Croissant:
                // Descending.
                case EnumTri.Decroissant:
                    // Alphanumeric sort.
                    return new TriAlphaNumerique(typeTri);

                // Fixed.
                case EnumTri.FixerValeur:
                    // Fixed sort.
                    return new TriFixer();

                // None.
                case EnumTri.Aucun:
                    // No sort.
                    return new TriAucun();

                // Other.
                default:
                    // Fallback.
                    return new TriAucun();
            }
        }

        /// <summary> instancie Tri en copiant les valeurs de celui fourni </summary>
        /// <returns> tri </returns>
        public ITriBase InstancierEtCopierTri(ITriBase elementACopier)
        {
            // The instance is built from the sort type and then filled from the source sort, so
            // the copy never shares state with the original.
            var tri = InstancierTri(elementACopier.TypeTri);
            tri.Copy(elementACopier, CopyArgs.Defaut);
            // The copy.
            return tri;
        }

        /// <summary>
        /// Used only for legacy zone types.
        /// </summary>
        private static EnumChamp ConvertirChaineEnEnumChamp(string value)
        {
            // The comparison uses translated type names and ignores case. Integer and boolean have
            // no entry, and those and any other unknown value become Texte.
            if (value.Equals(Traduction.rs_Texte, StringComparison.OrdinalIgnoreCase))
            {
                return EnumChamp.Texte;
            }

            if (value.Equals(Traduction.rs_Date, StringComparison.OrdinalIgnoreCase))
            {
                return EnumChamp.Date;
            }

            if (value.Equals(Traduction.rs_Date_Et_Heure, StringComparison.OrdinalIgnoreCase))
            {
                return EnumChamp.DateHeure;
            }

            if (value.Equals(Traduction.rs_Heure, StringComparison.OrdinalIgnoreCase))
            {
                return EnumChamp.Heure;
            }

            if (value.Equals(Traduction.rs_Decimal, StringComparison.OrdinalIgnoreCase))
            {
                return EnumChamp.Decimal;
            }

            // Fallback.
            return EnumChamp.Texte;
        }

        /// <summary> Remplace les champs au format NOM-TYPE-ZONE par son quivalent TelbeZa
        /// car le texte d'origine est en anglais avec les custom fields</summary>
        /// <remarks>Uniquement pour les ChampReportCalculGray </remarks>
        /// <param name="texteOrigine"> Texte d'origine </param>
        /// <param name="langue"> Langue du texte </param>
        public static string RemplacerFormulesZoneGray(string texteOrigine, EnumLangue langue)
        {
            string nom;
            string remplacer;
            string remplacerTelbeZa;
            // Each legacy zone reference is rewritten to the typed zone function around its
            // trimmed name. Both legacy spellings are replaced: the quoted name and the bracketed
            // "type name" form.
            foreach (var pair in RegexHelper.RecupererNomZoneEtType(texteOrigine))
            {
                nom = pair.Key;
                // The zone function is chosen from the translated type name. An unknown type name
                // falls back to text.
                remplacerTelbeZa = FormuleBIHelper.GetNomFormule(FormuleBIHelper.GetTypeFormuleZone(ConvertirChaineEnEnumChamp(pair.Value.Trim())),
                                        langue)
                                    + ConstantePersistance.Formule.PARENTHESE1OUVRANTE + nom.Trim()
                                    + ConstantePersistance.Formule.PARENTHESE1FERMANTE;
                // The quoted form is replaced first.
                remplacer = ConstantePersistance.Formule.GUILLEMETAUTO + nom
                                                                       + ConstantePersistance.Formule.GUILLEMETAUTOFERMANT;
                texteOrigine = StringHelper.Remplacer(texteOrigine, remplacer, remplacerTelbeZa,
                    StringComparison.OrdinalIgnoreCase);

                // Then the bracketed "type name" form is replaced.
                remplacer = ConstantePersistance.Formule.CROCHETOUVRANT + pair.Value + ConstantePersistance.Formule.ESPACE
                                                                       + nom
                                                                       + ConstantePersistance.Formule.CROCHETOUVRANTFERMANT;
                texteOrigine = StringHelper.Remplacer(texteOrigine, remplacer, remplacerTelbeZa,
                    StringComparison.OrdinalIgnoreCase);
            }

            // The text returned has every pair replaced.
            return texteOrigine;
        }

        protected virtual string RemplacerNomChampGrayParIdentifiant(string texteOrigine, EnumLangue langue)
        {
            // Names are translated to identifiers.
            return Moteur.MoteurTraductionChampFormule.TraduireIdentifiantEtNom(new TexteFormule(texteOrigine, langue),
                new ContainerGenerateurIdentifiantChamp(Owner),
                EnumSensTraductionChamp.NomVersIdentifiant, (Owner as Modele)?.GetProjet());
        }

        /// <summary>
        /// Is the champ contains a localisation data
        /// </summary>
        /// <param name="geoloc"> Type de localisation </param>
        public bool IsChampReferencielLocalisation(EnumGeolocalisation geoloc)
        {
            // An inherited location delegates to the reference field, found directly or through
            // the chain of source fields. It is false if no such field exists.
            if (ReferentielLocalisation == geoloc)
            {
                return true;
            }
            else if (ReferentielLocalisation == EnumGeolocalisation.Herite)
            {
                // The lookup follows the chain of source fields.
                var c = GetChampReferenceLocalisation();
                return c != null && c.IsChampReferencielLocalisation(geoloc);
            }

            // No match.
            return false;
        }

        /// <summary>
        /// Point md attribué en fonction du referentiel de localisation géographique
        /// </summary>
        /// <returns> point</returns>
        public int GetPoidsReferentielLocalisation()
        {
            // The weight grows with geographic precision. For example, Region gives 3 and
            // FranceCommune gives 7.
            switch (ReferentielLocalisation)
            {
                // None weight.
                case EnumGeolocalisation.Aucune:
                    // No weight.
                    return -1;
                // Country weight.
                case EnumGeolocalisation.Pays:
                    // Country.
                    return 1;
                // Region weight.
                case EnumGeolocalisation.Region:
                    // Region.
                    return 3;
                // Same weight as CodeDepartement.
                case EnumGeolocalisation.Departement:
                // Code.
                case EnumGeolocalisation.CodeDepartement:
                    // Department.
                    return 5;
                // Commune weight.
                case EnumGeolocalisation.FranceCommune:
                    // Commune.
                    return 7;
                // An inherited location weighs one less than its reference: a reference at
                // Departement level (5) gives 4. With no reference the weight is -1, the same as
                // Aucune. An unknown enum value throws.
                case EnumGeolocalisation.Herite:
                    // Reference.
                    var c = GetChampReferenceLocalisation();
                    // A missing reference gives -1.
                    return c?.GetPoidsReferentielLocalisation() - 1 ?? -1;
                // Other.
                default:
                    // No other geolocation value is expected.
                    throw new ArgumentOutOfRangeException();
            }
        }

        /// <summary>
        /// Retrouve le champ de reference source de la localisation
        /// </summary>
        public Champ GetChampReferenceLocalisation()
        {
            // Starts from this field.
            return GetChampReferenceLocalisation(this);
        }

        /// <summary>
        /// Follows ChampSource links until a field with an explicit location reference is found. It
        /// returns null when the chain ends first. There is no cycle guard here.
        /// </summary>
        private static Champ GetChampReferenceLocalisation(Champ champ)
        {
            if (champ.ChampReferenceLocalisation != null)
            {
                // Explicit reference.
                return champ.ChampReferenceLocalisation;
            }

            // Follows the source chain.
            if (champ.ChampSource != null)
            {
                // Recurse into the source.
                return GetChampReferenceLocalisation(champ.ChampSource);
            }

            // No location reference was found.
            return null;
        }

        /// <summary> Retourne le nom du champ source a utilisé en fonction du type d'éxecution </summary>
        /// <param name="executionType"> Type d'éxecution </param>
        public string GetNomSourceSQL(EnumTypeExecution executionType)
        {
            // A table field always uses its own SQL name. A model field uses its own name when it
            // has no source or when the query targets the data warehouse. Otherwise the name comes
            // from the end of the source chain.
            if (Owner is Table)
            {
                // Own name.
                return NomSQL;
            }

            if (Owner is Modele modele)
            {
                if (ChampSource == null)
                {
                    // Without a source the field's own SQL name is the only one available.
                    return NomSQL;
                }

                if (modele.IsRequeteSurDW(executionType))
                {
                    // Warehouse queries use the field's own name.
                    return NomSQL;
                }

                // The chain ends at a field with no source or at a table field.
                return ChampSource.GetNomSourceSQL(executionType);
            }

            // For any other owner, the name comes only from the source. Without a source the
            // result is null.
            return ChampSource?.GetNomSourceSQL(executionType);
        }

        /// <summary> Indique si le tri du champ est croissant </summary>
        public virtual bool GetIsTriCroissant()
        {
            // Only an ascending sort counts; every other type is false.
            return Tri.TypeTri == EnumTri.Croissant;
        }

        #endregion

        #region Implémentation de IFormuleOnlyBI

        /// <summary> Retourne la formule en version TelbeZa </summary>
        /// <remarks> résultat de cache, générer par <see cref="GenererFormule"> </see></remarks>
        public FormuleBase FormuleTelbeZa
        {
            // Get.
            get => _formuleTelbeZa;
            // Set.
            set => _formuleTelbeZa = value;
        }

        #endregion

        #region Implémentation de IChampFormule

        /// <summary>
        /// Defaults are overridden by report and operation field subclasses.
        /// </summary>
        public virtual bool IsChampDeSousReport => false;

        /// <summary>
        /// Final report.
        /// </summary>
        public virtual bool IsChampDeReportFinal => false;
        /// <summary>
        /// Operation.
        /// </summary>
        public virtual bool IsOperation => false;

        /// <summary>
        /// Stamp.
        /// </summary>
        string IChampFormule.DernierFormuleCreer
        {
            // Get.
            get => _dernierFormuleCreer;
            // Set.
            set => _dernierFormuleCreer = value;
        }

        /// <summary>
        /// Tri can be null after copying from an element whose Tri is null.
        /// </summary>
        public bool HasTri => Tri != null;

        /// <summary>
        /// These members read Tri directly, so they need a non-null Tri. Check HasTri first.
        /// </summary>
        public EnumTri TypeTri => Tri.TypeTri;
        /// <summary>
        /// Show-without-value flag.
        /// </summary>
        public bool IsTriAfficherSansValeur => Tri.IsAfficherSansValeur;

        /// <summary>
        /// Custom values.
        /// </summary>
        public IReadOnlyList<string> ValeurTriPersonnalisteReadOnly => Tri.ValeurTriPersonnaliseReadOnly;

        /// <summary>
        /// The display name is used in formulas by default. Subclasses can change it depending on
        /// the owner.
        /// </summary>
        public virtual string LibellePourFormule(IChampOwner gestionnaire)
        {
            // Display name.
            return Nom;
        }

        /// <summary>
        /// Used fields.
        /// </summary>
        public RetourAvecErreur RemplirChampUtilise(ICollection<Champ> champs, IChampOwner generateur, bool isRecursif = true)
        {
            InterneRemplirChampUtilise(champs, generateur, isRecursif);
            // A circular reference is detected after the fact: if this field itself ended up in
            // the collected set, an error is returned. The set is still filled either way.
            return champs.GetByIdentifiant(Identifiant) == null
                ? RetourAvecErreur.OperationReussie
                : new RetourAvecErreur(false, Traduction.rs_FormuleCreeReferecneCicrulaire);
        }

        /// <summary>
        /// Internal.
        /// </summary>
        protected virtual void InterneRemplirChampUtilise(ICollection<Champ> champs, IChampOwner generateur,
            bool isRecursif)
        {
            // A field with a source depends only on that source, which is added without further
            // descent.
            if (ChampSource != null)
            {
                // No recursion into the source is done here.
                champs.Add(ChampSource);
                // A source ends the walk.
                return;
            }

            IChampFormule thisIChampFormule = this;
            ModeleFichier modeleFichier = generateur as ModeleFichier;
            // The cache is rebuilt only when it is empty or was built from other text. A failed
            // interpretation leaves the previous formula in place, and the stamp keeps its earlier
            // value.
            if (FormuleTelbeZa == null || thisIChampFormule.DernierFormuleCreer != TexteFormule.TexteOrigine)
            {
                // Uses the generator's formats.
                var interpreterchamp = Interpreteur.Interpreter(TexteFormule, true, new ContainerGenerateurIdentifiantChamp(generateur), null, null,
                    modeleFichier?.GetNumberFormatInfo(),
                    modeleFichier?.GetDateTimeFormatInfo());
                if (interpreterchamp.IsOperationReussie)
                {
                    // Cache.
                    FormuleTelbeZa = interpreterchamp.Retour;
                    // Stamp.
                    thisIChampFormule.DernierFormuleCreer = TexteFormule.TexteOrigine;
                }
            }

            // General formulas and aggregated SQL formulas contribute no used fields here.
            if (FormuleTelbeZa == null || FormuleBIHelper.IsFormuleGeneral(FormuleTelbeZa.Formule)
                                        || FormuleBIHelper.IsFormuleSQLAgrege(FormuleTelbeZa.Formule))
            {
                // Nothing to collect.
                return;
            }

            // The main formula is scanned first with self-references allowed. Its filtered
            // sub-formulas are then scanned while skipping references to this field, so a filter
            // that points back at the field does not count as a dependency.
            InterneRemplirChampUtilise(FormuleTelbeZa, champs, isRecursif, false);
            // Filtered sub-formulas are enumerated separately from the main formula.
            foreach (FormuleBase formuleRecord in FormuleTelbeZa.EnumerateFilteredFormules())
            {
                InterneRemplirChampUtilise(formuleRecord, champs, isRecursif, true);
            }
        }

        /// <summary>
        /// Internal.
        /// </summary>
        private void InterneRemplirChampUtilise(FormuleBase formule, ICollection<Champ> champs, bool isRecursif,
            bool isStopPourChampPassee)
        {
            // Previous-record references are skipped.
            foreach (FormuleBase formuleInterne in formule.EnumererFormulesSaufPreviousRecord())
            {
                // Each field is added only once. This set check is also what stops the recursion
                // on cycles between formulas.
                if (formuleInterne is FormuleChamp formChamp
                    && (!isStopPourChampPassee || formChamp.Champ != this)
                    && !champs.Contains(formChamp.Champ))
                {
                    // Added before recursing, which blocks cycles.
                    champs.Add(formChamp.Champ);
                    //sinon on analyse pas dans les champs en amont ou le champ est un calcul formule qui contient des calculs formules ...
                    if (isRecursif && formChamp.Champ.ChampSource == null)
                    {
                        // The nested field's own owner is used as the context.
                        formChamp.Champ.InterneRemplirChampUtilise(champs, formChamp.Champ.Owner, true);
                    }
                }
            }
        }

        /// <summary> Ajoute a la liste champs les champs sources (si ce champ n'est pas une formule); </summary>
        /// <param name="champs"> Retourne les champs source </param>
        /// <returns> RetourAvecErreur, erreur correspond a la reference circulaire </returns>
        public RetourAvecErreur RemplirChampSourceUtilise(List<Champ> champs,
            bool isStopAuPremierChampModeleOuChampTable)
        {
            // Fresh visited list.
            RemplirChampSourceUtilise(champs, new List<Champ>(), isStopAuPremierChampModeleOuChampTable);
            // Same circular check as RemplirChampUtilise: if this field appears among its own
            // sources, an error is returned.
            return champs.GetByIdentifiant(Identifiant) == null
                ? RetourAvecErreur.OperationReussie
                : new RetourAvecErreur(false, Traduction.rs_FormuleCreeReferecneCicrulaire);
        }

        /// <summary>
        /// Internal.
        /// </summary>
        internal virtual void RemplirChampSourceUtilise(List<Champ> champs, List<Champ> champsVisite,
            bool isStopAuPremierChampModeleOuChampTable)
        {
            // The visited list guards against cycles. A field met a second time adds nothing.
            if (champsVisite.Contains(this))
            {
                // Already visited.
                return;
            }

            // Marked before recursing.
            champsVisite.Add(this);
            // In stop mode, the first field owned by a Modele or a Table is the answer, even if it
            // has its own formula or source.
            if (isStopAuPremierChampModeleOuChampTable)
            {
                if (Owner is Modele)
                {
                    // Model field.
                    champs.Add(this);
                    return;
                }

                if (Owner is Table)
                {
                    // Table field.
                    champs.Add(this);
                    return;
                }
            }

            if (ChampSource != null)
            {
                // Recursion goes into the source only.
                ChampSource.RemplirChampSourceUtilise(champs, champsVisite, isStopAuPremierChampModeleOuChampTable);
                return;
            }

            IChampFormule thisIChampFormule = this;
            // A field with neither source nor formula counts as a source itself. Report fields
            // never count.
            if (!champs.Contains(this) && !IsChampReport && string.IsNullOrEmpty(TexteFormule.TexteOrigine))
            {
                // Leaf source.
                champs.Add(this);
            }

            if (string.IsNullOrEmpty(TexteFormule.TexteOrigine))
            {
                // A field with no formula has nothing more to expand.
                return;
            }

            IRetourAvecErreur<FormuleBase> interpreteurFormule;
            ModeleFichier modeleFichier = Owner as ModeleFichier;
            if (FormuleTelbeZa == null || thisIChampFormule.DernierFormuleCreer != TexteFormule.TexteOrigine)
            {
                // Uses the owner's formats.
                interpreteurFormule = Interpreteur.Interpreter(TexteFormule, true, new ContainerGenerateurIdentifiantChamp(Owner), null, null,
                    modeleFichier?.GetNumberFormatInfo(),
                    modeleFichier?.GetDateTimeFormatInfo());
                if (interpreteurFormule.IsOperationReussie)
                {
                    // The cache stamp is updated together with the formula.
                    FormuleTelbeZa = interpreteurFormule.Retour;
                    // Stamp.
                    thisIChampFormule.DernierFormuleCreer = TexteFormule.TexteOrigine;
                }
            }

            if (FormuleTelbeZa == null)
            {
                // The interpretation failed with no earlier cache.
                return;
            }

            // The sources of every field used in the formula are collected, sharing one visited
            // list so that a shared field is expanded only once.
            IEnumerable<Champ> champsUtiliser = FormuleTelbeZa.EnumererFormulesChamp().Select(formule => formule.Champ);

            foreach (Champ champForFormule in champsUtiliser)
            {
                // The visited list is shared.
                champForFormule.RemplirChampSourceUtilise(champs, champsVisite,
                    isStopAuPremierChampModeleOuChampTable);
            }
        }

        /// <summary> Remplace les occurences du champ par son nom dans la formule </summary>
        /// <param name="champ"> Champ </param>
        public void RemplacerDansFormule(Champ champ)
        {
            // The named identifier of the given field is replaced by that field's own formula text
            // in brackets. RetablirDansFormule performs the reverse substitution. Matching ignores
            // case.
            SetTexteFormule(
                StringHelper.Remplacer(TexteFormule.TexteOrigine, InterpreteurChampHelper.GetIdentifiantNomme(champ),
                    ConstantePersistance.Formule.CROCHETOUVRANT + champ.TexteFormule.TexteOrigine
                                                                + ConstantePersistance.Formule.CROCHETOUVRANTFERMANT,
                    StringComparison.OrdinalIgnoreCase), TexteFormule.Langue);
        }

        /// <summary> Remplace les occurences du champ par son nom dans la formule </summary>
        /// <param name="champ"> Champ </param>
        public void RemplacerParVideDansFormule(Champ champ)
        {
            // Case is ignored when the text is removed.
            SetTexteFormule(
                StringHelper.Remplacer(TexteFormule.TexteOrigine, InterpreteurChampHelper.InterpreterChamp(champ), string.Empty
                    , StringComparison.OrdinalIgnoreCase), TexteFormule.Langue);
        }

        /// <summary> Rétablie le champ dans la formule a la place du bon identifiant </summary>
        /// <param name="champ"> Champ </param>
        public void RetablirDansFormule(Champ champ)
        {
            // Reverse substitution.
            SetTexteFormule(
                StringHelper.Remplacer(TexteFormule.TexteOrigine, champ.TexteFormule.TexteOrigine, InterpreteurChampHelper.InterpreterChamp(champ),
                    StringComparison.OrdinalIgnoreCase), TexteFormule.Langue);
        }

        /// <summary> calcul si le champ a une requête sql </summary>
        /// <param name="execution"> type d'éxecution </param>
        public virtual bool IsCompatibleSQL(EnumTypeExecution execution, bool isTraductionSQLPossible)
        {
            bool isChampCompatible;
            // The element source is resolved per execution type.
            switch (GestionnaireElementSourceChampHelper.RetrouverElementSource(this, execution))
            {
                // Self.
                case EnumElementSource.LuiMeme:
                    // The field computes its own SQL.
                    isChampCompatible = true;
                    break;

                // Source.
                case EnumElementSource.ChampSource:
                    // The source decides.
                    isChampCompatible = ChampSource.IsCompatibleSQL(execution, isTraductionSQLPossible);
                    break;

                // Formula.
                case EnumElementSource.Formule:
                    // The cache is used. A formula that is just this field itself is treated as
                    // not SQL-compatible, which prevents endless self-evaluation.
                    var champFormule = GenererFormule(false);
                    if (!champFormule.IsOperationReussie
                        || (champFormule.Retour.FormuleTelbeZa is FormuleChamp formuleChamp
                            && formuleChamp.Champ == this))
                    {
                        // Incompatible.
                        isChampCompatible = false;
                        break;
                    }

                    // Unless an SQL aggregate function wraps the formula, mixing aggregated and
                    // non-aggregated fields cannot be expressed in one SQL query. For example, SUM
                    // of a measure plus a raw category field is rejected.
                    if (!champFormule.Retour.FormuleTelbeZa.IsUtiliseFormuleSQLAgrege())
                    {
                        List<FormuleChamp> retour =
                            champFormule.Retour.FormuleTelbeZa.EnumererFormulesChamp().ToList();
                        bool isAnyUnagreged =
                            retour.Any(champ => !champ.Champ.IsAgrege);
                        bool isAnyAgreged = retour.Any(champ => champ.Champ.IsAgrege);
                        if (isAnyUnagreged && isAnyAgreged)
                        {
                            // Mixed aggregation.
                            isChampCompatible = false;
                            // Incompatible.
                            break;
                        }
                    }

                    // Overall compatibility.
                    isChampCompatible = champFormule.Retour.FormuleTelbeZa.IsFormuleEntierementCompatibleSQL(execution
                        , isTraductionSQLPossible);
                    // The multi-request check only runs for a multi-request owner when the formula
                    // is otherwise compatible. There the fields must all come from the same
                    // request.
                    if (!(Owner.IsSourceMultiRequete && isChampCompatible))
                    {
                        // Done.
                        break;
                    }

                    // The sources used are collected for the same-request check.
                    List<Champ> champs = new List<Champ>();
                    RemplirChampSourceUtilise(champs, false);
                    // Every field must come from the same request.
                    isChampCompatible = !Owner.IsChampsRequetesDifferentes(champs);
                    // Done.
                    break;

                // Other.
                default:
                    // Unknown cases throw.
                    throw new ArgumentOutOfRangeException();
            }

            // Result.
            return isChampCompatible;
        }

        /// <summary> Génère la formule TelbeZa du champ, en utilisant le cache si la formule n'a pas changé </summary>
        /// <param name="isForcerGenerer"> Ne pas utiliser le cache </param>
        public IRetourAvecErreur<ChampFormuleExecutionBI<Champ>> GenererFormule(bool isForcerGenerer)
        {
            IChampFormule thisIChampFormule = this;
            // The cache is valid when a formula exists and was generated from the current original
            // text. isForcerGenerer bypasses it.
            if (!isForcerGenerer && FormuleTelbeZa != null && thisIChampFormule.DernierFormuleCreer == TexteFormule.TexteOrigine)
            {
                // Cache hit.
                return RetourAvecErreurHelper.Create(
                    new ChampFormuleExecutionBI<Champ>(this, FormuleTelbeZa, Agregation, Calcul));
            }

            ModeleFichier modeleFichier = Owner as ModeleFichier;
            // Uses the owner's number and date formats.
            var interpreteurFormule = Interpreteur.Interpreter(TexteFormule, true,
                new ContainerGenerateurIdentifiantChamp(Owner), null, null,
                modeleFichier?.GetNumberFormatInfo(),
                modeleFichier?.GetDateTimeFormatInfo());
            // On failure the cache and its stamp keep their old values, and the error is passed
            // back unchanged.
            if (!interpreteurFormule.IsOperationReussie)
            {
                // The error is passed through.
                return RetourAvecErreurHelper.ToRetour<ChampFormuleExecutionBI<Champ>>(interpreteurFormule);
            }

            // The cache is written with its stamp in the same step, so that later cache checks
            // compare against this text.
            FormuleTelbeZa = interpreteurFormule.Retour;
            thisIChampFormule.DernierFormuleCreer = TexteFormule.TexteOrigine;
            // Fresh result.
            return RetourAvecErreurHelper.Create(
                new ChampFormuleExecutionBI<Champ>(this, FormuleTelbeZa, Agregation, Calcul));
        }

        /// <summary> Retourne la formule de qualité en version TelbeZa </summary>
        public IRetourAvecErreur<FormuleBase> GenererFormuleQualite()
        {
            // The quality formula is interpreted on every call, without a cache.
            ModeleFichier modeleFichier = Owner as ModeleFichier;
            return Interpreteur.Interpreter(QualiteTexteFormuleValidation, true,
                new ContainerGenerateurIdentifiantChamp(Owner), null, null,
                modeleFichier?.GetNumberFormatInfo(), modeleFichier?.GetDateTimeFormatInfo());
        }

        /// <summary>
        /// No upstream spreadsheet calculation is allowed here. Subclasses may allow it.
        /// </summary>
        public virtual bool IsAutoriseCalculTableurSurChampEnAmont()
        {
            // Denied.
            return false;
        }

        /// <summary>
        /// Obtient le nom de la formule pour le type de champ spécifié.
        /// </summary>
        /// <param name="enumFormule">Le type de formule.</param>
        /// <param name="texteOrigine">Le texte d'origine.</param>
        /// <param name="langue">La langue.</param>
        /// <returns>Le nom de la formule en fonction du type de champ.</returns>
        protected static string GetTexteFormuleChampCalculed(EnumFormule enumFormule, string texteOrigine,
            EnumLangue langue)
        {
            // The original text is wrapped on separate lines, for example "NAME(" + newline + text
            // + newline + ")".
            return FormuleBIHelper.GetNomFormule(enumFormule, langue)
                   + ConstantePersistance.Formule.PARENTHESE1OUVRANTE + Environment.NewLine + texteOrigine +
                   Environment.NewLine + ConstantePersistance.Formule.PARENTHESE1FERMANTE;
        }

        private static string ConvertirTexteFormule(string texte, EnumLangue langueActuel, EnumLangue langue)
        {
            // Translation goes through a temporary TexteFormule, so the field's own formula is
            // left untouched.
            var texteFormule = new TexteFormule(texte, langueActuel);
            // Translates to the target language.
            texteFormule.SetLangueEtTraduire(langue);
            // The translated text.
            return texteFormule.TexteOrigine;
        }

        /// <summary> Représente la source du champ </summary>
        /// <param name="modele"> modèle </param>
        public Champ GetChampSourceFormuleSimple(Modele modele)
        {
            if (ChampSource != null)
            {
                // Direct source.
                return ChampSource;
            }

            ModeleFichier modeleFichier = modele as ModeleFichier;
            // Unlike the other interpretations, this call passes the model as an extra context
            // argument. The result is not cached.
            var interpreteurFormule = Interpreteur.Interpreter(TexteFormule, true,
                new ContainerGenerateurIdentifiantChamp(modele), modele, null,
                modeleFichier?.GetNumberFormatInfo(),
                modeleFichier?.GetDateTimeFormatInfo());

            if (!interpreteurFormule.IsOperationReussie)
            {
                // The interpretation failed.
                return null;
            }

            FormuleBase retour = interpreteurFormule.Retour;

            // Conversion wrappers are unwrapped level by level. For example, a formula that
            // converts a field to text and then to a number still yields that field.
            while (FormuleBIHelper.IsConversionFormule(retour.Formule))
            {
                // Unwraps one conversion.
                retour = ((Formule1Parametre)retour).Parametre1;
            }

            if (retour is FormuleChamp formuleChamp)
            {
                // The innermost field is returned.
                return formuleChamp.Champ;
            }

            // Not a single field.
            return null;
        }


        /// <summary>
        /// Legacy column-type names are matched ignoring case. Unknown values map to Champ.
        /// </summary>
        private static EnumAgregationFormule ConvertEnumAgregationFormuleGrey(string value)
        {
            // Case is ignored when matching these names.
            if (value.Equals(ConstantePersistance.Formule.GRAY_TYPE_COLONNE, StringComparison.OrdinalIgnoreCase))
            {
                // Column.
                return EnumAgregationFormule.Champ;
            }

            if (value.Equals(ConstantePersistance.Formule.GRAY_TYPE_FORMULE, StringComparison.OrdinalIgnoreCase))
            {
                // Formula.
                return EnumAgregationFormule.Formule;
            }

            if (value.Equals(ConstantePersistance.Formule.GRAY_TYPE_INTERNE, StringComparison.OrdinalIgnoreCase))
            {
                // Internal.
                return EnumAgregationFormule.Aucune;
            }

            // Champ is the default.
            return EnumAgregationFormule.Champ;
        }

        #endregion

        #region Implementation de ISousElementRapport

        /// <summary>
        /// Hook.
        /// </summary>
        public virtual void OwnerChargementFini(bool isChargerDepuisGray)
        {
            // The source field is only re-linked once the owner has finished loading. At that
            // point the sibling fields and tables exist.
            if (ChampSource == null && !String.IsNullOrEmpty(ChampSourceId))
            {
                // First, a clone of the table field is tried through the saved table alias, when
                // the model can reach its original table. If that fails or no alias was saved, the
                // field is looked up by identifier in the owner's sources.
                if (Owner is Modele modele && !string.IsNullOrEmpty(TableSourceAlias) && modele.CanGetOriginalTable())
                {
                    // Table clone.
                    ChampSource = BIHelper.CloneChampTable(modele, TableSourceAlias, ChampSourceId);
                }

                if (ChampSource == null)
                {
                    // Lookup by identifier.
                    ChampSource = GestionnaireChampHelper.GetChampSourceByIdentifiant<Champ>(Owner, ChampSourceId);
                }
            }

            // A field with a source gets its formula text regenerated from that source. This
            // replaces any loaded text.
            if (ChampSource != null)
            {
                // The text is regenerated from the source.
                TexteFormule.SetTexte(InterpreteurChampHelper.InterpreterChamp(ChampSource), TexteFormule.Langue, Owner);
            }
            else if (_IsChampReportCalculGray || _isCalculTableurGray)
            {
                // Legacy rewrite.
                var texte = TexteFormule.TexteOrigine;
                var langue = TexteFormule.Langue;
                texte = RemplacerFormulesZoneGray(texte, langue);
                texte = RemplacerNomChampGrayParIdentifiant(texte, langue);
                // Stored unresolved.
                TexteFormule.SetTexteOrigine(texte, langue);
            }
            else
            {
                // The loaded text is resolved against the owner.
                TexteFormule.SetTexte(TexteFormule.TexteOrigine, TexteFormule.Langue, Owner);
            }

            // Field references in a cached formula point to objects from before loading or
            // copying. They are re-resolved by identifier against the owner, and an unknown
            // identifier leaves the reference at whatever GetChampByIdentifiant returns.
            if (FormuleTelbeZa != null)
            {
                foreach (FormuleChamp formuleChamp in FormuleTelbeZa.EnumererFormulesChamp())
                {
                    // Rebind.
                    formuleChamp.Champ = Owner.GetChampByIdentifiant<Champ>(formuleChamp.Identifiant);
                }
            }

            if (!string.IsNullOrEmpty(_idChampReferenceLocalisation))
            {
                // Resolved by identifier against the owner.
                ChampReferenceLocalisation = Owner.GetChampByIdentifiant<Champ>(_idChampReferenceLocalisation);
            }

            // Substitution fields of the obsolescence data are also bound to the loaded owner
            // here.
            Obsolescence.BindSubstitutionField(Owner);
        }
        #endregion

        /// <summary>
        /// Sorts are rebuilt through InstancierTri rather than referenced, so overrides that build
        /// custom sorts take part in the copy. A null source gives a null sort.
        /// </summary>
        private void CopyTri(Champ elementACopier)
        {
            if (elementACopier.Tri != null)
            {
                // Rebuilt.
                Tri = InstancierEtCopierTri(elementACopier.Tri);
            }
            else
            {
                // A null source sort stays null.
                Tri = null;
            }

            if (elementACopier.TriPourBuilder != null)
            {
                // The builder sort is copied the same way.
                TriPourBuilder = InstancierEtCopierTri(elementACopier.TriPourBuilder);
            }
            else
            {
                // A null builder sort stays null.
                TriPourBuilder = null;
            }
        }

        #region Méthodes de persistance

        /// <summary> Charge le masque d'affichage depuis les anciens formats </summary>
        /// <param name="groupe"> groupe persistant </param>
        /// <returns> Masque d'affichage compatible, null si absent </returns>
        public static MasqueAffichage AffecterMasqueAffichageCompatibiliteAscendante(GroupePersistantDico groupe)
        {
            EnumMasqueAffichage valeurDefaut;
            // The older legacy mask key is checked first. Its integer and decimal aliases are
            // expanded to currency masks, chosen from the currency symbol of the current culture:
            // "$" gives dollar and anything else gives euro.
            string valeur = groupe.GetPropriete(ConstantePersistance.Champ.MASQUE_AFFICHAGE_GRAY, ConstantePersistance.Champ.MASQUE_AFFICHAGE_GRAY, string.Empty);
            if (!string.IsNullOrEmpty(valeur))
            {
                if (string.Equals(valeur, ConstantePersistance.Champ.MASQUE_AFFICHAGE_ENTIER, StringComparison.OrdinalIgnoreCase))
                {
                    // The choice depends on the currency symbol of the current culture.
                    valeurDefaut = CultureInfo.CurrentCulture.NumberFormat.CurrencySymbol == "$"
                        ? EnumMasqueAffichage.EntierDollarZalralin
                        : EnumMasqueAffichage.EntierEuroZalralin;

                    // Integer legacy mask.
                    return FabriqueMasqueAffichage.CreerMasque(valeurDefaut);
                }

                if (string.Equals(valeur, ConstantePersistance.Champ.MASQUE_AFFICHAGE_DECIMAL, StringComparison.OrdinalIgnoreCase))
                {
                    valeurDefaut = CultureInfo.CurrentCulture.NumberFormat.CurrencySymbol == "$"
                        ? EnumMasqueAffichage.DecimalDollarZalralin
                        : EnumMasqueAffichage.DecimalEuroZalralin;

                    // Decimal legacy mask.
                    return FabriqueMasqueAffichage.CreerMasque(valeurDefaut);
                }

                // Other values are passed to the factory unchanged.
                return FabriqueMasqueAffichage.CreerMasque(valeur);
            }

            // The newer legacy key is used only when the older one is absent or empty.
            valeur = groupe.GetPropriete(ConstantePersistance.Champ.MASQUE_AFFICHAGE_GRAYNET, ConstantePersistance.Champ.MASQUE_AFFICHAGE_GRAYNET, string.Empty);
            if (!string.IsNullOrEmpty(valeur))
            {
                // The value is passed to the mask factory as it stands.
                return FabriqueMasqueAffichage.CreerMasque(valeur);
            }

            // No legacy mask.
            return null;
        }

        /// <summary> Affecte le masque d'affichage chargé depuis les anciens formats </summary>
        /// <param name="groupe"> groupe persistant </param>
        public void AffecterMasque(GroupePersistantDico groupe)
        {
            // With no legacy mask present, the current mask is kept rather than being set to null.
            Masque = AffecterMasqueAffichageCompatibiliteAscendante(groupe) ?? Masque;
        }

        /// <summary>
        /// Runs at the start of Enregistrer, before any key is written, because it updates NomSQL,
        /// ChampSourceId and TableSourceAlias for the writes that follow.
        /// </summary>
        private void EnregistrerChampsOptionnels(GroupePersistantDico groupe, EnumEnregistrerArgs args)
        {
            //on s'assure d'avoir un NomSQL valide en cas de resync depuis un dw difficile
            if (string.IsNullOrEmpty(NomSQL))
            {
                // The identifier is used as a fallback SQL name.
                NomSQL = Identifiant;
            }

            // The sort type is written only when a sort exists. Saving assumes Tri is never null,
            // as Initialiser guarantees.
            if (Tri.TypeTri != EnumTri.Aucun)
            {
                groupe.AjouterValeur(Tri.TypeTri, ConstantePersistance.Champ.TRI);
                // The sort writes its own details.
                Tri.Enregistrer(groupe, args);
            }

            if (TriPourBuilder != null && TriPourBuilder.TypeTri != EnumTri.Aucun)
            {
                // The builder sort is written under its own key.
                groupe.AjouterValeur(TriPourBuilder.TypeTri, ConstantePersistance.Champ.TRI_2);
                groupe.AjouterIEnregistrable(args, TriPourBuilder, false,
                    ConstantePersistance.Champ.TRI_POUR_BUILDER);
            }

            // The resolved source field is flattened to its identifier, plus the table alias when
            // the source belongs to a Table. This must run before the base keys are written in
            // Enregistrer, which reads ChampSourceId and TableSourceAlias. When ChampSource is
            // null, ChampSourceId becomes null and is not written. TableSourceAlias keeps any
            // earlier value.
            ChampSourceId = ChampSource?.Identifiant;
            if (ChampSource?.Owner is Table table)
            {
                // The alias comes from the source field's table.
                TableSourceAlias = table.Alias;
            }

            // The location reference field is saved by identifier only. OwnerChargementFini
            // resolves it again after loading.
            _idChampReferenceLocalisation = ChampReferenceLocalisation?.Identifiant;
        }

        /// <summary>
        /// Load.
        /// </summary>
        private RetourAvecErreur ChargerChampAntiBug(GroupePersistantDico groupe, bool isChargerDepuisGray)
        {
            if (isChargerDepuisGray)
            {
                // The key is removed once it is read.
                SetAgregationFormule(groupe.GetProprieteAndRemove(ConstantePersistance.Champ.TYPE_CHAMP_CALCUL_COLONNE_GRAY, null,
                    EnumAgregationFormule.Aucune, ConvertEnumAgregationFormuleGrey));
            }

            // Always succeeds.
            return RetourAvecErreur.OperationReussie;
        }

        /// <summary>
        /// Handles keys that only some formats carry: the qualification key from newer files,
        /// legacy sort flags, legacy formula text and the explicit size.
        /// </summary>
        private RetourAvecListErreur ChargerChampsOptionnels(GroupePersistantDico groupe, EnumEnregistrerArgs args, bool isChargerDepuisGray)
        {
            // In non-legacy files this key overrides the qualification read earlier in Charger.
            if (!isChargerDepuisGray && groupe.Contains(ConstantePersistance.Champ.QUALIFICATION))
            {
                Qualification = groupe.GetProprieteAndRemove(ConstantePersistance.Champ.QUALIFICATION,
                    EnumQualification.Indicateur);
            }

            if (isChargerDepuisGray && groupe.Contains(ConstantePersistance.Champ.INDIC_TRIE_GRAY))
            {
                // The legacy sort flag is read and removed in one call. If the flag contains the
                // fixed-sort marker, TriPourBuilder becomes TriAucun; for any other value it
                // becomes TriFixer. The chosen sort then loads its own keys from the same group.
                if (groupe.GetProprieteAndRemove(ConstantePersistance.Champ.INDIC_TRIE_GRAY, ConstantePersistance.Champ.INDIC_TRIE_FIXE_GRAY)
                    .Contains(ConstantePersistance.Champ.INDIC_TRIE_FIXE_GRAY, StringComparison.OrdinalIgnoreCase))
                {
                    // A fixed flag maps to no builder sort.
                    TriPourBuilder = new TriAucun();
                }
                else
                {
                    // Any other flag maps to a fixed sort.
                    TriPourBuilder = new TriFixer();
                }

                // Loads the builder sort.
                TriPourBuilder.Charger(groupe, args, false);
            }

            // The builder sort type is saved under its own key. An unknown type keeps the current
            // instance and loads into it.
            if (!isChargerDepuisGray && groupe.Contains(ConstantePersistance.Champ.TRI_2))
            {
                if (Enum.TryParse(groupe.GetProprieteAndRemove(ConstantePersistance.Champ.TRI_2,
                        string.Empty), out EnumTri tri))
                {
                    TriPourBuilder = InstancierTri(tri);
                }

                // Loads the builder sort.
                groupe.ChargerIEnregistrable(true, args, TriPourBuilder, ConstantePersistance.Champ.TRI_POUR_BUILDER);
            }

            // The legacy sort block runs only when the group has no IndexTri key. Files that carry
            // IndexTri skip this block, and their Tri keeps the value set by Initialiser or by
            // earlier loading.
            if (!groupe.Contains(Classe.ConstantePersistance.Champ.INDEX_TRI))
            {
                string tri = groupe.GetProprieteAndRemove(ConstantePersistance.Champ.TRI, ConstantePersistance.Champ.TRI_GRAY,
                    ConstantePersistance.Champ.TRI_GRAY_FIXE);
                // Only a leading lowercase 't' is stripped before the value is compared with the
                // custom-sort marker or parsed as an EnumTri. For example, "tCroissant" becomes
                // "Croissant".
                if (tri[0] == 't')
                {
                    // Strips the prefix.
                    tri = tri.Remove(0, 1);
                }

                // A custom sort from the legacy format is mapped to a descending sort. If the
                // legacy "show without value" flag is present and true, the descending variant
                // that also shows rows without values is used instead.
                if (tri.Contains(ConstantePersistance.Champ.TRI_PERSO, StringComparison.OrdinalIgnoreCase))
                {
                    bool isPresenceValeur = false;
                    if (groupe.GetDonnee(ConstantePersistance.ElementRapport.EST_AFFICHER_SANSVALEUR)
                        is ProprieteString property)
                    {
                        // Reads the flag.
                        isPresenceValeur = property.As<bool>();
                    }

                    // This choice is made before Tri.Charger reads the rest of the legacy sort
                    // data.
                    Tri = InstancierTri(isPresenceValeur ? EnumTri.DecroissantSansValeur : EnumTri.Decroissant);
                }
                else if (groupe.Contains(ConstantePersistance.Champ.GRAY_VALEUR_TRI))
                {
                    Tri = InstancierTri(EnumTri.FixerValeur);
                }
                else
                {
                    // If parsing fails, Tri keeps its current instance, so Tri.Charger still has
                    // an object to load into.
                    if (Enum.TryParse(tri, out EnumTri tri2))
                    {
                        // Parsed sort.
                        Tri = InstancierTri(tri2);
                    }
                }

                // The sort loads its own values.
                Tri.Charger(groupe, args, isChargerDepuisGray);
            }

            // After loading, an empty SQL name falls back to the display name. The save path falls
            // back to Identifiant instead.
            if (string.IsNullOrEmpty(NomSQL))
            {
                // Display name fallback.
                NomSQL = Nom;
            }

            // The legacy mask, if present, overrides the loaded mask.
            AffecterMasque(groupe);

            // These two flags record which legacy formula format was seen. OwnerChargementFini
            // reads them after the whole owner is loaded to decide how to rewrite the formula
            // text. They must be set here, during Charger.
            _IsChampReportCalculGray = groupe.Contains(ConstantePersistance.Champ.CHAMP_REPORT_CALCULE_GRAY);

            // Only the presence of the key is tested here. The value itself is read and removed
            // just below, so the flag stays true even when the formula text is empty.
            _isCalculTableurGray = groupe.Contains(ConstantePersistance.Champ.TEXT_FORMULA_GRAY);

            if (_isCalculTableurGray)
            {
                // The legacy marker characters are removed before conversion.
                string texteOrigine = groupe.GetProprieteAndRemove(ConstantePersistance.Champ.TEXT_FORMULA_GRAY, string.Empty);

                // Stripped.
                texteOrigine = StringHelper.OterDiese(texteOrigine);

                // A complex legacy formula is wrapped in an SQL formula function chosen from the
                // field type. The choice depends on AgregationFormule, which ChargerChampAntiBug
                // set earlier in Charger. That is why ChargerChampAntiBug must run before this
                // method.
                if (groupe.GetProprieteAndRemove(ConstantePersistance.Formule.SI_COMPLEXE, false))
                {
                    EnumFormule enumFormule;

                    // Aucune and Champ both use the SQL aggregated wrapper.
                    if (AgregationFormule == EnumAgregationFormule.Aucune)
                    {
                        // SQL aggregated.
                        enumFormule = FormuleBIHelper.GetTypeFormuleSQLAgreged(Type);
                    }
                    else if (AgregationFormule == EnumAgregationFormule.Champ)
                    {
                        // SQL aggregated.
                        enumFormule = FormuleBIHelper.GetTypeFormuleSQLAgreged(Type);

                        // When the column carries a real aggregation, every SUM( is prefixed with
                        // the aggregation name. The SQL count-distinct token is then swapped for
                        // the internal count-distinct function, so the text matches the
                        // aggregation that is already applied.
                        if (!Agregation.IsIn(EnumAgregation.Aucune, EnumAgregation.Defaut))
                        {
                            // Aggregation name.
                            var agregferm = ChampResolver.GetNomAgregation(Agregation);
                            // Prefix the aggregation.
                            texteOrigine = StringHelper.Remplacer(texteOrigine, ConstantePersistance.Formule.SQLSUM + "(",
                                agregferm + ConstantePersistance.Formule.SQLSUM + "(", StringComparison.OrdinalIgnoreCase);
                            //Si COMMECOUNT parcequ'on est en SUM il a fallu changer la formule
                            texteOrigine = StringHelper.Remplacer(texteOrigine, ConstantePersistance.Formule.SQLCOUNTDISTINCT,
                                ConstantePersistance.Formule.COUNTDISTINCT, StringComparison.OrdinalIgnoreCase);
                        }
                    }
                    else
                    {
                        // Any other formula type uses the plain SQL wrapper.
                        enumFormule = FormuleBIHelper.GetTypeFormuleSQL(Type);
                    }

                    // The wrapper is written in the internal language.
                    texteOrigine = GetTexteFormuleChampCalculed(enumFormule, texteOrigine, EnumLangue.TelbeZa);
                }
                else
                {
                    // A simple legacy formula is translated from the legacy language to the
                    // internal language. It is wrapped in the internal formula function only for
                    // fields that do not belong to a Table.
                    texteOrigine = ConvertirTexteFormule(texteOrigine, EnumLangue.GRAY, EnumLangue.TelbeZa);

                    if (!(Owner is Table))
                    {
                        // Table fields keep the plain translated text.
                        texteOrigine = GetTexteFormuleChampCalculed(EnumFormule.TelbeZa, texteOrigine, EnumLangue.TelbeZa);
                    }
                }

                // A field owned by a Table never keeps a calculation mode from a legacy formula,
                // even if the Calcul loaded earlier in Charger said otherwise.
                if (Owner is Table)
                {
                    // No calculation.
                    Calcul = EnumCalcul.Aucun;
                }

                // The legacy connection-name token is replaced by the internal ConnexionName
                // function name. This happens after wrapping, so both the wrapped and the plain
                // forms are covered.
                texteOrigine = StringHelper.Remplacer(texteOrigine, ConstantePersistance.Formule.CONNEXIONNAME,
                    FormuleBIHelper.GetNomFormule(EnumFormule.ConnexionName, EnumLangue.TelbeZa), StringComparison.OrdinalIgnoreCase);
                // SetTexteOrigine is used rather than SetTexte, so the text is not resolved
                // against the owner yet. Resolution happens in OwnerChargementFini, once all
                // sibling fields exist.
                TexteFormule.SetTexteOrigine(texteOrigine, EnumLangue.TelbeZa);
            }

            // A size is only present when EnregistrerChampAntiBug wrote one, that is, when it
            // differs from SIZE_DEFAULT. Otherwise Taille keeps the default set by Initialiser.
            if (groupe.Contains(ConstantePersistance.Champ.TAILLE_CHAMP))
            {
                int taille = groupe.GetProprieteAndRemove<int>(ConstantePersistance.Champ.TAILLE_CHAMP);
                // A fresh inheritable value is created for the loaded size.
                Taille = new ValeurHeritable<int>(taille);
            }

            // An empty error list.
            return new RetourAvecListErreur();
        }

        /// <summary>
        /// Save.
        /// </summary>
        private void EnregistrerChampAntiBug(GroupePersistantDico groupe, EnumEnregistrerArgs args)
        {
            // Size is written only when the inheritance level matches the level being saved and
            // the value differs from SIZE_DEFAULT. For example, with SIZE_DEFAULT at 50, a size of
            // 50 is never written and comes back as the default on load.
            if (Taille.Heritage.IsNiveauAEnregistrer(NiveauHeritageAEnregistrer) && Classe.ConstantePersistance.Champ.SIZE_DEFAULT != Taille.Valeur)
            {
                // Written.
                groupe.AjouterValeur(Taille.Valeur, Classe.ConstantePersistance.Champ.TAILLE_CHAMP);
            }
        }

        #endregion

        #region Ciopiable

        /// <summary>
        /// Instance.
        /// </summary>
        public override ICopyable CreerInstance()
        {
            // An incomplete instance for copying; the caller fills it.
            return new Champ();
        }

        #endregion

        #region IPersistant

        /// <summary>
        /// Load.
        /// </summary>
        public override RetourAvecListErreur Charger(GroupePersistantDico groupe, EnumEnregistrerArgs args, bool isChargerDepuisGray)
        {
            RetourAvecListErreur erreurs = new RetourAvecListErreur();
            // Base load.
            RetourAvecListErreur retourChargeBase = base.Charger(groupe, args, isChargerDepuisGray);
            if (!retourChargeBase.IsOperationReussie) { return retourChargeBase; }

            // ChargerChampAntiBug must run before ChargerChampsOptionnels, because the legacy
            // formula conversion reads AgregationFormule, which this call sets. It currently
            // always reports success.
            RetourAvecErreur retourChargeAnti = ChargerChampAntiBug(groupe, isChargerDepuisGray);
            if (!retourChargeAnti.IsOperationReussie)
            {
                erreurs.Add(retourChargeAnti);
                // Stop on failure.
                return erreurs;
            }

            // Type is loaded first among the field keys, because ChargerChampsOptionnels later
            // chooses formula functions from it.
            Type = groupe.GetProprieteAndRemove(Classe.ConstantePersistance.Champ.TYPE_DE_CHAMP,
                ConstantePersistance.Champ.TYPE_CHAMP_GRAY, EnumChamp.Entier,
                EnumChampHelper.ConvertirStringChampTypeGray);

            // Current key only.
            IsBlob = groupe.GetProprieteAndRemove(Classe.ConstantePersistance.Champ.IS_BLOB, false);
            // Accepts the current key or the legacy key.
            Qualification = groupe.GetProprieteAndRemove(CLE_QUALIFICATION_PINK,
                Classe.ConstantePersistance.Champ.QUALITE_GRAY, EnumQualification.Indicateur, ConvertEnumQualificationGrey);
            Agregation = groupe.GetProprieteAndRemove(Classe.ConstantePersistance.Champ.AGGREGATION,
                Classe.ConstantePersistance.Champ.AGREGATION_GRAY, EnumAgregation.Aucune, ConvertEnumAgregationGrey);
            // Accepts the current key or the legacy key.
            IndexTri = groupe.GetProprieteAndRemove(Classe.ConstantePersistance.Champ.INDEX_TRI,
                ConstantePersistance.Champ.NO_ORDRE, 0);
            // Loads into the existing mask.
            groupe.ChargerIEnregistrable(isChargerDepuisGray, args, Masque,
                Classe.ConstantePersistance.Champ.MASQUE_AFFICHAGE);
            // SQL name.
            NomSQL = groupe.GetProprieteAndRemove(NOM_SQL, ConstantePersistance.Champ.NOM_SQL_GRAY,
                string.Empty);
            // Location settings.
            ReferentielLocalisation = groupe.GetProprieteAndRemove(Classe.ConstantePersistance.Champ.LOCALISATION,
                EnumGeolocalisation.Aucune);
            // Reference identifier.
            _idChampReferenceLocalisation = groupe.GetProprieteAndRemove(Classe.ConstantePersistance.Champ.LOCALISATION_REFERENCE,
                string.Empty);
            PaysReferenceLocalisation = groupe.GetProprieteAndRemove(Classe.ConstantePersistance.Champ.PAYS_LOCALISATION,
                EnumPays.FR);
            if (groupe.Contains(Classe.ConstantePersistance.Champ.DESCRIPTION))
            {
                // Marker characters are stripped when loading the description.
                Description = groupe.GetProprieteAndRemove(Classe.ConstantePersistance.Champ.DESCRIPTION).OterDiese();
            }

            if (groupe.Contains(Classe.ConstantePersistance.Champ.ORIGINALDESCRIPTION) && args == EnumEnregistrerArgs.ExecutionTCPIP)
            {
                // The original description is read only in TCPIP execution.
                DescriptionAvantTraduction = groupe.GetProprieteAndRemove(Classe.ConstantePersistance.Champ.ORIGINALDESCRIPTION).OterDiese();
            }

            // The formula texts load into existing instances.
            groupe.ChargerIEnregistrable(isChargerDepuisGray, args, TexteFormule, FORMULA_TEXT);
            groupe.ChargerIEnregistrable(isChargerDepuisGray, args, QualiteTexteFormuleValidation, Classe.ConstantePersistance.Champ.QUALITE_FORMUALE);
            // Quality rules.
            QualiteActionNonConforme = groupe.GetProprieteAndRemove(Classe.ConstantePersistance.Champ.ACTION_NON_CONFORME, EnumActionNonConforme.MiseDefaut);
            QualiteIsUnique = groupe.GetProprieteAndRemove(Classe.ConstantePersistance.Champ.IS_UNIQUE, false);
            QualiteIsDansPlage = groupe.GetProprieteAndRemove(Classe.ConstantePersistance.Champ.IS_DANS_PLAGE, false);
            QualitePlageModeleId = groupe.GetProprieteAndRemove(Classe.ConstantePersistance.Champ.PLAGE_MODELE_ID, string.Empty);
            QualitePlageChampId = groupe.GetProprieteAndRemove(Classe.ConstantePersistance.Champ.PLAGE_CHAMP_ID, string.Empty);
            ValeurParDefautSiNonConforme = groupe.GetProprieteAndRemove(Classe.ConstantePersistance.Champ.VALEUR_DEFAUT_SI_NON_CONFORME, string.Empty);
            QualiteSourcePlage = groupe.GetProprieteAndRemove(Classe.ConstantePersistance.Champ.QUALITE_SOURCE_PLAGE, EnumQualiteSourcePlage.Source);
            // Index and key flags.
            IsIndex = groupe.GetProprieteAndRemove(Classe.ConstantePersistance.Champ.IS_INDEX, false);
            NomIndex = groupe.GetProprieteAndRemove(Classe.ConstantePersistance.Champ.NOM_INDEX, ConstantePersistance.Champ.NOM_INDEX_GRAY, string.Empty);
            // Accepts the current key or the legacy key.
            IsClePrimaire = groupe.GetProprieteAndRemove(Classe.ConstantePersistance.Champ.IS_CLE_PRIMAIRE, ConstantePersistance.Champ.IS_CLE_PRIMAIRE_GRAY, false);
            IsTypePersonnalised = groupe.GetProprieteAndRemove(Classe.ConstantePersistance.Champ.IS_TYPE_PERSONNALISE, ConstantePersistance.Champ.IS_TYPE_PERSO_GRAY, false);
            TypePersonnalised = groupe.GetProprieteAndRemove(Classe.ConstantePersistance.Champ.TYPE_PERSONNALISE, ConstantePersistance.Champ.TYPE_PERSO_GRAY, string.Empty);
            // An unknown legacy value throws here.
            Calcul = groupe.GetProprieteAndRemove(Classe.ConstantePersistance.Champ.TYPE_CALCUL, ConstantePersistance.Champ.TYPE_CALCUL_GRAY, EnumCalcul.Aucun, ConvertEnumCalculGrey);
            // Three keys can hold the source field identifier and two can hold the table alias.
            // They are read in order, so when several are present the last one read wins, and each
            // key is removed from the group. Only SourceTableAlias and SourceFieldId are written
            // back on save.
            if (groupe.Contains(Classe.ConstantePersistance.Champ.TABLE_SOURCE))
            {
                // Older alias key.
                TableSourceAlias = groupe.GetProprieteAndRemove(Classe.ConstantePersistance.Champ.TABLE_SOURCE);
            }

            if (groupe.Contains(Classe.ConstantePersistance.Champ.SOURCE_TABLE_ALIAS))
            {
                // Current alias key.
                TableSourceAlias = groupe.GetProprieteAndRemove(Classe.ConstantePersistance.Champ.SOURCE_TABLE_ALIAS);
            }

            if (groupe.Contains(Classe.ConstantePersistance.Champ.CHAMP_SOURCE))
            {
                // Source key.
                ChampSourceId = groupe.GetProprieteAndRemove(Classe.ConstantePersistance.Champ.CHAMP_SOURCE);
            }

            if (groupe.Contains(Classe.ConstantePersistance.Champ.CHAMP_SOURCE_GRAY))
            {
                // Legacy source key.
                ChampSourceId = groupe.GetProprieteAndRemove(Classe.ConstantePersistance.Champ.CHAMP_SOURCE_GRAY);
            }

            if (groupe.Contains(Classe.ConstantePersistance.Champ.SOURCE_FIELD_ID))
            {
                // Current source key.
                ChampSourceId = groupe.GetProprieteAndRemove(Classe.ConstantePersistance.Champ.SOURCE_FIELD_ID);
            }

            // Flags.
            IsDataBaseName = groupe.GetProprieteAndRemove(Classe.ConstantePersistance.Champ.IS_DATA_BASE_NAME, false);
            IsChampLiaison = groupe.GetProprieteAndRemove(Classe.ConstantePersistance.Champ.IS_CHAMP_LIAISON, false);
            // Values are appended to the existing list, so Initialiser must have created it before
            // loading.
            groupe.FillIListAndRemove(BaseDeDonnesSansMoi, Classe.ConstantePersistance.Champ.BASE_DE_DONNEE_SANSMOI);
            // Loads into the existing instance.
            groupe.ChargerIEnregistrable(isChargerDepuisGray, args, Obsolescence, ConstantePersistance.Champ.OBSOLESCENCE);
            IsNomOrigine = groupe.GetProprieteAndRemove(Classe.ConstantePersistance.Champ.IS_NOM_ORIGINE, false);
            // The optional and legacy keys are processed last, after every standard key has been
            // removed from the group.
            var retourChargeChamp = ChargerChampsOptionnels(groupe, args, isChargerDepuisGray);
            if (!retourChargeChamp.IsOperationReussie)
            {
                // Optional load errors are added to the list but do not stop the rest.
                erreurs.AddRange(retourChargeChamp);
            }

            // Collected errors.
            return erreurs;
        }

        /// <summary>
        /// Save.
        /// </summary>
        public override void Enregistrer(GroupePersistantDico groupe, EnumEnregistrerArgs args)
        {
            // The base keys are written first.
            base.Enregistrer(groupe, args);

            // The identifiers are refreshed before the keys that use them are written.
            EnregistrerChampsOptionnels(groupe, args);

            // Values equal to their defaults are passed with the default so they can be left out
            // of the file.
            groupe.AjouterValeur(Type, ConstantePersistance.Champ.TYPE_DE_CHAMP, EnumChamp.Entier);
            groupe.AjouterValeur(IsBlob, Classe.ConstantePersistance.Champ.IS_BLOB, false);
            // Qualification.
            groupe.AjouterValeur(Qualification, CLE_QUALIFICATION_PINK, EnumQualification.Indicateur);
            groupe.AjouterValeur(Agregation, Classe.ConstantePersistance.Champ.AGGREGATION, EnumAgregation.Aucune);
            groupe.AjouterValeur(IndexTri, Classe.ConstantePersistance.Champ.INDEX_TRI, 0);
            // Written as a nested group.
            groupe.AjouterIEnregistrable(args, Masque, false, Classe.ConstantePersistance.Champ.MASQUE_AFFICHAGE);
            // SQL name.
            groupe.AjouterValeur(NomSQL, NOM_SQL, string.Empty);
            groupe.AjouterValeur(ReferentielLocalisation, Classe.ConstantePersistance.Champ.LOCALISATION, EnumGeolocalisation.Aucune);
            groupe.AjouterValeur(_idChampReferenceLocalisation, Classe.ConstantePersistance.Champ.LOCALISATION_REFERENCE, string.Empty);
            groupe.AjouterValeur(PaysReferenceLocalisation, Classe.ConstantePersistance.Champ.PAYS_LOCALISATION, EnumPays.FR);
            // The description key holds the translated description in TCPIP execution, or when no
            // original exists. In persistence with an original present, the original is written
            // under the same key. Only one of the two is written for the Description key in any
            // given call.
            if (args == EnumEnregistrerArgs.ExecutionTCPIP || string.IsNullOrEmpty(DescriptionAvantTraduction))
            {
                // Translated text.
                groupe.AjouterValeur(Description.AjouterDiese(), Classe.ConstantePersistance.Champ.DESCRIPTION, string.Empty);
            }

            // Only TCPIP execution carries both the translated text and the original text. The
            // load path reads the original key only for that same argument.
            if (args == EnumEnregistrerArgs.ExecutionTCPIP)
            {
                // Original text.
                groupe.AjouterValeur(DescriptionAvantTraduction.AjouterDiese(),
                    Classe.ConstantePersistance.Champ.ORIGINALDESCRIPTION, string.Empty);
            }

            if (args == EnumEnregistrerArgs.Persistance && !string.IsNullOrEmpty(DescriptionAvantTraduction))
            {
                // Original text.
                groupe.AjouterValeur(DescriptionAvantTraduction.AjouterDiese(), Classe.ConstantePersistance.Champ.DESCRIPTION, string.Empty);
            }

            // An empty formula is not saved.
            if (!TexteFormule.EstVide())
            {
                groupe.AjouterIEnregistrable(args, TexteFormule, false, FORMULA_TEXT);
            }

            if (!QualiteTexteFormuleValidation.EstVide())
            {
                // Quality formula.
                groupe.AjouterIEnregistrable(args, QualiteTexteFormuleValidation, false, Classe.ConstantePersistance.Champ.QUALITE_FORMUALE);
            }

            // Quality rules.
            groupe.AjouterValeur(QualiteActionNonConforme, Classe.ConstantePersistance.Champ.ACTION_NON_CONFORME, EnumActionNonConforme.MiseDefaut);
            groupe.AjouterValeur(QualiteIsUnique, Classe.ConstantePersistance.Champ.IS_UNIQUE, false);
            groupe.AjouterValeur(QualiteIsDansPlage, Classe.ConstantePersistance.Champ.IS_DANS_PLAGE, false);
            groupe.AjouterValeur(QualitePlageModeleId, Classe.ConstantePersistance.Champ.PLAGE_MODELE_ID, string.Empty);
            groupe.AjouterValeur(QualitePlageChampId, Classe.ConstantePersistance.Champ.PLAGE_CHAMP_ID, string.Empty);
            groupe.AjouterValeur(ValeurParDefautSiNonConforme, Classe.ConstantePersistance.Champ.VALEUR_DEFAUT_SI_NON_CONFORME, string.Empty);
            groupe.AjouterValeur(QualiteSourcePlage, Classe.ConstantePersistance.Champ.QUALITE_SOURCE_PLAGE, EnumQualiteSourcePlage.Source);
            // Index and key flags.
            groupe.AjouterValeur(IsIndex, Classe.ConstantePersistance.Champ.IS_INDEX, false);
            groupe.AjouterValeur(NomIndex, Classe.ConstantePersistance.Champ.NOM_INDEX, string.Empty);
            // Key flag.
            groupe.AjouterValeur(IsClePrimaire, Classe.ConstantePersistance.Champ.IS_CLE_PRIMAIRE, false);
            groupe.AjouterValeur(IsTypePersonnalised, Classe.ConstantePersistance.Champ.IS_TYPE_PERSONNALISE, false);
            groupe.AjouterValeur(TypePersonnalised, Classe.ConstantePersistance.Champ.TYPE_PERSONNALISE, string.Empty);
            groupe.AjouterValeur(Calcul, Classe.ConstantePersistance.Champ.TYPE_CALCUL, EnumCalcul.Aucun);

            // Only the current alias key is written.
            if (!string.IsNullOrEmpty(TableSourceAlias))
            {
                // Alias.
                groupe.AjouterValeur(TableSourceAlias, Classe.ConstantePersistance.Champ.SOURCE_TABLE_ALIAS);
            }

            // Only the current source-id key is written.
            if (!string.IsNullOrEmpty(ChampSourceId))
            {
                // Identifier.
                groupe.AjouterValeur(ChampSourceId, Classe.ConstantePersistance.Champ.SOURCE_FIELD_ID);
            }

            groupe.AjouterValeur(IsDataBaseName, Classe.ConstantePersistance.Champ.IS_DATA_BASE_NAME, false);
            groupe.AjouterValeur(IsChampLiaison, Classe.ConstantePersistance.Champ.IS_CHAMP_LIAISON, false);
            // An empty list is not saved.
            if (BaseDeDonnesSansMoi.Count > 0)
            {
                // List.
                groupe.AjouterFromIList(BaseDeDonnesSansMoi, Classe.ConstantePersistance.Champ.BASE_DE_DONNEE_SANSMOI);
            }

            // Obsolescence is saved only for a field owned by a Modele whose inheritance level
            // matches the level being saved. Fields owned by any other kind of owner never write
            // it.
            if (Owner is Modele modele && Obsolescence.Heritage.IsNiveauAEnregistrer(modele.NiveauHeritageAEnregistrer))
            {
                // Obsolescence.
                groupe.AjouterIEnregistrable(args, Obsolescence, false, ConstantePersistance.Champ.OBSOLESCENCE);
            }

            // Name origin.
            groupe.AjouterValeur(IsNomOrigine, Classe.ConstantePersistance.Champ.IS_NOM_ORIGINE, false);
            // Size is written last, through the same level rule used by IsChampDestAEnregistrer.
            EnregistrerChampAntiBug(groupe, args);
        }

        #endregion

        #region Méthodes ICopiable

        /// <summary> Copy the element </summary>
        /// <param name="elementACopier"> element à copier </param>
        /// <param name="copyArgs"> arg pour copier </param>
        public override void Copy(ICopyable elementACopier, CopyArgs copyArgs)
        {
            // Base copy.
            base.Copy(elementACopier, copyArgs);

            // The base copy runs before the type check, so a wrong type throws only after the base
            // state has already been copied.
            if (!(elementACopier is Champ elementCopier))
            {
                // The message names both types.
                throw new InterneException("Copy : " + elementACopier.GetType() + " en " + GetType());
            }

            #region Champ MyDatabase

            // Database properties.
            Qualification = elementCopier.Qualification;
            Agregation = elementCopier.Agregation;
            IndexTri = elementCopier.IndexTri;
            // The mask, formula texts and obsolescence are copied into existing instances. Taille,
            // ChampSource and ChampReferenceLocalisation are assigned by reference.
            Masque.Copy(elementCopier.Masque, copyArgs);
            NomSQL = elementCopier.NomSQL;
            // Type.
            Type = elementCopier.Type;
            ReferentielLocalisation = elementCopier.ReferentielLocalisation;
            _idChampReferenceLocalisation = elementCopier._idChampReferenceLocalisation;
            PaysReferenceLocalisation = elementCopier.PaysReferenceLocalisation;
            // Shared reference.
            ChampReferenceLocalisation = elementCopier.ChampReferenceLocalisation;
            IsBlob = elementCopier.IsBlob;
            // The same instance is shared.
            Taille = elementCopier.Taille;
            Description = elementCopier.Description;
            DescriptionAvantTraduction = elementCopier.DescriptionAvantTraduction;
            // The value is copied twice.
            DescriptionAvantTraduction = elementCopier.DescriptionAvantTraduction;
            // Copied into the existing instance.
            TexteFormule.Copy(elementCopier.TexteFormule, copyArgs);
            QualiteTexteFormuleValidation.Copy(elementCopier.QualiteTexteFormuleValidation, copyArgs);
            QualiteActionNonConforme = elementCopier.QualiteActionNonConforme;
            QualiteIsUnique = elementCopier.QualiteIsUnique;
            QualiteIsDansPlage = elementCopier.QualiteIsDansPlage;
            QualitePlageModeleId = elementCopier.QualitePlageModeleId;
            QualitePlageChampId = elementCopier.QualitePlageChampId;
            ValeurParDefautSiNonConforme = elementCopier.ValeurParDefautSiNonConforme;
            QualiteSourcePlage = elementCopier.QualiteSourcePlage;
            IsIndex = elementCopier.IsIndex;
            // Index name.
            NomIndex = elementCopier.NomIndex;
            IsClePrimaire = elementCopier.IsClePrimaire;
            IsTypePersonnalised = elementCopier.IsTypePersonnalised;
            TypePersonnalised = elementCopier.TypePersonnalised;
            Calcul = elementCopier.Calcul;
            // The source is shared by reference. ChampSourceId is not copied, and Enregistrer
            // derives it again from ChampSource.
            ChampSource = elementCopier.ChampSource;
            IsDataBaseName = elementCopier.IsDataBaseName;
            IsChampLiaison = elementCopier.IsChampLiaison;
            // A new list is made so that the copy and the original do not share the database
            // exclusion list.
            BaseDeDonnesSansMoi = new List<string>(elementCopier.BaseDeDonnesSansMoi);
            // Copied in place.
            Obsolescence.Copy(elementCopier.Obsolescence, copyArgs);
            IsNomOrigine = elementCopier.IsNomOrigine;
            // The sorts are rebuilt.
            CopyTri(elementCopier);
            #endregion
        }

        #endregion

        #region Initialisation

        /// <summary> Initialise le champ avec comme valeur par défaut les valeurs statiques du champ </summary>
        protected override void Initialiser()
        {
            // The base defaults are set first.
            base.Initialiser();

            // Default qualification.
            Qualification = EnumQualification.Indicateur;
            // No aggregation.
            Agregation = EnumAgregation.Aucune;
            // Zero index.
            IndexTri = 0;
            // A fresh mask instance is created, so masks are never shared between fields.
            Masque = FabriqueMasqueAffichage.CreerMasque(EnumMasqueAffichage.MasqueStandard);
            // Empty SQL name.
            NomSQL = string.Empty;
            // Default type, the same default used when loading.
            Type = EnumChamp.Entier;
            // No location.
            ReferentielLocalisation = EnumGeolocalisation.Aucune;
            // Cleared.
            _idChampReferenceLocalisation = string.Empty;
            // France default.
            PaysReferenceLocalisation = EnumPays.FR;
            // The reference is cleared.
            ChampReferenceLocalisation = null;
            // Not a blob.
            IsBlob = false;
            // -1 is passed as the inheritance level.
            Taille = new ValeurHeritable<int>(ConstantePersistance.Champ.SIZE_DEFAULT, -1);
            // Empty description.
            Description = string.Empty;
            // Empty original.
            DescriptionAvantTraduction = string.Empty;
            // The value is set twice.
            DescriptionAvantTraduction = string.Empty;
            // This also clears the cached interpreted formula through the setter.
            TexteFormule = new TexteFormule();
            // Fresh quality formula.
            QualiteTexteFormuleValidation = new TexteFormule();
            // Default action.
            QualiteActionNonConforme = EnumActionNonConforme.MiseDefaut;
            // Not unique.
            QualiteIsUnique = false;
            // No range.
            QualiteIsDansPlage = false;
            // Empty model identifier.
            QualitePlageModeleId = string.Empty;
            // Empty field identifier.
            QualitePlageChampId = string.Empty;
            // Empty default.
            ValeurParDefautSiNonConforme = string.Empty;
            // Default source.
            QualiteSourcePlage = EnumQualiteSourcePlage.Source;
            // No index.
            IsIndex = false;
            NomIndex = string.Empty;
            // No key.
            IsClePrimaire = false;
            IsTypePersonnalised = false;
            // Empty type.
            TypePersonnalised = string.Empty;
            // No calculation.
            Calcul = EnumCalcul.Aucun;
            // Not a database name.
            IsDataBaseName = false;
            // A non-null Tri is needed by IsTri, TypeTri and Enregistrer.
            Tri = new TriAucun();
            // Builder sort default.
            TriPourBuilder = new TriAucun();
            // Not favourite.
            IsFavori = false;
            // Not a link field.
            IsChampLiaison = false;
            // Must exist before Charger, which appends to it.
            BaseDeDonnesSansMoi = new List<string>();
            // Fresh obsolescence data.
            Obsolescence = new Obsolescence();
            // No origin name.
            IsNomOrigine = false;
        }

        #endregion

        /// <summary>
        /// CLE is the persistence key of this class.
        /// </summary>
        public override string Cle => CLE;
    }
}
