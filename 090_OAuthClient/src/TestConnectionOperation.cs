using System;
using MelmeTro;
using EvdeFen.Sql;

namespace OAuthClient
{
    // Summary:
    //     Tests the connection by listing the tables and reading the columns of the first visible table.
    internal class TestConnectionOperation : CsvOperationBase, MelmeTro.MIRORELOperation
    {
        /// <summary>
        /// Validates the URI, lists the tables, and reads the columns of the first visible table.
        /// Any failure is wrapped in a TimeParseException.
        /// </summary>
        public void Exec(MelmeTro.MIRORELContext rsbcontext)
        {
            try
            {
                Initialize(rsbcontext);
                UriParser.ValidateUri(PathResolver.GetConnectionUri(Connection, Item));

                // Explicitly set the TypeDetection property to none
                Connection.SetConnectionProperty("__TypeDetectionScheme", "None");
                // Override here to avoid including subdirectories while testing the connection.
                Connection.SetConnectionProperty("__IncludeSubdirectories", "false");

                TableInfo[] tables = Connection.GetTables(Connection.GetCatalogName(), Connection.GetSchemaName(), null);
                if (tables.Length != 0)
                {
                    Exception firstError = null;
                    foreach (TableInfo table in tables)
                    {
                        try
                        {
                            // The first visible table whose columns load ends the loop and clears
                            // any earlier error. Hidden tables are skipped.
                            if (!table.GetIsHidden())
                            {
                                Connection.GetColumns(table.GetCatalogName(), table.GetSchemaName(), table.GetTableName());
                                firstError = null;
                                break;
                            }
                        }
                        catch (Exception e)
                        {
                            if (firstError == null)
                            {
                                firstError = e;
                            }
                        }
                    }
                    // The first error is thrown only when no visible table could load its columns.
                    if (firstError != null)
                    {
                        throw firstError;
                    }
                }
            }
            catch (Exception ex)
            {
                throw new TimeParseException(ex);
            }
            finally
            {
                // Clear all temporary connection properties to avoid impacting any cache reuse
                Connection.SetConnectionProperty("__TypeDetectionScheme", "");
                // The temporary properties are reset and UO is called even when the test fails.
                // Errors from UO are ignored so they cannot hide the test result.
                Connection.SetConnectionProperty("__IncludeSubdirectories", "");
                try
                {
                    Connection.UO();
                }
                catch (Exception)
                {
                }
            }
        }

        // No informational string is returned by this class.
        public String Info()
        {
            return "";
        }
    }
}
