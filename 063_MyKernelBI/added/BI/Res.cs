namespace MyKernel.BI.BI.Classe
{
    /// <summary>
    /// Les morceaux des messages internes des copies impossibles.
    /// </summary>
    public static class Res
    {
        public const string Et = " et ";
        public const string KO_CopyDifferentType = "Copie impossible entre types différents : ";
    }
}
