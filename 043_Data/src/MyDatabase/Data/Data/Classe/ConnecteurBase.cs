using MyCore.FW.Classe;
using MyCore.FW.Helper;
using MyDatabase.Data.Config;
using MyDatabase.Interface;
using MyDatabase.Interface.Classe;
using MyDatabase.Interface.MyEnum;
using MyException.FW.Classe;
using MyException.FW.Interface;
using GalroVik.FW.Helper;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Linq;

namespace MyDatabase.Data.Data.Classe;

public abstract partial class ConnecteurBase : ConnecteurSimpleBase, IConnecteurBase
{
    protected const string _MODE = "Mode";
    protected const string _ROLE_NAME = "RoleName";
    protected const string _INDEX_COLUMNS = "IndexColumns";
    protected const string _INDEXES = "Indexes";
    protected const string _TABLES = "Tables";
    protected const string _VIEWS = "Views";
    protected const string _PRIMARY = "PRIMARY";
    protected const string _INDEX_NAME = "INDEX_NAME";
    protected const string _COLUMNS = "Columns";
    protected const int _TAILLE_TEXTE_VALEUR_PAR_DEFAUT = 60;
    protected readonly EnumConnexion _TypeConnexion;
    protected Action<ParametresExecuteReaderToMetaChamps>? _GetMetaChampDerniereChance;

    protected abstract DbDataAdapter CreerDbDataAdapter();

    protected abstract DbCommandBuilder CreerDbCommandBuilder();

    protected ConnecteurBase(EnumConnexion typeConnexion)
    {
        _TypeConnexion = typeConnexion;
    }

    protected virtual bool IsTableSysteme(DataTable schema, DataRow myField)
    {
        return false;
    }

    protected virtual string GetSchemaTable(DataRow myField, EnumSchema enumSchema)
    {
        return string.Empty;
    }

    protected virtual string GetTableName(EnumSchema enumSchema)
    {
        return "SchemaName";
    }

    protected MetaTable GetMetaTable(DataRow myField, EnumSchema enumSchema)
    {
        return new MetaTable(
            (string)myField[GetTableName(enumSchema)],
            GetSchemaTable(myField, enumSchema));
    }

    public RetourAvecErreur<List<MetaTable>> GetMetaTables(bool withTablesClassique, bool withTablesSystem)
    {
        using RetourAvecErreurDisposable<DbConnection> retourConnexion = OuvrirConnexion();
        if (!retourConnexion.IsOperationReussie) return retourConnexion.ToRetour<List<MetaTable>>();
        DbConnection connexion = retourConnexion.Retour!;
        List<MetaTable> metaTables = GetMetaTables(connexion, withTablesClassique, withTablesSystem);
        if (!IsRecupererViews())
        {
            return metaTables;
        }
        List<MetaTable> metaTableViews = GetMetaTables(connexion);
        // Views are appended after tables and are never filtered by the system/classic flags.
        return metaTables.Concat(metaTableViews).ToList();
    }

    protected virtual DataTable GetSchemaTable(DbConnection connexion)
    {
        return connexion.GetSchema(_TABLES);
    }

    protected virtual DataTable GetSchemaViews(DbConnection connexion)
    {
        return connexion.GetSchema(_VIEWS);
    }

    private List<MetaTable> GetMetaTables(DbConnection connexion, bool withTablesClassique, bool withTablesSystem)
    {
        using DataTable dt = GetSchemaTable(connexion);
        // The two flags select rows: both true keeps every row, only withTablesClassique keeps
        // non-system tables, and otherwise only system tables are kept, even when both flags are
        // false.
        if (withTablesClassique && withTablesSystem)
        {
            return dt.Rows.Cast<DataRow>().Select(GetMetaTable).ToList();
        }
        if (withTablesClassique)
        {
            return dt.Rows.Cast<DataRow>()
                .Where(myField => !IsTableSysteme(dt, myField))
                .Select(GetMetaTable)
                .ToList();
        }
        return dt.Rows.Cast<DataRow>()
            .Where(myField => IsTableSysteme(dt, myField))
            .Select(GetMetaTable)
            .ToList();
    }

    protected virtual bool IsTableAppartientADatabase(DataTable schema, DataRow myField, string databaseName)
    {
        return true;
    }

    private List<MetaTable> GetMetaTables(DbConnection connexion)
    {
        using var dt = GetSchemaViews(connexion);
        return dt.Rows.Cast<DataRow>().Select(GetMetaTable).ToList();
    }

    protected virtual bool IsRecupererViews()
    {
        return true;
    }

    private static EnumChampDatabase GetEnumChampDatabase(Type dataType)
    {
        // TimeSpan has TypeCode.Object, so it must be checked before the switch or it would fall
        // into Indefinie.
        if (dataType == typeof(TimeSpan))
        {
            return EnumChampDatabase.Heure;
        }
        // Char maps to Texte, 8- to 32-bit integers to Entier, while 64-bit integers and floating
        // types map to Decimal.
        return Type.GetTypeCode(dataType) switch
        {
            TypeCode.Boolean => EnumChampDatabase.Booleen,
            TypeCode.Char => EnumChampDatabase.Texte,
            TypeCode.SByte => EnumChampDatabase.Entier,
            TypeCode.Byte => EnumChampDatabase.Entier,
            TypeCode.Int16 => EnumChampDatabase.Entier,
            TypeCode.UInt16 => EnumChampDatabase.Entier,
            TypeCode.Int32 => EnumChampDatabase.Entier,
            TypeCode.UInt32 => EnumChampDatabase.Entier,
            TypeCode.Int64 => EnumChampDatabase.Decimal,
            TypeCode.UInt64 => EnumChampDatabase.Decimal,
            TypeCode.Single => EnumChampDatabase.Decimal,
            TypeCode.Double => EnumChampDatabase.Decimal,
            TypeCode.Decimal => EnumChampDatabase.Decimal,
            TypeCode.DateTime => EnumChampDatabase.DateHeure,
            _ => EnumChampDatabase.Texte
        };
    }

    private static EnumChampDatabase GetEnumChampDatabase(DbType dbType)
    {
        return dbType switch
        {
            DbType.Date => EnumChampDatabase.Date,
            DbType.Time => EnumChampDatabase.Heure,
            DbType.DateTime => EnumChampDatabase.DateHeure,
            DbType.DateTime2 => EnumChampDatabase.DateHeure,
            DbType.DateTimeOffset => EnumChampDatabase.DateHeure,
            _ => EnumChampDatabase.Texte,
        };
    }

    protected virtual bool IsDbAdapterDisponible()
    {
        return true;
    }

    public virtual RetourAvecErreur<List<MetaChamp>> GetMetaChamps(
        string nomTableOuRequete,
        bool isRecupererIndex,
        bool isRecupererDescription)
    {
        using RetourAvecErreurDisposable<DbConnection> retourConnexion = OuvrirConnexion();
        if (!retourConnexion.IsOperationReussie) return retourConnexion.ToRetour<List<MetaChamp>>();
        DbConnection connexion = retourConnexion.Retour!;
        if (this is SqliteConnector connecteurSqlite)
        {
            return connecteurSqlite.GetMetaChampBase(connexion, nomTableOuRequete, isRecupererIndex, isRecupererDescription);
        }
        var listeIndex = default(List<InformationIndex>);
        // Anything not starting with SELECT is treated as a table name and wrapped in a SELECT-all
        // query; the same test is repeated in InterneGetMetaChamp to decide whether descriptions
        // can be fetched.
        bool isTable = !nomTableOuRequete.StartsWith(Constantes.SELECT, StringComparison.OrdinalIgnoreCase);
        string requete = isTable ? Constantes.SELECT_ALL_FROM + nomTableOuRequete : nomTableOuRequete;
        try
        {
            // Index retrieval needs a table name, so a query with isRecupererIndex returns an
            // error instead of silently ignoring the flag.
            if (isRecupererIndex && !isTable)
            {
                return new RetourAvecErreur<List<MetaChamp>>("Impossible de récupérer les indexes sur une requête", null);
            }
            if (isRecupererIndex)
            {
                // Any failure while reading indexes is swallowed, leaving listeIndex null; column
                // metadata is still returned, just without unique-key flags.
                listeIndex = GetIndex(connexion, nomTableOuRequete).ToList();
            }
        }
        catch (Exception)
        {
            // Nothing.
        }
        using RetourAvecErreurDisposable<DbCommand> retourCommand = CreerDbCommand(connexion, requete);
        if (!retourCommand.IsOperationReussie)
        {
            return retourCommand.ToRetour<List<MetaChamp>>();
        }
        return InterneGetMetaChamp(nomTableOuRequete, retourCommand.Retour!, isRecupererDescription, listeIndex!);
    }

    protected virtual RetourAvecErreur<List<MetaChamp>> InterneGetMetaChamp(
        string nomTableOuRequete,
        DbCommand cmd,
        bool isRecupererDescription,
        List<InformationIndex> listeIndex)
    {
        using var adapter = CreerDbDataAdapter();
        adapter.SelectCommand = cmd;
        // AddWithKey makes FillSchema fill PrimaryKey and MaxLength, which the loop below relies
        // on.
        adapter.MissingSchemaAction = MissingSchemaAction.AddWithKey;
        var dbTypes = new List<DbParameter>();
        try
        {
            // The command builder is used only to learn provider parameter types from its insert
            // command; providers or queries where it throws leave dbTypes empty and the CLR type
            // alone decides.
            using var builder = CreerDbCommandBuilder();
            builder.DataAdapter = adapter;
            using var cmdInsert = builder.GetInsertCommand();
            dbTypes = cmdInsert.Parameters.OfType<DbParameter>().ToList();
        }
        catch (Exception)
        {
            // Nothing.
        }
        var descriptions = new Dictionary<Tuple<string, string>, string>();
        bool isNomTable = !nomTableOuRequete.StartsWith(Constantes.SELECT, StringComparison.OrdinalIgnoreCase);
        if (isRecupererDescription && isNomTable)
        {
            RetourAvecErreur<Dictionary<Tuple<string, string>, string>> retourDescription = GetDescriptions(cmd.Connection!, new List<string> { nomTableOuRequete });
            if (retourDescription.IsOperationReussie)
            {
                descriptions = retourDescription.Retour;
            }
        }
        try
        {
            using var dt = new DataTable();
            adapter.FillSchema(dt, SchemaType.Source);
            // An empty schema is turned into an exception so that it takes the same fallback path
            // as a FillSchema failure.
            if (dt.Columns.Count == 0)
            {
                throw new InterneException("Le schéma de la requête est vide.");
            }
            var listeMetaChamps = new List<MetaChamp>();
            foreach (DataColumn column in dt.Columns)
            {
                bool isClePrimaire = dt.PrimaryKey.Contains(column);
                MetaChamp metaChamp = InterneGetMetaChamp(
                    column.ColumnName,
                    dbTypes,
                    column.DataType,
                    column.MaxLength,
                    isClePrimaire,
                    listeIndex,
                    isRecupererDescription,
                    nomTableOuRequete,
                    descriptions);
                listeMetaChamps.Add(metaChamp);
            }
            return RetourAvecErreurHelper.Create(listeMetaChamps);
        }
        catch (Exception)
        {
            // Fallback when FillSchema fails or yields no columns: a connector-supplied delegate
            // runs if set, otherwise the reader schema is used; both fill parametres.MetaChamps,
            // which is returned.
            var listeMetaChamps = new List<MetaChamp>();
            var parametres = new ParametresExecuteReaderToMetaChamps(
                nomTableOuRequete,
                cmd,
                dbTypes,
                listeIndex!,
                isRecupererDescription,
                descriptions,
                listeMetaChamps);
            try
            {
                if (_GetMetaChampDerniereChance is not null)
                {
                    _GetMetaChampDerniereChance.Invoke(parametres);
                }
                else
                {
                    ExecuteReaderToMetaChamps(parametres);
                }
            }
            catch (Exception exception)
            {
                // Only a failure of the fallback itself is reported to the caller; the first
                // exception is discarded.
                Journal.EcrireException(exception);
                return new RetourAvecErreur<List<MetaChamp>>(exception);
            }
            return RetourAvecErreurHelper.Create(parametres.MetaChamps);
        }
    }

    protected void ExecuteReaderToMetaChamps(ParametresExecuteReaderToMetaChamps parametres)
    {
        // ExecuteReader with KeyInfo returns column metadata including IsKey without needing
        // FillSchema; each schema field may be DBNull, so the type stays null, the size 0 and the
        // key flag false when the provider omits them.
        using (DataTable dt = parametres.Command.ExecuteReader(CommandBehavior.KeyInfo).GetSchemaTable()!)
        {
            foreach (DataRow row in dt.Rows)
            {
                string colName = row[dt.Columns["ColumnName"]!].ToString()!;
                var rawType = row[dt.Columns["DataType"]!];
                Type? dataType = null;
                if (rawType != DBNull.Value)
                {
                    dataType = (Type)rawType;
                }
                var rawTailleMaximum = row[dt.Columns["ColumnSize"]!];
                int tailleMaximum = 0;
                if (rawTailleMaximum != DBNull.Value)
                {
                    tailleMaximum = Convert.ToInt32(rawTailleMaximum);
                }
                var rawIsClePrimaire = row[dt.Columns["IsKey"]!];
                var isClePrimaire = false;
                if (rawIsClePrimaire != DBNull.Value)
                {
                    isClePrimaire = Convert.ToBoolean(rawIsClePrimaire);
                }
                MetaChamp metaChamp = InterneGetMetaChamp(
                    colName,
                    parametres.DbParameters,
                    dataType,
                    tailleMaximum,
                    isClePrimaire,
                    parametres.Indexes,
                    parametres.IsRecupererDescription,
                    parametres.TableOrQuery,
                    parametres.Descriptions);
                parametres.MetaChamps.Add(metaChamp);
            }
        }
    }

    protected MetaChamp InterneGetMetaChamp(
        string nom,
        List<DbParameter> dbTypes,
        Type? dataType,
        int taille,
        bool isClePrimaire,
        List<InformationIndex>? index,
        bool isRecupererDescription,
        string nomTableOuRequete,
        Dictionary<Tuple<string, string>, string> descriptions)
    {
        // The insert command built by the command builder names its parameters "@" plus the column
        // name, so this match links each column to the provider's DbParameter; when the builder
        // failed, dbTypes is empty and dbType stays null.
        DbParameter? dbType = dbTypes.FirstOrDefault(param => param.ParameterName.Equals($"@{nom}", StringComparison.OrdinalIgnoreCase));
        EnumChampDatabase typeDonnee;
        if (dataType == null)
        {
            typeDonnee = EnumChampDatabase.Texte;
        }
        else if (!IsTypeDateTime(dataType))
        {
            typeDonnee = GetTypeDbColumn(dataType, dbType);
        }
        else
        {
            // For DateTime columns the CLR type cannot tell date, time and timestamp apart, so the
            // provider's DbType is preferred when a parameter exists; for example DbType.Date
            // gives Date instead of DateOuTime.
            typeDonnee = dbType != null && IsRecupererTypeParameter(dbType)
                ? GetEnumChampDatabase(dbType.DbType)
                : GetTypeDbColumn(dataType, dbType);
        }
        bool isBlob = IsTypeBlob(typeDonnee, dbType);
        // Size clamping only applies to columns whose type could not be resolved; a negative
        // MaxLength from FillSchema becomes 0.
        if (typeDonnee == EnumChampDatabase.Texte)
        {
            if (taille < 0) taille = 0;
#if CDATA_REST
            if (this is RestConnector && taille == 2000) taille = _TAILLE_TEXTE_VALEUR_PAR_DEFAUT;
#endif
        }
        // A column counts as a unique key only when it is not the primary key and it appears by
        // name, ignoring case, in the index list; a null list means indexes were not requested or
        // their retrieval failed.
        bool isKeyUnique = !isClePrimaire && index != null && index.Any(info => info.NomChamp.Equals(nom, StringComparison.OrdinalIgnoreCase));
        var description = string.Empty;
        if (isRecupererDescription)
        {
            // The description key uses only the part after the first dot of the table name, so
            // "sales.Orders" looks up ("Orders", column); a name with two dots keeps only its
            // middle part.
            var clef = Tuple.Create<string, string>(
                nomTableOuRequete.Contains('.') ? nomTableOuRequete.Split('.')[1] : nomTableOuRequete,
                nom);
            if (descriptions.TryGetValue(clef, out var valeur))
            {
                description = valeur;
            }
        }
        return new MetaChamp(
            nom,
            description,
            typeDonnee,
            isBlob,
            taille,
            isKeyUnique,
            isClePrimaire);
    }

    protected virtual bool IsTypeBlob(EnumChampDatabase type, DbParameter? parametre)
    {
        return false;
    }

    public RetourAvecErreur<Dictionary<Tuple<string, string>, string>> GetDescriptions(List<string> nomTables)
    {
        using RetourAvecErreurDisposable<DbConnection> retourConnexion = OuvrirConnexion();
        if (!retourConnexion.IsOperationReussie) return retourConnexion.ToRetour<Dictionary<Tuple<string, string>, string>>();
        DbConnection connexion = retourConnexion.Retour!;
        return GetDescriptions(connexion, nomTables);
    }

    protected virtual RetourAvecErreur<Dictionary<Tuple<string, string>, string>> GetDescriptions(
        DbConnection connexion,
        List<string> nomTables)
    {
        return RetourAvecErreurHelper.CreateAvecErreur<Dictionary<Tuple<string, string>, string>>(
            null,
            $"GetDescriptions n'est pas supporté avec le connecteur {_TypeConnexion.GetLibelle()}.");
    }

    protected virtual bool IsRecupererTypeParameter(DbParameter parameter)
    {
        return parameter != null;
    }
    protected virtual EnumChampDatabase GetTypeDbColumn(Type dataType, DbParameter? parameter)
    {
        return GetEnumChampDatabase(dataType);
    }

    protected virtual bool IsTypeDateTime(Type typeDonnee)
    {
        return typeDonnee == typeof(DateTime);
    }

    public RetourAvecErreur<List<InformationIndex>> GetIndexSansClePrimaire(string nomTable)
    {
        using RetourAvecErreurDisposable<DbConnection> retourConnexion = OuvrirConnexion();
        if (!retourConnexion.IsOperationReussie) return retourConnexion.ToRetour<List<InformationIndex>>();
        DbConnection connexion = retourConnexion.Retour!;
        IEnumerable<InformationIndex> indexes = GetIndex(connexion, nomTable);
        var listeIndexSansClePrimaire = new List<InformationIndex>();
        using RetourAvecErreurDisposable<DbCommand> retourCommand = CreerDbCommand(connexion, Constantes.SELECT_ALL_FROM + nomTable);
        if (!retourCommand.IsOperationReussie)
        {
            return retourCommand.ToRetour<List<InformationIndex>>();
        }
        using var adapter = CreerDbDataAdapter();
        adapter.SelectCommand = retourCommand.Retour;
        adapter.MissingSchemaAction = MissingSchemaAction.AddWithKey;
        using var dt = new DataTable();
        adapter.FillSchema(dt, SchemaType.Source);
        foreach (InformationIndex index in indexes)
        {
            // InformationIndex is compared by column name against each primary-key
            // DataColumn; indexes matching none of them are kept.
            if (dt.PrimaryKey.All(column => !column.ColumnName.Equals(index.VersNomColonne(), StringComparison.OrdinalIgnoreCase)))
            {
                listeIndexSansClePrimaire.Add(index);
            }
        }
        return RetourAvecErreurHelper.Create(listeIndexSansClePrimaire);
    }

    protected RetourAvecErreur<string> GetNomClePrimaire(string nomTable)
    {
        using RetourAvecErreurDisposable<DbConnection> retourConnexion = OuvrirConnexion();
        if (!retourConnexion.IsOperationReussie) return retourConnexion.ToRetour<string>();
        DbConnection connexion = retourConnexion.Retour!;
        IEnumerable<InformationIndex> indexes = GetIndex(connexion, nomTable);
        using RetourAvecErreurDisposable<DbCommand> retourCommand = CreerDbCommand(connexion, Constantes.SELECT_ALL_FROM + nomTable);
        if (!retourCommand.IsOperationReussie)
        {
            return retourCommand.ToRetour<string>();
        }
        using var adapter = CreerDbDataAdapter();
        adapter.SelectCommand = retourCommand.Retour;
        adapter.MissingSchemaAction = MissingSchemaAction.AddWithKey;
        using var dt = new DataTable();
        adapter.FillSchema(dt, SchemaType.Source);
        // A table without a primary key yields a successful result with no value instead of an
        // error; the same result is returned when no index matches a key column.
        if (dt.PrimaryKey.Length == 0) return new RetourAvecErreur<string>(null, true, string.Empty, string.Empty, false, null);
        foreach (InformationIndex index in indexes)
        {
            if (dt.PrimaryKey.Any(column => column.ColumnName.Equals(index.VersNomColonne(), StringComparison.OrdinalIgnoreCase)))
            {
                // The first index found that covers any primary-key column is returned, so with a
                // composite key the order of GetIndex decides.
                return index.NomIndex;
            }
        }
        return new RetourAvecErreur<string>(null, true, string.Empty, string.Empty, false, null);
    }

    protected virtual string IndexName
    {
        get { return _INDEXES; }
    }

    /// <summary>
    /// Decides whether the index collection name comes from IndexName or from searching the
    /// connection's schema list; an EnumConnexion value not listed throws.
    /// </summary>
    private bool IsGetIndexDepuisColonne()
    {
        switch (_TypeConnexion)
        {
            case EnumConnexion.AccessOleDB:
            case EnumConnexion.Odbc:
            case EnumConnexion.CDataOData:
                return false;

            case EnumConnexion.SQLite:
            case EnumConnexion.SQLServer:
            case EnumConnexion.Oracle:
            case EnumConnexion.MySQL:
            case EnumConnexion.MariaDb:
            case EnumConnexion.PostgreSQL:
            case EnumConnexion.Firebird:
            case EnumConnexion.CDataRest:
            case EnumConnexion.SQLiteNatif:
                return true;
            case EnumConnexion.CSV:
                return false;

            default: throw new ArgumentOutOfRangeException();
        }
    }

    protected virtual DataTable GetSchemaIndexes(DbConnection connexion, string shemaName, string nomTable)
    {
        return connexion.GetSchema(shemaName);
    }

    public IEnumerable<InformationIndex> GetIndex(DbConnection connection, string nomTable)
    {
        bool isGetIndexDepuisColonne = IsGetIndexDepuisColonne();
        var listeIndexes = new List<InformationIndex>();
        string? shemaName = null;
        if (isGetIndexDepuisColonne)
        {
            shemaName = IndexName;
        }
        else
        {
            // The first collection named like Columns or Indexes is used; when none exists no
            // indexes are returned.
            DataTable schema = connection.GetSchema();
            foreach (DataRow row in schema.Rows)
            {
                string s = row[TableAttribute.COLLECTION_NAME].ToString()!;
                if (s.IsIn(Constantes.COLUMNS, _INDEXES))
                {
                    shemaName = s;
                }
                if (!string.IsNullOrEmpty(shemaName))
                {
                    break;
                }
            }
        }
        if (string.IsNullOrEmpty(shemaName))
        {
            return listeIndexes;
        }
        using DataTable dt = GetSchemaIndexes(connection, shemaName, nomTable);
        // With an empty table name every index row of the collection is returned.
        if (string.IsNullOrEmpty(nomTable))
        {
            foreach (DataRow myField in dt.Rows)
            {
                listeIndexes.Add(new InformationIndex(myField[_INDEX_NAME].ToString()!, myField["COLUMN_NAME"].ToString()!));
            }
        }
        else
        {
            // Brackets and the dbo prefix are removed from both sides so "[dbo].[Orders]" and
            // "Orders" compare equal.
            nomTable = nomTable
                .Remplacer(Constantes.START_BRACKET, string.Empty, StringComparison.OrdinalIgnoreCase)
                .Remplacer(Constantes.END_BRACKET, string.Empty, StringComparison.OrdinalIgnoreCase)
                .Remplacer(Constantes.DBO, string.Empty, StringComparison.OrdinalIgnoreCase);
            foreach (DataRow myField in dt.Rows)
            {
                MetaTable metaTable = GetMetaTable(myField, EnumSchema.SchemaIndexColumns);
                // The row's schema-qualified name is compared only when the requested name itself
                // contains a dot.
                string nomTableDeLaLigne = nomTable.Contains('.') ? metaTable.GetNomComplet() : metaTable.Nom;
                nomTableDeLaLigne = nomTableDeLaLigne
                    .Remplacer(Constantes.START_BRACKET, string.Empty, StringComparison.OrdinalIgnoreCase)
                    .Remplacer(Constantes.END_BRACKET, string.Empty, StringComparison.OrdinalIgnoreCase)
                    .Remplacer(Constantes.DBO, string.Empty, StringComparison.OrdinalIgnoreCase);
                if (nomTable.Equals(nomTableDeLaLigne, StringComparison.OrdinalIgnoreCase))
                {
                    listeIndexes.Add(new InformationIndex(myField[_INDEX_NAME].ToString()!, myField["COLUMN_NAME"].ToString()!));
                }
            }
        }
        return listeIndexes;
    }

    private MetaTable GetMetaTable(DataRow? myField)
    {
        return GetMetaTable(myField!, EnumSchema.SchemaView);
    }

    /// <summary>
    /// Groups the state needed by the reader-based fallback so a connector can replace it through
    /// _GetMetaChampDerniereChance; results are added to MetaChamps.
    /// </summary>
    protected sealed class ParametresExecuteReaderToMetaChamps
    {
        internal readonly string TableOrQuery;
        internal readonly DbCommand Command;
        internal readonly List<DbParameter> DbParameters;
        internal readonly List<InformationIndex> Indexes;
        internal readonly bool IsRecupererDescription;
        internal readonly Dictionary<Tuple<string, string>, string> Descriptions;
        internal readonly List<MetaChamp> MetaChamps;

        internal ParametresExecuteReaderToMetaChamps(string tableOrQuery, DbCommand command, List<DbParameter> dbParameters, List<InformationIndex> indexes, bool isRecupererDescription, Dictionary<Tuple<string, string>, string> descriptions, List<MetaChamp> metaChamps)
        {
            TableOrQuery = tableOrQuery;
            Command = command;
            DbParameters = dbParameters;
            Indexes = indexes;
            IsRecupererDescription = isRecupererDescription;
            Descriptions = descriptions;
            MetaChamps = metaChamps;
        }
    }
}
