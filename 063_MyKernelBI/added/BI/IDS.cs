namespace MyKernel.BI.BI.Classe
{
    /// <summary>
    /// Les clés des masques d'affichage persistés.
    /// </summary>
    public static class IDS
    {
        public const string masque_DureeCourte = "masque_DureeCourte";
        public const string masque_DureeLongue = "masque_DureeLongue";
        public const string rs_DisplayMask = "rs_DisplayMask";
        public const string rs_DisplayMaskKind = "rs_DisplayMaskKind";
        public const string rs_IsAuto = "rs_IsAuto";
        public const string rs_NativeMask = "rs_NativeMask";
    }
}
