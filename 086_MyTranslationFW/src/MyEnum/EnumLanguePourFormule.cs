namespace MyTranslation.FW.MyEnum;

/// <summary>
/// Language in which formulas are written. EnCours (Auto, the DEFAUT preference) follows the
/// current interface language.
/// </summary>
public enum EnumLanguePourFormule {
    EnCours = 0,
    Francais = 1,
    Anglais = 2,

    Auto = EnCours,
    DEFAUT = EnCours,
}
