/*
 * Represents a data model made of source tables, joins, virtual links, queries, a tree of
 * destination fields and two filter groups (where and having), together with its ETL configuration
 * and the record of its last ETL run. Charger reads a GroupePersistantDico in stages: the base
 * item, then ChargerTablesGenerique for legacy keys and inheritance levels, then ETL details and
 * scalar properties, and finally ChargerParties for tables, links, queries, fields and filters.
 * Enregistrer writes the mirror image, filtered by NiveauHeritageAEnregistrer. Copy clones each
 * part from another model, then Copier re-points owners and field references at this instance's
 * own clones.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using MyCore.FW.Classe;
using MyCore.FW.Helper;
using MyException.FW.Classe;
using GalroVik.FW.Cryptage;
using MyKernel.BI.Attribut;
using MyKernel.BI.BI.Helper;
using MyKernel.BI.BI.Interface;
using MyKernel.BI.BI.MyEnum;
using MyKernel.BI.Execution.Formule.Helper;
using MyKernel.BI.Execution.Helper;
using MyKernel.BI.Moteur.MyEnum;
using MyKernel.BI.Securite.Classe;
using MyPersistance.FW.Persistance.Classe;
using MyPersistance.FW.Persistance.Interface;
using MyKernel.BI.Persistance;
using EnumEnregistrerArgs = MyPersistance.FW.Persistance.Interface.EnumEnregistrerArgs;

namespace MyKernel.BI.BI.Classe
{
    /// <summary>
    /// Modèle soit de type MySystem ou TelbeZa, , ou un ensemble du consolidation de ces modèles
    /// </summary>
    [ClasseAutomatized(Cle = "Model", HasPreEnregistrer = true, HasPostCharger = true, HasPreCharger = true, HasPostCopy = true, InitialiserAuCharger = false, HasPostEnregistrer = true)]
    [DebuggerDisplay("Nom = {Nom} - {IdInstance}")]
    public partial class Modele : ItemProjetBase, INomTraduisible, INomModifiable, INom, IDescriptionTraduisible, ITableOwner, IModeleEtTableDW, IChampOwner, GalroVik.FW.Interface.IIdentifiable, IModeleETL, IIdentifiableModifiable, ICollaboratif, IModeleRang, IModeleSource, IGestionnaireChamp, IGenerateurIdentifiant<IChampBase>, ICopyable, IElementObsolete, IEnregistrerHeritage, IFiltreOwner, IEnregistrable
    {
        #region Constructeur
        /// <summary>
        /// Set by the public constructor, or read back by Charger when an ExecutionTCPIP save wrote
        /// it. When true and ChargementETL is neither SansETL nor Automatique (for example
        /// AvecETL), IsWritableEnregistrer returns false. Tables, joins, virtual links, queries and
        /// consolidated-field sources are then neither saved, loaded nor copied, filters are not
        /// loaded, and loaded destination fields get an empty formula with no calculation.
        /// </summary>
        protected bool _IsBuilderAndCo;

        /// <summary>
        /// Shared by both public constructors and sets the state that must exist before Initialiser
        /// or Charger runs. The save level starts at -1, which EstASauverTable treats like 0, so
        /// every table is kept. The ETL is flagged for recomputation, the index list starts empty,
        /// and the collaborative container is created here because Collaboratif has no setter.
        /// </summary>
        private Modele(Dossier parent) : base(parent)
        {
            _NiveauHeritageAEnregistrer = -1;
            _IsReinitialiserETL = true;
            _ModelesDifferentsPourUnIdentifiantSQLFusion = new List<string>();
            Collaboratif = new ConteneurCollaboratif();
        }
        /// <summary>
        /// s'occuper d'affecter las ource en dehors pour éviter un double ajout des champs car affectater source ajoute automatiquement des champs feuilles
        /// </summary>
        /// <param name="nom"></param>
        /// <param name="parent"></param>
        /// <param name="isBuilderAndCo"></param>
        public Modele(string nom, Dossier parent, bool isBuilderAndCo) : this(parent)
        {
            Nom = nom;
            _IsBuilderAndCo = isBuilderAndCo;
        }


        /// <summary>
        /// The base constructor receives a null parent; CreerInstance uses this form to build the
        /// empty target of a copy before Copy fills it.
        /// </summary>
        public Modele() : this(null)
        {
        }
        #endregion Constructeur





        #region methodes
        /// <summary>
        /// Looks first for a table whose Alias equals the argument and only then for one whose
        /// Identifiant equals it, so an alias wins when it collides with another table's
        /// identifier; null when neither matches. Example: table A has Alias 'T1' and Identifiant
        /// 'X', table B has Alias 'X': GetTable('X') returns B, GetTable('T1') returns A.
        /// </summary>
        public Table GetTable(string alias)
        {
            return Tables.FirstOrDefault(e => e.Alias == alias) ?? Tables.FirstOrDefault(e => e.Identifiant == alias);
        }
        #region NiveauHeiriage AEcrire
        /// <summary>
        /// Inheritance level that the next save writes. The EstASauver predicates, the Obsolescence
        /// condition and the SQL table name check compare each part's Heritage against it; -1 and 0
        /// make EstASauverTable keep every table and 0 makes EstASauverRequete keep every query.
        /// </summary>
        private int _NiveauHeritageAEnregistrer;
        public int NiveauHeritageAEnregistrer { get { return _NiveauHeritageAEnregistrer; } set { _NiveauHeritageAEnregistrer = value; } }
        /// <summary>
        /// Pushes the same level to the ETL configuration and to Droit so that they filter their
        /// own saved parts consistently with the model; tables receive it separately through
        /// ajouterHeritage at the start of EnregistrerGroupeDonnee.
        /// </summary>
        public void SetNiveauAEnregistrer(int niveau)
        {
            NiveauHeritageAEnregistrer = niveau;
            ConfigurationETL.SetNiveauAEnregistrer(niveau);
            Droit.SetNiveauAEnregistrer(niveau);
        }
        #endregion NiveauHeiriage AEcrire

        #region Charger ETL
        /// <summary>
        /// Converts the legacy text value: only the exact string of
        /// EnumTexteInversionVentilation.Oui maps to AvecETL, and any other text, including an
        /// empty one, maps to SansETL, so a legacy load never yields Automatique.
        /// </summary>
        static MyEnum.EnumChargementETL ConvertChargementGrey(string grayChargerModele)
        {
            return grayChargerModele == EnumTexteInversionVentilation.Oui.GetString() ? MyEnum.EnumChargementETL.AvecETL : MyEnum.EnumChargementETL.SansETL;
        }

        private MyEnum.EnumChargementETL _ChargementETL;
        /// <summary>
        /// IsPersistant is false because ChargerTablesGenerique reads this value from the
        /// ChargerLeModeleParmi key through ConvertChargementGrey and EnregistrerGroupeProprietes
        /// writes it back under that key. It drives IsWritableEnregistrer, IsModeleCharged and
        /// IsSourceMultiRequete.
        /// </summary>
        [ProprieteAutomatized(IsPersistant = false, Cle = "IsLoading", CleGray = "IsChargement", NomFonctionConvertionGrayPink = nameof(ConvertChargementGrey), ValeurParDefaut = MyEnum.EnumChargementETL.Automatique)]
        public MyEnum.EnumChargementETL ChargementETL { get => _ChargementETL; set => _ChargementETL = value; }

        /// <summary>
        /// Le détail du dernier  ETL effectué sur ce modèle avec ses modèles utilisés
        /// </summary>
        private DetailsDernierETL _DetailsDernierETL;
        /// <summary>
        /// Initialiser creates one instance, and ValiderETL, ChangerDernierETL,
        /// ChargerDernierETLFromDico, CreerGroupePourETL and Copy change its members in place. The
        /// private setter stops callers from swapping the object, so anything holding it sees the
        /// updates.
        /// </summary>
        [ProprieteAutomatized(Cle = "DetailsDernierETL", IsPersistant = true, TypeDeCopie = EnumCasDeCopie.TypeDObjet, IsInitialiser = true, ValeurParDefaut = "$new DetailsDernierETL()$")]
        public DetailsDernierETL DetailsDernierETL
        {
            get { return _DetailsDernierETL; }
            private set { _DetailsDernierETL = value; }
        }

        /// <summary>
        /// Starts true in the constructor, so a new model asks for a full ETL. ValiderETL clears
        /// it, ChangerDernierETL and the ETL group loaders set it, and CanHasToReset can only
        /// return true once it is false.
        /// </summary>
        private bool _IsReinitialiserETL;

        /// <summary>
        /// S'il faut recalculer l'etl au prochain execution
        /// </summary>
        [ProprieteAutomatized(IsPersistant = false, IsInitialiser = false)]
        public bool IsReinitialiserETL
        {
            get
            {
                return _IsReinitialiserETL;
            }
            set { _IsReinitialiserETL = value; }
        }
        /// <summary>
        /// Not persisted by its attribute; ChargerTablesGenerique reads it from the
        /// ModeleSourcePourETL legacy key with false as default and EnregistrerGroupeProprietes
        /// writes it back under the same key.
        /// </summary>
        bool _IsInclureSourceETL;
        /// <summary>
        /// Si les modèles liés apparaisse dans les résultats de l'ETL
        /// </summary>
        [ProprieteAutomatized(IsPersistant = false, Cle = "IsIncludeETLSource", CleGray = "IsInclureSourceETL", ValeurParDefaut = false)]
        public bool IsInclureSourceETL
        {
            get
            {
                return _IsInclureSourceETL;
            }
            set { _IsInclureSourceETL = value; }
        }
        #endregion Charger ETL
        #region IsVerrouilled

        /// <summary>
        /// Not persisted by its attribute; ChargerTablesGenerique reads it from the
        /// VerrouillerTableTelbeZa legacy key with false as default, and
        /// EnregistrerGroupeProprietes writes it back there, so both methods must keep the same
        /// key.
        /// </summary>
        bool _IsVerrouilled;
        /// <summary>
        /// Vérouiller le modèle, c'est à dire faire en sorte que les tables filles ne reprennent pas tel quel les champs du modèle père comme étant leur champ source mais recréer un champ avec les mêmes infos
        /// Cela permet ainsi de le vérouiller de sorte que les modifications du modèle ne se répercute pas aux tables filles, ce qui est proche des modèles DataSet
        /// </summary>
        [ProprieteAutomatized(IsPersistant = false, Cle = "IsVerrouilled", ValeurParDefaut = false)]
        public override bool IsVerrouilled
        {
            get
            {
                return _IsVerrouilled;
            }
            set { _IsVerrouilled = value; }
        }
        #endregion
        #region ConfigurationETL
        /// <summary>
        /// La configuation de l'ETL, comme la connexion et la table de destination
        /// </summary>
        ConfigurationETL _ConfigurationETL;
        /// <summary>
        /// Constructed with this model as owner by Initialiser. Charger and ChargerParties load it
        /// only when IsCharged is true, and Copy copies into the existing instance instead of
        /// replacing it.
        /// </summary>
        [ProprieteAutomatized(Cle = "", ValeurParDefaut = "$new ConfigurationETL(this)$", ConditionCharger = "IsCharged", TypeDeCopie = EnumCasDeCopie.TypeDObjet)]
        public ConfigurationETL ConfigurationETL { get { return _ConfigurationETL; } private set { _ConfigurationETL = value; } }

        #endregion ConfigurationETL


        #region Description
        /// <summary>
        /// Holds the displayed, possibly translated text. Enregistrer writes it under the
        /// Description key only for ExecutionTCPIP or when DescriptionAvantTraduction is empty; for
        /// Persistance and Export with a non-empty original, that original is written under
        /// Description instead.
        /// </summary>
        string _Description;
        /// <summary>
        /// Description de l'élément
        /// </summary>
        [ProprieteAutomatized(Cle = "Description", ValeurParDefaut = "", IsAvecRetourChariot = true,
            IsChargerSiPropExiste = true, ConditionEnregistrer = "args == EnumEnregistrerArgs.ExecutionTCPIP || String.IsNullOrEmpty(DescriptionAvantTraduction)")]
        public string Description
        {
            get
            {
                return _Description;
            }
            set { _Description = value; }
        }

        /// <summary>
        /// Loaded only for ExecutionTCPIP. Example: Description 'Ventes',
        /// DescriptionAvantTraduction 'Sales', args Persistance: the Description key receives
        /// 'Sales' and 'Ventes' is not written; with ExecutionTCPIP both keys are written, each
        /// with its own value.
        /// </summary>
        string _DescriptionAvantTraduction;
        [ProprieteAutomatized(Cle = "DescriptionOrigin", ValeurParDefaut = "", IsChargerSiPropExiste = true, IsAvecRetourChariot = true,
            ConditionCharger = "args == EnumEnregistrerArgs.ExecutionTCPIP", ConditionEnregistrer = "args == EnumEnregistrerArgs.ExecutionTCPIP")]
        [ProprieteAutomatized(Cle = "Description", ValeurParDefaut = "", IsAvecRetourChariot = true,
            ConditionCharger = "false", ConditionEnregistrer = "args.IsIn(EnumEnregistrerArgs.Persistance, EnumEnregistrerArgs.Export) && !String.IsNullOrEmpty(DescriptionAvantTraduction)")]
        public string DescriptionAvantTraduction
        {
            get
            {
                return _DescriptionAvantTraduction;
            }
            set { _DescriptionAvantTraduction = value; }
        }
        #endregion Description
        #region TexteSQL
        /// <summary>
        /// Written through AjouterDiese and read back through OterDiese, like Description and
        /// Documentation, so both sides must keep using the same pair of transforms or stored text
        /// will not round-trip.
        /// </summary>
        string _TexteSQL;
        /// <summary>
        /// Texte SQl qui remplacera le texte SQL dynamique si IsTexteSQLDynamique est a false
        /// </summary>
        [ProprieteAutomatized(Cle = "SQLText", CleGray = "TexteSQL", ValeurParDefaut = "", IsAvecRetourChariot = true)]
        public string TexteSQL
        {
            get
            { return _TexteSQL; }
            set { _TexteSQL = value; }
        }

        /// <summary>
        /// Defaults to true both in Initialiser and when Charger finds no stored value, and
        /// Enregistrer passes true as the default to AjouterValeur.
        /// </summary>
        bool _IsTexteSQLDynamique;
        /// <summary>
        /// Si le texte SQL sera dynamique ou non
        /// </summary>
        [ProprieteAutomatized(Cle = "IsAutomaticSQLText", CleGray = "IsTexteSQLAutomatique", ValeurParDefaut = true)]
        public bool IsTexteSQLDynamique
        {
            get { return _IsTexteSQLDynamique; }
            set { _IsTexteSQLDynamique = value; }
        }
        #endregion TexteSQL
        #region IsDistinct
        bool _IsDistinct = false;
        /// <summary>
        /// Distinct à true signifie qu'on rajoute le distinct sur toutes les requêtes
        /// </summary>
        [ProprieteAutomatized(Cle = "IsDistinct", ValeurParDefaut = false)]
        public bool IsDistinct
        {
            get
            {
                return _IsDistinct;
            }
            set
            {
                _IsDistinct = value;
            }
        }
        #endregion IsDistinct
        #region Zoom
        /// <summary>
        /// Zoom dans la fenétre MySystem
        /// </summary>
        double _Zoom;
        /// <summary>
        /// Not persisted; Initialiser resets it to 1 and Copy carries it over from the source
        /// model.
        /// </summary>
        [ProprieteAutomatized(Cle = "Zoom", ValeurParDefaut = 1.0, IsPersistant = false)]
        public double Zoom
        {
            get
            {
                return _Zoom;
            }
            set { _Zoom = value; }
        }
        #endregion Zoom
        #region Nom
        /// <summary>
        /// Same save rule as Description but without the diese transforms. Charger assigns it only
        /// when the key is present, so a group without a name leaves the current one in place.
        /// </summary>
        string _Nom;
        /// <summary>
        /// Nom de l'élément
        /// </summary>
        [ProprieteAutomatized(Cle = "Name", CleGray = nameof(Nom), ValeurParDefaut = "", IsChargerSiPropExiste = true,
            ConditionEnregistrer = "args == EnumEnregistrerArgs.ExecutionTCPIP || String.IsNullOrEmpty(NomAvantTraduction)")]
        public override string Nom
        {
            get
            {
                return _Nom;
            }
            set { _Nom = value; }
        }

        /// <summary>
        /// Read only for ExecutionTCPIP. For Persistance and Export with a non-empty value,
        /// Enregistrer writes it under the Name key in place of Nom, so a reloaded model shows the
        /// untranslated name.
        /// </summary>
        string _NomAvantTraduction;
        /// <summary>
        /// Le nom avant la traduction
        /// </summary>
        [ProprieteAutomatized(Cle = "NameOrigin", ValeurParDefaut = "", IsChargerSiPropExiste = true,
            ConditionCharger = "args == EnumEnregistrerArgs.ExecutionTCPIP", ConditionEnregistrer = "args == EnumEnregistrerArgs.ExecutionTCPIP")]
        [ProprieteAutomatized(Cle = "Name", ValeurParDefaut = "", ConditionCharger = "false", ConditionEnregistrer = "args.IsIn(EnumEnregistrerArgs.Persistance, EnumEnregistrerArgs.Export) && !String.IsNullOrEmpty(NomAvantTraduction)")]
        public string NomAvantTraduction
        {
            get
            {
                return _NomAvantTraduction;
            }
            set { _NomAvantTraduction = value; }
        }
        #endregion Nom

        #region IModelePlus implementation
        string _Documentation;
        [ProprieteAutomatized(Cle = "Documentation", ValeurParDefaut = "", IsAvecRetourChariot = true)]
        public string Documentation { get { return _Documentation; } set { _Documentation = value; } }

        #endregion IModelePlus implementation

        #region modelenew
        /// <summary>
        /// Reads ConfigurationETL.DestinationETL without a null check, so the configuration and its
        /// destination must exist; EnregistrerGroupeProprietes casts the destination to
        /// DestinationETLDW only when this is true.
        /// </summary>
        public bool IsDestinationDW { get { return ConfigurationETL.DestinationETL.DestinationType == MyEnum.EnumDestinationType.DW; } }
        /// <summary>
        /// False when the model has no parent connection. ChargerParties uses it to decide whether
        /// per-table ETL dates are read back and whether legacy loads regenerate source field
        /// identifiers.
        /// </summary>
        public bool IsModeleDW { get { return GetConnexionBaseDeDonneeParent()?.IsDatawarehouse ?? false; } }

        public bool IsVisible { get { return true; } }
        /// <summary>
        /// S'il est possible que la formule de fonction soit calculé par le moteur SQL (si pas moteur SQL il ne le sera jamais)
        /// </summary>
        /// <returns></returns>
        public bool IsTraductionSQLPossible(EnumTypeExecution execution)
        {
            var bde = GetConnexionBaseDeDonneeModele(execution);
            return bde?.IsTraductionFonctionSQL ?? false;
        }
        #endregion modelenew
        #endregion methodes

        #region Tables



        /// <summary>
        /// les tables du modèle
        /// </summary>
        List<Table> _Tables;
        /// <summary>
        /// ConditionCharger and ConditionEnregistrer are 'false' because ChargerParties and
        /// EnregistrerGroupeDonnee handle this list by hand. The factory passes true to
        /// FabriqueTable.CreateTable when the group key is one of the two DW table keys.
        /// </summary>
        [ProprieteAutomatized(Cle = "Tables", CleGray = "GardaniaTableList",
           ValeurParDefaut = "$d => FabriqueTable.CreateTable(d.Cle == \"GardaniaTableDW\" || d.Cle == \"TableDW\")$",
           TypeDeCopie = EnumCasDeCopie.ListeDObjet, ConditionCharger = "false", ConditionEnregistrer = "false", ConditionCopy = "IsModeleChargedCompletement() && !copyArgs.IsVide")]
        public List<Table> Tables { get { return _Tables; } private set { _Tables = value; } }

        /// <summary>
        /// Lazy: each enumeration walks every table's field tree again, in table order, and yields
        /// nested fields too.
        /// </summary>
        public IEnumerable<ChampBase> ChampsSource => EnumererChampsSource();

        private IEnumerable<ChampBase> EnumererChampsSource()
        {
            if (Tables.Count == 0) yield break;
            foreach (Table table in Tables)
            {
                foreach (ChampBase champBase in table.Champs.EnumererArbreChamp())
                {
                    yield return champBase;
                }
            }
        }

        /// <summary>
        /// Créer un table
        /// </summary>
        /// <param name="isTableDW"></param>
        /// <param name="nom"></param>
        /// <param name="idModele"></param>
        /// <param name="ajouterTable"></param>
        /// <param name="nomSQL"></param>
        /// <returns></returns>
        public Table CreerTable(bool isTableDW, string nom, string idModele, bool ajouterTable, string nomSQL)
        {
            // The table is added before its Alias is set, so while AjouterTable runs it has no
            // alias; GetTable by alias finds it only after this method returns.
            var table = FabriqueTable.CreateTable(isTableDW, nom, idModele, nomSQL);
            if (ajouterTable)
                AjouterTable(table);
            table.Alias = nom;
            return table;
        }

        /// <summary>
        /// Ajoute une table
        /// </summary>
        /// <param name="table"></param>
        public void AjouterTable(Table table)
        {
            // Adds without a duplicate check, then passes every field of the table's tree to
            // ajouterHeritage, which only registers it in _ChampCaches when load optimisation is
            // active; otherwise the second step has no effect.
            Tables.Add(table);
            table.Champs.EnumererArbreChamp().ForEach(ajouterHeritage);
        }

        /// <summary>
        /// Retirer une table
        /// </summary>
        /// <param name="table"></param>
        public void RetirerTable(Table table)
        {
            // Removes only the table itself; its fields stay in the caches, and joins, filters,
            // destination field sources and query table lists that point to it are left as they
            // are.
            if (Tables.Contains(table))
                Tables.Remove(table);
        }
        #endregion Tables

        #region Optimisation chargement champ
        /// <summary>
        /// Identifier-to-field map covering both source table fields and destination fields, filled
        /// only while optimisation is active; its non-null state is what
        /// IsOptimisationChargementActived reports. A later field with the same identifier
        /// overwrites an earlier one.
        /// </summary>
        private Dictionary<string, IChampBase> _ChampCaches;
        /// <summary>
        /// Destination fields only, filled through AjouterChampChampsDest, so
        /// GetChampDestByIdentifiant can answer without walking the field tree.
        /// </summary>
        private Dictionary<string, IChampBase> _ChampDestCaches;

        /// <summary>
        /// Destination fields go into both caches, so GetChampByIdentifiant also finds them there;
        /// the second map is written only when it exists.
        /// </summary>
        private void AjouterChampChampsDest(ChampBase champ)
        {
            AjouterChampDico(champ);

            //les ajouter aux champs mis à jour
            if (_ChampDestCaches == null) return;
            _ChampDestCaches[champ.Identifiant] = champ;
        }

        public bool IsOptimisationChargementActived => _ChampCaches != null;

        /// <summary>
        /// Starts from two new, empty dictionaries and discards any previous content. Fields
        /// already in the model are not added; only tables and fields added afterwards, by
        /// AjouterTable, AjouterChampBase or loading, become cached.
        /// </summary>
        public void ActiverOptimisationChargement()
        {
            _ChampCaches = new Dictionary<string, IChampBase>();
            _ChampDestCaches = new Dictionary<string, IChampBase>();
        }

        /// <summary>
        /// Drops both caches; GetChampByIdentifiant and GetChampDestByIdentifiant go back to
        /// walking the field trees.
        /// </summary>
        public void DesactiverOptimisationChargement()
        {
            _ChampCaches = null;
            _ChampDestCaches = null;
        }

        /// <summary>
        /// Fields without an identifier are not cached, since a null key cannot be stored in a
        /// Dictionary.
        /// </summary>
        private void AjouterChampDico(ChampBase champ)
        {
            //les ajouter aux champs mis à jour
            if (_ChampCaches == null) return;
            if (champ.Identifiant != null)
                _ChampCaches[champ.Identifiant] = champ;
        }
        #endregion

        #region Modele et source utilisé
        /// <summary>
        /// Both explicit interface members expose the same distinct, non-null models referenced by
        /// the DW tables, typed for each interface.
        /// </summary>
        IEnumerable<IModeleETL> IModeleETL.ModelesUtilised => ModelesUtilised;
        IEnumerable<IModeleRang> IModeleRang.ModelesUtilised => ModelesUtilised;


        /// <summary>
        /// Modèle utilisé par les tables TelbeZa
        /// </summary>
        public IEnumerable<Modele> ModelesUtilised => Tables.OfType<TableDW>().Select(gardania => gardania.Modele).Where(e => e != null).Distinct();

        /// <summary>
        /// Filled by ChargerTablesGenerique from the 'IndexFields' key; NomsIndex returns this list
        /// while IsCharged is false, so a model not fully loaded writes back the index names it was
        /// loaded with.
        /// </summary>
        private List<string> _ModelesDifferentsPourUnIdentifiantSQLFusion;

        /// <summary>
        /// Le nom des index qui doivent être créés dans la table de destination
        /// </summary>
        public List<string> NomsIndex { get { return (!IsCharged ? _ModelesDifferentsPourUnIdentifiantSQLFusion : ChampDestinations.EnumererArbreChamp().OfType<Champ>().Where(champ => champ.IsIndex).Select(e => e.NomSQL).ToList()) ?? new List<string>(); } }

        #endregion


        #region jointures et liens virtuels

        List<Jointure> _Jointures;

        /// <summary>
        /// Loading and saving go through ChargerParties and EnregistrerGroupeDonnee; copying
        /// happens only for a fully loaded model and a non-empty copy request.
        /// </summary>
        [ProprieteAutomatized(Cle = "Joins", CleGray = "GardaniaJointureList",
            ValeurParDefaut = "$d => new Jointure(this, false)$",
            TypeDeCopie = EnumCasDeCopie.ListeDObjet, ConditionCharger = "false", ConditionEnregistrer = "false", ConditionCopy = "IsModeleChargedCompletement() && !copyArgs.IsVide")]
        public List<Jointure> Jointures { get { return _Jointures; } private set { _Jointures = value; } }


        /// <summary>
        /// Appends without checking for duplicates or changing the join's owner.
        /// </summary>
        public void AjouterJointure(Jointure jointure)
        {
            Jointures.Add(jointure);
        }
        /// <summary>
        /// Removing a join that is not in the list does nothing.
        /// </summary>
        public void RetirerJointure(Jointure jointure)
        {
            if (Jointures.Contains(jointure))
                Jointures.Remove(jointure);
        }

        List<Jointure> _LiensVirtuels;
        /// <summary>
        /// Virtual links are Jointure objects like joins but kept in their own list, so saving,
        /// loading, copying and ReAffecterIdChampLien handle them separately; the attribute factory
        /// passes true to the Jointure constructor.
        /// </summary>
        [ProprieteAutomatized(Cle = "VirtualLinks", CleGray = "GardaniaLienVirtuelList",
            ValeurParDefaut = "$d => new Jointure(this, true)$",
            TypeDeCopie = EnumCasDeCopie.ListeDObjet, ConditionCharger = "false", ConditionEnregistrer = "false", ConditionCopy = "IsModeleChargedCompletement() && !copyArgs.IsVide")]
        public List<Jointure> LiensVirtuels { get { return _LiensVirtuels; } private set { _LiensVirtuels = value; } }

        /// <summary>
        /// Appends without checking for duplicates.
        /// </summary>
        public void AjouterLienVirtuel(Jointure lien)
        {
            LiensVirtuels.Add(lien);
        }
        /// <summary>
        /// Removing a link that is not in the list does nothing.
        /// </summary>
        public void RetirerLienVirtuel(Jointure lien)
        {
            if (LiensVirtuels.Contains(lien))
                LiensVirtuels.Remove(lien);
        }
        #endregion

        #region FiltreWhere
        /// <summary>
        /// Le filtre global appliqué après la jointure
        /// </summary>
        private FiltreGroupe _FiltreWhere;
        /// <summary>
        /// Not persisted by its attribute; ChargerParties loads it through Filtre.ChargerFiltreBase
        /// and EnregistrerGroupeDonnee writes its flattened filters.
        /// </summary>
        [ProprieteAutomatized(IsPersistant = false, ValeurParDefaut = "$new FiltreGroupe(ConstantePersistance.ROOT, null)$", TypeDeCopie = EnumCasDeCopie.TypeDObjet, Condition = "IsModeleChargedCompletement()", ConditionCopy = "IsModeleChargedCompletement() && !copyArgs.IsVide")]
        public FiltreGroupe FiltreWhere { get { return _FiltreWhere; } set { _FiltreWhere = value; } }
        /// <summary>
        /// Remplit Un FiltreGroupe avec les Filtres utilisé pour généré le select
        /// </summary>
        /// <param name="parent">Le filtre parent qui chargera les filtres</param>
        /// <param name="utilisateur"></param>
        /// <param name="isAvecFiltreETL"></param>
        /// <param name="gestionUtilisateurs"></param>
        /// <param name="isAvecFiltreUtilisateur"></param>
        public void RemplirFiltreWherePourSelect(FiltreGroupe parent, GestionUtilisateurs gestionUtilisateurs, Utilisateur utilisateur, bool isAvecFiltreETL, bool isAvecFiltreUtilisateur)
        {
            // The ETL filter is added only when requested, when the insertion mode is
            // MiseAJourLigneInsertion or InsertUpdate, and when its formula has origin text. It is
            // marked active on the shared configuration object, so it stays active after this
            // call.
            if (isAvecFiltreETL && ConfigurationETL.ModeInsertion.Valeur.ModeInsertion.IsIn(EnumModeInsertion.MiseAJourLigneInsertion, EnumModeInsertion.InsertUpdate))
            {
                Filtre filtreDeleteInsert = ConfigurationETL.ModeInsertion.Valeur.FiltreETL;
                if (!string.IsNullOrEmpty(filtreDeleteInsert.TexteFormuleTelbeZa.TexteOrigine))
                {
                    filtreDeleteInsert.IsActif = true;
                    parent.Liste.Add(filtreDeleteInsert);
                }
            }
            // User filters need the flag, a user and a user manager together; the sub-group is
            // added only when it holds an active filter.
            if (isAvecFiltreUtilisateur && utilisateur != null && gestionUtilisateurs != null)
            {
                var sous = gestionUtilisateurs.GetFiltreWherePourSelect(this, utilisateur);
                if (sous.HasFiltreActif())
                    parent.Liste.Add(sous);
            }

            // The model's own where group comes last and is added by reference. Example: ETL
            // filter present, no user given, FiltreWhere active: parent.Liste gains [ETL filter,
            // FiltreWhere].
            if (FiltreWhere.HasFiltreActif())
                parent.Liste.Add(FiltreWhere);
        }

        public IEnumerable<Filtre> GetFiltreWherePourSelectAPlat(GestionUtilisateurs gestionUtilisateurs, Utilisateur utilisateur, bool isAvecFiltreDeleteInsert, bool isAvecFiltreUtilisateur)
        {
            // Builds a temporary group, fills it with the same rules, then flattens it with
            // Enumerer and keeps only Filtre leaves; nested groups disappear but their leaf
            // filters remain, and they are the model's own objects.
            FiltreGroupe filtreGroupe = new FiltreGroupe();
            RemplirFiltreWherePourSelect(filtreGroupe, gestionUtilisateurs, utilisateur, isAvecFiltreDeleteInsert, isAvecFiltreUtilisateur);
            return filtreGroupe.Enumerer().OfType<Filtre>();
        }
        #endregion FiltreWhere
        #region FiltreHaving
        /// <summary>
        /// Le filtre global appliqué après le where
        /// </summary>
        private FiltreGroupe _FiltreHaving;

        /// <summary>
        /// Not persisted by its attribute; loaded and saved by ChargerParties and
        /// EnregistrerGroupeDonnee like the where group.
        /// </summary>
        [ProprieteAutomatized(IsPersistant = false, Cle = "HavingFilter", CleGray = "GardaniaFiltreHaving",
            ValeurParDefaut = "$new FiltreGroupe(ConstantePersistance.ROOT, null)$",
            TypeDeCopie = EnumCasDeCopie.TypeDObjet, Condition = "IsModeleChargedCompletement()", ConditionCopy = "IsModeleChargedCompletement() && !copyArgs.IsVide")]
        public FiltreGroupe FiltreHaving { get { return _FiltreHaving; } set { _FiltreHaving = value; } }

        /// <summary>
        /// Remplit Un FiltreGroupe avec les Filtres Having utilisé pour généré le select
        /// </summary>
        /// <param name="parent">Le filtre parent qui chargera les filtres</param>
        public void RemplirFiltreHavingPourSelect(FiltreGroupe parent)
        {
            // Added whether or not it holds an active filter, unlike the where group.
            parent.Liste.Add(FiltreHaving);
        }
        #endregion FiltreHaving

        #region Requete
        /// <summary>
        /// Requête
        /// </summary>
        List<Requete> _Requetes;
        /// <summary>
        /// Loaded and saved by hand; ChargerParties merges loaded queries with existing ones by
        /// name.
        /// </summary>
        [ProprieteAutomatized(Cle = "Queries", CleGray = "GardaniaRequeteList",
            ValeurParDefaut = "$d => new Requete(this, \"\")$",
            TypeDeCopie = EnumCasDeCopie.ListeDObjet, ConditionCharger = "false", ConditionEnregistrer = "false", ConditionCopy = "IsModeleChargedCompletement() && !copyArgs.IsVide")]
        public List<Requete> Requetes
        {
            get { return _Requetes; }
            private set { _Requetes = value; }
        }
        /// <summary>
        /// Ajoute  une requete
        /// </summary>
        /// <param name="requete"></param>
        public void AjouterRequete(Requete requete)
        {
            // Appends at the end, whereas ChargerParties may insert a loaded query at a computed
            // position.
            Requetes.Add(requete);
        }
        /// <summary>
        /// Supprime  une requete
        /// </summary>
        /// <param name="requete"></param>
        public void RetirerRequete(Requete requete)
        {
            // Removes by reference; nothing happens when the query is absent.
            Requetes.Remove(requete);
        }
        #endregion

        #region ChampDestinationation
        List<ChampBase> _ChampDestinations;
        /// <summary>
        /// Top level of the destination field tree; nested fields sit in ChampGroupe.Liste and are
        /// reached with EnumererArbreChamp. Loaded and saved by ChargerParties and
        /// EnregistrerGroupeDonnee, which writes the whole tree as one flat list.
        /// </summary>
        [ProprieteAutomatized(IsPersistant = false, Cle = "DestFields", CleGray = "GardaniaChampBIList",
            ValeurParDefaut = "",
            TypeDeCopie = EnumCasDeCopie.ListeDObjet, ConditionCopy = "!copyArgs.IsVide")]
        public List<ChampBase> ChampDestinations { get { return _ChampDestinations; } private set { _ChampDestinations = value; } }
        /// <summary>
        /// Liste des cham destination qui ont besoin d'être généré pour créer la table sur le DW
        /// </summary>
        /// <returns></returns>
        public IReadOnlyList<Champ> GetChampDestinationPourCreerDW()
        {
            // Each field is asked whether it would be saved at level 0, and only those are kept
            // for creating the warehouse table; the result is a materialised list.
            return
                EnumererChampDest<Champ>().Where(c => c.IsChampDestAEnregistrer(0)).ToList();
        }

        /// <summary>
        /// Enumerer les champ de qualité obligatoirement dans une formule champ qualitaif
        /// </summary>
        public IEnumerable<IChampQualite> EnumererChampQualites => ChampDestinations.EnumererArbreChamp().OfType<Champ>().Where(c => c.IsQualite);
        /// <summary>
        /// Ajoute un champ de destination
        /// </summary>
        /// <param name="champ"></param>
        /// <param name="parent"></param>
        /// <param name="index"></param>
        public void AjouterChampBase(ChampBase champ, ChampGroupe parent, int index = -1)
        {
            // Index -1 or below appends; any other value inserts at that position, and List.Insert
            // throws ArgumentOutOfRangeException when it exceeds the list count. The field's
            // Parent is not set here, so the caller must keep it consistent with the parent
            // argument, because RetirerChampBase uses it.
            if (parent == null)
            {
                if (index <= -1)
                    ChampDestinations.Add(champ);
                else
                    ChampDestinations.Insert(index, champ);
            }
            else
            {
                if (index <= -1)
                    parent.Liste.Add(champ);
                else
                    parent.Liste.Insert(index, champ);
            }
            // Registered in the caches after insertion, whichever list received it.
            AjouterChampChampsDest(champ);
        }
        public void RetirerChampBase(ChampBase champ)
        {
            // Picks the list from champ.Parent, so the field must still report the parent it was
            // added under; the caches keep the field.
            if (champ.Parent == null)
                ChampDestinations.Remove(champ);
            else
                champ.Parent.Liste.Remove(champ);
        }
        #endregion ChampDestinationation

        #region Collaboratif
        /// <summary>
        /// Gestion du collaboratif
        /// </summary>
        [ProprieteAutomatized(IsPersistant = false, IsInitialiser = false, ValeurParDefaut = "$new ConteneurCollaboratif<Modele>(this)$", TypeDeCopie = EnumCasDeCopie.TypeDObjet)]
        public ConteneurCollaboratif Collaboratif { get; }
        #endregion Collaboratif

        #region Obselescence
        /// <summary>
        /// L'obsolescence de cet objet
        /// </summary>
        Obsolescence _Obsolescence;
        /// <summary>
        /// L'obsolescence de cet objet
        /// </summary>
        [ProprieteAutomatized(Cle = "Partial.Obsolescence", ValeurParDefaut = "$new Obsolescence()$", ConditionEnregistrer = "Obsolescence.Heritage.IsNiveauAEnregistrer(NiveauHeritageAEnregistrer)", TypeDeCopie = EnumCasDeCopie.TypeDObjet)]
        public Obsolescence Obsolescence { get { return _Obsolescence; } set { _Obsolescence = value; } }
        #endregion Obselescence
        #region InfoExtension
        /// <summary>
        /// Information sur l'extension si c'est le cas
        /// </summary>
        InfoExtension _InfoExtension;

        /// <summary>
        /// Not persisted by its attribute; EnregistrerGroupeProprietes and ChargerTablesGenerique
        /// handle its members under dedicated keys, and both GetPrefixeIdentifiant overloads use
        /// its inheritance level.
        /// </summary>
        [ProprieteAutomatized(IsPersistant = false, ValeurParDefaut = "$new InfoExtension()$", TypeDeCopie = EnumCasDeCopie.TypeDObjet)]
        public override InfoExtension InfoExtension
        {
            get { return _InfoExtension; }
            protected set { _InfoExtension = value; }
        }
        #endregion InfoExtension

        #region IsCharged
        /// <summary>
        /// Set by ChargerTablesGenerique from ItemProjetBase.IsPreChargement and by Copier from the
        /// copied model. While false, ChargerParties loads tables only, so joins, virtual links,
        /// queries, fields, filters and the ETL configuration stay empty, and NomsIndex falls back
        /// on the stored index list.
        /// </summary>
        bool _IsCharged;
        /// <summary>
        /// Si cet élement est déjà chargé de toute ces caractéristiques ou non
        /// En effet, un modèle peut créer d'autres sources pour créer un autre modèle rapidement
        /// Or cette source doit etre sauvegardé, ainsi on sauvegarde la source juste avec le nom de temps en temps pour avoir une trace sauvegardé de l'élément existant
        /// </summary>
        public bool IsCharged
        {
            get
            {
                return _IsCharged;
            }
            set
            {
                _IsCharged = value;
            }
        }
        #endregion IsCharged

        #region GetByIdentifiant
        public FiltreBase GetByIdentifiant(string id, FiltreBase type)
        {
            // Searches the where tree first, then the having tree, and returns the first filter
            // with that identifier or null; the type argument only selects this overload.
            FiltreBase filtre = null;
            if (FiltreWhere != null)
                filtre = FiltreWhere.Enumerer().FirstOrDefault(f => f.Identifiant == id);
            if (filtre == null && FiltreHaving != null)
                filtre = FiltreHaving.Enumerer().FirstOrDefault(f => f.Identifiant == id);
            return filtre;
        }

        public string GetPrefixeIdentifiant(FiltreBase type)
        {
            // Filter identifiers start with '$$$' and field identifiers with '###', each followed
            // by the extension's inheritance level text, so the two kinds have different prefixes
            // at the same level.
            return "$$$" + InfoExtension.Heritage.LevelText();
        }

        public IChampBase GetByIdentifiant(string id, IChampBase type)
        {
            // Goes through GetChampByIdentifiant, so the cache is tried first, then destination
            // fields, then the source tables.
            return GetChampByIdentifiant<IChampBase>(id);
        }

        public string GetPrefixeIdentifiant(IChampBase type)
        {
            return "###" + InfoExtension.Heritage.LevelText();
        }
        #endregion GetByIdentifiant

        #region Utilisation DoubleCrochet
        /// <summary>
        /// S'il faut utilliser les doubles crochets
        /// </summary>
        public bool IsUtiliseDoubleCrochet => false;
        /// <summary>
        /// Qui définit qui met des doubles crochet ou non
        /// </summary>
        /// <param name="champ"></param>
        /// <returns></returns>
        public bool IsAjouterDoubleCrochet(IChampBase champ)
        {
            // Returns false for every field, in line with IsUtiliseDoubleCrochet.
            return false;
        }
        #endregion

        #region IModeleMySystem
        /// <summary>
        /// Si le modèle est un modèle MySystem standard
        /// </summary>
        public virtual bool IsModeleMySystem => true;




        /// <summary>
        /// S'il s'agit d'un modèle de fichier mais dont les properiété ne doivent pas être chargé
        /// </summary>
        public virtual bool IsModeleFichierSansChargement => false;


        /// <summary>
        /// Le type de requêteur
        /// </summary>
        public virtual EnumTypeRequeteur TypeRequeteur => EnumTypeRequeteur.SQL;

        #endregion IModeleMySystem

        #region MultiRequete
        /// <summary>
        /// Le modèle est une source multiRequete
        /// </summary>
        public bool IsSourceMultiRequete => Requetes.Count > 1 && ChargementETL.IsIn(MyEnum.EnumChargementETL.Automatique, EnumChargementETL.SansETL);

        /// <summary>
        /// S'il y a au moins 1 champ qui est distinct dans des modèles multi-requetes
        /// </summary>
        /// <param name="champs"></param>
        /// <returns></returns>
        public bool IsChampsRequetesDifferentes(IEnumerable<Champ> champs)
        {
            // Uses the model's own queries and virtual links.
            return IsChampsRequetesDifferentes(champs, Requetes, LiensVirtuels);
        }

        /// <summary>
        /// Tells whether the selected fields cannot all come from one query: it intersects, field
        /// by field, the sets of queries using each field and returns true as soon as the
        /// intersection becomes empty.
        /// </summary>
        private static bool IsChampsRequetesDifferentes(IEnumerable<Champ> champs, IReadOnlyList<Requete> requetes, IReadOnlyList<Jointure> liens)
        {
            // With at most one query or at most one distinct field, everything fits in a single
            // query.
            if (requetes.Count <= 1) return false;
            List<Champ> lChamps = champs.Distinct().ToList();
            if (lChamps.Count <= 1) return false;
            IReadOnlyList<Chainage> lChainages = ChainageHelper.GetChainages(requetes, liens);
            var ensembleRequetesDeChaqueChampSelect = new List<IEnumerable<Requete>>();
            foreach (Champ champ in lChamps)
            {
                var lRequetes = requetes.Where(requete => requete.IsUtilised(champ)).ToList();
                // A field reachable through a chain of queries built from the virtual links is
                // left out of the check.
                if (ChainageHelper.ContainsChamp(lChainages, champ, lRequetes))
                    continue;
                ensembleRequetesDeChaqueChampSelect.Add(lRequetes);
            }
            // When every field was covered by a chain, no check remains and the answer is false.
            if (ensembleRequetesDeChaqueChampSelect.Count == 0)
                return false;
            List<Requete> intersect = ensembleRequetesDeChaqueChampSelect[0].ToList();
            foreach (IEnumerable<Requete> queries in ensembleRequetesDeChaqueChampSelect.Skip(1))
            {
                // Example: field A used by Q1 and Q2, field B by Q2 and Q3 leaves {Q2}, so false;
                // adding field C used only by Q3 empties the intersection and returns true. A
                // field used by no query empties it as soon as it is combined with another set.
                intersect = intersect.Intersect(queries).ToList();
                if (!intersect.Any())
                {
                    return true;
                }
            }
            return false;
        }
        #endregion MultiRequete

        /// <summary>
        /// Si la génération de formule par calcul SQL est autorisé ou non pour le cache
        /// </summary>
        /// <returns></returns>
        public virtual bool IsAutoriserCalculSQL(EnumTypeExecution execution) { return true; }

        #region IModeleETL

        public string GetConnexionName()
        {
            // Null when the model has no parent connection.
            return GetConnexionBaseDeDonneeParent()?.Nom;
        }

        public string GetModelName()
        {
            return Nom;
        }

        public string GetModelFullName()
        {
            return NomComplet;
        }

        public DateTime? GetETLDate()
        {
            // Null while no ETL date has been recorded.
            return DetailsDernierETL.DateDernierETL;
        }


        #endregion IModeleETL

        #region IModeleCache
        public DateTime? GetETLDateOK()
        {
            // Date of the last ETL that ValiderETL accepted, or the value loaded or derived in
            // CreerGroupePourETL; may be null.
            return DetailsDernierETL.DateDernierETLOk;
        }
        /// <summary>
        /// ChargerDernierETLFromDico falls back on the OK date when no update date was stored, so
        /// this is often the same value.
        /// </summary>
        public DateTime? GetETLMajDonneesDate()
        {
            return DetailsDernierETL.DateDernierMiseAJourDonnees;
        }
        #endregion IModeleCache

        #region IModeleChampBase

        /// <summary>
        /// Liste les champs disponibles
        /// </summary>
        /// <returns></returns>
        public IEnumerable<ChampBase> ChampsDestinations()
        {
            // Returns the live top-level list, not a copy and without nested fields.
            return ChampDestinations;
        }
        #endregion IModeleChampBase
        public bool IsModeleCharged()
        {
            // True only for AvecETL and when the virtual flag that follows is true (it is in this
            // class); IsRequeteSurDW uses it for reports.
            return ChargementETL == EnumChargementETL.AvecETL && IsModeleMySystem;
        }

        internal bool IsWritableEnregistrer()
        {
            // False only when the builder flag is set and ChargementETL is outside SansETL and
            // Automatique; Enregistrer, Charger and Copy all gate the table, join, link, query and
            // source parts on this.
            return ChargementETL.IsIn(MyEnum.EnumChargementETL.SansETL, MyEnum.EnumChargementETL.Automatique)
                    || !_IsBuilderAndCo;
        }
        public bool IsRequeteSurDW(EnumTypeExecution execution)
        {
            // Reports query the warehouse only for models loaded with ETL; warehouse queries
            // always do; ETL and any other execution type never do.
            switch (execution)
            {
                case EnumTypeExecution.Report: return IsModeleCharged();
                case EnumTypeExecution.RequeteDW: return true;
                case EnumTypeExecution.ETL: return false;
                default: return false;
            }
        }
        /// <summary>
        /// Permet d'enumerer les champ source sur une table
        /// </summary>
        /// <param name="table">le nom de la table dont on veut les champs sur les sources, s'il est vide on prend la première table</param>
        /// <returns></returns>
        public virtual IEnumerable<T> EnumererChampSource<T>(string table) where T : class, IChampBase
        {
            // An empty name concatenates the fields of every table, so a column name present in
            // several tables appears once per table; otherwise only the first table with that
            // Alias is used, and an unknown alias gives an empty list.
            return string.IsNullOrEmpty(table)  //si pas de nom on prend toutes les lignes en pariant que la colonne n'est pas en doublon
            ? Tables.SelectMany(e => e.EnumererChampSource<T>(string.Empty))
            : Tables.FirstOrDefault(e => e.Alias == table)?.EnumererChampSource<T>(string.Empty) ?? new List<T>();
        }
        /// <summary>
        /// Permet de récuperer un champ sur les sources du modèle
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        public T GetChampByIdentifiant<T>(string id) where T : class, IChampBase
        {
            // A cache hit returns at once, and the cast to T throws InvalidCastException when the
            // cached field is not a T, whereas the slow path would skip it. A miss falls through,
            // because fields present before activation are not cached.
            if (IsOptimisationChargementActived && _ChampCaches.TryGetValue(id, out IChampBase champTrouve)) return (T)champTrouve;

            // Destination fields are searched before the tables, and tables in list order, so a
            // destination field shadows a source field with the same identifier.
            T champ = (ChampDestinations.EnumererArbreChamp().OfType<T>().GetByIdentifiant(id));
            if (champ == null)
            {
                foreach (Table table in Tables)
                {
                    champ = table.GetChampDestByIdentifiant<T>(id);
                    if (champ != null)
                        return champ;
                }
            }
            return champ;
        }

        /// <summary>
        /// Permet de récuperer un destination sur le modèle
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        public T GetChampDestByIdentifiant<T>(string id) where T : class, IChampBase
        {
            // Same cache-then-walk order as GetChampByIdentifiant, restricted to destination
            // fields.
            if (IsOptimisationChargementActived && _ChampDestCaches.TryGetValue(id, out IChampBase champTrouve)) return (T)champTrouve;
            return EnumererChampDest<T>().GetByIdentifiant(id);
        }
        public IEnumerable<T> EnumererChampDest<T>() where T : class, IChampBase
        {
            return ChampDestinations.EnumererArbreChamp().OfType<T>();
        }

        /// <summary>
        /// Obtenir le type de ce modèle
        /// </summary>
        /// <returns></returns>
        public virtual EnumTypeModele GetTypeModele() { return EnumTypeModele.Simple; }
        public override EnumItemProjetType ItemProjetType { get { return EnumItemProjetType.Modele; } }

        #region IModeleSource


        public IChampSQL GetChampByIdAndTable(string champ1Id, string table1Id)
        {
            // The table is matched by Identifiant, not Alias, then its whole field tree is
            // searched for an IChampSQL with the field identifier; null when either is missing.
            // The ReAffecter methods and Copier use it to reach the fields of this model's own
            // tables.
            return Tables
                .Where(table => table.Identifiant == table1Id)
                .SelectMany(e => e.Champs.EnumererArbreChamp())
                .OfType<IChampSQL>()
                .GetByIdentifiant(champ1Id);
        }

        /// <summary>
        /// Affecter un identifiant au modèle source
        /// </summary>
        public void AffecterTableModeleSourceDW(IGenerateurIdentifiant<ItemProjetBase> generateur)
        {
            // Only DW tables with an empty ModeleId are handled: the referenced model gets an
            // identifier from the generator and that identifier is copied into ModeleId. Tables
            // that already have one are skipped, so a second call changes nothing for them.
            Tables
                .OfType<TableDW>()
                .ForEach(c =>
                {
                    if (string.IsNullOrEmpty(c.ModeleId))
                    {
                        c.ModeleDW.AffecterModeleSource(generateur);
                        c.ModeleId = c.ModeleDW.Identifiant;
                    }
                });
        }
        #endregion IModeleSource

        /// <summary>
        /// Builds a path of the form connection, folders, model name, joined with
        /// Chaine.DEFAUT_CHEMIN_RELATIF (S). Example: model M in folder B in folder A under
        /// connection C: full name gives C S A S B S M, short name gives C S M. A warehouse
        /// connection is written as Chaine.IDENTIFIEUR_DW instead of its name.
        /// </summary>
        public string GetNomPourETL(bool isNomComplet)
        {
            string connexion = string.Empty;
            var ConnexionParent = GetConnexionBaseDeDonneeParent();
            if (isNomComplet)
            {
                Dossier dossier = Parent;
                // The walk stops at the parent connection or at a folder with no parent, so the
                // top folder is never part of the path.
                while (dossier?.Parent != null && dossier != ConnexionParent)
                {
                    connexion = dossier.Nom + Chaine.DEFAUT_CHEMIN_RELATIF + connexion;
                    dossier = dossier.Parent;
                }
            }
            if (ConnexionParent != null)
                connexion = (ConnexionParent.IsDatawarehouse ? Chaine.IDENTIFIEUR_DW : ConnexionParent.Nom) + Chaine.DEFAUT_CHEMIN_RELATIF + connexion;
            return connexion + Nom;
        }
        public virtual bool IsFichier => false;
        /// <summary>
        /// Obtenir la connexionBase du modèle
        /// Si c'est un modèle de base un modèle TelbeZa ce sera la base de données du projet par défaut, 
        /// Si c'est un modèle MySystem ce sera la Connexion base du modèle
        /// </summary>
        /// <param name="execution"> obligation d'ajouter cela car sinon risque de boucle car formule de fonction a comme source la demande de connexionBase donc;</param>
        /// <returns></returns>
        public ConnexionBaseDeDonnee GetConnexionBaseDeDonneeModele(EnumTypeExecution execution)
        {
            // Without a project the parent connection is used; with one, executions that query the
            // warehouse get the project warehouse and the others the parent connection.
            Projet projet = GetProjet();
            if (projet == null)
                return GetConnexionBaseDeDonneeParent();
            return IsRequeteSurDW(execution) ? projet.GetDatawarehouse() : GetConnexionBaseDeDonneeParent();
        }

        /// <summary>
        /// Récupère la connexion base du modèle
        /// </summary>
        /// <returns></returns>
        public ConnexionWebService GetConnexionWebServiceModele()
        {
            return GetConnexionWebServiceParent();
        }

        public IEnumerable<Modele> GetModeleChampQualite(SourceProjetBase sourceProjet)
        {
            // Iterator: nothing runs until enumerated. Each quality field's referenced model is
            // loaded with its connection, its filters and the referenced field's formulas are
            // regenerated for ETL, and the model is yielded once per quality field, so a shared
            // model can appear several times.
            foreach (Champ item in ChampDestinations.EnumererArbreChamp().OfType<Champ>().Where(c => c.IsQualite))
            {
                Modele modele = sourceProjet.GetProjet().GetModeleByIdentifiant(item.QualitePlageModeleId);
                // A quality field whose model or target field cannot be found is skipped without
                // error.
                if (modele == null) continue;
                sourceProjet.ChargerModeleEtConnexion(modele, false);
                Champ champ = modele.GetChampDestByIdentifiant<Champ>(item.QualitePlageChampId);
                if (champ == null) continue;
                FiltreGroupe filtreGroupe = new FiltreGroupe();
                // The referenced model's where filters are gathered with the ETL filter but
                // without user filters, since no user manager or user is passed.
                modele.RemplirFiltreWherePourSelect(filtreGroupe, null, null, true, false);
                // The SQL translation flag comes from this model's ETL connection, which for ETL
                // is the parent connection, not from the referenced model, and defaults to false
                // when there is none.
                ConnexionBaseDeDonnee connexion = GetConnexionBaseDeDonneeModele(EnumTypeExecution.ETL);
                bool isTraductionFonctionSQL = connexion?.IsTraductionFonctionSQL ?? false;

                ExecutionHelper.GenererFormuleFiltreGroupe(filtreGroupe, new ContainerGenerateurIdentifiantChamp(modele), modele, sourceProjet.GetProjet(), true, isTraductionFonctionSQL, EnumTypeExecution.ETL);
                ExecutionHelper.GenererFormulesChampsCalculed(champ, false, true, false, sourceProjet.GetProjet(), isTraductionFonctionSQL, EnumTypeExecution.ETL);
                yield return modele;
            }
        }

        /// <summary>
        /// Si la source de champ qualité est geré par le moteur qui peut généré les formules champ sur le modèle sans aucun plus
        /// </summary>
        public virtual bool IsCocheModeleSourceAutomatique => true;
        public TimeSpan GetTimeOut()
        {
            // When the configuration says to use the connection timeout, the parent connection's
            // TimeOut is used, or Constante.DEFAULT_TIMEOUT without a connection; otherwise the
            // timeout configured on the ETL.
            if (ConfigurationETL.IsTimeOutConnexion.Valeur) return GetConnexionBaseParent()?.TimeOut ?? Constante.DEFAULT_TIMEOUT;
            return ConfigurationETL.TimeOut.Valeur;
        }
        public bool CanHasToReset()
        {
            // True only after an ETL was validated (IsReinitialiserETL false) and when the
            // insertion mode is MiseAJourLigneInsertion or InsertUpdate.
            return !IsReinitialiserETL && ConfigurationETL.ModeInsertion.Valeur.ModeInsertion.IsIn(EnumModeInsertion.MiseAJourLigneInsertion, EnumModeInsertion.InsertUpdate);
        }

        public void ValiderETL()
        {
            // Accepts the last run: its date becomes the OK date and the reinitialisation flag
            // clears; the update date and row counts stay as they are.
            DetailsDernierETL.DateDernierETLOk = DetailsDernierETL.DateDernierETL;
            IsReinitialiserETL = false;
        }
        public void ChangerDernierETL(DetailsDernierETL details, bool isReinitialiserETL)
        {
            // Copies member by member into the existing details object instead of replacing it, so
            // other holders of DetailsDernierETL see the new values.
            DetailsDernierETL.DateDernierETL = details.DateDernierETL;
            DetailsDernierETL.DateDernierETLOk = details.DateDernierETLOk;
            DetailsDernierETL.DateDernierMiseAJourDonnees = details.DateDernierMiseAJourDonnees;
            DetailsDernierETL.NbLigneAjouted = details.NbLigneAjouted;
            DetailsDernierETL.NbLigneModified = details.NbLigneModified;
            DetailsDernierETL.NbLigneSupprimed = details.NbLigneSupprimed;
            IsReinitialiserETL = isReinitialiserETL;
        }
        /// <summary>
        /// Charge la sauvegarde des dates des modèles
        /// </summary>
        /// <param name="groupe"></param>
        public void ChargerDernierETLFromDico(GroupePersistantDico groupe)
        {
            // Each value is removed from the group as it is read, so later readers of the same
            // group do not see it again. The OK date is read before the update date because it is
            // the fallback when no update date was stored.
            DetailsDernierETL.DateDernierETL = groupe.GetProprieteDateTimeAndRemove(nameof(DetailsDernierETL.DateDernierETL), nameof(DetailsDernierETL.DateDernierETL));
            DetailsDernierETL.DateDernierETLOk = groupe.GetProprieteDateTimeAndRemove(nameof(DetailsDernierETL.DateDernierETLOk), nameof(DetailsDernierETL.DateDernierETLOk));
            DetailsDernierETL.DateDernierMiseAJourDonnees = groupe.Contains(nameof(DetailsDernierETL.DateDernierMiseAJourDonnees))
                ?  groupe.GetProprieteDateTimeAndRemove(nameof(DetailsDernierETL.DateDernierMiseAJourDonnees), nameof(DetailsDernierETL.DateDernierMiseAJourDonnees))
                : DetailsDernierETL.DateDernierETLOk;

            // Row counts default to 0 when absent, and the reinitialisation flag defaults to true.
            DetailsDernierETL.NbLigneAjouted = groupe.GetProprieteAndRemove<int>(nameof(DetailsDernierETL.NbLigneAjouted), 0);
            DetailsDernierETL.NbLigneModified = groupe.GetProprieteAndRemove<int>(nameof(DetailsDernierETL.NbLigneModified), 0);
            DetailsDernierETL.NbLigneSupprimed = groupe.GetProprieteAndRemove<int>(nameof(DetailsDernierETL.NbLigneSupprimed), 0);

            IsReinitialiserETL = groupe.GetProprieteAndRemove(nameof(IsReinitialiserETL), default(string), true);
        }

        /// <summary>
        /// Créer un groupe contenant toutes les infomrations d'etl qu'on a actuellement
        /// </summary>
        /// <returns></returns>
        public GroupePersistantDico CreerGroupePourETL()
        {
            // Produces the ROOT group that EnregistrerGroupeProprietes embeds;
            // ChargerTablesGenerique and ChargerParties read it back.
            var res = new GroupePersistantDico(ConstantePersistance.ROOT);
            res.AjouterValeur(IsReinitialiserETL, nameof(IsReinitialiserETL));
            // Row counts are written only with a last ETL date, so a model that never ran stores
            // none and reads back 0.
            if (DetailsDernierETL.DateDernierETL != null)
            {
                res.AjouterValeur(DetailsDernierETL.DateDernierETL.Value, nameof(DetailsDernierETL.DateDernierETL));
                res.AjouterValeur(DetailsDernierETL.NbLigneAjouted, nameof(DetailsDernierETL.NbLigneAjouted));
                res.AjouterValeur(DetailsDernierETL.NbLigneModified, nameof(DetailsDernierETL.NbLigneModified));
                res.AjouterValeur(DetailsDernierETL.NbLigneSupprimed, nameof(DetailsDernierETL.NbLigneSupprimed));
            }
            if (DetailsDernierETL.DateDernierMiseAJourDonnees != null)
                res.AjouterValeur(DetailsDernierETL.DateDernierMiseAJourDonnees.Value, nameof(DetailsDernierETL.DateDernierMiseAJourDonnees));

            DateTime? derniereDate = null;
            // Only DW tables flagged IsAEtlJamaisEffectue are listed, each with its identifier
            // under OwnerIdBis and its OK date when it has one; ChargerParties reads them back for
            // warehouse models.
            List<TableDW> tablesDW = Tables.OfType<TableDW>().Where(e => e.IsAEtlJamaisEffectue).ToList();
            if (tablesDW.Count > 0)
            {
                GroupePersistantList groupeList = res.AjouterGroupeList(nameof(Tables), tablesDW.Count);
                foreach (TableDW gardania in tablesDW)
                {
                    var g = groupeList.AjouterGroupe(ConstantePersistance.ROOT);
                    g.AjouterValeur(gardania.Identifiant, nameof(TableDW.OwnerIdBis));
                    if (gardania.DateDernierETLOk != null)
                    {
                        g.AjouterValeur(gardania.DateDernierETLOk.Value, nameof(DetailsDernierETL.DateDernierETLOk));
                        //on prend la date la plus faible
                        if (derniereDate != null && derniereDate <= gardania.DateDernierETLOk)
                            continue;
                        // Keeps the earliest OK date among those tables. Example: tables with
                        // dates t1 then t0, t0 earlier: derniereDate becomes t1, then t0 replaces
                        // it; a later table with t2 after t0 is skipped.
                        derniereDate = gardania.DateDernierETLOk;
                    }
                }
            }
            // For SansETL models the earliest table date overwrites the model's own OK date in
            // memory before it is written, so the saved group and the details agree.
            if (EnumChargementETL.SansETL == ChargementETL && derniereDate != null)
            {
                DetailsDernierETL.DateDernierETLOk = derniereDate;
            }
            if (DetailsDernierETL.DateDernierETLOk != null)
                res.AjouterValeur<DateTime>(DetailsDernierETL.DateDernierETLOk.Value, nameof(DetailsDernierETL.DateDernierETLOk));
            return res;
        }

        /// <summary>
        /// Pour les exports, pour récupérer le login du propriétaire ainsi que les droits sur le modèle
        /// </summary>
        public override void PostMigration()
        {
            // Applies the owner and public right read by ChargerParties from a legacy load. The
            // all-users marker gives everyone modification; otherwise public access is
            // modification or read according to the stored flag.
            if (_ExportOwnerLoginImportExport == EnumTexteTousLesUtilisateurs.TousLesUtilisateurs.GetString())
            {
                Droit.AccesPublic = EnumDroit.Modification;
            }
            else
            {
                Droit.AccesPublic = _DroitPublicImportExport ? EnumDroit.Modification : EnumDroit.Lecture;
                if (!string.IsNullOrEmpty(_ExportOwnerLoginImportExport) && _ExportOwnerLoginImportExport != EnumTexteTousLesUtilisateurs.TousLesUtilisateurs.GetString())
                {
                    // The named owner is looked up with false, then with true, as second argument,
                    // and is added as Proprietaire only when found; an unknown login adds nothing.
                    GestionUtilisateurs gestionUtilisateurs = GetProjet()?.GestionUtilisateurs;
                    Utilisateur utilisateur = gestionUtilisateurs?.GetUtilisateurByLogin(_ExportOwnerLoginImportExport, false);
                    utilisateur ??= gestionUtilisateurs?.GetUtilisateurByLogin(_ExportOwnerLoginImportExport, true);
                    if (utilisateur != null)
                        Droit.DroitUtilisateursBase.Add(new ItemDroitUtilisateurBase(utilisateur, EnumDroit.Proprietaire));
                }
            }
        }


        #region Maj filtres et jointures
        #region Jointures
        public void ReAffecterChampsLien(Jointure lien)
        {
            // Each end is replaced by the field with the same identifier in the table with the
            // same identifier in this model. An end with no owner is left as is, and an end whose
            // match cannot be found becomes null.
            if (lien.Champ1?.Owner != null)
                lien.Champ1 = GetChampByIdAndTable(lien.Champ1.Identifiant, lien.Champ1.Owner.Identifiant);
            if (lien.Champ2?.Owner != null)
                lien.Champ2 = GetChampByIdAndTable(lien.Champ2.Identifiant, lien.Champ2.Owner.Identifiant);
        }

        public void ReAffecterIdChampLien(string newIdChamp, string oldIdChamp, string tableAlias)
        {
            // Tables are matched by Alias here, not by identifier. Both ends of each join and
            // virtual link are dereferenced directly, so every link must have both ends set, and
            // only ends implementing IIdentifiableModifiable are renamed in place.
            foreach (var lien in Jointures)
            {
                if (lien.Champ1.Owner is Table table1 && table1.Alias == tableAlias && lien.Champ1.Identifiant == oldIdChamp)
                    if (lien.Champ1 is IIdentifiableModifiable identifiableModifiable)
                        identifiableModifiable.SetIdentifiant(newIdChamp);
                if (lien.Champ2.Owner is Table table2 && table2.Alias == tableAlias && lien.Champ2.Identifiant == oldIdChamp)
                    if (lien.Champ2 is IIdentifiableModifiable identifiableModifiable)
                        identifiableModifiable.SetIdentifiant(newIdChamp);
            }
            foreach (var lien in LiensVirtuels)
            {
                if (lien.Champ1.Owner is Table table1 && table1.Alias == tableAlias && lien.Champ1.Identifiant == oldIdChamp)
                    if (lien.Champ1 is IIdentifiableModifiable identifiableModifiable)
                        identifiableModifiable.SetIdentifiant(newIdChamp);
                if (lien.Champ2.Owner is Table table2 && table2.Alias == tableAlias && lien.Champ2.Identifiant == oldIdChamp)
                    if (lien.Champ2 is IIdentifiableModifiable identifiableModifiable)
                        identifiableModifiable.SetIdentifiant(newIdChamp);
            }
        }
        #endregion Jointures
        #region Filtres

        public void ReAffecterChampFiltre(Filtre filtre)
        {
            // Only fields owned by a Table are re-pointed; the result goes through 'as Champ', so
            // no match, or a match that is not a Champ, leaves the reference null.
            if (filtre.Champ?.Owner is Table table)
                filtre.Champ = GetChampByIdAndTable(filtre.Champ.Identifiant, table.Identifiant) as Champ;
            if (filtre.ChampDest1?.Owner is Table table1)
                filtre.ChampDest1 = GetChampByIdAndTable(filtre.ChampDest1.Identifiant, table1.Identifiant) as Champ;
            if (filtre.ChampDest2?.Owner is Table table2)
                filtre.ChampDest2 = GetChampByIdAndTable(filtre.ChampDest2.Identifiant, table2.Identifiant) as Champ;
        }

        #endregion Filtres
        #endregion Maj filtres et jointures

        #region Champ conso

        /// <summary>
        /// Enregistrer les champsources des champs consos
        /// </summary>
        /// <param name="groupePersistantDico"></param>
        private void SauverLesSources(GroupePersistantDico groupePersistantDico)
        {
            // One sub-group is written per consolidated field of the whole tree, tagged with its
            // identifier under OwnerIDTer, and the field writes its own sources into it; when
            // there is none, no list is added. ChargerLesSources matches on the same key.
            List<ChampConso> champsConso = ChampDestinations.EnumererArbreChamp().OfType<ChampConso>().ToList();
            if (champsConso.Count == 0)
                return;
            GroupePersistantList listeGoupsChampsConso = groupePersistantDico.AjouterGroupeList(nameof(ChampConso), champsConso.Count);
            foreach (ChampConso champConso in champsConso)
            {
                GroupePersistantDico groupeChampConso = listeGoupsChampsConso.AjouterGroupe(nameof(ChampConso));
                groupeChampConso.AjouterValeur(champConso.Identifiant, "OwnerIDTer");
                champConso.EnregistrerChampSource(groupeChampConso);
            }
        }

        /// <summary>
        /// Charge la liste des source des champs conso
        /// </summary>
        /// <param name="grp"></param>
        private void ChargerLesSources(GroupePersistantDico grp)
        {
            // The list is removed from the group as it is read; entries whose identifier matches
            // no consolidated field are ignored.
            GroupePersistantList? grpChampsConso = grp.GetGroupeListAndRemove(nameof(ChampConso));
            if (grpChampsConso == null) return;

            foreach (GroupePersistantDico groupe in grpChampsConso.OfType<GroupePersistantDico>())
            {
                var id = groupe.GetProprieteAndRemove("OwnerIDTer", string.Empty);
                ChampConso champConso = ChampDestinations.EnumererArbreChamp().OfType<ChampConso>().GetByIdentifiant(id);
                if (champConso != null)
                {
                    // The source list is replaced, not merged, and HasSurchargeChampsSource is set
                    // only when the count changes. Example: 3 sources before and 4 loaded sets it;
                    // 3 before and 3 different ones loaded does not.
                    var oldCount = champConso.ChampSources.ToList();
                    champConso.ChampSources.Clear();
                    champConso.ChargerSourcesDepuisGroupe(groupe);
                    if (oldCount.Count != champConso.ChampSources.Count)
                        champConso.HasSurchargeChampsSource = true;
                }
            }
        }
        #endregion Champ conso


        #region Collaboratif

        /// <summary>
        /// Nettoyer les droits sur le modèle
        /// </summary>
        /// <param name="groupesAConserver"></param>
        public void NettoyerDroitExport(List<UtilisateurGroupe> groupesAConserver)
        {
            // An empty list clears every right.
            if (groupesAConserver.Count == 0)
            {
                Droit.DroitUtilisateursBase.Clear();
                return;
            }

            // Identifiers are collected first so the rights collection is not changed while being
            // enumerated. Example: rights for g1, g2 and u3 with kept groups [g1]: g2 and u3 are
            // removed.
            List<string> tous = Droit.DroitUtilisateursBase.Select(e => e.SidOuIdUtilisateurBase).ToList();
            tous.RemoveAll(s => groupesAConserver.Any(e => e.Identifiant == s));
            foreach (string loginAEnlever in tous)
            {
                Droit.DroitUtilisateursBase.Remove(loginAEnlever);
            }
        }
        #endregion Collaboratif


        /// <summary>
        /// Enumerer les champs obsoletes
        /// </summary>
        /// <returns></returns>
        public IEnumerable<Champ> GetChampsObsoletes()
        {
            // Lazy, and walks the whole destination tree, including fields nested in groups.
            return ChampsDestinations().EnumererArbreChamp().OfType<Champ>().Where(e => e.Obsolescence.IsObsolete);
        }

        #region Enregistrer Charger
        private void EnregistrerGroupeProprietes(GroupePersistantDico grp, EnumEnregistrerArgs args)
        {
            #region temporaire
            // Every destination field whose inheritance is not locked recomputes its position in
            // this model before the properties are written.
            foreach (ChampBase champ in ChampDestinations.EnumererArbreChamp().ToList())
            {
                if (!champ.Heritage.IsItemVerrouilled)
                    champ.RecalculerPosition(this);
            }
            #endregion temporaire

            // Several values below go under legacy key names that ChargerTablesGenerique reads
            // back, so the two methods must change together.
            grp.AjouterValeur(Cle, "TypeDaffectationTableau", string.Empty);
            grp.AjouterFromIList(Tables.OfType<TableDW>().Select(e => e.ChampQualitesNomFichier).ToList(), nameof(TableDW.ChampQualitesNomFichier));

            grp.AjouterValeur(Description, nameof(TableTelbeZa.DescriptionTableTelbeZa), string.Empty);
            grp.AjouterValeur(IsVerrouilled, nameof(TableTelbeZa.VerrouillerTableTelbeZa));
            grp.AjouterValeur(IsInclureSourceETL, nameof(TableTelbeZa.ModeleSourcePourETL));
            grp.AjouterValeur(ChargementETL, nameof(TableTelbeZa.ChargerLeModeleParmi));
            // While IsCharged is false, NomsIndex returns the list loaded from 'IndexFields', so
            // it is written back unchanged.
            grp.AjouterFromIList(NomsIndex, "IndexFields");

            // The SQL table name is written only for a warehouse destination and only when its
            // inheritance level is one to save; ChargerTablesGenerique reads it from 'NomTable'.
            var value = IsDestinationDW ? ((DestinationETLDW)ConfigurationETL.DestinationETL).NomTableSQL : null;
            if (value != null && value.Heritage.IsNiveauAEnregistrer(NiveauHeritageAEnregistrer))
            {
                grp.AjouterValeur(value.Valeur, "NomTable", string.Empty);
            }

            // The licence flag goes through MyDES under 'ExtensionManagerService'; on load it is
            // decrypted and parsed with bool.Parse, which throws FormatException for text other
            // than True or False, so both sides must keep the bool.ToString form.
            var obfusqué = MyDES.Crypter(InfoExtension.IsLicenceCommerciale.ToString(), null);
            grp.AjouterValeur(obfusqué, "ExtensionManagerService");
            // The encrypted product key and the contact details are written only for a commercial
            // licence.
            if (InfoExtension.IsLicenceCommerciale)
            {
                grp.AjouterValeur(InfoExtension.CleProduitCommericalCrypted, "ExtensionIsProtected");
                grp.AjouterValeur(InfoExtension.CoordonneesContactExtension, nameof(InfoExtension.CoordonneesContactExtension));
            }
            grp.AjouterValeur(InfoExtension.NomExtension, nameof(InfoExtension.NomExtension));
            // The extension's inheritance level goes under 'GroupeUtilisateurs', and
            // ChargerTablesGenerique rebuilds a Heritage from it.
            grp.AjouterValeur(InfoExtension.Heritage.GetNiveauHeritage(), "GroupeUtilisateurs");
            //si c'est un export on n'enregistre pas le groupe etl
            if (args != EnumEnregistrerArgs.Export)
            {
                grp.Add(CreerGroupePourETL());
            }
        }


        private void EnregistrerGroupeDonnee(GroupePersistantDico grp, EnumEnregistrerArgs args)
        {
            // Tables receive the current save level before the predicates below test them.
            Tables.ForEach(ajouterHeritage);

            // Tables, joins, virtual links and queries are written only when IsWritableEnregistrer
            // holds, each list filtered by its level predicate.
            if (IsWritableEnregistrer())
                grp.AjouterFromList(args, Tables.Where(EstASauverTable).ToList(), nameof(Tables));
            if (IsWritableEnregistrer())
                grp.AjouterFromList(args, Jointures.Where(EstASauverJointure).ToList(), nameof(Jointures));
            if (IsWritableEnregistrer())
                grp.AjouterFromList(args, LiensVirtuels.Where(EstASauverLiensV).ToList(), nameof(LiensVirtuels));
            if (IsWritableEnregistrer())
                grp.AjouterFromList(args, Requetes.Where(EstASauverRequete).ToList(), nameof(Requetes));

            // Destination fields are always written, flattened into one list; ChargerParties
            // rebuilds the tree from each field's parent group key and IdChampPrecedent.
            List<ChampBase> champDests = ChampDestinations.EnumererArbreChamp().Where(EstASauverChampDest).ToList();
            grp.AjouterFromList(args, champDests, nameof(ChampDestinations));
            // Each filter tree is also flattened, one group per filter keyed by its Cle, and the
            // list is added even when no filter passes.
            GroupePersistantList grpList = grp.AjouterGroupeList(nameof(FiltreWhere));
            foreach (FiltreBase filtre in FiltreWhere.Enumerer().Where(EstASauverFiltre))
            {
                filtre.Enregistrer(grpList.AjouterGroupe(filtre.Cle), args);
            }

            grpList = grp.AjouterGroupeList(nameof(FiltreHaving));
            foreach (FiltreBase filtre in FiltreHaving.Enumerer().Where(EstASauverFiltreHaving))
            {
                filtre.Enregistrer(grpList.AjouterGroupe(filtre.Cle), args);
            }

            SauverLesSources(grp);
        }

        /// <summary>
        /// Set only by legacy loads (isChargerDepuisGray) and consumed by PostMigration.
        /// </summary>
        private string _ExportOwnerLoginImportExport;
        private bool _DroitPublicImportExport;

        /// <summary>
        /// Runs before ChargerParties. It first raises the inheritance level of every part already
        /// in memory, so those parts can later be told apart, by level, from what this load
        /// creates.
        /// </summary>
        private RetourAvecErreur ChargerTablesGenerique(GroupePersistantDico grp)
        {
            foreach (ChampBase champ in ChampDestinations.EnumererArbreChamp().ToList())
            {
                champ.Heritage.AugmenterHeritage();
                if (champ is Champ c && c.Obsolescence.IsObsolete)
                    c.Obsolescence.Heritage.AugmenterHeritage();
            }
            if (this.ConfigurationETL.DestinationETL is DestinationETLDW destinationDW)
                destinationDW.NomTableSQL?.Heritage.AugmenterHeritage();
            Jointures.ForEach(j => j.Heritage.AugmenterHeritage());
            LiensVirtuels.ForEach(l => l.Heritage.AugmenterHeritage());
            Requetes.ForEach(r => r.Heritage.AugmenterHeritage());
            if (FiltreWhere.Liste.Any())
                FiltreWhere.Enumerer().ForEach(f => f.Heritage.AugmenterHeritage());
            if (FiltreHaving.Liste.Any())
                FiltreHaving.Enumerer().ForEach(f => f.Heritage.AugmenterHeritage());
            if (Obsolescence.IsObsolete)
                Obsolescence.Heritage.AugmenterHeritage();
            // Legacy table and query lists are re-added under 'GardaniaTableList' and
            // 'GardaniaRequeteList', the alternate keys ChargerParties reads.
            if (grp.GetDonnee(nameof(TableTelbeZa.TableList)) is GroupePersistantDico sources)
            {
                var tablesSauve = new GroupePersistantDico("GardaniaTableList");
                foreach (var source in sources)
                {
                    tablesSauve.Add(source);
                }
                grp.Add(tablesSauve);
            }
            IsInclureSourceETL = grp.GetProprieteAndRemove(nameof(TableTelbeZa.ModeleSourcePourETL), ConstantePersistance.ROOT, false);
            ChargementETL = grp.GetProprieteAndRemove(nameof(TableTelbeZa.ChargerLeModeleParmi), EnumTexteInversionVentilation.Oui.GetString(), default(MyEnum.EnumChargementETL), ConvertChargementGrey);
            // ETL details may come from the nested ROOT group written by CreerGroupePourETL or
            // from flat legacy keys; the flat keys are read afterwards, so they win when both
            // exist.
            if (grp.GetDonnee(ConstantePersistance.ROOT) is GroupePersistantDico groupeDetailsDernierETL)
                ChargerDernierETLFromDico(groupeDetailsDernierETL);
            if (grp.Contains(nameof(DetailsDernierETL.DateDernierETL), nameof(DetailsDernierETL.DateDernierETL)))
                DetailsDernierETL.DateDernierETL = grp.GetProprieteDateTimeAndRemove(nameof(DetailsDernierETL.DateDernierETL), nameof(DetailsDernierETL.DateDernierETL));
            if (grp.Contains(nameof(DetailsDernierETL.DateDernierETLOk), nameof(DetailsDernierETL.DateDernierETLOk)))
            {
                DetailsDernierETL.DateDernierETLOk = grp.GetProprieteDateTimeAndRemove(nameof(DetailsDernierETL.DateDernierETLOk), nameof(DetailsDernierETL.DateDernierETLOk));
                // A flat OK date also becomes the data update date.
                DetailsDernierETL.DateDernierMiseAJourDonnees = DetailsDernierETL.DateDernierETLOk;
            }
            if (grp.Contains(nameof(IsReinitialiserETL)))
                IsReinitialiserETL = grp.GetProprieteAndRemove(nameof(IsReinitialiserETL), default(string), true);

            Description = grp.GetProprieteAndRemove(nameof(TableTelbeZa.DescriptionTableTelbeZa), default(string), string.Empty);
            IsVerrouilled = grp.GetProprieteAndRemove(nameof(TableTelbeZa.VerrouillerTableTelbeZa), default(string), false);
            if (grp.GetDonnee(nameof(TableTelbeZa.Queries)) is GroupePersistantDico requetesSauve)
            {
                var requetes = new GroupePersistantDico("GardaniaRequeteList");
                foreach (var requete in requetesSauve)
                {
                    requetes.Add(requete);
                }
                grp.Add(requetes);
            }
            // The SQL table name is always set, to an empty string when no 'NomTable' value
            // exists.
            ConfigurationETL.SetNomTableSQL(new ValeurHeritable<string>(grp.GetPropriete("NomTable", Constante.NAME, string.Empty)));

            if (grp.Contains("IndexFields"))
            {
                _ModelesDifferentsPourUnIdentifiantSQLFusion = grp.GetListAndRemove("IndexFields", default(string));
            }
            if (grp.Contains("ExtensionManagerService"))
            {
                // Decrypting and parsing the licence flag comes first, because it decides whether
                // the extension name and contact read here apply.
                var isLicenceCommercialeStr = MyDES.DeCrypter(grp.GetProprieteAndRemove("ExtensionManagerService", string.Empty), null);

                InfoExtension.IsLicenceCommerciale = bool.Parse(isLicenceCommercialeStr);
                InfoExtension.CleProduitCommericalCrypted = grp.GetProprieteAndRemove("ExtensionIsProtected", string.Empty);
                InfoExtension.CleProduit = MyDES.DeCrypter(InfoExtension.CleProduitCommericalCrypted, null);

                InfoExtension.NomExtension = grp.GetProprieteAndRemove(nameof(InfoExtension.NomExtension), string.Empty);
                InfoExtension.CoordonneesContactExtension = grp.GetProprieteAndRemove(nameof(InfoExtension.CoordonneesContactExtension), string.Empty);
            }

            if (grp.Contains("GroupeUtilisateurs"))
            {
                // Rebuilds the extension's inheritance from the saved level; when absent, the
                // current Heritage is kept.
                InfoExtension.Heritage = new Heritage(grp.GetProprieteAndRemove("GroupeUtilisateurs", 0));
            }

            // An extension with a product key whose inheritance is not locked is marked as created
            // by the client.
            if (!InfoExtension.Heritage.IsItemVerrouilled && !StringHelper.IsStringNullOrEmpty(InfoExtension.CleProduit))
            {
                InfoExtension.IsCreeParClient = true;
            }
            // Decides IsCharged, which Charger and ChargerParties consult right after this method
            // returns.
            IsCharged = !ItemProjetBase.IsPreChargement(grp);
            return RetourAvecErreur.OperationReussie;
        }

        private RetourAvecListErreur ChargerParties(GroupePersistantDico grp, EnumEnregistrerArgs args, bool isChargerDepuisGray)
        {
            // A model without identifier takes its NomComplet, so later identifier lookups and
            // generators have one to work with.
            if (string.IsNullOrEmpty(Identifiant))
                ((IIdentifiableModifiable)this).SetIdentifiant(NomComplet);

            if (IsWritableEnregistrer())
            {
                List<Table> tablesChargees = grp.GetListAndRemove<Table>(isChargerDepuisGray, args, nameof(Tables), "GardaniaTableList", d => FabriqueTable.CreateTable(d.Cle == "GardaniaTableDW" || d.Cle == "TableDW"));
                foreach (Table table in tablesChargees)
                {
                    // A loaded table with the identifier of an existing table replaces it: the old
                    // one is removed, its inheritance raised and copied to the new one, a DW OK
                    // date carried over, and new fields that existed in the old table get a raised
                    // level.
                    Table ancienneTable = Tables.FirstOrDefault(e => e.Identifiant == table.Identifiant);
                    if (ancienneTable != null)
                    {
                        Tables.Remove(ancienneTable);
                        ancienneTable.Heritage.AugmenterHeritage();
                        table.Heritage.Copy(ancienneTable.Heritage, CopyArgs.Defaut);
                        if (table is TableDW tableDW && ancienneTable is TableDW ancienneTableDW)
                            tableDW.DateDernierETLOk = ancienneTableDW.DateDernierETLOk;
                        List<ChampBase> anciensChamps = ancienneTable.Champs.EnumererArbreChamp().ToList();
                        table.Champs.EnumererArbreChamp()
                            .Where(c => anciensChamps.Any(ancien => ancien.Identifiant == c.Identifiant))
                            .ForEach(c => c.Heritage.AugmenterHeritage());
                    }
                    // Adding after the replacement step lets the new table's fields reach the
                    // cache and the old table's references be re-pointed below.
                    AjouterTable(table);
                    if (ancienneTable != null)
                    {
                        foreach (Champ champ in ChampDestinations.EnumererArbreChamp().OfType<Champ>())
                        {
                            // Destination field sources, filters, joins, virtual links and query
                            // table lists that referred to the old table are moved to the new one
                            // by identifier.
                            if (champ.ChampSource != null && champ.ChampSource.Owner == ancienneTable)
                                champ.ChampSource = table.GetChampByIdentifiant<Champ>(champ.ChampSource.Identifiant);
                        }
                        foreach (Filtre filtre in FiltreWhere.Enumerer().OfType<Filtre>())
                        {
                            ReAffecterChampFiltre(filtre);
                        }
                        foreach (Filtre filtre in FiltreHaving.Enumerer().OfType<Filtre>())
                        {
                            ReAffecterChampFiltre(filtre);
                        }
                        foreach (Jointure jointure in Jointures)
                        {
                            ReAffecterChampsLien(jointure);
                        }
                        foreach (Jointure lien in LiensVirtuels)
                        {
                            ReAffecterChampsLien(lien);
                        }
                        foreach (Requete requete in Requetes)
                        {
                            // The new table is appended to the query's lists, so it does not take
                            // the old table's position.
                            if (requete.Tables.Contains(ancienneTable))
                            {
                                requete.Tables.Remove(ancienneTable);
                                requete.Tables.Add(table);
                                requete.TablesHerited.Remove(ancienneTable);
                                requete.TablesHerited.Add(table);
                            }
                        }
                    }
                }

                if (IsModeleDW)
                {
                    // Warehouse models read per-table OK dates from the nested ROOT group,
                    // matching tables first by identifier, then by ModeleId; entries with no match
                    // are ignored.
                    GroupePersistantList grpTablesETL = grp.GetGroupeDicoAndRemove(ConstantePersistance.ROOT)?.GetGroupeListAndRemove(nameof(Tables));
                    if (grpTablesETL != null)
                    {
                        foreach (GroupePersistantDico groupeTable in grpTablesETL.OfType<GroupePersistantDico>())
                        {
                            string idTable = groupeTable.GetProprieteAndRemove(nameof(TableDW.OwnerIdBis), string.Empty);
                            TableDW tableDW = (TableDW)Tables.GetByIdentifiant(idTable);
                            if (tableDW == null)
                                tableDW = Tables.OfType<TableDW>().FirstOrDefault(e => e.ModeleId == idTable);
                            if (tableDW != null)
                                tableDW.DateDernierETLOk = groupeTable.GetProprieteDateTimeAndRemove(nameof(DetailsDernierETL.DateDernierETLOk));
                        }
                    }
                }

                if (IsCharged)
                {
                    // Joins and virtual links are appended; queries are merged with the existing
                    // ones by name.
                    Jointures.AddRange(grp.GetListAndRemove<Jointure>(isChargerDepuisGray, args, nameof(Jointures), "GardaniaJointureList", creerDepuisGroupe__ConstruireJointureDepuisGroupe));
                    LiensVirtuels.AddRange(grp.GetListAndRemove<Jointure>(isChargerDepuisGray, args, nameof(LiensVirtuels), "GardaniaLienVirtuelList", creerDepuisGroupe__ConstruireLiensVirtuelDepuisGroupe));
                    List<Requete> requetesChargees = grp.GetListAndRemove<Requete>(isChargerDepuisGray, args, nameof(Requetes), "GardaniaRequeteList", creerDepuisGroupe__ConstruireRequeteDepuisGroupe);
                    IEnumerable<string> nomsRequetesChargees = requetesChargees.Select(r => r.Nom);
                    // True when every existing query name is among the loaded ones; then loaded
                    // order wins. Example: existing [A, B], loaded [B', A', C']: B' goes to index
                    // 0, A' to 1, C' to 2, giving [B', A', C'].
                    bool isOrdreCharge = Requetes.All(r => nomsRequetesChargees.Contains(r.Nom));
                    foreach (Requete requete in requetesChargees)
                    {
                        Requete requeteExistante = NomHelper.GetByNomOrDefault(Requetes, requete.Nom);
                        if (requeteExistante != null)
                        {
                            // Otherwise a replacing query takes the existing one's position and
                            // new queries are appended.
                            int index = isOrdreCharge ? requetesChargees.IndexOf(requete) : Requetes.IndexOf(requeteExistante);
                            RetirerRequete(requeteExistante);
                            requete.Heritage.Copy(requeteExistante.Heritage, CopyArgs.Defaut);
                            foreach (Table tableHeritee in requeteExistante.TablesHerited.Where(t => !requete.TablesHerited.Contains(t)))
                            {
                                requete.TablesHerited.Add(tableHeritee);
                            }
                            Requetes.Insert(index, requete);
                        }
                        else if (isOrdreCharge)
                        {
                            Requetes.Insert(requetesChargees.IndexOf(requete), requete);
                        }
                        else
                        {
                            AjouterRequete(requete);
                        }
                    }
                }
            }
            // A pre-loaded model stops here with tables and, if any, joins and queries, but no
            // fields, filters or ETL configuration.
            if (!IsCharged)
                return new RetourAvecListErreur();

            GroupePersistantList grpChamps = grp.GetGroupeListAndRemove(nameof(ChampDestinations));
            // Legacy loads of non-warehouse models give every source field a new identifier built
            // from the table prefix and a name made unique across all tables so far.
            if (isChargerDepuisGray && !IsModeleDW)
            {
                List<Champ> champCree = new List<Champ>();
                foreach (Table table in Tables)
                {
                    foreach (Champ champ in table.Champs.EnumererArbreChamp().OfType<Champ>())
                    {
                        var nouveauNom = NomHelper.NouveauNom(champCree, champ.Nom, false, false, 1);
                        var id = GenerateurIdentifiant.GenererIdentifiant<IChampBase>(this, false, table.GetPrefixeIdentifiant() + nouveauNom, false, null, 6);
                        GenerateurIdentifiant.ModifierId<IChampBase>(this, champ, id, false);
                        champCree.Add(champ);
                    }
                }
            }
            // Falls back on the legacy list key when the current one is absent.
            if (grpChamps == null)
                grpChamps = grp.GetGroupeListAndRemove("GardaniaChampBIList");
            if (grpChamps != null)
            {
                // Existing groups are collected first and each loaded group is added as it comes,
                // so a field can attach to a group already present or loaded earlier in the list;
                // a parent listed later is not found and the field lands at the top level.
                List<ChampGroupe> champsGroupe = EnumererChampDest<ChampGroupe>().ToList();
                foreach (GroupePersistantDico groupe in grpChamps.OfType<GroupePersistantDico>())
                {
                    var champCreate = ChampBase.CreerChampBase(groupe, this, this is ModeleConso);
                    if (champCreate is ChampGroupe champGrp)
                        champsGroupe.Add(champGrp);
                    champCreate.Charger(groupe, args, isChargerDepuisGray);
                    // When the field has no identifier, the 'IdentifiantBis' value is applied
                    // through the generator.
                    if (string.IsNullOrEmpty(champCreate.Identifiant) && groupe.Contains(ConstantePersistance.ROOT, "IdentifiantBis"))
                        GenerateurIdentifiant.ModifierId<IChampBase>(this, champCreate, groupe.GetPropriete(ConstantePersistance.ROOT, "IdentifiantBis", string.Empty), false);

                    var idChampParentEtl = string.Empty;
                    if (groupe.Contains("GroupeSuivant", "GroupeETLID"))
                        idChampParentEtl = groupe.GetProprieteAndRemove("GroupeSuivant", "GroupeETLID");

                    var idPrecedent = champCreate.IdChampPrecedent;

                    ChampGroupe? groupeParentEtl = string.IsNullOrEmpty(idChampParentEtl)
                        ? null
                        : champsGroupe.GetByIdentifiant(idChampParentEtl);
                    champCreate.Parent = groupeParentEtl;
                    var champs = groupeParentEtl == null ? ChampDestinations : groupeParentEtl.Liste;
                    if (champCreate is Champ champCreeSource)
                    {
                        // A Champ already present at that level is updated instead of duplicated:
                        // it takes the loaded size, and the loaded obsolescence unless it is
                        // already obsolete; the loaded copy is dropped.
                        if (champs.GetByIdentifiant(champCreeSource.Identifiant) is Champ champDejaCree)
                        {
                            if (!champDejaCree.Obsolescence.IsObsolete)
                            {
                                champDejaCree.Obsolescence = champCreeSource.Obsolescence;
                            }
                            champDejaCree.Taille = champCreeSource.Taille;
                            continue;
                        }
                    }

                    // With no previous-field id the field goes after the last sibling with the
                    // same parent, or at index 0 when there is none; otherwise right after the
                    // named field. Example: [a, b, c] with IdChampPrecedent 'a' gives [a, new, b,
                    // c]; an unknown id gives IndexOf -1, so index 0.
                    if (string.IsNullOrEmpty(idPrecedent))
                    {
                        int indexDernierChampEnfantParent = champs.FindLastIndex(champ => champ.Parent == champCreate.Parent);
                        champs.Insert(indexDernierChampEnfantParent + 1, champCreate);
                    }
                    else
                    {
                        ChampBase champPrecedent = champs.GetByIdentifiant(idPrecedent);
                        int index = champs.IndexOf(champPrecedent);
                        champs.Insert(index + 1, champCreate);
                    }
                    AjouterChampChampsDest(champCreate);
                }
            }
            // Filters are loaded unless the builder flag is set with AvecETL; missing groups are
            // created first so the loader has a target.
            if (ChargementETL != MyEnum.EnumChargementETL.AvecETL || !_IsBuilderAndCo)
            {
                if (FiltreWhere == null)
                    FiltreWhere = new FiltreGroupe();
                if (FiltreHaving == null)
                    FiltreHaving = new FiltreGroupe();
                if (grp.GetGroupeListAndRemove(nameof(FiltreWhere), nameof(FiltreWhere.Liste)) is GroupePersistantList grp_FiltreWhere)
                {
                    Filtre.ChargerFiltreBase(this, FiltreWhere, grp_FiltreWhere, args, isChargerDepuisGray);
                }
                if (grp.GetGroupeListAndRemove(nameof(FiltreHaving), nameof(FiltreHaving.Liste)) is GroupePersistantList grp_FiltreHaving)
                {
                    Filtre.ChargerFiltreBase(this, FiltreHaving, grp_FiltreHaving, args, isChargerDepuisGray);
                }
            }


            // Each destination Champ is told that loading has finished. For a builder model with
            // AvecETL its formula text is emptied in its language and its calculation set to none.
            EnumererChampDest<Champ>().ForEach(champ =>
            {
                champ.OwnerChargementFini(isChargerDepuisGray);
                if (ChargementETL == MyEnum.EnumChargementETL.AvecETL && _IsBuilderAndCo)
                {
                    //Afin de mettre les formules de chaque champ, dont les champs consos qui n'ont pas de formule à cette étape
                    champ.TexteFormule.SetTexte(string.Empty, champ.TexteFormule.Langue, this);
                    champ.Calcul = EnumCalcul.Aucun;
                }
            });

            // The ETL configuration is loaded after the fields, so it can refer to them.
            ConfigurationETL.Charger(grp, args, isChargerDepuisGray);
            if (isChargerDepuisGray)
            {
                // Legacy loads keep the owner login and public-right flag for PostMigration, then
                // shift every table by the stored offsets. Example: DecalageHaut 20 moves a table
                // from Haut 100 to 120.
                _ExportOwnerLoginImportExport = grp.GetProprieteAndRemove(default(string), "OwnerLoginImportExport", default(string), s => s);
                _DroitPublicImportExport = grp.GetProprieteAndRemove<bool>(null, "DroitPublicImportExport", false);
                int decalageHaut = grp.GetProprieteAndRemove<int>("DecalageHaut", 0);
                int decalageGauche = grp.GetProprieteAndRemove<int>("DecalageGauche", 0);
                if (decalageGauche != 0 || decalageHaut != 0)
                {
                    foreach (Table table in Tables)
                    {
                        if (decalageHaut != 0)
                            table.Haut += decalageHaut;
                        if (decalageGauche != 0)
                            table.Gauche += decalageGauche;
                    }
                }
            }

            ConnexionBaseDeDonnee connexion = GetConnexionBaseDeDonneeParent();
            // On a consolidation connection, if no destination field is flagged IsDataBaseName,
            // the first whose formula text equals the DatabaseName formula in its language gets
            // the flag; at most one field is flagged.
            if (connexion != null && connexion.IsConsolidationDeConnexion)
            {
                List<Champ> champsDest = EnumererChampDest<Champ>().ToList();
                if (champsDest.All(c => !c.IsDataBaseName))
                {
                    foreach (Champ champ in champsDest)
                    {
                        if (champ.TexteFormule.TexteOrigine == FormuleBIHelper.GetTexteFormuleToString(FormuleBIHelper.GetTexteFormule(EnumFormule.DatabaseName, champ.TexteFormule.Langue)))
                        {
                            champ.IsDataBaseName = true;
                            break;
                        }
                    }
                }
            }
            if (IsWritableEnregistrer())
                ChargerLesSources(grp);

            // For commercial extensions the name is set from the model, then optional keys may
            // override it; 'ExtensionContact' is read after 'ExtensionCoordonnees', so it wins
            // when both exist.
            if (InfoExtension.IsLicenceCommerciale)
            {
                InfoExtension.SetNom(Nom);
                string cleNomExtension = "ExtensionNom";
                if (grp.Contains(cleNomExtension))
                    InfoExtension.NomExtension = grp.GetProprieteAndRemove(cleNomExtension, string.Empty);
                string cleCoordonnees = "ExtensionCoordonnees";
                if (grp.Contains(cleCoordonnees))
                    InfoExtension.CoordonneesContactExtension = grp.GetProprieteAndRemove(cleCoordonnees, string.Empty);
                string cleContact = "ExtensionContact";
                if (grp.Contains(cleContact))
                    InfoExtension.CoordonneesContactExtension = grp.GetProprieteAndRemove(cleContact, string.Empty);
            }
            return new RetourAvecListErreur();
        }


        /// <summary>
        /// Called at the end of Copy once the lists hold clones. It makes joins, links, destination
        /// fields, filters and queries point to this model, and re-points field references to this
        /// model's own tables by table and field identifier.
        /// </summary>
        private void Copier(Modele modeleCopier)
        {
            // Set through the field because the property setter would not be reached by copying
            // otherwise; loading rules later depend on it.
            _IsCharged = modeleCopier.IsCharged;
            foreach (Jointure item in Jointures)
            {
                item.ChangerOwner(this);
                ReAffecterChampsLien(item);
            }
            foreach (Jointure item in LiensVirtuels)
            {
                item.ChangerOwner(this);
                ReAffecterChampsLien(item);
            }

            foreach (ChampBase champ in ChampDestinations.EnumererArbreChamp())
            {
                champ.ChangeOwner(this, false);
                if ((champ is Champ champSource) && (champSource.ChampSource != null))
                {
                    // A field source whose clone cannot be found keeps pointing at the copied
                    // model's field.
                    Champ clone2 = GetChampByIdAndTable(champSource.ChampSource.Identifiant, champSource.ChampSource.Owner.Identifiant) as Champ;
                    if (clone2 != null)
                        champSource.ChampSource = clone2;
                }
            }
            foreach (var filtre in FiltreWhere.Enumerer().OfType<Filtre>())
            {
                filtre.ChangerOwner(this);
                ReAffecterChampFiltre(filtre);
            }

            foreach (var filtre in FiltreHaving.Enumerer().OfType<Filtre>())
            {
                filtre.ChangerOwner(this);
                ReAffecterChampFiltre(filtre);
            }
            foreach (Requete item in Requetes)
            {
                item.SetTableOwner(this);
            }

        }
        /// <summary>
        /// Obtenir le champ identifiant parent par rapport au champ donné
        /// </summary>
        /// <param name="champ"></param>
        /// <returns></returns>
        public string GetChampPositionDansParent(ChampBase champ)
        {
            // Returns the identifier of the sibling just before the field, or null for the first;
            // a field not in the list returns the last sibling's id. Example: [a, b, c] and field
            // b returns a's identifier, the same relation ChargerParties uses to place a field
            // after IdChampPrecedent.
            ChampBase champPrecedent = null;
            IEnumerable<ChampBase> champsParents = champ.Parent?.Liste ?? ChampDestinations;
            foreach (ChampBase prochainChamp in champsParents)
            {
                if (champ == prochainChamp)
                    return champPrecedent?.Identifiant;
                champPrecedent = prochainChamp;
            }
            return champPrecedent?.Identifiant;
        }


        public override ICopyable CreerInstance()
        {
            // Produces an empty model as the target of a copy.
            return new Modele();
        }
        public override RetourAvecListErreur Charger(GroupePersistantDico groupe, EnumEnregistrerArgs args, bool isChargerDepuisGray)
        {
            RetourAvecListErreur retour = new();
            // A base failure is returned at once and nothing of this class is loaded.
            RetourAvecListErreur resultat = base.Charger(groupe, args, isChargerDepuisGray);
            if (!resultat.IsOperationReussie)
            {
                return resultat;
            }
            // A failure here returns before the ETL details and properties are read.
            RetourAvecErreur resultatModeleDefinition = ChargerTablesGenerique(groupe);
            if (!resultatModeleDefinition.IsOperationReussie)
            {
                retour.Add(resultatModeleDefinition);
                return retour;
            }

            // The ETL details are always loaded; the configuration only for a fully loaded model.
            groupe.ChargerIEnregistrable(isChargerDepuisGray, args, this.DetailsDernierETL, nameof(DetailsDernierETL));
            if (IsCharged)
                groupe.ChargerIEnregistrable(isChargerDepuisGray, args, this.ConfigurationETL, string.Empty);

            // The translation source fields are read only for ExecutionTCPIP, matching the save
            // rules.
            if (groupe.Contains(nameof(Description)))
                Description = groupe.GetProprieteAndRemove(nameof(Description)).OterDiese();
            if (groupe.Contains(nameof(DescriptionAvantTraduction)) && args == EnumEnregistrerArgs.ExecutionTCPIP)
                DescriptionAvantTraduction = groupe.GetProprieteAndRemove(nameof(DescriptionAvantTraduction)).OterDiese();
            TexteSQL = groupe.GetProprieteAndRemove(nameof(TexteSQL), Constante.SQL_TEXT, string.Empty).OterDiese();
            IsTexteSQLDynamique = groupe.GetProprieteAndRemove(nameof(IsTexteSQLDynamique), Constante.AUTOMATIC_SQL_TEXT, true);
            IsDistinct = groupe.GetProprieteAndRemove(nameof(IsDistinct), default(string), false);
            // The name is assigned only when the key is present, so a missing name keeps the
            // current one.
            if (groupe.Contains(nameof(Nom), ConstantePersistance.NULL_MAISVIDER))
                Nom = groupe.GetProprieteAndRemove(nameof(Nom), ConstantePersistance.NULL_MAISVIDER);
            if (groupe.Contains(nameof(NomAvantTraduction)) && args == EnumEnregistrerArgs.ExecutionTCPIP)
                NomAvantTraduction = groupe.GetProprieteAndRemove(nameof(NomAvantTraduction));
            Documentation = groupe.GetProprieteAndRemove(nameof(Documentation), default(string), string.Empty).OterDiese();
            // The builder flag is read only when present; Enregistrer writes it only for
            // ExecutionTCPIP.
            if (groupe.Contains(nameof(_IsBuilderAndCo)))
                _IsBuilderAndCo = groupe.GetProprieteAndRemove<bool>(nameof(_IsBuilderAndCo), default(string), convert: default(Func<string, bool>));
            groupe.ChargerIEnregistrable(isChargerDepuisGray, args, Obsolescence, nameof(Obsolescence));

            // Errors from ChargerParties are appended; without them the returned list is empty.
            RetourAvecListErreur resultatParties = ChargerParties(groupe, args, isChargerDepuisGray);
            if (!resultatParties.IsOperationReussie)
            {
                retour.AddRange(resultatParties);
            }
            return retour;
        }

        public override void Enregistrer(GroupePersistantDico groupe, EnumEnregistrerArgs args)
        {
            base.Enregistrer(groupe, args);
            // The kind that Dossier.CreerModele reads back to create the model before loading it.
            groupe.AjouterValeur(this switch { ModeleRest => EnumGroupeOld.Rest, ModeleConso => EnumGroupeOld.Conso, ModeleFichier => GetTypeModele() switch { EnumTypeModele.Excel => EnumGroupeOld.Excel, EnumTypeModele.WebService => EnumGroupeOld.WebService, _ => EnumGroupeOld.Text }, _ => EnumGroupeOld.Modele }, EnumGroupeOld.Type, string.Empty);
            // Properties go first, then ETL details and configuration, scalar values, and finally
            // the data parts.
            EnregistrerGroupeProprietes(groupe, args);
            groupe.AjouterIEnregistrable(args, this.DetailsDernierETL, false, nameof(DetailsDernierETL));
            groupe.AjouterIEnregistrable(args, this.ConfigurationETL, false, string.Empty);

            //on ajoute pas si c'est Execution pour gagner (ne pas surcharger et préserver) leDescriptionAvantTraduction et NomAvantTraduction
            //Le principe c'est comme cela que si on a à réaenregistrer le modele en execution qu'il ne perde pas leur description et nom avant traduction
            if (args == EnumEnregistrerArgs.ExecutionTCPIP || string.IsNullOrEmpty(DescriptionAvantTraduction))
                groupe.AjouterValeur(Description.AjouterDiese(), nameof(Description), string.Empty);
            if (args == EnumEnregistrerArgs.ExecutionTCPIP)
                groupe.AjouterValeur(DescriptionAvantTraduction.AjouterDiese(), nameof(DescriptionAvantTraduction), string.Empty);
            if (args.IsIn(EnumEnregistrerArgs.Persistance, EnumEnregistrerArgs.Export) && !string.IsNullOrEmpty(DescriptionAvantTraduction))
                groupe.AjouterValeur(DescriptionAvantTraduction.AjouterDiese(), nameof(Description), string.Empty);

            groupe.AjouterValeur(TexteSQL.AjouterDiese(), nameof(TexteSQL), string.Empty);
            groupe.AjouterValeur(IsTexteSQLDynamique, nameof(IsTexteSQLDynamique), true);
            groupe.AjouterValeur(IsDistinct, nameof(IsDistinct), false);

            //on ajoute pas si c'est Execution pour gagner (ne pas surcharger et préserver) leDescriptionAvantTraduction et NomAvantTraduction
            //Le principe c'est comme cela que si on a à réaenregistrer le modele en execution qu'il ne perde pas leur description et nom avant traduction
            if (args == EnumEnregistrerArgs.ExecutionTCPIP || string.IsNullOrEmpty(NomAvantTraduction))
                groupe.AjouterValeur(Nom, nameof(Nom), string.Empty);
            if (args == EnumEnregistrerArgs.ExecutionTCPIP)
                groupe.AjouterValeur(NomAvantTraduction, nameof(NomAvantTraduction), string.Empty);
            if (args.IsIn(EnumEnregistrerArgs.Persistance, EnumEnregistrerArgs.Export) && !string.IsNullOrEmpty(NomAvantTraduction))
                groupe.AjouterValeur(NomAvantTraduction, nameof(Nom), string.Empty);

            groupe.AjouterValeur(Documentation.AjouterDiese(), nameof(Documentation), string.Empty);
            // The builder flag travels only in ExecutionTCPIP saves.
            if (args == EnumEnregistrerArgs.ExecutionTCPIP)
                groupe.AjouterValeur(_IsBuilderAndCo, nameof(_IsBuilderAndCo));

            // Obsolescence is written only when its inheritance level is one to save.
            if (Obsolescence.Heritage.IsNiveauAEnregistrer(NiveauHeritageAEnregistrer))
                groupe.AjouterIEnregistrable(args, Obsolescence, false, nameof(Obsolescence));

            EnregistrerGroupeDonnee(groupe, args);
        }

        public override void Copy(ICopyable elementACopier, CopyArgs copyArgs)
        {
            base.Copy(elementACopier, copyArgs);
            // A source that is not a Modele throws InterneException naming both types.
            if (elementACopier is not Modele modeleCopier)
                throw new InterneException(nameof(elementACopier) + "-" + elementACopier.GetType() + "-" + GetType());
            #region Table
            // ChargementETL is copied before the IsWritableEnregistrer checks below, while
            // _IsBuilderAndCo is copied only afterwards, so those checks combine the source's
            // loading mode with this instance's previous builder flag.
            ChargementETL = modeleCopier.ChargementETL;
            this.DetailsDernierETL.Copy(modeleCopier.DetailsDernierETL, copyArgs);
            IsReinitialiserETL = modeleCopier.IsReinitialiserETL;
            ConfigurationETL.Copy(modeleCopier.ConfigurationETL, copyArgs);


            IsInclureSourceETL = modeleCopier.IsInclureSourceETL;
            IsVerrouilled = modeleCopier.IsVerrouilled;
            Description = modeleCopier.Description;
            DescriptionAvantTraduction = modeleCopier.DescriptionAvantTraduction;
            #endregion Table

            #region Modele
            DescriptionAvantTraduction = modeleCopier.DescriptionAvantTraduction;
            TexteSQL = modeleCopier.TexteSQL;
            IsTexteSQLDynamique = modeleCopier.IsTexteSQLDynamique;
            IsDistinct = modeleCopier.IsDistinct;
            Zoom = modeleCopier.Zoom;
            Nom = modeleCopier.Nom;
            NomAvantTraduction = modeleCopier.NomAvantTraduction;
            NomAvantTraduction = modeleCopier.NomAvantTraduction;
            Documentation = modeleCopier.Documentation;

            // The list parts are copied only when this model is writable and the copy request is
            // not empty.
            if (IsWritableEnregistrer() && !copyArgs.IsVide) Cloneur.CopyList(this.Tables, modeleCopier.Tables, copyArgs);
            if (IsWritableEnregistrer() && !copyArgs.IsVide) Cloneur.CopyList(Jointures, modeleCopier.Jointures, copyArgs);
            if (IsWritableEnregistrer() && !copyArgs.IsVide) Cloneur.CopyList(LiensVirtuels, modeleCopier.LiensVirtuels, copyArgs);
            if (IsWritableEnregistrer() && !copyArgs.IsVide) FiltreWhere.Copy(modeleCopier.FiltreWhere, copyArgs);
            if (IsWritableEnregistrer() && !copyArgs.IsVide) FiltreHaving.Copy(modeleCopier.FiltreHaving, copyArgs);
            if (IsWritableEnregistrer() && !copyArgs.IsVide) Cloneur.CopyList(Requetes, modeleCopier.Requetes, copyArgs);
            #endregion Modele

            #region Table
            // Destination fields are copied whenever the request is not empty, whatever
            // IsWritableEnregistrer says.
            if (!copyArgs.IsVide) Cloneur.CopyList(ChampDestinations, modeleCopier.ChampDestinations, copyArgs);
            #endregion Table
            #region Modele Défintion

            _IsBuilderAndCo = modeleCopier._IsBuilderAndCo;
            Collaboratif.Copy(modeleCopier.Collaboratif, copyArgs);
            this.Obsolescence.Copy(modeleCopier.Obsolescence, copyArgs);
            this.InfoExtension.Copy(modeleCopier.InfoExtension, copyArgs);
            #endregion Modele Défintion
            // Must run last so the references it re-points find the clones made above.
            Copier(modeleCopier);
        }

        protected override void Initialiser()
        {
            // Replaces each list and sub-object with a new empty one, so references held to the
            // previous lists no longer follow the model.
            base.Initialiser();
            ChargementETL = MyEnum.EnumChargementETL.Automatique;
            this.DetailsDernierETL = new DetailsDernierETL();
            IsInclureSourceETL = false;
            IsVerrouilled = false;
            this.ConfigurationETL = new ConfigurationETL(this);
            Description = string.Empty;
            DescriptionAvantTraduction = string.Empty;
            DescriptionAvantTraduction = string.Empty;
            TexteSQL = string.Empty;
            IsTexteSQLDynamique = true;
            IsDistinct = false;
            Zoom = 1;
            Nom = string.Empty;
            NomAvantTraduction = string.Empty;
            NomAvantTraduction = string.Empty;
            Documentation = string.Empty;

            Tables = new List<Table>();
            Jointures = new List<Jointure>();
            LiensVirtuels = new List<Jointure>();
            FiltreWhere = new FiltreGroupe(ConstantePersistance.ROOT, null);
            FiltreHaving = new FiltreGroupe(ConstantePersistance.ROOT, null);
            Requetes = new List<Requete>();
            ChampDestinations = new List<ChampBase>();
            this.Obsolescence = new Obsolescence();
            this.InfoExtension = new InfoExtension();
        }
        #endregion Enregistrer Charger

        public override string Cle => nameof(Modele);

        private void ajouterHeritage(ChampBase champ)
        {
            // Adding a field only feeds the cache.
            AjouterChampDico(champ);
        }

        private void ajouterHeritage(Table table)
        {
            // Before saving, each table receives the model's level so it filters its own parts the
            // same way.
            table.SetNiveauAEnregistrer(NiveauHeritageAEnregistrer);
        }
        private bool EstASauverTable(Table table)
        {
            // At level 0 or below every table is saved; above, only tables whose own inheritance
            // level is positive.
            return NiveauHeritageAEnregistrer <= 0 || table.Heritage.GetNiveauHeritage() > 0;
        }
        private bool EstASauverJointure(Jointure jointure)
        {
            return jointure.Heritage.IsNiveauAEnregistrer(NiveauHeritageAEnregistrer);
        }
        private bool EstASauverLiensV(Jointure jointure)
        {
            return jointure.Heritage.IsNiveauAEnregistrer(NiveauHeritageAEnregistrer);
        }

        private bool EstASauverRequete(Requete requete)
        {
            // At level 0 every query is saved, whatever its own level.
            return requete.Heritage.IsNiveauAEnregistrer(NiveauHeritageAEnregistrer) || NiveauHeritageAEnregistrer == 0;
        }

        private bool EstASauverChampDest(ChampBase champ)
        {
            // The field decides for itself, using the same level the other predicates use.
            return champ.IsChampDestAEnregistrer(NiveauHeritageAEnregistrer);
        }

        private bool EstASauverFiltre(FiltreBase filtre)
        {
            return filtre.Heritage.IsNiveauAEnregistrer(NiveauHeritageAEnregistrer);
        }
        private bool EstASauverFiltreHaving(FiltreBase filtre)
        {
            return filtre.Heritage.IsNiveauAEnregistrer(NiveauHeritageAEnregistrer);
        }
        private Jointure creerDepuisGroupe__ConstruireJointureDepuisGroupe(GroupePersistantDico groupe)
        {
            // Creates an empty join owned by this model for GetListAndRemove to fill.
            return new Jointure(this);
        }
        private Jointure creerDepuisGroupe__ConstruireLiensVirtuelDepuisGroupe(GroupePersistantDico groupe)
        {
            // Builds virtual links through the same one-argument constructor as joins.
            return new Jointure(this);
        }

        private Requete creerDepuisGroupe__ConstruireRequeteDepuisGroupe(GroupePersistantDico groupe)
        {
            // Creates an empty, unnamed query owned by this model; ChargerParties then merges it
            // by name once it is loaded.
            return new Requete(this, string.Empty);
        }
    }
}
