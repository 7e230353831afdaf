using EvdeFen.Sql;
using System;

namespace OAuthClient
{
    // Summary:
    //     Implements the update and delete operations.
    internal class UpdateOperation : CsvOperationBase, MelmeTro.MIRORELOperation
    {
        /// <summary>
        /// FixedLength files are rejected. A delete with no criteria and an empty table name
        /// removes the files. Any other update or delete rewrites the file into a _target copy.
        /// </summary>
        public void Exec(MelmeTro.MIRORELContext rsbcontext)
        {
            Initialize(rsbcontext);

            LocalFileTarget baseCSVHandler = new LocalFileTarget(Uri, StringUtil2.kq(Item.GetAttr("InsertMode"), "SingleFile"), Connection);

            if (StringUtil2.kC(GetFormat(), "FixedLength"))
            {
                throw new MelmeTro.MIRORELException("", "Operations Update and Delete are not supported for FixedLength files.");
            }

            // A delete without criteria removes the files.
            if (Statement.GetDelete() != null)
            {
                String generatedColExps = ProviderUtilities.GetStatementTableName(Statement.GetStatement());
                if (Statement.GetDelete().GetCriteria() == null && StringUtil2.Tk(generatedColExps))
                {
                    baseCSVHandler.DeleteFiles();
                    // Reports one row affected for a delete that removed the files.
                    RowDeleter.E(Context, 1);
                    return;
                }
            }

            String fileURI = Item.GetAttr("URI");
            // If run on an aggregated folder the passed in name to use will be in table and not URI
            String tableNameOrPath = Item.GetAttr("table");

            // Strip csv off the end if it's been included to avoid having extraneous .csv.csv files
            if (tableNameOrPath != null && tableNameOrPath.ToLower().EndsWith(".csv"))
            {
                try
                {
                    // If stripping the extension throws an IOException, the name is kept as it is.
                    tableNameOrPath = StringUtil2.cw(tableNameOrPath);
                }
                catch (System.IO.IOException) { }
            }

            String targetTable = null;
            // If the table is present derive the target path from the URI
            if (tableNameOrPath != null && !StringUtil2.cA(fileURI))
            {
                targetTable = StringUtil2.cq(fileURI);
            }

            // Without a table attribute, the file URI is used as is. With one, the table name is
            // resolved against the URI.
            String filePath = tableNameOrPath == null ? fileURI : StringUtil2.V(targetTable != null ? targetTable : fileURI, tableNameOrPath);
            String extension = StringUtil2.cn(filePath);
            // If there is no extension inject csv so we get csv output
            if (StringUtil2.Tk(extension))
            {
                extension = ".csv";
            }
            else
            {
                // Removes the extension, so the _target suffix comes before it. For example, a.csv
                // gives a_target.csv.
                filePath = filePath.Substring(0, filePath.Length - extension.Length);
            }

            // Default to setting a read option for the input stream when not defined in the connection string
            if (StringUtil2.Tk(Item.GetAttr("InputStreamURI")))
            {
                Item.SetAttr("InputStreamURI", filePath + extension);
            }
            // Default output to side by side file for consistent experiences with INSERT operation
            Item.SetAttr("OutputStreamURI", filePath + "_target" + extension);
            Item.SetAttr("GenerateKey", "true");
            Item.SetAttr("Delimiter", GetFormat());

            SqlWriteOperation uploadProc = new SqlWriteOperation();

            rsbcontext.Call(uploadProc, Item);
            // The writer is flushed right after the call.
            uploadProc.FlushWriter(rsbcontext);
        }

        // No informational string is returned by this class.
        public String Info()
        {
            return null;
        }
    }
}
