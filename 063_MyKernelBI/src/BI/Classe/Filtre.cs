/*
 * Holds one filter condition of a model and the logic to load, save, copy and describe it. The
 * condition is kept two ways: as editable settings (type, operator, values, attributes, variables,
 * zones, target fields) and as a formula text whose parsed form sits in `_formuleTelbeZa`.
 * `Charger` reads the persisted group and then calls `ChargerFiltrePrimaires`. That step resolves
 * field references, either at once or later through `ChargerChampsDiffere` when
 * `IsChargementDiffere` is true. It also rebuilds the formula text if none was stored and
 * recomputes the dynamic header texts. `Enregistrer` writes the same keys back, while
 * `GetCompatibilite`, `IsActifEtNotAll` and `IsAttributeNotSet` inspect the parsed formula to
 * decide how and whether the filter runs.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using MyCore.FW.Classe;
using MyCore.FW.Helper;
using MyException.FW.Classe;
using MyException.FW.Interface;
using GalroVik.FW.Classe;
using GalroVik.FW.Diagnostics;
using GalroVik.FW.Interface;
using MyKernel.BI.Attribut;
using MyKernel.BI.BI.Interface;
using MyKernel.BI.BI.MyEnum;
using MyKernel.BI.Execution.Formule.Helper;
using MyKernel.BI.Execution.Helper;
using MyPersistance.FW.Persistance.Classe;
using MyPersistance.FW.Persistance.Interface;
using MyTranslation.FW;

namespace MyKernel.BI.BI.Classe
{
    /// <summary>
    /// Represente un filtre applique sur un modele pour afficher uniquement les fichiers correspondant à ce filtre.
    /// </summary>
    [ClasseAutomatized(Cle = "Filter", HasPreCharger = true, HasPostCharger = true, HasPostEnregistrer = true, HasPostCopy = true)]
    public partial class Filtre
        : FiltreBase
        , IMyComposite
        , IMyFeuille
        , IFiltreExecution
        , IFormuleBI
        , ICalculBI
        , IFormuleOnlyBI
        , IIdentifiable
        , IMyFeuille<IFiltreExecutionBase, IFiltreGroupeExecution, IReadOnlyList<IFiltreExecutionBase>>
        , IReadOnlyActivable
        , IActivable
        , ICopyable
        , IEnregistrable
    {
        #region Champs

        /// <summary>
        /// Field container used for every identifier lookup during loading and for formula
        /// interpretation; a null owner makes `ChargerFiltrePrimaires` skip field resolution
        /// entirely.
        /// </summary>
        private IChampOwner _owner;
        private bool _isActif;
        private List<string> _valeur1;
        private List<string> _attribut1;
        private string _attribut2;
        private List<string> _variable1;
        private string _variable2;
        private string _zone1;
        private EnumZone _typeZone1;
        private string _zone2;
        private EnumZone _typeZone2;
        private EnumAgregation _agregation;
        private bool _isEnteteLibelleDynamique;
        private string _enteteLibelle;
        private bool _isEnteteValeurDynamique;
        private string _enteteValeur;
        private bool _isAfficher;
        private Champ _champ;
        private Champ _champDest1;
        private Champ _champDest2;
        private EnumOperateur _operateur;
        private EnumFiltre _filtreType;
        private string _valeur2;
        private bool _isTexteDynamique;
        /// <summary>
        /// Runtime-only flag, not persisted, set to true by every constructor and changed only
        /// through `SetFiltreToujoursAppliqued`; `IsActifEtNotAll` rejects the filter only when
        /// both this flag and `IsToujoursAppliqued` are false.
        /// </summary>
        private bool _isFiltreToujoursAppliqued;
        private bool _isToujoursAppliqued;
        private EnumCalcul _calcul;
        private TexteFormule _texteFormuleTelbeZa;
        /// <summary>
        /// Parsed form of the filter formula, reachable only through the explicit
        /// `IFormuleOnlyBI.FormuleTelbeZa` implementation; its field nodes get their `Champ` set in
        /// `ChargerChampsPrimaire`.
        /// </summary>
        private Execution.Formule.FormuleBase? _formuleTelbeZa;
        /// <summary>
        /// Persisted group kept aside when loading is deferred; it is consumed and set back to null
        /// by `ChargerChampsDiffere`, and until then `EnregistrerChampsPrimaire` reads field
        /// identifiers from it so they are not lost on save.
        /// </summary>
        private GroupePersistantDico? _donneesDifferees;

        #endregion

        #region Initialisation

        /// <inheritdoc />
        public Filtre()
        {
            // `Initialiser` does not touch this flag, so the constructors are the only place that
            // gives it its starting value of true.
            _isFiltreToujoursAppliqued = true;
        }

        /// <inheritdoc />
        internal Filtre(string id, FiltreGroupe parent)
            : base(id, parent)
        {
            _isFiltreToujoursAppliqued = true;
        }

        /// <inheritdoc />
        public Filtre(IChampOwner owner, string id, FiltreGroupe parent)
            : base(id, parent)
        {
            _isFiltreToujoursAppliqued = true;
            // Assigned after the base constructor runs, so anything the base does during
            // construction sees a null owner.
            Owner = owner;
        }

        /// <summary>
        /// Constructeur static.
        /// </summary>
        static Filtre()
        {
            // Runs once when the type is first used and stores a single shared default-built
            // instance in the inherited `FiltrePourGetByIdentifiant` member.
            FiltrePourGetByIdentifiant = new Filtre();
        }

        #endregion

        #region Proprietes

        /// <summary>
        /// Get owner.
        /// </summary>
        [ProprieteAutomatized(
            IsPersistant = false,
            IsInitialiser = false,
            Cle = "")]
        public IChampOwner Owner
        {
            get { return _owner; }
            protected set { _owner = value; }
        }

        /// <summary>
        /// Identifie si le filtre est actif
        /// si non il ne sera pas appliqué sur le modèle.
        /// </summary>
        [ProprieteAutomatized(
            Cle = "IsActive",
            CleGray = "IsActif",
            ValeurParDefaut = true)]
        public bool IsActif
        {
            get { return _isActif; }
            set { _isActif = value; }
        }

        /// <summary>
        /// Identifiant par défaut.
        /// </summary>
        public static string IdentifiantParDefaut
        {
            // Upper-cases the translated resource with the current culture, so the result follows
            // the active translation language.
            get { return Traduction.rs_Filtre.ToUpper(); }
        }

        /// <summary>
        /// Permet de mettre une valeur à la valeur1.
        /// </summary>
        /// <param name="valeur">La valeur.</param>
        private List<string> SetValeur1(string valeur)
        {
            // Splits the comma text with `StringList`, appends the pieces to the existing
            // `Valeur1`, and returns the parsed pieces as a separate list that callers may use in
            // place of `Valeur1`.
            var stringlist = new StringList { CommaText = valeur };
            Valeur1.AddRange(stringlist);
            return stringlist;
        }

        /// <summary>
        /// Valeur utilisé si FiltreType = EnumFiltre.Valeur ;
        /// </summary>
        [ProprieteAutomatized(
            Cle = "Value1",
            ValeurParDefaut = "",
            TypeDeCopie = EnumCasDeCopie.ListeDeTypeDeBase)]
        public List<string> Valeur1
        {
            get { return _valeur1; }
            private set { _valeur1 = value; }
        }

        /// <summary>
        /// Permet de mettre une valeur à Attribut1.
        /// </summary>
        /// <param name="valeur">La valeur.</param>
        private List<string> SetAttribut1(string valeur)
        {
            // Same behaviour as `SetValeur1` but for `Attribut1`: the pieces are appended to the
            // current list and also returned on their own.
            var stringlist = new StringList { CommaText = valeur };
            Attribut1.AddRange(stringlist);
            return stringlist;
        }

        /// <summary>
        /// Attribut utilisé si FiltreType = EnumFiltre.Attribut ;
        /// </summary>
        [ProprieteAutomatized(
            Cle = "Attribute1",
            ValeurParDefaut = "",
            TypeDeCopie = EnumCasDeCopie.ListeDeTypeDeBase)]
        public List<string> Attribut1
        {
            get { return _attribut1; }
            private set { _attribut1 = value; }
        }

        /// <summary>
        /// Valeur de type attribut volet if( eq($att1$,$att2$ ) )|endif().
        /// </summary>
        [ProprieteAutomatized(
            Cle = "Attribute2",
            CleGray = "Attribut2",
            ValeurParDefaut = "")]
        public string Attribut2
        {
            get { return _attribut2; }
            set { _attribut2 = value; }
        }

        /// <summary>
        /// for variable.
        /// </summary>
        [ProprieteAutomatized(
            Cle = "Variable1",
            ValeurParDefaut = "",
            TypeDeCopie = EnumCasDeCopie.ListeDeTypeDeBase)]
        public List<string> Variable1
        {
            get { return _variable1; }
            private set { _variable1 = value; }
        }

        /// <summary>
        /// Value 2.
        /// </summary>
        [ProprieteAutomatized(
            Cle = "Variable2",
            ValeurParDefaut = "")]
        public string Variable2
        {
            get { return _variable2; }
            set { _variable2 = value; }
        }

        /// <summary>
        /// Zone 1  .
        /// </summary>
        [ProprieteAutomatized(
            Cle = "Zone1",
            ValeurParDefaut = "")]
        public string Zone1
        {
            get { return _zone1; }
            set { _zone1 = value; }
        }

        /// <summary>
        /// Type de zone 1.
        /// </summary>
        [ProprieteAutomatized(
            Cle = "ZoneType1",
            ValeurParDefaut = EnumZone.Zone,
            IsChargerSiPropExiste = true)]
        public EnumZone TypeZone1
        {
            get { return _typeZone1; }
            set { _typeZone1 = value; }
        }

        /// <summary>
        /// Zone 2.
        /// </summary>
        [ProprieteAutomatized(
            Cle = "Zone2",
            ValeurParDefaut = "")]
        public string Zone2
        {
            get { return _zone2; }
            set { _zone2 = value; }
        }

        /// <summary>
        /// Type de zone 2.
        /// </summary>
        [ProprieteAutomatized(
            Cle = "ZoneType2",
            ValeurParDefaut = EnumZone.Zone,
            IsChargerSiPropExiste = true)]
        public EnumZone TypeZone2
        {
            get { return _typeZone2; }
            set { _typeZone2 = value; }
        }

        /// <summary>
        /// Convertit le type d'agregation gray.
        /// </summary>
        /// <param name="text">Le texte.</param>
        private static EnumAgregation ConvertEnumAgregationGrey(string text)
        {
            // The gray-format text is normalised first; if that does not name an enum member, the
            // raw text is tried as is, and if both fail `Enum.TryParse` leaves `enu` at the enum's
            // default value.
            if (
                !Enum.TryParse(Helper.ConvertisseurGrayHelper.ConvertStringEnum(text), out EnumAgregation enu))
            {
                Enum.TryParse(text, out enu);
            }

            return enu;
        }

        /// <summary>
        /// Determine le type d'agregation utilisé pour ce filtre.
        /// </summary>
        [ProprieteAutomatized(
            Cle = "Aggregation",
            CleGray = "Agregation",
            NomFonctionConvertionGrayPink = "ConvertEnumAgregationGrey",
            ValeurParDefaut = EnumAgregation.Aucune)]
        public EnumAgregation Agregation
        {
            get { return _agregation; }
            set { _agregation = value; }
        }

        /// <summary>
        /// Indique si le libelle de l'entete est dynamique.
        /// </summary>
        [ProprieteAutomatized(
            Cle = "IsDynamicHeaderLabel",
            ValeurParDefaut = true)]
        public bool IsEnteteLibelleDynamique
        {
            get { return _isEnteteLibelleDynamique; }
            set { _isEnteteLibelleDynamique = value; }
        }

        /// <summary>
        /// Contient le libelle de l'entete quand il n'est pas dynamique.
        /// </summary>
        [ProprieteAutomatized(
            Cle = "HeaderLabel",
            ValeurParDefaut = "",
            ConditionEnregistrer = "!IsEnteteLibelleDynamique",
            ConditionCharger = "!IsEnteteLibelleDynamique")]
        public string EnteteLibelle
        {
            get { return _enteteLibelle; }
            set { _enteteLibelle = value; }
        }

        /// <summary>
        /// Indique si le libelle de la valeur est dynamique.
        /// </summary>
        [ProprieteAutomatized(
            Cle = "IsDynamicHeaderValue",
            ValeurParDefaut = true)]
        public bool IsEnteteValeurDynamique
        {
            get { return _isEnteteValeurDynamique; }
            set { _isEnteteValeurDynamique = value; }
        }

        /// <summary>
        /// Contient le libelle de la valeur quand il n'est pas dynamique.
        /// </summary>
        [ProprieteAutomatized(
            Cle = "HeaderValue",
            ValeurParDefaut = "",
            ConditionEnregistrer = "!IsEnteteValeurDynamique",
            ConditionCharger = "!IsEnteteValeurDynamique")]
        public string EnteteValeur
        {
            get { return _enteteValeur; }
            set { _enteteValeur = value; }
        }

        /// <summary>
        /// Indique si ce filtre doit être afficher dans la liste.
        /// </summary>
        [ProprieteAutomatized(
            Cle = "IsShowFilter",
            CleGray = "IsAfficherFiltre",
            ValeurParDefaut = false)]
        public bool IsAfficher
        {
            get { return _isAfficher; }
            set { _isAfficher = value; }
        }

        /// <summary>
        /// Champ de rapport utilisé pour comparé à la valeur.
        /// </summary>
        [ProprieteAutomatized(
            IsPersistant = false)]
        public Champ Champ
        {
            get { return _champ; }
            set { _champ = value; }
        }

        /// <summary>
        /// Champ de rapport 2 de comparaison.
        /// </summary>
        [ProprieteAutomatized(IsPersistant = false)]
        public Champ ChampDest1
        {
            get { return _champDest1; }
            set { _champDest1 = value; }
        }

        /// <summary>
        /// Champ de rapport 3 de comparaison.
        /// </summary>
        [ProprieteAutomatized(IsPersistant = false)]
        public Champ ChampDest2
        {
            get { return _champDest2; }
            set { _champDest2 = value; }
        }

        /// <summary>
        /// Convertit l'operateur gray.
        /// </summary>
        /// <param name="text">Le texte.</param>
        private static EnumOperateur ConvertEnumOperateurGrey(string text)
        {
            // Gray operator text is mapped entirely by `OperateurHelper`; this wrapper exists so
            // the persistence layer can find it by the name given in
            // `NomFonctionConvertionGrayPink`.
            return OperateurHelper.ConvertirOperateurGray(text);
        }

        /// <summary>
        /// Determine le type d'operateur utilisé avec l'agregation.
        /// </summary>
        [ProprieteAutomatized(
            Cle = "Operator",
            CleGray = "Operateur",
            NomFonctionConvertionGrayPink = "ConvertEnumOperateurGrey",
            ValeurParDefaut = EnumOperateur.EgalA)]
        public EnumOperateur Operateur
        {
            get { return _operateur; }
            set { _operateur = value; }
        }

        /// <summary>
        /// Convertit le type de filtre gray.
        /// </summary>
        /// <param name="text">Le texte.</param>
        private static EnumFiltre ConvertEnumFiltreGrey(string text)
        {
            // Same two-step parse as `ConvertEnumAgregationGrey`: the normalised text first, then
            // the raw text, otherwise the default `EnumFiltre` value.
            if (!Enum.TryParse(Helper.ConvertisseurGrayHelper.ConvertStringEnum(text), out EnumFiltre enu))
            {
                Enum.TryParse(text, out enu);
            }

            return enu;
        }

        /// <summary>
        /// Determine le type de fitlre a utilisé.
        /// </summary>
        [ProprieteAutomatized(
            Cle = "FilterType",
            CleGray = "ChoixType",
            NomFonctionConvertionGrayPink = "ConvertEnumFiltreGrey",
            ValeurParDefaut = EnumFiltre.Valeur)]
        public EnumFiltre FiltreType
        {
            get { return _filtreType; }
            set { _filtreType = value; }
        }

        /// <summary>
        /// Gets or sets value 2.
        /// </summary>
        [ProprieteAutomatized(
            Cle = "Value2",
            CleGray = "Valeur2",
            ValeurParDefaut = "")]
        public string Valeur2
        {
            get { return _valeur2; }
            set { _valeur2 = value; }
        }

        /// <summary>
        /// When true, `ChargerFiltrePrimaires` builds the formula text from the filter settings
        /// through the generator, and `GetChampsUtilised` reports the settings' fields rather than
        /// those found in the parsed formula.
        /// </summary>
        [ProprieteAutomatized(
            Cle = "IsDynamicText",
            CleGray = "IsTexteAutomatique",
            ValeurParDefaut = true)]
        public bool IsTexteDynamique
        {
            get { return _isTexteDynamique; }
            set { _isTexteDynamique = value; }
        }

        /// <summary>
        /// Permet de forcer le filtre à toujours être appliqué peut importe les autres.
        /// </summary>
        /// <param name="valeur">La valeur.</param>
        public void SetFiltreToujoursAppliqued(bool valeur)
        {
            // Only this method writes the non-persisted flag, so a caller can force the filter to
            // count as applied without changing the saved `IsToujoursAppliqued` value.
            _isFiltreToujoursAppliqued = valeur;
        }

        /// <summary>
        /// Indique si ce filtre est toujours applique au modele et dans l'export globale.
        /// </summary>
        [ProprieteAutomatized(
            Cle = "IsAlwaysApplied",
            CleGray = "IsToujoursAppliqued",
            ValeurParDefaut = true)]
        public bool IsToujoursAppliqued
        {
            get { return _isToujoursAppliqued; }
            set { _isToujoursAppliqued = value; }
        }

        #endregion

        #region Methode

        /// <summary>
        /// Retourn le libelle de l'entete.
        /// </summary>
        /// <returns>Retourne le libelle de l'entete.</returns>
        public string GetLibelle1()
        {
            string retour = string.Empty;
            // `IsNot` comes from the base filter; when set, the translated negation word and a
            // space go before the stored header label.
            if (IsNot)
            {
                retour = Traduction.rs_Non + " ";
            }

            retour += EnteteLibelle;
            return retour;
        }

        /// <summary>
        /// Retourne la valeur de l'entete.
        /// </summary>
        /// <returns>Retourne la valeur de l'entete.</returns>
        public string GetEnteteValeur()
        {
            return EnteteValeur;
        }

        /// <summary>
        /// Converti la valeur d'un champ string en une valeur typée.
        /// </summary>
        /// <param name="valeur">La valeur string à convertir.</param>
        /// <returns>Retourne un champ typé.</returns>
        public object GetValeurTyped(string valeur)
        {
            // With no resolved field there is no type to convert to, so the string is returned
            // unchanged.
            if (Champ == null)
            {
                return valeur;
            }

            // Caps very long values before conversion: for example a 40000-character string
            // becomes its first 32766 characters, and a string of exactly 32767 characters also
            // loses its last character.
            if (valeur.Length >= 32767)
            {
                valeur = valeur.Substring(0, 32766);
            }

            // Conversion uses the field type including aggregation; when `ChampTypeHelper` cannot
            // convert and returns null, the original (possibly truncated) string is returned so
            // callers always get a non-null object.
            object? typed = ChampTypeHelper.StringToType(Champ.TypeAvecAgregation, valeur);

            if (typed == null)
            {
                typed = valeur;
            }

            return typed;
        }

        /// <summary>
        /// Retourn le masque du champ .
        /// </summary>
        /// <returns>Retourn le masque du champ</returns>
        public string GetMasque()
        {
            // Without a field, the native text of the standard display mask is used as the
            // fallback format.
            if (Champ == null)
            {
                return MasqueAffichageHelper.GetMasqueNatif(EnumMasqueAffichage.MasqueStandard);
            }

            return Champ.Masque.MasqueNatif;
        }

        /// <inheritdoc />
        public override MyEnum.EnumCompatibiliteExecutionFiltre GetCompatibilite(
            Moteur.MyEnum.EnumTypeExecution execution,
            bool isForcerEnfantMemeExecution,
            bool isTraductionSQLPossible)
        {
            // The owner is only a `ModeleFichier` in some cases; when it is not, null number and
            // date formats are passed to the interpreter.
            ModeleFichier? modeleFichier = Owner as ModeleFichier;
            // Parses the formula text into a formula tree each time this is called, allowing
            // previous-record access only for execution kinds where `TypeExecutionHelper` permits
            // it, and passing the filter's aggregation to the interpreter.
            IRetourAvecErreur<Execution.Formule.FormuleBase?> resultInterpreterFormule
                = Execution.Interpreteur.Interpreter(
                    TexteFormuleTelbeZa,
                    Moteur.MyEnum.TypeExecutionHelper.IsAutorisePreviousRecord(execution),
                    new ContainerGenerateurIdentifiantChamp(this.Owner),
                    null,
                    null,
                    modeleFichier != null
                        ? Execution.Helper.OptionRegionaleHelper.GetNumberFormatInfo(modeleFichier)
                        : null,
                    modeleFichier != null
                        ? Execution.Helper.OptionRegionaleHelper.GetDateTimeFormatInfo(modeleFichier)
                        : null,
                    Agregation);
            // A formula that does not parse cannot run on either side, so it is reported as a
            // formula error before any compatibility check.
            if (!resultInterpreterFormule.IsOperationReussie)
            {
                return MyEnum.EnumCompatibiliteExecutionFiltre.ErreurFormule;
            }

            bool isFormuleCompatibleSQL = resultInterpreterFormule.Retour.IsFormuleEntierementCompatibleSQL(execution, isTraductionSQLPossible);

            bool isFormuleCompatibleInterne =
                resultInterpreterFormule.Retour.IsFormuleEntierementCompatibleInterne();

            // For executable-record execution, SQL compatibility of the formula alone is not
            // enough: every field the formula references must also be SQL-compatible, otherwise
            // the filter falls back to internal execution or to an error.
            if (isFormuleCompatibleSQL && execution == Moteur.MyEnum.EnumTypeExecution.EnregistrementExecutable)
            {
                // si les champs ne sont pas compatible avec la source ( champ contenu dans le parent ).
                isFormuleCompatibleSQL = resultInterpreterFormule.Retour.EnumererFormulesChamp()
                    .Select(f => f.Champ!)
                    .All(ch => ch!.IsCompatibleSQL(execution, isTraductionSQLPossible));
            }

            // Maps the two flags to a result: both true gives either-engine execution, only SQL
            // gives SQL-only, only internal gives TelbeZa-only, and neither gives a formula error.
            if (isFormuleCompatibleSQL && isFormuleCompatibleInterne)
            {
                return MyEnum.EnumCompatibiliteExecutionFiltre.ExecutableSoitSQLSoitTelbeZa;
            }

            if (isFormuleCompatibleSQL)
            {
                // ne sera pas executé avec TelbeZa
                return MyEnum.EnumCompatibiliteExecutionFiltre.ExecutableUniquementSQL;
            }

            if (isFormuleCompatibleInterne)
            {
                return MyEnum.EnumCompatibiliteExecutionFiltre.ExecutableUniquementTelbeZa;
            }

            // ne sera pas executé du tout
            return MyEnum.EnumCompatibiliteExecutionFiltre.ErreurFormule;
        }

        /// <summary>
        /// Gets or sets le calcul de formule pour assurer la compatibilité entre les versions.
        /// Information nécessaire pour l'enregistrement des valeurs .
        /// </summary>
        [ProprieteAutomatized(
            IsInitialiser = false,
            Cle = "Calcul",
            ValeurParDefaut = EnumCalcul.Aucun,
            ConditionEnregistrer = "args == EnumEnregistrerArgs.ExecutionTCPIP")]
        public EnumCalcul Calcul
        {
            get { return _calcul; }
            set { _calcul = value; }
        }

        /// <summary>
        /// Gets or sets the formule du filtre exprime dans le langage TelbeZa (pour lecture humaine).
        /// </summary>
        [ProprieteAutomatized(
            ValeurParDefaut = "$new TexteFormule()$",
            TypeDeCopie = EnumCasDeCopie.TypeDObjet)]
        public TexteFormule TexteFormuleTelbeZa
        {
            get { return _texteFormuleTelbeZa; }
            private set { _texteFormuleTelbeZa = value; }
        }

        /// <summary>
        /// Converti la valeur de type date ou double  en datetime current culture.
        /// </summary>
        /// <param name="type">Le type du champ filtré , la valeur donné en donnée est toujours en current culture invariant.</param>
        /// <param name="valeur">La valeur actuel.</param>
        /// <returns>Converti valeur.</returns>
        public static string TraiterValeurCurrentCulture(EnumChamp type, string valeur)
        {
            // The empty marker is matched case-insensitively and shown as the translated "empty"
            // label rather than being parsed as a date or time.
            if (valeur.Equals(EMPTYGRAY, StringComparison.InvariantCultureIgnoreCase))
            {
                return Traduction.rs_Vide;
            }

            // Stored values are in invariant culture; date-time, date and time fields are parsed
            // that way and reformatted in the current culture, and a value that fails to parse
            // falls through and is returned unchanged.
            if (type.IsIn(EnumChamp.DateHeure))
            {
                if (DateTime.TryParse(
                        valeur,
                        CultureInfo.InvariantCulture,
                        DateTimeStyles.None,
                        out DateTime retourDate))
                {
                    return retourDate.ToString(DATEHEURECOURTES, CultureInfo.CurrentCulture);
                }
            }
            else if (type.IsIn(EnumChamp.Date))
            {
                if (DateTime.TryParse(
                        valeur,
                        CultureInfo.InvariantCulture,
                        DateTimeStyles.None,
                        out DateTime retourDate))
                {
                    // Only the date part is kept, so any time component in the stored value is
                    // dropped before formatting.
                    return retourDate.Date.ToString(DATECOURTES, CultureInfo.CurrentCulture);
                }
            }
            else if (type == EnumChamp.Heure)
            {
                // Time-only fields are parsed as `TimeSpan`, not `DateTime`; for example an
                // invariant value of "01:30:00" is re-rendered with the short duration format in
                // the current culture.
                if (TimeSpan.TryParse(valeur, CultureInfo.InvariantCulture, out TimeSpan retourTime))
                {
                    return retourTime.ToString(DUREECOURTE, CultureInfo.CurrentCulture);
                }
            }

            return valeur;
        }

        /// <summary>
        /// Gère un masque pour la valeur suivant sont type.
        /// </summary>
        /// <param name="type">Le type.</param>
        /// <param name="masqueAffichage">Masque a utilisé.</param>
        /// <param name="valeur">La valeur.</param>
        /// <returns>Retourne la valeur converti avec un affichage spécifique.</returns>
        private static string GererTypeAffichageSupplementaire(
            EnumChamp type,
            MasqueAffichage masqueAffichage,
            string valeur)
        {
            // The culture conversion is applied first, so the date parses below read a
            // current-culture string with the current culture's `DateTime.TryParse` rules.
            string retour = TraiterValeurCurrentCulture(type, valeur);

            // Personalised masks keep the culture-converted value as is; only the built-in date
            // and time masks reformat it further.
            if (!masqueAffichage.IsMasquePersonnalised)
            {
                switch (masqueAffichage.TypeMasque)
                {
                    case EnumMasqueAffichage.MasqueStandard:
                    case EnumMasqueAffichage.MasqueTexte:
                    case EnumMasqueAffichage.Masque0Decimale:
                    case EnumMasqueAffichage.Masque2Decimales:
                    case EnumMasqueAffichage.MasqueKiloMonetaireEuro0Decimale:
                    case EnumMasqueAffichage.MasqueEuros2Decimales:
                    case EnumMasqueAffichage.MasqueKiloMonetaireDollar0Decimale:
                    case EnumMasqueAffichage.MasqueDollars2Decimales:
                    case EnumMasqueAffichage.MasquePourcentage0Decimale:
                    case EnumMasqueAffichage.MasquePourcentage2Decimales:
                    case EnumMasqueAffichage.MasqueComptable0Decimale:
                    case EnumMasqueAffichage.MasqueComptable2Decimales:
                    case EnumMasqueAffichage.MasquePersonnalised:
                    case EnumMasqueAffichage.Masque1Decimale:
                    case EnumMasqueAffichage.Masque3Decimales:
                    case EnumMasqueAffichage.MasqueEuros0Decimale:
                    case EnumMasqueAffichage.MasqueEuros1Decimale:
                    case EnumMasqueAffichage.MasqueEuros3Decimales:
                    case EnumMasqueAffichage.MasqueDollars0Decimale:
                    case EnumMasqueAffichage.MasqueDollars1Decimale:
                    case EnumMasqueAffichage.MasqueDollars3Decimales:
                    case EnumMasqueAffichage.MasquePourcentage1Decimale:
                    case EnumMasqueAffichage.MasquePourcentage3Decimales:
                    case EnumMasqueAffichage.MasqueDureeCourte:
                    case EnumMasqueAffichage.MasqueDureeLongue:
                    case EnumMasqueAffichage.MasqueKiloMonetaireEuro1Decimale:
                    case EnumMasqueAffichage.MasqueKiloMonetaireEuro2Decimales:
                    case EnumMasqueAffichage.MasqueKiloMonetaireEuro3Decimales:
                    case EnumMasqueAffichage.MasqueKiloMonetaireDollar1Decimale:
                    case EnumMasqueAffichage.MasqueKiloMonetaireDollar2Decimales:
                    case EnumMasqueAffichage.MasqueKiloMonetaireDollar3Decimales:
                        // Numeric, currency, percentage, text and duration masks need no extra
                        // handling here because the culture conversion above is all they get.
                        break;

                    case EnumMasqueAffichage.MasqueDateCourte:
                        {
                            if (DateTime.TryParse(retour, out DateTime result))
                            {
                                retour = result.ToString(DATECOURTES);
                            }

                            break;
                        }

                    case EnumMasqueAffichage.MasqueDateLongue:
                        {
                            if (DateTime.TryParse(retour, out DateTime result))
                            {
                                retour = result.ToString(DATELONGUES);
                            }

                            break;
                        }

                    case EnumMasqueAffichage.MasqueHeureCourte:
                        {
                            if (DateTime.TryParse(retour, out DateTime result))
                            {
                                retour = result.ToString(HEURECOURTES);
                            }

                            break;
                        }

                    case EnumMasqueAffichage.MasqueHeureLongue:
                        {
                            if (DateTime.TryParse(retour, out DateTime result))
                            {
                                retour = result.ToString(HEURELONGUES);
                            }

                            break;
                        }

                    case EnumMasqueAffichage.MasqueDateHeure:
                        {
                            if (DateTime.TryParse(retour, out DateTime result))
                            {
                                retour = result.ToString(DATEHEURECOURTESLONGUES);
                            }

                            break;
                        }

                    default:
                        // Any mask type not listed above throws, so adding a member to
                        // `EnumMasqueAffichage` requires adding it to one of these cases.
                        throw new ArgumentOutOfRangeException();
                }
            }

            return retour;
        }

        /// <summary>
        /// Calcul la valeur d'affichage du filtre a partir de ce qu'il contient actuellement.
        /// </summary>
        /// <returns>Retourne la string d'affichage de la valeur.</returns>
        public string CalculeValeurAffichage()
        {
            string retour = string.Empty;
            // Operators that only test whether a value is present have no value to show, so the
            // display text is empty for them whatever the filter type.
            if (Operateur.IsIn(
                    EnumOperateur.EstRenseigne,
                    EnumOperateur.NEstPasRenseigne))
            {
                return retour;
            }

            switch (FiltreType)
            {
                case EnumFiltre.Valeur:
                    // Each value is formatted through the field's type and mask; with no field or
                    // no values, the result is just the two apostrophes around an empty string.
                    if (Champ != null && Valeur1.Count > 0)
                    {
                        var listValeurConverti = new List<string>();
                        foreach (string val in Valeur1)
                        {
                            listValeurConverti.Add(
                                GererTypeAffichageSupplementaire(
                                    Champ.Type,
                                    Champ.Masque,
                                    val));
                        }

                        retour = String.Join(TOKENENUMERATION, listValeurConverti);
                        // For two-value operators (as decided by `OperateurHelper`), `Valeur2` is
                        // formatted the same way and appended after the translated "and" word.
                        if (CalculerUsage2Valeurs())
                        {
                            retour += " " + Traduction.rs_Et + " " + GererTypeAffichageSupplementaire(
                                          Champ.Type,
                                          Champ.Masque,
                                          Valeur2);
                        }
                    }

                    return APOSTROPHE + retour + APOSTROPHE;
                case EnumFiltre.Attribut:
                    if (Attribut1.Count > 0)
                    {
                        // Each attribute is wrapped as `att(name)` and joined with the enumeration
                        // token; for example `["A","B"]` gives `att(A)`, then the token, then
                        // `att(B)`.
                        retour = String.Join(TOKENENUMERATION, Attribut1.Select(att => "att(" + att + ")"));
                        if (CalculerUsage2Valeurs())
                        {
                            retour += " " + Traduction.rs_Et + " | att(" + Attribut2 + ")";
                        }
                    }

                    return retour;
                case EnumFiltre.Variable:
                    if (Variable1.Count > 0)
                    {
                        // Same layout as the attribute case, with each variable wrapped as
                        // `var(name)` and the second variable added only for two-value operators.
                        retour = String.Join(TOKENENUMERATION, Variable1.Select(att => "var(" + att + ")"));
                        if (CalculerUsage2Valeurs())
                        {
                            retour += " " + Traduction.rs_Et + " | var(" + Variable2 + ")";
                        }
                    }

                    return retour;
                case EnumFiltre.Champ:
                    // Shows target field names; the second target is added only for a two-value
                    // operator and only when it was resolved.
                    if (ChampDest1 != null)
                    {
                        retour += ChampDest1.Nom;
                        if (CalculerUsage2Valeurs() && ChampDest2 != null)
                        {
                            retour += " " + Traduction.rs_Et + " " + ChampDest2.Nom;
                        }
                    }

                    return retour;
                case EnumFiltre.Zone:
                    // The zone type selects a format string from `EnumZoneHelper`, into which the
                    // zone name is inserted; the second zone uses its own type's format.
                    retour = String.Format(EnumZoneHelper.GetChaineVariableZone(TypeZone1), Zone1);
                    if (CalculerUsage2Valeurs())
                    {
                        string retourzone2 = String.Format(EnumZoneHelper.GetChaineVariableZone(TypeZone2), Zone2);
                        retour += " " + Traduction.rs_Et + " " + retourzone2;
                    }

                    return retour;
                default:
                    return retour;
            }
        }

        /// <summary>
        /// Calcul le libelle de l'entete a partir de ce qu'il contient actuellement.
        /// </summary>
        /// <returns>Retourne le libelle de l'entete.</returns>
        public string CalculerEnteteLibelle()
        {
            // The null-forgiving operator means callers must check `Champ` first, as both header
            // recalculation sites do; `Trim` removes the edge spaces when the name or the operator
            // label is empty.
            return (Champ!.Nom + " " + OperateurHelper.GetLibelle(Operateur, true, false)).Trim();
        }

        private bool CalculerUsage2Valeurs()
        {
            return OperateurHelper.IsOperateur2Valeurs(Operateur);
        }

        /// <summary>
        /// Retounr vrai si le filtre est active et different de tous.
        /// </summary>
        public bool IsActifEtNotAll
        {
            get
            {
                // The filter is ignored when inactive, or when neither the saved always-applied
                // setting nor the runtime flag holds.
                if (!IsActif)
                {
                    return false;
                }

                if (!IsToujoursAppliqued && !_isFiltreToujoursAppliqued)
                {
                    return false;
                }

                Execution.Formule.FormuleBase? formule = ((IFormuleOnlyBI)this).FormuleTelbeZa;
                // Without a parsed formula there is nothing to apply, so the filter does not count
                // as active.
                if (formule == null)
                {
                    return false;
                }

                // For an AND formula, the first parameter is skipped and only the zone parameters
                // among the rest are checked; with no zones the filter applies, otherwise every
                // zone must hold a value other than `EMPTY`.
                if (formule.Formule == EnumFormule.And)
                {
                    var parametres = ((Execution.Formule.FormuleXParametre)formule)
                        .Parametres.Skip(1).Where(f => f is Execution.Formule.FormuleZone).Cast<Execution.Formule.FormuleZone>()
                        .ToList();
                    if (parametres.Count == 0)
                    {
                        return true;
                    }

                    return parametres.All(_ => _.Valeur != EMPTY);
                }

                // For a test formula, only equality, ordering and between operators are sensitive
                // to an empty zone; any other operator applies as is.
                if (formule.Formule == EnumFormule.Test)
                {
                    var formuleTest = (Execution.Formule.FormuleTest)formule;
                    if (!formuleTest.Operateur.IsIn(
                            EnumOperateur.EgalA,
                            EnumOperateur.InferieurEgalA,
                            EnumOperateur.InferieurStrictA,
                            EnumOperateur.ComprisEntre,
                            EnumOperateur.SuperieurEgalA,
                            EnumOperateur.SuperieurStrictA))
                    {
                        return true;
                    }

                    // The test is considered set unless its second operand is a zone whose value
                    // equals `EMPTY`.
                    return !formuleTest.Parametre2.Formule.IsFormuleZone() || !Equals(((Execution.Formule.FormuleZone)formuleTest.Parametre2).Valeur, EMPTY);
                }

                // Between tests on non-temporal values always apply; for date, date-time and time
                // values the result is false only when both bounds are zones that are both
                // `EMPTY`, and one filled bound is enough.
                if (formule.Formule == EnumFormule.Between)
                {
                    var between = ((Execution.Formule.Formule3Parametre)formule);
                    if (!between.Parametre1.TypeRetour.IsIn(EnumChamp.DateHeure, EnumChamp.Date, EnumChamp.Heure))
                    {
                        return true;
                    }

                    return !between.Parametre2.Formule.IsFormuleZone() || !Equals(((Execution.Formule.FormuleZone)between.Parametre2).Valeur, EMPTY)
                           || !between.Parametre3.Formule.IsFormuleZone() || !Equals(((Execution.Formule.FormuleZone)between.Parametre3).Valeur, EMPTY);
                }

                return true;
            }
        }

        /// <summary>
        /// Retourne vrai si un attribut utilisé par le filtre n'est pas renseigné.
        /// </summary>
        public bool IsAttributeNotSet
        {
            get
            {
                // Reports unfilled attributes only from the parsed formula; with no formula it
                // answers false.
                Execution.Formule.FormuleBase? formule = ((IFormuleOnlyBI)this).FormuleTelbeZa;
                if (formule == null)
                {
                    return false;
                }

                // In an AND formula, attribute parameters after the first parameter are checked,
                // and a single attribute with a null current value is enough to return true.
                if (formule.Formule == EnumFormule.And)
                {
                    var parametres = ((Execution.Formule.FormuleXParametre)formule)
                        .Parametres.Skip(1).Where(f => f is Execution.Formule.FormuleAttribut)
                        .Cast<Execution.Formule.FormuleAttribut>().ToList();
                    if (parametres.Count > 0)
                    {
                        return parametres.Any(
                            f => f.GetCurrentValue() == null);
                    }

                    return false;
                }

                // For a test formula only the equality operator is checked; the result is true
                // when the right operand is an attribute whose current value is null or empty.
                if (formule.Formule == EnumFormule.Test)
                {
                    var formuleTest = (Execution.Formule.FormuleTest)formule;
                    if (formuleTest.Operateur != EnumOperateur.EgalA)
                    {
                        return false;
                    }

                    return formuleTest.Parametre2.Formule.IsFormuleAttribut()
                           && String.IsNullOrEmpty(((Execution.Formule.FormuleAttribut)formuleTest.Parametre2).GetCurrentValue());
                }

                return false;
            }
        }

        /// <summary>
        /// Indique si cette filtre est un filtre d'un report.
        /// </summary>
        public virtual bool IsFiltreReport
        {
            // Base filters are neither report nor user filters; subclasses override these flags.
            get { return false; }
        }

        /// <summary>
        /// Indique si cette filtre est un filtre d'utilisateur.
        /// </summary>
        public virtual bool IsFiltreUtilisateur
        {
            get { return false; }
        }

        /// <summary>
        /// Indique si filtre est a chargemant différé.
        /// </summary>
        protected virtual bool IsChargementDiffere
        {
            // When a subclass returns true, field resolution and formula text generation are
            // postponed and the group is kept in `_donneesDifferees` until `ChargerChampsDiffere`
            // runs.
            get { return false; }
        }

        /// <summary>
        /// Formule du filtre manupulé avec l'IdentifiantChamp (et pas l'identifiant généré).
        /// </summary>
        Execution.Formule.FormuleBase? IFormuleOnlyBI.FormuleTelbeZa
        {
            get { return _formuleTelbeZa; }
            set { _formuleTelbeZa = value; }
        }

        /// <inheritdoc />
        public virtual RetourAvecListErreur ChargerChampsDiffere()
        {
            var retour = new RetourAvecListErreur();
            // Does nothing if loading was not deferred or the deferred data was already consumed,
            // so calling it twice is harmless.
            if (_donneesDifferees != null)
            {
                retour.AddRange(ChargerChampsPrimaire(_donneesDifferees));
                // Cleared right after resolution so that a later save uses the resolved fields
                // instead of the stored identifiers.
                _donneesDifferees = null;
                // Header texts are recomputed here because the deferred load skipped that step
                // while `Champ` was still unresolved.
                if (IsEnteteLibelleDynamique && Champ != null)
                {
                    EnteteLibelle = CalculerEnteteLibelle();
                }

                if (IsEnteteValeurDynamique && Champ != null)
                {
                    EnteteValeur = CalculeValeurAffichage();
                }
            }

            return retour;
        }

        /// <summary>
        /// Charge les champs primaire du filtre "modeleFichier" et "Champ".
        /// </summary>
        private RetourAvecListErreur ChargerChampsPrimaire(GroupePersistantDico groupe)
        {
            var retour = new RetourAvecListErreur();
            // Main field resolution order: a direct identifier first; otherwise a SQL-name lookup,
            // which for a `Modele` owner goes through a query identifier when one is stored and
            // for other owners tries source fields before destination fields. Each key read is
            // removed from the group.
            string idChampPrincipal = groupe.GetProprieteAndRemove(MAINFIELD, string.Empty);
            if (!string.IsNullOrEmpty(idChampPrincipal))
            {
                Champ = Owner.GetChampByIdentifiant<Champ>(idChampPrincipal);
            }
            else
            {
                string nomChampPageCsv = groupe.GetProprieteAndRemove(MAINFIELDFORMULE, string.Empty);
                if (Owner is Modele modele)
                {
                    // Reads the query identifier under either its current key or its gray key; an
                    // empty result sends the lookup to `GetChampDestByNomSQL` by SQL name.
                    string idChampModele = groupe.GetProprieteAndRemove(MAINQUERYIDE, MAINQUERYIDEGRAY, String.Empty, null);
                    if (!string.IsNullOrEmpty(idChampModele))
                    {
                        Champ = ModeleNavigation.GetChampByModeleChamp(modele, idChampModele, nomChampPageCsv);
                    }
                    else
                    {
                        Champ = Interface.GestionnaireChampHelper.GetChampDestByNomSQL<Champ>(Owner, nomChampPageCsv);
                    }
                }
                else
                {
                    Champ = this.GetChampSourceByNomSQL(nomChampPageCsv)
                            ?? Interface.GestionnaireChampHelper.GetChampDestByNomSQL<Champ>(Owner, nomChampPageCsv);
                }
            }

            // The first target field follows the same pattern: a direct identifier, or else a
            // stored entry that is either a sub-group (name plus optional query identifier) or a
            // plain string SQL name.
            string idChampPrincipal1 = groupe.GetProprieteAndRemove(CHAMP1, string.Empty);
            if (!string.IsNullOrEmpty(idChampPrincipal1))
            {
                ChampDest1 = Owner.GetChampByIdentifiant<Champ>(idChampPrincipal1);
            }
            else
            {
                DonneePersistanteBase? proChampDest1Formule = groupe.GetDonneeAndRemove(CHAMP1DEST1FORMULE);
                if (proChampDest1Formule != null)
                {
                    if (proChampDest1Formule is GroupePersistantDico champDest1Groupe)
                    {
                        var idChampDest1 = champDest1Groupe.GetProprieteAndRemove(CHAMP1DEST1FORMULE, null);
                        string idChampModele = champDest1Groupe.GetProprieteAndRemove(MAINQUERYIDE, MAINQUERYIDEGRAY, String.Empty, null);
                        if (!string.IsNullOrEmpty(idChampModele))
                        {
                            // This path casts the owner to `Modele`, so a sub-group with a query
                            // identifier is only expected under a model owner.
                            ChampDest1 = ModeleNavigation.GetChampByModeleChamp((Modele)Owner, idChampModele, idChampDest1);
                        }
                        else
                        {
                            ChampDest1 = Interface.GestionnaireChampHelper.GetChampDestByNomSQL<Champ>(Owner, idChampDest1);
                        }
                    }
                    else if (proChampDest1Formule is ProprieteString proChampDest1Formule2)
                    {
                        ChampDest1 = this.GetChampSourceByNomSQL(proChampDest1Formule2.Valeur)
                                     ?? Interface.GestionnaireChampHelper.GetChampDestByNomSQL<Champ>(
                                         Owner,
                                         proChampDest1Formule2.Valeur);
                    }
                }
            }

            // The second target field is resolved exactly like the first, using its own keys.
            string idChampPrincipal2 = groupe.GetProprieteAndRemove(CHAMP2, string.Empty);
            if (!string.IsNullOrEmpty(idChampPrincipal2))
            {
                ChampDest2 = Owner.GetChampByIdentifiant<Champ>(idChampPrincipal2);
            }
            else
            {
                var proChampDest2Formule = groupe.GetDonneeAndRemove(CHAMP2DEST2FORMULE);
                if (proChampDest2Formule != null)
                {
                    if (proChampDest2Formule is GroupePersistantDico champDest1Groupe)
                    {
                        var idChampDest2 = champDest1Groupe.GetProprieteAndRemove(CHAMP2DEST2FORMULE, null);
                        string idChampModele = champDest1Groupe.GetProprieteAndRemove(MAINQUERYIDE, MAINQUERYIDEGRAY, String.Empty, null);
                        if (!string.IsNullOrEmpty(idChampModele))
                        {
                            ChampDest2 = ModeleNavigation.GetChampByModeleChamp((Modele)Owner, idChampModele, idChampDest2);
                        }
                        else
                        {
                            ChampDest2 = Interface.GestionnaireChampHelper.GetChampDestByNomSQL<Champ>(Owner, idChampDest2);
                        }
                    }
                    else if (proChampDest2Formule is ProprieteString proChampDest1Formule2)
                    {
                        ChampDest2 = this.GetChampSourceByNomSQL(proChampDest1Formule2.Valeur)
                                     ?? Interface.GestionnaireChampHelper.GetChampDestByNomSQL<Champ>(
                                         Owner,
                                         proChampDest1Formule2.Valeur);
                    }
                }
            }

            // Gestion des champs utilisé dans la formule.
            var formuleAffichage = ((IFormuleOnlyBI)this).FormuleTelbeZa;
            if (formuleAffichage != null)
            {
                // Each field node of the parsed formula is reattached to the owner's field with
                // the same identifier; a missing field is only logged, leaving that node without a
                // field.
                foreach (Execution.Formule.FormuleChamp formuleChamp in formuleAffichage.EnumererFormulesChamp())
                {
                    string identifiantChamp = formuleChamp.Identifiant;
                    formuleChamp.Champ = Owner.GetChampByIdentifiant<Champ>(identifiantChamp);
                    if (formuleChamp.Champ == null)
                    {
                        // On log mais on ne génére pas d'erreur et on aura un chargement sans champ
                        ConsoleHelper.WriteLine("Champ manquant dans un filtre de report .");
                    }
                }
            }

            return retour;
        }

        /// <summary>
        /// Source du champ.
        /// </summary>
        /// <param name="identifiant">Identifiant a trouver.</param>
        protected virtual Champ? GetChampSourceByNomSQL(string identifiant)
        {
            // Searches the owner's source fields, enumerated with an empty filter argument, by SQL
            // name; subclasses may override where source fields come from.
            return Owner
                .EnumererChampSource<Champ>(string.Empty)
                .GetByNomSQL(identifiant);
        }

        /// <inheritdoc />
        public IEnumerable<Champ> GetChampsUtilised()
        {
            // With dynamic text, the fields come from the settings: the main field, plus the
            // target fields only for field-type filters. Otherwise they come from the parsed
            // formula's resolved field nodes. The method is lazy, so results reflect state at
            // enumeration time.
            if (this.IsTexteDynamique)
            {
                if (Champ != null)
                {
                    yield return Champ;
                }

                if (FiltreType == EnumFiltre.Champ)
                {
                    if (ChampDest1 != null)
                    {
                        yield return ChampDest1;
                    }

                    if (ChampDest2 != null)
                    {
                        yield return ChampDest2;
                    }
                }
            }
            else
            {
                Execution.Formule.FormuleBase? formule = ((IFormuleOnlyBI)this).FormuleTelbeZa;
                if (formule != null)
                {
                    var formules = formule.EnumererFormulesChamp();
                    foreach (var formuleChamp in formules)
                    {
                        if (formuleChamp.Champ != null)
                        {
                            yield return formuleChamp.Champ;
                        }
                    }
                }
            }
        }

        /// <inheritdoc />
        public void ReInitialiser()
        {
            // Restores every persisted setting to its default through `Initialiser`; the runtime
            // always-applied flag keeps its current value.
            Initialiser();
        }

        /// <inheritdoc />
        public void ChangerOwner(IChampOwner owner)
        {
            Owner = owner;
        }

        /// <inheritdoc />
        public bool IsFiltreCondition(string condition, EnumFiltre type)
        {
            // Matches only when the filter type equals the requested type and either zone name
            // equals the condition exactly (ordinal, case-sensitive string equality).
            if (type != FiltreType)
            {
                return false;
            }

            return this.Zone1 == condition || this.Zone2 == condition;
        }

        /// <summary>
        /// Charge les filtres primaires.
        /// </summary>
        private RetourAvecListErreur ChargerFiltrePrimaires(GroupePersistantDico groupe)
        {
            var retour = new RetourAvecListErreur();
            string enteteLibelleStocke = string.Empty;
            // The header label can arrive under a gray key; its value is kept in
            // `enteteLibelleStocke` because it is reused below as the field identifier of a
            // non-dynamic formula.
            if (groupe.Contains(HEADERLABELGRAY, HEADERLABELKEY))
            {
                enteteLibelleStocke = groupe.GetProprieteAndRemove(
                    HEADERLABELGRAY,
                    HEADERLABELKEY,
                    string.Empty,
                    null);
                EnteteLibelle = enteteLibelleStocke;
            }

            // Field resolution needs an owner; in deferred mode the same group object is stored,
            // so the field keys stay in it for `ChargerChampsDiffere` and
            // `EnregistrerChampsPrimaire`.
            if (!IsChargementDiffere)
            {
                if (Owner != null)
                {
                    retour.AddRange(ChargerChampsPrimaire(groupe));
                }
            }
            else
            {
                _donneesDifferees = groupe;
            }

            // A numeric single value is treated as an OLE Automation date and rewritten as an
            // invariant-culture date string; non-numeric text is stored as is. `double.TryParse`
            // here uses the current culture.
            if (groupe.Contains(SINGLESTRING))
            {
                var valeurDouble = groupe.GetProprieteAndRemove(SINGLESTRING, string.Empty);
                if (double.TryParse(valeurDouble, out double valeur))
                {
                    DateTime resultat = DateTime.FromOADate(valeur);
                    Valeur2 = resultat.ToString(CultureInfo.InvariantCulture);
                }
                else
                {
                    Valeur2 = valeurDouble;
                }
            }

            // The multiple-value key takes precedence over the list key; its entries come from a
            // sub-group or from comma text, and `Valeur1` is then cleared and refilled with each
            // entry converted the same way as the single value.
            if (groupe.Contains(MULTIPLESTRING))
            {
                List<string> listeValeur = new();
                if (groupe[MULTIPLESTRING] is IGroupePersistance)
                {
                    groupe.FillIListAndRemove(listeValeur, MULTIPLESTRING);
                }
                else
                {
                    var valeur = groupe.GetProprieteAndRemove(MULTIPLESTRING);
                    // `SetValeur1` also appends to `Valeur1`, but the `Clear` below discards that,
                    // so only the returned list feeds the refill.
                    listeValeur = SetValeur1(valeur);
                }

                Valeur1.Clear();
                foreach (var v in listeValeur)
                {
                    if (double.TryParse(v, out double valeur))
                    {
                        DateTime resultat = DateTime.FromOADate(valeur);
                        Valeur1.Add(resultat.ToString(CultureInfo.InvariantCulture));
                    }
                    else
                    {
                        Valeur1.Add(v);
                    }
                }
            }
            else if (groupe.Contains(LISTSTRING))
            {
                if (groupe[LISTSTRING] is IGroupePersistance)
                {
                    groupe.FillIListAndRemove(Valeur1, LISTSTRING);
                }
                else
                {
                    var valeur = groupe.GetProprieteAndRemove(LISTSTRING);
                    // Replaces `Valeur1` with the list returned by `SetValeur1`, so the result
                    // holds only the parsed comma text.
                    Valeur1 = SetValeur1(valeur);
                }
            }
            else if (Valeur1.Count == 1 && string.IsNullOrEmpty(Valeur1[0]))
            {
                Valeur1.Clear();
            }

            // Attributes use the same rules as the value list: a sub-group or comma text, and a
            // lone empty entry is cleared.
            if (groupe.Contains(LISTATTRIBUT))
            {
                if (groupe[LISTATTRIBUT] is IGroupePersistance)
                {
                    groupe.FillIListAndRemove(Attribut1, LISTATTRIBUT);
                }
                else
                {
                    var valeur = groupe.GetProprieteAndRemove(LISTATTRIBUT);
                    Attribut1 = SetAttribut1(valeur);
                }
            }
            else if (Attribut1.Count == 1 && string.IsNullOrEmpty(Attribut1[0]))
            {
                Attribut1.Clear();
            }

            // Defaults to true when the key is absent; only an explicit false lets a "different
            // from" filter get the empty marker added to its values, and an existing marker is
            // never duplicated.
            var isEgalDiffJeuNonNull = groupe.GetProprieteAndRemove(DISABLELISTNULL, null, true);

            if (!isEgalDiffJeuNonNull
                && this.Operateur == EnumOperateur.DifferentDe
                && !Valeur1.Contains(EMPTYGRAY))
            {
                Valeur1.Add(EMPTYGRAY);
            }

            // A formula text is built only when none was loaded, loading is not deferred, and the
            // type is not zone, prompt or list.
            if (!IsChargementDiffere
                && !FiltreType.IsIn(EnumFiltre.Zone, EnumFiltre.Invite, EnumFiltre.Liste)
                && string.IsNullOrEmpty(TexteFormuleTelbeZa.TexteOrigine))
            {
                if (this.IsTexteDynamique)
                {
                    Moteur.Generateur.GenerateurTexteFormuleFiltre.GenererTexteFormuleFiltre(this, false);
                }
                else
                {
                    // Without dynamic text, the formula becomes the SQL-boolean function, named in
                    // the formula text's language, applied to the stored header label; an empty
                    // stored label gives empty parentheses.
                    var identifiantChamp = enteteLibelleStocke;
                    string nomCasulRetourBooleen =
                        Execution.Formule.Helper.FormuleBIHelper.GetNomFormule(
                            EnumFormule.SQLBoolean,
                            TexteFormuleTelbeZa.Langue);

                    TexteFormuleTelbeZa
                        .SetTexteOrigine(
                            nomCasulRetourBooleen + "(" + identifiantChamp + ")",
                            TexteFormuleTelbeZa.Langue);
                }
            }

            // Always re-sets the text against the current owner, including a loaded or just
            // generated origin text, so the displayed text matches the owner's fields.
            TexteFormuleTelbeZa.SetTexte(
                TexteFormuleTelbeZa.TexteOrigine,
                TexteFormuleTelbeZa.Langue,
                this.Owner);

            // Dynamic header texts are recomputed only once a main field is known; in deferred
            // mode this repeats in `ChargerChampsDiffere`.
            if (IsEnteteLibelleDynamique && Champ != null)
            {
                EnteteLibelle = CalculerEnteteLibelle();
            }

            if (IsEnteteValeurDynamique && Champ != null)
            {
                EnteteValeur = CalculeValeurAffichage();
            }

            return retour;
        }

        /// <summary>
        /// Enregistrer les champs primaire du filtre "modeleFichier" et "Champ".
        /// </summary>
        private void EnregistrerChampsPrimaire(GroupePersistantDico groupe)
        {
            // For each of the three field references, a resolved field writes its identifier;
            // otherwise the value read from a still-pending deferred group is written back so a
            // save before `ChargerChampsDiffere` keeps the reference.
            if (ChampDest1 != null)
            {
                groupe.AjouterValeur(ChampDest1.Identifiant, CHAMP1);
            }
            else
            {
                var identifiantChamp = _donneesDifferees?.GetPropriete(CHAMP1, String.Empty);
                if (identifiantChamp != null)
                {
                    groupe.AjouterValeur(
                        identifiantChamp,
                        CHAMP1);
                }
            }

            if (ChampDest2 != null)
            {
                groupe.AjouterValeur(ChampDest2.Identifiant, CHAMP2);
            }
            else
            {
                var identifiantChamp = _donneesDifferees?.GetPropriete(CHAMP2, String.Empty);
                if (identifiantChamp != null)
                {
                    groupe.AjouterValeur(
                        identifiantChamp,
                        CHAMP2);
                }
            }

            if (Champ != null)
            {
                groupe.AjouterValeur(Champ.Identifiant, MAINFIELD);
            }
            else
            {
                var identifiantChamp = _donneesDifferees?.GetPropriete(MAINFIELD, String.Empty);
                if (identifiantChamp != null)
                {
                    groupe.AjouterValeur(
                        identifiantChamp,
                        MAINFIELD);
                }
            }
        }

        /// <summary>
        /// Copie from nothing.
        /// </summary>
        /// <param name="copy">Must not be null.</param>
        private void CopierDepuis(Filtre copy)
        {
            ((IFormuleOnlyBI)this).FormuleTelbeZa = ((IFormuleOnlyBI)copy).FormuleTelbeZa;
            // The parsed formula object itself is shared with the source filter, while the
            // deferred group is cloned so consuming one copy does not empty the other.
            _donneesDifferees = copy._donneesDifferees?.Clone() as GroupePersistantDico;
        }

        private RetourAvecErreur ChargerCompateurStatitisque(
            GroupePersistantDico groupe,
            EnumEnregistrerArgs args,
            bool isChargerDepuisGray)
        {
            // Zone types here are read from text through `GetEnumZone` and removed from the group,
            // before the other settings in `Charger` are read.
            if (groupe.Contains(ZONETYPE1))
            {
                string zoneType1 = groupe.GetProprieteAndRemove(ZONETYPE1, NULLGRAY);
                this.TypeZone1 = GetEnumZone(zoneType1);
            }

            if (groupe.Contains(ZONETYPE2))
            {
                string zoneType2 = groupe.GetProprieteAndRemove(ZONETYPE2, NULLGRAY);
                this.TypeZone2 = GetEnumZone(zoneType2);
            }

            return RetourAvecErreur.OperationReussie;
        }

        /// <summary>
        /// Recupere le type de la zone.
        /// </summary>
        /// <param name="strEnum">Le type.</param>
        private static EnumZone GetEnumZone(string strEnum)
        {
            // Two named strings map to the drop-down zone and one to free entry; any other text
            // must be the enum's integer value, and `int.Parse` throws `FormatException` if it is
            // not.
            if (strEnum is ZONELISTEDEROULENTE or ZONELISTEDEROULENTEGRAY)
            {
                return EnumZone.ListeDeroulante;
            }

            if (strEnum == ZONESAISIELIBRE)
            {
                return EnumZone.SaisieLibre;
            }

            return (EnumZone)int.Parse(strEnum);
        }

        #endregion

        /// <inheritdoc />
        public override ICopyable CreerInstance()
        {
            return new Filtre();
        }

        /// <inheritdoc />
        public override RetourAvecListErreur Charger(GroupePersistantDico groupe, EnumEnregistrerArgs args, bool isChargerDepuisGray)
        {
            var retour = new RetourAvecListErreur();

            // Base fields load first; a base failure returns its result at once without reading
            // any filter setting.
            var retourBase = base.Charger(groupe, args, isChargerDepuisGray);

            if (!retourBase.IsOperationReussie)
            {
                return retourBase;
            }

            var compteur = ChargerCompateurStatitisque(groupe, args, isChargerDepuisGray);
            if (!compteur.IsOperationReussie)
            {
                retour.Add(compteur);
                return retour;
            }

            // Each setting is read under its current key and, where given, its gray key, with the
            // same defaults `Initialiser` sets, and the key is removed as it is read.
            IsActif = groupe.GetProprieteAndRemove(IsActiveKEY, IsActiveGRAY, true);
            // Values, attributes and variables are filled into the lists created by `Initialiser`;
            // `ChargerFiltrePrimaires` may later clear or replace `Valeur1` and `Attribut1`.
            groupe.FillIListAndRemove(Valeur1, VALUE1KEY);
            groupe.FillIListAndRemove(Attribut1, ATTRIBUT1KEY);
            Attribut2 = groupe.GetProprieteAndRemove(ATTRIBUT2, ATTRIBUT2GRAY, string.Empty);
            groupe.FillIListAndRemove(Variable1, LISTVAR);
            Variable2 = groupe.GetProprieteAndRemove(VAR2, string.Empty);
            Zone1 = groupe.GetProprieteAndRemove(ZONE1, String.Empty);
            if (groupe.Contains(ZONETYPE1))
            {
                TypeZone1 = groupe.GetProprieteAndRemove<EnumZone>(ZONETYPE1, null);
            }

            Zone2 = groupe.GetProprieteAndRemove(ZONE2, String.Empty);
            if (groupe.Contains(ZONETYPE2))
            {
                TypeZone2 = groupe.GetProprieteAndRemove<EnumZone>(ZONETYPE2, null);
            }

            Agregation = groupe.GetProprieteAndRemove(
                KEYAGREGATION,
                GRAYAGREGATION,
                EnumAgregation.Aucune,
                ConvertEnumAgregationGrey);
            // Header flags are read before the labels because a stored label is only loaded when
            // its dynamic flag is false, matching what `Enregistrer` writes.
            IsEnteteLibelleDynamique = groupe.GetProprieteAndRemove(HEADERLABELDYNAMIC, null, true);
            if (!IsEnteteLibelleDynamique)
            {
                EnteteLibelle = groupe.GetProprieteAndRemove(HEADERLABEL, null, string.Empty);
            }

            IsEnteteValeurDynamique = groupe.GetProprieteAndRemove(HEADERVALUEDYNAMIC, null, true);
            if (!IsEnteteValeurDynamique)
            {
                EnteteValeur = groupe.GetProprieteAndRemove(HEADERVALUE, null, string.Empty);
            }

            IsAfficher = groupe.GetProprieteAndRemove(IsAfficherFiltreKEY, IsAfficherFiltreGRAY, false);

            Operateur = groupe.GetProprieteAndRemove(OPERTORKEY, OPERTORGRAY, EnumOperateur.EgalA, ConvertEnumOperateurGrey);
            FiltreType = groupe.GetProprieteAndRemove(FILTERTYPEKEY, CHOIXTYPEGRAY, EnumFiltre.Valeur, ConvertEnumFiltreGrey);
            Valeur2 = groupe.GetProprieteAndRemove(VALUE2KEY, VALUE2GRAY, string.Empty);
            IsTexteDynamique = groupe.GetProprieteAndRemove(ISTEXTEDYNAMIQUEKEY, ISTEXTEDYNAMIQUEGRAY, true);
            IsToujoursAppliqued = groupe.GetProprieteAndRemove(
                IsTOUJOURSAPPLIQUEDKEY,
                IsTOUJOURSAPPLIQUEDGRAY,
                true);
            Calcul = groupe.GetProprieteAndRemove<EnumCalcul>(CALCULKEY, null, EnumCalcul.Aucun);
            // The formula text must be loaded before `ChargerFiltrePrimaires`, which checks
            // whether an origin text exists before generating one.
            groupe.ChargerIEnregistrable(
                isChargerDepuisGray,
                args,
                this.TexteFormuleTelbeZa,
                null,
                null);
            // Only failures from the primary load are added; a successful result adds nothing to
            // the returned list.
            var retourFiltreTotaux = ChargerFiltrePrimaires(groupe);
            if (!retourFiltreTotaux.IsOperationReussie)
            {
                retour.AddRange(retourFiltreTotaux);
            }

            return retour;
        }

        /// <inheritdoc />
        public override void Enregistrer(GroupePersistantDico groupe, EnumEnregistrerArgs args)
        {
            // Writes the same keys `Charger` reads, each with the default used on load; header
            // labels are written only when their dynamic flag is false.
            base.Enregistrer(groupe, args);
            groupe.AjouterValeur(
                IsActif,
                IsActiveKEY,
                true);
            groupe.AjouterFromIList(Valeur1, VALUE1KEY);
            groupe.AjouterFromIList(Attribut1, ATTRIBUT1KEY);
            groupe.AjouterValeur(Attribut2, ATTRIBUT2, string.Empty);
            groupe.AjouterFromIList(Variable1, LISTVAR);
            groupe.AjouterValeur(Variable2, VAR2, string.Empty);
            groupe.AjouterValeur(Zone1, ZONE1, string.Empty);
            groupe.AjouterValeur(TypeZone1, ZONETYPE1, EnumZone.Zone);
            groupe.AjouterValeur(Zone2, ZONE2, string.Empty);
            groupe.AjouterValeur(TypeZone2, ZONETYPE2, EnumZone.Zone);
            groupe.AjouterValeur(Agregation, KEYAGREGATION, EnumAgregation.Aucune);
            groupe.AjouterValeur(IsEnteteLibelleDynamique, HEADERLABELDYNAMIC, true);
            if (!IsEnteteLibelleDynamique)
            {
                groupe.AjouterValeur(EnteteLibelle, HEADERLABEL, string.Empty);
            }

            groupe.AjouterValeur(IsEnteteValeurDynamique, HEADERVALUEDYNAMIC, true);
            if (!IsEnteteValeurDynamique)
            {
                groupe.AjouterValeur(EnteteValeur, HEADERVALUE, string.Empty);
            }

            groupe.AjouterValeur(IsAfficher, IsAfficherFiltreKEY, false);
            groupe.AjouterValeur(Operateur, OPERTORKEY, EnumOperateur.EgalA);
            groupe.AjouterValeur(FiltreType, FILTERTYPEKEY, EnumFiltre.Valeur);
            groupe.AjouterValeur(Valeur2, VALUE2KEY, string.Empty);
            groupe.AjouterValeur(IsTexteDynamique, ISTEXTEDYNAMIQUEKEY, true);
            groupe.AjouterValeur(IsToujoursAppliqued, IsTOUJOURSAPPLIQUEDKEY, true);
            // The calculation kind is saved only for TCP/IP execution, matching the attribute's
            // save condition.
            if (args == EnumEnregistrerArgs.ExecutionTCPIP)
            {
                groupe.AjouterValeur(Calcul, CALCULKEY, EnumCalcul.Aucun);
            }

            groupe.AjouterIEnregistrable(args, this.TexteFormuleTelbeZa);
            // Field references are written last, as identifiers, falling back to a pending
            // deferred group when a field is not resolved.
            EnregistrerChampsPrimaire(groupe);
        }

        /// <inheritdoc />
        public override void Copy(ICopyable elementACopier, CopyArgs copyArgs)
        {
            base.Copy(elementACopier, copyArgs);
            // Only another `Filtre` is accepted; any other type throws after the base copy has
            // already run.
            Filtre? filtre = elementACopier as Filtre;
            if (filtre == null)
            {
                throw new InterneException("Impossible de copier un object de type " + elementACopier.GetType() + " dans un element de type " + GetType());
            }

            Owner = filtre.Owner;
            IsActif = filtre.IsActif;
            // The lists get new instances so editing the copy does not change the source, while
            // fields, owner and scalar settings are shared or copied as values.
            Valeur1 = new List<string>(filtre.Valeur1);
            Attribut1 = new List<string>(filtre.Attribut1);
            Attribut2 = filtre.Attribut2;
            Variable1 = new List<string>(filtre.Variable1);
            Variable2 = filtre.Variable2;
            Zone1 = filtre.Zone1;
            TypeZone1 = filtre.TypeZone1;
            Zone2 = filtre.Zone2;
            TypeZone2 = filtre.TypeZone2;
            Agregation = filtre.Agregation;
            IsEnteteLibelleDynamique = filtre.IsEnteteLibelleDynamique;
            EnteteLibelle = filtre.EnteteLibelle;
            IsEnteteValeurDynamique = filtre.IsEnteteValeurDynamique;
            EnteteValeur = filtre.EnteteValeur;
            IsAfficher = filtre.IsAfficher;
            Champ = filtre.Champ;
            ChampDest1 = filtre.ChampDest1;
            ChampDest2 = filtre.ChampDest2;
            Operateur = filtre.Operateur;
            FiltreType = filtre.FiltreType;
            Valeur2 = filtre.Valeur2;
            IsTexteDynamique = filtre.IsTexteDynamique;
            IsToujoursAppliqued = filtre.IsToujoursAppliqued;
            this.Calcul = filtre.Calcul;
            // The formula text is copied into the existing object through its own `Copy`, and
            // `CopierDepuis` then takes the parsed formula and the deferred data.
            TexteFormuleTelbeZa.Copy(filtre.TexteFormuleTelbeZa, copyArgs);
            CopierDepuis(filtre);
        }

        /// <summary>
        /// Remet un filtre a leur etat initial.
        /// </summary>
        protected override void Initialiser()
        {
            // Sets every persisted setting to the same default that `Charger` and `Enregistrer`
            // use, and creates new empty lists and a new formula text; the parsed formula and
            // deferred group are left as they are.
            base.Initialiser();
            IsActif = true;
            Valeur1 = new List<string>();
            Attribut1 = new List<string>();
            Attribut2 = string.Empty;
            Variable1 = new List<string>();
            Variable2 = string.Empty;
            Zone1 = string.Empty;
            TypeZone1 = EnumZone.Zone;
            Zone2 = string.Empty;
            TypeZone2 = EnumZone.Zone;
            Agregation = EnumAgregation.Aucune;
            IsEnteteLibelleDynamique = true;
            EnteteLibelle = string.Empty;
            IsEnteteValeurDynamique = true;
            this.EnteteValeur = String.Empty;
            this.IsAfficher = false;
            this.Champ = null;
            this.ChampDest1 = null;
            this.ChampDest2 = null;
            this.Operateur = EnumOperateur.EgalA;
            this.FiltreType = EnumFiltre.Valeur;
            this.Valeur2 = string.Empty;
            this.IsTexteDynamique = true;
            this.IsToujoursAppliqued = true;
            TexteFormuleTelbeZa = new Classe.TexteFormule();
        }

        /// <inheritdoc />
        public override string Cle
        {
            // The persistence key comes from a constant defined outside this class, used to
            // identify filters in stored data.
            get { return CLEKEY; }
        }
    }
}
