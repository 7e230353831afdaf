using MyTranslation.FW;

/// <summary>
/// A driver kind's label, as the connection kind dialog lists it.
/// </summary>
internal static class DataProviderKindLibelle
{
    internal static string GetLibelle(this DataProviderKind kind) => kind switch
    {
        DataProviderKind.Natif => Traduction.rs_Natif,
        DataProviderKind.OleDB => Traduction.rs_OleDB,
        DataProviderKind.ODBC => Traduction.rs_ODBC,
        _ => kind.ToString(),
    };
}
