/*
 * Serves a schema request for either tables or columns by calling the matching stored procedure
 * with the prepared item. Exec reads and lowercases the op input. RunSysSchemaOp then sets up the
 * item, adds column-specific attributes when op is columns, and passes the item to
 * rsbcontext.Call.
 */
using MelmeTro;
using EvdeFen.Sql;
using System;

namespace OAuthClient
{
    // Summary:
    //     Lists the tables or columns of the connection.
    internal class SysSchemaOperation : CsvOperationBase, MelmeTro.MIRORELOperation
    {
        public String Info()
        {
            return "";
        }

        public void Exec(MelmeTro.MIRORELContext rsbcontext)
        {
            String op = rsbcontext.GetInput("op");
            StringUtil2.EW(op, "op input is required to execute SysSchema.");
            // Lowercasing makes the comparisons below case-insensitive: "Columns" and "COLUMNS"
            // both reach the columns branch.
            op = op.ToLower();
            

            this.RunSysSchemaOp(rsbcontext, op);
        }


        public void RunSysSchemaOp(MelmeTro.MIRORELContext rsbcontext, string op)
        {
            // The second Setup argument is true only for the columns request.
            Setup(rsbcontext, op.Equals("columns"));

            CsvSettings csvFileMetadBuilder = CsvSettings.Create(rsbcontext, Item, Connection.gH());

            string procName;
            if (op.Equals("columns"))
            {
                procName = "MELMETRO.CSVV3OPS.LISTCOLUMNS";
                Item.SetAttr("PreferredDateFormats", GetPreferredDateFormatString());
                Item.SetAttr("PreferredTimeFormats", GetPreferredTimeFormatString());
                // For aggregated files, the URI sent to the procedure is the first entry of
                // GetUris() when Tk holds for MetadataUri, with an empty list raising a 500 error;
                // otherwise it is MetadataUri itself. Tablename is then fixed to AggregatedFiles.
                if (csvFileMetadBuilder.AggregateFiles)
                {
                    if (StringUtil2.Tk(csvFileMetadBuilder.MetadataUri))
                    {
                        string[] files = base.GetUris();

                        if (files.Length == 0)
                        {
                            throw ErrorMessages2.CreateException("500", "No file found in the specified aggregated folder.", new object[0]);
                        }

                        Item.SetAttr("URI", files[0]);
                    }
                    else
                    {
                        Item.SetAttr("URI", csvFileMetadBuilder.MetadataUri);
                    }
                    Item.SetAttr("Tablename", "AggregatedFiles");
                }
            }
            else if (op.Equals("tables"))
            {
                procName = "MELMETRO.CSVV3OPS.LISTTABLES";
            }
            else
            {
                // Any op other than columns or tables fails before a procedure is called.
                throw ErrorMessages2.CreateException("", "Invalid value for input: 'op'.", new object[0]);
            }
            rsbcontext.Call(procName, Item);
        }

        /// <summary>
        /// Puts the PreferredDateFormats connection property ahead of the configured formats,
        /// adding ";" between them only when the first part is non-empty and does not already end
        /// in one. Example: when "yyyy-MM-dd" and "MM/dd/yyyy" are both appended, the result is
        /// "yyyy-MM-dd;MM/dd/yyyy"; with "yyyy-MM-dd;" no second separator is added.
        /// </summary>
        private String GetPreferredDateFormatString()
        {
            String formatStr = "";
            String userFormats = Connection.GetConnectionProperty("PreferredDateFormats");
            String detectedFormats = StringUtil2.Lx(";", DataAccessFactory.OptionBuilder.GetConfigAsStringArray(DbOptions.PreferredDateFormats, new string[0]));

            if (!StringUtil2.Tk(userFormats)) formatStr += userFormats;

            if (!StringUtil2.Tk(detectedFormats))
            {
                if (formatStr.Length > 0 && !formatStr.EndsWith(";"))
                {
                    formatStr += ";";
                }

                formatStr += detectedFormats;
            }

            return formatStr;
        }
        /// <summary>
        /// Same joining rules as the date version, applied to PreferredTimeFormats and the
        /// configured time formats.
        /// </summary>
        private String GetPreferredTimeFormatString()
        {
            String formatStr = "";
            String userFormats = Connection.GetConnectionProperty("PreferredTimeFormats");
            String detectedFormats = StringUtil2.Lx(";", DataAccessFactory.OptionBuilder.GetConfigAsStringArray(DbOptions.PreferredTimeFormats, new string[0]));

            if (!StringUtil2.Tk(userFormats)) formatStr += userFormats;

            if (!StringUtil2.Tk(detectedFormats))
            {
                if (formatStr.Length > 0 && !formatStr.EndsWith(";"))
                {
                    formatStr += ";";
                }

                formatStr += detectedFormats;
            }

            return formatStr;
        }
    }
}
