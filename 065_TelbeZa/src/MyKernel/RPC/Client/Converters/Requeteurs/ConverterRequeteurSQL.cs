/*
 * Maps the SQL querying side's data across the RPC boundary in both directions: table and field
 * metadata, descriptions keyed by a pair of strings, connection parameters and two enums. Results
 * travel as a protobuf oneof holding either a value or an error. ToProto picks one branch from
 * IsOperationReussie, and ToRetour reads RetourCase back, handing errors to IRetourAvecErreur and
 * proto-error converters defined in other classes. Outgoing lists and dictionaries go element by
 * element through the single-item ToProto methods, while incoming lists build each item inline.
 * Enums go through explicit switches, so every member that may cross must be listed in both
 * directions.
 */
using System;
using System.Collections.Generic;

using Google.Protobuf.WellKnownTypes;
using MyCore.FW.Helper;
using MyDatabase.Interface;
using MyDatabase.Interface.MyEnum;
using MyDatabase.Interface.Struct;
using MyException.FW.Classe;
using MyException.FW.Interface;
using TelbeZa.RPC;

using MyIdentity.Service.Converters;

namespace MyKernel.RPC.Client.Converters.Requeteurs
{
    /// <summary>
    /// Holds no state. Overloads are chosen by the receiver type, so the same ToProto or ToObjet
    /// name serves each pair of types.
    /// </summary>
    public static class ConverterRequeteurSQL
    {

        /// <summary>
        /// Unwraps a table-metadata reply. Valeur gives a list of MetaTable, and Erreur gives a
        /// typed result built from the transported error. A reply with neither branch set gives
        /// whatever RetourAvecErreurHelper.Create builds around null.
        /// </summary>
        public static RetourAvecErreur<List<MetaTable>> ToRetour(this RetourListMetaTableProto retourProto)
        {
            RetourAvecErreur<List<MetaTable>> retour;
            switch (retourProto.RetourCase)
            {
                case RetourListMetaTableProto.RetourOneofCase.Valeur:
                    // The List<MetaTable> is assigned straight to the result variable, which
                    // compiles only through an implicit conversion defined on RetourAvecErreur.
                    retour = retourProto.Valeur.ToObjet();
                    break;
                case RetourListMetaTableProto.RetourOneofCase.Erreur:
                    // The generic argument makes the error result the same type as the Valeur
                    // branch, so both branches fill one variable.
                    retour = retourProto.Erreur.ToRetour<List<MetaTable>>();
                    break;
                case RetourListMetaTableProto.RetourOneofCase.None:
                    // An empty oneof is not turned into an error here; the result is built around
                    // a null list.
                    retour = RetourAvecErreurHelper.Create<List<MetaTable>>(null);
                    break;
                default:
                    // Reached only for a RetourCase value outside the three generated cases. The
                    // exception names FaireRPC as its parameter and carries the whole message as
                    // the actual value.
                    throw new ArgumentOutOfRangeException("FaireRPC", retourProto, null);
            }
            return retour;
        }

        /// <summary>
        /// A null Liste leaves the result empty rather than null. Each item is built inline with
        /// the same Nom and Schema mapping as the single-item ToObjet below, so the two must change
        /// together.
        /// </summary>
        public static List<MetaTable> ToObjet(this ListMetaTableProto listeProto)
        {
            List<MetaTable> liste = new List<MetaTable>();
            listeProto.Liste?.ForEach(x => liste.Add(new MetaTable(x.Nom, x.Schema)));
            return liste;
        }

        /// <summary>
        /// Proto3 strings read as empty when unset, so a table sent without a schema arrives with
        /// an empty Schema, not null.
        /// </summary>
        public static MetaTable ToObjet(this MetaTableProto proto)
        {
            return new MetaTable(proto.Nom, proto.Schema);
        }







        /// <summary>
        /// Same three-way unwrapping as the table-metadata reply, applied to field metadata.
        /// </summary>
        public static RetourAvecErreur<List<MetaChamp>> ToRetour(this RetourListMetaChampProto retourProto)
        {
            RetourAvecErreur<List<MetaChamp>> retour;
            switch (retourProto.RetourCase)
            {
                case RetourListMetaChampProto.RetourOneofCase.Valeur:
                    retour = retourProto.Valeur.ToObjet();
                    break;
                case RetourListMetaChampProto.RetourOneofCase.Erreur:
                    retour = retourProto.Erreur.ToRetour<List<MetaChamp>>();
                    break;
                case RetourListMetaChampProto.RetourOneofCase.None:
                    retour = RetourAvecErreurHelper.Create<List<MetaChamp>>(null);
                    break;
                default:
                    throw new ArgumentOutOfRangeException("FaireRPC", retourProto, null);
            }
            return retour;
        }

        public static List<MetaChamp> ToObjet(this ListMetaChampProto proto)
        {
            List<MetaChamp> liste = new List<MetaChamp>();
            // Constructor arguments are positional (name, description, type, blob flag, size,
            // index flag, primary-key flag, SQL formula), so reordering MetaChamp's parameters
            // could silently swap values of the same type. Type goes through ToEnum, which throws
            // on an unlisted value and aborts the whole list.
            proto.Liste?.ForEach(x => liste.Add(new MetaChamp(x.Nom, x.Description, x.Type.ToEnum(), x.IsBlob, x.Taille, x.IsIndex, x.IsPrimaryKey, x.FormuleSQL)));
            return liste;
        }

        /// <summary>
        /// Single-item form of the mapping above; its argument order must stay identical to that
        /// one.
        /// </summary>
        public static MetaChamp ToObjet(this MetaChampProto proto)
        {
            return new MetaChamp(proto.Nom, proto.Description, proto.Type.ToEnum(), proto.IsBlob, proto.Taille, proto.IsIndex, proto.IsPrimaryKey, proto.FormuleSQL);
        }






        /// <summary>
        /// Unwraps a descriptions reply whose value is a dictionary keyed by a pair of strings,
        /// with the same Valeur, Erreur and None handling as the other ToRetour methods.
        /// </summary>
        public static RetourAvecErreur<Dictionary<Tuple<string, string>, string>> ToRetour(this RetourGetDescriptionsProto retourProto)
        {
            RetourAvecErreur<Dictionary<Tuple<string, string>, string>> retour;

            switch (retourProto.RetourCase)
            {
                case RetourGetDescriptionsProto.RetourOneofCase.Valeur:
                    retour = retourProto.Valeur.ToObjet();
                    break;
                case RetourGetDescriptionsProto.RetourOneofCase.Erreur:
                    retour = retourProto.Erreur.ToRetour<Dictionary<Tuple<string, string>, string>>();
                    break;
                case RetourGetDescriptionsProto.RetourOneofCase.None:
                    retour = RetourAvecErreurHelper.Create<Dictionary<Tuple<string, string>, string>>(null);
                    break;
                default:
                    throw new ArgumentOutOfRangeException("FaireRPC", retourProto, null);
            }

            return retour;
        }


        /// <summary>
        /// Wraps a descriptions result for sending. Exactly one oneof branch is set, so the
        /// receiving ToRetour sees Valeur on success and Erreur otherwise.
        /// </summary>
        public static RetourGetDescriptionsProto ToProto(this RetourAvecErreur<Dictionary<Tuple<string, string>, string>> objet)
        {
            RetourGetDescriptionsProto proto;
            // In the failure branch, the cast to IRetourAvecErreur selects the error converter
            // from another class. Without it, objet.ToProto() would bind back to this same method
            // and recurse.
            if (objet.IsOperationReussie)
                proto = new RetourGetDescriptionsProto()
                {
                    Valeur = objet.Retour.ToProto()
                };           
            else
                proto = new RetourGetDescriptionsProto()
                {
                    Erreur = ((IRetourAvecErreur)objet).ToProto()
                };

            return proto;
        }

        /// <summary>
        /// Rebuilds the dictionary from repeated key/value entries; a null Dico yields an empty
        /// dictionary.
        /// </summary>
        public static Dictionary<Tuple<string, string>, string> ToObjet(this GetDescriptionsProto proto)
        {
            Dictionary<Tuple<string, string>, string> description = new Dictionary<Tuple<string, string>, string>();
            // Tuple keys compare by their items. If two entries carry the same pair, for example
            // ("T","C") sent twice, Dictionary.Add throws ArgumentException.
            proto.Dico?.ForEach(x => description.Add(x.Key.ToObjet(), x.Value));
            return description;
        }


        /// <summary>
        /// Flattens the dictionary into repeated entries in its enumeration order. A null
        /// dictionary gives a message with no entries.
        /// </summary>
        public static GetDescriptionsProto ToProto(
            this Dictionary<Tuple<string, string>, string> objet)
        {
            List<DescriptionKeyValuePairProto> dico = new List<DescriptionKeyValuePairProto>();
            objet?.ForEach(x => dico.Add(x.ToProto()));
            // Repeated protobuf fields have no setter, so the collection initializer adds the
            // whole list to Dico instead of assigning it.
            return new GetDescriptionsProto()
            {
                Dico = { dico }
            };
        }

        public static DescriptionKeyValuePairProto ToProto(this KeyValuePair<Tuple<string, string>, string> objet)
        {
            // Value and both key items end up in protobuf string fields, whose setters reject
            // null. A null description or key item therefore throws ArgumentNullException here.
            return new DescriptionKeyValuePairProto()
            {
                Key = objet.Key.ToProto(),
                Value = objet.Value
            };
        }

        public static Tuple<string, string> ToObjet(this TupleStringStringProto proto)
        {
            // Unset proto strings read as empty, so the rebuilt Tuple never holds null items.
            return new Tuple<string, string>(proto.Item1, proto.Item2);
        }

        /// <summary>
        /// The deconstruction uses the Deconstruct extension for Tuple&lt;T1,T2&gt;, so the tuple
        /// must be non-null. Both items must be non-null too, because of the protobuf string
        /// setters.
        /// </summary>
        public static TupleStringStringProto ToProto(
            this Tuple<string, string> objet)
        {
            (string item1, string item2) = objet;
            return new TupleStringStringProto()
            {
                Item1 = item1,
                Item2 = item2
            };
        }



        /// <summary>
        /// Mirrors ToRetour for table lists. On success the list goes into Valeur; otherwise the
        /// error is converted through IRetourAvecErreur, the cast again keeping the call from
        /// binding back to this method.
        /// </summary>
        public static RetourListMetaTableProto ToProto(this RetourAvecErreur<List<MetaTable>> objet)
        {
            RetourListMetaTableProto proto;
            if (objet.IsOperationReussie)
                proto = new RetourListMetaTableProto()
                {
                    Valeur = objet.Retour.ToProto()
                };
            else
                proto = new RetourListMetaTableProto()
                {
                    Erreur = ((IRetourAvecErreur)objet).ToProto()
                };

            return proto;
        }

        /// <summary>
        /// A null list gives a message with an empty Liste. Each table goes through the single-item
        /// ToProto, and list order is kept.
        /// </summary>
        public static ListMetaTableProto ToProto(this List<MetaTable> liste)
        {
            List<MetaTableProto> protoListe = new List<MetaTableProto>();
            liste?.ForEach(x => protoListe.Add(x.ToProto()));
            return new ListMetaTableProto()
            {
                Liste = { protoListe }
            };
        }

        public static MetaTableProto ToProto(this MetaTable objet)
        {
            // Nom and Schema must be non-null, since protobuf string setters throw on null.
            return new MetaTableProto()
            {
                Nom = objet.Nom,
                Schema = objet.Schema,
            };
        }



        /// <summary>
        /// Same success/failure split as the table version, applied to field metadata.
        /// </summary>
        public static RetourListMetaChampProto ToProto(this RetourAvecErreur<List<MetaChamp>> objet)
        {
            RetourListMetaChampProto proto;
            if (objet.IsOperationReussie)
                proto = new RetourListMetaChampProto()
                {
                    Valeur = objet.Retour.ToProto()
                };
            else
                proto = new RetourListMetaChampProto()
                {
                    Erreur = ((IRetourAvecErreur)objet).ToProto()
                };

            return proto;
        }

        /// <summary>
        /// Converts each field in order through the single-item ToProto; a null list sends no
        /// entries.
        /// </summary>
        public static ListMetaChampProto ToProto(this List<MetaChamp> liste)
        {
            List<MetaChampProto> protoListe = new List<MetaChampProto>();
            liste?.ForEach(x => protoListe.Add(x.ToProto()));
            return new ListMetaChampProto()
            {
                Liste = { protoListe }
            };
        }

        public static MetaChampProto ToProto(this MetaChamp objet)
        {
            // Type is mapped through the field-type switch, so a type not listed there throws
            // before anything is sent. Description, Nom and FormuleSQL must be non-null for the
            // same protobuf reason.
            return new MetaChampProto()
            {
                Description = objet.Description,
                IsBlob = objet.IsBlob,
                IsIndex = objet.IsIndex,
                IsPrimaryKey = objet.IsPrimaryKey,
                Nom = objet.Nom,
                Taille = objet.Taille,
                Type = objet.Type.ToProto(),
                FormuleSQL = objet.FormuleSQL
            };
        }


        /// <summary>
        /// TimeOut is carried as a protobuf Duration through the well-known-types ToDuration
        /// conversion.
        /// </summary>
        public static ParametresConnexionProto ToProto(this ParametresConnexion paramConnexion)
        {
            return new ParametresConnexionProto()
            {
                ConnexionType = paramConnexion.ConnexionType.ToProto(),
                TimeOut = paramConnexion.TimeOut.ToDuration()
            };
        }

        /// <summary>
        /// TimeOut is a message field, and message fields read as null when absent. The sender must
        /// set it for ToTimeSpan to succeed.
        /// </summary>
        public static ParametresConnexion ToObjet(this ParametresConnexionProto paramConnexionProto)
        {
            return new ParametresConnexion(paramConnexionProto.ConnexionType.ToEnum(),
                paramConnexionProto.TimeOut.ToTimeSpan());
        }


        /// <summary>
        /// Maps connection kinds member by member instead of casting, so the two enums' numeric
        /// values need not match. A member without a case, such as a new EnumConnexion member not
        /// yet listed, throws ArgumentOutOfRangeException.
        /// </summary>
        public static EnumConnexionProto ToProto(this EnumConnexion enumConnexion)
        {
            switch (enumConnexion)
            {
                // Undefined is mapped like any other member, so it crosses the wire rather than
                // being rejected.
                case EnumConnexion.Undefined:
                    return EnumConnexionProto.Undefined;
                case EnumConnexion.Fichier:
                    return EnumConnexionProto.Fichier;
                case EnumConnexion.AS400Natif:
                    return EnumConnexionProto.As400Natif;
                case EnumConnexion.AS400OleDB:
                    return EnumConnexionProto.As400OleDb;
                case EnumConnexion.Firebird:
                    return EnumConnexionProto.Firebird;
                case EnumConnexion.Informix:
                    return EnumConnexionProto.Informix;
                case EnumConnexion.Interbase:
                    return EnumConnexionProto.Interbase;
                case EnumConnexion.MySQL:
                    return EnumConnexionProto.MySql;
                case EnumConnexion.MariaDB:
                    return EnumConnexionProto.MariaDb;
                case EnumConnexion.ODBC:
                    return EnumConnexionProto.Odbc;
                case EnumConnexion.OleDB:
                    return EnumConnexionProto.OleDb;
                case EnumConnexion.Oracle:
                    return EnumConnexionProto.Oracle;
                case EnumConnexion.PostgreSQL:
                    return EnumConnexionProto.PostgreSql;
                case EnumConnexion.SQLServer:
                    return EnumConnexionProto.Sqlserver;
                case EnumConnexion.SQLite:
                    return EnumConnexionProto.Sqlite;
                case EnumConnexion.SQLiteNatif:
                    return EnumConnexionProto.SqliteNatif;
                case EnumConnexion.AccessOleDB:
                    return EnumConnexionProto.AccessOleDb;
                case EnumConnexion.ODBCFirebird:
                    return EnumConnexionProto.Odbcfirebird;
                case EnumConnexion.ODBCInterbase:
                    return EnumConnexionProto.Odbcinterbase;
                case EnumConnexion.ODBCMySQL:
                    return EnumConnexionProto.OdbcmySql;
                case EnumConnexion.ODBCMariaDB:
                    return EnumConnexionProto.OdbcmariaDb;
                case EnumConnexion.ODBCOracle:
                    return EnumConnexionProto.Odbcoracle;
                case EnumConnexion.ODBCSQLServer:
                    return EnumConnexionProto.Odbcsqlserver;
                case EnumConnexion.ODBCPostgreSQL:
                    return EnumConnexionProto.OdbcpostgreSql;
                case EnumConnexion.ODBCAS400:
                    return EnumConnexionProto.Odbcas400;
                case EnumConnexion.ODBCSAPHana:
                    return EnumConnexionProto.Odbcsaphana;
                case EnumConnexion.HyperFileOleDB:
                    return EnumConnexionProto.HyperFileOleDb;
                case EnumConnexion.OracleClient:
                    return EnumConnexionProto.OracleClient;
                case EnumConnexion.WebService:
                    return EnumConnexionProto.WebService;
                case EnumConnexion.CDataRest:
                    return EnumConnexionProto.CdataRest;
                case EnumConnexion.CDataConnectCloud:
                    return EnumConnexionProto.CdataConnectCloud;
                case EnumConnexion.CDataOData:
                    return EnumConnexionProto.CdataOdata;
                // Also reached by an integer cast to EnumConnexion that names no member.
                default:
                    throw new ArgumentOutOfRangeException(nameof(enumConnexion), enumConnexion, null);
            }


        }

        /// <summary>
        /// Inverse of the switch above, and each case must pair with the same member there for
        /// values to survive a round trip. Proto3 keeps an unrecognised wire number as a raw enum
        /// value, which falls into default and throws.
        /// </summary>
        public static EnumConnexion ToEnum(this EnumConnexionProto enumConnexionProto)
        {
            switch (enumConnexionProto)
            {
                case EnumConnexionProto.Undefined:
                    return EnumConnexion.Undefined;
                case EnumConnexionProto.Fichier:
                    return EnumConnexion.Fichier;
                case EnumConnexionProto.As400Natif:
                    return EnumConnexion.AS400Natif;
                case EnumConnexionProto.As400OleDb:
                    return EnumConnexion.AS400OleDB;
                case EnumConnexionProto.Firebird:
                    return EnumConnexion.Firebird;
                case EnumConnexionProto.Informix:
                    return EnumConnexion.Informix;
                case EnumConnexionProto.Interbase:
                    return EnumConnexion.Interbase;
                case EnumConnexionProto.MySql:
                    return EnumConnexion.MySQL;
                case EnumConnexionProto.MariaDb:
                    return EnumConnexion.MariaDB;
                case EnumConnexionProto.Odbc:
                    return EnumConnexion.ODBC;
                case EnumConnexionProto.OleDb:
                    return EnumConnexion.OleDB;
                case EnumConnexionProto.Oracle:
                    return EnumConnexion.Oracle;
                case EnumConnexionProto.PostgreSql:
                    return EnumConnexion.PostgreSQL;
                case EnumConnexionProto.Sqlserver:
                    return EnumConnexion.SQLServer;
                case EnumConnexionProto.Sqlite:
                    return EnumConnexion.SQLite;
                case EnumConnexionProto.SqliteNatif:
                    return EnumConnexion.SQLiteNatif;
                case EnumConnexionProto.AccessOleDb:
                    return EnumConnexion.AccessOleDB;
                case EnumConnexionProto.Odbcfirebird:
                    return EnumConnexion.ODBCFirebird;
                case EnumConnexionProto.Odbcinterbase:
                    return EnumConnexion.ODBCInterbase;
                case EnumConnexionProto.OdbcmySql:
                    return EnumConnexion.ODBCMySQL;
                case EnumConnexionProto.OdbcmariaDb:
                    return EnumConnexion.ODBCMariaDB;
                case EnumConnexionProto.Odbcoracle:
                    return EnumConnexion.ODBCOracle;
                case EnumConnexionProto.Odbcsqlserver:
                    return EnumConnexion.ODBCSQLServer;
                case EnumConnexionProto.OdbcpostgreSql:
                    return EnumConnexion.ODBCPostgreSQL;
                case EnumConnexionProto.Odbcas400:
                    return EnumConnexion.ODBCAS400;
                case EnumConnexionProto.Odbcsaphana:
                    return EnumConnexion.ODBCSAPHana;
                case EnumConnexionProto.HyperFileOleDb:
                    return EnumConnexion.HyperFileOleDB;
                case EnumConnexionProto.OracleClient:
                    return EnumConnexion.OracleClient;
                case EnumConnexionProto.WebService:
                    return EnumConnexion.WebService;
                case EnumConnexionProto.CdataRest:
                    return EnumConnexion.CDataRest;
                case EnumConnexionProto.CdataConnectCloud:
                    return EnumConnexion.CDataConnectCloud;
                case EnumConnexionProto.CdataOdata:
                    return EnumConnexion.CDataOData;
                default:
                    throw new ArgumentOutOfRangeException(nameof(enumConnexionProto), enumConnexionProto, null);
            }
        }

        /// <summary>
        /// Field types use the same explicit pairing as connection kinds; a type without a case
        /// cannot be sent.
        /// </summary>
        public static EnumChampDatabaseProto ToProto(this MyDatabase.Interface.MyEnum.EnumChampDatabase enumChampDatabase)
        {
            switch (enumChampDatabase)
            {
                case EnumChampDatabase.Texte:
                    return EnumChampDatabaseProto.Texte;
                case EnumChampDatabase.Entier:
                    return EnumChampDatabaseProto.Entier;
                case EnumChampDatabase.Decimal:
                    return EnumChampDatabaseProto.Decimal;
                case EnumChampDatabase.Date:
                    return EnumChampDatabaseProto.Date;
                case EnumChampDatabase.Heure:
                    return EnumChampDatabaseProto.Heure;
                case EnumChampDatabase.DateHeure:
                    return EnumChampDatabaseProto.DateHeure;
                case EnumChampDatabase.Booleen:
                    return EnumChampDatabaseProto.Booleen;
                default:
                    throw new ArgumentOutOfRangeException(nameof(enumChampDatabase), enumChampDatabase, null);
            }
        }

        /// <summary>
        /// Inverse mapping applied when field metadata arrives. An unknown wire value throws, which
        /// fails the whole MetaChamp list conversion.
        /// </summary>
        public static EnumChampDatabase ToEnum(this EnumChampDatabaseProto enumChampDatabaseProto)
        {
            switch (enumChampDatabaseProto)
            {
                case EnumChampDatabaseProto.Texte:
                    return EnumChampDatabase.Texte;
                case EnumChampDatabaseProto.Entier:
                    return EnumChampDatabase.Entier;
                case EnumChampDatabaseProto.Decimal:
                    return EnumChampDatabase.Decimal;
                case EnumChampDatabaseProto.Date:
                    return EnumChampDatabase.Date;
                case EnumChampDatabaseProto.Heure:
                    return EnumChampDatabase.Heure;
                case EnumChampDatabaseProto.DateHeure:
                    return EnumChampDatabase.DateHeure;
                case EnumChampDatabaseProto.Booleen:
                    return EnumChampDatabase.Booleen;
                default:
                    throw new ArgumentOutOfRangeException(nameof(enumChampDatabaseProto), enumChampDatabaseProto, null);
            }
        }
    }





}
