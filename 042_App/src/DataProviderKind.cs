/// <summary>
/// Names four kinds of data provider, with explicit values 0 to 3.
/// </summary>
internal enum DataProviderKind
{
    Natif = 0,
    OleDB = 1,
    ODBC = 2,
    Cipher = 3,
}
