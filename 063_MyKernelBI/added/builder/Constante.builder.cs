namespace MyKernel.BI.BI
{
    public static partial class Constante
    {
        /// <summary>
        /// Séparateur ";" des valeurs persistées en une chaîne (written from its callers in 030: the "A;R;G;B" colour of a series).
        /// </summary>
        public const string SEPARATEUR_POINT_VIRGULE = ";";
    }
}
