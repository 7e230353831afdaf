/*
 * Filtre holds one filter condition on a field: an operator, a filter type, and operands kept as
 * value, attribute, variable, field or zone lists, plus a formula text parsed against the owning
 * IChampOwner. Loading runs in this order: Charger, then PreCharger, then the generic key reads,
 * then ChargerInterne. ChargerInterne resolves the referenced Champ objects at once or, when
 * IsChargementDiffere is true, stores the persisted group so that ChargerChampsDiffere can resolve
 * them later. It also builds a formula text when none was stored and recomputes the dynamic header
 * label and value. Enregistrer writes the same keys back, while Copy and Initialiser set every
 * persisted property. GetCompatibilite and IsActifEtNotAll inspect the parsed formula to decide
 * how, and whether, the filter runs.
 */
using System;
using System.Collections.Generic;
using System.Data;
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
using MyKernel.BI.BI.Helper;
using MyKernel.BI.BI.Interface;
using MyKernel.BI.BI.MyEnum;
using MyKernel.BI.Execution;
using MyKernel.BI.Execution.Formule;
using MyKernel.BI.Execution.Formule.Helper;
using MyKernel.BI.Execution.Helper;
using MyKernel.BI.Execution.TraducteurFormule;
using MyKernel.BI.Execution.TraducteurInterne;
using MyKernel.BI.Moteur.Generateur;
using MyKernel.BI.Moteur.MyEnum;
using MyPersistance.FW.Persistance.Classe;
using MyPersistance.FW.Persistance.Interface;
using MyTranslation.FW;

namespace MyKernel.BI.BI.Classe
{
    /// <summary>
    /// The Has* flags on the attribute match the PreCharger, Charger, Enregistrer and Copy members
    /// below. The Cle values on each property give the persisted key.
    /// </summary>
    [ClasseAutomatized(Cle = "Filter", HasPreCharger = true, HasPostCharger = true, HasPostEnregistrer = true, HasPostCopy = true)]
    public class Filtre : FiltreBase, IFiltreExecution, IMyComposite, IMyFeuille, IFormuleBI
    {
        /// <summary>
        /// This runtime flag is never persisted and is set only through SetFiltreToujoursAppliqued.
        /// IsActifEtNotAll returns false on it only when IsToujoursAppliqued is also false, so
        /// either flag alone keeps the filter applied.
        /// </summary>
        private bool m_isFiltreToujoursAppliquedInterne;
        /// <summary>
        /// This is the persisted group kept while field resolution is deferred. It is set in
        /// ChargerInterne, consumed and nulled by ChargerChampsDiffere, and read by
        /// FillGroupePersistIdDestinationFiltre so that unresolved field ids still get saved.
        /// </summary>
        private GroupePersistantDico m_groupePersChampDiffere;

        /// <summary>
        /// Every constructor starts with the runtime always-applied flag set to true, so a new
        /// filter behaves as applied until SetFiltreToujoursAppliqued(false) is called.
        /// </summary>
        public Filtre()
        {
            this.m_isFiltreToujoursAppliquedInterne = true;
        }

        internal Filtre(string identifiant, FiltreGroupe parent)
            : base(identifiant, parent)
        {
            this.m_isFiltreToujoursAppliquedInterne = true;
        }

        /// <summary>
        /// This constructor stores the owner, which is the object every field lookup in
        /// ChargerChampsDiffere and GetCompatibilite goes through.
        /// </summary>
        public Filtre(IChampOwner owner, string id, FiltreGroupe parent)
            : base(id, parent)
        {
            this.m_isFiltreToujoursAppliquedInterne = true;
            this.Owner = owner;
        }

        /// <summary>
        /// The static constructor creates one shared default instance and assigns it to
        /// FiltrePourGetByIdentifiant once per type load.
        /// </summary>
        static Filtre()
        {
            FiltrePourGetByIdentifiant = new Filtre();
        }

        #region Properties
        #region Id

        /// <summary>
        /// Owner is not persisted. It is set by the constructor, by ChangerOwner or by Copy, and
        /// most field resolution fails without it.
        /// </summary>
        [ProprieteAutomatized(IsPersistant = false, IsInitialiser = false, Cle = "")]
        public IChampOwner Owner { get; protected set; }


        [ProprieteAutomatized(Cle = "IsActive", CleGray = "IsActif", ValeurParDefaut = true)]
        public bool IsActif { get; set; }

        /// <summary>
        /// The default identifier is the translated rs_Filtre resource in upper case, so it depends
        /// on the current translation.
        /// </summary>
        public static string IdentifiantParDefaut => Traduction.rs_Filtre.ToUpper();

        #endregion
        #region Valeur1

        /// <summary>
        /// This parses a comma text into a StringList, appends every entry to the current Valeur1,
        /// and also returns the parsed entries so callers can work on them separately.
        /// </summary>
        private List<string> SetValeur1FromCommaText(string commatext)
        {
            StringList textList = new StringList { CommaText = commatext };
            Valeur1.AddRange(textList);
            return textList;
        }

        /// <summary>
        /// Valeur1 holds the literal values used by the Valeur filter type. Its default "" means a
        /// freshly loaded list can hold one empty entry, which ChargerInterne removes.
        /// </summary>
        [ProprieteAutomatized(Cle = "Value1", ValeurParDefaut = "", TypeDeCopie = EnumCasDeCopie.ListeDeTypeDeBase)]
        public List<string> Valeur1 { get; private set; }

        #endregion
        #region Attribut1

        [ProprieteAutomatized(Cle = "Attribute1", ValeurParDefaut = "", TypeDeCopie = EnumCasDeCopie.ListeDeTypeDeBase)]
        public List<string> Attribut1 { get; private set; }

        /// <summary>
        /// This works the same way as SetValeur1FromCommaText, but appends to Attribut1 and returns
        /// the parsed entries.
        /// </summary>
        private List<string> SetAttribut1FromCommaText(string commatext)
        {
            StringList textList = new StringList { CommaText = commatext };
            Attribut1.AddRange(textList);
            return textList;
        }

        #endregion
        #region Attribut2

        [ProprieteAutomatized(Cle = "Attribute2", CleGray = "Attribut2", ValeurParDefaut = "")]
        public string Attribut2 { get; set; }

        #endregion
        #region Variable1

        [ProprieteAutomatized(Cle = "Variable1", ValeurParDefaut = "", TypeDeCopie = EnumCasDeCopie.ListeDeTypeDeBase)]
        public List<string> Variable1 { get; private set; }

        #endregion
        #region Variable2

        [ProprieteAutomatized(Cle = "Variable2", ValeurParDefaut = "")]
        public string Variable2 { get; set; }

        #endregion
        #region Condition1

        [ProprieteAutomatized(Cle = "Zone1", ValeurParDefaut = "")]
        public string Zone1 { get; set; }

        /// <summary>
        /// IsChargerSiPropExiste means the generic load only touches TypeZone1 when its key is
        /// present. PreCharger also converts older string forms of this key.
        /// </summary>
        [ProprieteAutomatized(Cle = "ZoneType1", ValeurParDefaut = EnumZone.Zone, IsChargerSiPropExiste = true)]
        public EnumZone TypeZone1 { get; set; }

        #endregion
        #region Condition2

        [ProprieteAutomatized(Cle = "Zone2", ValeurParDefaut = "")]
        public string Zone2 { get; set; }

        [ProprieteAutomatized(Cle = "ZoneType2", ValeurParDefaut = EnumZone.Zone, IsChargerSiPropExiste = true)]
        public EnumZone TypeZone2 { get; set; }

        #endregion
        #region Aggregation

        /// <summary>
        /// This first tries the name returned by ConvertisseurGrayHelper.ConvertStringEnum and then
        /// the raw string. When both parses fail, Enum.TryParse leaves the default enum value,
        /// which is 0.
        /// </summary>
        private static EnumAgregation ConvertStringAgregationIfGray(string valeur)
        {
            if (!Enum.TryParse(ConvertisseurGrayHelper.ConvertStringEnum(valeur), out EnumAgregation enumAgregation))
                Enum.TryParse(valeur, out enumAgregation);
            return enumAgregation;
        }

        /// <summary>
        /// NomFonctionConvertionGrayPink names a conversion function used by the automated loader.
        /// Charger itself uses ConvertStringAgregationIfGray for this key.
        /// </summary>
        [ProprieteAutomatized(Cle = "Aggregation", CleGray = "Agregation", NomFonctionConvertionGrayPink = "ConvertEnumAgregationGrey", ValeurParDefaut = EnumAgregation.Aucune)]
        public EnumAgregation Agregation { get; set; }

        #endregion
        #region EnteteLibelleDynamique

        [ProprieteAutomatized(Cle = "IsDynamicHeaderLabel", ValeurParDefaut = true)]
        public bool IsEnteteLibelleDynamique { get; set; }
        #endregion
        #region EnteteLibelle

        /// <summary>
        /// The header label is only saved and loaded when it is not dynamic. When dynamic, it is
        /// recomputed from Champ and Operateur by CalculerEnteteLibelle.
        /// </summary>
        [ProprieteAutomatized(Cle = "HeaderLabel", ValeurParDefaut = "", ConditionEnregistrer = "!IsEnteteLibelleDynamique", ConditionCharger = "!IsEnteteLibelleDynamique")]
        public string EnteteLibelle { get; set; }

        #endregion
        #region EnteteValeurDynamique

        [ProprieteAutomatized(Cle = "IsDynamicHeaderValue", ValeurParDefaut = true)]
        public bool IsEnteteValeurDynamique { get; set; }
        #endregion
        #region EnteteValeur

        /// <summary>
        /// The header value is only saved and loaded when it is not dynamic. When dynamic, it is
        /// recomputed by CalculeValeurAffichage.
        /// </summary>
        [ProprieteAutomatized(Cle = "HeaderValue", ValeurParDefaut = "", ConditionEnregistrer = "!IsEnteteValeurDynamique", ConditionCharger = "!IsEnteteValeurDynamique")]
        public string EnteteValeur { get; set; }

        #endregion
        #region IsAfficher

        [ProprieteAutomatized(Cle = "IsShowFilter", CleGray = "IsAfficherFiltre", ValeurParDefaut = false)]
        public bool IsAfficher { get; set; }

        #endregion
        #region Champ

        /// <summary>
        /// Champ is the field being filtered. It is not persisted by value; its identifier is
        /// written by FillGroupePersistIdDestinationFiltre and resolved again on load.
        /// </summary>
        [ProprieteAutomatized(IsPersistant = false)]
        public Champ Champ { get; set; }

        #endregion
        #region ChampDest1

        /// <summary>
        /// ChampDest1 and ChampDest2 are the comparison fields for the Champ filter type. They are
        /// persisted through their identifiers in the same way as Champ.
        /// </summary>
        [ProprieteAutomatized(IsPersistant = false)]
        public Champ ChampDest1 { get; set; }

        #endregion
        #region ChampDest2

        [ProprieteAutomatized(IsPersistant = false)]
        public Champ ChampDest2 { get; set; }

        #endregion
        #region Operateur

        /// <summary>
        /// Conversion of older operator strings is delegated entirely to
        /// OperateurHelper.ConvertirOperateurGray.
        /// </summary>
        private static EnumOperateur ConvertStringOperateurIfGray(string valeur)
        {
            return OperateurHelper.ConvertirOperateurGray(valeur);
        }

        [ProprieteAutomatized(Cle = "Operator", CleGray = "Operateur", NomFonctionConvertionGrayPink = "ConvertEnumOperateurGrey", ValeurParDefaut = EnumOperateur.EgalA)]
        public EnumOperateur Operateur { get; set; }

        #endregion
        #region FiltreType

        /// <summary>
        /// This uses the same two-step parse as ConvertStringAgregationIfGray: the converted name
        /// first, then the raw string, and finally the default value 0.
        /// </summary>
        private static EnumFiltre ConvertStringFiltreTypeIfGray(string valeur)
        {
            if (!Enum.TryParse(ConvertisseurGrayHelper.ConvertStringEnum(valeur), out EnumFiltre enumFiltre))
                Enum.TryParse(valeur, out enumFiltre);
            return enumFiltre;
        }

        [ProprieteAutomatized(Cle = "FilterType", CleGray = "ChoixType", NomFonctionConvertionGrayPink = "ConvertEnumFiltreGrey", ValeurParDefaut = EnumFiltre.Valeur)]
        public EnumFiltre FiltreType { get; set; }

        #endregion
        #region Valeur2

        [ProprieteAutomatized(Cle = "Value2", CleGray = "Valeur2", ValeurParDefaut = "")]
        public string Valeur2 { get; set; }

        #endregion
        #region IsTexteDynamique

        [ProprieteAutomatized(Cle = "IsDynamicText", CleGray = "IsTexteAutomatique", ValeurParDefaut = true)]
        public bool IsTexteDynamique { get; set; }

        #endregion
        #region IsFiltreToujoursAppliqued

        /// <summary>
        /// This only changes the runtime flag. It has no effect on IsToujoursAppliqued or on what
        /// gets saved.
        /// </summary>
        public void SetFiltreToujoursAppliqued(bool valeur)
        {
            this.m_isFiltreToujoursAppliquedInterne = valeur;
        }

        [ProprieteAutomatized(Cle = "IsAlwaysApplied", CleGray = "IsToujoursAppliqued", ValeurParDefaut = true)]
        public bool IsToujoursAppliqued { get; set; }

        #endregion
        #endregion
        #region Methods

        /// <summary>
        /// The label is the EnteteLibelle, prefixed with the rs_Non resource and a space when IsNot
        /// is set. For example, with IsNot true and EnteteLibelle "Amount &gt;", the result is
        /// rs_Non + " Amount &gt;".
        /// </summary>
        public string GetLibelle1()
        {
            string libelle = string.Empty;

            if (IsNot)
                libelle = Traduction.rs_Non + " ";

            libelle += EnteteLibelle;

            return libelle;
        }

        public string GetEnteteValeur()
        {
            return EnteteValeur;
        }

        /// <summary>
        /// Without a Champ, the string is returned as is. Otherwise it is converted to
        /// Champ.TypeAvecAgregation, and the string is kept when the conversion gives null.
        /// </summary>
        public object GetValeurTyped(string valeur)
        {
            if (Champ == null)
                return valeur;

            // A value of 32,767 characters or more is cut to its first 32,766 characters before
            // conversion. For example, a 40,000-character string becomes 32,766 characters, and
            // that shortened string is also what gets returned if conversion fails.
            if (valeur.Length >= 32_767)
                valeur = valeur.Substring(0, 32_766);

            object valeurTyped = ChampTypeHelper.StringToType(Champ.TypeAvecAgregation, valeur);
            if (valeurTyped == null)
                return valeur;

            return valeurTyped;
        }

        /// <summary>
        /// When there is no Champ, the native form of the standard mask is used. Otherwise the
        /// field's own mask applies.
        /// </summary>
        public string GetMasque()
        {
            if (Champ == null)
                return MasqueAffichageHelper.GetMasqueNatif(EnumMasqueAffichage.MasqueStandard);

            return Champ.Masque.MasqueNatif;
        }

        /// <summary>
        /// This parses TexteFormuleTelbeZa with a fresh identifier container over Owner, the
        /// filter's aggregation and, when Owner is a ModeleFichier, that model's number and date
        /// formats. Whether previous-record access is allowed depends on the execution type. The
        /// result tells the caller whether the filter can run in SQL, internally, in either, or not
        /// at all.
        /// </summary>
        public override EnumCompatibiliteExecutionFiltre GetCompatibilite(EnumTypeExecution execution,
            bool isForcerEnfantMemeExecution, bool isTraductionSQLPossible)
        {
            IRetourAvecErreur<FormuleBase> retour = Interpreteur.Interpreter(TexteFormuleTelbeZa,
                TypeExecutionHelper.IsAutorisePreviousRecord(execution),
                new ContainerGenerateurIdentifiantChamp(Owner),
                null,
                null,
                Owner is ModeleFichier modele ? OptionRegionaleHelper.GetNumberFormatInfo(modele) : (NumberFormatInfo)null,
                Owner is ModeleFichier modele2 ? OptionRegionaleHelper.GetDateTimeFormatInfo(modele2) : (DateTimeFormatInfo)null,
                this.Agregation);

            // A formula that fails to parse, or parses but fits neither execution path, falls
            // through to ErreurFormule.
            if (retour.IsOperationReussie)
            {
                bool existandlinkableSQL = retour.Retour.IsFormuleEntierementCompatibleSQL(execution, isTraductionSQLPossible);
                bool existandlinkableTelbeZa = retour.Retour.IsFormuleEntierementCompatibleInterne();
                // In Normal execution, SQL compatibility also requires every field referenced by
                // the formula to report IsExecutableSQL. One field without it downgrades the
                // result to internal-only, or to an error.
                if (existandlinkableSQL && execution == EnumTypeExecution.Normal)
                    existandlinkableSQL = retour.Retour.EnumererFormulesChamp().Select(f => f.Champ).All(c => c.IsExecutableSQL);
                if (existandlinkableSQL && existandlinkableTelbeZa)
                    return EnumCompatibiliteExecutionFiltre.ExecutableSoitSQLSoitTelbeZa;
                if (existandlinkableSQL)
                    return EnumCompatibiliteExecutionFiltre.ExecutableUniquementSQL;
                if (existandlinkableTelbeZa)
                    return EnumCompatibiliteExecutionFiltre.ExecutableUniquementTelbeZa;
            }

            return EnumCompatibiliteExecutionFiltre.ErreurFormule;
        }
        #region Calcul

        [ProprieteAutomatized(IsInitialiser = false, Cle = "Calcul", ValeurParDefaut = EnumCalcul.Aucun, ConditionEnregistrer = "args == EnumEnregistrerArgs.ExecutionTCPIP")]
        public EnumCalcul Calcul { set; get; }

        #endregion
        #region TexteFormuleTelbeZa

        [ProprieteAutomatized(ValeurParDefaut = "$new TexteFormule()$", TypeDeCopie = EnumCasDeCopie.TypeDObjet)]
        public TexteFormule TexteFormuleTelbeZa { get; private set; }

        #endregion

        /// <summary>
        /// This turns a stored, culture-invariant value into display text. The no-value sentinel,
        /// compared case-insensitively, becomes rs_Vide. Date-time, date and time values are parsed
        /// invariantly and reformatted in the current culture. Any value that does not parse is
        /// returned unchanged.
        /// </summary>
        public static string TraiterValeurCurrentCulture(EnumChamp type, string valeur)
        {
            if (valeur.Equals(Interface.Constants.TEXTE_CONDITION_SANS_VALEUR, StringComparison.InvariantCultureIgnoreCase))
                return Traduction.rs_Vide;

            // DateHeure and Date are tested with IsIn, while Heure is tested by plain equality. A
            // date-time value is checked first, so it never reaches the Date branch.
            if (type.IsIn(EnumChamp.DateHeure))
            {
                if (DateTime.TryParse(valeur, CultureInfo.InvariantCulture, DateTimeStyles.None, out DateTime dateTime))
                    return dateTime.ToString(Interface.Constants.FORMAT_DATE_HEURE_COMPLETE, CultureInfo.CurrentCulture);
            }
            else if (type.IsIn(EnumChamp.Date))
            {
                if (DateTime.TryParse(valeur, CultureInfo.InvariantCulture, DateTimeStyles.None, out DateTime dateTime))
                    return dateTime.Date.ToString(Interface.Constants.FORMAT_DATE_COMPLETE, CultureInfo.CurrentCulture);
            }
            else if (type == EnumChamp.Heure)
            {
                if (TimeSpan.TryParse(valeur, CultureInfo.InvariantCulture, out var time))
                    return time.ToString(Interface.Constants.FORMAT_HEURE_COMPLETE, CultureInfo.CurrentCulture);
            }

            return valeur;
        }

        /// <summary>
        /// The value is first localized by TraiterValeurCurrentCulture. After that, only
        /// non-personalised masks of the five date and time kinds reformat it again. Every other
        /// known mask leaves it as it is.
        /// </summary>
        private static string GetValeurAffichagePourMasque(EnumChamp type, MasqueAffichage masque, string valeur)
        {
            var valeurAffichage = TraiterValeurCurrentCulture(type, valeur);
            if (!masque.IsMasquePersonnalised)
            {
                // Every enum member is listed, so an EnumMasqueAffichage value missing from this
                // switch throws ArgumentOutOfRangeException instead of passing silently.
                switch (masque.TypeMasque)
                {
                    case EnumMasqueAffichage.MasqueStandard:
                        break;
                    case EnumMasqueAffichage.MasqueTexte:
                        break;
                    case EnumMasqueAffichage.Masque0Decimale:
                        break;
                    case EnumMasqueAffichage.Masque2Decimales:
                        break;
                    case EnumMasqueAffichage.MasqueKiloMonetaireEuro0Decimale:
                        break;
                    case EnumMasqueAffichage.MasqueEuros2Decimales:
                        break;
                    case EnumMasqueAffichage.MasqueKiloMonetaireDollar0Decimale:
                        break;
                    case EnumMasqueAffichage.MasqueDollars2Decimales:
                        break;
                    case EnumMasqueAffichage.MasquePourcentage0Decimale:
                        break;
                    case EnumMasqueAffichage.MasquePourcentage2Decimales:
                        break;
                    case EnumMasqueAffichage.MasqueComptable0Decimale:
                        break;
                    case EnumMasqueAffichage.MasqueComptable2Decimales:
                        break;
                    case EnumMasqueAffichage.MasquePersonnalised:
                        break;
                    case EnumMasqueAffichage.Masque1Decimale:
                        break;
                    case EnumMasqueAffichage.Masque3Decimales:
                        break;
                    case EnumMasqueAffichage.MasqueEuros0Decimale:
                        break;
                    case EnumMasqueAffichage.MasqueEuros1Decimale:
                        break;
                    case EnumMasqueAffichage.MasqueEuros3Decimales:
                        break;
                    case EnumMasqueAffichage.MasqueDollars0Decimale:
                        break;
                    case EnumMasqueAffichage.MasqueDollars1Decimale:
                        break;
                    case EnumMasqueAffichage.MasqueDollars3Decimales:
                        break;
                    case EnumMasqueAffichage.MasquePourcentage1Decimale:
                        break;
                    case EnumMasqueAffichage.MasquePourcentage3Decimales:
                        break;
                    case EnumMasqueAffichage.MasqueDureeCourte:
                        break;
                    case EnumMasqueAffichage.MasqueDureeLongue:
                        break;
                    case EnumMasqueAffichage.MasqueKiloMonetaireEuro1Decimale:
                        break;
                    case EnumMasqueAffichage.MasqueKiloMonetaireEuro2Decimales:
                        break;
                    case EnumMasqueAffichage.MasqueKiloMonetaireEuro3Decimales:
                        break;
                    case EnumMasqueAffichage.MasqueKiloMonetaireDollar1Decimale:
                        break;
                    case EnumMasqueAffichage.MasqueKiloMonetaireDollar2Decimales:
                        break;
                    case EnumMasqueAffichage.MasqueKiloMonetaireDollar3Decimales:
                        break;
                    case EnumMasqueAffichage.MasqueDateCourte:
                        // This TryParse takes no culture argument, so it reads the text just
                        // produced in the current culture. Text that does not parse keeps its
                        // earlier form.
                        if (DateTime.TryParse(valeurAffichage, out DateTime dateTime))
                            valeurAffichage = dateTime.ToString(Interface.Constants.FORMAT_DATE_COMPLETE);
                        break;
                    case EnumMasqueAffichage.MasqueDateLongue:
                        if (DateTime.TryParse(valeurAffichage, out DateTime dateTimeLong))
                            valeurAffichage = dateTimeLong.ToString(Interface.Constants.FORMAT_DATE_LONGUE);
                        break;
                    case EnumMasqueAffichage.MasqueHeureCourte:
                        if (DateTime.TryParse(valeurAffichage, out DateTime dateHCourte))
                            valeurAffichage = dateHCourte.ToString(Interface.Constants.FORMAT_HEURE_COURTE);
                        break;
                    case EnumMasqueAffichage.MasqueHeureLongue:
                        if (DateTime.TryParse(valeurAffichage, out DateTime dateHLong))
                            valeurAffichage = dateHLong.ToString(Interface.Constants.FORMAT_HEURE_MINUTE_COMPLETE);
                        break;
                    case EnumMasqueAffichage.MasqueDateHeure:
                        if (DateTime.TryParse(valeurAffichage, out DateTime dateHeure))
                            valeurAffichage = dateHeure.ToString(Interface.Constants.FORMAT_DATE_HEURE_MINUTE_COMPLETE);
                        break;
                    default:
                        throw new ArgumentOutOfRangeException();
                }
            }

            return valeurAffichage;
        }

        /// <summary>
        /// This builds the header value text from the operands that match FiltreType. The presence
        /// tests EstRenseigne and NEstPasRenseigne take no operand, so they give an empty string.
        /// </summary>
        public string CalculeValeurAffichage()
        {
            string valeur = string.Empty;

            if (Operateur.IsIn(EnumOperateur.EstRenseigne, EnumOperateur.NEstPasRenseigne))
                return valeur;

            switch (FiltreType)
            {
                // For values, the whole joined list is wrapped in one pair of double quotes. For
                // example, Valeur1 ["A","B"] with a two-value operator and Valeur2 "C" gives "A, B
                // " + rs_Et + " C" in quotes. With no Champ or an empty list, the result is just
                // two quotes.
                case EnumFiltre.Valeur:
                    if (Champ != null && Valeur1.Count > 0)
                    {
                        List<string> valeurs = new List<string>();
                        foreach (string valeur1 in Valeur1)
                        {
                            valeurs.Add(GetValeurAffichagePourMasque(Champ.Type, Champ.Masque, valeur1));
                        }

                        valeur = string.Join(", ", valeurs);

                        if (IsOperateur2Valeurs)
                            valeur += " " + Traduction.rs_Et + " " + GetValeurAffichagePourMasque(Champ.Type, Champ.Masque, Valeur2);
                    }
                    return "\"" + valeur + "\"";
                // Each attribute is quoted on its own and the second operand is put in square
                // brackets. For example, ["X","Y"] gives "X", "Y", and an empty list gives an
                // empty string.
                case EnumFiltre.Attribut:
                    if (Attribut1.Count > 0)
                    {
                        valeur = string.Join(", ", Attribut1.Select(a => "\"" + a + "\""));

                        if (IsOperateur2Valeurs)
                            valeur += " " + Traduction.rs_Et + " [" + Attribut2 + "]";
                    }
                    return valeur;
                // Variables are wrapped in dollar signs, so ["V"] gives $V$. With a two-value
                // operator, Variable2 is appended in brackets.
                case EnumFiltre.Variable:
                    if (Variable1.Count > 0)
                    {
                        valeur = string.Join(", ", Variable1.Select(v => "$" + v + "$"));

                        if (IsOperateur2Valeurs)
                            valeur += " " + Traduction.rs_Et + " [" + Variable2 + "]";
                    }
                    return valeur;
                // Field names are used as they stand. The second field is only added when the
                // operator takes two values and ChampDest2 is set.
                case EnumFiltre.Champ:
                    if (ChampDest1 != null)
                    {
                        valeur += ChampDest1.Nom;

                        if (IsOperateur2Valeurs && ChampDest2 != null)
                            valeur += " " + Traduction.rs_Et + " " + ChampDest2.Nom;
                    }
                    return valeur;
                // The zone type supplies the format string and the zone text is placed into it.
                // Unlike the other branches, this one produces text even when Zone1 is empty.
                case EnumFiltre.Zone:
                    valeur = string.Format(TypeZone1.GetTextFormat(), Zone1);

                    if (IsOperateur2Valeurs)
                    {
                        string valeur2 = string.Format(TypeZone2.GetTextFormat(), Zone2);
                        valeur += " " + Traduction.rs_Et + " " + valeur2;
                    }

                    return valeur;
                default:
                    return valeur;
            }
        }

        /// <summary>
        /// This needs a non-null Champ, and every caller in this class checks that first. Trim
        /// removes the trailing space when the operator label is empty.
        /// </summary>
        public string CalculerEnteteLibelle()
        {
            return (Champ.Nom + " " + OperateurHelper.GetLibelle(Operateur, true, false)).Trim();
        }

        private bool IsOperateur2Valeurs => OperateurHelper.IsOperateur2Valeurs(Operateur);

        /// <summary>
        /// This returns false when the filter is inactive, when both always-applied flags are off,
        /// or when no formula has been parsed. Otherwise the answer depends on the shape of the
        /// formula.
        /// </summary>
        public bool IsActifEtNotAll
        {
            get
            {
                if (!IsActif)
                    return false;

                if (!IsToujoursAppliqued && !m_isFiltreToujoursAppliquedInterne)
                    return false;

                FormuleBase formule = ((IFormuleOnlyBI)this).FormuleTelbeZa;
                if (formule == null)
                    return false;

                // For an And formula, the first parameter is skipped and only the Zone parameters
                // after it are checked. With no such zones the result is true; otherwise it is
                // true only if every zone has IsTexteFormuleAll.
                if (formule.Formule == EnumFormule.And)
                {
                    var formuleList = ((FormuleXParametre)formule).Parametres.Skip(1).Where(f => f.Formule == EnumFormule.Zone).
                        Cast<FormuleZone>().ToList();

                    if (formuleList.Count == 0)
                        return true;

                    return formuleList.All(f => f.IsTexteFormuleAll);
                }
                // For a Test formula with an equality or ordering operator, the result is false
                // only when the second operand is a zone whose value is the empty-formula
                // constant. Any other operator gives true.
                if (formule.Formule == EnumFormule.Test)
                {
                    FormuleTest test = (FormuleTest)formule;
                    if (!test.Operateur.IsIn(EnumOperateur.EgalA, EnumOperateur.InferieurEgalA, EnumOperateur.InferieurStrictA,
                        EnumOperateur.ComprisEntre, EnumOperateur.SuperieurEgalA, EnumOperateur.SuperieurStrictA))
                        return true;

                    return !test.Parametre2.Formule.IsFormuleZone() || !Equals(((FormuleZone)test.Parametre2).Valeur, Interface.Constants.TEXTE_FORMULE_VIDE);
                }
                // For a Between formula, only date, date-time and time operands are examined. The
                // result is false only when both bounds are zones holding the empty-formula
                // constant, so one filled bound is enough to give true.
                if (formule.Formule == EnumFormule.Between)
                {
                    Formule3Parametre between = (Formule3Parametre)formule;
                    if (!between.Parametre1.TypeRetour.IsIn(EnumChamp.DateHeure, EnumChamp.Date, EnumChamp.Heure))
                        return true;

                    return !between.Parametre2.Formule.IsFormuleZone() || !Equals(((FormuleZone)between.Parametre2).Valeur, Interface.Constants.TEXTE_FORMULE_VIDE) ||
                        !between.Parametre3.Formule.IsFormuleZone() || !Equals(((FormuleZone)between.Parametre3).Valeur, Interface.Constants.TEXTE_FORMULE_VIDE);
                }

                return true;
            }
        }

        /// <summary>
        /// This reports an attribute operand left blank. Only And formulas (any attribute parameter
        /// after the first with an empty name) and EgalA tests (second operand an attribute with an
        /// empty name) can give true.
        /// </summary>
        public bool IsAttributeNotSet
        {
            get
            {
                FormuleBase formule = ((IFormuleOnlyBI)this).FormuleTelbeZa;
                if (formule == null)
                    return false;

                if (formule.Formule == EnumFormule.And)
                {
                    var formuleList = ((FormuleXParametre)formule).Parametres.Skip(1).Where(f => f.Formule == EnumFormule.Attribut).
                        Cast<FormuleAttribut>().ToList();

                    if (formuleList.Count > 0)
                    {
                        return formuleList.Any(
                            f => string.IsNullOrEmpty(f.Attribut));
                    }
                    return false;
                }

                if (formule.Formule == EnumFormule.Test)
                {
                    FormuleTest test = (FormuleTest)formule;
                    if (test.Operateur != EnumOperateur.EgalA)
                        return false;

                    return test.Parametre2.Formule.IsFormuleAttribut() && string.IsNullOrEmpty(((FormuleAttribut)test.Parametre2).Attribut);
                }

                return false;
            }
        }

        public virtual bool IsFiltreReport => false;

        public virtual bool IsFiltreUtilisateur => false;

        /// <summary>
        /// An override that returns true makes ChargerInterne keep the persisted group instead of
        /// resolving fields. It also skips formula generation there, so ChargerChampsDiffere must
        /// be called once the owner's fields exist.
        /// </summary>
        protected virtual bool IsChargementDiffere => false;

        /// <summary>
        /// This is the parsed form of TexteFormuleTelbeZa. This class only reads it, except in
        /// CopyInstanceSpeciale, which shares the source filter's instance.
        /// </summary>
        FormuleBase IFormuleOnlyBI.FormuleTelbeZa { get; set; }

        /// <summary>
        /// This does nothing unless a deferred group is pending. The group is nulled after use, so
        /// a second call neither resolves fields again nor recomputes the headers.
        /// </summary>
        public virtual RetourAvecListErreur ChargerChampsDiffere()
        {
            RetourAvecListErreur retour = new RetourAvecListErreur();

            if (m_groupePersChampDiffere != null)
            {
                retour.AddRange(ChargerChampsDiffere(m_groupePersChampDiffere));
                m_groupePersChampDiffere = null;

                if (IsEnteteLibelleDynamique && Champ != null)
                    EnteteLibelle = CalculerEnteteLibelle();
                if (IsEnteteValeurDynamique && Champ != null)
                    EnteteValeur = CalculeValeurAffichage();
            }

            return retour;
        }

        /// <summary>
        /// This resolves Champ, ChampDest1 and ChampDest2 from the persisted group, then rebinds
        /// every field reference inside the parsed formula. Keys are removed as they are read, so
        /// the same group cannot be resolved twice. Owner must be set, because every branch goes
        /// through it.
        /// </summary>
        private RetourAvecListErreur ChargerChampsDiffere(GroupePersistantDico groupe)
        {
            RetourAvecListErreur retour = new RetourAvecListErreur();

            // An explicit identifier wins. Only without one does the lookup fall back to the
            // source-name key.
            string idChamp = groupe.GetProprieteAndRemove(Interface.Constants.ID_DESTINATION_1, string.Empty);
            if (!string.IsNullOrEmpty(idChamp))
            {
                Champ = Owner.GetChampByIdentifiant<Champ>(idChamp);
            }
            else
            {
                idChamp = groupe.GetProprieteAndRemove(Interface.Constants.POUR_SOURCE, string.Empty);

                // For a Modele owner, a model identifier stored beside the name selects
                // UpdateChampByIdentifiant. Without one, the name is looked up among destination
                // fields. For other owners, source fields are tried first and destination fields
                // second.
                if (Owner is Modele modele)
                {
                    string idModele = groupe.GetProprieteAndRemove(Interface.Constants.ID_MODELE_CHAMP, Interface.Constants.ID_MODELE, string.Empty);
                    if (!string.IsNullOrEmpty(idModele))
                    {
                        Champ = modele.UpdateChampByIdentifiant(idModele, idChamp);
                    }
                    else
                    {
                        Champ = GestionnaireChampHelper.GetChampDestByNomSQL<Champ>(Owner, idChamp);
                    }
                }
                else
                {
                    Champ = GetChampSourceByNomSQL(idChamp) ?? GestionnaireChampHelper.GetChampDestByNomSQL<Champ>(Owner, idChamp);
                }
            }

            string idChampDest1 = groupe.GetProprieteAndRemove(Interface.Constants.ID_CHAMP1_FILTRE, string.Empty);
            if (!string.IsNullOrEmpty(idChampDest1))
            {
                ChampDest1 = Owner.GetChampByIdentifiant<Champ>(idChampDest1);
            }
            else
            {
                // An older destination entry can be a nested group, holding the name and an
                // optional model identifier, or a plain string holding only the name. Any other
                // entry type leaves ChampDest1 unset.
                DonneePersistanteBase champDest1 = groupe.GetDonneeAndRemove(Interface.Constants.POUR_DESTINATION_1);
                if (champDest1 != null)
                {
                    if (champDest1 is GroupePersistantDico groupeChampDest1)
                    {
                        string idDest1 = groupeChampDest1.GetProprieteAndRemove(Interface.Constants.POUR_DESTINATION_1);
                        string idModele = groupeChampDest1.GetProprieteAndRemove(Interface.Constants.ID_MODELE_CHAMP, Interface.Constants.ID_MODELE, string.Empty);
                        if (!string.IsNullOrEmpty(idModele))
                        {
                            // A model identifier here casts Owner straight to Modele, so this
                            // branch requires a Modele owner.
                            ChampDest1 = ((Modele)Owner).UpdateChampByIdentifiant(idModele, idDest1);
                        }
                        else
                        {
                            ChampDest1 = GestionnaireChampHelper.GetChampDestByNomSQL<Champ>(Owner, idDest1);
                        }
                    }
                    else if (champDest1 is ProprieteString proprieteChampDest1)
                    {
                        ChampDest1 = GetChampSourceByNomSQL(proprieteChampDest1.Valeur) ?? GestionnaireChampHelper.GetChampDestByNomSQL<Champ>(Owner, proprieteChampDest1.Valeur);
                    }
                }
            }

            string idChampDest2 = groupe.GetProprieteAndRemove(Interface.Constants.ID_CHAMP2_FILTRE, string.Empty);
            if (!string.IsNullOrEmpty(idChampDest2))
            {
                ChampDest2 = Owner.GetChampByIdentifiant<Champ>(idChampDest2);
            }
            else
            {
                DonneePersistanteBase champDest2 = groupe.GetDonneeAndRemove(Interface.Constants.POUR_DESTINATION_2);
                if (champDest2 != null)
                {
                    if (champDest2 is GroupePersistantDico groupeChampDest2)
                    {
                        string idDest2 = groupeChampDest2.GetProprieteAndRemove(Interface.Constants.POUR_DESTINATION_2);
                        string idModele = groupeChampDest2.GetProprieteAndRemove(Interface.Constants.ID_MODELE_CHAMP, Interface.Constants.ID_MODELE, string.Empty);
                        if (!string.IsNullOrEmpty(idModele))
                        {
                            ChampDest2 = ((Modele)Owner).UpdateChampByIdentifiant(idModele, idDest2);
                        }
                        else
                        {
                            ChampDest2 = GestionnaireChampHelper.GetChampDestByNomSQL<Champ>(Owner, idDest2);
                        }
                    }
                    else if (champDest2 is ProprieteString proprieteChampDest2)
                    {
                        ChampDest2 = GetChampSourceByNomSQL(proprieteChampDest2.Valeur) ?? GestionnaireChampHelper.GetChampDestByNomSQL<Champ>(Owner, proprieteChampDest2.Valeur);
                    }
                }
            }

            // The parsed formula holds its own field references, keyed by identifier. Each one is
            // re-pointed at the owner's current Champ, and a missing field is only reported on the
            // console and left null.
            FormuleBase formule = ((IFormuleOnlyBI)this).FormuleTelbeZa;
            if (formule != null)
            {
                IEnumerable<FormuleChamp> enumerableFormulesChamp = formule.EnumererFormulesChamp();
                foreach (FormuleChamp idDest1 in enumerableFormulesChamp)
                {
                    string idModele = idDest1.Identifiant;
                    idDest1.Champ = Owner.GetChampByIdentifiant<Champ>(idModele);

                    if (idDest1.Champ == null)
                        ConsoleHelper.WriteLine(@"Champ absent dans le filtre "!);
                }
            }

            return retour;
        }

        /// <summary>
        /// This looks the name up among all source fields of Owner, with an empty string passed as
        /// the filter argument. It returns null when nothing matches, so callers can fall back to
        /// destination fields.
        /// </summary>
        protected virtual Champ GetChampSourceByNomSQL(string identifiant)
        {
            return NomSQLHelper.GetByNomSQL<Champ>(Owner.EnumererChampSource<Champ>(string.Empty), identifiant);
        }

        /// <summary>
        /// With dynamic text, the used fields come from Champ and, for the Champ filter type, the
        /// two comparison fields. With static text, they come only from the field references in the
        /// parsed formula. The sequence is lazy and skips nulls.
        /// </summary>
        public IEnumerable<Champ> GetChampsUtilised()
        {
            if (IsTexteDynamique)
            {
                if (Champ != null)
                    yield return Champ;

                if (FiltreType == EnumFiltre.Champ)
                {
                    if (ChampDest1 != null)
                        yield return ChampDest1;

                    if (ChampDest2 != null)
                        yield return ChampDest2;
                }
            }
            else
            {
                FormuleBase formule = ((IFormuleOnlyBI)this).FormuleTelbeZa;
                if (formule != null)
                {
                    foreach (var formuleChamp in formule.EnumererFormulesChamp())
                    {
                        if (formuleChamp.Champ != null)
                            yield return formuleChamp.Champ;
                    }
                }
            }
        }

        public void ReInitialiser()
        {
            Initialiser();
        }

        public void ChangerOwner(IChampOwner owner)
        {
            Owner = owner;
        }

        /// <summary>
        /// This is true when either zone operand equals the given condition name, using ordinal
        /// string equality.
        /// </summary>
        public bool IsFiltreCondition(string condition)
        {
            return Zone1 == condition || Zone2 == condition;
        }

        #region Copie

        /// <summary>
        /// This second load step runs after the generic key reads in Charger. It handles header
        /// text, field resolution, older value and attribute keys, the excluded-guest marker and
        /// formula generation, then recomputes the dynamic headers.
        /// </summary>
        private RetourAvecListErreur ChargerInterne(GroupePersistantDico groupe)
        {
            RetourAvecListErreur retour = new RetourAvecListErreur();

            string texteEnteteLibelle = string.Empty;
            if (groupe.Contains(Interface.Constants.TEXTE_ENTETE_LIBELLE, Interface.Constants.TEXTE_ENTETE_LIBELLE_FRENCH))
                EnteteLibelle = texteEnteteLibelle = groupe.GetProprieteAndRemove(Interface.Constants.TEXTE_ENTETE_LIBELLE, Interface.Constants.TEXTE_ENTETE_LIBELLE_FRENCH, string.Empty);

            // Field resolution happens right away only when it is not deferred and an owner
            // exists. In the deferred case the whole remaining group is kept for
            // ChargerChampsDiffere.
            if (!IsChargementDiffere)
            {
                if (Owner != null)
                {
                    retour.AddRange(ChargerChampsDiffere(groupe));
                }
            }
            else
            {
                m_groupePersChampDiffere = groupe;
            }

            // A single value that parses as a double, in the current culture, is read as an OLE
            // Automation date and stored as an invariant-culture date string. For example, "12"
            // becomes a date string, while "abc" is kept as it is.
            if (groupe.Contains(Interface.Constants.VALEUR_UNIQUE))
            {
                string stringValeur2 = groupe.GetProprieteAndRemove(Interface.Constants.VALEUR_UNIQUE, string.Empty);
                if (double.TryParse(stringValeur2, out double val2))
                {
                    DateTime dateTime = DateTime.FromOADate(val2);
                    Valeur2 = dateTime.ToString(CultureInfo.InvariantCulture);
                }
                else
                {
                    Valeur2 = stringValeur2;
                }
            }

            // The list can be stored as a child group or as comma text. Valeur1 is then cleared
            // and refilled from that list alone, with each numeric entry converted to an invariant
            // date string in the same way as the single value.
            if (groupe.Contains(Interface.Constants.VALEUR_LISTE))
            {
                List<string> valeurListe;

                if (groupe[Interface.Constants.VALEUR_LISTE] is IGroupePersistance)
                {
                    valeurListe = new List<string>();
                    groupe.FillIListAndRemove(valeurListe, Interface.Constants.VALEUR_LISTE);
                }
                else
                {
                    string stringValeurCommaText = groupe.GetProprieteAndRemove(Interface.Constants.VALEUR_LISTE);
                    valeurListe = SetValeur1FromCommaText(stringValeurCommaText);
                }

                Valeur1.Clear();
                foreach (var valeur in valeurListe)
                {
                    if (double.TryParse(valeur, out var val))
                    {
                        DateTime dateTime = DateTime.FromOADate(val);
                        Valeur1.Add(dateTime.ToString(CultureInfo.InvariantCulture));
                    }
                    else
                    {
                        Valeur1.Add(valeur);
                    }
                }
            }
            else if (groupe.Contains(Interface.Constants.VALEUR_LISTE_OLD_TELBEZA))
            {
                if (groupe[Interface.Constants.VALEUR_LISTE_OLD_TELBEZA] is IGroupePersistance)
                {
                    groupe.FillIListAndRemove(Valeur1, Interface.Constants.VALEUR_LISTE_OLD_TELBEZA);
                }
                else
                {
                    string attributeListe = groupe.GetProprieteAndRemove(Interface.Constants.VALEUR_LISTE_OLD_TELBEZA);
                    Valeur1 = SetValeur1FromCommaText(attributeListe);
                }
            }
            else if (Valeur1.Count == 1 && string.IsNullOrEmpty(Valeur1[0]))
            {
                Valeur1.Clear();
            }

            if (groupe.Contains(Interface.Constants.ATTRIBUT_LISTE))
            {
                if (groupe[Interface.Constants.ATTRIBUT_LISTE] is IGroupePersistance)
                {
                    groupe.FillIListAndRemove(Attribut1, Interface.Constants.ATTRIBUT_LISTE);
                }
                else
                {
                    string attributeListe = groupe.GetProprieteAndRemove(Interface.Constants.ATTRIBUT_LISTE);
                    Attribut1 = SetAttribut1FromCommaText(attributeListe);
                }
            }
            else if (Attribut1.Count == 1 && string.IsNullOrEmpty(Attribut1[0]))
            {
                Attribut1.Clear();
            }

            // The key defaults to true. Only a stored false, together with the DifferentDe
            // operator, adds the no-value sentinel to Valeur1, and it is never added twice.
            bool isNotUserExcluredGuest = groupe.GetProprieteAndRemove(Interface.Constants.IS_USER_EXCLUDED_GUEST, true);
            if (!isNotUserExcluredGuest && Operateur == EnumOperateur.DifferentDe && !Valeur1.Contains(Interface.Constants.TEXTE_CONDITION_SANS_VALEUR))
            {
                Valeur1.Add(Interface.Constants.TEXTE_CONDITION_SANS_VALEUR);
            }

            // A formula text is built only when none was stored, resolution is not deferred, and
            // the filter type is not Zone, Invite or Liste. With dynamic text, it is generated
            // from the filter's own properties.
            if (!IsChargementDiffere &&
                !FiltreType.IsIn(EnumFiltre.Zone, EnumFiltre.Invite, EnumFiltre.Liste) &&
                string.IsNullOrEmpty(TexteFormuleTelbeZa.TexteOrigine))
            {
                if (IsTexteDynamique)
                {
                    GenerateurTexteFormuleFiltre.GenererTexteFormuleFiltre(this, false);
                }
                else
                {
                    // With a static text, the header label read at the start of this load is
                    // wrapped as a SQLBoolean call; without that key the name is empty.
                    string nomSql = texteEnteteLibelle;
                    var nomSqlBoolean = FormuleBIHelper.GetNomFormule(EnumFormule.SQLBoolean, TexteFormuleTelbeZa.Langue);
                    TexteFormuleTelbeZa.SetTexteOrigine($"{nomSqlBoolean}('{nomSql}', true)", TexteFormuleTelbeZa.Langue);
                }
            }
            // The text is always set again from TexteOrigine with the current Owner, including
            // when it was loaded rather than generated.
            TexteFormuleTelbeZa.SetTexte(TexteFormuleTelbeZa.TexteOrigine, TexteFormuleTelbeZa.Langue, Owner);

            // The headers are recomputed last so that they see the resolved Champ and the final
            // operands. They are skipped while Champ is still unresolved.
            if (IsEnteteLibelleDynamique && Champ != null)
                EnteteLibelle = CalculerEnteteLibelle();
            if (IsEnteteValeurDynamique && Champ != null)
                EnteteValeur = CalculeValeurAffichage();

            return retour;
        }

        /// <summary>
        /// This writes the three field identifiers. When a field is still unresolved, the
        /// identifier still waiting in the deferred group is written instead, so saving before
        /// deferred resolution keeps the reference.
        /// </summary>
        private void FillGroupePersistIdDestinationFiltre(GroupePersistantDico groupe)
        {
            if (ChampDest1 != null)
                groupe.AjouterValeur(ChampDest1.Identifiant, Interface.Constants.ID_CHAMP1_FILTRE);
            else
            {
                var idChamp = m_groupePersChampDiffere?.GetPropriete(Interface.Constants.ID_CHAMP1_FILTRE, string.Empty);
                if (idChamp != null)
                    groupe.AjouterValeur(idChamp, Interface.Constants.ID_CHAMP1_FILTRE);
            }

            if (ChampDest2 != null)
                groupe.AjouterValeur(ChampDest2.Identifiant, Interface.Constants.ID_CHAMP2_FILTRE);
            else
            {
                var idChamp = m_groupePersChampDiffere?.GetPropriete(Interface.Constants.ID_CHAMP2_FILTRE, string.Empty);
                if (idChamp != null)
                    groupe.AjouterValeur(idChamp, Interface.Constants.ID_CHAMP2_FILTRE);
            }

            if (Champ != null)
                groupe.AjouterValeur(Champ.Identifiant, Interface.Constants.ID_DESTINATION_1);
            else
            {
                var idChamp = m_groupePersChampDiffere?.GetPropriete(Interface.Constants.ID_DESTINATION_1, string.Empty);
                if (idChamp != null)
                    groupe.AjouterValeur(idChamp, Interface.Constants.ID_DESTINATION_1);
            }
        }

        /// <summary>
        /// The parsed formula instance is shared with the source, not rebuilt. The deferred group
        /// is cloned so that resolving it on one filter does not consume the other's keys.
        /// </summary>
        private void CopyInstanceSpeciale(Filtre filtre)
        {
            ((IFormuleOnlyBI)this).FormuleTelbeZa = ((IFormuleOnlyBI)filtre).FormuleTelbeZa;
            m_groupePersChampDiffere = filtre.m_groupePersChampDiffere?.Clone() as GroupePersistantDico;
        }

        /// <summary>
        /// This runs before the generic reads. It converts the older string forms of the zone types
        /// and removes those keys, so the later type reads in Charger do not see them again. It
        /// always reports success.
        /// </summary>
        private RetourAvecErreur PreCharger(GroupePersistantDico groupe, EnumEnregistrerArgs args, bool isChargerDepuisGray)
        {
            if (groupe.Contains(Interface.Constants.TEXTE_ZONE_TYPE_1))
            {
                string typeZone1 = groupe.GetProprieteAndRemove(Interface.Constants.TEXTE_ZONE_TYPE_1, Interface.Constants.TYPE_ZONE_PAR_DEFAUT);
                TypeZone1 = ConvertStringTypeZone(typeZone1);
            }

            if (groupe.Contains(Interface.Constants.TEXTE_ZONE_TYPE_2))
            {
                string typeZone2 = groupe.GetProprieteAndRemove(Interface.Constants.TEXTE_ZONE_TYPE_2, Interface.Constants.TYPE_ZONE_PAR_DEFAUT);
                TypeZone2 = ConvertStringTypeZone(typeZone2);
            }

            return RetourAvecErreur.OperationReussie;
        }

        /// <summary>
        /// The list and drop-down constants map to ListeDeroulante, and the free-entry constant
        /// maps to SaisieLibre. Anything else must be an integer and is cast directly, so "2" gives
        /// (EnumZone)2, and non-numeric text makes int.Parse throw FormatException.
        /// </summary>
        private static EnumZone ConvertStringTypeZone(string valeur)
        {
            if (valeur == Interface.Constants.TYPE_ZONE_LISTE || valeur == Interface.Constants.TYPE_ZONE_LISTE_DEROULANTE)
                return EnumZone.ListeDeroulante;

            if (valeur == Interface.Constants.TYPE_ZONE_SAISIE_LIBRE)
                return EnumZone.SaisieLibre;

            return (EnumZone)int.Parse(valeur);
        }
        #endregion
        #region Surcharge de DonneePersistante

        /// <summary>
        /// A failing base load returns its errors at once, with none of this class's keys read.
        /// Each key is removed from the group as it is read, and where two keys are given the
        /// second is an alternative name.
        /// </summary>
        public override RetourAvecListErreur Charger(GroupePersistantDico groupe, EnumEnregistrerArgs args, bool isChargerDepuisGray)
        {
            RetourAvecListErreur retour = new RetourAvecListErreur();

            RetourAvecListErreur retourCharger = base.Charger(groupe, args, isChargerDepuisGray);
            if (!retourCharger.IsOperationReussie)
                return retourCharger;

            RetourAvecErreur retourPreCharger = PreCharger(groupe, args, isChargerDepuisGray);
            if (!retourPreCharger.IsOperationReussie)
            {
                retour.Add(retourPreCharger);
                return retour;
            }

            IsActif = groupe.GetProprieteAndRemove(Interface.Constants.TEXTE_ISACTIVE, Interface.Constants.TEXTE_ISACTIVE_FRENCH, true);
            // These list reads append to the current lists, so they rely on Initialiser having
            // left them empty or holding only their defaults.
            groupe.FillIListAndRemove(Valeur1, Interface.Constants.TEXTE_VALUE_1);
            groupe.FillIListAndRemove(Attribut1, Interface.Constants.TEXTE_ATTRIBUTE_LISTE);
            Attribut2 = groupe.GetProprieteAndRemove(Interface.Constants.TEXTE_ATTRIBUTE_2, Interface.Constants.TEXTE_ATTRIBUTE_2_FRENCH, string.Empty);
            groupe.FillIListAndRemove(Variable1, Interface.Constants.TEXTE_VARIABLE_1);
            Variable2 = groupe.GetProprieteAndRemove(Interface.Constants.TEXTE_VARIABLE_2, string.Empty);
            Zone1 = groupe.GetProprieteAndRemove(Interface.Constants.TEXTE_ZONE_1, string.Empty);
            if (groupe.Contains(Interface.Constants.TEXTE_ZONE_TYPE_1))
                TypeZone1 = groupe.GetProprieteAndRemove<EnumZone>(Interface.Constants.TEXTE_ZONE_TYPE_1);
            Zone2 = groupe.GetProprieteAndRemove(Interface.Constants.TEXTE_ZONE_2, string.Empty);
            if (groupe.Contains(Interface.Constants.TEXTE_ZONE_TYPE_2))
                TypeZone2 = groupe.GetProprieteAndRemove<EnumZone>(Interface.Constants.TEXTE_ZONE_TYPE_2);

            // The aggregation and operator reads pass a converter for older string values.
            // FiltreType is read the same way.
            Agregation = groupe.GetProprieteAndRemove(Interface.Constants.ID_TYPE_AGREGATION, Interface.Constants.ID_TYPE_AGREGATION_OLDMR, EnumAgregation.Aucune, ConvertStringAgregationIfGray);

            IsEnteteLibelleDynamique = groupe.GetProprieteAndRemove(Interface.Constants.IS_DYNAMIC_HEADER_LABEL, true);
            // The header label is read only when the stored flag says it is static, which mirrors
            // Enregistrer.
            if (!IsEnteteLibelleDynamique)
                EnteteLibelle = groupe.GetProprieteAndRemove(Interface.Constants.HEADER_LABEL, string.Empty);

            IsEnteteValeurDynamique = groupe.GetProprieteAndRemove(Interface.Constants.IS_DYNAMIC_HEADER_VALUE, true);
            if (!IsEnteteValeurDynamique)
                EnteteValeur = groupe.GetProprieteAndRemove(Interface.Constants.HEADER_VALUE, string.Empty);

            IsAfficher = groupe.GetProprieteAndRemove(Interface.Constants.TEXTE_ISAFFICHER_CONDITION, Interface.Constants.TEXTE_ISAFFICHER_CONDITION_FRENCH, false);
            Operateur = groupe.GetProprieteAndRemove(Interface.Constants.ID_OPERATEUR, Interface.Constants.ID_OPERATEUR_OLDMR, EnumOperateur.EgalA, ConvertStringOperateurIfGray);

            FiltreType = groupe.GetProprieteAndRemove(Interface.Constants.ID_CHOIX_TYPE, Interface.Constants.ID_CHOIX_TYPE_OLDMR, EnumFiltre.Valeur, ConvertStringFiltreTypeIfGray);
            Valeur2 = groupe.GetProprieteAndRemove(Interface.Constants.TEXTE_VALUE_2, Interface.Constants.TEXTE_VALUE_2_FRENCH, string.Empty);

            IsTexteDynamique = groupe.GetProprieteAndRemove(Interface.Constants.TEXTE_ISTEXTEAUTOMATIQUE, Interface.Constants.TEXTE_ISTEXTEAUTOMATIQUE_FRENCH, true);

            IsToujoursAppliqued = groupe.GetProprieteAndRemove(Interface.Constants.TEXTE_ISTOUJOURSAPPLIQUED, Interface.Constants.TEXTE_ISTOUJOURSAPPLIQUED_FRENCH, true);

            Calcul = groupe.GetProprieteAndRemove<EnumCalcul>(Interface.Constants.CALCUL, EnumCalcul.Aucun);

            //Formule Enregistrable
            groupe.ChargerIEnregistrable(isChargerDepuisGray, args, TexteFormuleTelbeZa);

            // Must run after every scalar and the formula text are loaded, because it picks the
            // formula generation path from FiltreType, IsTexteDynamique and TexteFormuleTelbeZa.
            RetourAvecListErreur retourChargerInterne = ChargerInterne(groupe);
            if (!retourChargerInterne.IsOperationReussie)
                retour.AddRange(retourChargerInterne);

            return retour;
        }

        /// <summary>
        /// The keys and defaults written here mirror the ones Charger reads, so a value saved here
        /// loads back to the same property.
        /// </summary>
        public override void Enregistrer(GroupePersistantDico groupe, EnumEnregistrerArgs args)
        {
            base.Enregistrer(groupe, args);

            groupe.AjouterValeur(IsActif, Interface.Constants.TEXTE_ISACTIVE, true);
            groupe.AjouterFromIList(Valeur1, Interface.Constants.TEXTE_VALUE_1);
            groupe.AjouterFromIList(Attribut1, Interface.Constants.TEXTE_ATTRIBUTE_LISTE);
            groupe.AjouterValeur(Attribut2, Interface.Constants.TEXTE_ATTRIBUTE_2, string.Empty);
            groupe.AjouterFromIList(Variable1, Interface.Constants.TEXTE_VARIABLE_1);
            groupe.AjouterValeur(Variable2, Interface.Constants.TEXTE_VARIABLE_2, string.Empty);
            groupe.AjouterValeur(Zone1, Interface.Constants.TEXTE_ZONE_1, string.Empty);
            groupe.AjouterValeur(TypeZone1, Interface.Constants.TEXTE_ZONE_TYPE_1, EnumZone.Zone);
            groupe.AjouterValeur(Zone2, Interface.Constants.TEXTE_ZONE_2, string.Empty);
            groupe.AjouterValeur(TypeZone2, Interface.Constants.TEXTE_ZONE_TYPE_2, EnumZone.Zone);

            groupe.AjouterValeur(Agregation, Interface.Constants.ID_TYPE_AGREGATION, EnumAgregation.Aucune);

            groupe.AjouterValeur(IsEnteteLibelleDynamique, Interface.Constants.IS_DYNAMIC_HEADER_LABEL, true);
            if (!IsEnteteLibelleDynamique)
                groupe.AjouterValeur(EnteteLibelle, Interface.Constants.HEADER_LABEL, string.Empty);

            groupe.AjouterValeur(IsEnteteValeurDynamique, Interface.Constants.IS_DYNAMIC_HEADER_VALUE, true);
            if (!IsEnteteValeurDynamique)
                groupe.AjouterValeur(EnteteValeur, Interface.Constants.HEADER_VALUE, string.Empty);

            groupe.AjouterValeur(IsAfficher, Interface.Constants.TEXTE_ISAFFICHER_CONDITION, false);
            groupe.AjouterValeur(Operateur, Interface.Constants.ID_OPERATEUR, EnumOperateur.EgalA);

            groupe.AjouterValeur(FiltreType, Interface.Constants.ID_CHOIX_TYPE, EnumFiltre.Valeur);
            groupe.AjouterValeur(Valeur2, Interface.Constants.TEXTE_VALUE_2, string.Empty);

            groupe.AjouterValeur(IsTexteDynamique, Interface.Constants.TEXTE_ISTEXTEAUTOMATIQUE, true);

            groupe.AjouterValeur(IsToujoursAppliqued, Interface.Constants.TEXTE_ISTOUJOURSAPPLIQUED, true);

            // Calcul is written only for TCP/IP execution saves, matching the ConditionEnregistrer
            // rule on its attribute.
            if (args.IsIn(EnumEnregistrerArgs.ExecutionTCPIP))
                groupe.AjouterValeur(Calcul, Interface.Constants.CALCUL, EnumCalcul.Aucun);

            // Formule Enregistrable
            groupe.AjouterIEnregistrable(args, TexteFormuleTelbeZa);

            // The field identifiers go last, taken from the resolved fields or, when those are
            // missing, from the deferred group.
            FillGroupePersistIdDestinationFiltre(groupe);
        }

        #endregion
        #region Surcharge de TelbeZaBase

        public override ICopyable CreerInstance()
        {
            return new Filtre();
        }

        /// <summary>
        /// The source must be a Filtre, otherwise an InterneException is thrown after the base copy
        /// has already run. The lists are copied into new instances, while the Champ objects and
        /// the Owner stay shared references.
        /// </summary>
        public override void Copy(ICopyable elementACopier, CopyArgs copyArgs)
        {
            base.Copy(elementACopier, copyArgs);

            Filtre copieFiltre = elementACopier as Filtre;
            if (copieFiltre == null)
                throw new InterneException($"Passage d'un “{elementACopier.GetType()}” au lieu d'un “{GetType()}” dans Copy");

            Owner = copieFiltre.Owner;
            IsActif = copieFiltre.IsActif;
            Valeur1 = new List<string>(copieFiltre.Valeur1);
            Attribut1 = new List<string>(copieFiltre.Attribut1);
            Attribut2 = copieFiltre.Attribut2;
            Variable1 = new List<string>(copieFiltre.Variable1);
            Variable2 = copieFiltre.Variable2;
            Zone1 = copieFiltre.Zone1;
            TypeZone1 = copieFiltre.TypeZone1;
            Zone2 = copieFiltre.Zone2;
            TypeZone2 = copieFiltre.TypeZone2;
            Agregation = copieFiltre.Agregation;
            IsEnteteLibelleDynamique = copieFiltre.IsEnteteLibelleDynamique;
            EnteteLibelle = copieFiltre.EnteteLibelle;
            IsEnteteValeurDynamique = copieFiltre.IsEnteteValeurDynamique;
            EnteteValeur = copieFiltre.EnteteValeur;
            IsAfficher = copieFiltre.IsAfficher;
            Champ = copieFiltre.Champ;
            ChampDest1 = copieFiltre.ChampDest1;
            ChampDest2 = copieFiltre.ChampDest2;
            Operateur = copieFiltre.Operateur;
            FiltreType = copieFiltre.FiltreType;
            Valeur2 = copieFiltre.Valeur2;
            IsTexteDynamique = copieFiltre.IsTexteDynamique;
            IsToujoursAppliqued = copieFiltre.IsToujoursAppliqued;
            Calcul = copieFiltre.Calcul;
            // The formula text is copied into this filter's existing TexteFormule rather than
            // having the reference replaced.
            TexteFormuleTelbeZa.Copy(copieFiltre.TexteFormuleTelbeZa, copyArgs);

            // This runs last, after the formula text has been copied. It brings over the parsed
            // formula and a clone of any pending deferred group.
            CopyInstanceSpeciale(copieFiltre);
        }

        #endregion
        #region Initialiser

        /// <summary>
        /// These values match the ValeurParDefaut of each automated property. TexteFormuleTelbeZa
        /// gets a new empty instance. Calcul and the runtime always-applied flag are not reset
        /// here.
        /// </summary>
        protected override void Initialiser()
        {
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
            EnteteValeur = string.Empty;
            IsAfficher = false;
            Champ = null;
            ChampDest1 = null;
            ChampDest2 = null;
            Operateur = EnumOperateur.EgalA;
            FiltreType = EnumFiltre.Valeur;
            Valeur2 = string.Empty;
            IsTexteDynamique = true;
            IsToujoursAppliqued = true;
            TexteFormuleTelbeZa = new TexteFormule();
        }

        #endregion
        /// <summary>
        /// This key identifies filters under "CONDITION", while the class attribute uses "Filter".
        /// </summary>
        public override string Cle => "CONDITION";
        #endregion
    }
}
