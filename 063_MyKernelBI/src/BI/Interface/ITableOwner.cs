/*
 * Looks up one of its own Table objects by its alias.
 */
using MyKernel.BI.BI.Classe;

namespace MyKernel.BI.BI.Interface
{
    public interface ITableOwner
    {
        Table GetTable(string alias);
    }
}
