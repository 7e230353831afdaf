/*
 * Extends the ODBC connector with column metadata read by two catalog queries built from the
 * object name. Names starting with a fixed prefix go straight to the base lookup. Otherwise, the
 * first query collects index columns with a primary key flag. The second reads each column's type
 * text and unpacks eg's result into type, length and two flags. Any exception restores the command
 * text and falls back to the base lookup.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Linq;

using MyDatabase.Data.Data.Classe;
using MyDatabase.Interface;
using MyDatabase.Interface.Classe;
using MyDatabase.Interface.MyEnum;

using MyException.FW.Classe;

internal sealed partial class SchemaMetaConnector : OdbcDatabaseConnector
{
	internal SchemaMetaConnector( EnumConnexion            enumConnexion,
                                  IReadOnlyDictionary< string, string > cs,
                                  string                   ct )
		: base( enumConnexion, cs, ct )
	{
        // The same eg used below is also stored in _GetMetaChampDerniereChance.
        _GetMetaChampDerniereChance = eg;
    }

    protected override RetourAvecErreur< List< MetaChamp > > InterneGetMetaChamp( string          nomTableOuReqSql,
                                                                                  DbCommand       cmd,
                                                                                  bool            determinerTypeColonne,
                                                                                  List< InformationIndex > lstInformationIndex )
    {
        if (nomTableOuReqSql.StartsWith( StringTable.ct(2077019275), StringComparison.OrdinalIgnoreCase ))
        {
            return base.InterneGetMetaChamp( nomTableOuReqSql, cmd, determinerTypeColonne, lstInformationIndex );
        }

        // Saved so the catch block can restore the caller's command text before the base lookup
        // reuses cmd.
        string commandText = cmd.CommandText;

        try
        {
            var lstMt = new List< MetaChamp >();

            // Each dot-separated part loses its first and last character. For example,
            // '[OWNER].[ORDERS]' gives 'OWNER' and 'ORDERS', and '[ORDERS]' alone gives 'ORDERS'.
            var chaine     = nomTableOuReqSql.Split( '.' );
            var kibouiller = string.Empty;

            // With an owner part, both names go into the shared query tail; otherwise only the
            // object name does.
            if (chaine.Length > 1)
            {
                string nomProp    = new(chaine[ 0 ].Skip( 1 ).Take( chaine[ 0 ].Length - 2 ).ToArray());
                string nomSchema0 = new(chaine[ 1 ].Skip( 1 ).Take( chaine[ 1 ].Length - 2 ).ToArray());

                kibouiller = StringTable.ct(2077018061) + nomProp + StringTable.ct(2077018073) + nomSchema0 + StringTable.ct(2077019503);
            }
            else
            {
                string nomSchema0 = new(chaine[ 0 ].Skip( 1 ).Take( chaine[ 0 ].Length - 2 ).ToArray());

                kibouiller = StringTable.ct(2077017904) + nomSchema0 + StringTable.ct(2077019503);
            }

            var lstInformationIndexIndepandantTable = new List< (string, bool) >();

            // First query: one row per index column. isPKAlone is true when a non-null definition
            // contains a fixed marker, ignoring case.
            cmd.CommandText = StringTable.ct(2077017869) + kibouiller;

            using ( var result = cmd.ExecuteReader( System.Data.CommandBehavior.KeyInfo ) )
            {
                while ( result.Read() )
                {
                    string nomColonneIndex = ( string ) result[ StringTable.ct(2077019450) ];

                    string strDefinition = result[ StringTable.ct(2077017968) ] as string;
                    bool isPKAlone = strDefinition != null && strDefinition.Contains( StringTable.ct(2077017923), StringComparison.OrdinalIgnoreCase );

                    lstInformationIndexIndepandantTable.Add( ( nomColonneIndex, isPKAlone ) );
                }
            }

            // Second query: one row per column, reusing the same tail.
            cmd.CommandText = StringTable.ct(2077017949) + kibouiller;

            using (var result = cmd.ExecuteReader(CommandBehavior.KeyInfo))
            {
                while (result.Read())
                {
                    string typeColonne = ( string ) result[ StringTable.ct(2077016308) ];

                    var (type, longueur, isOption, isColonneIgnoree) = eg( typeColonne );

                    string nomColonne = result[ StringTable.ct(2077019450) ].ToString();

                    object longueurValeur = result[ StringTable.ct(2077016259) ];
                    string commentaireColonne = result[ StringTable.ct(2077016278) ].ToString();

                    // A non-null length column overrides eg's length, while DBNull keeps it. For
                    // example, a row holding 50 gives 50.
                    int longueurResultat = longueur;

                    if (longueurValeur != DBNull.Value)
                    {
                        longueurResultat = Convert.ToInt32(longueurValeur);
                    }

                    // A column with no index entry gets (null, false), so it counts as neither
                    // indexed nor primary key. For a column listed twice, the first entry wins.
                    var index = lstInformationIndexIndepandantTable.FirstOrDefault(item => item.Item1 == nomColonne);
                    var nomIndex = index.Item1;
                    bool isPrimaryKey = index.Item2;

                    string nombaseUnite = null;

                    // Ignored columns are read but not added. A primary key is flagged only as a
                    // primary key, and any other indexed column only as indexed.
                    if (!isColonneIgnoree)
                    {
                        lstMt.Add( new MetaChamp( nomColonne,
                                                  commentaireColonne,
                                                  type,
                                                  isOption,
                                                  longueurResultat,
                                                  !isPrimaryKey && !string.IsNullOrEmpty( nomIndex ),
                                                  isPrimaryKey,
                                                  nombaseUnite ) );
                    }
                }
            }

            // The list converts implicitly to the RetourAvecErreur return type.
            return lstMt;
        }
        catch (Exception)
        {
            // Any failure, including one inside eg or a cast, lands here. The exception is
            // dropped, and the base lookup runs with the original command text.
            cmd.CommandText = commandText;

            return base.InterneGetMetaChamp( nomTableOuReqSql, cmd, determinerTypeColonne, lstInformationIndex );
        }
    }
}
