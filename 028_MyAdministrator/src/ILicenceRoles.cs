/// <summary>
/// Three read-only licence role flags: IsLicenceManager, IsLicenceViewer and IsLicenceCenter.
/// </summary>
internal interface ILicenceRoles
{
    bool IsLicenceManager { get; }

    bool IsLicenceViewer { get; }

    bool IsLicenceCenter { get; }
}
