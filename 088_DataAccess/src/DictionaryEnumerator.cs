/*
 * Declares an untyped value getter alongside a check for whether a value exists.
 */
namespace DataAccess;

public partial interface DictionaryEnumerator
{
    object GetValue();
    bool HasValue();
}
