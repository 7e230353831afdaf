/*
 * Kinds of table change: column add, alter, drop or rename, table rename, and constraint changes.
 */
namespace EvdeFen.Sql {
    public enum SqlAlterOptions
    {
         ADD_COLUMN,
         ALTER_COLUMN,
         DROP_COLUMN,
         RENAME_COLUMN,
         RENAME_TABLE,
         ADD_FOREIGN_KEY,
         DROP_CONSTRAINT,
         ADD_CONSTRAINT
    }
}
