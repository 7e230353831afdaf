namespace MyException.FW.Classe
{
    public static partial class RetourAvecErreurHelper
    {
        /// <summary>Succès portant la séquence (Impersonator, 051)</summary>
        public static RetourAvecErreur<IEnumerable<T>> ToRetourAvecErreur<T>(this IEnumerable<T> valeurs) => new RetourAvecErreur<IEnumerable<T>>(valeurs);
    }
}
