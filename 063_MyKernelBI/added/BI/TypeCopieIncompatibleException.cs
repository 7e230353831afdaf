namespace MyKernel.BI.BI.Classe
{
    /// <summary>
    /// Les morceaux du message d'une copie entre deux types incompatibles : Message + type copié + MessageCopieQuNotCopier + type cible.
    /// </summary>
    public static class TypeCopieIncompatibleException
    {
        public const string Message = "Copie d'un ";
        public const string MessageCopieQuNotCopier = " impossible en ";
    }
}
