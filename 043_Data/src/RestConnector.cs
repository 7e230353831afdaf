/*
 * Builds a connector for the REST ADO.NET provider from a list of name/value parameters rather
 * than a builder filled field by field. The constructor parses the stored parameter string and
 * derives a date sub-parameter from the source name. It then creates a fresh temporary folder,
 * writes every prefixed settings entry into it as a file through dl, and points a location
 * parameter at that folder. The schema overrides flatten the provider collections into one-column
 * tables. When no prefixed entries were given, GetMetaChamps looks for a matching file and appends
 * its text as an extra field.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.CData.REST;
using System.Data.Common;
using System.IO;
using System.Linq;

using MyCore.FW.Helper;

using MyDatabase.Data.Data.Classe;
using MyDatabase.Interface;
using MyDatabase.Interface.MyEnum;

using MyException.FW.Classe;

using MyFile.Data.Helper;

using GalroVik.FW.Helper;

internal sealed partial class RestConnector : ConnecteurBase
{
    /// <summary>
    /// Per-instance folder under the temp directory. The constructor deletes and recreates it; the
    /// finalizer removes it.
    /// </summary>
    private readonly string dossierTemporaire;
    /// <summary>
    /// True only when the settings held no prefixed entries. In that case GetMetaChamps searches
    /// the folder itself.
    /// </summary>
    private readonly bool   isRechercheSchema;

    /// <summary>
    /// Value of the BDD parameter, or null when that parameter is absent, because FirstOrDefault
    /// then returns a default tuple.
    /// </summary>
    private readonly string source;
    /// <summary>
    /// Ordered name/value pairs that are finally joined into the provider connection string.
    /// </summary>
    private readonly List< (string, string) > parametres = new List< (string, string) >();

    internal RestConnector( IReadOnlyDictionary< string, string > cs, string ct )
        : base( EnumConnexion.REST )
    {
        // The stored parameter string is split on ';' into pairs, and the fixed Rtk pair is
        // appended after it.
        parametres.AddOrReplaceParametre( cs[ StringTable.ct(2077019519) ], ';' );
        parametres.Add( GalroVik.FW.Helper.CDataHelper.ParametresEtConstantes.Rest.Parametres.Rtk );
        source = parametres.FirstOrDefault( x => x.Item1 == GalroVik.FW.Helper.CDataHelper.ParametresEtConstantes.General.Parametre.BDD ).Item2;

        // First throws when no .Type parameter exists, so that pair is required.
        bool isTypeCompatible = parametres.First( x => x.Item1 == ".Type" )
                                          .Item2
                                != StringTable.ct(2077019727);

        {
            // The value is derived only when the sub-parameter has no value yet, the type is
            // compatible, and a source is known.
            if (
                  parametres.GetSousParametres( StringTable.ct(2077019742) )
                            .GetParametre( StringTable.ct(2077020066) )
                            .Item2
                  == null
                  & isTypeCompatible
                  && source != null
              )
            {
                // Takes the last path segment up to its first dot. For example, a source
                // 'files/data.v1.json' gives 'data' before the replacement.
                string sDate = source.Split( '/' )
                                     .Last()
                                     .Split( '.' )
                                     .First()
                                     .Remplacer( StringTable.ct(2077020082), StringTable.ct(2077020090) );

                // An empty result leaves the sub-parameter unset.
                if (!StringHelper.IsStringNullOrEmpty( sDate ))
                {
                    parametres.AddOrReplaceSousParametre( StringTable.ct(2077019742),
                                                          StringTable.ct(2077020066),
                                                          sDate );
                }
            }
        }

        string name = string.Empty;

        // A Tag pair is removed so it is not sent to the provider. Its value, a fixed separator
        // and a new GUID form the folder name.
        if (parametres.Exists( x => x.Item1 == GalroVik.FW.Helper.CDataHelper.ParametresEtConstantes.General.Parametre.Tag ))
        {
            var nameInternal = parametres.Find( x => x.Item1 == GalroVik.FW.Helper.CDataHelper.ParametresEtConstantes.General.Parametre.Tag );
            parametres.Remove( nameInternal );
            name = nameInternal.Item2 + StringTable.ct(2077020034) + Guid.NewGuid();
        }

        // The shared parent folder under the temp path is created only when it is missing.
        if (!DirectoryHelper.IsDossierExiste( PathHelper.Combiner( Path.GetTempPath(), StringTable.ct(2077020052) ) ))
        {
            DirectoryHelper.CreerDossier( PathHelper.Combiner( Path.GetTempPath(), StringTable.ct(2077020052) ) );
        }

        // Without a tag, the folder gets a fixed prefix, the separator and a GUID.
        dossierTemporaire = PathHelper.Combiner( Path.GetTempPath(), StringTable.ct(2077020052), name.IsStringNullOrEmpty() ? StringTable.ct(2077020133) + StringTable.ct(2077020034) + Guid.NewGuid() : name );
        // Any existing folder at this path is removed recursively, so the connector always starts
        // with an empty folder.
        if (DirectoryHelper.IsDossierExiste( dossierTemporaire ))
        {
            DirectoryHelper.SupprimerDossier( dossierTemporaire, true );
        }

        DirectoryHelper.CreerDossier( dossierTemporaire );

        isRechercheSchema = true;
        bool hit = false;

        // Keys are matched against the prefix after ToLower. Each value goes through dl and is
        // written to a file named after the key plus a fixed extension. One such entry is enough
        // to set isRechercheSchema to false.
        foreach (var xTable in cs.Where( xTable => xTable.Key.ToLower()
                                                           .StartsWith( StringTable.ct(2077019804) ) ))
        {
            string xml = dl( xTable.Value );
            File.WriteAllText( PathHelper.Combiner( dossierTemporaire, xTable.Key ) + StringTable.ct(2077020146), xml );

            isRechercheSchema = false;
            hit = true;
        }

        // The folder path is stored under a fixed parameter name, then read straight back as url.
        parametres.AddOrReplaceParametre( StringTable.ct(2077020103), dossierTemporaire );

        string url = parametres.FirstOrDefault( x => x.Item1 == StringTable.ct(2077020103) )
                               .Item2;

        if (!cs.Any( x => x.Key.ToLower()
                               .StartsWith( StringTable.ct(2077019804) ) ) && hit
                  && !url.Equals( StringTable.ct(2077020116), StringComparison.OrdinalIgnoreCase ))
        {
            parametres.RemoveAll( x => x.Item1 == StringTable.ct(2077020042) );
        }

        if (source.IsStringNullOrEmpty() && url.Equals(StringTable.ct(2077020116), StringComparison.OrdinalIgnoreCase))
        {
            parametres.AddOrReplaceParametre(StringTable.ct(2077019856), StringTable.ct(2077020126));
        }

        {
            // The pairs are joined back into a connection string and given to the provider
            // builder.
            var cs2 = parametres.ToConnexionString();
            _ConnectionStringBuilder = new RESTConnectionStringBuilder{ ConnectionString = cs2 };
        }
    }

    ~RestConnector()
    {
        try
        {
            // Finalizers run on the finalizer thread, where an escaping exception ends the
            // process, so any failure is caught and written to the console.
            if (DirectoryHelper.IsDossierExiste( dossierTemporaire ))
            {
                DirectoryHelper.SupprimerDossier( dossierTemporaire, true );
            }
        }
        catch (Exception e)
        {
            Console.WriteLine( e );
        }
    }

    protected override DbConnection CreerDbConnection()
    {
        return new RESTConnection();
    }

    protected override DbCommand CreerDbCommand()
    {
        return new RESTCommand();
    }

    protected override DbDataAdapter CreerDbDataAdapter()
    {
        return new RESTDataAdapter();
    }

    protected override DbCommandBuilder CreerDbCommandBuilder()
    {
        return new RESTCommandBuilder();
    }

    protected override DataTable GetSchemaTable( DbConnection dbConnection )
    {
        // The cast requires a REST connection. Each row's third column becomes the only column of
        // the result. For example, a row holding 'Orders' at index 2 yields one row 'Orders'.
        var restConnection = ( RESTConnection ) dbConnection;
        var dt = restConnection.GetSchema( StringTable.ct(2077019312) );

        var dtTables = new DataTable();
        dtTables.Columns.Add( StringTable.ct(2077019855) );

        foreach (DataRow dr in dt.Rows)
        {
            var row = dtTables.NewRow();
            dtTables.Rows.Add( row );
            row[ StringTable.ct(2077019855) ] = ( string ) dr[ 2 ];
        }

        return dtTables;
    }

    protected override DataTable GetSchemaIndexes( DbConnection dbConnection, string collectionName, string tableName )
    {
        var db = ( RESTConnection ) dbConnection;

        // The collection is restricted by the table name alone, and each row's fourth column is
        // copied into a one-column table.
        var dt = db.GetSchema( StringTable.ct(2077019792), [ tableName ] );

        var dtIndexes = new DataTable();
        dtIndexes.Columns.Add( StringTable.ct(2077019855) );

        foreach (DataRow dr in dt.Rows)
        {
            var row = dtIndexes.NewRow();
            row[ StringTable.ct(2077019855) ] = ( string ) dr[ 3 ];
            dtIndexes.Rows.Add( row );
        }

        return dtIndexes;
    }

    public override RetourAvecErreur< List< MetaChamp > > GetMetaChamps( string nomTableOuReqSql, bool determinerAdditional, bool determinerTypeColonne )
    {
        // The base result is always computed. When prefixed entries were supplied, it is returned
        // unchanged.
        var retour = base.GetMetaChamps( nomTableOuReqSql, determinerAdditional, determinerTypeColonne );

        if (!isRechercheSchema)
        {
            return retour;
        }

        // Example: 'SELECT * FROM [Orders]' splits on the brackets and yields 'Orders' at index 1.
        if (nomTableOuReqSql.IndexOfAny( StringTable.ct(2077018184).ToCharArray() ) != -1) // c'est une requete SQL, il faut decouper dans tableau que l'on comparera
        {
            nomTableOuReqSql = nomTableOuReqSql.Split( [ '[', ']' ] )[ 1 ];
        }

        // When no matching file exists, the result is an error carrying a fixed message.
        if( !File.Exists( PathHelper.Combiner( dossierTemporaire, nomTableOuReqSql ) + StringTable.ct(2077020146) ) )
        {
            return new RetourAvecErreur< List< MetaChamp > >( StringTable.ct(2077018551) );
        }

        var xml = File.ReadAllText( PathHelper.Combiner( dossierTemporaire, nomTableOuReqSql ) + StringTable.ct(2077020146) );

        if( source != null)
        {
            // Each occurrence of the source text is replaced, using a culture-invariant
            // comparison.
            xml = xml.Remplacer( source, StringTable.ct(2077019959), StringComparison.InvariantCulture );
        }

        // The text is added as a text-typed field only when the base returned a list.
        retour.Retour?.Add( new MetaChamp( StringTable.ct(2077018195), xml, EnumChampDatabase.Texte, false, 0, false, false, string.Empty, true ) );

        return retour;
    }

    protected override bool IsRecupererViews()
    {
        return false;
    }

    protected override string GetTableName( EnumSchema enumSchema )
    {
        // Every schema kind maps to the same collection name.
        return StringTable.ct(2077019855);
    }

    protected override bool IsDbAdapterDisponible()
    {
        return true;
    }
}
