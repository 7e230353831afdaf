namespace MyKernel.BI.BI
{
    public static partial class Constante
    {
        /// <summary>
        /// Séparateur ";" des valeurs persistées en une chaîne (used in 030 for the "A;R;G;B" colour of a series).
        /// </summary>
        public const string SEPARATEUR_POINT_VIRGULE = ";";
    }
}
