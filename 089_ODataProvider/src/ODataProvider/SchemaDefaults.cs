/*
 * Declares an empty internal class with no members, fields or behavior.
 */
namespace ODataProvider
{
    internal class SchemaDefaults
    {
    }
}
