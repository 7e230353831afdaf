namespace MyKernel.BI.BI.Helper
{
    public static partial class IdentifiableHelper
    {
        /// <summary>
        /// Identifiant d'une zone valant tout : le jeton que ToutEmptyHelper.ReplaceIsTout substitue aux libellés traduits de « Tout ».
        /// </summary>
        public static readonly string IDENTIFIANT_TOUT = StringResources.arw(-2049168533);

        /// <summary>
        /// Identifiant d'une zone vide : le jeton que ToutEmptyHelper.ReplaceIsVide substitue aux libellés traduits de « Vide ».
        /// </summary>
        public static readonly string IDENTIFIANT_VIDE = StringResources.arw(-2049168617);
    }
}
