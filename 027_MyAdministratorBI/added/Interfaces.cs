namespace MyAdministrator.BI.Interface
{
    /// <summary>One imported CSV line (GroupeLicenceImport, UserLicenceImport, ...); callers use no member through it.</summary>
    public interface IElementImport
    {
    }
}


namespace MyAdministrator.BI.Classe
{
    /// <summary>A CSV import (ImportCsvBase); the administrator's view makes one and casts it back to its ImportCsvBase, so no member is called through it.</summary>
    public interface IImportCsv
    {
    }
}
