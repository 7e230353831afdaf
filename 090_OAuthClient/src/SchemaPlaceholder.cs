/*
 * Declares an empty internal class whose only member is an explicit parameterless constructor with
 * an empty body.
 */
namespace OAuthClient
{
    internal class SchemaPlaceholder
    {
        public SchemaPlaceholder()
        {
        }
    }
}
