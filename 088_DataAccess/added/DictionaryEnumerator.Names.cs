namespace DataAccess;

/// <summary>
/// The names under which callers walk a DictionaryEnumerator, one line each: the test for a further item
/// (XtN, HasNext, HasMoreElements, MoveNext) and the next item (XtX, Next, NextElement, GetCurrent, Current),
/// which the callers read once after each test.
/// </summary>
public partial interface DictionaryEnumerator
{
    bool XtN() => HasValue();
    object XtX() => GetValue();
    bool HasNext() => HasValue();
    object Next() => GetValue();
    bool HasMoreElements() => HasValue();
    object NextElement() => GetValue();
    bool MoveNext() => HasValue();
    object GetCurrent() => GetValue();
    object Current() => GetValue();
}
