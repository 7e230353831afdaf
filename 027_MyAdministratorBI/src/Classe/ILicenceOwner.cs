namespace MyAdministrator.BI.Classe;

/// <summary>Interface pour les types possedant les licences</summary>
public interface ILicenceOwner
{
    /// <summary>
    /// Each licence type has a plain flag and a Rent flag, and callers test the six flags
    /// independently.
    /// </summary>
    bool IsLicenceManager { get; }
    bool IsLicenceViewer { get; }
    bool IsLicenceCenter { get; }
    bool IsLicenceManagerRent { get; }
    bool IsLicenceViewerRent { get; }
    bool IsLicenceCenterRent { get; }
}
