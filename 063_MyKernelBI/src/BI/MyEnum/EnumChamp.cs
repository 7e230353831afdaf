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
        Booleen,
        // the type of the user attributes that 027's CSV attribute files carry as columns
        UNIQUEID,
        Vide,
        Boolean,
        Reel,
        Standard,
        other,
        // field kinds that 066's AgregationVMHelper tests as flags, apart from the data types
        Kpi = 16,
        MesureAgregeeParListes = 32,
        Item1 = 64,
        Item2 = 128,
        // a formula's type that follows its function, from which ConvertisseurFormuleVM unwraps or wraps a Fonction_vers_ conversion
        En_fonction,
        // an amount, that ConvertisseurFormuleVM reaches through Formater_montant or a _vers_montant conversion
        Montant
    }
}
