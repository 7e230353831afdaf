namespace MyTranslation.FW.MyEnum;

/// <summary>
/// Languages of the interface and of the formulas. Francais, Anglais and Gray keep the numbers of
/// EnumLangueProto; the other spellings found in the callers name the same language.
/// </summary>
public enum EnumLangue {
    Francais = 0,
    Anglais = 1,
    Gray = 2,
    Defaut = 3,
    AnglaisOuLangueParDefaut = 4,
    Secondaire = 5,
    Aucun = 6,
    TelbeZa = 7,
    Sql = 8,
    Delphi = 9,
    Excel = 10,

    Fr = Francais,
    FR = Francais,
    French = Francais,
    GetFrance = Francais,
    English = Anglais,
    US = Anglais,
    GetEnglish = Anglais,
    GRAY = Gray,
}
