namespace MyIdentity.BI.MyEnum;

/// <summary>
/// Premium - Inside - Inside+
/// </summary>
public enum EnumInside
{
    /// <summary>
    /// Non DE-INSIDE 
    /// </summary>
    Non,

    /// <summary>
    /// INSIDE
    /// </summary>
    Inside,
    
    /// <summary>
    /// INSIDE+
    /// </summary>
    InsidePlus,
    // The level of a licence that another step may leave out of the groups (057 SQLiteLicenceHelper.ApplyLicenceChanges)
    CanBeNotInsert,
    // the placeholder licence of the requests that 093's profile service takes without a Center licence
    LocalNetwork
}
