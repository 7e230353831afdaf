/*
 * Marks a type that can be closed through a single Close method.
 */
namespace EvdeFen.Sql
{
    public interface ISupportClose
    {
        void Close();
    }
}
