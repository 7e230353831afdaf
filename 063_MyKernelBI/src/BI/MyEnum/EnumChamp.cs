namespace MyKernel.BI.BI.MyEnum
{
    /// <summary>
    /// Texte is 0, so an uninitialised field type reads as text.
    /// </summary>
    public enum EnumChamp
    {
        Texte,
        Entier,
        Decimal,
        Date,
        Heure,
        DateHeure,
        Booleen
    }
}
