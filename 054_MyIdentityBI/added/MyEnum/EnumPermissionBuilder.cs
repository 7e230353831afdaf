namespace MyIdentity.BI.MyEnum;

/// <summary>
/// Droit d'une licence limitée au Builder (IAuthLicencePermissions.PermissionBuilder)
/// </summary>
public enum EnumPermissionBuilder
{
    /// <summary>
    /// Ouvrir les rapports sans les construire
    /// </summary>
    Lecture
}
