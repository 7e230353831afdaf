/*
 * Getter and setter pair for attaching an IDataConnection to an object.
 */
namespace EvdeFen.Sql
{
    public interface ISupportConnection
    {
        void SetConnection(IDataConnection conn);
        IDataConnection GetConnection();
    }
}
