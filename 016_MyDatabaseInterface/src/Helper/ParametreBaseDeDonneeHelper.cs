/*
 * Classifies connection-string parameter names by connection type, so callers can tell whether a
 * value is a boolean, a password, the SSL mode, a file path, a host name or an ODBC data source.
 * Nearly every test is a case-insensitive ordinal comparison. The same key can mean different
 * things per type: "Data Source" is a file for SQLite and Access but a host name for SQL Server,
 * Firebird and Interbase. The predicates are independent, and a name that no rule matches gives
 * false.
 */
using System;
using System.Data.Common;
using System.Linq;
using MyCore.FW.Helper;
using MyDatabase.Interface.MyEnum;
using MyException.FW;
using MyException.FW.Classe;
using GalroVik.FW.Interface;
using MyTranslation.FW;

namespace MyDatabase.Interface.Helper {
	public static class ParametreBaseDeDonneeHelper {
		/// <summary>
		/// Only native SQLServer gets the Trusted_Connection and Integrated Security rules, so
		/// ("trusted_connection", ODBCSQLServer) returns false. NaviFileOpen is boolean for native
		/// AS400, AS400 OleDB and every ODBC type.
		/// </summary>
		public static bool IsParametreBooleen(string parametre, EnumConnexion connexion) {
			if (connexion == EnumConnexion.SQLServer) {
				if (string.Equals(parametre, "Trusted_Connection", StringComparison.OrdinalIgnoreCase)) {
					return true;
				}
				if (string.Equals(parametre, "Integrated Security", StringComparison.OrdinalIgnoreCase)) {
					return true;
				}
			}

			if (connexion.IsIn(EnumConnexion.AS400Natif, EnumConnexion.AS400OleDB) || connexion.IsODBC()) {
				if (string.Equals(parametre, "NaviFileOpen", StringComparison.OrdinalIgnoreCase)) {
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// Matches "Password" in any case for every connection type; the short form "Pwd" is
		/// reported separately by IsParametreSimplePassword.
		/// </summary>
		public static bool IsParametrePassword(string parametre) => string.Equals(parametre, "Password", StringComparison.OrdinalIgnoreCase);

		public static bool IsParametreSimplePassword(string parametre) => string.Equals(parametre, "Pwd", StringComparison.OrdinalIgnoreCase);

		/// <summary>
		/// Compared case-insensitively against ConstanteSSL.SSLMODE, so "sslmode" also matches.
		/// </summary>
		public static bool IsParametreSSLMode(string parametre) => string.Equals(parametre, ConstanteSSL.SSLMODE, StringComparison.OrdinalIgnoreCase);

		public static bool IsParametreFileOpen(string parametre, EnumConnexion connexion) {
			if (connexion.IsIn(EnumConnexion.SQLite, EnumConnexion.SQLiteNatif) && string.Equals(parametre, "Data Source", StringComparison.OrdinalIgnoreCase)) {
				return true;
			}

			// For Interbase and Firebird the file is given by "Database", while their "Data
			// Source" key counts as a host name in IsParametreHostname.
			if (connexion == EnumConnexion.Interbase && string.Equals(parametre, "Database", StringComparison.OrdinalIgnoreCase)) {
				return true;
			}

			if (connexion == EnumConnexion.Firebird && string.Equals(parametre, "Database", StringComparison.OrdinalIgnoreCase)) {
				return true;
			}

			if (connexion == EnumConnexion.AccessOleDB && string.Equals(parametre, "Data Source", StringComparison.OrdinalIgnoreCase)) {
				return true;
			}

			// Contains uses default, case-sensitive string equality here, unlike the other checks,
			// so "sslca" does not match while "SslCa" does. ODBCMySQL and ODBCMariaDB are not in
			// the IsIn list.
			if (connexion.IsIn(EnumConnexion.MySQL, EnumConnexion.MariaDB) && ConstanteSSL.LIST_SSL_FILES.Contains(parametre)) {
				return true;
			}
			return false;
		}

		/// <summary>
		/// The key spelling depends on the type: "DataSource" with no space for AS400Natif,
		/// Informix, MySQL, MariaDB and PostgreSQL, and "Data Source" for Firebird, Interbase,
		/// OleDB and SQLServer. ODBC types never match here.
		/// </summary>
		public static bool IsParametreHostname(string parametre, EnumConnexion connexion) {
			if (connexion == EnumConnexion.AS400Natif && string.Equals(parametre, "DataSource", StringComparison.OrdinalIgnoreCase)) {
				return true;
			}

			if (connexion == EnumConnexion.Firebird && string.Equals(parametre, "Data Source", StringComparison.OrdinalIgnoreCase)) {
				return true;
			}

			if (connexion == EnumConnexion.Informix && string.Equals(parametre, "DataSource", StringComparison.OrdinalIgnoreCase)) {
				return true;
			}

			if (connexion == EnumConnexion.Interbase && string.Equals(parametre, "Data Source", StringComparison.OrdinalIgnoreCase)) {
				return true;
			}

			if (connexion == EnumConnexion.MySQL && string.Equals(parametre, "DataSource", StringComparison.OrdinalIgnoreCase)) {
				return true;
			}

			if (connexion == EnumConnexion.MariaDB && string.Equals(parametre, "DataSource", StringComparison.OrdinalIgnoreCase)) {
				return true;
			}

			if (connexion == EnumConnexion.OleDB && string.Equals(parametre, "Data Source", StringComparison.OrdinalIgnoreCase)) {
				return true;
			}

			if (connexion == EnumConnexion.PostgreSQL && string.Equals(parametre, "DataSource", StringComparison.OrdinalIgnoreCase)) {
				return true;
			}

			if (connexion == EnumConnexion.SQLServer && string.Equals(parametre, "Data Source", StringComparison.OrdinalIgnoreCase)) {
				return true;
			}
			return false;
		}

		/// <summary>
		/// Separate from IsParametreHostname, whose rules never match ODBC types: for any ODBC
		/// variant, "DataSource" names the ODBC data source.
		/// </summary>
		public static bool IsParametreODBCDatasource(string parametre, EnumConnexion connexion) {
			if (connexion.IsODBC() && string.Equals(parametre, "DataSource", StringComparison.OrdinalIgnoreCase)) {
				return true;
			}
			return false;
		}
	}
}
