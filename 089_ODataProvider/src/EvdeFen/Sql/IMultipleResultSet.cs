/*
 * Steps across several result sets; IsSPResult flags stored-procedure results.
 */
namespace EvdeFen.Sql
{
    public interface IMultipleResultSet
    {
        bool NextResult();
        bool IsSPResult();
    }
}
