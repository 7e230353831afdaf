/*
 * Lists database kinds, thinned out by two flags, and for a given kind the data-provider kinds it
 * supports. GetDatabaseTypes yields a fixed order, GetDatabaseTypesWithoutRest reuses it with web
 * services off, and GetProviderKinds maps one kind to its providers. All three are iterators, so
 * none of their code runs until the result is enumerated.
 */
using System;
using System.Collections.Generic;

internal static partial class DatabaseProviders
{
    public static IEnumerable<DatabaseType> GetDatabaseTypes(bool restricted, bool includeWebServices)
    {
        // When restricted is true, only Firebird, MySQL, MariaDB, Oracle, PostgreSQL and SQLServer
        // are yielded, whatever includeWebServices says.
        if (!restricted)
        {
            yield return DatabaseType.Access;
        }
        if (!restricted)
        {
            yield return DatabaseType.AS400;
        }
        yield return DatabaseType.Firebird;
        yield return DatabaseType.MySQL;
        yield return DatabaseType.MariaDB;
        yield return DatabaseType.Oracle;
        if (!restricted)
        {
            yield return DatabaseType.HyperFile;
        }
        yield return DatabaseType.PostgreSQL;
        if (!restricted)
        {
            yield return DatabaseType.SAPHana;
        }
        if (!restricted)
        {
            yield return DatabaseType.SQLite;
        }
        yield return DatabaseType.SQLServer;
        // CDataRest and WebService need restricted false and includeWebServices true; with both
        // flags false, 14 of the 16 listed kinds come out.
        if (!restricted && includeWebServices)
        {
            yield return DatabaseType.CDataRest;
        }
        if (!restricted)
        {
            yield return DatabaseType.CDataConnectCloud;
        }
        if (!restricted)
        {
            yield return DatabaseType.CDataOData;
        }
        if (!restricted)
        {
            yield return DatabaseType.Generique;
        }
        if (!restricted && includeWebServices)
        {
            yield return DatabaseType.WebService;
        }
    }

    /// <summary>
    /// Passing false for includeWebServices already leaves out CDataRest and WebService, so the
    /// result matches GetDatabaseTypes(restricted, false) in the same order.
    /// </summary>
    public static IEnumerable<DatabaseType> GetDatabaseTypesWithoutRest(bool restricted)
    {
        IEnumerable<DatabaseType> types = GetDatabaseTypes(restricted, false);
        foreach (var type in types)
        {
            if (type == DatabaseType.CDataRest) continue;
            yield return type;
        }
    }

    /// <summary>
    /// Each kind yields one or two provider kinds in a fixed order; OracleClient is accepted but
    /// yields none, and GetDatabaseTypes never produces it.
    /// </summary>
    public static IEnumerable<DataProviderKind> GetProviderKinds(DatabaseType type)
    {
        switch (type)
        {
            case DatabaseType.AS400:
                yield return DataProviderKind.OleDB;
                yield return DataProviderKind.ODBC;
                yield break;
            case DatabaseType.Firebird:
                yield return DataProviderKind.Natif;
                yield return DataProviderKind.ODBC;
                yield break;
            case DatabaseType.HyperFile:
                yield return DataProviderKind.OleDB;
                yield break;
            case DatabaseType.MySQL:
                yield return DataProviderKind.Natif;
                yield return DataProviderKind.ODBC;
                yield break;
            case DatabaseType.MariaDB:
                yield return DataProviderKind.Natif;
                yield return DataProviderKind.ODBC;
                yield break;
            case DatabaseType.Oracle:
                yield return DataProviderKind.Natif;
                yield return DataProviderKind.ODBC;
                yield break;
            case DatabaseType.OracleClient:
                yield break;
            case DatabaseType.PostgreSQL:
                yield return DataProviderKind.Natif;
                yield return DataProviderKind.ODBC;
                yield break;
            case DatabaseType.SAPHana:
                yield return DataProviderKind.ODBC;
                yield break;
            case DatabaseType.SQLite:
                // SQLite is the only kind offering Cipher, and it comes ahead of Natif.
                yield return DataProviderKind.Cipher;
                yield return DataProviderKind.Natif;
                yield break;
            case DatabaseType.SQLServer:
                yield return DataProviderKind.Natif;
                yield return DataProviderKind.ODBC;
                yield break;
            case DatabaseType.WebService:
                yield return DataProviderKind.Natif;
                yield break;
            case DatabaseType.Access:
                yield return DataProviderKind.OleDB;
                yield break;
            case DatabaseType.Generique:
                yield return DataProviderKind.ODBC;
                yield return DataProviderKind.OleDB;
                yield break;
            case DatabaseType.CDataRest:
                yield return DataProviderKind.Natif;
                yield break;
            case DatabaseType.CDataConnectCloud:
                yield return DataProviderKind.Natif;
                yield break;
            case DatabaseType.CDataOData:
                yield return DataProviderKind.Natif;
                yield break;
            default:
                // An enum value with no case throws ArgumentOutOfRangeException, but because this
                // is an iterator the throw happens on the first MoveNext, not at the call to
                // GetProviderKinds.
                throw new ArgumentOutOfRangeException(StringDecoder.GetText(-1034678505), (object)type, null);
        }
    }

    /// <summary>
    /// The database kind's name, which the connection search matches.
    /// </summary>
    public static string GetNomEtableFromEnum(DatabaseType type) => type.ToString();
}
