namespace MyAdministrator.BI.MyEnum;

/// <summary>enum Type d'import</summary>
public enum EnumTypeImport
{
    /// <summary>
    /// No explicit numbers are set, so reordering these members changes their integer values.
    /// </summary>
    Ajout,
    AjoutEtMAJ,
    Modification
}
