using System.Collections.Generic;
using System.Data.Common;
using System.Data;
using System;
#if CDATA_ODATA
using System.Data.CData.OData;
#endif
using System.Data.OleDb;
using System.Globalization;

using Microsoft.Data.Sqlite;
#if MYSQL_DATA
using MySql.Data.MySqlClient;
using MySql.Data.Types;
#endif

#if CDATA_CONNECT_CLOUD
using MyCData.Data;
#endif
using MyCore.FW.Helper;
using MyDatabase.Data.Config;
using MyDatabase.Data.Data.Classe;
using MyDatabase.Interface;
using MyDatabase.Interface.MyEnum;
using MyException.FW.Classe;
using GalroVik.FW;
using GalroVik.FW.Cryptage;
using GalroVik.FW.Diagnostics;
using GalroVik.FW.Helper;
using GalroVik.FW.MyEnum;

#region CloudConnector
#if CDATA_CONNECT_CLOUD

internal sealed class CloudConnector : ConnecteurBase
{
    private readonly List<ValueTuple<string, string>> _ParametreConnexions = [];

    public CloudConnector(IReadOnlyDictionary<string, string> parametres, string appFolderName) : base(EnumConnexion.CData)
    {
        _ParametreConnexions.AddOrReplaceParametre(parametres[Constantes.CDataProduit], ConstantesGlobales.CHAR_POINT_VIRGULE);
        
        _ConnectionStringBuilder = ConnectCloudConnector.CreerConnectionStringBuilder(_ParametreConnexions.ToConnexionString());
    }
    
    protected override DbConnection CreerDbConnection() => ConnectCloudConnector.CreerConnection();
    protected override DbCommand CreerDbCommand() => ConnectCloudConnector.CreerDbCommand();
    protected override DbDataAdapter CreerDbDataAdapter() => ConnectCloudConnector.CreerDbDataAdapter();
    protected override DbCommandBuilder CreerDbCommandBuilder() => ConnectCloudConnector.CreerDbCommandBuilder();

    protected override bool IsRecupererViews() => false;
    protected override bool IsDbAdapterDisponible() => true;

    protected override bool IsRecupererTypeParameter(DbParameter parametre) => false;
    protected override DataTable GetSchemaTable(DbConnection connexion) => ConnectCloudConnector.GetSchema(connexion, SchemaCollectionName.Tables, null);

    public override RetourAvecErreur<List<MetaChamp>> GetMetaChamps(string nomTable, bool isModeReverse, bool isRecupererIndex)
    {
        List<MetaChamp> retour = [];

        ConsoleHelper.WriteLineWithTime(TraductionConstantes.RecuperationSchemaTableEnCours);
        using (RetourAvecErreurDisposable<DbConnection> retourConnexion = OuvrirConnexion())
        {
            if (!retourConnexion.IsOperationReussie) return RetourAvecErreurHelper.ToRetour<List<MetaChamp>>(retourConnexion);

            DbConnection connexion = retourConnexion.Retour;

            Dictionary<string, List<Tuple<string, bool>>> lstIndex = [];

            ConsoleHelper.WriteLineWithTime(TraductionConstantes.RecuperationMetaChampsEnCours);
            foreach (DataRow row in connexion.GetSchema(SchemaCollectionName.Columns, [nomTable]).Rows)
            {
                // Column metadata is read by ordinal position: 3 is the column name, 38 the alias,
                // 26 the length and 34 the .NET type, so a provider with a different column layout
                // breaks every read here.
                string columnName = (string)row[3];
                string alias = StringHelper.ToSecureString(row[38], string.Empty);
                uint lengthColumn = Convert.ToUInt32(row[26]);
                // lstIndex is never filled in this method, so isIndex and isUnique are always
                // false and every field is reported as neither indexed nor unique.
                bool isIndex = lstIndex.ContainsKey(columnName);
                bool isUnique = isIndex && lstIndex[columnName].Exists(t => t.Item2);
                int precision = -1;
                // A length of 65535 is treated as "no declared length" and leaves precision at -1;
                // any other length, such as 255, becomes the precision.
                if (lengthColumn != 65535u) precision = Convert.ToInt32(lengthColumn);

                retour.Add(new MetaChamp(columnName, alias, GetTypeDbColumn((Type)row[34], null), false, precision, isIndex && !isUnique, isUnique, null));
            }

            ConsoleHelper.WriteLineWithTime(TraductionConstantes.RecuperationMetaChampsTermine);
        }

        return retour;
    }

    protected override EnumChampDatabase GetTypeDbColumn(Type type, DbParameter? parametre)
    {
        // Byte-typed columns are reported as binary before falling back to the shared type
        // mapping.
        if (Type.GetTypeCode(type) == TypeCode.Byte) return EnumChampDatabase.Binaire;
        return base.GetTypeDbColumn(type, parametre);
    }
}
#endif
#endregion

#region SqliteConnector
internal sealed partial class SqliteConnector : ConnecteurDWBase
{
    private readonly string _Mdp;

    internal SqliteConnector(IReadOnlyDictionary<string, string> parametres, string appFolderName) : base(EnumConnexion.SQLite)
    {
        SqliteConnectionStringBuilder sqliteConnectionStringBuilder = new SqliteConnectionStringBuilder();
        sqliteConnectionStringBuilder.DataSource = parametres[Constantes.Fichier];

        _ConnectionStringBuilder = sqliteConnectionStringBuilder;
        _Mdp = MyDES.DeCrypter(parametres[Constantes.Mdp], appFolderName);
    }

    protected override DbConnection CreerDbConnection() => new SqliteConnection();

    protected override void InitialiserCommande(DbConnection connexion)
    {
        if (!string.IsNullOrEmpty(_Mdp))
        {
            using DbCommand dbCommandMdp = connexion.CreateCommand();

            dbCommandMdp.CommandText = "PRAGMA key='" + _Mdp.Replace("'", "''") + "';";
            dbCommandMdp.ExecuteNonQuery();
        }

        using DbCommand command = connexion.CreateCommand();

        string journalMode = SystemeExploitationHelper.SystemeExploitation switch
        {
#if SYSTEME_MACOS
            EnumSystemeExploitation.MacOS => "PERSIST",
#endif
            EnumSystemeExploitation.Windows => "WAL",
            _ => string.Empty
        };

        if (journalMode.Length == 0) return;
        command.CommandText = "pragma journal_mode = " + journalMode + ";";
        command.ExecuteNonQuery();
    }

    protected override DbCommand CreerDbCommand() => new SqliteCommand();
    protected override DbDataAdapter? CreerDbDataAdapter() => null;
    protected override DbCommandBuilder? CreerDbCommandBuilder() => null;

    protected override DataTable GetSchemaTable(DbConnection connexion)
    {
        InitialiserCommande(connexion);
        
        using DbCommand commande = CreerDbCommand();
        commande.Connection = connexion;
        // Both tables and views come back in a single column named "name", which matches
        // GetTableName.
        commande.CommandText = "SELECT name FROM sqlite_master WHERE type IN ('table','view') ORDER BY name";

        DbDataReader reader = commande.ExecuteReader();
        DataTable retour = new DataTable();
        retour.Load(reader);

        return retour;
    }

    protected override DataTable GetSchemaIndexes(DbConnection connexion, string commandes, string nomTable)
    {
        InitialiserCommande(connexion);

        using DbCommand commande = CreerDbCommand();
        commande.Connection = connexion;
        // Returns a single row with a count in column 'nb' that is 1 when the table exists and 0
        // when it does not; it does not list indexes. A null table name is sent as an empty string
        // and gives 0.
        commande.CommandText = @"SELECT count(*) AS 'nb' FROM sqlite_master WHERE type = 'table' AND tbl_name = $nomTable";
        commande.Parameters.Add(new SqliteParameter("$nomTable", nomTable ?? string.Empty));

        DbDataReader reader = commande.ExecuteReader();
        DataTable retour = new DataTable();
        retour.Load(reader);


        return retour;
    }
    
    protected override bool IsRecupererViews() => false;

    protected override string? GetTableName(EnumSchema enumSchema) => "name";

    protected override bool IsDbAdapterDisponible() => false;
}
#endregion

#region MySqlConnector2
#if MYSQL_DATA

internal sealed class MySqlConnector2 : ConnecteurDWBase
{
    internal MySqlConnector2(IReadOnlyDictionary<string, string> parametres, string appFolderName) : base(EnumConnexion.MySQL)
    {
        MySqlConnectionStringBuilder constructeurConnexionMySql = new MySqlConnectionStringBuilder();
        constructeurConnexionMySql.Server = parametres[Constantes.Serveur];
        constructeurConnexionMySql.Database = parametres[Constantes.Base];
        constructeurConnexionMySql.UserID = parametres[Constantes.Utilisateur];
        constructeurConnexionMySql.Password = MyDES.DeCrypter(parametres[Constantes.Mdp], appFolderName);
        // Zero dates are allowed so rows holding 0000-00-00 can be read;
        // ConvertirEnTypeCompatibleTelbeZa turns them into null.
        constructeurConnexionMySql.AllowZeroDateTime = true;
        constructeurConnexionMySql.Pooling = false;
        constructeurConnexionMySql.SslMode = MySqlSslMode.Disabled;

        if (parametres.TryGetValue("Port", out string? port) && !string.IsNullOrEmpty(port))
            constructeurConnexionMySql.Port = uint.Parse(port);
        // This key must always be present in the settings, even when its value is empty.
        if (!string.IsNullOrEmpty(parametres[Constantes.EncodageConnexion]))
            constructeurConnexionMySql.CharacterSet = parametres[Constantes.EncodageConnexion];

        // This overrides the Disabled value set above: TLS is disabled only when SSLMODE is
        // absent. A value that is not a MySqlSslMode name makes Enum.Parse throw.
        constructeurConnexionMySql.SslMode = parametres.TryGetValue("SSLMODE", out string? sslMode) ? (MySqlSslMode)Enum.Parse(typeof(MySqlSslMode), sslMode) : MySqlSslMode.Disabled;
        // Each mode reads its own certificate settings, and a missing key throws
        // KeyNotFoundException. Modes not listed here need no extra settings.
        switch (constructeurConnexionMySql.SslMode)
        {
            case MySqlSslMode.VerifyCA:
                constructeurConnexionMySql.SslCa = parametres[Constantes.CheminFichierCaBase64];
                break;

            case MySqlSslMode.VerifyFull:
                constructeurConnexionMySql.SslCa = parametres[Constantes.CheminFichierCaBase64];
                constructeurConnexionMySql.SslCert = parametres[Constantes.CheminFichierCertificatBase64];
                constructeurConnexionMySql.SslKey = parametres[Constantes.CheminFichierCleBase64];
                break;

            case MySqlSslMode.Required:
                constructeurConnexionMySql.CertificateFile = parametres[Constantes.CheminFichierPfx];
                constructeurConnexionMySql.CertificatePassword = parametres[Constantes.MdpFichierPfx];
                break;
        }

        _ConnectionStringBuilder = constructeurConnexionMySql;
    }

    protected override DbConnection CreerDbConnection() => new MySqlConnection();
    protected override DbCommand CreerDbCommand() => new MySqlCommand();
    protected override DbDataAdapter CreerDbDataAdapter() => new MySqlDataAdapter();

    protected override object? ConvertirEnTypeCompatibleTelbeZa(object? valeur)
    {
        if (valeur is MySqlDateTime)
        {
            MySqlDateTime tmpDateTime = (MySqlDateTime)valeur;

            // Invalid dates, including zero dates, become null instead of throwing.
            if (tmpDateTime.IsValidDateTime) return tmpDateTime.GetDateTime();
            return null;
        }

        // Byte arrays are decoded as UTF-8 text, so real binary columns come back as strings.
        if (valeur is byte[] bytes) return System.Text.Encoding.UTF8.GetString(bytes);
        return base.ConvertirEnTypeCompatibleTelbeZa(valeur);
    }

    protected override bool IsTableSysteme(DataTable data, DataRow dr) => string.Equals((string?)dr[data.Columns[ConstantesMetaDonnees.TABLE_SCHEMA]], ConstantesMetaDonnees.TABLE_SCHEMA_MY_SYS, StringComparison.OrdinalIgnoreCase);

    protected override DataTable GetSchemaIndexes(DbConnection connexion, string commandes, string nomTable)
    {
        // With no table name the base lookup is used; otherwise the restriction array filters on
        // the third position, which holds the table name.
        return string.IsNullOrEmpty(nomTable) ? 
            base.GetSchemaIndexes(connexion, commandes, nomTable) : 
            connexion.GetSchema(commandes, [null, null, nomTable, null, null]);
    }

    protected override MySqlParameter CreerDbParameter() => new MySqlParameter();
    protected override MySqlCommandBuilder CreerDbCommandBuilder() => new MySqlCommandBuilder();

    protected override bool IsTypeDateTime(Type type) => base.IsTypeDateTime(type) || type == typeof(MySqlDateTime);

    public override bool VerifierException(Exception exception)
    {
        // A NullReferenceException is always accepted here, before the base checks run.
        if (exception is NullReferenceException) return true;

        return base.VerifierException(exception);
    }
}
#endif
#endregion

#region OleDbConnector
#if OLEDB_KOBOTOOLBOX
internal sealed class OleDbConnector : ConnecteurBase
{
    private readonly bool _HasTrimChar;

    public OleDbConnector(EnumConnexion typeConnexion, IReadOnlyDictionary<string, string> parametres, string appFolderName) : base(typeConnexion)
    {
        #region Constructeur Connexion

        OleDbConnectionStringBuilder constructeurConnexionOleDb;
        // A non-empty product string is taken as the full connection string, and every other
        // setting below is ignored.
        if (parametres.TryGetValue(Constantes.CDataProduit, out string? produit) && produit != string.Empty)
        {
            constructeurConnexionOleDb = new OleDbConnectionStringBuilder();
            constructeurConnexionOleDb.ConnectionString = produit;
            _ConnectionStringBuilder = constructeurConnexionOleDb;
        }
        else
        {
            constructeurConnexionOleDb = new OleDbConnectionStringBuilder();
            constructeurConnexionOleDb.DataSource = parametres[Constantes.Fichier];
            constructeurConnexionOleDb.Provider = parametres[Constantes.Fournisseur];

            #region Verification de la présence de UID
            if (parametres.TryGetValue(Constantes.Utilisateur, out string? serveur))
            {
                if (!string.IsNullOrEmpty(serveur))
                    constructeurConnexionOleDb.Add(Constantes.Utilisateur, serveur);
            }
            #endregion

            #region Verification de la présence du MDP
            if (parametres.TryGetValue(Constantes.Mdp, out string? mdp))
            {
            // The decrypted password is added only when it is not empty. KoboToolbox uses the Jet
            // database password keyword instead of the generic one.
            string tmpMdp = MyDES.DeCrypter(mdp, appFolderName);

                if (!string.IsNullOrEmpty(tmpMdp))
                {
                    string tmpMotCle = typeConnexion == EnumConnexion.OleDbKoboToolbox ? Constantes.JetOleDBDatabasePassword : Constantes.Mdp;
                    constructeurConnexionOleDb.Add(tmpMotCle, tmpMdp);
                }
            }
            #endregion

            #region Verification de la présence du JET OLE DB

            if (parametres.TryGetValue(Constantes.JetOLEDBSystemDatabase, out string? jetOleDB))
            {
                if (!string.IsNullOrEmpty(jetOleDB))
                    constructeurConnexionOleDb.Add(Constantes.JetOLEDBSystemDatabase, jetOleDB);
            }
            #endregion

            #region Verification de la présence du JET OLE DB PATH

            if (parametres.TryGetValue(Constantes.JetOLEDBPath, out string? jetOleDBPath))
            {
                if (!string.IsNullOrEmpty(jetOleDBPath))
                    constructeurConnexionOleDb.Add(Constantes.JetOLEDBPath, jetOleDBPath);
            }
            #endregion

            #region Verification de la présence des propriétés étendues

            if (parametres.TryGetValue(Constantes.ExtendedProperties, out string? extendedProperties))
            {
                if (!string.IsNullOrEmpty(extendedProperties))
                    constructeurConnexionOleDb.Add(Constantes.ExtendedProperties, extendedProperties);
            }
            #endregion

            #region Chargement du moteur OleDB pour .Net Core
            // OLE DB services stay enabled (-1) unless the setting parses as false, in which case
            // -2 is used. A value that cannot be parsed also gives false, because a failed
            // TryParse sets tmpBool to false.
            bool tmpBool = true;
            if (parametres.TryGetValue(Constantes.DotNetCoreCharger, out string? charger))
            {
                bool.TryParse(charger, out tmpBool);
            }

            if (tmpBool)
                constructeurConnexionOleDb.OleDbServices = -1; //ADO.NET Services for OLE DB (or overload resolution) causes the application to fail with .NET Core 3.0 #4140
            else
                constructeurConnexionOleDb.OleDbServices = -2; //ADO.NET Services for OLE DB (or overload resolution) causes the application to fail with .NET Core 3.0 #4140
            // Voir POUR PLUS
            // https://docs.microsoft.com/fr-fr/dotnet/api/system.data.oledb.oledbconnectionstringbuilder.oledbservices?view=dotnet-plat-ext-6.0#remarks
            //https://www.connectionstrings.com/global-parameters/
            #endregion

            _ConnectionStringBuilder = constructeurConnexionOleDb;
        }
        #endregion

        #region HasTrimChar
        // Stays false unless the setting parses as a boolean; this applies in both connection
        // branches.
        if (parametres.TryGetValue(Constantes.TrimCharSousCarorachesRecupereTable, out string? produitBdd) && bool.TryParse(produitBdd, out bool resultat))
            _HasTrimChar = resultat;
        #endregion
    }

    protected override DbConnection CreerDbConnection() => new OleDbConnection();
    protected override DbCommand CreerDbCommand() => new OleDbCommand();
    protected override DbDataAdapter CreerDbDataAdapter() => new OleDbDataAdapter();

    protected override bool HasTrimChar() => _HasTrimChar;
    protected override OleDbCommandBuilder CreerDbCommandBuilder() => new OleDbCommandBuilder();

    protected override string IndexName
    {
        get
        {
            // KoboToolbox sources use their own index name instead of the base one.
            if (_TypeConnexion == EnumConnexion.OleDbKoboToolbox) return Constantes.OleDbKobo;
            return base.IndexName;
        }
    }
    
    protected override bool IsRecupererViews() => false;
}
#endif
#endregion

#region ODataConnector
#if CDATA_ODATA
internal sealed class ODataConnector : ConnecteurBase
{
    private readonly List<ValueTuple<string, string>> _ParametreConnexions = [];

    internal ODataConnector(IReadOnlyDictionary<string, string> parametres, string appFolderName, TimeSpan tempsExecution) : base(EnumConnexion.OData)
    {
        _ParametreConnexions.AddOrReplaceParametre(parametres[Constantes.CDataProduit], ConstantesGlobales.CHAR_POINT_VIRGULE);
        // The Rtk parameter is always added after the product settings.
        _ParametreConnexions.Add(CDataHelper.ParametresEtConstantes.OData.Parametres.Rtk);
        // The timeout is given in invariant-culture seconds, so 90 seconds becomes "90" and 1.5
        // seconds becomes "1.5". A zero timespan keeps whatever the product string set.
        if (tempsExecution != TimeSpan.Zero) _ParametreConnexions.AddOrReplaceParametre(new ValueTuple<string, string>(Constantes.CDataTimeOut, tempsExecution.TotalSeconds.ToString(CultureInfo.InvariantCulture)));
        
        _ConnectionStringBuilder = new ODataConnectionStringBuilder() { ConnectionString = _ParametreConnexions.ToConnexionString() };
    }

    protected override DbConnection CreerDbConnection() => new ODataConnection();
    protected override DbCommand CreerDbCommand() => new ODataCommand();
    protected override DbDataAdapter CreerDbDataAdapter() => new ODataDataAdapter();
    protected override DbCommandBuilder CreerDbCommandBuilder() => new ODataCommandBuilder();

    protected override DataTable GetSchemaTable(DbConnection connexion)
    {
        DataTable schema = connexion.GetSchema(SchemaCollectionName.Tables);
        DataTable retour = new DataTable();
        retour.Columns.Add("name");

        foreach (DataRow row in schema.Rows)
        {
            DataRow ligne = retour.NewRow();
            retour.Rows.Add(ligne);
            // Only column 2 of the provider's table list is copied, and it goes into the single
            // "name" column that GetTableName expects. A null value there makes the cast throw.
            ligne["name"] = (string)row[2];
        }

        return retour;
    }

    /// <summary>
    /// OData reports no indexes, so this returns an empty table with only a name column.
    /// </summary>
    protected override DataTable GetSchemaIndexes(DbConnection connexion, string commandes, string nomTable) => new DataTable { Columns = { "name" } };
    
    protected override bool IsRecupererViews() => false;

    protected override string? GetTableName(EnumSchema enumSchema) => "name";

    protected override bool IsDbAdapterDisponible() => true;
    protected override bool IsRecupererTypeParameter(DbParameter parameter) => false;
}
#endif
#endregion
