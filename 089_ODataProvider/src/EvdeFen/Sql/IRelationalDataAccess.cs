/*
 * Returns catalog and user listings as IResultSet and switches the current catalog.
 */
namespace EvdeFen.Sql
{
    public interface IRelationalDataAccess
    {
        IResultSet GetRelationalCatalogs(string catalogName);
        IResultSet GetRelationalUsers(string userName);
        void ChangeCatalog(string catalogName);
    }
}
