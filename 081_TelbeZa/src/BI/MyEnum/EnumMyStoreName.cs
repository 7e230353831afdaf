namespace TelbeZa.BI.MyEnum
{
    /// <summary>
    /// Enum de MyStore personalisé par manque de visibilité pour StoreName dans .NetCore
    /// </summary>
    internal enum EnumMyStoreName
    {
        Root = 1,
        My = 2,
        TrustedPeople = 3
    }
}
