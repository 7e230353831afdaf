namespace MyKernel.WV.Classe
{
    /// <summary>
    /// Constantes génériques (used by 037's MoteurAlertesCenter). StringSigneParam, the sign that
    /// makes an alert threshold name a zone, is "=", the sign by which 030's Alerte.GetValeurDetail knows the same
    /// thresholds (Detail1/Detail2) as a zone or formula reference.
    /// </summary>
    public static class ConstanteGenerique
    {
        public const string StringSigneParam = "=";
    }
}
