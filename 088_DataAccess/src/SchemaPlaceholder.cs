/*
 * Declares an empty class whose only member is a parameterless constructor.
 */
namespace DataAccess
{
    internal class SchemaPlaceholder
    {
        public SchemaPlaceholder()
        {
        }
    }
}
