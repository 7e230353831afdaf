namespace GalroVik.FW
{
    /// <summary>
    /// Fixed texts of a filter's values: the empty value and the invariant forms of dates and times.
    /// </summary>
    public static class GalroVikConstante
    {
        public const string CTE_VALEURNULLFILTRE = "<Empty>";
        public const string CTE_FORMATDATERECHERCHE = "yyyy-MM-dd";
        public const string CTE_FORMATDATEHEURERECHERCHE = "yyyy-MM-dd HH:mm:ss";
        public const string CTE_FORMATHEURERECHERCHE = @"hh\:mm\:ss";
    }
}
