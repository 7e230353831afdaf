/*
 * Holds the settings of one database connection and answers dialect questions from them: its
 * connection type, a table of SQL syntax strings, its list of BaseDeDonnee entries and the custom
 * table names. Charger reads the plain settings from a GroupePersistantDico and sets IsCharged
 * from it. LoadPropertyWithContext then reads the type and the syntax in either of two layouts,
 * loads or creates the databases and fills syntax gaps from defaults. Enregistrer and SaveProperty
 * write the same keys back, with the syntax in the list layout when it is not empty. Many members
 * index BaseDeDonnees[0] or look up SyntaxeSQL by key, so they assume at least one database and
 * the needed syntax entries exist.
 */
using MyKernel.BI.Attribut;
using MyKernel.BI.BI.Interface;
using MyCore.FW.Helper;
using MyKernel.BI.BI.MyEnum;
using MyKernel.BI.BI.Helper;
using MyPersistance.FW.Persistance.Classe;
using MyPersistance.FW.Persistance.Interface;
using System.Collections.Generic;
using MyKernel.BI.Execution.Interface;
using System.Linq;
using System;
using MyCore.FW.Classe;
using MyDatabase.Interface.MyEnum;
using MyIdentity.BI.MyEditeur;
using System.Diagnostics;
using MyException.FW.Classe;

namespace MyKernel.BI.BI.Classe
{
	[DebuggerDisplay("Connexion Nom = {Nom}")]
	[ClasseAutomatized(Cle = "Connection", HasPostCharger = true, HasPreCharger = true, HasPostCopy = true, HasPreEnregistrer = true)]
	public partial class ConnexionBaseDeDonnee : ConnexionBase, IReadOnlyConnexion, ISyntaxeSQLOwner, IConnexionType, ICollaboratif
	{
		/// <summary>
		/// Name that marks the datawarehouse connection in IsDatawarehouse; the trailing space is
		/// part of the match, so "Base" alone does not count.
		/// </summary>
		public const string NOM_BASE_DEFAUT = "Base ";

		/// <summary>
		/// Same opening marker text that AjouterNomsDeLaVariableDansListe and
		/// FormaterNomTableAvecVariables search for in table names.
		/// </summary>
		public const string VARIABLE_DEBUT = "{var:";

		/// <summary>
		/// Closing marker matching VARIABLE_DEBUT; the parser takes the first "}" in the remaining
		/// text.
		/// </summary>
		public const string VARIABLE_FIN = "}";

		/// <summary>
		/// Read in Charger before LoadPropertyWithContext, so an empty stored value is still empty
		/// when the SQL Server parameter check runs; it is filled only at the end of loading.
		/// </summary>
		private string _versionDatabase;

		private EnumConnexion _connexionType;

		private bool _isAliasChamp;

		private bool _isActualiserTablesAutomatiquement;

		private int _delaiApresFermeture;

		private EnumCasseTablesChamps _casseChampTable;

		private Dictionary<EnumSyntaxeSQL, string> _listeSyntaxeSQL;

		private List<BaseDeDonnee> _baseDeDonnees;

		private List<string> _tablePersonnalisees;

		private bool _pooling;

		/// <summary>
		/// Chains to the named constructor with no name and no parent folder, so CreerInstance gets
		/// an object whose custom table list already exists.
		/// </summary>
		public ConnexionBaseDeDonnee()
			: this(null, null)
		{
		}

		public ConnexionBaseDeDonnee(string nom, Dossier parent)
			: base(parent)
		{
			Nom = nom;
			// Created here rather than in Initialiser, whose reset leaves this list alone.
			NomTablesPersonnalisees = new List<string>();
		}

		[ProprieteAutomatized(Cle = "VersionDatabase", ValeurParDefaut = "")]
		private string VersionDatabase
		{
			get
			{
				return _versionDatabase;
			}
			set
			{
				_versionDatabase = value;
			}
		}

		/// <summary>
		/// Not persisted through the attribute; SaveProperty writes it under "TypeConnexion" and
		/// LoadPropertyWithContext reads it from that key or its legacy alternatives.
		/// </summary>
		[ProprieteAutomatized(IsPersistant = false, ValeurParDefaut = "$EnumConnexion.Undefined$")]
		public EnumConnexion ConnexionType
		{
			get
			{
				return _connexionType;
			}
			set
			{
				_connexionType = value;
			}
		}

		[ProprieteAutomatized(Cle = "IsAliasField", CleGray = "IsAliasChamp", ValeurParDefaut = true)]
		public bool IsAliasChamp
		{
			get
			{
				return _isAliasChamp;
			}
			set
			{
				_isAliasChamp = value;
			}
		}

		/// <summary>
		/// True once two or more databases are attached; one database, or none, gives false.
		/// </summary>
		public bool IsConsolidationDeConnexion
		{
			get
			{
				return BaseDeDonnees.Count >= 2;
			}
		}

		[ProprieteAutomatized(Cle = "RefreshAutoTables", ValeurParDefaut = false)]
		public bool IsActualiserTablesAutomatiquement
		{
			get
			{
				return _isActualiserTablesAutomatiquement;
			}
			set
			{
				_isActualiserTablesAutomatiquement = value;
			}
		}

		[ProprieteAutomatized(Cle = "ClosingTime", ValeurParDefaut = -1)]
		public int DelaiApresFermeture
		{
			get
			{
				return _delaiApresFermeture;
			}
			set
			{
				_delaiApresFermeture = value;
			}
		}

		[ProprieteAutomatized(Cle = "TableFieldCasse", ValeurParDefaut = EnumCasseTablesChamps.Auto)]
		public EnumCasseTablesChamps CasseChampsTables
		{
			get
			{
				return _casseChampTable;
			}
			set
			{
				_casseChampTable = value;
			}
		}

		/// <summary>
		/// Excluded from automatic persistence and copying; SaveProperty writes it as a list, and
		/// LoadContextClone gives each copy its own dictionary.
		/// </summary>
		[ProprieteAutomatized(IsPersistant = false, IsCopyable = false, TypeDeCopie = EnumCasDeCopie.ListeDObjet)]
		public Dictionary<EnumSyntaxeSQL, string> SyntaxeSQL
		{
			get
			{
				return _listeSyntaxeSQL;
			}
			private set
			{
				_listeSyntaxeSQL = value;
			}
		}

		public IReadOnlyDictionary<EnumSyntaxeSQL, string> ReadOnlySyntaxeSQL
		{
			get
			{
				return SyntaxeSQL;
			}
		}

		/// <summary>
		/// Parses the TypeJointure syntax entry back into the enum; the dictionary indexer throws
		/// KeyNotFoundException when the entry is absent, and an unparsable value raises
		/// InterneException.
		/// </summary>
		public EnumTypeJointure GetTypeJointure
		{
			get
			{
				if (Enum.TryParse(SyntaxeSQL[EnumSyntaxeSQL.TypeJointure], out EnumTypeJointure valeur))
				{
					return valeur;
				}
				throw new InterneException("Erreur fatale : Impossible de parser la valeur en type 'EnumTypeJointure'");
			}
		}

		[ProprieteAutomatized(IsPersistant = false, TypeDeCopie = EnumCasDeCopie.ListeDObjet)]
		public List<BaseDeDonnee> BaseDeDonnees
		{
			get
			{
				return _baseDeDonnees;
			}
			private set
			{
				_baseDeDonnees = value;
			}
		}

		/// <summary>
		/// Throws ArgumentOutOfRangeException when no database is attached; loading with IsCharged
		/// set adds one if the list comes back empty.
		/// </summary>
		public IReadOnlyBaseDeDonnee GetPremiereBaseDeDonnees
		{
			get
			{
				return BaseDeDonnees[0];
			}
		}

		[ProprieteAutomatized(Cle = "PersonalTableNames", ValeurParDefaut = "", TypeDeCopie = EnumCasDeCopie.ListeDeTypeDeBase, IsInitialiser = false)]
		public List<string> NomTablesPersonnalisees
		{
			get
			{
				return _tablePersonnalisees;
			}
			private set
			{
				_tablePersonnalisees = value;
			}
		}

		/// <summary>
		/// Saved only for AccessOleDB connections, as the attribute condition and Enregistrer both
		/// require; for other types Charger falls back to true.
		/// </summary>
		[ProprieteAutomatized(Cle = "Pooling", ValeurParDefaut = true, ConditionEnregistrer = "ConnexionType == EnumConnexion.AccessOleDB")]
		private bool IsPoolingActive
		{
			get
			{
				return _pooling;
			}
			set
			{
				_pooling = value;
			}
		}

		/// <summary>
		/// Identity is by name alone: only a connection named exactly NOM_BASE_DEFAUT is treated as
		/// the datawarehouse.
		/// </summary>
		public override bool IsDatawarehouse
		{
			get
			{
				return Nom == NOM_BASE_DEFAUT;
			}
		}

		public override bool IsConnexionDatabase
		{
			get { return true; }
		}

		public ConnexionBaseDeDonnee GetConnexionClonedPourGenererShema(Modele modele)
		{
			return GetConnexionClonedPourRequete(modele, isGenerateSchema: true, isVoirLesDonneesBrutes: false, isRequeteETL: false);
		}

		public ConnexionBaseDeDonnee GetConnexionClonedPourRequete(Modele modele)
		{
			return GetConnexionClonedPourRequete(modele, isGenerateSchema: false, isVoirLesDonneesBrutes: false, isRequeteETL: false);
		}

		public ConnexionBaseDeDonnee GetConnexionClonedPourRequeteETL(Modele modele)
		{
			return GetConnexionClonedPourRequete(modele, isGenerateSchema: false, isVoirLesDonneesBrutes: false, isRequeteETL: true);
		}

		public ConnexionBaseDeDonnee GetConnexionClonedPourVoirLesDonneesBrutes(Modele modele)
		{
			return GetConnexionClonedPourRequete(modele, isGenerateSchema: false, isVoirLesDonneesBrutes: true, isRequeteETL: false);
		}

		/// <summary>
		/// All four public cloning entry points funnel here, varying only the three flags; the
		/// datawarehouse clone is returned as is, with no REST completion.
		/// </summary>
		private ConnexionBaseDeDonnee GetConnexionClonedPourRequete(Modele modele, bool isGenerateSchema, bool isVoirLesDonneesBrutes, bool isRequeteETL)
		{
			ConnexionBaseDeDonnee retour;
			// For ETL the child items in Liste are moved out while cloning, so the clone is taken
			// without them, then put back; the lock keeps other code that locks this instance from
			// running during that swap.
			if (isRequeteETL)
			{
				lock (this)
				{
					List<ItemProjetBase> listeBackup = new List<ItemProjetBase>(Liste);
					Liste.Clear();
					retour = Cloneur.Cloner(this);
					Liste.AddRange(listeBackup);
				}
			}
			else
			{
				retour = Cloneur.Cloner(this);
			}
			if (IsDatawarehouse)
			{
				return retour;
			}
			// For a REST model each cloned database must be a BaseDeDonneeCDataRest, or the cast
			// throws InvalidCastException; the model then fills the clone according to the schema
			// and raw-data flags.
			if (modele is ModeleRest varModeleRest)
			{
				foreach (BaseDeDonnee baseDeDonnee in retour.BaseDeDonnees)
				{
					varModeleRest.CompleterBaseDeDonneeClonedPourRequete((BaseDeDonneeCDataRest)baseDeDonnee, isGenerateSchema, isVoirLesDonneesBrutes);
				}
			}
			return retour;
		}

		public bool IsGroupByIndex
		{
			get
			{
				return IsOdbc();
			}
		}

		public bool IsOrderByIndex
		{
			get
			{
				return IsOdbc() || IsMySQL || IsMariaDB;
			}
		}

		public bool IsInnerJoin
		{
			get
			{
				// With a TypeJointure entry of Classic the result is false; with no TypeJointure
				// entry the second clause is true, so any non-Oracle connection then uses inner
				// joins.
				return (!IsOracle || GetTypeJointure != EnumTypeJointure.Oracle) && (!SyntaxeSQL.Any((KeyValuePair<EnumSyntaxeSQL, string> o) => o.Key == EnumSyntaxeSQL.TypeJointure) || GetTypeJointure != EnumTypeJointure.Classic);
			}
		}

		public bool IsIndexPrefixeTable
		{
			get
			{
				// Both AS400 and SQL Server types give true; every other type gives false.
				return IsAS400() || IsSQLServer;
			}
		}

		public bool IsParentheseJoin
		{
			get
			{
				return EnumConnexionHelper.IsAccess(ConnexionType);
			}
		}

		private bool IsOdbc()
		{
			return ConnexionType == EnumConnexion.Odbc;
		}

		public bool IsMySQL
		{
			get
			{
				return EnumConnexionHelper.IsMySQL(ConnexionType);
			}
		}

		public bool IsMariaDB
		{
			get
			{
				return EnumConnexionHelper.IsMariaDB(ConnexionType);
			}
		}

		public bool IsOracle
		{
			get
			{
				return EnumConnexionHelper.IsOracle(ConnexionType);
			}
		}

		public bool IsFirebird
		{
			get
			{
				return EnumConnexionHelper.IsFirebird(ConnexionType);
			}
		}

		public bool IsInterbase
		{
			get
			{
				return EnumConnexionHelper.IsInterbase(ConnexionType);
			}
		}

		public bool IsSQLServer
		{
			get
			{
				return EnumConnexionHelper.IsSQLServer(ConnexionType);
			}
		}

		private bool IsPostgreSQL()
		{
			return EnumConnexionHelper.IsPostgreSQL(ConnexionType);
		}

		private bool IsAS400()
		{
			return EnumConnexionHelper.IsAS400(ConnexionType);
		}

		public bool IsConnexionTypeDefini
		{
			get
			{
				return ConnexionType != EnumConnexion.Undefined;
			}
		}

		/// <summary>
		/// SQLServerOLEDB is accepted without looking at syntax; otherwise both binary sort
		/// delimiters must be present and not blank, and a missing key throws from the indexer.
		/// </summary>
		public bool IsOKPourTriBinaire
		{
			get
			{
				if (ConnexionType == EnumConnexion.SQLServerOLEDB)
				{
					return true;
				}
				if (string.IsNullOrWhiteSpace(SyntaxeSQL[EnumSyntaxeSQL.DelimTriBinG]))
				{
					return false;
				}
				if (string.IsNullOrWhiteSpace(SyntaxeSQL[EnumSyntaxeSQL.DelimTriBinD]))
				{
					return false;
				}
				return true;
			}
		}

		public bool IsTraductionFonctionSQL
		{
			get
			{
				return IsFirebird || IsInterbase || IsMySQL || IsMariaDB || IsOracle || IsPostgreSQL() || IsSQLServer;
			}
		}

		/// <summary>
		/// Collects variable names recursively from the first "{var:" to the first "}". For
		/// "T_{var:an}_{var:mois}" it takes indexes 2 to 9, keeps "{var:an", strips the marker to
		/// "an", then recurses on "_{var:mois}" and adds "mois".
		/// </summary>
		private static void AjouterNomsDeLaVariableDansListe(string nomTable, List<string> listeAAjouter)
		{
			// Both markers must be present, compared without regard to case; text with no variable
			// adds nothing and ends the recursion.
			if (nomTable.Contains("{var:", StringComparison.OrdinalIgnoreCase) && nomTable.Contains("}", StringComparison.OrdinalIgnoreCase))
			{
				int indexDebut = nomTable.IndexOf("{var:", StringComparison.OrdinalIgnoreCase);
				int indexFin = nomTable.IndexOf("}", StringComparison.OrdinalIgnoreCase);
				string clef = nomTable.Substring(indexDebut, indexFin - indexDebut);
				clef = clef.Remplacer("{var:", string.Empty, StringComparison.OrdinalIgnoreCase);
				clef = clef.Remplacer("}", string.Empty, StringComparison.OrdinalIgnoreCase);
				listeAAjouter.Add(clef);
				AjouterNomsDeLaVariableDansListe(nomTable.Substring(indexFin + 1), listeAAjouter);
			}
		}

		/// <summary>
		/// Checks names only against the first database's variables, so a missing database throws;
		/// the first unknown name stops the loop and returns a failure naming it, and a table name
		/// without variables succeeds.
		/// </summary>
		public RetourAvecErreur VerificationAppelsVariables(string nomTable)
		{
			List<string> listeClefVariables = new List<string>();
			AjouterNomsDeLaVariableDansListe(nomTable, listeClefVariables);
			foreach (string clef in listeClefVariables)
			{
				if (!BaseDeDonnees[0].Variables.ContainsKey(clef))
				{
					return new RetourAvecErreur(false, string.Format(MyTranslation.FW.Traduction.rs_LaVariableXExistePasDansConnexion, clef));
				}
			}
			return RetourAvecErreur.OperationReussie;
		}

		/// <summary>
		/// Resolves variables against the database passed in, not the first one, then optionally
		/// wraps the result in the table delimiters from SyntaxeSQL.
		/// </summary>
		public string FormaterNomTableAvecVariables(string nomTable, IReadOnlyBaseDeDonnee baseDeDonnee, bool isUtiliserDelimiteur = true)
		{
			List<string> listeClefVariables = new List<string>();
			// Upper-casing happens before the variable lookup, so keys are looked up in the
			// changed case and the literal "{var:" becomes "{VAR:"; the variable names and the
			// replacement both ignore case, so such names are still replaced.
			if (CasseChampsTables == EnumCasseTablesChamps.Majuscule)
			{
				nomTable = nomTable.ToUpper();
			}
			if (CasseChampsTables == EnumCasseTablesChamps.Minuscule)
			{
				nomTable = nomTable.ToLower();
			}
			AjouterNomsDeLaVariableDansListe(nomTable, listeClefVariables);
			// Each known key replaces its "{var:key}" occurrences without regard to case; a key
			// the database lacks is left in the text unchanged. For "T_{var:pays}" with pays set
			// to "FR" the result is "T_FR".
			string nomTableFormate = listeClefVariables.Aggregate(nomTable, delegate(string strSource, string clef)
			{
				if (baseDeDonnee.ReadOnlyVariables.TryGetValue(clef, out string value))
				{
					strSource = strSource.Remplacer("{var:" + clef + "}", value, StringComparison.OrdinalIgnoreCase);
				}
				return strSource;
			});
			if (isUtiliserDelimiteur)
			{
				return nomTableFormate.FormaterAvecDelimiteurs(SyntaxeSQL[EnumSyntaxeSQL.DelimTableG], SyntaxeSQL[EnumSyntaxeSQL.DelimTableD], true);
			}
			return nomTableFormate;
		}

		public IEnumerable<string> GetClesVariables()
		{
			// Returns null, not an empty sequence, when no database is attached.
			return BaseDeDonnees.FirstOrDefault()?.Variables.Keys;
		}

		/// <summary>
		/// Size chosen by connection type alone: 10 for the three AS400 types, 30 for Oracle ODBC
		/// and OLE DB, 31 for SQLServerOLEDB, 64 for AccessOleDB and 128 for any other type.
		/// </summary>
		public int GetTailleNomSQL()
		{
			switch (ConnexionType)
			{
			case EnumConnexion.AS400Odbc:
			case EnumConnexion.AS400OleDB:
			case EnumConnexion.AS400Jdbc:
				return 10;
			case EnumConnexion.OracleOdbc:
			case EnumConnexion.OracleOleDB:
				return 30;
			case EnumConnexion.SQLServerOLEDB:
				return 31;
			case EnumConnexion.AccessOleDB:
				return 64;
			default:
				return 128;
			}
		}

		/// <summary>
		/// Names of the databases whose table list holds the given full name, compared
		/// case-insensitively; an empty list means no database has it.
		/// </summary>
		public List<string> GetBaseDeDonneesContenantTable(string nomCompletTable)
		{
			return (from o in BaseDeDonnees
					where o.NomTables.Any((ItemTable t) => string.Equals(t.GetNomComplet(), nomCompletTable, StringComparison.OrdinalIgnoreCase))
					select o.Nom).ToList();
		}

		/// <summary>
		/// With the flag false only the first database is read, which throws when none is attached.
		/// DistinctBy keeps the first table seen for each full name, so earlier databases win on
		/// duplicates.
		/// </summary>
		public List<ItemTable> GetTables(bool isRecupererSurToutesLesBases)
		{
			List<BaseDeDonnee> listeDeBaseDeDonneesPourRecupererTables;
			if (!isRecupererSurToutesLesBases)
			{
				listeDeBaseDeDonneesPourRecupererTables = new List<BaseDeDonnee>();
				listeDeBaseDeDonneesPourRecupererTables.Add(BaseDeDonnees[0]);
			}
			else
			{
				listeDeBaseDeDonneesPourRecupererTables = BaseDeDonnees;
			}
			return (from o in listeDeBaseDeDonneesPourRecupererTables.SelectMany((BaseDeDonnee o) => o.NomTables)
					select o).DistinctBy((ItemTable x) => x.GetNomComplet()).ToList();
		}

		/// <summary>
		/// Null for the MySQL types and 65536 for every other type.
		/// </summary>
		public int? GetTailleRequeteMax()
		{
			if (IsMySQL)
			{
				return null;
			}
			return 65536;
		}

		/// <summary>
		/// Returns a composite format for String.Format with the parameter number as {0}. For
		/// number 3 Oracle gives ":INDP_3"; all other types give "PARAM3".
		/// </summary>
		public string GetFormatNomParametre()
		{
			if (IsFirebird)
			{
				return "PARAM{0}";
			}
			if (IsInterbase)
			{
				return "PARAM{0}";
			}
			if (IsMySQL || IsMariaDB)
			{
				return "PARAM{0}";
			}
			if (IsOracle)
			{
				return ":INDP_{0}";
			}
			if (IsPostgreSQL())
			{
				return "PARAM{0}";
			}
			if (IsSQLServer)
			{
				return "PARAM{0}";
			}
			return "PARAM{0}";
		}

		/// <summary>
		/// Firebird and Interbase give "ALTER"; all other types give "DROP".
		/// </summary>
		public string GetALTER_DROP()
		{
			if (IsFirebird || IsInterbase)
			{
				return "ALTER";
			}
			return "DROP";
		}

		/// <summary>
		/// Builds the column clause from the field and type names. With "NOM" and "VARCHAR(50)",
		/// MySQL or MariaDB gives "MODIFY COLUMN NOM VARCHAR(50)", SQL Server gives "ADD NOM
		/// VARCHAR(50)", and Firebird gives "ADD NOM TYPE VARCHAR(50)".
		/// </summary>
		public string GetALTER_COLUMN(string nomChamp, string nomType)
		{
			if (IsFirebird || IsInterbase)
			{
				return "ADD " + nomChamp + " TYPE " + nomType;
			}
			if (IsMySQL || IsMariaDB)
			{
				return "MODIFY COLUMN " + nomChamp + " " + nomType;
			}
			if (IsSQLServer)
			{
				return "ADD " + nomChamp + " " + nomType;
			}
			if (IsOracle)
			{
				return "MODIFY (" + nomChamp + " " + nomType;
			}
			if (IsPostgreSQL())
			{
				return "ADD " + nomChamp + " TYPE " + nomType;
			}
			return "ADD " + nomChamp + " TYPE " + nomType;
		}

		private Dictionary<EnumSyntaxeSQL, string> GetListeSyntaxeParDefaut()
		{
			// Variable handling is on only for SQLServerOLEDB whose first database has a non-empty
			// parameter set with Gestion_Variable equal to "True"; the null checks stop evaluation
			// before BaseDeDonnees[0] is read when the list is empty.
			bool gestionVariable = ConnexionType == EnumConnexion.SQLServerOLEDB && BaseDeDonnees.FirstOrDefault()?.Parametre != null && BaseDeDonnees[0].Parametre.Count > 0 && BaseDeDonnees[0].Parametre["Gestion_Variable"] == "True";
			return ParametreParDefautConnexionBdd.GetSyntaxeParDefaut(ConnexionType, gestionVariable);
		}

		public bool IsConnexionMultiLigne
		{
			get
			{
				// Only Odata and DB2ODBC count as multi-line connections.
				return ConnexionType.IsIn(new EnumConnexion[2]
				{
					EnumConnexion.Odata,
					EnumConnexion.DB2ODBC
				});
			}
		}

		public bool IsConnexionAS400PasOleDB
		{
			get
			{
				return ConnexionType.IsIn(EnumConnexion.AS400Odbc, EnumConnexion.AS400Jdbc);
			}
		}

		public bool IsCompatibleCore
		{
			get
			{
				return EnumConnexionHelper.IsCompatibleCore(ConnexionType);
			}
		}

		/// <summary>
		/// Sets IsCharged to the opposite of the pre-load test on the dictionary;
		/// LoadPropertyWithContext uses it to decide whether databases, custom tables and default
		/// syntax are loaded. It returns success in every case.
		/// </summary>
		private RetourAvecErreur LoadProperty(GroupePersistantDico dico)
		{
			IsCharged = !ItemProjetBase.IsPreChargement(dico);
			return RetourAvecErreur.OperationReussie;
		}

		/// <summary>
		/// Maps a provider name to a connection type. Exact lower-case names are tried first, and
		/// "sqloledb" yields the high-load type when pooling optimisation is asked. Substring
		/// checks then run in order, so any name containing "odb", including "odbc", returns OleDB
		/// before the Oracle and Odbc checks are reached.
		/// </summary>
		private static EnumConnexion GetConnexionType(string nomConnexion, bool isOptimisationPooling)
		{
			string nomConnexionToLower = nomConnexion.ToLower();
			switch (nomConnexionToLower)
			{
			case "accessjdbc":
				return EnumConnexion.AccessJDBC;
			case "as400jdbc":
				return EnumConnexion.AS400Jdbc;
			case "as400odbc":
				return EnumConnexion.AS400Odbc;
			case "accessodbc":
				return EnumConnexion.AccessODBC;
			case "db2odbc":
				return EnumConnexion.DB2ODBC;
			case "sqloledb":
				if (!isOptimisationPooling)
				{
					return EnumConnexion.SQLServerOLEDB;
				}
				return EnumConnexion.SQLServerOLEDBHighLoad;
			case "sqlserver":
				return EnumConnexion.SQLServerOLEDB;
			case "csv":
				return EnumConnexion.CSV;
			case "odb":
				return EnumConnexion.AccessOleDB;
			}
			if (nomConnexionToLower.Contains("oledb", StringComparison.OrdinalIgnoreCase) || nomConnexionToLower.Contains("odb", StringComparison.OrdinalIgnoreCase))
			{
				return EnumConnexion.OleDB;
			}
			if (nomConnexionToLower.Contains("netezza", StringComparison.OrdinalIgnoreCase))
			{
				return EnumConnexion.Netezza;
			}
			if (nomConnexionToLower.Contains("oracle", StringComparison.OrdinalIgnoreCase))
			{
				return EnumConnexion.OracleOdbc;
			}
			if (nomConnexionToLower.Contains("odbc", StringComparison.OrdinalIgnoreCase))
			{
				return EnumConnexion.Odbc;
			}
			return EnumConnexion.Undefined;
		}

		private RetourAvecListErreur LoadPropertyWithContext(GroupePersistantDico dico, EnumEnregistrerArgs args, bool isChargerDepuisGray)
		{
			// A connection loaded without an identifier gets a new GUID and is flagged modified,
			// so the identifier is written on the next save.
			if (string.IsNullOrEmpty(Identifiant))
			{
				((IIdentifiableModifiable)this).SetIdentifiant(Guid.NewGuid().ToString());
				IsModified = true;
			}
			// The type comes from "TypeConnexion" or the older "BaseConnexion" key, then from
			// "TypeLink"; Enum.Parse throws on a name the enum does not define.
			ConnexionType = dico.GetProprieteAndRemove("TypeConnexion", "BaseConnexion", EnumConnexion.Undefined, (string value) => (EnumConnexion)Enum.Parse(typeof(EnumConnexion), value));
			if (ConnexionType == EnumConnexion.Undefined)
			{
				ConnexionType = dico.GetProprieteAndRemove("TypeConnexion", "TypeLink", EnumConnexion.Undefined, (string value) => (EnumConnexion)Enum.Parse(typeof(EnumConnexion), value));
			}
			// The check runs before the syntax group is removed from the dictionary, because the
			// legacy "SyntaxeSQL" group is what triggers the case reset for Odata and ODB.
			if ((ConnexionType == EnumConnexion.Odata || ConnexionType == EnumConnexion.ODB) && dico.Contains("SyntaxeSQL"))
			{
				CasseChampsTables = EnumCasseTablesChamps.Auto;
			}
			// Legacy layout: one group of key and value pairs, added with Dictionary.Add, so a key
			// appearing twice throws ArgumentException.
			if (dico.GetDonneeAndRemove("SyntaxeSQL") is GroupePersistantDico groupeSyntaxeSQL)
			{
				foreach (ProprieteString donnee in groupeSyntaxeSQL)
				{
					if (donnee.Cle == "CodeNonEuropeen")
					{
						// "O" maps to Oracle and "I" to Informix; any other value, empty included,
						// maps to Classic.
						string valeur = (donnee.Valeur == "O" ? EnumTypeJointure.Oracle.ToString() : ((donnee.Valeur != "I") ? EnumTypeJointure.Classic.ToString() : EnumTypeJointure.Informix.ToString()));
						SyntaxeSQL.Add(EnumSyntaxeSQL.TypeJointure, valeur);
					}
					else if (!donnee.Cle.IsIn("IN_INFORMIX", "KeywordAllowedProcWithoutExec"))
					{
						// Keys IN_INFORMIX and KeywordAllowedProcWithoutExec are dropped.
						// IndicatorPrefix is stored under FormatDate, and every other key must
						// name an EnumSyntaxeSQL member.
						SyntaxeSQL.Add((donnee.Cle.Equals("IndicatorPrefix", StringComparison.OrdinalIgnoreCase)) ? EnumSyntaxeSQL.FormatDate : donnee.CleAsEnum<EnumSyntaxeSQL>(), donnee.Valeur);
					}
				}
				// Requires DelimDateG in the legacy group, or the indexer throws. For OracleOdbc
				// every comma in it becomes a hyphen.
				string delimDateG = SyntaxeSQL[EnumSyntaxeSQL.DelimDateG];
				if (ConnexionType == EnumConnexion.OracleOdbc && delimDateG.Contains(",", StringComparison.Ordinal))
				{
					SyntaxeSQL[EnumSyntaxeSQL.DelimDateG] = delimDateG.Remplacer(",", "-", StringComparison.OrdinalIgnoreCase);
				}
			}
			else
			{
				// Current layout, the one SaveProperty writes: a list of groups, each with an
				// IDSYNTAXE enum key and a PROPRIETE value; a group without IDSYNTAXE is skipped.
				GroupePersistantList liste = dico.GetGroupeListAndRemove("Get_Connexion_Syntaxe_SQL");
				if (liste != null)
				{
					foreach (GroupePersistantDico syntaxeGroupe in liste.OfType<GroupePersistantDico>())
					{
						EnumSyntaxeSQL? enumSyntaxe = null;
						string donnee2 = null;
						if (syntaxeGroupe.Contains("IDSYNTAXE"))
						{
							enumSyntaxe = syntaxeGroupe.GetProprieteAndRemove<EnumSyntaxeSQL>("IDSYNTAXE");
						}
						if (syntaxeGroupe.GetDonneeAndRemove("PROPRIETE") is ProprieteString propriete)
						{
							donnee2 = propriete.Valeur;
						}
						if (enumSyntaxe.HasValue)
						{
							// Join types saved as numbers are turned into enum names, so "1"
							// becomes the name of the member whose value is 1, matching what
							// GetTypeJointure parses.
							if (enumSyntaxe == EnumSyntaxeSQL.TypeJointure && donnee2.IsIn("1", "2", "0"))
							{
								donnee2 = ((EnumTypeJointure)int.Parse(donnee2)).ToString();
							}
							SyntaxeSQL.Add(enumSyntaxe.Value, donnee2);
						}
					}
					// Time delimiters default to the date delimiters when absent, which throws if
					// the date delimiter is missing too.
					if (!SyntaxeSQL.ContainsKey(EnumSyntaxeSQL.DelimTimeG))
					{
						SyntaxeSQL.Add(EnumSyntaxeSQL.DelimTimeG, SyntaxeSQL[EnumSyntaxeSQL.DelimDateG]);
					}
					if (!SyntaxeSQL.ContainsKey(EnumSyntaxeSQL.DelimTimeD))
					{
						SyntaxeSQL.Add(EnumSyntaxeSQL.DelimTimeD, SyntaxeSQL[EnumSyntaxeSQL.DelimDateD]);
					}
				}
			}
			if (IsCharged)
			{
				// Databases are built per group by connection type, which is why the type has to
				// be settled before this point.
				dico.GetListAndRemove(BaseDeDonnees, isChargerDepuisGray, args, "ListeOdbcBase", null, (GroupePersistantDico q) => BaseDeDonneeHelper.CreerBaseDeDonneeSelonTypeConnexion(string.Empty, ConnexionType));
				if (isChargerDepuisGray)
				{
					// A load from the Gray format has no separate database list, so one database
					// named after the connection is built from the same dictionary.
					BaseDeDonnee baseDeDonnee = new BaseDeDonnee(Nom, ConnexionType);
					baseDeDonnee.Charger(dico, args, true);
					BaseDeDonnees.Add(baseDeDonnee);
					// For the datawarehouse, a non-empty CorrigerNumericAvecPrecisionZero clears
					// one parameter chosen by type: itself for SQL Server OLE DB, Odata, ODB and
					// DB2, ForAdoNet for AccessJDBC, GestionParametre for OracleOdbc,
					// NumericZeroDecimal for the listed others. Types not listed are left as
					// loaded.
					if (IsDatawarehouse)
					{
						string valeurParametre;
						switch (ConnexionType)
						{
						case EnumConnexion.SQLServerOLEDB:
						case EnumConnexion.Odata:
						case EnumConnexion.ODB:
						case EnumConnexion.DB2ODBC:
							if (baseDeDonnee.Parametre.TryGetValue("CorrigerNumericAvecPrecisionZero", out valeurParametre) && !string.IsNullOrEmpty(valeurParametre))
							{
								baseDeDonnee.Parametre["CorrigerNumericAvecPrecisionZero"] = string.Empty;
							}
							break;
						case EnumConnexion.AccessJDBC:
							if (baseDeDonnee.Parametre.TryGetValue("CorrigerNumericAvecPrecisionZero", out valeurParametre) && !string.IsNullOrEmpty(valeurParametre))
							{
								baseDeDonnee.Parametre["ForAdoNet"] = string.Empty;
							}
							break;
						case EnumConnexion.OracleOdbc:
							if (baseDeDonnee.Parametre.TryGetValue("CorrigerNumericAvecPrecisionZero", out valeurParametre) && !string.IsNullOrEmpty(valeurParametre))
							{
								baseDeDonnee.Parametre["GestionParametre"] = string.Empty;
							}
							break;
						case EnumConnexion.OleDB:
						case EnumConnexion.MySQL:
						case EnumConnexion.MariaDB:
						case EnumConnexion.PostgreSQL:
						case EnumConnexion.Firebird:
						case EnumConnexion.Interbase:
						case EnumConnexion.OracleNhibernate:
						case EnumConnexion.AccessODBC:
						case EnumConnexion.AS400Jdbc:
						case EnumConnexion.SQLServerOdbc:
							if (baseDeDonnee.Parametre.TryGetValue("CorrigerNumericAvecPrecisionZero", out valeurParametre) && !string.IsNullOrEmpty(valeurParametre))
							{
								baseDeDonnee.Parametre["NumericZeroDecimal"] = string.Empty;
							}
							break;
						}
					}
				}
				// Access OLE DB databases receive their default parameters built with the pooling
				// flag read earlier in Charger.
				if (ConnexionType == EnumConnexion.AccessOleDB)
				{
					foreach (BaseDeDonnee bdd in BaseDeDonnees)
					{
						bdd.SetAddedDefaultParameters(IsPoolingActive);
					}
				}
				// Guarantees one database after a load, so BaseDeDonnees[0] is valid afterwards;
				// the CData types get their own database classes.
				if (BaseDeDonnees.Count == 0)
				{
					switch (ConnexionType)
					{
					case EnumConnexion.CDataRest:
						BaseDeDonnees.Add(new BaseDeDonneeCDataRest(Nom, EnumConnexion.CDataRest));
						break;
					case EnumConnexion.CloudConnect:
						BaseDeDonnees.Add(new BaseDeDonneeCDataConnectCloud(Nom));
						break;
					case EnumConnexion.CDataOData:
						BaseDeDonnees.Add(new BaseDeDonneeCDataOdata(Nom, EnumConnexion.CDataOData));
						break;
					default:
						BaseDeDonnees.Add(new BaseDeDonnee(Nom, ConnexionType));
						break;
					}
				}
				// Removes duplicates and empty names, then keeps only names equal, ignoring case,
				// to the short Nom of a table in any database; this must follow the database load
				// so the tables are known.
				List<string> listeTable = (from o in NomTablesPersonnalisees.Distinct()
										   where o != string.Empty
										   select o).ToList();
				NomTablesPersonnalisees.Clear();
				NomTablesPersonnalisees.AddRange(listeTable);
				List<ItemTable> listeDeBaseDejaChargeEtTypesDeBase = GetTables(isRecupererSurToutesLesBases: true);
				NomTablesPersonnalisees.RemoveAll((string nomTable) => !listeDeBaseDejaChargeEtTypesDeBase.Any((ItemTable typeBase) => nomTable.Equals(typeBase.Nom, StringComparison.OrdinalIgnoreCase)));
				// Defaults fill only keys the stored syntax lacks, so saved values win. They are
				// computed after the databases load so the first database's Gestion_Variable
				// parameter can be seen.
				foreach (KeyValuePair<EnumSyntaxeSQL, string> syntaxe in GetListeSyntaxeParDefaut())
				{
					if (!SyntaxeSQL.ContainsKey(syntaxe.Key))
					{
						SyntaxeSQL.Add(syntaxe.Key, syntaxe.Value);
					}
				}
			}
			// Applied to every SQL Server OLE DB load, charged or not, and only to databases that
			// already have parameters. Ordinary connections get "True" when the value is empty;
			// the datawarehouse gets "False" when the stored version is empty or starts with a
			// digit below 5, as with "4.2".
			if (ConnexionType == EnumConnexion.SQLServerOLEDB)
			{
				foreach (BaseDeDonnee item in BaseDeDonnees)
				{
					if (!IsDatawarehouse)
					{
						if (item.Parametre.Count > 0 && string.IsNullOrEmpty(item.Parametre["Gestion_Variable"]))
						{
							item.Parametre["Gestion_Variable"] = "True";
						}
					}
					else if (item.Parametre.Count > 0 && (string.IsNullOrEmpty(VersionDatabase) || int.Parse(VersionDatabase.Substring(0, 1)) < 5))
					{
						item.Parametre["Gestion_Variable"] = "False";
					}
				}
			}
			// Filled only after the check above, so a connection saved without a version is
			// treated as an old one during this load.
			if (string.IsNullOrEmpty(VersionDatabase))
			{
				VersionDatabase = Editeur.VersionComplete;
			}
			return new RetourAvecListErreur();
		}

		/// <summary>
		/// Gives the copy its own syntax dictionary, so later edits to one do not reach the other,
		/// and carries over the loaded state.
		/// </summary>
		private void LoadContextClone(ConnexionBaseDeDonnee source)
		{
			SyntaxeSQL = new Dictionary<EnumSyntaxeSQL, string>(source.SyntaxeSQL);
			IsCharged = source.IsCharged;
		}

		private void SaveProperty(GroupePersistantDico dico, EnumEnregistrerArgs args)
		{
			// An undefined type is not written, and Charger falls back to Undefined when the key
			// is missing.
			if (ConnexionType != EnumConnexion.Undefined)
			{
				dico.AjouterValeur(ConnexionType.ToString(), "TypeConnexion");
			}
			dico.AjouterFromList(args, BaseDeDonnees, "ListeOdbcBase");
			if (SyntaxeSQL.Count > 0)
			{
				// Syntax is written only in the list layout that LoadPropertyWithContext reads in
				// its second branch; an empty dictionary writes no group at all.
				GroupePersistantList groupeSyntaxe = dico.AjouterGroupeList("Get_Connexion_Syntaxe_SQL", SyntaxeSQL.Count);
				foreach (KeyValuePair<EnumSyntaxeSQL, string> pair in SyntaxeSQL)
				{
					GroupePersistantDico syntaxeItem = groupeSyntaxe.AjouterGroupe("SyntaxeSQL");
					syntaxeItem.AjouterValeur(pair.Key, "IDSYNTAXE");
					syntaxeItem.AjouterValeur(pair.Value, "PROPRIETE");
				}
			}
		}

		/// <summary>
		/// Non-CData connections are fully reset through Initialiser with their identifier restored
		/// afterwards. CData connections keep their type, syntax and custom table names, and lose
		/// their databases and the other settings.
		/// </summary>
		public void NettoyerPourExportSansParametresDeConnexion()
		{
			if (!EnumConnexionHelper.IsCData(ConnexionType))
			{
				string identifiant = Id.Id;
				Initialiser();
				((IIdentifiableModifiable)this).SetIdentifiant(identifiant);
				return;
			}
			VersionDatabase = string.Empty;
			IsAliasChamp = true;
			IsActualiserTablesAutomatiquement = false;
			DelaiApresFermeture = -1;
			CasseChampsTables = EnumCasseTablesChamps.Auto;
			BaseDeDonnees = new List<BaseDeDonnee>();
			IsPoolingActive = true;
			InfoExtension = new InfoExtension();
		}

		/// <summary>
		/// Each CData database is matched to a project token by its OAuth token id; ids with no
		/// token, or with a token of another type, leave the database unchanged.
		/// </summary>
		internal void AttachCDataTokens(Projet projet)
		{
			foreach (BaseDeDonneeCDataBase item in BaseDeDonnees.OfType<BaseDeDonneeCDataBase>())
			{
				TokenCData tokenOAuth = IdentifiableHelper.GetByIdentifiant(projet.Tokens, item.IdTokenOAuth) as TokenCData;
				if (tokenOAuth != null)
				{
					item.SetToken(Cloneur.Cloner(tokenOAuth));
				}
			}
		}

		public override ICopyable CreerInstance()
		{
			return new ConnexionBaseDeDonnee();
		}

		/// <summary>
		/// Steps run in a fixed order: the base load must succeed, IsCharged is set, the plain
		/// settings are read with defaults, then the context load uses all of them. The defaults
		/// given here match those in Enregistrer and Initialiser.
		/// </summary>
		public override RetourAvecListErreur Charger(GroupePersistantDico groupe, EnumEnregistrerArgs args, bool isChargerDepuisGray)
		{
			RetourAvecListErreur retour = new RetourAvecListErreur();
			RetourAvecListErreur retourAvecErreurBase = base.Charger(groupe, args, isChargerDepuisGray);
			if (!retourAvecErreurBase.IsOperationReussie)
			{
				return retourAvecErreurBase;
			}
			RetourAvecErreur r = LoadProperty(groupe);
			if (!r.IsOperationReussie)
			{
				retour.Add(r);
				return retour;
			}
			VersionDatabase = groupe.GetProprieteAndRemove("VersionDatabase", null, string.Empty);
			IsAliasChamp = groupe.GetProprieteAndRemove("IsAliasField", "IsAliasChamp", true);
			IsActualiserTablesAutomatiquement = groupe.GetProprieteAndRemove("RefreshAutoTables", null, false);
			DelaiApresFermeture = groupe.GetProprieteAndRemove("ClosingTime", null, -1);
			CasseChampsTables = groupe.GetProprieteAndRemove("TableFieldCasse", null, EnumCasseTablesChamps.Auto);
			// Filled before LoadPropertyWithContext, which then removes duplicates and names of
			// unknown tables from the list.
			groupe.FillIListAndRemove(NomTablesPersonnalisees, "PersonalTableNames");
			IsPoolingActive = groupe.GetProprieteAndRemove("Pooling", null, true);
			RetourAvecListErreur autreChargement = LoadPropertyWithContext(groupe, args, isChargerDepuisGray);
			if (!autreChargement.IsOperationReussie)
			{
				retour.AddRange(autreChargement);
			}
			return retour;
		}

		/// <summary>
		/// Each key is written with the same default that Charger uses when the key is missing.
		/// Pooling is written only for AccessOleDB, so other types read it back as true.
		/// </summary>
		public override void Enregistrer(GroupePersistantDico groupe, EnumEnregistrerArgs args)
		{
			base.Enregistrer(groupe, args);
			SaveProperty(groupe, args);
			groupe.AjouterValeur(VersionDatabase, "VersionDatabase", string.Empty);
			groupe.AjouterValeur(IsAliasChamp, "IsAliasField", true);
			groupe.AjouterValeur(IsActualiserTablesAutomatiquement, "RefreshAutoTables", false);
			groupe.AjouterValeur(DelaiApresFermeture, "ClosingTime", -1);
			groupe.AjouterValeur(CasseChampsTables, "TableFieldCasse", EnumCasseTablesChamps.Auto);
			groupe.AjouterFromIList(NomTablesPersonnalisees, "PersonalTableNames");
			if (ConnexionType == EnumConnexion.AccessOleDB)
			{
				groupe.AjouterValeur(IsPoolingActive, "Pooling", true);
			}
		}

		/// <summary>
		/// The base copy runs before the type check, so a wrong source type throws only after the
		/// inherited fields have been copied.
		/// </summary>
		public override void Copy(ICopyable elementACopier, CopyArgs copyArgs)
		{
			base.Copy(elementACopier, copyArgs);
			if (!(elementACopier is ConnexionBaseDeDonnee varConnexion))
			{
				throw new InterneException("Impossible de caster l'élément de type :" + elementACopier.GetType() + " en type " + GetType());
			}
			VersionDatabase = varConnexion.VersionDatabase;
			ConnexionType = varConnexion.ConnexionType;
			IsAliasChamp = varConnexion.IsAliasChamp;
			IsActualiserTablesAutomatiquement = varConnexion.IsActualiserTablesAutomatiquement;
			DelaiApresFermeture = varConnexion.DelaiApresFermeture;
			CasseChampsTables = varConnexion.CasseChampsTables;
			// Databases are copied into the existing list, while the custom table names get a new
			// list so the two objects do not share it.
			Cloneur.CopyList(BaseDeDonnees, varConnexion.BaseDeDonnees, copyArgs);
			NomTablesPersonnalisees = new List<string>(varConnexion.NomTablesPersonnalisees);
			IsPoolingActive = varConnexion.IsPoolingActive;
			LoadContextClone(varConnexion);
		}

		/// <summary>
		/// Resets every field to the same defaults as the attributes and as Charger, apart from
		/// NomTablesPersonnalisees, which is left as it was.
		/// </summary>
		protected override void Initialiser()
		{
			base.Initialiser();
			VersionDatabase = string.Empty;
			ConnexionType = EnumConnexion.Undefined;
			IsAliasChamp = true;
			IsActualiserTablesAutomatiquement = false;
			DelaiApresFermeture = -1;
			CasseChampsTables = EnumCasseTablesChamps.Auto;
			SyntaxeSQL = new Dictionary<EnumSyntaxeSQL, string>();
			BaseDeDonnees = new List<BaseDeDonnee>();
			IsPoolingActive = true;
		}

		/// <summary>
		/// Same key as the ClasseAutomatized attribute on the class.
		/// </summary>
		public override string Cle
		{
			get
			{
				return "Connection";
			}
		}
	}
}
