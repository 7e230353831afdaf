/*
 * Defines the Protocol Buffers enumerations used by the RPC layer: database field value types,
 * connection kinds, recording contexts, file locations, licence results, execution commands,
 * progress states, audit sources and project item types. Each member's OriginalName attribute
 * holds its name as written in the .proto schema, and Protobuf reflection and JSON formatting use
 * that name rather than the C# member name. The two differ in casing for members such as
 * As400Natif. The numbers are what travels in the binary format, so changing a member's number
 * changes how data already encoded is read. Zero is the value an unset proto3 enum field reads as.
 */
#pragma warning disable 1591, 0612, 3021, 8981
#region Designer generated code

using pb = global::Google.Protobuf;
using pbc = global::Google.Protobuf.Collections;
using pbr = global::Google.Protobuf.Reflection;
using scg = global::System.Collections.Generic;
namespace TelbeZa.RPC {
#region Enums
/// <summary>
/// Texte, value 0, is what an unset field of this type decodes to.
/// </summary>
public enum EnumChampDatabaseProto {
  [pbr::OriginalName("Texte")] Texte = 0,
  [pbr::OriginalName("Entier")] Entier = 1,
  [pbr::OriginalName("Decimal")] Decimal = 2,
  [pbr::OriginalName("Date")] Date = 3,
  [pbr::OriginalName("Heure")] Heure = 4,
  [pbr::OriginalName("DateHeure")] DateHeure = 5,
  [pbr::OriginalName("Booleen")] Booleen = 6,
}

/// <summary>
/// Undefined at 0 is the default for an unset field; members run without gaps from 0 to 31, and a
/// number outside that range received from a peer is kept as a raw integer cast to this enum.
/// </summary>
public enum EnumConnexionProto {
  [pbr::OriginalName("Undefined")] Undefined = 0,
  [pbr::OriginalName("Fichier")] Fichier = 1,
  [pbr::OriginalName("AS400Natif")] As400Natif = 2,
  [pbr::OriginalName("AS400OleDB")] As400OleDb = 3,
  [pbr::OriginalName("Firebird")] Firebird = 4,
  [pbr::OriginalName("Informix")] Informix = 5,
  [pbr::OriginalName("Interbase")] Interbase = 6,
  [pbr::OriginalName("MySQL")] MySql = 7,
  [pbr::OriginalName("MariaDB")] MariaDb = 8,
  [pbr::OriginalName("ODBC")] Odbc = 9,
  [pbr::OriginalName("OleDB")] OleDb = 10,
  [pbr::OriginalName("Oracle")] Oracle = 11,
  [pbr::OriginalName("PostgreSQL")] PostgreSql = 12,
  [pbr::OriginalName("SQLServer")] Sqlserver = 13,
  [pbr::OriginalName("SQLite")] Sqlite = 14,
  [pbr::OriginalName("AccessOleDB")] AccessOleDb = 15,
  [pbr::OriginalName("ODBCFirebird")] Odbcfirebird = 16,
  [pbr::OriginalName("ODBCInterbase")] Odbcinterbase = 17,
  [pbr::OriginalName("ODBCMySQL")] OdbcmySql = 18,
  [pbr::OriginalName("ODBCMariaDB")] OdbcmariaDb = 19,
  [pbr::OriginalName("ODBCOracle")] Odbcoracle = 20,
  [pbr::OriginalName("ODBCSQLServer")] Odbcsqlserver = 21,
  [pbr::OriginalName("ODBCPostgreSQL")] OdbcpostgreSql = 22,
  [pbr::OriginalName("ODBCAS400")] Odbcas400 = 23,
  [pbr::OriginalName("ODBCSAPHana")] Odbcsaphana = 24,
  [pbr::OriginalName("HyperFileOleDB")] HyperFileOleDb = 25,
  [pbr::OriginalName("OracleClient")] OracleClient = 26,
  [pbr::OriginalName("WebService")] WebService = 27,
  [pbr::OriginalName("CDataRest")] CdataRest = 28,
  [pbr::OriginalName("CDataConnectCloud")] CdataConnectCloud = 29,
  [pbr::OriginalName("CDataOData")] CdataOdata = 30,
  [pbr::OriginalName("SQLiteNatif")] SqliteNatif = 31,
}

/// <summary>
/// EnregistrementData, value 0, is the default for an unset field.
/// </summary>
public enum EnumContexteEnregistrementProto {
  [pbr::OriginalName("EnregistrementData")] EnregistrementData = 0,
  [pbr::OriginalName("EnregistrementPage")] EnregistrementPage = 1,
  [pbr::OriginalName("EnregistrementFinETL")] EnregistrementFinEtl = 2,
}

/// <summary>
/// Messenger is 0 here, so an unset field reads as Messenger.
/// </summary>
public enum EnumEmplacementFichierProto {
  [pbr::OriginalName("Messenger")] Messenger = 0,
  [pbr::OriginalName("ConfigurationLocale")] ConfigurationLocale = 1,
}

/// <summary>
/// Reussie at 0 means an unset field reads as this member.
/// </summary>
public enum EnumErreurLicenceLocativesProto {
  [pbr::OriginalName("Reussie")] Reussie = 0,
  [pbr::OriginalName("OfflinePlus10Jours")] OfflinePlus10Jours = 1,
  [pbr::OriginalName("OfflineMoins10Jours")] OfflineMoins10Jours = 2,
  [pbr::OriginalName("LocationTermined")] LocationTermined = 3,
  [pbr::OriginalName("LocationMoins7Jours")] LocationMoins7Jours = 4,
}

/// <summary>
/// Numbers jump from 7 to 12, so 8 to 11 have no member here; such a value, if received, is held as
/// a bare integer and matches no named case in a switch.
/// </summary>
public enum EnumErreurLicenceProto {
  [pbr::OriginalName("Reussie")] Reussie = 0,
  [pbr::OriginalName("LoginMdpIncorrect")] LoginMdpIncorrect = 1,
  [pbr::OriginalName("PasDeCleLicence")] PasDeCleLicence = 2,
  [pbr::OriginalName("EmailPasRetrouve")] EmailPasRetrouve = 3,
  [pbr::OriginalName("ServeurIndisponible")] ServeurIndisponible = 4,
  [pbr::OriginalName("LicenceBloqued")] LicenceBloqued = 5,
  [pbr::OriginalName("LicenceDejaUtilised")] LicenceDejaUtilised = 6,
  [pbr::OriginalName("TouteSessionOccupe")] TouteSessionOccupe = 7,
  [pbr::OriginalName("Exception")] Exception = 12,
  [pbr::OriginalName("ProblemeVersion")] ProblemeVersion = 13,
  [pbr::OriginalName("ErreurVersion")] ErreurVersion = 14,
  [pbr::OriginalName("ErreurVersionServeur")] ErreurVersionServeur = 15,
  [pbr::OriginalName("DroitProduit")] DroitProduit = 16,
  [pbr::OriginalName("LicenceViewer")] LicenceViewer = 17,
  [pbr::OriginalName("IdpNonAccessible")] IdpNonAccessible = 18,
  [pbr::OriginalName("LoginInconnu")] LoginInconnu = 19,
  [pbr::OriginalName("ServeurNfrQueLocalhost")] ServeurNfrQueLocalhost = 20,
  [pbr::OriginalName("LicenceInactive")] LicenceInactive = 21,
  [pbr::OriginalName("LimiteProjetsDepassee")] LimiteProjetsDepassee = 22,
  [pbr::OriginalName("CompteIncorrect")] CompteIncorrect = 23,
}

/// <summary>
/// No member has the value 1, and Annuler is 0, so a message that never sets this field reads as
/// Annuler.
/// </summary>
public enum EnumEtatExecutionProto {
  [pbr::OriginalName("Annuler")] Annuler = 0,
  [pbr::OriginalName("Pause")] Pause = 2,
  [pbr::OriginalName("Reprendre")] Reprendre = 3,
}

/// <summary>
/// Inconnu at 0 is what an unset field decodes to; the other states are numbered 1 to 9 without
/// gaps.
/// </summary>
public enum EnumEtatProgressionProto {
  [pbr::OriginalName("Inconnu")] Inconnu = 0,
  [pbr::OriginalName("EnCours")] EnCours = 1,
  [pbr::OriginalName("Termine")] Termine = 2,
  [pbr::OriginalName("Probleme")] Probleme = 3,
  [pbr::OriginalName("TermineAvecProbleme")] TermineAvecProbleme = 4,
  [pbr::OriginalName("Erreur")] Erreur = 5,
  [pbr::OriginalName("TermineAvecErreur")] TermineAvecErreur = 6,
  [pbr::OriginalName("Annule")] Annule = 7,
  [pbr::OriginalName("EnPause")] EnPause = 8,
  [pbr::OriginalName("EnAttente")] EnAttente = 9,
}

/// <summary>
/// Messenger is 3 here but 0 in EnumEmplacementFichierProto, so the two members are not
/// interchangeable by number.
/// </summary>
public enum EnumExecutionTypeAuditProto {
  [pbr::OriginalName("BuilderCreation")] BuilderCreation = 0,
  [pbr::OriginalName("BuilderUpdate")] BuilderUpdate = 1,
  [pbr::OriginalName("BuilderZoom")] BuilderZoom = 2,
  [pbr::OriginalName("Messenger")] Messenger = 3,
  [pbr::OriginalName("Center")] Center = 4,
}

/// <summary>
/// Modele, value 0, is the default for an unset field.
/// </summary>
public enum EnumItemProjetTypeProto {
  [pbr::OriginalName("Modele")] Modele = 0,
  [pbr::OriginalName("Dossier")] Dossier = 1,
  [pbr::OriginalName("Connexion")] Connexion = 2,
  [pbr::OriginalName("Projet")] Projet = 3,
}

#endregion

}

#endregion Designer generated code
