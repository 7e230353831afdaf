/*
 * Applies CREATE, DROP and ALTER TABLE statements to the files behind a table. CREATE hands over
 * to CreateTableOperation, and DROP deletes the table's files through a LocalFileTarget. ALTER
 * TABLE acts only on a rename, passing RenameFile a name built by FullFilename; other alter
 * actions and statement types do nothing.
 */
using EvdeFen.Sql;
using MelmeTro;
using System;

namespace OAuthClient
{
    // Summary:
    //     Implements the MIRORELOperation interface to execute CREATE, DROP and ALTER TABLE statements.
    internal class TableStatementOperation : CsvOperationBase, MelmeTro.MIRORELOperation
    {
        public void Exec(MelmeTro.MIRORELContext rsbcontext)
        {
            Initialize(rsbcontext);

            // Built for every statement, though only DROP and rename use it; the InsertMode item
            // attribute is passed through kq with SingleFile.
            LocalFileTarget baseCSVHandler = new LocalFileTarget(Uri, StringUtil2.kq(Item.GetAttr("InsertMode"), "SingleFile"), Connection);

            if (Statement.GetStatementType() == StatementType.CREATE)
            {
                rsbcontext.Call(new CreateTableOperation());
            }
            else if (Statement.GetStatementType() == StatementType.DROP)
            {
                baseCSVHandler.DeleteFiles();
            }
            else if (Statement.GetStatementType() == StatementType.ALTERTABLE)
            {
                SqlAlterTableStatement altTableStmt = ((SqlAlterTableStatement)Statement.GetStatement());
                AlterTableAction alterAction = (AlterTableAction)altTableStmt.GetAlterTableAction();
                if (alterAction is ReNameTableAction)
                {
                    baseCSVHandler.RenameFile(FullFilename(((ReNameTableAction)alterAction).GetNameToTable().GetName()));
                }
            }
        }

        private String FullFilename(String zFilename)
        {
                CsvSettings QueryTableMetadata = CsvSettings.Create(Context, Item, Connection.gH());
                // Each PathSeparatorHolder.q() in the table directory is replaced by the settings'
                // PathSeparator through two JE calls, and a trailing separator is added unless Tk
                // holds; EL then applies that prefix and "" to the new name.
                String AbsoluteURI = StringUtil2.JE(StringUtil2.JE(GetTableDirectory(), PathSeparatorHolder.q(), QueryTableMetadata.PathSeparator), PathSeparatorHolder.q(), QueryTableMetadata.PathSeparator);
                if (!StringUtil2.Tk(AbsoluteURI)) AbsoluteURI += QueryTableMetadata.PathSeparator;
                return StringUtil2.EL(zFilename, AbsoluteURI, "");
        }

        private String GetTableDirectory()
        {
            String tableURI = Connection.GetConnectionProperty("URI");
            // dirSize covers the connection URI plus one separator unless EA holds for it.
            // Example: a 10-character URI gives 11; with the last separator in Uri at index 20, S
            // gets Uri, 11 and 20, while an index of 11 or less returns "".
            int dirSize = tableURI.Length + (StringUtil2.EA(tableURI, PathSeparatorHolder.q(), false) ? 0 : 1);
            int fileNameStart = Uri.LastIndexOf(PathSeparatorHolder.q());
            if (dirSize >= fileNameStart) return "";
            return StringHelper.S(Uri, dirSize, fileNameStart);
        }

        public String Info()
        {
            return null;
        }
    }
}
