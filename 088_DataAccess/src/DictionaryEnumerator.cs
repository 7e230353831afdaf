namespace DataAccess;

public interface DictionaryEnumerator
{
    object GetValue();
    bool HasValue();
}
