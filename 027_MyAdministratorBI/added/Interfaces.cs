namespace MyAdministrator.BI.Interface
{
    /// <summary>One imported CSV line (GroupeLicenceImport, UserLicenceImport, ...); callers use no member through it.</summary>
    public interface IElementImport
    {
    }
}

