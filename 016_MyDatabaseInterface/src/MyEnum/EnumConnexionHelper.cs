/*
 * Extension methods that group EnumConnexion values into database families, usually a native value
 * plus its ODBC variant. They also give a translated display label for each value and two filtered
 * lists of selectable connection types. Every predicate is a membership test through IsIn.
 * CreateConnexionSource lists all enum values except Undefined and Fichier. The two public list
 * methods filter that sequence by obsolescence and by core compatibility.
 */
using System.Collections.Generic;
using System.Linq;
using MyCore.FW.Attributes;
using MyCore.FW.Helper;
using MyException.FW;
using MyTranslation.FW;

namespace MyDatabase.Interface.MyEnum {
	public static partial class EnumConnexionHelper {
		/// <summary>
		/// True for native Firebird and its ODBC variant; IsIn does the membership test.
		/// </summary>
		public static bool IsFirebird(this EnumConnexion enumConnexion) {
			return enumConnexion.IsIn(EnumConnexion.Firebird, EnumConnexion.ODBCFirebird);
		}
		/// <summary>
		/// The ten ODBC values, including generic ODBC and ODBCSAPHana. ParametreBaseDeDonneeHelper
		/// uses this to apply its NaviFileOpen and DataSource rules.
		/// </summary>
		public static bool IsODBC(this EnumConnexion enumConnexion) {
			return enumConnexion.IsIn(EnumConnexion.ODBC,
			                          EnumConnexion.ODBCFirebird,
			                          EnumConnexion.ODBCInterbase,
			                          EnumConnexion.ODBCMySQL,
			                          EnumConnexion.ODBCMariaDB,
			                          EnumConnexion.ODBCOracle,
			                          EnumConnexion.ODBCSQLServer,
			                          EnumConnexion.ODBCPostgreSQL,
			                          EnumConnexion.ODBCAS400,
			                          EnumConnexion.ODBCSAPHana);
		}

		/// <summary>
		/// Attention renvoi true si c'est un Native PostgreSQL ou ODBCPostgreSQL (A la création PostgreSQL Natif n'existai pas !).
		/// </summary>
		public static bool IsPostgreSQL(this EnumConnexion enumConnexion) {
			return enumConnexion.IsIn(EnumConnexion.PostgreSQL, EnumConnexion.ODBCPostgreSQL);
		}

		public static bool IsMySQL(this EnumConnexion enumConnexion) {
			return enumConnexion.IsIn(EnumConnexion.MySQL, EnumConnexion.ODBCMySQL);
		}

		public static bool IsMariaDB(this EnumConnexion enumConnexion) {
			return enumConnexion.IsIn(EnumConnexion.MariaDB, EnumConnexion.ODBCMariaDB);
		}

		/// <summary>
		/// N'intègre pas  MyEnumConnexion.ODBC car problème d'EnumServeur mysterieux.
		/// </summary>
		public static bool IsOracle(this EnumConnexion enumConnexion) {
			return enumConnexion.IsIn(EnumConnexion.Oracle, EnumConnexion.OracleClient, EnumConnexion.ODBCOracle);
		}

		public static bool IsInterbase(this EnumConnexion enumConnexion) {
			return enumConnexion.IsIn(EnumConnexion.Interbase, EnumConnexion.ODBCInterbase);
		}

		/// <summary>
		/// Informix has no ODBC variant in this grouping, so this is a single equality test.
		/// </summary>
		public static bool IsInformix(this EnumConnexion enumConnexion) => enumConnexion == EnumConnexion.Informix;

		public static bool IsSQLServer(this EnumConnexion enumConnexion) => enumConnexion.IsIn(EnumConnexion.SQLServer, EnumConnexion.ODBCSQLServer);

		public static bool IsAS400(this EnumConnexion enumConnexion) => enumConnexion.IsIn(EnumConnexion.AS400Natif, EnumConnexion.AS400OleDB, EnumConnexion.ODBCAS400);

		public static bool IsAccess(this EnumConnexion enumConnexion) => enumConnexion == EnumConnexion.AccessOleDB;

		public static bool IsSQLite(this EnumConnexion enumConnexion) => enumConnexion.IsIn(EnumConnexion.SQLite, EnumConnexion.SQLiteNatif);

		/// <summary>
		/// CDataConnectCloud counts as CData here, but IsSupporteTestConnexionCData leaves it out.
		/// </summary>
		public static bool IsCData(this EnumConnexion enumConnexion) => enumConnexion.IsIn(EnumConnexion.CDataOData, EnumConnexion.CDataRest, EnumConnexion.CDataConnectCloud);

		public static bool IsCDataConnectCloud(this EnumConnexion enumConnexion) => enumConnexion == EnumConnexion.CDataConnectCloud;

		/// <summary>
		/// Obsolete types are removed from both GetConnexionsCompatiblesDW and
		/// GetConnexionsConfigurables.
		/// </summary>
		public static bool IsConnexionObsolete(this EnumConnexion enumConnexion) => enumConnexion.IsIn(EnumConnexion.AS400Natif, EnumConnexion.Informix, EnumConnexion.Interbase, EnumConnexion.ODBCInterbase, EnumConnexion.OracleClient);

		public static bool IsSupporteTestConnexionCData(this EnumConnexion enumConnexion) => enumConnexion.IsIn(EnumConnexion.CDataOData, EnumConnexion.CDataRest);

		/// <summary>
		/// Labels come from Traduction resources. Most ODBC variants call GetLibelle on their
		/// native value and then append " (" and the ODBC label; for example ODBCMySQL gives
		/// rs_MySQL + " (" + rs_ODBC. ODBCOracle and ODBCSAPHana use the resource strings directly
		/// instead.
		/// </summary>
		public static string GetLibelle(this EnumConnexion connexion) {
			switch (connexion) {
				case EnumConnexion.Undefined: return Traduction.rs_Undefined;
				case EnumConnexion.Fichier: return Traduction.rs_Fichier;
				case EnumConnexion.AS400Natif: return Traduction.rs_AS400;
				case EnumConnexion.AS400OleDB: return Traduction.rs_AS400OleDB;
				case EnumConnexion.Firebird: return Traduction.rs_Firebird;
				case EnumConnexion.Informix: return Traduction.rs_Informix;
				case EnumConnexion.Interbase: return Traduction.rs_Interbase;
				case EnumConnexion.MySQL: return Traduction.rs_MySQL;
				case EnumConnexion.MariaDB: return Traduction.rs_MariaDB;
				case EnumConnexion.ODBCFirebird: return GetLibelle(EnumConnexion.Firebird) + " (" + Traduction.rs_ODBC;
				case EnumConnexion.ODBCInterbase: return GetLibelle(EnumConnexion.Interbase) + " (" + Traduction.rs_ODBC;
				case EnumConnexion.ODBCMySQL: return GetLibelle(EnumConnexion.MySQL) + " (" + Traduction.rs_ODBC;
				case EnumConnexion.ODBCMariaDB: return GetLibelle(EnumConnexion.MariaDB) + " (" + Traduction.rs_ODBC;
				case EnumConnexion.ODBCOracle: return Traduction.rs_Oracle + " (" + Traduction.rs_ODBC;
				case EnumConnexion.ODBCPostgreSQL: return GetLibelle(EnumConnexion.PostgreSQL) + " (" + Traduction.rs_ODBC;
				case EnumConnexion.ODBCSQLServer: return GetLibelle(EnumConnexion.SQLServer) + " (" + Traduction.rs_ODBC;
				case EnumConnexion.ODBCSAPHana: return Traduction.rs_SAPHana + " (" + Traduction.rs_ODBC;
				case EnumConnexion.ODBC: return Traduction.rs_ODBC;
				case EnumConnexion.OleDB: return Traduction.rs_OleDB;
				case EnumConnexion.HyperFileOleDB: return Traduction.rs_HyperFileOleDB;
				case EnumConnexion.Oracle: return Traduction.rs_Oracle;
				case EnumConnexion.OracleClient: return Traduction.rs_OracleClient;
				case EnumConnexion.PostgreSQL: return Traduction.rs_PostgreSQL;
				case EnumConnexion.SQLServer: return Traduction.rs_SQLServer;
				case EnumConnexion.SQLiteNatif: return Traduction.rs_SQLiteNatif;
				case EnumConnexion.SQLite: return Traduction.rs_SQLite;
				case EnumConnexion.AccessOleDB: return Traduction.rs_AccessOleDB;
				case EnumConnexion.CDataRest: return Traduction.rs_Rest;
				case EnumConnexion.CDataOData: return Traduction.rs_OData;
				// The order is reversed for AS400: the ODBC label comes first, then the AS400Natif
				// label.
				case EnumConnexion.ODBCAS400: return Traduction.rs_ODBC + " (" + GetLibelle(EnumConnexion.AS400Natif);
				case EnumConnexion.CDataConnectCloud: return Traduction.rs_CDataConnectCloud;
				// Any value not listed above, such as a newly added enum member, throws instead of
				// returning a label.
				default: throw new System.ArgumentOutOfRangeException("MyEnumConnexion non géré !");
			}
		}

		/// <summary>
		/// Only Firebird, Interbase and their ODBC variants return false; every other value,
		/// Undefined included, returns true.
		/// </summary>
		public static bool IsSupporteRenommage(this EnumConnexion typeConnexion) {
			return !typeConnexion.IsIn(EnumConnexion.Firebird, EnumConnexion.Interbase,
			                             EnumConnexion.ODBCFirebird, EnumConnexion.ODBCInterbase) ;
		}

		/// <summary>
		/// Allow-list. AS400Natif, AS400OleDB, Informix, native Interbase, OleDB, HyperFileOleDB,
		/// AccessOleDB, CDataConnectCloud, Undefined and Fichier are not on it. ODBCInterbase and
		/// OracleClient are listed, even though IsConnexionObsolete also flags them.
		/// </summary>
		public static bool IsCompatibleCore(this EnumConnexion typeConnexion) {
			return typeConnexion.IsIn(EnumConnexion.Firebird,
			                          EnumConnexion.MySQL,
			                          EnumConnexion.MariaDB,
			                          EnumConnexion.Oracle,
			                          EnumConnexion.OracleClient,
			                          EnumConnexion.PostgreSQL,
			                          EnumConnexion.SQLServer,
			                          EnumConnexion.SQLite,
			                          EnumConnexion.SQLiteNatif,
			                          EnumConnexion.CDataRest,
			                          EnumConnexion.CDataOData,
			                          EnumConnexion.ODBC,
			                          EnumConnexion.ODBCFirebird,
			                          EnumConnexion.ODBCInterbase,
			                          EnumConnexion.ODBCMySQL,
			                          EnumConnexion.ODBCMariaDB,
			                          EnumConnexion.ODBCOracle,
			                          EnumConnexion.ODBCSQLServer,
			                          EnumConnexion.ODBCPostgreSQL,
			                          EnumConnexion.ODBCAS400,
			                          EnumConnexion.ODBCSAPHana
			                         );
		}

		/// <summary>
		/// A lazy iterator: it reads EnumHelper&lt;EnumConnexion&gt;.Values again each time it is
		/// enumerated and yields them in that order, minus the two excluded values.
		/// </summary>
		private static IEnumerable<EnumConnexion> CreateConnexionSource() {
			foreach (var connexion in EnumHelper<EnumConnexion>.Values) {
				if (connexion.IsIn(EnumConnexion.Undefined, EnumConnexion.Fichier)) {
					continue;
				}
				yield return connexion;
			}
		}

		/// <summary>
		/// Both conditions must hold. For example, ODBCInterbase passes IsCompatibleCore but is
		/// obsolete, so it is dropped. AS400OleDB is not obsolete but fails IsCompatibleCore, so it
		/// is dropped too.
		/// </summary>
		public static IEnumerable<EnumConnexion> GetConnexionsCompatiblesDW() {
			return CreateConnexionSource().Where((conn) => !conn.IsConnexionObsolete() && conn.IsCompatibleCore());
		}
		/// <summary>
		/// Only obsolescence is checked, so types that are not core-compatible, such as AS400OleDB,
		/// HyperFileOleDB and CDataConnectCloud, stay in the list.
		/// </summary>
		public static IEnumerable<EnumConnexion> GetConnexionsConfigurables() {
			return CreateConnexionSource().Where((conn) => !conn.IsConnexionObsolete());
		}
	}
}
